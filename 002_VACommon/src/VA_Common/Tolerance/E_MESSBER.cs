/*
 * Measuring ranges numbered implicitly from zero in declaration order.
 */
namespace VA_Common.Tolerance
{
    /// <summary>
    /// The order matches the calibration types Standard through Ultra in SCalCon, but here the
    /// values are sequential instead of bit flags.
    /// </summary>
    public enum E_MESSBER
    {
        STANDARD,
        MAX, 
        HIGHSPEED, 
        LOWFLOW, 
        ULTRA, 
        PRESSDIFF_004_500MBAR
    }
}
