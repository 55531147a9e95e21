/*
 * Shared base for the admin view models. It holds the data, logging and dialog services, tracks
 * whether data is loaded and whether a reboot is pending, and offers a reboot command. Each
 * instance subscribes to device-info update messages and passes each payload to its subclass's
 * LoadDeviceInfo. A reboot asks for confirmation, shows a busy indicator while the data service
 * reboots the device, clears the pending flag and then broadcasts a rebooted message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using TimeClockAdmin.Model;
using TimeClockAdmin.ViewModel;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using TimeClockAdmin.Services;

namespace TimeClockAdmin
{
    public abstract class TimeClockAdminViewModelBase : ObservableRecipient
    {
        #region Private readonly member variables
        internal readonly IDeviceDataService _DataService;
        internal readonly NLog.ILogger _Logger;
        internal readonly IDialogService _DialogService;
        #endregion
        #region private members

        private bool _IsLoaded;
        private bool _RebootRequired;
        private RelayCommand? _RebootCommand;
        /// <summary>
        /// Receives each DeviceInfoUpdated payload; each subclass fills its own properties from it.
        /// </summary>
        internal abstract void LoadDeviceInfo(DeviceInfoModel i);


        #endregion

        public TimeClockAdminViewModelBase(IDeviceDataService dataService,
            NLog.ILogger logger, IDialogService dialogService)
        {
            this._DataService = dataService;
            this._Logger = logger;
            this._DialogService = dialogService;

            // Registered directly, not in OnActivated, so it is live from construction. Setting
            // IsActive to false later would drop it, because the default OnDeactivated unregisters
            // every handler of this recipient.
            Messenger.Register<TimeClockAdminViewModelBase, DeviceInfoModel, string>(this,
                MessengerTokens.DeviceInfoUpdated, (vm, i) => vm.LoadDeviceInfo(i));
        }

        public bool IsLoaded
        {
            get { return _IsLoaded; }
            set
            {
                // Equal values return early, so PropertyChanged fires only on a real change;
                // IsLoaded also decides RebootCommand's CanExecute.
                if (_IsLoaded == value)
                    return;
                _IsLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }

        public bool RebootRequired
        {
            // In design mode, the getter returns true whatever the field holds.
            get { return IsInDesignMode || _RebootRequired; }
            set
            {
                if (_RebootRequired == value)
                    return;
                _RebootRequired = value;
                OnPropertyChanged(nameof(RebootRequired));
            }
        }

        public RelayCommand RebootCommand
        {
            get
            {
                // The command is created on first access and then reused.
                return _RebootCommand ??=
                    new RelayCommand(
                        async () =>
                        {
                            try
                            {
                                await RebootAsync();
                            }
                            catch (Exception ex)
                            {
                                // An exception from Reboot skips the HideBusy call inside
                                // RebootAsync, so the busy indicator is closed here.
                                _DialogService.HideBusy();
                                _DialogService.ShowError("Error", $"Error occurred while saving changes. {ex.Message}");
                            }
                        },
                        () => IsLoaded);
            }
        }

        internal async Task RebootAsync()
        {
            // Declining returns before the busy indicator appears and leaves RebootRequired
            // unchanged.
            if (!_DialogService.ShowConfirmation("Rebooting device", "Are you sure you want to reboot the device?"))
            {
                return;
            }

            _DialogService.ShowBusy("Rebooting device ...");
            // If this call throws, clearing RebootRequired and sending the rebooted message are
            // both skipped.
            await _DataService.Reboot();
            _DialogService.HideBusy();
            RebootRequired = false;
            // Sends this instance as the message, with DeviceRebooted as the token.
            Messenger.Send<object, string>(this, MessengerTokens.DeviceRebooted);

            _DialogService.ShowInfo("Reboot", "Device is rebooting.  Please wait 20-30 seconds before trying to connect to the device again.");
        }

        public bool IsInDesignMode
        {
            // Design mode is inferred from whether the executing assembly's file path contains the
            // text VisualStudio.
            get { return System.Reflection.Assembly.GetExecutingAssembly().Location.Contains("VisualStudio"); }
        }
    }
}
