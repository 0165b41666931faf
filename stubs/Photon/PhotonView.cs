// Stand-in for Photon PUN classic's PhotonView, RPCs and the Photon.MonoBehaviour/PunBehaviour bases: RPCs run locally.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, AllBuffered, OthersBuffered }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;
    internal PhotonMessageInfo(PhotonPlayer sender, PhotonView view) { this.sender = sender; photonView = view; timestamp = PhotonNetwork.time; }
}

// The values an observed component writes (SendNext) or reads back in order (ReceiveNext).
public class PhotonStream
{
    readonly bool m_Write;
    readonly Queue<object> m_Data = new Queue<object>();
    internal PhotonStream(bool write) { m_Write = write; }
    public bool isWriting { get { return m_Write; } }
    public void SendNext(object obj) { m_Data.Enqueue(obj); }
    public object ReceiveNext() { return m_Data.Dequeue(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    internal int m_ViewID;
    public List<Component> ObservedComponents = new List<Component>();

    // PUN's convention: a view ID is owner actor * 1000 + n; 0 as owner means a scene view (the master client's).
    public int viewID
    {
        get { return m_ViewID; }
        set { PhotonNetwork.Unregister(this); m_ViewID = value; PhotonNetwork.Register(this); }
    }
    public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(m_ViewID / PhotonNetwork.MaxViewIds); } }
    public bool isMine
    {
        get
        {
            var o = owner;
            return o != null ? o.IsLocal : PhotonNetwork.isMasterClient;
        }
    }

    public static PhotonView Find(int viewID) { return PhotonNetwork.FindView(viewID); }

    // Only one player runs here: targets that include the local player run the [PunRPC] method now; others go nowhere.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.CanSend(methodName)) return;
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered) PhotonNetwork.ExecuteRpc(this, methodName, PhotonNetwork.player, parameters);
    }
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!PhotonNetwork.CanSend(methodName)) return;
        if (targetPlayer != null && targetPlayer.IsLocal) PhotonNetwork.ExecuteRpc(this, methodName, PhotonNetwork.player, parameters);
    }

    void Awake() { if (m_ViewID != 0) PhotonNetwork.Register(this); }
    void OnDestroy() { PhotonNetwork.Unregister(this); }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>() ?? GetComponentInParent<PhotonView>(); }
        }
    }

    // PUN's callbacks as overridable no-ops; PhotonNetwork raises them on every live script by name.
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}
