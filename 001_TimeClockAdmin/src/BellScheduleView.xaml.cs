using System.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for BellScheduleView.xaml
    /// </summary>
    public partial class BellScheduleView : UserControl
    {
        /// <summary>
        /// Builds the bell schedule view from its XAML.
        /// </summary>
        public BellScheduleView()
        {
            InitializeComponent();
        }
    }
}
