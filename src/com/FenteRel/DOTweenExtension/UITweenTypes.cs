namespace com.FenteRel.DOTweenExtension
{
    // What a tweener animates.
    public enum UITweenType
    {
        Position,
        Rotation,
        Scale,
        Fade
    }

    public enum UITweenTypeOdin
    {
        Position,
        Rotation,
        Scale,
        Fade
    }

    // How a tween eases: the standard DOTween ease, or the settings' ease curve.
    public enum UITweenEaseType
    {
        Default,
        Curve
    }

    public enum UITweenEaseTypeOdin
    {
        Standard,
        Curve
    }
}
