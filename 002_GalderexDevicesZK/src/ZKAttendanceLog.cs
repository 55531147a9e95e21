using System;

namespace Galderex.Devices.ZK
{
	/// <summary>
	/// One attendance record: who registered, when, how and with which work code.
	/// </summary>
	public class ZKAttendanceLog
	{
		public string UserID { get; set; }
		public DateTime RegistrationTime { get; set; }
		public RegistrationTypes RegistrationType { get; set; }
		public VerificationTypes VerificationType { get; set; }
		public int JobCode { get; set; }
	}
}
