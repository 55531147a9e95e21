/*
 * Exception that keeps an integer error number next to its message and shows that number in
 * Message.
 */
using System;

namespace Galderex.Devices.ZK
{
	public class DeviceConnectionException : Exception
	{
		private int _ErrorNum;

		public DeviceConnectionException(int errorNum, string message) : base(message)
		{
			_ErrorNum = errorNum;
		}
		public DeviceConnectionException(int errorNum, string message, Exception innerException) : base(message, innerException)
		{
			_ErrorNum = errorNum;
		}

		/// <summary>
		/// Prefixes the stored number, so number 5 with message "timeout" reads "5: timeout".
		/// </summary>
		public override string Message => _ErrorNum + ": " + base.Message;
	}
}
