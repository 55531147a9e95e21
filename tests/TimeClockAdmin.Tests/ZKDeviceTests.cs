/*
 * Runs ZKDevice against the SimulatedTerminal that Terminals.Reset gives each test instance,
 * always connecting to the loopback address on port 4370. Most tests connect first, then write
 * through the device and read back. They cover returned error codes, user credentials, bell
 * weekdays and date formats, progress during a slow user download, and cancelled enrollment. The
 * terminal's timing properties, UserReadTime and CaptureTime, slow its replies so that progress
 * and cancellation can be observed. The "Terminal" collection and the assembly-wide ban on
 * parallel tests keep two tests from using the terminal at once.
 */
using Galderex.Devices.ZK;
using NLog;
using Terminal;
using Xunit;

namespace TimeClockAdmin.Tests;

[Collection("Terminal")]
public class ZKDeviceTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with a freshly reset
	/// terminal and device.
	/// </summary>
	private readonly SimulatedTerminal _Terminal = Terminals.Reset();
	private readonly ZKDevice _Device = new ZKDevice(LogManager.CreateNullLogger());

	private void Connect() => _Device.Connect(new NetworkConnection("127.0.0.1", 4370, 0, 1, 5));

	/// <summary>
	/// Users built here differ only by ID, so any difference seen in a test comes from what that
	/// test changes.
	/// </summary>
	private static ZKUser NewUser(string id) =>
		new ZKUser { ID = id, Name = "User " + id, isUserNameSupported = true, Privilege = new ZKPrivilege(ZKPrivilegeType.User), TimeZones = new[] { 1, 0, 0 } };

	/// <summary>
	/// Each row breaks one thing: a host under the reserved .invalid name that never resolves, a
	/// port other than 4370, and a password the terminal refuses.
	/// </summary>
	[Theory]
	[InlineData("clock.invalid", 4370, 0)]
	[InlineData("127.0.0.1", 4371, 0)]
	[InlineData("127.0.0.1", 4370, 1234)]
	public void ConnectFailsWhenTerminalUnreachableOrPasswordRefused(string host, int port, int password)
	{
		Assert.Throws<DeviceConnectionException>(() => _Device.Connect(new NetworkConnection(host, port, password, 1, 5)));
		Assert.False(_Device.Connected);
	}

	[Fact]
	public void FailedCallThrowsDeviceExceptionWithReturnCode()
	{
		Connect();
		// An unknown option name makes the call fail, and the terminal's return code comes back as
		// DeviceErrorNumber.
		var ex = Assert.Throws<DeviceException>(() => _Device.GetSysOption("NoSuchOption"));
		Assert.Equal(-100, ex.DeviceErrorNumber);

		_Device.AddUser(NewUser("1"));
		// Capping the user count at one after the first user is stored makes the second add fail
		// with a different code.
		_Device.SetSysOption("~MaxUserCount", "1");
		ex = Assert.Throws<DeviceException>(() => _Device.AddUser(NewUser("2")));
		Assert.Equal(-4, ex.DeviceErrorNumber);
	}

	[Fact]
	public void UserCredentialsSurviveWriteAndRead()
	{
		Connect();
		var user = NewUser("7");
		user.Password = "1234";
		user.CardNumber = 9876543;
		user.Face = "FACE";
		user.Palm = new[] { "P0", "P1", "P2", "P3", "P4", "P5" };
		foreach (int slot in new[] { 0, 5, 9 })
		{
			user.Fingerprints.Add(new ZKFingerprint { Index = slot, Template = "FP" + slot, Valid = true, Version = ZKFingerprintVer.VER10 });
		}
		_Device.AddUser(user);

		var read = _Device.GetAllUsers().Single();
		// Palm is also compared element by element.
		Assert.Equal(user, read);
		Assert.Equal(user.Palm, read.Palm);

		// The update removes slot 5, adds slot 2 and clears card, face and palm, so the read must
		// show removals as well as additions: slots 0, 2 and 9.
		user.Fingerprints.RemoveAll(f => f.Index == 5);
		user.Fingerprints.Add(new ZKFingerprint { Index = 2, Template = "FP2", Valid = true, Version = ZKFingerprintVer.VER10 });
		user.CardNumber = null;
		user.Face = null;
		user.Palm = null;
		_Device.UpdateUser(user);

		read = _Device.GetUser("7");
		Assert.Equal(user, read);
		Assert.Equal(new[] { 0, 2, 9 }, read.Fingerprints.Select(f => f.Index).OrderBy(i => i));
		Assert.Null(read.Palm);
	}

	[Theory]
	[InlineData(true, false, true, false, true, false, true)]
	[InlineData(false, true, false, true, false, true, false)]
	public void BellWeekdaysConvertBothWays(bool mon, bool tue, bool wed, bool thu, bool fri, bool sat, bool sun)
	{
		Connect();
		// The two rows set opposite patterns, so each weekday flag is true in one run and false in
		// the other. This catches days that are swapped between the two conversions.
		_Device.SetBellSchedule(new ZKBellSchedule { Index = 1, Enabled = true, Time = DateTime.Today.AddHours(8.5), Monday = mon, Tuesday = tue, Wednesday = wed, Thursday = thu, Friday = fri, Saturday = sat, Sunday = sun, Type = ZKBellType.External });

		var bell = _Device.GetAllBellSchedules().Single();
		Assert.Equal(new[] { mon, tue, wed, thu, fri, sat, sun }, new[] { bell.Monday, bell.Tuesday, bell.Wednesday, bell.Thursday, bell.Friday, bell.Saturday, bell.Sunday });
		// AddHours(8.5) is 8 hours 30 minutes, which must come back as the time of day 08:30.
		Assert.Equal(new TimeSpan(8, 30, 0), bell.Time.TimeOfDay);
	}

	[Fact]
	public void DateFormatsConvertBothWays()
	{
		Connect();
		foreach (var format in ZKDateFormat.GetAllDateFormats())
		{
			_Device.SetDateFormat(format);
			Assert.Equal(format.Format, _Device.GetDateFormat().Format);
		}
		_Device.SetDateFormat(new ZKDateFormat(8));
		Assert.Equal("8", _Device.GetDateFormat().Format);
	}

	[Fact]
	public async Task ProgressIsReadableWhileAllUsersDownload()
	{
		Connect();
		for (int i = 1; i <= 10; i++)
		{
			_Device.AddUser(NewUser(i.ToString()));
		}
		// Slowing user reads makes the ten-user download last long enough for the 5 ms polling
		// loop to see values partway through.
		_Terminal.UserReadTime = TimeSpan.FromMilliseconds(30);
		Assert.Null(_Device.GetAllUsersProgress());

		var download = Task.Run(() => _Device.GetAllUsers());
		var seen = new HashSet<string>();
		while (!download.IsCompleted)
		{
			string progress = _Device.GetAllUsersProgress();
			if (progress != null) { seen.Add(progress); }
			Thread.Sleep(5);
		}

		Assert.Equal(10, (await download).Count);
		// At least one partial value such as "3/10" must appear, with the total of 10 users after
		// the slash.
		Assert.Contains(seen, p => p.EndsWith("/10") && p != "0/10");
		// Progress reads null before a download starts and again once it has finished.
		Assert.Null(_Device.GetAllUsersProgress());
	}

	[Fact]
	public void CancelledEnrollmentStoresNothing()
	{
		Connect();
		var user = NewUser("5");
		_Device.AddUser(user);
		// A 30-second capture far outlasts the token's 100 ms timeout, so both enrollments are
		// cancelled and nothing may be stored, either on the user object or on the terminal.
		_Terminal.CaptureTime = TimeSpan.FromSeconds(30);
		using (var cts = new CancellationTokenSource(100))
		{
			_Device.EnrollFingerprint(user, 3, false, cts.Token);
			_Device.EnrollFace(user, cts.Token);
		}
		Assert.Empty(user.Fingerprints);
		Assert.Null(user.Face);
		var stored = _Device.GetUser("5");
		Assert.Empty(stored.Fingerprints);
		Assert.Null(stored.Face);

		// With no capture delay, enrollment finishes, and slot 3 must match both on the terminal
		// and on the in-memory user.
		_Terminal.CaptureTime = TimeSpan.Zero;
		_Device.EnrollFingerprint(user, 3, false, CancellationToken.None);
		Assert.Equal(3, _Device.GetUser("5").Fingerprints.Single().Index);
		Assert.Equal(user.Fingerprints.Single(), _Device.GetUser("5").Fingerprints.Single());
	}
}
