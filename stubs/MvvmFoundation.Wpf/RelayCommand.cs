/*
 * Stand-in for the MvvmFoundation.Wpf library (see ObservableObject.cs): a command that runs an action.
 */
using System;
using System.Windows.Input;

namespace MvvmFoundation.Wpf
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
