/*
 * Controls the source and additional panels of the flow calculator. The helpers decide which
 * subtype lists, gas-property inputs, process-parameter inputs and output-table columns are shown
 * for the selected sensor type. They also resolve the pipe diameter and copy the main panel's
 * settings into the additional panel, and CalcSrc turns the entered value into the source panel's
 * result tables. Most helpers come as a main and an Add twin, the twin reading and writing the
 * Add-suffixed properties, while SensordataIsSelected is shared by both. CalcSrc reads
 * fDiameterCalc, so UpdateDiameter must have run for the current selection before it. Each CalcSrc
 * run replaces sensdat and sensrefdat and sets OutputValue, OutputUnit and fPLF, plus
 * VelocityByDefRef when the suggested-sensor area is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using FlowCalc.Data;
using MvvmFoundation.Wpf;
using VA_Common.Convert;

namespace FlowCalc.ViewModel
{
    public partial class FlowCalcVM : ObservableObject
    {
        #region Support functions

        #region Update sensortype

        /// <summary>
        /// Maps the selected sensor type to its subtype list and default subtype. VA types show the
        /// first list, preselecting index 0 for VA500 and VA550 and index 1 for VA520, VA521,
        /// VA525, VA570 and VA571. Both VD types show the second list and preselect its index 0. An
        /// index matching no case leaves both list visibilities and both subtype indices as they
        /// were.
        /// </summary>
        private void UpdateSensType()
        {
            switch (SensortypIdx)
            {
                case (int)Data.E_SENS_TYP.VA500:
                    SetVASubtypes();
                    SubtypIdx = 0;
                    break;
                case (int)Data.E_SENS_TYP.VA520:
                    SetVASubtypes();
                    SubtypIdx = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA521:
                    SetVASubtypes();
                    SubtypIdx = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA525:
                    SetVASubtypes();
                    SubtypIdx = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA550:
                    SetVASubtypes();
                    SubtypIdx = 0;
                    break;
                case (int)Data.E_SENS_TYP.VA570:
                    SetVASubtypes();
                    SubtypIdx = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA571:
                    SetVASubtypes();
                    SubtypIdx = 1;
                    break;
                case (int)Data.E_SENS_TYP.VD500_550:
                    SetVD5xxSubtypes();
                    // For VD types only SubtypIdx2 is reset; SubtypIdx keeps whatever value it
                    // had, and the reverse holds for the VA cases above.
                    SubtypIdx2 = 0;
                    break;
                case (int)Data.E_SENS_TYP.VD520_570:
                    SetVD5xxSubtypes();
                    SubtypIdx2 = 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same mapping as UpdateSensType for the additional panel: it reads SensortypIdxAdd and
        /// writes only the Add subtype indices and Add list visibilities, so the main panel is left
        /// untouched.
        /// </summary>
        private void UpdateSensTypeAdd()
        {
            switch (SensortypIdxAdd)
            {
                case (int)Data.E_SENS_TYP.VA500:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 0;
                    break;
                case (int)Data.E_SENS_TYP.VA520:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA521:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA525:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA550:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 0;
                    break;
                case (int)Data.E_SENS_TYP.VA570:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 1;
                    break;
                case (int)Data.E_SENS_TYP.VA571:
                    SetVASubtypesAdd();
                    SubtypIdxAdd = 1;
                    break;
                case (int)Data.E_SENS_TYP.VD500_550:
                    SetVD5xxSubtypesAdd();
                    SubtypIdx2Add = 0;
                    break;
                case (int)Data.E_SENS_TYP.VD520_570:
                    SetVD5xxSubtypesAdd();
                    SubtypIdx2Add = 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the first subtype list and hides the second; setting both flags in one place keeps
        /// the two lists from being visible together.
        /// </summary>
        private void SetVASubtypes()
        {
            SubtypListVisibility = Visibility.Visible;
            SubtypList2Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Add-panel twin of SetVASubtypes.
        /// </summary>
        private void SetVASubtypesAdd()
        {
            SubtypListVisibilityAdd = Visibility.Visible;
            SubtypList2VisibilityAdd = Visibility.Collapsed;
        }

        /// <summary>
        /// Inverse of SetVASubtypes: the second list is shown and the first hidden, used for both
        /// VD sensor types.
        /// </summary>
        private void SetVD5xxSubtypes()
        {
            SubtypListVisibility = Visibility.Collapsed;
            SubtypList2Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Add-panel twin of SetVD5xxSubtypes.
        /// </summary>
        private void SetVD5xxSubtypesAdd()
        {
            SubtypListVisibilityAdd = Visibility.Collapsed;
            SubtypList2VisibilityAdd = Visibility.Visible;
        }

        #endregion

        #region Update OutputTable visibility

        /// <summary>
        /// Chooses which columns of the output table are visible for the main (Src) or additional
        /// (Add) panel. VA500, VA550 and VD500_550 show the Min and Max columns and hide RangeMin
        /// and Range; VA520, VA521, VA525, VA570, VA571 and VD520_570 do the reverse. Every branch
        /// sets all four flags, so the previous state never leaks into the new one.
        /// </summary>
        private void SetVisibilityOfOutputTable(CalcTypeEnum calcType)
        {
            if (calcType == CalcTypeEnum.Src)
            {
                if (SensortypIdx == (int)Data.E_SENS_TYP.VA500 ||
                    SensortypIdx == (int)Data.E_SENS_TYP.VA550)
                {
                    MinVisibility = true;
                    RangeMinVisibility = false;

                    MaxVisibility = true;
                    RangeVisibility = false;
                }
                else if (SensortypIdx == (int)Data.E_SENS_TYP.VA520 ||
                         SensortypIdx == (int)Data.E_SENS_TYP.VA570 ||
                         SensortypIdx == (int)Data.E_SENS_TYP.VA571 ||
                         SensortypIdx == (int)Data.E_SENS_TYP.VA521 ||
                         SensortypIdx == (int)Data.E_SENS_TYP.VA525)
                {
                    MinVisibility = false;
                    RangeMinVisibility = true;

                    MaxVisibility = false;
                    RangeVisibility = true;
                }
                else if (SensortypIdx == (int)Data.E_SENS_TYP.VD500_550)
                {
                    MinVisibility = true;
                    RangeMinVisibility = false;

                    MaxVisibility = true;
                    RangeVisibility = false;
                }
                else if (SensortypIdx == (int)Data.E_SENS_TYP.VD520_570)
                {
                    MinVisibility = false;
                    RangeMinVisibility = true;

                    MaxVisibility = false;
                    RangeVisibility = true;
                }
                else
                {
                    // A sensor type index not listed above throws, so any new E_SENS_TYP value
                    // needs a branch here, or selecting it raises NotImplementedException.
                    throw new NotImplementedException("Definition missing!");
                }
            }

            // A separate if rather than else-if, but calcType can equal only one value, so at most
            // one block runs; a CalcTypeEnum value other than Src or Add changes no flag.
            if (calcType == CalcTypeEnum.Add)
            {
                if (SensortypIdxAdd == (int)Data.E_SENS_TYP.VA500 ||
                     SensortypIdxAdd == (int)Data.E_SENS_TYP.VA550)
                {
                    MinVisibilityAdd = true;
                    RangeMinVisibilityAdd = false;

                    MaxVisibilityAdd = true;
                    RangeVisibilityAdd = false;
                }
                else if (SensortypIdxAdd == (int)Data.E_SENS_TYP.VA520 ||
                         SensortypIdxAdd == (int)Data.E_SENS_TYP.VA570 ||
                         SensortypIdxAdd == (int)Data.E_SENS_TYP.VA571 ||
                         SensortypIdxAdd == (int)Data.E_SENS_TYP.VA521 ||
                         SensortypIdxAdd == (int)Data.E_SENS_TYP.VA525)
                {
                    MinVisibilityAdd = false;
                    RangeMinVisibilityAdd = true;

                    MaxVisibilityAdd = false;
                    RangeVisibilityAdd = true;
                }
                else if (SensortypIdxAdd == (int)Data.E_SENS_TYP.VD500_550)
                {
                    MinVisibilityAdd = true;
                    RangeMinVisibilityAdd = false;

                    MaxVisibilityAdd = true;
                    RangeVisibilityAdd = false;
                }
                else if (SensortypIdxAdd == (int)Data.E_SENS_TYP.VD520_570)
                {
                    MinVisibilityAdd = false;
                    RangeMinVisibilityAdd = true;

                    MaxVisibilityAdd = false;
                    RangeVisibilityAdd = true;
                }
                else
                {
                    // Unknown sensor types in the additional panel throw by the same rule as the
                    // Src branch.
                    throw new NotImplementedException("Definition missing!");
                }
            }
        }

        #endregion

        #region Update Gasproperties

        /// <summary>
        /// Decides which gas-property inputs the main panel shows. VD types hide the factor input
        /// and show the RS input whatever SensordataIsSelected is. Other types show both when no
        /// sensor data is selected and only the factor when it is. The sensor type comes in as a
        /// parameter instead of being read from SensortypIdx.
        /// </summary>
        private void UpdateGasProperties(E_SENS_TYP eSensType)
        {
            if (eSensType == E_SENS_TYP.VD500_550 || eSensType == E_SENS_TYP.VD520_570)
            {
                FactorVisibility = Visibility.Collapsed;
                RSVisibility = Visibility.Visible;
            }
            else if (!SensordataIsSelected)
            {
                FactorVisibility = Visibility.Visible;
                RSVisibility = Visibility.Visible;
            }
            else
            {
                FactorVisibility = Visibility.Visible;
                RSVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Add-panel twin of UpdateGasProperties; it reads the same shared SensordataIsSelected
        /// flag, so that flag governs both panels' rules.
        /// </summary>
        private void UpdateGasPropertiesAdd(E_SENS_TYP eSensType)
        {
            if (eSensType == E_SENS_TYP.VD500_550 || eSensType == E_SENS_TYP.VD520_570)
            {
                FactorVisibilityAdd = Visibility.Collapsed;
                RSVisibilityAdd = Visibility.Visible;
            }
            else if (!SensordataIsSelected)
            {
                FactorVisibilityAdd = Visibility.Visible;
                RSVisibilityAdd = Visibility.Visible;
            }
            else
            {
                FactorVisibilityAdd = Visibility.Visible;
                RSVisibilityAdd = Visibility.Collapsed;
            }
        }

        #endregion

        #region Update visibility Process Pressure

        /// <summary>
        /// Chooses between the two process-parameter input groups, reading the backing fields
        /// _SensortypIdx and _SubtypIdx2 rather than the properties. Non-VD types show the first
        /// group, and a VD type with second-list subtype index 2 shows the second group. Any other
        /// VD subtype hides both; for example VD500_550 with _SubtypIdx2 = 0 collapses both groups.
        /// Index 2 is also the case where CalcSrc uses a scale factor of 1.
        /// </summary>
        private void UpdateProcessParameterVisibility()
        {
            if (_SensortypIdx != (int)Data.E_SENS_TYP.VD500_550 && _SensortypIdx != (int)Data.E_SENS_TYP.VD520_570)
            {
                ProcessParameterVisibility = Visibility.Visible;
                ProcessParameter2Visibility = Visibility.Collapsed;
            }
            else if (_SubtypIdx2 == 2)
            {
                ProcessParameterVisibility = Visibility.Collapsed;
                ProcessParameter2Visibility = Visibility.Visible;
            }
            else
            {
                ProcessParameterVisibility = Visibility.Collapsed;
                ProcessParameter2Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Add-panel twin reading _SensortypIdxAdd and _SubtypIdx2Add; its branches and outcomes
        /// match UpdateProcessParameterVisibility.
        /// </summary>
        private void UpdateProcessParameterVisibilityAdd()
        {
            if (_SensortypIdxAdd != (int)Data.E_SENS_TYP.VD500_550 && _SensortypIdxAdd != (int)Data.E_SENS_TYP.VD520_570)
            {
                ProcessParameterVisibilityAdd = Visibility.Visible;
                ProcessParameter2VisibilityAdd = Visibility.Collapsed;
            }
            else if (_SubtypIdx2Add == 2)
            {
                ProcessParameterVisibilityAdd = Visibility.Collapsed;
                ProcessParameter2VisibilityAdd = Visibility.Visible;
            }
            else
            {
                ProcessParameterVisibilityAdd = Visibility.Collapsed;
                ProcessParameter2VisibilityAdd = Visibility.Collapsed;
            }
        }

        #endregion

        #region Update conversion factor, pipe diameter

        // pipe diameter

        private void UpdateDiameter(CalcTypeEnum calcType)
        {
            // Resolves the calculation diameter (fDiameterCalc) and the displayed diameter
            // (fDiameterShow) for the chosen panel. A USERDEF entry takes the shown value as the
            // calculation value unchanged, so it is treated as already in the panel's length unit.
            // Any other entry has its table diameter converted from millimetres into the panel's
            // length unit, and its display value is copied from the table. Example: a table
            // diameter of 50 with _UnitLengthId "mm" gives fDiameterCalc 50. The millimetre
            // reference unit set here serves both branches.
            _sRefLengthUnitSrc = "mm";

            if (calcType == CalcTypeEnum.Src)
            {
                // Compared as an exact string, so only an entry named exactly USERDEF is treated
                // as user-defined; xUserDiameter records which case applied.
                if (Diameter[_DiaIdx].sDiameter == "USERDEF")
                {
                    xUserDiameter = true;
                    fDiameterCalc = fDiameterShow;
                }
                else
                {
                    xUserDiameter = false;
                    fDiameterCalc = Conv.ConvLength(Diameter[_DiaIdx].fDiameter, _sRefLengthUnitSrc, _UnitLengthId);
                    fDiameterShow = Diameter[_DiaIdx].fDiaShow;
                }
            }
            else
            {
                // The Add branch uses DiameterAdd, _DiaIdxAdd and _UnitLengthIdAdd but the same
                // millimetre reference unit as the Src branch.
                if (DiameterAdd[_DiaIdxAdd].sDiameter == "USERDEF")
                {
                    xUserDiameterAdd = true;
                    fDiameterCalcAdd = fDiameterShowAdd;
                }
                else
                {
                    xUserDiameterAdd = false;
                    fDiameterCalcAdd = Conv.ConvLength(DiameterAdd[_DiaIdxAdd].fDiameter, _sRefLengthUnitSrc, _UnitLengthIdAdd);
                    fDiameterShowAdd = DiameterAdd[_DiaIdxAdd].fDiaShow;
                }
            }
        }

        #endregion

        #region Synchronise Main and Add and visa verse

        /// <summary>
        /// Copies the main panel's inputs into the additional panel so both share gas, diameter,
        /// units, reference conditions and process conditions. The sensor type, subtypes and source
        /// reference conditions are copied only when SensordataIsSelected is set; otherwise the Add
        /// panel keeps its own sensor choice. Every copy goes through an Add property, so each
        /// setter runs once per copied value.
        /// </summary>
        private void Synchronise()
        {
            if (SensordataIsSelected)
            {
                // The subtype indices are assigned after the sensor type, so the copied subtypes
                // are the values left in place even if the type assignment changes the Add subtype
                // indices as a side effect.
                SensortypIdxAdd = SensortypIdx;
                SubtypIdxAdd = SubtypIdx;
                SubtypIdx2Add = SubtypIdx2;
            }

            IsUserGasCheckAdd = IsUserGasCheck;
            // DiaIdxAdd is written before fDiameterShowAdd, so the main panel's shown diameter is
            // the last value written into the Add panel's shown diameter.
            DiaIdxAdd = DiaIdx;
            UnitLengthIdAdd = UnitLengthId;
            UnitPressAdd = UnitPress;
            UnitTempAdd = UnitTemp;
            GasIdxAdd = GasIdx;
            fDiameterShowAdd = fDiameterShow;
            fRefPresAdd = fRefPres;
            fRefTempAdd = fRefTemp;
            fDestFactorAdd = fDestFactor;
            fRhoAdd = fRho;
            fRSAdd = fRS;
            fProcessPressAdd = fProcessPress;
            fProcessTempAdd = fProcessTemp;
            sProcessPressAddUnit = sProcessPressUnit;
            sProcessTempAddUnit = sProcessTempUnit;
            fProcessPressRelAdd = fProcessPressRel;
            sProcessPressRelAddUnit = sProcessPressRelUnit;

            // Source reference pressure, temperature and their units follow the same
            // SensordataIsSelected rule as the sensor type above.
            if (SensordataIsSelected)
            {
                fRefPresSrcAdd = fRefPresSrc;
                fRefTempSrcAdd = fRefTempSrc;
                UnitPressSrcAdd = UnitPressSrc;
                UnitTempSrcAdd = UnitTempSrc;
            }
        }

        #endregion

        #region User selects different flow unit (m³/h etc) in Source or Add panel --> calculate

        /// <summary>
        /// Computes the source panel's flow, velocity, differential-pressure and reference tables
        /// from the entered value fValue, the selected sensor, the pipe diameter and the gas. The
        /// value is normalised to Nm/s or Nm³/h at the source reference conditions and scaled by
        /// the destination-to-source factor ratio. It is then converted between velocity and flow
        /// using the inner diameter and expressed in many volume, mass and velocity units at the
        /// output reference conditions. Most rows carry both an unrounded value and one derived
        /// from the rounded max flow.
        /// </summary>
        private void CalcSrc(string sCallBy)
        {
            // Skips all work inside the WPF designer, where the default value of
            // IsInDesignModeProperty is true, so design-time previews never reach the converters.
            if (!(bool)DesignerProperties.IsInDesignModeProperty
                    .GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                float fOutputValue; // towards different unit in panel
                float fDerivedTemperature;
                float fProcessIndependentTemperature;
                float fDerivedPressure;
                float fProcessIndependentPressure;

                #region derive ColScaleFactor

                // Ratio applied to the normalised value. VD types with second-list subtype index 2
                // use 1, and all others use fDestFactor / fSrcFactor; for example 1 / 0.8 = 1.25,
                // which raises a normalised velocity of 10 to 12.5.
                float fScaleFactor;

                if ((SensortypIdx == (int)Data.E_SENS_TYP.VD500_550 || SensortypIdx == (int)Data.E_SENS_TYP.VD520_570) && SubtypIdx2 == 2)
                {
                    fScaleFactor = 1;
                }
                else
                {
                    fScaleFactor = fDestFactor / fSrcFactor;
                }

                #endregion

                // Both result tables are replaced before the GasIdx check below. When that check
                // returns early, the panel is left with empty tables while OutputValue and
                // OutputUnit keep their previous values.
                sensdat = new ObservableCollection<SensorData>();
                sensrefdat = new ObservableCollection<SensorData>();

                // derive temp & pres in °C and mbar
                fDerivedTemperature = Conv.Unit(fRefTempSrc, (byte)Conv.GetUnitIndex(UnitTempSrc), (byte)Conv.GetUnitIndex("°C"), 0, 1013.25F, 1, 0);
                // The source reference conditions (fRefTempSrc, fRefPresSrc) normalise the input,
                // whereas fRefTemp and fRefPres, named process independent here, are used for
                // every value written to the output tables.
                fProcessIndependentTemperature = Conv.Unit(fRefTemp, (byte)Conv.GetUnitIndex(UnitTemp), (byte)Conv.GetUnitIndex("°C"), 0, 1013.25F, 1, 0);

                fDerivedPressure = Conv.Unit(fRefPresSrc, (byte)Conv.GetUnitIndex(UnitPressSrc), (byte)Conv.GetUnitIndex("mbar"), 0, 1013.25F, 1, 0);
                fProcessIndependentPressure = Conv.Unit(fRefPres, (byte)Conv.GetUnitIndex(UnitPress), (byte)Conv.GetUnitIndex("mbar"), 0, 1013.25F, 1, 0);

                float nmh;
                float nmqMin;

                // VD types take their max and min from the second subtype list's speeds, each with
                // its own unit, while all other types use fValue and the VA5xx minimum. Both are
                // converted to Nm/s at the source reference conditions with fRho.
                if (SensortypIdx == (int)Data.E_SENS_TYP.VD500_550 || SensortypIdx == (int)Data.E_SENS_TYP.VD520_570)
                {
                    nmh = Conv.Unit(Convert.ToSingle(_dSubtype2MaxSpeed), (byte)Conv.GetUnitIndex(_sSubtype2MaxSpeedUnit), (byte)Conv.GetUnitIndex("Nm/s"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                    nmqMin = Conv.Unit(Convert.ToSingle(_dSubtype2MinSpeed), (byte)Conv.GetUnitIndex(_sSubtype2MinSpeedUnit), (byte)Conv.GetUnitIndex("Nm/s"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                }
                else
                {
                    // all others
                    // reference temperature and reference pressure to convert from Nm³/h and Nm³/min to Nm/h for velocity calculations
                    nmh = Conv.Unit(fValue, (byte)Conv.GetUnitIndex(sValueUnit), (byte)Conv.GetUnitIndex("Nm/s"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                    // The minimum for non-VD types comes from _fValueMinVa5xxSrc in
                    // _sValueMinUnitVa5xx, independent of the unit chosen for fValue.
                    nmqMin = Conv.Unit(_fValueMinVa5xxSrc, (byte)Conv.GetUnitIndex(_sValueMinUnitVa5xx), (byte)Conv.GetUnitIndex("Nm/s"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                }

                // NaN marks a result not obtained; it stays NaN if neither the velocity nor the
                // flow reading succeeds and is then passed as is into the later conversions.
                float nmVelocity = float.NaN;
                float nmFlow = float.NaN;

                float nmVelocityMin = float.NaN;
                float nmFlowMin = float.NaN;

                // fDiameterCalc is in the panel's length unit, while the velocity and flow
                // converters below take the inner diameter in millimetres.
                float fInnerDiameterInMm = Conv.ConvLength(fDiameterCalc, _UnitLengthId, "mm");

                // The velocity path is taken only when both max and min converted to Nm/s. Each
                // value is scaled as a velocity and turned into an Nm³/h flow through the pipe
                // cross-section; for example nmh 10 with factor 1.25 gives nmVelocity 12.5 before
                // VelocityToFlow.
                if (!float.IsNaN(nmh) && !float.IsNaN(nmqMin))
                {
                    nmVelocity = nmh * fScaleFactor;
                    nmFlow = Conv.VelocityToFlow(nmVelocity, fInnerDiameterInMm, true);
                    nmVelocityMin = nmqMin * fScaleFactor;
                    nmFlowMin = Conv.VelocityToFlow(nmVelocityMin, fInnerDiameterInMm, true);
                }
                else
                {
                    //
                    // all others
                    //
                    nmh = Conv.Unit(fValue, (byte)Conv.GetUnitIndex(sValueUnit), (byte)Conv.GetUnitIndex("Nm³/h"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                    // When either max or min could not be read as a velocity, both are re-read as
                    // flows in Nm³/h, scaled, and turned into velocities. This fallback reads
                    // fValue and _fValueMinVa5xxSrc even for VD types, and each of max and min
                    // stays NaN if its own conversion still fails.
                    if (!float.IsNaN(nmh))
                    {
                        nmFlow = nmh * fScaleFactor;
                        nmVelocity = Conv.FlowToVelocity(nmFlow, fInnerDiameterInMm, true);
                    }

                    // The minimum is converted independently, so max can succeed while min stays
                    // NaN, or the other way round.
                    nmqMin = Conv.Unit(_fValueMinVa5xxSrc, (byte)Conv.GetUnitIndex(_sValueMinUnitVa5xx), (byte)Conv.GetUnitIndex("Nm³/h"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                    if (!float.IsNaN(nmqMin))
                    {
                        nmFlowMin = nmqMin * fScaleFactor;
                        nmVelocityMin = Conv.FlowToVelocity(nmFlowMin, fInnerDiameterInMm, true);
                    }
                }

                float fOutFlow;
                float fOutFlowMin;

                float valueInSourceFactor = float.NaN;
                float outFlowInSourceFactor = float.NaN;
                float valueMinInSourceFactor = float.NaN;
                float outFlowMinInSourceFactor = float.NaN;

                // A negative GasIdx ends the calculation here, before Gas1 is indexed with it;
                // only the emptied tables remain.
                if (GasIdx < 0)
                {
                    return;
                }

                // For gas named exactly "Air", the max flow is rounded in m³/h at the source
                // reference conditions and then converted back to Nm³/h. For other gases RoundFlow
                // is applied to the Nm³/h value directly. Either way the rounded value is then
                // expressed in m³/h at the output reference conditions, and the minimum goes
                // through the same conversions without rounding.
                if (Gas1[GasIdx].sName == "Air")
                {
                    // temporary holds the max flow in m³/h at the source reference conditions;
                    // RoundFlow is applied to it before converting back, so the rounding lands on
                    // the actual-volume figure.
                    float temporary = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fDerivedTemperature, fDerivedPressure, fRho, 0);
                    valueInSourceFactor = Conv.Unit(RoundFlow(temporary), (byte)Conv.VF.m3_h, (byte)Conv.VF.Nm3_h, fDerivedTemperature, fDerivedPressure, fRho, 0);
                    outFlowInSourceFactor = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);

                    temporary = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fDerivedTemperature, fDerivedPressure, fRho, 0);
                    // The min round trip has no RoundFlow, so valueMinInSourceFactor only changes
                    // by the back-and-forth conversion.
                    valueMinInSourceFactor = Conv.Unit(temporary, (byte)Conv.VF.m3_h, (byte)Conv.VF.Nm3_h, fDerivedTemperature, fDerivedPressure, fRho, 0);
                    outFlowMinInSourceFactor = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                }
                else
                {
                    valueInSourceFactor = RoundFlow(nmFlow);
                    outFlowInSourceFactor = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);

                    valueMinInSourceFactor = nmFlowMin;
                    outFlowMinInSourceFactor = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                }

                // fOutFlow and fOutFlowMin are the unrounded counterparts in m³/h at the output
                // reference conditions; each volume row pairs them with the source-factor values.
                fOutFlow = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutFlowMin = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.m3_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);

                //
                // Make data collection
                //
                //sensor data
                sensdat.Add(new SensorData("Flow", fOutFlowMin, outFlowMinInSourceFactor, fOutFlow, outFlowInSourceFactor, "m³/h"));
                // The headline result starts as the rounded max flow in m³/h and may be switched
                // to ltr/min further down.
                OutputValue = outFlowInSourceFactor;
                OutputUnit = "m³/h";

                // Each volume row converts the four m³/h values into one unit and adds them in the
                // order unrounded min, source-factor min, unrounded max, source-factor max. Only
                // the first row of a group carries a label.
                fOutputValue = Conv.Unit(fOutFlow, (byte)Conv.VF.m3_h, (byte)Conv.VF.m3_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                float fOutputValue2 = Conv.Unit(fOutFlowMin, (byte)Conv.VF.m3_h, (byte)Conv.VF.m3_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                float fFloValue = Conv.Unit(outFlowInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.m3_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                float fFloValue2 = Conv.Unit(outFlowMinInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.m3_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue, "m³/min"));

                // Litres per hour need no unit conversion because 1 m³/h is 1000 ltr/h, so all
                // four values are multiplied by 1000; for example 0.5 m³/h gives 500 ltr/h.
                fOutputValue = fOutFlow * 1000;
                fOutputValue2 = fOutFlowMin * 1000;
                fFloValue = outFlowInSourceFactor * 1000;
                fFloValue2 = outFlowMinInSourceFactor * 1000;
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "ltr/h"));

                fOutputValue = Conv.Unit(fOutFlow, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(fOutFlowMin, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(outFlowInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(outFlowMinInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_min, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "ltr/min"));
                // Small flows are shown in ltr/min instead, from the same rounded, source-factor
                // based flow.
                if (OutputValue < 15)
                {
                    // fFloValue holds the ltr/min source-factor max computed just above, so this
                    // switch must stay right after the ltr/min row. For example, OutputValue 12
                    // m³/h is below 15 and becomes 200 ltr/min.
                    OutputValue = fFloValue;
                    OutputUnit = "ltr/min";
                }

                // The ltr/s, cfh and cfm rows follow the same four-value pattern from the m³/h
                // values.
                fOutputValue = Conv.Unit(fOutFlow, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(fOutFlowMin, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(outFlowInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(outFlowMinInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.ltr_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "ltr/s"));

                fOutputValue = Conv.Unit(fOutFlow, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(fOutFlowMin, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(outFlowInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(outFlowMinInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "cfh"));

                fOutputValue = Conv.Unit(fOutFlow, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfm, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(fOutFlowMin, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfm, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(outFlowInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfm, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(outFlowMinInSourceFactor, (byte)Conv.VF.m3_h, (byte)Conv.VF.cfm, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "cfm"));


                //
                //New conversions
                //

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kgh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                // Mass rows start from Nm³/h values instead: nmFlow, nmFlowMin and the
                // source-factor values before their m³/h conversion. Each conversion passes fRho
                // with the output reference temperature and pressure.
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kgh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kgh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kgh, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "kg/h"));

                // kg/min, kg/s, g/min, g/s, t/h and the pound rows repeat the kg/h pattern with
                // only the target unit changed.
                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "kg/min"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.kg_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "kg/s"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "g/min"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.g_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "g/s"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.t_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.t_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.t_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.t_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "t/h"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_h, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "lb/h"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_m, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "lb/min"));

                fOutputValue = Conv.Unit(nmFlow, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(nmFlowMin, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue = Conv.Unit(valueInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fFloValue2 = Conv.Unit(valueMinInSourceFactor, (byte)Conv.VF.Nm3_h, (byte)Conv.VF.lb_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fFloValue2, fOutputValue, fFloValue,
                    "lb/s"));

                //
                //velocity
                //
                fOutputValue = Conv.Unit(nmVelocity, (byte)Conv.VF.Nm_s, (byte)Conv.VF.m_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                // Velocity rows convert the Nm/s results to m/s at the output reference
                // conditions; with no rounded counterpart, the same value fills both the plain and
                // the source-factor column.
                fOutputValue2 = Conv.Unit(nmVelocityMin, (byte)Conv.VF.Nm_s, (byte)Conv.VF.m_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("Velocity", fOutputValue2, fOutputValue2, fOutputValue, fOutputValue, "m/s"));

                // Converts the m/s values just computed into the unit whose index is held in
                // ColValue, so it relies on fOutputValue and fOutputValue2 still holding m/s from
                // the lines above.
                fOutputValue = Conv.Unit(fOutputValue, (byte)Conv.VF.m_s, (byte)ColValue, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                fOutputValue2 = Conv.Unit(fOutputValue2, (byte)Conv.VF.m_s, (byte)ColValue, fProcessIndependentTemperature, fProcessIndependentPressure, fRho, 0);
                sensdat.Add(new SensorData("", fOutputValue2, fOutputValue2, fOutputValue, fOutputValue,
                    "fpm"));

                //
                // diffpress
                //
                if (!SensordataIsSelected)
                {
                    // Differential pressure is added only when no sensor data is selected. It uses
                    // the inner diameter, the process pressure in bar, the process temperature in
                    // °C, and fRS.
                    double diameterInMm = fInnerDiameterInMm;
                    double pressureInBar = Convert.ToDouble(Conv.Unit(fProcessPress,
                        (byte)Conv.GetUnitIndex(sProcessPressUnit),
                        (byte)Conv.GetUnitIndex("bar"), 0, 1013.25F, 1, 0));
                    double temperatureInCelsius = Convert.ToDouble(Conv.Unit(fProcessTemp,
                        (byte)Conv.GetUnitIndex(sProcessTempUnit),
                        (byte)Conv.GetUnitIndex("°C"),
                        0, 1013.25F, 1, 0));
                    double rs = fRS;
                    // Both start as NaN, so a value the converter leaves unwritten shows as NaN in
                    // the table.
                    double diffPressAtMaxFlow = Double.NaN;
                    double diffPressAtRoundedMaxFlow = Double.NaN;

                    // Computed twice, once from the unrounded max flow nmFlow and once from the
                    // source-factor max flow, both in Nm³/h, to match the max and rounded-max
                    // columns.
                    Conv.GetDiffPressOfVenturi(nmFlow, diameterInMm, pressureInBar, temperatureInCelsius, rs,
                        ref diffPressAtMaxFlow);
                    Conv.GetDiffPressOfVenturi(valueInSourceFactor, diameterInMm, pressureInBar, temperatureInCelsius, rs,
                        ref diffPressAtRoundedMaxFlow);

                    // The min columns hold the fixed value 0.04 rather than a computed minimum.
                    sensdat.Add(new SensorData("DiffPress", 0.04f,
                        0.04f,
                        (float)diffPressAtMaxFlow,
                        (float)diffPressAtRoundedMaxFlow,
                        "mbar"));
                }

                // fPLF depends only on the inner diameter in millimetres and is set on every run
                // that passes the gas check.
                fPLF = Conv.GetPLF(fInnerDiameterInMm);

                // Ref data
                sensrefdat.Add(new SensorData("Inner diameter", 0f, 0f, fInnerDiameterInMm, 0, "mm"));
                // Reference rows fill only the max column, with the other columns zero. They list
                // the inner diameter, the output reference pressure and the output reference
                // temperature, each followed by rows in further units.
                fOutputValue = Conv.Unit(fInnerDiameterInMm, (byte)Conv.VF.mm, (byte)Conv.VF.Inch, 0, 1013.25F, 1, 0);
                sensrefdat.Add(new SensorData("", 0, 0, fOutputValue, 0, "inch"));

                sensrefdat.Add(new SensorData("Ref. pressure", 0f, 0f, fProcessIndependentPressure, 0, "mbar"));
                fOutputValue = Conv.Unit(fProcessIndependentPressure, (byte)Conv.VF.mbar, (byte)Conv.VF.psi, 0, 1013.25F, 1, 0);
                sensrefdat.Add(new SensorData("", 0, 0, fOutputValue, 0, "psi"));
                fOutputValue = Conv.Unit(fProcessIndependentPressure, (byte)Conv.VF.mbar, (byte)Conv.VF.hPa, 0, 1013.25F, 1, 0);
                sensrefdat.Add(new SensorData("", 0, 0, fOutputValue, 0, "hpa"));
                sensrefdat.Add(new SensorData("Ref. temp", 0f, 0f, fProcessIndependentTemperature, 0, "°C"));
                fOutputValue = Conv.Unit(fProcessIndependentTemperature, (byte)Conv.VF.C, (byte)Conv.VF.F, 0, 1013.25F, 1, 0);
                sensrefdat.Add(new SensorData("", 0, 0, fOutputValue, 0, "°F"));

                //
                // Suggested sensor
                //
                if (SuggestedSensorVisibility)
                {
                    // The suggested-sensor velocity is recomputed under fixed conditions: 1000
                    // mbar, 20 °C, destination factor 1 and density RhoAir. The locals are reused,
                    // but sensdat and sensrefdat are already complete and are not changed.
                    float fPresRef = 1000;
                    float fDestFactorRef = 1;
                    float fTempRef = 20;
                    float fRhoRef = RhoAir;

                    // Uses the backing field _fSrcFactor, so a source factor of 0.8 gives 1 / 0.8
                    // = 1.25 even for the VD subtype that used 1 above. Only fValue is considered;
                    // the minimum and the VD subtype speeds play no part here.
                    fScaleFactor = fDestFactorRef / _fSrcFactor;
                    fProcessIndependentTemperature = fTempRef;
                    fProcessIndependentPressure = fPresRef;

                    // The input is still normalised at the source reference conditions with fRho;
                    // only the final conversion to m/s uses the fixed reference values.
                    nmh = Conv.Unit(fValue, (byte)Conv.GetUnitIndex(sValueUnit), (byte)Conv.GetUnitIndex("Nm/s"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                    nmVelocity = float.NaN;
                    nmFlow = float.NaN;
                    if (!float.IsNaN(nmh))
                    {
                        nmVelocity = nmh * fScaleFactor;
                        nmFlow = Conv.VelocityToFlow(nmVelocity, fInnerDiameterInMm, true);
                    }
                    else
                    {
                        nmh = Conv.Unit(fValue, (byte)Conv.GetUnitIndex(sValueUnit), (byte)Conv.GetUnitIndex("Nm³/h"), fDerivedTemperature, fDerivedPressure, fRho, 0);
                        if (!float.IsNaN(nmh))
                        {
                            nmFlow = nmh * fScaleFactor;
                            nmVelocity = Conv.FlowToVelocity(nmFlow, fInnerDiameterInMm, true);
                        }
                    }

                    // Stays NaN when neither the velocity nor the flow reading of fValue
                    // succeeded.
                    VelocityByDefRef = Conv.Unit(nmVelocity, (byte)Conv.VF.Nm_s, (byte)Conv.VF.m_s, fProcessIndependentTemperature, fProcessIndependentPressure, fRhoRef, 0);
                    // Rounds to two decimals through text: 3.14159 becomes "3.14" and is parsed
                    // back to 3.14. Interpolation and float.Parse both use the current culture, so
                    // the decimal separator survives the round trip.
                    strVelocitySuggested = $"{VelocityByDefRef:0.00}";
                    VelocityByDefRef = float.Parse(strVelocitySuggested);
                }
            }
        }

        #endregion

        #endregion
    }
}
