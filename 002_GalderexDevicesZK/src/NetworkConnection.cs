namespace Galderex.Devices.ZK
{
	/// <summary>
	/// Network (TCP/IP) connection settings: the terminal's host and port, its comm password and
	/// device number; the counterpart of Serial232Connection.
	/// </summary>
	public class NetworkConnection : IConnection
	{
		public NetworkConnection(string host, int port, int password, int deviceNumber, int connectionTimeout)
		{
			Host = host;
			Port = port;
			Password = password;
			DeviceNumber = deviceNumber;
			ConnectionTimeout = connectionTimeout;
		}

		public ConnectionType TypeOfConnection => ConnectionType.NETWORK;

		public string Host { get; set; }

		public int Port { get; set; }

		public int Password { get; set; }

		public int DeviceNumber { get; set; }

		public int ConnectionTimeout { get; set; }
	}
}
