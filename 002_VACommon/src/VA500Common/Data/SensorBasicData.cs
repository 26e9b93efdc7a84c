/*
 * Holds the identity and configuration of one sensor as bindable properties. These cover serial
 * and production numbers, hardware and software versions, dates, part and naming strings, the code
 * signature, a set of lock flags, direction and delta-pressure flags and a software option word.
 * Every setter stores the value and raises PropertyChanged with the public property name, never
 * the field name, so renaming a property means changing its string as well. Strings start as null,
 * DateTime values as DateTime.MinValue and flags as false until something sets them.
 */
using System;
using MvvmFoundation.Wpf;
using VA500Common.Data;

namespace VA500Common.Data
{
    public class SensorBasicData:ObservableObject
    {
        private String _Serial;

        public String Serial
        {
            get 
            { 
                return _Serial; }
            set 
            {
                _Serial = value;
                RaisePropertyChanged("Serial");
            }
        }

        private String _ProductionNumber;

        public String ProductionNumber
        {
            get { return _ProductionNumber; }
            set { _ProductionNumber = value;
            RaisePropertyChanged("ProductionNumber");
            }
        }

        /// <summary>
        /// The field is named _hwVersion while the notification uses "HwVersion"; bindings listen
        /// for the property name, so that string must stay in step with the property.
        /// </summary>
        private String _hwVersion;

        public String HwVersion
        {
            get { return _hwVersion; }
            set { _hwVersion = value; 
            RaisePropertyChanged("HwVersion");
            }
        }

        private String _swVersion;

        public String SwVersion
        {
            get { return _swVersion; }
            set { _swVersion = value;
            RaisePropertyChanged("SwVersion");
            }
        }

        /// <summary>
        /// ProdDate and CalDate are independent, and nothing checks that calibration comes after
        /// production.
        /// </summary>
        private DateTime _ProdDate;

        public DateTime ProdDate
        {
            get { return _ProdDate; }
            set { _ProdDate = value;
            RaisePropertyChanged("ProdDate");
            }
        }

        private DateTime _CalDate;

        public DateTime CalDate
        {
            get { return _CalDate; }
            set { _CalDate = value;
            RaisePropertyChanged("CalDate");
            }
        }

        private String _PartNum;

        public String PartNum
        {
            get { return _PartNum; }
            set { _PartNum = value;
            RaisePropertyChanged("PartNum");
            }
        }

        private String _Variant;

        public String Variant
        {
            get { return _Variant; }
            set { _Variant = value;
            RaisePropertyChanged("Variant");
            }
        }

        private String _RT;

        /// <summary>
        /// RT is a String here, while SensorProdValues has its own RT as a ulong; the two are
        /// separate and never converted into each other.
        /// </summary>
        public String RT
        {
            get { return _RT; }
            set { _RT = value;
            RaisePropertyChanged("RT");
            }
        }

        private String _OptionBoardHWV;

        public String OptionBoardHWV
        {
            get { return _OptionBoardHWV; }
            set { _OptionBoardHWV = value; 
            RaisePropertyChanged("OptionBoardHWV");
            }
        }

        private String _Type;

        public String Type
        {
            get { return _Type; }
            set { _Type = value;
            RaisePropertyChanged("Type");
            }
        }

        private String _BrandName;

        public String BrandName
        {
            get { return _BrandName; }
            set { _BrandName = value;
            RaisePropertyChanged("BrandName");
            }
        }

        private String _CompanyName;

        public String CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value;
            RaisePropertyChanged("CompanyName");
            }
        }

        private String _CompanySensorType;

        public String CompanySensorType
        {
            get { return _CompanySensorType; }
            set { _CompanySensorType = value;
            RaisePropertyChanged("CompanySensorType");
            }
        }

        /// <summary>
        /// important for option board functionality
        /// bit0 => 4_20mA board
        /// bit1 => ETH board
        /// bit2 => MBus board
        /// bit3 => Profi board
        /// </summary>
        private uint codeSignature;

        /// <summary>
        /// The value is stored as a whole uint with no masking, so callers test single bits
        /// themselves, for example (CodeSignature &amp; 0x2) != 0 for bit1.
        /// </summary>
        public uint CodeSignature
        {
            get { return codeSignature; }
            set { codeSignature = value;
            RaisePropertyChanged("CodeSignature");
            }
        }

        private bool _DiameterLocked;

        /// <summary>
        /// The five lock flags are only stored; this class blocks no write to any value when one of
        /// them is true.
        /// </summary>
        public bool DiameterLocked
        {
            get { return _DiameterLocked; }
            set { _DiameterLocked = value;
            RaisePropertyChanged("DiameterLocked");
            }
        }

        private bool _ConsumptionLocked;

        public bool ConsumptionLocked
        {
            get { return _ConsumptionLocked; }
            set { _ConsumptionLocked = value;
            RaisePropertyChanged("ConsumptionLocked");
            }
        }

        private bool _GasLocked;

        public bool GasLocked
        {
            get { return _GasLocked; }
            set { _GasLocked = value;
            RaisePropertyChanged("GasLocked");
            }
        }

        private bool _RefTempLocked;

        public bool RefTempLocked
        {
            get { return _RefTempLocked; }
            set { _RefTempLocked = value;
            RaisePropertyChanged("RefTempLocked");
            }
        }

        private bool _RefPresLocked;

        public bool RefPresLocked
        {
            get { return _RefPresLocked; }
            set { _RefPresLocked = value;
            RaisePropertyChanged("RefPresLocked");
            }
        }

        private uint _PartIndex;

        /// <summary>
        /// An unsigned index with no upper bound checked here.
        /// </summary>
        public uint PartIndex
        {
            get { return _PartIndex; }
            set { _PartIndex = value;
            RaisePropertyChanged("PartIndex");
            }
        }

        private bool _DirectionSensor;

        /// <summary>
        /// DirectionSensor and DirectionSensorToCal are separate flags, and setting one never
        /// updates the other.
        /// </summary>
        public bool DirectionSensor
        {
            get { return _DirectionSensor; }
            set { _DirectionSensor = value;
            RaisePropertyChanged("DirectionSensor");
            }
        }

        private bool _DirectionSensorToCal;

        public bool DirectionSensorToCal
        {
            get { return _DirectionSensorToCal; }
            set { _DirectionSensorToCal = value;
            RaisePropertyChanged("DirectionSensorToCal");
            }
        }

        private bool _DeltaPressure;

        public bool DeltaPressure
        {
            get { return _DeltaPressure; }
            set { _DeltaPressure = value;
            RaisePropertyChanged("DeltaPressure");
            }
        }

        private uint _SWOptions;
        /// <summary>
        /// A raw uint with no bit meanings defined or checked in this class.
        /// </summary>
        public uint SWOptions
        {
            get { return _SWOptions; }
            set
            { _SWOptions = value;
                RaisePropertyChanged("SWOptions");
            }
        }
    }
}
