/*
 * Lets the user read and change a device's clock, date format and 24-hour time setting through a
 * bound view. PullDeviceDateAndTimeCommand fetches everything into one shared _DateTimeInfo object
 * and records the original values. The DeviceDateAndTime, DateFormat and TimeFormat24Hours
 * properties read and write straight through that object and re-query the Set commands, whose
 * CanExecute compares current values with those originals. Outside design mode a one-second
 * DispatcherTimer keeps CurrentDateTime ticking with the local clock. Until a pull succeeds,
 * _DateTimeInfo is null, so the device properties return null, their setters do nothing and all
 * four Set commands stay disabled.
 */
using CommunityToolkit.Mvvm.Input;
using NLog;
using System.Windows.Threading;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
    public class DateTimeViewModel : TimeClockAdminViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Created and started only outside design mode, so it stays null in the designer; each
        /// tick refreshes CurrentDateTime.
        /// </summary>
        private DispatcherTimer _DateTimeTimer;
        /// <summary>
        /// Holds the last result of GetDateAndTimeInfoAsync and is the backing store for the
        /// device-side bound properties; each pull replaces the whole object rather than merging
        /// into it.
        /// </summary>
        private DeviceDateTimeModel _DateTimeInfo;
        #endregion

        #region Constructors

        public DateTimeViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService) : base(dataService, logger, dialogService)
        {
            // The date format choices are read from the data service once, here; the private
            // setter is not called anywhere else in this class.
            DateFormatList = _DataService.DateFormatList;
            if (IsInDesignMode)
            {
                // In design mode _DateTimeInfo is still null, so the setter returns at once and
                // the property keeps reading as null.
                DeviceDateAndTime = DateTime.MinValue;
            }
            else
            {
                CurrentDateTime = DateTime.Now;
                _DateTimeTimer = new DispatcherTimer();
                _DateTimeTimer.Tick += new EventHandler(_DateTimeTimer_Tick);
                // TimeSpan(0, 0, 1) is one second, so the displayed local time updates once a
                // second.
                _DateTimeTimer.Interval = new TimeSpan(0, 0, 1);
                _DateTimeTimer.Start();
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// The argument is not read. The method marks the view model loaded, resets the local clock
        /// and re-queries the date/time and reboot commands so their enabled state reflects the
        /// newly loaded device.
        /// </summary>
        internal override void LoadDeviceInfo(DeviceInfoModel i)
        {
            IsLoaded = true;
            CurrentDateTime = DateTime.Now;
            SetDeviceDateAndTimeCommand.NotifyCanExecuteChanged();
            SetCurrentDeviceDateAndTimeCommand.NotifyCanExecuteChanged();
            RebootCommand.NotifyCanExecuteChanged();
        }
        #endregion

        #region Bindable Properties & Commands

        #region DateFormatList
        private List<Galderex.Devices.ZK.ZKDateFormat> _DateFormatList;
        public List<Galderex.Devices.ZK.ZKDateFormat> DateFormatList
        {
            get { return _DateFormatList; }
            private set { SetProperty(ref _DateFormatList, value, nameof(DateFormatList)); }
        }
        #endregion

        #region DeviceDateAndTime
        /// <summary>
        /// Reads and writes go straight to _DateTimeInfo, so setting this property changes the
        /// pulled data itself; each change also re-queries SetCurrentDeviceDateAndTimeCommand.
        /// </summary>
        public DateTime? DeviceDateAndTime
        {
            get { return _DateTimeInfo?.DateAndTime; }

            set
            {
                if (_DateTimeInfo == null) { return; }
                if (_DateTimeInfo.DateAndTime == value) { return; }

                _DateTimeInfo.DateAndTime = value.Value;
                OnPropertyChanged(nameof(DeviceDateAndTime));
                SetCurrentDeviceDateAndTimeCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// Device time as of the last pull, which SetCurrentDeviceDateAndTimeCommand compares
        /// against. Only a pull sets it; a successful set does not.
        /// </summary>
        private DateTime? _DeviceDateAndTimeOriginal = null;
        #endregion

        #region DateFormat
        /// <summary>
        /// Uses the same pass-through pattern; each change re-queries SetDeviceDateFormatCommand,
        /// which compares the value against _DateFormatOriginal.
        /// </summary>
        public Galderex.Devices.ZK.ZKDateFormat? DateFormat
        {
            get { return _DateTimeInfo?.DateFormat; }

            set
            {
                if (_DateTimeInfo == null) { return; }
                if (_DateTimeInfo.DateFormat == value) { return; }

                _DateTimeInfo.DateFormat = value;
                OnPropertyChanged(nameof(DateFormat));
                SetDeviceDateFormatCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Date format last known on the device. A pull sets it, and so does a successful upload,
        /// so the Set button disables once the device matches the selection.
        /// </summary>
        private Galderex.Devices.ZK.ZKDateFormat? _DateFormatOriginal = null;
        #endregion

        #region TimeFormat24Hours
        private bool? _TimeFormat24HoursBeforeUpdate = null;
        /// <summary>
        /// Besides its own change, each change raises RebootRequired so that bindings on it
        /// refresh, and re-queries SetDeviceTimeFormatCommand.
        /// </summary>
        public bool? TimeFormat24Hours
        {
            get { return _DateTimeInfo?.TimeFormat24; }

            set
            {
                if (_DateTimeInfo == null) { return; }
                if (_DateTimeInfo.TimeFormat24 == value) { return; }

                _DateTimeInfo.TimeFormat24 = value.Value;
                OnPropertyChanged(nameof(TimeFormat24Hours));
                OnPropertyChanged(nameof(RebootRequired));
                SetDeviceTimeFormatCommand.NotifyCanExecuteChanged();
            }
        }
        /// <summary>
        /// 24-hour setting last known on the device. A pull updates it, as does a successful
        /// Set24HrFormat, and the time format command's CanExecute compares against it.
        /// </summary>
        private bool? _TimeFormat24HoursOriginal = null;
        #endregion

        #region CurrentDateTime
        private DateTime _CurrentDateTime;
        public DateTime CurrentDateTime
        {
            get { return _CurrentDateTime; }
            set
            {
                // CurrentDateTimeString is derived from this value, so its change has to be raised
                // here or the displayed text would stay stale.
                SetProperty(ref _CurrentDateTime, value, nameof(CurrentDateTime));
                OnPropertyChanged(nameof(CurrentDateTimeString));
            }
        }
        #endregion

        #region CurrentDateTimeString
        public string CurrentDateTimeString
        {
            // Gives 12-hour text with an AM/PM marker, so a time of 14:05:09 shows as 02:05:09 PM;
            // the month name and marker follow the current culture.
            get { return CurrentDateTime.ToString("MMM dd, yyyy hh:mm:ss tt"); }
        }

        #endregion

        #region IsDateTimeLoaded
        public bool IsDateTimeLoaded
        {
            // True only after a pull whose result reports that the date and time were retrieved;
            // the two format flags below follow the same pattern.
            get { return !(_DateTimeInfo is null) && _DateTimeInfo.DateAndTimeRetrieved; }
        }
        #endregion

        #region IsTimeFormatLoaded
        public bool IsTimeFormatLoaded
        {
            get { return !(_DateTimeInfo is null) && _DateTimeInfo.TimeFormatRetrieved; }
        }
        #endregion

        #region IsDateFormatLoaded
        public bool IsDateFormatLoaded
        {
            get { return !(_DateTimeInfo is null) && _DateTimeInfo.DateFormatRetrieved; }
        }
        #endregion

        #region PullDeviceDateAndTimeCommand
        private RelayCommand _PullDeviceDateAndTimeCommand;
        public RelayCommand PullDeviceDateAndTimeCommand
        {
            get
            {
                if (_PullDeviceDateAndTimeCommand == null)
                {
                    // Shows the busy indicator, fetches all settings in one call, snapshots the
                    // originals, then raises every dependent property.
                    _PullDeviceDateAndTimeCommand = new RelayCommand(
                        async () =>
                        {
                            _DialogService.ShowBusy();
                            try
                            {
                                // Replaces the shared object. The bound properties read from it,
                                // so the notifications that follow are what refresh the view.
                                _DateTimeInfo = await _DataService.GetDateAndTimeInfoAsync();
                                _DeviceDateAndTimeOriginal = _DateTimeInfo.DateAndTime;
                                _DateFormatOriginal = _DateTimeInfo.DateFormat;
                                // The before-update and original 24-hour fields both start from
                                // the same pulled value.
                                _TimeFormat24HoursBeforeUpdate = _DateTimeInfo.TimeFormat24;
                                _TimeFormat24HoursOriginal = _DateTimeInfo.TimeFormat24;
                                CurrentDateTime = DateTime.Now;
                                OnPropertyChanged(nameof(DeviceDateAndTime));
                                OnPropertyChanged(nameof(DateFormat));
                                OnPropertyChanged(nameof(TimeFormat24Hours));
                                OnPropertyChanged(nameof(IsDateTimeLoaded));
                                OnPropertyChanged(nameof(IsTimeFormatLoaded));
                                OnPropertyChanged(nameof(IsDateFormatLoaded));

                                // Re-queries the two date/time commands, since IsDateTimeLoaded
                                // may have just changed.
                                SetDeviceDateAndTimeCommand.NotifyCanExecuteChanged();
                                SetCurrentDeviceDateAndTimeCommand.NotifyCanExecuteChanged();
                                // Busy is hidden before any partial-error dialog. A fetch can
                                // succeed yet return Errors text; that text is reported while the
                                // pulled values are kept.
                                _DialogService.HideBusy();

                                if (!string.IsNullOrWhiteSpace(_DateTimeInfo.Errors))
                                {
                                    _DialogService.ShowError("Operation Failed", "Some error occurred while retrieving device settings:\n" + _DateTimeInfo.Errors);
                                }
                            }
                            catch (Exception ex)
                            {
                                // If GetDateAndTimeInfoAsync itself throws, _DateTimeInfo and the
                                // originals keep their previous values.
                                _DialogService.HideBusy();
                                _DialogService.ShowError("Operation Failed", "Unable to download date/time settings from device.  " + ex.Message);
                            }
                        });
                }
                return _PullDeviceDateAndTimeCommand;
            }
        }
        #endregion

        #region SetCurrentDeviceDateAndTimeCommand
        private RelayCommand _SetCurrentDeviceDateAndTimeCommand;
        public RelayCommand SetCurrentDeviceDateAndTimeCommand
        {
            get
            {
                if (_SetCurrentDeviceDateAndTimeCommand == null)
                {
                    // Sends the local clock value to the device through the shared helper.
                    _SetCurrentDeviceDateAndTimeCommand = new RelayCommand(() =>
                    {
                        SetDateAndTimeAsync(CurrentDateTime);
                    },
                    () =>
                    {
                        // Compares the local clock with the device time from the last pull, lifted
                        // to DateTime?. It is re-queried only when notified, not on each timer
                        // tick.
                        return IsDateTimeLoaded && (CurrentDateTime != _DeviceDateAndTimeOriginal);
                    });
                }
                return _SetCurrentDeviceDateAndTimeCommand;
            }
        }
        #endregion

        #region SetDeviceDateAndTimeCommand
        private RelayCommand _SetDeviceDateAndTimeCommand;
        public RelayCommand SetDeviceDateAndTimeCommand
        {
            get
            {
                if (_SetDeviceDateAndTimeCommand == null)
                {
                    _SetDeviceDateAndTimeCommand = new RelayCommand(
                        () =>
                        {
                            // Sends whatever DeviceDateAndTime currently holds, which may be a
                            // value the user edited in the view.
                            SetDateAndTimeAsync(DeviceDateAndTime);
                        },
                        // CanExecute
                        () =>
                        {
                            // Requires only that date/time be loaded; unlike the current-time
                            // command, it does not compare against the original.
                            return IsDateTimeLoaded;
                        });
                }
                return _SetDeviceDateAndTimeCommand;
            }
        }


        /// <summary>
        /// Used by both set commands. A null value is turned into an exception so that it reaches
        /// the same error dialog as a device failure.
        /// </summary>
        private async void SetDateAndTimeAsync(DateTime? dateTime)
        {
            _DialogService.ShowBusy();
            try
            {
                if (dateTime == null)
                {
                    throw new Exception("DeviceDateAndTime should not be null");
                }
                // Rebuilds the value from its parts, dropping fractions of a second, so
                // 10:15:30.750 becomes 10:15:30; the resulting Kind is Unspecified.
                var dt = new DateTime(dateTime.Value.Year, dateTime.Value.Month, dateTime.Value.Day, dateTime.Value.Hour, dateTime.Value.Minute, dateTime.Value.Second);
                var verifiedDateTime = await _DataService.SetDateAndTimeAsync(dt);
                // Assigning the verified time through the property updates _DateTimeInfo and
                // re-queries the current-time command.
                DeviceDateAndTime = verifiedDateTime;
                _DialogService.HideBusy();
            }
            catch (Exception ex)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Operation Failed", "Unable to upload new Date and Time to the Device. " + ex.Message);
            }
        }

        #endregion

        #region GetDeviceDateAndTimeCommand
        private RelayCommand _GetDeviceDateAndTimeCommand;
        public RelayCommand GetDeviceDateAndTimeCommand
        {
            // Created on first access and cached, like the other commands.
            get { return _GetDeviceDateAndTimeCommand ?? (_GetDeviceDateAndTimeCommand = new RelayCommand(async () => await OnGetDeviceDateAndTimeAsync())); }
        }

        /// <summary>
        /// Fetches only the device time, without the formats. Assigning the result does nothing if
        /// no full pull has created _DateTimeInfo yet.
        /// </summary>
        private async Task OnGetDeviceDateAndTimeAsync()
        {
            _DialogService.ShowBusy();
            try
            {
                var dt = await _DataService.GetDateAndTimeAsync();
                DeviceDateAndTime = dt;
                _DialogService.HideBusy();
            }
            catch (Exception ex)
            {
                _DialogService.HideBusy();
                _DialogService.ShowError("Connection Error", "Unable to retrieve date and time from the device. " + ex.Message);
            }
        }
        #endregion

        #region SetDeviceDateFormatCommand
        private RelayCommand _SetDeviceDateFormatCommand;
        public RelayCommand SetDeviceDateFormatCommand
        {
            get
            {
                if (_SetDeviceDateFormatCommand is null)
                {
                    // Uploads the selected format, then records it as the original so that
                    // CanExecute turns false.
                    _SetDeviceDateFormatCommand = new RelayCommand(async () =>
                    {
                        _DialogService.ShowBusy();
                        try
                        {
                            if (DateFormat is null)
                            {
                                throw new Exception("DateFormat cannot be null");
                            }
                            await _DataService.SetDateFormat(DateFormat);
                            // Reached only when the upload completes without throwing; on failure
                            // the original is kept and the button stays enabled.
                            _DateFormatOriginal = DateFormat;
                        }
                        catch (Exception ex)
                        {
                            _DialogService.ShowError("Operation Failed", "Unable to upload new date format to Device.  " + ex.Message);
                        }
                        finally
                        {
                            _DialogService.HideBusy();
                            // Re-evaluated in finally so the button state is right on both success
                            // and failure. The DateFormat setter re-queries it on each change.
                            SetDeviceDateFormatCommand.NotifyCanExecuteChanged();
                        }
                    },
                    // Can Execute
                    () =>
                    {
                        // Enabled only when a format is selected, the pulled data says the format
                        // was retrieved, and the selection differs from the last known device
                        // format.
                        return !(DateFormat is null) && !(_DateTimeInfo is null) && _DateTimeInfo.DateFormatRetrieved && _DateFormatOriginal != DateFormat;
                    });
                }
                return _SetDeviceDateFormatCommand;
            }
        }
        #endregion

        #region SetDeviceTimeFormatCommand
        private RelayCommand _SetDeviceTimeFormatCommand;
        public RelayCommand SetDeviceTimeFormatCommand
        {
            get
            {
                if (_SetDeviceTimeFormatCommand == null)
                {
                    _SetDeviceTimeFormatCommand = new RelayCommand(async () =>
                    {
                        _DialogService.ShowBusy();
                        try
                        {
                            if (TimeFormat24Hours is null)
                            {
                                throw new Exception("TimeFormat24Hours cannot be null");
                            }
                            // After a successful upload the new value becomes the original, so
                            // CanExecute turns false.
                            await _DataService.Set24HrFormat(TimeFormat24Hours.Value);
                            _TimeFormat24HoursOriginal = TimeFormat24Hours;
                            SetDeviceTimeFormatCommand.NotifyCanExecuteChanged();
                        }
                        catch (Exception ex)
                        {
                            _DialogService.ShowError("Operation Failed", "Unable to download Device Date and Time Settings.  " + ex.Message);
                        }
                        finally
                        {
                            _DialogService.HideBusy();
                            SetDeviceTimeFormatCommand.NotifyCanExecuteChanged();
                        }
                    },
                    // Can Execute
                    () =>
                    {
                        // Follows the same rule as the date format: the setting was retrieved, the
                        // value is non-null, and it differs from the last known device value.
                        return (_DateTimeInfo != null && _DateTimeInfo.TimeFormatRetrieved && TimeFormat24Hours != null && TimeFormat24Hours != _TimeFormat24HoursOriginal);
                    });
                }
                return _SetDeviceTimeFormatCommand;
            }
        }
        #endregion

        #endregion

        #region Event Handlers
        /// <summary>
        /// Runs on the dispatcher's thread once a second; the setter raises both CurrentDateTime
        /// and CurrentDateTimeString.
        /// </summary>
        private void _DateTimeTimer_Tick(object? sender, EventArgs e)
        {
            CurrentDateTime = DateTime.Now;
        }
        #endregion
    }
}
