namespace TimeClockAdmin.Model
{
    /// <summary>
    /// Holds a privilege value with its display name and its EnrollOnly flag.
    /// </summary>
    public class DeviceUserPrivilege
    {
        public DeviceUserPrivilege(int value, string name, bool enrollOnly)
        {
            this.Value = value;
            this.Name = name;
            this.EnrollOnly = enrollOnly;
        }

        public int Value { get; set; }
        public string Name { get; set; }
        public bool EnrollOnly { get; set; }
    }
}
