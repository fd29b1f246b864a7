// Stand-in for Photon PUN and the Photon server: plain, one local client and an in-process server with its room list. Views, RPCs and the script base classes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	AllBuffered,
	AllViaServer,
	AllBufferedViaServer
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	// The callbacks PUN sends to every script; override the ones wanted.
	public class PunBehaviour : Photon.MonoBehaviour
	{
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	// The PhotonPlayer.ID of the owner; 0 for a scene object (the master client's).
	public int ownerId;
	public object[] instantiationData;

	int id;

	public int viewID
	{
		get { return id; }
		set
		{
			int old = id;
			id = value;
			PhotonNetwork.RegisterView(this, old);
		}
	}

	public bool isMine
	{
		get
		{
			if (ownerId == 0)
				return PhotonNetwork.isMasterClient;
			return ownerId == PhotonNetwork.player.ID;
		}
	}

	// A view laid out in the scene gets its id here, unless it has one.
	void Awake()
	{
		if (id == 0)
			viewID = PhotonNetwork.NewViewId();
		else
			PhotonNetwork.RegisterView(this, 0);
	}

	public static PhotonView Find(int viewID)
	{
		return PhotonNetwork.FindView(viewID);
	}

	// To the [PunRPC] methods of this object's scripts, also when it is inactive. All targets run
	// here at once, the ViaServer ones a frame later. The Buffered ones are also kept in the room for
	// players who join it later.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (this == null)
			return;
		if (!PhotonNetwork.inRoom)
		{
			Debug.LogWarning("RPC \"" + methodName + "\" not sent: the client is not in a room.");
			return;
		}
		if (id == 0)
			viewID = PhotonNetwork.NewViewId();
		object[] args = parameters ?? new object[0];
		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.AllBufferedViaServer)
			PhotonNetwork.room.server.buffered.Add(new BufferedRpc(id, methodName, args));
		switch (target)
		{
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				PhotonNetwork.Answer(() => Receive(methodName, args));
				return;
			default:
				Execute(methodName, args);
				return;
		}
	}

	// An RPC coming from the server: an exception in it is logged, as PUN does.
	internal void Receive(string methodName, object[] args)
	{
		if (this == null)
			return;
		try
		{
			Execute(methodName, args);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	void Execute(string methodName, object[] args)
	{
		bool found = false;
		foreach (UnityEngine.MonoBehaviour script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (script == null)
				continue;
			MethodInfo method = FindRpc(script.GetType(), methodName, args);
			if (method == null)
				continue;
			found = true;
			method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, Messages.fill(method, args), null);
		}
		if (!found)
			Debug.LogError("PhotonView " + id + " (" + name + ") has no [PunRPC] method \"" + methodName + "\" taking these " + args.Length + " arguments.");
	}

	static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> rpcMethods = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

	static MethodInfo FindRpc(Type type, string methodName, object[] args)
	{
		Dictionary<string, List<MethodInfo>> byName;
		if (!rpcMethods.TryGetValue(type, out byName))
		{
			byName = new Dictionary<string, List<MethodInfo>>();
			for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!m.IsDefined(typeof(PunRPC), true))
						continue;
					List<MethodInfo> list;
					if (!byName.TryGetValue(m.Name, out list))
						byName[m.Name] = list = new List<MethodInfo>();
					list.Add(m);
				}
			}
			rpcMethods[type] = byName;
		}
		List<MethodInfo> candidates;
		if (!byName.TryGetValue(methodName, out candidates))
			return null;
		foreach (MethodInfo m in candidates)
		{
			if (Fits(m, args))
				return m;
		}
		return null;
	}

	static bool Fits(MethodInfo m, object[] args)
	{
		ParameterInfo[] ps = m.GetParameters();
		if (args.Length > ps.Length)
			return false;
		for (int i = 0; i < ps.Length; i++)
		{
			if (i >= args.Length)
			{
				if (!ps[i].IsOptional)
					return false;
				continue;
			}
			Type pt = ps[i].ParameterType;
			if (args[i] == null ? (pt.IsValueType && Nullable.GetUnderlyingType(pt) == null) : !pt.IsInstanceOfType(args[i]))
				return false;
		}
		return true;
	}
}
