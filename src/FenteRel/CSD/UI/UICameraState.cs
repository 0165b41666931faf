namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Camera state a garage UI point asks for (UIPointConfig); no state is named by the code yet.
    /// </summary>
    public enum UICameraState
    {
    }
}
