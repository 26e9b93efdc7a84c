/*
 * Holds the conditions of one calibration as bindable values: reference and actual pressure and
 * temperature, diameter, board temperature, a speed range, a point count and a type code. Each
 * setter stores the value and then raises PropertyChanged with the property's own name, so WPF
 * bindings on this object refresh. The event fires on every set, even when the value is unchanged.
 * No setter checks ranges or relations between values, so whoever fills the object is responsible
 * for consistent numbers.
 */
using MvvmFoundation.Wpf;

namespace VA500Common.Data
{
    public class CalConditions:ObservableObject
    {
        private float _RefPressure;

        /// <summary>
        /// RefPressure and Pressure are separate fields, and setting one never changes the other;
        /// the same holds for RefTemp and Temperature.
        /// </summary>
        public float RefPressure
        {
            get { return _RefPressure; }
            set 
            { 
                _RefPressure = value; 
                RaisePropertyChanged("RefPressure");
            }
        }

        private float _RefTemp;

        public float RefTemp
        {
            get { return _RefTemp; }
            set 
            { 
                _RefTemp = value; 
                RaisePropertyChanged("RefTemp");
            }
        }

        private float _Diameter;

        public float Diameter
        {
            get { return _Diameter; }
            set 
            { 
                _Diameter = value; 
                RaisePropertyChanged("Diameter");
            }
        }

        private float _Pressure;

        public float Pressure
        {
            get { return _Pressure; }
            set 
            { 
                _Pressure = value; 
                RaisePropertyChanged("Pressure");
            }
        }

        private float _Temperature;

        public float Temperature
        {
            get { return _Temperature; }
            set 
            { 
                _Temperature = value; 
                RaisePropertyChanged("Temperature");
            }
        }

        private uint _NoCalPoints;

        /// <summary>
        /// An unsigned count kept only as a number; this class neither holds nor checks the points
        /// themselves.
        /// </summary>
        public uint NoCalPoints
        {
            get { return _NoCalPoints; }
            set 
            { 
                _NoCalPoints = value; 
                RaisePropertyChanged("NoCalPoints");
            }
        }

        private float _PCBTemp;

        public float PCBTemp
        {
            get { return _PCBTemp; }
            set 
            { 
                _PCBTemp = value; 
                RaisePropertyChanged("PCBTemp");
            }
        }
        private float _MaxSpeed;

        /// <summary>
        /// MaxSpeed and MinSpeed are set independently, and nothing keeps MinSpeed at or below
        /// MaxSpeed.
        /// </summary>
        public float MaxSpeed
        {
            get { return _MaxSpeed; }
            set 
            { 
                _MaxSpeed = value; 
                RaisePropertyChanged("MaxSpeed");
            }
        }

        private uint _CalType;

        /// <summary>
        /// An unsigned code with no values defined in this class, so any uint is accepted.
        /// </summary>
        public uint CalType
        {
            get { return _CalType; }
            set
            {
                _CalType = value;
                RaisePropertyChanged("CalType");
            }
        }

        private float _MinSpeed;

        public float MinSpeed
        {
            get { return _MinSpeed; }
            set 
            { 
                _MinSpeed = value;
                RaisePropertyChanged("MinSpeed");
            }
        }
    }
}
