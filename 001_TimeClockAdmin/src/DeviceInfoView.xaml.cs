using System.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceInfoView.xaml
    /// </summary>
    public partial class DeviceInfoView : UserControl
    {
        /// <summary>
        /// Builds the device info view from its XAML.
        /// </summary>
        public DeviceInfoView()
        {
            InitializeComponent();
        }
    }
}
