// The host's side of the Photon PUN stand-in: rooms held by remote players, remote players joining and leaving, reset.
//
//   var room = PhotonHost.AddRoom("Dunes", 4, props, "Sam");   // a listed room whose master is the remote player Sam
//   var kim = PhotonHost.AddRemotePlayer(room, "Kim");          // OnPhotonPlayerConnected(kim) if we are in that room
//   PhotonHost.RemoveRemotePlayer(kim);                         // OnPhotonPlayerDisconnected(kim) (+ OnMasterClientSwitched)
//   PhotonHost.DeliverRpc(view, "OpponentReady_RPC", kim);      // an RPC as if a remote player had sent it
//   PhotonHost.InstantiateRemote(kim, "Car", pos, rot);         // kim's PhotonNetwork.Instantiate as seen here
//   PhotonHost.FailConnect = true;                              // connecting fails (error paths)
//   PhotonHost.Reset();                                         // no rooms, disconnected, a fresh local player (tests)
// Callbacks are raised later in the frame, as the network's would be.
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Hosting
{
    public static class PhotonHost
    {
        // Set to make the next connects fail (OnFailedToConnectToPhoton(ExceptionOnConnect), then OnDisconnectedFromPhoton).
        public static bool FailConnect { get { return PhotonNetwork.s_FailConnect; } set { PhotonNetwork.s_FailConnect = value; } }

        public static IList<Room> Rooms { get { return PhotonNetwork.s_Rooms.AsReadOnly(); } }

        // A room created by other players; all its properties are shown in the lobby.
        public static Room AddRoom(string name, int maxPlayers, Hashtable properties, params string[] playerNames)
        {
            var keys = properties != null ? properties.Keys.OfType<string>().ToArray() : new string[0];
            var room = new Room(name, (byte)maxPlayers, properties, keys);
            PhotonNetwork.s_Rooms.Add(room);
            foreach (var n in playerNames) room.Add(new PhotonPlayer(false, 0, n));
            return room;
        }

        public static PhotonPlayer AddRemotePlayer(Room room, string nickName)
        {
            var p = new PhotonPlayer(false, 0, nickName);
            room.Add(p);
            if (PhotonNetwork.room == room) PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonPlayerConnected", p));
            return p;
        }

        public static void RemoveRemotePlayer(PhotonPlayer player)
        {
            var room = player.m_Room;
            if (room == null || player.IsLocal) return;
            foreach (var go in PhotonNetwork.s_RemoteObjects.Where(o => o.Key == player).Select(o => o.Value).ToList())
                if (go != null) UnityEngine.Object.Destroy(go);
            PhotonNetwork.s_RemoteObjects.RemoveAll(o => o.Key == player);
            var master = room.Remove(player);
            if (room.m_Players.Count == 0) PhotonNetwork.s_Rooms.Remove(room);
            if (PhotonNetwork.room != room) return;
            PhotonNetwork.Later(() =>
            {
                PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
                if (master != null) PhotonNetwork.Send("OnMasterClientSwitched", master);
            });
        }

        public static void DeliverRpc(PhotonView view, string methodName, PhotonPlayer sender, params object[] parameters)
        {
            PhotonNetwork.ExecuteRpc(view, methodName, sender, parameters);
        }

        // A remote player's network instantiate: the prefab's PhotonViews get view IDs owned by that player (set before
        // Awake); the objects go when the player leaves, as PUN's auto clean-up does.
        public static UnityEngine.GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
        {
            var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>(prefabName);
            var views = prefab.GetComponentsInChildren<PhotonView>(true);
            var old = views.Select(v => v.m_ViewID).ToArray();
            UnityEngine.GameObject go;
            try
            {
                int n = 1;
                foreach (var v in views)
                {
                    while (PhotonNetwork.FindView(owner.ID * PhotonNetwork.MaxViewIds + n) != null) n++;
                    v.m_ViewID = owner.ID * PhotonNetwork.MaxViewIds + n++;
                }
                go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            }
            finally
            {
                for (int i = 0; i < views.Length; i++) views[i].m_ViewID = old[i];
            }
            foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) PhotonNetwork.Register(v);
            PhotonNetwork.s_RemoteObjects.Add(new KeyValuePair<PhotonPlayer, UnityEngine.GameObject>(owner, go));
            return go;
        }

        public static void Reset() { PhotonNetwork.Reset(); }
    }
}
