namespace FenteRel
{
    /// <summary>
    /// What a Draggable is: a camel (towed by its ragdoll bones) or a chest box.
    /// </summary>
    public enum DraggableType
    {
        Camel,
        Chest
    }
}
