/*
 * Tests Conv.Unit between named units, the normal/operating flow helpers, the density and
 * differential-pressure formulas, ConvLength and the Pt100 solver. The helpers resolve unit names
 * to byte indices through GetUnitIndex, so every Unit check also depends on the name table.
 */
using System;
using VA_Common.Convert;
using Xunit;

namespace VA5xx.Tests.VACommon
{
    public class ConvTests
    {
        private static byte Idx(string name) => (byte)Conv.GetUnitIndex(name);

        /// <summary>
        /// Fixes the fifth argument at 1013.25 and defaults rho to 1, so mass and volume convert
        /// one to one unless a test sets rho.
        /// </summary>
        private static float Unit(float value, string from, string to, float refTemp = 0, float rho = 1)
            => Conv.Unit(value, Idx(from), Idx(to), refTemp, 1013.25f, rho);

        [Fact]
        public void Unit_ConvertsVolumeAndMass()
        {
            Assert.Equal(1000f, Unit(1f, "m³", "ltr"), 2);
            // One litre is 0.001 m³, and at rho 500 that is 0.5 kg.
            Assert.Equal(0.5f, Unit(1f, "ltr", "kg", rho: 500f), 4);
        }

        [Fact]
        public void Unit_ConvertsMassFlowByTheTargetBase()
        {
            Assert.Equal(1f, Unit(60f, "kg/h", "kg/min"), 4);
            Assert.Equal(1f, Unit(1000f, "kg/h", "t/h"), 4);
            // 1 kg is 2.2046 lb; with rho 1, 1 kg/h is 1 m³/h, and 1000/60 gives 16.667 ltr/min.
            Assert.Equal(2.2046f, Unit(1f, "kg/h", "lb/h"), 3);
            Assert.Equal(16.667f, Unit(1f, "kg/h", "ltr/min"), 2);
        }

        [Fact]
        public void Unit_ConvertsVolumeFlowToMassFlowBySourceBase()
        {
            Assert.Equal(60f, Unit(1f, "m³/min", "kg/h"), 3);
            // 1000 ltr/min is 1 m³/min, so both lines give 60 kg/h at rho 1; 2 Nm³/h at rho 1.2
            // gives 2.4 kg/h.
            Assert.Equal(60f, Unit(1000f, "ltr/min", "kg/h"), 2);
            Assert.Equal(2.4f, Unit(2f, "Nm³/h", "kg/h", rho: 1.2f), 4);
        }

        [Fact]
        public void Unit_NormalisesBetweenNormalAndOperatingFlow()
        {
            // 293.15 K / 273.15 K at the same pressure
            Assert.Equal(1.07322f, Unit(1f, "Nm³/h", "m³/h", refTemp: 20f), 4);
            // Converting back gives 1, and a same-unit pair leaves the value unchanged.
            Assert.Equal(1f, Unit(1.07322f, "m³/h", "Nm³/h", refTemp: 20f), 4);
            Assert.Equal(1f, Unit(1f, "Nm³/h", "Nm³/h", refTemp: 20f), 5);
        }

        [Fact]
        public void Unit_ConvertsTemperaturePressureAndLength()
        {
            Assert.Equal(212f, Unit(100f, "°C", "°F"), 3);
            // The unit named atm°F turns 212 back into 100 °C.
            Assert.Equal(100f, Unit(212f, "atm°F", "°C"), 3);
            Assert.Equal(1000f, Unit(1f, "bar", "mbar"), 2);
            // 1000 mbar is 1 bar, which is 14.5038 psi; 1 ft is 304.8 mm.
            Assert.Equal(14.5038f, Unit(1000f, "mbar", "psi"), 3);
            Assert.Equal(1000f, Unit(1f, "m", "mm"), 2);
            Assert.Equal(304.8f, Unit(1f, "ft", "mm"), 2);
        }

        [Fact]
        public void Unit_GivesNaNForPairsItDoesNotConvert_AndPassesNaNThrough()
        {
            // m³/h to m/s is a pair Unit does not convert, and a NaN input stays NaN even on a
            // pair it does convert.
            Assert.True(float.IsNaN(Unit(1f, "m³/h", "m/s")));
            Assert.True(float.IsNaN(Unit(float.NaN, "m³/h", "m³/min")));
        }

        [Fact]
        public void Norm_And_QnToQb_QbToQn()
        {
            // 100 × 1000/1013.25 × 273.15/293.15 ≈ 91.959.
            Assert.Equal(91.959f, Conv.Norm(100f, 1000f, 20f, 1013.25f, 0f), 2);
            float qb = Conv.QnToQb(100f, 2f, 20f, 1.01325f, 0f);
            // 100 × 1.01325/2 × 293.15/273.15 ≈ 54.372, and QbToQn reverses it; a pressure of 0
            // yields NaN.
            Assert.Equal(54.372f, qb, 2);
            Assert.Equal(100f, Conv.QbToQn(qb, 2f, 20f, 1.01325f, 0f), 3);
            Assert.True(float.IsNaN(Conv.QnToQb(100f, 0f, 20f, 1.01325f, 0f)));
        }

        [Fact]
        public void DensityAndDifferentialPressureFlow()
        {
            // 1.293 × 2/1.01325 × 273.15/293.15 ≈ 2.37806.
            Assert.Equal(2.37806, Conv.Density(20, 2, 1.293), 4);
            Assert.Equal(0.121673, Conv.CalcMassflowDeltaflow(100, 1, 1, 1, 1.2), 5);
            // The volume flow is the mass flow divided by the 1.2 density, 0.121673/1.2 ≈
            // 0.101394, and QmToQn likewise gives 2.4/1.2 = 2.
            Assert.Equal(0.101394, Conv.CalcFlowDeltaflow(100, 1, 1, 1, 1.2), 5);
            Assert.Equal(2.0, Conv.QmToQn(2.4, 1.2), 6);
            Assert.Equal(1.273240, Conv.CalcRateOfFlow(1.2, 1.2, 1000), 5);
            Assert.Equal(6.366198, Conv.BlockageFactor(2), 5);
        }

        [Fact]
        public void ConvLength_KnowsMillimetreAndInchOnly()
        {
            Assert.Equal(1f, Conv.ConvLength(25.4f, "mm", "inch"), 5);
            Assert.Equal(25.4f, Conv.ConvLength(1f, "inch", "mm"), 5);
            // An unknown target name returns the value unchanged, while an unknown source name
            // gives NaN.
            Assert.Equal(7f, Conv.ConvLength(7f, "mm", "L3"));
            Assert.True(float.IsNaN(Conv.ConvLength(7f, "L3", "mm")));
        }

        [Fact]
        public void TempSensor_SolvesCallendarVanDusen()
        {
            var pt100 = new TempSensor(100);
            // 138.5055 Ω is the standard Pt100 resistance at 100 °C, and the 100 Ω passed to the
            // constructor maps to 0 °C.
            Assert.Equal(100.0, pt100.CalcTempFromR(138.5055), 3);
            Assert.Equal(0.0, pt100.CalcTempFromR(100), 6);
        }
    }
}
