using System;

namespace Galderex.Devices.ZK
{
	/// <summary>
	/// One admin (super) log record: which admin did which operation to which user, and when.
	/// </summary>
	public class ZKAdminLog
	{
		public string AdminID { get; set; }
		public RSIPrivilegeTypes AdminPrivilege { get; set; }
		public ManipulationType Manipulation { get; set; }
		public string UserID { get; set; }
		public DateTime Time { get; set; }
	}
}
