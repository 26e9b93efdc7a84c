/*
 * Bit-flag option values; each is a distinct power of two, so they combine with OR.
 */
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
            None = 0,
            SensorLocked = 0x1,
            OptX1 = 0x2,
            OptX2 = 0x4,
            OptX3 = 0x8
        }
    }
}
