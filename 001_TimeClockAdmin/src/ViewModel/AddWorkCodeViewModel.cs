/*
 * Backs the add-work-code form. A WorkCodes-token message supplies the existing codes; the form
 * then clears the name and proposes the first free code counting up from 1. Changes to the code go
 * through GetNextAvailableId, which skips codes already in the list, and each edit re-evaluates
 * AddCommand, which is enabled only while a name is entered. AddCommand adds a copy of the code
 * and name on the device and broadcasts the copy under the AddNewWorkCode token.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
  public class AddWorkCodeViewModel: ObservableRecipient
  {
    private readonly IDeviceDataService _DataService;
    private readonly ILogger _Logger;
    private readonly IDialogService _DialogService;
    private readonly INavigationService _NavigationService;
    private WorkCodeModelList _WorkCodes;

    public WorkCodeModel NewWorkCode
    {
      get;
      set;
    }

    public int WorkCodeId
    {
      get
      {
        return NewWorkCode.Code;
      }
      set
      {
        if (NewWorkCode.Code == value) return;
        // A requested code that is already taken is moved to the nearest free one in the direction
        // of the change.
        NewWorkCode.Code = GetNextAvailableId(NewWorkCode.Code, value);
        OnPropertyChanged(nameof(WorkCodeId));
        // Each edit re-evaluates AddCommand's enabled state.
        AddCommand.NotifyCanExecuteChanged();
      }
    }

    public string WorkCodeName
    {
      get
      {
        return NewWorkCode.Name;
      }
      set
      {
        NewWorkCode.Name = value;
        OnPropertyChanged(nameof(WorkCodeName));
        AddCommand.NotifyCanExecuteChanged();
      }
    }

    private RelayCommand _CancelCommand;
    public RelayCommand CancelCommand
    {
      get
      {
        return _CancelCommand ?? (_CancelCommand = new RelayCommand(() =>
        {
          _NavigationService.CloseAddNewWorkCodeForm(); 
        }));
      }
    }

    private RelayCommand _AddCommand;
    public RelayCommand AddCommand
    {
      get
      {
        // The form closes before the device call, and a new WorkCodeModel carrying only Code and
        // Name is what gets added, backed up and sent.
        return _AddCommand ?? (_AddCommand = new RelayCommand(async () =>
        {
          _DialogService.ShowBusy("Adding Work Code ...");
          try
          {
            _NavigationService.CloseAddNewWorkCodeForm();
            WorkCodeModel newWorkCode = new WorkCodeModel(new ZKWorkCode())
            {
              Code = NewWorkCode.Code,
              Name = NewWorkCode.Name
            };

            await _DataService.AddWorkCodeAsync(newWorkCode);

            newWorkCode.MakeBackup();

            Messenger.Send<WorkCodeModel, string>(newWorkCode, DTO.Tokens.AddNewWorkCode);
            _DialogService.HideBusy();
          }
          catch (Exception ex)
          {
            _DialogService.HideBusy();
            _DialogService.ShowError("Adding work code failed", "Error adding work code. " + ex.Message);
          }
        },
        () => { return !string.IsNullOrWhiteSpace(WorkCodeName); }));
      }
    }
 
    public AddWorkCodeViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService)
    {
      
      _DataService = dataService;
      _Logger = logger;
      _DialogService = dialogService;
      _NavigationService = navigationService;

      // When running from a path containing "VisualStudio", sample values are shown and no message
      // registration happens.
      if(Assembly.GetExecutingAssembly().Location.Contains("VisualStudio"))
      {
        NewWorkCode = new WorkCodeModel(new ZKWorkCode());
        NewWorkCode.Code = 1;
        NewWorkCode.Name = "Work Code A";
      }
      else
      {
        NewWorkCode = new WorkCodeModel(new ZKWorkCode());

        Messenger.Register<AddWorkCodeViewModel, WorkCodeModelList, string>(this, DTO.Tokens.WorkCodes,
          (vm, list) =>
          {
            // The list must be stored before the code is picked so the search can see the existing
            // codes.
            vm._WorkCodes = list;
            vm.WorkCodeName = "";
            vm.WorkCodeId = vm.GetNextAvailableId(0, 1);
          });
      }

    }

    /// <summary>
    /// Get next avaialble id for the work code
    /// </summary>
    /// <param name="prevCode">previous code user set</param>
    /// <param name="newCode">new user set</param>
    /// <returns>the next available code</returns>
    private int GetNextAvailableId(int prevCode, int newCode)
    {
      // With no list, the requested code is returned unchecked. Example: codes 1 and 2 exist and
      // the call is (0, 1), so the search steps up to 3. Stepping down to 0 returns the previous
      // code, and reaching int.MaxValue returns 0.
      if (_WorkCodes is null || _WorkCodes.Count == 0)
        return newCode;

      do
      {
        var existingWorkCode = _WorkCodes.FindByCode(newCode);
        if (existingWorkCode is null)
          return newCode;

        if (newCode >= prevCode)
          newCode++;
        else
          newCode--;

        if (newCode == 0)
          return prevCode;

      } while (newCode != int.MaxValue);

      return 0;
    }

  }
}
