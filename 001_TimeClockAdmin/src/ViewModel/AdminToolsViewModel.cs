/*
 * Lets an administrator change terminal settings: the card reader type, the palm, fingerprint and
 * face readers, named device options, and file and firmware uploads. LoadDeviceInfo fills the
 * bound properties from a device snapshot and records the card reader type as a baseline. The
 * SetCardReaderType command is enabled only while the selection differs from that baseline. Most
 * commands follow one pattern: show a busy indicator, call the device data service, then hide it,
 * or on an exception hide it and show an error dialog. The folders used for uploads are remembered
 * in application settings between runs.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.IO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Properties;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// View model for the device admin screen: reads and writes device options, transfers files and
    /// firmware, sets the card reader type and switches the biometric readers on or off.
    /// </summary>
    public class AdminToolsViewModel : TimeClockAdminViewModelBase
    {
        private readonly INavigationService _NavigationService;
        /// <summary>
        /// The card reader type last known to be on the device, set from device info and after each
        /// successful set. Example: the device reports A and the user picks B; B differs from A, so
        /// the set command is enabled. Once the set succeeds the baseline becomes B and the command
        /// disables.
        /// </summary>
        private CardReaderType _CardReaderTypeOriginal;

        private CardReaderType _CardReaderType;
        private bool _PalmEnabled;
        private bool _FingerprintEnabled;
        private bool _FaceEnabled;

        private string _FileName;
        private string _OptionName;
        private string _OptionValue;

        private RelayCommand _DownloadFileCommandAsync;
        private RelayCommand _UploadFileCommand;
        private RelayCommand _UploadFirmwareCommand;
        private RelayCommand _GetOptionCommandAsync;
        private RelayCommand _SetOptionCommandAsync;
        private RelayCommand _SetCardReaderType;
        private RelayCommand _EnableDisablePalmReader;
        private RelayCommand _EnableDisableFingerprintReader;
        private RelayCommand _EnableDisableFaceReader;

        public AdminToolsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService) : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;
        }

        #region ViewModel Messaging
        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            IsLoaded = true;
            // Order matters. The property setter re-queries the set command while the baseline
            // still holds its previous value. So the baseline is synced on the next line, and the
            // command is re-queried again afterwards to pick up the now equal values.
            CardReaderType = info.CardReaderType;
            _CardReaderTypeOriginal = _CardReaderType;
            PalmEnabled = info.PalmEnabled;
            FingerprintEnabled = info.FingerprintEnabled;
            FaceEnabled = info.FaceEnabled;
            
            // Both commands are re-queried after the snapshot is applied, so their enabled state
            // reflects the newly loaded values.
            RebootCommand.NotifyCanExecuteChanged();
            SetCardReaderType.NotifyCanExecuteChanged();
        }
        #endregion ViewModel Messaging

        #region Properties
        public CardReaderType CardReaderType
        {
            get { return _CardReaderType; }
            set
            {
                // Returning early on an equal value skips both the property-changed event and the
                // command re-query.
                if (_CardReaderType == value)
                    return;

                _CardReaderType = value;
                OnPropertyChanged("CardReaderType");
                // The set command's predicate compares this value with the baseline, so it must be
                // re-queried on every change.
                SetCardReaderType.NotifyCanExecuteChanged();
            }
        }

        public bool PalmEnabled
        {
            get { return _PalmEnabled; }
            set { SetProperty(ref _PalmEnabled, value); }
        }

        public bool FingerprintEnabled
        {
            get { return _FingerprintEnabled; }
            set { SetProperty(ref _FingerprintEnabled, value); }
        }

        public bool FaceEnabled
        {
            get { return _FaceEnabled; }
            set { SetProperty(ref _FaceEnabled, value); }
        }

        public string FileName
        {
            get { return _FileName; }
            set => SetProperty(ref _FileName, value);
        }

        public string OptionName
        {
            get { return _OptionName; }
            set
            {
                // Both option commands read OptionName and OptionValue in their predicates, so
                // each setter re-queries both, even when SetProperty found no change.
                SetProperty(ref _OptionName, value);
                GetOptionCommandAsync.NotifyCanExecuteChanged();
                SetOptionCommandAsync.NotifyCanExecuteChanged();
            }
        }

        public string OptionValue
        {
            get { return _OptionValue; }
            set
            {
                SetProperty(ref _OptionValue, value);
                GetOptionCommandAsync.NotifyCanExecuteChanged();
                SetOptionCommandAsync.NotifyCanExecuteChanged();
            }
        }
        #endregion Properties

        #region Command Methods

        public RelayCommand DownloadFileCommandAsync
        {
            get
            {
                return _DownloadFileCommandAsync
                    ?? (_DownloadFileCommandAsync = new RelayCommand(() =>
                    {
                        try
                        {
                            var selectedFolder = _DialogService.ShowSaveFolderDialog();
                            // An empty string from the folder dialog is treated as no selection
                            // and aborts before the busy indicator appears.
                            if (selectedFolder == "")
                                return;

                            _DialogService.ShowBusy();

                            // A backslash is appended, so the service receives a folder path
                            // ending in a separator; for example, C:\Logs becomes C:\Logs\.
                            _DataService.DownloadFile(FileName, selectedFolder + Path.DirectorySeparatorChar);

                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.ShowError("Device Connection Error", "Unable to download file" + ex.Message);
                            _DialogService.HideBusy();
                        }
                    }));
            }
        }

        public RelayCommand UploadFileCommand
        {
            get
            {
                return _UploadFileCommand
                    ?? (_UploadFileCommand = new RelayCommand(async () =>
                    {
                        string fn;
                        // If a folder is saved in settings, the open dialog starts in the folder
                        // of the last uploaded file; otherwise the overload without a start folder
                        // is used.
                        if (string.IsNullOrEmpty(Settings.Default.LastUploadFilePath))
                            fn = _DialogService.ShowOpenFileDialog("");
                        else
                            fn = _DialogService.ShowOpenFileDialog("", Settings.Default.LastUploadFilePath);

                        // An empty string means no file was picked; returning here also leaves the
                        // saved folder unchanged.
                        if (fn == "")
                            return;

                        _DialogService.ShowBusy("Uploading file...");

                        try
                        {
                            await _DataService.UploadFile(fn);
                            _DialogService.HideBusy();

                            // Only a file name ending in mtdblock.tgz leads to the reboot prompt,
                            // and only after the awaited upload has completed without an
                            // exception.
                            if (fn.EndsWith("mtdblock.tgz"))
                            {
                                if (_DialogService.ShowConfirmation("Reboot", "Device needs to be rebooted. Do you want to reboot it now?"))
                                {
                                    // Declining the prompt leaves the device running with the
                                    // uploaded file, and the user is not asked again.
                                    _DialogService.ShowBusy("Rebooting ...");
                                    await _DataService.Reboot();
                                    _DialogService.HideBusy();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Error", ex.Message);
                        }

                        // This runs after the try/catch, so the folder is remembered even when the
                        // upload failed. Path.GetDirectoryName turns C:\Files\a.tgz into C:\Files.
                        Settings.Default.LastUploadFilePath = Path.GetDirectoryName(fn);
                        Settings.Default.Save();
                    },
                    () => { return true; }));
            }
        }

        public RelayCommand UploadFirmwareCommand
        {
            get
            {
                return _UploadFirmwareCommand
                    ?? (_UploadFirmwareCommand = new RelayCommand(() =>
                    {
                        string fn;
                        // Uses the same remembered-folder scheme as file upload, but with its own
                        // setting and a .cfg filter.
                        if (string.IsNullOrEmpty(Settings.Default.LastFirmwarePath))
                            fn = _DialogService.ShowOpenFileDialog("Config Files(*.cfg) | *.cfg");
                        else
                            fn = _DialogService.ShowOpenFileDialog("Config Files(*.cfg) | *.cfg", Settings.Default.LastFirmwarePath);

                        if (fn == "")
                            return;

                        try
                        {
                            // No busy indicator is shown here, and exceptions thrown by this call
                            // are reported with their raw message.
                            _DataService.UploadFirmware(fn);
                        }
                        catch (Exception ex)
                        {
                            _DialogService.ShowError("Error", ex.Message);
                        }

                        Settings.Default.LastFirmwarePath = Path.GetDirectoryName(fn);
                        Settings.Default.Save();
                    },
                    () => { return true; }));
            }
        }

        public RelayCommand GetOptionCommandAsync
        {
            get
            {
                return _GetOptionCommandAsync
                    ?? (_GetOptionCommandAsync = new RelayCommand(async () =>
                    {
                        _DialogService.ShowBusy("Retrieving option " + OptionName + " ...");
                        try
                        {
                            // Assigning through the property re-queries both option commands, so a
                            // returned value can enable the set command at once.
                            OptionValue = await _DataService.GetOptionAsync(OptionName);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Device Error", "Error retrieving option " + OptionName + ". " + ex.Message);
                        }
                    },
                    () => { return !string.IsNullOrWhiteSpace(OptionName); }));
            }
        }

        public RelayCommand SetOptionCommandAsync
        {
            get
            {
                return _SetOptionCommandAsync
                    ?? (_SetOptionCommandAsync = new RelayCommand(async () =>
                    {
                        _DialogService.ShowBusy("Setting option " + OptionName + " ...");
                        try
                        {
                            // Sends OptionValue as typed. The predicate allows an empty string but
                            // not null, so an option can be set to an empty value.
                            await _DataService.SetOptionAsync(OptionName, OptionValue);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Device Error", "Error setting option " + OptionName + ". " + ex.Message);
                        }
                    },
                    () => { return (!string.IsNullOrWhiteSpace(OptionName) && OptionValue != null); }));
            }
        }

        public RelayCommand SetCardReaderType
        {
            get
            {
                return _SetCardReaderType
                    ?? (_SetCardReaderType = new RelayCommand(async () =>
                    {
                        _DialogService.ShowBusy("Setting Card Reader type ...");
                        try
                        {
                            await _DataService.SetCardReaderType(CardReaderType);
                            // The baseline moves only after the device call completes, and the
                            // re-query then disables the command until the selection changes
                            // again. On failure the baseline stays as it was and the command
                            // remains enabled.
                            _CardReaderTypeOriginal = CardReaderType;
                            SetCardReaderType.NotifyCanExecuteChanged();
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Device Error", "Error setting Card Reader type. " + ex.Message);
                        }
                    },
                    () => { return _CardReaderType != _CardReaderTypeOriginal; }));
            }
        }

        public RelayCommand EnableDisablePalmReader
        {
            get
            {
                return _EnableDisablePalmReader
                    ?? (_EnableDisablePalmReader = new RelayCommand(async () =>
                    {
                        try
                        {
                            _DialogService.ShowBusy("Saving Changes ...");
                            // Sends the current PalmEnabled value. This command never changes the
                            // property, whether the call succeeds or fails.
                            await _DataService.SetPalmReaderEnabled(PalmEnabled);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                        }
                    },
                    () => { return true; }));
            }
        }

        public RelayCommand EnableDisableFingerprintReader
        {
            get
            {
                return _EnableDisableFingerprintReader
                    ?? (_EnableDisableFingerprintReader = new RelayCommand(async () =>
                    {
                        try
                        {
                            _DialogService.ShowBusy("Saving Changes ...");
                            // Follows the same pattern as the palm reader command, using
                            // FingerprintEnabled.
                            await _DataService.SetFingerprintReaderEnabled(FingerprintEnabled);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                        }
                    },
                    () => { return true; }));
            }
        }

        public RelayCommand EnableDisableFaceReader
        {
            get
            {
                return _EnableDisableFaceReader
                    ?? (_EnableDisableFaceReader = new RelayCommand(async () =>
                    {
                        try
                        {
                            _DialogService.ShowBusy("Saving Changes ...");
                            // Follows the same pattern as the palm reader command, using
                            // FaceEnabled.
                            await _DataService.SetFaceReaderEnabled(FaceEnabled);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                        }
                    },
                    () => { return true; }));
            }
        }
        #endregion Command Methods
    }
}
