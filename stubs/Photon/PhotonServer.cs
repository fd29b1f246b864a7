// Stand-in for Photon PUN and the Photon server: plain, one local client and an in-process server with its room list. The server's rooms and the host's handle on them.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

// A room on the in-process server.
internal class ServerRoom
{
	public string name;
	public bool open = true;
	public bool visible = true;
	public int maxPlayers;
	public Hashtable properties = new Hashtable();
	public List<object> lobbyKeys = new List<object>();
	public List<PhotonPlayer> players = new List<PhotonPlayer>();
	public int nextActor = 1;
	public List<BufferedRpc> buffered = new List<BufferedRpc>();

	public bool IsFull { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }

	// The master client is the player who has been in the room longest.
	public PhotonPlayer Master
	{
		get
		{
			PhotonPlayer master = null;
			foreach (PhotonPlayer p in players)
			{
				if (master == null || p.ID < master.ID)
					master = p;
			}
			return master;
		}
	}

	// JoinRandomRoom's filter: open, visible, not full, the expected size, and only the
	// properties shown in the lobby can match.
	public bool Matches(Hashtable expected, byte expectedMaxPlayers)
	{
		if (!open || !visible || IsFull)
			return false;
		if (expectedMaxPlayers != 0 && maxPlayers != expectedMaxPlayers)
			return false;
		if (expected == null)
			return true;
		foreach (KeyValuePair<object, object> pair in expected)
		{
			object value;
			if (!lobbyKeys.Contains(pair.Key) || !properties.TryGetValue(pair.Key, out value) || !Equals(value, pair.Value))
				return false;
		}
		return true;
	}

	public PhotonPlayer PlayerNamed(string playerName)
	{
		foreach (PhotonPlayer p in players)
		{
			if (p.name == playerName && p != PhotonNetwork.player)
				return p;
		}
		return null;
	}
}

// An RPC sent buffered: its room replays it, in order, to a player who joins later.
internal class BufferedRpc
{
	public int viewID;
	public string methodName;
	public object[] args;

	public BufferedRpc(int viewID, string methodName, object[] args)
	{
		this.viewID = viewID;
		this.methodName = methodName;
		this.args = args;
	}
}

// The host's handle on the server: other players' rooms and players, which have no client here.
public static class PhotonServer
{
	// Puts another player's room in the list (open, visible; every property shown in the lobby).
	public static void AddRoom(string name, Hashtable props, byte maxPlayers, int playerCount)
	{
		if (PhotonNetwork.FindRoom(name) != null)
		{
			Debug.LogError("PhotonServer: a room named \"" + name + "\" already exists.");
			return;
		}
		ServerRoom room = new ServerRoom();
		room.name = name;
		room.maxPlayers = maxPlayers;
		if (props != null)
		{
			foreach (KeyValuePair<object, object> pair in props)
			{
				room.properties[pair.Key] = pair.Value;
				room.lobbyKeys.Add(pair.Key);
			}
		}
		for (int i = 1; i <= playerCount; i++)
			room.players.Add(new PhotonPlayer(room.nextActor++, name + " player " + i));
		PhotonNetwork.rooms.Add(room);
		PhotonNetwork.RoomListChanged();
	}

	// A simulated remote player joins the local client's room; null when it is closed or full.
	public static PhotonPlayer JoinRemotePlayer(string name)
	{
		Room room = PhotonNetwork.room;
		if (room == null)
		{
			Debug.LogError("PhotonServer: JoinRemotePlayer needs the local client in a room.");
			return null;
		}
		if (!room.server.open || room.server.IsFull)
			return null;
		PhotonPlayer player = new PhotonPlayer(room.server.nextActor++, name);
		room.server.players.Add(player);
		return player;
	}

	// A simulated remote player leaves: its networked objects go, and the master client passes on.
	public static void RemoveRemotePlayer(string name)
	{
		Room room = PhotonNetwork.room;
		PhotonPlayer player = room == null ? null : room.server.PlayerNamed(name);
		if (player == null)
		{
			Debug.LogError("PhotonServer: no remote player named \"" + name + "\" in the room.");
			return;
		}
		bool wasMaster = room.server.Master == player;
		room.server.players.Remove(player);
		foreach (PhotonView view in PhotonNetwork.LiveViews())
		{
			if (view.ownerId == player.ID)
				Object.Destroy(view.gameObject);
		}
		PhotonPlayer newMaster = wasMaster ? room.server.Master : null;
		PhotonNetwork.Answer(() =>
		{
			PhotonNetwork.Broadcast("OnPhotonPlayerDisconnected", player);
			if (newMaster != null)
				PhotonNetwork.Broadcast("OnMasterClientSwitched", newMaster);
		});
	}

	// A remote player's buffered RPC to a view (scene views have the same id on every client),
	// kept in its room for players who join it later.
	public static void BufferRpc(string roomName, int viewID, string methodName, params object[] args)
	{
		ServerRoom room = PhotonNetwork.FindRoom(roomName);
		if (room == null)
		{
			Debug.LogError("PhotonServer: no room named \"" + roomName + "\".");
			return;
		}
		room.buffered.Add(new BufferedRpc(viewID, methodName, args));
	}

	// What a remote player's PhotonNetwork.Instantiate makes appear on this client.
	public static GameObject InstantiateRemote(string playerName, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		Room room = PhotonNetwork.room;
		PhotonPlayer player = room == null ? null : room.server.PlayerNamed(playerName);
		if (player == null)
		{
			Debug.LogError("PhotonServer: no remote player named \"" + playerName + "\" in the room.");
			return null;
		}
		return PhotonNetwork.Spawn(prefabName, position, rotation, player.ID, data);
	}

	// A remote owner's update of a view: its scripts' OnPhotonSerializeView read the data.
	public static void Serialize(PhotonView view, double timestamp, params object[] data)
	{
		PhotonNetwork.SerializeView(view, new PhotonStream(false, data), new PhotonMessageInfo(timestamp));
	}
}
