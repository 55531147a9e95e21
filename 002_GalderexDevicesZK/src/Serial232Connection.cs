/*
 * Describes a serial connection to a device, reported through IConnection as
 * ConnectionType.SERIAL232. It holds the port number, device number, baud rate and timeout. Port
 * and device number are validated in the constructor and again in their setters, so invalid values
 * throw a plain Exception either way.
 */
using System;

namespace Galderex.Devices.ZK
{
	public class Serial232Connection : IConnection
	{
		private int _SerialPort = 0;
		private int _DeviceNumber = 0;
		private int _ConnectionTimeout = 6;
		private const int TRUE = 1;
		private const int FALSE = 0;


		/// <summary>
		/// Uses a timeout of 6, the same as the field's initial value.
		/// </summary>
		public Serial232Connection(int serialPort, int deviceNum, BaudRates rate) : this(serialPort, deviceNum, rate, 6)
		{
		}

		public Serial232Connection(int serialPort, int deviceNum, BaudRates rate, int connectionTimeout)
		{
			if (serialPort <= 0)
			{
				throw new Exception("Invalid serial port number");
			}

			// Only negative numbers are rejected here. The DeviceNumber setter also rejects values
			// above 999, so 1000 passes this check but then throws there.
			if (deviceNum < 0)
			{
				throw new Exception("Invalid device number");
			}

			this.SerialPort = serialPort;
			this.DeviceNumber = deviceNum;
			this.BoudRate = rate;
			this.ConnectionTimeout = connectionTimeout;
		}


		public  ConnectionType TypeOfConnection => ConnectionType.SERIAL232;

		public int SerialPort
		{
			get
			{
				return _SerialPort;
			}
			set
			{
				if (value <= 0)
				{
					throw new Exception("Invalid serial port number");
				}
				_SerialPort = value;
			}
		}

		public int DeviceNumber
		{
			get
			{
				return _DeviceNumber;
			}
			set
			{
				if (value < 0 || value > 999)
				{
					throw new Exception("Invalid device number");
				}
				_DeviceNumber = value;
			}
		}

		public BaudRates BoudRate
		{
			get;
			set;
		}

		/// <summary>
		/// No range check, so zero or negative values are stored as given.
		/// </summary>
		public int ConnectionTimeout
		{
			get
			{
				return _ConnectionTimeout;
			}
			set
			{
				_ConnectionTimeout = value;
			}
		}
	}
}
