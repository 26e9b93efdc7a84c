/*
 * Builds the result tables for the added sensor and supplies the view model's button commands.
 * CalcAdd turns the entered range into maximum and minimum flow and velocity for a pipe diameter.
 * It rounds the maximum down with RoundFlow and RoundNextLower5, then fills sensdatAdd with flow,
 * mass, velocity and, when no sensor data is selected, differential pressure rows, and fills
 * sensrefdatAdd with the diameter and reference conditions. Flow and mass rows carry the exact
 * values in the plain columns and the rounded ones in the Change columns. Each command is created
 * on first access and cached, and the modal gas dialogs reload both gas lists once they close.
 */
using System;
using System.ComponentModel;
using System.Windows;

using MvvmFoundation.Wpf;
using Microsoft.Win32;

using FlowCalc.Data;
using FlowCalc.Properties;
using FlowCalc.View;
using VA_Common.Convert;

namespace FlowCalc.ViewModel;

public partial class FlowCalcVM : ObservableObject
{
    #region CalcAdd

    /// <summary>
    /// Reads its inputs from view-model fields kept elsewhere in the class: sensor type and subtype
    /// indices, factors, reference and process conditions with their units, diameter and the gas
    /// list. Both tables are replaced before the gas checks, so a null gas list or a negative gas
    /// index leaves them empty.
    /// </summary>
    private void CalcAdd(string sCallBy)
    {
        // The default value of this metadata is true only inside the designer, so the whole
        // calculation is skipped there.
        if (!(bool)DesignerProperties.IsInDesignModeProperty
               .GetMetadata( typeof( DependencyObject ) )
               .DefaultValue)
        {
            // For sensor type 7 or 8 with subtype index 2 the factor is fixed at 1. Otherwise it
            // is the ratio of the two factors, e.g. 0.8 / 1.0 = 0.8, and it scales every flow and
            // velocity below. A zero fSrcFactorAdd gives an infinite or NaN factor by float rules.
            float factor = (SensortypIdxAdd == 7 || SensortypIdxAdd == 8) && SubtypIdx2Add == 2
                ? 1
                : fDestFactorAdd / fSrcFactorAdd;

            // The fresh lists are assigned ahead of any early return, so stale rows from an
            // earlier run never survive.
            sensdatAdd = [];

            sensrefdatAdd = [];

            // The source reference, converted to °C and mbar, drives the conversions of the input
            // range and the air rounding round trip.
            float temp = Conv.Unit(fRefTempSrcAdd, (byte) Conv.GetUnitIndex(UnitTempSrcAdd),
                (byte) Conv.GetUnitIndex("°C"));
            float pres = Conv.Unit(fRefPresSrcAdd, (byte) Conv.GetUnitIndex(UnitPressSrcAdd),
                (byte) Conv.GetUnitIndex("mbar"));


            // The target reference, also in °C and mbar, is used for every output row and is
            // listed at the end of the reference table.
            float refTemp = Conv.Unit(fRefTempAdd, (byte) Conv.GetUnitIndex(UnitTempAdd),
                (byte) Conv.GetUnitIndex("°C"));
            float refPres = Conv.Unit(fRefPresAdd, (byte) Conv.GetUnitIndex(UnitPressAdd),
                (byte) Conv.GetUnitIndex("mbar"));


            float NmHighVa5xxAdd;
            float NmLowVa5xxAdd;

            // Types 7 and 8 read their range from the subtype maximum and minimum speeds; all other
            // types use the entered value and minimum. Both convert at the source reference in °C
            // and mbar.
            if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
            {
                NmHighVa5xxAdd = Conv.Unit(
                    Convert.ToSingle(_dSubtype2MaxSpeedAdd),
                    (byte) Conv.GetUnitIndex(_sSubtype2MaxSpeedUnitAdd),
                    (byte) Conv.GetUnitIndex("Nm/s"),
                    temp,
                    pres,
                    fRhoAdd);

                NmLowVa5xxAdd = Conv.Unit(
                    Convert.ToSingle(_dSubtype2MinSpeedAdd),
                    (byte) Conv.GetUnitIndex(_sSubtype2MinSpeedUnitAdd),
                    (byte) Conv.GetUnitIndex("Nm/s"),
                    temp,
                    pres,
                    fRhoAdd);
            }
            else
            {
                NmHighVa5xxAdd = Conv.Unit(fValueAdd, (byte) Conv.GetUnitIndex(sValueUnit),
                    (byte) Conv.GetUnitIndex("Nm/s"),
                    temp, pres, fRhoAdd);


                NmLowVa5xxAdd = Conv.Unit(
                    _fValueMinVa5xxAdd,
                    (byte) Conv.GetUnitIndex(_sValueMinUnitVa5xxAdd),
                    (byte) Conv.GetUnitIndex("Nm/s"),
                    temp,
                    pres,
                    fRhoAdd);
            }


            // These stay NaN if no conversion succeeds, and NaN then flows into every dependent
            // row.
            float MaxVelocity = float.NaN;
            float MaxFlow = float.NaN;
            float VelocityMin = float.NaN;
            float FlowMin = float.NaN;

            // The diameter is converted to mm once and reused for velocity to flow conversion, PLF
            // and the differential pressure.
            float diameter = Conv.ConvLength(fDiameterCalcAdd, _UnitLengthIdAdd, "mm");

            // Velocity path, taken only when both bounds convert to Nm/s. E.g. a high bound of 10
            // Nm/s with factor 0.8 gives MaxVelocity 8, and MaxFlow is derived from that velocity
            // and the diameter.
            if (!float.IsNaN(NmHighVa5xxAdd) && !float.IsNaN(NmLowVa5xxAdd))
            {
                MaxVelocity = NmHighVa5xxAdd * factor;
                MaxFlow = Conv.VelocityToFlow(MaxVelocity, diameter);

                VelocityMin = NmLowVa5xxAdd * factor;
                FlowMin = Conv.VelocityToFlow(VelocityMin, diameter);
            }
            else
            {
                // Flow path: both bounds are read again as Nm³/h from fValueAdd and the minimum
                // fields, whatever the sensor type, and velocity is derived from flow.
                NmHighVa5xxAdd = Conv.Unit(fValueAdd, (byte) Conv.GetUnitIndex(sValueUnit),
                    (byte) Conv.GetUnitIndex("Nm³/h"),
                    temp, pres, fRhoAdd);

                // Each bound is checked on its own, so a bound that fails to convert leaves only
                // its own flow and velocity as NaN.
                if (!float.IsNaN(NmHighVa5xxAdd))
                {
                    MaxFlow = NmHighVa5xxAdd * factor;

                    MaxVelocity = Conv.FlowToVelocity(MaxFlow, diameter);
                }

                NmLowVa5xxAdd = Conv.Unit(
                    _fValueMinVa5xxAdd,
                    (byte) Conv.GetUnitIndex(_sValueMinUnitVa5xxAdd),
                    (byte) Conv.GetUnitIndex("Nm³/h"),
                    temp,
                    pres,
                    fRhoAdd);

                if (!float.IsNaN(NmLowVa5xxAdd))
                {
                    FlowMin = NmLowVa5xxAdd * factor;
                    VelocityMin = Conv.FlowToVelocity(FlowMin, diameter);
                }
            }


            float masscalc;
            float Mass;
            float maxcalc;
            float MassTemp;
            float MaxFlowRound;
            float FlowMinRound;


            // These returns come after the tables were cleared and before fPLFAdd is set, so the
            // tables stay empty and fPLFAdd keeps its old value.
            if (Gas1Add == null)
            {
                return;
            }

            if (GasIdxAdd < 0)
            {
                return;
            }

            // An exact, case-sensitive name match selects the air branch.
            if (Gas1Add[GasIdxAdd].sName == "Air")
            {
                // For air the maximum is passed through m³/h and back around RoundFlow, so
                // rounding happens in that unit; the minimum makes the same round trip without
                // being rounded.
                float operatingFlow = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, temp, pres, fRhoAdd);

                // The round trip is needed so that RoundFlow works in operating m³/h, e.g. 52.7
                // becomes 50, before the result returns to Nm³/h. Mass is the rounded maximum in
                // m³/h at the target reference.
                MaxFlowRound = Conv.Unit(RoundFlow(operatingFlow), (byte) Conv.VF.m3_h, (byte) Conv.VF.Nm3_h, temp, pres,
                    fRhoAdd);

                Mass = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, refTemp, refPres, fRhoAdd);

                operatingFlow = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, temp, pres, fRhoAdd);

                // The minimum goes through the same conversions but is never rounded, so
                // FlowMinRound matches FlowMin up to float error.
                FlowMinRound = Conv.Unit(operatingFlow, (byte) Conv.VF.m3_h, (byte) Conv.VF.Nm3_h, temp, pres, fRhoAdd);

                MassTemp = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, refTemp, refPres, fRhoAdd);
            }
            else
            {
                // Other gases are rounded directly in Nm³/h, e.g. 47.3 becomes 45, and their
                // minimum is copied unrounded.
                MaxFlowRound = RoundFlow(MaxFlow);

                Mass = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, refTemp, refPres, fRhoAdd);

                FlowMinRound = FlowMin;


                MassTemp = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, refTemp, refPres, fRhoAdd);
            }


            // maxcalc and masscalc are the exact maximum and minimum in m³/h at the target
            // reference. Together with Mass and MassTemp they are the base for every volume row
            // that follows.
            maxcalc = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, refTemp, refPres, fRhoAdd);

            masscalc = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.m3_h, refTemp, refPres, fRhoAdd);


            // The argument order is name, minimum, rounded minimum, maximum, rounded maximum and
            // unit. Only the first row of a group carries a name, and the later rows use an empty
            // string.
            sensdatAdd.Add(new SensorData("Flow", masscalc, MassTemp, maxcalc, Mass, "m³/h"));


            // i to i4 are reused for each unit in the same roles: exact maximum, exact minimum,
            // rounded maximum and rounded minimum.
            float i = Conv.Unit(maxcalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.m3_min, refTemp, refPres, fRhoAdd);


            float i2 = Conv.Unit(masscalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.m3_min, refTemp, refPres, fRhoAdd);

            float i3 = Conv.Unit(Mass, (byte) Conv.VF.m3_h, (byte) Conv.VF.m3_min, refTemp, refPres, fRhoAdd);

            float i4 = Conv.Unit(MassTemp, (byte) Conv.VF.m3_h, (byte) Conv.VF.m3_min, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "m³/min"));

            // Litres per hour are taken as m³/h times 1000 instead of going through Conv.Unit.
            i = maxcalc * 1000;

            i2 = masscalc * 1000;

            i3 = Mass * 1000;

            i4 = MassTemp * 1000;

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "ltr/h"));


            i = Conv.Unit(maxcalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_min, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(masscalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_min, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(Mass, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_min, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(MassTemp, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_min, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "ltr/min"));


            i = Conv.Unit(maxcalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_s, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(masscalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_s, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(Mass, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_s, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(MassTemp, (byte) Conv.VF.m3_h, (byte) Conv.VF.ltr_s, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "ltr/s"));


            i = Conv.Unit(maxcalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfh, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(masscalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfh, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(Mass, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfh, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(MassTemp, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfh, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "cfh"));


            i = Conv.Unit(maxcalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfm, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(masscalc, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfm, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(Mass, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfm, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(MassTemp, (byte) Conv.VF.m3_h, (byte) Conv.VF.cfm, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "cfm"));


            // Mass rows start again from the values in Nm³/h at the target reference, not from
            // the converted volume values above.
            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kgh, refTemp, refPres, fRhoAdd);

            // Each mass unit reuses the same four Nm³/h inputs, with the rounded pair in the
            // Change columns.
            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kgh, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kgh, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kgh, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "kg/h"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_m, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_m, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_m, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_m, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "kg/min"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_s, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_s, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_s, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.kg_s, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "kg/s"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_m, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_m, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_m, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_m, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "g/min"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_s, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_s, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_s, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.g_s, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "g/s"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.t_h, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.t_h, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.t_h, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.t_h, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "t/h"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_h, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_h, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_h, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_h, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "lb/h"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_m, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_m, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_m, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_m, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "lb/min"));


            i = Conv.Unit(MaxFlow, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_s, refTemp, refPres, fRhoAdd);

            i2 = Conv.Unit(FlowMin, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_s, refTemp, refPres, fRhoAdd);

            i3 = Conv.Unit(MaxFlowRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_s, refTemp, refPres, fRhoAdd);

            i4 = Conv.Unit(FlowMinRound, (byte) Conv.VF.Nm3_h, (byte) Conv.VF.lb_s, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i4, i, i3, "lb/s"));

            // MassTemp is reused here for the maximum velocity in m/s. This works only because
            // every row that read it as a rounded minimum flow was already added above.
            MassTemp = Conv.Unit(MaxVelocity, (byte) Conv.VF.Nm_s, (byte) Conv.VF.m_s, refTemp, refPres, fRhoAdd);
            i4 = Conv.Unit(VelocityMin, (byte) Conv.VF.Nm_s, (byte) Conv.VF.m_s, refTemp, refPres, fRhoAdd);

            // Velocity is not rounded, so the same value fills both the plain and the Change
            // columns.
            sensdatAdd.Add(new SensorData("Velocity", i4, i4, MassTemp, MassTemp, "m/s"));

            // The target unit index comes from ColValue, while the row label is the fixed text
            // fpm.
            i = Conv.Unit(MassTemp, (byte) Conv.VF.m_s, (byte) ColValue, refTemp, refPres, fRhoAdd);
            i2 = Conv.Unit(i4, (byte) Conv.VF.m_s, (byte) ColValue, refTemp, refPres, fRhoAdd);

            sensdatAdd.Add(new SensorData("", i2, i2, i, i, "fpm"));


            // Differential pressure rows are added only when no sensor data is selected.
            if ( !SensordataIsSelected )
            {
                double installationInnerDiaInMm = diameter;

                // Unlike the flow rows, this part uses the process pressure in bar and the process
                // temperature in °C, not the reference conditions.
                var installationInnerPresInbar =
                    Convert.ToDouble(
                        Conv.Unit(fProcessPressAdd,
                            (byte)Conv.GetUnitIndex(sProcessPressAddUnit),
                            (byte)Conv.GetUnitIndex("bar")));

                var installationInnerTempInCelsius =
                    Convert.ToDouble(
                        Conv.Unit(
                            fProcessTempAdd,
                            (byte)Conv.GetUnitIndex(sProcessTempAddUnit),
                            (byte)Conv.GetUnitIndex(
                                "°C")));


                double gasConstantRs = fRSAdd;



                // Both start as NaN and are passed by ref, so a value the call does not write
                // stays NaN in the row.
                double diffPress2CalcAtExpectedMaxNmVelocity = double.NaN;
                double diffPress2CalcAtRoundedMaxNmVelocity = double.NaN;

                //First calculate at maximum nominal velocity
                Conv.GetDiffPressOfVenturi(
                    normFlow:MaxFlow,
                    diameter:installationInnerDiaInMm,
                    pressure_bar:installationInnerPresInbar,
                    temperature_C:installationInnerTempInCelsius,
                    rs:gasConstantRs,
                    diffPress: ref diffPress2CalcAtExpectedMaxNmVelocity);

                //Then calculate at the rounded maximum flow
                Conv.GetDiffPressOfVenturi(
                    normFlow: MaxFlowRound,
                    diameter: installationInnerDiaInMm,
                    pressure_bar: installationInnerPresInbar,
                    temperature_C: installationInnerTempInCelsius,
                    rs: gasConstantRs,
                    diffPress: ref diffPress2CalcAtRoundedMaxNmVelocity);


                // The minimum is fixed at 0.04 mbar in both columns. The maximum columns hold the
                // pressure at the exact and at the rounded maximum flow, narrowed from double to
                // float.
                sensdatAdd.Add( new SensorData(
                    VarName: "DiffPress",
                    VarMinVal: 0.04f,
                    VarMinValChange: 0.04f,
                    VarMaxVal: (float)diffPress2CalcAtExpectedMaxNmVelocity,
                    VarMaxValChange: (float) diffPress2CalcAtRoundedMaxNmVelocity,
                    VarUnit: "mbar" ) );
            }


            // PLF depends only on the mm diameter and is stored in a field, but only when the gas
            // checks passed.
            fPLFAdd = Conv.GetPLF(diameter);


            // Reference rows fill only the maximum column, leaving zero in the minimum and Change
            // columns.
            sensrefdatAdd.Add(new SensorData("Inner diameter", 0, 0, diameter, 0, "mm"));
            i = Conv.Unit(diameter, (byte) Conv.VF.mm, (byte) Conv.VF.Inch);
            sensrefdatAdd.Add(new SensorData("", 0, 0, i, 0, "inch"));


            sensrefdatAdd.Add(new SensorData("Ref. pressure", 0, 0, refPres, 0, "mbar"));
            i = Conv.Unit(refPres, (byte) Conv.VF.mbar, (byte) Conv.VF.psi);
            sensrefdatAdd.Add(new SensorData("", 0, 0, i, 0, "psi"));
            i = Conv.Unit(refPres, (byte) Conv.VF.mbar, (byte) Conv.VF.hPa);
            sensrefdatAdd.Add(new SensorData("", 0, 0, i, 0, "hpa"));


            sensrefdatAdd.Add(new SensorData("Ref. temp", 0, 0, refTemp, 0, "°C"));
            i = Conv.Unit(refTemp, (byte) Conv.VF.C, (byte) Conv.VF.F);
            sensrefdatAdd.Add(new SensorData("", 0, 0, i, 0, "°F"));
        }
    }


    /// <summary>
    /// Flows below 15 are scaled by 1000/60, rounded down to a multiple of 5 and scaled back. E.g.
    /// 10 gives 166.67, then 165, then 9.9, while 12 gives 200 and stays 12. Flows of 15 or more
    /// round directly, so 47.3 becomes 45.
    /// </summary>
    private float RoundFlow(float round)
    {
        if ( round < 15 )
        {
            return RoundNextLower5(round * 1000 / 60) * 60f / 1000;
        }
        return RoundNextLower5(round);
    }

    /// <summary>
    /// The uint cast truncates a positive value, and the integer division then drops any remainder
    /// below 5. E.g. 47.9 gives 47, then 9, then 45, and 4.9 gives 0.
    /// </summary>
    private uint RoundNextLower5(float f)
    {
        return (uint)f / 5 * 5;
    }


    #endregion

    #region Commands

    /// <summary>
    /// The command is created on the first get and cached in its backing field, so later gets
    /// return the same instance, and every command below does the same.
    /// </summary>
    public RelayCommand ButtonLockCommand
    {
        get
        {
            return _ButtonLockCommand ??= new RelayCommand(() => { SwitchLock(); });
        }
    }

    /// <summary>
    /// Toggles IsLocked, with the two branches covering both states.
    /// </summary>
    private void SwitchLock()
    {
        if ( !IsLocked )
        {
            IsLocked = true;
        }
        else if ( IsLocked )
        {
            IsLocked = false;
        }
    }


    public RelayCommand ButtonSyncCommand
    {
        get
        {
            return _ButtonSyncCommand ??= new RelayCommand(() => { Sync(); });
        }
    }

    /// <summary>
    /// Only forwards to Synchronise.
    /// </summary>
    private void Sync()
    {
        Synchronise();
    }


    public RelayCommand OpenGasTable
    {
        get
        {
            return _OpenGasTable ??= new RelayCommand(() => { ShowGasList(); });
        }
    }

    /// <summary>
    /// Show is non-modal and returns at once, so each press opens another window.
    /// </summary>
    private void ShowGasList()
    {
        GasView gasTable = new();
        gasTable.Show();
    }


    public RelayCommand OpenCustomGasTable
    {
        get
        {
            return _OpenCustomGasTable ??= new RelayCommand(() => { ShowCustomGasTable(); });
        }
    }

    /// <summary>
    /// ShowDialog blocks until the window closes, so both gas lists are reloaded only after the
    /// user has finished editing custom gases.
    /// </summary>
    private void ShowCustomGasTable()
    {
        CustomGasView customGasTable = new();
        customGasTable.ShowDialog();

        LoadGasList(Src);
        LoadGasList(Add);
    }


    public RelayCommand OpenMixGasTable
    {
        get
        {
            return _OpenMixGasTable ??= new RelayCommand(() => { ShowMixGasTable(); });
        }
    }

    /// <summary>
    /// Works the same way as the custom gas dialog: it blocks until closed, then reloads the source
    /// and added gas lists.
    /// </summary>
    private void ShowMixGasTable()
    {
        MixGasView MixGas = new();
        MixGas.ShowDialog();

        LoadGasList(Src);
        LoadGasList(Add);
    }


    public RelayCommand OpenDataBase
    {
        get
        {
            return _OpenDataBase ??= new RelayCommand(() => { ShowDataBaseSet(); });
        }
    }

    /// <summary>
    /// Modal, with no follow-up work after the window closes.
    /// </summary>
    private void ShowDataBaseSet()
    {
        DataBaseSettingsView dataBaseSettingView = new();
        dataBaseSettingView.ShowDialog();
    }


    public RelayCommand OpenInfo
    {
        get
        {
            return _OpenInfo ??= new RelayCommand(() => { ShowInfo(); });
        }
    }

    /// <summary>
    /// Modal, with no follow-up work after the window closes.
    /// </summary>
    private void ShowInfo()
    {
        AboutView info = new();
        info.ShowDialog();
    }


    public RelayCommand ShowCalculator
    {
        get
        {
            return _ShowCalculator ??= new RelayCommand(() => { Calculator(); });
        }
    }

    /// <summary>
    /// Non-modal like the gas list, so several calculator windows can be open at once.
    /// </summary>
    private void Calculator()
    {
        CalcView calc1 = new();
        calc1.Show();
    }


    public RelayCommand FillSage
    {
        get
        {
            return _FillSage ??= new RelayCommand(() => { SageTable(); });
        }
    }

    /// <summary>
    /// Lets the user pick one .xlsx file and passes its path to ProcessExcel. ShowDialog returns a
    /// nullable bool, and only an explicit true counts, so cancelling or closing the dialog does
    /// nothing.
    /// </summary>
    private void SageTable()
    {
        OpenFileDialog dialog = new();

        // Set filter options and filter index.
        dialog.DefaultExt = ".xlsx";
        dialog.Filter = "XLSX Files (*.xlsx)|*.xlsx";

        // Call the ShowDialog method to show the dialog box.
        bool? userClickedOk = dialog.ShowDialog();

        // Process input if the user clicked OK.
        if ( userClickedOk == true )
        {
            // Process the file if the user clicked OK.
            string filePath = dialog.FileName;
            ProcessExcel(filePath);
        }
    }


    public RelayCommand ShowSensorToUse
    {
        get
        {
            return _ShowSensorToUse ??= new RelayCommand(() => { ShowSuggestedSensor(); });
        }
    }

    /// <summary>
    /// Toggles the suggested-sensor panel and saves the new state to the user settings each time.
    /// The source calculation reruns only when the panel is being shown.
    /// </summary>
    private void ShowSuggestedSensor()
    {
        if ( !SuggestedSensorVisibility )
        {
            SuggestedSensorVisibility = true;

            Settings.Default.xSuggestedSensor = true;
            Settings.Default.Save();

            CalcSrc(nameof(ShowSuggestedSensor));
        }
        else
        {
            SuggestedSensorVisibility = false;

            Settings.Default.xSuggestedSensor = false;
            Settings.Default.Save();
        }
    }

    #endregion
}
