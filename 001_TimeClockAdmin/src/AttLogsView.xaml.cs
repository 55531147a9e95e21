using System.Windows;
using System.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Логика взаимодействия для AttLogsView.xaml
    /// </summary>
    public partial class AttLogsView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the view has no logic of its own.
        /// </summary>
        public AttLogsView()
        {
            InitializeComponent();           
        }
    }
}
