// Stand-in for Photon PUN classic's PhotonNetwork: one local player; connect, lobby and rooms held in process.
// Requests answer later in the frame (after Update, through UnityHost.FrameUpdated), as a server would, and raise
// PUN's callbacks by name on every live MonoBehaviour that declares them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    internal const int MaxViewIds = 1000;
    internal static readonly List<Room> s_Rooms = new List<Room>();
    static readonly List<Action> s_Pending = new List<Action>();
    static readonly Dictionary<int, PhotonView> s_Views = new Dictionary<int, PhotonView>();
    static readonly HashSet<int> s_Allocated = new HashSet<int>();
    static readonly List<GameObject> s_Instantiated = new List<GameObject>();
    internal static readonly List<KeyValuePair<PhotonPlayer, GameObject>> s_RemoteObjects = new List<KeyValuePair<PhotonPlayer, GameObject>>();
    static PhotonPlayer s_Player = new PhotonPlayer(true, -1, "");
    static Room s_Room;
    static bool s_Hooked, s_Connecting, s_Connected, s_InLobby, s_Joining, s_Leaving, s_ListDirty;

    public static bool autoJoinLobby = true;
    /// <summary>
    /// Only stored and cleared by Reset here; this class loads no scene for it, whereas in PUN a
    /// client that joins a room loads the master client's level when this is true.
    /// </summary>
    public static bool automaticallySyncScene;

    public static bool connected { get { return s_Connected; } }
    public static PhotonPlayer player { get { return s_Player; } }
    public static Room room { get { return s_Room; } }
    public static PhotonPlayer[] playerList { get { return s_Room != null ? s_Room.m_Players.OrderBy(p => p.ID).ToArray() : new[] { s_Player }; } }
    public static PhotonPlayer masterClient { get { return s_Room != null ? s_Room.Find(s_Room.m_MasterId) : null; } }
    public static bool isMasterClient { get { return s_Player.IsMasterClient; } }
    /// <summary>
    /// Local unscaled time of this process, unlike PUN, where this is the Photon server's timestamp
    /// in seconds, synchronised across the clients.
    /// </summary>
    public static double time { get { return Time.s_Unscaled; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (s_Connected || s_Connecting) { Debug.LogWarning("ConnectUsingSettings() failed: already connected or connecting."); return false; }
        // gameVersion is never read, so every caller lands among the same rooms; PUN keeps clients
        // that connect with different game versions apart.
        s_Connecting = true;
        Later(() =>
        {
            if (!s_Connecting) return;
            s_Connecting = false;
            if (s_FailConnect) { Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect); Send("OnDisconnectedFromPhoton"); return; }
            s_Connected = true;
            Send("OnConnectedToPhoton");
            // Sent even when autoJoinLobby is true; PUN raises OnConnectedToMaster only when
            // autoJoinLobby is false and otherwise goes straight on to OnJoinedLobby.
            Send("OnConnectedToMaster");
            if (autoJoinLobby) EnterLobby();
        });
        return true;
    }

    public static void Disconnect()
    {
        if (!s_Connected && !s_Connecting) return;
        bool wasInRoom = s_Room != null;
        s_Pending.Clear();
        s_Connecting = s_Joining = s_Leaving = s_InLobby = false;
        if (wasInRoom) ExitRoom();
        s_Connected = false;
        Later(() =>
        {
            if (wasInRoom) Send("OnLeftRoom");
            Send("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        if (!Ready || s_Room != null) { Debug.LogError("JoinLobby() failed: not connected to the master server."); return false; }
        Later(() => { if (s_Connected && s_Room == null) EnterLobby(); });
        return true;
    }

    // The visible rooms that have players, as the lobby lists them.
    public static RoomInfo[] GetRoomList()
    {
        if (!s_Connected) return new RoomInfo[0];
        // Built fresh from the live rooms on every call, even outside a lobby, whereas PUN returns
        // the copy of the list it last received while in a lobby.
        return s_Rooms.Where(r => r.m_Visible && r.PlayerCount > 0).Select(r => new RoomInfo(r)).ToArray();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // typedLobby is never read, so all rooms share the one list GetRoomList returns; in PUN a
        // room created in a named lobby is listed only in that lobby.
        if (!CanEnterRoom("CreateRoom")) return false;
        var o = roomOptions ?? new RoomOptions();
        var name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        var r = new Room(name, o.MaxPlayers, o.CustomRoomProperties, o.CustomRoomPropertiesForLobby);
        s_Joining = true;
        Later(() =>
        {
            if (!s_Joining) return;
            s_Joining = false;
            if (FindRoom(name) != null) { Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." }); return; }
            s_Rooms.Add(r);
            EnterRoom(r);
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanEnterRoom("JoinRoom")) return false;
        s_Joining = true;
        Later(() =>
        {
            if (!s_Joining) return;
            s_Joining = false;
            var r = FindRoom(roomName);
            object[] error = r == null ? new object[] { (short)32758, "Game does not exist" }
                : !r.m_Open ? new object[] { (short)32764, "Game closed" }
                : r.IsFull ? new object[] { (short)32765, "Game full" } : null;
            if (error != null) { Send("OnPhotonJoinRoomFailed", error); return; }
            EnterRoom(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    // Joins the first open, visible room with space whose lobby properties (and size, unless 0) match; else OnPhotonRandomJoinFailed.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        s_Joining = true;
        Later(() =>
        {
            if (!s_Joining) return;
            s_Joining = false;
            var r = s_Rooms.FirstOrDefault(x => x.m_Open && x.m_Visible && !x.IsFull && x.PlayerCount > 0
                && (expectedMaxPlayers == 0 || x.m_MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e => Equals(new RoomInfo(x).CustomProperties[e.Key], e.Value))));
            if (r == null) { Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }); return; }
            EnterRoom(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (s_Room == null || s_Leaving) { Debug.LogWarning("LeaveRoom() ignored: not in a room."); return false; }
        s_Leaving = true;
        Later(() =>
        {
            if (!s_Leaving) return;
            s_Leaving = false;
            ExitRoom();
            Send("OnLeftRoom");
            if (autoJoinLobby) EnterLobby(); else Send("OnConnectedToMaster");
        });
        return true;
    }

    // Instantiates a prefab from Resources with its PhotonViews owned by the local player (IDs set before Awake).
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        // group is never read here; in PUN it is the interest group the instantiation is sent in.
        if (s_Room == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }
        var templateViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (templateViews.Length == 0) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The prefab has no PhotonView."); return null; }
        var oldIds = templateViews.Select(v => v.m_ViewID).ToArray();
        GameObject go;
        try
        {
            foreach (var v in templateViews) v.m_ViewID = AllocateViewID();
            go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < templateViews.Length; i++) templateViews[i].m_ViewID = oldIds[i];
        }
        var views = go.GetComponentsInChildren<PhotonView>(true);
        foreach (var v in views) Register(v);
        s_Instantiated.Add(go);
        var info = new PhotonMessageInfo(s_Player, views[0]);
        foreach (var mb in go.GetComponents<MonoBehaviour>()) Call(mb, "OnPhotonInstantiate", info);
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        var view = targetGo.GetComponent<PhotonView>();
        // An object without a PhotonView skips this check and is destroyed anyway, unlike PUN,
        // which logs an error and leaves such an object in place.
        if (view != null && !view.isMine && !isMasterClient) { Debug.LogError("Failed to Destroy " + targetGo.name + ": not owned by this client."); return; }
        s_Instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    public static int AllocateViewID()
    {
        int owner = Math.Max(s_Player.ID, 0);
        for (int n = 1; n < MaxViewIds; n++)
        {
            int id = owner * MaxViewIds + n;
            if (!s_Allocated.Contains(id) && !s_Views.ContainsKey(id)) { s_Allocated.Add(id); return id; }
        }
        throw new InvalidOperationException("AllocateViewID() failed: player " + owner + " is out of view IDs.");
    }

    // ---- internals shared with PhotonView, Room and Photon.Hosting ----

    internal static void Later(Action action)
    {
        if (!s_Hooked) { s_Hooked = true; UnityHost.FrameUpdated += OnFrame; }
        s_Pending.Add(action);
    }

    static void OnFrame()
    {
        var batch = s_Pending.ToArray();
        s_Pending.Clear();
        foreach (var a in batch)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
        if (s_ListDirty && s_InLobby) { s_ListDirty = false; Send("OnReceivedRoomListUpdate"); }
    }

    static bool Ready { get { return s_Connected && !s_Joining && !s_Leaving; } }
    internal static bool s_FailConnect;

    internal static void RoomListChanged() { s_ListDirty = true; }

    static void EnterLobby()
    {
        s_InLobby = true;
        Send("OnJoinedLobby");
        s_ListDirty = true;
    }

    static bool CanEnterRoom(string op)
    {
        if (Ready && s_Room == null) return true;
        Debug.LogError(op + "() failed: client is not on the master server or not ready for operations.");
        return false;
    }

    static void EnterRoom(Room r)
    {
        s_InLobby = false;
        s_Room = r;
        r.Add(s_Player);
    }

    // Leaves the current room: the local player's instantiated objects are destroyed and an emptied room is closed.
    static void ExitRoom()
    {
        foreach (var go in s_Instantiated) if (go != null) UnityEngine.Object.Destroy(go);
        s_Instantiated.Clear();
        foreach (var o in s_RemoteObjects) if (o.Value != null) UnityEngine.Object.Destroy(o.Value);
        s_RemoteObjects.Clear();
        var r = s_Room;
        s_Room = null;
        r.Remove(s_Player);
        if (r.m_Players.Count == 0) s_Rooms.Remove(r);
        s_Player.ID = -1;
    }

    internal static Room FindRoom(string name) { return s_Rooms.FirstOrDefault(r => r.m_Name == name); }

    internal static PhotonPlayer FindPlayer(int id) { return s_Room != null ? s_Room.Find(id) : null; }

    internal static PhotonView FindView(int id)
    {
        PhotonView v;
        return s_Views.TryGetValue(id, out v) && v != null ? v : null;
    }

    internal static void Register(PhotonView view)
    {
        if (view.m_ViewID == 0) return;
        PhotonView other;
        if (s_Views.TryGetValue(view.m_ViewID, out other) && other != null && !ReferenceEquals(other, view))
            Debug.LogWarning("PhotonView ID duplicate found: " + view.m_ViewID + ". The newer view replaces the older one.");
        s_Views[view.m_ViewID] = view;
    }

    internal static void Unregister(PhotonView view)
    {
        PhotonView v;
        if (s_Views.TryGetValue(view.m_ViewID, out v) && ReferenceEquals(v, view)) { s_Views.Remove(view.m_ViewID); s_Allocated.Remove(view.m_ViewID); }
    }

    internal static bool CanSend(string methodName)
    {
        if (s_Connected) return true;
        Debug.LogError("Cannot send RPC \"" + methodName + "\" when not connected.");
        return false;
    }

    // Runs the [PunRPC] method on every script of the view's GameObject, adding a PhotonMessageInfo when declared last.
    internal static void ExecuteRpc(PhotonView view, string methodName, PhotonPlayer sender, object[] args)
    {
        args = args ?? new object[0];
        bool found = false;
        foreach (var mb in view.GetComponents<MonoBehaviour>())
        {
            var m = RpcMethod(mb.GetType(), methodName);
            if (m == null) continue;
            found = true;
            var ps = m.GetParameters();
            object[] call = args;
            if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                call = args.Concat(new object[] { new PhotonMessageInfo(sender, view) }).ToArray();
            if (ps.Length != call.Length || ps.Where((p, i) => !Fits(p.ParameterType, call[i])).Any())
            {
                Debug.LogError("PhotonView " + view.m_ViewID + ": RPC \"" + methodName + "\" on " + mb.GetType().Name + " does not take ("
                    + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ").");
                continue;
            }
            var result = Invoke(m, mb, call);
            var routine = result as IEnumerator;
            if (routine != null) mb.StartCoroutine(routine);
        }
        if (!found) Debug.LogError("PhotonView " + view.m_ViewID + " has no method \"" + methodName + "\" marked with [PunRPC].");
    }

    static bool Fits(Type t, object v) { return v == null ? !t.IsValueType : t.IsInstanceOfType(v); }

    static MethodInfo RpcMethod(Type type, string name)
    {
        for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && Attribute.IsDefined(m, typeof(PunRPC), true)) return m;
        return null;
    }

    // Raises a PUN callback on every live script, as PUN's SendMonoMessage does.
    internal static void Send(string name) { foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Call(mb, name, null, false); }
    internal static void Send(string name, object arg) { foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Call(mb, name, arg, true); }

    static void Call(MonoBehaviour mb, string name, object arg) { Call(mb, name, arg, true); }
    static void Call(MonoBehaviour mb, string name, object arg, bool hasArg)
    {
        if (mb == null) return;
        for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name) continue;
                var ps = m.GetParameters();
                if (ps.Length == 0) { Invoke(m, mb, null); return; }
                if (ps.Length == 1 && hasArg && Fits(ps[0].ParameterType, arg)) { Invoke(m, mb, new[] { arg }); return; }
            }
    }

    static object Invoke(MethodInfo m, object target, object[] args)
    {
        try { return m.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
    }

    internal static void Reset()
    {
        s_Rooms.Clear(); s_Pending.Clear(); s_RemoteObjects.Clear(); s_Views.Clear(); s_Allocated.Clear(); s_Instantiated.Clear();
        s_Player = new PhotonPlayer(true, -1, "");
        s_Room = null;
        s_Connecting = s_Connected = s_InLobby = s_Joining = s_Leaving = s_ListDirty = s_FailConnect = false;
        autoJoinLobby = true;
        automaticallySyncScene = false;
    }
}
