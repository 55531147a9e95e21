/*
 * Loads the connection view and gives the port and password spinners a number format with no group
 * separator, so 12345 shows as 12345.
 */
using System.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceConnectionView.xaml
    /// </summary>
    public partial class DeviceConnectionView : UserControl
    {
        public DeviceConnectionView()
        {
            InitializeComponent();
            iudPort.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            iudPort.NumberFormatInfo.NumberGroupSeparator = "";
            // The password field is numeric as well, so it gets the same format.
            iudPassword.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            iudPassword.NumberFormatInfo.NumberGroupSeparator = "";
        }
    }
}
