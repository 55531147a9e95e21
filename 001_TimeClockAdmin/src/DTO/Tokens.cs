namespace TimeClockAdmin.DTO
{
  /// <summary>
  /// Message tokens for the messenger; sender and receiver must use the same token for a message to
  /// arrive.
  /// </summary>
  public static class Tokens
  {
    /// <summary>
    /// Use this token to send device users
    /// </summary>
    public static readonly string DeviceUsers = "DeviceUsers";

    /// <summary>
    /// Use this token message to add a new user
    /// </summary>
    public static readonly string AddNewUser = "AddNewUser";

    /// <summary>
    /// Use this token message to contain the bell schedule
    /// </summary>
    public static readonly string BellSchedule = "BellSchedule";

    /// <summary>
    /// Use this token message to open workcodes
    /// </summary>
    public static readonly string WorkCodes = "WorkCodes";

    /// <summary>
    /// Use this token message to add a new workcode
    /// </summary>
    public static readonly string AddNewWorkCode = "AddNewWorkCode";

    /// <summary>
    /// Use this token message to tell that a new user was added
    /// </summary>
    public static readonly string NewUserAdded = "NewUserAdded";

    /// <summary>
    /// Use this token message to tell that a new bell schedule was added
    /// </summary>
    public static readonly string NewBellScheduleAdded = "NewBellScheduleAdded";

    /// <summary>
    /// Use this token message to bring busy icon up
    /// </summary>
    public static readonly string Busy = "Busy";

    /// <summary>
    /// Use this token message to tell what's happening real-tim
    /// </summary>
    public static readonly string BusyText = "BusyText";

    /// <summary>
    /// Has no documented payload; check the registered handlers before reusing it.
    /// </summary>
    public static readonly string CleanUp = "CleanUp";
  }
}
