namespace VA500Common.Data
{
    /*!
     * <summary>
     *  This file holds constant enums used to set calibration type
     * </summary>
     */
    public static class SCalCon
    {
        //====================================================================
        //!    ENUM OF CALIBRATION TYPE
        //====================================================================
        public enum eCalType : int
        {
            Modified = 1,
            UserDefined = 2,
            Standard = 4,
            Max = 8,
            HighSpeed = 16,
            LowFlow = 32,
            Ultra = 64
        };
    }
}
