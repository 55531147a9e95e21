/*
 * Manages three modal dialog windows (add user, add work code, add bell schedule) by keeping at
 * most one instance of each in a field. Each window follows the same required call order: Initiate
 * creates it and centers it over the main window, Open shows it modally, and Close closes it and
 * clears the field. Calling them out of order throws, for example Initiate twice or Open before
 * Initiate. Because Close resets the field to null, Initiate can run again afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows;
using TimeClockAdmin.Views;

namespace TimeClockAdmin.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// A non-null field means the window has been initiated and not yet closed through this
        /// service.
        /// </summary>
        private AddUserView _AddUserForm;
        private AddWorkCodeView _AddWorkCodeForm;
        private AddBellSchedule _AddBellSchedule;

        public void InitiateAddNewUserForm ()
        {
            if (_AddUserForm != null) throw new Exception("AddNewUser form is already open.");

            _AddUserForm = new AddUserView();
            // Owning the window by the main window keeps it above that window, and CenterOwner
            // positions it over the main window.
            _AddUserForm.Owner = Application.Current.MainWindow;
            _AddUserForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public void OpenAddNewUserForm()
        {
            if (_AddUserForm == null) throw new Exception("AddNewUser form is not initialized.");
            // ShowDialog blocks until the window closes, so code after OpenAddNewUserForm runs
            // only after the dialog ends.
            _AddUserForm.ShowDialog();
        }

        public void CloseAddNewUserForm()
        {
            if (_AddUserForm == null) throw new Exception("AddNewUser form is not initialized.");
            _AddUserForm.Close();
            // Clearing the field is what lets InitiateAddNewUserForm succeed again.
            _AddUserForm = null;
        }

        public void InitiateAddNewWorkCodeForm()
        {
            if (_AddWorkCodeForm != null) throw new Exception("AddNewWorkCode form is already open.");

            _AddWorkCodeForm = new AddWorkCodeView();
            _AddWorkCodeForm.Owner = Application.Current.MainWindow;
            _AddWorkCodeForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public void OpenAddNewWorkCodeForm()
        {
            if (_AddWorkCodeForm == null) throw new Exception("AddNewWorkCode form is not initialized.");
            _AddWorkCodeForm.ShowDialog();
        }

        public void CloseAddNewWorkCodeForm()
        {
            if (_AddWorkCodeForm == null) throw new Exception("AddNewWorkCode form is not initialized.");
            _AddWorkCodeForm.Close();
            // Same close-and-clear step as the user form, which frees the slot for the next
            // InitiateAddNewWorkCodeForm.
            _AddWorkCodeForm = null;
        }

        public void InitiateAddNewBellScheduleForm()
        {
            if (_AddBellSchedule != null) throw new Exception("AddBellSchedule form is already open.");

            _AddBellSchedule = new AddBellSchedule();
            _AddBellSchedule.Owner = Application.Current.MainWindow;
            _AddBellSchedule.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public void OpenAddNewBellScheduleForm()
        {
            if (_AddBellSchedule == null) throw new Exception("AddBellSchedule form is not initialized.");
            _AddBellSchedule.ShowDialog();
        }

        public void CloseAddNewBellScheduleForm()
        {
            if (_AddBellSchedule == null) throw new Exception("AddBellSchedule form is not initialized.");
            _AddBellSchedule.Close();
            // Same close-and-clear step, which frees the slot for the next
            // InitiateAddNewBellScheduleForm.
            _AddBellSchedule = null;
        }
    }
}
