/*
 * Tests that round-trip users through CSV files: export from a downloaded list, import back into
 * it, and the checks that refuse, report or trim bad input. PickFile sets the path the recording
 * dialog service hands back as the chosen file, writes the given lines there if any, and records
 * the path so Dispose deletes every file afterwards. Described flattens a user into one string, so
 * an exported list and an imported one compare field by field with fingerprints sorted by index.
 */
using TimeClockAdmin.Model;
using TimeClockAdmin.ViewModel;
using Xunit;

namespace TimeClockAdmin.Tests;

/// <summary>
/// Users exported to and imported from CSV files that the test writes and reads, picked through
/// the recording dialog service.
/// </summary>
public class CsvImportExportTests : UsersTestBase, IDisposable
{
	/// <summary>
	/// Import expects this exact header; one that differs, even 'Card' for 'Card Number', is
	/// refused.
	/// </summary>
	private const string Header = "User ID,Name,Access Level,Password,Card Number,Face,Palm,Fingerprints";
	private readonly List<string> _Files = new List<string>();

	public void Dispose() => _Files.ForEach(File.Delete);

	private string PickFile(params string[] lines)
	{
		// A GUID name keeps files from different tests apart; with no lines the file is left for
		// the export to create.
		Dialogs.FilePath = Path.Combine(Path.GetTempPath(), "users-" + Guid.NewGuid() + ".csv");
		_Files.Add(Dialogs.FilePath);
		if (lines.Length > 0) { File.WriteAllLines(Dialogs.FilePath, lines); }
		return Dialogs.FilePath;
	}

	/// <summary>
	/// What a user is made of in the file; an empty face or template counts as none.
	/// </summary>
	private static string Described(DeviceUserModel u) =>
		$"{u.ID}|{u.Name}|{u.Privilege}|{u.Password}|{u.CardNumber}|{u.DeviceUser.Face}|{string.Concat(u.DeviceUser.Palm ?? new string[0])}|" +
		string.Join(",", u.DeviceUser.Fingerprints.Where(f => !string.IsNullOrEmpty(f.Template)).OrderBy(f => f.Index).Select(f => f.Index + ":" + f.Template));

	[Fact]
	public void ExportedUsersImportBackWithTheirFingerprints()
	{
		PutUsersWithCredentials();
		var vm = Downloaded();
		// Export writes the selected users, so every user is selected first.
		vm.SelectAllUsersCommand.Execute(null);
		Assert.True(vm.ExportDeviceUsersCommand.CanExecute(null));
		string file = PickFile();

		vm.ExportDeviceUsersCommand.Execute(null);

		Assert.Equal(Header, File.ReadLines(file).First());
		var imported = CSVWorker.Import(Dialogs);
		// Described skips empty templates and sorts by index, so the order of fingerprints in the
		// file does not matter.
		Assert.Equal(vm.DeviceUsers.Select(Described), imported.Select(Described));
		// User 1's fingerprint at index 6 survives in the index:template form Described uses.
		Assert.Contains("6:FP6", Described(imported[0]));
	}

	[Fact]
	public void ImportMergesUsersThatReachTheTerminalOnlyOnUpdateAndCanThenBeDeleted()
	{
		PutOnTerminal(User("1", "Ann"));
		var vm = Downloaded();
		// The first row renames the existing user 1 and the second adds user 5, whose fingerprint
		// column holds two templates joined by %MX%.
		PickFile(Header, "1,Anna,0,,0,,,", "5,Eve,2,55,500,,,TPL0%MX%MX%TPL1");

		vm.ImportDeviceUsersCommand.Execute(null);

		Assert.Equal(new[] { "1", "5" }, Ids(vm.DeviceUsers));
		Assert.Equal("Anna", vm.DeviceUsers[0].Name);
		// Import only merges into the list and warns; the terminal keeps the old name until Update
		// runs.
		Assert.Equal(new[] { "Warning|Warning|Users have not been uploaded to the device yet.  Review all changes and click on Update Users button." }, Dialogs.Shown);
		Assert.Equal(new[] { "Ann" }, OnTerminal().Select(u => u.Name));

		vm.UpdateDeviceUsersCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0 && !vm.DeviceUsers.IsAnyUserModified);
		var users = OnTerminal();
		Assert.Equal(new[] { "Anna", "Eve" }, users.Select(u => u.Name));
		Assert.Equal((2, "55", (long?)500), (users[1].Privilege.AsInt, users[1].Password, users[1].CardNumber));
		Assert.Equal(new[] { "TPL0", "TPL1" }, users[1].Fingerprints.Select(f => f.Template));

		// The imported user, once uploaded, can be deleted like any other.
		vm.DeviceUsers[1].Selected = true;
		vm.DeleteDeviceUsersCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0 && vm.DeviceUsers.Count == 1);
		Assert.Equal(new[] { "1" }, OnTerminal().Select(u => u.ID));

		// A later import must raise CanExecuteChanged on Update so its button is requeried and
		// becomes enabled for the newly merged user.
		int requeried = 0;
		vm.UpdateDeviceUsersCommand.CanExecuteChanged += (s, e) => requeried++;
		PickFile(Header, "6,Max,0,,0,,,");
		vm.ImportDeviceUsersCommand.Execute(null);
		Assert.True(requeried > 0 && vm.UpdateDeviceUsersCommand.CanExecute(null));
	}

	[Fact]
	public void ImportRefusesABadHeaderOrAccessLevelAndReportsAUserFailingValidation()
	{
		// The header and the access level are checked inside CSVWorker.Import, which throws
		// ImportExportException before any view model is involved.
		PickFile("User ID,Name,Access Level,Password,Card,Face,Palm,Fingerprints", "1,Ann,0,,0,,,");
		Assert.Equal("Invalid header.", Assert.Throws<ImportExportException>(() => CSVWorker.Import(Dialogs)).Message);
		PickFile(Header, "1,Ann,boss,,0,,,");
		Assert.Equal("Invalid Access Level value", Assert.Throws<ImportExportException>(() => CSVWorker.Import(Dialogs)).Message);

		PutOnTerminal(User("1", "Ann"));
		var vm = Downloaded();
		// A row with ID 0 and a 51-character name fails validation; the error names that user and
		// each broken rule, and the valid row 7 is dropped too, so nothing is imported.
		PickFile(Header, "7,Gil,0,,0,,,", "0," + new string('x', 51) + ",0,,0,,,");
		vm.ImportDeviceUsersCommand.Execute(null);

		var error = Assert.Single(Dialogs.Shown);
		Assert.StartsWith("Error|Device Error|Unable to import users: Some values are incorrect.", error);
		Assert.Contains("User ID: 0", error);
		Assert.Contains("ID must be a number from 1 to 9999999999", error);
		Assert.Contains("Name must be from 0 to 50 characters long", error);
		Assert.Equal(new[] { "1" }, Ids(vm.DeviceUsers));
	}

	[Fact]
	public void ImportPastThe3000UserLimitIsTrimmedOrUndone()
	{
		PutOnTerminal(User("1", "Ann"));
		var vm = Downloaded();
		// IDs 2 to 3002 are 3001 rows, which with user 1 makes 3002 users, two over the 3000
		// limit.
		PickFile(new[] { Header }.Concat(Enumerable.Range(2, 3001).Select(i => $"{i},User {i},0,,0,,,")).ToArray());

		// Declining the confirmation undoes the import entirely.
		Dialogs.ConfirmAnswer = false;
		vm.ImportDeviceUsersCommand.Execute(null);
		Assert.Equal(new[] { "1" }, Ids(vm.DeviceUsers));
		Assert.Contains("Device supports maximum 3000 users, but you are importing 3002 users.", Assert.Single(Dialogs.Shown));

		// Accepting keeps users 1 through 3000 and then shows the usual not-uploaded warning.
		Dialogs.ConfirmAnswer = true;
		vm.ImportDeviceUsersCommand.Execute(null);
		Assert.Equal(3000, vm.DeviceUsers.Count);
		Assert.Equal("3000", vm.DeviceUsers.Last().ID);
		Assert.StartsWith("Warning|", Dialogs.Shown.Last());
	}
}
