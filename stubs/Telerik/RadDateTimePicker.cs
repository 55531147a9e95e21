// Stand-in for Telerik UI for WPF's RadDateTimePicker: a TextBox holding a date and time in
// SelectedValue, shown and parsed with Culture's short date and short time patterns.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// This stub is a plain TextBox edited as text, unlike Telerik's RadDateTimePicker, which
    /// offers calendar and clock drop-downs for choosing the value.
    /// </summary>
    public class RadDateTimePicker : TextBox
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadDateTimePicker)d).ShowValue()));

        public RadDateTimePicker()
        {
            Loaded += (s, e) => ShowValue();
        }

        public DateTime? SelectedValue
        {
            get => (DateTime?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (string.IsNullOrWhiteSpace(Text))
            {
                SelectedValue = null;
            }
            else if (DateTime.TryParseExact(Text, Pattern, Culture, DateTimeStyles.None, out DateTime value)
                     || DateTime.TryParse(Text, Culture, DateTimeStyles.None, out value))
            {
                SelectedValue = value;
            }
            ShowValue();
        }

        private string Pattern => Culture.DateTimeFormat.ShortDatePattern + " " + Culture.DateTimeFormat.ShortTimePattern;

        private void ShowValue()
        {
            Text = SelectedValue?.ToString(Pattern, Culture) ?? "";
        }
    }
}
