/*
 * Models a device user and a work code. ZKUser carries identity, privilege, time zones,
 * credentials and a list of fingerprints, and compares by value across these. Clone produces
 * independent copies of the fingerprints and time zones. Only the parameterless constructor
 * registers validation rules through the business-object base class; the other constructors set
 * fields directly. ZKWorkCode pairs a numeric code with a name and compares by both.
 */
using Galderex.Common.BusinessObjects.BusinessRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Galderex.Devices.ZK
{
    [Serializable]
    public class ZKUser : Common.BusinessObjects.BusinessObject
    {
        public ushort InternalID { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool isUserNameSupported { get; set; }
        public int Threshold { get; set; }
        public int[] TimeZones { get; set; }
        public List<ZKFingerprint> Fingerprints { get; set; } = new List<ZKFingerprint>();
        public ZKPrivilege Privilege { get; set; }
        public string Face { get; set; }
        public string[] Palm { get; set; }
        public string Password { get; set; }
        public long? CardNumber { get; set; }
        public VerificationTypes TypeOfVerification { get; set; }
        /// <summary>
        /// The ten-argument constructor fills this and InternalID with the same value. Equals and
        /// Clone use neither of them.
        /// </summary>
        public int InternalId { get; set; }
        #region ---Constructors
        public ZKUser(
			string userID, string userName, bool userNameSupported, bool userEnabled,
			ZKPrivilege userPrivilege, int[] timeZones, VerificationTypes verType, string password = null)
		{
			this.ID = userID;
			this.Name = userName;
			this.isUserNameSupported = userNameSupported;
			this.Enabled = userEnabled;
			this.Privilege = userPrivilege;
			this.TimeZones = timeZones;
			this.TypeOfVerification = verType;
			this.Password = password;
		}

		public ZKUser(
			ushort internalID,
			string userID, string userName, bool userNameSupported, bool userEnabled,
			ZKPrivilege userPrivilege, int[] timeZones, VerificationTypes verType,
			string password, long? cardNumber) : this(
				userID, userName, userNameSupported, userEnabled, userPrivilege, timeZones, verType, password)
		{
			this.InternalID = internalID;
			this.InternalId = internalID;
			this.CardNumber = cardNumber;
		}
		private ZKUser(
			string userID, string userName, bool userNameSupported, bool userEnabled,
			ZKPrivilege userPrivilege, int[] timeZones, VerificationTypes verType,
			string password, long? cardNumber, string face) : this(
				userID, userName, userNameSupported, userEnabled, userPrivilege, timeZones, verType, password)
		{
			this.CardNumber = cardNumber;
			this.Face = face;
		}
		/// <summary>
		/// Enabled defaults to true only here; the other constructors take it as an argument.
		/// </summary>
		public ZKUser()
        {
            this.Enabled = true;
            AddRule(new ValidateRange("ID", 1, 9999999999, ValidationDataType.Decimal));
            AddRule(new ValidateLength("Name", 0, 50, true));
            AddRule(new ValidateObjectType("Privilege", typeof(ZKPrivilege)));
        }
        #endregion

        #region ---Overrides

        public ZKUser Clone()
		{
			// Time zones go in as null and are copied afterwards, and the privilege is rebuilt
			// from its type. The clone therefore shares no time-zone array or privilege object
			// with the original. Palm, InternalID and InternalId are not carried over.
			ZKUser result = new ZKUser(
				ID, Name, isUserNameSupported, Enabled,
				 new ZKPrivilege(Privilege.PrivilegeType), null, TypeOfVerification, Password, CardNumber, Face);
			if (Fingerprints.Any()) { result.Fingerprints.AddRange(Fingerprints.Select(f => f.Clone())); }
			if (TimeZones != null) { result.TimeZones = (int[])TimeZones.Clone(); }
			result.Threshold = Threshold;
			return result;
		}

		public override bool Equals(Object obj)
        {
            ZKUser t = obj as ZKUser;
            if (t == null) { return false; }
            if (!t.ID.Equals(ID)) { return false; }
            if (t.Name is not null && !t.Name.Equals(Name) || t.Name is null && Name is not null) { return false; }
            if (!t.isUserNameSupported.Equals(isUserNameSupported)) { return false; }
            if (!t.Enabled.Equals(Enabled)) { return false; }
            if (!t.Threshold.Equals(Threshold)) { return false; }
            if (!t.Privilege.Equals(Privilege)) { return false; }
            if (!t.TimeZones.ValuesEqual(TimeZones)) { return false; }
            if (t.Password != Password) { return false; }
            if (t.CardNumber != CardNumber) { return false; }
            if (t.Face != Face) { return false; }
            if (t.Fingerprints.Count != Fingerprints.Count) { return false; }
            // Once the counts match, each of the other user's fingerprints is paired with this
            // user's fingerprint that has the same Index. Matching is by index, not by list
            // position, so list order does not matter.
            return t.Fingerprints.All(
                x => x.Equals(
                    Fingerprints.FirstOrDefault(
                        y => y.Index.Equals(x.Index))));
        }

        public override int GetHashCode()
        {
            // TimeZones is hashed by its contents through the structural comparer, so two arrays
            // holding the same values hash alike. Face is mixed in only when it is non-empty.
            int result = ID.GetHashCode() ^ Name.GetHashCode() ^ isUserNameSupported.GetHashCode() ^ Enabled.GetHashCode() ^ Threshold.GetHashCode()
                ^ Privilege.GetHashCode() ^ StructuralComparisons.StructuralEqualityComparer.GetHashCode(TimeZones) ^ Password.GetHashCode() ^ CardNumber.GetHashCode();
            if (!string.IsNullOrEmpty(Face)) { result = result ^ Face.GetHashCode(); }
			// XOR makes the fingerprint contribution independent of list order, in line with
			// Equals matching fingerprints by Index.
			foreach (var fp in Fingerprints) { result = result ^ fp.GetHashCode(); }
            return result;
        }
		#endregion ---Overrides
	}

	public class ZKWorkCode
	{
		public int Code { get; set; }
		public string Name { get; set; }

		public ZKWorkCode()
		{
		}
		public ZKWorkCode(int code, string name)
		{
			Code = code;
			Name = name;
		}
		public override bool Equals(object obj)
		{
			if (obj is null) { return false; }
			ZKWorkCode t = obj as ZKWorkCode;
			if (t is null) { return false; }
			if (!Code.Equals(t.Code)) { return false; }
			if (!Name.Equals(t.Name)) { return false; }
			return true;
		}
		public override int GetHashCode()
		{
			// Both Code and Name feed the hash, the same two fields that Equals compares.
			return Code.GetHashCode() ^ Name.GetHashCode();
		}

		public ZKWorkCode Clone()
		{
			return new ZKWorkCode(Code, Name);
		}
		public bool Validate()
		{
			return true;
		}
	}
}
