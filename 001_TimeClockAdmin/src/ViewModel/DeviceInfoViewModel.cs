/*
 * Holds the details of a connected terminal for display and offers a command to re-enable it.
 * LoadDeviceInfo, an override of the base class, marks the view model loaded and copies each value
 * from a DeviceInfoModel into bindable properties. Each property raises a change notification only
 * when its value actually differs. Count and capacity pairs are also exposed as combined "total /
 * maximum" strings that stay empty until loading, and each algorithm version is shown only when
 * the matching reader is present. The enable command stays disabled until loading and is
 * re-queried at the end of LoadDeviceInfo.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using NLog;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using System.ComponentModel.DataAnnotations;

namespace TimeClockAdmin.ViewModel
{
    public class DeviceInfoViewModel : TimeClockAdminViewModelBase
    {
        /// <summary>
        /// Only the serial number starts as an empty string; the other text fields stay null until
        /// LoadDeviceInfo fills them.
        /// </summary>
        private string _SerialNumber = "";
        private string _DeviceName;
        private string _FirmwareVersion;
        private string _PlatformVersion;
        private string _SDKVersion;
        private string _BaudRate;
        private int? _TotalUsers;
        private int? _MaximumUsers;
        private int? _TotalFingerprints;
        private int? _MaximumFingerprints;
        private int? _TotalFaces;
        private int? _MaximumFaces;
        private int? _TotalLogs;
        private int? _MaximumLogs;
        private int? _TotalSuperLogs;
        private bool _HasFPReader;
        private bool _HasCardReader;
        private bool _HasFaceReader;
        private bool _HasPalmReader;
        private string _FaceAlgVersion;
        private string _PalmAlgVersion;
        private string _FingerprintAlgVersion;
        /// <summary>
        /// Cached so that every binding, and the NotifyCanExecuteChanged call in LoadDeviceInfo,
        /// all use the same command instance.
        /// </summary>
        private RelayCommand _EnableCommand;

        public DeviceInfoViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
        {
        }

        public string SerialNumber
        {
            get => _SerialNumber;
            set => SetProperty(ref _SerialNumber, value);
        }

        public string DeviceName
        {
            get => _DeviceName;
            set => SetProperty(ref _DeviceName, value);
        }

        public string FirmwareVersion
        {
            get => _FirmwareVersion;
            set => SetProperty(ref _FirmwareVersion, value);
        }

        public string PlatformVersion
        {
            get => _PlatformVersion;
            set
            {
                // The equality check matches what SetProperty does: assigning the same version
                // again raises no PropertyChanged.
                if (_PlatformVersion == value)
                {
                    return;
                }

                _PlatformVersion = value;
                OnPropertyChanged(nameof(PlatformVersion));
            }
        }

        public string SDKVersion
        {
            get => _SDKVersion;
            set
            {
                if (_SDKVersion == value)
                {
                    return;
                }

                _SDKVersion = value;
                OnPropertyChanged(nameof(SDKVersion));
            }
        }

        public string BaudRate
        {
            get => _BaudRate;
            set => SetProperty(ref _BaudRate, value);
        }

        public int? TotalUsers
        {
            get => _TotalUsers;
            private set
            {
                if (_TotalUsers == value)
                {
                    return;
                }

                _TotalUsers = value;
                OnPropertyChanged(nameof(TotalUsers));
                // TotalMaxUsers has no field of its own, so each change to either part must raise
                // it explicitly, or bound views keep showing the old text.
                OnPropertyChanged(nameof(TotalMaxUsers));
            }
        }

        public int? MaximumUsers
        {
            get => _MaximumUsers;
            private set
            {
                if (_MaximumUsers == value)
                {
                    return;
                }

                _MaximumUsers = value;
                OnPropertyChanged(nameof(MaximumUsers));
                OnPropertyChanged(nameof(TotalMaxUsers));
            }
        }

        public string TotalMaxUsers
        {
            get
            {
                // Before LoadDeviceInfo runs, the counts are null, and returning empty avoids
                // showing a bare " / ". After loading, 120 users against 3000 gives "120 / 3000";
                // a null count still renders as an empty side, for example " / 3000".
                if (!IsLoaded) return "";
                return $"{TotalUsers} / {MaximumUsers}";
            }
        }

        public int? TotalFingerprints
        {
            get => _TotalFingerprints;
            private set
            {
                if (_TotalFingerprints == value)
                {
                    return;
                }

                _TotalFingerprints = value;
                OnPropertyChanged(nameof(TotalFingerprints));
                OnPropertyChanged(nameof(TotalMaxFingerprints));
            }
        }

        public int? MaximumFingerprints
        {
            get => _MaximumFingerprints;
            private set
            {
                if (_MaximumFingerprints == value)
                {
                    return;
                }

                _MaximumFingerprints = value;
                OnPropertyChanged(nameof(MaximumFingerprints));
                OnPropertyChanged(nameof(TotalMaxFingerprints));
            }
        }

        public string TotalMaxFingerprints
        {
            get
            {
                // Follows the same rule as TotalMaxUsers: empty until loaded, otherwise text such
                // as "850 / 5000".
                if (!IsLoaded) return "";
                return $"{TotalFingerprints} / {MaximumFingerprints}";
            }
        }

        public int? TotalFaces
        {
            get => _TotalFaces;
            private set
            {
                if (_TotalFaces == value)
                {
                    return;
                }

                _TotalFaces = value;
                OnPropertyChanged(nameof(TotalFaces));
                OnPropertyChanged(nameof(TotalMaxFaces));
            }
        }

        public int? MaximumFaces
        {
            get => _MaximumFaces;
            private set
            {
                if (_MaximumFaces == value)
                {
                    return;
                }

                _MaximumFaces = value;
                OnPropertyChanged(nameof(MaximumFaces));
                OnPropertyChanged(nameof(TotalMaxFaces));
            }
        }

        public string TotalMaxFaces
        {
            get
            {
                if (!IsLoaded) return "";
                return $"{TotalFaces} / {MaximumFaces}";
            }
        }

        public int? TotalLogs
        {
            get => _TotalLogs;
            set
            {
                if (_TotalLogs == value)
                {
                    return;
                }

                _TotalLogs = value;
                OnPropertyChanged(nameof(TotalLogs));
                // The attendance log count and capacity feed TotalAttLogs; its name does not
                // follow the TotalMax pattern of the other pairs.
                OnPropertyChanged(nameof(TotalAttLogs));
            }
        }

        public int? MaximumLogs
        {
            get => _MaximumLogs;
            set
            {
                if (_MaximumLogs == value)
                {
                    return;
                }

                _MaximumLogs = value;
                OnPropertyChanged(nameof(MaximumLogs));
                OnPropertyChanged(nameof(TotalAttLogs));
            }
        }

        public string TotalAttLogs
        {
            get
            {
                if (!IsLoaded) return "";
                return $"{TotalLogs} / {MaximumLogs}";
            }
        }

        /// <summary>
        /// This count has no capacity paired with it, so no combined string is notified here.
        /// </summary>
        public int? TotalSuperLogs
        {
            get => _TotalSuperLogs;
            set
            {
                if (_TotalSuperLogs == value)
                {
                    return;
                }

                _TotalSuperLogs = value;
                OnPropertyChanged(nameof(TotalSuperLogs));
            }
        }

        public bool HasFPReader
        {
            get => _HasFPReader;
            set => SetProperty(ref _HasFPReader, value);
        }

        public bool HasCardReader
        {
            get => _HasCardReader;
            set => SetProperty(ref _HasCardReader, value);
        }

        public bool HasFaceReader
        {
            get => _HasFaceReader;
            set => SetProperty(ref _HasFaceReader, value);
        }

        public bool HasPalmReader
        {
            get => _HasPalmReader;
            set
            {
                if (_HasPalmReader == value)
                {
                    return;
                }

                _HasPalmReader = value;
                OnPropertyChanged(nameof(HasPalmReader));
            }
        }

        public string FaceAlgVersion
        {
            get
            {
                // Hidden when there is no face reader: with HasFaceReader true and "7.0" stored
                // the result is "v7.0", and with it false the result is "" whatever is stored.
                // Changing HasFaceReader raises no change for this property, so views refresh it
                // only when its own setter runs.
                if (!HasFaceReader) return "";
                return "v" + _FaceAlgVersion;
            }
            set
            {
                // There is no equality check here, so every assignment raises PropertyChanged,
                // even when the value is unchanged.
                _FaceAlgVersion = value;
                OnPropertyChanged(nameof(FaceAlgVersion));
            }
        }

        public string PalmAlgVersion
        {
            get
            {
                if (!HasPalmReader) return "";
                return "v" + _PalmAlgVersion;
            }
            set
            {
                _PalmAlgVersion = value;
                OnPropertyChanged(nameof(PalmAlgVersion));
            }
        }

        public string FingerprintAlgVersion
        {
            get
            {
                if (!HasFPReader) return "";
                return "v" + _FingerprintAlgVersion;
            }
            set
            {
                _FingerprintAlgVersion = value;
                OnPropertyChanged(nameof(FingerprintAlgVersion));
            }
        }

        public RelayCommand EnableCommand
        {
            get
            {
                // The command is created on first access and then reused; the second lambda lets
                // it execute only once the device info has been loaded.
                return _EnableCommand ??= new RelayCommand(async () =>
                {
                    try
                    {
                        // EnableDevice is awaited, so the busy indicator stays up until it
                        // returns or throws.
                        _DialogService.ShowBusy("Enabling ...");
                        await _DataService.EnableDevice();
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        // The indicator is also hidden on the failure path, before the error
                        // dialog appears, so it never outlives the call; the exception message is
                        // appended to the text shown to the user.
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while enabling device. " + ex.Message);
                    }
                }, () => IsLoaded);
            }
        }

        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            // Set first so that the combined total/maximum strings, which bindings read again on
            // each notification raised by the setters below, return their values instead of empty.
            IsLoaded = true;

            SerialNumber = info.SerialNumber;
            DeviceName = info.DeviceName;
            FirmwareVersion = info.FirmwareVersion;
            PlatformVersion = info.PlatformVersion;
            SDKVersion = info.SDKVersion;
            BaudRate = info.BaudRate;
            // For each pair the maximum is assigned before the total; both assignments notify the
            // combined string, so its text reflects both values once the pair is done.
            MaximumUsers = info.MaximumUsers;
            TotalUsers = info.TotalUsers;
            MaximumFingerprints = info.MaximumFingerprints;
            TotalFingerprints = info.TotalFingerprints;
            MaximumFaces = info.MaximumFaces;
            TotalFaces = info.TotalFaces;
            MaximumLogs = info.MaximumLogs;
            TotalLogs = info.TotalLogs;
            TotalSuperLogs = info.TotalSuperLogs;
            // The reader flags must be assigned before the algorithm versions: the version getters
            // read these flags, and only the version setters raise the notification that makes
            // views read them again.
            HasFPReader = info.HasFingerprintReader;
            HasCardReader = info.HasCardReader;
            HasFaceReader = info.HasFaceReader;
            HasPalmReader = info.HasPalmReader;
            FaceAlgVersion = info.FaceAlgVersion;
            PalmAlgVersion = info.PalmAlgVersion;
            FingerprintAlgVersion = info.FingerprintAlgVersion;

            // EnableCommand can execute only when IsLoaded is true; asking both commands to
            // re-query lets bound buttons pick up the loaded state.
            RebootCommand.NotifyCanExecuteChanged();
            EnableCommand.NotifyCanExecuteChanged();
        }
    }
}
