namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Which part of the screen the garage blur covers; UIBlurImageHelper keeps a mask texture per
    /// value.
    /// </summary>
    public enum MaskType
    {
        Bottom
    }
}
