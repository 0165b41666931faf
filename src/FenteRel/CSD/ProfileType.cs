namespace FenteRel.CSD
{
    /// <summary>
    /// Login profile kinds; saved as an int, so the values keep their numbers.
    /// </summary>
    public enum ProfileType
    {
        None,
        Guest,
        GameCenter,
        GameService
    }
}
