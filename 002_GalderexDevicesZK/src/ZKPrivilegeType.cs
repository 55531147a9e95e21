/*
 * Values are explicit and out of order: Admin is 14 and SuperAdmin is 3. User (0) is the default.
 */
namespace Galderex.Devices.ZK;

public enum ZKPrivilegeType {
    Admin = 14,
    SuperAdmin = 3,
    User = 0,
    UserDefined1 = 1,
    UserDefined2 = 2,
    UserDefined4 = 4,

    Unknown = 99
}
