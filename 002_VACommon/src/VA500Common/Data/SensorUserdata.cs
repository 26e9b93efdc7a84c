/*
 * Keeps the settings a user can change on the sensor: location text, backlight brightness,
 * rotation and language, each stored and then announced through PropertyChanged.
 */
using System;
using MvvmFoundation.Wpf;

namespace VA500Common.Data
{
    public class SensorUserData : ObservableObject
    {

        private String _Location;

        public String Location
        {
            get { return _Location; }
            set { _Location = value;
            RaisePropertyChanged("Location");
            }
        }
		
		private uint _BlBrightness;

        /// <summary>
        /// BlBrightness, Rotate and Language are raw unsigned codes with no range check, so any
        /// uint is accepted.
        /// </summary>
        public uint BlBrightness
        {
            get { return _BlBrightness; }
            set { _BlBrightness = value;
                RaisePropertyChanged("BlBrightness");
            }
        }

        private uint _Rotate;

        public uint Rotate
        {
            get { return _Rotate; }
            set 
            { 
                _Rotate = value;
                RaisePropertyChanged("Rotate");
            }
        }

        private uint _Language;

        public uint Language
        {
            get { return _Language; }
            set 
            { 
                _Language = value; 
                RaisePropertyChanged("Language");
            }
        }
    }
}
