/*
 * Sets up a window for custom gases. It binds to a new CustomGasVM, hides the ID, Rs, Nusselt,
 * offset and heat rating fields and several grid columns, and shows "Name" both as the column 2
 * header and as the lName2 caption. Column visibility and headers are set by index, so they depend
 * on the column order in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FlowCalc.ViewModel;

namespace FlowCalc.View
{
    /// <summary>
    /// Interaktionslogik für CustomGasView.xaml
    /// </summary>
  
    public partial class CustomGasView : System.Windows.Window
    {

        #region Constructor
        public CustomGasView()
        {
            // This must run before any named element is touched, because those fields are only
            // assigned here and are null until then.
            InitializeComponent();
            //For the ItemSource the ViewModel has to be set:
            this.DataContext = new FlowCalc.ViewModel.CustomGasVM();
            // The element named MainWindow gets a minimum height of 400.
            MainWindow.MinHeight = 400;

            //Die nicht benötigten Columns werden versteckt
            lID.Visibility = System.Windows.Visibility.Collapsed;
            // Each label is hidden together with its editor, so no caption is left without an
            // input.
            seID.Visibility = System.Windows.Visibility.Collapsed;
            lName.Visibility = System.Windows.Visibility.Collapsed;
            // The name editor is hidden along with lName, so lName2 becomes the visible name
            // caption below.
            GasNameBox.Visibility = System.Windows.Visibility.Collapsed;
            lRs.Visibility = System.Windows.Visibility.Collapsed;
            seRs.Visibility = System.Windows.Visibility.Collapsed;
            lNusselt.Visibility = System.Windows.Visibility.Collapsed;
            seNusselt.Visibility = System.Windows.Visibility.Collapsed;
            lOffset.Visibility = System.Windows.Visibility.Collapsed;
            seOffset.Visibility = System.Windows.Visibility.Collapsed;
            lHeatRating.Visibility = System.Windows.Visibility.Collapsed;
            seHeatRating.Visibility = System.Windows.Visibility.Collapsed;

            // These indices follow the column order in the XAML, so inserting or reordering
            // columns there changes which ones are hidden.
            CustomGasesDataGrid.Columns[0].Visibility = System.Windows.Visibility.Collapsed;
            CustomGasesDataGrid.Columns[1].Visibility = System.Windows.Visibility.Collapsed;
            CustomGasesDataGrid.Columns[4].Visibility = System.Windows.Visibility.Collapsed;
            CustomGasesDataGrid.Columns[6].Visibility = System.Windows.Visibility.Collapsed;
            CustomGasesDataGrid.Columns[8].Visibility = System.Windows.Visibility.Collapsed;
            CustomGasesDataGrid.Columns[9].Visibility = System.Windows.Visibility.Collapsed;

            //Column Headers
            this.CustomGasesDataGrid.Columns[2].Header = "Name";
            // The caption goes on lName2 because lName was collapsed above.
            this.lName2.Content = "Name";

            //Table width
            this.CustomGasesDataGrid.Width = 500;
        }
        #endregion

        #region Methods
        #endregion
    }
}
