/*
 * Converts device-library users and work codes into the app's model types, and translates bell and
 * card-reader enums in both directions. The list conversions pass each item through its
 * single-item overload, which calls MakeBackup on the new model, and then sort the result. The
 * enum conversions are one-to-one switches that throw on any value they do not list.
 */
using System.Collections.Generic;
using System.Linq;
using TimeClockAdmin.Model;

namespace TimeClockAdmin.Services
{
    internal static class Mapper
    {
        /// <summary>
        /// Null or empty input yields an empty list rather than null. Otherwise users are converted
        /// and sorted by ID in ascending order, so the incoming order is not kept.
        /// </summary>
        public static DeviceUserModelList ToDeviceUsersModel(List<Galderex.Devices.ZK.ZKUser> users)
        {
            if (users == null || users.Count == 0)
            {
                return new DeviceUserModelList();
            }

            return new DeviceUserModelList(
                users
                .Select(o => ToDeviceUserModel(o))
                .OrderBy(user => user.ID)
                .ToList());
        }

        /// <summary>
        /// MakeBackup runs right after construction, before the model reaches any caller, so every
        /// model produced here has had it called once.
        /// </summary>
        public static DeviceUserModel ToDeviceUserModel(Galderex.Devices.ZK.ZKUser user)
        {
            DeviceUserModel ret = new DeviceUserModel(user);
            ret.MakeBackup();
            return ret;
        }

        /// <summary>
        /// Unlike the user conversion, a null or empty list returns null, so callers must check for
        /// null. Otherwise the codes are sorted by Code.
        /// </summary>
        public static IList<WorkCodeModel> ToWorkCodeModel(List<Galderex.Devices.ZK.ZKWorkCode> workCodes)
        {
            if (workCodes == null || workCodes.Count == 0)
            {
                return null;
            }

            return new List<WorkCodeModel>(
                workCodes
                .Select(o => ToWorkCodeModel(o))
                .OrderBy(wc => wc.Code)
                .ToList());
        }

        public static WorkCodeModel ToWorkCodeModel(Galderex.Devices.ZK.ZKWorkCode workCode)
        {
            WorkCodeModel ret = new WorkCodeModel(workCode);
            ret.MakeBackup();
            return ret;
        }

        /// <summary>
        /// Maps by matching name. Any BellType value outside the three listed, such as an undefined
        /// integer cast to the enum, throws.
        /// </summary>
        internal static global::Galderex.Devices.ZK.ZKBellType ToZkEnum(BellType type)
        {
            switch (type)
            {
                case BellType.Internal:
                    return global::Galderex.Devices.ZK.ZKBellType.Internal;
                case BellType.External:
                    return global::Galderex.Devices.ZK.ZKBellType.External;
                case BellType.InternalAndExternal:
                    return global::Galderex.Devices.ZK.ZKBellType.InternalAndExternal;
                default:
                    throw new System.Exception("Invalid type");
            }
        }

        /// <summary>
        /// Inverse of the BellType mapping above; keep the two switches in step when either enum
        /// gains a member.
        /// </summary>
        internal static BellType FromZkEnum(global::Galderex.Devices.ZK.ZKBellType type)
        {
            switch (type)
            {
                case global::Galderex.Devices.ZK.ZKBellType.Internal:
                    return BellType.Internal;
                case global::Galderex.Devices.ZK.ZKBellType.External:
                    return BellType.External;
                case global::Galderex.Devices.ZK.ZKBellType.InternalAndExternal:
                    return BellType.InternalAndExternal;
                default:
                    throw new System.Exception("Invalid type");
            }
        }

        /// <summary>
        /// All names match except RFID, which maps to the library's RF member; FromZkEnum below
        /// reverses this.
        /// </summary>
        internal static global::Galderex.Devices.ZK.ZKCardReaderType ToZkEnum(CardReaderType type)
        {
            switch (type)
            {
                case CardReaderType.None:
                    return global::Galderex.Devices.ZK.ZKCardReaderType.None;
                case CardReaderType.Unknown:
                    return global::Galderex.Devices.ZK.ZKCardReaderType.Unknown;
                case CardReaderType.RFID:
                    return global::Galderex.Devices.ZK.ZKCardReaderType.RF;
                case CardReaderType.HID:
                    return global::Galderex.Devices.ZK.ZKCardReaderType.HID;
                case CardReaderType.MIFARE:
                    return global::Galderex.Devices.ZK.ZKCardReaderType.MIFARE;
                default:
                    throw new System.Exception("Invalid type");
            }
        }

        /// <summary>
        /// RF comes back as RFID, so a round trip through both methods returns the starting value
        /// for each of the five listed members.
        /// </summary>
        internal static CardReaderType FromZkEnum(global::Galderex.Devices.ZK.ZKCardReaderType type)
        {
            switch (type)
            {
                case global::Galderex.Devices.ZK.ZKCardReaderType.None:
                    return CardReaderType.None;
                case global::Galderex.Devices.ZK.ZKCardReaderType.Unknown:
                    return CardReaderType.Unknown;
                case global::Galderex.Devices.ZK.ZKCardReaderType.RF:
                    return CardReaderType.RFID;
                case global::Galderex.Devices.ZK.ZKCardReaderType.HID:
                    return CardReaderType.HID;
                case global::Galderex.Devices.ZK.ZKCardReaderType.MIFARE:
                    return CardReaderType.MIFARE;
                default:
                    throw new System.Exception("Invalid type");
            }
        }
    }
}
