using CommunityToolkit.Mvvm.Messaging;
using Galderex.Devices.ZK;
using NLog;
using Terminal;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using Xunit;

// The terminal stand-in and the messenger are shared by every test, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TimeClockAdmin.Tests;

/// <summary>
/// Records every dialog the program shows and answers confirmations and file pickers as the test sets.
/// Busy requests also go on to the program's overlay (MainViewModel), as WpfDialogService sends them.
/// </summary>
public class RecordingDialogService : IDialogService
{
	private readonly WpfDialogService _Overlay = new WpfDialogService();
	public List<string> Shown { get; } = new List<string>();
	public bool ConfirmAnswer { get; set; } = true;
	public string FilePath { get; set; }
	public string FolderPath { get; set; }
	public int BusyCount { get; private set; }
	public Action CancelAction { get; private set; }

	public void ShowBusy() { BusyCount++; _Overlay.ShowBusy(); }
	public void ShowBusy(string content) { BusyCount++; _Overlay.ShowBusy(content); }
	public void ShowBusy(string content, Action cancelAction) { BusyCount++; CancelAction = cancelAction; _Overlay.ShowBusy(content, cancelAction); }
	public void HideBusy() { BusyCount--; _Overlay.HideBusy(); }
	public void ShowError(string title, string message) => Shown.Add($"Error|{title}|{message}");
	public void ShowWarning(string title, string message) => Shown.Add($"Warning|{title}|{message}");
	public bool ShowConfirmation(string title, string message) { Shown.Add($"Confirm|{title}|{message}"); return ConfirmAnswer; }
	public void ShowInfo(string title, string message) => Shown.Add($"Info|{title}|{message}");
	public string ShowSaveFileDialog(FileType fileType) => FilePath;
	public string ShowSaveFolderDialog() => FolderPath;
	public string ShowOpenFileDialog() => FilePath;
	public string ShowOpenFileDialog(string filter) => FilePath;
	public string ShowOpenFileDialog(string filter, string path) => FilePath;
}

/// <summary>
/// Records which entry forms the program opens and closes.
/// </summary>
public class RecordingNavigationService : INavigationService
{
	public List<string> Calls { get; } = new List<string>();

	public void InitiateAddNewUserForm() => Calls.Add(nameof(InitiateAddNewUserForm));
	public void OpenAddNewUserForm() => Calls.Add(nameof(OpenAddNewUserForm));
	public void CloseAddNewUserForm() => Calls.Add(nameof(CloseAddNewUserForm));
	public void InitiateAddNewWorkCodeForm() => Calls.Add(nameof(InitiateAddNewWorkCodeForm));
	public void OpenAddNewWorkCodeForm() => Calls.Add(nameof(OpenAddNewWorkCodeForm));
	public void CloseAddNewWorkCodeForm() => Calls.Add(nameof(CloseAddNewWorkCodeForm));
	public void InitiateAddNewBellScheduleForm() => Calls.Add(nameof(InitiateAddNewBellScheduleForm));
	public void OpenAddNewBellScheduleForm() => Calls.Add(nameof(OpenAddNewBellScheduleForm));
	public void CloseAddNewBellScheduleForm() => Calls.Add(nameof(CloseAddNewBellScheduleForm));
}

/// <summary>
/// Each test starts with a fresh terminal stand-in at 127.0.0.1:4370, an empty messenger and the
/// program's own DeviceDataService pointed at that terminal.
/// </summary>
[Collection("Terminal")]
public abstract class TerminalTestBase
{
	protected readonly SimulatedTerminal Terminal = Terminals.Reset();
	protected readonly ILogger Logger = LogManager.CreateNullLogger();
	protected readonly RecordingDialogService Dialogs = new RecordingDialogService();
	protected readonly RecordingNavigationService Navigation = new RecordingNavigationService();
	protected readonly DeviceDataService DataService;

	protected TerminalTestBase()
	{
		WeakReferenceMessenger.Default.Reset();
		DataService = new DeviceDataService(Logger) { Connection = new NetworkConnection("127.0.0.1", 4370, 0, 1, 5) };
	}

	/// <summary>
	/// Reads the terminal and hands the result to every live view model, as a connection does
	/// (DeviceConnectionViewModel sends DeviceInfoUpdated).
	/// </summary>
	protected DeviceInfoModel LoadFromTerminal()
	{
		var info = DataService.GetDeviceInfoAsync().GetAwaiter().GetResult();
		WeakReferenceMessenger.Default.Send(info, MessengerTokens.DeviceInfoUpdated);
		return info;
	}

	/// <summary>
	/// Commands built on async lambdas return before their work ends; this waits for what the user would see.
	/// </summary>
	protected static void WaitUntil(Func<bool> condition, int timeoutMs = 10000)
	{
		var end = DateTime.Now.AddMilliseconds(timeoutMs);
		while (!condition())
		{
			if (DateTime.Now > end) { throw new TimeoutException("The expected result did not come."); }
			Thread.Sleep(20);
		}
	}
}
