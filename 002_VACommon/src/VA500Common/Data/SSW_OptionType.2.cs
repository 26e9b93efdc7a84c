namespace VA500Common.Data
{
    /*!
     * <summary>
     *  This file holds constant enum option type
     * </summary>
     */
    public static class SSW_OptionType
    {
        /// <summary>
        /// Bit flags that can be combined.
        /// </summary>
        public enum eSWOptionType
        {
            None        = 0b00000,
            SensorLocked= 0b00001,
            OptX1       = 0b00010,
            OptX2       = 0b00100,
            OptX3       = 0b01000
        };
    }
}
