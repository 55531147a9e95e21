using Galderex.Devices.ZK;
using System.Configuration;

namespace TimeClock.ViewModels
{
    public class AppSettings
    {
        private readonly ApplicationSettingsBase settings;

        /// <summary>
        /// Keeps the passed settings object itself, not a copy. Writes are seen by every other
        /// holder of it and reach the drive only after Save.
        /// </summary>
        public AppSettings(ApplicationSettingsBase settings)
        {
            this.settings = settings;
        }
        
        /// <summary>
        /// Network or Serial port connection
        /// </summary>
        public ConnectionType ConnectionType
        {
            // Each key must match a property defined in the settings class. An unknown name throws
            // SettingsPropertyNotFoundException, and a stored value of another type makes the cast
            // throw InvalidCastException.
            get => (ConnectionType)settings["ConnectionType"];
            set => settings["ConnectionType"] = value;
        }

        /// <summary>
        /// IP address that is used for the network connection
        /// </summary>
        public string Host
        {
            // Network values and serial values are kept side by side. ConnectionType picks which
            // set applies, so switching type leaves the other set intact.
            get => (string)settings["Host"];
            set => settings["Host"] = value;
        }

        /// <summary>
        /// Port is used for the network connection
        /// </summary>
        public int NetworkPort
        {
            get => (int)settings["NetworkPort"];
            set => settings["NetworkPort"] = value;
        }

        /// <summary>
        /// Device number is used for the network connection
        /// </summary>
        public int NetworkDeviceNum
        {
            get => (int)settings["NetworkDeviceNum"];
            set => settings["NetworkDeviceNum"] = value;
        }

        /// <summary>
        /// COM interface for serial port connection
        /// </summary>
        public string COMPort
        {
            get => (string)settings["COMPort"];
            set => settings["COMPort"] = value;
        }

        /// <summary>
        /// Data communication speed
        /// </summary>
        public BaudRates BaudRate
        {
            get => (BaudRates)settings["BaudRate"];
            set => settings["BaudRate"] = value;
        }

        /// <summary>
        /// Device number is used for the serial port connection
        /// </summary>
        public int SerialDeviceNum
        {
            get => (int)settings["SerialDeviceNum"];
            set => settings["SerialDeviceNum"] = value;
        }

        /// <summary>
        /// Initial file browsing folder
        /// </summary>
        public string InitialDirectory
        {
            get => (string)settings["InitialDirectory"];
            set => settings["InitialDirectory"] = value;
        }

        /// <summary>
        /// Last login name
        /// </summary>
        public string Login
        {
            get => (string)settings["Login"];
            set => settings["Login"] = value;
        }

        public string OrgLogin
        {
            get => (string)settings["OrgLogin"];
            set => settings["OrgLogin"] = value;
        }

        /// <summary>
        /// Write to drive
        /// </summary>
        public void Save()
        {
            // The standard provider persists only user-scoped values; application-scoped values
            // are not written back.
            settings.Save();
        }
    }
}
