/*
 * Holds one user fingerprint template with by-value Clone, Equals and GetHashCode over all four
 * properties.
 */
namespace Galderex.Devices.ZK
{
	/// <summary>
	/// One fingerprint template of a user; Index is the finger slot from 0 to 9.
	/// </summary>
	public class ZKFingerprint
	{
		public int Index { get; set; }
		public string Template { get; set; }
		public bool Valid { get; set; }
		public ZKFingerprintVer Version { get; set; }

		public ZKFingerprint Clone()
		{
			return new ZKFingerprint() { Index = Index, Template = Template, Valid = Valid, Version = Version };
		}

		public override bool Equals(object obj)
		{
			ZKFingerprint t = obj as ZKFingerprint;
			if (t is null) { return false; }
			// Strings compare by content here, so two null templates count as equal.
			return t.Index == Index && t.Template == Template && t.Valid == Valid && t.Version == Version;
		}

		public override int GetHashCode()
		{
			// A null Template hashes as the empty string, so it never throws.
			return Index.GetHashCode() ^ (Template ?? "").GetHashCode() ^ Valid.GetHashCode() ^ Version.GetHashCode();
		}
	}
}
