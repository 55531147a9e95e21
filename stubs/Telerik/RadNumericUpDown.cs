// Stand-in for Telerik UI for WPF's RadNumericUpDown: a TextBox holding a nullable number in Value,
// shown and parsed with NumberFormatInfo.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadNumericUpDown)d).ShowValue()));

        public RadNumericUpDown()
        {
            Loaded += (s, e) => ShowValue();
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Group separator and decimal point used to show and read the number.
        /// </summary>
        public NumberFormatInfo NumberFormatInfo { get; set; } = CultureInfo.CurrentCulture.NumberFormat;

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (double.TryParse(Text, NumberStyles.Number, NumberFormatInfo, out double value))
            {
                Value = value;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            Text = Value?.ToString("#,0.##########", NumberFormatInfo) ?? "";
        }
    }
}
