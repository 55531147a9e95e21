/*
 * Implements IDevice by turning each request into calls on one shared SDK client: named system
 * options and numbered device-info codes are read and written, and their raw strings and ints are
 * converted to the library's enums, records and flags. Connect comes first; on the first connect
 * with a given connection object it runs Initialize, which caches the terminal's identity, reader
 * capabilities and template limits in properties. Every SDK result goes through Check, which logs
 * the failing call and throws DeviceException. Network setters mark a reboot as required until
 * Reboot succeeds, and GetAllUsers posts progress in a volatile field that other threads can poll.
 */
using Galderex.Devices.ZK.CardFormat;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Terminal;

namespace Galderex.Devices.ZK
{
	/// <summary>
	/// IDevice over the terminal's communication SDK: each call becomes the terminal's calls, and
	/// the terminal's raw values become the library's types. A failed call throws DeviceException
	/// with the SDK's return code; a terminal that can't be reached or refuses the password throws
	/// DeviceConnectionException.
	/// </summary>
	public class ZKDevice : IDevice
	{
		/// <summary>
		/// Passed as the first argument of every DeviceException that Check throws; the SDK's own
		/// return code goes alongside it.
		/// </summary>
		private const int CALL_FAILED = 1;

		/// <summary>
		/// The option keys of ZKDeviceOption, by its values.
		/// </summary>
		private static readonly string[] _OptionKeys = { "DATEFMT", "VOICEON", "BELLON", "VOLUME", "IDMUSTINPUT", "SHOWSCORE", "THRESHOLD", "BAUDRATE", "NetSpeed", "RS485ON" };

		/// <summary>
		/// The terminal's data files by the names they are asked for with.
		/// </summary>
		private static readonly Dictionary<string, DataFileType> _DataFiles = new Dictionary<string, DataFileType>(StringComparer.OrdinalIgnoreCase)
		{
			{ "GLog.dat", DataFileType.AttendandanceLog },
			{ "template.dat", DataFileType.FingerprintTemplates },
			{ "OpLog.dat", DataFileType.OperationLog },
			{ "User.dat", DataFileType.User },
			{ "WorkCode.dat", DataFileType.WorkCode },
		};

		/// <summary>
		/// Used only for errors and warnings: connection failures, failed SDK calls and card format
		/// rows that are dropped.
		/// </summary>
		private readonly ILogger _Logger;
		/// <summary>
		/// Every method here goes through this one client, so all calls share its connection and
		/// its last-error state, which Check and Connect read right after a failed call.
		/// </summary>
		private readonly TerminalClient _Sdk = new TerminalClient();
		/// <summary>
		/// One instance for the object's lifetime; Initialize resets and refills it in place, so a
		/// reference taken from TemplateLimits sees later reinitialisations.
		/// </summary>
		private readonly TemplateLimits _TemplateLimits = new TemplateLimits();
		/// <summary>
		/// Cleared when Connect receives a different connection object and set only as the last
		/// step of Initialize, so an Initialize that throws partway leaves it false and the next
		/// Connect retries.
		/// </summary>
		private bool _Initialized;
		/// <summary>
		/// Set by each write made through SetNetOption and cleared only after RestartDevice
		/// succeeds.
		/// </summary>
		private bool _RebootRequired;
		/// <summary>
		/// Chosen in Initialize from the fingerprint algorithm info code and stamped on every
		/// fingerprint that ReadUser builds.
		/// </summary>
		private ZKFingerprintVer _FingerprintVersion;
		/// <summary>
		/// Volatile so that another thread polling GetAllUsersProgress sees the latest string
		/// without a lock.
		/// </summary>
		private volatile string _AllUsersProgress;

		public ZKDevice(ILogger logger)
		{
			_Logger = logger;
		}

		#region Connection and identity
		/// <summary>
		/// Null until the first Connect; TypeOfConnection and GetCommunicationAdaptorType read
		/// through it.
		/// </summary>
		public IConnection DeviceConnection { get; set; }
		public ConnectionType TypeOfConnection => DeviceConnection.TypeOfConnection;
		/// <summary>
		/// Reports the SDK client's own state rather than a stored flag, so a dropped link shows
		/// here.
		/// </summary>
		public bool Connected => _Sdk.IsConnected;
		public bool IsRebootRequired => _RebootRequired;
		public string SerialNumber { get; private set; }
		public string FirmwareVersion { get; private set; }
		/// <summary>
		/// Built once in Initialize from the four reader flags; General and Password are always
		/// included.
		/// </summary>
		public ZKAuthenticationType AuthenticationTypes { get; private set; }
		public TemplateLimits TemplateLimits => _TemplateLimits;
		public bool HasFaceReader { get; private set; }
		public bool HasPalmReader { get; private set; }
		public bool HasFingerprintReader { get; private set; }
		public bool HasCardReader { get; private set; }
		public ZKDeviceGeneration DeviceGeneration { get; private set; }
		public ZKDeviceModel ZKDeviceModel { get; private set; }
		public string DeviceName { get; private set; }
		public string SDKVersion { get; private set; }
		public string PlatformVersion { get; private set; }
		public string FingerprintAlgVersion { get; private set; }
		public string FaceAlgVersion { get; private set; }
		public string PalmAlgVersion { get; private set; }
		/// <summary>
		/// Cached at Initialize; SetAlphanumericIdEnabled writes only to the terminal and does not
		/// refresh this value.
		/// </summary>
		public bool AlphanumbericId { get; private set; }

		/// <summary>
		/// Initialize runs here even when Connect has just run it, so identity is always read
		/// fresh, including on reconnects that reuse the same connection object.
		/// </summary>
		public void ConnectAndInitialize(IConnection connection)
		{
			Connect(connection);
			Initialize();
		}

		/// <summary>
		/// Reads the terminal's identity on the first connection to it; ConnectAndInitialize reads
		/// it again.
		/// </summary>
		public void Connect(IConnection connection)
		{
			// Compares references, not values: a new NetworkConnection with the same host and port
			// still counts as different and forces Initialize, while passing the same object again
			// skips it.
			if (!ReferenceEquals(connection, DeviceConnection)) { _Initialized = false; }
			DeviceConnection = connection;
			bool ok;
			string target;
			// Any connection that is not a NetworkConnection is cast to Serial232Connection, so
			// any other IConnection type throws InvalidCastException here.
			if (connection is NetworkConnection net)
			{
				target = net.Host + ":" + net.Port;
				// The password is set on the client before the connect call so that the connection
				// attempt uses it.
				_Sdk.SetCommPassword(net.Password);
				ok = _Sdk.ConnectNet(net.Host, net.Port);
			}
			else
			{
				Serial232Connection serial = (Serial232Connection)connection;
				target = "COM" + serial.SerialPort;
				// The baud rate goes to the SDK as the number in its Description text, e.g. a
				// member described as "9600" passes 9600; a non-numeric description throws
				// FormatException.
				ok = _Sdk.ConnectSerial(serial.SerialPort, serial.DeviceNumber, int.Parse(Description(serial.BoudRate)));
			}
			if (!ok)
			{
				// The error code is read right after the failed connect, before any other call on
				// the client can replace it.
				_Sdk.GetLastError(out int code);
				_Logger.Error("Unable to connect to {0} (return code {1})", target, code);
				// Only ErrRefused gives the password message; every other code is reported as an
				// unreachable terminal.
				throw new DeviceConnectionException(code, code == TerminalClient.ErrRefused
					? "The terminal at " + target + " refused the comm password"
					: "Unable to reach the terminal at " + target);
			}
			// Reached only after a successful connect, so identity is read only from a terminal
			// that answered.
			if (!_Initialized) { Initialize(); }
		}

		public void Disconnect()
		{
			// Leaves _Initialized alone, so a later Connect with the same object reuses the cached
			// identity.
			_Sdk.Disconnect();
		}

		/// <summary>
		/// Order matters: DeviceGeneration needs FirmwareVersion, and AuthenticationTypes needs the
		/// four reader flags, so those are read first. Any failing read throws through Check,
		/// leaving some properties updated and _Initialized false.
		/// </summary>
		private void Initialize()
		{
			SerialNumber = GetOption("~SerialNumber");
			FirmwareVersion = GetOption("~FirmwareVersion");
			DeviceName = GetOption("~DeviceName");
			// A DeviceName that matches no ZKDeviceModel member falls back to ZKDevice.
			ZKDeviceModel = Enum.TryParse(DeviceName, out ZKDeviceModel model) ? model : ZKDeviceModel.ZKDevice;
			DeviceGeneration = ToGeneration(FirmwareVersion);
			Check(_Sdk.GetSDKVersion(out string sdkVersion), "GetSDKVersion");
			SDKVersion = sdkVersion;
			PlatformVersion = GetOption("~Platform");
			HasFingerprintReader = GetFlag("~FingerprintReader");
			HasFaceReader = GetFlag("~FaceReader");
			HasPalmReader = GetFlag("~PalmReader");
			HasCardReader = GetFlag("~CardReader");
			int fpAlg = GetInfo(ZKDeviceInfoCode.FingerprintAlgVersion);
			// Any value other than 1 or 2, including 0, takes the last branch: the text "7.0" but
			// a fingerprint version of NONE.
			FingerprintAlgVersion = fpAlg == 2 ? "10.0" : fpAlg == 1 ? "9.3" : "7.0";
			_FingerprintVersion = fpAlg == 2 ? ZKFingerprintVer.VER10 : fpAlg == 1 ? ZKFingerprintVer.VER9 : ZKFingerprintVer.NONE;
			FaceAlgVersion = GetOption("~FaceAlgVersion");
			PalmAlgVersion = GetOption("~PalmAlgVersion");
			AlphanumbericId = GetAlphanumericIdEnabled();
			// For example, a terminal with only fingerprint and card readers gets General |
			// Password | Fingerprint | Card; a missing reader adds 0.
			AuthenticationTypes = ZKAuthenticationType.General | ZKAuthenticationType.Password
				| (HasFingerprintReader ? ZKAuthenticationType.Fingerprint : 0)
				| (HasFaceReader ? ZKAuthenticationType.Face : 0)
				| (HasPalmReader ? ZKAuthenticationType.PalmPrint : 0)
				| (HasCardReader ? ZKAuthenticationType.Card : 0);
			// Reset clears the values left from an earlier terminal before the four counts are
			// read again.
			_TemplateLimits.Reset();
			_TemplateLimits.FingerprintCount = GetInt("~MaxFingerprintCount");
			_TemplateLimits.FaceCount = GetInt("~MaxFaceCount");
			_TemplateLimits.PalmCount = GetInt("~MaxPalmCount");
			_TemplateLimits.CardCount = GetInt("~MaxCardCount");
			// Set last, so only a complete run counts as initialised.
			_Initialized = true;
		}

		/// <summary>
		/// Terminals from firmware 8 on are of the newer generation, e.g. "Ver 8.0.4" is
		/// ZKTechnologyNew and "Ver 6.60" ZKTechnologyOld.
		/// </summary>
		private static ZKDeviceGeneration ToGeneration(string firmware)
		{
			// Takes the first run of digits anywhere in the text, e.g. "10.2" gives 10, which is
			// the new generation; a null or digit-free string gives Unknown.
			Match major = Regex.Match(firmware ?? "", @"\d+");
			if (!major.Success) { return ZKDeviceGeneration.Unknown; }
			return int.Parse(major.Value) >= 8 ? ZKDeviceGeneration.ZKTechnologyNew : ZKDeviceGeneration.ZKTechnologyOld;
		}

		/// <summary>
		/// Does nothing when not connected, so that a caller's cleanup after a failed Connect
		/// leaves the connection error to be seen.
		/// </summary>
		public void Enable()
		{
			if (Connected) { Check(_Sdk.EnableDevice(true), "EnableDevice"); }
		}

		/// <summary>
		/// Unlike Enable, this calls the SDK even when disconnected, so it fails and throws there.
		/// </summary>
		public void Disable() => Check(_Sdk.EnableDevice(false), "DisableDevice");

		public void Reboot()
		{
			Check(_Sdk.RestartDevice(), "RestartDevice");
			// Reached only when RestartDevice succeeded, because Check throws first otherwise.
			_RebootRequired = false;
		}

		public IList<string> SearchDevice()
		{
			// The addresses are returned in the order the SDK gives them.
			Check(_Sdk.SearchDevice(out string[] addresses), "SearchDevice");
			return addresses.ToList();
		}

		public string GetMemorySize() => GetOption("~MemorySize");
		/// <summary>
		/// The connection type's enum name, not anything read from the terminal.
		/// </summary>
		public string GetCommunicationAdaptorType() => TypeOfConnection.ToString();
		#endregion

		#region Date and time
		public DateTime GetDateTime()
		{
			// The terminal's clock value, as the SDK returns it.
			Check(_Sdk.GetDeviceTime(out DateTime time), "GetDeviceTime");
			return time;
		}

		public void SetDateTime(DateTime dt) => Check(_Sdk.SetDeviceTime(dt), "SetDeviceTime");
		public void StartClock() => Check(_Sdk.SetClockRunning(true), "StartClock");
		public void StopClock() => Check(_Sdk.SetClockRunning(false), "StopClock");
		/// <summary>
		/// The DATEFMT option must hold an integer; any other text throws FormatException.
		/// </summary>
		public ZKDateFormat GetDateFormat() => new ZKDateFormat(int.Parse(GetOption(ZKDeviceOption.DateFormat)));
		public void SetDateFormat(ZKDateFormat dateFormat) => SetOption(ZKDeviceOption.DateFormat, dateFormat.DeviceValue.ToString());
		public bool GetAMPMSetting() => GetInfo(ZKDeviceInfoCode.TimeFormat) == 1;
		public void SetAMPMSetting(bool ampm) => SetInfo(ZKDeviceInfoCode.TimeFormat, ampm ? 1 : 0);

		/// <summary>
		/// An empty value for either end gives DateTime.MinValue for that end.
		/// </summary>
		public DateTimePair GetDaylightSaving() => new DateTimePair(ToDate(GetOption("DSTStart")), ToDate(GetOption("DSTEnd")));

		public void SetDaylightSaving(DateTimePair dates)
		{
			// Both ends are written in the pattern ToDate parses, so a round trip keeps minutes
			// and drops seconds.
			SetOption("DSTStart", dates.DateFrom.ToString("yyyy-MM-dd HH:mm"));
			SetOption("DSTEnd", dates.DateTo.ToString("yyyy-MM-dd HH:mm"));
		}

		/// <summary>
		/// An empty or null option means no date and gives MinValue; any other text must match the
		/// pattern exactly, or ParseExact throws FormatException.
		/// </summary>
		private static DateTime ToDate(string value) => string.IsNullOrEmpty(value) ? DateTime.MinValue : DateTime.ParseExact(value, "yyyy-MM-dd HH:mm", null);
		#endregion

		#region Users and credentials
		public int GetUserCount() => GetInt("UserCount");
		public int GetMaxUserAllowed() => GetInt("~MaxUserCount");
		public int GetAdminCount() => GetInt("AdminCount");
		/// <summary>
		/// Read as an int but handed out as a long; SetMaxUserIdLength casts back to int, so values
		/// beyond the int range wrap.
		/// </summary>
		public long GetMaxUserIdLength() => GetInfo(ZKDeviceInfoCode.PIN2Width);
		public void SetMaxUserIdLength(long digits) => SetInfo(ZKDeviceInfoCode.PIN2Width, (int)digits);
		public bool GetAlphanumericIdEnabled() => GetInfo(ZKDeviceInfoCode.PinAlphanumericEnabled) == 1;
		public void SetAlphanumericIdEnabled(bool enable) => SetInfo(ZKDeviceInfoCode.PinAlphanumericEnabled, enable ? 1 : 0);

		/// <summary>
		/// While this runs, GetAllUsersProgress reads "done/total" from any thread.
		/// </summary>
		public List<ZKUser> GetAllUsers()
		{
			// All IDs are fetched first; their count is the total in the progress text.
			Check(_Sdk.GetAllUserIds(out string[] ids), "GetAllUserIds");
			List<ZKUser> users = new List<ZKUser>();
			try
			{
				for (int i = 0; i < ids.Length; i++)
				{
					// Progress is posted before user i is read, so with three users it reads "0/3"
					// during the first and never reaches "3/3".
					_AllUsersProgress = i + "/" + ids.Length;
					users.Add(ReadUser(ids[i]));
				}
			}
			finally
			{
				// Cleared in finally, so pollers see null after a failed read as well as after
				// success.
				_AllUsersProgress = null;
			}
			return users;
		}

		/// <summary>
		/// Null when no GetAllUsers is running.
		/// </summary>
		public string GetAllUsersProgress() => _AllUsersProgress;

		public ZKUser GetUser(string userId) => ReadUser(userId);
		public void AddUser(ZKUser user) => WriteUser(user);
		public void UpdateUser(ZKUser user) => WriteUser(user);
		public void DeleteUser(ZKUser user) => DeleteUser(user.ID);
		/// <summary>
		/// Removes the user by ID alone; the ZKUser overload passes only user.ID.
		/// </summary>
		public void DeleteUser(string userID) => Check(_Sdk.DeleteUser(userID), "DeleteUser " + userID);

		private ZKUser ReadUser(string userId)
		{
			// One call returns all of the user's details; biometrics are read by the calls below.
			Check(_Sdk.GetUserInfo(userId, out int internalId, out string name, out string password, out int privilege, out bool enabled,
				out long card, out int verifyStyle, out int[] timeZones), "GetUserInfo " + userId);
			// internalId is cast to ushort, so values above 65535 wrap; a card number of 0 becomes
			// null.
			ZKUser user = new ZKUser((ushort)internalId, userId, name, true, enabled, new ZKPrivilege(privilege), timeZones,
				(VerificationTypes)verifyStyle, password, card == 0 ? null : card);
			// flags runs parallel to the fingerprint slots, one entry per slot index.
			ZKTemplate template = ReadTemplate(userId, out int[] flags);
			for (int i = 0; i < template.Fingerprints.Length; i++)
			{
				if (template.HasFingerprint(i))
				{
					// Only the lowest bit of the slot's flag sets Valid: 1 and 3 are valid, 0 and
					// 2 are not.
					user.Fingerprints.Add(new ZKFingerprint() { Index = i, Template = template.Fingerprints[i], Valid = (flags[i] & 1) != 0, Version = _FingerprintVersion });
				}
			}
			user.Face = template.Face;
			// The palm is read by its own call after the fingerprints and face.
			Check(_Sdk.GetUserPalm(userId, out string[] palm), "GetUserPalm " + userId);
			user.Palm = palm;
			return user;
		}

		/// <summary>
		/// The user's stored fingerprints by finger slot and face, in one ZKTemplate.
		/// </summary>
		private ZKTemplate ReadTemplate(string userId, out int[] flags)
		{
			// flags comes straight from the SDK and goes back to ReadUser; WriteUser discards it.
			Check(_Sdk.GetUserTemplates(userId, out string[] fingerprints, out flags), "GetUserTemplates " + userId);
			Check(_Sdk.GetUserFace(userId, out string face), "GetUserFace " + userId);
			return new ZKTemplate(fingerprints, null, null, face);
		}

		/// <summary>
		/// Writes the user's details, then the fingerprints and face when they differ from the
		/// stored ones, then the palm.
		/// </summary>
		private void WriteUser(ZKUser user)
		{
			// A null privilege or card is sent as 0; ReadUser turns card 0 back into null, so the
			// two methods agree.
			Check(_Sdk.SetUserInfo(user.ID, user.Name, user.Password, user.Privilege?.AsInt ?? 0, user.Enabled, user.CardNumber ?? 0,
				(int)user.TypeOfVerification, user.TimeZones), "SetUserInfo " + user.ID);
			// Ten finger slots; a fingerprint whose Index is outside 0–9 throws
			// IndexOutOfRangeException.
			string[] fingerprints = new string[10];
			int[] flags = new int[10];
			// A null Fingerprints list counts as empty, leaving all ten slots null with flag 0.
			foreach (ZKFingerprint fp in user.Fingerprints ?? new List<ZKFingerprint>())
			{
				fingerprints[fp.Index] = fp.Template;
				flags[fp.Index] = fp.Valid ? 1 : 0;
			}
			// The stored templates are read back and compared through ZKTemplate, so slot and face
			// writes happen only when Modified reports a change.
			ZKTemplate stored = ReadTemplate(user.ID, out _);
			stored.Update(new ZKTemplate(fingerprints, null, null, user.Face));
			if (stored.Modified)
			{
				// Every slot is written once: set when the merged template has a fingerprint
				// there, otherwise deleted; flags come from the user's list, and are 0 for slots
				// it lacks.
				for (int i = 0; i < stored.Fingerprints.Length; i++)
				{
					Check(stored.HasFingerprint(i)
						? _Sdk.SetUserTemplate(user.ID, i, flags[i], stored.Fingerprints[i])
						: _Sdk.DeleteUserTemplate(user.ID, i), "SetUserTemplate " + user.ID);
				}
				// The face is written from the merged template, even when it is null.
				Check(_Sdk.SetUserFace(user.ID, stored.Face), "SetUserFace " + user.ID);
			}
			// The palm is written on every call, whether or not it changed.
			Check(_Sdk.SetUserPalm(user.ID, user.Palm), "SetUserPalm " + user.ID);
		}
		#endregion

		#region Enrollment
		public void EnrollFingerprint(ZKUser user, int fpIndex, bool duress, CancellationToken cancellationToken)
		{
			// Duress enrollment passes flag 3, normal enrollment 1; when cancelled, the user
			// object is left as it was.
			if (!Enroll(user, Biometric.Fingerprint, fpIndex, duress ? 3 : 1, cancellationToken)) { return; }
			// Read back from the terminal so the local template is the one that was stored; First
			// throws InvalidOperationException when nothing came back at that index.
			ZKFingerprint enrolled = ReadUser(user.ID).Fingerprints.First(f => f.Index == fpIndex);
			// Any old entries at the index are removed before the new one is added, so each index
			// appears once.
			user.Fingerprints.RemoveAll(f => f.Index == fpIndex);
			user.Fingerprints.Add(enrolled);
		}

		public void EnrollFace(ZKUser user, CancellationToken cancellationToken)
		{
			// ReadUser loads the whole user, fingerprints included, only to take the face from it.
			if (Enroll(user, Biometric.Face, 0, 1, cancellationToken)) { user.Face = ReadUser(user.ID).Face; }
		}

		public void EnrollPalm(ZKUser user, CancellationToken cancellationToken)
		{
			// Like EnrollFace, this keeps only the palm from a full ReadUser.
			if (Enroll(user, Biometric.Palm, 0, 1, cancellationToken)) { user.Palm = ReadUser(user.ID).Palm; }
		}

		/// <summary>
		/// Waits for the capture at the terminal; returns false, with nothing stored, when the
		/// token is cancelled first.
		/// </summary>
		private bool Enroll(ZKUser user, Biometric kind, int finger, int flag, CancellationToken cancellationToken)
		{
			// Polls every 50 ms. WaitOne on the token's handle returns early on cancellation, so a
			// cancel is seen without waiting out the interval. There is no time limit: the loop
			// ends only on completion, on cancellation, or when a state call fails.
			// CancelOperation's result is not checked, so cancelling never throws.
			Check(_Sdk.StartEnroll(user.ID, kind, finger, flag), "StartEnroll " + user.ID);
			while (true)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					_Sdk.CancelOperation();
					return false;
				}
				Check(_Sdk.GetEnrollState(out bool done), "GetEnrollState " + user.ID);
				if (done) { return true; }
				cancellationToken.WaitHandle.WaitOne(50);
			}
		}
		#endregion

		#region Attendance and admin logs
		/// <summary>
		/// Counts come from named options and must parse as integers.
		/// </summary>
		public int GetAttLogCount() => GetInt("AttLogCount");
		public int GetMaxAttLogAllowed() => GetInt("~MaxAttLogCount");
		public int GetSuperLogCount() => GetInt("AdminLogCount");

		public List<ZKAttendanceLog> GetAllAttendanceLogs()
		{
			Check(_Sdk.GetAttLogs(out AttLogRecord[] logs), "GetAttLogs");
			// A State that RegistrationTypes does not define becomes UNDEFINED, while VerifyMode
			// is cast unchecked, so unknown values pass through as unnamed enum values.
			return logs.Select(l => new ZKAttendanceLog()
			{
				UserID = l.UserId,
				RegistrationTime = l.Time,
				RegistrationType = Enum.IsDefined(typeof(RegistrationTypes), l.State) ? (RegistrationTypes)l.State : RegistrationTypes.UNDEFINED,
				VerificationType = (VerificationTypes)l.VerifyMode,
				JobCode = l.WorkCode,
			}).ToList();
		}

		/// <summary>
		/// Clears every attendance record on the terminal in one call.
		/// </summary>
		public void DeleteAllAttendanceLogs() => Check(_Sdk.ClearAttLogs(), "ClearAttLogs");

		public List<ZKAdminLog> GetAllSuperLogs()
		{
			Check(_Sdk.GetAdminLogs(out AdminLogRecord[] logs), "GetAdminLogs");
			// AdminPrivilege is checked against the enum and falls back to Unknown; Operation is
			// cast unchecked.
			return logs.Select(l => new ZKAdminLog()
			{
				AdminID = l.AdminId,
				UserID = l.UserId,
				Manipulation = (ManipulationType)l.Operation,
				AdminPrivilege = Enum.IsDefined(typeof(RSIPrivilegeTypes), l.AdminPrivilege) ? (RSIPrivilegeTypes)l.AdminPrivilege : RSIPrivilegeTypes.Unknown,
				Time = l.Time,
			}).ToList();
		}

		/// <summary>
		/// Clears every admin log record on the terminal in one call.
		/// </summary>
		public void DeleteAllSuperLogs() => Check(_Sdk.ClearAdminLogs(), "ClearAdminLogs");
		#endregion

		#region Work codes
		/// <summary>
		/// Work-code settings are plain options, so they do not mark a reboot.
		/// </summary>
		public bool GetWorkCodeRequired() => GetFlag("WorkCodeRequired");
		public void SetWorkCodeRequired(bool enable) => SetFlag("WorkCodeRequired", enable);
		public int GetWorkCodeInputScreenTimeout() => GetInt("WorkCodeTimeout");
		public void SetWorkCodeInputScreenTimeout(int inputTimeOut) => SetOption("WorkCodeTimeout", inputTimeOut.ToString());
		public bool GetWorkCodeMustBeDefined() => GetFlag("WorkCodeMustBeDefined");
		public void SetWorkCodeMustBeDefined(bool enable) => SetFlag("WorkCodeMustBeDefined", enable);

		/// <summary>
		/// One work code per key/value pair the SDK returns, in its order.
		/// </summary>
		public List<ZKWorkCode> GetAllWorkCodes()
		{
			Check(_Sdk.GetWorkCodes(out KeyValuePair<int, string>[] workCodes), "GetWorkCodes");
			return workCodes.Select(w => new ZKWorkCode(w.Key, w.Value)).ToList();
		}

		/// <summary>
		/// Overwrites a work code with the same code.
		/// </summary>
		public void AddWorkCode(ZKWorkCode wc) => Check(_Sdk.SetWorkCode(wc.Code, wc.Name), "SetWorkCode " + wc.Code);
		/// <summary>
		/// Deletes by code alone; the name is not consulted.
		/// </summary>
		public void DeleteWorkCode(ZKWorkCode wc) => Check(_Sdk.DeleteWorkCode(wc.Code), "DeleteWorkCode " + wc.Code);
		/// <summary>
		/// Removes every work code at once.
		/// </summary>
		public void ClearWorkCodes() => Check(_Sdk.ClearWorkCodes(), "ClearWorkCodes");
		#endregion

		#region Bells
		/// <summary>
		/// The bell schedule switch is a plain option, so it does not mark a reboot.
		/// </summary>
		public bool IsBellEnabled() => GetFlag("BellScheduleEnabled");
		public void EnableBell() => SetFlag("BellScheduleEnabled", true);
		public void DisableBell() => SetFlag("BellScheduleEnabled", false);
		/// <summary>
		/// BellDelay must parse as an integer.
		/// </summary>
		public int GetBellDelay() => GetInt("BellDelay");
		public void SetBellDelay(int seconds) => SetOption("BellDelay", seconds.ToString());

		public List<ZKBellSchedule> GetAllBellSchedules()
		{
			Check(_Sdk.GetBells(out BellRecord[] bells), "GetBells");
			// Only the hour and minute come from the terminal; the date is today at the time of
			// the call, e.g. Hour 8, Minute 30 gives today at 08:30.
			return bells.Select(b => new ZKBellSchedule()
			{
				Index = b.Index,
				Enabled = b.Enabled,
				Time = DateTime.Today.AddHours(b.Hour).AddMinutes(b.Minute),
				DayOfWeeks = b.Weekdays,
				InternalRingToneNum = b.RingTone,
				Type = (ZKBellType)b.Type,
				InternalBellDelay = b.InternalDelay,
				ExternalBellDelay = b.ExternalDelay,
			}).ToList();
		}

		public void SetBellSchedule(ZKBellSchedule bell)
		{
			// Only the Hour and Minute of bell.Time are sent; its date and seconds are dropped.
			Check(_Sdk.SetBell(new BellRecord()
			{
				Index = bell.Index,
				Enabled = bell.Enabled,
				Hour = bell.Time.Hour,
				Minute = bell.Time.Minute,
				Weekdays = bell.DayOfWeeks,
				RingTone = bell.InternalRingToneNum,
				Type = (int)bell.Type,
				InternalDelay = bell.InternalBellDelay,
				ExternalDelay = bell.ExternalBellDelay,
			}), "SetBell " + bell.Index);
		}

		/// <summary>
		/// Deletes by Index alone.
		/// </summary>
		public void DeleteBellSchedule(ZKBellSchedule bell) => Check(_Sdk.DeleteBell(bell.Index), "DeleteBell " + bell.Index);
		#endregion

		#region Network
		public string GetEthernetIPAddress() => GetOption("IPAddress");
		/// <summary>
		/// Each network setter goes through SetNetOption, so a successful write marks a reboot as
		/// required.
		/// </summary>
		public void SetEthernetIPAddress(string ipAddress) => SetNetOption("IPAddress", ipAddress);
		public string GetEthernetNetMask() => GetOption("NetMask");
		public void SetEthernetNetMask(string netMask) => SetNetOption("NetMask", netMask);
		public string GetEthernetGateway() => GetOption("Gateway");
		public void SetEthernetGateway(string gateway) => SetNetOption("Gateway", gateway);
		/// <summary>
		/// Only "1" counts as DHCP, giving Dynamic; any other text gives Static.
		/// </summary>
		public IpType GetEthernetIpType() => GetFlag("DHCP") ? IpType.Dynamic : IpType.Static;
		public void SetEthernetIpType(IpType ipType) => SetNetOption("DHCP", ipType == IpType.Dynamic ? "1" : "0");
		public string GetMACAddress() => GetOption("~MAC");
		public string GetDns1() => GetOption("DNS1");
		public void SetDns1(string dns) => SetNetOption("DNS1", dns);
		public string GetDns2() => GetOption("DNS2");
		public void SetDns2(string dns) => SetNetOption("DNS2", dns);
		/// <summary>
		/// The port is a device-info code, not an option, and SetPort does not mark a reboot.
		/// </summary>
		public int GetPort() => GetInfo(ZKDeviceInfoCode.TcpPort);
		public void SetPort(int port) => SetInfo(ZKDeviceInfoCode.TcpPort, port);
		/// <summary>
		/// The option must parse as an integer; values that NetSpeed does not define pass through
		/// the cast.
		/// </summary>
		public NetSpeed GetNetSpeed() => (NetSpeed)int.Parse(GetOption(ZKDeviceOption.NetSpeed));
		public void SetNetSpeed(NetSpeed speed) => SetOption(ZKDeviceOption.NetSpeed, ((int)speed).ToString());

		/// <summary>
		/// The terminal holds the rate in bits per second, which the BaudRates descriptions name.
		/// </summary>
		public BaudRates GetBaudRate()
		{
			// The option text is matched against each member's Description; First throws
			// InvalidOperationException when none matches.
			string rate = GetOption(ZKDeviceOption.BoudRate);
			return Enum.GetValues<BaudRates>().First(r => Description(r) == rate);
		}

		/// <summary>
		/// The rate is written as its Description text, so the terminal holds the bits-per-second
		/// figure.
		/// </summary>
		public void SetBaudRate(BaudRates rate) => SetOption(ZKDeviceOption.BoudRate, Description(rate));

		/// <summary>
		/// Each BaudRates member needs a DescriptionAttribute for this lookup.
		/// </summary>
		private static string Description(BaudRates rate) => typeof(BaudRates).GetField(rate.ToString()).GetCustomAttribute<DescriptionAttribute>().Description;

		/// <summary>
		/// Read only; no setter for ~WiFi exists here.
		/// </summary>
		public bool GetWiFiInstalled() => GetFlag("~WiFi");
		public bool GetWiFiEnabled() => GetFlag("WiFiEnabled");
		public void SetWiFiEnabled(bool enable) => SetNetOption("WiFiEnabled", enable ? "1" : "0");
		public string GetWiFiSSID() => GetOption("WiFiSSID");
		public void SetWiFiSSID(string ssid) => SetNetOption("WiFiSSID", ssid);
		public string GetWiFiPassword() => GetOption("WiFiPassword");
		public void SetWiFiPassword(string password) => SetNetOption("WiFiPassword", password);
		public IpType GetWiFiIpType() => GetFlag("WiFiDHCP") ? IpType.Dynamic : IpType.Static;
		public void SetWiFiIpType(IpType ipType) => SetNetOption("WiFiDHCP", ipType == IpType.Dynamic ? "1" : "0");
		public string GetWiFiIPAddress() => GetOption("WiFiIPAddress");
		public void SetWiFiIPAddress(string ipAddress) => SetNetOption("WiFiIPAddress", ipAddress);
		public string GetWiFiNetMask() => GetOption("WiFiNetMask");
		public void SetWiFiNetMask(string netMask) => SetNetOption("WiFiNetMask", netMask);
		public string GetWiFiGateway() => GetOption("WiFiGateway");
		public void SetWiFiGateway(string gateway) => SetNetOption("WiFiGateway", gateway);

		/// <summary>
		/// The flag is set only after SetOption succeeds; a failed write throws first and leaves
		/// the flag as it was.
		/// </summary>
		private void SetNetOption(string name, string value)
		{
			SetOption(name, value);
			_RebootRequired = true;
		}
		#endregion

		#region Web server and proxy
		public bool GetWebServerEnabled() => GetFlag("WebServerEnabled");
		/// <summary>
		/// Web server and SSL toggles count as network writes and mark a reboot.
		/// </summary>
		public void SetWebServerEnabled(bool enable) => SetNetOption("WebServerEnabled", enable ? "1" : "0");
		public bool GetSslEnabled() => GetFlag("SSLEnabled");
		public void SetSslEnabled(bool enable) => SetNetOption("SSLEnabled", enable ? "1" : "0");
		public string GetServerIp() => GetOption("WebServerIP");
		public string GetServerUrl() => GetOption("WebServerURL");
		public int GetServerPort() => GetInt("WebServerPort");

		/// <summary>
		/// A server URL, when set, wins over an IP; with neither the mode is Unknow.
		/// </summary>
		public WebServerMode GetWebServerMode()
		{
			// Only an exact empty string counts as unset.
			if (GetServerUrl() != "") { return WebServerMode.Url; }
			return GetServerIp() != "" ? WebServerMode.Ip : WebServerMode.Unknow;
		}

		/// <summary>
		/// Setting the IP clears the URL and setting the URL clears the IP, so GetWebServerMode
		/// finds only one of them.
		/// </summary>
		public void SetWebServerIpAndPort(string ip, int port) => SetWebServer(ip, "", port);
		public void SetWebServerUrlAndPort(string url, int port) => SetWebServer("", url, port);
		/// <summary>
		/// Clears both addresses and writes port 0.
		/// </summary>
		public void ClearWebServer() => SetWebServer("", "", 0);

		/// <summary>
		/// Three separate writes; if one fails, the earlier ones stay written and a reboot is
		/// already marked.
		/// </summary>
		private void SetWebServer(string ip, string url, int port)
		{
			SetNetOption("WebServerIP", ip);
			SetNetOption("WebServerURL", url);
			SetNetOption("WebServerPort", port.ToString());
		}

		public bool GetProxyServerEnabled() => GetFlag("ProxyEnabled");
		/// <summary>
		/// Proxy settings are network writes and mark a reboot.
		/// </summary>
		public void SetProxyServerEnabled(bool enable) => SetNetOption("ProxyEnabled", enable ? "1" : "0");
		public string GetProxyServerIp() => GetOption("ProxyIP");
		public void SetProxyServerIp(string ip) => SetNetOption("ProxyIP", ip);
		public int GetProxyServerPort() => GetInt("ProxyPort");
		public void SetProxyServerPort(int port) => SetNetOption("ProxyPort", port.ToString());
		#endregion

		#region Settings
		/// <summary>
		/// DeviceVolume must parse as an integer or FormatException is thrown.
		/// </summary>
		public int GetVolume() => int.Parse(GetOption(ZKDeviceOption.DeviceVolume));
		public void SetVolume(int volume) => SetOption(ZKDeviceOption.DeviceVolume, volume.ToString());
		/// <summary>
		/// Only "1" means the ID must be entered.
		/// </summary>
		public bool GetUserMustInputEnrollID() => GetOption(ZKDeviceOption.IDMustInput) == "1";
		public void SetUserMustInputEnrollID(bool must) => SetOption(ZKDeviceOption.IDMustInput, must ? "1" : "0");
		/// <summary>
		/// Set through device-info codes, so no reboot is marked.
		/// </summary>
		public int GetMinTimeBetweenRegistrations() => GetInfo(ZKDeviceInfoCode.DuplicateRecordTime);
		public void SetMinTimeBetweenRegistrations(int minTimeBetweenRegistrations) => SetInfo(ZKDeviceInfoCode.DuplicateRecordTime, minTimeBetweenRegistrations);
		public int GetFingerprintThreshold1to1() => GetInfo(ZKDeviceInfoCode.Threshold1to1);
		public void SetFingerprintThreshold1to1(int value) => SetInfo(ZKDeviceInfoCode.Threshold1to1, value);
		public int GetFingerprintThreshold1toN() => GetInfo(ZKDeviceInfoCode.Threshold1toN);
		public void SetFingerprintThreshold1toN(int value) => SetInfo(ZKDeviceInfoCode.Threshold1toN, value);
		public bool GetFingerprintEnabled() => GetFlag("FingerprintEnabled");
		public void SetFingerprintEnabled(bool enable) => SetFlag("FingerprintEnabled", enable);
		/// <summary>
		/// The face switch is an info code, while the fingerprint and palm switches are named
		/// options.
		/// </summary>
		public bool GetFaceEnabled() => GetInfo(ZKDeviceInfoCode.FaceEnabled) == 1;
		public void SetFaceEnabled(bool enable) => SetInfo(ZKDeviceInfoCode.FaceEnabled, enable ? 1 : 0);
		public bool GetPalmEnabled() => GetFlag("PalmEnabled");
		public void SetPalmEnabled(bool enable) => SetFlag("PalmEnabled", enable);
		public int GetPalmThreshold1to1() => GetInt("PalmThreshold1to1");
		/// <summary>
		/// Palm thresholds are plain options and do not mark a reboot.
		/// </summary>
		public void SetPalmThreshold1to1(int value) => SetOption("PalmThreshold1to1", value.ToString());
		public int GetPalmThreshold1toN() => GetInt("PalmThreshold1toN");
		public void SetPalmThreshold1toN(int value) => SetOption("PalmThreshold1toN", value.ToString());
		/// <summary>
		/// Cast unchecked, so undefined values pass through.
		/// </summary>
		public ZKCardReaderType GetCardReaderType() => (ZKCardReaderType)GetInt("CardReaderType");
		public void SetCardReaderType(ZKCardReaderType cardReaderType) => SetOption("CardReaderType", ((int)cardReaderType).ToString());
		public ZKLanguage GetLanguage() => (ZKLanguage)GetInfo(ZKDeviceInfoCode.Language);
		public void SetLanguage(ZKLanguage lang) => SetInfo(ZKDeviceInfoCode.Language, (int)lang);
		public bool GetPowerButtonEnabled() => GetFlag("PowerButtonEnabled");
		public void SetPowerButtonEnabled(bool enable) => SetFlag("PowerButtonEnabled", enable);

		public ZKPunchStateMode GetPunchStateModeOption()
		{
			int mode = GetInt("PunchStateMode");
			// Values that ZKPunchStateMode does not define become Unknown instead of passing
			// through.
			return Enum.IsDefined(typeof(ZKPunchStateMode), mode) ? (ZKPunchStateMode)mode : ZKPunchStateMode.Unknown;
		}

		public int GetPunchStateTimeoutOption() => GetInt("PunchStateTimeout");
		public bool GetPunchStateRequiredOption() => GetFlag("PunchStateRequired");

		/// <summary>
		/// Three writes in order, with the flag last; a failure stops the rest.
		/// </summary>
		public void SetPunchStateOptions(ZKPunchStateMode punchStateMode, int timeout, bool required)
		{
			SetOption("PunchStateMode", ((int)punchStateMode).ToString());
			SetOption("PunchStateTimeout", timeout.ToString());
			SetFlag("PunchStateRequired", required);
		}

		/// <summary>
		/// Passes any option name straight to the SDK, with no mapping and no reboot marking.
		/// </summary>
		public string GetSysOption(string optionName) => GetOption(optionName);
		public void SetSysOption(string optionName, string value) => SetOption(optionName, value);
		#endregion

		#region Function keys
		/// <summary>
		/// The key number is built into each option name, e.g. key 3 reads "F3Function",
		/// "F3StateCode" and so on.
		/// </summary>
		public FKey GetF1KeyMapping() => GetFKey(1);
		public FKey GetF2KeyMapping() => GetFKey(2);
		public FKey GetF3KeyMapping() => GetFKey(3);
		public FKey GetF4KeyMapping() => GetFKey(4);
		public FKey GetF5KeyMapping() => GetFKey(5);
		public FKey GetF6KeyMapping() => GetFKey(6);
		public void SetF1KeyMapping(FKey fKey) => SetFKey(1, fKey);
		public void SetF2KeyMapping(FKey fKey) => SetFKey(2, fKey);
		public void SetF3KeyMapping(FKey fKey) => SetFKey(3, fKey);
		public void SetF4KeyMapping(FKey fKey) => SetFKey(4, fKey);
		public void SetF5KeyMapping(FKey fKey) => SetFKey(5, fKey);
		public void SetF6KeyMapping(FKey fKey) => SetFKey(6, fKey);

		/// <summary>
		/// Five option reads per key, each a separate SDK call; any that fails throws.
		/// </summary>
		private FKey GetFKey(int key)
		{
			return new FKey()
			{
				KeyIndex = key,
				KeyFunction = (ZKFKeyFunction)GetInt("F" + key + "Function"),
				StateCode = GetInt("F" + key + "StateCode"),
				StateName = GetOption("F" + key + "StateName"),
				AutoChange = GetInt("F" + key + "AutoChange"),
				AutoChangeTime = GetOption("F" + key + "AutoChangeTime"),
			};
		}

		/// <summary>
		/// Written in the same order they are read; a failure midway leaves the earlier fields
		/// written.
		/// </summary>
		private void SetFKey(int key, FKey fKey)
		{
			SetOption("F" + key + "Function", ((int)fKey.KeyFunction).ToString());
			SetOption("F" + key + "StateCode", fKey.StateCode.ToString());
			SetOption("F" + key + "StateName", fKey.StateName);
			SetOption("F" + key + "AutoChange", fKey.AutoChange.ToString());
			SetOption("F" + key + "AutoChangeTime", fKey.AutoChangeTime);
		}
		#endregion

		#region Card formats
		/// <summary>
		/// Each of the terminal's card format rows, as ZKCardFormat.ToDataRowText writes them, read
		/// back into a ZKCardFormat numbered by its place; rows that aren't valid are left out.
		/// </summary>
		public List<ZKCardFormat> GetAllCardFormats()
		{
			// One text row per card format, in the terminal's order.
			Check(_Sdk.GetCardFormats(out string[] rows), "GetCardFormats");
			List<ZKCardFormat> formats = new List<ZKCardFormat>();
			for (int i = 0; i < rows.Length; i++)
			{
				// Fields are tab-separated and split at the first '=' only, e.g.
				// "Card_Bit=26\tStatus=1" gives Card_Bit "26" and Status "1". A field without '='
				// maps to "". A repeated key throws ArgumentException, and a missing one throws
				// KeyNotFoundException below.
				Dictionary<string, string> fields = rows[i].Split('\t').Select(f => f.Split('=', 2)).ToDictionary(f => f[0], f => f.Length > 1 ? f[1] : "");
				// ID is the row's position plus one and is set before validation, so dropped rows
				// leave gaps: if only rows 1 and 3 are valid, the IDs are 1 and 3.
				ZKCardFormat format = new ZKCardFormat()
				{
					ID = i + 1,
					Bits = int.Parse(fields["Card_Bit"]),
					Name = fields["Format_Name"],
					Format = fields["Card_Format"],
					FirstEven = fields["First_Even"],
					SecondEven = fields["Second_Even"],
					FirstOdd = fields["First_Odd"],
					SecondOdd = fields["Second_Odd"],
					Type = int.Parse(fields["Format_Type"]),
					Status = int.Parse(fields["Status"]),
				};
				// Invalid rows are logged and skipped rather than failing the whole read.
				if (format.IsValid()) { formats.Add(format); }
				else { _Logger.Warn("Card format row {0} is not valid: {1}", i + 1, format.ToDataRowText()); }
			}
			return formats;
		}
		#endregion

		#region Files and firmware
		/// <summary>
		/// Saves the terminal's file as localSavePath + deviceFileName; localSavePath ends in a
		/// path separator.
		/// </summary>
		public void DownloadFile(string deviceFileName, string localSavePath)
		{
			byte[] data;
			// Known data file names match case-insensitively and are fetched by type; any other
			// name is read as a plain file.
			if (_DataFiles.TryGetValue(deviceFileName, out DataFileType type))
			{
				Check(_Sdk.GetDataFile((int)type, out data), "GetDataFile " + deviceFileName);
			}
			else
			{
				Check(_Sdk.ReadFile(deviceFileName, out data), "ReadFile " + deviceFileName);
			}
			// Plain concatenation with no separator added: "C:\out" with "User.dat" writes
			// "C:\outUser.dat".
			File.WriteAllBytes(localSavePath + deviceFileName, data);
		}

		/// <summary>
		/// Stored on the terminal under the bare file name, e.g. "C:\a\b.txt" becomes "b.txt".
		/// </summary>
		public void UploadFile(string fileName) => Check(_Sdk.WriteFile(Path.GetFileName(fileName), File.ReadAllBytes(fileName)), "WriteFile " + fileName);
		public void UploadFirmware(string fileName) => Check(_Sdk.UpdateFirmware(File.ReadAllBytes(fileName)), "UpdateFirmware " + fileName);
		/// <summary>
		/// Same as UploadFirmware.
		/// </summary>
		public void UpdateFirmware(string filePath) => UploadFirmware(filePath);
		#endregion

		#region SDK calls
		/// <summary>
		/// The enum value indexes _OptionKeys, so ZKDeviceOption's order must match that array,
		/// e.g. DateFormat must sit where "DATEFMT" is.
		/// </summary>
		private string GetOption(ZKDeviceOption option) => GetOption(_OptionKeys[(int)option]);
		private void SetOption(ZKDeviceOption option, string value) => SetOption(_OptionKeys[(int)option], value);

		private string GetOption(string name)
		{
			Check(_Sdk.GetSysOption(name, out string value), "GetSysOption " + name);
			return value;
		}

		private void SetOption(string name, string value) => Check(_Sdk.SetSysOption(name, value), "SetSysOption " + name);
		/// <summary>
		/// Uses int.Parse, so an empty or non-numeric option throws FormatException.
		/// </summary>
		private int GetInt(string name) => int.Parse(GetOption(name));
		/// <summary>
		/// Only the exact text "1" is true; "0", "" and "true" are all false.
		/// </summary>
		private bool GetFlag(string name) => GetOption(name) == "1";
		private void SetFlag(string name, bool value) => SetOption(name, value ? "1" : "0");

		private int GetInfo(ZKDeviceInfoCode code)
		{
			// The info code is sent as its integer value.
			Check(_Sdk.GetDeviceInfo((int)code, out int value), "GetDeviceInfo " + code);
			return value;
		}

		private void SetInfo(ZKDeviceInfoCode code, int value) => Check(_Sdk.SetDeviceInfo((int)code, value), "SetDeviceInfo " + code);

		/// <summary>
		/// Throws DeviceException with the SDK's return code when a call failed.
		/// </summary>
		private void Check(bool ok, string call)
		{
			// Successful calls return at once and touch nothing else.
			if (ok) { return; }
			_Sdk.GetLastError(out int code);
			_Logger.Error("{0} failed (return code {1})", call, code);
			// The message is the call text plus " failed", e.g. "DeleteUser 42 failed"; the code
			// comes from GetLastError, read just before.
			throw new DeviceException(CALL_FAILED, code, call + " failed");
		}
		#endregion
	}
}
