/*
 * Checks Conv's flow calculations against worked numbers. It covers velocity and volume flow with
 * and without the pipe profile factor, and the differential-pressure chain run forward and back.
 * It checks that GetVenturi and GetDiffPressOfVenturi undo each other. It also checks that each VF
 * member's value equals the index GetUnitIndex returns for its unit name.
 */
using System.Collections.Generic;
using VA_Common.Convert;
using Xunit;

namespace VA5xx.Tests.VACommon
{
    public class ConvFlowCalcTests
    {
        [Fact]
        public void FlowAndVelocity_WithAndWithoutProfileFactor()
        {
            // 28.2743 is π·0.05²·3600, the m³/h that flows through a 100 mm bore at 1 m/s; passing
            // false leaves the profile factor out in both directions.
            Assert.Equal(1f, Conv.FlowToVelocity(28.2743f, 100f, false), 4);
            Assert.Equal(28.2743f, Conv.VelocityToFlow(1f, 100f, false), 3);

            // PLF.xml: 80.9 mm -> 0.8340, 110 mm -> 0.8379, interpolated at 100 mm
            float plf = 0.8340f + (100f - 80.9f) / (110f - 80.9f) * (0.8379f - 0.8340f);
            Assert.Equal(plf, Conv.GetPLF(100f), 4);
            // 2 mm lies below the 80.9 mm point and must give 0.7867.
            Assert.Equal(0.7867f, Conv.GetPLF(2f), 4);
            float flow = Conv.VelocityToFlow(1f, 100f);
            // Without the flag the profile factor is applied, so the flow is the plain 28.2743
            // scaled by plf; FlowToVelocity with its default divides it out again to 1 m/s.
            Assert.Equal(28.2743f * plf, flow, 3);
            Assert.Equal(1f, Conv.FlowToVelocity(flow, 100f), 4);
        }

        [Fact]
        public void DiffPressChain_ForwardAndBack()
        {
            // CalcVM's defaults: 500 mbar, 53.1 mm, 5 bar, 20 °C, air
            double area = Conv.dfGetRohrquerschnittsflaeche(53.1);
            double rhoN = Conv.dfGetNormdichte(287.1);
            double rho = Conv.dfGetDichte(5, 287.1, 20);
            // Both densities fit p/(Rs·T): 101325/(287.1·273.15) ≈ 1.2921 and
            // 500000/(287.1·293.15) ≈ 5.9408.
            Assert.Equal(1.2921, rhoN, 4);
            Assert.Equal(5.9408, rho, 4);
            double v = Conv.dfGetFliessgeschw(500, rho);
            // 500 mbar is 50000 Pa, and √(2·50000/5.9408) ≈ 129.74 m/s.
            Assert.Equal(129.7408, v, 3);
            double qn = Conv.dfGetNormdurchfluss(Conv.dfGetDurchfluss(v, area), rho, rhoN);
            // The normal velocity equals the operating velocity scaled by rho/rhoN.
            Assert.Equal(v * rho / rhoN, Conv.dfGetNormgeschw(qn, area), 6);

            // The factor 3600 turns the per-second normal flow into the per-hour value this
            // overload takes back to operating flow; the chain closes only if the pressure returns
            // to 500 mbar.
            double qb = Conv.dfGetDurchfluss(qn * 3600, rho, rhoN);
            double vBack = Conv.dfGetFliessgeschwAusDurchfluss(qb, area);
            Assert.Equal(500, Conv.dfGetDiffPress_mbar(vBack, rho), 6);
        }

        [Fact]
        public void Venturi_VelocityAndDiffPressAreInverse()
        {
            // diffPress starts as NaN, so the final assert also shows that the ref argument was
            // written.
            double pAbs = 0, tAbs = 0, speedVm = 0, speedV = 0, diffPress = double.NaN;
            Conv.GetVenturi(500, 53.1, 5, 20, 287.1, ref pAbs, ref tAbs, ref speedVm, ref speedV);
            // 5 bar come back as 500000 Pa and 20 °C as 293.15 K; 596.5423 is
            // 129.7408·5.9408/1.2921.
            Assert.Equal(500000, pAbs, 6);
            Assert.Equal(293.15, tAbs, 6);
            Assert.Equal(129.7408, speedV, 3);
            Assert.Equal(596.5423, speedVm, 3);

            // FlowCalc hands on the flow with the profile factor, as VelocityToFlow gives it
            double nm3h = Conv.VelocityToFlow((float)speedVm, 53.1f, true);
            Conv.GetDiffPressOfVenturi(normFlow: nm3h, diameter: 53.1,
                pressure_bar: 5, temperature_C: 20,
                rs: 287.1, diffPress: ref diffPress);
            // Only two decimals are checked, since the flow passes through float on the way.
            Assert.Equal(500, diffPress, 2);
        }

        [Fact]
        public void VF_MembersAreTheTableIndicesOfTheirUnits()
        {
            var names = new Dictionary<Conv.VF, string>
            {
                [Conv.VF.C] = "°C", [Conv.VF.F] = "°F", [Conv.VF.Nm_s] = "Nm/s", [Conv.VF.Nm3_h] = "Nm³/h",
                [Conv.VF.m_s] = "m/s", [Conv.VF.m3_h] = "m³/h", [Conv.VF.m3_min] = "m³/min", [Conv.VF.ltr_min] = "ltr/min",
                [Conv.VF.ltr_s] = "ltr/s", [Conv.VF.cfm] = "cfm", [Conv.VF.hPa] = "hpa", [Conv.VF.mbar] = "mbar",
                [Conv.VF.psi] = "psi", [Conv.VF.kg_s] = "kg/s", [Conv.VF.kgh] = "kg/h", [Conv.VF.kg_m] = "kg/min",
                [Conv.VF.mm] = "mm", [Conv.VF.Inch] = "inch", [Conv.VF.lb_h] = "lb/h", [Conv.VF.lb_m] = "lb/min",
                [Conv.VF.lb_s] = "lb/s", [Conv.VF.t_h] = "t/h", [Conv.VF.cfh] = "cfh", [Conv.VF.g_s] = "g/s", [Conv.VF.g_m] = "g/min",
            };
            // Casting each member to uint and comparing it with the table index catches any member
            // whose value differs from its unit name's position.
            foreach (var pair in names)
                Assert.Equal(Conv.GetUnitIndex(pair.Value), (uint)pair.Key);

            // 1 m³/h is 1000 litres per 60 minutes, which is 16.6667 ltr/min.
            Assert.Equal(16.6667f, Conv.Unit(1f, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_min), 3);
        }
    }
}
