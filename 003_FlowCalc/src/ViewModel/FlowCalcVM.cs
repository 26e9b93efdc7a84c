/*
 * Holds two parallel sets of flow-calculation inputs, a source side and an additional ("Add")
 * side, and recalculates them whenever a bound property changes. The constructor fills the unit,
 * sensor-type and subtype lists, loads gas data and registers messenger handlers. It then runs the
 * per-side visibility, diameter and speed updates before the first CalcSrc and CalcAdd. Many
 * source setters copy their value into the matching Add property while IsLocked is false, and the
 * reference setters also copy into the *Src reference fields while SensordataIsSelected is false.
 * Each setter stores its field, runs dependent updates and recalculation, and raises
 * PropertyChanged last. Sensor type indices 7 and 8 make several setters depend on the second
 * subtype list, where recalculation waits until the min/max speed values and their units are
 * known.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using MvvmFoundation.Wpf;
using VA500Common.Data;
using FlowCalc.Data;
using FlowCalc.Model;

#endregion 


namespace FlowCalc.ViewModel
{
    public partial class FlowCalcVM : ObservableObject
    {
        #region Constants

        //Apply on Src and Add because it may be different
        private const string Src = "Src";
        /// <summary>
        /// Passed to LoadGasList as the side key, so the additional gas list is rebuilt
        /// independently of the source list.
        /// </summary>
        private const string Add = "Add";

        // Density of air in kg/m³
        private const float RhoAir = 1.293f;

        #endregion Constants

        #region Fields

        
        /// <summary>
        /// Selected sensor indices for the sensor data tab; the constructor does not set them, so
        /// they start at the language default of 0.
        /// </summary>
        private int _SelectedSensorInSensordataTab;
        private int _SelectedSensorInSensordataTabAdd;
        private int _SelectedSensorSpeedInSensordataTabAdd;
        private int _SelectedSensorSpeed2InSensordataTabAdd;

        /// <summary>
        /// User-gas flags per side; turning one off makes its setter reload that side's standard
        /// gas list.
        /// </summary>
        private bool _IsUserGasCheck;
        private bool _IsUserGasCheckAdd;
        private bool _RefValuesCheck;
        /// <summary>
        /// Units offered for the input value, filled by the constructor with 18 entries covering
        /// volume flow, mass flow and velocity; the list order is the order the UI shows.
        /// </summary>
        private List<string> _ValueUnit;
        private string _sValueUnit;
        /// <summary>
        /// Input value per side; setting fValue recalculates both sides, while setting fValueAdd
        /// recalculates only the additional side.
        /// </summary>
        private float _fValue;
        private float _fValueAdd;
        private float _fRefTemp;
        private float _fRefTempAdd;
        private string _sProcessPressRelUnit;
        private string _sProcessPressRelAddUnit;
        /// <summary>
        /// Visibility fields without an initializer start as Visibility.Visible, the enum's zero
        /// value, until the update methods set them.
        /// </summary>
        private System.Windows.Visibility _ProcessParameterVisibility;
        private System.Windows.Visibility _ProcessParameterVisibilityAdd;
        private string _sProcessPressUnit;
        private string _sProcessTempUnit;
        private string _sProcessPressAddUnit;
        private string _sProcessTempAddUnit;
        private System.Windows.Visibility _ProcessParameter2Visibility;
        private System.Windows.Visibility _ProcessParameter2VisibilityAdd;
        private System.Windows.Visibility _TabControlSensorTypeAddVisibility;
        /// <summary>
        /// Display names built in Enum.GetValues order. SensortypIdx is cast straight back to
        /// E_SENS_TYP, so index i maps to the enum member whose numeric value is i.
        /// </summary>
        private List<string> _Sensortyp;
        private int _SensortypIdx;
        private int _SensortypIdxAdd;
        /// <summary>
        /// _Subtyp gets four entries and _Subtyp2 gets three in the constructor; the indices below
        /// select from these lists.
        /// </summary>
        private List<string> _Subtyp;
        private List<string> _Subtyp2;
        private int _SubtypIdx;
        private int _SubtypIdxAdd;
        private int _SubtypIdx2;
        private int _SubtypIdx2Add;
        private System.Windows.Visibility _SubtypListVisibility;
        private System.Windows.Visibility _SubtypListVisibilityAdd;
        private System.Windows.Visibility _SubtypList2Visibility;
        private System.Windows.Visibility _SubtypList2VisibilityAdd;
        /// <summary>
        /// Diameter collections are created once in the constructor and then refilled by
        /// FillDiameter and FillDiameterAdd, so bindings keep the same instance.
        /// </summary>
        private ObservableCollection<DiameterInfo> _Diameter;
        private ObservableCollection<DiameterInfo> _DiameterAdd;
        private int _DiaIdx;
        private int _DiaIdxAdd;
        /// <summary>
        /// Per-side flags for a user-entered diameter.
        /// </summary>
        private bool _xUserDiameter;
        private bool _xUserDiameterAdd;
        private float _fDiameterShow;
        private float _fDiameterShowAdd;
        private float _fDiameterCalc;
        private float _fDiameterCalcAdd;
        private float _fPLF;
        private float _fPLFAdd;
        /// <summary>
        /// One SUnits instance per side, created in the constructor before gas loading and the
        /// first calculation.
        /// </summary>
        private SUnits _Units;
        private SUnits _UnitsAdd;
        private string _UnitLengthId;
        private string _UnitLengthIdAdd;
        private bool _SensordataIsSelected;
        private string _UnitPress;
        private string _UnitPressAdd;
        private string _UnitTemp;
        private string _UnitTempAdd;
        /// <summary>
        /// Units of the source-side reference values, kept separate from _UnitPress and _UnitTemp
        /// even though both start as mbar and °C.
        /// </summary>
        private string _UnitPressSrc;
        private string _UnitPressSrcAdd;
        private string _UnitTempSrc;
        private string _UnitTempSrcAdd;
        /// <summary>
        /// Conversion factors per side; the source factors below start at 1.
        /// </summary>
        private float _fDestFactor;
        private float _fDestFactorAdd;
        private System.Windows.Visibility _FactorVisibility;
        private System.Windows.Visibility _FactorVisibilityAdd;
        /// <summary>
        /// The source density starts at RhoAir in the constructor.
        /// </summary>
        private float _fRho;
        private float _fRhoAdd;
        private float _fRS;
        private float _fRSAdd;
        private System.Windows.Visibility _RSVisibility;
        private System.Windows.Visibility _RSVisibilityAdd;
        /// <summary>
        /// Gas lists of two record types per side, rebuilt when LoadGasList is called with Src or
        /// Add.
        /// </summary>
        private List<FlowCalc.Gas.Data.GasInfo1> _Gas1;
        private List<FlowCalc.Gas.Data.GasInfo1> _Gas1Add;
        private List<FlowCalc.Gas.Data.GasInfo2> _Gas2;
        private List<FlowCalc.Gas.Data.GasInfo2> _Gas2Add;
        private int _GasIdx;
        private int _GasIdxAdd;
        private ObservableCollection<SensorData> _sensdat;
        private ObservableCollection<SensorData> _sensdatAdd;
        private ObservableCollection<SensorData> _sensrefdat;
        private ObservableCollection<SensorData> _sensrefdatAdd;
        private ObservableCollection<CustomGasData> _CustomGasList;
        private ObservableCollection<MixGas> _MixedGasList;
        /// <summary>
        /// While false, each source setter that checks it pushes its new value into the matching
        /// Add property, so both sides follow one input.
        /// </summary>
        private bool _IsLocked;
        /// <summary>
        /// Suggested-sensor state, reset in the constructor; ShowSensor and HideSensor are
        /// registered on the messenger to switch its display.
        /// </summary>
        private string _SensorToUse;
        private string _DiameterSuggestedSensor;
        /// <summary>
        /// Starts as NaN in the constructor.
        /// </summary>
        private float _VelocityByDefRef;
        private bool _SuggestedSensorVisibility;
        private bool _SensorRefVisibility;
        /// <summary>
        /// Per-side flags for showing range, minimum and maximum results.
        /// </summary>
        private bool _RangeVisibility;
        private bool _RangeVisibilityAdd;
        private bool _RangeMinVisibility;
        private bool _RangeMinVisibilityAdd;
        private bool _MinVisibility;
        private bool _MinVisibilityAdd;
        private bool _MaxVisibility;
        private bool _MaxVisibilityAdd;
        private bool _SettHiddenInSales;
        /// <summary>
        /// Backing fields for the commands the view binds to.
        /// </summary>
        private RelayCommand _ButtonLockCommand;
        private RelayCommand _ButtonSyncCommand;
        private RelayCommand _OpenGasTable;
        private RelayCommand _OpenCustomGasTable;
        private RelayCommand _OpenMixGasTable;
        private RelayCommand _OpenDataBase;
        private RelayCommand _OpenInfo;
        private RelayCommand _ShowCalculator;
        private RelayCommand _FillSage;
        private RelayCommand _ShowSensorToUse;

        /// <summary>
        /// Second-subtype speed limits start as NaN. For sensor type 7 or 8 the reference and
        /// max-speed setters skip recalculation until both numbers are set and both unit strings
        /// are non-empty; the empty max unit also blocks it at first.
        /// </summary>
        private double _dSubtype2MinSpeed = double.NaN;
        private double _dSubtype2MaxSpeed = double.NaN;
        private double _dSubtype2MinSpeedAdd = double.NaN;
        private double _dSubtype2MaxSpeedAdd = double.NaN;
        private string _sSubtype2MinSpeedUnit = "Nm/s";
        private string _sSubtype2MinSpeedUnitAdd = "Nm/s";
        private string _sSubtype2MaxSpeedUnit = string.Empty;
        private string _sSubtype2MaxSpeedUnitAdd = string.Empty;
        /// <summary>
        /// Starts hidden; the constructor sets it again through the property so bound views are
        /// notified.
        /// </summary>
        private System.Windows.Visibility _DbSetVisibility = System.Windows.Visibility.Hidden;
        /// <summary>
        /// Default 224 matches the HIGHSPEED entries in both subtype lists.
        /// </summary>
        private float _fMaxSpeedSrc = 224f;
        /// <summary>
        /// Source reference conditions default to 1000 mbar and 20 °C, while _fRefPres below
        /// defaults to 1013.25 mbar, standard atmospheric pressure.
        /// </summary>
        private float _fRefPresSrc = 1000f;
        private float _fRefPresSrcAdd = 1000f;
        private float _fRefTempSrc = 20f;
        private float _fRefTempSrcAdd = 20f;
        private float _fRefPres = 1013.25f;
        private float _fRefPresAdd = 1013.25f;
        /// <summary>
        /// Process defaults per side: 2000 mbar relative, 5000 mbar absolute and 20 °C, matching
        /// the unit strings set in the constructor.
        /// </summary>
        private float _fProcessPressRel = 2000f;
        private float _fProcessPressRelAdd = 2000f;
        private float _fProcessPress = 5000f;
        private float _fProcessTemp = 20f;
        private float _fProcessPressAdd = 5000f;
        private float _fProcessTempAdd = 20f;
        /// <summary>
        /// Source factor per side, starting at 1.
        /// </summary>
        private float _fSrcFactor = 1f;
        private float _fSrcFactorAdd = 1f;

        #endregion // Fields

        /// <summary>
        /// Excel interop objects for an input workbook, held in static fields and therefore shared
        /// by every instance of this view model.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Application xlAppIn = null;
        private static Microsoft.Office.Interop.Excel.Workbook xlBookIn = null;
        private static Microsoft.Office.Interop.Excel.Worksheet xlSheetIn = null;
        private static Microsoft.Office.Interop.Excel.Range xlrangeIn = null;

        /// <summary>
        /// Matching Excel interop objects for the output workbook, also static.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Application xlAppOut = null;
        private static Microsoft.Office.Interop.Excel.Workbook xlBookOut = null;
        private static Microsoft.Office.Interop.Excel.Worksheet xlSheetOut = null;
        private static Microsoft.Office.Interop.Excel.Range xlrangeOut = null;
        /// <summary>
        /// Row and column numbers are 1-based, as Excel interop cell indexing is.
        /// </summary>
        private const int RowHeader = 1;
        private const int ColSensType = 1;
        private const int ColGas = 2;
        private const int ColRefTemp = 4;
        private const int ColRefPress = 5;
        private const int ColDiam = 7;
        private const int ColValue = 11;
        private const int ColValueUnit = 12;


        #region Constructors


        /// <summary>
        /// Constructor
        /// </summary>
        public FlowCalcVM()
        {
            //Attention folder has to be ceated otherwise FileNotFoundException
            System.IO.DirectoryInfo dirInfo = System.IO.Directory.CreateDirectory(FlowCalc.Model.ProjectDef.ENVIRONEMENT_PATH);

            
             
            //default max. VA5xx diameter
            _fDiameterCalc = 53.1f;
            // Only the source side gets the air density here.
            _fRho = RhoAir;
            
            // Suggested-sensor output starts hidden and empty, and the reference velocity starts
            // as NaN.
            _SuggestedSensorVisibility = false;
            _VelocityByDefRef = float.NaN;
            _SensorToUse = String.Empty;
            // Starting true means the SensortypIdx setters update process-parameter visibility and
            // fValue does not copy into fValueAdd.
            _SensordataIsSelected = true;
            _DiameterSuggestedSensor = String.Empty;

            // Set through the property so PropertyChanged is raised.
            DbSetVisibility = System.Windows.Visibility.Hidden;

            #region SetMessengerFunctions

            // Each registered handler runs when another component sends the named message.
            App.Messenger.Register("ShowSuggSensor", ShowSensor);
            App.Messenger.Register("HideSuggSensor", HideSensor);
            // The database dialog asks for the gases again after the connection changed.
            App.Messenger.Register("ReloadDBGases", ReloadGases);

            #endregion SetMessengerFunctions

            // Created before LoadGasList and the first calculations run.
            _Units = new SUnits();
            _UnitsAdd = new SUnits();

            // Load gas data
            FlowCalc.Gas.Data.data.LoadGasList();

            // UNITS ************************
            _UnitLengthId = "mm";
            // Length, pressure and temperature units start identical on both sides.
            _UnitLengthIdAdd = "mm";

            _UnitPress = "mbar";
            _UnitPressAdd = "mbar";

            _UnitTemp = "°C";
            _UnitTempAdd = "°C";

            // Reference-value units per side also start as mbar and °C.
            _UnitPressSrc = "mbar";
            _UnitPressSrcAdd = "mbar";

            _UnitTempSrc = "°C";
            _UnitTempSrcAdd = "°C";

            // VALUE UNITS ************************
            _sValueUnit = "m/s";
            // Process-parameter units per side, matching the numeric defaults in the field
            // initializers.
            _sProcessPressRelUnit = "mbar";
            _sProcessPressRelAddUnit = "mbar";

            _sProcessPressUnit = "mbar";
            _sProcessPressAddUnit = "mbar";

            _sProcessTempUnit = "°C";
            _sProcessTempAddUnit = "°C";

            #region source
            
            // Liste neu erstellen
            LoadGasList(FlowCalcVM.Src);
            #endregion source

            #region additinal
            
            // Liste neu erstellen
            LoadGasList(FlowCalcVM.Add);
            #endregion additinal




            // Entries are added one by one, so this order is the order the selection list shows.
            _ValueUnit = new List<string>();
            _ValueUnit.Add("m³/h");
            _ValueUnit.Add("m³/min");
            _ValueUnit.Add("ltr/h");
            _ValueUnit.Add("ltr/min");
            _ValueUnit.Add("ltr/s");
            _ValueUnit.Add("cfh");
            _ValueUnit.Add("cfm");
            _ValueUnit.Add("kg/h");
            _ValueUnit.Add("kg/min");
            _ValueUnit.Add("kg/s");
            _ValueUnit.Add("g/min");
            _ValueUnit.Add("g/s");
            _ValueUnit.Add("t/h");            
            _ValueUnit.Add("lb/h");
            _ValueUnit.Add("lb/min");
            _ValueUnit.Add("lb/s"); 
            _ValueUnit.Add("m/s");
            _ValueUnit.Add("fpm");

            // Two enum members get slash-separated display names and every other member shows its
            // enum name.
            _Sensortyp = new List<string>();

            foreach (E_SENS_TYP typ in Enum.GetValues(typeof(E_SENS_TYP)))
            {
                // VD500/550
                if(typ == E_SENS_TYP.VD500_550)
                {
                    _Sensortyp.Add("VD500/550");

                }
                // VD520/570
                else if (typ == E_SENS_TYP.VD520_570)
                {
                    _Sensortyp.Add("VD520/570");
                }
                else
                {
                    _Sensortyp.Add(typ.ToString());
                }
            }
            // Both sides start on the first sensor type.
            _SensortypIdx = 0;
            _SensortypIdxAdd = 0;


            // Output table visibility is set per side from the current sensor type.
            SetVisibilityOfOutputTable(CalcTypeEnum.Src);
            SetVisibilityOfOutputTable(CalcTypeEnum.Add);

            #region subtype

            // Each display string joins the enum name with its speed text; the list has indices 0
            // to 3.
            _Subtyp = new List<string>();
            _Subtyp.Add(FlowCalc.Data.E_SUB_TYP.STANDARD.ToString() + " - 92.7 m/s");      
            _Subtyp.Add(FlowCalc.Data.E_SUB_TYP.MAX.ToString() +" - 185 m/s");
            _Subtyp.Add(FlowCalc.Data.E_SUB_TYP.HIGHSPEED.ToString() +" - 224 m/s");
            _Subtyp.Add(FlowCalc.Data.E_SUB_TYP.LOWFLOW.ToString() + " - 50 m/s");  

            _SubtypIdx = 0;
            _SubtypIdxAdd = 0;
            #endregion

            #region subtype2


            // Three entries; index 2 is the differential pressure range, which the process setters
            // treat specially for sensor types 7 and 8.
            _Subtyp2 = new List<string>();

            _Subtyp2.Add(FlowCalc.Data.E_SUB_TYP_2.HIGHSPEED.ToString() + " - 224 m/s");
            _Subtyp2.Add(FlowCalc.Data.E_SUB_TYP_2.ULTRASPEED.ToString() + " - 600 m/s");
            _Subtyp2.Add("0.04 - 500 mbar Diffpress.");

            // Both second-subtype selections start on the 224 m/s entry.
            _SubtypIdx2 = 0 ;
            _SubtypIdx2Add = 0 ;

            #endregion subtype2

            #region set visibility/texts
            
            
            // Process-parameter visibility is computed once per side before the subtype lists are
            // shown or hidden.
            UpdateProcessParameterVisibility();
            UpdateProcessParameterVisibilityAdd();

            // The first subtype list starts visible and the second starts collapsed on both sides.
            SubtypListVisibility = System.Windows.Visibility.Visible;
            SubtypListVisibilityAdd = System.Windows.Visibility.Visible;
            SubtypList2Visibility = System.Windows.Visibility.Collapsed;
            SubtypList2VisibilityAdd = System.Windows.Visibility.Collapsed;



            // Gas properties are updated for the initial sensor type, index 0 cast to E_SENS_TYP.
            UpdateGasProperties(((E_SENS_TYP)_SensortypIdx));
            UpdateGasPropertiesAdd(((E_SENS_TYP)_SensortypIdxAdd));
            #endregion
            
            // The collections are created just before the Fill calls; the additional side is
            // filled first.
            _Diameter = new ObservableCollection<DiameterInfo>();
            _DiameterAdd = new ObservableCollection<DiameterInfo>();
            FillDiameterAdd(((E_SENS_TYP)_SensortypIdxAdd));
            FillDiameter(((E_SENS_TYP)_SensortypIdx));


            // text fields for subtype
            UpdateMaxspeed();
            // Max-speed text is filled after the diameter lists exist.
            UpdateMaxspeedAdd();

            // text field for minimum speed
            UpdateVA5xxMinSpeed(CalcTypeEnum.Src);
            // Minimum-speed text is filled per side from the current process pressure and subtype.
            UpdateVA5xxMinSpeed(CalcTypeEnum.Add);

            // diameter
            UpdateDiameter(CalcTypeEnum.Src);
            // Diameter values are set per side after the lists are filled.
            UpdateDiameter(CalcTypeEnum.Add);



            #region start calc


            // calc results
            CalcSrc("FlowCalcVM");
            // Each Calc call gets a string naming its caller. These two calls produce the first
            // results for both sides once every default above is in place.
            CalcAdd("FlowCalcVM");

            #endregion

        }
#endregion Constructors


        /// <summary>
        /// Only stores the value and notifies; no recalculation follows.
        /// </summary>
        public System.Windows.Visibility DbSetVisibility
        {
            get
            {
                return _DbSetVisibility;
            }
            set
            {
                _DbSetVisibility = value;
                RaisePropertyChanged("DbSetVisibility");
            }
        }
        /// <summary>
        /// The Add mirror is set before the source list reloads. Because the Add setter also
        /// reloads on false, unticking while unlocked reloads both gas lists.
        /// </summary>
        public bool IsUserGasCheck
        {
            get
            {
                return _IsUserGasCheck;
            }
            set
            {
                _IsUserGasCheck = value;

                // Check if checkbox is selected. If FALSE load  standard dat and override user_dat


                if (IsLocked == false)
                {
                    IsUserGasCheckAdd = value;
                }

                if (value == false)
                {
                   LoadGasList(FlowCalcVM.Src);
                }
                RaisePropertyChanged("IsUserGasCheck");
            }
        }

        /// <summary>
        /// Reloads only the additional list and never copies back to the source side.
        /// </summary>
        public bool IsUserGasCheckAdd
        {
            get
            {
                return _IsUserGasCheckAdd;
            }
            set
            {
                _IsUserGasCheckAdd = value;

                // Check if checkbox is selected. If FALSE load  standard dat and override user_dat
                if (value == false)
                {
                    LoadGasList(FlowCalcVM.Add);
                }
                RaisePropertyChanged("IsUserGasCheckAdd");
            }
        }

        /// <summary>
        /// Stores the value and notifies without triggering a calculation.
        /// </summary>
        public bool RefValuesCheck
        {
            get
            {
                return _RefValuesCheck;
            }
            set
            {
                _RefValuesCheck = value;
                RaisePropertyChanged("RefValuesCheck");
            }
        }
        /// <summary>
        /// Replacing the list notifies the view; the constructor builds the list directly in the
        /// field.
        /// </summary>
        public List<String> ValueUnit
        {
            get
            {
                return _ValueUnit;
            }
            set
            {
                _ValueUnit = value;
                RaisePropertyChanged("ValueUnit");
            }
        }
        /// <summary>
        /// There is one value unit shared by both sides, so a change recalculates both sides before
        /// notifying.
        /// </summary>
        public String sValueUnit
        {
            get
            {
                return _sValueUnit;
            }
            set
            {
                _sValueUnit = value;

                CalcSrc("sValueUnit Setter");
                CalcAdd("sValueUnit Setter");

                RaisePropertyChanged("sValueUnit");
            }
        }

        /// <summary>
        /// Source reference length unit, starting as "mm".
        /// </summary>
        private string _sRefLengthUnitSrc = "mm";

        /// <summary>
        /// Both sides are recalculated first. When SensordataIsSelected is false, setting fValueAdd
        /// then runs CalcAdd a second time with the same value.
        /// </summary>
        public float fValue
        {
            get
            {
                return _fValue;
            }
            set
            {
                _fValue = value;

                CalcSrc("fValue Setter");
                CalcAdd("fValue Setter");

                // copy from source to all fields
                if (SensordataIsSelected == false)
                {
                    fValueAdd = value;
                }

                RaisePropertyChanged("fValue");
            }
        }
        /// <summary>
        /// Recalculates only the additional side and does not write back to fValue.
        /// </summary>
        public float fValueAdd
        {
            get
            {
                return _fValueAdd;
            }
            set
            {
                _fValueAdd = value;

                CalcAdd("fValueAdd Setter");

                RaisePropertyChanged("fValueAdd");
            }
        }



        /// <summary>
        /// VA5xx minimum-value fields per side, with units starting as m/s and values starting as
        /// NaN.
        /// </summary>
        private string _sValueMinUnitVa5xx = "m/s";
        private string _sValueMinUnitVa5xxAdd = "m/s";
        private float _fValueMinVa5xxSrc = float.NaN;
        private float _fValueMinVa5xxAdd = float.NaN;
     

        /// <summary>
        /// Affects both sides, but the type 7/8 guard reads only the source sensor type. In that
        /// case each side recalculates only when its own second-subtype speeds are numbers and its
        /// units are non-empty. With the defaults (NaN speeds, empty max unit) neither side
        /// recalculates.
        /// </summary>
        public float fMaxSpeedSrc
        {
            get
            {
                return _fMaxSpeedSrc;
            }
            set
            {
                _fMaxSpeedSrc = value;
                // for Subtyp2Index 2 (70) max speed depend on input values
                if(SensortypIdx == 7 || SensortypIdx == 8)
                {
                   if((double.IsNaN(_dSubtype2MinSpeed) != true) && (double.IsNaN(_dSubtype2MaxSpeed) != true) &&
                        (!String.IsNullOrEmpty(_sSubtype2MinSpeedUnit)) && (!String.IsNullOrEmpty(_sSubtype2MaxSpeedUnit)))
                    {
                        CalcSrc("fMaxSpeedSrc Setter");
                    }

                    if ((double.IsNaN(_dSubtype2MinSpeedAdd) != true) && (double.IsNaN(_dSubtype2MaxSpeedAdd) != true) &&
                         (!String.IsNullOrEmpty(_sSubtype2MinSpeedUnitAdd)) && (!String.IsNullOrEmpty(_sSubtype2MaxSpeedUnitAdd)))
                    {
                        CalcAdd("fMaxSpeedSrc Setter");
                    }
                }
                else
                {
                    CalcSrc("fMaxSpeedSrc Setter");
                    CalcAdd("fMaxSpeedSrc Setter");

                }
                RaisePropertyChanged("fMaxSpeedSrc");

            }
        }

        /// <summary>
        /// VD5xx minimum of 0.18 and a differential pressure range of 0.04 to 500, the same bounds
        /// shown in the third Subtyp2 entry.
        /// </summary>
        private double _dValueMinVD5xx = 0.18;
        private double _dDiffPressMin = 0.04;
        private double _dDiffPressMax = 500;

        /// <summary>
        /// Recalculates only the source side. For sensor type 7 or 8 it waits until the source
        /// second-subtype speeds and units are all set.
        /// </summary>
        public float fRefPresSrc
        {
            get
            {
                return _fRefPresSrc;
            }
            set
            {
                _fRefPresSrc = value;
                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if ((double.IsNaN(_dSubtype2MinSpeed) != true) && (double.IsNaN(_dSubtype2MaxSpeed) != true) &&
                        (!String.IsNullOrEmpty(_sSubtype2MinSpeedUnit)) && (!String.IsNullOrEmpty(_sSubtype2MaxSpeedUnit)))
                    {
                        CalcSrc("fRefPressSrc Setter");
                    }
                }
                else
                {
                    CalcSrc("fRefPresSrc Setter");
                }
                RaisePropertyChanged("fRefPresSrc");
            }
        }

        /// <summary>
        /// Same guard as fRefPresSrc, but it checks SensortypIdxAdd and the Add speed fields and
        /// recalculates only the additional side.
        /// </summary>
        public float fRefPresSrcAdd
        {
            get
            {
                return _fRefPresSrcAdd;
            }
            set
            {
                _fRefPresSrcAdd = value;
                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if ((double.IsNaN(_dSubtype2MinSpeedAdd) != true) && (double.IsNaN(_dSubtype2MaxSpeedAdd) != true) &&
                        (!String.IsNullOrEmpty(_sSubtype2MinSpeedUnitAdd)) && (!String.IsNullOrEmpty(_sSubtype2MaxSpeedUnitAdd)))
                    {
                        CalcAdd("fRefPresSrcAdd Setter");
                    }
                }
                else
                {
                    CalcAdd("fRefPresSrcAdd Setter");
                }
                RaisePropertyChanged("fRefPresSrcAdd");
            }
        }
        /// <summary>
        /// Same guard and source-only recalculation as fRefPresSrc, applied to the reference
        /// temperature.
        /// </summary>
        public float fRefTempSrc
        {
            get
            {
                return _fRefTempSrc;
            }
            set
            {
                _fRefTempSrc = value;
                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if ((double.IsNaN(_dSubtype2MinSpeed) != true) && (double.IsNaN(_dSubtype2MaxSpeed) != true) &&
                        (!String.IsNullOrEmpty(_sSubtype2MinSpeedUnit)) && (!String.IsNullOrEmpty(_sSubtype2MaxSpeedUnit)))
                    {
                        CalcSrc("fRefTempSrc Setter");
                    }
                }
                else
                {
                    CalcSrc("fRefTempSrc Setter");
                }
                RaisePropertyChanged("fRefTempSrc");
            }
        }

        /// <summary>
        /// Additional-side counterpart of fRefTempSrc, guarded by SensortypIdxAdd.
        /// </summary>
        public float fRefTempSrcAdd
        {
            get
            {
                return _fRefTempSrcAdd;
            }
            set
            {
                _fRefTempSrcAdd = value;
                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if ((double.IsNaN(_dSubtype2MinSpeedAdd) != true) && (double.IsNaN(_dSubtype2MaxSpeedAdd) != true) &&
                        (!String.IsNullOrEmpty(_sSubtype2MinSpeedUnitAdd)) && (!String.IsNullOrEmpty(_sSubtype2MaxSpeedUnitAdd)))
                    {
                        CalcAdd("fRefTempSrcAdd Setter");
                    }
                }
                else
                {
                    CalcAdd("fRefTempSrcAdd Setter");
                }
                RaisePropertyChanged("fRefTempSrcAdd");
            }
        }

        /// <summary>
        /// Order of effects: mirror into fRefPresAdd while unlocked, then copy into fRefPresSrc
        /// while sensor data is not selected, then CalcSrc. In that case the copy runs CalcSrc
        /// first, so the source side is calculated twice for one entry.
        /// </summary>
        public float fRefPres
        {
            get
            {
                return _fRefPres;
            }
            set
            {
                _fRefPres = value;


                if (IsLocked == false)
                {
                    fRefPresAdd = value;
                }

                // copy from source to all fields
                if (SensordataIsSelected == false)
                {
                    fRefPresSrc = value;
                }
                CalcSrc("fRefPres Setter");
                RaisePropertyChanged("fRefPres");
            }
        }

        /// <summary>
        /// While sensor data is not selected, the copy into fRefPresSrcAdd runs CalcAdd before the
        /// CalcAdd here.
        /// </summary>
        public float fRefPresAdd
        {
            get
            {
                return _fRefPresAdd;
            }
            set
            {
                _fRefPresAdd = value;

                // copy from source to all fields
                if (SensordataIsSelected == false)
                {
                    fRefPresSrcAdd = value;
                }

                CalcAdd("fRefPresAdd Setter");
                RaisePropertyChanged("fRefPresAdd");
            }
        }

        /// <summary>
        /// Same order as fRefPres: mirror to Add while unlocked, copy into fRefTempSrc while sensor
        /// data is not selected, then CalcSrc.
        /// </summary>
        public float fRefTemp
        {
            get
            {
                return _fRefTemp;
            }
            set
            {
                _fRefTemp = value;

                if (IsLocked == false)
                {
                    fRefTempAdd = value;
                }
                
                // copy from source to all fields
                if (SensordataIsSelected == false)
                {
                    fRefTempSrc = value;
                }
                CalcSrc("fRefTemp Setter");

                RaisePropertyChanged("fRefTemp");
            }
        }
        /// <summary>
        /// Copies into fRefTempSrcAdd while sensor data is not selected, then recalculates the
        /// additional side.
        /// </summary>
        public float fRefTempAdd
        {
            get
            {
                return _fRefTempAdd;
            }
            set
            {
                _fRefTempAdd = value;


                // copy from source to all fields
                if (SensordataIsSelected == false)
                {
                    fRefTempSrcAdd = value;
                }
                CalcAdd("fRefTempAdd Setter");

                RaisePropertyChanged("fRefTempAdd");
            }
        }

        /// <summary>
        /// The Add mirror runs its own minimum-speed update and calculation. The source minimum
        /// speed is then updated before CalcSrc, so the calculation runs after the new pressure has
        /// reached the minimum-speed step.
        /// </summary>
        public float fProcessPressRel
        {
            get
            {
                return _fProcessPressRel;
            }
            set
            {
                _fProcessPressRel = value;  

                if (IsLocked == false)
                {
                    fProcessPressRelAdd = value;
                }

                UpdateVA5xxMinSpeed(CalcTypeEnum.Src);
                CalcSrc("fProcessPressRel Setter");

                RaisePropertyChanged("fProcessPressRel");
            }
        }

        /// <summary>
        /// A unit change runs the same steps as a value change, so the minimum speed is recomputed
        /// with the new unit.
        /// </summary>
        public String sProcessPressRelUnit
        {
            get
            {
                return _sProcessPressRelUnit;
            }
            set
            {
                _sProcessPressRelUnit = value;

                if (IsLocked == false)
                {
                    sProcessPressRelAddUnit = value;
                }

                UpdateVA5xxMinSpeed(CalcTypeEnum.Src);
                CalcSrc("sProcessPressRelUnit Setter");

                RaisePropertyChanged("sProcessPressRelUnit");
            }
        }
        /// <summary>
        /// Additional-side counterpart that never writes back to the source side.
        /// </summary>
        public float fProcessPressRelAdd
        {
            get
            {
                return _fProcessPressRelAdd;
            }
            set
            {
                _fProcessPressRelAdd = value;
                UpdateVA5xxMinSpeed(CalcTypeEnum.Add);
                CalcAdd("fProcessPressRelAdd Setter");

                RaisePropertyChanged("fProcessPressRelAdd");
            }
        }
        /// <summary>
        /// Updates the additional minimum speed and recalculation when only the unit changes.
        /// </summary>
        public String sProcessPressRelAddUnit
        {
            get
            {
                return _sProcessPressRelAddUnit;
            }
            set
            {
                _sProcessPressRelAddUnit = value;

                UpdateVA5xxMinSpeed(CalcTypeEnum.Add);
                CalcAdd("sProcessPressRelAddUnit Setter");

                RaisePropertyChanged("sProcessPressRelAddUnit");
            }
        }
        /// <summary>
        /// Set by UpdateProcessParameterVisibility; it only stores and notifies.
        /// </summary>
        public System.Windows.Visibility ProcessParameterVisibility
        {
            get
            {
                return _ProcessParameterVisibility;
            }
            set
            {
                _ProcessParameterVisibility = value;
                RaisePropertyChanged("ProcessParameterVisibility");
            }
        }
        public System.Windows.Visibility ProcessParameterVisibilityAdd
        {
            get
            {
                return _ProcessParameterVisibilityAdd;
            }
            set
            {
                _ProcessParameterVisibilityAdd = value;
                RaisePropertyChanged("ProcessParameterVisibilityAdd");
            }
        }

        /// <summary>
        /// For sensor type 7 or 8 with the differential pressure subtype (index 2), the max speed
        /// depends on process conditions. UpdateMaxspeed2 therefore runs before CalcSrc, and the
        /// Add mirror has already done the same for its side.
        /// </summary>
        public float fProcessPress
        {
            get
            {
                return _fProcessPress;
            }
            set
            {
                _fProcessPress = value;

                if (IsLocked == false)
                {
                    fProcessPressAdd = value;
                }

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (SubtypIdx2 == 2)
                    {
                        UpdateMaxspeed2();
                    }
                }

                CalcSrc("fProcessPress Setter");
                RaisePropertyChanged("fProcessPress"); 
            }
        }

        /// <summary>
        /// A unit change follows the same path as fProcessPress, so the differential pressure max
        /// speed is refreshed with the new unit.
        /// </summary>
        public String sProcessPressUnit
        {
            get
            {
                return _sProcessPressUnit;
            }
            set
            {
                _sProcessPressUnit = value;

                if (IsLocked == false)
                {
                    sProcessPressAddUnit = value;
                }
                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (SubtypIdx2 == 2)
                    {
                        UpdateMaxspeed2();
                    }
                }
                CalcSrc("sProcessPressUnit Setter");
                RaisePropertyChanged("sProcessPressUnit");
            }
        }

        /// <summary>
        /// Temperature takes part in the differential pressure max speed in the same way as
        /// pressure: mirror, refresh the max speed when the subtype applies, then CalcSrc.
        /// </summary>
        public float fProcessTemp
        {
            get
            {
                return _fProcessTemp;
            }
            set
            {
                _fProcessTemp = value;

                if (IsLocked == false)
                {
                    fProcessTempAdd = value;
                }

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (SubtypIdx2 == 2)
                    {
                        UpdateMaxspeed2();
                    }
                }
                CalcSrc("fProcessTemp Setter");

                RaisePropertyChanged("fProcessTemp");
            }
        }

        /// <summary>
        /// Unit counterpart of fProcessTemp with the same refresh order.
        /// </summary>
        public String sProcessTempUnit
        {
            get
            {
                return _sProcessTempUnit;
            }
            set
            {
                _sProcessTempUnit = value;

                if (IsLocked == false)
                {
                    sProcessTempAddUnit = value;
                }

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdx == 7 || SensortypIdx == 8)
                {
                    if (SubtypIdx2 == 2)
                    {
                        UpdateMaxspeed2();
                    }
                }
                CalcSrc("sPRocessTempUnit Setter");
                RaisePropertyChanged("sProcessTempUnit");
            }
        }
        /// <summary>
        /// Uses the Add sensor type and Add subtype index, so the additional side can refresh its
        /// max speed independently of the source selection.
        /// </summary>
        public float fProcessPressAdd
        {
            get
            {
                return _fProcessPressAdd;
            }
            set
            {
                _fProcessPressAdd = value;

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                   if(SubtypIdx2Add == 2)
                   {
                        UpdateMaxspeed2Add();
                   }
                }

                CalcAdd("fProcessPressAdd Setter");
                RaisePropertyChanged("fProcessPressAdd");
            }
        }

        /// <summary>
        /// Unit counterpart of fProcessPressAdd.
        /// </summary>
        public String sProcessPressAddUnit
        {
            get
            {
                return _sProcessPressAddUnit;
            }
            set
            {
                _sProcessPressAddUnit = value;

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (SubtypIdx2Add == 2)
                    {
                        UpdateMaxspeed2Add();
                    }
                }
                CalcAdd("sProcessPressAddUnit Setter");
                RaisePropertyChanged("sProcessPressAddUnit");
            }
        }

        /// <summary>
        /// Additional temperature counterpart, refreshing UpdateMaxspeed2Add before CalcAdd when
        /// the differential pressure subtype is selected.
        /// </summary>
        public float fProcessTempAdd
        {
            get
            {
                return _fProcessTempAdd;
            }
            set
            {
                _fProcessTempAdd = value;

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (SubtypIdx2Add == 2)
                    {
                        UpdateMaxspeed2Add();
                    }
                }
                CalcAdd("fProcessTempAdd Setter");

                RaisePropertyChanged("fProcessTempAdd");
            }
        }

        /// <summary>
        /// Unit counterpart of fProcessTempAdd.
        /// </summary>
        public String sProcessTempAddUnit
        {
            get
            {
                return _sProcessTempAddUnit;
            }
            set
            {
                _sProcessTempAddUnit = value;

                // for Subtyp2Index 2 (70) max speed depend on input values
                if (SensortypIdxAdd == 7 || SensortypIdxAdd == 8)
                {
                    if (SubtypIdx2Add == 2)
                    {
                        UpdateMaxspeed2Add();
                    }
                }
                CalcAdd("sProcessTempAddUnit Setter");
                RaisePropertyChanged("sProcessTempAddUnit");
            }
        }
        /// <summary>
        /// Visibility for the second process-parameter group; it only stores and notifies.
        /// </summary>
        public System.Windows.Visibility ProcessParameter2Visibility
        {
            get
            {
                return _ProcessParameter2Visibility;
            }
            set
            {
                _ProcessParameter2Visibility = value;
                RaisePropertyChanged("ProcessParameter2Visibility");
            }
        }

        public System.Windows.Visibility ProcessParameter2VisibilityAdd
        {
            get
            {
                return _ProcessParameter2VisibilityAdd;
            }
            set
            {
                _ProcessParameter2VisibilityAdd = value;
                RaisePropertyChanged("ProcessParameter2VisibilityAdd");
            }
        }
        /// <summary>
        /// Visibility of the additional sensor-type tab control.
        /// </summary>
        public System.Windows.Visibility TabControlSensorTypeAddVisibility
        {
            get
            {
                return _TabControlSensorTypeAddVisibility;
            }
            set
            {
                _TabControlSensorTypeAddVisibility = value;
                RaisePropertyChanged("TabControlSensorTypeAddVisibility");
            }
        }

        /// <summary>
        /// Display list of sensor type names built in the constructor.
        /// </summary>
        public List<String> Sensortyp
        {
            get
            {
                return _Sensortyp;
            }
            set
            {
                _Sensortyp = value;
                RaisePropertyChanged("Sensortyp");
            }
        }

        /// <summary>
        /// No calculation runs here directly. The order matters: FillDiameter refills the list
        /// before UpdateDiameter reads it. Process visibility is only refreshed while sensor data
        /// is selected. The value is cast to E_SENS_TYP for the fill and gas updates.
        /// </summary>
        public int SensortypIdx
        {
            get
            {
                return _SensortypIdx;
            }
            set
            {
                _SensortypIdx = value;

                if (IsLocked == false)
                {
                    SensortypIdxAdd = value;
                }

                UpdateSensType();
                FillDiameter((FlowCalc.Data.E_SENS_TYP)value);
                if (SensordataIsSelected)
                {
                    UpdateProcessParameterVisibility();
                }
                // function for set diameter values according to sensor type
                UpdateDiameter(CalcTypeEnum.Src);
                UpdateGasProperties(((FlowCalc.Data.E_SENS_TYP)(value)));
                SetVisibilityOfOutputTable(CalcTypeEnum.Src);
                RaisePropertyChanged("SensortypIdx");
            }
        }

        /// <summary>
        /// Same sequence for the additional side; it never writes back to SensortypIdx.
        /// </summary>
        public int SensortypIdxAdd
        {
            get
            {
                return _SensortypIdxAdd;
            }
            set
            {
                _SensortypIdxAdd = value;
                UpdateSensTypeAdd();
                FillDiameterAdd(((FlowCalc.Data.E_SENS_TYP)value));
                if (SensordataIsSelected)
                {
                    UpdateProcessParameterVisibilityAdd();
                }
                // function for set diameter values according to sensor type
                UpdateDiameter(CalcTypeEnum.Add);
                UpdateGasPropertiesAdd(((FlowCalc.Data.E_SENS_TYP)(value)));
                SetVisibilityOfOutputTable(CalcTypeEnum.Add);
                RaisePropertyChanged("SensortypIdxAdd");
            }
        }

        /// <summary>
        /// Four display strings; SubtypIdx selects among them.
        /// </summary>
        public List<String> Subtyp
        {
            get
            {
                return _Subtyp;
            }
            set
            {
                _Subtyp = value;
                RaisePropertyChanged("Subtyp");



            }
        }

        /// <summary>
        /// Three display strings; index 2 is the differential pressure entry.
        /// </summary>
        public List<String> Subtyp2
        {
            get
            {
                return _Subtyp2;
            }
            set
            {
                _Subtyp2 = value;
                RaisePropertyChanged("Subtyp2");

            }
        }
        /// <summary>
        /// The Add mirror runs first. The max speed is then refreshed before the minimum speed, and
        /// CalcSrc runs last with both values updated.
        /// </summary>
        public int SubtypIdx
        {
            get
            {
                return _SubtypIdx;
            }
            set
            {
                _SubtypIdx = value;

                if (IsLocked == false)
                {
                    SubtypIdxAdd = value;
                }

                UpdateMaxspeed();
 
                UpdateVA5xxMinSpeed(CalcTypeEnum.Src);
               
                CalcSrc("SubtypIdx Setter");

                RaisePropertyChanged("SubtypIdx");
            }
        }

        /// <summary>
        /// Same steps as SubtypIdx, applied only to the additional side.
        /// </summary>
        public int SubtypIdxAdd
        {
            get
            {
                return _SubtypIdxAdd;
            }
            set
            {
                _SubtypIdxAdd = value;
                UpdateMaxspeedAdd();

       
                UpdateVA5xxMinSpeed(CalcTypeEnum.Add);

                
                CalcAdd("SubtypIdxAdd Setter");

                RaisePropertyChanged("SubtypIdxAdd");
            }
        }


        /// <summary>
        /// Suggested-velocity text, starting empty.
        /// </summary>
        private string strVelocitySuggested = string.Empty;

        
        /// <summary>
        /// Output value starts as NaN and the output unit starts empty.
        /// </summary>
        private float OutputValue = float.NaN;
        private string OutputUnit = string.Empty;

    }
}
