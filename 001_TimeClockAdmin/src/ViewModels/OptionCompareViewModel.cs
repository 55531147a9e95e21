/*
 * Builds a side-by-side list of terminal option settings from two sources and shows it to the
 * user. A source comes from a file dialog, from a fixed shared folder by device name, or from the
 * device's own ZKSystem.db downloaded into a temp folder. CompareCommand reads each source into a
 * name-keyed dictionary, from key=value .cfg text or from the OPTION_INFO table of a .db file. It
 * then merges them by name and sorts mismatches to the top. For each mismatched row it fetches the
 * live value from the device and writes it into the second side.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using Microsoft.Data.Sqlite;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModels
{
    /// <summary>
    /// Loads two sets of terminal options, from .cfg text or a settings .db, and merges them by
    /// option name into one list for side-by-side comparison.
    /// </summary>
    public class OptionCompareViewModel : TimeClockAdminViewModelBase
    {
        private readonly INavigationService _NavigationService;
        public OptionCompareViewModel(
            IDeviceDataService dataService,
            ILogger logger,
            IDialogService dialogService,
            INavigationService navigationService)
            : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;
        }



        /// <summary>
        /// Stores the device name that OpenDefaultFileCommand builds its path from, and tells
        /// RebootCommand to re-query whether it can run.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            IsLoaded = true;
            RebootCommand.NotifyCanExecuteChanged();
            _DeviceName = info.DeviceName;
        }

        private string _DeviceName = "";
        private string _File1Path;
        /// <summary>
        /// First comparison source; CompareCommand does nothing unless it is set, and picks a
        /// reader by its .cfg or .db ending.
        /// </summary>
        public string File1Path
        {
            get => _File1Path;
            set => SetProperty(ref _File1Path, value);
        }
        private string _File2Path;
        /// <summary>
        /// Second source; when left empty the comparison lists only the first source's options,
        /// with no second side.
        /// </summary>
        public string File2Path
        {
            get => _File2Path;
            set => SetProperty(ref _File2Path, value);
        }

        private ObservableCollection<DeviceOptionCompare> _OptionsList;

        /// <summary>
        /// Rows bound to the view; each comparison replaces the whole collection.
        /// </summary>
        public ObservableCollection<DeviceOptionCompare> OptionsList
        {
            get => _OptionsList;
            set => SetProperty(ref _OptionsList, value);
        }

        RelayCommand _OpenFile1Command;
        public RelayCommand OpenFile1Command
        {
            // Each command is created on first access and cached in its field, so the view always
            // gets the same instance.
            get => _OpenFile1Command ?? (_OpenFile1Command = new RelayCommand(() =>
            {
                File1Path = _DialogService.ShowOpenFileDialog();
            }, () => true));
        }
        RelayCommand _OpenDefaultFileCommand;
        public RelayCommand OpenDefaultFileCommand
        {
            get => _OpenDefaultFileCommand ?? (_OpenDefaultFileCommand = new RelayCommand(() =>
            {
                // The file name is the device name plus a suffix, e.g. device name X gives
                // X_ZKSystem.db in that folder.
                File1Path = "M:\\Galderex Projects\\TimeClock Apps\\ZKDatabase\\" + _DeviceName + "_ZKSystem.db";
            }, () => true));
        }

        RelayCommand _OpenFile2Command;
        public RelayCommand OpenFile2Command
        {
            get => _OpenFile2Command ?? (_OpenFile2Command = new RelayCommand(() =>
            {
                File2Path = _DialogService.ShowOpenFileDialog();
            }, () => true));
        }

        RelayCommand _OpenDeviceFileCommand;
        public RelayCommand OpenDeviceFileCommand
        {
            get => _OpenDeviceFileCommand ?? (_OpenDeviceFileCommand = new RelayCommand(() =>
            {
                // Downloads go into a subfolder of the user's temp path, created on demand.
                string TempFolderPath = Path.GetTempPath();
                TempFolderPath += "Galderex\\";
                if (!Directory.Exists(TempFolderPath))
                {
                    Directory.CreateDirectory(TempFolderPath);
                }

                
                _DialogService.ShowBusy();
                try
                {
                    // On success the downloaded file becomes the second source. On any failure the
                    // user sees an error box and File2Path keeps its previous value.
                    _DataService.DownloadFile("ZKSystem.db", TempFolderPath);
                }
                catch (Exception ex)
                {
                    _DialogService.ShowError("Error", "Unable to download device database");
                    _DialogService.HideBusy();
                    return;
                }
                
                File2Path = TempFolderPath + "ZKSystem.db";
                _DialogService.HideBusy();
            }, () => true));
        }

        RelayCommand _CompareCommand;
        public RelayCommand CompareCommand
        {
            get => _CompareCommand ?? (_CompareCommand = new RelayCommand(async () =>
            {
                _DialogService.ShowBusy();
                // Without a first source there is nothing to compare, so the existing list is left
                // as it was.
                if (File1Path == null || File1Path == "")
                {
                    _DialogService.HideBusy();
                    return;
                }

                Dictionary<string, DeviceOption> List1 = new Dictionary<string, DeviceOption>();
                Dictionary<string, DeviceOption> List2 = new Dictionary<string, DeviceOption>();
                Dictionary<string, DeviceOptionCompare> Compare = new Dictionary<string, DeviceOptionCompare>();

                // Errors while reading the first source, such as a missing .db file, are shown
                // with their message and end the command.
                try
                {
                    // EndsWith here is case-sensitive, so a name ending in .CFG or .DB falls to
                    // the invalid type branch.
                    if (File1Path.EndsWith(".cfg"))
                    {
                        List1 = ParseFile(File1Path);
                    }
                    else if (File1Path.EndsWith(".db"))
                    {
                        List1 = GetOptionsFromDb(File1Path);
                    }
                    else
                    {
                        _DialogService.ShowError("Error", "Invalid file type");
                        _DialogService.HideBusy();
                        return;
                    }
                }

                catch (Exception ex)
                {
                    _DialogService.ShowError("Error", ex.Message);
                    _DialogService.HideBusy();
                    return;
                }

                if (File2Path == null || File2Path == "")
                {
                    // With no second source, each option of the first becomes a row whose second
                    // side is null, kept in dictionary order with no sorting.
                    OptionsList = new ObservableCollection<DeviceOptionCompare>();
                    foreach (var l in List1.Values)
                    {
                        OptionsList.Add(new DeviceOptionCompare(l, null));
                    }

                    _DialogService.HideBusy();
                    return;
                }

                // Errors while reading the second source are shown the same way.
                try
                {
                    if (File2Path.EndsWith(".cfg"))
                    {
                        List2 = ParseFile(File2Path);
                    }
                    else if (File2Path.EndsWith(".db"))
                    {
                        List2 = GetOptionsFromDb(File2Path);
                    }
                    else
                    {
                        _DialogService.ShowError("Error", "Invalid file type");
                        _DialogService.HideBusy();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    _DialogService.ShowError("Error", ex.Message);
                    _DialogService.HideBusy();
                    return;
                }

                // Every name from the first source gets a row, paired with the second source's
                // option of the same name or with null. Both inputs are dictionaries, so each name
                // appears only once per side.
                foreach (var item in List1)
                {
                    if (List2.TryGetValue(item.Key, out DeviceOption option))
                    {
                        Compare.Add(item.Key, new DeviceOptionCompare(item.Value, option));
                    }
                    else
                    {
                        Compare.Add(item.Key, new DeviceOptionCompare(item.Value, null));
                    }
                }

                // Names found only in the second source get a row with a null first side.
                // ContainsKey keeps names that were already paired from being added again, which
                // Add would reject with an exception.
                foreach (var item in List2)
                {
                    if (!Compare.ContainsKey(item.Key))
                    {
                        Compare.Add(item.Key, new DeviceOptionCompare(null, item.Value));
                    }
                }

                // OrderBy on a bool puts false before true, so mismatched rows come first and each
                // group is sorted by name; e.g. mismatches D, B and matches C, A give B, D, A, C.
                OptionsList = new ObservableCollection<DeviceOptionCompare>(Compare.Select(o => o.Value).OrderBy(o => o.ValueMatch).ThenBy(o => o.OptionName));

                // For each mismatch, the device's current value is fetched by name and written
                // into the second side. The second side is created when that name was missing
                // there. A failed fetch leaves the row as it was and moves on.
                foreach (var opt in OptionsList)
                {
                    if (!opt.ValueMatch)
                    {
                        try
                        {
                            string dvcOption = await _DataService.GetOptionAsync(opt.OptionName);
                            if (opt.Option2 == null)
                            {
                                opt.Option2 = new DeviceOption(opt.OptionName, dvcOption);
                                continue;
                            }
                            opt.Option2.Value = dvcOption;
                        }
                        catch
                        {
                            continue;
                        }
                        
                    }
                }
                _DialogService.HideBusy();
            }, () => true));
        }


        /// <summary>
        /// Reads a .cfg text file into options keyed by name. The text is split on newline
        /// characters, and only lines containing '=' are parsed; the DeviceOption(string)
        /// constructor splits each into name and value. When a name repeats, the later line wins,
        /// e.g. A=1 then A=2 leaves A at 2.
        /// </summary>
        private Dictionary<string,DeviceOption> ParseFile(string fileName)
        {
            string[] lines = File.ReadAllText(fileName).Split("\n");
            Dictionary<string,DeviceOption> Options = new Dictionary<string,DeviceOption>();
            foreach (var line in lines)
            {
                if (line.Contains("="))
                {
                    DeviceOption Option = new DeviceOption(line);
                    if (Options.TryGetValue(Option.Name, out DeviceOption option))
                    {
                        Options[Option.Name].Value = Option.Value;
                    }
                    else
                    {
                        Options.Add(Option.Name, Option);
                    }
                }
            }
            return Options;
        }

        /// <summary>
        /// Reads options from the OPTION_INFO table of a SQLite file, skipping rows whose
        /// Encrypt_Flag is nonzero and a fixed list of names. Columns 1 and 2 of each row go to the
        /// DeviceOption constructor, whose Name becomes the key, so two rows with the same name
        /// make Add throw. A missing file throws before any connection is opened. A reading error
        /// shows a message box naming the file and is then rethrown.
        /// </summary>
        private Dictionary<string,DeviceOption> GetOptionsFromDb(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception("File " + fileName + " does not exist");
            }
            try
            {
                Dictionary<string, DeviceOption> options = new Dictionary<string, DeviceOption>();
                // The connection and the reader are disposed when their using blocks end, also
                // when an exception is thrown; with pooling off that also releases the file.
                using (var connection = new SqliteConnection("Data Source=" + fileName + ";Pooling=False"))
                {
                    connection.Open();

                    var command = connection.CreateCommand();
                    command.CommandText = @"
                        SELECT *
                        FROM OPTION_INFO
                        WHERE Encrypt_Flag = 0 AND Option_Name NOT IN ('~ProductTime','FacePaddingX','FacePaddingY','ialNumber','ZKFP09PARAM','ZKFP10PARAM','ZKFP50PARAM','ZKLotNo')
                    ";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DeviceOption opt = new DeviceOption(reader.GetString(1), reader.GetString(2));
                            options.Add(opt.Name, opt);
                        }
                    }
                }
                return options;
            }
            catch (Exception ex)
            {
                _DialogService.ShowError("Error", "Error occurred opening file " + fileName);
                throw;
            }
        }

    }
}
