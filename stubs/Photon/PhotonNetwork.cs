// Stand-in for Photon PUN and the Photon server: plain, one local client and an in-process server with its room list. The client.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Imitates the PUN client for one local player. It handles connecting, the lobby, and creating,
/// joining and leaving rooms kept in an in-process list, and it spawns prefabs whose PhotonViews
/// get ids from its own registry. Server replies are posted to a later frame through Answer, which
/// drops them once a reset or a lost connection has changed the epoch. Results reach scripts by
/// method name through Broadcast. Once a connect has started, a per-frame tick drops the connection
/// whenever the internet is unreachable.
/// </summary>
public static class PhotonNetwork
{
	enum ClientState { Disconnected, Connecting, Connected, Joining, Joined, Leaving }

	public static PhotonLogLevel logLevel;
	public static bool autoJoinLobby;
	public static bool automaticallySyncScene;
	public static bool UseRpcMonoBehaviourCache;

	internal static readonly List<ServerRoom> rooms = new List<ServerRoom>();
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

	static ClientState state;
	static bool lobby;
	static Room currentRoom;
	static PhotonPlayer localPlayer;
	static int lastViewId;
	// Bumped on reset and when the connection drops: server answers still on their way are lost.
	static int epoch;
	static int resets;
	static bool tickerArmed;

	static PhotonNetwork()
	{
		UnityHost.OnReset += Clear;
		Clear();
	}

	static void Clear()
	{
		logLevel = PhotonLogLevel.ErrorsOnly;
		automaticallySyncScene = false;
		UseRpcMonoBehaviourCache = false;
		rooms.Clear();
		views.Clear();
		state = ClientState.Disconnected;
		lobby = false;
		currentRoom = null;
		localPlayer = new PhotonPlayer(-1, string.Empty);
		lastViewId = 0;
		epoch++;
		resets++;
		tickerArmed = false;
	}

	public static bool connected
	{
		get { return state != ClientState.Disconnected && state != ClientState.Connecting; }
	}

	public static bool insideLobby { get { return lobby; } }

	public static Room room { get { return currentRoom; } }

	public static PhotonPlayer player { get { return localPlayer; } }

	public static string playerName
	{
		get { return localPlayer.name; }
		set { localPlayer.name = value; }
	}

	public static bool isMasterClient
	{
		get { return currentRoom != null && currentRoom.server.Master == localPlayer; }
	}

	internal static bool inRoom { get { return currentRoom != null; } }

	// ---- connection, lobby and rooms ----

	public static bool ConnectUsingSettings(string gameVersion)
	{
		// gameVersion is ignored here, unlike PUN, which keeps clients with different game
		// versions apart.
		if (state != ClientState.Disconnected)
			return false;
		state = ClientState.Connecting;
		ArmTicker();
		Answer(() =>
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				state = ClientState.Disconnected;
				Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			state = ClientState.Connected;
			Broadcast("OnConnectedToPhoton");
			ToMaster();
		});
		return true;
	}

	// On the master server: into the lobby (a frame later).
	static void ToMaster()
	{
		Answer(() =>
		{
			if (state != ClientState.Connected)
				return;
			lobby = true;
			Broadcast("OnJoinedLobby");
			Broadcast("OnReceivedRoomListUpdate");
		});
	}

	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		foreach (ServerRoom r in rooms)
		{
			if (r.visible)
				list.Add(new RoomInfo(Snapshot(r)));
		}
		return list.ToArray();
	}

	static ServerRoom Snapshot(ServerRoom r)
	{
		ServerRoom copy = new ServerRoom();
		copy.name = r.name;
		copy.open = r.open;
		copy.visible = r.visible;
		copy.maxPlayers = r.maxPlayers;
		foreach (KeyValuePair<object, object> pair in r.properties)
			copy.properties[pair.Key] = pair.Value;
		copy.lobbyKeys.AddRange(r.lobbyKeys);
		copy.players.AddRange(r.players);
		copy.nextActor = r.nextActor;
		return copy;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (state != ClientState.Connected)
		{
			Debug.LogError("JoinRandomRoom failed: the client is not on the master server (not connected, or in or entering a room).");
			return false;
		}
		state = ClientState.Joining;
		Answer(() =>
		{
			ServerRoom found = null;
			foreach (ServerRoom r in rooms)
			{
				if (r.Matches(expectedCustomRoomProperties, expectedMaxPlayers))
				{
					found = r;
					break;
				}
			}
			if (found == null)
			{
				state = ClientState.Connected;
				Broadcast("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } });
				return;
			}
			List<BufferedRpc> cached = new List<BufferedRpc>(found.buffered);
			Enter(found);
			Broadcast("OnJoinedRoom");
			// The room's buffered RPCs come right after the join, before any this client sends.
			foreach (BufferedRpc rpc in cached)
			{
				PhotonView view = FindView(rpc.viewID);
				if (view == null)
					Debug.LogWarning("Buffered RPC \"" + rpc.methodName + "\" dropped: no PhotonView " + rpc.viewID + " on this client.");
				else
					view.Receive(rpc.methodName, rpc.args);
			}
		});
		return true;
	}

	/// <summary>
	/// typedLobby is ignored in this stub: every room goes into the one room list.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (state != ClientState.Connected)
		{
			Debug.LogError("CreateRoom failed: the client is not on the master server (not connected, or in or entering a room).");
			return false;
		}
		state = ClientState.Joining;
		Answer(() =>
		{
			string name = roomName ?? Guid.NewGuid().ToString();
			if (FindRoom(name) != null)
			{
				state = ClientState.Connected;
				Broadcast("OnPhotonCreateRoomFailed", new object[] { new object[] { (short)32766, "A game with the specified id already exist." } });
				return;
			}
			RoomOptions options = roomOptions ?? new RoomOptions();
			ServerRoom r = new ServerRoom();
			r.name = name;
			r.open = options.IsOpen;
			r.visible = options.IsVisible;
			r.maxPlayers = options.MaxPlayers;
			if (options.CustomRoomProperties != null)
			{
				foreach (KeyValuePair<object, object> pair in options.CustomRoomProperties)
					r.properties[pair.Key] = pair.Value;
			}
			if (options.CustomRoomPropertiesForLobby != null)
				r.lobbyKeys.AddRange(options.CustomRoomPropertiesForLobby);
			rooms.Add(r);
			Enter(r);
			Broadcast("OnJoinedRoom");
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (state != ClientState.Joined)
		{
			Debug.LogWarning("LeaveRoom: the client is not in a room.");
			return false;
		}
		state = ClientState.Leaving;
		Answer(() =>
		{
			Exit();
			state = ClientState.Connected;
			Broadcast("OnLeftRoom");
			// From the game server back to the master server takes a few round trips.
			float due = Time.time + 0.5f;
			Action back = null;
			back = () => { if (Time.time < due) Answer(back); else ToMaster(); };
			Answer(back);
		});
		return true;
	}

	static void Enter(ServerRoom r)
	{
		lobby = false;
		localPlayer.ID = r.nextActor++;
		r.players.Add(localPlayer);
		currentRoom = new Room(r);
		state = ClientState.Joined;
	}

	static void Exit()
	{
		if (currentRoom == null)
			return;
		ServerRoom r = currentRoom.server;
		r.players.Remove(localPlayer);
		if (r.players.Count == 0)
			rooms.Remove(r);
		currentRoom = null;
		localPlayer.ID = -1;
	}

	// The connection is lost (no internet): out of the room and the lobby, as PUN reports it.
	static void Drop()
	{
		epoch++;
		Exit();
		lobby = false;
		state = ClientState.Disconnected;
		Broadcast("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
		Broadcast("OnDisconnectedFromPhoton");
	}

	internal static ServerRoom FindRoom(string name)
	{
		foreach (ServerRoom r in rooms)
		{
			if (r.name == name)
				return r;
		}
		return null;
	}

	internal static void RoomListChanged()
	{
		if (lobby)
			Answer(() => { if (lobby) Broadcast("OnReceivedRoomListUpdate"); });
	}

	// ---- networked objects ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	/// <summary>
	/// The group argument is ignored here, unlike PUN, where it sets the interest group of the
	/// spawned object.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (currentRoom == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate(\"" + prefabName + "\") failed: the client is not in a room.");
			return null;
		}
		return Spawn(prefabName, position, rotation, localPlayer.ID, data);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient)
		{
			Debug.LogError("PhotonNetwork.InstantiateSceneObject(\"" + prefabName + "\") failed: only the master client in a room can.");
			return null;
		}
		return Spawn(prefabName, position, rotation, 0, data);
	}

	internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork: no prefab named \"" + prefabName + "\" in Resources.");
			return null;
		}
		if (prefab.GetComponent<PhotonView>() == null)
		{
			Debug.LogError("PhotonNetwork: the prefab \"" + prefabName + "\" has no PhotonView.");
			return null;
		}
		return UnityEngine.Object.InstantiateWith(prefab, position, rotation, clone =>
		{
			List<PhotonView> found = new List<PhotonView>();
			CollectViews(clone.transform, found);
			foreach (PhotonView view in found)
			{
				view.ownerId = owner;
				view.instantiationData = data;
				view.viewID = NewViewId();
			}
		});
	}

	static void CollectViews(Transform t, List<PhotonView> found)
	{
		found.AddRange(t.gameObject.GetComponents<PhotonView>());
		for (int i = 0; i < t.childCount; i++)
			CollectViews(t.GetChild(i), found);
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null)
			return;
		PhotonView view = targetGo.GetComponent<PhotonView>();
		if (view == null)
		{
			Debug.LogError("PhotonNetwork.Destroy failed: \"" + targetGo.name + "\" has no PhotonView.");
			return;
		}
		if (!view.isMine)
		{
			Debug.LogError("PhotonNetwork.Destroy failed: \"" + targetGo.name + "\" is not this client's (nor a scene object of the master client).");
			return;
		}
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>
	/// automaticallySyncScene is ignored in this stub: the scene loads only on this client, unlike
	/// PUN, where a master client's LoadLevel is passed on to the room.
	/// </summary>
	public static void LoadLevel(string levelName)
	{
		SceneManager.LoadScene(levelName);
	}

	// ---- view registry ----

	internal static int NewViewId()
	{
		do
		{
			lastViewId++;
		} while (FindView(lastViewId) != null);
		return lastViewId;
	}

	internal static void RegisterView(PhotonView view, int oldId)
	{
		PhotonView registered;
		if (oldId != 0 && views.TryGetValue(oldId, out registered) && ReferenceEquals(registered, view))
			views.Remove(oldId);
		if (view.viewID != 0)
			views[view.viewID] = view;
	}

	internal static PhotonView FindView(int id)
	{
		PhotonView view;
		if (!views.TryGetValue(id, out view))
			return null;
		if (view == null)
		{
			views.Remove(id);
			return null;
		}
		return view;
	}

	internal static List<PhotonView> LiveViews()
	{
		List<PhotonView> live = new List<PhotonView>();
		foreach (PhotonView view in views.Values)
		{
			if (view != null)
				live.Add(view);
		}
		return live;
	}

	// ---- messages and frames ----

	// A server answer: runs on a later frame, unless the connection was reset or lost meanwhile.
	internal static void Answer(Action a)
	{
		int e = epoch;
		UnityHost.Post(() =>
		{
			if (e == epoch)
				a();
		});
	}

	// A PUN callback: to every enabled script on an active object that has the method.
	internal static void Broadcast(string method, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour script in new List<UnityEngine.MonoBehaviour>(UnityHost.AllScripts()))
		{
			if (script == null || !script.enabled || !script.gameObject.activeInHierarchy)
				continue;
			Messages.Send(script, method, args);
		}
	}

	// Each frame: a lost connection is noticed.
	static void ArmTicker()
	{
		if (tickerArmed)
			return;
		tickerArmed = true;
		int r = resets;
		UnityHost.Post(() => Tick(r));
	}

	static void Tick(int r)
	{
		if (r != resets)
			return;
		UnityHost.Post(() => Tick(r));
		if ((state == ClientState.Connected || state == ClientState.Joining || state == ClientState.Joined || state == ClientState.Leaving)
			&& Application.internetReachability == NetworkReachability.NotReachable)
			Drop();
	}

	internal static void SerializeView(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
	{
		foreach (UnityEngine.MonoBehaviour script in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (script != null && !(script is PhotonView))
				Messages.Send(script, "OnPhotonSerializeView", stream, info);
		}
	}
}
