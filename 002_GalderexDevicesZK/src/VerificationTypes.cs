/*
 * Lists user verification methods with power-of-two values, e.g. Fingerprint and Card combined
 * give 12.
 */
namespace Galderex.Devices.ZK
{
	public enum VerificationTypes
	{
		Undefined = 0,
		Pin = 1,
		Password = 2,
		Fingerprint = 4,
		Card = 8,
		Face = 16,
		Palm = 32,
	}
}
