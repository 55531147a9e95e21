/*
 * Exception that carries a caller error number and, optionally, a device error code. Message joins
 * the number, a fixed description looked up from the code, and the original text, separated by
 * semicolons.
 */
using System;

namespace Galderex.Devices.ZK
{
	public class DeviceException : Exception
	{
		private readonly int _ErrorNum;

		public DeviceException(int errorNum, string message) : base(message)
		{
			_ErrorNum = errorNum;
		}

		public DeviceException(int errorNum, int zkErrorNumber, string message) : base(message)
		{
			_ErrorNum = errorNum;
			DeviceErrorNumber = zkErrorNumber;
		}

		public DeviceException(int errorNum, string message, Exception innerException) : base(message, innerException)
		{
			_ErrorNum = errorNum;
		}

		public DeviceException(int errorNum, int zkErrorNumber, string message, Exception innerException) : base(message, innerException)
		{
			_ErrorNum = errorNum;
			DeviceErrorNumber = zkErrorNumber;
		}
		/// <summary>
		/// Null when a constructor without a code was used. Because it is settable, assigning it
		/// later changes both DeviceError and Message.
		/// </summary>
		public int? DeviceErrorNumber { get; set; }

		public string DeviceError
		{
			get
			{
				// With no code this returns empty text, so Message still keeps the segment and
				// reads like "7; ; text".
				if (!DeviceErrorNumber.HasValue) return "";
				return this.GetZkErrorMessage(DeviceErrorNumber.Value);
			}
		}
		/// <summary>
		/// Example: number 7, code -4 and message "x" give "7; Space is not enough; x".
		/// </summary>
		public override string Message => _ErrorNum + "; " + DeviceError + "; " + base.Message;

		private string GetZkErrorMessage(int num)
		{
			// Codes -9 to -6, 2, 3 and any unlisted value all fall back to the same generic text.
			switch (num)
			{
				case -100: 
					return "Operation failed or data not exist";
				case -10: 
					return "Transmitted data length is incorrect";
				case -9: 
				case -8: 
				case -7: 
				case -6: 	
					return "Unknown error from SDK";
				case -5: 
					return "Data already exists";
				case -4: 
					return "Space is not enough";
				case -3: 
					return "Error size";
				case -2: 
					return "Error in file read/write";
				case -1: 
					return "SDK is not initialized and needs to be reconnected";
				case 0: 
					return "Data not found or data repeated";
				case 1: 
					return "Operation is correct";
				case 2: 
				case 3: 
					return "Unknown error from SDK";
				case 4: 
					return "Parameter is incorrect";
				case 101: 
					return "Error in allocating buffer";
				default:
					return "Unknown error from SDK";
			}
		}
	}
}
