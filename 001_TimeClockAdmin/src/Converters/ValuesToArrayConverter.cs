using System;
using System.Globalization;
using System.Windows.Data;

namespace TimeClockAdmin.Converters
{
    /// <summary>
    /// Hands a MultiBinding's values on as one object[], in binding order, for commands that take
    /// several arguments (the fingerprint enroll command takes {userID, fingerNo}).
    /// </summary>
    public class ValuesToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // WPF reuses the array it passes in, so a copy is handed on.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Used one way only; nothing converts back.
            return null;
        }
    }
}
