/*
 * Backs a screen that manages the users stored on a time clock device. It holds the downloaded
 * user list, filters it by a search text, and runs commands that download, add, delete, update,
 * import, export, copy, paste and enroll biometrics for users through the data service and dialog
 * service. The real list lives in _DataService.DeviceUsers, and the DeviceUsers property returns
 * either that list or a filtered copy of it. LoadDeviceInfo resets the list and the capability
 * flags for a device. Add, import and export stay disabled until DownloadUsersCommand sets
 * UsersDownloaded, and command availability is re-queried by hand whenever the list, selection or
 * search changes.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// The view model shares the user list with other screens through _DataService, so every change
    /// made here to _DataService.DeviceUsers is visible wherever that service is used.
    /// </summary>
    public class DeviceUsersViewModel : TimeClockAdminViewModelBase
    {
        private readonly INavigationService _NavigationService;

        /// <summary>
        /// This is the largest list size accepted by ImportUsers. It is fixed here and is not read
        /// from the device info.
        /// </summary>
        private int _MaxUsers = 3000;
        /// <summary>
        /// This is the device's ID length limit, taken from LoadDeviceInfo. It is only passed on to
        /// the add-user form.
        /// </summary>
        private long _MaxUserIdLength;
        private string _SearchText;
        private bool _UsersDownloaded;
        private bool _EnrollOnly;
        private bool _AlphanumericIdEnaled;
        private DeviceUserModel _SelectedDeviceUser;
        private bool _IsCardSupported;
        private bool _IsFingerprintSupported;
        private bool _IsFaceSupported;
        private bool _IsPalmSupported;
        /// <summary>
        /// This captures the synchronization context of the thread that builds the view model.
        /// DeviceUsers_DeviceUserPropertyChanged later uses it to run command updates back on that
        /// thread.
        /// </summary>
        private readonly System.Threading.SynchronizationContext _UiContext = System.Threading.SynchronizationContext.Current;

        #region Commands

        /// <summary>
        /// Each command field is created lazily on the first read of its property and then cached,
        /// so the view and this class always refer to the same command instance.
        /// </summary>
        private RelayCommand _ClearSearchCommand;
        private RelayCommand _DownloadUsersCommand;
        private RelayCommand _AddNewDeviceUserCommand;
        private RelayCommand _DeleteDeviceUsersCommand;
        private RelayCommand _UpdateDeviceUsersCommand;
        private RelayCommand _ImportDeviceUsersCommand;
        private RelayCommand _ExportDeviceUsersCommand;
        private RelayCommand<object> _EnrollFingerprintCommand;
        private RelayCommand<object> _EnrollPalmCommand;
        private RelayCommand<object> _EnrollFaceCommand;
        private RelayCommand _SelectAllUsersCommand;
        private RelayCommand _CopySelectedUsersCommand;
        private RelayCommand _PasteUsersCommand;

        #endregion

        /// <summary>
        /// Initializes a new instance of the DeviceUsersViewModel class.
        /// </summary>
        public DeviceUsersViewModel(IDeviceDataService dataService, NLog.ILogger logger, IDialogService dialogService, INavigationService navigationService) : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;
            // The enroll-only mode starts from the saved application setting. It limits the users
            // kept after a download and hides card support.
            EnrollOnly = Properties.Settings.Default.EnrollOnly;

            // Users created by the add-user form arrive here under the NewUserAdded token. Each is
            // appended to the stored list and gets the same card-change and property-change
            // handlers as downloaded users, so card checks and the Update button work for it too.
            Messenger.Register<DeviceUsersViewModel, DeviceUserModel, string>(this, Tokens.NewUserAdded, (vm, user) =>
            {
                vm._DataService.DeviceUsers.Add(user);
                user.CardNumberChangingEvent += new DeviceUserModel.CardNumberChangingHandler(vm.CardChangingEvent);
                user.PropertyChanged += vm.Usr_PropertyChanged;
            });

            // The designer gets three sample users. The first two are given a backup and the third
            // is not, so the grid shows users in different states.
            if (IsInDesignMode)
            {
                DeviceUsers = new DeviceUserModelList();

                var zkUser = new Galderex.Devices.ZK.ZKUser("1", "Unchanged User", true, true, new Galderex.Devices.ZK.ZKPrivilege(0), new int[1], Galderex.Devices.ZK.VerificationTypes.Card, null);
                zkUser.Fingerprints.Add(new Galderex.Devices.ZK.ZKFingerprint() { Valid = true, Template = "1-2-3-4-5-6-7-8-9" });
                zkUser.Face = "Face";
                DeviceUsers.Add(new DeviceUserModel(zkUser));
                DeviceUsers[0].MakeBackup();

                zkUser = new Galderex.Devices.ZK.ZKUser("2", "Modified User", true, true, new Galderex.Devices.ZK.ZKPrivilege(1), new int[1], Galderex.Devices.ZK.VerificationTypes.Card, null);
                zkUser.Fingerprints.Add(new Galderex.Devices.ZK.ZKFingerprint() { Valid = true, Template = "1-2-3-4-5-6-7-8-9" });
                DeviceUsers.Add(new DeviceUserModel(zkUser));
                DeviceUsers[1].MakeBackup();

                zkUser = new Galderex.Devices.ZK.ZKUser("3", "New User", true, true, new Galderex.Devices.ZK.ZKPrivilege(0), new int[1], Galderex.Devices.ZK.VerificationTypes.Card, null);
                zkUser.Fingerprints.Add(new Galderex.Devices.ZK.ZKFingerprint() { Valid = true, Template = "0-0-0-0-0-0-0-0-0" });
                DeviceUsers.Add(new DeviceUserModel(zkUser));
            }
        }

        /// <summary>
        /// This is called with the capabilities of the selected device. It empties or creates the
        /// list, copies the reader flags, the ID length limit and the alphanumeric-ID flag, and
        /// marks users as not downloaded. As a result, add, import and export disable until the
        /// next download.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            // Creating the list goes through the DeviceUsers setter, which also attaches the
            // list's property-change handler.
            if (DeviceUsers == null)
            {
                DeviceUsers = new DeviceUserModelList();
            }
            else
            {
                // The existing list object is kept and cleared in place, so its handler stays
                // attached. OnPropertyChanged then makes the grid re-read it.
                _DataService.DeviceUsers.Clear();
                OnPropertyChanged(nameof(DeviceUsers));
            }
            IsFingerprintSupported = i.HasFingerprintReader;
            IsFaceSupported = i.HasFaceReader;
            IsPalmSupported = i.HasPalmReader;
            IsCardSupported = i.HasCardReader;
            _MaxUserIdLength = i.MaxIdLength;
            AlphanumericIdEnaled = i.AlphanumericIdEnabled;
            UsersDownloaded = false;
            // All the list-dependent commands are re-queried because the list is now empty and
            // UsersDownloaded is false.
            NotifyCanExecuteChanged();
        }

        /// <summary>
        /// This always reports true. No connection check happens here.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A non-blank value switches DeviceUsers to a filtered copy. Clearing it back to blank or
        /// whitespace returns the stored list.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _SearchText;
            }
            set
            {
                if (_SearchText == value) return;
                _SearchText = value;
                OnPropertyChanged(nameof(SearchText));
                // The grid is bound to DeviceUsers, so the getter must be re-read to apply the new
                // filter.
                OnPropertyChanged(nameof(DeviceUsers));
                ClearSearchCommand.NotifyCanExecuteChanged();
                // The import command depends on the search being empty, so it is re-queried along
                // with the clear command.
                ImportDeviceUsersCommand.NotifyCanExecuteChanged();
            }
        }

        public bool UsersDownloaded
        {
            get
            {
                return _UsersDownloaded;
            }
            set
            {
                if (_UsersDownloaded == value) return;
                _UsersDownloaded = value;
                OnPropertyChanged(nameof(UsersDownloaded));
            }
        }

        /// <summary>
        /// Changing this also changes the result of IsCardSupported, which is why that property is
        /// raised here too.
        /// </summary>
        public bool EnrollOnly
        {
            get
            {
                return _EnrollOnly;
            }
            set
            {
                if (_EnrollOnly == value) return;
                _EnrollOnly = value;
                OnPropertyChanged(nameof(EnrollOnly));
                OnPropertyChanged(nameof(IsCardSupported));
            }
        }

        public bool AlphanumericIdEnaled
        {
            get
            {
                return _AlphanumericIdEnaled;
            }
            set
            {
                if (_AlphanumericIdEnaled == value) return;
                _AlphanumericIdEnaled = value;
                OnPropertyChanged(nameof(AlphanumericIdEnaled));
            }
        }

        /// <summary>
        /// Most commands read this property and so act on the visible, possibly filtered, users.
        /// Whole-list operations such as selection toggling, merging and card checks use
        /// _DataService.DeviceUsers directly.
        /// </summary>
        public DeviceUserModelList DeviceUsers
        {
            get
            {
                // This returns null until a list has been set by LoadDeviceInfo, a download or an
                // import.
                if (_DataService == null || _DataService.DeviceUsers == null)
                {
                    return null;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(SearchText))
                    {
                        return _DataService.DeviceUsers;
                    }
                    else
                    {
                        // While a search is active the getter returns a new filtered list, not the
                        // stored one, so changes made to it are not kept; code that edits or checks
                        // the whole list uses _DataService.DeviceUsers. ID matching is case-sensitive;
                        // name matching ignores case by upper-casing both sides.
                        return new DeviceUserModelList(_DataService.DeviceUsers.Where(u => u.ID.Contains(SearchText) || u.Name.ToUpper().Contains(SearchText.ToUpper())).ToList());
                    }
                }
            }
            set
            {
                // The setter compares against the stored list, not the filtered view. Assigning
                // the same instance does nothing, so its handler is never attached twice.
                if (_DataService.DeviceUsers == value) return;
                if (_DataService.DeviceUsers != null)
                {
                    // The handler is moved from the old list to the new one, so only the current
                    // list can trigger command updates.
                    _DataService.DeviceUsers.DeviceUserPropertyChanged -= DeviceUsers_DeviceUserPropertyChanged;
                }
                _DataService.DeviceUsers = value;
                _DataService.DeviceUsers.DeviceUserPropertyChanged += DeviceUsers_DeviceUserPropertyChanged;
                OnPropertyChanged(nameof(DeviceUsers));
                AddNewDeviceUserCommand.NotifyCanExecuteChanged();
                ImportDeviceUsersCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// This can fire from a non-UI thread, so the command re-evaluation is marshalled onto the
        /// context of the thread that made this view model (in the program, the UI dispatcher).
        /// </summary>
        private void DeviceUsers_DeviceUserPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _UiContext.Send(_ =>
            {
                NotifyCanExecuteChanged();
            }, null);
        }

        /// <summary>
        /// This re-queries every command whose enabled state depends on the list contents,
        /// selection or modification state. Clear-search, enroll and paste are not included.
        /// </summary>
        private void NotifyCanExecuteChanged()
        {
            AddNewDeviceUserCommand.NotifyCanExecuteChanged();
            DeleteDeviceUsersCommand.NotifyCanExecuteChanged();
            UpdateDeviceUsersCommand.NotifyCanExecuteChanged();
            ExportDeviceUsersCommand.NotifyCanExecuteChanged();
            ImportDeviceUsersCommand.NotifyCanExecuteChanged();
            CopySelectedUsersCommand.NotifyCanExecuteChanged();
            SelectAllUsersCommand.NotifyCanExecuteChanged();
        }

        public DeviceUserModel SelectedDeviceUser
        {
            get
            {
                return _SelectedDeviceUser;
            }
            set
            {
                if (_SelectedDeviceUser == value) return;
                _SelectedDeviceUser = value;
                OnPropertyChanged(nameof(SelectedDeviceUser));
            }
        }

        /// <summary>
        /// Card support is reported only when the device has a card reader and enroll-only mode is
        /// off. For example, a device with a reader in enroll-only mode reports false.
        /// </summary>
        public bool IsCardSupported
        {
            get
            {
                return _IsCardSupported && !EnrollOnly;
            }
            set
            {
                if (_IsCardSupported == value) return;
                _IsCardSupported = value;
                OnPropertyChanged(nameof(IsCardSupported));
            }
        }

        public bool IsFingerprintSupported
        {
            get
            {
                return _IsFingerprintSupported;
            }
            set
            {
                if (_IsFingerprintSupported == value) return;
                _IsFingerprintSupported = value;
                OnPropertyChanged(nameof(IsFingerprintSupported));
            }
        }

        public bool IsFaceSupported
        {
            get
            {
                // The face property always reports true in the designer, so the face columns
                // render without a device.
                if (IsInDesignMode) return true;
                return _IsFaceSupported;
            }
            set
            {
                if (_IsFaceSupported == value) return;
                _IsFaceSupported = value;
                OnPropertyChanged(nameof(IsFaceSupported));
            }
        }

        public bool IsPalmSupported
        {
            get
            {
                return _IsPalmSupported;
            }
            set
            {
                if (_IsPalmSupported == value) return;
                _IsPalmSupported = value;
                OnPropertyChanged(nameof(IsPalmSupported));
            }
        }

        /// <summary>
        /// The selection state is read from the whole stored list, even while a search shows fewer
        /// users.
        /// </summary>
        public bool IsAllUsersSelected
        {
            get
            {
                if (_DataService == null || _DataService.DeviceUsers == null)
                {
                    return false;
                }
                else
                {
                    return _DataService.DeviceUsers.IsAllSelected;
                }
            }
        }

        public bool IsAnyUsersSelected
        {
            get
            {
                if (_DataService == null || _DataService.DeviceUsers == null)
                {
                    return false;
                }
                else
                {
                    return _DataService.DeviceUsers.IsAnySelected;
                }
            }
        }

        /// <summary>
        /// The menu text follows IsAllUsersSelected and is raised by SelectAllUsersCommand after
        /// each toggle.
        /// </summary>
        public string SelectAllContextMenuText
        {
            get
            {
                if (IsAllUsersSelected)
                {
                    return "Unselect All";
                }
                else
                {
                    return "Select All";
                }
            }
        }

        public RelayCommand ClearSearchCommand
        {
            get
            {
                // Clearing sets the search to an empty string, which re-enables import through the
                // SearchText setter.
                return _ClearSearchCommand ?? (_ClearSearchCommand = new RelayCommand(() =>
                {
                    SearchText = "";
                }, () =>
                {
                    return !string.IsNullOrWhiteSpace(SearchText);
                }));
            }
        }

        public RelayCommand DownloadUsersCommand
        {
            get
            {
                // The download runs while the busy dialog polls the data service once a second for
                // a progress value and pushes it as busy text. The result is then filtered, sorted
                // and stored as the new list.
                return _DownloadUsersCommand ?? (_DownloadUsersCommand = new RelayCommand(async () =>
                {
                    _DialogService.ShowBusy($"Downloading Users ...");
                    try
                    {
                        var deviceUsersTask = _DataService.GetDeviceUsersAsync();
                        // The loop only watches for completion. A faulted or cancelled download
                        // leaves the loop and throws at the following await, which lands in the
                        // catch below.
                        while (!deviceUsersTask.IsCompleted)
                        {
                            var progress = _DataService.GetDeviceUserDownloadProgress();
                            // The progress text goes to the BusyText token on the default
                            // weak-reference messenger. It does not go through the view model's
                            // own Messenger.
                            WeakReferenceMessenger.Default.Send($"Downloading Users {progress} ...", Tokens.BusyText);
                            await System.Threading.Tasks.Task.Delay(1000);
                        }
                        DeviceUserModelList users;
                        if (EnrollOnly)
                        {
                            // In enroll-only mode, a user is kept only if some entry in
                            // AccessLevelList is flagged EnrollOnly and has a Value equal to the
                            // user's Privilege. All other users are dropped before the list is
                            // stored.
                            users = new DeviceUserModelList((await deviceUsersTask).Where(u => DeviceUserPrivilege.AccessLevelList.Where(a => a.EnrollOnly).Where(b => b.Value == u.Privilege).FirstOrDefault() != null).ToList());
                        }
                        else
                        {
                            users = await deviceUsersTask;
                        }
                        // Numeric IDs are sorted by value, so "2", "9", "10" come out in that
                        // order rather than the string order "10", "2", "9". An ID that does not
                        // parse as a long sorts as 1. With alphanumeric IDs on, the IDs sort as
                        // strings.
                        if(AlphanumericIdEnaled == false)
                            DeviceUsers = new DeviceUserModelList(users.OrderBy(u => { return long.TryParse(u.ID, out var id) ? id : 1; }));
                        else
                            DeviceUsers = new DeviceUserModelList(users.OrderBy(u => u.ID));

                        if (DeviceUsers == null)
                        {
                            DeviceUsers = new DeviceUserModelList();
                        }
                        // The handlers are attached on the stored list, never on a filtered copy,
                        // so every downloaded user reports card changes and edits.
                        foreach (DeviceUserModel usr in _DataService.DeviceUsers)
                        {
                            usr.CardNumberChangingEvent += new DeviceUserModel.CardNumberChangingHandler(CardChangingEvent);
                            usr.PropertyChanged += Usr_PropertyChanged;
                        }
                        // Setting this flag is what enables add, import and export, so it is set
                        // only after the list and its handlers are in place.
                        UsersDownloaded = true;
                        _DialogService.HideBusy();
                        AddNewDeviceUserCommand.NotifyCanExecuteChanged();
                        DeleteDeviceUsersCommand.NotifyCanExecuteChanged();
                        SelectAllUsersCommand.NotifyCanExecuteChanged();
                        CopySelectedUsersCommand.NotifyCanExecuteChanged();
                        OnPropertyChanged(nameof(IsCardSupported));
                    }
                    catch (Exception ex)
                    {
                        // The busy dialog is closed before the error is shown, on both the success
                        // path and the failure path.
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Device Error", $"Unable to download users from device. {ex.Message}");
                    }
                }));
            }
        }

        /// <summary>
        /// Any edit to a user may change whether a modified user exists, so the Update command is
        /// re-queried.
        /// </summary>
        private void Usr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateDeviceUsersCommand.NotifyCanExecuteChanged();
        }

        public RelayCommand AddNewDeviceUserCommand
        {
            get
            {
                // The add-user form is set up first and opened last. In between, it is sent the
                // full stored list together with the ID length limit and the alphanumeric-ID flag
                // under the DeviceUsers token.
                return _AddNewDeviceUserCommand ?? (_AddNewDeviceUserCommand = new RelayCommand(() =>
                {
                    _NavigationService.InitiateAddNewUserForm();
                    Messenger.Send(new Tuple<DeviceUserModelList, long, bool>(_DataService.DeviceUsers, _MaxUserIdLength, _AlphanumericIdEnaled), Tokens.DeviceUsers);
                    _NavigationService.OpenAddNewUserForm();
                }, () =>
                {
                    return _UsersDownloaded;
                }));
            }
        }
        public RelayCommand DeleteDeviceUsersCommand
        {
            get
            {
                // Nothing is sent to the device until the user confirms. A decline returns before
                // the busy dialog appears.
                return _DeleteDeviceUsersCommand ?? (_DeleteDeviceUsersCommand = new RelayCommand(async () =>
                {
                    if (!_DialogService.ShowConfirmation("Deleting Users", "Are you sure you want to delete selected users?"))
                    {
                        return;
                    }
                    _DialogService.ShowBusy($"Deleting users ...");
                    try
                    {
                        // The data service receives DeviceUsers, which during a search is the
                        // filtered copy. CanExecute checks selection on that same list.
                        await _DataService.DeleteDeviceUsersAsync(DeviceUsers);
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Device Error", $"Error deleting user. {ex.Message}");
                    }
                }, () =>
                {
                    return DeviceUsers != null && DeviceUsers.IsAnySelected;
                }));
            }
        }

        public RelayCommand UpdateDeviceUsersCommand
        {
            get
            {
                // Only users reported as modified are sent. Their backups are refreshed only after
                // the device update completes, so if the update throws, they keep their old
                // backups.
                return _UpdateDeviceUsersCommand ?? (_UpdateDeviceUsersCommand = new RelayCommand(async () =>
                {
                    if (!_DialogService.ShowConfirmation("Updating Users", "Are you sure you want to update all modified users?"))
                    {
                        return;
                    }
                    _DialogService.ShowBusy($"Updating users ...");
                    try
                    {
                        // The modified users are taken from DeviceUsers, which is the filtered
                        // view while a search is active.
                        var modifiedUsers = DeviceUsers.GetModifiedUsers();
                        await _DataService.UpdateDeviceUsersAsync(modifiedUsers);
                        foreach (var u in modifiedUsers)
                        {
                            u.MakeBackup();
                        }
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Device Error", $"Error updating user. {ex.Message}");
                    }
                }, () =>
                {
                    return DeviceUsers != null && DeviceUsers.IsAnyUserModified;
                }));
            }
        }

        public RelayCommand ImportDeviceUsersCommand
        {
            get
            {
                return _ImportDeviceUsersCommand ?? (_ImportDeviceUsersCommand = new RelayCommand(() =>
                {
                    try
                    {
                        // CSVWorker.Import uses the dialog service to pick the file. Read or parse
                        // errors surface through the catch as an import error.
                        var loadedUsers = CSVWorker.Import(_DialogService);
                        ImportUsers(loadedUsers);
                    }
                    catch (Exception ex)
                    {
                        _DialogService.ShowError("Device Error", $"Unable to import users: {ex.Message}");
                    }
                }, () =>
                {
                    // Import is disabled while searching, since the search would hide the merged
                    // users from review.
                    return _UsersDownloaded && string.IsNullOrWhiteSpace(SearchText);
                }));
            }
        }

        /// <summary>
        /// This is shared by CSV import and clipboard paste. It merges loaded users into the stored
        /// list, enforces _MaxUsers, and reminds the user that nothing has been written to the
        /// device yet.
        /// </summary>
        private void ImportUsers(DeviceUserModelList loadedUsers)
        {
            DeviceUserModelList oldUsers = null;
            if (_DataService.DeviceUsers != null)
            {
                // A clone of the current list is kept so the merge can be undone if the user
                // refuses to trim an oversized list.
                oldUsers = _DataService.DeviceUsers.Clone();
            }
            else
            {
                // When there is no list yet, one is created through the setter so the merge below
                // has a target and the list has its handler.
                DeviceUsers = new DeviceUserModelList();
            }
            _DataService.DeviceUsers.Merge(loadedUsers);
            // The limit is checked on the merged result. For example, 2990 existing users plus 25
            // new users gives 3015, which is over the 3000 limit.
            if (_DataService.DeviceUsers.Count > _MaxUsers)
            {
                if (_DialogService.ShowConfirmation("Error", $"You are trying to import more users than maximum number of users this device allows. Device supports maximum {_MaxUsers.ToString()} users, but you are importing {_DataService.DeviceUsers.Count.ToString()} users. Do you want to trim your list to {_MaxUsers.ToString()} users?"))
                {
                    // Trimming removes users from the end of the list until the count equals
                    // _MaxUsers. In the example above, that removes the last 15 entries.
                    while (_DataService.DeviceUsers.Count > _MaxUsers)
                    {
                        _DataService.DeviceUsers.RemoveAt(_DataService.DeviceUsers.Count - 1);
                    }
                    _DialogService.ShowWarning("Warning", "Users have not been uploaded to the device yet.  Review all changes and click on Update Users button.");
                }
                else
                {
                    // On refusal, the clone is put back through the setter. This also moves the
                    // handler to the restored list and refreshes the grid.
                    if (oldUsers != null)
                    {
                        DeviceUsers = oldUsers;
                    }
                }
            }
            else
            {
                _DialogService.ShowWarning("Warning", "Users have not been uploaded to the device yet.  Review all changes and click on Update Users button.");
            }
            // Users that are only added raise no property change, so the commands are re-queried
            // here.
            NotifyCanExecuteChanged();
        }

        public RelayCommand ExportDeviceUsersCommand
        {
            get
            {
                return _ExportDeviceUsersCommand ?? (_ExportDeviceUsersCommand = new RelayCommand(() =>
                {
                    // Only users that are selected and visible are exported. With a search active,
                    // selected users hidden by the filter are left out.
                    var usersToSave = DeviceUsers.Where(u => u.Selected);
                    if (usersToSave == null || usersToSave.Count() == 0)
                    {
                        _DialogService.ShowError("Device Users", "Please select users you want to export.  To export all users, right-click on the user grid and choose Select All.");
                        return;
                    }

                    // A new list is built from the selection and passed to the CSV writer, which
                    // picks the file through the dialog service.
                    CSVWorker.Export(new DeviceUserModelList(usersToSave), _DialogService);
                }, () =>
                {
                    // This reads IsAnySelected on DeviceUsers, so it depends on a list being
                    // present once users are downloaded.
                    return _UsersDownloaded && DeviceUsers.IsAnySelected;
                }));
            }
        }

        public RelayCommand<object> EnrollFingerprintCommand
        {
            get
            {
                return _EnrollFingerprintCommand ?? (_EnrollFingerprintCommand = new RelayCommand<object>(async (p) =>
                {
                    // The parameter is an object array. Element 0 is the user ID and element 1 is
                    // the finger template number, which is parsed as an int. For example, { "12",
                    // "3" } enrolls template 3 for user "12".
                    object[] pars = (object[])p;
                    string userID = pars[0].ToString();
                    int fingerTemplateNumber = int.Parse(pars[1].ToString());
                    DeviceUserModel user = DeviceUsers.FindByID(userID);
                    var cts = new System.Threading.CancellationTokenSource();
                    // The busy dialog's cancel action cancels the token passed to the data
                    // service, so the user can abort a scan in progress.
                    _DialogService.ShowBusy("Enrolling Fingerprint ...", () =>
                    {
                        cts.Cancel();
                    });
                    try
                    {
                        await _DataService.AddFingerprintAsync(user, fingerTemplateNumber, cts.Token);
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Device Error", $"Fingerprint enrollment failed. {ex.Message}");
                    }
                    // The user's fingerprint properties are raised whether enrollment succeeded or
                    // failed, so the grid always re-reads them.
                    user.RaiseHasFingerprintProperties();
                }));
            }
        }

        public RelayCommand<object> EnrollPalmCommand
        {
            get
            {
                return _EnrollPalmCommand ?? (_EnrollPalmCommand = new RelayCommand<object>(async (p) =>
                {
                    // For palm and face enrollment, the parameter is just the user ID. It is
                    // looked up in DeviceUsers, which is filtered while a search is active.
                    string userID = p.ToString();
                    DeviceUserModel user = DeviceUsers.FindByID(userID);
                    var cts = new System.Threading.CancellationTokenSource();
                    _DialogService.ShowBusy("Enrolling Palm ...", () =>
                    {
                        cts.Cancel();
                    });
                    try
                    {
                        await _DataService.AddPalmAsync(user, cts.Token);
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Device Error", $"Palm enrollment failed. {ex.Message}");
                    }
                    // As with fingerprints, the palm property is refreshed after success or
                    // failure.
                    user.RaiseHasPalmProperty();
                }));
            }
        }

        public RelayCommand<object> EnrollFaceCommand
        {
            get
            {
                return _EnrollFaceCommand ?? (_EnrollFaceCommand = new RelayCommand<object>(async (p) =>
                {
                    string userID = p.ToString();
                    DeviceUserModel user = DeviceUsers.FindByID(userID);
                    var cts = new System.Threading.CancellationTokenSource();
                    _DialogService.ShowBusy("Enrolling Face ...", () =>
                    {
                        cts.Cancel();
                    });
                    try
                    {
                        await _DataService.AddFaceAsync(user, cts.Token);
                        _DialogService.HideBusy();
                    }
                    catch (Exception ex)
                    {
                        _DialogService.HideBusy();
                        _DialogService.ShowError("Device Error", $"Face enrollment failed. {ex.Message}");
                    }
                    // The face property is refreshed after the attempt whatever its outcome.
                    user.RaiseHasFaceProperty();
                }));
            }
        }

        public RelayCommand SelectAllUsersCommand
        {
            get
            {
                return _SelectAllUsersCommand ?? (_SelectAllUsersCommand = new RelayCommand(() =>
                {
                    // This acts as a toggle over the whole stored list. If every user is selected,
                    // all are cleared; otherwise all are selected, including users hidden by a
                    // search.
                    if (IsAllUsersSelected)
                    {
                        foreach (var u in _DataService.DeviceUsers)
                        {
                            u.Selected = false;
                        }
                    }
                    else
                    {
                        foreach (var u in _DataService.DeviceUsers)
                        {
                            u.Selected = true;
                        }
                    }
                    OnPropertyChanged(nameof(SelectAllContextMenuText));
                }, () =>
                {
                    // The command is enabled when the visible list has at least one user, so it
                    // disables during a search that matches nothing.
                    return DeviceUsers != null && DeviceUsers.Count > 0;
                }));
            }
        }

        public RelayCommand CopySelectedUsersCommand
        {
            get
            {
                return _CopySelectedUsersCommand ?? (_CopySelectedUsersCommand = new RelayCommand(() =>
                {
                    // Only users that are selected and visible are copied.
                    var usersToCopy = DeviceUsers.Where(u => u.Selected);
                    if (usersToCopy == null || usersToCopy.Count() == 0)
                    {
                        _DialogService.ShowError("Device Users", "Please select users you want to copy.");
                        return;
                    }
                    // The selected users are written to the clipboard as JSON. PasteUsersCommand
                    // can read this format back as a DeviceUserModelList.
                    Clipboard.SetText(JsonSerializer.Serialize(usersToCopy));
                }, () =>
                {
                    return IsAnyUsersSelected;
                }));
            }
        }

        public RelayCommand PasteUsersCommand
        {
            get
            {
                return _PasteUsersCommand ?? (_PasteUsersCommand = new RelayCommand(() =>
                {
                    // Paste does nothing when the clipboard text is empty or whitespace.
                    var data = Clipboard.GetText();
                    if (string.IsNullOrWhiteSpace(data))
                    {
                        return;
                    }
                    // The clipboard JSON is deserialized into a DeviceUserModelList and merged
                    // through ImportUsers. An empty result returns early, and any deserialization
                    // or import exception is caught and dropped without a message.
                    try
                    {
                        var loadedUsers = JsonSerializer.Deserialize<DeviceUserModelList>(data);
                        if (loadedUsers == null || loadedUsers.Count() == 0)
                        {
                            return;
                        }
                        ImportUsers(loadedUsers);
                    }
                    catch { }
                }, () =>
                {
                    return true;
                }));
            }
        }

        /// <summary>
        /// This handler is attached to each user's card-number-changing event. It rejects a card
        /// number already used in the stored list and flags the change as cancelled through the
        /// event args.
        /// </summary>
        private void CardChangingEvent(DeviceUserModel sender, DeviceUserEventArgs e)
        {
            // The duplicate check runs against the whole stored list, so a card held by a user
            // hidden by the search still counts.
            if (_DataService.DeviceUsers.IsCardNumberUsed(e.CardNumber))
            {
                _DialogService.ShowError("Device Error", "Another user has the same card number assigned.");
                e.Cancel = true;
            }
        }
    }
}
