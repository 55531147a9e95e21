namespace Galderex.Devices.ZK;

/// <summary>
/// The trailing comments give the device option keys; each value is an index, not the key itself.
/// </summary>
public enum ZKDeviceOption {
    DateFormat = 0, // DATEFMT
    VoiceActive = 1, // VOICEON
    ButtonBeep = 2, // BELLON
    DeviceVolume = 3, // VOLUME
    IDMustInput = 4, // IDMUSTINPUT
    ShowScore = 5, // SHOWSCORE
    Threshold = 6, // THRESHOLD
    BoudRate = 7, // BAUDRATE RS2322 ONLY
    NetSpeed = 8, // NetSpeed
    RSConnectionType = 9, // RS485ON
}
