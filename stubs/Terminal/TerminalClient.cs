// Stand-in for the terminal maker's communication SDK: the client object through which a program
// connects to a terminal (here the in-process simulated terminals) and reads and writes its data.
// Calls return true on success; on failure GetLastError gives the SDK's return code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;

namespace Terminal
{
	/// <summary>
	/// Imitates a terminal maker's client library on top of in-process simulated terminals kept in
	/// a shared registry, so it shows nothing about how real devices behave. A client holds at most
	/// one connected terminal. Most calls first pass through Ready or ReadyUser. Failures go
	/// through Fail, which stores the code for GetLastError; the code is not cleared on success, so
	/// it always belongs to the latest failed call. An enrollment in progress belongs to the
	/// client, not the terminal, and Disconnect, RestartDevice and CancelOperation all drop it.
	/// </summary>
	public enum Biometric
	{
		Fingerprint,
		Face,
		Palm
	}

	public class TerminalClient
	{
		public const int ErrNotConnected = -1;
		public const int ErrSpace = -4;
		public const int ErrRefused = -6;
		public const int ErrUnreachable = -7;
		public const int ErrNoData = -100;
		public const int ErrParameter = 4;

		private SimulatedTerminal _Terminal;
		private int _CommPassword;
		private int _LastError;
		private Enrollment _Enrollment;

		private class Enrollment
		{
			public string UserId;
			public Biometric Kind;
			public int Finger;
			public int Flag;
			public DateTime ReadyAt;
		}

		public bool IsConnected => _Terminal != null;

		public void GetLastError(out int code)
		{
			code = _LastError;
		}

		public bool GetSDKVersion(out string version)
		{
			version = "Ver " + typeof(TerminalClient).Assembly.GetName().Version;
			return true;
		}

		#region Connection
		public bool SetCommPassword(int password)
		{
			_CommPassword = password;
			return true;
		}

		public bool ConnectNet(string address, int port)
		{
			Disconnect();
			SimulatedTerminal terminal = Terminals.IsLocal(address) ? Terminals.Find(address, port) : null;
			if (terminal == null) { return Fail(ErrUnreachable); }
			if (terminal.CommPassword != _CommPassword) { return Fail(ErrRefused); }
			_Terminal = terminal;
			return true;
		}

		public bool ConnectSerial(int comPort, int deviceNumber, int baudRate)
		{
			Disconnect();
			// Only comPort picks the terminal here. deviceNumber and baudRate are ignored, and no
			// comm password is checked, unlike ConnectNet, which compares it.
			_Terminal = Terminals.FindSerial(comPort);
			return _Terminal != null || Fail(ErrUnreachable);
		}

		public void Disconnect()
		{
			_Enrollment = null;
			_Terminal = null;
		}

		/// <summary>
		/// Lists the addresses of this machine at which a terminal answers.
		/// </summary>
		public bool SearchDevice(out string[] addresses)
		{
			addresses = Terminals.LocalAddresses();
			return true;
		}

		public bool EnableDevice(bool enable)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.Enabled = enable;
			return true;
		}

		public bool RestartDevice()
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.LogAdmin(SimulatedTerminal.OpReboot, null);
			t.BootCount++;
			t.Enabled = true;
			Disconnect();
			return true;
		}

		public bool UpdateFirmware(byte[] image)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (image == null || image.Length == 0) { return Fail(ErrParameter); }
			t.Firmware = image;
			return true;
		}
		#endregion

		#region Options and clock
		public bool GetSysOption(string name, out string value)
		{
			value = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			int count = t.Count(name);
			if (count >= 0)
			{
				value = count.ToString();
				return true;
			}
			return t.Options.TryGetValue(name ?? "", out value) || Fail(ErrNoData);
		}

		public bool SetSysOption(string name, string value)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (string.IsNullOrEmpty(name) || SimulatedTerminal.CountNames.Contains(name)) { return Fail(ErrParameter); }
			t.Options[name] = value ?? "";
			return true;
		}

		public bool GetDeviceInfo(int code, out int value)
		{
			value = 0;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			return SimulatedTerminal.InfoCodes.TryGetValue(code, out string name) && int.TryParse(t.Options[name], out value) || Fail(ErrParameter);
		}

		public bool SetDeviceInfo(int code, int value)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (!SimulatedTerminal.InfoCodes.TryGetValue(code, out string name)) { return Fail(ErrParameter); }
			t.Options[name] = value.ToString();
			return true;
		}

		public bool GetDeviceTime(out DateTime time)
		{
			time = default;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			time = t.Now;
			return true;
		}

		public bool SetDeviceTime(DateTime time)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.ClockOffset = time - DateTime.Now;
			if (t.ClockStoppedAt.HasValue) { t.ClockStoppedAt = time; }
			t.LogAdmin(SimulatedTerminal.OpSetTime, null);
			return true;
		}

		public bool SetClockRunning(bool running)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (running && t.ClockStoppedAt.HasValue)
			{
				t.ClockOffset = t.ClockStoppedAt.Value - DateTime.Now;
				t.ClockStoppedAt = null;
			}
			else if (!running && !t.ClockStoppedAt.HasValue)
			{
				t.ClockStoppedAt = t.Now;
			}
			return true;
		}
		#endregion

		#region Users and credentials
		public bool GetAllUserIds(out string[] userIds)
		{
			userIds = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			userIds = t.Users.Select(u => u.Id).ToArray();
			return true;
		}

		public bool GetUserInfo(string userId, out int internalId, out string name, out string password, out int privilege, out bool enabled, out long card, out int verifyStyle, out int[] timeZones)
		{
			internalId = 0; name = null; password = null; privilege = 0; enabled = false; card = 0; verifyStyle = 0; timeZones = null;
			if (!ReadyUser(userId, out SimulatedTerminal t, out UserRecord u)) { return false; }
			if (t.UserReadTime > TimeSpan.Zero) { System.Threading.Thread.Sleep(t.UserReadTime); }
			internalId = u.InternalId; name = u.Name; password = u.Password; privilege = u.Privilege; enabled = u.Enabled;
			card = u.Card; verifyStyle = u.VerifyStyle; timeZones = (int[])u.TimeZones?.Clone();
			return true;
		}

		/// <summary>
		/// Creates the user or overwrites an existing one's details; card 0 means no card.
		/// </summary>
		public bool SetUserInfo(string userId, string name, string password, int privilege, bool enabled, long card, int verifyStyle, int[] timeZones)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (string.IsNullOrEmpty(userId)) { return Fail(ErrParameter); }
			UserRecord u = t.FindUser(userId);
			if (u == null)
			{
				if (t.Users.Count >= int.Parse(t.Options["~MaxUserCount"])) { return Fail(ErrSpace); }
				u = new UserRecord { Id = userId, InternalId = t.NextInternalId++ };
				t.Users.Add(u);
				t.LogAdmin(SimulatedTerminal.OpEnrollUser, userId);
			}
			else
			{
				t.LogAdmin(SimulatedTerminal.OpUserUpdated, userId);
			}
			u.Name = name; u.Password = password; u.Privilege = privilege; u.Enabled = enabled;
			u.Card = card; u.VerifyStyle = verifyStyle; u.TimeZones = (int[])timeZones?.Clone();
			return true;
		}

		public bool DeleteUser(string userId)
		{
			if (!ReadyUser(userId, out SimulatedTerminal t, out UserRecord u)) { return false; }
			t.Users.Remove(u);
			t.LogAdmin(SimulatedTerminal.OpDeleteUser, userId);
			return true;
		}

		/// <summary>
		/// The ten finger slots: a null template is an empty slot.
		/// </summary>
		public bool GetUserTemplates(string userId, out string[] templates, out int[] flags)
		{
			templates = null; flags = null;
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			templates = (string[])u.Fingers.Clone();
			flags = (int[])u.FingerFlags.Clone();
			return true;
		}

		public bool SetUserTemplate(string userId, int finger, int flag, string template)
		{
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			if (finger < 0 || finger > 9 || string.IsNullOrEmpty(template)) { return Fail(ErrParameter); }
			u.Fingers[finger] = template;
			u.FingerFlags[finger] = flag;
			return true;
		}

		public bool DeleteUserTemplate(string userId, int finger)
		{
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			if (finger < 0 || finger > 9) { return Fail(ErrParameter); }
			u.Fingers[finger] = null;
			u.FingerFlags[finger] = 0;
			return true;
		}

		public bool GetUserFace(string userId, out string face)
		{
			face = null;
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			face = u.Face;
			return true;
		}

		/// <summary>
		/// A null or empty face deletes the user's face.
		/// </summary>
		public bool SetUserFace(string userId, string face)
		{
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			u.Face = string.IsNullOrEmpty(face) ? null : face;
			return true;
		}

		public bool GetUserPalm(string userId, out string[] palm)
		{
			palm = null;
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			palm = (string[])u.Palm?.Clone();
			return true;
		}

		/// <summary>
		/// A palm with no non-empty piece deletes the user's palm.
		/// </summary>
		public bool SetUserPalm(string userId, string[] palm)
		{
			if (!ReadyUser(userId, out _, out UserRecord u)) { return false; }
			u.Palm = palm != null && palm.Any(p => !string.IsNullOrEmpty(p)) ? (string[])palm.Clone() : null;
			return true;
		}
		#endregion

		#region Enrollment
		/// <summary>
		/// Starts a capture at the terminal for a user it knows. Poll GetEnrollState until done;
		/// the captured template is stored then. CancelOperation drops it.
		/// </summary>
		public bool StartEnroll(string userId, Biometric kind, int finger, int flag)
		{
			if (!ReadyUser(userId, out SimulatedTerminal t, out _)) { return false; }
			if (kind == Biometric.Fingerprint && (finger < 0 || finger > 9)) { return Fail(ErrParameter); }
			_Enrollment = new Enrollment { UserId = userId, Kind = kind, Finger = finger, Flag = flag, ReadyAt = DateTime.Now + t.CaptureTime };
			return true;
		}

		public bool GetEnrollState(out bool done)
		{
			done = false;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			Enrollment e = _Enrollment;
			if (e == null) { return Fail(ErrNoData); }
			// Unlike a real terminal, nothing has to be presented. The capture counts as done on
			// the first poll after CaptureTime has passed since StartEnroll, and only then is the
			// template written to the user.
			if (DateTime.Now < e.ReadyAt) { return true; }
			UserRecord u = t.FindUser(e.UserId);
			if (u == null) { return Fail(ErrNoData); }
			switch (e.Kind)
			{
				case Biometric.Fingerprint:
					u.Fingers[e.Finger] = Capture(e, 0);
					u.FingerFlags[e.Finger] = e.Flag;
					t.LogAdmin(SimulatedTerminal.OpEnrollFingerprint, e.UserId);
					break;
				case Biometric.Face:
					u.Face = Capture(e, 0);
					t.LogAdmin(SimulatedTerminal.OpEnrollFace, e.UserId);
					break;
				default:
					u.Palm = Enumerable.Range(0, 6).Select(i => Capture(e, i)).ToArray();
					t.LogAdmin(SimulatedTerminal.OpAddPalm, e.UserId);
					break;
			}
			_Enrollment = null;
			done = true;
			return true;
		}

		public bool CancelOperation()
		{
			_Enrollment = null;
			return true;
		}

		/// <summary>
		/// A template made from what was presented: this user, this finger (or piece), this moment.
		/// </summary>
		private static string Capture(Enrollment e, int piece)
		{
			// Stands in for real biometric data: a Base64 SHA-256 hash of kind, user, finger,
			// piece and the current ticks. Captures taken at different moments therefore never
			// give the same template, even for the same finger.
			byte[] seed = Encoding.UTF8.GetBytes(e.Kind + "|" + e.UserId + "|" + e.Finger + "|" + piece + "|" + DateTime.Now.Ticks);
			return Convert.ToBase64String(SHA256.HashData(seed));
		}
		#endregion

		#region Logs
		public bool GetAttLogs(out AttLogRecord[] logs)
		{
			logs = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			logs = t.AttLogs.ToArray();
			return true;
		}

		public bool ClearAttLogs()
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.AttLogs.Clear();
			t.LogAdmin(SimulatedTerminal.OpClearAttLogs, null);
			return true;
		}

		public bool GetAdminLogs(out AdminLogRecord[] logs)
		{
			logs = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			logs = t.AdminLogs.ToArray();
			return true;
		}

		public bool ClearAdminLogs()
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.AdminLogs.Clear();
			return true;
		}
		#endregion

		#region Work codes, bells, card formats
		public bool GetWorkCodes(out KeyValuePair<int, string>[] workCodes)
		{
			workCodes = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			workCodes = t.WorkCodes.ToArray();
			return true;
		}

		/// <summary>
		/// Adds the work code or overwrites the one with the same code.
		/// </summary>
		public bool SetWorkCode(int code, string name)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.LogAdmin(t.WorkCodes.ContainsKey(code) ? SimulatedTerminal.OpModifyWorkCode : SimulatedTerminal.OpAddWorkCode, null);
			t.WorkCodes[code] = name ?? "";
			return true;
		}

		public bool DeleteWorkCode(int code)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (!t.WorkCodes.Remove(code)) { return Fail(ErrNoData); }
			t.LogAdmin(SimulatedTerminal.OpDeleteWorkCode, null);
			return true;
		}

		public bool ClearWorkCodes()
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			t.WorkCodes.Clear();
			return true;
		}

		public bool GetBells(out BellRecord[] bells)
		{
			bells = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			bells = t.Bells.Values.Select(Copy).ToArray();
			return true;
		}

		/// <summary>
		/// Writes the bell into the slot its Index names.
		/// </summary>
		public bool SetBell(BellRecord bell)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (bell == null || bell.Hour < 0 || bell.Hour > 23 || bell.Minute < 0 || bell.Minute > 59) { return Fail(ErrParameter); }
			t.Bells[bell.Index] = Copy(bell);
			return true;
		}

		public bool DeleteBell(int index)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			return t.Bells.Remove(index) || Fail(ErrNoData);
		}

		private static BellRecord Copy(BellRecord b) => new BellRecord
		{
			Index = b.Index, Enabled = b.Enabled, Hour = b.Hour, Minute = b.Minute, Weekdays = b.Weekdays,
			RingTone = b.RingTone, Type = b.Type, InternalDelay = b.InternalDelay, ExternalDelay = b.ExternalDelay
		};

		/// <summary>
		/// Each card format as one row of tab-separated key=value pairs.
		/// </summary>
		public bool GetCardFormats(out string[] rows)
		{
			rows = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			rows = t.CardFormats.ToArray();
			return true;
		}
		#endregion

		#region Files
		/// <summary>
		/// Reads a file by name. "ZKSystem.db" is the options database, made from the options the
		/// terminal holds at that moment.
		/// </summary>
		public bool ReadFile(string name, out byte[] data)
		{
			data = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			// ZKSystem.db is not kept among Files here but is rebuilt from Options on each read,
			// with Encrypt_Flag 0 on every row. Bytes written under that name with WriteFile are
			// therefore never read back.
			if (string.Equals(name, "ZKSystem.db", StringComparison.OrdinalIgnoreCase))
			{
				data = MakeOptionsDatabase(t.Options);
				return true;
			}
			if (!t.Files.TryGetValue(name ?? "", out byte[] stored)) { return Fail(ErrNoData); }
			data = (byte[])stored.Clone();
			return true;
		}

		public bool WriteFile(string name, byte[] data)
		{
			if (!Ready(out SimulatedTerminal t)) { return false; }
			if (string.IsNullOrEmpty(name) || data == null) { return Fail(ErrParameter); }
			t.Files[name] = (byte[])data.Clone();
			return true;
		}

		/// <summary>
		/// A data file made from the terminal's records, one tab-separated line each: 1 attendance
		/// logs, 2 fingerprint templates, 4 admin logs, 5 users, 9 work codes.
		/// </summary>
		public bool GetDataFile(int fileType, out byte[] data)
		{
			data = null;
			if (!Ready(out SimulatedTerminal t)) { return false; }
			IEnumerable<string> lines;
			switch (fileType)
			{
				case 1: lines = t.AttLogs.Select(l => $"{l.UserId}\t{l.Time:yyyy-MM-dd HH:mm:ss}\t{l.State}\t{l.VerifyMode}\t{l.WorkCode}"); break;
				case 2: lines = t.Users.SelectMany(u => Enumerable.Range(0, 10).Where(i => u.Fingers[i] != null).Select(i => $"{u.Id}\t{i}\t{u.FingerFlags[i]}\t{u.Fingers[i]}")); break;
				case 4: lines = t.AdminLogs.Select(l => $"{l.AdminId}\t{l.Operation}\t{l.UserId}\t{l.Time:yyyy-MM-dd HH:mm:ss}"); break;
				case 5: lines = t.Users.Select(u => $"{u.Id}\t{u.Name}\t{u.Privilege}\t{u.Password}\t{u.Card}"); break;
				case 9: lines = t.WorkCodes.Select(w => $"{w.Key}\t{w.Value}"); break;
				default: return Fail(ErrParameter);
			}
			data = Encoding.UTF8.GetBytes(string.Join("\n", lines));
			return true;
		}

		private static byte[] MakeOptionsDatabase(Dictionary<string, string> options)
		{
			string path = Path.Combine(Path.GetTempPath(), "terminal-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				using (var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
				{
					connection.Open();
					using (var transaction = connection.BeginTransaction())
					{
						var create = connection.CreateCommand();
						create.CommandText = "CREATE TABLE OPTION_INFO (ID INTEGER PRIMARY KEY, Option_Name TEXT NOT NULL, Option_Value TEXT NOT NULL, Encrypt_Flag INTEGER NOT NULL)";
						create.ExecuteNonQuery();
						var insert = connection.CreateCommand();
						insert.CommandText = "INSERT INTO OPTION_INFO (Option_Name, Option_Value, Encrypt_Flag) VALUES ($name, $value, 0)";
						var name = insert.Parameters.Add("$name", SqliteType.Text);
						var value = insert.Parameters.Add("$value", SqliteType.Text);
						foreach (var option in options)
						{
							name.Value = option.Key;
							value.Value = option.Value;
							insert.ExecuteNonQuery();
						}
						transaction.Commit();
					}
				}
				return File.ReadAllBytes(path);
			}
			finally
			{
				File.Delete(path);
			}
		}
		#endregion

		private bool Ready(out SimulatedTerminal terminal)
		{
			terminal = _Terminal;
			return terminal != null || Fail(ErrNotConnected);
		}

		private bool ReadyUser(string userId, out SimulatedTerminal terminal, out UserRecord user)
		{
			user = null;
			if (!Ready(out terminal)) { return false; }
			user = terminal.FindUser(userId);
			return user != null || Fail(ErrNoData);
		}

		private bool Fail(int code)
		{
			_LastError = code;
			return false;
		}
	}
}
