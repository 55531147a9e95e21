/*
 * Code-behind for the device settings view; it only builds the content defined in its XAML and
 * holds no state.
 */
using System.Windows;
using System.Windows.Controls;
using TimeClockAdmin.ViewModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Security.Policy;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceSettingsView.xaml
    /// </summary>
    public partial class DeviceSettingsView : UserControl
    {
        public DeviceSettingsView()
        {
            InitializeComponent();
        }
    }
}
