/*
 * Punch-state modes run from 0 to 5. Off is the default, and Unknown is 999.
 */
namespace Galderex.Devices.ZK;

public enum ZKPunchStateMode {
    Off = 0,
    Manual = 1,
    Auto = 2,
    ManualAuto = 3,
    ManualFixed = 4,
    Fixed = 5,

    Unknown = 999
}
