using System.Windows;
using System.Windows.Controls;

namespace TimeClockAdmin.Views
{
    /// <summary>
    /// Interaction logic for AddBellSchedule.xaml
    /// </summary>
    public partial class AddBellSchedule : Window
    {
        /// <summary>
        /// Window for adding one bell schedule. It has no code-behind logic; its behaviour is in
        /// AddBellScheduleViewModel.
        /// </summary>
        public AddBellSchedule()
        {
            InitializeComponent();
        }
    }
}
