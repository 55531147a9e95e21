/*
 * Holds one user's credential data: fingerprint slots (ten by default), a face template, a
 * password and a card number. Fingerprints travel as one string joined by a separator. The string
 * constructor splits that string, and ToString rebuilds it from the non-empty slots only. Update
 * copies another template in only when Equals finds a difference, and then sets Modified so
 * callers can tell the data changed.
 */
using System;

namespace Galderex.Devices.ZK
{
	internal class ZKTemplate
	{
		private const string FP_SEPARATOR = "-MX-MX-";

		private string[] _Fingerprints;

		public bool Modified { get; set; }
		public string[] Fingerprints
		{
			get
			{
				return _Fingerprints;
			}
			set
			{
				_Fingerprints = value;
			}
		}
		public string Face { get; set; }
		public string Password { get; set; }
		public long? CardNumber { get; set; }
		public ZKTemplate()
		{
			// Fingerprints is always null at this point, so every template starts with ten null
			// slots. Chained constructors may then replace the array.
			if (Fingerprints == null) { Fingerprints = new string[10]; }
		}

		public ZKTemplate(string[] fingerprints) : this()
		{
			Fingerprints = fingerprints;
		}

		public ZKTemplate(string fingerprints) : this()
		{
			// Empty pieces are dropped, so "a-MX-MX--MX-MX-b" gives two entries, which are padded
			// to ten with nulls. More than ten pieces are kept as they are. Slot positions do not
			// survive a round trip through ToString, because fingerprints move into the leading
			// slots.
			Fingerprints = fingerprints.Split(new string[] { FP_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
			if (Fingerprints.Length < 10) { Array.Resize(ref _Fingerprints, 10); }
		}

		public ZKTemplate(string[] fingerprints, string password, long? cardNumber) : this()
		{
			Fingerprints = fingerprints;
			Password = password;
			CardNumber = cardNumber;
		}

		public ZKTemplate(string[] fingerprints, string password, long? cardNumber, string face) : this(fingerprints, password, cardNumber)
		{
			Face = face;
		}


		public override string ToString()
		{
			string result = "";
			for (int i = 0; i < Fingerprints.Length; i++)
			{
				if (Fingerprints[i] != null && Fingerprints[i] != "")
				{
					if (result != "") { result += FP_SEPARATOR; }
					result += Fingerprints[i];
				}
			}
			return result;
		}

		public bool HasFingerprint(int index)
		{
			return !string.IsNullOrEmpty(this.Fingerprints[index]);
		}

		public bool HasFace()
		{
			return !string.IsNullOrEmpty(this.Face);
		}

		public ZKTemplate Clone()
		{
			return new ZKTemplate((string[])Fingerprints.Clone(), Password, CardNumber, Face);
		}

		public void Update(ZKTemplate newTemplate)
		{
			// Equals compares every slot, the password, the card number and the face, so an
			// identical template leaves Modified untouched.
			if (Equals(newTemplate)) { return; }
			this.CardNumber = newTemplate.CardNumber;
			this.Face = newTemplate.Face;
			this.Password = newTemplate.Password;
			for (int i = 0; i < this.Fingerprints.Length; i++)
			{
				this.Fingerprints[i] = newTemplate.Fingerprints[i];
			}
			Modified = true;
		}
		public override bool Equals(object obj)
		{
			// If parameter is null return false.
			if (obj is null) { return false; }

			// If parameter cannot be cast to ZKTemplate return false.
			ZKTemplate t = obj as ZKTemplate;
			if (t == null) { return false; }

			if (this.Fingerprints.Length != t.Fingerprints.Length) { return false; }
			for (int i = 0; i < this.Fingerprints.Length; i++)
			{
				if (this.Fingerprints[i] != t.Fingerprints[i]) { return false; }
			}
			if (this.Password != t.Password) { return false; }
			if (this.CardNumber != t.CardNumber) { return false; }
			// Face is compared by value, and a null face matches only another null face.
			if ((Face != null && Face.Equals(t.Face) == false) || (Face == null && t.Face != null)) { return false; }

			return true;
		}

		public override int GetHashCode()
		{
			// A null Password or fingerprint slot adds nothing, and a fresh template has null in
			// every slot.
			int result = (Password?.GetHashCode() ?? 0) ^ CardNumber.GetHashCode();
			for (int i = 0; i < Fingerprints.Length; i++)
			{
				result = result ^ (Fingerprints[i]?.GetHashCode() ?? 0);
			}
			if (!string.IsNullOrEmpty(Face)) { result = result ^ Face.GetHashCode(); }
			return result;
		}
	}

}
