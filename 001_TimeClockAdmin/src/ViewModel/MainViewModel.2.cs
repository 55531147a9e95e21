/*
 * Holds the state of the main window: the selected tab, whether enroll-only and admin modes are
 * on, whether a device is initialized, and the busy overlay with its text and cancel button. The
 * constructor reads the EnrollOnly setting to choose the starting tab. It then registers messenger
 * handlers that other view models drive: busy messages raise and lower a counter, busy-text
 * messages change the overlay text, and device-info and reboot messages set and clear Initialized.
 * The other properties are fixed values for binding, such as the version string, images and links.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NLog.Fluent;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using TimeClock;
using TimeClock.Model.Edit;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    public class MainViewModel : ObservableRecipient
    {
        TimeClockAdmin.Services.IDeviceDataService _DataService;

        /// <summary>
        /// Count of busy messages that show the overlay minus those that hide it; the overlay stays
        /// up while the count is above zero.
        /// </summary>
        int _BusyCounter = 0;
        /// <summary>
        /// Action run by BusyCancelCommand, taken from the latest busy message that leaves the
        /// counter positive.
        /// </summary>
        Action? _BusyCancelAction;
        bool _ShowBusyCancelButton = false;
        string _BusyContent = "Please wait .....";
        bool _IsBusy = false;
        bool _Initialized = false;
        bool _EnrollOnly = false;
        bool _AdminMode = false;
        int _SelectedTab = 0;

        public string BusyContent
        {
            get { return _BusyContent; }
            set
            {
                SetProperty(ref _BusyContent, value);
            }
        }
        public bool ShowBusyCancelButton
        {
            get => _ShowBusyCancelButton;
            set
            {
                if (_ShowBusyCancelButton == value) return;
                _ShowBusyCancelButton = value;
                OnPropertyChanged();
            }
        }
        public bool IsBusy
        {
            get => _IsBusy;
            // Only the busy handlers and the constructor change this. It raises the change
            // notification on every set, even when the value is unchanged.
            private set
            {
                _IsBusy = value;
                OnPropertyChanged();
            }
        }
        public bool Initialized
        {
            get => _Initialized;
            set
            {
                if (_Initialized == value) return;
                _Initialized = value;
                OnPropertyChanged();
            }
        }
        public bool EnrollOnly
        {
            get => _EnrollOnly;
            set
            {
                if (_EnrollOnly == value) return;
                _EnrollOnly = value;
                OnPropertyChanged();
            }
        }

        public bool AdminMode
        {
            get => _AdminMode;
            set
            {
                if (_AdminMode == value) return;
                _AdminMode = value;
                OnPropertyChanged();
            }
        }
        public int SelectedTab
        {
            get => _SelectedTab;
            set
            {
                if (_SelectedTab == value) return;
                _SelectedTab = value;
                OnPropertyChanged();
            }
        }
        public string Version
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                AssemblyName assemblyName = assembly.GetName();
                return (assemblyName.Version.Major.ToString() + "." + assemblyName.Version.Minor.ToString() + "." + assemblyName.Version.Build.ToString());
            }
        }
        /// <summary>
        /// Each read creates a new BitmapImage from the embedded pack resource.
        /// </summary>
        public System.Windows.Media.ImageSource CompanyLogo
        {
            get
            {
                return new BitmapImage(new Uri($"pack://application:,,,/TimeClockAdmin;component/Images/GalderexSoftwareLogo.png"));

            }
        }
        public string TALinkText
        {
            get { return "Galderex Time Control"; }
        }
        public string TALink
        {
            get { return "https://www.timecontrol.example/"; }
        }
        public System.Windows.Media.ImageSource TALinkIcon
        {
            get
            {
                return new BitmapImage(new Uri($"pack://application:,,,/TimeClockAdmin;component/Images/MTC24.png"));

            }
        }
        public string ContactUsLink
        {
            get { return "https://www.vendor.example/contact-us/"; }
        }
        public string FeatureRequestLink
        {
            get { return "https://www.vendor.example/time-clock-software/submit-bug-or-request-feature/"; }
        }
        public string ReportBugLink
        {
            get { return "https://www.vendor.example/time-clock-software/submit-bug-or-request-feature/"; }
        }
        public string AboutLink
        {
            get { return "https://www.vendor.example/time-clock-software/timeclock-admin/"; }
        }

        public RelayCommand BusyCancelCommand
        {
            get
            {
                // Created on first read and reused after that; it runs whatever cancel action the
                // latest positive busy message stored.
                return _BusyCancelCommand ?? (_BusyCancelCommand = new RelayCommand(() => {
                    _BusyCancelAction();
                }));
            }
        }
        RelayCommand? _BusyCancelCommand;



        public RelayCommand EnableAdminToolsCommand
        {
            get
            {
                // Each run toggles AdminMode, and the command can always execute.
                return _EnableAdminToolsCommand ?? (_EnableAdminToolsCommand = new RelayCommand(() => {
                    AdminMode = !AdminMode;
                }, () => {
                    return true;
                }));
            }
        }
        RelayCommand? _EnableAdminToolsCommand;


        public MainViewModel(IDeviceDataService dataService)
        {
            _DataService = dataService;

            // The setting is read once here: enroll-only mode opens on tab 5, otherwise on tab 0.
            EnrollOnly = Properties.Settings.Default.EnrollOnly;
            if (EnrollOnly)
            {
                SelectedTab = 5;
            }
            else
            {
                SelectedTab = 0;
            }
            // The view model is registered as the recipient, so the handler works through vm
            // instead of capturing this. Each show must be paired with one hide: two shows and one
            // hide leave the overlay up. While the count stays positive, the message's text,
            // cancel flag and cancel action replace the current ones, even for a hide message that
            // does not reach zero. A count below zero throws.
            Messenger.Register<MainViewModel, DTO.Busy, string>(this, DTO.Tokens.Busy, (vm, busy) => {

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
                else if (vm._BusyCounter > 0)
                {
                    vm.BusyContent = busy.Content;
                    vm.ShowBusyCancelButton = busy.ShowCancel;
                    vm._BusyCancelAction = busy.CommandAction;
                    vm.IsBusy = true;
                }
                else
                {
                    throw new Exception("Busy Counter cannot be less than 0.");
                }
            });
            Messenger.Register<MainViewModel, string, string>(this, DTO.Tokens.BusyText, (vm, newText) => {
                // Text updates are ignored while the overlay is hidden, so the next busy message's
                // Content takes effect instead.
                if (!vm.IsBusy) return;
                vm.BusyContent = newText;
            });

            // When the running assembly's path contains VisualStudio, the overlay starts shown
            // without changing the counter; otherwise it starts hidden.
            if (Assembly.GetExecutingAssembly().Location.Contains(@"VisualStudio"))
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
                       
            // Any device-info update marks the device as initialized; the message content is not
            // used.
            Messenger.Register<MainViewModel, Model.DeviceInfoModel, string>(this, MessengerTokens.DeviceInfoUpdated, (vm, i) => {

                vm.Initialized = true;
            });

            // A reboot clears Initialized until the next device-info update arrives.
            Messenger.Register<MainViewModel, object, string>(this, MessengerTokens.DeviceRebooted, (vm, i) => {

                vm.Initialized = false;
            });
        }
    }
}
