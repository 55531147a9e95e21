/*
 * Holds the device connection settings the user edits and turns them into the data service's
 * Connection object. Most setters call SetDeviceConnection, which builds a network or serial
 * connection from all current values and then saves them to the application settings. It does
 * nothing until LoadSettings has finished, so restoring the saved values one by one does not
 * rebuild the connection at each step. SearchCommand fills Hosts and selects the first result,
 * while InitializeConnectionCommand reads device info over the configured connection and
 * broadcasts it on the messenger. Settings are also saved when the view model is deactivated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Reflection;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Properties;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// Derives from ObservableRecipient for its Messenger, which receives the clean-up message and
    /// sends the device info.
    /// </summary>
    public class DeviceConnectionViewModel : ObservableRecipient
    {
        #region Private Members
        /// <summary>
        /// Its Connection property is what SetDeviceConnection replaces; the commands use the other
        /// services.
        /// </summary>
        IDeviceDataService _DataService;
        ILogger _Logger;
        IDialogService _DialogService;
        INavigationService _NavigationService;
        /// <summary>
        /// Set to true only at the end of LoadSettings. While it is false, SetDeviceConnection
        /// returns immediately, so neither a connection nor a settings save happens.
        /// </summary>
        bool _IsLoaded = false;
        #endregion

        #region Constructors

        public DeviceConnectionViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService)
        {
            _DataService = dataService;
            _Logger = logger;
            _DialogService = dialogService;
            _NavigationService = navigationService;

            // When a string message arrives with the CleanUp token, OnDeactivated runs, which
            // saves the settings.
            Messenger.Register<DeviceConnectionViewModel, string, string>(this, Tokens.CleanUp, (vm, s) => vm.OnDeactivated());

            // When the running assembly's path contains "VisualStudio", only the network type is
            // set and saved settings are not loaded. _IsLoaded then stays false, so this instance
            // never builds a connection.
            if (Assembly.GetExecutingAssembly().Location.Contains(@"VisualStudio"))
            {
                SelectedConnectionType = ConnectionType.NETWORK;
            }
            else
            {
                LoadSettings();
            }
        }
        #endregion

        #region Bindable Properties & Commands

        #region SelectedConnectionType
        private ConnectionType _SelectedConnectionType;
        public ConnectionType SelectedConnectionType
        {
            get { return _SelectedConnectionType; }
            set
            {
                if (_SelectedConnectionType != value)
                {
                    _SelectedConnectionType = value;
                    // The connection is rebuilt before the change is raised; the two visibility
                    // properties are raised too because they derive from the type.
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(SelectedConnectionType));
                    OnPropertyChanged(nameof(IsNetworkConnectionGridVisible));
                    OnPropertyChanged(nameof(IsSerialConnectionGridVisible));
                }
            }
        }
        #endregion

        #region IsNetworkConnectionGridVisible
        public bool IsNetworkConnectionGridVisible
        {
            get { return SelectedConnectionType == ConnectionType.NETWORK; }
        }
        #endregion

        #region Hosts
        private ObservableCollection<string> _Hosts;
        /// <summary>
        /// A search replaces the whole collection. Unlike Host, this setter does not call
        /// SetDeviceConnection.
        /// </summary>
        public ObservableCollection<string> Hosts
        {
            get { return _Hosts; }
            set
            {
                if (_Hosts == value) { return; }
                _Hosts = value;
                OnPropertyChanged(nameof(Hosts));
            }
        }
        #endregion

        #region Host
        private string _Host = "";
        public string Host
        {
            get { return _Host; }
            set
            {
                if (_Host != value)
                {
                    _Host = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(Host));
                }
            }
        }

        #endregion

        #region NetworkPort
        /// <summary>
        /// The defaults here and for the timeout apply until saved settings are loaded.
        /// </summary>
        private int _NetworkPort = 3001;
        public int NetworkPort
        {
            get { return _NetworkPort; }
            set
            {
                if (_NetworkPort != value)
                {
                    _NetworkPort = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(NetworkPort));
                }
            }
        }
        #endregion

        #region DevicePassword
        private int _DevicePassword;
        public int DevicePassword
        {
            get { return _DevicePassword; }
            set
            {
                if (_DevicePassword == value) { return; }
                _DevicePassword = value;
                SetDeviceConnection();
                OnPropertyChanged(nameof(DevicePassword));
            }
        }
        #endregion

        #region ConnectionTimeout
        private int _ConnectionTimeout = 6;
        public int ConnectionTimeout
        {
            get { return _ConnectionTimeout; }
            set
            {
                if (_ConnectionTimeout == value) { return; }
                _ConnectionTimeout = value;
                SetDeviceConnection();
                OnPropertyChanged(nameof(ConnectionTimeout));
            }
        }
        #endregion

        #region IsSerialConnectionGridVisible
        public bool IsSerialConnectionGridVisible
        {
            get { return SelectedConnectionType == ConnectionType.SERIAL232; }
        }
        #endregion

        #region COMPorts
        /// <summary>
        /// Assigned in LoadSettings from the system's sorted port names. The SetDeviceConnection
        /// call in the setter does nothing there because _IsLoaded is still false.
        /// </summary>
        private List<string> _COMPorts;
        public List<string> COMPorts
        {
            get { return _COMPorts; }
            set
            {
                if (_COMPorts != value)
                {
                    _COMPorts = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(COMPorts));
                }
            }
        }
        #endregion

        #region SelectedCOMPort
        private string _SelectedCOMPort = "";
        public string SelectedCOMPort
        {
            get { return _SelectedCOMPort; }
            set
            {
                if (_SelectedCOMPort != value)
                {
                    _SelectedCOMPort = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(SelectedCOMPort));
                }
            }
        }
        #endregion

        #region AllBaudRates
        /// <summary>
        /// LoadSettings fills this through the field, bypassing the setter's change event and
        /// connection rebuild.
        /// </summary>
        private List<BaudRates> _AllBaudRates;
        public List<BaudRates> AllBaudRates
        {
            get { return _AllBaudRates; }
            set
            {
                if (_AllBaudRates != value)
                {
                    _AllBaudRates = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(AllBaudRates));
                }
            }
        }
        #endregion

        #region SelectedBaudRate
        /// <summary>
        /// Used only when building a serial connection.
        /// </summary>
        private BaudRates _SelectedBaudRate;
        public BaudRates SelectedBaudRate
        {
            get { return _SelectedBaudRate; }
            set
            {
                if (_SelectedBaudRate != value)
                {
                    _SelectedBaudRate = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(SelectedBaudRate));
                }
            }
        }
        #endregion

        #region DeviceNumber
        private int _DeviceNumber;
        public int DeviceNumber
        {
            get { return _DeviceNumber; }
            set
            {
                if (_DeviceNumber != value)
                {
                    _DeviceNumber = value;
                    SetDeviceConnection();
                    OnPropertyChanged(nameof(DeviceNumber));
                }
            }
        }
        #endregion

        #region SearchCommand
        private RelayCommand _SearchCommand;
        /// <summary>
        /// Gets the SearchCommand.
        /// </summary>
        public RelayCommand SearchCommand
        {
            get
            {
                if (_SearchCommand == null)
                {
                    _SearchCommand = new RelayCommand(
                        async () =>
                        {
                            _DialogService.ShowBusy();
                            try
                            {
                                // A null or empty result leaves Host unchanged.
                                Hosts = await _DataService.SearchDevicesAsync();
                                if (Hosts != null && Hosts.Count > 0)
                                {
                                    // Picks the first host found, which rebuilds the connection
                                    // for it.
                                    Host = Hosts[0];
                                }
                                _DialogService.HideBusy();
                            }
                            catch (Exception ex)
                            {
                                _DialogService.HideBusy();
                                _DialogService.ShowError("Search Error", "Unable to search for devices. \n" + ex.Message);
                            }
                        });
                }

                return _SearchCommand;
            }
        }
        #endregion

        #region InitializeConnectionCommand
        private RelayCommand _InitializeConnectionCommand;
        public RelayCommand InitializeConnectionCommand
        {
            get
            {
                if (_InitializeConnectionCommand == null)
                {
                    _InitializeConnectionCommand = new RelayCommand(
                        async () =>
                        {
                            _DialogService.ShowBusy();
                            try
                            {

                                // Uses whatever connection the data service holds at that moment.
                                var di = await _DataService.GetDeviceInfoAsync();
                                // Broadcasts the device info with the DeviceInfoUpdated token to
                                // any recipient registered for it; this is sent only when the read
                                // succeeds.
                                Messenger.Send(di, MessengerTokens.DeviceInfoUpdated);
                                _DialogService.HideBusy();
                            }
                            catch (Exception ex)
                            {
                                _DialogService.HideBusy();
                                _DialogService.ShowError("Connection Error", "Unable to connect to the device. \n" + ex.Message);
                            }
                        },
                        () => true
                        );
                }

                return _InitializeConnectionCommand;
            }
        }
        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the connection from all current fields, whichever one changed, then saves every
        /// setting.
        /// </summary>
        void SetDeviceConnection()
        {
            if (!_IsLoaded) { return; }
            if (SelectedConnectionType == ConnectionType.NETWORK)
            {
                // Host, port, password, device number and timeout are passed in that order.
                _DataService.Connection = new NetworkConnection(Host, NetworkPort, DevicePassword, DeviceNumber, ConnectionTimeout);
            }
            else if (SelectedConnectionType == ConnectionType.SERIAL232)
            {
                // A serial connection is built only for names containing "COM", such as "COM3"
                // giving port 3. With no ports listed, no connection is set, so the previous
                // network connection is not used.
                if (SelectedCOMPort.Contains("COM"))
                {
                    // Removing "COM" has to leave only digits, as int.Parse requires.
                    _DataService.Connection = new Serial232Connection(int.Parse(SelectedCOMPort.Replace("COM", "")), DeviceNumber, SelectedBaudRate, ConnectionTimeout);
                }
                else
                {
                    // Leaves the data service with no connection until a port name containing
                    // "COM" is selected.
                    _DataService.Connection = null;
                }
            }
            else
            {
                // Only NETWORK and SERIAL232 are handled. Any other value throws out of the
                // property setter that triggered the rebuild.
                throw new Exception("Invalid connection type");
            }
            SaveSettings();
        }

        /// <summary>
        /// The order matters: the lists are built first, then saved values are applied while
        /// _IsLoaded is false, and only the last step enables and builds the connection.
        /// </summary>
        private void LoadSettings()
        {
            // Load COM Ports
            var COMPortsArray = System.IO.Ports.SerialPort.GetPortNames();
            // Sorts the names as strings, so COM10 comes before COM2.
            Array.Sort(COMPortsArray);
            COMPorts = new List<string>(COMPortsArray);

            // Load All Baud Rates
            var converter = new EnumConverter(typeof(BaudRates));
            _AllBaudRates = Galderex.Devices.ZK.Extensions.ConvertToList<BaudRates>(converter);

            // Pull Saved Settings
            SelectedConnectionType = Settings.Default.ConnectionType;
            // Returns at once, because _IsLoaded is still false.
            SetDeviceConnection();
            Host = Settings.Default.Host;
            NetworkPort = Settings.Default.NetworkPort;
            DevicePassword = Settings.Default.Password;

            // Verify the COM Port that was saved still exists on the system
            var comPort = Settings.Default.COMPort;
            // A saved port that is no longer present falls back to the first listed port, or to an
            // empty name when none exist.
            if (COMPorts.Contains(comPort))
            {
                SelectedCOMPort = comPort;
            }
            else if (COMPorts.Count > 0)
            {
                SelectedCOMPort = COMPorts[0];
            }
            else
            {
                SelectedCOMPort = "";
            }
            SelectedBaudRate = Settings.Default.BaudRate;
            DeviceNumber = Settings.Default.SerialDeviceNum;

            _IsLoaded = true;
            // The one effective rebuild after the restore; it also writes the restored values
            // back, including any port fallback.
            SetDeviceConnection();
        }

        /// <summary>
        /// Writes every field, whichever connection type is active, then persists the user
        /// settings.
        /// </summary>
        private void SaveSettings()
        {
            Settings.Default.ConnectionType = SelectedConnectionType;
            Settings.Default.Host = Host;
            Settings.Default.NetworkPort = NetworkPort;
            Settings.Default.Password = DevicePassword;
            Settings.Default.COMPort = SelectedCOMPort;
            Settings.Default.BaudRate = SelectedBaudRate;
            Settings.Default.SerialDeviceNum = DeviceNumber;
            Settings.Default.Save();
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Saves the settings before the base implementation runs, which unregisters this recipient
        /// from the messenger.
        /// </summary>
        protected override void OnDeactivated()
        {
            SaveSettings();
            base.OnDeactivated();
        }
        #endregion
    }
}
