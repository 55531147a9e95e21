/*
 * Declares the contract the admin tool uses to work with one time-clock terminal: reading device
 * info and settings, changing settings one at a time, managing users and their fingerprint, palm
 * and face enrolments, work codes, bell schedules, attendance and admin logs, and moving files and
 * firmware. Most members return a Task for callers to await. The Connection and DeviceUsers
 * properties are settable, so one instance carries the current connection and user list from call
 * to call.
 */
using System;
using Galderex.Devices.ZK;
using Galderex.Devices.ZK.CardFormat;
using System.Threading.Tasks;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TimeClockAdmin.Services;

public interface IDeviceDataService
{
    DeviceUserModelList DeviceUsers { get; set; }
    List<ZKDateFormat> DateFormatList { get; }

    IConnection Connection { get; set; }

    Task Reboot();
    Task EnableDevice();
    Task<DeviceInfoModel> GetDeviceInfoAsync();
    Task<DeviceSettingsModel> GetDeviceSettingsAsync();
    Task SetDeviceVolume(int volume);
    Task SetMustInputUserId(bool must);
    Task SetFingerprintThreshold1to1(int threshold);
    Task SetFingerprintThreshold1toN(int threshold);
    Task SetMaxUserIdLength(long idLength);
    Task SetMinTimeBetweenRegistrations(int minTimeBetweenRegistrations);
    Task SetDeviceEthernetNetworkSettingsAsync(NetworkSetting settings);
    Task<List<ZKAdminLog>> DownloadSuperLogsAsync();
    Task ClearSuperLogsAsync();
    Task<List<ZKAttendanceLog>> DownloadAttendanceLogsAsync();
    Task ClearAttendanceLogsAsync();
    Task<DeviceDateTimeModel> GetDateAndTimeInfoAsync();
    Task<DateTime> GetDateAndTimeAsync();
    /// <summary>
    /// Unlike the other setters it returns a DateTime, so callers receive a value from the call and
    /// not only its completion.
    /// </summary>
    Task<DateTime> SetDateAndTimeAsync(DateTime dt);
    Task SetDateFormat(ZKDateFormat dateFormat);
    Task Set24HrFormat(bool timeFormat24Hours);
    Task<DeviceUserModelList> GetDeviceUsersAsync();
    Task UpdateDeviceUsersAsync(DeviceUserModelList deviceUsers);
    Task DeleteDeviceUsersAsync(DeviceUserModelList deviceUsers);
    Task AddDeviceUserAsync(DeviceUserModel deviceUser);
    /// <summary>
    /// Only fingerprint enrolment takes a slot number; AddPalmAsync and AddFaceAsync take just the
    /// user and a CancellationToken.
    /// </summary>
    Task AddFingerprintAsync(DeviceUserModel deviceUser, int fingerprintNum, CancellationToken cancellationToken);
    Task<bool> IsBellEnabled();
    Task EnableBell();
    Task DisableBell();
    Task<int> GetBellDelay();
    Task SetBellDelay(int seconds);
    /// <summary>
    /// Reads three work-code settings in one call, but each is written through its own setter, such
    /// as SetWorkCodeRequired, SetWorkCodeInputTimeout or SetWorkCodeMustBeDefined.
    /// </summary>
    Task<(bool workCodeRequired, int workCodeInputTimeout, bool workCodeMustBeDefined)> GetWorkCodeSettings();
    Task SetWorkCodeRequired(bool enabled);
    Task<IList<WorkCodeModel>> GetWorkCodes();
    Task DeleteWorkCodesAsync(WorkCodeModelList workCodes);
    Task UpdateWorkCodeAsync(WorkCodeModel wc);
    Task AddWorkCodeAsync(WorkCodeModel wc);
    Task<List<ZKAttendanceLog>> GetAllAttendanceLogsAsync();
    Task DeleteAttendanceLogsAsync();
    Task<string> GetOptionAsync(string optionName);
    /// <summary>
    /// The value may be null here, while GetOptionAsync declares a non-null string result.
    /// </summary>
    Task SetOptionAsync(string optionName, string? optionValue);
    /// <summary>
    /// This method and UploadFirmware are synchronous void methods, unlike UploadFile, so callers
    /// get no Task to await or observe for failure.
    /// </summary>
    void DownloadFile(string deviceFileName, string saveFilePath);
    Task UploadFile(string fileName);
    void UploadFirmware(string fileName);
    void Cancel();
    /// <summary>
    /// The interface does not derive from IDisposable, so a using statement on this type does not
    /// apply and callers must call Dispose themselves.
    /// </summary>
    void Dispose();

    Task SetDeviceWiFiSettingsAsync(WiFiSetting settings);
    Task SetDeviceWiFiNetworkSettingsAsync(NetworkSetting settings);
    Task SetWebServerSettingsAsync(WebServerSetting settings);
    Task SetPalmReaderEnabled(bool enabled);
    Task SetFingerprintReaderEnabled(bool enabled);
    Task SetFaceReaderEnabled(bool enabled);
    Task SetPalmThreshold1to1(int threshold);
    Task SetPalmThreshold1toNAsync(int threshold);
    Task<ObservableCollection<string>> SearchDevicesAsync();
    Task SetWorkCodeInputTimeout(int workCodeInputTimeout);
    Task UpdateWorkCodesAsync(WorkCodeModelList workCodes);
    Task SetWorkCodeMustBeDefined(bool enabled);
    Task<ObservableCollection<BellSchedule>> GetBellSchedule();
    Task AddBellScheduleAsync(BellSchedule bellSchedule);
    Task DeleteBellSchedulesAsync(IList<BellSchedule> bellSchedules);
    Task AddPalmAsync(DeviceUserModel deviceUser, CancellationToken cancellationToken);
    Task AddFaceAsync(DeviceUserModel deviceUser, CancellationToken cancellationToken);
    Task SetDeviceLanguage(ZKLanguage lang);
    Task SetF1KeyAsync(FKey fKey);
    Task SetF2KeyAsync(FKey fKey);
    Task SetF3KeyAsync(FKey fKey);
    Task SetF4KeyAsync(FKey fKey);
    /// <summary>
    /// Synchronous and nullable, so callers must handle a null result.
    /// </summary>
    string? GetDeviceUserDownloadProgress();
    Task SetPunchStateAsync(PunchStateTypeModel punchState, int timeout, bool required);
    Task SetF5KeyAsync(FKey fKey);
    Task SetF6KeyAsync(FKey fKey);
    Task<ObservableCollection<ZKCardFormat>> GetCardFormats();
    Task SetCardReaderType(CardReaderType type);
    Task SetPowerButtonEnabled(bool enable);

    Task SetFingerprintSensorSensitivity(FingerprintSensorSensitivity sensitivity);
}
