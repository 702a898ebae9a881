using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

public class ServerTests {
	[Fact]
	public void BufferReadsBackWhatWasWritten() {
		Buffer b = new Buffer();
		b.writeInt(-7);
		b.writeFloat(2.5f);
		b.writeChar('é');
		b.writeString("Zoë");
		// Expects 20 bytes: 4 for the int, 4 for the float, 2 for the char and 10 for the string,
		// that is 4 plus 2 per char.
		Assert.Equal(4 + 4 + 2 + 4 + 3 * 2, b.getLength());

		Buffer r = new Buffer(b.getArray());
		Assert.Equal(-7, r.readInt());
		Assert.Equal(2.5f, r.readFloat());
		Assert.Equal('é', r.readChar());
		Assert.Equal("Zoë", r.readString());
		Assert.Equal(b.getLength(), r.getLength());
	}

	[Fact]
	public void ServerIntroducesEachNewcomerToEarlierPeers() {
		Server server = new Server();
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		typeof(Server).GetMethod("Start", flags).Invoke(server, null);
		MethodInfo update = typeof(Server).GetMethod("Update", flags);
		List<UdpClient> peers = new List<UdpClient>();
		for (int n = 0; n < 4; n++) {
			if (n >= 2) {
				// A second datagram (n == 2) from a listed peer must not list it again; an empty one
				// (n == 3) disconnects it, so the last newcomer is not sent it.
				peers[0].Send(new byte[3 - n], 3 - n, "127.0.0.1", 49610);
				Thread.Sleep(100);
				update.Invoke(server, null);
			}
			UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			peer.Client.ReceiveTimeout = 2000;
			peer.Send(new byte[1], 1, "127.0.0.1", 49610);
			Thread.Sleep(100);
			update.Invoke(server, null);
			// n / 3 stays 0 until n reaches 3, then skips peers[0], which disconnected above.
			for (int i = n / 3; i < n; i++) {
				IPEndPoint from = null;
				Buffer b = new Buffer(peer.Receive(ref from));
				Assert.Equal("127.0.0.1", b.readString());
				Assert.Equal(((IPEndPoint)peers[i].Client.LocalEndPoint).Port, b.readInt());
			}
			Thread.Sleep(100);
			// Nothing beyond the expected introductions may arrive.
			Assert.Equal(0, peer.Available);
			peers.Add(peer);
		}
	}
}
