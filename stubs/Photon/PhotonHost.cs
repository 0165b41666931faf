// The host's side of the Photon PUN stand-in: rooms held by remote players, remote players joining and leaving, reset.
//
//   var room = PhotonHost.AddRoom("Dunes", 4, props, "Sam");   // a listed room whose master is the remote player Sam
//   var kim = PhotonHost.AddRemotePlayer(room, "Kim");          // OnPhotonPlayerConnected(kim) if we are in that room
//   PhotonHost.RemoveRemotePlayer(kim);                         // OnPhotonPlayerDisconnected(kim) (+ OnMasterClientSwitched)
//   PhotonHost.DeliverRpc(view, "OpponentReady_RPC", kim);      // an RPC as if a remote player had sent it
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

        public static void Reset() { PhotonNetwork.Reset(); }
    }
}
