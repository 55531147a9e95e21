/*
 * Shows device admin logs using the data, logger and dialog services inherited from
 * TimeClockAdminViewModelBase. Downloading replaces the whole collection with the device result.
 * Clearing asks for confirmation, deletes the logs on the device, then empties the local list.
 * Each call to LoadDeviceInfo empties the displayed logs and ignores its argument.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
  public class AdminLogsViewModel: TimeClockAdminViewModelBase
	{
    private ObservableCollection<ZKAdminLog> _AdminLogs;
		public ObservableCollection<ZKAdminLog> AdminLogs
		{
			get { return _AdminLogs; }
			set
			{
				if (_AdminLogs == value)
					return;

				_AdminLogs = value;
				OnPropertyChanged();
			}
		}


    private RelayCommand _DownloadAdminLogsCommand;
    public RelayCommand DownloadAdminLogsCommand
    {
      get
      {
        return _DownloadAdminLogsCommand
          ?? (_DownloadAdminLogsCommand = new RelayCommand(async () =>
          {
            _DialogService.ShowBusy("Downloading Admin Logs");
            try
            {
              var result = await _DataService.DownloadSuperLogsAsync();
              // Assigning a new collection raises one property change for the whole download
              // instead of one per entry.
              AdminLogs = new ObservableCollection<ZKAdminLog>(result);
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

    private RelayCommand _ClearAdminLogsCommand;
    public RelayCommand ClearAdminLogsCommand
    {
      get
      {
        return _ClearAdminLogsCommand
          ?? (_ClearAdminLogsCommand = new RelayCommand(async () =>
          {
            // When the user declines, nothing is sent to the device and no busy indicator is
            // shown.
            if (!_DialogService.ShowConfirmation("Deleting Logs", "Are you sure you want to delete logs?"))
              return;

            _DialogService.ShowBusy("Deleting Logs...");
            try
            {
              await _DataService.ClearSuperLogsAsync();
              // AdminLogs is null until the first download, so the null check skips clearing when
              // nothing was loaded.
              AdminLogs?.Clear();
              _DialogService.HideBusy();
            }
            catch (Exception ex)
            {
              _DialogService.HideBusy();
              // Only clear failures are logged; download failures are only shown to the user.
              _Logger.Error(ex.Message);
              _DialogService.ShowError("Device Error", "Unable to delete admin logs.\n" + ex.Message);
            }
          },
          () => { return true; }));
      }
    }

    public AdminLogsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
    {

    }

    internal override void LoadDeviceInfo(DeviceInfoModel i)
    {

      if(AdminLogs != null)
        AdminLogs.Clear();
    }
  }
}
