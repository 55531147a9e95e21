using System.Collections.Generic;

namespace TimeClockAdmin.Model
{
    /// <summary>
    /// Holds a privilege value with its display name and its EnrollOnly flag.
    /// </summary>
    public class DeviceUserPrivilege
    {
        /// <summary>
        /// Fills the access-level list once. It needs no WPF application, so the users view model
        /// can read it anywhere.
        /// </summary>
        static DeviceUserPrivilege()
        {
            // Fixed privilege codes with a gap between 4 and 14. Codes 3 and 14 get false as their
            // third argument; all others get true.
            // The number in each entry is the privilege value stored on the device and read from
            // the Access Level column on CSV import; the numbers skip from 4 to 14.
            AccessLevelList = new List<DeviceUserPrivilege>();
            AccessLevelList.Add(new DeviceUserPrivilege(0, "User", true));
            AccessLevelList.Add(new DeviceUserPrivilege(1, "Enroller / User Defined 1", true));
            AccessLevelList.Add(new DeviceUserPrivilege(2, "User Defined 2", true));
            AccessLevelList.Add(new DeviceUserPrivilege(3, "Admin", false));
            AccessLevelList.Add(new DeviceUserPrivilege(4, "User Defined 4", true));
            AccessLevelList.Add(new DeviceUserPrivilege(14, "Admin 14", false));
        }

        public DeviceUserPrivilege(int value, string name, bool enrollOnly)
        {
            this.Value = value;
            this.Name = name;
            this.EnrollOnly = enrollOnly;
        }

        public int Value { get; set; }
        public string Name { get; set; }
        public bool EnrollOnly { get; set; }

        /// <summary>
        /// Filled once by the static constructor; the private setter keeps other classes from
        /// replacing the list.
        /// </summary>
        public static List<DeviceUserPrivilege> AccessLevelList { get; private set; }
    }
}
