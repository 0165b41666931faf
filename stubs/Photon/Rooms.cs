// Stand-in for Photon PUN classic's players, rooms, room options and ExitGames' Hashtable: plain records held in process.
using System;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    // Photon's property table: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

public enum DisconnectCause { ExceptionOnConnect }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
    internal Room m_Room;
    internal readonly bool IsLocal;

    internal PhotonPlayer(bool isLocal, int id, string nickName) { IsLocal = isLocal; ID = id; NickName = nickName ?? ""; }

    // The actor number in the current room (-1 for the local player outside a room).
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public bool IsMasterClient { get { return m_Room != null && m_Room.m_MasterId == ID; } }
    public Hashtable CustomProperties { get; } = new Hashtable();
    // Merges the given properties into CustomProperties; a null value removes the key.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var p in propertiesToSet) if (p.Value == null) CustomProperties.Remove(p.Key); else CustomProperties[p.Key] = p.Value;
    }
    public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}

// A room as listed in the lobby: a snapshot that carries only the properties the room exposes to the lobby.
public class RoomInfo
{
    internal string m_Name;
    internal byte m_MaxPlayers;
    internal int m_PlayerCount;
    internal Hashtable m_Props = new Hashtable();

    internal RoomInfo() { }
    internal RoomInfo(Room room)
    {
        m_Name = room.m_Name; m_MaxPlayers = room.m_MaxPlayers;
        m_PlayerCount = room.PlayerCount;
        foreach (var key in room.m_LobbyKeys)
            if (room.m_Props.ContainsKey(key)) m_Props[key] = room.m_Props[key];
    }

    public string Name { get { return m_Name; } }
    public int PlayerCount { get { return CountPlayers(); } }
    public byte MaxPlayers { get { return m_MaxPlayers; } }
    public Hashtable CustomProperties { get { return m_Props; } }
    internal virtual int CountPlayers() { return m_PlayerCount; }
    public override string ToString() { return "Room: '" + m_Name + "' " + PlayerCount + "/" + m_MaxPlayers; }
}

// A room held in process (the "server" record); the local player's PhotonNetwork.room is the room itself.
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> m_Players = new List<PhotonPlayer>();
    internal string[] m_LobbyKeys = new string[0];
    internal int m_MasterId, m_NextActor = 1;
    internal bool m_Open = true, m_Visible = true;

    internal Room(string name, byte maxPlayers, Hashtable props, IEnumerable<string> lobbyKeys)
    {
        m_Name = name; m_MaxPlayers = maxPlayers;
        if (props != null) foreach (var p in props) if (p.Value != null) m_Props[p.Key] = p.Value;
        if (lobbyKeys != null) m_LobbyKeys = lobbyKeys.ToArray();
    }

    public bool IsOpen { get { return m_Open; } set { m_Open = value; PhotonNetwork.RoomListChanged(); } }
    public bool IsVisible { get { return m_Visible; } set { m_Visible = value; PhotonNetwork.RoomListChanged(); } }
    internal override int CountPlayers() { return m_Players.Count; }
    internal bool IsFull { get { return m_MaxPlayers > 0 && m_Players.Count >= m_MaxPlayers; } }

    // Merges the given properties (a null value removes the key), unless expectedValues no longer match;
    // then raises OnPhotonCustomRoomPropertiesChanged(Hashtable).
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null && expectedValues.Any(e => !Equals(m_Props[e.Key], e.Value))) return;
        var changed = new Hashtable();
        foreach (var p in propertiesToSet.ToList())
        {
            if (p.Value == null) m_Props.Remove(p.Key); else m_Props[p.Key] = p.Value;
            changed[p.Key] = p.Value;
        }
        PhotonNetwork.RoomListChanged();
        if (PhotonNetwork.room == this) PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed));
    }

    internal PhotonPlayer Find(int id) { return m_Players.FirstOrDefault(p => p.ID == id); }

    internal void Add(PhotonPlayer p)
    {
        p.ID = m_NextActor++;
        p.m_Room = this;
        m_Players.Add(p);
        if (Find(m_MasterId) == null) m_MasterId = p.ID;
        PhotonNetwork.RoomListChanged();
    }

    // Removes a player; the lowest remaining actor becomes master if the master left. Returns the new master, if changed.
    internal PhotonPlayer Remove(PhotonPlayer p)
    {
        m_Players.Remove(p);
        p.m_Room = null;
        PhotonNetwork.RoomListChanged();
        if (m_Players.Count == 0 || Find(m_MasterId) != null) return null;
        var master = m_Players.OrderBy(x => x.ID).First();
        m_MasterId = master.ID;
        return master;
    }
}
