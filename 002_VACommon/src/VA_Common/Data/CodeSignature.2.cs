namespace VA_Common.Data
{
    public static class CodeSignature
    {
        /// <summary>
        /// Some product lines share the same signature value, so a signature alone cannot tell them
        /// apart.
        /// </summary>
        public const int VA500_VA520 = 111111_11;
        public const int VA500_VA520_V2 = 111111_14;
        public const int VA500L_VA520L = 111011_11;
        public const int VA525P = 1453_2884_9;
        public const int VA525PL = 1453_1884_9;
        public const int VA525 = 1453_2883_9;
        public const int VD500 = 1226_6441_9;
        public const int VA550_VA570 = 444444_44;
        public const int VA550_VA570_V2 = 444444_47;
        public const int VA550L_VA570L = 444044_44;
        /// <summary>
        /// The same value as VA509.
        /// </summary>
        public const int VA500B_VA520B = 782199_75;
        public const int VA509 = 782199_75;
        public const int VA500B_VA520B_V2 = 782199_78;
        public const int VA509_V2 = 782199_78;
        public const int VA500BL_VA520BL = 782099_75;
    }
}
