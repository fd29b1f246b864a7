// Stand-in for Photon PUN and the Photon server: plain, one local client and an in-process server with its room list. The small types.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
	}
}

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational
}

public enum DisconnectCause
{
	ExceptionOnConnect,
	DisconnectByClientTimeout
}

public class TypedLobby
{
}

public class RoomOptions
{
	public bool IsOpen = true;
	public bool IsVisible = true;
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class PhotonPlayer
{
	public string name;

	internal PhotonPlayer(int id, string name)
	{
		ID = id;
		this.name = name;
	}

	// The actor number in the room; -1 for the local player outside a room.
	public int ID { get; internal set; }
}

// A room as the lobby lists it.
public class RoomInfo
{
	internal readonly ServerRoom server;

	internal RoomInfo(ServerRoom server)
	{
		this.server = server;
	}

	public string name { get { return server.name; } }
	public int playerCount { get { return server.players.Count; } }
	public int maxPlayers { get { return server.maxPlayers; } }
	public bool open { get { return server.open; } }
	public bool visible { get { return server.visible; } }
}

// The room the local client is in (PhotonNetwork.room): live, and open and visible are set on the server.
public class Room : RoomInfo
{
	internal Room(ServerRoom server) : base(server)
	{
	}

	public new bool open
	{
		get { return server.open; }
		set { server.open = value; }
	}

	public new bool visible
	{
		get { return server.visible; }
		set { server.visible = value; }
	}
}

public class PhotonStream
{
	readonly bool writing;
	readonly List<object> data;
	int readIndex;

	public PhotonStream(bool isWriting, object[] incomingData)
	{
		writing = isWriting;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return writing; } }

	public void SendNext(object obj)
	{
		if (!writing)
		{
			UnityEngine.Debug.LogError("PhotonStream: SendNext on a reading stream.");
			return;
		}
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (writing)
		{
			UnityEngine.Debug.LogError("PhotonStream: ReceiveNext on a writing stream.");
			return null;
		}
		if (readIndex >= data.Count)
		{
			UnityEngine.Debug.LogError("PhotonStream: ReceiveNext past the end of the received data.");
			return null;
		}
		return data[readIndex++];
	}
}

public struct PhotonMessageInfo
{
	// Server time of the sending, in seconds.
	public readonly double timestamp;

	public PhotonMessageInfo(double timestamp)
	{
		this.timestamp = timestamp;
	}
}
