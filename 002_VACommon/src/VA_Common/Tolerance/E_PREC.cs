/*
 * Accuracy classes with explicit values, so their numbering does not depend on member order.
 */
namespace VA_Common.Tolerance
{
    public enum E_PREC
    {
        PREC__1_5 = 0,
        PREC__1_0 = 1,
        PREC__6_0 = 2,
        PREC__4_0 = 3,
    }
}
