// Stand-in for the Unity player: the program's start. It calls Server's Start once, then
// Update about 60 times a second, as the engine does, until the process is stopped.
using System.Reflection;
using System.Threading;

public static class Player {
	public static void Main() {
		Server server = new Server();
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		typeof(Server).GetMethod("Start", flags).Invoke(server, null);
		MethodInfo update = typeof(Server).GetMethod("Update", flags);
		while (true) {
			update.Invoke(server, null);
			Thread.Sleep(16);
		}
	}
}
