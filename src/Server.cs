using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

public class Buffer {
	int index;
	byte[] array;

	public Buffer() {
		// A fixed 1024-byte array; writes do not grow it, so every write must fit in the space
		// left after index.
		array = new byte[1024];
		index = 0;
	}

	public Buffer(byte[] array) {
		this.array = array;
		index = 0;
	}

	public byte[] getArray() {
		return array;
	}

	public int getLength() {
		return index;
	}

	public void writeInt(int value) {
		var a = System.BitConverter.GetBytes(value);
		for (int i = 0; i < a.Length; i++) {
			array[index + i] = a[i];
		}
		index += a.Length;
	}

	public void writeFloat(float value) {
		var a = System.BitConverter.GetBytes(value);
		for (int i = 0; i < a.Length; i++) {
			array[index + i] = a[i];
		}
		index += a.Length;
	}

	public void writeChar(char value) {
		var a = System.BitConverter.GetBytes(value);
		for (int i = 0; i < a.Length; i++) {
			array[index + i] = a[i];
		}
		index += a.Length;
	}

	public void writeString(string value) {
		writeInt(value.Length);
		foreach (char token in value.ToCharArray()) {
			writeChar(token);
		}
	}

	public int readInt() {
		int r = System.BitConverter.ToInt32(array, index);
		// Advances by the fixed four bytes that BitConverter uses for an int, matching writeInt.
		index += 4;
		return r;
	}

	public float readFloat() {
		float r = System.BitConverter.ToSingle(array, index);
		index += 4;
		return r;
	}

	public char readChar() {
		char r = System.BitConverter.ToChar(array, index);
		index += 2;
		return r;
	}

	/// <summary>
	/// Reads back what writeString wrote: an int count, then that many two-byte chars.
	/// </summary>
	public string readString() {
		string r = string.Empty;
		int length = readInt();
		for (int i = 0; i < length; i++) {
			r += readChar();
		}
		return r;
	}
}

public class Server : MonoBehaviour {
	/// <summary>
	/// connections, IPs and ports are parallel lists; index i in each describes the same peer, so
	/// they must be added to together.
	/// </summary>
	List<int> connections;
	List<string> IPs;
	List<int> ports;
	int hostID;
	int selfChannelID;

	private void Start() {
		connections = new List<int>();
		IPs = new List<string>();
		ports = new List<int>();
		
		NetworkTransport.Init();

		ConnectionConfig config = new ConnectionConfig();
		selfChannelID = config.AddChannel(QosType.ReliableSequenced);

		HostTopology topology = new HostTopology(config, 64);
		// Port 49610 is the listening port that peers connect to; the topology allows up to 64
		// connections.
		hostID = NetworkTransport.AddHost(topology, 49610);
	}
	
	private void Update() {
		int recHostID;
		int connectionID;
		int channelID;
		byte[] receiveBuffer = new byte[1024];
		int bufferSize = 1024;
		int dataSize;
		byte error;

		NetworkEventType networkEventType = NetworkTransport.Receive(
			out recHostID, out connectionID, out channelID, receiveBuffer, bufferSize, out dataSize, out error);
		switch (networkEventType) {
			case NetworkEventType.ConnectEvent:
				// Each existing peer goes out in its own message, so the newcomer receives one
				// string-and-port record per peer already listed.
				for (int i = 0; i < connections.Count; i++) {
					Buffer b = new Buffer();
					b.writeString(IPs[i]);
					b.writeInt(ports[i]);
					NetworkTransport.Send(hostID, connectionID, channelID, b.getArray(), b.getLength(), out error);
				}

				int port;
				string ip;
				NetworkID network;
				NodeID dstNode;

				NetworkTransport.GetConnectionInfo(recHostID, connectionID, out ip, out port, out network, out dstNode, out error);

				// The newcomer is recorded only after the loop, so it is never sent its own
				// address.
				connections.Add(connectionID);
				IPs.Add(ip);
				ports.Add(port);

				break;

			case NetworkEventType.DisconnectEvent:
				int index = connections.IndexOf(connectionID);
				connections.RemoveAt(index);
				IPs.RemoveAt(index);
				ports.RemoveAt(index);
				break;
		}
	}
}
