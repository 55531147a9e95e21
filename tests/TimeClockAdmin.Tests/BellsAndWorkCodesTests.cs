/*
 * Drives the bell and work code view models against the simulated terminal through the test base's
 * data service, dialog and navigation recorders. Each test seeds the terminal directly through
 * DataService, loads a view model, runs its commands and checks both the view model's state and
 * what the terminal then holds. Commands return before their work is done, so every check after
 * Execute first waits on a visible sign of completion: a command becoming executable, a list
 * count, or the busy count falling to zero. Declined confirmations are set through
 * Dialogs.ConfirmAnswer before the command runs.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.Input;
using TimeClockAdmin.Model;
using TimeClockAdmin.ViewModel;
using TimeClockAdmin.ViewModels;
using Xunit;

namespace TimeClockAdmin.Tests;

/// <summary>
/// The bell and work code screens from their view models, with the add forms opened through the
/// recording navigation service.
/// </summary>
public class BellsAndWorkCodesTests : TerminalTestBase
{
	private void AddBell(BellSchedule bell) => DataService.AddBellScheduleAsync(bell).GetAwaiter().GetResult();

	private List<BellSchedule> TerminalBells() => DataService.GetBellSchedule().GetAwaiter().GetResult().ToList();

	private void AddCode(int code, string name) => DataService.AddWorkCodeAsync(new WorkCodeModel { Code = code, Name = name }).GetAwaiter().GetResult();

	/// <summary>
	/// GetWorkCodes may give null, which is turned into an empty map so that a terminal with no
	/// codes compares as empty.
	/// </summary>
	private Dictionary<int, string> TerminalCodes() => (DataService.GetWorkCodes().GetAwaiter().GetResult() ?? new List<WorkCodeModel>()).ToDictionary(w => w.Code, w => w.Name);

	/// <summary>
	/// One line per bell covering index, time, type, tone, both delays and the weekdays as seven
	/// 0/1 digits from Monday, so list comparisons show which field differs; for example 08:15 on
	/// weekdays except Tuesday and Thursday gives "1010100".
	/// </summary>
	private static string Describe(BellSchedule b) =>
		$"{b.Index} {b.Time:HH:mm} {b.Type} tone {b.InternalRingToneNum} delay {b.InternalBellDelay}/{b.ExternalBellDelay} " +
		string.Concat(new[] { b.Monday, b.Tuesday, b.Wednesday, b.Thursday, b.Friday, b.Saturday, b.Sunday }.Select(d => d ? '1' : '0'));

	private BellScheduleViewModel LoadBells()
	{
		// The view model is built before LoadFromTerminal runs, and the tests then read its state
		// without running a load command of their own.
		var vm = new BellScheduleViewModel(DataService, Logger, Dialogs, Navigation);
		LoadFromTerminal();
		return vm;
	}

	private BellScheduleViewModel DownloadBells()
	{
		var vm = LoadBells();
		vm.DownloadBellSchedule.Execute(null);
		// Execute returns before the download finishes; adding becoming possible is used as the
		// sign that the list is filled.
		WaitUntil(() => vm.AddBellScheduleCommand.CanExecute(null));
		return vm;
	}

	private WorkCodesViewModel LoadWorkCodes()
	{
		var vm = new WorkCodesViewModel(DataService, Logger, Dialogs, Navigation);
		vm.LoadOptionsCommand.Execute(null);
		WaitUntil(() => vm.IsLoaded);
		return vm;
	}

	/// <summary>
	/// Runs a command that shows the busy panel while it works, and waits until it is hidden.
	/// </summary>
	private void Run(RelayCommand command)
	{
		command.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);
		// Any dialog text beginning with "Error" fails the test, so a command that fails and
		// reports it cannot pass silently.
		Assert.DoesNotContain(Dialogs.Shown, s => s.StartsWith("Error"));
	}

	[Fact]
	public void EnableDisableBellOffersARebootOnlyAwayFromTheLoadedState()
	{
		var vm = LoadBells();
		Assert.True(vm.IsBellEnabled);
		// Declining the reboot leaves the bell setting changed on the terminal without a restart.
		// Leaving the loaded state asks once; returning to it must not ask again, which the single
		// dialog count checks.
		Dialogs.ConfirmAnswer = false;

		vm.EnableDisableBellCommand.Execute(null);
		WaitUntil(() => Dialogs.Shown.Count == 1);
		Assert.StartsWith("Confirm|Reboot|", Dialogs.Shown[0]);
		Assert.Equal("Enable", vm.EnableDisableBellButtonText);
		Assert.False(DataService.IsBellEnabled().GetAwaiter().GetResult());

		vm.EnableDisableBellCommand.Execute(null);
		WaitUntil(() => vm.IsBellEnabled && Dialogs.BusyCount == 0);
		Assert.Single(Dialogs.Shown);
		Assert.True(DataService.IsBellEnabled().GetAwaiter().GetResult());
	}

	[Fact]
	public void SaveBellDelay()
	{
		var vm = LoadBells();
		vm.BellDelay = 12;

		Run(vm.SaveBellDelayCommand);

		Assert.Equal(12, DataService.GetBellDelay().GetAwaiter().GetResult());
	}

	[Fact]
	public void DownloadShowsEachScheduleWithItsTypeAndWeekdays()
	{
		var today = DateTime.Today;
		var bells = new[]
		{
			new BellSchedule { Index = 1, Time = today.AddHours(8.25), InternalRingToneNum = 4, InternalBellDelay = 7, Tuesday = false, Thursday = false },
			new BellSchedule { Index = 2, Time = today.AddHours(12), Type = BellType.External, ExternalBellDelay = 9, Monday = false, Tuesday = false, Wednesday = false, Thursday = false, Friday = false, Saturday = true, Sunday = true },
			new BellSchedule { Index = 3, Time = today.AddHours(17.5), Type = BellType.InternalAndExternal, InternalRingToneNum = 10, Saturday = true, Sunday = true },
		};
		foreach (var bell in bells) { AddBell(bell); }

		var vm = DownloadBells();

		// Bell 1 keeps the default type and bell 2 is External, so the ring tone text is "4", ""
		// and "10": the external-only bell shows no tone.
		Assert.Equal(bells.Select(Describe), vm.BellSchedules.Select(Describe));
		Assert.Same(vm.BellSchedules[0], vm.SelectedBellSchedule);
		Assert.Equal(new[] { "4", "", "10" }, vm.BellSchedules.Select(b => b.RingToneNumAsText));

		var changed = new List<string>();
		vm.BellSchedules[0].PropertyChanged += (s, e) => changed.Add(e.PropertyName);
		// Changing the type must also announce RingToneNumAsText, since the displayed tone depends
		// on the type.
		vm.BellSchedules[0].Type = BellType.External;
		Assert.Contains("RingToneNumAsText", changed);

		int requeried = 0;
		vm.AddBellScheduleCommand.CanExecuteChanged += (s, e) => requeried++;
		// Loading again must requery the add command and leave it disabled until a new download.
		LoadFromTerminal();
		Assert.True(requeried > 0 && !vm.AddBellScheduleCommand.CanExecute(null));
	}

	[Fact]
	public void AddScheduleTakesTheNextIndexIsWrittenAndJoinsTheList()
	{
		AddBell(new BellSchedule { Index = 2 });
		AddBell(new BellSchedule { Index = 5 });
		var vm = DownloadBells();
		var form = new AddBellScheduleViewModel(DataService, Logger, Dialogs, Navigation);

		vm.AddBellScheduleCommand.Execute(null);

		Assert.Equal(new[] { "InitiateAddNewBellScheduleForm", "OpenAddNewBellScheduleForm" }, Navigation.Calls);
		// With bells 2 and 5 present, the new index is the highest plus one (6), not the lowest
		// free slot (1).
		Assert.Equal(6, form.NewBellSchedule.Index);
		form.Time = DateTime.Today.AddHours(16.75);
		form.Type = BellType.InternalAndExternal;
		form.InternalRingToneNum = 3;
		form.ExternalBellDelay = 9;
		form.Saturday = true;
		Assert.True(form.IsInternalBellEnabled && form.IsExternalBellEnabled);

		// PlaySoundCommand plays this resource; SoundPlayer itself is Windows-only.
		var resources = typeof(AddBellScheduleViewModel).Assembly.GetType("TimeClockAdmin.Properties.Resources");
		using (var tone = (Stream)resources.GetProperty("bell03", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
		{
			var head = new byte[4];
			tone.ReadExactly(head);
			Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(head));
		}

		form.AddCommand.Execute(null);
		WaitUntil(() => vm.BellSchedules.Count == 3 && Dialogs.BusyCount == 0);

		Assert.Equal("CloseAddNewBellScheduleForm", Navigation.Calls.Last());
		// The bell written to the terminal must match the form field by field, including the
		// Saturday flag and both delays set above.
		Assert.Equal(Describe(form.NewBellSchedule), Describe(TerminalBells().Single(b => b.Index == 6)));

		// The locator makes a new form each time; the earlier one must leave the added bell alone.
		var next = new AddBellScheduleViewModel(DataService, Logger, Dialogs, Navigation);
		vm.AddBellScheduleCommand.Execute(null);
		// The second form gets 7 while the first keeps 6, so adding through the first form did not
		// share or reuse its bell with the next one.
		Assert.Equal((6, 7), (form.NewBellSchedule.Index, next.NewBellSchedule.Index));
	}

	[Fact]
	public void FirstScheduleTakesIndexOneIsStoredOnAndCanBeDeleted()
	{
		var vm = DownloadBells();
		var form = new AddBellScheduleViewModel(DataService, Logger, Dialogs, Navigation);

		vm.AddBellScheduleCommand.Execute(null);
		Assert.Equal(1, form.NewBellSchedule.Index);
		// Deleting needs a bell to select; with an empty list it stays disabled until the add
		// raises CanExecuteChanged.
		Assert.False(vm.DeleteBellScheduleCommand.CanExecute(null));
		int raised = 0;
		vm.DeleteBellScheduleCommand.CanExecuteChanged += (s, e) => raised++;

		form.AddCommand.Execute(null);
		WaitUntil(() => vm.BellSchedules.Count == 1 && Dialogs.BusyCount == 0);

		// The form's new bell is stored as enabled even though the test never sets Enabled.
		Assert.True(TerminalBells().Single().Enabled);
		Assert.True(raised > 0 && vm.DeleteBellScheduleCommand.CanExecute(null));
	}

	[Fact]
	public void DeleteSelectedScheduleAfterConfirmation()
	{
		AddBell(new BellSchedule { Index = 1 });
		AddBell(new BellSchedule { Index = 2 });
		var vm = DownloadBells();
		vm.SelectedBellSchedule = vm.BellSchedules[1];

		Dialogs.ConfirmAnswer = false;
		vm.DeleteBellScheduleCommand.Execute(null);
		// A declined confirmation must leave the list untouched; the terminal is checked only
		// after the accepted run.
		Assert.Equal(2, vm.BellSchedules.Count);

		Dialogs.ConfirmAnswer = true;
		Run(vm.DeleteBellScheduleCommand);

		Assert.Equal(new[] { 1 }, vm.BellSchedules.Select(b => b.Index));
		Assert.Equal(new[] { 1 }, TerminalBells().Select(b => b.Index));
	}

	[Fact]
	public void LoadOptionsReadsTheOptionsAndTheCodes()
	{
		DataService.SetWorkCodeRequired(true).GetAwaiter().GetResult();
		DataService.SetWorkCodeInputTimeout(25).GetAwaiter().GetResult();
		DataService.SetWorkCodeMustBeDefined(true).GetAwaiter().GetResult();
		AddCode(7, "Overtime");
		AddCode(2, "Cleaning");

		var vm = LoadWorkCodes();

		Assert.True(vm.WorkCodeRequired && vm.WorkCodeMustBeDefined && vm.InputScreenTimeoutEnabled);
		Assert.Equal(25, vm.InputScreenTimeout);
		// Codes added as 7 then 2 come back ordered by code, and the first one is selected.
		Assert.Equal(new[] { "2 Cleaning", "7 Overtime" }, vm.WorkCodes.Select(w => $"{w.Code} {w.Name}"));
		Assert.Same(vm.WorkCodes[0], vm.SelectedWorkCode);

		int requeried = 0;
		vm.AddNewWorkCodeCommand.CanExecuteChanged += (s, e) => requeried++;
		LoadFromTerminal();
		Assert.True(requeried > 0 && !vm.AddNewWorkCodeCommand.CanExecute(null));
	}

	[Fact]
	public void SetEachWorkCodeOption()
	{
		DataService.SetWorkCodeRequired(true).GetAwaiter().GetResult();
		var vm = LoadWorkCodes();
		int requeried = 0;
		vm.SetInputScreenTimeoutCommand.CanExecuteChanged += (s, e) => requeried++;
		// The timeout command is disabled until the value differs from the loaded one, and
		// disabled again once it is saved.
		Assert.False(vm.SetInputScreenTimeoutCommand.CanExecute(null));

		vm.InputScreenTimeout = 30;
		Assert.True(requeried > 0 && vm.SetInputScreenTimeoutCommand.CanExecute(null));
		Run(vm.SetInputScreenTimeoutCommand);
		Assert.False(vm.SetInputScreenTimeoutCommand.CanExecute(null));

		vm.WorkCodeMustBeDefined = true;
		Run(vm.SetWorkCodeMustBeDefined);
		vm.WorkCodeRequired = false;
		Run(vm.SetWorkCodeRequired);

		// Turning off "required" clears the timeout shown in the view model, while the terminal
		// still keeps 30 as the timeout value, as the tuple of required, timeout and
		// must-be-defined shows.
		Assert.Null(vm.InputScreenTimeout);
		Assert.Equal((false, 30, true), DataService.GetWorkCodeSettings().GetAwaiter().GetResult());
	}

	[Fact]
	public void AddCodeOffersTheLowestFreeCodeNeedsANameAndJoinsTheList()
	{
		AddCode(1, "A");
		AddCode(2, "B");
		AddCode(4, "D");
		var vm = LoadWorkCodes();
		var form = new AddWorkCodeViewModel(DataService, Logger, Dialogs, Navigation);

		vm.AddNewWorkCodeCommand.Execute(null);

		Assert.Equal(new[] { "InitiateAddNewWorkCodeForm", "OpenAddNewWorkCodeForm" }, Navigation.Calls);
		// With codes 1, 2 and 4 taken, the form offers the lowest free code, 3.
		Assert.Equal(3, form.WorkCodeId);
		form.WorkCodeId = 4;
		// Choosing the taken code 4 moves on in the direction of the change: up from 3 gives 5,
		// down from 5 gives 3.
		Assert.Equal(5, form.WorkCodeId);
		form.WorkCodeId = 4;
		Assert.Equal(3, form.WorkCodeId);
		Assert.False(form.AddCommand.CanExecute(null));
		form.WorkCodeName = "  ";
		// A name of spaces only still counts as missing.
		Assert.False(form.AddCommand.CanExecute(null));
		form.WorkCodeName = "Overtime";
		Assert.True(form.AddCommand.CanExecute(null));
		Assert.Equal("New Work Code", form.NewWorkCode.RowStateText);

		form.AddCommand.Execute(null);
		WaitUntil(() => vm.WorkCodes.Count == 4 && Dialogs.BusyCount == 0);

		Assert.Equal("CloseAddNewWorkCodeForm", Navigation.Calls.Last());
		// The new code is appended at the end of the list rather than sorted in, and it is marked
		// Unchanged once it is stored on the terminal.
		Assert.Equal((3, RowState.Unchanged), (vm.WorkCodes[3].Code, vm.WorkCodes[3].RowState));
		Assert.Equal("Overtime", TerminalCodes()[3]);
	}

	[Fact]
	public void UpdateUploadsTheModifiedCodes()
	{
		AddCode(1, "A");
		AddCode(2, "B");
		var vm = LoadWorkCodes();
		int requeried = 0;
		vm.UpdateWorkCodesCommand.CanExecuteChanged += (s, e) => requeried++;
		Assert.False(vm.UpdateWorkCodesCommand.CanExecute(null));

		vm.WorkCodes[0].Name = "X";
		// Renaming and then restoring the original name leaves the row Unchanged, so the state
		// follows the loaded value rather than whether an edit happened.
		vm.WorkCodes[0].Name = "A";
		vm.WorkCodes[1].Name = "Renamed";
		Assert.Equal(new[] { RowState.Unchanged, RowState.Modified }, vm.WorkCodes.Select(w => w.RowState));
		Assert.Equal("Work Code Modified", vm.WorkCodes[1].RowStateText);
		Assert.True(requeried > 0 && vm.UpdateWorkCodesCommand.CanExecute(null));

		Run(vm.UpdateWorkCodesCommand);

		Assert.Equal(RowState.Unchanged, vm.WorkCodes[1].RowState);
		// After the upload every row is Unchanged again, so there is nothing left to update.
		Assert.False(vm.UpdateWorkCodesCommand.CanExecute(null));
		Assert.Equal(new Dictionary<int, string> { { 1, "A" }, { 2, "Renamed" } }, TerminalCodes());
	}

	[Fact]
	public void SelectAllThenDeleteAfterConfirmation()
	{
		AddCode(1, "A");
		AddCode(2, "B");
		var vm = LoadWorkCodes();

		vm.SelectAllWorkCodesCommand.Execute(null);
		Assert.True(vm.WorkCodes.All(w => w.Selected) && vm.DeleteSelectedWorkCodesCommand.CanExecute(null));
		// Once every row is selected, the context menu offers to unselect them all.
		Assert.Equal("Unselect All", vm.SelectAllContextMenuText);

		Dialogs.ConfirmAnswer = false;
		vm.DeleteSelectedWorkCodesCommand.Execute(null);
		Assert.Equal(2, vm.WorkCodes.Count);

		Dialogs.ConfirmAnswer = true;
		Run(vm.DeleteSelectedWorkCodesCommand);

		Assert.Empty(vm.WorkCodes);
		// The accepted delete removes the codes both from the list and from the terminal.
		Assert.Empty(TerminalCodes());
	}
}
