/*
 * Computes a measurement tolerance for a velocity and rounds flow values down. GetToleranceAbsolut
 * picks a precision factor from E_PREC and adds a fixed share of fMaxSpeed. GetToleranceRelative
 * calls it and expresses the result as a percentage of the velocity. RoundFlow truncates to a
 * multiple of 5, and below 15 it does this on a value scaled by 1000/60.
 */
using System;
using VA_Common.Convert;

namespace VA_Common.Tolerance
{
    /// <summary>
    /// tolerance calculation
    /// </summary>
    public static class VA5xxTol
    {
        public static float GetToleranceRelative(float fVelocity, float fMaxSpeed, E_PREC ePrec)
        {
            float f_intol = 0;
            float f_result_max_xx = 0;

            f_intol = GetToleranceAbsolut(fVelocity, fMaxSpeed, ePrec);

            // A zero velocity would cause a division by zero, so a fixed 0.3 is returned instead.
            // Otherwise, with velocity 10, fMaxSpeed 100 and PREC__1_0, the absolute tolerance is
            // 0.4 and the relative one is 0.4 / 10 * 100 = 4.
            if (fVelocity == 0) f_result_max_xx = 0.3f;
            else
                f_result_max_xx = (f_intol / fVelocity) * 100;

            return f_result_max_xx;
        }


        /// <summary>
        /// calculate absolut tolerance
        /// </summary>
        /// <param name="fVelocity">velocity</param>
        /// <param name="fMaxSpeed">messbereicherweiterung velocity</param>
        /// <param name="ePrec">prec</param>
        /// <returns>absolut tolerance</returns>
        public static float GetToleranceAbsolut(float fVelocity, float fMaxSpeed, E_PREC ePrec)
        {
            float f_tol_nn = 0;
            float f_result_max_nn;

            switch (ePrec)
            {
                case E_PREC.PREC__1_5:
                    f_tol_nn = 0.015f;					// Prec
                    break;
                case E_PREC.PREC__1_0:
                    f_tol_nn = 0.01f;					// Prec
                    break;
                case E_PREC.PREC__6_0:
                    f_tol_nn = 0.06f;					// Prec
                    break;
                default:
                    // Any E_PREC other than the three handled here throws, and so does
                    // GetToleranceRelative through its call.
                    throw new NotImplementedException();
            }

            // Math.Abs keeps the velocity part non-negative for negative velocities, while the
            // 0.003 * fMaxSpeed part is the same at every velocity; for example, velocity 10,
            // fMaxSpeed 100 and PREC__1_5 give 0.15 + 0.3 = 0.45.
            f_result_max_nn = (f_tol_nn * Math.Abs(fVelocity)) + 0.0030f * fMaxSpeed;

            return f_result_max_nn;
        }

        private static float GetMaxVelocity(E_MESSBER eMessb)
        {
            float fMax = 0f;
            switch (eMessb)
            {
                case E_MESSBER.STANDARD:
                    fMax = Conv.Norm(92.7f, 1000f, 20f, 1013.25f, 0f);
                    break;
                case E_MESSBER.MAX:
                    fMax = Conv.Norm(185.0f, 1000f, 20f, 1013.25f, 0f);
                    break;
                case E_MESSBER.HIGHSPEED:
                    fMax = Conv.Norm(220.0f, 1000f, 20f, 1013.25f, 0f);
                    break;
                case E_MESSBER.LOWFLOW:
                    fMax = Conv.Norm(50.0f, 1000f, 20f, 1013.25f, 0f);
                    break;
                case E_MESSBER.ULTRA:
                    fMax = Conv.Norm(600.0f, 1000f, 20f, 1013.25f, 0f);
                    break;
                default:
                    // Unlisted E_MESSBER values throw.
                    throw new NotImplementedException();
            }

            return fMax;
        }

        public static float RoundFlow(float round)
        {
            // Below 15 the value is multiplied by 1000/60, rounded down to a multiple of 5 and
            // scaled back, e.g. 7.3 → 121.67 → 120 → 7.2. From 15 up it is truncated directly,
            // e.g. 47.9 → 45.
            if (round < 15)
            {
                // AVAs all below cannot be returned as liters
                return ((float)RoundNextLower5(round * 1000 / 60) * 60) / 1000;
            }

            return (float)RoundNextLower5(round);
        }

        private static UInt32 RoundNextLower5(float f)
        {
            // The cast truncates f to an integer first, and then integer division and
            // multiplication drop the remainder: 121.67 → 121 → 24 → 120.
            return (UInt32)f / 5 * 5;
        }
    } //VA5xxTol
}
