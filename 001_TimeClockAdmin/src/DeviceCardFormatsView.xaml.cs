/*
 * Code-behind for the card formats view; it only builds the content defined in its XAML and adds
 * no handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TimeClockAdmin.ViewModel;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceCardFormatsView.xaml
    /// </summary>
    public partial class DeviceCardFormatsView : UserControl
    {
        public DeviceCardFormatsView()
        {
            InitializeComponent();
        }

    }
}
