/*
 * A named set of four float coefficients, C0 to C3. Each setter stores the value and then raises a
 * change notification with the property name, even when the value is unchanged. The owning data
 * object fills them from calibration rows or registers. Name is set by the constructor and is not
 * part of the register data.
 */
using MvvmFoundation.Wpf;

namespace VA_Common.Data
{
    public class TemperatureCoefItem : ObservableObject
    {
        public TemperatureCoefItem(string name)
        {
            _Name = name;
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; RaisePropertyChanged("Name"); }
        }

        private float _C0;

        public float C0
        {
            get { return _C0; }
            set { _C0 = value; RaisePropertyChanged("C0"); }
        }


        private float _C1;

        public float C1
        {
            get { return _C1; }
            set { _C1 = value; RaisePropertyChanged("C1"); }
        }

        private float _C2;

        public float C2
        {
            get { return _C2; }
            set { _C2 = value; RaisePropertyChanged("C2"); }
        }

        private float _C3;

        public float C3
        {
            get { return _C3; }
            set { _C3 = value; RaisePropertyChanged("C3"); }
        }
    }
}
