namespace Galderex.Devices.ZK;

/// <summary>
/// Values are device language codes, not sequential, so iterate with Enum.GetValues rather than a
/// range.
/// </summary>
public enum ZKLanguage {
    Spanish = 67,  // Español
    English = 69,  // Inglés
    French = 70,  // Frances
}
