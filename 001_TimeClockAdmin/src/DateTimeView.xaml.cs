/*
 * Makes the device date-time picker use US English conventions: a month abbreviation, two-digit
 * day and four-digit year, and 12-hour time with seconds and AM/PM.
 */
using System.Windows;
using System.Windows.Controls;
using TimeClockAdmin.Model;
using System.Globalization;
using CommunityToolkit.Mvvm.Messaging;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DateTimeView.xaml
    /// </summary>
    public partial class DateTimeView : UserControl
    {
        public DateTimeView()
        {
            InitializeComponent();
            ndtpDeviceDateTime.Culture = new CultureInfo("en-US");
            // These patterns can be changed because a culture built with new CultureInfo is
            // writable.
            ndtpDeviceDateTime.Culture.DateTimeFormat.ShortDatePattern = "MMM dd, yyyy";
            ndtpDeviceDateTime.Culture.DateTimeFormat.ShortTimePattern = "hh:mm:ss tt";
        }
    }
}
