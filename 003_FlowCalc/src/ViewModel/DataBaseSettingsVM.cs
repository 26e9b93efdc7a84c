/*
 * Drives the database settings dialog: it loads the connection fields from application settings,
 * tests them, and then either opens the main FlowCalcView or closes itself through App.Messenger.
 * StartFlag tells the first start, with no FlowCalcView open, apart from later use, and that
 * changes what a successful test does. setData copies the fields into Properties.Settings.Default;
 * only the save command persists them.
 */
using FlowCalc.Properties;
using FlowCalc.View;
using MvvmFoundation.Wpf;
using System;
using System.Windows;
using VA5xxDatabase;
using VA_Common.Convert;


namespace FlowCalc.ViewModel
{
    public class DataBaseSettingsVM : ObservableObject
    {

        private bool CanConnectToDB = false;
        /// <summary>
        /// Starts true and is only ever cleared, once an open FlowCalcView is found.
        /// </summary>
        bool StartFlag = true;

        public DataBaseSettingsVM()
        {
            Server = Properties.Settings.Default.Server;
            DBName = Properties.Settings.Default.DbName;
            UserName = Properties.Settings.Default.User;
            sPassword = Properties.Settings.Default.Password;

            // Hands the loaded password to messenger listeners registered for "UpdatePassword".
            App.Messenger.NotifyColleagues("UpdatePassword", sPassword);

            // Any open FlowCalcView means this is not the first start.
            foreach (var item in Application.Current.Windows)
            {
                if (item is FlowCalcView)
                {
                    StartFlag = false;
                }
            }

            try
            {
                VA5xxDatabase.DatabaseSettings dataBaseSettings = new VA5xxDatabase.DatabaseSettings();
                dataBaseSettings.sqlServer = Properties.Settings.Default.Server;
                dataBaseSettings.sqlDatabaseName = Properties.Settings.Default.DbName;
                dataBaseSettings.sqlUsername = Properties.Settings.Default.User;
                dataBaseSettings.sqlPassword = Properties.Settings.Default.Password;

                // && binds tighter than =, so CanConnectToDB receives the test result AND
                // StartFlag; TestSettings still runs first. On first start with a working
                // connection, the main window opens and the dialog closes without user input.
                if (CanConnectToDB = DatabaseController.TestSettings(dataBaseSettings) && StartFlag)
                {
                    FlowCalcView flowCalcView = new FlowCalcView();
                    flowCalcView.Show();
                    App.Messenger.NotifyColleagues("CloseDBSettings");
                }
                else if(StartFlag)
                {
                    MessageBox.Show("Database Connection fails", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Shows the full exception text, then the message alone, in two separate boxes.
                MessageBox.Show(ex.ToString());
                MessageBox.Show(ex.Message);


            }
        }

        private string _Server;

        public string Server
        {
            get
            {
                return _Server;
            }

            set
            {
                _Server = value;
                RaisePropertyChanged("Server");
            }
        }

        private string _DBName;

        public string DBName
        {
            get
            {
                return _DBName;
            }

            set
            {
                _DBName = value;
                RaisePropertyChanged("DBName");
            }
        }

        private string _UserName;

        public string UserName 
        {
            get
            {
                return _UserName;
            }

            set
            {

                _UserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        private string _sPassword;

        public string sPassword
        {
            get
            {
                return _sPassword;
            }

            set
            {                
                _sPassword = value;
                RaisePropertyChanged("sPassword");
            }
        }

        private RelayCommand _cmdSave;

        public RelayCommand cmdSave
        {
            get
            {
                // Created on first access and cached; cmdTest and cmdCancel follow the same
                // pattern.
                return _cmdSave
                    ?? (_cmdSave = new RelayCommand(() =>
                    {
                        Ok();
                    }));
            }
        }

        void Ok()
        {
            // setData only changes the in-memory settings; Save is what persists them.
            setData();
            Properties.Settings.Default.Save();
        }

        private void setData()
        {
            Properties.Settings.Default.Server = Server;
            Properties.Settings.Default.DbName = DBName;
            Properties.Settings.Default.User = UserName;
            Properties.Settings.Default.Password = sPassword;
        }

        private RelayCommand _cmdTest;

        public RelayCommand cmdTest
        {
            get
            {
                return _cmdTest
                    ?? (_cmdTest = new RelayCommand(() =>
                    {
                        Test();
                    }));
            }
        }

        void Test()
        {
            // Copies the typed fields into the settings first, without saving, so the test checks
            // exactly what the user entered.
            setData();

            VA5xxDatabase.DatabaseSettings dataBaseSettings = new VA5xxDatabase.DatabaseSettings();
            dataBaseSettings.sqlServer = Properties.Settings.Default.Server;
            dataBaseSettings.sqlDatabaseName = Properties.Settings.Default.DbName;
            dataBaseSettings.sqlUsername = Properties.Settings.Default.User;
            dataBaseSettings.sqlPassword = Properties.Settings.Default.Password;

            CanConnectToDB = DatabaseController.TestSettings(dataBaseSettings);


            // Rescanned on every test, because a main window may have opened since the constructor
            // ran.
            foreach (var item in Application.Current.Windows)
            {
                if (item is FlowCalcView)
                {
                    StartFlag = false;
                }
            }

            try
            {
                // Four outcomes: on first start a success opens the main window and closes the
                // dialog. When a main window exists, a success asks listeners to reload gases and
                // then closes. Either failure only reports an error and leaves the dialog open.
                if (CanConnectToDB && StartFlag)
                {
                    MessageBox.Show("Database Connection OK!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                    FlowCalcView flowCalcView = new FlowCalcView();
                    flowCalcView.Show();
                    App.Messenger.NotifyColleagues("CloseDBSettings");

                }
                else if (!CanConnectToDB && StartFlag)
                {
                    MessageBox.Show("Database Connection fails!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (CanConnectToDB && !StartFlag)
                {
                    MessageBox.Show("Database Connection OK!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                    App.Messenger.NotifyColleagues("ReloadDBGases");
                    App.Messenger.NotifyColleagues("CloseDBSettings");
                }
                else if (!CanConnectToDB && !StartFlag)
                {
                    MessageBox.Show("Database Connection fails!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            catch (Exception w)
            {

                MessageBox.Show(w.Message);
            }
        }

        private RelayCommand _cmdCancel;

        public RelayCommand cmdCancel
        {
            get
            {
                return _cmdCancel
                    ?? (_cmdCancel = new RelayCommand(() =>
                    {
                        Cancel();
                    }));
            }
        }

        private void Cancel()
        {
            // Closes without setData or Save, though values copied by an earlier Test stay in the
            // in-memory settings.
            App.Messenger.NotifyColleagues("CloseDBSettings");
        }
    }
}
