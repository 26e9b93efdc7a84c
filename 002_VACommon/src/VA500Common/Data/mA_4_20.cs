/*
 * Models one 4–20 mA output channel: which measured value it carries, the units that fit that
 * value, the chosen unit, and the scaling and calibration at the 4 mA and 20 mA ends. Setting
 * OptionValue raises its change and then calls refreshUnits. That call rebuilds Units and moves
 * Unit to the first fitting entry when the old unit no longer fits. setAutoScale and getManRange
 * convert between AutoScale and a numeric range mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmFoundation.Wpf;
using System.Collections.ObjectModel; 

namespace VA500Common.Data
{
    public class mA_4_20 : ObservableObject
    {
        #region Fields
        /// <summary>
        /// The names are in index order, so an entry's position matches the OptionValue that
        /// refreshUnits switches on; "Pressure" appears at index 4 only after SetPressureOption.
        /// </summary>
        private List<String> _OptionValues = new List<String>()
        {
            "none", "Flow", "Velocity", "Temperature"
        };

        private UInt32 _OptionValue;

        public UInt32 OptionValue
        {
            get { return _OptionValue; }
            set
            {
                _OptionValue = value;
                RaisePropertyChanged("OptionValue");
                // This runs after the change notice, so OptionValue already holds the new value
                // when Units and Unit change.
                refreshUnits(value);
            }
        }

        private ObservableCollection<String> _Units;

        public ObservableCollection<String> Units
        {
            get { return _Units; }
            set { _Units = value;
            RaisePropertyChanged("Units");
            }
        }
	
	
        private Boolean _AutoScale;

        public Boolean AutoScale
        {
            get { return _AutoScale; }
            set { _AutoScale = value;
            RaisePropertyChanged("AutoScale");
            }
        }

        private float _Scale4mA;

        public float Scale4mA
        {
            get { return _Scale4mA; }
            set { _Scale4mA = value;
                RaisePropertyChanged("Scale4mA");
            }
        }

        private float _Scale20mA;

        public float Scale20mA
        {
            get { return _Scale20mA; }
            set { _Scale20mA = value;
            RaisePropertyChanged("Scale20mA");
            }
        }

        private float _Cal4mA;

        public float Cal4mA
        {
            get { return _Cal4mA; }
            set { _Cal4mA = value;
            RaisePropertyChanged("Cal4mA");
            }
        }

        private float _Cal20mA;

        public float Cal20mA
        {
            get { return _Cal20mA; }
            set { _Cal20mA = value;
            RaisePropertyChanged("Cal20mA");
            }
        }

        private String _Unit;

        public String Unit
        {
            get { return _Unit; }
            set { _Unit = value;
            RaisePropertyChanged("Unit");
            }
        }
		#endregion

        public List<String> OptionValues
        {
            get { return _OptionValues; }
        }
        
        /// <summary>
        /// The fields are set directly, so refreshUnits does not run: Units starts empty and Unit
        /// stays null until OptionValue is set.
        /// </summary>
        public mA_4_20()
        {
            _OptionValue = 0;
            _Units = new ObservableCollection<string>();
        }

        /// <summary>
        /// Any non-zero range turns AutoScale off, so setAutoScale(3) followed by getManRange()
        /// yields 1, not 3.
        /// </summary>
        public void setAutoScale(UInt32 manRange)
        {
            if (manRange == 0)
                this.AutoScale = true;
            else
                this.AutoScale = false;
        }


        public UInt32 getManRange()
        {
            UInt32 retVal = 0;

            if (_AutoScale == false)
                retVal = 1;
            return retVal;
        }
        
        //
        // Refreshes the unit list for the selected output value
        //
        public void refreshUnits(UInt32 SelectedValue)
        {
            List<String> UnitList = new List<String>();

            // Value 0 and any unlisted number match no case, so UnitList stays empty.
            switch (SelectedValue)
            {
                case 1: //Flow
                    UnitList = SSUnits.SunitFlow;
                   break;
                    

                case 2: //Velocity
                    UnitList = SSUnits.SunitVel;
                    break;

                case 3: //Temperature
                    UnitList = SSUnits.SunitTemp;
                    break;

                case 4://Pressure
                    UnitList = SSUnits.SunitPres;
                    break;

            } //switch(SelectedValue)


            // The static list is copied into a new collection, so later changes to Units never
            // touch the shared SSUnits lists.
            this.Units = new ObservableCollection<String>(UnitList);

            // The current unit is kept if it is in the new list; otherwise the first entry is
            // chosen, e.g. Unit "m/s" with Temperature selected becomes "°C". With an empty list,
            // Unit is left as it was.
            if (!SSUnits.IsUnitOfType(UnitList, this._Unit))
            {
                if (UnitList.Count > 0)
                    Unit = UnitList[0];
            }
        } //public void refreshUnits(UInt32 SelectedValue)
        
        
        /// <summary>
        /// Adds Pressure as a possible option of the 
        /// mA board for 4-20 mA
        /// </summary>
        public void SetPressureOption()
        {
            // The Contains guard means a second call adds nothing, so "Pressure" never appears
            // twice.
            if (!_OptionValues.Contains("Pressure"))
            {
                _OptionValues.Add("Pressure");
            } //if (!_OptionValues.Contains("Pressure"))
        }
    }
}
