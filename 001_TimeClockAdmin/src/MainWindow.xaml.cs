using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds the main window from its XAML; no other setup happens in code-behind.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
