/*
 * Holds the editable state behind the terminal settings screen and turns each change into a call
 * on the device data service. LoadDeviceInfo copies a DeviceInfoModel into pairs of fields, an
 * Original value and a current value. The property setters refresh the matching Set command
 * whenever the current value changes. Each Set command is enabled only after loading and only
 * while its pair differs. On success it copies the current value into the Original, which disables
 * the button again; on failure the Original is left as it was, so the save can be retried.
 * Depending on the setting, a save then prompts for a reboot, reboots at once, sets the inherited
 * RebootRequired flag, or does none of these.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel;

/// <summary>
/// The primary constructor passes the data, logging and dialog services to the base view model. The
/// commands below reach these services through the base class's _DataService and _DialogService
/// members.
/// </summary>
public class DeviceSettingsViewModel(
    IDeviceDataService dataService,
    ILogger logger,
    IDialogService dialogService)
    : TimeClockAdminViewModelBase(dataService, logger, dialogService)
{
    /// <summary>
    /// Most settings are stored as a pair of fields. The Original field holds the value last loaded
    /// from or saved to the device, and the other holds the value being edited. Every Set command's
    /// can-execute check compares the two, so both must be updated together.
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
    /// The power button flag has no Original partner, so nothing tracks whether it has been edited.
    /// </summary>
    private bool _PowerButtonEnabled;

    private int? _FingerprintThreshold1to1Original;
    private int? _FingerprintThreshold1to1;
    private int? _FingerprintThreshold1toNOriginal;
    private int? _FingerprintThreshold1toN;
    /// <summary>
    /// These are the choices offered for fingerprint sensor sensitivity.
    /// SelectedFingerprintSensorSensitivity is loaded from the device and is not checked against
    /// this list.
    /// </summary>
    private List<FingerprintSensorSensitivity> _FingerprintSensorSensitivities =
        [FingerprintSensorSensitivity.Low, FingerprintSensorSensitivity.Medium, FingerprintSensorSensitivity.High];
    private FingerprintSensorSensitivity _SelectedFingerprintSensorSensitivityOriginal;
    private FingerprintSensorSensitivity _SelectedFingerprintSensorSensitivity;
    /// <summary>
    /// Starts as true, and LoadDeviceInfo then overwrites it with the device's PalmEnabled value.
    /// </summary>
    private bool _PalmSupported = true;

    private int? _PalmThreshold1to1Original;
    private int? _PalmThreshold1to1;
    private int? _PalmThreshold1toNOriginal;
    private int? _PalmThreshold1toN;

    /// <summary>
    /// These are the languages offered for the terminal display. The device's language is assigned
    /// to SelectedDeviceLanguage without being checked against this list.
    /// </summary>
    private List<ZKLanguage> _DeviceLanguages = [ZKLanguage.English, ZKLanguage.French];
    private ZKLanguage _SelectedDeviceLanguageOriginal;
    private ZKLanguage _SelectedDeviceLanguage;
    /// <summary>
    /// These are the two functions a key can be given. Each FnKeyFunction getter looks up the key's
    /// current KeyFunction in this list, so a key whose function is not listed here shows no
    /// selection (null).
    /// </summary>
    private List<FKeyFunctionModel> _FKeyOptions = [
        new FKeyFunctionModel("Disabled", ZKFKeyFunction.Disabled, false, false),
        new FKeyFunctionModel("Punch State Option", ZKFKeyFunction.StatusKey, true, true)];

    /// <summary>
    /// Each of these holds the FKey object taken from the loaded device info. The F-key properties
    /// edit these objects in place, and SetFKeysCommand sends the same objects back. No separate
    /// original copy is kept.
    /// </summary>
    public FKey _F1Key;
    public FKey _F2Key;
    public FKey _F3Key;
    public FKey _F4Key;
    public FKey _F5Key;
    public FKey _F6Key;

    /// <summary>
    /// These are the punch-state modes offered. LoadDeviceInfo picks the entry whose Value matches
    /// the device's mode, so a device mode that is missing from this list leaves SelectedPunchState
    /// null.
    /// </summary>
    private List<PunchStateTypeModel> _PunchStates =
    [
        new PunchStateTypeModel("Off", ZKPunchStateMode.Off, false, false, false),
        new PunchStateTypeModel("Manual Mode", ZKPunchStateMode.Manual, true, true, false),
        new PunchStateTypeModel("Auto Mode", ZKPunchStateMode.Auto, false, true, false),
        new PunchStateTypeModel("Manual and Auto Mode", ZKPunchStateMode.ManualAuto, true, true, false),
        new PunchStateTypeModel("Manual Fixed Mode", ZKPunchStateMode.ManualFixed, false, true, false),
        new PunchStateTypeModel("Fixed Mode", ZKPunchStateMode.Fixed, false, true, true)
    ];
    /// <summary>
    /// The punch state's original is kept as the raw mode value rather than a list entry, so
    /// SetPunchStateCommand compares it with SelectedPunchState.Value.
    /// </summary>
    private ZKPunchStateMode _SelectedPunchStateValueOriginal;
    private PunchStateTypeModel _SelectedPunchState;
    private int? _PunchStateTimeoutOriginal;
    private int? _PunchStateTimeout;
    private bool _PunchStateRequiredOriginal;
    private bool _PunchStateRequired;

    /// <summary>
    /// Copies every setting from the device info into the view model. For each setting it assigns
    /// the edited value through its property, records the same value as the Original, and then
    /// refreshes the matching command. The refresh must come after the Original is set. The
    /// property setter has already asked the command to re-check while the Original still held the
    /// older value, which could leave the button enabled.
    /// </summary>
    internal override void LoadDeviceInfo(DeviceInfoModel info)
    {
        // Set first, because every can-execute check returns false while IsLoaded is false, and
        // the refreshes below depend on it being true.
        IsLoaded = true;

        _VolumeOriginal = info.Volume;
        Volume = info.Volume;
        // The Original is assigned a second time, from the property, so that it matches whatever
        // the Volume setter stored.
        _VolumeOriginal = Volume;
        SetVolumeCommand.NotifyCanExecuteChanged();

        MaxIdLength = info.MaxIdLength;
        _MaxIdLengthOriginal = MaxIdLength;
        SetMaxIdLengthCommand.NotifyCanExecuteChanged();

        MustInputUserID = info.MustInputUserID;
        _MustInputUserIDOriginal = MustInputUserID;
        SetMustInputUserIDCommand.NotifyCanExecuteChanged();

        // The power button value is taken as it is, with no Original and no command refresh,
        // because its command is always enabled.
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

        SelectedFingerprintSensorSensitivity = info.FingerprintSensitivity;
        _SelectedFingerprintSensorSensitivityOriginal = SelectedFingerprintSensorSensitivity;
        SetFingerprintSensorSensitivityCommand.NotifyCanExecuteChanged();

        // Palm support follows the device's PalmEnabled value.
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

        // FirstOrDefault returns null if no entry's Value equals the device's mode. The
        // SelectedPunchState setter still raises its notifications in that case, and both Exists
        // properties then report false.
        SelectedPunchState = PunchStates.FirstOrDefault(ps => ps.Value == info.PunchStateMode);
        // The mode is taken from the device info rather than from SelectedPunchState, so it is
        // kept even when the mode has no list entry.
        _SelectedPunchStateValueOriginal = info.PunchStateMode;
        PunchStateTimeout = info.PunchStateTimeout;
        _PunchStateTimeoutOriginal = PunchStateTimeout;
        PunchStateRequired = info.PunchStateRequired;
        // The Original is copied from the backing field, which the PunchStateRequired setter has
        // just assigned.
        _PunchStateRequiredOriginal = _PunchStateRequired;
        SetPunchStateCommand.NotifyCanExecuteChanged();

        // The key fields are assigned directly rather than through a property. Each key's
        // function, status flag, state name and state code properties are therefore announced one
        // by one, so that bound views read the new key.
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
        // The F-key command is enabled whenever IsLoaded is true, so this refresh enables it once
        // loading is done.
        SetFKeysCommand.NotifyCanExecuteChanged();
        // RebootCommand is re-checked here as well, now that IsLoaded is true.
        RebootCommand.NotifyCanExecuteChanged();
    }

    #region Device Volume 

    /// <summary>
    /// Every assignment, including the ones LoadDeviceInfo makes, also re-checks SetVolumeCommand.
    /// The save button therefore follows the comparison between _Volume and _VolumeOriginal.
    /// </summary>
    public int? Volume
    {
        get => _Volume;
        set
        {
            SetProperty(ref _Volume, value);
            SetVolumeCommand.NotifyCanExecuteChanged();
        }
    }

    #region Min Time Between Registration

    /// <summary>
    /// Null means no value. SetMinTimeBetweenRegistrationsCommand stays enabled for null if the
    /// Original held a number, but refuses to save it.
    /// </summary>
    public int? MinTimeBetweenRegistrations
    {
        get => _MinTimeBetweenRegistrations;
        set
        {
            SetProperty(ref _MinTimeBetweenRegistrations, value);
            SetMinTimeBetweenRegistrationsCommand.NotifyCanExecuteChanged();
        }
    }

    #endregion

    #endregion

    #region User Settings
    /// <summary>
    /// The value is non-nullable and compared with a plain equality check in SetMaxIdLengthCommand.
    /// For example, a loaded 9 edited to 10 enables saving, and editing it back to 9 disables it
    /// again.
    /// </summary>
    public long MaxIdLength
    {
        get => _MaxIdLength;
        set
        {
            SetProperty(ref _MaxIdLength, value);
            SetMaxIdLengthCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Toggling the flag away from its loaded value enables SetMustInputUserIDCommand, and toggling
    /// it back disables the command.
    /// </summary>
    public bool MustInputUserID
    {
        get => _MustInputUserID;
        set
        {
            SetProperty(ref _MustInputUserID, value);
            SetMustInputUserIDCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Compares the value itself before raising PropertyChanged, so assigning the same value raises
    /// nothing. No command is refreshed, because EnableDisablePowerButton is always executable.
    /// </summary>
    public bool PowerButtonEnabled
    {
        get => _PowerButtonEnabled;
        set
        {
            if (_PowerButtonEnabled == value) return;
            _PowerButtonEnabled = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Fingerprint Settings

    /// <summary>
    /// The threshold used for 1:1 fingerprint matching. Any change re-checks
    /// SetFingerprintThreshold1to1Command against the loaded value.
    /// </summary>
    public int? FingerprintThreshold1to1
    {
        get => _FingerprintThreshold1to1;
        set
        {
            SetProperty(ref _FingerprintThreshold1to1, value);
            SetFingerprintThreshold1to1Command.NotifyCanExecuteChanged();
        }
    }
    /// <summary>
    /// The threshold used for 1:N fingerprint matching. It follows the same pattern, refreshing
    /// SetFingerprintThreshold1toNCommand.
    /// </summary>
    public int? FingerprintThreshold1toN
    {
        get => _FingerprintThreshold1toN;
        set
        {
            SetProperty(ref _FingerprintThreshold1toN, value);
            SetFingerprintThreshold1toNCommand.NotifyCanExecuteChanged();
        }
    }
    /// <summary>
    /// Exposes the sensitivity choices for selection. Replacing the list does not change the
    /// selected sensitivity.
    /// </summary>
    public List<FingerprintSensorSensitivity> FingerprintSensorSensitivities
    {
        get => _FingerprintSensorSensitivities;
        set
        {
            SetProperty(ref _FingerprintSensorSensitivities, value);
        }
    }
    /// <summary>
    /// Changing the selection enables SetFingerprintSensorSensitivityCommand whenever it differs
    /// from the loaded sensitivity.
    /// </summary>
    public FingerprintSensorSensitivity SelectedFingerprintSensorSensitivity
    {
        get => _SelectedFingerprintSensorSensitivity;
        set
        {
            SetProperty(ref _SelectedFingerprintSensorSensitivity, value);
            SetFingerprintSensorSensitivityCommand.NotifyCanExecuteChanged();
        }
    }
    #endregion

    #region Palm Settings

    /// <summary>
    /// No command depends on this flag. LoadDeviceInfo sets it from the device.
    /// </summary>
    public bool PalmSupported
    {
        get => _PalmSupported;
        set => SetProperty(ref _PalmSupported, value);
    }
    /// <summary>
    /// The threshold used for 1:1 palm matching. Any change re-checks SetPalmThreshold1to1Command.
    /// </summary>
    public int? PalmThreshold1to1
    {
        get => _PalmThreshold1to1;
        set
        {
            SetProperty(ref _PalmThreshold1to1, value);
            SetPalmThreshold1to1Command.NotifyCanExecuteChanged();
        }
    }
    /// <summary>
    /// The threshold used for 1:N palm matching. Any change re-checks SetPalmThreshold1toNCommand.
    /// </summary>
    public int? PalmThreshold1toN
    {
        get => _PalmThreshold1toN;
        set
        {
            SetProperty(ref _PalmThreshold1toN, value);
            SetPalmThreshold1toNCommand.NotifyCanExecuteChanged();
        }
    }

    #endregion


    /// <summary>
    /// Exposes the language choices for selection. Replacing the list leaves SelectedDeviceLanguage
    /// as it is.
    /// </summary>
    public List<ZKLanguage> DeviceLanguages
    {
        get => _DeviceLanguages;
        set
        {
            SetProperty(ref _DeviceLanguages, value);
        }
    }
    /// <summary>
    /// Each selection re-checks SetLanguageCommand against the language loaded from the device.
    /// </summary>
    public ZKLanguage SelectedDeviceLanguage
    {
        get => _SelectedDeviceLanguage;
        set
        {
            SetProperty(ref _SelectedDeviceLanguage, value);
            SetLanguageCommand.NotifyCanExecuteChanged();
        }
    }

    #region Function Key Settings

    /// <summary>
    /// Exposes the function options that every FnKeyFunction property looks up and accepts.
    /// </summary>
    public List<FKeyFunctionModel> FKeyFunctions
    {
        get => _FKeyOptions;
        set
        {
            SetProperty(ref _FKeyOptions, value);
        }
    }

    #region F1 Key

    /// <summary>
    /// The getter finds the option whose KeyFunction equals the key's. It returns null when the key
    /// is null, because a null KeyFunction matches no option. The setter writes only the function
    /// onto the shared FKey object and then announces the change itself.
    /// </summary>
    public FKeyFunctionModel F1KeyFunction
    {
        get => FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F1Key?.KeyFunction);
        set
        {
            // Ignores a null selection and a missing key. Without this, the key object would be
            // dereferenced below.
            if (_F1Key == null || value == null) return;
            // Choosing the function the key already has returns early, so its existing state name
            // and code are not reset.
            if (_F1Key.KeyFunction == value.KeyFunction) return;
            _F1Key.KeyFunction = value.KeyFunction;
            // When the key becomes a punch-state key, it receives a default name and state code 0.
            // These go through the properties, so their change notifications fire. Switching back
            // to Disabled leaves the name and code as they were.
            if (_F1Key.KeyFunction == ZKFKeyFunction.StatusKey) // Check-In
            {
                F1KeyStateName = "Check-In";
                F1KeyStateCode = 0;
            }
            OnPropertyChanged();
            // The status flag is derived from KeyFunction, so it must be announced whenever the
            // function changes.
            OnPropertyChanged(nameof(F1KeyStatusKeySelected));
            SetFKeysCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// True only when a key is loaded and its function is StatusKey. The three other F1 properties and
    /// SetFKeysCommand use the same test.
    /// </summary>
    public bool F1KeyStatusKeySelected => _F1Key != null && _F1Key.KeyFunction == ZKFKeyFunction.StatusKey;

    /// <summary>
    /// Reads and writes the state name directly on the FKey object. It returns null until a key is
    /// loaded, and writes are ignored while no key is loaded.
    /// </summary>
    public string F1KeyStateName
    {
        get => _F1Key?.StateName;
        set
        {
            if (_F1Key == null) return;
            if (_F1Key.StateName == value) return;
            _F1Key.StateName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A null value is stored as 0 by GetValueOrDefault. For example, with a stored code of 0,
    /// assigning null gives 0 == null, which is false. The setter then stores 0 again and still
    /// raises PropertyChanged.
    /// </summary>
    public int? F1KeyStateCode
    {
        get => _F1Key?.StateCode;
        set
        {
            if (_F1Key == null) return;
            if (_F1Key.StateCode == value) return;
            _F1Key.StateCode = value.GetValueOrDefault();
            OnPropertyChanged();
        }
    }

    #endregion

    #region F2 Key

    /// <summary>
    /// Works like F1KeyFunction, except for the default name and code it assigns.
    /// </summary>
    public FKeyFunctionModel F2KeyFunction
    {
        get => FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F2Key?.KeyFunction);
        set
        {
            if (_F2Key == null || value == null) return;
            if (_F2Key.KeyFunction == value.KeyFunction) return;
            _F2Key.KeyFunction = value.KeyFunction;
            if (_F2Key.KeyFunction == ZKFKeyFunction.StatusKey)
            {
                // Unlike the other five keys, F2 defaults to the name "Check-Out" with state code
                // 1. The other keys default to "Check-In" with 0, so a fresh F2 does not clash
                // with them in the uniqueness check.
                F2KeyStateName = "Check-Out";
                F2KeyStateCode = 1;
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(F2KeyStatusKeySelected));
            SetFKeysCommand.NotifyCanExecuteChanged();
        }
    }

    public bool F2KeyStatusKeySelected => _F2Key != null && _F2Key.KeyFunction == ZKFKeyFunction.StatusKey;

    public string F2KeyStateName
    {
        get => _F2Key?.StateName;
        set
        {
            if (_F2Key == null) return;
            if (_F2Key.StateName == value) return;
            _F2Key.StateName = value;
            OnPropertyChanged();
        }
    }

    public int? F2KeyStateCode
    {
        get => _F2Key?.StateCode;
        set
        {
            if (_F2Key == null) return;
            if (_F2Key.StateCode == value) return;
            _F2Key.StateCode = value.GetValueOrDefault();
            OnPropertyChanged();
        }
    }

    #endregion

    #region F3 Key

    /// <summary>
    /// Works like F1KeyFunction: turning the key into a punch-state key gives it the name
    /// "Check-In" with code 0.
    /// </summary>
    public FKeyFunctionModel F3KeyFunction
    {
        get => FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F3Key?.KeyFunction);
        set
        {
            if (_F3Key == null || value == null) return;
            if (_F3Key.KeyFunction == value.KeyFunction) return;
            _F3Key.KeyFunction = value.KeyFunction;
            if (_F3Key.KeyFunction == ZKFKeyFunction.StatusKey) // Check-In
            {
                F3KeyStateName = "Check-In";
                F3KeyStateCode = 0;
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(F3KeyStatusKeySelected));
            SetFKeysCommand.NotifyCanExecuteChanged();
        }
    }

    public bool F3KeyStatusKeySelected => _F3Key != null && _F3Key.KeyFunction == ZKFKeyFunction.StatusKey;

    public string F3KeyStateName
    {
        get => _F3Key?.StateName;
        set
        {
            if (_F3Key == null) return;
            if (_F3Key.StateName == value) return;
            _F3Key.StateName = value;
            OnPropertyChanged();
        }
    }

    public int? F3KeyStateCode
    {
        get => _F3Key?.StateCode;
        set
        {
            if (_F3Key == null) return;
            if (_F3Key.StateCode == value) return;
            _F3Key.StateCode = value.GetValueOrDefault();
            OnPropertyChanged();
        }
    }

    #endregion

    #region F4 Key

    /// <summary>
    /// Works like F1KeyFunction, with the same "Check-In" and 0 defaults. Enabling F1, F3 and F4
    /// therefore gives three keys with code 0, which SetFKeysCommand rejects until the codes are
    /// edited.
    /// </summary>
    public FKeyFunctionModel F4KeyFunction
    {
        get => FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F4Key?.KeyFunction);
        set
        {
            if (_F4Key == null || value == null) return;
            if (_F4Key.KeyFunction == value.KeyFunction) return;
            _F4Key.KeyFunction = value.KeyFunction;
            if (_F4Key.KeyFunction == ZKFKeyFunction.StatusKey) // Check-In
            {
                F4KeyStateName = "Check-In";
                F4KeyStateCode = 0;
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(F4KeyStatusKeySelected));
            SetFKeysCommand.NotifyCanExecuteChanged();
        }
    }

    public bool F4KeyStatusKeySelected => _F4Key != null && _F4Key.KeyFunction == ZKFKeyFunction.StatusKey;

    public string F4KeyStateName
    {
        get => _F4Key?.StateName;
        set
        {
            if (_F4Key == null) return;
            if (_F4Key.StateName == value) return;
            _F4Key.StateName = value;
            OnPropertyChanged();
        }
    }

    public int? F4KeyStateCode
    {
        get => _F4Key?.StateCode;
        set
        {
            if (_F4Key == null) return;
            if (_F4Key.StateCode == value) return;
            _F4Key.StateCode = value.GetValueOrDefault();
            OnPropertyChanged();
        }
    }

    #endregion

    #region F5 Key

    /// <summary>
    /// Works like F1KeyFunction for the F5 key, with the same defaults.
    /// </summary>
    public FKeyFunctionModel F5KeyFunction
    {
        get => FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F5Key?.KeyFunction);
        set
        {
            if (_F5Key == null || value == null) return;
            if (_F5Key.KeyFunction == value.KeyFunction) return;
            _F5Key.KeyFunction = value.KeyFunction;
            if (_F5Key.KeyFunction == ZKFKeyFunction.StatusKey) // Check-In
            {
                F5KeyStateName = "Check-In";
                F5KeyStateCode = 0;
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(F5KeyStatusKeySelected));
            SetFKeysCommand.NotifyCanExecuteChanged();
        }
    }

    public bool F5KeyStatusKeySelected => _F5Key != null && _F5Key.KeyFunction == ZKFKeyFunction.StatusKey;

    public string F5KeyStateName
    {
        get => _F5Key?.StateName;
        set
        {
            if (_F5Key == null) return;
            if (_F5Key.StateName == value) return;
            _F5Key.StateName = value;
            OnPropertyChanged();
        }
    }

    public int? F5KeyStateCode
    {
        get => _F5Key?.StateCode;
        set
        {
            if (_F5Key == null) return;
            if (_F5Key.StateCode == value) return;
            _F5Key.StateCode = value.GetValueOrDefault();
            OnPropertyChanged();
        }
    }

    #endregion

    #region F6 Key

    /// <summary>
    /// Works like F1KeyFunction for the F6 key, with the same defaults.
    /// </summary>
    public FKeyFunctionModel F6KeyFunction
    {
        get => FKeyFunctions.FirstOrDefault(f => f.KeyFunction == _F6Key?.KeyFunction);
        set
        {
            if (_F6Key == null || value == null) return;
            if (_F6Key.KeyFunction == value.KeyFunction) return;
            _F6Key.KeyFunction = value.KeyFunction;
            if (_F6Key.KeyFunction == ZKFKeyFunction.StatusKey) // Check-In
            {
                F6KeyStateName = "Check-In";
                F6KeyStateCode = 0;
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(F6KeyStatusKeySelected));
            SetFKeysCommand.NotifyCanExecuteChanged();
        }
    }

    public bool F6KeyStatusKeySelected => _F6Key != null && _F6Key.KeyFunction == ZKFKeyFunction.StatusKey;

    public string F6KeyStateName
    {
        get => _F6Key?.StateName;
        set
        {
            if (_F6Key == null) return;
            if (_F6Key.StateName == value) return;
            _F6Key.StateName = value;
            OnPropertyChanged();
        }
    }

    public int? F6KeyStateCode
    {
        get => _F6Key?.StateCode;
        set
        {
            if (_F6Key == null) return;
            if (_F6Key.StateCode == value) return;
            _F6Key.StateCode = value.GetValueOrDefault();
            OnPropertyChanged();
        }
    }

    #endregion

    #endregion


    #region Punch State Settings

    /// <summary>
    /// The list SelectedPunchState is chosen from. LoadDeviceInfo searches it by Value.
    /// </summary>
    public List<PunchStateTypeModel> PunchStates
    {
        get => _PunchStates;
        set
        {
            SetProperty(ref _PunchStates, value);
        }
    }
    /// <summary>
    /// PunchStateRequiredExists and PunchStateTimeoutExists are computed from the selection, so
    /// they are announced here. SetPunchStateCommand is also re-checked because the mode forms part
    /// of its comparison.
    /// </summary>
    public PunchStateTypeModel SelectedPunchState
    {
        get => _SelectedPunchState;
        set
        {
            SetProperty(ref _SelectedPunchState, value);
            OnPropertyChanged(nameof(PunchStateRequiredExists));
            OnPropertyChanged(nameof(PunchStateTimeoutExists));
            SetPunchStateCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Null is allowed here, but SetPunchStateCommand sends it to the device as 0.
    /// </summary>
    public int? PunchStateTimeout
    {
        get => _PunchStateTimeout;
        set
        {
            SetProperty(ref _PunchStateTimeout, value);
            SetPunchStateCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// False while nothing is selected. Otherwise it takes the selected mode's TimeoutExists flag.
    /// </summary>
    public bool PunchStateTimeoutExists => SelectedPunchState != null && SelectedPunchState.TimeoutExists;

    /// <summary>
    /// Changing the flag re-checks SetPunchStateCommand, which compares it with the value loaded
    /// from the device.
    /// </summary>
    public bool PunchStateRequired
    {
        get => _PunchStateRequired;
        set
        {
            SetProperty(ref _PunchStateRequired, value);
            SetPunchStateCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// False while nothing is selected. Otherwise it takes the selected mode's RequiredExists flag.
    /// </summary>
    public bool PunchStateRequiredExists => SelectedPunchState != null && SelectedPunchState.RequiredExists;

    #endregion

    #region Commands

    #region Max ID Lenth

    private RelayCommand _SetMaxIdLengthCommand;
    /// <summary>
    /// Created on first access and then cached, including when the MaxIdLength setter first touches
    /// it. RelayCommand takes a plain Action, so this async lambda is not awaited by its caller.
    /// Its own try/catch is the only place its failures are handled.
    /// </summary>
    public RelayCommand SetMaxIdLengthCommand
    {
        get
        {
            return _SetMaxIdLengthCommand
                ?? (_SetMaxIdLengthCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           // The ID length is written to the device while the busy indicator is
                           // shown.
                           await _DataService.SetMaxUserIdLength(MaxIdLength);
                           // The Original is updated only after the write succeeds. If the write
                           // throws, the button stays enabled for a retry.
                           _MaxIdLengthOriginal = _MaxIdLength;
                           // The busy indicator is hidden before the reboot prompt, so the prompt
                           // does not appear while busy is showing. Declining the prompt keeps the
                           // saved value without rebooting.
                           _DialogService.HideBusy();
                           if (_DialogService.ShowConfirmation("Reboot Required", "Reboot is required for changes to be applied.  Reboot now?"))
                           {
                               await RebootAsync();
                           }
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                       // Runs after both success and failure. After a successful save the pair
                       // matches and the button disables.
                       SetMaxIdLengthCommand.NotifyCanExecuteChanged();
                   },
                   () =>
                   {
                       // Enabled only once loaded and while the edited length differs from the
                       // saved one.
                       return IsLoaded && _MaxIdLength != _MaxIdLengthOriginal;
                   }));
        }
    }

    #endregion

    #region Set Volume

    private RelayCommand _SetVolumeCommand;
    /// <summary>
    /// Saves the volume and then reboots without asking. It differs from the commands that prompt
    /// first; the busy indicator is hidden before the reboot, which shows its own.
    /// </summary>
    public RelayCommand SetVolumeCommand
    {
        get
        {
            return _SetVolumeCommand
                ?? (_SetVolumeCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           // If Volume is null, Volume.Value throws InvalidOperationException. The
                           // catch below then hides busy and shows the error text.
                           await _DataService.SetDeviceVolume(Volume.Value);
                           // The Original is recorded before the reboot. A failing reboot
                           // therefore still leaves the button disabled, since the volume itself
                           // was saved.
                           _VolumeOriginal = _Volume;
                           _DialogService.HideBusy();
                           await RebootAsync();
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                       SetVolumeCommand.NotifyCanExecuteChanged();
                   },
                   () =>
                   {
                       // Compares nullable values, so a cleared volume against a loaded 5 counts
                       // as a change and enables the button.
                       if (IsLoaded) return _Volume != _VolumeOriginal;
                       else return false;
                   }));
        }
    }

    #endregion

    #region Min Time Between Registration

    #region Set Min Time Between Registration

    private RelayCommand _SetMinTimeBetweenRegistrationsCommand;
    /// <summary>
    /// Follows the MaxIdLength pattern: it saves, records the Original, and then offers a reboot.
    /// It also refuses a null value before anything is sent.
    /// </summary>
    public RelayCommand SetMinTimeBetweenRegistrationsCommand
    {
        get
        {
            return _SetMinTimeBetweenRegistrationsCommand
                ?? (_SetMinTimeBetweenRegistrationsCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           // The null case returns before ShowBusy, so no busy indicator needs
                           // hiding. Because the return leaves the lambda, the
                           // NotifyCanExecuteChanged call at the end is skipped and the button
                           // stays enabled.
                           if (!MinTimeBetweenRegistrations.HasValue)
                           {
                               _DialogService.ShowError("Error", "Invalid Min Time Between Registrations value");
                               return;
                           }
                           _DialogService.ShowBusy("Saving Changes ...");
                           // At this point the value is known to be non-null, so .Value cannot
                           // throw.
                           await _DataService.SetMinTimeBetweenRegistrations(MinTimeBetweenRegistrations.Value);
                           _MinTimeBetweenRegistrationsOriginal = _MinTimeBetweenRegistrations;
                           _DialogService.HideBusy();
                           if (_DialogService.ShowConfirmation("Reboot Required", "Reboot is required for changes to be applied.  Reboot now?"))
                           {
                               await RebootAsync();
                           }
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                       SetMinTimeBetweenRegistrationsCommand.NotifyCanExecuteChanged();
                   },
                   () =>
                   {
                       // A loaded 30 edited to 45 enables saving. Clearing the field also enables
                       // it, and the execute step then reports the invalid value.
                       if (IsLoaded) return _MinTimeBetweenRegistrations != _MinTimeBetweenRegistrationsOriginal;
                       else return false;
                   }));
        }
    }

    #endregion

    #endregion

    #region User Settings

    private RelayCommand _SetMustInputUserIDCommand;
    /// <summary>
    /// Saves the must-input-user-ID flag without any reboot handling and then re-checks itself.
    /// </summary>
    public RelayCommand SetMustInputUserIDCommand
    {
        get
        {
            return _SetMustInputUserIDCommand
                ?? (_SetMustInputUserIDCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           // The current flag is sent as it is. Only after this succeeds does the
                           // Original follow it.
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
                   },
                   () =>
                   {
                       // Because the value is a bool, the button is enabled exactly when the flag
                       // has been toggled an odd number of times since the last load or save.
                       return IsLoaded && _MustInputUserID != _MustInputUserIDOriginal;
                   }));
        }
    }

    private RelayCommand _SetLanguageCommand;
    /// <summary>
    /// Saves the display language. Instead of rebooting or prompting, it sets the inherited
    /// RebootRequired flag.
    /// </summary>
    public RelayCommand SetLanguageCommand
    {
        get
        {
            return _SetLanguageCommand
                ?? (_SetLanguageCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           await _DataService.SetDeviceLanguage(SelectedDeviceLanguage);
                           _SelectedDeviceLanguageOriginal = SelectedDeviceLanguage;
                           // This flag is set only after a successful write, so a failed save
                           // leaves it as it was.
                           RebootRequired = true;
                           _DialogService.HideBusy();
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                       SetLanguageCommand.NotifyCanExecuteChanged();
                   },
                   () =>
                   {
                       // Enabled once loaded while the selected language differs from the saved
                       // one.
                       return IsLoaded && _SelectedDeviceLanguageOriginal != _SelectedDeviceLanguage;
                   }));
        }
    }

    private RelayCommand _EnableDisablePowerButton;
    /// <summary>
    /// Sends the current power button value each time it runs. No Original is recorded and no
    /// reboot is requested, so it can run repeatedly with the same value.
    /// </summary>
    public RelayCommand EnableDisablePowerButton
    {
        get
        {
            return _EnableDisablePowerButton
                ?? (_EnableDisablePowerButton = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           // A failure here leaves PowerButtonEnabled showing the value that the
                           // device did not accept.
                           await _DataService.SetPowerButtonEnabled(PowerButtonEnabled);
                           _DialogService.HideBusy();
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                   },
                   () =>
                   {
                       // Always executable, even before LoadDeviceInfo has run.
                       return true;
                   }));
        }
    }

    #endregion

    #region Fingerprint Settings

    private RelayCommand _SetFingerprintThreshold1to1Command;
    /// <summary>
    /// Saves the 1:1 fingerprint threshold and marks RebootRequired. Like volume, a null value
    /// throws at .Value and ends in the error dialog.
    /// </summary>
    public RelayCommand SetFingerprintThreshold1to1Command
    {
        get
        {
            return _SetFingerprintThreshold1to1Command
                ?? (_SetFingerprintThreshold1to1Command = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           await _DataService.SetFingerprintThreshold1to1(FingerprintThreshold1to1.Value);
                           _FingerprintThreshold1to1Original = _FingerprintThreshold1to1;
                           // Set only after a successful write. Failures skip it because the
                           // exception jumps straight to the catch.
                           RebootRequired = true;
                           _DialogService.HideBusy();
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                       SetFingerprintThreshold1to1Command.NotifyCanExecuteChanged();
                   },
                   () =>
                   {
                       // Compares the nullable threshold with its loaded value. For example,
                       // editing 35 to 45 enables the button, and the successful save then
                       // disables it.
                       if (IsLoaded) return _FingerprintThreshold1to1 != _FingerprintThreshold1to1Original;
                       else return false;
                   }));
        }
    }

    private RelayCommand _SetFingerprintThreshold1toNCommand;
    /// <summary>
    /// Has the same flow as the 1:1 command, but for the 1:N fingerprint threshold.
    /// </summary>
    public RelayCommand SetFingerprintThreshold1toNCommand
    {
        get
        {
            return _SetFingerprintThreshold1toNCommand
                ?? (_SetFingerprintThreshold1toNCommand = new RelayCommand(
                   async () =>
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
                   },
                   () =>
                   {
                       // Enabled once loaded while the 1:N threshold differs from the saved value.
                       if (IsLoaded) return _FingerprintThreshold1toN != _FingerprintThreshold1toNOriginal;
                       else return false;
                   }));
        }
    }
    private RelayCommand _SetFingerprintSensorSensitivityCommand;
    /// <summary>
    /// Saves the fingerprint sensor sensitivity and marks RebootRequired, following the threshold
    /// commands.
    /// </summary>
    public RelayCommand SetFingerprintSensorSensitivityCommand
    {
        get
        {
            return _SetFingerprintSensorSensitivityCommand
                ?? (_SetFingerprintSensorSensitivityCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           await _DataService.SetFingerprintSensorSensitivity(SelectedFingerprintSensorSensitivity);
                           _SelectedFingerprintSensorSensitivityOriginal = _SelectedFingerprintSensorSensitivity;
                           RebootRequired = true;
                           _DialogService.HideBusy();
                       }
                       catch (Exception ex)
                       {
                           _DialogService.HideBusy();
                           _DialogService.ShowError("Error", "Error occurred while saving changes. " + ex.Message);
                       }
                       // The command is refreshed through its backing field. The field is already
                       // assigned, because this lambda runs only through the created command.
                       _SetFingerprintSensorSensitivityCommand.NotifyCanExecuteChanged();
                   },
                   () =>
                   {
                       // Enabled once loaded while the selected sensitivity differs from the saved
                       // one.
                       return IsLoaded && _SelectedFingerprintSensorSensitivity != _SelectedFingerprintSensorSensitivityOriginal;
                   }));
        }
    }

    #endregion

    #region PalmSettings

    private RelayCommand _SetPalmThreshold1to1Command;
    /// <summary>
    /// Saves the 1:1 palm threshold and marks RebootRequired. It is not gated on PalmSupported.
    /// </summary>
    public RelayCommand SetPalmThreshold1to1Command
    {
        get
        {
            return _SetPalmThreshold1to1Command
                ?? (_SetPalmThreshold1to1Command = new RelayCommand(
                   async () =>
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
                   },
                   () =>
                   {
                       if (IsLoaded) return _PalmThreshold1to1 != _PalmThreshold1to1Original;
                       else return false;
                   }));
        }
    }
    private RelayCommand _SetPalmThreshold1toNCommand;
    /// <summary>
    /// Saves the 1:N palm threshold through SetPalmThreshold1toNAsync and marks RebootRequired.
    /// Apart from that it follows the other threshold commands.
    /// </summary>
    public RelayCommand SetPalmThreshold1toNCommand
    {
        get
        {
            return _SetPalmThreshold1toNCommand
                ?? (_SetPalmThreshold1toNCommand = new RelayCommand(
                   async () =>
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
                   },
                   () =>
                   {
                       if (IsLoaded) return _PalmThreshold1toN != _PalmThreshold1toNOriginal;
                       else return false;
                   }));
        }
    }

    #endregion

    #region Punch State Commands

    private RelayCommand _SetPunchStateCommand;
    /// <summary>
    /// Saves the punch-state mode, its timeout and its required flag in one call, so all three
    /// Originals are updated together after it succeeds.
    /// </summary>
    public RelayCommand SetPunchStateCommand
    {
        get
        {
            return _SetPunchStateCommand
                ?? (_SetPunchStateCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           _DialogService.ShowBusy("Saving Changes ...");
                           // A null timeout is sent as 0. The Original then records null rather
                           // than 0, so the pair still matches after the save.
                           await _DataService.SetPunchStateAsync(SelectedPunchState, PunchStateTimeout.GetValueOrDefault(), PunchStateRequired);
                           // Each Original is taken from the value that was just sent.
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
                   },
                   () =>
                   {
                       if (IsLoaded && SelectedPunchState != null)
                       {
                           // Saving is disabled while no mode is selected, or when all three
                           // values equal their Originals. For example, keeping the mode but
                           // changing the timeout from 10 to 20 enables the button.
                           if (_SelectedPunchStateValueOriginal == SelectedPunchState.Value && _PunchStateTimeoutOriginal == PunchStateTimeout && _PunchStateRequiredOriginal == PunchStateRequired)
                               return false;
                           return true;
                       }
                       else return false;
                   }));
        }
    }

    #region FKey Command

    private RelayCommand _SetFKeyCommand;
    /// <summary>
    /// Writes all six keys at once, after checking that every key set to a punch-state function has
    /// a distinct state code. There is no dirty check, because the keys are edited in place with no
    /// originals.
    /// </summary>
    public RelayCommand SetFKeysCommand
    {
        get
        {
            return _SetFKeyCommand
                ?? (_SetFKeyCommand = new RelayCommand(
                   async () =>
                   {
                       try
                       {
                           // Collects the state codes of the keys whose function is StatusKey only.
                           // Disabled keys are left out, so their leftover codes cannot cause a
                           // clash.
                           var stateCodes = new List<int?>();
                           if (F1KeyFunction?.KeyFunction == ZKFKeyFunction.StatusKey) stateCodes.Add(F1KeyStateCode);
                           if (F2KeyFunction?.KeyFunction == ZKFKeyFunction.StatusKey) stateCodes.Add(F2KeyStateCode);
                           if (F3KeyFunction?.KeyFunction == ZKFKeyFunction.StatusKey) stateCodes.Add(F3KeyStateCode);
                           if (F4KeyFunction?.KeyFunction == ZKFKeyFunction.StatusKey) stateCodes.Add(F4KeyStateCode);
                           if (F5KeyFunction?.KeyFunction == ZKFKeyFunction.StatusKey) stateCodes.Add(F5KeyStateCode);
                           if (F6KeyFunction?.KeyFunction == ZKFKeyFunction.StatusKey) stateCodes.Add(F6KeyStateCode);
                           // Distinct removes repeats. For example, F1 with code 0, F2 with 1 and
                           // F3 with 0 give the list [0, 1, 0]. Distinct returns [0, 1], and 2 ≠
                           // 3, so the error is shown and nothing is sent.
                           if (stateCodes.Distinct().Count() != stateCodes.Count())
                           {
                               _DialogService.ShowError("Invalid F-Key Values", "All F-Key values must be unique.");
                               return;
                           }
                           _DialogService.ShowBusy("Saving Changes ...");
                           // The keys are written one after another. If a later write throws, the
                           // keys written before it stay saved, and the catch shows the error.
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
                   },
                   () =>
                   {
                       // Enabled whenever the device is loaded, whether or not any key was edited.
                       return IsLoaded;
                   }));
        }
    }

    #endregion

    #endregion

    #endregion
}
