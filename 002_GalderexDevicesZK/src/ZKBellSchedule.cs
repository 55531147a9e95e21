using System;

namespace Galderex.Devices.ZK
{
	/// <summary>
	/// One bell slot; the seven weekday flags are packed into the DayOfWeeks bit mask.
	/// </summary>
	public class ZKBellSchedule
	{
		public int Index { get; set; }

		public bool Enabled { get; set; }

		public DateTime Time { get; set; }

		public bool Monday { get; set; }

		public bool Tuesday { get; set; }

		public bool Wednesday { get; set; }

		public bool Thursday { get; set; }

		public bool Friday { get; set; }

		public bool Saturday { get; set; }

		public bool Sunday { get; set; }

		/// <summary>
		/// Bit 0 is Monday through bit 6 for Sunday. Example: Monday, Wednesday and Friday give 1 +
		/// 4 + 16 = 21.
		/// </summary>
		internal int DayOfWeeks
		{
			get
			{
				return 0
					| (Monday ? 1 : 0)			<< 0	// sets bit 0 - Monday
					| (Tuesday ? 1 : 0)			<< 1	// sets bit 1 - Tuesday
					| (Wednesday ? 1 : 0)		<< 2	// sets bit 2 - Wednesday
					| (Thursday ? 1 : 0)		<< 3	// sets bit 3 - Thursday
					| (Friday ? 1 : 0)			<< 4	// sets bit 4 - Friday
					| (Saturday ? 1 : 0)		<< 5	// sets bit 5 - Saturday
					| (Sunday ? 1 : 0)			<< 6;	// sets bit 6 - Sunday
			}
			// Bits above bit 6 are ignored, so reading the mask back can differ from the value
			// that was set.
			set
			{
				Monday		= (value & (1 << 0)) > 0; // tests bit 0 - Monday
				Tuesday		= (value & (1 << 1)) > 0; // tests bit 1 - Tuesday
				Wednesday	= (value & (1 << 2)) > 0; // tests bit 2 - Wednesday
				Thursday	= (value & (1 << 3)) > 0; // tests bit 3 - Thursday
				Friday		= (value & (1 << 4)) > 0; // tests bit 4 - Friday
				Saturday	= (value & (1 << 5)) > 0; // tests bit 5 - Saturday
				Sunday		= (value & (1 << 6)) > 0; // tests bit 6 - Sunday
			}
		}

		public int InternalRingToneNum { get; set; }

		public ZKBellType Type { get; set; }

		public int InternalBellDelay { get; set; }

		public int ExternalBellDelay { get; set; }
		
	}
}
