using System;
using System.Collections.Generic;

namespace Galderex.Devices.ZK
{
	/// <summary>
	/// Maps a device date-format number to its pattern text.
	/// </summary>
	public class ZKDateFormat
	{
		/// <summary>
		/// Lists every value that Format can show.
		/// </summary>
		public static List<ZKDateFormat> GetAllDateFormats()
		{
			return new List<ZKDateFormat>()
			{
				new ZKDateFormat(0),
				new ZKDateFormat(1),
				new ZKDateFormat(2),
				new ZKDateFormat(3),
				new ZKDateFormat(4),
				new ZKDateFormat(5),
				new ZKDateFormat(6),
			};
		}
		public int DeviceValue { get; private set; }
		private string[] DateFormat { get { return new string[] { "YY-MM-DD", "YY/MM/DD", "YY.MM.DD", "MM-DD-YY", "MM/DD/YY", "MM.DD.YY", "DD-MM-YY" }; } }
		/// <summary>
		/// Example: a DeviceValue of 4 gives "MM/DD/YY"; a value with no pattern gives its number.
		/// </summary>
		public string Format { get { return DeviceValue < DateFormat.Length ? DateFormat[this.DeviceValue] : DeviceValue.ToString(); } }

		public ZKDateFormat(int format)
		{
			// Values 7 to 9 pass this check, but only 0 to 6 have a pattern, so Format shows their
			// number.
			if (format < 0 || format > 9) { throw new ArgumentOutOfRangeException("format must be between 0 and 9"); }
			DeviceValue = format;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || obj is not ZKDateFormat) { return false; }
			return ((ZKDateFormat)obj).DeviceValue == DeviceValue;
		}
		public override int GetHashCode()
		{
			return DeviceValue.GetHashCode();
		}
	}
}
