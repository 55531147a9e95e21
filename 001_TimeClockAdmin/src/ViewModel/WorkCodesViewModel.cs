/*
 * Lets an admin read and change the work-code settings and the list of work codes on a connected
 * time clock. LoadOptionsCommand reads the three settings and the code list from
 * IDeviceDataService, subscribes WorkCode_PropertyChanged to every code, then sets IsLoaded and
 * re-queries every command, since most of them can run only while IsLoaded is true. LoadDeviceInfo
 * undoes this by clearing the list and IsLoaded. Each setting is written back by its own command.
 * New codes come back from the add form through the messenger, and deletes and updates pass the
 * whole list to the data service.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.VisualBasic.Logging;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    public class WorkCodesViewModel : TimeClockAdminViewModelBase
    {
        /// <summary>
        /// Used only by AddNewWorkCodeCommand to create and open the add form.
        /// </summary>
        private readonly INavigationService _NavigationService;

        private bool _WorkCodeRequired;
        private bool _WorkCodeMustBeDefined;
        /// <summary>
        /// The timeout as last read from or written to the device. SetInputScreenTimeoutCommand is
        /// enabled only while _InputScreenTimeout differs from it: loaded 10, user types 15,
        /// command enables; after a successful send both are 15 and it disables again.
        /// </summary>
        private int? _InputScreenTimeoutOriginal;
        private int? _InputScreenTimeout;
        private WorkCodeModelList _WorkCodes;
        private WorkCodeModel _SelectedWorkCode;
        private RelayCommand? _SelectAllWorkCodesCommand;
        private RelayCommand? _LoadOptionsCommand;
        private RelayCommand? _SetWorkCodeRequired;
        private RelayCommand? _SetInputScreenTimeoutCommand;
        private RelayCommand? _SetWorkCodeMustBeDefined;
        private RelayCommand? _AddNewWorkCodeCommand;
        private RelayCommand? _DeleteSelectedWorkCodesCommand;
        private RelayCommand? _UpdateWorkCodesCommand;

        public WorkCodesViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService) : base(dataService, logger, dialogService) 
        {
            _NavigationService = navigationService;

            // Sample rows let the designer show the list without a device. The messenger
            // registration is skipped in design mode.
            if (IsInDesignMode)
            {
                WorkCodes = new WorkCodeModelList();
                WorkCodes.Add(new WorkCodeModel() { Code = 101, Name = "Work Code A" });
                WorkCodes.Add(new WorkCodeModel() { Code = 102, Name = "Work Code B" });
                WorkCodes.Add(new WorkCodeModel() { Code = 301, Name = "Work Code C" });
            }
            else
            {
                // Codes built in the add form come back under the AddNewWorkCode token.
                // Subscribing each one here lets selection and edits on new codes re-query the
                // delete and update commands, just as loaded codes do.
                Messenger.Register<WorkCodesViewModel, WorkCodeModel, string>(this, DTO.Tokens.AddNewWorkCode, (vm, wc) =>
                {
                    if (vm.WorkCodes == null) vm.WorkCodes = new WorkCodeModelList();
                    vm.WorkCodes.Add(wc);
                    wc.PropertyChanged += vm.WorkCode_PropertyChanged;
                });
            }
        }

        /// <summary>
        /// A change to Selected re-queries the delete command, and an edit that leaves a code
        /// modified re-queries the update command. The backups taken on the service's thread during
        /// an update leave codes unmodified, so they raise nothing here.
        /// </summary>
        private void WorkCode_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WorkCodeModel.Selected))
            {
                DeleteSelectedWorkCodesCommand.NotifyCanExecuteChanged();
            }
            // The cast holds because this handler is attached only to WorkCodeModel instances, in
            // the constructor's message handler and in LoadOptionsCommand.
            if (e.PropertyName == nameof(WorkCodeModel.RowState) && ((WorkCodeModel)sender).Modified)
            {
                UpdateWorkCodesCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Replaces the list with an empty one and clears IsLoaded, then re-queries the commands so
        /// those gated on IsLoaded or on the list turn off until LoadOptionsCommand runs again.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            WorkCodes = new WorkCodeModelList();
            IsLoaded = false;

            LoadOptionsCommand.NotifyCanExecuteChanged();
            AddNewWorkCodeCommand.NotifyCanExecuteChanged();
            SetWorkCodeRequired.NotifyCanExecuteChanged();
            SetWorkCodeMustBeDefined.NotifyCanExecuteChanged();
            SelectAllWorkCodesCommand.NotifyCanExecuteChanged();
            DeleteSelectedWorkCodesCommand.NotifyCanExecuteChanged();
            UpdateWorkCodesCommand.NotifyCanExecuteChanged();
        }

        public bool WorkCodeRequired
        {
            get => _WorkCodeRequired;
            set
            {
                if (_WorkCodeRequired == value) return;
                _WorkCodeRequired = value;
                OnPropertyChanged(nameof(WorkCodeRequired));
                // InputScreenTimeoutEnabled is derived from this flag. InputScreenTimeout is not
                // raised here; SetWorkCodeRequired raises it after the device call succeeds.
                OnPropertyChanged(nameof(InputScreenTimeoutEnabled));
            }
        }

        public bool WorkCodeMustBeDefined
        {
            get => _WorkCodeMustBeDefined;
            set
            {
                if (_WorkCodeMustBeDefined== value) return;
                _WorkCodeMustBeDefined = value;
                OnPropertyChanged(nameof(WorkCodeMustBeDefined));
            }
        }

        /// <summary>
        /// The timeout applies only when a work code is required, and only after options are
        /// loaded.
        /// </summary>
        public bool InputScreenTimeoutEnabled => IsLoaded && WorkCodeRequired;
            
        public int? InputScreenTimeout
        {
            // While disabled the getter yields null, but the backing value is kept, so turning
            // WorkCodeRequired back on shows the stored number again.
            get => InputScreenTimeoutEnabled ? _InputScreenTimeout : null;
            set
            {
                // The comparison uses the backing field, not the getter, so a value is stored even
                // while the getter would return null. LoadOptionsCommand relies on this before
                // IsLoaded is set.
                if (_InputScreenTimeout == value) return;
                _InputScreenTimeout = value;
                OnPropertyChanged(nameof(InputScreenTimeout));
                SetInputScreenTimeoutCommand.NotifyCanExecuteChanged();
            }
        }

        public WorkCodeModelList WorkCodes
        {
            get => _WorkCodes;

            set
            {
                if (_WorkCodes == value) return;
                _WorkCodes = value;
                OnPropertyChanged(nameof(WorkCodes));
            }
        }

        public WorkCodeModel SelectedWorkCode
        {
            get => _SelectedWorkCode;

            set
            {
                if (_SelectedWorkCode == value) return;
                _SelectedWorkCode = value;
                OnPropertyChanged(nameof(SelectedWorkCode));
            }
        }

        /// <summary>
        /// An empty list counts as all selected, because FirstOrDefault finds no unselected code
        /// and returns null. In that case the menu reads "Unselect All".
        /// </summary>
        public bool AreAllWorkCodesSelected => WorkCodes.FirstOrDefault(w => !w.Selected) == null;

        /// <summary>
        /// Refreshed only by SelectAllWorkCodesCommand raising this property.
        /// </summary>
        public string SelectAllContextMenuText => AreAllWorkCodesSelected ? "Unselect All" : "Select All";

        public RelayCommand SelectAllWorkCodesCommand
        {
            get => _SelectAllWorkCodesCommand ??= new RelayCommand(() =>
            {
                // Toggles: if every code is selected it clears them all, otherwise it selects them
                // all. Three codes with one unselected therefore become three selected.
                if(AreAllWorkCodesSelected)
                {
                    foreach (WorkCodeModel wc in WorkCodes) wc.Selected = false;
                }
                else
                {
                    foreach (WorkCodeModel wc in WorkCodes) wc.Selected = true;
                }

                // A single re-query after the loop, plus a refresh of the menu text, which no
                // per-code event updates.
                DeleteSelectedWorkCodesCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(SelectAllContextMenuText));
            }, () => IsLoaded);
        }

        public RelayCommand LoadOptionsCommand
        {
            // Settings are read before codes. Any failure in either call lands in the catch,
            // leaving IsLoaded unchanged.
            get => _LoadOptionsCommand ??= new RelayCommand(async () =>
            {
                try
                {
                    _DialogService.ShowBusy();

                    var c = await _DataService.GetWorkCodeSettings();
                    WorkCodeRequired = c.workCodeRequired;
                    InputScreenTimeout = c.workCodeInputTimeout;
                    WorkCodeMustBeDefined = c.workCodeMustBeDefined;
                    // Copied after the setter has stored the loaded value, so the timeout command
                    // starts disabled.
                    _InputScreenTimeoutOriginal = _InputScreenTimeout;

                    var workCodes = await _DataService.GetWorkCodes();
                    // A null result becomes an empty list, so later code can enumerate WorkCodes
                    // and the delete and update checks see an empty list rather than null.
                    if(workCodes == null) WorkCodes = new WorkCodeModelList();
                    else WorkCodes = new WorkCodeModelList(workCodes);

                    if(WorkCodes.Count > 0)
                    {
                        SelectedWorkCode = WorkCodes[0];
                    }

                    foreach(WorkCodeModel w in WorkCodes)
                    {
                        w.PropertyChanged += WorkCode_PropertyChanged;
                    }

                    // Set only after every code is subscribed, so commands gated on IsLoaded
                    // cannot act on a half-wired list.
                    IsLoaded = true;

                    // These are raised again because, while IsLoaded was false,
                    // InputScreenTimeoutEnabled was false and InputScreenTimeout read as null.
                    // Their bound values change only now.
                    OnPropertyChanged(nameof(WorkCodeRequired));
                    OnPropertyChanged(nameof(InputScreenTimeout));
                    OnPropertyChanged(nameof(WorkCodeMustBeDefined));
                    OnPropertyChanged(nameof(InputScreenTimeoutEnabled));
                    AddNewWorkCodeCommand.NotifyCanExecuteChanged();
                    SetWorkCodeRequired.NotifyCanExecuteChanged();
                    SetWorkCodeMustBeDefined.NotifyCanExecuteChanged();
                    SelectAllWorkCodesCommand.NotifyCanExecuteChanged();
                    SetInputScreenTimeoutCommand.NotifyCanExecuteChanged();
                    DeleteSelectedWorkCodesCommand.NotifyCanExecuteChanged();
                    UpdateWorkCodesCommand.NotifyCanExecuteChanged();

                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    // The error text includes the exception message, and HideBusy runs on this
                    // path too.
                    _DialogService.ShowError("Device Connection Error", "Error occurred while retrieving work code options. " + ex.Message);
                    _DialogService.HideBusy();
                }
            }, () => true);
        }

        public RelayCommand SetWorkCodeRequired
        {
            get => _SetWorkCodeRequired ??= new RelayCommand(async () =>
            {
                _DialogService.ShowBusy();
                try
                {
                    await _DataService.SetWorkCodeRequired(WorkCodeRequired);
                    // The timeout getter depends on WorkCodeRequired, so its binding is refreshed
                    // once the device accepts the new flag.
                    OnPropertyChanged(nameof(InputScreenTimeout));
                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    _DialogService.ShowError("Device Connection Error", "Unable to set work code required." + ex.Message);
                    _DialogService.HideBusy();
                }
            }, () => IsLoaded);
        }

        public RelayCommand SetInputScreenTimeoutCommand
        {
            // Unlike the other setting commands, CanExecute here depends only on whether the
            // timeout differs from _InputScreenTimeoutOriginal, not on IsLoaded.
            get => _SetInputScreenTimeoutCommand ??= new RelayCommand(async () =>
            {
                _DialogService.ShowBusy();
                try
                {
                    // The value is read through the getter, so a null goes to the device as 0.
                    // That happens for an empty field or while the timeout is disabled.
                    await _DataService.SetWorkCodeInputTimeout(InputScreenTimeout.GetValueOrDefault());
                    _InputScreenTimeoutOriginal = _InputScreenTimeout;
                    // With the saved value now matching, this re-query disables the command.
                    SetInputScreenTimeoutCommand.NotifyCanExecuteChanged();
                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    _DialogService.ShowError("Device Connection Error", "Unable to set work code required." + ex.Message);
                    _DialogService.HideBusy();
                }
            }, () => _InputScreenTimeout != _InputScreenTimeoutOriginal);
        }

        public RelayCommand SetWorkCodeMustBeDefined
        {
            get => _SetWorkCodeMustBeDefined ??= new RelayCommand(async () =>
            {
                _DialogService.ShowBusy();
                try
                {
                    // Sends the flag as the binding already set it. No local state changes
                    // afterwards.
                    await _DataService.SetWorkCodeMustBeDefined(WorkCodeMustBeDefined);
                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    _DialogService.ShowError("Device Connection Error", "Unable to set work code must be defined." + ex.Message);
                    _DialogService.HideBusy();
                }
            }, () => IsLoaded);
        }

        public RelayCommand AddNewWorkCodeCommand
        {
            get => _AddNewWorkCodeCommand ??= new RelayCommand(() =>
            {
                
                _NavigationService.InitiateAddNewWorkCodeForm();
                // The list is sent after InitiateAddNewWorkCodeForm and before the form opens. The
                // messenger delivers only to recipients already registered, so the receiver must
                // exist by this point.
                Messenger.Send<WorkCodeModelList, string>(WorkCodes, DTO.Tokens.WorkCodes);
                _NavigationService.OpenAddNewWorkCodeForm();
            }, () => IsLoaded);
        }

        public RelayCommand DeleteSelectedWorkCodesCommand
        {
            get => _DeleteSelectedWorkCodesCommand ??= new RelayCommand(async () =>
            {
                // Declining the confirmation returns before any busy indicator or device call.
                if (!_DialogService.ShowConfirmation("Deleting work codes", "Are you sure you want to delete selected work codes?")) return;

                _DialogService.ShowBusy();
                try
                {
                    // The full list is passed, not just the selected codes.
                    await _DataService.DeleteWorkCodesAsync(WorkCodes);
                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    _DialogService.HideBusy();
                    _DialogService.ShowError("Device Error", "Error deleting user. " + ex.Message);
                }

                // Both commands are re-queried whether the delete succeeded or failed.
                DeleteSelectedWorkCodesCommand.NotifyCanExecuteChanged();
                UpdateWorkCodesCommand.NotifyCanExecuteChanged();

            }, () => WorkCodes != null && WorkCodes.IsAnySelected);
        }


        public RelayCommand UpdateWorkCodesCommand
        {
            get => _UpdateWorkCodesCommand ??= new RelayCommand(async () =>
            {
                // As with delete, declining exits before any device work.
                if (!_DialogService.ShowConfirmation("Updating Work Codes", "Are you sure you want to update all modified work codes?")) return;

                _DialogService.ShowBusy("Updating work codes ...");
                try
                {
                    // The full list is passed, and CanExecute requires WorkCodes.IsAnyUserModified
                    // to be true.
                    await _DataService.UpdateWorkCodesAsync(WorkCodes);
                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    _DialogService.HideBusy();
                    _DialogService.ShowError("Device Error", "Error updating work codes. " + ex.Message);
                }

                // Re-queried on both paths, so the button reflects whatever modified state the
                // list now has.
                UpdateWorkCodesCommand.NotifyCanExecuteChanged();

            }, () => WorkCodes != null && WorkCodes.IsAnyUserModified);
        }
    }
}
