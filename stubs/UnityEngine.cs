// Stand-in for Unity and its UNet transport: only the members that Server calls.
// NetworkTransport does the work on real UDP sockets.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking.Types;

namespace UnityEngine {
	public class MonoBehaviour {
	}
}

namespace UnityEngine.Networking.Types {
	public enum NetworkID { Invalid }
	public enum NodeID { Invalid }
}

namespace UnityEngine.Networking {
	public enum QosType { ReliableSequenced }
	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing }

	public class ConnectionConfig {
		int channels;

		public int AddChannel(QosType value) {
			return channels++;
		}
	}

	public class HostTopology {
		public int maxDefaultConnections;

		public HostTopology(ConnectionConfig config, int maxDefaultConnections) {
			this.maxDefaultConnections = maxDefaultConnections;
		}
	}

	public static class NetworkTransport {
		class Host {
			public Socket socket;
			public int max;
			public List<IPEndPoint> peers = new List<IPEndPoint>();
		}

		static List<Host> hosts = new List<Host>();

		public static void Init() {
		}

		public static int AddHost(HostTopology topology, int port) {
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.Bind(new IPEndPoint(IPAddress.Any, port));
			hosts.Add(new Host { socket = socket, max = topology.maxDefaultConnections });
			return hosts.Count - 1;
		}

		public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error) {
			connectionId = channelId = receivedSize = error = 0;
			for (hostId = 0; hostId < hosts.Count; hostId++) {
				Host host = hosts[hostId];
				while (host.socket.Poll(0, SelectMode.SelectRead)) {
					EndPoint from = new IPEndPoint(IPAddress.Any, 0);
					receivedSize = host.socket.ReceiveFrom(buffer, bufferSize, SocketFlags.None, ref from);
					connectionId = host.peers.IndexOf((IPEndPoint)from) + 1;
					if (connectionId > 0 && receivedSize > 0) {
						return NetworkEventType.DataEvent;
					}
					if (connectionId > 0) {
						// An empty datagram from a listed peer is its disconnect; its slot is freed.
						host.peers[connectionId - 1] = null;
						return NetworkEventType.DisconnectEvent;
					}
					int free = host.peers.IndexOf(null);
					if (free < 0 && host.peers.Count < host.max) {
						free = host.peers.Count;
						host.peers.Add(null);
					}
					if (free >= 0) {
						host.peers[free] = (IPEndPoint)from;
						connectionId = free + 1;
						receivedSize = 0;
						return NetworkEventType.ConnectEvent;
					}
				}
			}
			return NetworkEventType.Nothing;
		}

		/// <summary>
		/// The channel is ignored and each message goes out as one plain UDP datagram, without the
		/// retries and ordering that a ReliableSequenced channel gives in Unity.
		/// </summary>
		public static void Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error) {
			error = 0;
			Host host = hosts[hostId];
			host.socket.SendTo(buffer, size, SocketFlags.None, host.peers[connectionId - 1]);
		}

		public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port, out NetworkID network, out NodeID dstNode, out byte error) {
			IPEndPoint peer = hosts[hostId].peers[connectionId - 1];
			address = peer.Address.ToString();
			port = peer.Port;
			network = NetworkID.Invalid;
			dstNode = NodeID.Invalid;
			error = 0;
		}
	}
}
