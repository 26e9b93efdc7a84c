/*
 * Opens a gas parameter window bound to a new GasVM, hides columns 0, 1, 4, 6, 8 and 9 of
 * ParamTable, and renames column 2 to "Name".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using VA_Common;

namespace FlowCalc.View
{
    /// <summary>
    /// Interaktionslogik für GasView.xaml
    /// </summary>
    public partial class GasView : Window
    {
        public GasView()
        {
            InitializeComponent();
            // This is set after InitializeComponent, so the grid columns already exist when they
            // are changed below.
            this.DataContext = new FlowCalc.Gas.ViewModel.GasVM();
            //Die nicht benötigten Columns werden versteckt
            this.ParamTable.Columns[0].Visibility = System.Windows.Visibility.Collapsed;
            // The indices depend on the column order in the XAML, so moving columns there hides
            // different ones.
            this.ParamTable.Columns[1].Visibility = System.Windows.Visibility.Collapsed;
            this.ParamTable.Columns[4].Visibility = System.Windows.Visibility.Collapsed;
            this.ParamTable.Columns[6].Visibility = System.Windows.Visibility.Collapsed;
            this.ParamTable.Columns[8].Visibility = System.Windows.Visibility.Collapsed;
            this.ParamTable.Columns[9].Visibility = System.Windows.Visibility.Collapsed;
            this.ParamTable.Columns[2].Header = "Name";

        }
    }
}
