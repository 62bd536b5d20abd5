using System.Net.Sockets;

namespace OzHardwareSimulator.Network
{
	public class StateObject 
	{
		// Size of receive buffer.
		public const int BufferSize = 65536;

		// Receive buffer.
		public byte[] buffer = new byte[BufferSize];

		public Socket workSocket = null;

		public int usedBytes = 0;
	}
}
