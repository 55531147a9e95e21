namespace TimeClockAdmin.Model
{
    /// <summary>
    /// Editable subset of device settings. A null volume or threshold means no value was given.
    /// </summary>
    public class DeviceSettingsModel
    {
        public int? Volume { get; set; }
        public bool MustInputUserID { get; set; }
        public int? Threshold1to1 { get; set; }
        public int? Threshold1toN { get; set; }
    }
}
