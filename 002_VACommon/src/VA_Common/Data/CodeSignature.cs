/*
 * Holds integer codes that identify device variants, plus the sensor range kinds. The codes are
 * compile-time constants, so their values are copied into every referencing assembly when it is
 * built, and changing one here takes effect only after those callers are rebuilt.
 */
using System.Runtime.CompilerServices;

namespace VA_Common.Data
{
    public static class CodeSignature
    {
        /// <summary>
        /// Some product lines share the same signature value, so a signature alone cannot tell them
        /// apart.
        /// </summary>
        public const int VA500_VA520 = 11111111;
        public const int VA500_VA520_V2 = 11111114;
        public const int VA500L_VA520L = 11101111;

        public const int VA525P = 145328849;
        public const int VA525PL = 145318849;
        public const int VA525 = 145328839;

        public const int VD500 = 122664419;
        public const int VD500V2 = 51000130;

        public const int VA550_VA570 = 44444444;
        public const int VA550_VA570_V2 = 44444447;
        public const int VA550L_VA570L = 44404444;

        /// <summary>
        /// The same value as VA509.
        /// </summary>
        public const int VA500B_VA520B = 78219975;
        /// <summary>
        /// Because VA509 has the same value as VA500B_VA520B, a switch cannot list both as case
        /// labels, and a stored code cannot show which of the two names was meant.
        /// </summary>
        public const int VA509 = 78219975; // Alias for VA500B_VA520B 
        public const int VA500B_VA520B_V2 = 78219978;
        public const int VA509_V2 = 78219978; // Alias for VA500B_VA520B_V2 
        public const int VA500BL_VA520BL = 78209975;

        public const int VU570 = 50000000;
        public const int VX570 = 51000123;
        public const int CMM500 = 51000124;
        public const int KM_FA_T = 44443343;
        public const int KM_FA_P = 51000136;
        public const int MAIN_UNIT_POE = 33333332;
        public const int MAIN_UNIT = 33333333;
        public const int VA526_VA530 = 33333334;
        public const int SENS_MOD_DIFF_PRESS = 33333335;
        public const int VC600 = 33333336;
    }

    /// <summary>
    /// The members are numbered implicitly in declaration order, STANDARD as 0 through VD500MBAR as
    /// 7, so inserting or reordering members changes every later value.
    /// </summary>
    public enum SensorTyp
    { STANDARD, MAX, HIGH, LOW, USER, HIGH_PLUS, SV_10MS, VD500MBAR };
}
