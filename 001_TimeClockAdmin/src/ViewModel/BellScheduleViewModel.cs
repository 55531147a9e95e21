/*
 * Manages the terminal's bell: turning it on or off, its delay, and its list of bell schedules.
 * LoadDeviceInfo applies the device snapshot, records the bell state as loaded, and clears the
 * downloaded flag, so schedules must be downloaded again before any can be added. Adding goes
 * through a separate form. The current collection is sent to it by messenger, and new schedules
 * come back on another token and are appended to the list. Toggling the bell away from its loaded
 * state offers a reboot.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// View model for the bell screen: turns the bell on or off, saves its delay, and downloads,
    /// adds and deletes bell schedules.
    /// </summary>
    public class BellScheduleViewModel : TimeClockAdminViewModelBase
    {
        #region Private Variables
        /// <summary>
        /// True only after a successful schedule download since the last device load; the add
        /// command's predicate reads it.
        /// </summary>
        private bool _BellDownloaded;
        private readonly INavigationService _NavigationService;
        /// <summary>
        /// The bell state as reported at load time. The toggle command compares against it to
        /// decide whether to offer a reboot.
        /// </summary>
        private bool _IsBellEnabledWhenLoaded;

        private bool _IsBellEnabled;
        private int _BellDelay;

        private RelayCommand _EnableDisableBellCommand;
        private ObservableCollection<BellSchedule> _BellSchedules;
        private BellSchedule _SelectedBellSchedule;
        private RelayCommand _SaveBellDelayCommand;
        private RelayCommand _DownloadBellSchedule;
        private RelayCommand _AddBellScheduleCommand;
        private RelayCommand _DeleteBellScheduleCommand;
        #endregion Private Variables

        public BellScheduleViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService) : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;

            // The handler receives the recipient as vm instead of capturing this. It appends each
            // schedule sent on the NewBellScheduleAdded token to whatever collection BellSchedules
            // holds at that moment.
            Messenger.Register<BellScheduleViewModel, BellSchedule, string>(this, Tokens.NewBellScheduleAdded, (vm, bs) =>
            {
                vm.BellSchedules.Add(bs);
                vm.DeleteBellScheduleCommand.NotifyCanExecuteChanged();
            });
        }

        #region ViewModel Messaging

        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            IsLoaded = true;
            IsBellEnabled = i.BellEnabled;
            // Read after the property is set, so the baseline equals the loaded value.
            _IsBellEnabledWhenLoaded = IsBellEnabled;
            BellDelay = i.BellDelay;
            // Schedules from an earlier load no longer count as downloaded.
            _BellDownloaded = false;
            
            EnableDisableBellCommand.NotifyCanExecuteChanged();
            DownloadBellSchedule.NotifyCanExecuteChanged();
            AddBellScheduleCommand.NotifyCanExecuteChanged();
            RebootCommand.NotifyCanExecuteChanged();
        }

        #endregion ViewModel Messaging

        #region Properties

        public bool IsBellEnabled
        {
            get { return _IsBellEnabled; }
            set
            {
                if (_IsBellEnabled == value)
                    return;

                _IsBellEnabled = value;
                OnPropertyChanged("IsBellEnabled");
                // The button text is computed from this flag, so its change is raised here, along
                // with RebootRequired.
                OnPropertyChanged("EnableDisableBellButtonText");
                OnPropertyChanged("RebootRequired");
            }
        }

        public int BellDelay
        {
            get { return _BellDelay; }
            set
            {
                if (_BellDelay == value)
                    return;

                _BellDelay = value;
                OnPropertyChanged("BellDelay");
                SaveBellDelayCommand.NotifyCanExecuteChanged();
            }
        }

        public string EnableDisableBellButtonText
        {
            get
            {
                if (IsBellEnabled)
                    return "Disable";
                else
                    return "Enable";
            }
        }

        public RelayCommand EnableDisableBellCommand
        {
            get
            {
                return _EnableDisableBellCommand
                    ?? (_EnableDisableBellCommand = new RelayCommand(async () =>
                    {
                        try
                        {
                            _DialogService.ShowBusy();
                            // Calls the opposite of the current state and flips the property only
                            // after the device call returns. If the call throws, the property
                            // keeps its old value.
                            if (IsBellEnabled)
                            {
                                await _DataService.DisableBell();
                                IsBellEnabled = false;
                            }
                            else
                            {
                                await _DataService.EnableBell();
                                IsBellEnabled = true;
                            }
                            // The delay command's predicate depends on IsBellEnabled, but the
                            // setter does not re-query it, so it is done here.
                            SaveBellDelayCommand.NotifyCanExecuteChanged();
                            _DialogService.HideBusy();
                            // Example: loaded as enabled, the user disables; false differs from
                            // true, so the reboot prompt appears. Toggling back to enabled matches
                            // the baseline, and no prompt is shown.
                            if (IsBellEnabled != _IsBellEnabledWhenLoaded)
                            {
                                if (_DialogService.ShowConfirmation("Reboot", "For changes to take affect, device need to be rebooted.  Would you like to reboot it now?"))
                                {
                                    // The reboot runs without a busy indicator, and its failures
                                    // land in the catch below.
                                    await _DataService.Reboot();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _DialogService.ShowError("Device Connection Error", "Unable to set Bell Schedule" + ex.Message);
                            _DialogService.HideBusy();
                        }
                    },
                    () => { return IsLoaded; }));
            }
        }

        public ObservableCollection<BellSchedule> BellSchedules
        {
            get { return _BellSchedules; }
            set
            {
                if (_BellSchedules == value)
                    return;

                _BellSchedules = value;
                OnPropertyChanged("BellSchedules");
            }
        }

        public BellSchedule SelectedBellSchedule
        {
            get { return _SelectedBellSchedule; }
            set
            {
                if (_SelectedBellSchedule == value)
                    return;

                _SelectedBellSchedule = value;
                OnPropertyChanged("SelectedBellSchedule");
            }
        }

        #endregion Properties

        #region Command Methods

        public RelayCommand SaveBellDelayCommand
        {
            get
            {
                return _SaveBellDelayCommand
                    ?? (_SaveBellDelayCommand = new RelayCommand(async () =>
                    {
                        try
                        {
                            _DialogService.ShowBusy();
                            await _DataService.SetBellDelay(BellDelay);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.ShowError("Device Connection Error", "Unable to set Bell Delay" + ex.Message);
                            _DialogService.HideBusy();
                        }
                    },
                    () => { return IsLoaded && IsBellEnabled; }));
            }
        }

        public RelayCommand DownloadBellSchedule
        {
            get
            {
                return _DownloadBellSchedule
                    ?? (_DownloadBellSchedule = new RelayCommand(async () =>
                    {
                        _DialogService.ShowBusy("Downloading Bell Schedule ...");
                        try
                        {
                            // Replaces the whole collection with the one returned, and the first
                            // schedule, if there is one, becomes the selection.
                            BellSchedules = await _DataService.GetBellSchedule() ?? new ObservableCollection<BellSchedule>();
                            if (BellSchedules.Count > 0)
                                SelectedBellSchedule = BellSchedules[0];

                            _DialogService.HideBusy();
                            _BellDownloaded = true;

                            // Both commands depend on state set here, the downloaded flag and the
                            // collection, so they are re-queried.
                            AddBellScheduleCommand.NotifyCanExecuteChanged();
                            DeleteBellScheduleCommand.NotifyCanExecuteChanged();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Device Error", "Unable to download bell schedule from device. " + ex.Message);
                        }
                    },
                    () => { return IsLoaded; }));
            }
        }

        public RelayCommand AddBellScheduleCommand
        {
            get
            {
                return _AddBellScheduleCommand
                    ?? (_AddBellScheduleCommand = new RelayCommand(() =>
                    {
                        // The form is initiated first, then the current collection is sent on the
                        // BellSchedule token, then the form is opened. New entries come back
                        // through the handler registered in the constructor.
                        _NavigationService.InitiateAddNewBellScheduleForm();
                        Messenger.Send(BellSchedules, Tokens.BellSchedule);
                        _NavigationService.OpenAddNewBellScheduleForm();
                        DeleteBellScheduleCommand.NotifyCanExecuteChanged();
                    },
                    () => { return _BellDownloaded; }));
            }
        }

        public RelayCommand DeleteBellScheduleCommand
        {
            get
            {
                return _DeleteBellScheduleCommand
                    ?? (_DeleteBellScheduleCommand = new RelayCommand(async () =>
                    {
                        if (!_DialogService.ShowConfirmation("Deleting Bell Schedule", "Are you sure you want to delete selected bell schedule(s)?"))
                            return;

                        _DialogService.ShowBusy("Deleting Bell Schedule ...");
                        try
                        {
                            // Marks the current selection and then passes the whole collection, so
                            // the service receives every schedule with that entry's Selected flag
                            // set.
                            SelectedBellSchedule.Selected = true;
                            await _DataService.DeleteBellSchedulesAsync(BellSchedules);
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _DialogService.ShowError("Device Error", "Error deleting Bell Schedule(s). " + ex.Message);
                        }
                    },
                    () => { return (BellSchedules != null && BellSchedules.Count() > 0); }));
            }
        }
        #endregion Command Methods
    }
}
