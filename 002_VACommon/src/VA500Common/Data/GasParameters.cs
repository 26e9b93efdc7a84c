/*
 * Bundles seven float gas values as bindable properties; each setter stores the value and raises
 * PropertyChanged under the property's name. All start at 0 and are neither checked nor computed
 * from one another, so whatever sets them must keep them consistent.
 */
using MvvmFoundation.Wpf;

namespace VA500Common.Data
{
    public class GasParameters:ObservableObject
    {
        private float _RS;

        public float RS
        {
            get { return _RS; }
            set
            {
                _RS = value;
                RaisePropertyChanged("RS");
            }
        }

        private float _Rho;

        public float Rho
        {
            get { return _Rho; }
            set
            {
                _Rho = value;
                RaisePropertyChanged("Rho");
            }
        }

        private float _Nusselt;

        public float Nusselt
        {
            get { return _Nusselt; }
            set
            {
                _Nusselt = value;
                RaisePropertyChanged("Nusselt");
            }
        }

        /// <summary>
        /// Faktor and Offset are plain stored values, and this class applies neither of them to any
        /// other field.
        /// </summary>
        private float _Faktor;

        public float Faktor
        {
            get { return _Faktor; }
            set
            {
                _Faktor = value;
                RaisePropertyChanged("Faktor");
            }
        }

        private float _Offset;

        public float Offset
        {
            get { return _Offset; }
            set
            {
                _Offset = value;
                RaisePropertyChanged("Offset");
            }
        }

        private float _HeatRating;

        public float HeatRating
        {
            get { return _HeatRating; }
            set
            {
                _HeatRating = value;
                RaisePropertyChanged("HeatRating");
            }
        }

        private float _FCA;

        public float FCA
        {
            get { return _FCA; }
            set
            {
                _FCA = value;
                RaisePropertyChanged("FCA");
            }
        }

    }
}
