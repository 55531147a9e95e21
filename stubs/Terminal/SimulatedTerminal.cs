// Stand-in for the time-clock terminal itself: one simulated terminal's state held in memory
// (options by name, users with their credentials, logs, work codes, bells, card formats, clock,
// files), and the registry of the terminals this machine can reach, keyed by address and port.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Terminal
{
	/// <summary>
	/// The terminals that exist, in this process. Starts with one default terminal at
	/// 127.0.0.1:4370 with comm password 0; tests call Reset to start again from that state.
	/// </summary>
	public static class Terminals
	{
		public const string DefaultAddress = "127.0.0.1";
		public const int DefaultPort = 4370;

		private static readonly List<SimulatedTerminal> _Registry = new List<SimulatedTerminal>();

		static Terminals()
		{
			Reset();
		}

		/// <summary>
		/// The terminal at 127.0.0.1:4370, or null when it has been removed.
		/// </summary>
		public static SimulatedTerminal Default => Find(DefaultAddress, DefaultPort);

		/// <summary>
		/// Drops every terminal and sets up a fresh default one, which it returns.
		/// </summary>
		public static SimulatedTerminal Reset()
		{
			lock (_Registry)
			{
				_Registry.Clear();
			}
			return Add(DefaultAddress, DefaultPort, 0);
		}

		/// <summary>
		/// Sets up a new terminal with default state at an address ("COM3" for a serial line) and
		/// port, replacing any terminal there.
		/// </summary>
		public static SimulatedTerminal Add(string address, int port, int commPassword)
		{
			var terminal = new SimulatedTerminal(Normalize(address), port, commPassword);
			lock (_Registry)
			{
				_Registry.RemoveAll(t => t.Address == terminal.Address && t.Port == port);
				_Registry.Add(terminal);
			}
			return terminal;
		}

		public static SimulatedTerminal Find(string address, int port)
		{
			address = Normalize(address);
			lock (_Registry)
			{
				return _Registry.FirstOrDefault(t => t.Address == address && t.Port == port);
			}
		}

		internal static SimulatedTerminal FindSerial(int comPort)
		{
			lock (_Registry)
			{
				return _Registry.FirstOrDefault(t => t.Address == "COM" + comPort);
			}
		}

		internal static string[] LocalAddresses()
		{
			lock (_Registry)
			{
				return _Registry.Where(t => IsLocal(t.Address)).Select(t => t.Address).Distinct().ToArray();
			}
		}

		/// <summary>
		/// Only this machine's own address is reached; localhost names it too.
		/// </summary>
		internal static bool IsLocal(string address) => Normalize(address) == DefaultAddress;

		private static string Normalize(string address)
		{
			address = (address ?? "").Trim();
			return address.Equals("localhost", StringComparison.OrdinalIgnoreCase) ? DefaultAddress : address;
		}
	}

	/// <summary>
	/// One terminal. Tests may set it up through its public members; the client reaches the rest.
	/// </summary>
	public class SimulatedTerminal
	{
		private static int _Made;

		// Operation codes the terminal writes to its admin log for the changes a client makes.
		internal const int OpEnrollFingerprint = 6;
		internal const int OpDeleteUser = 9;
		internal const int OpSetTime = 21;
		internal const int OpClearAttLogs = 23;
		internal const int OpEnrollUser = 30;
		internal const int OpUserUpdated = 36;
		internal const int OpAddWorkCode = 97;
		internal const int OpDeleteWorkCode = 98;
		internal const int OpModifyWorkCode = 99;
		internal const int OpAddPalm = 103;
		internal const int OpEnrollFace = 104;
		internal const int OpReboot = 150;

		/// <summary>
		/// Option names that are counted from the terminal's data when read, not held.
		/// </summary>
		internal static readonly string[] CountNames =
		{
			"UserCount", "AdminCount", "FPCount", "FaceCount", "PalmCount", "CardCount", "AttLogCount", "AdminLogCount"
		};

		/// <summary>
		/// The numeric device-info codes the terminal answers, and the options that hold them.
		/// </summary>
		internal static readonly Dictionary<int, string> InfoCodes = new Dictionary<int, string>
		{
			{ 3, "Language" }, { 8, "DuplicateRecordTime" }, { 23, "Threshold1toN" }, { 25, "Threshold1to1" },
			{ 34, "TimeFormat" }, { 45, "TcpPort" }, { 47, "~FingerprintAlgVersion" }, { 50, "FaceEnabled" },
			{ 51, "PIN2Width" }, { 52, "PinAlphanumericEnabled" },
		};

		internal SimulatedTerminal(string address, int port, int commPassword)
		{
			int number = ++_Made;
			Address = address;
			Port = port;
			CommPassword = commPassword;
			Options = new Dictionary<string, string>
			{
				{ "~SerialNumber", "SIM" + number.ToString("D7") },
				{ "~DeviceName", "mFacePro1000" },
				{ "~Platform", "SIM_TFT" },
				{ "~FirmwareVersion", "Ver 8.0.4 Jan 10 2024" },
				{ "~MAC", "02:00:00:00:" + (number / 256 % 256).ToString("X2") + ":" + (number % 256).ToString("X2") },
				{ "~MemorySize", "256MB" },
				{ "~FingerprintAlgVersion", "2" },
				{ "~FaceAlgVersion", "12.0" },
				{ "~PalmAlgVersion", "12.0" },
				{ "~FingerprintReader", "1" },
				{ "~FaceReader", "1" },
				{ "~PalmReader", "1" },
				{ "~CardReader", "1" },
				{ "~WiFi", "1" },
				{ "~MaxUserCount", "3000" },
				{ "~MaxFingerprintCount", "3000" },
				{ "~MaxFaceCount", "1200" },
				{ "~MaxPalmCount", "1200" },
				{ "~MaxCardCount", "3000" },
				{ "~MaxAttLogCount", "100000" },
				{ "DATEFMT", "0" },
				{ "VOICEON", "1" },
				{ "BELLON", "1" },
				{ "VOLUME", "60" },
				{ "IDMUSTINPUT", "0" },
				{ "SHOWSCORE", "0" },
				{ "THRESHOLD", "35" },
				{ "BAUDRATE", "115200" },
				{ "NetSpeed", "0" },
				{ "RS485ON", "0" },
				{ "Language", "69" },
				{ "DuplicateRecordTime", "1" },
				{ "Threshold1toN", "35" },
				{ "Threshold1to1", "15" },
				{ "TimeFormat", "0" },
				{ "TcpPort", port.ToString() },
				{ "FaceEnabled", "1" },
				{ "PIN2Width", "9" },
				{ "PinAlphanumericEnabled", "0" },
				{ "FingerprintEnabled", "1" },
				{ "FPSensitivity", "1" },
				{ "PalmEnabled", "1" },
				{ "PalmThreshold1to1", "70" },
				{ "PalmThreshold1toN", "80" },
				{ "CardReaderType", "2" },
				{ "PowerButtonEnabled", "1" },
				{ "IPAddress", address },
				{ "NetMask", "255.255.255.0" },
				{ "Gateway", "0.0.0.0" },
				{ "DNS1", "0.0.0.0" },
				{ "DNS2", "0.0.0.0" },
				{ "DHCP", "0" },
				{ "WiFiEnabled", "0" },
				{ "WiFiSSID", "" },
				{ "WiFiPassword", "" },
				{ "WiFiDHCP", "1" },
				{ "WiFiIPAddress", "0.0.0.0" },
				{ "WiFiNetMask", "255.255.255.0" },
				{ "WiFiGateway", "0.0.0.0" },
				{ "WebServerEnabled", "0" },
				{ "WebServerIP", "" },
				{ "WebServerURL", "" },
				{ "WebServerPort", "0" },
				{ "SSLEnabled", "0" },
				{ "ProxyEnabled", "0" },
				{ "ProxyIP", "" },
				{ "ProxyPort", "0" },
				{ "BellScheduleEnabled", "1" },
				{ "BellDelay", "5" },
				{ "WorkCodeRequired", "0" },
				{ "WorkCodeTimeout", "10" },
				{ "WorkCodeMustBeDefined", "0" },
				{ "PunchStateMode", "1" },
				{ "PunchStateTimeout", "10" },
				{ "PunchStateRequired", "0" },
				{ "DSTStart", "" },
				{ "DSTEnd", "" },
			};
			string[] stateNames = { "Check-In", "Check-Out", "Break-Out", "Break-In" };
			for (int key = 1; key <= 6; key++)
			{
				Options["F" + key + "Function"] = key <= 4 ? "1" : "0";
				Options["F" + key + "StateCode"] = key <= 4 ? (key - 1).ToString() : "0";
				Options["F" + key + "StateName"] = key <= 4 ? stateNames[key - 1] : "";
				Options["F" + key + "AutoChange"] = "0";
				Options["F" + key + "AutoChangeTime"] = "";
			}
			CardFormats.Add("Card_Bit=26\tFormat_Name=Wiegand26\tCard_Format=pffffffffccccccccccccccccp\tFirst_Even=eeeeeeeeeeeee\tSecond_Even=\tFirst_Odd=ooooooooooooo\tSecond_Odd=\tFormat_Type=1\tStatus=1");
			CardFormats.Add("Card_Bit=34\tFormat_Name=Wiegand34\tCard_Format=pffffffffffffffffccccccccccccccccp\tFirst_Even=eeeeeeeeeeeeeeeee\tSecond_Even=\tFirst_Odd=ooooooooooooooooo\tSecond_Odd=\tFormat_Type=1\tStatus=1");
		}

		public string Address { get; }
		public int Port { get; }
		public int CommPassword { get; set; }
		/// <summary>
		/// False while a client has the terminal disabled: nobody can punch at it then.
		/// </summary>
		public bool Enabled { get; internal set; } = true;
		/// <summary>
		/// How long one user's record takes to come over the line.
		/// </summary>
		public TimeSpan UserReadTime { get; set; } = TimeSpan.Zero;
		/// <summary>
		/// How long a person takes to present a finger, face or palm during an enrollment.
		/// </summary>
		public TimeSpan CaptureTime { get; set; } = TimeSpan.FromMilliseconds(500);
		public byte[] Firmware { get; internal set; }
		public int BootCount { get; internal set; }

		internal Dictionary<string, string> Options { get; }
		internal List<UserRecord> Users { get; } = new List<UserRecord>();
		internal List<AttLogRecord> AttLogs { get; } = new List<AttLogRecord>();
		internal List<AdminLogRecord> AdminLogs { get; } = new List<AdminLogRecord>();
		internal SortedDictionary<int, string> WorkCodes { get; } = new SortedDictionary<int, string>();
		internal SortedDictionary<int, BellRecord> Bells { get; } = new SortedDictionary<int, BellRecord>();
		internal List<string> CardFormats { get; } = new List<string>();
		internal Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		internal int NextInternalId { get; set; } = 1;
		internal TimeSpan ClockOffset { get; set; }
		internal DateTime? ClockStoppedAt { get; set; }

		/// <summary>
		/// The terminal's own clock, to the second.
		/// </summary>
		public DateTime Now
		{
			get
			{
				DateTime now = ClockStoppedAt ?? DateTime.Now + ClockOffset;
				return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
			}
		}

		/// <summary>
		/// Someone clocks at the terminal: an attendance record for a user it knows, at its clock's
		/// time. Returns false when the terminal is disabled or the user unknown.
		/// </summary>
		public bool Punch(string userId, int state, int verifyMode, int workCode)
		{
			if (!Enabled || FindUser(userId) == null) { return false; }
			AttLogs.Add(new AttLogRecord { UserId = userId, Time = Now, State = state, VerifyMode = verifyMode, WorkCode = workCode });
			return true;
		}

		internal UserRecord FindUser(string userId) => Users.FirstOrDefault(u => u.Id == userId);

		internal void LogAdmin(int operation, string userId)
		{
			AdminLogs.Add(new AdminLogRecord { AdminId = "0", AdminPrivilege = 0, Operation = operation, UserId = userId ?? "", Time = Now });
		}

		/// <summary>
		/// Returns -1 for a name that is not counted.
		/// </summary>
		internal int Count(string name)
		{
			switch (name)
			{
				case "UserCount": return Users.Count;
				case "AdminCount": return Users.Count(u => u.Privilege != 0);
				case "FPCount": return Users.Sum(u => u.Fingers.Count(f => !string.IsNullOrEmpty(f)));
				case "FaceCount": return Users.Count(u => !string.IsNullOrEmpty(u.Face));
				case "PalmCount": return Users.Count(u => u.Palm != null);
				case "CardCount": return Users.Count(u => u.Card != 0);
				case "AttLogCount": return AttLogs.Count;
				case "AdminLogCount": return AdminLogs.Count;
				default: return -1;
			}
		}
	}

	internal class UserRecord
	{
		public int InternalId;
		public string Id;
		public string Name;
		public string Password;
		public int Privilege;
		public bool Enabled;
		public long Card;
		public int VerifyStyle;
		public int[] TimeZones;
		public string[] Fingers = new string[10];
		public int[] FingerFlags = new int[10];
		public string Face;
		public string[] Palm;
	}

	public class AttLogRecord
	{
		public string UserId { get; set; }
		public DateTime Time { get; set; }
		public int State { get; set; }
		public int VerifyMode { get; set; }
		public int WorkCode { get; set; }
	}

	public class AdminLogRecord
	{
		public string AdminId { get; set; }
		public int AdminPrivilege { get; set; }
		public int Operation { get; set; }
		public string UserId { get; set; }
		public DateTime Time { get; set; }
	}

	/// <summary>
	/// One bell slot. Weekdays holds bit 0 for Monday up to bit 6 for Sunday; Type is 0 internal,
	/// 1 external, 2 both.
	/// </summary>
	public class BellRecord
	{
		public int Index { get; set; }
		public bool Enabled { get; set; }
		public int Hour { get; set; }
		public int Minute { get; set; }
		public int Weekdays { get; set; }
		public int RingTone { get; set; }
		public int Type { get; set; }
		public int InternalDelay { get; set; }
		public int ExternalDelay { get; set; }
	}
}
