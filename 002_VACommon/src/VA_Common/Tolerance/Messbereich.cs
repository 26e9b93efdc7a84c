#pragma warning disable 1591

namespace VA_Common.Tolerance
{
    /// <summary>
    /// The order matches the calibration types Standard through Ultra in SCalCon, but here the
    /// values are sequential instead of bit flags.
    /// </summary>
    public enum E_MESSBER : int
    {
        STANDARD = 0,
        MAX = 1,
        HIGHSPEED = 2,
        LOWFLOW = 3,
        ULTRA = 4
    };

    public enum E_PREC : int
    {
        PREC__1_5 = 0,
        PREC__1_0 = 1,
        PREC__6_0 = 2
    };
}
