/*
 * Disabled (0) is the default, while Error (-1) and Unsupported (999) lie outside 0 to 3.
 */
namespace Galderex.Devices.ZK;

public enum ZKFKeyFunction {
    Disabled = 0,
    StatusKey = 1,
    WorkCode = 2,
    ShortMessage = 3,
    Unsupported = 999, // Unsupported in KF700
    Error = -1
}
