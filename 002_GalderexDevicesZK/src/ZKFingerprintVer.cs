namespace Galderex.Devices.ZK;

/// <summary>
/// Values equal the algorithm's major version number, so VER9 is 9, not an ordinal.
/// </summary>
public enum ZKFingerprintVer {
    NONE = 0,

    /// <summary>
    /// U.are.U algorithm version 9.0
    /// </summary>
    VER9 = 9,

    /// <summary>
    ///  U.are.U algorithm version 10.0
    /// </summary>
    VER10 = 10
}
