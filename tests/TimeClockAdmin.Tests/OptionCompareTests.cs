/*
 * Compares option sets in OptionCompareViewModel, taken from .cfg text files, SQLite option
 * databases or the terminal's options file, and checks the rows it lists. Files are written into a
 * per-test folder. Pick answers each open-file dialog with a path, and Compare runs the comparison
 * and then waits until the busy count returns to zero. Each row gives the option name and each
 * side's value, with **DNE** where a side lacks that name.
 */
using Microsoft.Data.Sqlite;
using TimeClockAdmin.ViewModels;
using Xunit;

namespace TimeClockAdmin.Tests;

public class OptionCompareTests : TerminalTestBase, IDisposable
{
	private readonly string _Folder = Directory.CreateTempSubdirectory("option-compare-").FullName;

	public void Dispose() => Directory.Delete(_Folder, true);

	private string WriteCfg(string name, string text)
	{
		string path = Path.Combine(_Folder, name);
		File.WriteAllText(path, text);
		return path;
	}

	/// <summary>
	/// A small options database: table OPTION_INFO with one row a name.
	/// </summary>
	private string WriteDb(string name, params (string Name, string Value)[] options)
	{
		// Pooling=False closes the file when the connection is disposed, so Dispose can delete the
		// folder.
		string path = Path.Combine(_Folder, name);
		using (var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
		{
			connection.Open();
			var create = connection.CreateCommand();
			create.CommandText = "CREATE TABLE OPTION_INFO (ID INTEGER PRIMARY KEY, Option_Name TEXT, Option_Value TEXT, Encrypt_Flag INTEGER)";
			create.ExecuteNonQuery();
			foreach (var option in options)
			{
				var insert = connection.CreateCommand();
				insert.CommandText = "INSERT INTO OPTION_INFO (Option_Name, Option_Value, Encrypt_Flag) VALUES ($name, $value, 0)";
				// Names and values are passed as parameters rather than spliced into the SQL.
				insert.Parameters.AddWithValue("$name", option.Name);
				insert.Parameters.AddWithValue("$value", option.Value);
				insert.ExecuteNonQuery();
			}
		}
		return path;
	}

	/// <summary>
	/// Picks the files as the user would, in the program's open-file dialogs; a null second file is
	/// left unpicked.
	/// </summary>
	private OptionCompareViewModel Pick(string file1, string file2)
	{
		var vm = new OptionCompareViewModel(DataService, Logger, Dialogs, Navigation);
		Dialogs.FilePath = file1;
		vm.OpenFile1Command.Execute(null);
		if (file2 != null)
		{
			Dialogs.FilePath = file2;
			vm.OpenFile2Command.Execute(null);
		}
		return vm;
	}

	private void Compare(OptionCompareViewModel vm)
	{
		// The comparison runs in the background, and a busy count of zero marks its end.
		vm.CompareCommand.Execute(null);
		WaitUntil(() => Dialogs.BusyCount == 0);
	}

	[Fact]
	public void RebootIsOfferedOnceConnected()
	{
		var vm = new OptionCompareViewModel(DataService, Logger, Dialogs, Navigation);
		Assert.False(vm.RebootCommand.CanExecute(null));

		LoadFromTerminal();

		Assert.True(vm.RebootCommand.CanExecute(null));
	}

	[Fact]
	public void CfgAgainstDbListsMismatchesFirstWithTerminalValues()
	{
		var vm = Pick(WriteCfg("a.cfg", "VOLUME=60\nBELLON=0\nDATEFMT=3\n"), WriteDb("b.db", ("VOLUME", "60"), ("BELLON", "7"), ("THRESHOLD", "1")));

		Compare(vm);

		// Mismatched rows come first in name order, followed by the matching VOLUME row; THRESHOLD
		// is absent from a.cfg, so it shows **DNE**.
		Assert.Equal(new[] { "BELLON", "DATEFMT", "THRESHOLD", "VOLUME" }, vm.OptionsList.Select(o => o.OptionName));
		Assert.Equal(new[] { "0", "3", "**DNE**", "60" }, vm.OptionsList.Select(o => o.Option1Value));
		Assert.Equal(new[] { "1", "0", "35", "60" }, vm.OptionsList.Select(o => o.Option2Value));
		Assert.Empty(Dialogs.Shown);
	}

	[Fact]
	public void FileAgainstTerminalOptionsDatabase()
	{
		DataService.SetOptionAsync("VOLUME", "45").Wait();
		var vm = Pick(WriteCfg("a.cfg", "VOLUME=99\nBELLON=1\n"), null);
		string tmp = Environment.GetEnvironmentVariable("TMPDIR");
		// Path.GetTempPath reads TMPDIR on Unix, so the terminal's file lands under _Folder; the
		// finally restores the process-wide variable.
		Environment.SetEnvironmentVariable("TMPDIR", _Folder + Path.DirectorySeparatorChar);
		try
		{
			vm.OpenDeviceFileCommand.Execute(null);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TMPDIR", tmp);
		}
		Assert.StartsWith(_Folder, vm.File2Path);

		Compare(vm);

		var volume = vm.OptionsList.Single(o => o.OptionName == "VOLUME");
		Assert.Equal(("99", "45"), (volume.Option1Value, volume.Option2Value));
		// Skipping the rows before the first match leaves only BELLON, so every mismatch,
		// including VOLUME and ~DeviceName, comes ahead of it.
		Assert.Equal(new[] { "BELLON" }, vm.OptionsList.SkipWhile(o => !o.ValueMatch).Select(o => o.OptionName));
		var deviceName = vm.OptionsList.Single(o => o.OptionName == "~DeviceName");
		Assert.Equal(("**DNE**", "mFacePro1000"), (deviceName.Option1Value, deviceName.Option2Value));
	}

	[Fact]
	public void CfgSkipsLinesWithoutEqualsAndRepeatedNameKeepsLaterValue()
	{
		// The line without '=' is skipped, and the second VOLUME replaces the first, leaving one
		// row.
		var vm = Pick(WriteCfg("a.cfg", "VOLUME=1\nno value here\nVOLUME=60\n"), null);

		Compare(vm);

		var row = Assert.Single(vm.OptionsList);
		Assert.Equal(("VOLUME", "60", "**DNE**"), (row.OptionName, row.Option1Value, row.Option2Value));
	}

	[Fact]
	public void MissingSecondFileShowsItsError()
	{
		string missing = Path.Combine(_Folder, "b.db");
		var vm = Pick(WriteCfg("a.cfg", "VOLUME=60\n"), missing);

		Compare(vm);

		// The missing file is reported by its full path, and no rows are built.
		Assert.Equal("Error|Error|File " + missing + " does not exist", Assert.Single(Dialogs.Shown));
		Assert.Null(vm.OptionsList);
	}

	[Theory]
	[InlineData("a.txt", null)]
	[InlineData("a.cfg", "b.ini")]
	public void FileOfAnotherTypeShowsInvalidFileType(string file1, string file2)
	{
		// A .txt first file or an .ini second file is refused as an invalid type.
		var vm = Pick(WriteCfg(file1, "VOLUME=60\n"), file2 == null ? null : WriteCfg(file2, "VOLUME=60\n"));

		Compare(vm);

		Assert.Equal("Error|Error|Invalid file type", Assert.Single(Dialogs.Shown));
		Assert.Null(vm.OptionsList);
	}
}
