/*
 * Declares how the add-user, add-work-code and add-bell-schedule entry forms are handled, each
 * through an Initiate, Open and Close method.
 */
namespace TimeClockAdmin.Services;

public interface INavigationService
{
    void InitiateAddNewUserForm();
    void OpenAddNewUserForm();
    void CloseAddNewUserForm();

    void InitiateAddNewWorkCodeForm();
    void OpenAddNewWorkCodeForm();
    void CloseAddNewWorkCodeForm();

    void InitiateAddNewBellScheduleForm();
    void OpenAddNewBellScheduleForm();
    void CloseAddNewBellScheduleForm();
}
