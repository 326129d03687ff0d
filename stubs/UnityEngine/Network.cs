// Stand-in for the Unity engine (not rebuilt here): legacy networking between the client and the
// server object in one process. A message is delivered at the next frame, never inside RPC().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct NetworkPlayer
	{
		string id;
		// Host: a player of its own, as another machine would be.
		public NetworkPlayer(string guid) { id = guid; }
		public string guid { get { return id ?? "0"; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.guid == b.guid; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return !(a == b); }
		public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
		public override int GetHashCode() { return guid.GetHashCode(); }
		public override string ToString() { return guid; }
	}

	public enum RPCMode { Server }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPCAttribute : Attribute { }

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
	}

	public class NetworkView : Behaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.queue.Add(new Network.Message { Name = name, Args = args, ToServer = true });
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Network.queue.Add(new Network.Message { Name = name, Args = args, Target = target });
		}
	}

	public static class Network
	{
		internal class Message
		{
			public string Name;
			public object[] Args;
			public bool ToServer;
			// A server message such as OnPlayerConnected, called on every script of the server object.
			public bool Notice;
			public NetworkPlayer Target;
		}

		internal static List<Message> queue = new List<Message>();
		internal static GameObject server;
		static int serverPort;
		static bool connected;
		static NetworkPlayer local = new NetworkPlayer(Guid.NewGuid().ToString("N"));

		public static NetworkPlayer player { get { return local; } }

		// The server is the object whose script calls this.
		public static void InitializeServer(int connections, int listenPort, bool useNat)
		{
			server = Host.current.gameObject;
			serverPort = listenPort;
		}

		public static void Connect(string IP, int remotePort)
		{
			if (server == null || remotePort != serverPort || (IP != "127.0.0.1" && IP != "localhost"))
			{
				Debug.LogError("Failed to connect to " + IP + ":" + remotePort);
				return;
			}
			connected = true;
			queue.Add(new Message { Name = "OnPlayerConnected", Args = new object[] { local }, ToServer = true, Notice = true });
		}

		public static void Disconnect()
		{
			if (connected)
				CloseConnection(local, true);
		}

		// The server closes a player's connection.
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (target == local)
				connected = false;
			queue.Add(new Message { Name = "OnPlayerDisconnected", Args = new object[] { target }, ToServer = true, Notice = true });
		}

		// Delivers what was sent before this frame; a message to a player who is not connected is dropped.
		internal static void Deliver()
		{
			Message[] batch = queue.ToArray();
			queue.Clear();
			foreach (Message m in batch)
			{
				if (m.ToServer && server == null)
					continue;
				if (m.Notice)
				{
					foreach (MonoBehaviour mb in server.components.OfType<MonoBehaviour>())
						Host.Send(mb, m.Name, m.Args);
					continue;
				}
				if (!m.ToServer && (!connected || m.Target != local))
					continue;
				IEnumerable<GameObject> targets = m.ToServer ? new[] { server } : Host.Scene.Where(x => x != server && x.GetComponent<NetworkView>() != null);
				foreach (GameObject go in targets.ToArray())
					Call(go, m);
			}
		}

		static void Call(GameObject go, Message m)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
			{
				MethodInfo method = Host.Find(mb.GetType(), m.Name, m.Args.Length) ?? Host.Find(mb.GetType(), m.Name, m.Args.Length + 1);
				if (method == null || !method.IsDefined(typeof(RPCAttribute)))
					continue;
				object[] args = m.Args;
				if (method.GetParameters().Length > args.Length)
					args = args.Concat(new object[] { new NetworkMessageInfo { sender = local } }).ToArray();
				Host.Invoke(mb, method, args);
				return;
			}
			Debug.LogError("RPC call failed because the function '" + m.Name + "' does not exist in any script attached to " + go.name);
		}
	}
}
