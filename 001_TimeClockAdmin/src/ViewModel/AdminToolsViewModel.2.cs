/*
 * Backs the admin tools screen for a connected time clock: file download and upload, firmware
 * upload, reading and writing named device options, the card reader type, and on/off switches for
 * the palm, fingerprint and face readers. LoadDeviceInfo fills the properties from a
 * DeviceInfoModel and records the loaded card reader type, which the set-type command compares
 * against. Each command is created on first access and wraps one device data service call between
 * ShowBusy and HideBusy. Each command reports failures through the dialog service rather than
 * letting them escape. Property setters refresh the can-execute state of the commands whose
 * conditions read them.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using NLog;

namespace TimeClockAdmin.ViewModel
{
    public class AdminToolsViewModel : TimeClockAdminViewModelBase
    {
        private readonly INavigationService _NavigationService;

        private RelayCommand _DownloadFileCommandAsync;
        private RelayCommand _UploadFileCommand;
        private RelayCommand _UploadFirmwareCommand;
        private RelayCommand _GetOptionCommandAsync;
        private RelayCommand _SetOptionCommandAsync;

        /// <summary>
        /// Card reader type last loaded from the device or last written to it. SetCardReaderType is
        /// enabled only while CardReaderType differs from this value.
        /// </summary>
        private CardReaderType _CardReaderTypeOriginal;
        private CardReaderType _CardReaderType;
        private bool _PalmEnabled;
        private bool _FingerprintEnabled;
        private bool _FaceEnabled;
        private string _FileName;
        private string _OptionName;
        private string _OptionValue;

        public AdminToolsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService) : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;
        }

        /// <summary>
        /// The values go through the property setters so bindings are notified, and only then is
        /// the loaded type copied into _CardReaderTypeOriginal. With both values equal,
        /// SetCardReaderType starts disabled. Example: the device reports type A and the user picks
        /// B, so the command enables; after a successful write the original becomes B and the
        /// command disables again.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            IsLoaded = true;
            CardReaderType = info.CardReaderType;
            _CardReaderTypeOriginal = _CardReaderType;
            PalmEnabled = info.PalmEnabled;
            FingerprintEnabled = info.FingerprintEnabled;
            FaceEnabled = info.FaceEnabled;

            RebootCommand.NotifyCanExecuteChanged();
            SetCardReaderType.NotifyCanExecuteChanged();
        }

        public CardReaderType CardReaderType
        {
            get => _CardReaderType;
            set
            {
                // Returning on an equal value skips both the change notification and the
                // can-execute refresh.
                if (_CardReaderType == value)
                    return;
                _CardReaderType = value;
                OnPropertyChanged();
                SetCardReaderType.NotifyCanExecuteChanged();
            }
        }

        public bool PalmEnabled
        {
            get => _PalmEnabled;
            set => SetProperty(ref _PalmEnabled, value);
        }

        public bool FingerprintEnabled
        {
            get => _FingerprintEnabled;
            set => SetProperty(ref _FingerprintEnabled, value);
        }

        public bool FaceEnabled
        {
            get => _FaceEnabled;
            set => SetProperty(ref _FaceEnabled, value);
        }

        public string FileName
        {
            get => _FileName;
            set => SetProperty(ref _FileName, value);
        }

        public string OptionName
        {
            get => _OptionName;
            set
            {
                // Both option commands are refreshed on every assignment, even when SetProperty
                // finds the value unchanged. GetOption needs a non-blank name, and SetOption also
                // needs a non-null value.
                SetProperty(ref _OptionName, value);
                GetOptionCommandAsync.NotifyCanExecuteChanged();
                SetOptionCommandAsync.NotifyCanExecuteChanged();
            }
        }

        public string OptionValue
        {
            get => _OptionValue;
            // GetOptionCommandAsync also assigns this property with the device's answer, which
            // runs this setter and refreshes both commands again.
            set
            {
                SetProperty(ref _OptionValue, value);
                GetOptionCommandAsync.NotifyCanExecuteChanged();
                SetOptionCommandAsync.NotifyCanExecuteChanged();
            }
        }

        public RelayCommand DownloadFileCommandAsync
        {
            get
            {
                // Asks for a folder first, and an empty path from the dialog ends the command
                // before the busy indicator appears. The download runs synchronously, with
                // FileName as the device-side name and the chosen folder plus a trailing backslash
                // as the target.
                return _DownloadFileCommandAsync ??= new RelayCommand(() =>
                {
                    try
                    {
                        string savePath = _DialogService.ShowSaveFolderDialog();
                        if (savePath == "")
                            return;

                        _DialogService.ShowBusy();
                        _DataService.DownloadFile(FileName, savePath + "\\");
                        _DialogService.HideBusy();
                    }
                    catch (Exception e)
                    {
                        _DialogService.ShowError("Device Connection Error", "Unable to download file" + e.Message);
                        _DialogService.HideBusy();
                    }
                });
            }
        }

        /// <summary>
        /// The lambda is async, so RelayCommand takes it as an async void action. Execute returns
        /// at the first await, and only the try block inside handles upload and reboot failures.
        /// </summary>
        public RelayCommand UploadFileCommand => _UploadFileCommand ??= new RelayCommand(async () =>
                                                                {
                                                                    string fn = _DialogService.ShowOpenFileDialog();
                                                                    if (fn == "")
                                                                        return;

                                                                    _DialogService.ShowBusy("Uploading file...");
                                                                    try
                                                                    {
                                                                        await _DataService.UploadFile(fn);
                                                                        _DialogService.HideBusy();
                                                                        // Only a file whose name ends with mtdblock.tgz
                                                                        // leads to the reboot question, and other files
                                                                        // never prompt. If the user declines, the uploaded
                                                                        // file is kept and no reboot is requested.
                                                                        if (fn.EndsWith("mtdblock.tgz"))
                                                                        {
                                                                            if (_DialogService.ShowConfirmation("Reboot","Device needs to be rebooted. Do you want to reboot it now?"))
                                                                            {
                                                                                _DialogService.ShowBusy("Rebooting ...");
                                                                                await _DataService.Reboot();
                                                                                _DialogService.HideBusy();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception e)
                                                                    {
                                                                        _DialogService.HideBusy();
                                                                        _DialogService.ShowError("Error", e.Message);
                                                                    }
                                                                }, () => { return true; });

        /// <summary>
        /// Opens the dialog filtered to .cfg files, and an empty result starts no upload. This
        /// command shows no busy indicator.
        /// </summary>
        public RelayCommand UploadFirmwareCommand => _UploadFirmwareCommand ??= new RelayCommand(() =>
        {
            string fileName = _DialogService.ShowOpenFileDialog("Config Files(*.cfg) | *.cfg");
            if (fileName == "") return;

            try
            {
                // UploadFirmware runs synchronously, so the try block catches its failures.
                _DataService.UploadFirmware(fileName);
            }
            catch (Exception e)
            {
                _DialogService.ShowError("Error", e.Message);
            }
        }, () => { return true; });

        /// <summary>
        /// Enabled only for a non-blank OptionName. On success the device's value replaces
        /// OptionValue. On failure OptionValue keeps its previous content and the error message
        /// names the option.
        /// </summary>
        public RelayCommand GetOptionCommandAsync => _GetOptionCommandAsync ??= new RelayCommand(async () =>
        {
            _DialogService.ShowBusy("Retrieving option " + OptionName + " ...");
            try
            {
                OptionValue = await _DataService.GetOptionAsync(OptionName);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Device Error", "Error retrieving option " + OptionName + ". " + e.Message);
            }
        }, () => { return !String.IsNullOrWhiteSpace(OptionName);});

        /// <summary>
        /// Enabled when OptionName is non-blank and OptionValue is not null, so an empty string can
        /// still be written.
        /// </summary>
        public RelayCommand SetOptionCommandAsync => _SetOptionCommandAsync ??= new RelayCommand(async () =>
        {
            _DialogService.ShowBusy("Setting option " + OptionName + " ...");
            try
            {
                await _DataService.SetOptionAsync(OptionName,OptionValue);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Device Error", "Error setting option " + OptionName + ". " + e.Message);
            }
        }, () => { return !String.IsNullOrWhiteSpace(OptionName) && OptionValue != null;});

        /// <summary>
        /// The original type is updated only after the device call succeeds, so a failed write
        /// leaves the command enabled for another attempt. The explicit refresh afterwards disables
        /// the button because both values now match.
        /// </summary>
        public RelayCommand SetCardReaderType => _SetCardReaderType ??= new RelayCommand(async () =>
        {
            _DialogService.ShowBusy("Setting Card Reader type ...");
            try
            {
                await _DataService.SetCardReaderType(CardReaderType);
                _CardReaderTypeOriginal = CardReaderType;
                SetCardReaderType.NotifyCanExecuteChanged();
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Device Error", "Error setting Card Reader type. " + e.Message);
            }
        }, () =>  _CardReaderType != _CardReaderTypeOriginal);

        /// <summary>
        /// Sends the current PalmEnabled value, as the binding has already set it. The command is
        /// always enabled and does not compare against the loaded value.
        /// </summary>
        public RelayCommand EnableDisablePalmReader => _EnableDisablePalmReader ??= new RelayCommand(async () =>
        {
            try
            {
                _DialogService.ShowBusy("Saving Changes ...");
                await _DataService.SetPalmReaderEnabled(PalmEnabled);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Error","Error occurred while saving changes. " + e.Message);
            }
        }, () => true);

        /// <summary>
        /// Follows the palm command, sending FingerprintEnabled.
        /// </summary>
        public RelayCommand EnableDisableFingerprintReader => _EnableDisableFingerprintReader ??= new RelayCommand(async () =>
        {
            try
            {
                _DialogService.ShowBusy("Saving Changes ...");
                await _DataService.SetFingerprintReaderEnabled(FingerprintEnabled);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Error","Error occurred while saving changes. " + e.Message);
            }
        }, () => true);

        /// <summary>
        /// Follows the palm command, sending FaceEnabled.
        /// </summary>
        public RelayCommand EnableDisableFaceReader => _EnableDisableFaceReader ??= new RelayCommand(async () =>
        {
            try
            {
                _DialogService.ShowBusy("Saving Changes ...");
                await _DataService.SetFaceReaderEnabled(FaceEnabled);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Error", "Error occurred while saving changes. " + e.Message);
            }
        }, () => true);

        /// <summary>
        /// Backing fields for the lazily created commands above. Each ??= getter builds its command
        /// once and returns that same instance on later reads, so handlers attached to
        /// CanExecuteChanged stay attached.
        /// </summary>
        private RelayCommand _SetCardReaderType;
        private RelayCommand _EnableDisablePalmReader;
        private RelayCommand _EnableDisableFingerprintReader;
        private RelayCommand _EnableDisableFaceReader;
    }
}
