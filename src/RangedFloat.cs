using System;

/// <summary>
/// A float range set in the inspector; a [MinMaxRange] attribute gives the bounds the editor allows.
/// </summary>
[Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;
}
