using System.Windows;
using FlowCalc.ViewModel;

namespace FlowCalc.View
{
    /// <summary>
    /// Connection dialog. The view model sends the stored password and may ask the dialog to close
    /// while it is still being built, so both messages are registered before it is created.
    /// </summary>
    public partial class DataBaseSettingsView : Window
    {
        private bool _closeWhenLoaded;

        public DataBaseSettingsView()
        {
            InitializeComponent();
            App.Messenger.Register<string>("UpdatePassword", password => PasswordBox.Password = password);
            App.Messenger.Register("CloseDBSettings", CloseView);
            Loaded += (sender, e) => { if (_closeWhenLoaded) Close(); };
            this.DataContext = new DataBaseSettingsVM();
        }

        /// <summary>
        /// Closes the dialog, or does so as soon as it is shown.
        /// </summary>
        private void CloseView()
        {
            if (IsLoaded)
                Close();
            else
                _closeWhenLoaded = true;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is DataBaseSettingsVM vm)
                vm.sPassword = PasswordBox.Password;
        }
    }
}
