/*
 * Shows the terminal's admin log entries and lets the user download or clear them. Both commands
 * call the device data service between ShowBusy and HideBusy, and every path hides the busy
 * indicator, whether it succeeds or fails. AdminLogs is null until the first download and is
 * replaced by a new collection on each download. It is emptied when device info is loaded and
 * after a successful clear.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Collections.ObjectModel;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// Shows administrator logs downloaded from the connected clock.
    /// </summary>
    public class AdminLogsViewModel : TimeClockAdminViewModelBase
    {
        /// <summary>
        /// Null until the first successful download, which is why the readers below use the
        /// null-conditional operator.
        /// </summary>
        private ObservableCollection<ZKAdminLog> _AdminLogs;

        private RelayCommand _DownloadAdminLogsCommand;
        private RelayCommand _ClearAdminLogsCommand;

        public AdminLogsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
        {
            if (IsInDesignMode)
            {
            }
        }

        #region ViewModel Messaging

        /// <summary>
        /// Empties the list whenever device info is loaded, so the entries shown never come from an
        /// earlier load. If nothing was downloaded yet, the ?. makes this a no-op.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            AdminLogs?.Clear();
        }

        #endregion ViewModel Messaging

        #region Properties

        public ObservableCollection<ZKAdminLog> AdminLogs
        {
            get { return _AdminLogs; }
            set
            {
                // This is a reference comparison, so assigning a new collection with the same
                // entries still raises the change notification.
                if (_AdminLogs == value)
                    return;

                _AdminLogs = value;
                OnPropertyChanged("AdminLogs");
            }
        }

        #endregion Properties

        #region Commands
        public RelayCommand DownloadAdminLogsCommand
        {
            get
            {
                // The command is built on first read and cached in the field, so bindings always
                // get the same instance. The async lambda runs as async void, so exceptions are
                // handled only by the catch inside it.
                return _DownloadAdminLogsCommand
                    ?? (_DownloadAdminLogsCommand = new RelayCommand(async () =>
                        {
                            _DialogService.ShowBusy("Downloading Admin Logs");
                            try
                            {
                                var adminLogs = await _DataService.DownloadSuperLogsAsync();
                                // The collection is replaced instead of filled item by item, so the grid rebinds
                                // once.
                                AdminLogs = new ObservableCollection<ZKAdminLog>(adminLogs);
                                _DialogService.HideBusy();
                            }
                            catch (Exception ex)
                            {
                                _DialogService.HideBusy();
                                _DialogService.ShowError("Device Error", "Unable to download admin logs.\n" + ex.Message);
                            }
                        },
                        () => { return true; }));
            }
        }

        public RelayCommand ClearAdminLogsCommand
        {
            get
            {
                return _ClearAdminLogsCommand
                    ?? (_ClearAdminLogsCommand = new RelayCommand(async () =>
                    {
                        // Declining returns before any busy indicator is shown, so there is
                        // nothing to hide.
                        if (!_DialogService.ShowConfirmation("Deleting Logs", "Are you sure you want to delete logs?"))
                            return;

                        _DialogService.ShowBusy("Deleting Logs...");
                        try
                        {
                            await _DataService.ClearSuperLogsAsync();
                            // The local list is cleared only after the device call completes, so a
                            // failed clear leaves the shown entries in place.
                            AdminLogs?.Clear();
                            _DialogService.HideBusy();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.HideBusy();
                            _Logger.Error(ex.Message);
                            _DialogService.ShowError("Device Error", "Unable to delete admin logs.\n" + ex.Message);
                        }
                    },
                    () => { return true; }));
            }
        }
        #endregion Commands
    }
}
