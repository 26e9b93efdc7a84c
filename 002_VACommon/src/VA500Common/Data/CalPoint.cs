using System;
using VA500_ModbusLib;
using MvvmFoundation.Wpf;

namespace VA500Common.Data
{
    /// <summary>
    /// 
    /// Class CalPoint:
    /// Containing one calibration point of sensor,
    /// implements interface INotifyPropertyChanged
    /// 
    /// </summary>
    public class CalPoint:ObservableObject
    {
        private int _No;

        public int No
        {
            get { return _No; }
            set 
            { 
                _No = value;
                RaisePropertyChanged("No");
            }
        }

        private float _PWR;

        public float PWR
        {
            get { return _PWR; }
            set 
            { 
                _PWR = value;
                RaisePropertyChanged("PWR");
            }
        }

        private float _Vel;

        public float Vel
        {
            get { return _Vel; }
            set 
            { 
                _Vel = value;
                RaisePropertyChanged("Vel");
            }
        }

        /// <summary>
        /// Constructor of class CalPoint
        /// </summary>
        /// <param name="point">
        /// point to copy values, Type = SCalPoint
        /// </param>
        /// <param name="num">
        /// cal point number
        /// </param>
        public CalPoint(SCalPoint point, int num)
        {
            this._PWR = point.Pwr;
            this._Vel = point.Vel;
            // Fields are set directly, so no change notification fires during construction.
            this._No = num;
        }
    }
}
