/*
 * Declares the dialogs the application shows: a busy indicator set by ShowBusy and cleared by
 * HideBusy, error, warning, info and yes/no prompts, and file and folder pickers that return the
 * chosen path.
 */
using System.Windows;
using TimeClockAdmin.Model;

namespace TimeClockAdmin.Services;

public interface IDialogService
{
    void ShowBusy();
    void ShowBusy(string content);
    /// <summary>
    /// This overload also takes a cancel callback.
    /// </summary>
    void ShowBusy(string content, Action cancelAction);
    void HideBusy();
    void ShowError(string title, string message);
    void ShowWarning(string title, string message);
    bool ShowConfirmation(string title, string message);
    void ShowInfo(string title, string message);
    string ShowSaveFileDialog(FileType fileType);
    string ShowSaveFolderDialog();
    string ShowOpenFileDialog();
    string ShowOpenFileDialog(string filter);
    string ShowOpenFileDialog(string filter, string path);
}
