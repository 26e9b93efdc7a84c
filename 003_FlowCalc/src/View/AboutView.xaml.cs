using System.Windows;

namespace FlowCalc.View
{
    /// <summary>
    /// Company, product, version and address of the program.
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
            this.DataContext = new ViewModel.AboutVM();
        }
    }
}
