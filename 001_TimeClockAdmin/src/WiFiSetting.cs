/*
 * Holds four Wi-Fi values, which Clone copies into a new instance, Equals compares field by field,
 * and Update overwrites from another instance.
 */
namespace TimeClockAdmin
{
    public class WiFiSetting
    {
        public bool Installed { get; set; }
        public bool Enabled { get; set; }
        public string? SSID { get; set; }
        public string? Password { get; set; }

        public WiFiSetting Clone()
        {
            return new WiFiSetting
            {
                Installed = this.Installed,
                Enabled = this.Enabled,
                SSID = this.SSID,
                Password = this.Password,
            };
        }

        public bool Equals(WiFiSetting otherSetting)
        {
            if (otherSetting is null)
            {
                return false;
            }

            // All four properties must match, Installed included; SSID and Password compare by
            // string value, so two nulls count as equal.
            return Installed == otherSetting.Installed &&
                SSID == otherSetting.SSID &&
                Password == otherSetting.Password &&
                Enabled == otherSetting.Enabled;
        }

        /// <summary>
        /// Copies every property except Installed, which keeps this instance's own value.
        /// </summary>
        public void Update(WiFiSetting otherSetting)
        {
            this.Enabled = otherSetting.Enabled;
            this.SSID = otherSetting.SSID;
            this.Password = otherSetting.Password;
        }
    }
}
