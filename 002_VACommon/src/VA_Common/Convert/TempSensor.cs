/*
 * Solves a quadratic for the temperature belonging to a resistance. With A and B the two
 * coefficient constants, Z1 = −A, Z2 = A² − 4B and Z4 = 2B, while the constructor sets Z3 = 4B/R0
 * from the reference resistance. CalcTempFromR therefore returns (−A + √(A² − 4B + 4B·R/R0)) / 2B,
 * and R equal to R0 gives 0.
 */
using System;

namespace VA_Common.Convert
{
    public class TempSensor
    {
        private const double _coeficientA = 0.0039083;
        private const double _coeficientB = -(5.775 / 10000000);

        private const double _Z1 = -0.0039083;
        private const double _Z2 = 1.758480889e-5;
        private double _Z3 = double.NaN;
        private const double _Z4 = -(11.55 / 10000000);
        private double _R0 = double.NaN;
        #region Constructors
        public TempSensor(double dfR0)
        {
            SetRNull(dfR0);
        }
        #endregion

        #region Calculate Temperature-Resistance
        // http://en.wikipedia.org/wiki/Temperatur-Widerstands-Kurve
        public double CalcTempFromR(double dfR)
        {
            return (_Z1 + Math.Sqrt(_Z2 + _Z3 * dfR)) / _Z4;
        }
        #endregion

        //used to do coefficient correction
        private void SetRNull(double dfR0)
        {
            _R0 = dfR0;
            _Z3 = -2.31e-6 / dfR0;
        }

        public double GetRNull()
        {
            return _R0;
        }
    }
}
