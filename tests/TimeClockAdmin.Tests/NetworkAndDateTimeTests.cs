/*
 * Loads and saves the terminal's network settings through the view model, and checks that each
 * save reached the terminal by loading a fresh view model afterwards. Terminal state is set by
 * option name through SetOption before a load. Save waits for either the reboot flag or an error
 * dialog. Validation errors, refused confirmations and a missing WiFi module are each judged by
 * what the next load shows. The date and time tests call DataService directly.
 */
using TimeClockAdmin.ViewModel;
using Xunit;

namespace TimeClockAdmin.Tests;

/// <summary>
/// The network screen from its view model, and the date and time jobs from DeviceDataService
/// (DateTimeViewModel starts a WPF DispatcherTimer when built).
/// </summary>
public class NetworkAndDateTimeTests : TerminalTestBase
{
	private DeviceNetworkViewModel LoadNetwork()
	{
		// The view model exists before LoadFromTerminal, so it takes up the loaded settings.
		var vm = new DeviceNetworkViewModel(DataService, Logger, Dialogs);
		LoadFromTerminal();
		return vm;
	}

	private void Save(DeviceNetworkViewModel vm)
	{
		vm.SaveCommand.Execute(null);
		// Waiting on an error as well as RebootRequired ends the wait on a failed save instead of
		// stalling, and the next line then fails the test.
		WaitUntil(() => vm.RebootRequired || Dialogs.Shown.Any(s => s.StartsWith("Error")));
		Assert.DoesNotContain(Dialogs.Shown, s => s.StartsWith("Error"));
	}

	/// <summary>
	/// GetAwaiter().GetResult() rethrows the task's own exception rather than wrapping it in an
	/// AggregateException.
	/// </summary>
	private void SetOption(string name, string value) => DataService.SetOptionAsync(name, value).GetAwaiter().GetResult();

	[Fact]
	public void LoadShowsEveryGroupAsTheTerminalHoldsIt()
	{
		foreach (var (name, value) in new[] { ("DNS1", "9.9.9.9"), ("DNS2", "8.8.4.4"), ("WiFiEnabled", "1"), ("WiFiSSID", "Office"),
			("WiFiPassword", "pw1"), ("WebServerEnabled", "1"), ("WebServerURL", "clock.example.com"), ("WebServerPort", "8443"),
			("SSLEnabled", "1"), ("ProxyEnabled", "1"), ("ProxyIP", "10.0.0.8"), ("ProxyPort", "3128") })
		{
			SetOption(name, value);
		}

		var vm = LoadNetwork();

		// Ethernet keeps the terminal's static address, which none of these options touch.
		Assert.True(vm.IsEthernetStatic);
		Assert.Equal(("127.0.0.1", "255.255.255.0", "0.0.0.0", "9.9.9.9", "8.8.4.4"), (vm.EthernetIp, vm.EthernetSubnetMask, vm.EthernetGateway, vm.Dns1, vm.Dns2));
		Assert.StartsWith("02:00:00:00:", vm.MacAddress);
		Assert.True(vm.WiFiInstalled && vm.WiFiEnabled && vm.IsWiFiDynamic && vm.ShowDns2WiFi);
		Assert.Equal(("Office", "pw1", "0.0.0.0", "255.255.255.0"), (vm.WiFiSSID, vm.WiFiPassword, vm.WiFiIp, vm.WiFiSubnetMask));
		Assert.True(vm.WebServerEnabled && vm.IsUrlMode && !vm.IsIpMode && vm.SslEnabled && vm.ProxyEnabled);
		Assert.Equal(("clock.example.com", 8443, "Server Host address", "10.0.0.8", 3128), (vm.ServerHost, vm.ServerPort, vm.HostText, vm.ProxyServerIp, vm.ProxyServerPort));
		// Nothing has changed since the load, so Save and Undo are both disabled.
		Assert.False(vm.SaveCommand.CanExecute(null) || vm.UndoCommand.CanExecute(null));
	}

	[Fact]
	public void SaveWritesTheModifiedGroupsAndTheNextLoadShowsThem()
	{
		var vm = LoadNetwork();
		vm.EthernetIp = "10.0.0.50";
		vm.EthernetSubnetMask = "255.255.0.0";
		vm.EthernetGateway = "10.0.0.1";
		vm.Dns1 = "1.1.1.1";
		vm.Dns2 = "8.8.8.8";
		vm.IsWiFiStatic = true;
		vm.WiFiIp = "10.1.0.20";
		vm.WiFiGateway = "10.1.0.1";
		vm.WiFiEnabled = true;
		vm.WiFiSSID = "Office";
		vm.WiFiPassword = "secret";
		vm.WebServerEnabled = true;
		vm.IsIpMode = true;
		vm.ServerHost = "10.0.0.9";
		vm.ServerPort = 8081;
		vm.ProxyEnabled = true;
		vm.ProxyServerIp = "10.0.0.8";
		vm.ProxyServerPort = 3128;

		Save(vm);

		// The only dialog is the confirmation, which is accepted by default.
		Assert.StartsWith("Confirm|Changing Network Settings|", Assert.Single(Dialogs.Shown));
		// A new view model loads from the terminal, so these values show what was written.
		var next = LoadNetwork();
		Assert.True(next.IsEthernetStatic && next.IsWiFiStatic && next.WiFiEnabled && next.WebServerEnabled && next.IsIpMode && next.ProxyEnabled);
		Assert.Equal(("10.0.0.50", "255.255.0.0", "10.0.0.1", "1.1.1.1", "8.8.8.8"), (next.EthernetIp, next.EthernetSubnetMask, next.EthernetGateway, next.Dns1, next.Dns2));
		Assert.Equal(("10.1.0.20", "10.1.0.1", "Office", "secret"), (next.WiFiIp, next.WiFiGateway, next.WiFiSSID, next.WiFiPassword));
		Assert.Equal(("10.0.0.9", 8081, "10.0.0.8", 3128), (next.ServerHost, next.ServerPort, next.ProxyServerIp, next.ProxyServerPort));
	}

	[Fact]
	public void UndoReturnsEveryGroupToWhatWasLoaded()
	{
		var vm = LoadNetwork();
		vm.IsEthernetDynamic = true;
		vm.Dns1 = "1.1.1.1";
		vm.WiFiIp = "10.1.0.20";
		vm.WiFiSSID = "Office";
		vm.IsIpMode = true;
		vm.ServerHost = "10.0.0.9";
		Assert.True(vm.UndoCommand.CanExecute(null));

		vm.UndoCommand.Execute(null);

		Assert.True(vm.IsEthernetStatic && !vm.IsIpMode);
		// These are the values from before the edits: a zero address and an empty SSID and host.
		Assert.Equal(("0.0.0.0", "0.0.0.0", "", ""), (vm.Dns1, vm.WiFiIp, vm.WiFiSSID, vm.ServerHost));
		Assert.False(vm.Modified || vm.SaveCommand.CanExecute(null));
	}

	[Theory]
	[InlineData("EthernetIp", "Error|Ethernet Settings Validation Error|Ethernet IP has invalid format.")]
	[InlineData("Dns2", "Error|Ethernet Settings Validation Error|Secondary DNS has invalid format.")]
	[InlineData("WiFiGateway", "Error|WiFi Settings Validation Error|WiFi Gateway has invalid format.")]
	[InlineData("ServerHost", "Error|Web Server Settings Validation Error|Web Server IP has invalid format.")]
	public void MalformedAddressShowsItsErrorAndWritesNothing(string field, string error)
	{
		var vm = LoadNetwork();
		vm.WiFiSSID = "Office";
		vm.IsIpMode = true;
		// Reflection writes the address, whose 300 is out of octet range, into the property the
		// case names; IP mode makes ServerHost checked as an address.
		typeof(DeviceNetworkViewModel).GetProperty(field).SetValue(vm, "10.0.0.300");

		vm.SaveCommand.Execute(null);

		// Only the validation error is shown, so checking happens before the confirmation.
		Assert.Equal(new[] { error }, Dialogs.Shown);
		Assert.False(vm.RebootRequired);
		// The SSID set above was not saved, so nothing was written.
		Assert.Equal("", LoadNetwork().WiFiSSID);
	}

	[Fact]
	public void RefusedConfirmationWritesNothing()
	{
		var vm = LoadNetwork();
		vm.EthernetGateway = "10.0.0.1";
		vm.WiFiSSID = "Office";
		Dialogs.ConfirmAnswer = false;

		vm.SaveCommand.Execute(null);

		// Exactly one dialog is the network confirmation, and it is refused here.
		Assert.Single(Dialogs.Shown, s => s.StartsWith("Confirm|Changing Network Settings|"));
		Assert.False(vm.RebootRequired);
		var next = LoadNetwork();
		Assert.Equal(("0.0.0.0", ""), (next.EthernetGateway, next.WiFiSSID));
	}

	[Fact]
	public void WithoutWiFiOnlyTheOtherGroupsAreCheckedAndWritten()
	{
		// With ~WiFi at 0 the WiFi group is hidden.
		SetOption("~WiFi", "0");
		var vm = LoadNetwork();
		Assert.False(vm.WiFiInstalled || vm.ShowDns2WiFi);
		vm.IsWiFiStatic = true;
		// This address is invalid, yet Save must succeed because the WiFi group is skipped.
		vm.WiFiIp = "not an address";
		vm.WiFiSSID = "Office";
		vm.WebServerEnabled = true;

		Save(vm);

		var next = LoadNetwork();
		Assert.True(next.WebServerEnabled && next.IsWiFiDynamic);
		// The WiFi values stay as loaded, while the web server change was written.
		Assert.Equal(("0.0.0.0", ""), (next.WiFiIp, next.WiFiSSID));
	}

	[Theory]
	[InlineData("Ver 8.0.4 Jan 10 2024", true)]
	[InlineData("Ver 6.60 Apr 28 2016", false)]
	public void SecondDnsIsSavedExactlyWhereItIsShown(string firmware, bool newGeneration)
	{
		SetOption("~FirmwareVersion", firmware);
		var vm = LoadNetwork();
		// The firmware version string decides whether the second DNS is shown: the 8.0.4 sample
		// shows it and the 6.60 one does not.
		Assert.Equal(newGeneration, vm.ShowDns2WiFi);
		vm.Dns2 = "8.8.8.8";

		Save(vm);

		// When the second DNS is hidden it is not written, so it reloads as 0.0.0.0.
		Assert.Equal(newGeneration ? "8.8.8.8" : "0.0.0.0", LoadNetwork().Dns2);
	}

	[Fact]
	public void PullReadsTheClockDateFormatAndHourSetting()
	{
		var info = DataService.GetDateAndTimeInfoAsync().GetAwaiter().GetResult();

		Assert.True(info.DateAndTimeRetrieved && info.DateFormatRetrieved && info.TimeFormatRetrieved);
		// The terminal clock reads within five seconds of the PC clock.
		Assert.InRange(info.DateAndTime, DateTime.Now.AddSeconds(-5), DateTime.Now);
		Assert.Equal("YY-MM-DD", info.DateFormat.Format);
		Assert.True(info.TimeFormat24);
		Assert.True(string.IsNullOrEmpty(info.Errors));
	}

	[Fact]
	public void PullListsEveryFailedReadInOneMessage()
	{
		SetOption("DATEFMT", "x");
		SetOption("TimeFormat", "x");

		var info = DataService.GetDateAndTimeInfoAsync().GetAwaiter().GetResult();

		Assert.True(info.DateAndTimeRetrieved);
		Assert.False(info.DateFormatRetrieved || info.TimeFormatRetrieved);
		// Errors holds one line per failed read; empty entries are dropped so that a trailing
		// newline isn't counted.
		Assert.Equal(2, info.Errors.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
	}

	[Fact]
	public void SetClockReturnsTheTimeTheTerminalThenHolds()
	{
		var chosen = new DateTime(2031, 5, 6, 7, 8, 9);

		// The returned time and the time read later may be up to two seconds past the chosen one
		// while the clock ticks.
		Assert.InRange(DataService.SetDateAndTimeAsync(chosen).GetAwaiter().GetResult(), chosen, chosen.AddSeconds(2));
		Assert.InRange(DataService.GetDateAndTimeAsync().GetAwaiter().GetResult(), chosen, chosen.AddSeconds(2));

		var now = DateTime.Now;
		// Sets the clock back to the current second; rebuilding the DateTime drops the
		// milliseconds.
		DataService.SetDateAndTimeAsync(new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second)).GetAwaiter().GetResult();
		Assert.InRange(DataService.GetDateAndTimeAsync().GetAwaiter().GetResult(), now.AddSeconds(-2), DateTime.Now.AddSeconds(2));
	}

	[Fact]
	public void SetDateFormatAndHourFormat()
	{
		// Single throws unless the list holds exactly one MM/DD/YY entry.
		var format = DataService.DateFormatList.Single(f => f.Format == "MM/DD/YY");

		DataService.SetDateFormat(format).GetAwaiter().GetResult();
		DataService.Set24HrFormat(false).GetAwaiter().GetResult();

		var info = DataService.GetDateAndTimeInfoAsync().GetAwaiter().GetResult();
		Assert.Equal(format, info.DateFormat);
		Assert.False(info.TimeFormat24);
	}
}
