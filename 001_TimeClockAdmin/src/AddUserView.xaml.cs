/*
 * Sets up the add-user dialog. The user ID spinner shows numbers without group separators, and
 * once the window is loaded, its native style loses the system menu, which removes the title-bar
 * buttons.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for AddUserView.xaml
    /// </summary>
    public partial class AddUserView : Window
    {
        // Define Windows API constants and structures
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public AddUserView()
        {
            InitializeComponent();
            nupUserId.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            // A fresh NumberFormatInfo with an empty separator makes 12345 display as 12345 rather
            // than 12,345.
            nupUserId.NumberFormatInfo.NumberGroupSeparator = "";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // The HWND exists only after the window's source is created, so the style is read,
            // masked and written back on Loaded, not in the constructor.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
