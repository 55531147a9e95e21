/*
 * Downloads the card formats a device reports and exposes them as a selectable list.
 * LoadDeviceInfo sets IsLoaded at once and re-queries the download command and the base class's
 * RebootCommand. The download command, gated on IsLoaded, fills CardFormats and selects the first
 * entry.
 */
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK.CardFormat;
using NLog;
using System;
using System.Collections.ObjectModel;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModels
{
    public class DeviceCardFormatsViewModel : TimeClockAdminViewModelBase
    {
        /// <summary>
        /// False after each LoadDeviceInfo, and set to true only after a download succeeds.
        /// </summary>
        private bool _CardFormatsDownloaded;
        private ObservableCollection<ZKCardFormat> _CardFormats;
        private ZKCardFormat _SelectedCardFormat;
        private RelayCommand? _DownloadCardFormats;

        public DeviceCardFormatsViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
        {
        }

        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            // No device read happens here, so IsLoaded is set straight away and the download
            // command becomes available.
            IsLoaded = true;
            _CardFormatsDownloaded = false;
            DownloadCardFormats.NotifyCanExecuteChanged();
            RebootCommand.NotifyCanExecuteChanged();
        }

        public ObservableCollection<ZKCardFormat> CardFormats
        {
            get => _CardFormats;

            set
            {
                if (_CardFormats == value) return;
                _CardFormats = value;
                OnPropertyChanged(nameof(CardFormats));
            }
        }

        public ZKCardFormat SelectedCardFormat
        {
            get => _SelectedCardFormat;

            set
            {
                if (_SelectedCardFormat == value) return;
                _SelectedCardFormat = value;
                OnPropertyChanged(nameof(SelectedCardFormat));
            }
        }
        public RelayCommand DownloadCardFormats
        {
            get => _DownloadCardFormats ??= new RelayCommand(async () =>
            {
                _DialogService.ShowBusy("Downloading Card Formats ...");

                try
                {
                    // The result is assigned before it is checked, so a null or empty result
                    // clears the list while leaving SelectedCardFormat as it was.
                    CardFormats = await _DataService.GetCardFormats();
                    if (CardFormats != null && CardFormats.Count > 0)
                    {
                        SelectedCardFormat= CardFormats[0];
                    }
                    _DialogService.HideBusy();
                    // Set only on success, after the busy indicator is hidden.
                    _CardFormatsDownloaded= true;
                }
                catch (Exception ex)
                {
                    _DialogService.HideBusy();
                    _DialogService.ShowError("Device Error", "Unable to download card formats from device. " + ex.Message);
                }
            }, () => IsLoaded);
        }
    }
}
