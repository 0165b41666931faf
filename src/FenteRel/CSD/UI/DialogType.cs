namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Buttons of a message dialog: OK; OK and Cancel; pay with keys and Cancel.
    /// </summary>
    public enum DialogType
    {
        MESSAGE,
        CONFIRM,
        USEKEYCURRENCY
    }
}
