using System.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for AdminToolsView.xaml
    /// </summary>
    public partial class AdminToolsView : UserControl
    {
        /// <summary>
        /// Builds the admin tools view from its XAML.
        /// </summary>
        public AdminToolsView()
        {
            InitializeComponent();
        }
    }
}
