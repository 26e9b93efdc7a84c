using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using VA_Common;
using FlowCalc.ViewModel;

namespace FlowCalc.View
{
    /// <summary>
    /// Interaktionslogik für MixGasView.xaml
    /// </summary>
    public partial class MixGasView : Window
    {
        /// <summary>
        /// Each grid clears the others' selection when focused, so only one gas selection is active
        /// at a time.
        /// </summary>
        public MixGasView()
        {
            InitializeComponent();
            this.DataContext = new FlowCalc.ViewModel.MixGasVM();

            // Column headers are set after InitializeComponent, since the grids exist only from
            // then on.
            TableGases.Columns[0].Header = "Name";
            CustomGasesTable.Columns[0].Header = "Name";
        }

        /// <summary>
        /// Current selection only in this grid
        /// </summary>
        private void StandartGasesFocus(object sender, RoutedEventArgs e)
        {
            // Setting SelectedIndex to -1 removes the selection without touching the rows.
            CustomGasesTable.SelectedIndex = -1;
            CreateMixTable.SelectedIndex = -1;
            MixGasTable.SelectedIndex = -1;
		}

		/// <summary>
		/// Current selection only in this grid
		/// </summary>
		private void CustomGasesFocus(object sender, RoutedEventArgs e)
		{
			TableGases.SelectedIndex = -1;
			CreateMixTable.SelectedIndex = -1;
			MixGasTable.SelectedIndex = -1;
		}

		/// <summary>
		/// Current selection only in this grid
		/// </summary>
		private void CreateMixTableFocus(object sender, RoutedEventArgs e)
		{
			TableGases.SelectedIndex = -1;
			CustomGasesTable.SelectedIndex = -1;
			MixGasTable.SelectedIndex = -1;
		}

		/// <summary>
		/// Current selection only in this grid
		/// </summary>
		private void NameFocus(object sender, RoutedEventArgs e)
		{
			// The name field clears all four grids, including the mixed gases grid.
			TableGases.SelectedIndex = -1;
			CustomGasesTable.SelectedIndex = -1;
			CreateMixTable.SelectedIndex = -1;
			MixGasTable.SelectedIndex = -1;
		}

		/// <summary>
		/// Current selection only in this grid
		/// </summary>
		private void MixedGasesTableFocus(object sender, RoutedEventArgs e)
		{
			TableGases.SelectedIndex = -1;
			CustomGasesTable.SelectedIndex = -1;
			CreateMixTable.SelectedIndex = -1;
		}

		/// <summary>
		/// Percent edits go straight to the view model so its totals follow each changed value.
		/// </summary>
		private void Percent_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			((MixGasVM)DataContext).UpdatePercent();
		}
	}
}
