/*
 * Holds one time clock's identity, capacity and reader details for display binding, and exposes a
 * command that enables the device. LoadDeviceInfo copies a DeviceInfoModel into the properties,
 * and their setters raise change notifications. The combined count strings read IsLoaded together
 * with two stored counts, and each algorithm version is shown only when the matching reader flag
 * is set. EnableCommand can run only after LoadDeviceInfo has set IsLoaded and refreshed the
 * command's state.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using NLog;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel;
public class DeviceInfoViewModel : TimeClockAdminViewModelBase
{
    /// <summary>
    /// Only the serial number starts as an empty string; the other string fields stay null until
    /// LoadDeviceInfo assigns them.
    /// </summary>
    private string _SerialNumber = "";
    private string _DeviceName;
    private string _FirmwareVersion;
    private string _PlatformVersion;
    private string _SDKVersion;
    private string _BaudRate;
    private int? _TotalUsers;
    private int? _MaximumUsers;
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
    private RelayCommand _EnableCommand;

    public DeviceInfoViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
    {

    }

    public string SerialNumber
    {
        get => _SerialNumber;
        set => SetProperty(ref _SerialNumber, value, nameof(SerialNumber));
    }
    public string DeviceName
    {
        get => _DeviceName;
        set => SetProperty(ref _DeviceName, value, nameof(DeviceName));
    }
    public string FirmwareVersion
    {
        get => _FirmwareVersion;
        set => SetProperty(ref _FirmwareVersion, value, nameof(FirmwareVersion));
    }
    public string PlatformVersion
    {
        get => _PlatformVersion;
        set
        {
            if (_PlatformVersion == value)
            {
                return;
            }
            _PlatformVersion = value;
            OnPropertyChanged();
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
            OnPropertyChanged();
        }
    }

    public string BaudRate
    {
        get => _BaudRate;
        set => SetProperty(ref _BaudRate, value, nameof(BaudRate));
    }
    public int? TotalUsers
    {
        get => _TotalUsers;
        set
        {
            if (_TotalUsers == value)
            {
                return;
            }
            _TotalUsers = value;
            OnPropertyChanged();
            // TotalMaxUsers has no field of its own, so it must be re-announced whenever either of
            // its two inputs changes, or bound text would keep the old pair.
            OnPropertyChanged(nameof(TotalMaxUsers));
        }
    }
    public int? MaximumUsers
    {
        get => _MaximumUsers;
        set
        {
            if (_MaximumUsers == value)
            {
                return;
            }
            _MaximumUsers = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(TotalMaxUsers));
        }
    }
    /// <summary>
    /// Stays empty before loading; after loading, TotalUsers 12 and MaximumUsers 1000 give "12 /
    /// 1000", while a null count leaves its side blank, as in " / 1000".
    /// </summary>
    public string TotalMaxUsers
    {
        get
        {
            if (!IsLoaded)
            {
                return "";
            }
            return $"{TotalUsers} / {MaximumUsers}";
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
            OnPropertyChanged();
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
            OnPropertyChanged();
            OnPropertyChanged(nameof(TotalAttLogs));
        }
    }
    /// <summary>
    /// Built the same way as TotalMaxUsers: TotalLogs 350 and MaximumLogs 100000 give "350 /
    /// 100000", and the result is empty until IsLoaded is true.
    /// </summary>
    public string TotalAttLogs
    {
        get
        {
            if (!IsLoaded)
            {
                return "";
            }
            return $"{TotalLogs} / {MaximumLogs}";
        }
    }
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
            OnPropertyChanged();
        }
    }
    public bool HasFPReader
    {
        get => _HasFPReader;
        set => SetProperty(ref _HasFPReader, value, nameof(HasFPReader));
    }
    public bool HasCardReader
    {
        get => _HasCardReader;
        set => SetProperty(ref _HasCardReader, value, nameof(HasCardReader));
    }
    public bool HasFaceReader
    {
        get => _HasFaceReader;
        set => SetProperty(ref _HasFaceReader, value, nameof(HasFaceReader));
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
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The getter adds a "v" prefix, so a stored "7.0" reads "v7.0", and it returns empty while
    /// HasFaceReader is false. The setter has no equality check, so every assignment raises a
    /// notification.
    /// </summary>
    public string FaceAlgVersion
    {
        get
        {
            if (!HasFaceReader)
            {
                return "";
            }
            return "v" + _FaceAlgVersion;
        }
        set
        {
            _FaceAlgVersion = value;
            OnPropertyChanged();
        }
    }

    public string PalmAlgVersion
    {
        get
        {
            if (!HasPalmReader)
            {
                return "";

            }
            return "v" + _PalmAlgVersion;
        }
        set
        {
            _PalmAlgVersion = value;
            OnPropertyChanged();
        }
    }
    public string FingerprintAlgVersion
    {
        get
        {
            if (!HasFPReader)
            {
                return "";
            }
            return "v" + _FingerprintAlgVersion;
        }
        set
        {
            _FingerprintAlgVersion = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The command is built lazily on first access and then reused. The busy indicator is hidden on
    /// both the success path and the failure path, and the exception text is appended to the error
    /// dialog.
    /// </summary>
    public RelayCommand EnableCommand => _EnableCommand ??= new RelayCommand(() =>
    {
        try
        {
            _DialogService.ShowBusy("Enabling ...");
            _DataService.EnableDevice();
            _DialogService.HideBusy();
        }
        catch (Exception e)
        {
            _DialogService.HideBusy();
            _DialogService.ShowError("Error", "Error occurred while enabling device. " + e.Message);
        }
    },
    () =>
    {
        // WPF re-queries this only when NotifyCanExecuteChanged is called, which LoadDeviceInfo
        // does after setting IsLoaded.
        return IsLoaded;
    });
    internal override void LoadDeviceInfo(DeviceInfoModel info)
    {
        // IsLoaded is set before any count is assigned, so the notifications for TotalMaxUsers and
        // TotalAttLogs already produce the "x / y" text instead of an empty string.
        IsLoaded = true;
        SerialNumber = info.SerialNumber;
        DeviceName = info.DeviceName;
        FirmwareVersion = info.FirmwareVersion;
        PlatformVersion = info.PlatformVersion;
        SDKVersion = info.SDKVersion;
        BaudRate = info.BaudRate;
        // Maximums are set before totals, but each setter re-announces the combined string, so the
        // final text reflects both values regardless of order.
        MaximumUsers = info.MaximumUsers;
        TotalUsers = info.TotalUsers;
        MaximumLogs = info.MaximumLogs;
        TotalLogs = info.TotalLogs;
        TotalSuperLogs = info.TotalSuperLogs;
        HasFPReader = info.HasFingerprintReader;
        HasCardReader = info.HasCardReader;
        HasFaceReader = info.HasFaceReader;
        HasPalmReader = info.HasPalmReader;
        // Reader flags changing does not notify the version properties. Assigning the versions
        // after the flags makes their setters raise notifications, so the "v"-prefixed or empty
        // text follows the new flags.
        FaceAlgVersion = info.FaceAlgVersion;
        PalmAlgVersion = info.PalmAlgVersion;
        FingerprintAlgVersion = info.FingerprintAlgVersion;
        // Both commands are told to re-evaluate CanExecute now that IsLoaded is true; otherwise
        // their bound controls would stay disabled.
        RebootCommand.NotifyCanExecuteChanged();
        EnableCommand.NotifyCanExecuteChanged();
    }

}
