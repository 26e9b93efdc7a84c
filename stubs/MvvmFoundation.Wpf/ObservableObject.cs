/*
 * Stand-in for the MvvmFoundation.Wpf library, which no package registry here serves. It holds
 * only what this product calls, written from those callers.
 */
using System.ComponentModel;

namespace MvvmFoundation.Wpf
{
    /// <summary>
    /// Base class of the view models and data holders: raises PropertyChanged by name.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
