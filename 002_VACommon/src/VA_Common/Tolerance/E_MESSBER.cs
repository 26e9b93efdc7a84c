/*
 * Measuring ranges numbered implicitly from zero in declaration order.
 */
namespace VA_Common.Tolerance
{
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
