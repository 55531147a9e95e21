/*
 * Builds a side-by-side comparison of device option settings from two sources, each either a .cfg
 * text file or a .db SQLite file. The first source is chosen by dialog or by a default path built
 * from the device name. The second is chosen by dialog or by downloading the device's own database
 * into a temp folder. CompareCommand loads both sources into dictionaries keyed by option name and
 * merges them into DeviceOptionCompare pairs, using null for a side that lacks the option. Only
 * the first source is required; without a second, every option is listed unpaired.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModels
{
    public class OptionCompareViewModel : TimeClockAdminViewModelBase
    {
        private readonly INavigationService _NavigationService;

        public OptionCompareViewModel(
            IDeviceDataService dataService, 
            NLog.ILogger logger, 
            IDialogService dialogService, 
            INavigationService navigationService
            )
            : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;
        }

        private string _File1Path;
        private string _File2Path;
        private ObservableCollection<DeviceOptionCompare> _OptionsList;
        private RelayCommand _OpenFile1Command;
        private RelayCommand _OpenDefaultFileCommand;
        private RelayCommand _OpenFile2Command;
        private RelayCommand _OpenDeviceFileCommand;
        private RelayCommand _CompareCommand;
        /// <summary>
        /// Stays empty until LoadDeviceInfo runs; in that case the default file name from
        /// OpenDefaultFileCommand has no device prefix.
        /// </summary>
        private string _DeviceName = "";

        /// <summary>
        /// Stores the device name for OpenDefaultFileCommand and refreshes the enabled state of
        /// RebootCommand now that device info is known.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel info)
        {
            RebootCommand.NotifyCanExecuteChanged();
            _DeviceName = info.DeviceName;
        }

        public string File1Path
        {
            get { return _File1Path; }
            set { base.SetProperty(ref _File1Path, value); }
        }
        public string File2Path
        {
            get { return _File2Path; }
            set { base.SetProperty(ref _File2Path, value); }
        }

        public ObservableCollection<DeviceOptionCompare> OptionsList
        {
            get { return _OptionsList; }
            set { base.SetProperty(ref _OptionsList, value); }
        }

        /// <summary>
        /// Each command is created on first access and cached through ??, so bindings always get
        /// the same instance. Its can-execute delegate always returns true.
        /// </summary>
        public RelayCommand OpenFile1Command
        {
            get
            {
                return _OpenFile1Command ?? (_OpenFile1Command = new RelayCommand(
                () =>
                {
                    // The dialog result is stored as is; a null or empty result makes
                    // CompareCommand do nothing.
                    File1Path = _DialogService.ShowOpenFileDialog();
                },
                () =>
                {
                    return true;
                }));
            }
        }

        public RelayCommand OpenDefaultFileCommand
        {
            get
            {
                return _OpenDefaultFileCommand ?? (_OpenDefaultFileCommand = new RelayCommand(
                () =>
                {
                    // Only builds the path and does not check the file. A missing file shows up
                    // when GetOptionsFromDb throws during the compare.
                    File1Path = @"M:\Galderex Projects\TimeClock Apps\ZKDatabase\" + _DeviceName + "_ZKSystem.db";
                },
                () =>
                {
                    return true;
                }));
            }
        }

        public RelayCommand OpenFile2Command
        {
            get
            {
                return _OpenFile2Command ?? (_OpenFile2Command = new RelayCommand(
                () =>
                {
                    // A null or empty result turns the comparison into a single-source listing of
                    // the first file's options.
                    File2Path = _DialogService.ShowOpenFileDialog();
                },
                () =>
                {
                    return true;
                }));
            }
        }
        public RelayCommand OpenDeviceFileCommand
        {
            get
            {
                return _OpenDeviceFileCommand ?? (_OpenDeviceFileCommand = new RelayCommand(
                () =>
                {
                    // The download target is a subfolder of the user's temp directory, created on
                    // first use. The path set below assumes DownloadFile places the file in that
                    // folder under the same name.
                    string path = Path.GetTempPath();
                    path += @"Galderex\";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    _DialogService.ShowBusy();
                    try
                    {
                        _DataService.DownloadFile("ZKSystem.db", path);
                    }
                    catch (Exception)
                    {
                        // On failure File2Path is left unchanged, and the busy indicator is
                        // cleared here because the normal HideBusy below is skipped.
                        _DialogService.ShowError("Error", "Unable to download device database");
                        _DialogService.HideBusy();
                        return;
                    }
                    File2Path = path + "ZKSystem.db";
                    _DialogService.HideBusy();
                },
                () =>
                {
                    return true;
                }));
            }
        }

        public RelayCommand CompareCommand
        {
            get
            {
                return _CompareCommand ?? (_CompareCommand = new RelayCommand(
                () =>
                {
                    // With no first path the command returns silently and leaves OptionsList as it
                    // was.
                    if (File1Path == null || File1Path == "")
                    {
                        return;
                    }
                    Dictionary<string, DeviceOption> protocal = new Dictionary<string, DeviceOption>();
                    Dictionary<string, DeviceOption> device = new Dictionary<string, DeviceOption>();
                    Dictionary<string, DeviceOptionCompare> finalList = new Dictionary<string, DeviceOptionCompare>();


                    try
                    {
                        // The extension checks use case-sensitive EndsWith, so a name ending in
                        // .CFG or .DB is reported as an invalid type.
                        if (File1Path.EndsWith(".cfg"))
                        {
                            protocal = ParseFile(File1Path);
                        }
                        else if (File1Path.EndsWith(".db"))
                        {
                            protocal = GetOptionsFromDb(File1Path);
                        }
                        else
                        {
                            MessageBox.Show("Invalid file type", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any loader error, including the missing-file exception, is shown with
                        // its message and ends the compare without touching OptionsList.
                        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (File2Path == null || File2Path == "")
                    {
                        // A new collection is assigned first so SetProperty raises the property
                        // change, and then it is filled; with no second source, each option gets a
                        // null second side.
                        OptionsList = new ObservableCollection<DeviceOptionCompare>();
                        foreach (DeviceOption item in protocal.Values)
                        {
                            OptionsList.Add(new DeviceOptionCompare(item, null));
                        }

                        return;
                    }

                    // Errors reading the second file are shown the same way as for the first.
                    try
                    {
                        if (File2Path.EndsWith(".cfg"))
                        {
                            device = ParseFile(File2Path);
                        }
                        else if (File2Path.EndsWith(".db"))
                        {
                            device = GetOptionsFromDb(File2Path);
                        }
                        else
                        {
                            MessageBox.Show("Invalid file type", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The first pass pairs every first-file option with the same-named second-file
                    // option, or with null. The second pass adds options found only in the second
                    // file, with a null first side, so each name appears once. Example: first {A,
                    // B} and second {B, C} give (A, null), (B, B), (null, C).
                    foreach (KeyValuePair<string, DeviceOption> item in protocal)
                    {
                        DeviceOption deviceOption;
                        if (device.TryGetValue(item.Key, out deviceOption))
                        {
                            finalList.Add(item.Key, new DeviceOptionCompare(item.Value, deviceOption));
                        }
                        else
                        {
                            finalList.Add(item.Key, new DeviceOptionCompare(item.Value, null));
                        }
                    }
                    foreach (KeyValuePair<string, DeviceOption> item in device)
                    {
                        if (!finalList.ContainsKey(item.Key))
                        {
                            finalList.Add(item.Key, new DeviceOptionCompare(null, item.Value));
                        }
                    }

                    // Sorted by ValueMatch first and then by OptionName, so entries are grouped by
                    // that value and ordered by name within each group.
                    OptionsList = new ObservableCollection<DeviceOptionCompare>(finalList.Select(o => o.Value).OrderBy(o => o.ValueMatch).ThenBy(o => o.OptionName));
                },
                () =>
                {
                    return true;
                }));
            }
        }

        /// <summary>
        /// Reads the whole file, splits it on newlines and builds an option from each line that
        /// contains '='; other lines are skipped. A repeated name keeps the first DeviceOption
        /// object but takes the later value, so lines A=1 then A=2 leave A with value 2.
        /// </summary>
        private Dictionary<string, DeviceOption> ParseFile(string fileName)
        {
            var text = File.ReadAllText(fileName).Split("\n");
            Dictionary<string, DeviceOption> ret = new Dictionary<string, DeviceOption>();
            foreach (var item in text)
            {
                if (item.Contains("="))
                {
                    var option = new DeviceOption(item);
                    if (ret.TryGetValue(option.Name, out DeviceOption temp))
                    {
                        ret[option.Name].Value = option.Value;
                    }
                    else
                    {
                        ret.Add(option.Name, option);

                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads rows of OPTION_INFO whose Encrypt_Flag is 0, skipping a fixed list of option
        /// names. A missing file throws before the try block, so only the caller's message box
        /// appears for it.
        /// </summary>
        private static Dictionary<string, DeviceOption> GetOptionsFromDb(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception("File " + fileName + " does not exist");
            }
            try
            {
                Dictionary<string, DeviceOption> ret = new Dictionary<string, DeviceOption>();
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + fileName))
                {
                    connection.Open();
                    SqliteCommand command = connection.CreateCommand();

                    command.CommandText =
                    @"
                        SELECT *
                        FROM OPTION_INFO
                        WHERE Encrypt_Flag = 0 AND Option_Name NOT IN ('~ProductTime','FacePaddingX','FacePaddingY','ialNumber','ZKFP09PARAM','ZKFP10PARAM','ZKFP50PARAM','ZKLotNo')
                    ";

                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by position from SELECT *, so using index 1 as the
                            // name and index 2 as the value depends on the table's column order.
                            DeviceOption option = new(reader.GetString(1), reader.GetString(2));
                            // Add throws on a repeated name, which ends the read and goes to the
                            // catch below.
                            ret.Add(option.Name, option);
                        }
                    }
                }
                return ret;
            }
            catch (Exception)
            {
                // Shows its own message and then rethrows, so the catch in CompareCommand shows a
                // second box with the exception text.
                MessageBox.Show("Error occurred opening file " + fileName);
                throw;
            }
        }
    }
}
