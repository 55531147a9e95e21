/*
 * Shows device attendance logs using the data, logger and dialog services inherited from
 * TimeClockAdminViewModelBase. Downloading replaces the whole collection with the list returned by
 * the device. Clearing warns that deleted logs cannot be recovered, deletes them on the device,
 * and only then empties the local list. Each call to LoadDeviceInfo empties the displayed logs;
 * the argument is not used.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Windows;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
  public class AttLogsViewModel: TimeClockAdminViewModelBase
	{
		private ObservableCollection<ZKAttendanceLog> _AttendanceLogs;
		public ObservableCollection<ZKAttendanceLog> AttendanceLogs
    {
			get { return _AttendanceLogs; }
			set {
				if (_AttendanceLogs == value)
					return;

				_AttendanceLogs = value;
				OnPropertyChanged();
			}
		}

    private RelayCommand _DownloadAttendanceLogsCommand;
    public RelayCommand DownloadAttendanceLogsCommand
    {
      get
      {
        return _DownloadAttendanceLogsCommand
          ?? (_DownloadAttendanceLogsCommand = new RelayCommand(async () =>
          {
            _DialogService.ShowBusy("Downloading Attendance Logs");
            try
            {
              List<ZKAttendanceLog> result = await _DataService.DownloadAttendanceLogsAsync();
              // A new collection is assigned rather than filling the old one, so the view is
              // notified once through the property change.
              AttendanceLogs = new ObservableCollection<ZKAttendanceLog>(result);
              _DialogService.HideBusy();
            }
            catch (Exception ex)
            {
              _DialogService.HideBusy();
              _DialogService.ShowError("Device Error", "Unable to download attendance logs.\n" + ex.Message);
            }
          },
          () => { return true; }));
      }
    }
    
    private RelayCommand _ClearAttendanceLogsCommand;
    public RelayCommand ClearAttendanceLogsCommand
    {
      get
      {
        return _ClearAttendanceLogsCommand
          ?? (_ClearAttendanceLogsCommand = new RelayCommand(async () =>
          {
            // Declining the confirmation returns before any busy indicator or device call.
            if (!_DialogService.ShowConfirmation("Deleting Attendance Logs", "Are you sure you want to delete attendace logs? Once you delete all logs, they will not be recoverable"))
              return;

            _DialogService.ShowBusy("Deleting Attendance Logs...");
            try
            {
              await _DataService.ClearAttendanceLogsAsync();
              // The local list is emptied only after the device call succeeds, so a failed delete
              // leaves the shown logs in place.
              AttendanceLogs?.Clear();
              _DialogService.HideBusy();
            }
            catch (Exception ex)
            {
              _DialogService.HideBusy();
              // Clear failures are logged as well as shown, unlike download failures.
              _Logger.Error(ex.Message);
              _DialogService.ShowError("Device Error", "Unable to delete attendance logs.\n" + ex.Message);
            }
          },
          () => { return true; }));
      }
    }

    public AttLogsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
    {

    }

    /// <summary>
    /// Clearing in place keeps the existing collection object bound to the view; when nothing was
    /// ever downloaded there is nothing to clear.
    /// </summary>
    internal override void LoadDeviceInfo(DeviceInfoModel i)
    {
      if(AttendanceLogs != null)
        AttendanceLogs.Clear();
    }
  }
}
