using CommunityToolkit.Mvvm.Messaging;
using Galderex.Devices.ZK;
using Terminal;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Services;
using TimeClockAdmin.ViewModel;
using Xunit;

namespace TimeClockAdmin.Tests;

/// <summary>
/// Issue 6: find and connect to a terminal, show its information, enable it, reboot it, and the
/// main window's busy overlay and admin mode.
/// </summary>
public class ConnectionAndDeviceInfoTests : TerminalTestBase
{
	/// <summary>
	/// A connection view model over the test's DataService, set to the terminal at 127.0.0.1
	/// whatever an earlier test saved in the settings.
	/// </summary>
	private DeviceConnectionViewModel NewConnection()
	{
		var vm = new DeviceConnectionViewModel(DataService, Logger, Dialogs, Navigation);
		// Setting these properties rebuilds DataService.Connection, as
		// ConnectionSettings_RebuildTheConnectionAndAreRestored checks, so the view model and the
		// service agree before the test starts.
		vm.SelectedConnectionType = ConnectionType.NETWORK;
		vm.Host = "127.0.0.1";
		vm.NetworkPort = 4370;
		// Password 0 and device number 1; a test that makes the terminal demand a password sets
		// Terminal.CommPassword and overrides this value.
		vm.DevicePassword = 0;
		vm.DeviceNumber = 1;
		return vm;
	}

	/// <summary>
	/// Runs the action on a second, direct connection and then disconnects, so the view models' own
	/// connection is not touched.
	/// </summary>
	private void Setup(Action<ZKDevice> action)
	{
		var device = new ZKDevice(Logger);
		// Taking Terminal.CommPassword rather than a fixed value lets Setup reach the terminal
		// even after a test has changed the password it demands.
		device.Connect(new NetworkConnection("127.0.0.1", 4370, Terminal.CommPassword, 1, 5));
		action(device);
		device.Disconnect();
	}

	[Fact]
	public void Search_FillsHostsAndPicksTheFirst()
	{
		var vm = NewConnection();
		// An unresolvable host shows that the search replaces whatever host was typed with the
		// first one found.
		vm.Host = "clock.invalid";

		vm.SearchCommand.Execute(null);
		// Hosts goes from null to a list when the search ends; the BusyCount condition also waits
		// for the busy overlay to close.
		WaitUntil(() => vm.Hosts != null && Dialogs.BusyCount == 0);

		Assert.Equal(new[] { "127.0.0.1" }, vm.Hosts);
		Assert.Equal("127.0.0.1", vm.Host);
		// The picked host also reaches the service's network connection, not only the view model.
		Assert.Equal("127.0.0.1", ((NetworkConnection)DataService.Connection).Host);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Connect_LoadsEveryViewModel(bool serial)
	{
		// Created before connecting, so the asserts show that the one connect command brings each
		// of them to its loaded state.
		var main = new MainViewModel(DataService);
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);
		var settings = new DeviceSettingsViewModel(DataService, Logger, Dialogs);
		var vm = NewConnection();
		// The network terminal wants comm password 4321, so only the settings that name it reach it.
		Terminal.CommPassword = 4321;
		// The serial case leaves DevicePassword at 0 and connects over COM3 at 9600 baud, while
		// the network case has to send 4321.
		if (serial)
		{
			Terminals.Add("COM3", 0, 0);
			vm.SelectedConnectionType = ConnectionType.SERIAL232;
			vm.SelectedBaudRate = BaudRates.BR9600;
			vm.SelectedCOMPort = "COM3";
		}
		else
		{
			vm.DevicePassword = 4321;
		}

		vm.InitializeConnectionCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);

		// No dialog at all means no error was reported during the connect.
		Assert.Empty(Dialogs.Shown);
		Assert.True(main.Initialized);
		Assert.True(info.IsLoaded);
		Assert.Equal("mFacePro1000", info.DeviceName);
		// The terminal holds no users yet, so 0 are used of its 3000.
		Assert.Equal("0 / 3000", info.TotalMaxUsers);
		Assert.True(settings.IsLoaded);
		Assert.Equal(60, settings.Volume);
		// Enable becomes available only after a successful load; Enable_EnablesTheTerminal checks
		// that it is off beforehand.
		Assert.True(info.EnableCommand.CanExecute(null));
	}

	/// <summary>
	/// One case has nothing answering on port 4999 (-7), the other has the right port and a
	/// password the terminal refuses (-6).
	/// </summary>
	[Theory]
	[InlineData(4999, 0, "-7: Unable to reach the terminal at 127.0.0.1:4999")]
	[InlineData(4370, 1234, "-6: The terminal at 127.0.0.1:4370 refused the comm password")]
	public void Connect_UnreachableTerminal_ShowsErrorAndLoadsNothing(int port, int password, string reason)
	{
		var main = new MainViewModel(DataService);
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);
		var vm = NewConnection();
		vm.NetworkPort = port;
		vm.DevicePassword = password;

		vm.InitializeConnectionCommand.Execute(null);
		// Waits for the error dialog rather than for BusyCount, since BusyCount may already read 0
		// before the command has begun.
		WaitUntil(() => Dialogs.Shown.Count > 0);

		// Shown records each dialog as kind|title|message; the message is a fixed lead-in, a
		// newline, then the error code and its reason.
		Assert.Equal("Error|Connection Error|Unable to connect to the device. \n" + reason, Dialogs.Shown.Single());
		Assert.Equal(0, Dialogs.BusyCount);
		Assert.False(main.Initialized);
		Assert.False(info.IsLoaded);
		// TotalMaxUsers stays the empty string when nothing was loaded.
		Assert.Equal("", info.TotalMaxUsers);
	}

	[Fact]
	public void ConnectionSettings_RebuildTheConnectionAndAreRestored()
	{
		// Each property set here is saved, so a second service and view model built afterwards
		// read the same values back.
		var vm = NewConnection();
		vm.Host = "localhost";
		vm.DevicePassword = 55;
		vm.DeviceNumber = 7;
		// The baud rate is set on a network connection too and still round-trips through the saved
		// settings.
		vm.SelectedBaudRate = BaudRates.BR38400;

		var connection = Assert.IsType<NetworkConnection>(DataService.Connection);
		Assert.Equal(("localhost", 4370, 55, 7), (connection.Host, connection.Port, connection.Password, connection.DeviceNumber));

		// A fresh DeviceDataService, not the test's own, shows the values come from the saved
		// settings and not from shared objects.
		var restoredService = new DeviceDataService(Logger);
		var restored = new DeviceConnectionViewModel(restoredService, Logger, Dialogs, Navigation);
		Assert.Equal((ConnectionType.NETWORK, "localhost", 4370, 55, 7, BaudRates.BR38400),
			(restored.SelectedConnectionType, restored.Host, restored.NetworkPort, restored.DevicePassword, restored.DeviceNumber, restored.SelectedBaudRate));
		var restoredConnection = Assert.IsType<NetworkConnection>(restoredService.Connection);
		Assert.Equal(("localhost", 55), (restoredConnection.Host, restoredConnection.Password));
	}

	[Fact]
	public void DeviceInfo_ShowsWhatTheTerminalHolds()
	{
		Setup(device =>
		{
			// Two users with one fingerprint each at index 0 and a face only on user 1, plus the
			// palm reader switched off, give the 2, 2, 1 and false asserted below.
			for (int i = 1; i <= 2; i++)
			{
				var user = new ZKUser { ID = i.ToString(), Name = "User " + i, isUserNameSupported = true, Privilege = new ZKPrivilege(ZKPrivilegeType.User), TimeZones = new[] { 1, 0, 0 } };
				user.Fingerprints.Add(new ZKFingerprint { Index = 0, Template = "FP0" + i, Valid = true, Version = ZKFingerprintVer.VER10 });
				user.Face = i == 1 ? "FACE" : null;
				device.AddUser(user);
			}
			device.SetSysOption("~PalmReader", "0");
		});
		// Two punches make TotalAttLogs read 2 / 100000.
		Terminal.Punch("1", 0, 1, 0);
		Terminal.Punch("2", 1, 1, 0);
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);

		LoadFromTerminal();

		Assert.StartsWith("SIM", info.SerialNumber);
		Assert.Equal(("mFacePro1000", "Ver 8.0.4 Jan 10 2024", "SIM_TFT", "BR115200"), (info.DeviceName, info.FirmwareVersion, info.PlatformVersion, info.BaudRate));
		Assert.StartsWith("Ver ", info.SDKVersion);
		Assert.Equal(("2 / 3000", "2 / 3000", "1 / 1200", "2 / 100000", 2), (info.TotalMaxUsers, info.TotalMaxFingerprints, info.TotalMaxFaces, info.TotalAttLogs, info.TotalSuperLogs));
		Assert.Equal((true, true, true, false), (info.HasFPReader, info.HasCardReader, info.HasFaceReader, info.HasPalmReader));
		// PalmAlgVersion is empty with the palm reader off.
		Assert.Equal(("v10.0", "v12.0", ""), (info.FingerprintAlgVersion, info.FaceAlgVersion, info.PalmAlgVersion));
	}

	[Fact]
	public void Enable_EnablesTheTerminal()
	{
		// The terminal is disabled directly first, so Enabled turning true can only come from the
		// command.
		Setup(device => device.Disable());
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);
		// Before any load the command cannot run.
		Assert.False(info.EnableCommand.CanExecute(null));
		LoadFromTerminal();

		info.EnableCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);

		Assert.True(Terminal.Enabled);
		Assert.Empty(Dialogs.Shown);
	}

	[Fact]
	public void Enable_UnreachableTerminal_ShowsError()
	{
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);
		LoadFromTerminal();
		// After a good load the connection is swapped for an unreachable one, so the command is
		// enabled but its call fails with -7.
		DataService.Connection = new NetworkConnection("127.0.0.1", 4999, 0, 1, 5);

		info.EnableCommand.Execute(null);
		WaitUntil(() => Dialogs.Shown.Count > 0);

		Assert.Equal("Error|Error|Error occurred while enabling device. -7: Unable to reach the terminal at 127.0.0.1:4999", Dialogs.Shown.Single());
		Assert.Equal(0, Dialogs.BusyCount);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Reboot_AsksFirstAndOnYesRebootsTheTerminal(bool yes)
	{
		var main = new MainViewModel(DataService);
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);
		// Reboot is unavailable before a load; RebootRequired is set by hand to show that only a
		// reboot that goes ahead clears it.
		Assert.False(info.RebootCommand.CanExecute(null));
		LoadFromTerminal();
		info.RebootRequired = true;
		Dialogs.ConfirmAnswer = yes;

		info.RebootCommand.Execute(null);
		// Yes gives the confirmation plus an info dialog, No gives only the confirmation.
		WaitUntil(() => Dialogs.Shown.Count == (yes ? 2 : 1));

		Assert.Equal("Confirm|Rebooting device|Are you sure you want to reboot the device?", Dialogs.Shown[0]);
		if (yes)
		{
			Assert.Equal("Info|Reboot|Device is rebooting.  Please wait 20-30 seconds before trying to connect to the device again.", Dialogs.Shown[1]);
		}
		// The terminal boots once only on yes, and that reboot also clears RebootRequired and the
		// main view model's Initialized.
		Assert.Equal(yes ? 1 : 0, Terminal.BootCount);
		Assert.Equal(!yes, info.RebootRequired);
		Assert.Equal(!yes, main.Initialized);
	}

	[Fact]
	public void Reboot_FailedShowsTheErrorAndLeavesTheOverlayReady()
	{
		var main = new MainViewModel(DataService);
		var info = new DeviceInfoViewModel(DataService, Logger, Dialogs);
		LoadFromTerminal();
		// The reboot gets past its confirmation and fails on port 4999, so the error is the second
		// dialog.
		DataService.Connection = new NetworkConnection("127.0.0.1", 4999, 0, 1, 5);

		info.RebootCommand.Execute(null);
		WaitUntil(() => Dialogs.Shown.Count == 2);

		Assert.StartsWith("Error|Error|Error occurred while saving changes. ", Dialogs.Shown[1]);
		// After the error the busy count is 0 and a new ShowBusy still raises the overlay, so the
		// failure left no show counted.
		Assert.Equal((0, false), (Dialogs.BusyCount, main.IsBusy));
		Dialogs.ShowBusy("Next ...");
		Assert.True(main.IsBusy);
	}

	[Fact]
	public void BusyOverlay_CountsShowAndHide()
	{
		var main = new MainViewModel(DataService);
		// A real WpfDialogService that holds no reference to main, so its calls reach main by
		// another route.
		var busy = new WpfDialogService();
		bool cancelled = false;

		// Two shows and one hide leave the overlay up: it closes only once hides match shows, and
		// it shows the text and cancel button of the latest show.
		busy.ShowBusy("Loading ...");
		busy.ShowBusy("Downloading ...", () => cancelled = true);
		busy.HideBusy();
		Assert.True(main.IsBusy);
		Assert.Equal(("Downloading ...", true), (main.BusyContent, main.ShowBusyCancelButton));

		// Text sent on the BusyText token while busy replaces the overlay content; this is how
		// download progress appears.
		WeakReferenceMessenger.Default.Send("Downloading Users 3 ...", Tokens.BusyText);
		Assert.Equal("Downloading Users 3 ...", main.BusyContent);
		// The cancel command runs the action given to the latest ShowBusy.
		main.BusyCancelCommand.Execute(null);
		Assert.True(cancelled);

		busy.HideBusy();
		Assert.False(main.IsBusy);
		// Once the overlay is closed, BusyText messages no longer change its content.
		WeakReferenceMessenger.Default.Send("Too late", Tokens.BusyText);
		Assert.Equal("Downloading Users 3 ...", main.BusyContent);
		// A hide with no show left to match throws.
		Assert.Throws<Exception>(() => busy.HideBusy());
	}

	[Fact]
	public void AdminTools_ToggleAdminModeAndAttendanceLogs()
	{
		var main = new MainViewModel(DataService);
		Assert.False(main.ShowAttLogs);

		// The same command switches admin mode on and off, and attendance logs follow it.
		main.EnableAdminToolsCommand.Execute(null);
		Assert.Equal((true, true), (main.AdminMode, main.ShowAttLogs));

		main.EnableAdminToolsCommand.Execute(null);
		Assert.Equal((false, false), (main.AdminMode, main.ShowAttLogs));
	}
}
