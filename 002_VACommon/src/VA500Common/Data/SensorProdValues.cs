/*
 * Groups production values of a sensor as bindable properties: ambient and heating calibration
 * values, an ambient compensation, a gas lock state, four unsigned parameters P, I, D and dT, and
 * an RT counter. Each setter stores the value and raises PropertyChanged with the property name,
 * even if the value is unchanged.
 */
using System;
using MvvmFoundation.Wpf;

namespace VA500Common.Data
{
    public class SensorProdValues:ObservableObject
    {

        private float _AmbCalVal;

        public float AmbCalVal
        {
            get { return _AmbCalVal; }
            set { _AmbCalVal = value;
            RaisePropertyChanged("AmbCalVal");
            }
        }

        /// <summary>
        /// HeatCalVal is a String while HeatCalValSet is a float; the class does not convert
        /// between them, so keeping them consistent is up to the caller.
        /// </summary>
        private String _HeatCalVal;

        public String HeatCalVal
        {
            get { return _HeatCalVal; }
            set { _HeatCalVal = value;
            RaisePropertyChanged("HeatCalVal");
            }
        }

        private float _HeatCalValSet;

        public float HeatCalValSet
        {
            get { return _HeatCalValSet; }
            set { _HeatCalValSet = value;
                RaisePropertyChanged("HeatCalValSet");
            }
        }

        private float _AmbKomp;

        public float AmbKomp
        {
            get { return _AmbKomp; }
            set { _AmbKomp = value;
            RaisePropertyChanged("AmbKomp");
            }
        }

        /// <summary>
        /// GasLockState is free text here, unlike the bool GasLocked in SensorBasicData, and
        /// nothing links the two.
        /// </summary>
        private String _GasLockState;

        public String GasLockState
        {
            get { return _GasLockState; }
            set { _GasLockState = value;
            RaisePropertyChanged("GasLockState");
            }
        }

        private uint _P;

        public uint P
        {
            get { return _P; }
            set { _P = value;
            RaisePropertyChanged("P");
            }
        }

        private uint _I;

        public uint I
        {
            get { return _I; }
            set { _I = value;
            RaisePropertyChanged("I");
            }
        }

        private uint _D;

        public uint D
        {
            get { return _D; }
            set { _D = value;
            RaisePropertyChanged("D");
            }
        }

        private uint _dT;

        public uint dT
        {
            get { return _dT; }
            set { _dT = value;
            RaisePropertyChanged("dT");
            }
        }


        /// <summary>
        /// A ulong, so unlike the String RT in SensorBasicData it holds only a non-negative
        /// integer.
        /// </summary>
        private ulong _RT;

        public ulong RT
        {
            get { return _RT; }
            set { _RT = value;
            RaisePropertyChanged("RT");
            }
        }
    }
}
