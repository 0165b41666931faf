// The other players on the network, for typed commands (the Photon stand-in holds one local player): rooms made by
// others, players joining and leaving, their cars and their RPCs. What their own game would send, nothing more:
//   tap Remote AddRoom Dunes FreeRoam 6 Sam,Kim        a listed room of that mode, Sam its master
//   tap Remote Join Lee [carId] [room]                   Lee (in car carId) joins that room (default: the one we are in)
//   tap Remote Leave Lee                                 Lee leaves; a room left empty is gone
//   tap Remote Spawn Lee NetworkFreeRoamCarController 1 [x] [z]   Lee's network car (car id 1) as it arrives here
//   tap Remote Rpc ChallengeModeGameManager OpponentReady_RPC Lee [a|b|...]   Lee's RPC to that object's view
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenteRel.CSD;
using Photon.Hosting;
using UnityEngine;
using UnityEngine.Hosting;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Host
{
    public class Remote : MonoBehaviour
    {
        readonly Dictionary<string, PhotonPlayer> Players = new Dictionary<string, PhotonPlayer>();

        // Puts one Remote beside the boot scene's objects, kept across scene loads.
        public static void Install()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (FindObjectOfType<Remote>() != null) return;
                var go = new GameObject("Remote");
                go.AddComponent<Remote>();
                DontDestroyOnLoad(go);
            };
        }

        public void AddRoom(string name, GameMode mode, int maxPlayers, string players)
        {
            PhotonHost.AddRoom(name, maxPlayers, new Hashtable { { "GameMode", (int)mode } });
            foreach (var p in players.Split(',')) Join(p, 0, name);
        }

        public void Join(string player, int carId = 0, string room = "")
        {
            var r = string.IsNullOrEmpty(room) ? PhotonNetwork.room : PhotonHost.Rooms.First(x => x.Name == room.Replace('_', ' '));
            var p = PhotonHost.AddRemotePlayer(r, player);
            p.SetCustomProperties(new Hashtable { { "CarID", carId } });
            Players[player] = p;
        }

        public void Leave(string player)
        {
            PhotonHost.RemoveRemotePlayer(Players[player]);
            Players.Remove(player);
        }

        // The player's network instantiate of a car controller, then what its NetworkCarController.Start sends to the others.
        public void Spawn(string player, string prefab, int carId, float x = 0, float z = 0)
        {
            var go = PhotonHost.InstantiateRemote(Players[player], prefab, new Vector3(x, 0, z), Quaternion.identity);
            var view = go.GetComponent<PhotonView>();
            var data = Manager.DataManager.carContainer.GetCarConfig(carId).carConfigData.GetConfig(true).Serialize();
            PhotonHost.DeliverRpc(view, "SpawnNetworkCar", Players[player], carId);
            PhotonHost.DeliverRpc(view, "OnNetworkCarConfig_RPC", Players[player], carId, data);
        }

        // An RPC from the player to the PhotonView of the object found by component type or name; args: ints, floats,
        // true/false or text (_ for a space), separated by |.
        public void Rpc(string target, string method, string player, string args = "")
        {
            var view = UnityHost.AllGameObjects.OrderByDescending(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Component>())
                .Where(c => c.GetType().Name == target || c.gameObject.name == target)
                .Select(c => c.GetComponent<PhotonView>()).First(v => v != null);
            var values = args.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries).Select(Value).ToArray();
            PhotonHost.DeliverRpc(view, method.Replace(' ', '_'), Players[player], values); // the typed "_" came as a space
        }

        static object Value(string text)
        {
            int i;
            float f;
            bool b;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
            if (bool.TryParse(text, out b)) return b;
            return text.Replace('_', ' ');
        }
    }
}
