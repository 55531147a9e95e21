using System.Globalization;
using System.Threading;
using System.Windows;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            CultureInfo ci;
            // Fixed en-US with custom short patterns, whatever the user's regional settings are.
            ci = new CultureInfo("en-US");
            ci.DateTimeFormat.ShortDatePattern = "MMM dd, yyyy";
            ci.DateTimeFormat.ShortTimePattern = "h:mm tt";

            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            // Also covers threads started later, such as background workers.
            CultureInfo.DefaultThreadCurrentCulture = ci;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Lets the view models save what they hold before the program ends.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send<string, string>(string.Empty, DTO.Tokens.CleanUp);
            base.OnExit(e);
        }
    }

}
