/*
 * Card format kinds numbered 1 to 3, so an unset value, 0, matches none of them.
 */
namespace Galderex.Devices.ZK.CardFormat;

public enum ZKCardFormatType {
    Output = 1,
    Internal = 2,
    External = 3,
}
