namespace FenteRel.CharacterController
{
    /// <summary>
    /// Whether a character scene is played alone or with other players in a room.
    /// </summary>
    public enum GameType
    {
        SinglePlayer,
        Multiplayer
    }
}
