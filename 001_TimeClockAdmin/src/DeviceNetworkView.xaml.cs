/*
 * Gives the server port spinner separator-free digits and copies the Wi-Fi password into the view
 * model each time the password box changes.
 */
using System.Windows;
using System.Windows.Controls;
using TimeClockAdmin.ViewModel;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceNetworkView.xaml
    /// </summary>
    public partial class DeviceNetworkView : UserControl
    {
        public DeviceNetworkView()
        {
            InitializeComponent();
            iudServerPort.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            iudServerPort.NumberFormatInfo.NumberGroupSeparator = "";
        }

        /// <summary>
        /// Runs on every change to the box. It does nothing while DataContext is null, and the cast
        /// throws if DataContext is anything other than a DeviceNetworkViewModel.
        /// </summary>
        private void txtWiFiPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is not null)
            {
                ((DeviceNetworkViewModel)DataContext).WiFiPassword = ((Telerik.Windows.Controls.RadPasswordBox)sender).Password;
            }
        }
    }
}
