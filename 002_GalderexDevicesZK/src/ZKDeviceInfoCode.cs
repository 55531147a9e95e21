/*
 * Numbered identifiers for device settings, running from 1 to 56 with no gaps. Each member has an
 * explicit value, so reordering the lines keeps every code, and a new code appended after DOTZ
 * would take 57. An unset value is 0, which names no member. Casting any integer outside 1 to 56
 * still succeeds in C# but yields an unnamed value, so a switch over these codes falls to its
 * default branch.
 */
namespace Galderex.Devices.ZK;

public enum ZKDeviceInfoCode {
    AdminMax = 1,
    MachineID = 2,
    Language = 3,
    IdleDuration = 4,
    LockControlDuration = 5,
    AttRecordQtyAlarm = 6,
    OpRecordQtyAlarm = 7,
    DuplicateRecordTime = 8,
    BaudReate = 9,
    ParityCheckBit = 10,
    StopBit = 11,
    DateSeparator = 12,
    NetworkEnable = 13,
    RS232Enable = 14,
    RS485Enabled = 15,
    AnnouncementEnabled = 16,
    HighSpeedComparison = 17,
    IdleMode = 18,
    AutoShutDownTime = 19,
    AutoStartupTime = 20,
    AutoHibernationTime = 21,
    AutoRingingTime = 22,
    /// <summary>
    /// The three threshold codes are 23, 24 and 25.
    /// </summary>
    Threshold1toN = 23,

    /// <summary>
    /// If 0 using threshold 1:N in registration process
    /// </summary>
    ThresholdRegistration = 24,
    Threshold1to1 = 25,
    DisplayMatchScore = 26,
    ConrurrentDoorUnlocks = 27,
    VerifyCardOnly = 28,
    NetworkSpeed = 29,
    CardMustBeRegistered = 30,
    OperationTimeout = 31,
    PinEntryTimeout = 32,
    MenuTimeout = 33,
    TimeFormat = 34,
    MustInputUserId = 35,
    WiegandFailureId = 36,
    WiegandDuressId = 37,
    WiegandZoneBit = 38,
    WiegandPulseWidth = 39,
    WiegandPulseInterval = 40,
    MifareStartSectorId = 41,
    MifareTotalSecotors = 42,
    MifareFingerprintQty = 43,
    DisplayAttendanceStatus = 44,
    TcpPort = 45,
    UdpPort = 46,

    /// <summary>
    /// 0: Alg_7.0
    /// 1. Alg_9.3
    /// 2. Alg_10.0
    /// </summary>
    FingerprintAlgVersion = 47,
    /// <summary>
    /// No value table is given for these version codes, unlike FingerprintAlgVersion.
    /// </summary>
    FaceAlgVersion = 48,
    FingerVeinVersion = 49,
    FaceEnabled = 50,
    PIN2Width = 51,

    /// <summary>
    /// 0: Only support numeric PIN;
    /// 1: Alphanumeric PIN;
    /// </summary>
    PinAlphanumericEnabled = 52,

    /// <summary>
    /// check device if support multi-language:
    /// 0: not support;
    /// else: support
    /// </summary>
    IMEFunOn = 53,
    IsSupportAlarmExt = 54,
    DCTZ = 55,
    DOTZ = 56
}
