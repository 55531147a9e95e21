/*
 * Tests of the users tab: downloading, searching, adding, editing, deleting, enrolling and copying
 * users through DeviceUsersViewModel and AddUserViewModel over the shared DataService.
 * UsersTestBase seeds the terminal through DataService, reads it back, and builds a view model
 * that has already downloaded the list, so each test starts from users the terminal holds. Most
 * commands finish after Execute returns, so tests wait on the busy count or on the list they
 * expect. DataService keeps its own DeviceUsers list, which the search test shows holding every
 * user while the view model lists only the matches.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using Galderex.Devices.ZK;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.ViewModel;
using Xunit;

namespace TimeClockAdmin.Tests;

/// <summary>
/// The users tab: users put on the terminal through DeviceDataService, then worked on from
/// DeviceUsersViewModel (and AddUserViewModel).
/// </summary>
public abstract class UsersTestBase : TerminalTestBase
{
	/// <summary>
	/// Privilege 0 is a plain user, as the paste test checks; every user gets time zones 1, 0, 0.
	/// </summary>
	protected static ZKUser User(string id, string name, int privilege = 0, long? card = null, string password = null) =>
		new ZKUser { ID = id, Name = name, Privilege = new ZKPrivilege(privilege), CardNumber = card, Password = password, TimeZones = new[] { 1, 0, 0 } };

	protected void PutOnTerminal(params ZKUser[] users)
	{
		// Each add completes before the next starts.
		foreach (var user in users) { DataService.AddDeviceUserAsync(new DeviceUserModel(user)).GetAwaiter().GetResult(); }
	}

	protected List<ZKUser> OnTerminal() => DataService.GetDeviceUsersAsync().GetAwaiter().GetResult().Select(u => u.DeviceUser).ToList();

	protected DeviceUsersViewModel Downloaded(bool enrollOnly = false)
	{
		// EnrollOnly is set before the download so its filter applies to it.
		var vm = new DeviceUsersViewModel(DataService, Logger, Dialogs, Navigation) { EnrollOnly = enrollOnly };
		LoadFromTerminal();
		vm.DownloadUsersCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);
		return vm;
	}

	protected static string[] Ids(IEnumerable<DeviceUserModel> users) => users.Select(u => u.ID).ToArray();

	/// <summary>
	/// User 1 has fingerprints on fingers 7 and 2 (in that order), a face, a palm, a card and a
	/// password; user 2 has none of them.
	/// </summary>
	protected void PutUsersWithCredentials()
	{
		// Privilege 2, card 100 and password '12'; fingerprint indexes 6 then 1 are added out of
		// order.
		var ann = User("1", "Ann", 2, 100, "12");
		ann.Fingerprints.Add(new ZKFingerprint { Index = 6, Template = "FP6", Valid = true, Version = ZKFingerprintVer.VER10 });
		ann.Fingerprints.Add(new ZKFingerprint { Index = 1, Template = "FP1", Valid = true, Version = ZKFingerprintVer.VER10 });
		ann.Face = "FACE1";
		ann.Palm = new[] { "P1", "P2", "P3", "P4", "P5", "P6" };
		PutOnTerminal(ann, User("2", "Bob"));
	}
}

public class DeviceUsersTests : UsersTestBase
{
	[Fact]
	public void DownloadShowsProgressAndSortsByNumberUnlessIdsAreAlphanumeric()
	{
		// Enough users that the once-a-second poll lands inside the download whatever the machine's
		// load; once a progress text has reached the busy overlay, the rest come at once.
		var ids = Enumerable.Range(1, 40).Reverse().Select(i => i.ToString()).ToArray();
		PutOnTerminal(ids.Select(id => User(id, "User " + id)).ToArray());
		// Each user read takes 250 ms until the handler below sets it to zero.
		Terminal.UserReadTime = TimeSpan.FromMilliseconds(250);
		var progress = new List<string>();
		// A progress text looks like 'Downloading Users 7/40 ...'.
		bool IsProgress(string m) => System.Text.RegularExpressions.Regex.IsMatch(m, @"^Downloading Users \d+/40 \.\.\.$");
		WeakReferenceMessenger.Default.Register<string, string>(this, Tokens.BusyText, (r, m) =>
		{
			progress.Add(m);
			if (IsProgress(m)) { Terminal.UserReadTime = TimeSpan.Zero; }
		});

		var vm = Downloaded();

		Assert.True(vm.UsersDownloaded);
		// IDs were added from 40 down to 1 and come back in numeric order, where 2 precedes 10.
		Assert.Equal(ids.OrderBy(int.Parse), Ids(vm.DeviceUsers));
		Assert.Contains(progress, IsProgress);

		// With alphanumeric IDs the same users sort as text, so 10 comes before 2.
		vm.AlphanumericIdEnaled = true;
		vm.DownloadUsersCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);
		Assert.Equal(ids.OrderBy(id => id), Ids(vm.DeviceUsers));
	}

	[Fact]
	public void EnrollOnlyDownloadKeepsOnlyTheAccessLevelsMarkedForIt()
	{
		// Privileges 0, 3, 14 and 4; the enroll-only download keeps only 0 and 4.
		PutOnTerminal(User("1", "User", 0), User("2", "Admin", 3), User("3", "Admin 14", 14), User("4", "Defined 4", 4));

		var vm = Downloaded(enrollOnly: true);

		Assert.Equal(new[] { "1", "4" }, Ids(vm.DeviceUsers));
		Assert.False(vm.IsCardSupported);
	}

	[Fact]
	public void SearchFiltersByIdOrNameAndClearSearchFollowsTheText()
	{
		PutOnTerminal(User("1", "Ann"), User("2", "Bob"), User("12", "Carl"));
		var vm = Downloaded();
		// Counts CanExecuteChanged on clear-search and import, which must both be requeried when
		// the search text changes.
		int raised = 0, importRaised = 0;
		vm.ClearSearchCommand.CanExecuteChanged += (s, e) => raised++;
		vm.ImportDeviceUsersCommand.CanExecuteChanged += (s, e) => importRaised++;
		Assert.False(vm.ClearSearchCommand.CanExecute(null));

		// The name matches regardless of case; '1' then matches IDs 1 and 12, since the ID is
		// matched as text.
		vm.SearchText = "ann";
		Assert.Equal(new[] { "1" }, Ids(vm.DeviceUsers));
		Assert.True(raised > 0);
		Assert.True(importRaised > 0);
		Assert.True(vm.ClearSearchCommand.CanExecute(null));
		vm.SearchText = "1";
		Assert.Equal(new[] { "1", "12" }, Ids(vm.DeviceUsers));

		raised = 0;
		// Clearing restores all three users and turns its own command off.
		vm.ClearSearchCommand.Execute(null);
		Assert.Equal(3, vm.DeviceUsers.Count);
		Assert.True(raised > 0);
		Assert.False(vm.ClearSearchCommand.CanExecute(null));
	}

	[Fact]
	public void AddUserOpensTheFormWithTheLowestFreeIdAndWritesTheUser()
	{
		PutOnTerminal(User("1", "Ann"), User("2", "Bob"));
		var vm = Downloaded();
		var form = new AddUserViewModel(DataService, Logger, Dialogs, Navigation);

		// The command asks navigation to set up and then open the form, and the form created
		// earlier gets the lowest free ID, 3 after 1 and 2.
		vm.AddNewDeviceUserCommand.Execute(null);
		Assert.Equal(new[] { "InitiateAddNewUserForm", "OpenAddNewUserForm" }, Navigation.Calls);
		Assert.Equal<long?>(3, form.UserIdNumeric);
		Assert.Equal(999999999L, form.MaxUserId);
		form.UserName = "Dee";
		form.AccessLevel = 2;
		// The password '12ab34' is stored as '1234'.
		form.Password = "12ab34";
		form.CardNumber = "777";
		form.AddCommand.Execute(null);
		WaitUntil(() => vm.DeviceUsers.Count == 3 && Dialogs.BusyCount == 0);

		Assert.Contains("CloseAddNewUserForm", Navigation.Calls);
		// The new user is already on the terminal, so its row is not marked modified.
		Assert.False(vm.DeviceUsers[2].Modified);
		var dee = OnTerminal().Single(u => u.ID == "3");
		Assert.Equal(("Dee", 2, "1234", (long?)777), (dee.Name, dee.Privilege.AsInt, dee.Password, dee.CardNumber));
	}

	[Fact]
	public void WhileSearchingTheWholeListIsDownloadedCheckedAddedToAndCleared()
	{
		PutOnTerminal(User("1", "Ann", card: 100), User("2", "Bob", card: 200));
		var vm = Downloaded();
		// Downloading while a search is active still fetches every user.
		vm.SearchText = "Bob";
		vm.DownloadUsersCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);

		// Row 0 is user 2, the only match for 'Bob'; giving it user 1's card, then giving user 1
		// user 2's card through the service's full list, are both refused with a dialog, so the
		// duplicate check covers users the search hides.
		vm.DeviceUsers[0].CardNumber = 100;
		DataService.DeviceUsers.FindByID("1").CardNumber = 200;
		Assert.Equal(2, Dialogs.Shown.Count);
		Assert.Equal(new long?[] { 100, 200 }, DataService.DeviceUsers.Select(u => u.CardNumber));

		var form = new AddUserViewModel(DataService, Logger, Dialogs, Navigation);
		vm.AddNewDeviceUserCommand.Execute(null);
		// The lowest free ID is 3 even though only user 2 is shown.
		Assert.Equal<long?>(3, form.UserIdNumeric);
		form.UserName = "Dee";
		form.AddCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);
		// The new user joins the service's full list.
		Assert.Equal(new[] { "1", "2", "3" }, Ids(DataService.DeviceUsers));

		// A fresh load from the terminal empties the downloaded list.
		LoadFromTerminal();
		Assert.Empty(DataService.DeviceUsers);
	}

	[Fact]
	public void AddUserWorksWhenIdsAreAlphanumeric()
	{
		PutOnTerminal(User("1", "Ann"));
		var vm = Downloaded();
		vm.AlphanumericIdEnaled = true;
		var form = new AddUserViewModel(DataService, Logger, Dialogs, Navigation);
		// An ID is placed in the form first to show that opening it clears the ID when IDs are
		// alphanumeric.
		form.NewUser.ID = "1";

		vm.AddNewDeviceUserCommand.Execute(null);
		Assert.Null(form.NewUser.ID);
		// A numeric ID still works in alphanumeric mode.
		form.UserIdNumeric = 8;
		form.UserName = "Hal";
		form.AddCommand.Execute(null);
		WaitUntil(() => vm.DeviceUsers.Count == 2 && Dialogs.BusyCount == 0);

		Assert.Empty(Dialogs.Shown);
		Assert.Equal("Hal", OnTerminal().Single(u => u.ID == "8").Name);
	}

	[Fact]
	public void EditedUsersAreUploadedOnUpdate()
	{
		PutOnTerminal(User("1", "Ann"), User("2", "Bob"));
		var vm = Downloaded();
		// Update stays off until a user is edited.
		Assert.False(vm.UpdateDeviceUsersCommand.CanExecute(null));

		vm.DeviceUsers[0].Name = "Anna";
		vm.DeviceUsers[1].Password = "99";
		Assert.True(vm.UpdateDeviceUsersCommand.CanExecute(null));
		vm.UpdateDeviceUsersCommand.Execute(null);
		// The wait ends once every row is back to unmodified, which shows the upload cleared the
		// flags.
		WaitUntil(() => Dialogs.BusyCount == 0 && !vm.DeviceUsers.IsAnyUserModified);

		var users = OnTerminal();
		Assert.Equal("Anna", users.Single(u => u.ID == "1").Name);
		Assert.Equal("99", users.Single(u => u.ID == "2").Password);
	}

	[Fact]
	public void ACardNumberAnotherUserHoldsIsRefusedAndUndone()
	{
		PutOnTerminal(User("1", "Ann", card: 100), User("2", "Bob", card: 200));
		var vm = Downloaded();

		// User 2 gets user 1's card: an error dialog appears, the change is undone and nothing
		// counts as modified.
		vm.DeviceUsers[1].CardNumber = 100;

		Assert.Equal(new[] { "Error|Device Error|Another user has the same card number assigned." }, Dialogs.Shown);
		Assert.Equal<long?>(200, vm.DeviceUsers[1].CardNumber);
		Assert.False(vm.DeviceUsers.IsAnyUserModified);
	}

	[Fact]
	public void SelectAllTogglesAndDeleteRemovesTheSelectedUsers()
	{
		PutOnTerminal(User("1", "Ann"), User("2", "Bob"), User("3", "Cy"));
		var vm = Downloaded();

		// The first run selects every user and changes the menu text, the second clears them all.
		vm.SelectAllUsersCommand.Execute(null);
		Assert.True(vm.DeviceUsers.IsAllSelected);
		Assert.Equal("Unselect All", vm.SelectAllContextMenuText);
		vm.SelectAllUsersCommand.Execute(null);
		Assert.False(vm.DeviceUsers.IsAnySelected);

		Assert.False(vm.DeleteDeviceUsersCommand.CanExecute(null));
		vm.DeviceUsers[1].Selected = true;
		Assert.True(vm.DeleteDeviceUsersCommand.CanExecute(null));
		vm.DeleteDeviceUsersCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0 && vm.DeviceUsers.Count == 2);

		Assert.Equal(new[] { "1", "3" }, Ids(vm.DeviceUsers));
		Assert.Equal(new[] { "1", "3" }, OnTerminal().Select(u => u.ID));
	}

	/// <summary>
	/// Runs what is sent to it at once, on the sender's thread, and tells whether that thread is inside.
	/// </summary>
	private class RecordingContext : SynchronizationContext
	{
		/// <summary>
		/// Per-thread, so a callback running on another thread at the same time does not read as
		/// inside.
		/// </summary>
		private readonly ThreadLocal<bool> _Inside = new ThreadLocal<bool>();
		public bool Inside => _Inside.Value;

		/// <summary>
		/// Only Send is overridden; a change posted through Post runs with the flag unset and
		/// counts as outside.
		/// </summary>
		public override void Send(SendOrPostCallback d, object state)
		{
			_Inside.Value = true;
			// finally clears the flag even if the callback throws.
			try { d(state); } finally { _Inside.Value = false; }
		}
	}

	[Fact]
	public void DeletesChangeTheListsThroughTheCallersContext()
	{
		PutOnTerminal(User("1", "Ann"), User("2", "Bob"));
		DataService.AddWorkCodeAsync(new WorkCodeModel { Code = 1, Name = "A" }).GetAwaiter().GetResult();
		DataService.AddBellScheduleAsync(new BellSchedule { Index = 1 }).GetAwaiter().GetResult();
		var users = DataService.GetDeviceUsersAsync().GetAwaiter().GetResult();
		// The work codes are wrapped in a WorkCodeModelList so the test watches the collection the
		// delete changes.
		var codes = new WorkCodeModelList(DataService.GetWorkCodes().GetAwaiter().GetResult());
		var bells = DataService.GetBellSchedule().GetAwaiter().GetResult();
		// Only the first item of each list is selected, so each delete removes one item.
		users[0].Selected = codes[0].Selected = bells[0].Selected = true;
		var context = new RecordingContext();
		var outside = new List<string>();
		// Any CollectionChanged raised outside the context's Send is recorded under the list's
		// name.
		void Watch(System.Collections.Specialized.INotifyCollectionChanged list, string name) =>
			list.CollectionChanged += (s, e) => { if (!context.Inside) { outside.Add(name); } };
		Watch(users, "user");
		Watch(codes, "work code");
		Watch(bells, "bell");

		var previous = SynchronizationContext.Current;
		// Installed on this thread for the deletes and restored in finally, so later code runs
		// without it.
		SynchronizationContext.SetSynchronizationContext(context);
		try
		{
			DataService.DeleteDeviceUsersAsync(users).GetAwaiter().GetResult();
			DataService.DeleteWorkCodesAsync(codes).GetAwaiter().GetResult();
			DataService.DeleteBellSchedulesAsync(bells).GetAwaiter().GetResult();
		}
		finally
		{
			SynchronizationContext.SetSynchronizationContext(previous);
		}

		// No list changed outside Send, so each delete changed its list through the caller's
		// context.
		Assert.Empty(outside);
		Assert.Equal((1, 0, 0), (users.Count, codes.Count, bells.Count));
		Assert.Equal(new[] { "2" }, OnTerminal().Select(u => u.ID));
	}

	[Fact]
	public void EnrollsAFingerprintAPalmAndAFace()
	{
		PutOnTerminal(User("1", "Ann"));
		// Captures take 100 ms, short enough for a quick test while still finishing after Execute
		// returns.
		Terminal.CaptureTime = TimeSpan.FromMilliseconds(100);
		var vm = Downloaded();
		var ann = vm.DeviceUsers[0];
		// Each command hides the busy panel before it tells the grid, so the test waits for the news.
		var raised = new System.Collections.Concurrent.ConcurrentQueue<string>();
		ann.PropertyChanged += (s, e) => raised.Enqueue(e.PropertyName);

		// The parameter is the user ID and index 3, and the change is raised as HasFingerprint4,
		// so these flags count fingers from 1.
		vm.EnrollFingerprintCommand.Execute(new object[] { "1", 3 });
		WaitUntil(() => raised.Contains("HasFingerprint4"));
		vm.EnrollPalmCommand.Execute("1");
		WaitUntil(() => raised.Contains("HasPalm"));
		vm.EnrollFaceCommand.Execute("1");
		WaitUntil(() => raised.Contains("HasFace"));

		Assert.Equal(0, Dialogs.BusyCount);
		Assert.Empty(Dialogs.Shown);
		Assert.True(ann.HasFingerprint4 && ann.HasPalm && ann.HasFace);
		var stored = OnTerminal().Single();
		// The model's only fingerprint matches the one stored at index 3.
		Assert.Equal(ann.DeviceUser.Fingerprints.Single().Template, stored.Fingerprints.Single(f => f.Index == 3).Template);
		Assert.Equal(ann.DeviceUser.Face, stored.Face);
		// The palm is stored as six parts.
		Assert.Equal(6, stored.Palm.Length);
	}

	[Fact]
	public void TheBusyCancelStopsAnEnrollmentCapture()
	{
		PutOnTerminal(User("1", "Ann"));
		// A 30-second capture is still running when the cancel arrives a second later.
		Terminal.CaptureTime = TimeSpan.FromSeconds(30);
		var vm = Downloaded();

		vm.EnrollFingerprintCommand.Execute(new object[] { "1", 0 });
		Thread.Sleep(1000);
		// The cancel must end the busy state within 3 seconds, with no error dialog and no
		// fingerprint stored.
		Dialogs.CancelAction();
		WaitUntil(() => Dialogs.BusyCount == 0, 3000);

		Assert.Empty(Dialogs.Shown);
		// Index 0 maps to HasFingerprint1.
		Assert.False(vm.DeviceUsers[0].HasFingerprint1);
		Assert.Empty(OnTerminal().Single().Fingerprints);
	}

	[Fact]
	public void CopiedUsersPasteBackAsTheSameUsers()
	{
		PutUsersWithCredentials();
		var vm = Downloaded();
		vm.SelectAllUsersCommand.Execute(null);

		// What CopySelectedUsersCommand puts on the clipboard and PasteUsersCommand reads back.
		var json = JsonSerializer.Serialize(vm.DeviceUsers.Where(u => u.Selected));
		var pasted = JsonSerializer.Deserialize<DeviceUserModelList>(json);

		Assert.Equal(2, pasted.Count);
		for (int i = 0; i < 2; i++)
		{
			// DeviceUser is compared whole with Equal, and Palm again on its own as an array.
			Assert.Equal(vm.DeviceUsers[i].DeviceUser, pasted[i].DeviceUser);
			Assert.Equal(vm.DeviceUsers[i].DeviceUser.Palm, pasted[i].DeviceUser.Palm);
		}
		// The second user's privilege survives as a plain User.
		Assert.Equal(ZKPrivilegeType.User, pasted[1].DeviceUser.Privilege.PrivilegeType);
		// Both fingerprint indexes, 1 and 6, come through; their order is not checked.
		Assert.Equal(new[] { 1, 6 }, pasted[0].DeviceUser.Fingerprints.Select(f => f.Index).OrderBy(i => i));

		// Pasted back over the same users, as PasteUsersCommand merges them.
		pasted[0].Name = "Anna";
		// Merge updates the existing row 0, so it takes the new name and keeps both of its
		// fingerprints.
		vm.DeviceUsers.Merge(pasted);
		Assert.Equal("Anna", vm.DeviceUsers[0].Name);
		Assert.Equal(2, vm.DeviceUsers[0].DeviceUser.Fingerprints.Count);
	}
}
