/*
 * WPF user control code-behind; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace TimeClockAdmin
{
    public partial class WorkCodesView : UserControl
    {
        public WorkCodesView()
        {
            InitializeComponent();
        }
    }
}
