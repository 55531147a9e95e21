/*
 * Shell view model that drives the application-wide busy overlay, the admin-mode toggle, the
 * starting tab and the "device initialized" flag. All changes arrive through messenger handlers
 * registered in the constructor. Busy messages are counted, so overlapping operations keep the
 * overlay up until the last one reports done. Admin mode also reveals the attendance logs tab. The
 * remaining members supply fixed texts, links and images for the header and about area.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    public class MainViewModel : ObservableRecipient
    {
        private readonly IDeviceDataService _DataService;
        private string _BusyContent = "Please wait .....";
        /// <summary>
        /// Number of show-busy messages not yet matched by a hide; the overlay is visible while
        /// this is above zero.
        /// </summary>
        private int _BusyCounter;
        /// <summary>
        /// Cancel callback taken from the most recent show-busy message and run by
        /// BusyCancelCommand.
        /// </summary>
        private Action _BusyCancelAction;
        private bool _ShowBusyCancelButton;
        private bool _IsBusy;
        private bool _Initialized = false;
        private bool _AdminMode = false;
        private int _SelectedTab = 0;
        private RelayCommand _BusyCancelCommand;
        private RelayCommand _EnableAdminToolsCommand;

        public string BusyContent
        {
            get { return _BusyContent; }
            set { SetProperty(ref _BusyContent, value); }
        }
        public bool ShowBusyCancelButton
        {
            get { return _ShowBusyCancelButton; }
            set { if (_ShowBusyCancelButton == value) return; _ShowBusyCancelButton = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsBusy { get => _IsBusy; private set { _IsBusy = value; OnPropertyChanged(); } }
        public bool Initialized { get => _Initialized; set { if (_Initialized == value) return; _Initialized = value; OnPropertyChanged(); } }
        public bool EnrollOnly { get => Properties.Settings.Default.EnrollOnly; }
        /// <summary>
        /// Computed from settings and AdminMode; it has no field, so the AdminMode setter raises
        /// its change too.
        /// </summary>
        public bool ShowAttLogs { get => Properties.Settings.Default.ShowAttLogs || AdminMode; }
        public bool AdminMode { get => _AdminMode; set { if (_AdminMode == value) return; _AdminMode = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowAttLogs)); } }

        public int SelectedTab { get => _SelectedTab; set { if (_SelectedTab == value) return; _SelectedTab = value; OnPropertyChanged(); } }

        public string Version
        {
            get
            {
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
                return assemblyName.Version.Major.ToString() + "." + assemblyName.Version.Minor.ToString() + "." + assemblyName.Version.Build.ToString();
            }
        }
        /// <summary>
        /// Builds a new bitmap from the embedded pack resource on every read.
        /// </summary>
        public ImageSource CompanyLogo { get => new BitmapImage(new Uri($"pack://application:,,,/TimeClockAdmin;component/Images/GalderexSoftwareLogo.png")); }
        public string TALinkText { get => "Galderex Time Control"; }
        public string TALink { get => "https://www.timecontrol.example/"; }
        public ImageSource TALinkIcon { get => new BitmapImage(new Uri($"pack://application:,,,/TimeClockAdmin;component/Images/MTC24.png")); }

        public string ContactUsLink { get => "https://www.timeandattendance.example/contact-us/"; }
        public string FeatureRequestLink { get => "https://www.timeandattendance.example/time-clock-software/submit-bug-or-request-feature/"; }
        public string ReportBugLink { get => "https://www.timeandattendance.example/time-clock-software/submit-bug-or-request-feature/"; }
        public string AboutLink { get => "https://www.timeandattendance.example/time-clock-software/timeclock-admin/"; }
        /// <summary>
        /// Runs whichever action the latest show-busy message carried.
        /// </summary>
        public RelayCommand BusyCancelCommand =>
            _BusyCancelCommand ??= new RelayCommand(() => _BusyCancelAction());
        /// <summary>
        /// Always executable; each execution flips admin mode and, through the setter, the
        /// attendance-logs visibility.
        /// </summary>
        public RelayCommand EnableAdminToolsCommand =>
            _EnableAdminToolsCommand ??= new RelayCommand(() =>
                                                    {
                                                        // It's a toggle
                                                        AdminMode = !AdminMode;
                                                    },
                                                    () => true);

        public MainViewModel(IDeviceDataService dataService)
        {
            _DataService = dataService;
            // Enroll-only mode opens on tab index 5, the connection tab; indexes follow the tab
            // order of the view.
            if (EnrollOnly)
            {
                // As of now Enrollment only is interested only in the connection ot the device
                SelectedTab = 5;
            }
            else
            {
                SelectedTab = 0;
            }

            // Example: show, show, hide leaves the counter at 1, so the overlay stays with the
            // text, cancel button and action of the second show. A further hide reaches 0 and
            // hides it. A hide with no matching show drops below zero and throws.
            Messenger.Register<MainViewModel, Busy, string>(this, Tokens.Busy, (vm, busy) =>
            {
                if (busy.ShowBusy)
                {
                    vm._BusyCounter++;
                }
                else
                {
                    vm._BusyCounter--;
                }

                if (vm._BusyCounter == 0)
                {
                    vm.IsBusy = false;
                }
                else if (vm._BusyCounter > 0 && busy.ShowBusy)
                {
                    vm.BusyContent = busy.Content;
                    vm.ShowBusyCancelButton = busy.ShowCancel;
                    vm._BusyCancelAction = busy.CommandAction;
                    vm.IsBusy = true;
                }
                else if (vm._BusyCounter < 0)
                {
                    throw new Exception("Busy Counter cannot be less than 0.");
                }
            });

            // Text updates only apply while the overlay is shown; the next show message sets its
            // own text anyway.
            Messenger.Register<MainViewModel, string, string>(this, Tokens.BusyText, (vm, newText) =>
            {
                if (vm.IsBusy)
                {
                    vm.BusyContent = newText;
                }
            });

            // When the assembly path contains "VisualStudio", the overlay starts shown; otherwise
            // hidden. The counter stays at 0 in both cases.
            if (Assembly.GetExecutingAssembly().Location.Contains("VisualStudio"))
            {
                ShowBusyCancelButton = false;
                IsBusy = true;
            }
            else
            {
                ShowBusyCancelButton = false;
                IsBusy = false;
            }
            BusyContent = "Please Wait ...";

            // Any device-info update marks the device as initialized, and a reboot message clears
            // the flag until the next update.
            Messenger.Register<MainViewModel, Model.DeviceInfoModel, string>(this, MessengerTokens.DeviceInfoUpdated, (vm, i) =>
            {
                vm.Initialized = true;
            });

            Messenger.Register<MainViewModel, object, string>(this, MessengerTokens.DeviceRebooted, (vm, i) =>
            {
                vm.Initialized = false;
            });
        }
    }
}
