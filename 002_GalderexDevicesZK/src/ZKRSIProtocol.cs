using Galderex.Common.Configurations;
using Galderex.Common.Configurations.Settings;
using Galderex.Common.Extensions.EnumerationExtensions;
using NLog;

namespace Galderex.Devices.ZK
{
    /// <summary>
    /// Unknown is set apart at 99 from the ordered levels 0 to 5.
    /// </summary>
    public enum RSIPrivilegeTypes
    {
        None = 0,
        Service = 1,
        Setup = 2,
        Management = 3,
        Enrollment = 4,
        Security = 5,
        Unknown = 99
    }

    /// <summary>
    /// Each value is an operation code recorded by the device; the name carries the number as its
    /// OT prefix.
    /// </summary>
    public enum ManipulationType
    {
        OT0_STARTUP = 0,
        OT1_SHUTDOWN = 1,
        OT2_AUTHENTICATION_FAILED = 2,
        OT3_ALARM = 3,
        OT4_ACCESS_MENU = 4,
        OT5_CHANGE_SETTINGS = 5,
        OT6_ENROLL_FINGERPRINT = 6,
        OT7_ENROLL_PASSWORD = 7,
        OT8_ENROLL_HID_CARD = 8,
        OT9_DELETE_USER = 9,
        OT10_DELETE_FINGERPRINT = 10,
        OT11_DELETE_PASSWORD = 11,
        OT12_DELETE_RF_CARD = 12,
        OT13_CLEAR_DATA = 13,
        OT14_CREATE_MF_CARD = 14,
        OT15_ENROLL_MF_CARD = 15,
        OT16_REGISTER_MF_CARD = 16,
        OT17_DELETE_MF_CARD_REGISTRATION = 17,
        OT18_CLEAR_MF_CARD_CONTENT = 18,
        OT19_MOVE_ENROLL_DATA_TO_CARD = 19,
        OT20_COPY_DATA_FROM_CARD_TO_DEVICE = 20,
        OT21_SET_TIME = 21,
        OT22_RESTORE_LEAVING_FACTORY_OPTION = 22,
        OT23_CLEAR_ATTENDANCE_RECORD = 23,
        OT24_CLEAR_ADMIN_PRIVILEGE = 24,
        OT25_REVISE_ACCESS_CONTROL_OPTION = 25,
        OT26_REVISE_USE_ACCESS_CONTROL_OPTION = 26,
        OT27_REVISE_TIME_ZONE_ACCESS_CONTROL_OPTION = 27,
        OT28_REVISE_UNLOCK_COMBINATION = 28,
        OT29_UNLOCK = 29,
        OT30_ENROLL_USER = 30,
        OT31_CHANGE_FINGERPRINT_ATTRIBUTE = 31,
        OT32_DURESS_ALARM = 32,
        /// <summary>
        /// Codes with no known meaning are still listed so that every code up to 105 maps to a
        /// value.
        /// </summary>
        OT33_UNKNOWN = 33,
        OT34_UNKNOWN = 34,
        OT35_UNKNOWN = 35,
        OT36_USER_UPDATED = 36,
        OT37_UNKNOWN = 37,
        OT38_UNKNOWN = 38,
        OT39_UNKNOWN = 39,
        OT40_UNKNOWN = 40,
        OT41_UNKNOWN = 41,
        OT42_UNKNOWN = 42,
        OT43_UNKNOWN = 43,
        OT44_UNKNOWN = 44,
        OT45_UNKNOWN = 45,
        OT46_UNKNOWN = 46,
        OT47_UNKNOWN = 47,
        OT48_UNKNOWN = 48,
        OT49_UNKNOWN = 49,
        OT50_UNKNOWN = 50,
        OT51_UNKNOWN = 51,
        OT52_UNKNOWN = 52,
        OT53_UNKNOWN = 53,
        OT54_UNKNOWN = 54,
        OT55_UNKNOWN = 55,
        OT56_UNKNOWN = 56,
        OT57_UNKNOWN = 57,
        OT58_UNKNOWN = 58,
        OT59_UNKNOWN = 59,
        OT60_UNKNOWN = 60,
        OT61_UNKNOWN = 61,
        OT62_UNKNOWN = 62,
        OT63_UNKNOWN = 63,
        OT64_UNKNOWN = 64,
        OT65_UNKNOWN = 65,
        OT66_UNKNOWN = 66,
        OT67_UNKNOWN = 67,
        OT68_PHTO_REGISTERED = 68,
        OT69_PHOTO_UPDATED = 69,
        OT70_USER_NAME_UPDATED = 70,
        OT71_USER_ROLE_UPDATED = 71,
        OT72_UNKNOWN = 72,
        OT73_UNKNOWN = 73,
        OT74_UNKNOWN = 74,
        OT75_UNKNOWN = 75,
        OT76_NETWORK_IP_CHANGED = 76,
        OT77_NETWORK_MASK_CHANGED = 77,
        OT78_NETWORK_GATEWAY_CHANGED = 78,
        OT79_NETWORK_DNS_CHANGED = 79,
        OT80_CONNECTION_SETTINGS_PASSWORD_CHANGED = 80,
        OT81_DEVICE_ID_CHANGED = 81,
        OT82_CLOUD_SERVER_ADDRESS_CHAGNED = 82,
        OT83_CLOUD_SERVER_PORT_CHANGED = 83,
        OT84_UNKNOWN = 84,
        OT85_UNKNOWN = 85,
        OT86_UNKNOWN = 86,
        OT87_UNKNOWN = 87,
        OT88_UNKNOWN = 88,
        OT89_UNKNOWN = 89,
        OT90_UNKNOWN = 90,
        OT91_UNKNOWN = 91,
        OT92_UNKNOWN = 92,
        OT93_UNKNOWN = 93,
        OT94_UNKNOWN = 94,
        OT95_UNKNOWN = 95,
        OT96_UNKNOWN = 96,
        OT97_ADD_WORKCODE = 97,
        OT98_DELETE_WORKCODE = 98,
        OT99_MODIFY_WORKCODE = 99,
        OT100_RF_CARD_INFO_CHANGED = 100,
        OT101_ENROLL_FACEenroller = 101,
        OT102_DELETE_FACE = 102,
        OT103_ADD_PALM = 103,
        OT104_ENROL_FACE = 104,
        OT105_DELETE_PALM = 105,
        /// <summary>
        /// Stands apart from the range up to 105 and has the value 150.
        /// </summary>
        OT150_REBOOT = 150,
    }
}
