/*
 * Holds two float coefficients, C0 and C1, plus a Name given at construction, and each setter
 * raises a change notification after storing. The owning data object packs C0 and then C1 into
 * four register words.
 */
using MvvmFoundation.Wpf;

namespace VA_Common.Data
{
    public class LinePressureItem : ObservableObject
    {
        public LinePressureItem(string name)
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
    }
}
