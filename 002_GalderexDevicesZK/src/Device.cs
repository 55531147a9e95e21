using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Galderex.Devices.ZK
{
	/// <summary>
	/// Values are indexes from 0; the Description attribute holds the actual bits-per-second rate.
	/// </summary>
	public enum BaudRates
	{
		[Description("300")]
		BR300 = 0,
		[Description("600")]
		BR600,
		[Description("1200")]
		BR1200,
		[Description("2400")]
		BR2400,
		[Description("4800")]
		BR4800,
		[Description("9600")]
		BR9600,
		[Description("19200")]
		BR19200,
		[Description("28800")]
		BR28800,
		[Description("38400")]
		BR38400,
		[Description("56000")]
		BR56000,
		[Description("57600")]
		BR57600,
		[Description("115200")]
		BR115200,
	}
	/// <summary>
	/// IN to BREAK_IN are numbered 0 to 3 as in their summaries; UNDEFINED and FAILED are set apart
	/// from them at 99 and 201.
	/// </summary>
	public enum RegistrationTypes
	{
		/// <summary>
		/// 0 - LOGTYPE_IN
		/// </summary>
		IN,
		/// <summary>
		/// 1 - LOGTYPE_OUT
		/// </summary>
		OUT,
		/// <summary>
		/// 2 - LOGTYPE_BREAK_OUT
		/// </summary>
		BREAK_OUT,
		/// <summary>
		/// 3 - LOGTYPE_BREAK_IN
		/// </summary>
		BREAK_IN,
		UNDEFINED = 99,
		FAILED = 201
	}
	/// <summary>
	/// Values are bit flags: SERIAL, which is 6, is SERIAL232 (2) combined with SERIAL485 (4).
	/// </summary>
	public enum ConnectionType
	{
		NETWORK = 1,
		SERIAL232 = 2,
		SERIAL485 = 4,
		SERIAL = 6,
		VIRTUAL = 128
	}
	public enum MessageType
	{
		Public = 253,
		Private = 254,
		Reserved = 255
	}
	public enum NetSpeed
	{
		AUTO = 0,
		S10_H = 1,
		S100_H = 2,
		S10_F = 3,
		S100_F = 4,
	}
	public interface IConnection
	{
		ConnectionType TypeOfConnection { get; }
		int DeviceNumber { get; set; }
		int ConnectionTimeout { get; set; }
	}
	public enum WebServerMode
	{
		Unknow = 0,
		Ip,
		Url
	}
	/// <summary>
	/// Each value gives the device file type, and the summaries name the files they stand for.
	/// </summary>
	internal enum DataFileType
	{
        /// <summary>
        /// GLog.dat
        /// </summary>
        AttendandanceLog = 1,
        /// <summary>
        /// template.dat
        /// </summary>
        FingerprintTemplates = 2,
        /// <summary>
        /// OpLog.dat
        /// </summary>
        OperationLog = 4,
        /// <summary>
        /// User.dat
        /// </summary>
        User = 5,
        Sms = 6,
        SmsUser = 7,
        UserExtended = 8,
        /// <summary>
        /// WorkCode.dat
        /// </summary>
        WorkCode = 9,
	}
	/// <summary>
	/// Everything a client can do on one terminal: connection, users, logs, network, Wi-Fi, bells,
	/// enrollment, firmware and options.
	/// </summary>
	public interface IDevice
	{
		IConnection DeviceConnection { get; set; }
		ConnectionType TypeOfConnection { get; }
		bool Connected { get; }
		bool IsRebootRequired { get; }
		string SerialNumber { get; }
		string FirmwareVersion { get; }

		/// <summary>
		/// Returns an enumerator of the types of authentication enabled on the device
		/// </summary>
		ZKAuthenticationType AuthenticationTypes { get; }

		/// <summary>
		/// Returns a class with the enumeration of the template limits of the device
		/// </summary>
		TemplateLimits TemplateLimits { get; }
		/// <summary>
		/// Returns whether or not the device has a face reader
		/// </summary>
		bool HasFaceReader { get; }
		/// <summary>
		/// Returns whether or not the device has a palm reader
		/// </summary>
		bool HasPalmReader { get; }
		/// <summary>
		/// Returns whether or not the device has a fingerprint reader
		/// </summary>
		bool HasFingerprintReader { get; }
		/// <summary>
		/// Returns whether or not the device has a card reader
		/// </summary>
		bool HasCardReader { get; }

		ZKDeviceGeneration DeviceGeneration { get; }
		ZKDeviceModel ZKDeviceModel { get; }

		string DeviceName { get; }
		/// <summary>
		/// Returns string SDKVersion eg. "Ver 3.1.2 May 09 2008"
		/// </summary>
		string SDKVersion { get; }
		/// <summary>
		/// Returns string eg. "ZEM560_TFT Ver 6.60 May 21 2008"
		/// </summary>
		string PlatformVersion { get; }
		/// <summary>
		/// Returns string eg. "6.60 Oct 29 2007"
		/// </summary>
		string FingerprintAlgVersion { get; }
		/// <summary>
		/// Returns string eg. "12.0.2.27"
		/// </summary>
		string FaceAlgVersion { get; }
		/// <summary>
		/// Returns string eg. "12.0.3.17"
		/// </summary>
		string PalmAlgVersion { get; }
		/// <summary>
		/// Indicates whether or not the device shall use an alphanumeric user id system
		/// </summary>
		bool AlphanumbericId { get; }

		/// <summary>
		/// Connect and force initialize
		/// </summary>
		/// <param name="connection"></param>
		void ConnectAndInitialize(IConnection connection);
		/// <summary>
		/// Unlike ConnectAndInitialize, this does not force initialization.
		/// </summary>
		void Connect(IConnection connection);
		void Disconnect();
		void Enable();
		void Disable();

		DateTime GetDateTime();
		void SetDateTime(DateTime dt);

		ZKDateFormat GetDateFormat();
		void SetDateFormat(ZKDateFormat dateFormat);

		void SetDaylightSaving(DateTimePair dates);
		DateTimePair GetDaylightSaving();


		int GetUserCount();
		int GetMaxUserAllowed();
		int GetAdminCount();
		List<ZKUser> GetAllUsers();
		/// <summary>
		/// AddUser and UpdateUser take the whole user, credentials included.
		/// </summary>
		void AddUser(ZKUser user);
		void UpdateUser(ZKUser user);
		void DeleteUser(ZKUser user);
		void DeleteUser(string userID);
		/// <summary>
		/// Sets and reports the number of digits a user ID may have.
		/// </summary>
		long GetMaxUserIdLength();
		void SetMaxUserIdLength(long digits);

		string GetEthernetIPAddress();
		string GetEthernetNetMask();
		string GetEthernetGateway();
		string GetMACAddress();

		BaudRates GetBaudRate();
		void SetBaudRate(BaudRates rate);
		NetSpeed GetNetSpeed();
		void SetNetSpeed(NetSpeed speed);

		string GetMemorySize();
		void UpdateFirmware(string filePath);
		string GetCommunicationAdaptorType();

		int GetAttLogCount();
		int GetMaxAttLogAllowed();
		List<ZKAttendanceLog> GetAllAttendanceLogs();
		void DeleteAllAttendanceLogs();

		bool GetWorkCodeRequired();
		void SetWorkCodeRequired(bool enable);
		int GetWorkCodeInputScreenTimeout();
		void SetWorkCodeInputScreenTimeout(int inputTimeOut);

		bool IsBellEnabled();
		void EnableBell();
		void DisableBell();
		int GetBellDelay();
		void SetBellDelay(int seconds);
		/// <summary>
		/// Enrolls a user's fingerprint. Note: To enroll a digital fingerprint, the pickup of the fingerprint shall be initialized before enrollment.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="fpIndex"></param>
		/// <param name="duress"></param>
		void EnrollFingerprint(ZKUser user, int fpIndex, bool duress, CancellationToken cancellationToken);
		/// <summary>
		/// Options are read and written as strings by name.
		/// </summary>
		string GetSysOption(string optionName);

		void AddWorkCode(ZKWorkCode wc);
		void ClearWorkCodes();
		void DeleteWorkCode(ZKWorkCode wc);

		/// <summary>
		/// Deletes all admin logs
		/// </summary>
		void DeleteAllSuperLogs();
		void SetWebServerIpAndPort(string ip, int port);
		void SetWebServerUrlAndPort(string url, int port);
		List<ZKAdminLog> GetAllSuperLogs();
		List<ZKWorkCode> GetAllWorkCodes();
		void ClearWebServer();

		bool GetAMPMSetting();
		string GetDns1();
		string GetDns2();
		void SetDns1(string dns);
		void SetDns2(string dns);
		IpType GetEthernetIpType();
		int GetMinTimeBetweenRegistrations();
		int GetPort();
		void SetPort(int port);
		void SetEthernetNetMask(string netMask);
		int GetServerPort();
		string GetServerIp();
		string GetServerUrl();
		void SetEthernetGateway(string gateway);
		void SetEthernetIpType(IpType ipType);
		int GetSuperLogCount();
		int GetFingerprintThreshold1to1();
		void SetFingerprintThreshold1to1(int value);
		int GetFingerprintThreshold1toN();
		void SetFingerprintThreshold1toN(int value);
		bool GetUserMustInputEnrollID();
		int GetVolume();
		void SetVolume(int volume);
		WebServerMode GetWebServerMode();
		void Reboot();
		void SetAMPMSetting(bool ampm);
		void StartClock();
		void StopClock();
		void SetEthernetIPAddress(string ipAddress);
		void SetMinTimeBetweenRegistrations(int minTimeBetweenRegistrations);
		void SetSysOption(string optionName, string value);
		void SetUserMustInputEnrollID(bool must);
		void UploadFile(string fileName);
		void UploadFirmware(string fileName);
		void DownloadFile(string deviceFileName, string localSavePath);

		string GetWiFiSSID();
		void SetWiFiSSID(string ssid);
		string GetWiFiPassword();
		void SetWiFiPassword(string password);
		bool GetWiFiInstalled();
		bool GetWiFiEnabled();
		void SetWiFiEnabled(bool enable);
		IpType GetWiFiIpType();
		void SetWiFiIpType(IpType ipType);
		string GetWiFiNetMask();
		void SetWiFiNetMask(string netMask);
		string GetWiFiIPAddress();
		void SetWiFiIPAddress(string ipAddress);
		void SetWiFiGateway(string gateway);
		string GetWiFiGateway();

		bool GetPalmEnabled();
		void SetPalmEnabled(bool enable);
		int GetPalmThreshold1to1();
		void SetPalmThreshold1to1(int value);
		int GetPalmThreshold1toN();
		void SetPalmThreshold1toN(int value);

		bool GetWebServerEnabled();
		void SetWebServerEnabled(bool enable);
		bool GetSslEnabled();
		void SetSslEnabled(bool enable);
		bool GetProxyServerEnabled();
		void SetProxyServerEnabled(bool enable);

		/// <summary>
		/// Returns the devices found, each as a string.
		/// </summary>
		IList<string> SearchDevice();
		bool GetAlphanumericIdEnabled();
		void SetAlphanumericIdEnabled(bool enable);

		bool GetWorkCodeMustBeDefined();
		void SetWorkCodeMustBeDefined(bool enable);

		ZKUser GetUser(string userId);
		List<ZKBellSchedule> GetAllBellSchedules();
		/// <summary>
		/// These enrollment calls take a token so that a capture in progress can be cancelled.
		/// </summary>
		void EnrollPalm(ZKUser user, CancellationToken cancellationToken);
		void EnrollFace(ZKUser user, CancellationToken cancellationToken);
		ZKCardReaderType GetCardReaderType();
		void SetCardReaderType(ZKCardReaderType cardReaderType);
		bool GetFingerprintEnabled();
		void SetFingerprintEnabled(bool enable);
		bool GetFaceEnabled();
		void SetFaceEnabled(bool enable);
		ZKLanguage GetLanguage();
		void SetLanguage(ZKLanguage lang);
		FKey GetF1KeyMapping();
		FKey GetF2KeyMapping();
		FKey GetF3KeyMapping();
		FKey GetF4KeyMapping();
		void SetF1KeyMapping(FKey fKey);
		void SetF2KeyMapping(FKey fKey);
		void SetF3KeyMapping(FKey fKey);
		void SetF4KeyMapping(FKey fKey);
		string GetAllUsersProgress();
		ZKPunchStateMode GetPunchStateModeOption();
		int GetPunchStateTimeoutOption();
		bool GetPunchStateRequiredOption();
		void SetPunchStateOptions(ZKPunchStateMode punchStateMode, int timeout, bool required);
		void SetF5KeyMapping(FKey fKey);
		void SetF6KeyMapping(FKey fKey);
		FKey GetF5KeyMapping();
		FKey GetF6KeyMapping();
		string GetProxyServerIp();
		void SetProxyServerIp(string ip);
		int GetProxyServerPort();
		void SetProxyServerPort(int port);
		void SetBellSchedule(ZKBellSchedule bell);
		void DeleteBellSchedule(ZKBellSchedule bell);
		/// <summary>
		/// Get Card format list returns wiegand format
		/// </summary>
		/// <returns></returns>
		List<CardFormat.ZKCardFormat> GetAllCardFormats();
		bool GetPowerButtonEnabled();
		void SetPowerButtonEnabled(bool enable);
	}
}
