/*
 * A view model for two calculation sides keeps its bindable state here: the plain Src properties
 * and their "Add" twins. Most setters store the backing field and, while IsLocked is false, copy a
 * Src value into its Add twin. They then refresh data that depends on it, rerun CalcSrc or
 * CalcAdd, and raise PropertyChanged last. Because the copy goes through the Add setter, that side
 * recalculates before the Src side does. SensordataIsSelected switches the whole model between two
 * modes, saving and restoring sensor selections through the _SelectedSensor… fields. GasIdx maps
 * one combined index onto three gas lists, and LoadCustomGasesFromXML refills the custom gas
 * collection from an XML file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Threading;
using System.Globalization;


using MvvmFoundation.Wpf;

using FlowCalc.Data;
using FlowCalc.Gas.Data;
using FlowCalc.Model;
using VA500Common.Data;
using FlowCalc.View;
using System.Dynamic;

namespace FlowCalc.ViewModel
{
    public partial class FlowCalcVM : ObservableObject
    {


        #region Dirty-Next-Step-Methode: combo A and B are the same at next 

        //Abgleich der Auswahl im Kanal A mit der im Kanal B

        public int SubtypIdx2
        {
            get { return _SubtypIdx2; }

            // Stores the index first. While unlocked it then assigns SubtypIdx2Add, whose setter
            // refreshes and recalculates the Add side before this side's own refresh and CalcSrc
            // run.
            set
            {
                _SubtypIdx2 = value;
                if (!IsLocked)
                    SubtypIdx2Add = value;

                // Max speed is refreshed before CalcSrc, so the calculation runs after the new
                // subtype has been applied.
                UpdateMaxspeed2();
              
                // Process-parameter visibility depends on the subtype only in sensor-data mode;
                // outside it, SensordataIsSelected has already fixed those visibilities.
                if (SensordataIsSelected)
                    UpdateProcessParameterVisibility();
                CalcSrc("SubtypIdx2 Setter");
                // Raised after CalcSrc, so the notification follows the recalculation.
                RaisePropertyChanged("SubtypIdx2");
            }


        }


        /// <summary>
        /// The Add twin never copies back to SubtypIdx2, so synchronisation runs one way only, Src
        /// to Add.
        /// </summary>
        public int SubtypIdx2Add
        {
            get { return _SubtypIdx2Add; }

            // Same order as the Src setter: max speed, then visibility in sensor-data mode only,
            // then CalcAdd, then notification.
            set
            {
                _SubtypIdx2Add = value;

                UpdateMaxspeed2Add();

                if (SensordataIsSelected)
                    UpdateProcessParameterVisibilityAdd();
                CalcAdd("SubtypIdx2Add Setter");
                RaisePropertyChanged("SubtypIdx2Add");
            }


        }
        #endregion

        #region Visibility of Combo SubtypIdx for Subtype-Selection(only for Ultraspeed)


        /// <summary>
        /// Like the other Visibility properties here, it only stores and notifies and triggers no
        /// calculation.
        /// </summary>
        public System.Windows.Visibility SubtypListVisibility
        {
            get { return _SubtypListVisibility; }

            set
            {
                _SubtypListVisibility = value;

                RaisePropertyChanged("SubtypListVisibility");
            }
        }



        public System.Windows.Visibility SubtypListVisibilityAdd
        {
            get { return _SubtypListVisibilityAdd; }

            set
            {
                _SubtypListVisibilityAdd = value;

                RaisePropertyChanged("SubtypListVisibilityAdd");
            }
        }

        #endregion
        #region Visibility of Combo SubtypIdx2 for Subtype-Selection(only for Ultraspeed)


        public System.Windows.Visibility SubtypList2Visibility
        {
            get { return _SubtypList2Visibility; }

            set
            {
                _SubtypList2Visibility = value;

                RaisePropertyChanged("SubtypList2Visibility");
            }
        }



        public System.Windows.Visibility SubtypList2VisibilityAdd
        {
            get { return _SubtypList2VisibilityAdd; }

            set
            {
                _SubtypList2VisibilityAdd = value;

                RaisePropertyChanged("SubtypList2VisibilityAdd");
            }
        }

        #endregion


        #region Measuring Locations Properties
        /// <summary>
        /// Starts as an empty collection, so bindings see a list from construction on, not null.
        /// </summary>
        private ObservableCollection<MesuringLocation> _MeasuringLocationList = new ObservableCollection<MesuringLocation>();
        public ObservableCollection<MesuringLocation> MeasuringLocationList
        {
            get { return _MeasuringLocationList; }

            set
            {
                _MeasuringLocationList = value;

                RaisePropertyChanged("MeasuringLocationList");
            }
        }

        private int _MLocIdx = 0; //665
        /// <summary>
        /// Index into MeasuringLocationList; a change recalculates only the Src side and is not
        /// copied to the Add side, whatever IsLocked is.
        /// </summary>
        public int MLocIdx
        {
            get { return _MLocIdx; }

            set
            {
                _MLocIdx = value;
                CalcSrc("MLocIdx Setter");
                RaisePropertyChanged("MLocIdx");
            }
        }

        #endregion


        #region Diameter-Properties

        /// <summary>
        /// Replacing the list does not touch DiaIdx; the DiaIdx setter is what reads an entry from
        /// it.
        /// </summary>
        public ObservableCollection<DiameterInfo> Diameter
        {
            get { return _Diameter; }

            set
            {
                _Diameter = value;

                RaisePropertyChanged("Diameter");
            }
        }



        public ObservableCollection<DiameterInfo> DiameterAdd
        {
            get { return _DiameterAdd; }

            set
            {
                _DiameterAdd = value;

                RaisePropertyChanged("DiameterAdd");
            }
        }


        #region combo box defaults changed

        /// <summary>
        /// A value of -1 is stored as 0. Example: with three diameters and -1 set, _DiaIdx becomes
        /// 0 and DiameterSuggestedSensor takes Diameter[0].sDiameter.
        /// </summary>
        public int DiaIdx
        {
            get { return _DiaIdx; }

            set
            {
                _DiaIdx = value;

                if (value == -1)
                    _DiaIdx = 0;

                // While unlocked, the raw value, possibly -1, is copied only when both sides use
                // the same sensor type, and DiaIdxAdd clamps it itself. With different types the
                // information box appears on every index change until the sides are locked or
                // match.
                if (!IsLocked)
                {
                    if (_SensortypIdx == _SensortypIdxAdd)
                    {
                        DiaIdxAdd = value;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Inner diameter can not be synchronized when different sensor types are selected on the left and on the right side!", "Info", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                }


                // The Count check keeps an empty list from being indexed; with no entries only the
                // stored index and the notification change.
                if (_Diameter.Count > 0)
                {
                    // Uses the clamped _DiaIdx, not value, so -1 reads entry 0 and not an invalid
                    // position.
                    DiameterSuggestedSensor = Diameter[_DiaIdx].sDiameter;
                    // UpdateDiameter runs before CalcSrc, so the calculation sees the diameter of
                    // the new entry.
                    UpdateDiameter(CalcTypeEnum.Src);
                    CalcSrc("DiaIdx Setter");
                }

                RaisePropertyChanged("DiaIdx");
            }
        }

        public int DiaIdxAdd
        {
            get { return _DiaIdxAdd; }

            // Clamps -1 to 0 like DiaIdx, but does not update DiameterSuggestedSensor and never
            // copies back to the Src side.
            set
            {
                _DiaIdxAdd = value;

                if (value == -1)
                    _DiaIdxAdd = 0;

                if (_DiameterAdd.Count > 0)
                {
                    UpdateDiameter(CalcTypeEnum.Add);
                    CalcAdd("DiaIdxAdd Setter");
                }

                RaisePropertyChanged("DiaIdxAdd");
            }
        }
        #endregion

        /// <summary>
        /// Read by the fDiameterShow setter; toggling it alone copies nothing into fDiameterCalc.
        /// </summary>
        public bool xUserDiameter
        {
            get { return _xUserDiameter; }

            set
            {
                _xUserDiameter = value;

                RaisePropertyChanged("xUserDiameter");
            }
        }

        public bool xUserDiameterAdd
        {
            get { return _xUserDiameterAdd; }

            set
            {
                _xUserDiameterAdd = value;

                RaisePropertyChanged("xUserDiameterAdd");
            }
        }

        public float fDiameterShow
        {
            get { return _fDiameterShow; }

            // While unlocked the Add twin is set first. The value then reaches fDiameterCalc only
            // when xUserDiameter is true; otherwise only the shown value changes and no
            // recalculation happens.
            set
            {
                _fDiameterShow = value;

                if (!IsLocked)
                    fDiameterShowAdd = value;


                if (xUserDiameter)
                {
                    // The assignment goes through the fDiameterCalc setter, which does the
                    // max-speed check and CalcSrc.
                    fDiameterCalc = fDiameterShow;
                }


                RaisePropertyChanged("fDiameterShow");
            }
        }

        public float fDiameterShowAdd
        {
            get { return _fDiameterShowAdd; }

            set
            {
                _fDiameterShowAdd = value;

                if (xUserDiameterAdd)
                {
                    fDiameterCalcAdd = fDiameterShowAdd;
                }

                RaisePropertyChanged("fDiameterShowAdd");
            }
        }

        public float fDiameterCalc
        {
            get { return _fDiameterCalc; }

            // Not copied to the Add side. For sensor types 7 and 8 with SubtypIdx2 equal to 2,
            // UpdateMaxspeed2 runs before CalcSrc, so the calculation follows the refreshed
            // maximum.
            set
            {
                _fDiameterCalc = value;

                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (SubtypIdx2 == 2)
                        UpdateMaxspeed2();
                }


                CalcSrc("fDiameterCalc Setter");

                RaisePropertyChanged("fDiameterCalc");
            }
        }

        public float fDiameterCalcAdd
        {
            get { return _fDiameterCalcAdd; }

            // Same rule as fDiameterCalc, but checked against the Add-side sensor type and subtype
            // and followed by CalcAdd.
            set
            {
                _fDiameterCalcAdd = value;


                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (SubtypIdx2Add == 2)
                        UpdateMaxspeed2Add();
                }

                CalcAdd("fDiameterCalcAdd Setter");

                RaisePropertyChanged("fDiameterCalcAdd");
            }
        }

        /// <summary>
        /// Stores and notifies only; no calculation is triggered from here.
        /// </summary>
        public float fPLF
        {
            get { return _fPLF; }

            set
            {
                _fPLF = value;

                RaisePropertyChanged("fPLF");
            }
        }

        public float fPLFAdd
        {
            get { return _fPLFAdd; }

            set
            {
                _fPLFAdd = value;

                RaisePropertyChanged("fPLFAdd");
            }
        }
        #endregion

        #region SUnits-Properties
        /// <summary>
        /// Replacing the units object raises only its own notification and recalculates neither
        /// side.
        /// </summary>
        public SUnits Units
        {
            get { return _Units; }

            set
            {
                _Units = value;

                RaisePropertyChanged("Units");
            }
        }



        public SUnits UnitsAdd
        {
            get { return _UnitsAdd; }

            set
            {
                _UnitsAdd = value;

                RaisePropertyChanged("UnitsAdd");
            }
        }



        public string UnitLengthId
        {
            get { return _UnitLengthId; }

            // While unlocked the Add twin gets the unit first. UpdateDiameter runs before CalcSrc,
            // so the calculation uses the diameter refreshed for the new length unit.
            set
            {
                _UnitLengthId = value;

                if (!IsLocked)
                    UnitLengthIdAdd = value;

                UpdateDiameter(CalcTypeEnum.Src);

                CalcSrc("UnitLEngthId Setter");
                RaisePropertyChanged("UnitLengthId");
            }
        }

        public string UnitLengthIdAdd
        {
            get { return _UnitLengthIdAdd; }

            // Same order as UnitLengthId for the Add side, with no copy back.
            set
            {
                _UnitLengthIdAdd = value;

                UpdateDiameter(CalcTypeEnum.Add);

                CalcAdd("UnitLengthIdAdd Setter");


                RaisePropertyChanged("UnitLengthIdAdd");
            }
        }
        #endregion

        #region FlowELement- and InputDataELements
        public enum FluidTypeEnum
        {
            Air,
            NG,
            EG
        }

        public enum SensorTypeEnum
        {
            Standard,
            LowFlowActive,
            HighVelocityPassive,
            HighVelocityActive,
            Ultraspeed235
        }

        /// <summary>
        /// Picks which side a shared helper such as UpdateDiameter, UpdateVA5xxMinSpeed or
        /// SetVisibilityOfOutputTable acts on.
        /// </summary>
        public enum CalcTypeEnum
        {
            Add,
            Src
        }


        public enum searchKind
        {
            FLOCAMChart,
            SubRoutine
        }


        #endregion

        #region Temp Pres Factor Change

        public bool SensordataIsSelected
        {
            get { return _SensordataIsSelected; }

            // No equality check, so setting the same value again reruns the whole sequence below.
            // It ends with UpdateFactor and a recalculation of both sides.
            set
            {
                _SensordataIsSelected = value;

                // Leaving sensor-data mode makes the Add side and both Src-panel fields take the
                // Src reference values and units. These assignments go through setters:
                // UnitPressAdd and UnitTempAdd each trigger CalcAdd, and the …Src unit setters may
                // trigger their own calculations before the final ones. The order matters because
                // fRefPresSrcAdd is read from fRefPresAdd after it was copied.
                if (!SensordataIsSelected)
                {
                    fRefPresAdd = fRefPres;
                    fRefTempAdd = fRefTemp;
                    UnitPressAdd = UnitPress;
                    UnitTempAdd = UnitTemp;
                    fRefPresSrc = fRefPres;
                    fRefTempSrc = fRefTemp;
                    fRefPresSrcAdd = fRefPresAdd;
                    fRefTempSrcAdd = fRefTempAdd;
                    UnitPressSrc = UnitPress;
                    UnitTempSrc = UnitTemp;
                    UnitPressSrcAdd = UnitPressAdd;
                    UnitTempSrcAdd = UnitTempAdd;
                }

                // Outside sensor-data mode only the maximum field is shown on both sides; min and
                // range fields are hidden.
                if (!_SensordataIsSelected)
                {
                    MaxVisibility = true;
                    MinVisibility = false;
                    RangeVisibility = false;
                    RangeMinVisibility = false;
                    MaxVisibilityAdd = true;
                    MinVisibilityAdd = false;
                    RangeVisibilityAdd = false;
                    RangeMinVisibilityAdd = false;

                }

                if (_SensordataIsSelected)
                {
                    TabControlSensorTypeAddVisibility = System.Windows.Visibility.Visible;
                    // Restores the selections saved on the last switch-off straight into the
                    // backing fields. This skips those properties' setters, so the gas,
                    // visibility, diameter and speed refreshes below are called explicitly. Only
                    // the Add side's subtype indices are restored here.
                    _SensortypIdx = _SelectedSensorInSensordataTab;
                    _SensortypIdxAdd = _SelectedSensorInSensordataTabAdd;
                    _SubtypIdx2Add = _SelectedSensorSpeed2InSensordataTabAdd;
                    _SubtypIdxAdd = _SelectedSensorSpeedInSensordataTabAdd;
                    UpdateGasProperties((E_SENS_TYP)_SensortypIdx);
                    UpdateGasPropertiesAdd((E_SENS_TYP)_SensortypIdxAdd);
                    UpdateProcessParameterVisibility();
                    UpdateProcessParameterVisibilityAdd();
                    FillDiameterAdd((E_SENS_TYP)_SensortypIdxAdd);
                    FillDiameter((E_SENS_TYP)_SensortypIdx);
                    // Sensor types 7 and 8 refresh only through UpdateMaxspeed2; every other type
                    // refreshes both maximum and VA5xx minimum speed.
                    if (SensortypIdx == 7 || SensortypIdx == 8)
                    {

                        UpdateMaxspeed2();
                    }
                    else
                    {
                        UpdateMaxspeed();
                        UpdateVA5xxMinSpeed(CalcTypeEnum.Src);

                    }

                    if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                    {

                        UpdateMaxspeed2Add();
                    }
                    else
                    {
                        UpdateMaxspeedAdd();
                        UpdateVA5xxMinSpeed(CalcTypeEnum.Add);
                    }
                }


                if (!_SensordataIsSelected)
                {
                    TabControlSensorTypeAddVisibility = System.Windows.Visibility.Hidden;
                    // The current selections are saved before the sensor types are reset to 0
                    // below, so switching back restores them. Example: Src type 3 and Add type 7
                    // with _SubtypIdx2Add 1 save 3, 7 and 1. _SubtypIdx2Add then takes _SubtypIdx2
                    // and both types become 0.
                    _SelectedSensorInSensordataTab = _SensortypIdx;
                    _SelectedSensorInSensordataTabAdd = _SensortypIdxAdd;
                    // Checked before the reset, so the branch follows the Add sensor type being
                    // left, not type 0.
                    if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                    {
                        _SelectedSensorSpeed2InSensordataTabAdd = _SubtypIdx2Add;
                        _SubtypIdx2Add = _SubtypIdx2;
                        UpdateMaxspeed2Add();
                    }
                    else
                    {
                        _SelectedSensorSpeedInSensordataTabAdd = _SubtypIdxAdd;
                        _SubtypIdxAdd = _SubtypIdx;
                        UpdateMaxspeedAdd();
                        UpdateVA5xxMinSpeed(CalcTypeEnum.Add);
                    }
                    // Copies the Src value and the panel's reference values to the Add side, so
                    // both sides start equal in this mode.
                    fValueAdd = fValue;
                    fRefPresSrcAdd = fRefPresSrc;
                    fRefTempSrcAdd = fRefTempSrc;
                    UnitPressSrcAdd = UnitPressSrc;
                    UnitTempSrcAdd = UnitTempSrc;
                    // Both types drop to 0, and diameters and gas properties are refilled for that
                    // type so the lists match the reset index.
                    _SensortypIdx = 0;
                    _SensortypIdxAdd = 0;
                    FillDiameterAdd((E_SENS_TYP)_SensortypIdxAdd);
                    FillDiameter((E_SENS_TYP)_SensortypIdx);
                    UpdateGasProperties((E_SENS_TYP)_SensortypIdx);
                    UpdateGasPropertiesAdd((E_SENS_TYP)_SensortypIdxAdd);
                    // Fixed visibilities replace the per-type ones computed by
                    // UpdateProcessParameterVisibility, which the subtype setters call only in
                    // sensor-data mode.
                    ProcessParameterVisibility = System.Windows.Visibility.Collapsed;
                    ProcessParameter2Visibility = System.Windows.Visibility.Visible;
                    ProcessParameterVisibilityAdd = System.Windows.Visibility.Collapsed;
                    ProcessParameter2VisibilityAdd = System.Windows.Visibility.Visible;

                }

                if (_SensordataIsSelected)
                {
                    // Output table visibility is set only when entering sensor-data mode; leaving
                    // it does not change the tables.
                    SetVisibilityOfOutputTable(CalcTypeEnum.Src);
                    SetVisibilityOfOutputTable(CalcTypeEnum.Add);
                }


                // Both sides are recalculated after the factor update, so each result uses the new
                // factor.
                UpdateFactor();


                CalcSrc("SensordataISSelected Setter");
                CalcAdd("SensordataISSelected Setter");

                RaisePropertyChanged("SensordataIsSelected");
            }


        }

        public string UnitPress
        {
            get { return _UnitPress; }

            // While unlocked the Add twin is set and recalculated first. Outside sensor-data mode
            // UnitPressSrc also takes the unit, and its setter may run CalcSrc, so one change can
            // recalculate the Src side twice.
            set
            {
                _UnitPress = value;


                if (!IsLocked)
                    UnitPressAdd = value;
                if (!SensordataIsSelected)
                    UnitPressSrc = value;


                CalcSrc("UnitPress Setter");

                RaisePropertyChanged("UnitPress");
            }
        }

        public string UnitPressAdd
        {
            get { return _UnitPressAdd; }

            // Copies only into UnitPressSrcAdd outside sensor-data mode, never back to the Src
            // side.
            set
            {
                _UnitPressAdd = value;


                if (!SensordataIsSelected)
                    UnitPressSrcAdd = value;

                CalcAdd("UnitPressAdd Setter");

                RaisePropertyChanged("UnitPressAdd");
            }
        }

        public string UnitTemp
        {
            get { return _UnitTemp; }

            // Same pattern as UnitPress: copy to the Add side while unlocked, copy to UnitTempSrc
            // outside sensor-data mode, then CalcSrc.
            set
            {
                _UnitTemp = value;

                if (!IsLocked)
                    UnitTempAdd = value;
                if (!SensordataIsSelected)
                    UnitTempSrc = value;


                CalcSrc("UnitTemp Setter");

                RaisePropertyChanged("UnitTemp");
            }
        }

        public string UnitTempAdd
        {
            get { return _UnitTempAdd; }

            set
            {
                _UnitTempAdd = value;

                if (!SensordataIsSelected)
                    UnitTempSrcAdd = value;

                CalcAdd("UnitTempAdd Setter");

                RaisePropertyChanged("UnitTempAdd");
            }
        }


        #endregion

        #region ProcessValues Changed
        #region SelectionChanged Combo A on Src_DataPanel: UnitPress

        public string UnitPressSrc
        {
            get { return _UnitPressSrc; }

            // For sensor types 7 and 8, CalcSrc runs only when both subtype speed limits are
            // numbers and both their units are non-empty. Otherwise the unit is stored and
            // announced without a recalculation; every other type always recalculates.
            set
            {
                _UnitPressSrc = value;
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (!Double.IsNaN(_dSubtype2MinSpeed) && !Double.IsNaN(_dSubtype2MaxSpeed) && !String.IsNullOrEmpty(_sSubtype2MinSpeedUnit) && !String.IsNullOrEmpty(_sSubtype2MaxSpeedUnit))
                    {
                        CalcSrc("UnitPressSrc Setter");
                    }
                }
                else
                {
                    CalcSrc("UnitPressSrc Setter");
                }

                RaisePropertyChanged("UnitPressSrc");
            }
        }

        #endregion

        #region SelectionChanged Combo B on Add_DataPanel: UnitPress

        public string UnitPressSrcAdd
        {
            get { return _UnitPressSrcAdd; }

            // The same condition as UnitPressSrc, checked against the Add-side speed limits and
            // sensor type before CalcAdd.
            set
            {
                _UnitPressSrcAdd = value;

                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (!Double.IsNaN(_dSubtype2MinSpeedAdd) && !Double.IsNaN(_dSubtype2MaxSpeedAdd) && !String.IsNullOrEmpty(_sSubtype2MinSpeedUnitAdd) && !String.IsNullOrEmpty(_sSubtype2MaxSpeedUnitAdd))
                    {
                        CalcAdd("UnitPressSrcAdd Setter");
                    }
                }
                else
                {
                    CalcAdd("UnitPressSrcAdd Setter");
                }
                RaisePropertyChanged("UnitPressSrcAdd");
            }
        }
        #endregion


        #region SelectionChanged Combo A on Src_DataPanel: UnitTemp

        public string UnitTempSrc
        {
            get { return _UnitTempSrc; }

            // Gated exactly like UnitPressSrc: sensor types 7 and 8 recalculate only with complete
            // subtype speed limits and units.
            set
            {
                _UnitTempSrc = value;

                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (!Double.IsNaN(_dSubtype2MinSpeed) && !Double.IsNaN(_dSubtype2MaxSpeed) && !String.IsNullOrEmpty(_sSubtype2MinSpeedUnit) && !String.IsNullOrEmpty(_sSubtype2MaxSpeedUnit))
                    {
                        CalcSrc("UnitTempSrc Setter");
                    }
                }
                else
                {
                    CalcSrc("UnitTempSrc Setter");
                }

                RaisePropertyChanged("UnitTempSrc");
            }
        }

        #endregion

        #region SelectionChanged Combo B on Add_DataPanel: UnitTemp

        public string UnitTempSrcAdd
        {
            get { return _UnitTempSrcAdd; }

            // Gated like UnitPressSrcAdd, using the Add-side speed limits before CalcAdd.
            set
            {
                _UnitTempSrcAdd = value;
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (!Double.IsNaN(_dSubtype2MinSpeedAdd) && !Double.IsNaN(_dSubtype2MaxSpeedAdd) && !String.IsNullOrEmpty(_sSubtype2MinSpeedUnitAdd) && !String.IsNullOrEmpty(_sSubtype2MaxSpeedUnitAdd))
                    {
                        CalcAdd("UnitTempSrcAdd Setter");
                    }
                }
                else
                {
                    CalcAdd("UnitTempSrcAdd Setter");
                }
                RaisePropertyChanged("UnitTempSrcAdd");
            }
        }
        #endregion
        #endregion

        #region Process Parameters with same value Property

        #region Src: fSrcFactor



        public float fSrcFactor
        {
            get { return _fSrcFactor; }

            // Copies to fSrcFactorAdd whatever IsLocked is, and neither setter recalculates; a new
            // factor shows up only at the next CalcSrc or CalcAdd.
            set
            {
                _fSrcFactor = value;
                fSrcFactorAdd = value;
                RaisePropertyChanged("fSrcFactor");
            }
        }


        #endregion

        #region Src/Dest Factor

        public float fSrcFactorAdd
        {
            get { return _fSrcFactorAdd; }

            set
            {
                _fSrcFactorAdd = value;

                RaisePropertyChanged("fSrcFactorAdd");
            }
        }

        //Dest
        public float fDestFactor
        {
            get { return _fDestFactor; }

            // Unlike fSrcFactor, the copy depends on IsLocked and the change recalculates. While
            // unlocked, the Add side recalculates before the Src side.
            set
            {
                _fDestFactor = value;

                if (!IsLocked)
                    fDestFactorAdd = value;

                CalcSrc("fDestFactor Setter");

                RaisePropertyChanged("fDestFactor");
            }
        }

        public float fDestFactorAdd
        {
            get { return _fDestFactorAdd; }

            // Recalculates only the Add side and never copies back.
            set
            {
                _fDestFactorAdd = value;

                CalcAdd("fDestFactorAdd Setter");

                RaisePropertyChanged("fDestFactorAdd");
            }
        }
        #endregion


        #region Src/Dest Factor - Visibility

        public System.Windows.Visibility FactorVisibility
        {
            get { return _FactorVisibility; }

            // Stores and notifies only; no calculation depends on setting it.
            set
            {
                _FactorVisibility = value;

                RaisePropertyChanged("FactorVisibility");
            }
        }



        public System.Windows.Visibility FactorVisibilityAdd
        {
            get { return _FactorVisibilityAdd; }

            set
            {
                _FactorVisibilityAdd = value;

                RaisePropertyChanged("FactorVisibilityAdd");
            }
        }
        #endregion

        #region Src/Dest Density

        public float fRho
        {
            get { return _fRho; }

            // While unlocked the Add density is set and recalculated first, then CalcSrc runs for
            // this side.
            set
            {
                _fRho = value;

                if (!IsLocked)
                    fRhoAdd = value;

                CalcSrc("fRho Setter");

                RaisePropertyChanged("fRho");
            }
        }

        public float fRhoAdd
        {
            get { return _fRhoAdd; }

            set
            {
                _fRhoAdd = value;

                CalcAdd("fRhoAdd Setter");

                RaisePropertyChanged("fRhoAdd");
            }
        }
        #endregion


        #region Src/Dest RS
        public float fRS
        {
            get { return _fRS; }

            // While unlocked it copies to fRSAdd. For sensor types 7 and 8 with SubtypIdx2 equal
            // to 2, max speed is refreshed before CalcSrc, as with fDiameterCalc.
            set
            {
                _fRS = value;

                if (!IsLocked)
                    fRSAdd = value;

                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (SubtypIdx2 == 2)
                        UpdateMaxspeed2();
                }

                CalcSrc("fRS Setter");

                RaisePropertyChanged("fRS");
            }
        }

        public float fRSAdd
        {
            get { return _fRSAdd; }

            // The Add-side version of the same check, using SensortypIdxAdd and SubtypIdx2Add
            // before CalcAdd.
            set
            {
                _fRSAdd = value;

                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (SubtypIdx2Add == 2)
                        UpdateMaxspeed2Add();
                }

                CalcAdd("fRSAdd Setter");

                RaisePropertyChanged("fRSAdd");
            }
        }

        public System.Windows.Visibility RSVisibility
        {
            get { return _RSVisibility; }

            set
            {
                _RSVisibility = value;

                RaisePropertyChanged("RSVisibility");
            }
        }



        public System.Windows.Visibility RSVisibilityAdd
        {
            get { return _RSVisibilityAdd; }

            set
            {
                _RSVisibilityAdd = value;

                RaisePropertyChanged("RSVisibilityAdd");
            }
        }
        #endregion



        #region GasData

        public List<GasInfo1> Gas1
        {
            get { return _Gas1; }

            // Replacing the list only notifies; GasIdx reads from data.GasList, CustomGasList and
            // MixedGasList, not from this list.
            set
            {
                _Gas1 = value;

                RaisePropertyChanged("Gas1");
            }
        }

        public List<GasInfo1> Gas1Add
        {
            get
            {
                return _Gas1Add;
            }
            set
            {
                _Gas1Add = value;

                RaisePropertyChanged("Gas1Add");
            }
        }


        public List<GasInfo2> Gas2
        {
            get { return _Gas2; }

            set
            {
                _Gas2 = value;

                RaisePropertyChanged("Gas2");
            }
        }

        public List<GasInfo2> Gas2Add
        {
            get { return _Gas2Add; }

            set
            {
                _Gas2Add = value;

                RaisePropertyChanged("Gas2Add");
            }
        }


        public int GasIdx
        {
            get { return _GasIdx; }

            // One index runs across data.GasList, then CustomGasList, then MixedGasList, and later
            // lists are reached by subtracting the lengths before them. Example: 10 built-in and 3
            // custom gases map 4 to GasList[4], 11 to CustomGasList[1] and 14 to MixedGasList[1].
            // The value must stay below the combined count, or the MixedGasList indexer throws. A
            // negative value copies no gas data but still runs everything after the branches.
            set
            {

                _GasIdx = value;

                if (_GasIdx < data.GasList.Count && value >= 0)
                {
                    // These go through the fDestFactor, fRho and fRS setters. Each one copies to
                    // the Add side while unlocked and runs CalcSrc, so one gas change causes
                    // several recalculations before the ones at the end.
                    fDestFactor = data.GasList[value].fFactor;
                    fRho = data.GasList[value].fRho;
                    fRS = data.GasList[value].fRs;
                }
                else if (_GasIdx < data.GasList.Count + CustomGasList.Count && value >= 0)
                {
                    fDestFactor = CustomGasList[value - data.GasList.Count].fFactor;
                    fRho = CustomGasList[value - data.GasList.Count].fRho;
                    fRS = CustomGasList[value - data.GasList.Count].fRs;
                }
                else if (value >= 0)
                {
                    fDestFactor = MixedGasList[value - (data.GasList.Count + CustomGasList.Count)].fmFactor;
                    fRho = MixedGasList[value - (data.GasList.Count + CustomGasList.Count)].fmRho;
                    fRS = MixedGasList[value - (data.GasList.Count + CustomGasList.Count)].fmRS;
                }

                // While unlocked, GasIdxAdd copies the same entry's values into the Add fields
                // again through its own setter.
                if (!IsLocked)
                    GasIdxAdd = value;
                UpdateFactor();


                // Both sides are recalculated even while locked, because UpdateFactor above may
                // have changed values for both.
                CalcSrc("GasIdx Setter");
                CalcAdd("GasIdx Setter");

                RaisePropertyChanged("GasIdx");
            }
        }

        public int GasIdxAdd
        {
            get { return _GasIdxAdd; }

            // Same three-list mapping as GasIdx, written into the Add fields through their
            // setters, so each assignment runs CalcAdd.
            set
            {
                _GasIdxAdd = value;

                if (_GasIdxAdd < data.GasList.Count && value >= 0)
                {
                    fDestFactorAdd = data.GasList[value].fFactor;
                    fRhoAdd = data.GasList[value].fRho;
                    fRSAdd = data.GasList[value].fRs;
                }
                else if (_GasIdxAdd < data.GasList.Count + CustomGasList.Count && value >= 0)
                {
                    fDestFactorAdd = CustomGasList[value - data.GasList.Count].fFactor;
                    fRhoAdd = CustomGasList[value - data.GasList.Count].fRho;
                    fRSAdd = CustomGasList[value - data.GasList.Count].fRs;
                }
                else if (value >= 0)
                {
                    fDestFactorAdd = MixedGasList[value - (data.GasList.Count + CustomGasList.Count)].fmFactor;
                    fRhoAdd = MixedGasList[value - (data.GasList.Count + CustomGasList.Count)].fmRho;
                    fRSAdd = MixedGasList[value - (data.GasList.Count + CustomGasList.Count)].fmRS;
                }

                UpdateFactor();

                CalcAdd("GasIdxAdd Setter");

                RaisePropertyChanged("GasIdxAdd");
            }
        }

        #endregion


        #region Suggested Sensor and Velocity

        /// <summary>
        /// These sensor data collections only store and notify; what fills them is not part of
        /// these setters.
        /// </summary>
        public ObservableCollection<SensorData> sensdat
        {
            get { return _sensdat; }

            set
            {
                _sensdat = value;

                RaisePropertyChanged("sensdat");
            }
        }


        public ObservableCollection<SensorData> sensdatAdd
        {
            get { return _sensdatAdd; }

            set
            {
                _sensdatAdd = value;

                RaisePropertyChanged("sensdatAdd");
            }
        }


        public ObservableCollection<SensorData> sensrefdat
        {
            get { return _sensrefdat; }

            set
            {
                _sensrefdat = value;

                RaisePropertyChanged("sensrefdat");
            }
        }


        public ObservableCollection<SensorData> sensrefdatAdd
        {
            get { return _sensrefdatAdd; }

            set
            {
                _sensrefdatAdd = value;

                RaisePropertyChanged("sensrefdatAdd");
            }
        }


        // Custom Gas Data
        #region deserializing
        public ObservableCollection<CustomGasData> CustomGasList
        {
            // Entries take the combined gas index range right after data.GasList, so reordering or
            // resizing this list shifts which gas GasIdx and GasIdxAdd select.
            get { return _CustomGasList; }

            set
            {
                _CustomGasList = value;

                RaisePropertyChanged("CustomGasList");
            }
        }

        // Mix Gas List

        public ObservableCollection<MixGas> MixedGasList
        {
            // Entries start at index data.GasList.Count plus CustomGasList.Count in the combined
            // gas index, and their values come from fmFactor, fmRho and fmRS.
            get { return _MixedGasList; }

            set
            {
                _MixedGasList = value;

                RaisePropertyChanged("MixedGasList");
            }
        }
        #endregion

        #endregion

        public bool IsLocked
        {
            get { return _IsLocked; }

            // While false, Src setters push their values into the Add twins. Changing the flag
            // itself copies nothing and recalculates nothing.
            set
            {
                _IsLocked = value;

                RaisePropertyChanged("IsLocked");
            }
        }

        public string SensorToUse
        {
            get { return _SensorToUse; }

            // Written by the VelocityByDefRef setter with a fixed text for each velocity band.
            set
            {
                _SensorToUse = value;

                RaisePropertyChanged("SensorToUse");
            }
        }

        public string DiameterSuggestedSensor
        {
            get { return _DiameterSuggestedSensor; }

            set
            {
                _DiameterSuggestedSensor = value;

                RaisePropertyChanged("DiameterSuggestedSensor");
            }
        }


        public float VelocityByDefRef
        {
            get { return _VelocityByDefRef; }

            // Checked in order. Any value up to 50, including negatives, gives the low-flow text,
            // and above 600 gives the warning; the remaining bands are 50 to 92.7, 92.7 to 185,
            // 185 to 224 and 224 to 600, upper limits included. Example: 100 gives "MAX 185 m/s".
            // NaN fails every comparison, so SensorToUse keeps its previous text.
            set
            {
                _VelocityByDefRef = value;

                if (value <= 50.00f)
                {
                    SensorToUse = "LOWFLOW 50 m/s";
                }
                else if (value > 600.00f)
                {
                    SensorToUse = "Velocity is too high !";
                }
                else if (value > 50.00f && value <= 92.7f)
                {
                    SensorToUse = "STANDARD 92.7 m/s";
                }
                else if (value > 92.7f && value <= 185.00f)
                {
                    SensorToUse = "MAX 185 m/s";
                }
                else if (value > 185.00f && value <= 224.00f)
                {
                    SensorToUse = "HIGHSPEED 224 m/s";
                }
                else if (value > 224.00f && value <= 600.00f)
                {
                    SensorToUse = "ULTRASPEED 600 m/s";
                }
                RaisePropertyChanged("VelocityByDefRef");
            }
        }

        #region ShowHide Settings in Sales Version

        public bool SuggestedSensorVisibility
        {
            get { return _SuggestedSensorVisibility; }

            // Read by HideSensor and ShowSensor. The other bool visibility flags below are set as
            // a group by SensordataIsSelected.
            set
            {
                _SuggestedSensorVisibility = value;

                RaisePropertyChanged("SuggestedSensorVisibility");
            }
        }

        public bool SensorRefVisibility
        {
            get { return _SensorRefVisibility; }

            set
            {
                _SensorRefVisibility = value;

                RaisePropertyChanged("SensorRefVisibility");
            }
        }

        public bool RangeVisibility
        {
            get { return _RangeVisibility; }

            set
            {
                _RangeVisibility = value;

                RaisePropertyChanged("RangeVisibility");
            }
        }

        public bool RangeVisibilityAdd
        {
            get { return _RangeVisibilityAdd; }

            set
            {
                _RangeVisibilityAdd = value;

                RaisePropertyChanged("RangeVisibilityAdd");
            }
        }

        public bool RangeMinVisibility
        {
            get { return _RangeMinVisibility; }

            set
            {
                _RangeMinVisibility = value;

                RaisePropertyChanged("RangeMinVisibility");
            }
        }

        public bool RangeMinVisibilityAdd
        {
            get { return _RangeMinVisibilityAdd; }

            set
            {
                _RangeMinVisibilityAdd = value;

                RaisePropertyChanged("RangeMinVisibilityAdd");
            }
        }

        public bool MinVisibility
        {
            get { return _MinVisibility; }

            set
            {
                _MinVisibility = value;

                RaisePropertyChanged("MinVisibility");
            }
        }

        public bool MinVisibilityAdd
        {
            get { return _MinVisibilityAdd; }

            set
            {
                _MinVisibilityAdd = value;

                RaisePropertyChanged("MinVisibilityAdd");
            }
        }

        public bool MaxVisibility
        {
            // SensordataIsSelected turns this flag on for both sides when sensor-data mode is
            // left.
            get { return _MaxVisibility; }

            set
            {
                _MaxVisibility = value;

                RaisePropertyChanged("MaxVisibility");
            }
        }

        public bool MaxVisibilityAdd
        {
            get { return _MaxVisibilityAdd; }

            set
            {
                _MaxVisibilityAdd = value;

                RaisePropertyChanged("MaxVisibilityAdd");
            }
        }


        public bool SettHiddenInSales
        {
            get { return _SettHiddenInSales; }

            set
            {
                _SettHiddenInSales = value;

                RaisePropertyChanged("SettHiddenInSales");
            }
        }

        /// <summary>
        /// Only hides the suggested sensor and does not recalculate.
        /// </summary>
        private void HideSensor()
        {
            SuggestedSensorVisibility = false;
        }

        /// <summary>
        /// The visibility flag is set before CalcSrc, so the recalculation runs with the suggested
        /// sensor shown.
        /// </summary>
        private void ShowSensor()
        {
            SuggestedSensorVisibility = true;
            CalcSrc("ShowSensor");
        }

        #endregion

        #region Load Custom Gases From XML


        /// <summary>
        /// Replaces the caller's collection through ref with a newly deserialized one. A backing
        /// field passed in is therefore updated without PropertyChanged being raised. In the
        /// designer, where the default of IsInDesignModeProperty's metadata is true, nothing is
        /// read or written.
        /// </summary>
        public static void LoadCustomGasesFromXML(ref ObservableCollection<CustomGasData> _CustomGasList)
        {
            if (!(Boolean)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue)
            {
                //collection of objects? loaded from xml document
                //deserializing of stored xml document
                // problem with the 'de' culture

                // setting the culture

                var tmp = Thread.CurrentThread.CurrentCulture;
                // The previous culture is restored only on the last line, so if serializing or
                // reading throws, the thread keeps the en-us culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
                XmlSerializer DeSerializer = new XmlSerializer(typeof(ObservableCollection<CustomGasData>));
                // check for the xml document
                if (!File.Exists(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
                {
                    // if not found, create new one

                    XmlSerializer Serializer = new XmlSerializer(typeof(ObservableCollection<CustomGasData>));
                    // When the file is missing, the collection passed in is written out first, so
                    // the read below always finds a file and returns those same entries.
                    using (System.IO.TextWriter writer = new StreamWriter(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
                    {
                        Serializer.Serialize(writer, _CustomGasList);
                    }
                }

                //load the gases - and deserialize them


                using (TextReader TextReader = new StreamReader(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
                {
                    object ob = DeSerializer.Deserialize(TextReader);


                    // The cast assumes the file holds a serialized ObservableCollection of
                    // CustomGasData, the type the XmlSerializer was built for.
                    _CustomGasList = (ObservableCollection<CustomGasData>)ob;
                }
                Thread.CurrentThread.CurrentCulture = tmp;
            }
        }
        #endregion

        #endregion

    }// end VM

}//end namespace FlowCalc
