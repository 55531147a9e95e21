/*
 * Drives the bell schedule screen: turning the device bell on or off, saving the bell delay,
 * downloading the schedule list, and adding or deleting schedules. LoadDeviceInfo records the bell
 * state at load time and clears the downloaded flag. The toggle command offers a reboot only when
 * the bell state differs from that recorded one. Adding requires a prior download and sends the
 * current collection to the add form through the messenger. New schedules come back through a
 * messenger registration made in the constructor, which appends them to BellSchedules.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using TimeClockAdmin.DTO;
using System.Linq;
using NLog;

namespace TimeClockAdmin.ViewModel
{
    public class BellScheduleViewModel : TimeClockAdminViewModelBase
    {
        private bool _BellDownloaded;
        private readonly INavigationService _NavigationService;

        private RelayCommand _EnableDisableBellCommand;
        private RelayCommand _AddBellScheduleCommand;
        private RelayCommand _SaveBellDelayCommand;
        private RelayCommand _DownloadBellSchedule;
        private RelayCommand _DeleteBellScheduleCommand;

        private ObservableCollection<BellSchedule> _BellSchedules;
        private BellSchedule _SelectedBellSchedule;

        /// <summary>
        /// Bell state as loaded from the device, used only to decide whether a toggle needs the
        /// reboot prompt.
        /// </summary>
        private bool _IsBellEnabledWhenLoaded;

        #region Properties

        private bool _IsBellEnabled;
        private int _BellDelay;

        public bool IsBellEnabled
        {
            get => _IsBellEnabled;
            set
            {
                // Besides IsBellEnabled, the button caption and RebootRequired are raised, because
                // both are derived from this value.
                if (_IsBellEnabled == value)
                    return;
                _IsBellEnabled = value;
                OnPropertyChanged(nameof(IsBellEnabled));
                OnPropertyChanged(nameof(EnableDisableBellButtonText));
                OnPropertyChanged(nameof(RebootRequired));
            }
        }

        public int BellDelay
        {
            get => _BellDelay;
            set { if (_BellDelay != value)

                {_BellDelay = value;
                    OnPropertyChanged(nameof(BellDelay));
                    SaveBellDelayCommand.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// True gives "Disable" and false gives "Enable", so the button names the action a click
        /// performs.
        /// </summary>
        public string EnableDisableBellButtonText => IsBellEnabled ? "Disable" : "Enable";

        public ObservableCollection<BellSchedule> BellSchedules
        {
            get => _BellSchedules;
            set
            {
                if (_BellSchedules == value)
                    return;
                _BellSchedules = value;
                OnPropertyChanged(nameof(BellSchedules));
            }
        }

        public BellSchedule SelectedBellSchedule
        {
            get => _SelectedBellSchedule;
            set
            {
                if (_SelectedBellSchedule == value)
                    return;
                _SelectedBellSchedule = value;
                OnPropertyChanged(nameof(SelectedBellSchedule));
            }
        }

        #endregion

        public BellScheduleViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService) : base(dataService, logger, dialogService)
        {
            _NavigationService = navigationService;
            // The handler receives the registered instance as vm and appends the new schedule to
            // vm.BellSchedules. That collection is non-null only after a download has run, and
            // AddBellScheduleCommand, which opens the add form, is enabled only after a download.
            Messenger.Register<BellScheduleViewModel, BellSchedule, string>(this, Tokens.NewBellScheduleAdded, (vm, bs) =>
            {
                vm.BellSchedules.Add(bs);
                vm.DeleteBellScheduleCommand.NotifyCanExecuteChanged();
            });
        }

        /// <summary>
        /// Resetting _BellDownloaded means that after every load the add command stays disabled
        /// until the schedule is downloaded again.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            IsLoaded = true;
            IsBellEnabled = i.BellEnabled;
            _IsBellEnabledWhenLoaded = IsBellEnabled;
            BellDelay = i.BellDelay;
            _BellDownloaded = false;
            
            EnableDisableBellCommand.NotifyCanExecuteChanged();
            DownloadBellSchedule.NotifyCanExecuteChanged();
            AddBellScheduleCommand.NotifyCanExecuteChanged();
            RebootCommand.NotifyCanExecuteChanged();
        }

        #region Commands

        public RelayCommand EnableDisableBellCommand => _EnableDisableBellCommand ??= new RelayCommand(async () =>
        {
            try
            {
                _DialogService.ShowBusy();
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

                // Toggling changes SaveBellDelayCommand's condition, which reads IsBellEnabled.
                SaveBellDelayCommand.NotifyCanExecuteChanged();
                
                _DialogService.HideBusy();
                // Example: the bell loads as enabled and one click disables it, so the states
                // differ and the prompt appears. A second click enables it again, the states
                // match, and no prompt is shown.
                if (IsBellEnabled != _IsBellEnabledWhenLoaded && _DialogService.ShowConfirmation("Reboot", "For changes to take affect, device need to be rebooted.  Would you like to reboot it now?"))
                {
                    await _DataService.Reboot();
                }
            }
            catch (Exception e)
            {
                _DialogService.ShowError("Device Connection Error", "Unable to set Bell Schedule" + e.Message);
                _DialogService.HideBusy();
            }
        }, () =>  IsLoaded);

        /// <summary>
        /// Enabled only when device info is loaded and the bell is on, and it writes the current
        /// BellDelay.
        /// </summary>
        public RelayCommand SaveBellDelayCommand => _SaveBellDelayCommand ??= new RelayCommand(async () =>
        {
            try
            {
                _DialogService.ShowBusy();
                await _DataService.SetBellDelay(BellDelay);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.ShowError("Device Connection Error", "Unable to set Bell Delay" + e.Message);
                _DialogService.HideBusy();
            }
        }, () => IsLoaded && IsBellEnabled);

        public RelayCommand DownloadBellSchedule => _DownloadBellSchedule ??= new RelayCommand(async () =>
        {
            _DialogService.ShowBusy("Downloading Bell Schedule ...");
            try
            {
                BellSchedules = await _DataService.GetBellSchedule() ?? new ObservableCollection<BellSchedule>();
                // A null from the service becomes an empty list. A first schedule is selected only
                // when one exists.
                if (BellSchedules.Count > 0)
                {
                    SelectedBellSchedule = BellSchedules[0];
                }

                _DialogService.HideBusy();
                
                // Set only after a successful download. If GetBellSchedule throws, the flag and
                // the previous list stay as they were.
                _BellDownloaded = true;
                
                AddBellScheduleCommand.NotifyCanExecuteChanged();
                DeleteBellScheduleCommand.NotifyCanExecuteChanged();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Device Error", "Unable to download bell schedule from device. " + e.Message);
            }
        }, () => IsLoaded);

        #region Add Bell Schedule

        public RelayCommand AddBellScheduleCommand => _AddBellScheduleCommand ??= new RelayCommand(() =>
        {
            _NavigationService.InitiateAddNewBellScheduleForm();
            // The collection is sent after InitiateAddNewBellScheduleForm and before the form is
            // opened. The messenger delivers only to recipients that are registered at send time.
            Messenger.Send(BellSchedules, Tokens.BellSchedule);
            _NavigationService.OpenAddNewBellScheduleForm();
            DeleteBellScheduleCommand.NotifyCanExecuteChanged();
        }, () => _BellDownloaded);

        #endregion

        #region Delete Bell Schedule

        /// <summary>
        /// Enabled when the list exists and has at least one entry, and asks for confirmation
        /// before any device call.
        /// </summary>
        public RelayCommand DeleteBellScheduleCommand => _DeleteBellScheduleCommand ??= new RelayCommand(async () =>
        {
            if (!_DialogService.ShowConfirmation("Deleting Bell Schedule",
                    "Are you sure you want to delete selected bell schedule(s)?"))
                return;
            _DialogService.ShowBusy("Deleting Bell Schedule ...");    
            try
            {
                // Sets the Selected flag on the current selection, then passes the whole
                // collection to the service. Other items keep whatever Selected value they already
                // had, and the local collection is not changed here.
                SelectedBellSchedule.Selected = true;
                await _DataService.DeleteBellSchedulesAsync(BellSchedules);
                _DialogService.HideBusy();
            }
            catch (Exception e)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Device Error", "Error deleting Bell Schedule(s). " + e.Message);
            }
        }, () => BellSchedules != null && BellSchedules.Count() > 0);

        #endregion

        #endregion
    }
}
