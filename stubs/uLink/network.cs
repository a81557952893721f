// Working replacement of uLink's Network and MasterServer: server and clients are game processes joined over TCP
// on this machine; the master server is the HTTP stand-in in stubs/game_server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace uLink
{
	public static class Network
	{
		public static NetworkPeerType peerType;
		public static NetworkStatus status;
		public static NetworkPlayer player;
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		internal static int listen_port, player_limit;

		class peer
		{
			public TcpClient tcp;
			public StreamWriter writer;
			public NetworkPlayer player;
			public void send(string line) { try { lock (this) writer.WriteLine(line); } catch (Exception) { } }
		}
		class entry { public string line; public NetworkPlayer sender; public int view; }
		static TcpListener listener;
		static List<peer> peers = new List<peer>();
		static peer server_peer;
		static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		static Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
		static List<entry> buffer = new List<entry>();
		static int next_view, next_player;
		static float next_sync;

		static Network() { Engine.on_frame += pump; }
		internal static void post(Action a) { inbox.Enqueue(a); }

		/// <summary>
		/// Always true here, whereas uLink checks whether this machine actually has a public
		/// address.
		/// </summary>
		public static bool HavePublicAddress() { return true; }

		/// <summary>
		/// Listens on the loopback address only and ignores useNat, so only processes on this
		/// machine can join, unlike uLink, which accepts remote clients.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int port, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			try { listener = new TcpListener(IPAddress.Loopback, port); listener.Start(); }
			catch (Exception) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
			listen_port = port; player_limit = connections + 1;
			peerType = NetworkPeerType.Server; status = NetworkStatus.Connected;
			player = new NetworkPlayer(0); next_player = 1;
			TcpListener l = listener;
			new Thread(() =>
			{
				try { while (true) { TcpClient c = l.AcceptTcpClient(); post(() => accepted(c)); } }
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData host)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Client; status = NetworkStatus.Connecting;
			TcpClient tcp = new TcpClient();
			try { tcp.Connect(host.ip[0], host.port); }
			catch (Exception)
			{
				peerType = NetworkPeerType.Disconnected; status = NetworkStatus.Disconnected;
				post(() => Engine.Broadcast("uLink_OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.ConnectionFailed;
			}
			server_peer = open(tcp, new NetworkPlayer(0));
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(0); }
		public static void Disconnect(int timeout)
		{
			bool was_server = isServer;
			if (peerType == NetworkPeerType.Disconnected) return;
			if (listener != null) listener.Stop();
			foreach (peer p in peers) p.tcp.Close();
			if (server_peer != null) server_peer.tcp.Close();
			listener = null; server_peer = null; peers.Clear(); buffer.Clear(); views.Clear();
			peerType = NetworkPeerType.Disconnected; status = NetworkStatus.Disconnected;
			if (was_server) Engine.Broadcast("uLink_OnServerUninitialized", NetworkDisconnection.Disconnected);
		}

		static peer open(TcpClient tcp, NetworkPlayer who)
		{
			peer p = new peer { tcp = tcp, player = who, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
			StreamReader reader = new StreamReader(tcp.GetStream());
			new Thread(() =>
			{
				string line;
				try { while ((line = reader.ReadLine()) != null) { string l = line; post(() => received(p, l)); } }
				catch (Exception) { }
				post(() => closed(p));
			}) { IsBackground = true }.Start();
			return p;
		}

		static void accepted(TcpClient tcp)
		{
			if (!isServer || peers.Count + 1 >= player_limit) { tcp.Close(); return; }
			peer p = open(tcp, new NetworkPlayer(next_player++));
			peers.Add(p);
			p.send("welcome\t" + p.player.id);
			foreach (entry e in buffer) p.send(e.line);
			MasterServer.players(peers.Count + 1);
			Engine.Broadcast("uLink_OnPlayerConnected", p.player);
		}

		static void closed(peer p)
		{
			if (p == server_peer)
			{
				server_peer = null; views.Clear(); buffer.Clear();
				peerType = NetworkPeerType.Disconnected; status = NetworkStatus.Disconnected;
				Engine.Broadcast("uLink_OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
			}
			else if (peers.Remove(p))
			{
				MasterServer.players(peers.Count + 1);
				Engine.Broadcast("uLink_OnPlayerDisconnected", p.player);
			}
		}

		static void pump()
		{
			Action a;
			while (inbox.TryDequeue(out a)) a();
			if (peerType == NetworkPeerType.Disconnected || Time.time < next_sync) return;
			next_sync = Time.time + 0.05f;
			foreach (NetworkView v in live_views())
			{
				if (!v.isMine) continue;
				BitStream s = new BitStream { isWriting = true };
				bool any = false;
				foreach (Component c in v.GetComponents(typeof(MonoBehaviour)))
					if (c is MonoBehaviour m && Engine.call(m, "uLink_OnSerializeNetworkView", s, new NetworkMessageInfo { sender = player }) == null && s.values.Count > 0) any = true;
				if (any) send_all("sync\t" + v.viewID.id + "\t" + string.Join("\t", s.values.Select(encode)), null);
			}
		}
		static List<NetworkView> live_views()
		{
			foreach (int id in views.Where(p => !p.Value).Select(p => p.Key).ToList()) views.Remove(id);
			return views.Values.ToList();
		}

		static void send_all(string line, peer except)
		{
			if (isServer) { foreach (peer p in peers.ToList()) if (p != except) p.send(line); }
			else if (server_peer != null) server_peer.send(line);
		}

		static void received(peer from, string line)
		{
			string[] f = line.Split('\t');
			switch (f[0])
			{
				case "welcome":
					player = new NetworkPlayer(int.Parse(f[1]));
					status = NetworkStatus.Connected;
					Engine.Broadcast("uLink_OnConnectedToServer");
					break;
				case "inst":
					instantiated(f);
					if (isServer) { buffer.Add(new entry { line = line, sender = from.player, view = int.Parse(f[1]) }); send_all(line, from); }
					break;
				case "rpc":
					RPCMode mode = (RPCMode)int.Parse(f[2]);
					NetworkView v;
					if (isServer)
					{
						if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) buffer.Add(new entry { line = line, sender = from.player, view = int.Parse(f[1]) });
						if (mode != RPCMode.Server) send_all(line, from);
					}
					if (views.TryGetValue(int.Parse(f[1]), out v) && v) invoke(v, f[3], f.Skip(4).Select(decode).ToArray());
					break;
				case "sync":
					if (isServer) send_all(line, from);
					if (views.TryGetValue(int.Parse(f[1]), out v) && v && !v.isMine)
					{
						BitStream s = new BitStream { isWriting = false };
						s.values.AddRange(f.Skip(2).Select(decode));
						foreach (Component c in v.GetComponents(typeof(MonoBehaviour)))
							if (c is MonoBehaviour m) { s.rewind(); Engine.call(m, "uLink_OnSerializeNetworkView", s, new NetworkMessageInfo { sender = from.player }); }
					}
					break;
				case "destroy":
					if (views.TryGetValue(int.Parse(f[1]), out v) && v) UnityEngine.Object.Destroy(v.gameObject);
					break;
			}
		}

		static void invoke(NetworkView v, string name, object[] args)
		{
			foreach (Component c in v.GetComponents(typeof(MonoBehaviour))) if (c is MonoBehaviour m) Engine.call(m, name, args);
		}

		static GameObject instantiated(string[] f)
		{
			GameObject prefab;
			if (!Engine.prefabs.TryGetValue(f[3], out prefab)) { Debug.Log("uLink: no prefab named " + f[3]); return null; }
			Vector3 pos = (Vector3)decode(f[4]);
			Quaternion rot = (Quaternion)decode(f[5]);
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, pos, rot);
			NetworkView v = go.GetComponent<NetworkView>();
			v.viewID = new NetworkViewID { id = int.Parse(f[1]), owner = new NetworkPlayer(int.Parse(f[2])) };
			views[v.viewID.id] = v;
			return go;
		}

		/// <summary>
		/// The group argument is ignored here, while uLink files the new object under that group.
		/// </summary>
		public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, int group)
		{
			int id = player.id * 100000 + ++next_view;
			string line = "inst\t" + id + "\t" + player.id + "\t" + prefab.name + "\t" + encode(position) + "\t" + encode(rotation);
			GameObject go = instantiated(line.Split('\t'));
			if (isServer) buffer.Add(new entry { line = line, sender = player, view = id });
			send_all(line, null);
			return go;
		}

		internal static void rpc(NetworkView v, string name, RPCMode mode, object[] args)
		{
			string line = "rpc\t" + v.viewID.id + "\t" + (int)mode + "\t" + name + (args.Length > 0 ? "\t" : "") + string.Join("\t", args.Select(encode));
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer);
			if (peerType != NetworkPeerType.Disconnected && !(mode == RPCMode.Server && isServer))
			{
				if (isServer && (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)) buffer.Add(new entry { line = line, sender = player, view = v.viewID.id });
				send_all(line, null);
			}
			if (here) invoke(v, name, args);
		}

		public static void RemoveRPCs(NetworkPlayer p) { buffer.RemoveAll(e => e.sender == p && e.line.StartsWith("rpc")); }
		public static void DestroyPlayerObjects(NetworkPlayer p)
		{
			foreach (NetworkView v in live_views().Where(x => x.viewID.owner == p && x.viewID.id != 0))
			{
				buffer.RemoveAll(e => e.view == v.viewID.id);
				send_all("destroy\t" + v.viewID.id, null);
				UnityEngine.Object.Destroy(v.gameObject);
			}
		}

		static string encode(object o)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			switch (o)
			{
				case string s: return "s" + s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
				case int i: return "i" + i;
				case float x: return "f" + x.ToString("R", c);
				case bool b: return b ? "b1" : "b0";
				case Vector3 v: return "v" + string.Join(",", new[] { v.x, v.y, v.z }.Select(x => x.ToString("R", c)));
				case Quaternion q: return "q" + string.Join(",", new[] { q.x, q.y, q.z, q.w }.Select(x => x.ToString("R", c)));
			}
			return "s" + o;
		}
		static object decode(string t)
		{
			string r = t.Substring(1);
			Func<float[]> floats = () => r.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			switch (t[0])
			{
				case 'i': return int.Parse(r);
				case 'f': return float.Parse(r, CultureInfo.InvariantCulture);
				case 'b': return r == "1";
				case 'v': { float[] a = floats(); return new Vector3(a[0], a[1], a[2]); }
				case 'q': { float[] a = floats(); return new Quaternion(a[0], a[1], a[2], a[3]); }
			}
			return r.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
		}
	}

	public static class MasterServer
	{
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		static HostData[] hosts = new HostData[0];
		static string registered;

		static void post(string path, Dictionary<string, string> form, Action<string> done)
		{
			string url = "http://" + ipAddress + ":" + port + "/" + path;
			http.PostAsync(url, new FormUrlEncodedContent(form)).ContinueWith(t =>
			{
				string text = null;
				try { if (t.Result.IsSuccessStatusCode) text = t.Result.Content.ReadAsStringAsync().Result; } catch (Exception) { }
				Network.post(() =>
				{
					if (text == null) Engine.Broadcast("uLink_OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed);
					else if (done != null) done(text);
				});
			});
		}
		static Dictionary<string, string> me() { return new Dictionary<string, string> { { "ip", "127.0.0.1" }, { "port", Network.listen_port.ToString() } }; }

		public static void RegisterHost(string type, string name, string comment)
		{
			Dictionary<string, string> f = me();
			f["type"] = type; f["name"] = name ?? ""; f["comment"] = comment; f["limit"] = Network.player_limit.ToString();
			registered = ipAddress + ":" + port;
			post("register", f, null);
		}
		public static void UnregisterHost()
		{
			if (registered == null) return;
			registered = null;
			post("unregister", me(), null);
		}
		internal static void players(int count)
		{
			if (registered == null) return;
			Dictionary<string, string> f = me();
			f["connected"] = count.ToString();
			post("players", f, null);
		}
		public static void RequestHostList(string type)
		{
			post("list", new Dictionary<string, string> { { "type", type ?? "" } }, text =>
			{
				hosts = text.Split('\n').Where(l => l.Length > 0).Select(l => l.Split('\t')).Select(f => new HostData
				{
					ip = new[] { f[0] }, port = int.Parse(f[1]), gameName = f[2], comment = f[3],
					connectedPlayers = int.Parse(f[4]), playerLimit = int.Parse(f[5]), gameType = type
				}).ToArray();
			});
		}
		public static HostData[] PollHostList() { return hosts; }
		public static void ClearHostList() { hosts = new HostData[0]; }
	}
}
