/*
 * Describes one function key on a device: its index, assigned function, state code and name, and
 * auto-change settings.
 */
namespace Galderex.Devices.ZK
{
	/// <summary>
	/// FKey = function key
	/// </summary>
	public class FKey
	{

		public FKey()
		{
		}

		public string KeyName
		{
			get
			{
				// Derived from the index, so KeyIndex 3 gives "F3".
				return "F" + KeyIndex;
			}
		}

		public int KeyIndex { get; set; }

		public ZKFKeyFunction KeyFunction { get; set; }

		public int StateCode { get; set; }

		public string StateName { get; set; } = "";

		public int AutoChange { get; set; }

		public string AutoChangeTime { get; set; } = "";

	}
}
