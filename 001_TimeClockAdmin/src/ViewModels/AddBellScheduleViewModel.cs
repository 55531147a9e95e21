/*
 * Backs the form that builds one new bell schedule and sends it to the device. The constructor
 * creates an empty BellSchedule and registers for the existing schedule list under the
 * BellSchedule token. When the list arrives, the new schedule is numbered one past the highest
 * existing Index. Every bound property reads and writes NewBellSchedule directly, with no copy.
 * AddCommand closes the form, awaits AddBellScheduleAsync, broadcasts the schedule under
 * NewBellScheduleAdded and unregisters this instance. CancelCommand only closes the form.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModels
{
    public class AddBellScheduleViewModel : ObservableRecipient
    {
        private readonly IDeviceDataService _DataService;
        private readonly ILogger _Logger;
        private readonly IDialogService _DialogService;
        private readonly INavigationService _NavigationService;

        /// <summary>
        /// Set only by the message handler, and used here only to derive the new Index.
        /// </summary>
        private ObservableCollection<BellSchedule> _BellSchedules;

        private RelayCommand? _PlaySoundCommand;
        private RelayCommand? _CancelCommand;
        private RelayCommand? _AddCommand;

        /// <summary>
        /// The same instance is bound to the form, passed to AddBellScheduleAsync and broadcast
        /// afterwards.
        /// </summary>
        public BellSchedule NewBellSchedule { get; set; }

        public AddBellScheduleViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService)
        {
            _DataService = dataService;
            _Logger = logger;
            _DialogService = dialogService;
            _NavigationService = navigationService;

            NewBellSchedule = new BellSchedule();

            // Each message replaces the stored list and recomputes the Index, so the last list
            // received before Add decides the number.
            Messenger.Register<AddBellScheduleViewModel, ObservableCollection<BellSchedule>, string>(this, DTO.Tokens.BellSchedule, (vm, data) =>
            {
                vm._BellSchedules = data;
                // An empty list starts numbering at 1.
                if(vm._BellSchedules.Count == 0)
                {
                    vm.NewBellSchedule.Index = 1;
                }
                else
                {
                    // Gaps are not reused: existing indices 1, 2 and 5 give the new schedule 6.
                    vm.NewBellSchedule.Index = vm._BellSchedules.Max(b => b.Index) + 1;
                }
            });
        }

        /// <summary>
        /// These wrapper properties have no fields of their own. Each one raises a change only for
        /// its own name after writing through to NewBellSchedule.
        /// </summary>
        public DateTime Time
        {
            get => NewBellSchedule.Time;
            set
            {
                if (NewBellSchedule.Time == value) return;
                NewBellSchedule.Time = value;
                OnPropertyChanged(nameof(Time));
            }
        }

        public int InternalRingToneNum
        {
            get => NewBellSchedule.InternalRingToneNum;
            set
            {
                if (NewBellSchedule.InternalRingToneNum == value) return;
                NewBellSchedule.InternalRingToneNum = value;
                OnPropertyChanged(nameof(InternalRingToneNum));
            }
        }

        public BellType Type
        {
            get => NewBellSchedule.Type;
            set
            {
                if (NewBellSchedule.Type == value) return;
                NewBellSchedule.Type = value;
                OnPropertyChanged(nameof(Type));
                // Both enabled flags are derived from Type, so their bindings must refresh
                // whenever Type changes.
                OnPropertyChanged(nameof(IsInternalBellEnabled));
                OnPropertyChanged(nameof(IsExternalBellEnabled));
            }
        }

        /// <summary>
        /// InternalAndExternal enables both the internal and the external controls.
        /// </summary>
        public bool IsInternalBellEnabled => Type == BellType.Internal || Type == BellType.InternalAndExternal;

        public bool IsExternalBellEnabled => Type == BellType.External || Type == BellType.InternalAndExternal;

        public int InternalBellDelay
        {
            get => NewBellSchedule.InternalBellDelay;
            set
            {
                if (NewBellSchedule.InternalBellDelay == value) return;
                NewBellSchedule.InternalBellDelay = value;
                OnPropertyChanged(nameof(InternalBellDelay));
            }
        }

        public int ExternalBellDelay
        {
            get => NewBellSchedule.ExternalBellDelay;
            set
            {
                if (NewBellSchedule.ExternalBellDelay == value) return;
                NewBellSchedule.ExternalBellDelay = value;
                OnPropertyChanged(nameof(ExternalBellDelay));
            }
        }

        /// <summary>
        /// The seven day flags follow the same write-through pattern, one per weekday.
        /// </summary>
        public bool Sunday
        {
            get => NewBellSchedule.Sunday;
            set
            {
                if (NewBellSchedule.Sunday == value) return;
                NewBellSchedule.Sunday = value;
                OnPropertyChanged(nameof(Sunday));
            }
        }

        public bool Monday
        {
            get => NewBellSchedule.Monday;
            set
            {
                if (NewBellSchedule.Monday == value) return;
                NewBellSchedule.Monday = value;
                OnPropertyChanged(nameof(Monday));
            }
        }

        public bool Tuesday
        {
            get => NewBellSchedule.Tuesday;
            set
            {
                if (NewBellSchedule.Tuesday == value) return;
                NewBellSchedule.Tuesday = value;
                OnPropertyChanged(nameof(Tuesday));
            }
        }

        public bool Wednesday
        {
            get => NewBellSchedule.Wednesday;
            set
            {
                if (NewBellSchedule.Wednesday == value) return;
                NewBellSchedule.Wednesday = value;
                OnPropertyChanged(nameof(Wednesday));
            }
        }

        public bool Thursday
        {
            get => NewBellSchedule.Thursday;
            set
            {
                if (NewBellSchedule.Thursday == value) return;
                NewBellSchedule.Thursday = value;
                OnPropertyChanged(nameof(Thursday));
            }
        }

        public bool Friday
        {
            get => NewBellSchedule.Friday;
            set
            {
                if (NewBellSchedule.Friday == value) return;
                NewBellSchedule.Friday = value;
                OnPropertyChanged(nameof(Friday));
            }
        }

        public bool Saturday
        {
            get => NewBellSchedule.Saturday;
            set
            {
                if (NewBellSchedule.Saturday == value) return;
                NewBellSchedule.Saturday = value;
                OnPropertyChanged(nameof(Saturday));
            }
        }

        public RelayCommand PlaySoundCommand
        {
            get => _PlaySoundCommand ??= new RelayCommand(() =>
            {
                // bell01 is the default, so tone 1 and any number outside 2 to 10 (0, 11 or a
                // negative value) all play it.
                Stream soundFileResource = Properties.Resources.bell01;
                switch(InternalRingToneNum)
                {
                    case 2: soundFileResource = Properties.Resources.bell02; break;
                    case 3: soundFileResource = Properties.Resources.bell03; break;
                    case 4: soundFileResource = Properties.Resources.bell04; break;
                    case 5: soundFileResource = Properties.Resources.bell05; break;
                    case 6: soundFileResource = Properties.Resources.bell06; break;
                    case 7: soundFileResource = Properties.Resources.bell07; break;
                    case 8: soundFileResource = Properties.Resources.bell08; break;
                    case 9: soundFileResource = Properties.Resources.bell09; break;
                    case 10: soundFileResource = Properties.Resources.bell10; break;
                }

                // SoundPlayer.Play plays on another thread, so the command returns while the tone
                // is still sounding.
                System.Media.SoundPlayer player = new System.Media.SoundPlayer(soundFileResource);
                player.Play();
            }, () => true);
        }

        public RelayCommand CancelCommand
        {
            get => _CancelCommand ??= new RelayCommand(() =>
            {
                // Closes the form without sending anything and without unregistering from the
                // messenger.
                _NavigationService.CloseAddNewBellScheduleForm();
            });
        }

        public RelayCommand AddCommand
        {
            get => _AddCommand ??= new RelayCommand(async () =>
            {
                _DialogService.ShowBusy("Adding bell ...");

                try
                {
                    // The form is closed before the device call. If the call fails, the error
                    // dialog appears with the form already closed and nothing is broadcast.
                    _NavigationService.CloseAddNewBellScheduleForm();
                    await _DataService.AddBellScheduleAsync(NewBellSchedule);
                    // Broadcast only after AddBellScheduleAsync completes without an exception.
                    Messenger.Send(NewBellSchedule, DTO.Tokens.NewBellScheduleAdded);
                    // The added bell is now in the list, so this form must not renumber it when
                    // the next form is sent the list.
                    Messenger.UnregisterAll(this);
                    _DialogService.HideBusy();
                }
                catch (Exception ex)
                {
                    // The busy indicator is removed before the error dialog is shown.
                    _DialogService.HideBusy();
                    _DialogService.ShowError("Adding bell schedule failed", "Error adding bell. " + ex.Message);
                }

            }, () => true);
        }
    }
}
