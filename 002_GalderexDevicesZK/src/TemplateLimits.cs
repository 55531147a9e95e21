/*
 * Holds counts of cards, faces, palms and fingerprints. Reset, reachable only inside the assembly,
 * zeroes all four.
 */
namespace Galderex.Devices.ZK
{
	public class TemplateLimits
	{
		public int CardCount { get; set; }
		public int FaceCount { get; set; }
		public int PalmCount { get; set; }
		public int FingerprintCount { get; set; }

		internal void Reset()
		{
			CardCount = 0;
			FaceCount = 0;
			PalmCount = 0;
			FingerprintCount = 0;
		}

	}
}
