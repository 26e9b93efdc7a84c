using System;
using System.Globalization;
using System.Windows.Data;

namespace FlowCalc.View
{
    /// <summary>
    /// Negates a bool, for inputs that are enabled while a switch is off.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
