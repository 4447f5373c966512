// Stand-in for the engine's networking, not the engine's: one process a machine, peers over TCP on
// loopback. Each message is a kind, a view ID, a prefab name and a BitStream's bytes; what arrives
// is handed to the scripts between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	public enum NetworkConnectionError { NoError, ConnectionFailed, CreateSocketOrThreadFailure }
	public enum NetworkDisconnection { LostConnection, Disconnected }

	public struct NetworkPlayer
	{
		public string ipAddress;
		public int port;
	}

	public struct NetworkMessageInfo { }

	public class NetworkView : Behaviour
	{
		public bool isMine { get; internal set; } = true;	// Made on this machine
		internal int viewID;
	}

	public class BitStream
	{
		readonly BinaryWriter writer;
		readonly BinaryReader reader;

		// Writes when made without data, reads the data given.
		internal BitStream(byte[] data = null)
		{
			if (data == null)
				writer = new BinaryWriter(new MemoryStream());
			else
				reader = new BinaryReader(new MemoryStream(data));
		}

		internal byte[] bytes { get { return ((MemoryStream)writer.BaseStream).ToArray(); } }

		public void Serialize(ref bool value) { if (writer != null) writer.Write(value); else value = reader.ReadBoolean(); }
		public void Serialize(ref int value) { if (writer != null) writer.Write(value); else value = reader.ReadInt32(); }
		public void Serialize(ref float value) { if (writer != null) writer.Write(value); else value = reader.ReadSingle(); }
		public void Serialize(ref Vector3 v) { Serialize(ref v.x); Serialize(ref v.y); Serialize(ref v.z); }
		public void Serialize(ref Quaternion q) { Serialize(ref q.x); Serialize(ref q.y); Serialize(ref q.z); Serialize(ref q.w); }
	}

	public static class Network
	{
		const char Instantiation = 'I', State = 'S';

		sealed class Peer
		{
			public BinaryWriter writer;
			public NetworkPlayer player;
		}

		public static NetworkPlayer player;
		static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		static readonly List<Peer> peers = new List<Peer>();
		static readonly List<NetworkView> owned = new List<NetworkView>();
		static readonly Dictionary<int, NetworkView> copies = new Dictionary<int, NetworkView>();
		static int lastViewID;

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			// Listens on loopback only and ignores connections and useNat, where Unity's legacy
			// server listens on the network and limits connections.
			var listener = new TcpListener(IPAddress.Loopback, listenPort);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			player = new NetworkPlayer { ipAddress = IPAddress.Loopback.ToString(), port = listenPort };
			inbox.Enqueue(() => Engine.Broadcast("OnServerInitialized"));
			InBackground(() =>
			{
				while (true)
				{
					var tcp = listener.AcceptTcpClient();
					inbox.Enqueue(() => Join(tcp));
				}
			});
			return NetworkConnectionError.NoError;
		}

		// A client that joins gets every instantiation made here so far.
		static void Join(TcpClient tcp)
		{
			var peer = Open(tcp, p => Engine.Broadcast("OnPlayerDisconnected", p.player));
			foreach (var view in owned.Where(v => v))
				SendInstantiation(peer, view);
			Engine.Broadcast("OnPlayerConnected", peer.player);
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			var tcp = new TcpClient();
			try
			{
				// This stub connects synchronously and reports failure in the return value;
				// Unity's Network.Connect is asynchronous and reports a failed attempt through
				// OnFailedToConnect.
				tcp.Connect(IP, remotePort);
			}
			catch (Exception)
			{
				return NetworkConnectionError.ConnectionFailed;
			}
			inbox.Enqueue(() => Engine.Broadcast("OnConnectedToServer"));
			Open(tcp, p => Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection));
			return NetworkConnectionError.NoError;
		}

		static Peer Open(TcpClient tcp, Action<Peer> left)
		{
			var stream = tcp.GetStream();
			var end = (IPEndPoint)tcp.Client.RemoteEndPoint;
			var peer = new Peer { writer = new BinaryWriter(stream), player = new NetworkPlayer { ipAddress = end.Address.ToString(), port = end.Port } };
			peers.Add(peer);
			InBackground(() =>
			{
				var reader = new BinaryReader(stream);
				try
				{
					while (true)
					{
						var kind = reader.ReadChar();
						var viewID = reader.ReadInt32();
						var prefabName = reader.ReadString();
						var data = reader.ReadBytes(reader.ReadInt32());
						inbox.Enqueue(() => Receive(kind, viewID, prefabName, new BitStream(data)));
					}
				}
				catch (IOException) { }
				inbox.Enqueue(() =>
				{
					peers.Remove(peer);
					left(peer);
				});
			});
			return peer;
		}

		/// <summary>
		/// The group argument is ignored here, unlike Unity, where it sets the network group of the
		/// instantiation.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			var go = (GameObject)Object.Instantiate(prefab, position, rotation);
			var view = go.GetComponent<NetworkView>();
			view.viewID = ++lastViewID;
			owned.Add(view);
			foreach (var peer in peers)
				SendInstantiation(peer, view);
			SendToScripts(go, "OnNetworkInstantiate");
			return go;
		}

		static void SendInstantiation(Peer peer, NetworkView view)
		{
			var stream = new BitStream();
			stream.Serialize(ref view.transform.position);
			stream.Serialize(ref view.transform.rotation);
			Send(peer, Instantiation, view.viewID, view.gameObject.name, stream);
		}

		// A peer's object is copied from the prefab of the same name; its state comes with each frame.
		static void Receive(char kind, int viewID, string prefabName, BitStream stream)
		{
			NetworkView view;
			if (kind == Instantiation)
			{
				var position = Vector3.zero;
				var rotation = Quaternion.identity;
				stream.Serialize(ref position);
				stream.Serialize(ref rotation);
				var go = (GameObject)Object.Instantiate(GameObject.all.First(g => g.prefab && g.name == prefabName), position, rotation);
				view = go.GetComponent<NetworkView>();
				view.isMine = false;
				view.viewID = viewID;
				copies[viewID] = view;
				SendToScripts(go, "OnNetworkInstantiate");
			}
			else if (copies.TryGetValue(viewID, out view) && view)
				SendToScripts(view.gameObject, "OnSerializeNetworkView", stream);
		}

		// At the end of each frame the owner sends the state of what it made to every peer.
		internal static void SerializeOwned()
		{
			if (peers.Count == 0)
				return;
			// Each owned view's state goes out on every frame, with no send rate or
			// state-synchronization setting such as Unity's NetworkView has.
			foreach (var view in owned.Where(v => v))
			{
				var stream = new BitStream();
				SendToScripts(view.gameObject, "OnSerializeNetworkView", stream);
				foreach (var peer in peers)
					Send(peer, State, view.viewID, "", stream);
			}
		}

		internal static void Poll()
		{
			Action received;
			while (inbox.TryDequeue(out received))
				received();
		}

		static void SendToScripts(GameObject go, string message, BitStream stream = null)
		{
			foreach (var c in go.components.ToArray())
				if (stream == null)
					Engine.Send(c, message, new NetworkMessageInfo());
				else
					Engine.Send(c, message, stream, new NetworkMessageInfo());
		}

		static void Send(Peer peer, char kind, int viewID, string prefabName, BitStream stream)
		{
			var data = stream.bytes;
			try
			{
				peer.writer.Write(kind);
				peer.writer.Write(viewID);
				peer.writer.Write(prefabName);
				peer.writer.Write(data.Length);
				peer.writer.Write(data);
				peer.writer.Flush();
			}
			catch (IOException) { }	// The peer has left; its reader tells the scripts
		}

		static void InBackground(ThreadStart run)
		{
			new Thread(run) { IsBackground = true }.Start();
		}
	}
}
