/*
 * Backs the add-user form. It waits for a DeviceUsers-token message carrying the existing user
 * list, an ID digit count and an alphanumeric-ID flag, then resets the form and proposes a free
 * ID. Edits go into NewUser, whose ID is stored as text; UserIdNumeric is its numeric view and
 * routes every change through GetNextAvailableId so taken IDs are skipped. AddCommand copies the
 * entered values into a fresh model, adds it on the device through the data service, and
 * broadcasts it under the NewUserAdded token, with busy and error dialogs around the call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Galderex.Devices.ZK;
using NLog;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.ViewModel
{
  public class AddUserViewModel: ObservableRecipient
  {
    private readonly IDeviceDataService _DataService;
    private readonly ILogger _Logger;
    private readonly IDialogService _DialogService;
    private readonly INavigationService _NavigationService;
    private DeviceUserModelList _DeviceUsers;
    private bool _AlphanumerIdEnabled;

    public DeviceUserModel NewUser
    {
      get; set;
    }

    private long _MaxUserId;

    /// <summary>
    /// The getter yields null whenever the stored ID text does not parse as a long, for example an
    /// alphanumeric ID.
    /// </summary>
    public long? UserIdNumeric
    {
      get
      {
        if(long.TryParse(NewUser.ID, out long result))
          return result;
        else
          return null;

      }
      set
      {
        // The comparison is made on the text form of the ID; a null value (no numeric ID chosen)
        // clears the ID.
        if (NewUser.ID == value?.ToString()) return;
        // The old ID is passed along so GetNextAvailableId knows which way to step past taken IDs:
        // upward when the new value is at or above it, downward otherwise.
        NewUser.ID = value.HasValue ? GetNextAvailableId(NewUser.ID.AsLong(0), value.Value).ToString() : null;
        OnPropertyChanged(nameof(UserIdNumeric));
      }
    }

    public long MaxUserId
    {
      get { return _MaxUserId; }
      set {
        if (_MaxUserId == value)
          return;

        _MaxUserId = value;
        OnPropertyChanged();
      }
    }

    public string UserName
    {
      get
      {
        return NewUser.Name;
      }
      set
      {
        NewUser.Name = value;
        OnPropertyChanged(nameof(UserName));
      }
    }


    public int AccessLevel
    {
      get
      {
        return NewUser.Privilege;
      }
      set
      {
        NewUser.Privilege = value;
        OnPropertyChanged(nameof(AccessLevel));
      }
    }

    private string _Password;


    public string Password
    {
      get { return _Password; }
      set {
        if (_Password == value)
          return;

        // The equality check runs on the raw input, while the stored value is the one returned by
        // RemoveAllLetters.
        _Password = value.RemoveAllLetters();
        OnPropertyChanged();
      }
    }

    private string _CardNumber;
    public string CardNumber
    {
      get { return _CardNumber; }
      set {
        if(_CardNumber == value)
          return;

        _CardNumber = value.RemoveAllLetters();
        OnPropertyChanged();
        
      }
    }


    private RelayCommand _CancelCommand;
    public RelayCommand CancelCommand
    {
      get
      {
        return _CancelCommand ?? (_CancelCommand = new RelayCommand(() =>
        {
          _NavigationService.CloseAddNewUserForm();
        }));
      }
    }

    private RelayCommand _AddCommand;
    public RelayCommand AddCommand
    {
      get
      {
        // Each run builds a new DeviceUserModel rather than reusing NewUser; password and card
        // number are set only when non-empty, so blank fields stay unset.
        return _AddCommand ?? (_AddCommand = new RelayCommand(async () =>
        {
          _DialogService.ShowBusy("Adding users ...");
          try
          {
            // The form is closed before the device call, so when the call fails only the error
            // dialog remains.
            _NavigationService.CloseAddNewUserForm();
            DeviceUserModel newUser = new DeviceUserModel(new ZKUser()) 
            { 
              ID = NewUser.ID
            };

            newUser.DeviceUser.Name = UserName;
            newUser.DeviceUser.Privilege = new ZKPrivilege(AccessLevel);
            if (!String.IsNullOrEmpty(Password))
              newUser.Password = Password;

            if (!String.IsNullOrEmpty(CardNumber))
              newUser.CardNumber = CardNumber.AsLongNullable();
            
            await _DataService.AddDeviceUserAsync(newUser);

            // create user backup and send it off to ... the users section, cause
            // that's the one that is listening
            newUser.MakeBackup();

            Messenger.Send<DeviceUserModel, string>(newUser, DTO.Tokens.NewUserAdded);

            _DialogService.HideBusy();
          }
          catch(Exception ex)
          {
            _DialogService.HideBusy();
            _DialogService.ShowError("Adding user failed", "Error adding user. " + ex.Message);
          }
        },
        () => { return true; }));
      }
    }


    public AddUserViewModel(IDeviceDataService dataService, ILogger logger, IDialogService dialogService, INavigationService navigationService)
    {
      _DataService = dataService;
      _Logger = logger;
      _DialogService = dialogService;
      _NavigationService = navigationService;

      // When the assembly runs from a path containing "VisualStudio", sample data is filled in and
      // no message registration happens.
      if (Assembly.GetExecutingAssembly().Location.Contains("VisualStudio"))
      {
        NewUser = new DeviceUserModel(new ZKUser());
        NewUser.ID = "1";
        NewUser.Name = "John Smith";
        NewUser.DeviceUser.Privilege = new ZKPrivilege(ZKPrivilegeType.User);
      }
      else
      {
        NewUser = new DeviceUserModel(new ZKUser());
        NewUser.DeviceUser.Privilege = new ZKPrivilege(ZKPrivilegeType.User);

        Messenger.Register<AddUserViewModel, Tuple<DeviceUserModelList, long, bool>, string>(this, DTO.Tokens.DeviceUsers,
          (vm, data) =>
          {
            vm._DeviceUsers = data.Item1;
            // The digit count becomes the largest ID that fits, e.g. 5 gives 10^5 - 1 = 99999.
            vm.MaxUserId = (long)Math.Pow(10, data.Item2) - 1;
            vm._AlphanumerIdEnabled = data.Item3;
            // With alphanumeric IDs the numeric ID is cleared; otherwise the search starts at 1
            // and moves upward because the previous ID is 0.
            if (vm._AlphanumerIdEnabled)
            {
              vm.UserIdNumeric = null;
            }
            else
            {
              vm.UserIdNumeric = vm.GetNextAvailableId(0, 1);
            }

            // Every DeviceUsers message clears the rest of the form so earlier input does not
            // carry over.
            vm.UserName = "";
            vm.AccessLevel = 0;
            vm.Password = "";
            vm.CardNumber = "";
          });
      }


    }

    /// <summary>
    /// Get next avaialble id for the new user
    /// </summary>
    /// <param name="prevId">previous id user set</param>
    /// <param name="newId">new user set</param>
    /// <returns>the next available id</returns>
    private long GetNextAvailableId(long prevId, long newId)
    {
      // With no user list, the requested ID is returned unchecked. Example: prevId 3, newId 4,
      // users 4 and 5 exist, so the search steps up to 6; prevId 5, newId 4, users 4 and 3 exist,
      // so it steps down to 2.
      if (_DeviceUsers is null || _DeviceUsers.Count == 0)
        return newId;

      do
      {
        var existingUser = _DeviceUsers.FindByID(newId.ToString());
        if (existingUser is null)
          return newId;

        if (newId >= prevId)
          newId++;
        else 
          newId--;

        // Stepping down to 0 gives up and keeps the previous ID.
        if (newId == 0)
          return prevId;
      }
      while (newId != long.MaxValue);

      // Reaching long.MaxValue ends the search with 0.
      return 0;
    }
  }
}
