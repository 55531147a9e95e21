/*
 * Three fingerprint sensor sensitivity levels; Low is the enum's default value.
 */
namespace TimeClockAdmin.Model
{
    public enum FingerprintSensorSensitivity
    {
        Low,
        Medium,
        High
    }
}
