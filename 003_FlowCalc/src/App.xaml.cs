using System.Windows;
using MvvmFoundation.Wpf;

namespace FlowCalc
{
    /// <summary>
    /// Starts with the database dialog, which opens the main window once the stored settings
    /// connect; the program runs until its last window closes.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Messages between the view models and views.
        /// </summary>
        public static readonly Messenger Messenger = new Messenger();
    }
}
