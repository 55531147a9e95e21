/*
 * Implements the dialog service with Windows Forms message boxes and file and folder pickers, plus
 * a busy indicator driven by messages. ShowBusy and HideBusy do not draw anything themselves. They
 * send a Busy message through the default WeakReferenceMessenger on the Tokens.Busy channel, and
 * whichever recipient is registered for that token shows or hides the indicator. Every picker
 * returns the chosen path, or an empty string when the user cancels, so callers test for "" rather
 * than null.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows.Controls;
using System.Windows.Forms;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;

namespace TimeClockAdmin.Services
{
    public class WpfDialogService : IDialogService
    {
        /// <summary>
        /// The shorter ShowBusy overloads supply default content and a null cancel action, then
        /// forward to the three-argument form.
        /// </summary>
        public void ShowBusy()
        {
            ShowBusy("Please Wait ...");
        }

        public void ShowBusy(string content)
        {
            ShowBusy(content, null);
        }

        public void ShowBusy(string content, Action cancelAction)
        {
            // A cancelAction of null passes through as the message's CommandAction; the message
            // carries ShowBusy true.
            var busyMsg = new Busy() { Content = content, CommandAction = cancelAction, ShowBusy = true };
            WeakReferenceMessenger.Default.Send(busyMsg, Tokens.Busy);
        }

        public void HideBusy()
        {
            // The hide message sets only ShowBusy to false; Content and CommandAction keep their
            // defaults.
            var busyMsg = new Busy() { ShowBusy = false };
            WeakReferenceMessenger.Default.Send(busyMsg, Tokens.Busy);
        }

        public bool ShowConfirmation(string title, string message)
        {
            // Returns true only when Yes is pressed; No or closing the box gives false.
            return MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void ShowError(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowWarning(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowInfo(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public string ShowSaveFileDialog(FileType fileType)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            var filter = "";

            // Each filter entry is "description|pattern". The type-specific entry ends with '|' so
            // it can be joined to the All Files entry that follows.
            switch (fileType)
            {
                case FileType.log: filter = "Log Files (*.log)|*.log|"; break;
                case FileType.csv: filter = "CSV Files (*.csv)|*.csv|"; break;
                default: break;
            }

            // Example: FileType.csv gives "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*". Any other
            // type gets only the All Files entry.
            filter = filter + "All Files (*.*)|*.*";
            saveFileDialog.Filter = filter;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                return saveFileDialog.FileName;
            }
            else
            {
                // Cancel returns "" rather than null, the same as every other picker here.
                return "";
            }
        }

        public string ShowSaveFolderDialog()
        {
            // Returns the selected folder path. The dialog has no starting folder set.
            FolderBrowserDialog saveFolderDialog = new FolderBrowserDialog();

            if (saveFolderDialog.ShowDialog() == DialogResult.OK)
            {
                return saveFolderDialog.SelectedPath;
            }
            else
            {
                return "";
            }
        }

        public string ShowOpenFileDialog()
        {
            // This overload sets no filter, so all files are listed.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog.FileName;
            }
            else
            {
                return "";
            }
        }

        public string ShowOpenFileDialog(string filter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filter string must use the same "description|pattern" pairs as the save dialog;
            // a malformed filter causes an exception when it is assigned.
            openFileDialog.Filter = filter;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog.FileName;
            }
            else
            {
                return "";
            }
        }

        public string ShowOpenFileDialog(string filter, string path)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = filter;
            // InitialDirectory sets only the folder the dialog first shows; the user can still
            // browse elsewhere.
            openFileDialog.InitialDirectory = path;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog.FileName;
            }
            else
            {
                return "";
            }
        }
    }
}
