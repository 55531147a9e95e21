/*
 * Checks that Mapper converts each app enum value to its device-library counterpart and back, and
 * that it rejects an undefined value.
 */
using Galderex.Devices.ZK;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using Xunit;

namespace TimeClockAdmin.Tests;

public class MapperTests
{
	/// <summary>
	/// Enum.GetValues returns members in ascending order of their underlying values, so each pairs
	/// array must list its members in that order.
	/// </summary>
	private static void AssertMapsBothWays<TApp, TDevice>((TApp App, TDevice Device)[] pairs, Func<TApp, TDevice> toDevice, Func<TDevice, TApp> fromDevice)
		where TApp : struct, Enum
	{
		// Every member of the app's enum has its pair, so a member without a case is caught.
		Assert.Equal(Enum.GetValues<TApp>(), pairs.Select(p => p.App));
		foreach (var (app, device) in pairs)
		{
			Assert.Equal(device, toDevice(app));
			Assert.Equal(app, fromDevice(device));
		}
		// Boxing 99 and unboxing it as TApp makes a value that is assumed to match no member, so
		// toDevice must reject it.
		Assert.ThrowsAny<Exception>(() => toDevice((TApp)(object)99));
	}

	[Fact]
	public void EnumsMapToDeviceValuesAndBack()
	{
		// Overload resolution picks each Mapper.ToZkEnum and FromZkEnum from the tuple types of
		// the array.
		AssertMapsBothWays(new[]
		{
			(CardReaderType.Unknown, ZKCardReaderType.Unknown), (CardReaderType.None, ZKCardReaderType.None), (CardReaderType.RFID, ZKCardReaderType.RFID),
			(CardReaderType.HID, ZKCardReaderType.HID), (CardReaderType.MIFARE, ZKCardReaderType.MIFARE),
		}, Mapper.ToZkEnum, Mapper.FromZkEnum);
		AssertMapsBothWays(new[]
		{
			(BellType.Internal, ZKBellType.Internal), (BellType.External, ZKBellType.External), (BellType.InternalAndExternal, ZKBellType.InternalAndExternal),
		}, Mapper.ToZkEnum, Mapper.FromZkEnum);
		AssertMapsBothWays(new[]
		{
			(FingerprintSensorSensitivity.Low, ZKFingerprintSensorSensitivity.Low), (FingerprintSensorSensitivity.Medium, ZKFingerprintSensorSensitivity.Medium),
			(FingerprintSensorSensitivity.High, ZKFingerprintSensorSensitivity.High),
		}, Mapper.ToZkEnum, Mapper.FromZkEnum);
	}
}
