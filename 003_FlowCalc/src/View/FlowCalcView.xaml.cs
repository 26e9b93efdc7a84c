using System;
using System.Windows;
using System.Windows.Controls;
using MvvmFoundation.Wpf;
using VA_Common;
using FlowCalc.Data;
using DevExpress.Xpf.Editors;
using FlowCalc.ViewModel;
using System.Reflection;


namespace FlowCalc.View
{
    /// <summary>
    /// Interaktionslogik für FlowCalcView.xaml
    /// </summary>
    public partial class FlowCalcView : Window
    {
        /// <summary>
        /// Builds the main window, gives it its own view model and restores the suggested-sensor
        /// menu state from user settings.
        /// </summary>
        public FlowCalcView()
        {
            InitializeComponent();

            this.DataContext = new ViewModel.FlowCalcVM();

            // append the current version to the Title.
            this.Title = this.Title + "   V" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // read the setting for activation of suggested sensor or not.
            this.MenuSuggestedSensor.IsChecked = Properties.Settings.Default.xSuggestedSensor;
        }

        /// <summary>
        /// handles changing UpperTabs items
        /// </summary>
        private void UpperTabControl_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // event shall not bubble up to MainWindowVM
            if (sender == sender as TabControl)
            {
                // Index 0 is the sensor tab and index 1 the flow/velocity tab; reordering the tabs
                // in XAML changes which branch runs.
                if (UpperTabControl.SelectedIndex == 0)
                {  // Sensor TAb

                    // disable menu item suggested sensor for sensor tab
                    MenuSuggestedSensor.IsEnabled = false;
                    // hide possibly displayed suggested sensor
                    App.Messenger.NotifyColleagues("HideSuggSensor");

                }  // Sensor TAb
                else if (UpperTabControl.SelectedIndex == 1)
                {  // FlowVelocity Tab
                    // enable menu item suggested sensor for FlowVelocity tab
                    MenuSuggestedSensor.IsEnabled = true;

                    // display suggested sensor only if setting said so
                    if (MenuSuggestedSensor.IsChecked == true)
                    {
                        // The suggestion is shown again only when the menu item is checked, so
                        // switching tabs keeps the user's choice.
                        App.Messenger.NotifyColleagues("ShowSuggSensor");
                    }
                }  // FlowVelocity Tab

            }
        }



    }
}
