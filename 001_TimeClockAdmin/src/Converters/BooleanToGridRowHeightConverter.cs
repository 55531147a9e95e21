/*
 * Maps a bool binding value to a grid row height: when true the row takes the size named by the
 * converter parameter, and when false it collapses to zero height.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TimeClockAdmin.Converters
{
    [ValueConversion(typeof(bool), typeof(System.Windows.GridLength))]
    public class BooleanToGridRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GridUnitType type;
            int length = 1;

            // Star and Auto leave length at 1, giving 1* or Auto, while a numeric parameter such
            // as "40" overwrites length and yields a 40-pixel row. Any other string throws, and a
            // non-string parameter fails the string cast.
            if (parameter == null || (string) parameter == "*")
                type = GridUnitType.Star;
            else if ((string)parameter == "Auto")
                type = GridUnitType.Auto;
            else if (int.TryParse((string)parameter, out length))
                type = GridUnitType.Pixel;
            else
                throw new Exception("Invalid parameter. Must be *, Auto or integer");

            return ((bool)value) ? new GridLength(length, type) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
