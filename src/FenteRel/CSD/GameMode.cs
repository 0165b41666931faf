namespace FenteRel.CSD
{
    /// <summary>
    /// The game mode the player picked; DataManager keeps it as selectedGameMode.
    /// </summary>
    public enum GameMode
    {
        FreeRoam,
        DragRace,
        ClimbingChallenge
    }
}
