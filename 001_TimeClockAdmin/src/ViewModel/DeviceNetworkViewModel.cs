/*
 * Backs a device network settings form. LoadDeviceInfo takes the Ethernet network, Wi-Fi network,
 * Wi-Fi connection and web server settings from a DeviceInfoModel, keeps each one as an edited
 * instance plus a cloned snapshot, and raises change notifications for every bound property. Each
 * property setter writes straight into its edited instance and then asks SaveCommand and
 * UndoCommand to re-query CanExecute. Both commands answer from Modified, which compares each
 * edited instance with its snapshot through Equals. UndoCommand pushes the snapshots back, and
 * SaveCommand validates, confirms network changes, writes each changed group through the data
 * service and takes a new snapshot. LoadDeviceInfo must run before any setter, because the setters
 * dereference the settings without null checks.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Net;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// DNS servers are edited once and written to both the Ethernet and the Wi-Fi network settings.
    /// The web server host field switches between an IP address and a URL depending on the server
    /// mode.
    /// </summary>
    public class DeviceNetworkViewModel : TimeClockAdminViewModelBase
    {
        // Original settings used to determine if edit controls have been modified
        private NetworkSetting? _NetworkEthernetSettingOriginal;
        // Settings from/for the view, bound to edit controls
        private NetworkSetting? _NetworkEthernetSetting;

        // Original setting
        private NetworkSetting? _NetworkWiFiSettingOriginal;
        // Settings from/for the view, bound to edit controls
        private NetworkSetting? _NetworkWiFiSetting;

        // Original setting
        private WiFiSetting? _WiFiSettingOriginal;
        // Settings from/for the view, bound to edit controls
        private WiFiSetting? _WiFiSetting;

        // Original setting
        private WebServerSetting? _WebServerSettingOriginal;
        // Settings from/for the view, bound to edit controls
        private WebServerSetting? _WebServerSetting;

        /// <summary>
        /// Backing field for DeviceGeneration. It is set from the loaded device info and decides
        /// whether the secondary DNS is validated on the Ethernet side and shown on the Wi-Fi side.
        /// </summary>
        private ZKDeviceGeneration _DeviceGeneration;

        public DeviceNetworkViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) 
            : base(dataService, logger, dialogService)
        {
            if (IsInDesignMode)
            {
                IsEthernetDynamic = true;
            }
        }

        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            // Set first so that getters gated by IsLoaded, such as IsEthernetDynamic, report real
            // values when the notifications below are raised.
            IsLoaded = true;

            DeviceGeneration = info.DeviceGeneration;

            // Store original network settings and create local copies
            _NetworkEthernetSetting = info.EthernetNetworkSettings;
            // The edited setting is the instance held by info itself, not a copy, so edits write
            // into that object. Only the clone is independent, and it is the baseline for the
            // Modified flags and for UndoCommand.
            _NetworkEthernetSettingOriginal = _NetworkEthernetSetting.Clone();

            _NetworkWiFiSetting = info.WiFiNetworkSettings;
            _NetworkWiFiSettingOriginal = _NetworkWiFiSetting.Clone();

            // Store Original WiFi settings and create local copy
            _WiFiSetting = info.WiFiSettings;
            // The Wi-Fi connection group (enabled flag, SSID, password) gets its own snapshot, so
            // WiFiConnectionModified tracks it apart from the Wi-Fi network addresses.
            _WiFiSettingOriginal = _WiFiSetting.Clone();

            // Store original Web Server settings and create local copy
            _WebServerSetting = info.WebServerSettings;
            _WebServerSettingOriginal = _WebServerSetting.Clone();

            // Raise all NotifyProperty to refresh all UI elements
            RaiseAllPropertiesChanged();

            // Lets the inherited reboot command re-evaluate whether it can run, now that device
            // info is loaded.
            RebootCommand.NotifyCanExecuteChanged();
        }

        public ZKDeviceGeneration DeviceGeneration
        {
            get => _DeviceGeneration;
            set
            {
                // ShowDns2WiFi depends on the generation, so it is raised again every time the
                // generation is set. SetProperty already raises DeviceGeneration itself.
                SetProperty(ref _DeviceGeneration, value);
                OnPropertyChanged(nameof(ShowDns2WiFi));
            }
        }

        public bool IsEthernetDynamic
        {
            // Returns false before LoadDeviceInfo has run, so neither the dynamic nor the static
            // option appears selected on an empty form.
            get => _NetworkEthernetSetting != null && _NetworkEthernetSetting.IpType == IpType.Dynamic && IsLoaded;
            set
            {
                // Returns early when value is true and the type is already Dynamic, or when value
                // is false and the type is something else. Repeated binding writes therefore raise
                // nothing.
                if (_NetworkEthernetSetting!.IpType == IpType.Dynamic && value ||
                    (_NetworkEthernetSetting.IpType != IpType.Dynamic && !value))
                {
                    return;
                }

                // Both paired properties are raised because they read the same IpType. For
                // example, switching from Static to Dynamic turns IsEthernetStatic false without
                // its own setter running.
                _NetworkEthernetSetting.IpType = IpType.Dynamic;
                OnPropertyChanged(nameof(IsEthernetDynamic));
                OnPropertyChanged(nameof(IsEthernetStatic));
                
                // Every setter ends with these two calls so that the Save and Undo buttons re-read
                // Modified after each edit. Without them the buttons keep their previous enabled
                // state.
                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public bool IsEthernetStatic
        {
            get => _NetworkEthernetSetting != null && _NetworkEthernetSetting.IpType == IpType.Static && IsLoaded;
            set
            {
                if (_NetworkEthernetSetting!.IpType == IpType.Static && value || (_NetworkEthernetSetting.IpType != IpType.Static && !value))
                {
                    return;
                }

                _NetworkEthernetSetting.IpType = IpType.Static;
                OnPropertyChanged(nameof(IsEthernetDynamic));
                OnPropertyChanged(nameof(IsEthernetStatic));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? EthernetIp
        {
            get => _NetworkEthernetSetting?.Ip;
            set
            {
                // The equality guard keeps an unchanged value from raising notifications or
                // re-querying the commands. The null-forgiving access relies on LoadDeviceInfo
                // having run.
                if (_NetworkEthernetSetting!.Ip == value)
                {
                    return;
                }
                
                _NetworkEthernetSetting.Ip = value;
                OnPropertyChanged(nameof(EthernetIp));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        
        public string? EthernetSubnetMask
        {
            get => _NetworkEthernetSetting?.NetMask;
            set
            {
                if (_NetworkEthernetSetting!.NetMask == value)
                {
                    return;
                }
                _NetworkEthernetSetting.NetMask = value;
                OnPropertyChanged(nameof(EthernetSubnetMask));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? EthernetGateway
        {
            get => _NetworkEthernetSetting?.Gateway;
            set
            {
                if (_NetworkEthernetSetting!.Gateway == value)
                {
                    return;
                }
                _NetworkEthernetSetting.Gateway = value;
                OnPropertyChanged(nameof(EthernetGateway));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public bool IsWiFiDynamic
        {
            // Uses the same IsLoaded gate and the same pairing with IsWiFiStatic as the Ethernet
            // options, applied to the Wi-Fi network setting.
            get => _NetworkWiFiSetting != null && _NetworkWiFiSetting!.IpType == IpType.Dynamic && IsLoaded;
            set
            {
                if (_NetworkWiFiSetting!.IpType == IpType.Dynamic && value || (_NetworkWiFiSetting.IpType != IpType.Dynamic && !value))
                {
                    return;
                }

                _NetworkWiFiSetting.IpType = IpType.Dynamic;
                OnPropertyChanged(nameof(IsWiFiDynamic));
                OnPropertyChanged(nameof(IsWiFiStatic));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public bool IsWiFiStatic
        {
            get => _NetworkWiFiSetting != null && _NetworkWiFiSetting!.IpType == IpType.Static && IsLoaded;
            set
            {
                if (_NetworkWiFiSetting!.IpType == IpType.Static && value || (_NetworkWiFiSetting.IpType != IpType.Static && !value))
                {
                    return;
                }

                _NetworkWiFiSetting.IpType = IpType.Static;
                OnPropertyChanged(nameof(IsWiFiDynamic));
                OnPropertyChanged(nameof(IsWiFiStatic));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? WiFiIp
        {
            get => _NetworkWiFiSetting?.Ip;
            set
            {
                if (_NetworkWiFiSetting!.Ip == value)
                {
                    return;
                }

                _NetworkWiFiSetting.Ip = value;
                OnPropertyChanged(nameof(WiFiIp));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        
        public string? WiFiSubnetMask
        {
            get => _NetworkWiFiSetting?.NetMask;
            set
            {
                if (_NetworkWiFiSetting!.NetMask == value)
                {
                    return;
                }
                _NetworkWiFiSetting.NetMask = value;
                OnPropertyChanged(nameof(WiFiSubnetMask));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? WiFiGateway
        {
            get => _NetworkWiFiSetting?.Gateway;
            set
            {
                if (_NetworkWiFiSetting!.Gateway == value)
                {
                    return;
                }
                _NetworkWiFiSetting.Gateway = value;
                OnPropertyChanged(nameof(WiFiGateway));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? Dns1
        {
            // Reads the Ethernet copy only. After an edit through this property the Wi-Fi copy
            // holds the same value, because the setter writes both. In design mode a sample
            // address is shown.
            get => IsInDesignMode ? "192.168.1.1" : _NetworkEthernetSetting?.Dns1;
            set
            {
                if (_NetworkEthernetSetting!.Dns1 == value && _NetworkWiFiSetting!.Dns1 == value)
                {
                    return;
                }
                // Because both groups are written, one DNS edit can set both
                // NetworkEthernetSettingsModified and NetworkWiFiSettingsModified, and SaveCommand
                // may then send both network groups.
                _NetworkEthernetSetting!.Dns1 = value;
                _NetworkWiFiSetting!.Dns1 = value;
                OnPropertyChanged(nameof(Dns1));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? Dns2
        {
            get => IsInDesignMode ? "192.168.1.2" : _NetworkEthernetSetting?.Dns2;
            set
            {
                // Same two-copy rule as Dns1, applied to the secondary DNS.
                if (_NetworkEthernetSetting!.Dns2 == value && _NetworkWiFiSetting!.Dns2 == value)
                {
                    return;
                }
                _NetworkEthernetSetting!.Dns2 = value;
                _NetworkWiFiSetting!.Dns2 = value;
                OnPropertyChanged(nameof(Dns2));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// The Wi-Fi secondary DNS is shown only for ZKTechnologyNew terminals that have Wi-Fi installed.
        /// The same flag decides whether ValidateNetworkWiFiSettings checks Dns2.
        /// </summary>
        public bool ShowDns2WiFi => DeviceGeneration == ZKDeviceGeneration.ZKTechnologyNew && WiFiInstalled;
        
        /// <summary>
        /// Read-only and taken from the Ethernet setting. It is not part of any edit.
        /// </summary>
        public string? MacAddress => _NetworkEthernetSetting?.MacAddress;

        /// <summary>
        /// Gates Wi-Fi validation and the Wi-Fi writes in SaveCommand, and feeds ShowDns2WiFi. It
        /// is raised only through RaiseAllPropertiesChanged.
        /// </summary>
        public bool WiFiInstalled => _WiFiSetting != null && _WiFiSetting.Installed;

        /// <summary>
        /// WiFiEnabled, WiFiSSID and WiFiPassword edit the Wi-Fi connection group, which is
        /// compared with its own snapshot by WiFiConnectionModified.
        /// </summary>
        public bool WiFiEnabled
        {
            get => _WiFiSetting != null && _WiFiSetting.Enabled;
            set
            {
                if (_WiFiSetting!.Enabled == value)
                {
                    return;
                }
                _WiFiSetting.Enabled = value;
                OnPropertyChanged(nameof(WiFiEnabled));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? WiFiSSID
        {
            get => _WiFiSetting?.SSID;
            set
            {
                if (_WiFiSetting!.SSID == value)
                {
                    return;
                }

                _WiFiSetting.SSID = value;
                OnPropertyChanged(nameof(WiFiSSID));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? WiFiPassword
        {
            get => _WiFiSetting?.Password;
            set
            {
                if (_WiFiSetting!.Password == value)
                {
                    return;
                }
                _WiFiSetting.Password = value;
                OnPropertyChanged(nameof(WiFiPassword));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// This property and those below it all edit the single WebServerSetting group, so any
        /// change among them enables Save through WebServerSettingsModified.
        /// </summary>
        public bool WebServerEnabled
        {
            get => _WebServerSetting != null && _WebServerSetting.Enabled;
            set
            {
                if (_WebServerSetting!.Enabled == value)
                {
                    return;
                }
                _WebServerSetting.Enabled = value;
                OnPropertyChanged(nameof(WebServerEnabled));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        public bool IsIpMode
        {
            // Gated by IsLoaded like the IP-type options, so an unloaded form shows no mode
            // selected.
            get => _WebServerSetting != null && _WebServerSetting.ServerMode == WebServerMode.Ip && IsLoaded;
            set
            {
                if (_WebServerSetting!.ServerMode == WebServerMode.Ip && value || _WebServerSetting.ServerMode != WebServerMode.Ip && !value)
                {
                    return;
                }

                // Besides the paired mode flags, ServerHost and HostText are raised because both
                // read ServerMode. The host box switches from the URL value to the IP value, and
                // its label changes.
                _WebServerSetting.ServerMode = WebServerMode.Ip;
                OnPropertyChanged(nameof(IsIpMode));
                OnPropertyChanged(nameof(IsUrlMode));
                OnPropertyChanged(nameof(ServerHost));
                OnPropertyChanged(nameof(HostText));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public bool IsUrlMode
        {
            get => _WebServerSetting != null && _WebServerSetting.ServerMode == WebServerMode.Url;
            set
            {
                if (_WebServerSetting!.ServerMode == WebServerMode.Url && value || _WebServerSetting.ServerMode != WebServerMode.Url && !value)
                {
                    return;
                }

                _WebServerSetting.ServerMode = WebServerMode.Url;
                OnPropertyChanged(nameof(IsIpMode));
                OnPropertyChanged(nameof(IsUrlMode));
                OnPropertyChanged(nameof(ServerHost));
                OnPropertyChanged(nameof(HostText));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// Label for the host field. It uses the IP wording when no settings are loaded or the mode
        /// is Ip, and the host wording for any other mode.
        /// </summary>
        public string HostText
        {
            get
            {
                if (IsInDesignMode)
                {
                    return "Server IP/Host address:";
                }

                return _WebServerSetting == null || _WebServerSetting.ServerMode == WebServerMode.Ip ? "Server IP address:" : "Server Host address";
            }
        }
        public string? ServerHost
        {
            get
            {
                if (IsInDesignMode)
                {
                    return "www.clockserver.example";
                }

                // Returns an empty string before load rather than null.
                if (_WebServerSetting == null)
                {
                    return "";
                }
                else
                {
                    return _WebServerSetting!.ServerMode == WebServerMode.Ip ? _WebServerSetting.ServerIp : _WebServerSetting.ServerUrl;
                }
            }

            set
            {
                // The write goes to the field that the current mode selects. The value kept for
                // the other mode is left untouched and reappears when the mode is switched back.
                if (_WebServerSetting!.ServerMode == WebServerMode.Ip)
                {
                    if (_WebServerSetting.ServerIp == value)
                    {
                        return;
                    }

                    _WebServerSetting.ServerIp = value;
                }
                else
                {
                    if (_WebServerSetting.ServerUrl == value)
                    {
                        return;
                    }
                    _WebServerSetting.ServerUrl = value;
                }

                OnPropertyChanged(nameof(ServerHost));
                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        public int ServerPort
        {
            // Reads 0 before load. The setter stores any int as given, and
            // ValidateWebServerSettings does not check the port.
            get => _WebServerSetting == null ? 0 : _WebServerSetting.ServerPort;
            set
            {
                if (_WebServerSetting!.ServerPort == value)
                {
                    return;
                }
                _WebServerSetting.ServerPort = value;
                OnPropertyChanged(nameof(ServerPort));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public bool SslEnabled
        {
            get => _WebServerSetting != null && _WebServerSetting!.SslEnabled;
            set
            {
                if (_WebServerSetting!.SslEnabled == value)
                {
                    return;
                }
                _WebServerSetting.SslEnabled = value;
                OnPropertyChanged(nameof(SslEnabled));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        public bool ProxyEnabled
        {
            get => _WebServerSetting != null && _WebServerSetting.ProxyServerEnabled;
            set
            {
                if (_WebServerSetting!.ProxyServerEnabled == value)
                {
                     return;
                }

                _WebServerSetting.ProxyServerEnabled = value;
                OnPropertyChanged(nameof(ProxyEnabled));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public string? ProxyServerIp
        {
            get
            {
                // In design mode a sample address is shown, and before load an empty string is
                // returned.
                if (IsInDesignMode)
                {
                    return "1.2.3.4";
                }

                if (_WebServerSetting == null)
                {
                    return "";
                }
                else
                {
                    return _WebServerSetting.ProxyServerIp;
                }
            }
            set
            {
                if (_WebServerSetting!.ProxyServerIp == value)
                {
                    return;
                }

                _WebServerSetting.ProxyServerIp = value;
                OnPropertyChanged(nameof(ProxyServerIp));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }

        public int ProxyServerPort
        {
            // Reads 0 before load, like ServerPort.
            get => _WebServerSetting == null ? 0 : _WebServerSetting.ProxyServerPort;
            set
            {
                if (_WebServerSetting!.ProxyServerPort == value)
                {
                    return;
                }
                _WebServerSetting.ProxyServerPort = value;
                OnPropertyChanged(nameof(ProxyServerPort));

                SaveCommand.NotifyCanExecuteChanged();
                UndoCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// Compares the edited instance with its snapshot through NetworkSetting.Equals. Returns
        /// false before load because the edited instance is null then.
        /// </summary>
        public bool NetworkEthernetSettingsModified => _NetworkEthernetSetting != null && !_NetworkEthernetSetting.Equals(_NetworkEthernetSettingOriginal);

        public bool NetworkWiFiSettingsModified => _NetworkWiFiSetting != null && !_NetworkWiFiSetting.Equals(_NetworkWiFiSettingOriginal);

        public bool WiFiConnectionModified => _WiFiSetting != null && !_WiFiSetting.Equals(_WiFiSettingOriginal);

        public bool WebServerSettingsModified => _WebServerSetting != null && !_WebServerSetting.Equals(_WebServerSettingOriginal);

        /// <summary>
        /// The CanExecute predicate of both SaveCommand and UndoCommand. It is true when any of the
        /// four groups differs from its snapshot.
        /// </summary>
        public bool Modified => NetworkEthernetSettingsModified || NetworkWiFiSettingsModified || WiFiConnectionModified || WebServerSettingsModified;

        /// <summary>
        /// Raises a change for every bound property, then re-queries both commands. It runs after
        /// load and after undo, when all values may change at once. A property added to the form
        /// must also be added here, or it will not refresh on those paths.
        /// </summary>
        private void RaiseAllPropertiesChanged()
        {
            OnPropertyChanged(nameof(MacAddress));
            OnPropertyChanged(nameof(IsEthernetDynamic));
            OnPropertyChanged(nameof(IsEthernetStatic));
            OnPropertyChanged(nameof(EthernetIp));
            OnPropertyChanged(nameof(EthernetSubnetMask));
            OnPropertyChanged(nameof(EthernetGateway));
            OnPropertyChanged(nameof(IsWiFiDynamic));
            OnPropertyChanged(nameof(IsWiFiStatic));
            OnPropertyChanged(nameof(WiFiIp));
            OnPropertyChanged(nameof(WiFiSubnetMask));
            OnPropertyChanged(nameof(WiFiGateway));
            OnPropertyChanged(nameof(Dns1));
            OnPropertyChanged(nameof(Dns2));
            OnPropertyChanged(nameof(DeviceGeneration));
            OnPropertyChanged(nameof(IsIpMode));
            OnPropertyChanged(nameof(IsUrlMode));
            OnPropertyChanged(nameof(ServerHost));
            OnPropertyChanged(nameof(ServerPort));
            OnPropertyChanged(nameof(WiFiInstalled));
            OnPropertyChanged(nameof(WiFiEnabled));
            OnPropertyChanged(nameof(WiFiSSID));
            OnPropertyChanged(nameof(WiFiPassword));
            OnPropertyChanged(nameof(ShowDns2WiFi));
            OnPropertyChanged(nameof(SslEnabled));
            OnPropertyChanged(nameof(HostText));
            OnPropertyChanged(nameof(WebServerEnabled));
            OnPropertyChanged(nameof(ProxyEnabled));
            OnPropertyChanged(nameof(ProxyServerIp));
            OnPropertyChanged(nameof(ProxyServerPort));

            // Update UI Buttons
            SaveCommand.NotifyCanExecuteChanged();
            UndoCommand.NotifyCanExecuteChanged();
        }

        private RelayCommand? _UndoCommand;
        /// <summary>
        /// Created lazily on first access and cached, so every access returns the same instance.
        /// The NotifyCanExecuteChanged calls made by the setters depend on reaching the instance
        /// the view is bound to.
        /// </summary>
        public RelayCommand UndoCommand => _UndoCommand ?? (_UndoCommand = new RelayCommand(() =>
        {
            // Restore original version of settings
            _NetworkEthernetSetting!.Update(_NetworkEthernetSettingOriginal);
            // Each edited instance receives its snapshot through Update rather than being
            // replaced. The objects received in LoadDeviceInfo therefore remain the ones being
            // edited.
            _NetworkWiFiSetting!.Update(_NetworkWiFiSettingOriginal);
            _WiFiSetting!.Update(_WiFiSettingOriginal);
            _WebServerSetting!.Update(_WebServerSettingOriginal);

            // Raise all NotifyProperty for form to refresh and update UI Buttons
            RaiseAllPropertiesChanged();

        }, () => Modified));

        private RelayCommand? _SaveCommand;
        /// <summary>
        /// RelayCommand takes a plain Action, so this async lambda runs as async void. Execute
        /// returns at the first await, and failures are handled only by the try block inside.
        /// </summary>
        public RelayCommand SaveCommand => _SaveCommand ?? (_SaveCommand = new RelayCommand(async () =>
        {
            try
            {
                // Validate configuration settings and show user error when input values are incorrect
                if (!ValidateNetworkEthernetSettings() || !ValidateNetworkWiFiSettings() || !ValidateWebServerSettings() || !ValidateWiFiSettings())
                {
                    return;
                }

                // Only changes to the IP-level network settings ask for confirmation. Wi-Fi
                // connection and web server edits on their own are saved without it.
                if (NetworkEthernetSettingsModified || NetworkWiFiSettingsModified)
                {
                    if (!_DialogService.ShowConfirmation("Changing Network Settings", "You are about to change network settings.  If some of these setting are incorrect, your device may become unaccessible.\nAre you sure you want to continue?"))
                    {
                        return;
                    }
                }
                
                // Show busy panel
                _DialogService.ShowBusy();

                // Ethernet network settings
                if (NetworkEthernetSettingsModified)
                {
                    if (_NetworkEthernetSetting != null)
                    {
                        // Save Ethernet network
                        await _DataService.SetDeviceEthernetNetworkSettingsAsync(_NetworkEthernetSetting!);
                        // Taking a new snapshot right after each successful write makes that
                        // group's Modified false. If a later write throws, the groups already
                        // written stay unmodified, while the failing group and any after it stay
                        // modified and can be saved again.
                        _NetworkEthernetSettingOriginal = _NetworkEthernetSetting!.Clone(); // Update settings 
                    }
                }

                // WiFi connection settings
                if (WiFiInstalled)
                {
                    // Wi-Fi network and Wi-Fi connection settings are written only when the device
                    // reports Wi-Fi installed.
                    if (NetworkWiFiSettingsModified)
                    {
                        if (_NetworkWiFiSetting != null)
                        {
                            // Save WiFi network
                            await _DataService.SetDeviceWiFiNetworkSettingsAsync(_NetworkWiFiSetting!);
                            _NetworkWiFiSettingOriginal = _NetworkWiFiSetting!.Clone(); // Update settings 
                        }
                    }

                    if (WiFiConnectionModified)
                    {
                        if (_WiFiSetting != null)
                        {
                            // Save WiFi connection
                            await _DataService.SetDeviceWiFiSettingsAsync(_WiFiSetting!);
                            _WiFiSettingOriginal = _WiFiSetting!.Clone(); // Update settings 
                        }
                    }
                }

                // Web Server
                if (WebServerSettingsModified)
                {
                    // Save Web Server settings
                    await _DataService.SetWebServerSettingsAsync(_WebServerSetting!);
                    _WebServerSettingOriginal = _WebServerSetting!.Clone(); // Update settings   
                }

                // Mark that we need reset for setting to take effect
                RebootRequired = true;

                // Update UI Buttons
                SaveCommand.NotifyCanExecuteChanged();
                // Modified is now false for every group that was written. When all modified groups
                // were written, these calls disable Save and Undo.
                UndoCommand.NotifyCanExecuteChanged();

                // The busy panel is hidden on both the success path and the catch path.
                _DialogService.HideBusy();
            }
            catch (Exception ex)
            {
                _DialogService.HideBusy();
                // Shows the exception message to the user. Groups that were written before the
                // failure are not rolled back.
                _DialogService.ShowError("Saving network settings", ex.Message);
            }
        }, () => Modified));

        /// <summary>
        /// Validates all fields and values of the Ethernet network settings
        /// </summary>
        /// <returns>True on successful validation</returns>
        private bool ValidateNetworkEthernetSettings()
        {
            // Every Ethernet address is parsed even when the IP type is Dynamic. The first failing
            // field shows its message and makes the method return false.
            var caption = "Ethernet Settings Validation Error";

            if (!IsIpValid(EthernetIp))
            {
                _DialogService.ShowError(caption, "Ethernet IP has invalid format.");
                return false;
            }

            if (!IsIpValid(EthernetSubnetMask))
            {
                _DialogService.ShowError(caption, "Ethernet Subnet Mask has invalid format.");
                return false;
            }

            if (!IsIpValid(EthernetGateway))
            {
                _DialogService.ShowError(caption, "Ethernet Gateway has invalid format.");
                return false;
            }

            if (!IsIpValid(Dns1))
            {
                _DialogService.ShowError(caption, "Primary DNS has invalid format");
                return false;
            }

            // The secondary DNS is required only on ZKTechnologyNew terminals. On other generations it is
            // not checked.
            if (DeviceGeneration == ZKDeviceGeneration.ZKTechnologyNew && !IsIpValid(Dns2))
            {
                _DialogService.ShowError(caption, "Secondary DNS has invalid format.");
                return false;
            }

            return true;
        }

        private bool ValidateNetworkWiFiSettings()
        {
            // Without Wi-Fi installed, the Wi-Fi network group passes with no checks.
            if (!WiFiInstalled)
            {
                return true;
            }

            var caption = "WiFi Settings Validation Error";

            if (!IsIpValid(WiFiIp))
            {
                _DialogService.ShowError(caption, "WiFi IP has invalid format.");
                return false;
            }

            if (!IsIpValid(WiFiSubnetMask))
            {
                _DialogService.ShowError(caption, "WiFi Subnet Mask has invalid format.");
                return false;
            }

            if (!IsIpValid(WiFiGateway))
            {
                _DialogService.ShowError(caption, "WiFi Gateway has invalid format.");
                return false;
            }

            // Dns1 is the shared value, so it is checked here again under the Wi-Fi caption. If it
            // is invalid, the Ethernet check, which runs first, reports it before this one is
            // reached.
            if (!IsIpValid(Dns1))
            {
                _DialogService.ShowError(caption, "Primary DNS has invalid format");
                return false;
            }

            // WiFiInstalled is already true at this point, so this reduces to the same generation
            // test used for the Ethernet secondary DNS.
            if (ShowDns2WiFi && !IsIpValid(Dns2))
            {
                _DialogService.ShowError(caption, "Secondary DNS has invalid format.");
                return false;
            }

            return true;
        }

        private bool ValidateWebServerSettings()
        {
            var caption = "Web Server Settings Validation Error";

            // Only the IP field is parsed, and only in Ip mode. The URL, ports and proxy values
            // are not checked.
            if (IsIpMode && !IsIpValid(_WebServerSetting!.ServerIp))
            {
                _DialogService.ShowError(caption, "Web Server IP has invalid format.");
                return false;
            }

            return true;
        }

        private bool ValidateWiFiSettings()
        {
            return true;
        }

        private bool IsIpValid(string? ip)
        {
            if (IPAddress.TryParse(ip, out _))
            {
                return true;
            }

            return false;
        }
    }
}
