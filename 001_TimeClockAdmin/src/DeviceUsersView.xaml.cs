/*
 * Hosts the device user grid and wires three behaviours to it. A messenger registration opens the
 * add-user dialog modally over the main window. A key filter limits a text box to eight digit
 * keys. A sort handler replaces the grid's own sorting: it reorders the bound users itself,
 * ordering user IDs as numbers or as text according to the view model's alphanumeric setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using CommunityToolkit.Mvvm.Messaging;
using Telerik.Windows.Data;
using TimeClockAdmin.Model;
using TimeClockAdmin.ViewModel;

namespace TimeClockAdmin
{
    /// <summary>
    /// Interaction logic for DeviceUsersView.xaml
    /// </summary>
    public partial class DeviceUsersView : UserControl
    {
        public DeviceUsersView()
        {
            InitializeComponent();

            // The view is the recipient and "OpenModalForm" is the channel token. The weak
            // messenger does not keep the view alive, so the registration ends when the view is
            // collected.
            WeakReferenceMessenger.Default.Register<DeviceUsersView, string, string>(this, "OpenModalForm", (duv, formName) =>
            {
                // The payload must match the token text; any other string sent on this channel
                // throws.
                if (formName == "OpenModalForm")
                {
                    AddUserView addUserView = new()
                    {
                        Owner = Application.Current.MainWindow
                    };

                    // ShowDialog blocks until the dialog closes, and the Owner setting keeps the
                    // dialog above the main window.
                    addUserView.ShowDialog();
                }
                else
                {
                    throw new Exception("Invalid name of the form");
                }
            });
        }

        /// <summary>
        /// Marks the key handled unless it is a top-row or keypad digit.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 &&
               e.Key != Key.D5 && e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9 &&
               e.Key != Key.NumPad0 && e.Key != Key.NumPad1 && e.Key != Key.NumPad2 && e.Key != Key.NumPad3 && 
               e.Key != Key.NumPad4 && e.Key != Key.NumPad5 && e.Key != Key.NumPad6 && e.Key != Key.NumPad7 && 
               e.Key != Key.NumPad8 && e.Key != Key.NumPad9)
            {
                e.Handled = true;
            }

            // This check ignores which key was pressed, so once the text holds 8 characters, even
            // digit keys are marked handled.
            if (((System.Windows.Controls.TextBox)sender).Text.Length == 8)
            {
                e.Handled = true;
            }
        }

        private void RadGridView_Sorting(object? sender, GridViewSortingEventArgs e)
        {
            // If the source is not a sequence of DeviceUserModel, the sort is cancelled and the
            // rows keep their order.
            var models = ((RadGridView)e.DataControl).ItemsSource as IEnumerable<DeviceUserModel>;
            if (models is null)
            {
                e.Cancel = true;
                return;
            }

            var duvm = DataContext as DeviceUsersViewModel;

            // Cycle is None to Ascending to Descending to None.
            if (e.OldSortingState == SortingState.Descending)
            {
                // Leaving Descending sets the header to None, but the list is still ordered
                // ascending by the same key.
                e.NewSortingState = SortingState.None;
                models = models.OrderBy(u => SortDescriptor(e, u, duvm.AlphanumericIdEnaled));
            }
            else if (e.OldSortingState == SortingState.None)
            {
                e.NewSortingState = SortingState.Ascending;
                models = models.OrderBy(u => SortDescriptor(e, u, duvm.AlphanumericIdEnaled));
            }
            else // SortingState.Ascending
            {
                e.NewSortingState = SortingState.Descending;
                // From Ascending, the same key is reversed, so numeric IDs 10, 9, 2 come out in
                // that order.
                models = models.OrderByDescending(u => SortDescriptor(e, u, duvm.AlphanumericIdEnaled));
            }

            ((RadGridView)e.DataControl).ItemsSource = models.ToList();
            // Cancelling stops the grid from applying its own sort over the list assigned just
            // above.
            e.Cancel = true;
        }

        /// <summary>
        /// Gives the key for one row: UserId sorts as a number when alphanumeric IDs are off,
        /// otherwise as text; other columns use their bound property value.
        /// </summary>
        private object SortDescriptor(GridViewSortingEventArgs e, DeviceUserModel u, bool alphaNum)
        {
            // Only the column named UserId gets special keys; every other column goes through
            // reflection below.
            if (e.Column.Name == "UserId")
            {
                // As in the download, an ID that fails to parse sorts as 1, so every key is a
                // number and the keys compare.
                if (!alphaNum)
                {
                    // With alphanumeric IDs off, IDs "10" and "9" become keys 10 and 9, so 9 sorts
                    // first.
                    return long.TryParse(u.ID, out long result) ? result : 1L;
                }

                // As text, "10" sorts before "9", because characters are compared left to right.
                return u.ID;
            }

            // Reads the property named by the column's data member and sorts on its value. Values
            // are compared with the default comparer, so null values come first in ascending
            // order.
            return u.GetType().GetProperty((e.Column as GridViewDataColumn).GetDataMemberName()).GetValue(u, null);
        }
    }
}
