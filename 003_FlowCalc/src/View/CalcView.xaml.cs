using System.Windows;

namespace FlowCalc.View
{
    /// <summary>
    /// Calculator: normalising, velocity and flow, unit conversion and differential pressure.
    /// </summary>
    public partial class CalcView : Window
    {
        public CalcView()
        {
            InitializeComponent();
            this.DataContext = new ViewModel.CalcVM();
        }
    }
}
