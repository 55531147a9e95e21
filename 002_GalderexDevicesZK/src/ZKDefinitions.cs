/*
 * Declares enums for device generation, authentication kinds, bell wiring, IP assignment, card
 * reader type and desktop style. ZKAuthenticationType uses single-bit values, so General combined
 * with Card is 2049; the other enums hold plain codes.
 */
namespace Galderex.Devices.ZK
{
	public enum ZKDeviceGeneration
	{
		Unknown = 0,
		ZKTechnologyOld = 1,
		ZKTechnologyNew = 2,
		Galderex = 4,
		GalderexCustom = 5,
	}
	public enum ZKAuthenticationType
	{
		None = 0,
		General = 1,
		Fingerprint = 2,
		Face = 4,
		Voice = 16,
		Iris = 32,
		Retina = 64,
		PalmPrint = 128,
		FingerVein = 256,
		PalmVein = 512,
		Password = 1024,
		Card = 2048
	}

	public enum ZKBellType
	{
		Internal,
		External,
		InternalAndExternal
	}
	public enum IpType
	{
		Unknow = 0,
		Dynamic,
		Static
	}
	public enum ZKCardReaderType
	{
		Unknown = 0,
		None = 1,
		RFID = 2,
		HID = 3,
		MIFARE = 4
	}
	public enum ZKDesktopStyle
	{
		DigitalDateAndTime = 2,
		StateButtonDisplayed = 4
	}
}
