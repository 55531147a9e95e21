/*
 * Three sensor sensitivity levels: Low is 0, Medium 1, High 2.
 */
namespace Galderex.Devices.ZK
{
	public enum ZKFingerprintSensorSensitivity
	{
		Low,
		Medium,
		High
	}
}
