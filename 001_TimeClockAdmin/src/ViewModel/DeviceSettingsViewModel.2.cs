/*
 * Edits a device's settings. LoadDeviceInfo copies each value from a DeviceInfoModel into a bound
 * property and into a matching ...Original field. Each save command is enabled only while IsLoaded
 * is true and the bound value differs from its original. A save calls _DataService behind a busy
 * indicator from _DialogService: on success the original takes the current value, and on failure
 * an error dialog appears, the original stays unchanged and the command remains enabled for a
 * retry. The six function keys have no originals; they are edited in place on FKey objects and
 * written together by SetFKeysCommand after a uniqueness check on their punch-state codes.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// View model for the settings screen. The constructor fills the pick lists, and every other
    /// value keeps its default until LoadDeviceInfo runs.
    /// </summary>
    public class DeviceSettingsViewModel : TimeClockAdminViewModelBase
    {
        #region "Private Vars"
        /// <summary>
        /// Each setting has a current field bound to the UI and an ...Original field holding the
        /// last loaded or saved value. The matching save command is enabled while the two differ.
        /// </summary>
        private int? _VolumeOriginal;
        private int? _Volume;
        private int? _MinTimeBetweenRegistrationsOriginal;
        private int? _MinTimeBetweenRegistrations;
        private long _MaxIdLengthOriginal;
        private long _MaxIdLength;
        private bool _MustInputUserIDOriginal;
        private bool _MustInputUserID;
        /// <summary>
        /// The power button has no original copy, so no change tracking applies to it.
        /// </summary>
        private bool _PowerButtonEnabled;
        private int? _FingerprintThreshold1to1Original;
        private int? _FingerprintThreshold1to1;
        private int? _FingerprintThreshold1toNOriginal;
        private int? _FingerprintThreshold1toN;
        /// <summary>
        /// Starts as true, so PalmSupported reads true until LoadDeviceInfo replaces it with the
        /// device's PalmEnabled value.
        /// </summary>
        private bool _PalmSupported = true;
        private int? _PalmThreshold1to1Original;
        private int? _PalmThreshold1to1;
        private int? _PalmThreshold1toNOriginal;
        private int? _PalmThreshold1toN;
        private List<ZKLanguage> _DeviceLanguages;
        private ZKLanguage _SelectedDeviceLanguageOriginal;
        private ZKLanguage _SelectedDeviceLanguage;
        /// <summary>
        /// Backing store for FKeyFunctions, despite the different name.
        /// </summary>
        private List<FKeyFunctionModel> _FKeyOptions;
        /// <summary>
        /// Each F-key field holds the FKey object from the last load. The F-key properties read and
        /// write its members directly, so edits exist only in these objects until SetFKeysCommand
        /// sends them.
        /// </summary>
        public FKey _F1Key;
        public FKey _F2Key;
        public FKey _F3Key;
        public FKey _F4Key;
        public FKey _F5Key;
        public FKey _F6Key;
        private List<PunchStateTypeModel> _PunchStates;
        /// <summary>
        /// Holds the ZKPunchStateMode value rather than the list entry, so it is set on load even
        /// when no entry in PunchStates matches the device mode.
        /// </summary>
        private ZKPunchStateMode _SelectedPunchStateValueOriginal;
        private PunchStateTypeModel _SelectedPunchState;
        private int? _PunchStateTimeoutOriginal;
        private int? _PunchStateTimeout;
        private bool _PunchStateRequiredOriginal;
        private bool _PunchStateRequired;
        #endregion

        /// <summary>
        /// Builds the fixed lists the combo boxes choose from, in display order. The services are
        /// passed to the base constructor, and the commands below use them as _DataService and
        /// _DialogService.
        /// </summary>
        public DeviceSettingsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
        {
            // Only these three languages are offered. A loaded language outside this list is still
            // stored in SelectedDeviceLanguage, but no list entry matches it.
            DeviceLanguages = new List<ZKLanguage>()
            {
                ZKLanguage.French,
                ZKLanguage.Portuguese,
                ZKLanguage.English
            };

            // LoadDeviceInfo finds the loaded mode in this list by Value, so a ZKPunchStateMode
            // not listed here cannot be selected. TimeoutExists and RequiredExists on the chosen
            // entry feed PunchStateTimeoutExists and PunchStateRequiredExists.
            PunchStates = new List<PunchStateTypeModel>
            {
                new PunchStateTypeModel("Off", ZKPunchStateMode.Off, false, false, false),
                new PunchStateTypeModel("Manual Mode", ZKPunchStateMode.Manual, true, true, false),
                new PunchStateTypeModel("Auto Mode", ZKPunchStateMode.Auto, false, true, false),
                new PunchStateTypeModel("Manual and Auto Mode", ZKPunchStateMode.ManualAndAuto, true, true, false),
                new PunchStateTypeModel("Manual Fixed Mode", ZKPunchStateMode.ManualFixedMode, false, true, false),
                new PunchStateTypeModel("Fixed Mode", ZKPunchStateMode.FixedMode, false, true, true),
            };

            // Only two functions are offered. A key whose function is neither of them has no
            // match, so its FKeyFunction getter returns null.
            FKeyFunctions = new List<FKeyFunctionModel>()
            {
                new FKeyFunctionModel("Disabled", ZKFKeyFunction.Disabled, false, false),
                new FKeyFunctionModel("Punch State Option", ZKFKeyFunction.StatusKey, true, true)
            };

        }

        /// <summary>
        /// Copies a freshly read DeviceInfoModel into the view model. For each setting the property
        /// is set first, and its setter re-queries the command while the original still holds the
        /// previous value. The original is then copied from the property and the command is queried
        /// again. After that second query, current and original are equal and the save button is
        /// disabled.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            // Set first, so the CanExecute checks that run inside the setters below already see a
            // loaded model.
            IsLoaded = true;

            _VolumeOriginal = info.Volume;
            Volume = info.Volume;
            _VolumeOriginal = Volume;
            SetVolumeCommand.NotifyCanExecuteChanged();

            MaxIdLength = info.MaxIdLength;
            _MaxIdLengthOriginal = MaxIdLength;
            SetMaxIdLengthCommand.NotifyCanExecuteChanged();

            MustInputUserID = info.MustInputUserID;
            _MustInputUserIDOriginal = MustInputUserID;
            SetMustInputUserIDCommand.NotifyCanExecuteChanged();

            // No original or command to refresh. EnableDisablePowerButton does not depend on this
            // value.
            PowerButtonEnabled = info.PowerButtonEnabled;

            SelectedDeviceLanguage = info.Language;
            _SelectedDeviceLanguageOriginal = SelectedDeviceLanguage;
            SetLanguageCommand.NotifyCanExecuteChanged();

            FingerprintThreshold1to1 = info.FingerprintThreshold1to1;
            _FingerprintThreshold1to1Original = FingerprintThreshold1to1;
            SetFingerprintThreshold1to1Command.NotifyCanExecuteChanged();
            FingerprintThreshold1toN = info.FingerprintThreshold1toN;
            _FingerprintThreshold1toNOriginal = FingerprintThreshold1toN;
            SetFingerprintThreshold1toNCommand.NotifyCanExecuteChanged();

            // Only the flag is refreshed. The palm thresholds below are loaded whatever its value
            // is.
            PalmSupported = info.PalmEnabled;
            PalmThreshold1to1 = info.PalmThreshold1to1;
            _PalmThreshold1to1Original = PalmThreshold1to1;
            SetPalmThreshold1to1Command.NotifyCanExecuteChanged();
            PalmThreshold1toN = info.PalmThreshold1toN;
            _PalmThreshold1toNOriginal = PalmThreshold1toN;
            SetPalmThreshold1toNCommand.NotifyCanExecuteChanged();

            MinTimeBetweenRegistrations = info.MinTimeBetweenRegistrations;
            _MinTimeBetweenRegistrationsOriginal = MinTimeBetweenRegistrations;
            SetMinTimeBetweenRegistrationsCommand.NotifyCanExecuteChanged();

            // Picks the list entry whose Value equals the device mode. A mode that is not in
            // PunchStates gives null.
            SelectedPunchState = PunchStates.FirstOrDefault(ps => ps.Value == info.PunchStateMode);
            // Taken from info rather than from SelectedPunchState, so a value is stored even when
            // no entry matched.
            _SelectedPunchStateValueOriginal = info.PunchStateMode;
            PunchStateTimeout = info.PunchStateTimeout;
            _PunchStateTimeoutOriginal = PunchStateTimeout;
            PunchStateRequired = info.PunchStateRequired;
            _PunchStateRequiredOriginal = _PunchStateRequired;
            SetPunchStateCommand.NotifyCanExecuteChanged();

            // The FKey object goes straight into the backing field, bypassing the property
            // setters. The four derived properties are therefore raised by hand so the UI reads
            // them again.
            _F1Key = info.F1Key;
            OnPropertyChanged(nameof(F1KeyFunction));
            OnPropertyChanged(nameof(F1KeyStatusKeySelected));
            OnPropertyChanged(nameof(F1KeyStateName));
            OnPropertyChanged(nameof(F1KeyStateCode));

            _F2Key = info.F2Key;
            OnPropertyChanged(nameof(F2KeyFunction));
            OnPropertyChanged(nameof(F2KeyStatusKeySelected));
            OnPropertyChanged(nameof(F2KeyStateName));
            OnPropertyChanged(nameof(F2KeyStateCode));

            _F3Key = info.F3Key;
            OnPropertyChanged(nameof(F3KeyFunction));
            OnPropertyChanged(nameof(F3KeyStatusKeySelected));
            OnPropertyChanged(nameof(F3KeyStateName));
            OnPropertyChanged(nameof(F3KeyStateCode));

            _F4Key = info.F4Key;
            OnPropertyChanged(nameof(F4KeyFunction));
            OnPropertyChanged(nameof(F4KeyStatusKeySelected));
            OnPropertyChanged(nameof(F4KeyStateName));
            OnPropertyChanged(nameof(F4KeyStateCode));

            _F5Key = info.F5Key;
            OnPropertyChanged(nameof(F5KeyFunction));
            OnPropertyChanged(nameof(F5KeyStatusKeySelected));
            OnPropertyChanged(nameof(F5KeyStateName));
            OnPropertyChanged(nameof(F5KeyStateCode));

            _F6Key = info.F6Key;
            OnPropertyChanged(nameof(F6KeyFunction));
            OnPropertyChanged(nameof(F6KeyStatusKeySelected));
            OnPropertyChanged(nameof(F6KeyStateName));
            OnPropertyChanged(nameof(F6KeyStateCode));

            // The F-keys have no originals, so this only re-evaluates the IsLoaded check.
            // RebootCommand is also re-queried now that loading has finished.
            SetFKeysCommand.NotifyCanExecuteChanged();
            RebootCommand.NotifyCanExecuteChanged();
        }


        #region Properties

        /// <summary>
        /// Nullable so an empty input box can bind to it. Null differs from a loaded number, so
        /// clearing the box also enables SetVolumeCommand.
        /// </summary>
        public int? Volume
        {
            get
            {
                return _Volume;
            }
            set
            {
                SetProperty(ref _Volume, value, nameof(Volume));
                // Re-queried on every set, because CanExecute compares this field with
                // _VolumeOriginal.
                SetVolumeCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// A null here is turned away by SetMinTimeBetweenRegistrationsCommand with an error dialog
        /// before anything is sent.
        /// </summary>
        public int? MinTimeBetweenRegistrations
        {
            get
            {
                return _MinTimeBetweenRegistrations;
            }
            set
            {
                SetProperty(ref _MinTimeBetweenRegistrations, value, nameof(MinTimeBetweenRegistrations));
                SetMinTimeBetweenRegistrationsCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// A long, compared with _MaxIdLengthOriginal by SetMaxIdLengthCommand's CanExecute.
        /// </summary>
        public long MaxIdLength
        {
            get
            {
                return _MaxIdLength;
            }
            set
            {
                SetProperty(ref _MaxIdLength, value, nameof(MaxIdLength));
                SetMaxIdLengthCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Change tracking works on the bool: toggling twice returns to the original and disables
        /// the command again.
        /// </summary>
        public bool MustInputUserID
        {
            get
            {
                return _MustInputUserID;
            }
            set
            {
                SetProperty(ref _MustInputUserID, value, nameof(MustInputUserID));
                SetMustInputUserIDCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Hand-written compare-and-notify instead of SetProperty. No command is re-queried,
        /// because EnableDisablePowerButton is always enabled and no original is tracked.
        /// </summary>
        public bool PowerButtonEnabled
        {
            get
            {
                return _PowerButtonEnabled;
            }
            set
            {
                if (_PowerButtonEnabled != value)
                {
                    _PowerButtonEnabled = value;
                    OnPropertyChanged(nameof(PowerButtonEnabled));
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Volume: null, or any number unequal to the original, enables
        /// the matching save command.
        /// </summary>
        public int? FingerprintThreshold1to1
        {
            get
            {
                return _FingerprintThreshold1to1;
            }
            set
            {
                SetProperty(ref _FingerprintThreshold1to1, value, nameof(FingerprintThreshold1to1));
                SetFingerprintThreshold1to1Command.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Tracked separately from the 1-to-1 threshold, with its own original and its own save
        /// command.
        /// </summary>
        public int? FingerprintThreshold1toN
        {
            get
            {
                return _FingerprintThreshold1toN;
            }
            set
            {
                SetProperty(ref _FingerprintThreshold1toN, value, nameof(FingerprintThreshold1toN));
                SetFingerprintThreshold1toNCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Plain notifying property, not tied to any command.
        /// </summary>
        public bool PalmSupported
        {
            get
            {
                return _PalmSupported;
            }
            set
            {
                SetProperty(ref _PalmSupported, value, nameof(PalmSupported));
            }
        }

        /// <summary>
        /// Palm thresholds follow the fingerprint pattern. The palm commands never read
        /// PalmSupported.
        /// </summary>
        public int? PalmThreshold1to1
        {
            get
            {
                return _PalmThreshold1to1;
            }
            set
            {
                SetProperty(ref _PalmThreshold1to1, value, nameof(PalmThreshold1to1));
                SetPalmThreshold1to1Command.NotifyCanExecuteChanged();
            }
        }

        public int? PalmThreshold1toN
        {
            get
            {
                return _PalmThreshold1toN;
            }
            set
            {
                SetProperty(ref _PalmThreshold1toN, value, nameof(PalmThreshold1toN));
                SetPalmThreshold1toNCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Filled once in the constructor. The setter exists only for binding.
        /// </summary>
        public List<ZKLanguage> DeviceLanguages
        {
            get
            {
                return _DeviceLanguages;
            }
            set
            {
                SetProperty(ref _DeviceLanguages, value, nameof(DeviceLanguages));
            }
        }

        /// <summary>
        /// SetLanguageCommand's CanExecute compares this enum value with
        /// _SelectedDeviceLanguageOriginal.
        /// </summary>
        public ZKLanguage SelectedDeviceLanguage
        {
            get
            {
                return _SelectedDeviceLanguage;
            }
            set
            {
                SetProperty(ref _SelectedDeviceLanguage, value, nameof(SelectedDeviceLanguage));
                SetLanguageCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Options for all six F-key combo boxes. Each key's getter searches this list.
        /// </summary>
        public List<FKeyFunctionModel> FKeyFunctions
        {
            get
            {
                return _FKeyOptions;
            }
            set
            {
                SetProperty(ref _FKeyOptions, value, nameof(FKeyFunctions));
            }
        }

        /// <summary>
        /// Maps the key's stored ZKFKeyFunction to the matching option object for the combo box.
        /// When _F1Key is null, the lifted comparison with null never matches, so the getter
        /// returns null.
        /// </summary>
        public FKeyFunctionModel F1KeyFunction
        {
            get
            {
                return FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F1Key?.KeyFunction);
            }
            set
            {
                // Ignores a null selection and does nothing before a key has been loaded.
                if (_F1Key == null || value == null) return;
                // Returns early when the function is unchanged, so a re-selection does not
                // overwrite the name and code already entered.
                if (_F1Key.KeyFunction == value.KeyFunction) return;
                _F1Key.KeyFunction = value.KeyFunction;
                // Switching to the punch-state function resets the name and code to defaults.
                // Switching back to Disabled leaves the old name and code on the object.
                if (_F1Key.KeyFunction == ZKFKeyFunction.StatusKey)
                {
                    // Set through the properties so the name and code inputs refresh. F1 gets code
                    // 0, the same default as F3 to F6.
                    F1KeyStateName = "Check-In";
                    F1KeyStateCode = 0;
                }
                // Raised explicitly because the setter writes into the FKey object, which does not
                // raise these notifications itself.
                OnPropertyChanged(nameof(F1KeyFunction));
                OnPropertyChanged(nameof(F1KeyStatusKeySelected));
                SetFKeysCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Computed from the key's function and false before loading. The KeyFunction setter and
        /// LoadDeviceInfo raise it.
        /// </summary>
        public bool F1KeyStatusKeySelected
        {
            get
            {
                return _F1Key != null && _F1Key.KeyFunction == ZKFKeyFunction.StatusKey;
            }
        }

        /// <summary>
        /// Null while no key is loaded. The setter writes into the FKey object and returns early if
        /// the name is unchanged.
        /// </summary>
        public string F1KeyStateName
        {
            get
            {
                return _F1Key?.StateName;
            }
            set
            {
                if (_F1Key == null) return;
                if (_F1Key.StateName == value) return;
                _F1Key.StateName = value;
                OnPropertyChanged(nameof(F1KeyStateName));
            }
        }

        /// <summary>
        /// The getter lifts the code to int?, so it reads null before loading.
        /// </summary>
        public int? F1KeyStateCode
        {
            get
            {
                return _F1Key?.StateCode;
            }
            set
            {
                if (_F1Key == null) return;
                if (_F1Key.StateCode == value) return;
                // A null input is stored as 0. For example, clearing a box that showed 3 sets the
                // code to 0 and raises a notification.
                _F1Key.StateCode = value ?? 0;
                OnPropertyChanged(nameof(F1KeyStateCode));
            }
        }

        /// <summary>
        /// Same pattern as F1KeyFunction, except that choosing the punch-state function defaults F2
        /// to Check-Out with code 1.
        /// </summary>
        public FKeyFunctionModel F2KeyFunction
        {
            get
            {
                return FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F2Key?.KeyFunction);
            }
            set
            {
                if (_F2Key == null || value == null) return;
                if (_F2Key.KeyFunction == value.KeyFunction) return;
                _F2Key.KeyFunction = value.KeyFunction;
                if (_F2Key.KeyFunction == ZKFKeyFunction.StatusKey)
                {
                    // Code 1 differs from the 0 that F1 and F3 to F6 receive. F1 and F2 switched
                    // together therefore pass the uniqueness check in SetFKeysCommand, while any
                    // two of the others do not until one code is changed.
                    F2KeyStateName = "Check-Out";
                    F2KeyStateCode = 1;
                }
                OnPropertyChanged(nameof(F2KeyFunction));
                OnPropertyChanged(nameof(F2KeyStatusKeySelected));
                SetFKeysCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Reads false both when no key is loaded and when F2 is disabled.
        /// </summary>
        public bool F2KeyStatusKeySelected
        {
            get
            {
                return _F2Key != null && _F2Key.KeyFunction == ZKFKeyFunction.StatusKey;
            }
        }

        /// <summary>
        /// Writes into _F2Key directly and is a no-op before loading.
        /// </summary>
        public string F2KeyStateName
        {
            get
            {
                return _F2Key?.StateName;
            }
            set
            {
                if (_F2Key == null) return;
                if (_F2Key.StateName == value) return;
                _F2Key.StateName = value;
                OnPropertyChanged(nameof(F2KeyStateName));
            }
        }

        /// <summary>
        /// Null input is stored as 0, as for F1.
        /// </summary>
        public int? F2KeyStateCode
        {
            get
            {
                return _F2Key?.StateCode;
            }
            set
            {
                if (_F2Key == null) return;
                if (_F2Key.StateCode == value) return;
                _F2Key.StateCode = value ?? 0;
                OnPropertyChanged(nameof(F2KeyStateCode));
            }
        }

        /// <summary>
        /// F3 to F6 repeat the F1 pattern with the Check-In, code 0 default.
        /// </summary>
        public FKeyFunctionModel F3KeyFunction
        {
            get
            {
                return FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F3Key?.KeyFunction);
            }
            set
            {
                if (_F3Key == null || value == null) return;
                if (_F3Key.KeyFunction == value.KeyFunction) return;
                _F3Key.KeyFunction = value.KeyFunction;
                if (_F3Key.KeyFunction == ZKFKeyFunction.StatusKey)
                {
                    F3KeyStateName = "Check-In";
                    F3KeyStateCode = 0;
                }
                OnPropertyChanged(nameof(F3KeyFunction));
                OnPropertyChanged(nameof(F3KeyStatusKeySelected));
                SetFKeysCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Drives the same visibility and validation rules as F1KeyStatusKeySelected.
        /// </summary>
        public bool F3KeyStatusKeySelected
        {
            get
            {
                return _F3Key != null && _F3Key.KeyFunction == ZKFKeyFunction.StatusKey;
            }
        }

        /// <summary>
        /// No command is re-queried here, because SetFKeysCommand depends only on IsLoaded.
        /// </summary>
        public string F3KeyStateName
        {
            get
            {
                return _F3Key?.StateName;
            }
            set
            {
                if (_F3Key == null) return;
                if (_F3Key.StateName == value) return;
                _F3Key.StateName = value;
                OnPropertyChanged(nameof(F3KeyStateName));
            }
        }

        /// <summary>
        /// Null input becomes 0, so two cleared F3 to F6 codes collide at 0 if both keys are
        /// punch-state keys.
        /// </summary>
        public int? F3KeyStateCode
        {
            get
            {
                return _F3Key?.StateCode;
            }
            set
            {
                if (_F3Key == null) return;
                if (_F3Key.StateCode == value) return;
                _F3Key.StateCode = value ?? 0;
                OnPropertyChanged(nameof(F3KeyStateCode));
            }
        }

        /// <summary>
        /// Same behaviour as F3KeyFunction, applied to _F4Key.
        /// </summary>
        public FKeyFunctionModel F4KeyFunction
        {
            get
            {
                return FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F4Key?.KeyFunction);
            }
            set
            {
                if (_F4Key == null || value == null) return;
                if (_F4Key.KeyFunction == value.KeyFunction) return;
                _F4Key.KeyFunction = value.KeyFunction;
                if (_F4Key.KeyFunction == ZKFKeyFunction.StatusKey)
                {
                    F4KeyStateName = "Check-In";
                    F4KeyStateCode = 0;
                }
                OnPropertyChanged(nameof(F4KeyFunction));
                OnPropertyChanged(nameof(F4KeyStatusKeySelected));
                SetFKeysCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// Read by SetFKeysCommand to decide whether F4's code joins the uniqueness check.
        /// </summary>
        public bool F4KeyStatusKeySelected
        {
            get
            {
                return _F4Key != null && _F4Key.KeyFunction == ZKFKeyFunction.StatusKey;
            }
        }

        public string F4KeyStateName
        {
            get
            {
                return _F4Key?.StateName;
            }
            set
            {
                if (_F4Key == null) return;
                if (_F4Key.StateName == value) return;
                _F4Key.StateName = value;
                OnPropertyChanged(nameof(F4KeyStateName));
            }
        }

        /// <summary>
        /// Null input is stored as 0.
        /// </summary>
        public int? F4KeyStateCode
        {
            get
            {
                return _F4Key?.StateCode;
            }
            set
            {
                if (_F4Key == null) return;
                if (_F4Key.StateCode == value) return;
                _F4Key.StateCode = value ?? 0;
                OnPropertyChanged(nameof(F4KeyStateCode));
            }
        }

        /// <summary>
        /// Same behaviour as F3KeyFunction, applied to _F5Key.
        /// </summary>
        public FKeyFunctionModel F5KeyFunction
        {
            get
            {
                return FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F5Key?.KeyFunction);
            }
            set
            {
                if (_F5Key == null || value == null) return;
                if (_F5Key.KeyFunction == value.KeyFunction) return;
                _F5Key.KeyFunction = value.KeyFunction;
                if (_F5Key.KeyFunction == ZKFKeyFunction.StatusKey)
                {
                    F5KeyStateName = "Check-In";
                    F5KeyStateCode = 0;
                }
                OnPropertyChanged(nameof(F5KeyFunction));
                OnPropertyChanged(nameof(F5KeyStatusKeySelected));
                SetFKeysCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// Read by SetFKeysCommand when collecting codes to compare.
        /// </summary>
        public bool F5KeyStatusKeySelected
        {
            get
            {
                return _F5Key != null && _F5Key.KeyFunction == ZKFKeyFunction.StatusKey;
            }
        }

        public string F5KeyStateName
        {
            get
            {
                return _F5Key?.StateName;
            }
            set
            {
                if (_F5Key == null) return;
                if (_F5Key.StateName == value) return;
                _F5Key.StateName = value;
                OnPropertyChanged(nameof(F5KeyStateName));
            }
        }

        /// <summary>
        /// Null input is stored as 0.
        /// </summary>
        public int? F5KeyStateCode
        {
            get
            {
                return _F5Key?.StateCode;
            }
            set
            {
                if (_F5Key == null) return;
                if (_F5Key.StateCode == value) return;
                _F5Key.StateCode = value ?? 0;
                OnPropertyChanged(nameof(F5KeyStateCode));
            }
        }

        /// <summary>
        /// Same behaviour as F3KeyFunction, applied to _F6Key.
        /// </summary>
        public FKeyFunctionModel F6KeyFunction
        {
            get
            {
                return FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F6Key?.KeyFunction);
            }
            set
            {
                if (_F6Key == null || value == null) return;
                if (_F6Key.KeyFunction == value.KeyFunction) return;
                _F6Key.KeyFunction = value.KeyFunction;
                if (_F6Key.KeyFunction == ZKFKeyFunction.StatusKey)
                {
                    F6KeyStateName = "Check-In";
                    F6KeyStateCode = 0;
                }
                OnPropertyChanged(nameof(F6KeyFunction));
                OnPropertyChanged(nameof(F6KeyStatusKeySelected));
                SetFKeysCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Read by SetFKeysCommand when collecting codes to compare.
        /// </summary>
        public bool F6KeyStatusKeySelected
        {
            get
            {
                return _F6Key != null && _F6Key.KeyFunction == ZKFKeyFunction.StatusKey;
            }
        }

        public string F6KeyStateName
        {
            get
            {
                return _F6Key?.StateName;
            }
            set
            {
                if (_F6Key == null) return;
                if (_F6Key.StateName == value) return;
                _F6Key.StateName = value;
                OnPropertyChanged(nameof(F6KeyStateName));
            }
        }

        /// <summary>
        /// Null input is stored as 0.
        /// </summary>
        public int? F6KeyStateCode
        {
            get
            {
                return _F6Key?.StateCode;
            }
            set
            {
                if (_F6Key == null) return;
                if (_F6Key.StateCode == value) return;
                _F6Key.StateCode = value ?? 0;
                OnPropertyChanged(nameof(F6KeyStateCode));
            }
        }

        /// <summary>
        /// Filled once in the constructor and searched by LoadDeviceInfo.
        /// </summary>
        public List<PunchStateTypeModel> PunchStates
        {
            get
            {
                return _PunchStates;
            }
            set
            {
                SetProperty(ref _PunchStates, value, nameof(PunchStates));
            }
        }

        /// <summary>
        /// Raises the two ...Exists properties because both are computed from the selected entry.
        /// The command is re-queried because the mode is one of the three values it compares.
        /// </summary>
        public PunchStateTypeModel SelectedPunchState
        {
            get
            {
                return _SelectedPunchState;
            }
            set
            {
                SetProperty(ref _SelectedPunchState, value, nameof(SelectedPunchState));
                OnPropertyChanged(nameof(PunchStateRequiredExists));
                OnPropertyChanged(nameof(PunchStateTimeoutExists));
                SetPunchStateCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Null is sent as 0 on save, but CanExecute compares the nullable value. A loaded 0
        /// cleared to null therefore still counts as a change.
        /// </summary>
        public int? PunchStateTimeout
        {
            get
            {
                return _PunchStateTimeout;
            }
            set
            {
                SetProperty(ref _PunchStateTimeout, value, nameof(PunchStateTimeout));
                SetPunchStateCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// False whenever SelectedPunchState is null.
        /// </summary>
        public bool PunchStateTimeoutExists
        {
            get
            {
                return SelectedPunchState != null && SelectedPunchState.TimeoutExists;
            }
        }

        /// <summary>
        /// Compared with _PunchStateRequiredOriginal by SetPunchStateCommand.
        /// </summary>
        public bool PunchStateRequired
        {
            get
            {
                return _PunchStateRequired;
            }
            set
            {
                SetProperty(ref _PunchStateRequired, value, nameof(PunchStateRequired));
                SetPunchStateCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// False whenever SelectedPunchState is null.
        /// </summary>
        public bool PunchStateRequiredExists
        {
            get
            {
                return SelectedPunchState != null && SelectedPunchState.RequiredExists;
            }
        }

        #endregion

        #region "Commands"

        /// <summary>
        /// Backing field for a lazily created command. The getter builds it on first access, which
        /// may come from LoadDeviceInfo or a property setter.
        /// </summary>
        private RelayCommand? _SetMaxIdLengthCommand;
        public RelayCommand SetMaxIdLengthCommand
        {
            get
            {
                // The async lambda serves as the command's action, so Execute returns at the first
                // await and the rest runs later. Failures from the data service surface only in
                // this try/catch.
                return _SetMaxIdLengthCommand ?? (_SetMaxIdLengthCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetMaxUserIdLength(MaxIdLength);
                        // The original moves only after the device call succeeds. After an
                        // exception it stays, CanExecute remains true and the user can retry.
                        _MaxIdLengthOriginal = _MaxIdLength;
                        // Busy is hidden before asking. The original is already updated, so
                        // declining the reboot still leaves the value counted as saved.
                        _DialogService.HideBusy();
                        bool reboot = _DialogService.ShowConfirmation("Reboot Required", "Reboot is required for changes to be applied.  Reboot now?");
                        if (reboot) { await RebootAsync(); }
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    // Re-queried after both success and failure. After success the fields match
                    // and the button is disabled.
                    SetMaxIdLengthCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    // For example, loaded 8 and typed 10 gives true, and typing 8 again gives
                    // false.
                    return IsLoaded && (_MaxIdLength != _MaxIdLengthOriginal);
                }));

            }
        }

        private RelayCommand? _SetVolumeCommand;
        public RelayCommand SetVolumeCommand
        {
            get
            {
                // Unlike the other settings, saving the volume reboots straight away without
                // asking.
                return _SetVolumeCommand ?? (_SetVolumeCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetDeviceVolume(Volume.Value);
                        _VolumeOriginal = _Volume;
                        // The busy indicator stays visible until RebootAsync returns. If the
                        // reboot throws, the catch hides it, but _VolumeOriginal already holds the
                        // new value.
                        await RebootAsync();
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetVolumeCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    // For example, loaded 5 and the box cleared to null gives true, because null
                    // differs from 5.
                    return IsLoaded && (_Volume != _VolumeOriginal);
                }));

            }
        }

        private RelayCommand? _SetMinTimeBetweenRegistrationsCommand;
        public RelayCommand SetMinTimeBetweenRegistrationsCommand
        {
            get
            {
                return _SetMinTimeBetweenRegistrationsCommand ?? (_SetMinTimeBetweenRegistrationsCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        // Checked before ShowBusy, so this early return needs no HideBusy. It also
                        // skips the re-query at the end.
                        if (MinTimeBetweenRegistrations.HasValue == false)
                        {
                            _DialogService.ShowError("Error", "Invalid Min Time Between Registrations value");
                            return;
                        }
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetMinTimeBetweenRegistrations(MinTimeBetweenRegistrations.Value);
                        // Updated before the reboot prompt, so declining still leaves the value
                        // counted as saved.
                        _MinTimeBetweenRegistrationsOriginal = _MinTimeBetweenRegistrations;
                        _DialogService.HideBusy();
                        bool reboot = _DialogService.ShowConfirmation("Reboot Required", "Reboot is required for changes to be applied.  Reboot now?");
                        if (reboot) { await RebootAsync(); }
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetMinTimeBetweenRegistrationsCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    // Nullable comparison: null against a loaded number counts as a change, but
                    // the action then stops at the HasValue check.
                    return IsLoaded && (_MinTimeBetweenRegistrations != _MinTimeBetweenRegistrationsOriginal);
                }));

            }
        }

        private RelayCommand? _SetMustInputUserIDCommand;
        public RelayCommand SetMustInputUserIDCommand
        {
            get
            {
                return _SetMustInputUserIDCommand ?? (_SetMustInputUserIDCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        // No reboot is requested for this setting.
                        await _DataService.SetMustInputUserId(MustInputUserID);
                        _MustInputUserIDOriginal = _MustInputUserID;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetMustInputUserIDCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    return IsLoaded && (_MustInputUserID != _MustInputUserIDOriginal);
                }));

            }
        }

        private RelayCommand? _SetLanguageCommand;
        public RelayCommand SetLanguageCommand
        {
            get
            {
                return _SetLanguageCommand ?? (_SetLanguageCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetDeviceLanguage(SelectedDeviceLanguage);
                        _SelectedDeviceLanguageOriginal = SelectedDeviceLanguage;
                        // Sets the RebootRequired flag instead of asking for a reboot.
                        RebootRequired = true;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetLanguageCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    // Plain enum comparison between the saved and the selected language.
                    return IsLoaded && (_SelectedDeviceLanguageOriginal != _SelectedDeviceLanguage);
                }));

            }
        }

        /// <summary>
        /// Sends the current PowerButtonEnabled value each time it is invoked. There is no original
        /// to update and no re-query afterwards.
        /// </summary>
        private RelayCommand? _EnableDisablePowerButton;
        public RelayCommand EnableDisablePowerButton
        {
            get
            {
                return _EnableDisablePowerButton ?? (_EnableDisablePowerButton = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetPowerButtonEnabled(PowerButtonEnabled);
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }

                }, () =>
                {
                    // Always enabled, so the button works even before LoadDeviceInfo has run.
                    return true;
                }));

            }
        }

        private RelayCommand? _SetFingerprintThreshold1to1Command;
        public RelayCommand SetFingerprintThreshold1to1Command
        {
            get
            {
                // Same shape as the language save: on success it updates the original and sets
                // RebootRequired instead of prompting.
                return _SetFingerprintThreshold1to1Command ?? (_SetFingerprintThreshold1to1Command = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetFingerprintThreshold1to1(FingerprintThreshold1to1.Value);
                        _FingerprintThreshold1to1Original = _FingerprintThreshold1to1;
                        RebootRequired = true;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetFingerprintThreshold1to1Command.NotifyCanExecuteChanged();
                }, () =>
                {
                    // Compares the nullable threshold with the value last loaded or saved.
                    return IsLoaded && (_FingerprintThreshold1to1 != _FingerprintThreshold1to1Original);
                }));

            }
        }

        private RelayCommand? _SetFingerprintThreshold1toNCommand;
        public RelayCommand SetFingerprintThreshold1toNCommand
        {
            get
            {
                // Same flow as the 1-to-1 fingerprint save, using the 1-to-N fields.
                return _SetFingerprintThreshold1toNCommand ?? (_SetFingerprintThreshold1toNCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetFingerprintThreshold1toN(FingerprintThreshold1toN.Value);
                        _FingerprintThreshold1toNOriginal = _FingerprintThreshold1toN;
                        RebootRequired = true;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetFingerprintThreshold1toNCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    return IsLoaded && (_FingerprintThreshold1toN != _FingerprintThreshold1toNOriginal);
                }));

            }
        }

        private RelayCommand? _SetPalmThreshold1to1Command;
        public RelayCommand SetPalmThreshold1to1Command
        {
            get
            {
                // Same flow as the fingerprint saves. PalmSupported is not consulted, so the
                // command depends only on IsLoaded and the comparison.
                return _SetPalmThreshold1to1Command ?? (_SetPalmThreshold1to1Command = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetPalmThreshold1to1(PalmThreshold1to1.Value);
                        _PalmThreshold1to1Original = _PalmThreshold1to1;
                        RebootRequired = true;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetPalmThreshold1to1Command.NotifyCanExecuteChanged();
                }, () =>
                {
                    return IsLoaded && (_PalmThreshold1to1 != _PalmThreshold1to1Original);
                }));

            }
        }

        private RelayCommand? _SetPalmThreshold1toNCommand;
        public RelayCommand SetPalmThreshold1toNCommand
        {
            get
            {
                // Same flow as the 1-to-1 palm save, using the 1-to-N fields.
                return _SetPalmThreshold1toNCommand ?? (_SetPalmThreshold1toNCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        await _DataService.SetPalmThreshold1toNAsync(PalmThreshold1toN.Value);
                        _PalmThreshold1toNOriginal = _PalmThreshold1toN;
                        RebootRequired = true;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetPalmThreshold1toNCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    return IsLoaded && (_PalmThreshold1toN != _PalmThreshold1toNOriginal);
                }));

            }
        }

        private RelayCommand? _SetPunchStateCommand;
        public RelayCommand SetPunchStateCommand
        {
            get
            {
                // Saves mode, timeout and required flag in one call, so any one of them changing
                // enables the command.
                return _SetPunchStateCommand ?? (_SetPunchStateCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        _DialogService.ShowBusy("Saving Changes ...");
                        // Passes the whole PunchStateTypeModel and sends a null timeout as 0.
                        await _DataService.SetPunchStateAsync(SelectedPunchState, PunchStateTimeout ?? 0, PunchStateRequired);
                        // After success all three originals take the current values, so CanExecute
                        // turns false.
                        _SelectedPunchStateValueOriginal = SelectedPunchState.Value;
                        _PunchStateTimeoutOriginal = PunchStateTimeout;
                        _PunchStateRequiredOriginal = PunchStateRequired;
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetPunchStateCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    // LoadDeviceInfo sets SelectedPunchState with FirstOrDefault, so a mode missing
                    // from PunchStates leaves it null, and saving stays disabled until one is chosen.
                    if (IsLoaded && SelectedPunchState != null)
                    {
                        if (_SelectedPunchStateValueOriginal != SelectedPunchState.Value) return true;
                        if (_PunchStateTimeoutOriginal != PunchStateTimeout) return true;
                        if (_PunchStateRequiredOriginal != PunchStateRequired) return true;
                        return false;
                    }
                    return false;
                }));

            }
        }

        /// <summary>
        /// Saves all six keys together. With no originals to compare against, it is enabled
        /// whenever the device is loaded.
        /// </summary>
        private RelayCommand? _SetFKeyCommand;
        public RelayCommand SetFKeysCommand
        {
            get
            {
                return _SetFKeyCommand ?? (_SetFKeyCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        //validate uniqueness of values of the punch-state keys; disabled keys
                        //keep leftover codes that must not clash
                        List<int?> values = new List<int?>();
                        // For example, F1 and F3 both set as punch-state keys with code 0 give [0,
                        // 0]. Distinct leaves one entry, 1 is not 2, and the save stops with an
                        // error.
                        if (F1KeyStatusKeySelected) values.Add(F1KeyStateCode);
                        if (F2KeyStatusKeySelected) values.Add(F2KeyStateCode);
                        if (F3KeyStatusKeySelected) values.Add(F3KeyStateCode);
                        if (F4KeyStatusKeySelected) values.Add(F4KeyStateCode);
                        if (F5KeyStatusKeySelected) values.Add(F5KeyStateCode);
                        if (F6KeyStatusKeySelected) values.Add(F6KeyStateCode);
                        // Distinct compares the int? codes by value, so two keys with the same
                        // code fail here.
                        if (values.Distinct().Count() != values.Count())
                        {
                            _DialogService.ShowError("Invalid F-Key Values", "All F-Key values must be unique.");
                            // Returns before ShowBusy, so nothing is sent and no busy indicator
                            // needs hiding.
                            return;
                        }


                        _DialogService.ShowBusy("Saving Changes ...");
                        // Each whole FKey object is sent, including any name and code left on a
                        // disabled key. Calls run one after another; if one throws, the earlier
                        // calls have completed and the later ones are never made.
                        await _DataService.SetF1KeyAsync(_F1Key);
                        await _DataService.SetF2KeyAsync(_F2Key);
                        await _DataService.SetF3KeyAsync(_F3Key);
                        await _DataService.SetF4KeyAsync(_F4Key);
                        await _DataService.SetF5KeyAsync(_F5Key);
                        await _DataService.SetF6KeyAsync(_F6Key);
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                    }
                    SetFKeysCommand.NotifyCanExecuteChanged();
                }, () =>
                {
                    // Only the loaded state gates this command, so it can be run repeatedly with
                    // unchanged keys.
                    return IsLoaded;
                }));

            }
        }
        #endregion
    }
}
