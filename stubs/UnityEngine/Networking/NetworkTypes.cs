// Stand-in for the enums and settings of Unity's UNet low-level API (UnityEngine.Networking):
// NetworkError, NetworkEventType, QosType, ConnectionAcksType, GlobalConfig, ConnectionConfig and
// HostTopology, as IxvotraNet.cs uses them. NetworkTransport (beside this file) reads the few settings
// it needs (channels, DisconnectTimeout, connection count); the rest are kept only.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	// The error the transport gives back as a byte; 0 is no error.
	public enum NetworkError
	{
		Ok,
		WrongHost,
		WrongConnection,
		WrongChannel,
		NoResources,
		BadMessage,
		Timeout,
		MessageToLong,
		WrongOperation,
		DNSFailure = 11
	}

	public enum NetworkEventType
	{
		DataEvent,
		ConnectEvent,
		DisconnectEvent,
		Nothing
	}

	public enum QosType
	{
		Unreliable,
		Reliable = 3,
		ReliableFragmented,
		ReliableSequenced
	}

	public enum ConnectionAcksType
	{
		Acks128 = 4
	}

	public class GlobalConfig
	{
		public uint ThreadAwakeTimeout = 1;
	}

	public class ConnectionConfig
	{
		public ushort MaxSentMessageQueueSize = 128;
		public uint MinUpdateTimeout = 10;
		public ushort PacketSize = 1440;
		public ushort FragmentSize = 500;
		public byte NetworkDropThreshold = 5;
		public byte OverflowDropThreshold = 5;
		// Milliseconds without a packet from the peer before the connection is dropped.
		public uint DisconnectTimeout = 2000;
		public ConnectionAcksType AcksType = ConnectionAcksType.Acks128;
		public uint AckDelay = 33;
		public uint SendDelay = 10;

		internal readonly List<QosType> m_Channels = new List<QosType>();

		// Channel ids are given out in call order from 0.
		public byte AddChannel(QosType value)
		{
			m_Channels.Add(value);
			return (byte)(m_Channels.Count - 1);
		}
	}

	public class HostTopology
	{
		public ConnectionConfig DefaultConfig { get; private set; }
		public int MaxDefaultConnections { get; private set; }

		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			DefaultConfig = defaultConfig;
			MaxDefaultConnections = maxDefaultConnections;
		}
	}
}
