/*
 * Carries a snapshot of one terminal's identity, firmware and algorithm versions, storage counts,
 * biometric thresholds, network, bell, language, punch-state and function-key settings as plain
 * settable properties. It has no logic, validation or change notification, so whatever fills it
 * decides which values are meaningful, and a bound view is not told when a property is reassigned.
 */
using Galderex.Devices.ZK;

namespace TimeClockAdmin.Model
{
    public class DeviceInfoModel
    {
        public ZKDeviceModel ZkModel { get; set; }
        public string DeviceName { get; set; }
        public ZKDeviceGeneration DeviceGeneration { get; set; }
        public string SerialNumber { get; set; }
        public int Volume { get; set; }
        public bool MustInputUserID { get; set; }
        public bool PowerButtonEnabled { get; set; }
        public int FingerprintThreshold1to1 { get; set; }
        public int FingerprintThreshold1toN { get; set; }
        public int PalmThreshold1to1 { get; set; }
        public int PalmThreshold1toN { get; set; }
        public FingerprintSensorSensitivity FingerprintSensitivity { get; set; }
        public string AdapterType { get; set; }
        public string BaudRate { get; set; }
        public bool BellEnabled { get; set; }
        public int BellDelay { get; set; }
        /// <summary>
        /// Counts and capacities are nullable so an unreported figure stays null instead of reading
        /// as zero; MaxIdLength and TotalSuperLogs are not nullable and default to 0.
        /// </summary>
        public int? TotalUsers { get; set; }
        public int? MaximumUsers { get; set; }
        public int? TotalFingerprints { get; set; }
        public int? MaximumFingerprints { get; set; }
        public int? TotalFaces { get; set; }
        public int? MaximumFaces { get; set; }
        public long MaxIdLength { get; set; }
        public bool AlphanumericIdEnabled { get; set; }
        public int? TotalLogs { get; set; }
        public int? MaximumLogs { get; set; }
        public string FirmwareVersion { get; set; }
        public string SDKVersion { get; set; }
        public string PlatformVersion { get; set; }
        public bool HasFaceReader { get; set; }
        public bool HasPalmReader { get; set; }
        public bool HasFingerprintReader { get; set; }
        public bool HasCardReader { get; set; }
        public int TotalSuperLogs { get; set; }
        public int MinTimeBetweenRegistrations { get; set; }
        public NetworkSetting EthernetNetworkSettings { get; set; }
        public NetworkSetting WiFiNetworkSettings { get; set; }
        public WiFiSetting WiFiSettings { get; set; }
        public WebServerSetting WebServerSettings { get; set; }
        public CardReaderType CardReaderType { get; set; }
        /// <summary>
        /// These Enabled flags are independent of the HasFaceReader-style flags above, so a reader
        /// can be recorded as present yet switched off.
        /// </summary>
        public bool PalmEnabled { get; set; }
        public bool FingerprintEnabled { get; set; }
        public bool FaceEnabled { get; set; }
        public string FaceAlgVersion { get; set; }
        public string PalmAlgVersion { get; set; }
        public string FingerprintAlgVersion { get; set; }
        public ZKLanguage Language { get; set; }
        /// <summary>
        /// PunchStateTimeout, PunchStateRequired and PunchStateFixedPunchState sit beside the mode;
        /// which of them apply to a given mode is described by the exists flags on
        /// PunchStateTypeModel.
        /// </summary>
        public ZKPunchStateMode PunchStateMode { get; set; }
        public int PunchStateTimeout { get; set; }
        public bool PunchStateRequired { get; set; }
        public int PunchStateFixedPunchState { get; set; }
        public FKey F1Key { get; set; }
        public FKey F2Key { get; set; }
        public FKey F3Key { get; set; }
        public FKey F4Key { get; set; }
        public FKey F5Key { get; set; }
        public FKey F6Key { get; set; }
    }
}
