// Working replacement of the uLink networking calls the scripts make (server, clients and master server over TCP on this machine).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace uLink
{
	public enum NetworkPeerType { Disconnected, Server, Client }
	public enum NetworkStatus { Disconnected, Connecting, Connected, Disconnecting }
	public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }
	public enum NetworkConnectionError { NoError, ConnectionFailed, CreateSocketOrThreadFailure, AlreadyConnectedToAnotherServer }
	public enum NetworkDisconnection { Disconnected, LostConnection }

	public struct NetworkPlayer
	{
		public int id;
		public NetworkPlayer(int id) { this.id = id; }
		public static NetworkPlayer unassigned { get { return new NetworkPlayer(-1); } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkPlayer p && p.id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "player " + id; }
	}

	public struct NetworkViewID
	{
		public int id;
		public NetworkPlayer owner;
		// a view that no peer allocated is the local player's
		public bool isMine { get { return id == 0 || owner == Network.player; } }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
	}

	public class HostData
	{
		public string[] ip;
		public int port, connectedPlayers, playerLimit;
		public string gameType, gameName, comment;
		public override bool Equals(object o)
		{
			HostData h = o as HostData;
			return h != null && h.ip[0] == ip[0] && h.port == port && h.gameName == gameName && h.comment == comment
				&& h.connectedPlayers == connectedPlayers && h.playerLimit == playerLimit;
		}
		public override int GetHashCode() { return port; }
	}

	public class BitStream
	{
		internal List<object> values = new List<object>();
		int read;
		public bool isWriting { get; internal set; }
		public bool isReading { get { return !isWriting; } }
		internal void rewind() { read = 0; }
		void pass<T>(ref T v)
		{
			if (isWriting) values.Add(v);
			else if (read < values.Count) v = (T)values[read++];
		}
		public void Serialize(ref Vector3 v) { pass(ref v); }
		public void Serialize(ref Quaternion v) { pass(ref v); }
		public void Serialize(ref float v) { pass(ref v); }
		public void Serialize(ref int v) { pass(ref v); }
		public void Serialize(ref bool v) { pass(ref v); }
	}

	public class NetworkView : MonoBehaviour
	{
		public NetworkViewID viewID;
		public bool isMine { get { return viewID.isMine; } }
		public NetworkPlayer owner { get { return viewID.id == 0 ? Network.player : viewID.owner; } }
		public void RPC(string name, RPCMode mode, params object[] args) { Network.rpc(this, name, mode, args); }
		public void RPC<T>(string name, RPCMode mode, T arg) { RPC(name, mode, new object[] { arg }); }
	}
}
