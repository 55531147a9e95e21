using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media.Imaging;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceAppHeader.xaml
    /// </summary>
    public partial class DeviceAppHeader : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Time and attendance link
        /// </summary>
        public static readonly DependencyProperty TALinkProperty =
                        DependencyProperty.Register(
                        nameof(TALink),
                        typeof(string),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata("https://www.vendor-site.example/"));

        /// <summary>
        /// Time and attendance link text
        /// </summary>
        public static readonly DependencyProperty TALinkTextProperty =
                        DependencyProperty.Register(
                        nameof(TALinkText),
                        typeof(string),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata("Attendance Portal", TALinkTextPropertyChanged));

        /// <summary>
        /// Time and attendance link icon
        /// </summary>
        public static readonly DependencyProperty TALinkIconProperty =
                        DependencyProperty.Register(
                        nameof(TALinkIcon),
                        typeof(ImageSource),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata(new BitmapImage(new System.Uri("pack://application:,,,/TimeClockAdmin;component/Images/MTC24.png")), TALinkIconPropertyChanged));

        /// <summary>
        /// The five link properties share one default, so a host that sets none opens the same page
        /// from every Help item. They have no change callback: the value is read when the item is
        /// clicked.
        /// </summary>
        public static readonly DependencyProperty HelpLinkProperty =
                DependencyProperty.Register(
                nameof(HelpLink),
                typeof(string),
                typeof(DeviceAppHeader),
                new PropertyMetadata("https://www.vendor-site.example/"));

        public static readonly DependencyProperty ContactUsLinkProperty =
                DependencyProperty.Register(
                nameof(ContactUsLink),
                typeof(string),
                typeof(DeviceAppHeader),
                new PropertyMetadata("https://www.vendor-site.example/"));

        public static readonly DependencyProperty ReportBugLinkProperty =
                DependencyProperty.Register(
                nameof(ReportBugLink),
                typeof(string),
                typeof(DeviceAppHeader),
                new PropertyMetadata("https://www.vendor-site.example/"));

        public static readonly DependencyProperty FeatureRequestLinkProperty =
                DependencyProperty.Register(
                nameof(FeatureRequestLink),
                typeof(string),
                typeof(DeviceAppHeader),
                new PropertyMetadata("https://www.vendor-site.example/"));

        public static readonly DependencyProperty AboutLinkProperty =
                DependencyProperty.Register(
                nameof(AboutLink),
                typeof(string),
                typeof(DeviceAppHeader),
                new PropertyMetadata("https://www.vendor-site.example/"));

        /// <summary>
        /// Application name
        /// </summary>
        public static readonly DependencyProperty ApplicationNameProperty =
                        DependencyProperty.Register(
                        nameof(ApplicationName),
                        typeof(string),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata("Application Name", ApplicationNamePropertyChanged));

        /// <summary>
        /// // true if show "Free edition"
        /// </summary>
        public static readonly DependencyProperty IsFreeProperty =
                        DependencyProperty.Register(
                        nameof(IsFree),
                        typeof(bool),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata(true, IsFreePropertyChanged));

        /// <summary>
        /// Link to the software logo
        /// </summary>
        public static readonly DependencyProperty SoftwareLogoSourceProperty =
                        DependencyProperty.Register(
                        nameof(SoftwareLogoSource),
                        typeof(ImageSource),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata(new BitmapImage(new System.Uri("pack://application:,,,/TimeClockAdmin;component/Images/SoftwareLogo.png")), SoftwareLogoSourcePropertyChanged));

        /// <summary>
        /// Link to the company logo
        /// </summary>
        public static readonly DependencyProperty CompanyLogoSourceProperty =
                        DependencyProperty.Register(
                        nameof(CompanyLogoSource),
                        typeof(ImageSource),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata(new BitmapImage(new System.Uri("pack://application:,,,/TimeClockAdmin;component/Images/GalderexSoftwareLogo.png")), CompanyLogoSourcePropertyChanged));

        /// <summary>
        /// Current program version
        /// </summary>
        public static readonly DependencyProperty ProgramVersionProperty =
                        DependencyProperty.Register(
                        nameof(ProgramVersion),
                        typeof(string),
                        typeof(DeviceAppHeader),
                        new PropertyMetadata("xx.xx.xx", ProgramVersionPropertyChanged));
        #endregion

        /// <summary>
        /// Default values never raise their change callbacks. Until a host assigns a value, the
        /// name and version labels, logos, menu header and icon keep what the XAML gives them, not
        /// the defaults declared above.
        /// </summary>
        public DeviceAppHeader()
        {
            // Must run before any property is set, because every callback writes to a named
            // element that is null until the XAML is loaded. Values from the host's XAML are
            // applied after this constructor returns.
            InitializeComponent();
        }

        /// <summary>
        /// Time and attendance link
        /// </summary>
        public string TALink
        {
            get => (string)GetValue(TALinkProperty);
            set => SetValue(TALinkProperty, value);
        }

        /// <summary>
        /// Time and attendance link text
        /// </summary>
        public string TALinkText
        {
            // XAML and bindings call SetValue directly and skip this setter, so any reaction to a
            // change belongs in the static callback, not here.
            get => (string)GetValue(TALinkTextProperty);
            set => SetValue(TALinkTextProperty, value);
        }

        /// <summary>
        /// Link text changed event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void TALinkTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this type, so d is always a DeviceAppHeader.
            DeviceAppHeader header = (DeviceAppHeader)d;
            // Null, from a binding or an explicit set, leaves the menu item without text.
            header.mnuTAMenu.Header = e.NewValue as string;
        }

        /// <summary>
        /// Time and attendance link icon
        /// </summary>
        public ImageSource TALinkIcon
        {
            // The default icon is created once in static metadata and shared by every header
            // instance. The same holds for both logo defaults.
            get => (ImageSource)GetValue(TALinkIconProperty);
            set => SetValue(TALinkIconProperty, value);
        }

        /// <summary>
        /// Link icon changed event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void TALinkIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceAppHeader header = (DeviceAppHeader)d;
            // Null removes the icon from the menu item.
            header.mnuTAMenuIcon.Source = e.NewValue as ImageSource;
        }

        /// <summary>
        /// Help link
        /// </summary>
        public string HelpLink
        {
            get => (string)GetValue(HelpLinkProperty);
            set => SetValue(HelpLinkProperty, value);
        }

        /// <summary>
        /// Contact us link
        /// </summary>
        public string ContactUsLink
        {
            get => (string)GetValue(ContactUsLinkProperty);
            set => SetValue(ContactUsLinkProperty, value);
        }

        /// <summary>
        /// Report bug link
        /// </summary>
        public string ReportBugLink
        {
            get => (string)GetValue(ReportBugLinkProperty);
            set => SetValue(ReportBugLinkProperty, value);
        }

        /// <summary>
        /// Feature request link
        /// </summary>
        public string FeatureRequestLink
        {
            get => (string)GetValue(FeatureRequestLinkProperty);
            set => SetValue(FeatureRequestLinkProperty, value);
        }

        /// <summary>
        /// About Link
        /// </summary>
        public string AboutLink
        {
            get => (string)GetValue(AboutLinkProperty);
            set => SetValue(AboutLinkProperty, value);
        }
        
        /// <summary>
        /// Execute default browser on predefined link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TAMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reads the current TALink at click time, so a rebound link needs no extra handling.
            OnMenuOpenLinkCommand(this.TALink);
        }

        /// <summary>
        /// Exit application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application whichever window hosts this header, regardless of
            // ShutdownMode.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Execute default browser on predefined link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewHelpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnMenuOpenLinkCommand(this.HelpLink);
        }

        /// <summary>
        /// Execute default browser on predefined link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContactSupportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnMenuOpenLinkCommand(this.ContactUsLink);
        }

        /// <summary>
        /// Execute default browser on predefined link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportBugMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnMenuOpenLinkCommand(this.ReportBugLink);
        }

        /// <summary>
        /// Execute default browser on predefined link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestFeatureMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnMenuOpenLinkCommand(this.FeatureRequestLink);
        }

        /// <summary>
        /// Execute default browser on predefined link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnMenuOpenLinkCommand(this.AboutLink);
        }


        /// <summary>
        /// Execute link in default browser
        /// </summary>
        /// <param name="link"></param>
        private void OnMenuOpenLinkCommand(string link)
        {
            // UseShellExecute is false by default on .NET 7. Without true, the link would be run
            // as a file name, and a URL would fail to start instead of opening in the default
            // browser.
            var sInfo = new ProcessStartInfo(link)
            {
                UseShellExecute = true
            };
            // A null or empty link makes Process.Start throw InvalidOperationException, and a link
            // the shell cannot open throws Win32Exception. Neither is caught here, so either one
            // reaches the menu click.
            Process.Start(sInfo);
        }

        /// <summary>
        /// Application name
        /// </summary>
        public string ApplicationName
        {
            get => (string)GetValue(ApplicationNameProperty);
            set => SetValue(ApplicationNameProperty, value);
        }
        /// <summary>
        /// Name changed event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ApplicationNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceAppHeader header = (DeviceAppHeader)d;
            // Null shows an empty label.
            header.lblApplicationName.Content = e.NewValue as string;
        }
        /// <summary>
        /// true if show "Free edition"
        /// </summary>
        public bool IsFree
        {
            get => (bool)GetValue(IsFreeProperty);
            set => SetValue(IsFreeProperty, value);
        }

        /// <summary>
        /// Show or hide free edition label
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsFreePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceAppHeader header = (DeviceAppHeader)d;
            if ((bool)e.NewValue == true)
            {
                // Hidden keeps the label's width reserved in the header row; Collapsed would free
                // the space.
                header.lblFreeEdition.Visibility = Visibility.Hidden;
            }
            else
            {
                header.lblFreeEdition.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Link to the software logo
        /// </summary>
        public ImageSource SoftwareLogoSource
        {
            get => (ImageSource)GetValue(SoftwareLogoSourceProperty);
            set => SetValue(SoftwareLogoSourceProperty, value);
        }
        /// <summary>
        /// Software logo changed event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void SoftwareLogoSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceAppHeader header = (DeviceAppHeader)d;
            // Null leaves the logo area empty, and the Image keeps its place in the DockPanel.
            header.imgSoftwareLogo.Source = e.NewValue as ImageSource;
        }

        /// <summary>
        /// Link to the company logo
        /// </summary>
        public ImageSource CompanyLogoSource
        {
            get => (ImageSource)GetValue(CompanyLogoSourceProperty);
            set => SetValue(CompanyLogoSourceProperty, value);
        }
        /// <summary>
        /// Company logo changed event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void CompanyLogoSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceAppHeader header = (DeviceAppHeader)d;
            // Same rule as the software logo: null clears the image.
            header.imgCompanyLogo.Source = e.NewValue as ImageSource;
        }
        /// <summary>
        /// Current program version
        /// </summary>
        public string ProgramVersion
        {
            get => (string)GetValue(ProgramVersionProperty);
            set => SetValue(ProgramVersionProperty, value);
        }

        /// <summary>
        /// Current program version changed event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ProgramVersionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeviceAppHeader header = (DeviceAppHeader)d;
            // The text is shown as given. No format is enforced, so the host supplies any prefix.
            header.lblVersion.Content = e.NewValue as string;
        }
    }
}
