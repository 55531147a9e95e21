using System.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for AdminLogsView.xaml
    /// </summary>
    public partial class AdminLogsView : UserControl
    {
        /// <summary>
        /// Builds the admin logs view from its XAML.
        /// </summary>
        public AdminLogsView()
        {
            InitializeComponent();
        }
    }
}
