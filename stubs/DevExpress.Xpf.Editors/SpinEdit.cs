/*
 * Stand-in for the DevExpress WPF editors (not served by any registry here): a number box that
 * raises EditValueChanged, for the percent column of the gas mixture editor.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    /// <summary>
    /// A text box for a number; EditValue is the number, two-way bindable.
    /// </summary>
    public class SpinEdit : TextBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(SpinEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(EditValueChanged), RoutingStrategy.Bubble, typeof(EditValueChangedEventHandler), typeof(SpinEdit));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        /// <summary>
        /// Every edit that parses as a number becomes EditValue at once, as a double, and text that
        /// does not parse leaves it unchanged. This stub is a plain text box with none of the spin
        /// buttons or the Increment, MinValue and MaxValue settings of DevExpress's SpinEdit.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number) && !Holds(EditValue, number))
                EditValue = number;
        }

        private static bool Holds(object value, double number)
        {
            return value != null && System.Convert.ToDouble(value, CultureInfo.CurrentCulture) == number;
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpinEdit edit = (SpinEdit)d;
            if (!double.TryParse(edit.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double shown) || !Holds(e.NewValue, shown))
                edit.Text = System.Convert.ToString(e.NewValue, CultureInfo.CurrentCulture);
            edit.RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, e.OldValue, e.NewValue));
        }
    }
}
