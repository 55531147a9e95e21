/*
 * Tests that each setting on DeviceSettingsViewModel is written to the terminal and read back by a
 * fresh LoadFromTerminal, with the reboot prompts some settings raise and the validation that
 * blocks a save. Each test loads the settings, changes properties, then runs the matching command
 * through Save, which checks the command is enabled, runs it and waits for the expected dialogs
 * and a zero busy count. The tests show a Set command enabled only while its value differs from
 * the loaded one, so it turns off again after a successful save. Some settings ask to reboot,
 * others only set RebootRequired.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using TimeClockAdmin.Model;
using TimeClockAdmin.ViewModel;
using Xunit;

namespace TimeClockAdmin.Tests;

/// <summary>
/// Issue 7: each setting of DeviceSettingsViewModel is written to the terminal, so that a fresh
/// load reads it back.
/// </summary>
public class DeviceSettingsTests : TerminalTestBase
{
	/// <summary>
	/// Exact dialog texts in the kind|title|message form the recording dialog service keeps.
	/// </summary>
	private const string AskReboot = "Confirm|Reboot Required|Reboot is required for changes to be applied.  Reboot now?";
	private const string ConfirmReboot = "Confirm|Rebooting device|Are you sure you want to reboot the device?";
	private const string Rebooting = "Info|Reboot|Device is rebooting.  Please wait 20-30 seconds before trying to connect to the device again.";

	private DeviceSettingsViewModel LoadedSettings()
	{
		// Created before LoadFromTerminal, so the load fills it.
		var vm = new DeviceSettingsViewModel(DataService, Logger, Dialogs);
		LoadFromTerminal();
		return vm;
	}

	/// <summary>
	/// Runs an enabled command and waits until it has shown the given number of dialogs and its
	/// busy indicator is gone; a save then leaves it disabled.
	/// </summary>
	private void Save(RelayCommand command, int dialogs = 0)
	{
		Assert.True(command.CanExecute(null));
		command.Execute(null);
		// With dialogs left at 0 this waits only for the busy count; an unexpected dialog keeps
		// the condition false.
		WaitUntil(() => Dialogs.Shown.Count == dialogs && Dialogs.BusyCount == 0);
	}

	[Fact]
	public void MaxIdLength_IsSavedThenTheOfferedRebootRuns()
	{
		var vm = LoadedSettings();
		vm.MaxIdLength = 12;

		// Max ID length asks whether to reboot, then the reboot's own confirmation, then the info,
		// so three dialogs when each answer is yes.
		Save(vm.SetMaxIdLengthCommand, 3);

		Assert.Equal(new[] { AskReboot, ConfirmReboot, Rebooting }, Dialogs.Shown);
		Assert.False(vm.SetMaxIdLengthCommand.CanExecute(null));
		Assert.Equal(1, Terminal.BootCount);
		// LoadFromTerminal returns what it read, so the new length is checked on the terminal, not
		// on the view model.
		Assert.Equal(12, LoadFromTerminal().MaxIdLength);
	}

	[Fact]
	public void Volume_IsSavedThenTheTerminalReboots()
	{
		var vm = LoadedSettings();
		vm.Volume = 35;

		// Volume skips the first question and goes straight to the reboot confirmation.
		Save(vm.SetVolumeCommand, 2);

		Assert.Equal(new[] { ConfirmReboot, Rebooting }, Dialogs.Shown);
		Assert.False(vm.SetVolumeCommand.CanExecute(null));
		Assert.Equal(1, Terminal.BootCount);
		Assert.Equal(35, LoadFromTerminal().Volume);
	}

	[Fact]
	public void MinTimeBetweenRegistrations_IsSavedAndTheRebootCanBeDeclined()
	{
		var vm = LoadedSettings();
		vm.MinTimeBetweenRegistrations = 5;
		// Declining the first question ends the save with the value written but no reboot.
		Dialogs.ConfirmAnswer = false;

		Save(vm.SetMinTimeBetweenRegistrationsCommand, 1);

		Assert.Equal(AskReboot, Dialogs.Shown.Single());
		Assert.False(vm.SetMinTimeBetweenRegistrationsCommand.CanExecute(null));
		Assert.Equal(0, Terminal.BootCount);
		Assert.Equal(5, LoadFromTerminal().MinTimeBetweenRegistrations);
	}

	[Fact]
	public void MustInputUserId_IsSaved()
	{
		var vm = LoadedSettings();
		vm.MustInputUserID = true;

		// Must-input-ID saves with no dialog and no reboot.
		Save(vm.SetMustInputUserIDCommand);

		Assert.False(vm.SetMustInputUserIDCommand.CanExecute(null));
		Assert.True(LoadFromTerminal().MustInputUserID);
	}

	[Fact]
	public void Language_IsSavedAndRebootBecomesRequired()
	{
		var vm = LoadedSettings();
		Assert.Equal(ZKLanguage.English, vm.SelectedDeviceLanguage);
		// The language is picked from DeviceLanguages, the list the view model offers.
		vm.SelectedDeviceLanguage = vm.DeviceLanguages.Single(l => l == ZKLanguage.French);

		Save(vm.SetLanguageCommand);

		// Language sets RebootRequired instead of asking to reboot.
		Assert.True(vm.RebootRequired);
		Assert.False(vm.SetLanguageCommand.CanExecute(null));
		Assert.Equal(ZKLanguage.French, LoadFromTerminal().Language);

		// Saving the F-keys afterwards leaves the reboot still required.
		Save(vm.SetFKeysCommand);
		Assert.True(vm.RebootRequired);
	}

	[Fact]
	public void PowerButton_IsSaved()
	{
		var vm = LoadedSettings();
		// The button is loaded as enabled, so turning it off is a change the command can save.
		Assert.True(vm.PowerButtonEnabled);
		vm.PowerButtonEnabled = false;

		Save(vm.EnableDisablePowerButton);

		Assert.False(LoadFromTerminal().PowerButtonEnabled);
	}

	[Fact]
	public void Thresholds_AreSavedAndRebootBecomesRequired()
	{
		var vm = LoadedSettings();
		vm.FingerprintThreshold1to1 = 20;
		vm.FingerprintThreshold1toN = 40;
		vm.SelectedFingerprintSensorSensitivity = FingerprintSensorSensitivity.High;
		vm.PalmThreshold1to1 = 75;
		vm.PalmThreshold1toN = 85;

		// RebootRequired is cleared before each command, so each assert shows that this very
		// command set it.
		foreach (var command in new[] { vm.SetFingerprintThreshold1to1Command, vm.SetFingerprintThreshold1toNCommand, vm.SetFingerprintSensorSensitivityCommand, vm.SetPalmThreshold1to1Command, vm.SetPalmThreshold1toNCommand })
		{
			vm.RebootRequired = false;
			Save(command);
			Assert.True(vm.RebootRequired);
			Assert.False(command.CanExecute(null));
		}

		var info = LoadFromTerminal();
		Assert.Equal((20, 40, FingerprintSensorSensitivity.High, 75, 85),
			(info.FingerprintThreshold1to1, info.FingerprintThreshold1toN, info.FingerprintSensitivity, info.PalmThreshold1to1, info.PalmThreshold1toN));
	}

	[Fact]
	public void PunchState_ModeTimeoutAndRequiredAreSaved()
	{
		var vm = LoadedSettings();
		// Manual is the loaded mode; Auto is picked from PunchStates, and mode, timeout and
		// required go out in one save.
		Assert.Equal(ZKPunchStateMode.Manual, vm.SelectedPunchState.Value);
		vm.SelectedPunchState = vm.PunchStates.Single(p => p.Value == ZKPunchStateMode.Auto);
		vm.PunchStateTimeout = 20;
		vm.PunchStateRequired = true;

		Save(vm.SetPunchStateCommand);

		Assert.False(vm.SetPunchStateCommand.CanExecute(null));
		var info = LoadFromTerminal();
		Assert.Equal((ZKPunchStateMode.Auto, 20, true), (info.PunchStateMode, info.PunchStateTimeout, info.PunchStateRequired));
	}

	[Fact]
	public void PunchState_SaveStaysDisabledAfterLoading()
	{
		// PunchStateRequired is written before the view model loads, so a non-default loaded value
		// must still count as unchanged.
		DataService.SetOptionAsync("PunchStateRequired", "1").Wait();
		var vm = new DeviceSettingsViewModel(DataService, Logger, Dialogs);
		bool? shown = null;
		// shown keeps the last CanExecute the command reported, so false after a load means the
		// load left the command off.
		vm.SetPunchStateCommand.CanExecuteChanged += (s, e) => shown = vm.SetPunchStateCommand.CanExecute(null);

		LoadFromTerminal();
		Assert.False(shown);

		// A mode that is not offered leaves no selection.
		DataService.SetOptionAsync("PunchStateMode", "7").Wait();
		// Reloading after the mode is set to a value PunchStates does not hold.
		LoadFromTerminal();
		Assert.Null(vm.SelectedPunchState);
		Assert.False(shown);
	}

	[Fact]
	public void FKeys_AreSaved()
	{
		var vm = LoadedSettings();
		// F4 is turned off, F5 becomes a punch-state key with code 4, F1 keeps its function under
		// a new name, and F6 is left disabled.
		vm.F4KeyFunction = vm.FKeyFunctions.Single(f => f.KeyFunction == ZKFKeyFunction.Disabled);
		vm.F5KeyFunction = vm.FKeyFunctions.Single(f => f.KeyFunction == ZKFKeyFunction.StatusKey);
		vm.F5KeyStateCode = 4;
		vm.F5KeyStateName = "Overtime-In";
		vm.F1KeyStateName = "Arrive";

		Save(vm.SetFKeysCommand);

		var info = LoadFromTerminal();
		// F1 keeps code 0 while its name changes.
		Assert.Equal((ZKFKeyFunction.StatusKey, 0, "Arrive"), (info.F1Key.KeyFunction, info.F1Key.StateCode, info.F1Key.StateName));
		Assert.Equal(ZKFKeyFunction.Disabled, info.F4Key.KeyFunction);
		Assert.Equal((ZKFKeyFunction.StatusKey, 4, "Overtime-In"), (info.F5Key.KeyFunction, info.F5Key.StateCode, info.F5Key.StateName));
		Assert.Equal(ZKFKeyFunction.Disabled, info.F6Key.KeyFunction);
	}

	[Fact]
	public void FKeys_WithAFunctionNotOffered_AreSaved()
	{
		// F6 holds a function the view model does not offer, so its selection is null, yet saving
		// the other keys leaves WorkCode on the terminal.
		DataService.SetOptionAsync("F6Function", "2").Wait();
		var vm = LoadedSettings();
		Assert.Null(vm.F6KeyFunction);
		vm.F1KeyStateName = "Arrive";

		Save(vm.SetFKeysCommand);

		var info = LoadFromTerminal();
		Assert.Equal(("Arrive", ZKFKeyFunction.WorkCode), (info.F1Key.StateName, info.F6Key.KeyFunction));
	}

	[Fact]
	public void EmptyMinTime_ShowsErrorAndWritesNothing()
	{
		var vm = LoadedSettings();
		// A cleared value is refused with an error dialog, and the terminal keeps the 1 it had.
		vm.MinTimeBetweenRegistrations = null;

		Save(vm.SetMinTimeBetweenRegistrationsCommand, 1);

		Assert.Equal("Error|Error|Invalid Min Time Between Registrations value", Dialogs.Shown.Single());
		Assert.Equal(1, LoadFromTerminal().MinTimeBetweenRegistrations);
	}

	[Fact]
	public void DuplicateFKeyStateCodes_ShowErrorAndWriteNothing()
	{
		var vm = LoadedSettings();
		// A new punch-state key gets state code 0, which F1 already has.
		vm.F5KeyFunction = vm.FKeyFunctions.Single(f => f.KeyFunction == ZKFKeyFunction.StatusKey);
		vm.F1KeyStateName = "Arrive";

		Save(vm.SetFKeysCommand, 1);

		Assert.Equal("Error|Invalid F-Key Values|All F-Key values must be unique.", Dialogs.Shown.Single());
		var info = LoadFromTerminal();
		// Neither F5's new function nor F1's new name reaches the terminal: the whole F-key save
		// is refused.
		Assert.Equal(ZKFKeyFunction.Disabled, info.F5Key.KeyFunction);
		Assert.Equal("Check-In", info.F1Key.StateName);
	}

	[Fact]
	public void SetCommands_StayDisabledWhileNothingChanged()
	{
		var vm = new DeviceSettingsViewModel(DataService, Logger, Dialogs);
		var commands = new[] { vm.SetMaxIdLengthCommand, vm.SetVolumeCommand, vm.SetMinTimeBetweenRegistrationsCommand, vm.SetMustInputUserIDCommand, vm.SetLanguageCommand,
			vm.SetFingerprintThreshold1to1Command, vm.SetFingerprintThreshold1toNCommand, vm.SetFingerprintSensorSensitivityCommand, vm.SetPalmThreshold1to1Command, vm.SetPalmThreshold1toNCommand, vm.SetPunchStateCommand };
		// Every Set command is off before any load and right after one.
		Assert.All(commands, c => Assert.False(c.CanExecute(null)));

		LoadFromTerminal();
		Assert.All(commands, c => Assert.False(c.CanExecute(null)));

		// Changing the timeout enables the punch-state save, and putting back the loaded 10
		// disables it, so the check compares with the loaded value rather than flagging any edit.
		vm.PunchStateTimeout = 11;
		Assert.True(vm.SetPunchStateCommand.CanExecute(null));
		vm.PunchStateTimeout = 10;
		Assert.False(vm.SetPunchStateCommand.CanExecute(null));
	}
}
