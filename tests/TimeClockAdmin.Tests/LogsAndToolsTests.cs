/*
 * Exercises the log, file, option and reader screens against the terminal that TerminalTestBase
 * supplies, driving each view model through its commands as a user would. Many commands finish
 * later, so tests poll with WaitUntil before asserting. They then check both the view model and
 * what DataService reads back from the terminal. Every dialog shown is recorded in Dialogs.Shown
 * as a string starting with its kind, and Dialogs.ConfirmAnswer decides confirmations.
 */
using System.Configuration;
using Galderex.Devices.ZK;
using TimeClockAdmin.Model;
using TimeClockAdmin.Properties;
using TimeClockAdmin.ViewModel;
using TimeClockAdmin.ViewModels;
using Xunit;

namespace TimeClockAdmin.Tests;

public class LogsAndToolsTests : TerminalTestBase, IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own temporary folder, which
	/// Dispose removes with all its contents.
	/// </summary>
	private readonly string _Folder = Directory.CreateTempSubdirectory("logs-tools-").FullName;

	public void Dispose() => Directory.Delete(_Folder, true);

	private void AddUserAndPunch()
	{
		// Adds user 5, then one punch for it; the attendance-log test expects this punch back with
		// user 5, OUT, Fingerprint and job code 7.
		DataService.AddDeviceUserAsync(new DeviceUserModel(new ZKUser { ID = "5", Name = "Ann", isUserNameSupported = true, Privilege = new ZKPrivilege(ZKPrivilegeType.User), TimeZones = new[] { 1, 0, 0 } })).Wait();
		Assert.True(Terminal.Punch("5", 1, 4, 7));
	}

	private AdminToolsViewModel NewAdminTools() => new AdminToolsViewModel(DataService, Logger, Dialogs, Navigation);

	private string NewFile(string name, string text)
	{
		// Each file gets a fresh subfolder named by a Guid, so its folder is unique in the saved
		// settings and a later download into _Folder cannot overwrite it.
		string path = Path.Combine(Directory.CreateDirectory(Path.Combine(_Folder, Guid.NewGuid().ToString("N"))).FullName, name);
		File.WriteAllText(path, text);
		return path;
	}

	/// <summary>
	/// The user settings file that Settings.Save writes.
	/// </summary>
	private static string SavedSettings()
	{
		string path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
		// Returns an empty string before the first save, so Contains checks just fail while
		// WaitUntil keeps polling.
		return File.Exists(path) ? File.ReadAllText(path) : "";
	}

	[Fact]
	public void AdminLogsDownloadThenClearAfterConfirmation()
	{
		// The reboot is the only action before the download, and the test expects it as the sole
		// admin log entry.
		DataService.Reboot().Wait();
		var vm = new AdminLogsViewModel(DataService, Logger, Dialogs);

		vm.DownloadAdminLogsCommand.Execute(null);
		WaitUntil(() => vm.AdminLogs != null);
		Assert.Equal(ManipulationType.OT150_REBOOT, Assert.Single(vm.AdminLogs).Manipulation);

		vm.ClearAdminLogsCommand.Execute(null);
		WaitUntil(() => vm.AdminLogs.Count == 0);
		// Reads the terminal again, so the clear is seen on the device and not only in the list.
		Assert.Empty(DataService.DownloadSuperLogsAsync().Result);
		// ConfirmAnswer is left as it starts, which lets the clear go ahead after the one
		// confirmation.
		Assert.StartsWith("Confirm|", Assert.Single(Dialogs.Shown));
	}

	[Fact]
	public void AttendanceLogsDownloadThenClearAfterConfirmation()
	{
		DateTime before = Terminal.Now;
		AddUserAndPunch();
		var vm = new AttLogsViewModel(DataService, Logger, Dialogs);

		vm.DownloadAttendanceLogsCommand.Execute(null);
		WaitUntil(() => vm.AttendanceLogs != null);
		var log = Assert.Single(vm.AttendanceLogs);
		Assert.Equal(("5", RegistrationTypes.OUT, VerificationTypes.Fingerprint, 7), (log.UserID, log.RegistrationType, log.VerificationType, log.JobCode));
		// The punch time must fall between the terminal clock before the punch and its clock now.
		Assert.InRange(log.RegistrationTime, before, Terminal.Now);

		vm.ClearAttendanceLogsCommand.Execute(null);
		WaitUntil(() => vm.AttendanceLogs.Count == 0);
		Assert.Empty(DataService.DownloadAttendanceLogsAsync().Result);
		Assert.StartsWith("Confirm|", Assert.Single(Dialogs.Shown));
	}

	[Fact]
	public void RefusedConfirmationClearsNoLogs()
	{
		AddUserAndPunch();
		var adminLogs = new AdminLogsViewModel(DataService, Logger, Dialogs);
		var attLogs = new AttLogsViewModel(DataService, Logger, Dialogs);
		adminLogs.DownloadAdminLogsCommand.Execute(null);
		WaitUntil(() => adminLogs.AdminLogs != null);
		attLogs.DownloadAttendanceLogsCommand.Execute(null);
		WaitUntil(() => attLogs.AttendanceLogs != null);

		// Both clears are refused, and no wait follows because nothing should start.
		Dialogs.ConfirmAnswer = false;
		adminLogs.ClearAdminLogsCommand.Execute(null);
		attLogs.ClearAttendanceLogsCommand.Execute(null);

		Assert.Equal(2, Dialogs.Shown.Count(s => s.StartsWith("Confirm|")));
		Assert.Equal(0, Dialogs.BusyCount);
		Assert.Single(adminLogs.AdminLogs);
		Assert.Single(attLogs.AttendanceLogs);
		// The terminal still holds one entry of each kind, as downloaded before the refusals.
		Assert.Single(DataService.DownloadSuperLogsAsync().Result);
		Assert.Single(DataService.DownloadAttendanceLogsAsync().Result);
	}

	[Fact]
	public void NamedFileDownloadsIntoChosenFolder()
	{
		AddUserAndPunch();
		var vm = NewAdminTools();
		vm.FileName = "GLog.dat";
		// Answers the folder prompt; the file is written there under FileName.
		Dialogs.FolderPath = _Folder;

		vm.DownloadFileCommandAsync.Execute(null);

		// The downloaded log starts with user ID 5 and a tab, from the punch added above.
		Assert.StartsWith("5\t", File.ReadAllText(Path.Combine(_Folder, "GLog.dat")));
		Assert.Empty(Dialogs.Shown);
	}

	[Fact]
	public void UploadedFileOffersRebootAndItsFolderIsRemembered()
	{
		string file = NewFile("fw_mtdblock.tgz", "image");
		string folder = Path.GetDirectoryName(file);
		Dialogs.FilePath = file;

		NewAdminTools().UploadFileCommand.Execute(null);
		// The settings file is written after the upload, so the test waits until the remembered
		// folder appears in it.
		WaitUntil(() => SavedSettings().Contains(folder));

		Assert.Equal(folder, Settings.Default.LastUploadFilePath);
		Assert.Equal("Confirm|Reboot|Device needs to be rebooted. Do you want to reboot it now?", Assert.Single(Dialogs.Shown));
		// The confirmation was accepted, so the terminal booted once.
		Assert.Equal(1, Terminal.BootCount);
		// Downloading the same name into _Folder checks that the terminal now holds the uploaded
		// bytes.
		DataService.DownloadFile("fw_mtdblock.tgz", _Folder + Path.DirectorySeparatorChar);
		Assert.Equal("image", File.ReadAllText(Path.Combine(_Folder, "fw_mtdblock.tgz")));
	}

	[Fact]
	public void FirmwareUploadRebootsAndItsFolderIsRemembered()
	{
		string file = NewFile("firmware.cfg", "firmware image");
		Dialogs.FilePath = file;

		NewAdminTools().UploadFirmwareCommand.Execute(null);

		Assert.Equal("firmware image", System.Text.Encoding.UTF8.GetString(Terminal.Firmware));
		Assert.Equal(1, Terminal.BootCount);
		Assert.Equal(Path.GetDirectoryName(file), Settings.Default.LastFirmwarePath);
		Assert.Contains(Path.GetDirectoryName(file), SavedSettings());
		// Unlike a file upload, a firmware upload reboots with no confirmation.
		Assert.Empty(Dialogs.Shown);
	}

	[Fact]
	public void OptionIsWrittenAndReadByName()
	{
		var vm = NewAdminTools();
		vm.OptionName = "VOLUME";
		vm.OptionValue = "35";
		vm.SetOptionCommandAsync.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);

		// Clearing the value first means the 35 asserted below can only come from the read.
		vm.OptionValue = null;
		vm.GetOptionCommandAsync.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);

		Assert.Equal("35", vm.OptionValue);
		Assert.Empty(Dialogs.Shown);
	}

	[Fact]
	public void OptionTheTerminalLacksShowsError()
	{
		var vm = NewAdminTools();
		vm.OptionName = "NoSuchOption";

		vm.GetOptionCommandAsync.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);

		// Only the start of the message is fixed; the text after the option name is not checked.
		Assert.StartsWith("Error|Device Error|Error retrieving option NoSuchOption. ", Assert.Single(Dialogs.Shown));
		Assert.Null(vm.OptionValue);
	}

	[Fact]
	public void CardReaderTypeIsSetOnceItDiffers()
	{
		var vm = NewAdminTools();
		LoadFromTerminal();
		// The loaded type equals the view model's, so the set command stays disabled.
		Assert.Equal(CardReaderType.RFID, vm.CardReaderType);
		Assert.False(vm.SetCardReaderType.CanExecute(null));

		vm.CardReaderType = CardReaderType.MIFARE;
		vm.SetCardReaderType.Execute(null);
		// The command disables itself again once the terminal's type matches the choice.
		WaitUntil(() => !vm.SetCardReaderType.CanExecute(null));

		Assert.Equal(CardReaderType.MIFARE, DataService.GetDeviceInfoAsync().Result.CardReaderType);
	}

	[Fact]
	public void ReadersAreDisabledAndEnabled()
	{
		var vm = NewAdminTools();
		foreach (bool enabled in new[] { false, true })
		{
			// The first pass turns all three readers off and the second turns them on, with one
			// command per reader.
			vm.PalmEnabled = vm.FingerprintEnabled = vm.FaceEnabled = enabled;
			foreach (var command in new[] { vm.EnableDisablePalmReader, vm.EnableDisableFingerprintReader, vm.EnableDisableFaceReader })
			{
				command.Execute(null);
				WaitUntil(() => Dialogs.BusyCount == 0);
			}
			var info = LoadFromTerminal();
			Assert.Equal(new[] { enabled, enabled, enabled }, new[] { info.PalmEnabled, info.FingerprintEnabled, info.FaceEnabled });
		}
		Assert.Empty(Dialogs.Shown);
	}

	[Fact]
	public void CardFormatsDownloadAndFirstIsSelected()
	{
		var vm = new DeviceCardFormatsViewModel(DataService, Logger, Dialogs);
		LoadFromTerminal();

		vm.DownloadCardFormats.Execute(null);
		WaitUntil(() => vm.SelectedCardFormat != null);

		Assert.Equal(new[] { "Wiegand26", "Wiegand34" }, vm.CardFormats.Select(f => f.Name));
		// Assert.Same requires the selection to be the first object in the list itself, not an
		// equal copy.
		Assert.Same(vm.CardFormats[0], vm.SelectedCardFormat);
	}
}
