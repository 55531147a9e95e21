/*
 * Holds a device's IP configuration as plain values and supports copying, overwriting and
 * comparing it member by member. Clone gives a separate object, Update copies another setting's
 * values into this one, and Equals compares all eight properties.
 */
using Galderex.Devices.ZK;

namespace TimeClockAdmin.Model
{
    public class NetworkSetting
    {
        public IpType IpType { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string NetMask { get; set; }
        public string Gateway { get; set; }
        public string Dns1 { get; set; }
        public string Dns2 { get; set; }
        public string MacAddress { get; set; }

        public NetworkSetting Clone()
        {
            return new NetworkSetting()
            {
                IpType = this.IpType,
                Ip = this.Ip,
                Port = this.Port,
                NetMask = this.NetMask,
                Gateway = this.Gateway,
                Dns1 = this.Dns1,
                Dns2 = this.Dns2,
                MacAddress = this.MacAddress
            };
        }

        /// <summary>
        /// Overwrites this instance in place, so every holder of this reference sees the new
        /// values; a null argument throws NullReferenceException on its first read.
        /// </summary>
        public void Update(NetworkSetting otherSetting)
        {
            IpType = otherSetting.IpType;
            Ip = otherSetting.Ip;
            Port = otherSetting.Port;
            NetMask = otherSetting.NetMask;
            Gateway = otherSetting.Gateway;
            Dns1 = otherSetting.Dns1;
            Dns2 = otherSetting.Dns2;
            MacAddress = otherSetting.MacAddress;
        }

        /// <summary>
        /// This overloads rather than overrides object.Equals, so a call made through an
        /// object-typed reference falls back to reference equality. Strings compare by value, and a
        /// null field matches only null.
        /// </summary>
        public bool Equals(NetworkSetting otherSetting)
        {
            if (otherSetting == null)
                return false;

            return this.IpType == otherSetting.IpType &&
                this.Ip == otherSetting.Ip &&
                this.Port == otherSetting.Port &&
                this.NetMask == otherSetting.NetMask &&
                this.Gateway == otherSetting.Gateway &&
                this.Dns1 == otherSetting.Dns1 &&
                this.Dns2 == otherSetting.Dns2 &&
                this.MacAddress == otherSetting.MacAddress;
        }
    }
}
