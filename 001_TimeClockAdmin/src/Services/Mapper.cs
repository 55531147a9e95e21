/*
 * Converts device-library records and enums from the ZK namespace into the app's models and enums,
 * and converts the enums back. User and work-code lists are mapped one item at a time, and every
 * model has MakeBackup called right after it is built. The results are sorted by key. The enum
 * converters are strict one-to-one switches that throw for any value they do not list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimeClockAdmin.Model;
using Galderex.Devices.ZK;

namespace TimeClockAdmin.Services
{
    /// <summary>
    /// Converts terminal library records into UI models, and maps enums both ways between this app
    /// and the ZK library.
    /// </summary>
    static class Mapper
    {
        /// <summary>
        /// Never returns null: a null or empty input gives an empty DeviceUserModelList. Otherwise
        /// users are mapped and ordered by ID, e.g. IDs 7, 2, 5 come back as 2, 5, 7.
        /// </summary>
        public static DeviceUserModelList ToDeviceUsersModel(List<ZKUser> users)
        {
            if (users == null || users.Count == 0)
            {
                return new DeviceUserModelList();
            }
            return new DeviceUserModelList(
                users.Select(o =>
                    ToDeviceUserModel(o)
                ).OrderBy(user => user.ID).ToList()
            );
        }
        /// <summary>
        /// Every mapped user model has MakeBackup called once, before it is returned.
        /// MakeBackup runs straight after construction, so the backup holds the values as read from
        /// the terminal.
        /// </summary>
        public static DeviceUserModel ToDeviceUserModel(ZKUser user)
        {
            var model = new DeviceUserModel(user);
            model.MakeBackup();
            return model;
        }
        /// <summary>
        /// Unlike the user mapping, a null or empty input returns null rather than an empty list,
        /// so callers must check for null. Otherwise work codes are mapped and ordered by Code.
        /// </summary>
        public static IList<WorkCodeModel> ToWorkCodeModel(List<ZKWorkCode> workCodes)
        {
            if (workCodes == null || workCodes.Count == 0)
            {
                return null;
            }
            return new List<WorkCodeModel>(
            workCodes.Select(o =>
                    ToWorkCodeModel(o)
                ).OrderBy(wc => wc.Code).ToList()
            );
        }
        /// <summary>
        /// The backup is taken straight after construction, matching the user mapping.
        /// </summary>
        public static WorkCodeModel ToWorkCodeModel(ZKWorkCode workCode)
        {
            var model = new WorkCodeModel(workCode);
            model.MakeBackup();
            return model;
        }

        /// <summary>
        /// Maps member to member by name. Any value not named in a case reaches default and throws,
        /// e.g. an integer cast to BellType that matches no member.
        /// Each enum map throws for any value not listed, so a new enum member needs a case in both
        /// directions.
        /// </summary>
        internal static ZKBellType ToZkEnum(BellType type)
        {
            switch (type)
            {
                case BellType.Internal: return ZKBellType.Internal;
                case BellType.External: return ZKBellType.External;
                case BellType.InternalAndExternal: return ZKBellType.InternalAndExternal;
                default: throw new Exception("Invalid type");
            }
        }
        internal static BellType FromZkEnum(ZKBellType type)
        {
            switch (type)
            {
                case ZKBellType.Internal: return BellType.Internal;
                case ZKBellType.External: return BellType.External;
                case ZKBellType.InternalAndExternal: return BellType.InternalAndExternal;
                default: throw new Exception("Invalid type");
            }
        }
        /// <summary>
        /// Unknown and None map to themselves rather than falling into default, so only values
        /// outside these five throw.
        /// </summary>
        internal static ZKCardReaderType ToZkEnum(CardReaderType type)
        {
            switch (type)
            {
                case CardReaderType.None: return ZKCardReaderType.None;
                case CardReaderType.Unknown: return ZKCardReaderType.Unknown;
                case CardReaderType.RFID: return ZKCardReaderType.RFID;
                case CardReaderType.HID: return ZKCardReaderType.HID;
                case CardReaderType.MIFARE: return ZKCardReaderType.MIFARE;
                default: throw new Exception("Invalid type");
            }
        }
        internal static CardReaderType FromZkEnum(ZKCardReaderType type)
        {
            switch (type)
            {
                case ZKCardReaderType.None: return CardReaderType.None;
                case ZKCardReaderType.Unknown: return CardReaderType.Unknown;
                case ZKCardReaderType.RFID: return CardReaderType.RFID;
                case ZKCardReaderType.HID: return CardReaderType.HID;
                case ZKCardReaderType.MIFARE: return CardReaderType.MIFARE;
                default: throw new Exception("Invalid type");
            }
        }
        /// <summary>
        /// Sensitivity converts only Low, Medium and High, in both directions.
        /// </summary>
        internal static FingerprintSensorSensitivity FromZkEnum(ZKFingerprintSensorSensitivity type)
        {
            switch (type)
            {
                case ZKFingerprintSensorSensitivity.Low: return FingerprintSensorSensitivity.Low;
                case ZKFingerprintSensorSensitivity.Medium: return FingerprintSensorSensitivity.Medium;
                case ZKFingerprintSensorSensitivity.High: return FingerprintSensorSensitivity.High;
                default: throw new Exception("Invalid type");
            }
        }
        internal static ZKFingerprintSensorSensitivity ToZkEnum(FingerprintSensorSensitivity type)
        {
            switch (type)
            {
                case FingerprintSensorSensitivity.Low: return ZKFingerprintSensorSensitivity.Low;
                case FingerprintSensorSensitivity.Medium: return ZKFingerprintSensorSensitivity.Medium;
                case FingerprintSensorSensitivity.High: return ZKFingerprintSensorSensitivity.High;
                default: throw new Exception("Invalid type");
            }
        }
    }
}
