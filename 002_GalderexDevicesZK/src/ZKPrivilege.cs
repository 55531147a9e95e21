namespace Galderex.Devices.ZK
{
	/// <summary>
	/// A user's privilege on the terminal; AsInt is the device's privilege code and equals the
	/// ZKPrivilegeType value. Two privileges are equal when their codes are.
	/// </summary>
	public class ZKPrivilege
	{
		public ZKPrivilege() : this(ZKPrivilegeType.User)
		{
		}

		public ZKPrivilege(int privilege)
		{
			AsInt = privilege;
		}

		public ZKPrivilege(ZKPrivilegeType privilegeType)
		{
			PrivilegeType = privilegeType;
		}

		public ZKPrivilegeType PrivilegeType { get; private set; }

		public int AsInt
		{
			get
			{
				return (int)PrivilegeType;
			}
			set
			{
				PrivilegeType = (ZKPrivilegeType)value;
			}
		}

		public override bool Equals(object obj)
		{
			return obj is ZKPrivilege t && t.PrivilegeType == PrivilegeType;
		}

		public override int GetHashCode()
		{
			return PrivilegeType.GetHashCode();
		}

		public override string ToString()
		{
			return PrivilegeType.ToString();
		}
	}
}
