using UnityEngine;

/// <summary>
/// The splat map of the scene's ground: each channel (red, green, blue, alpha) weighs one ground
/// texture, and the map is stretched over the ground collider found below a position.
/// </summary>
public static class TerrainSurface
{
    public static Texture2D splatMap;

    /// <summary>
    /// Index of the channel that weighs most at the position (0 red .. 3 alpha); 0 without a map
    /// or without ground below.
    /// </summary>
    public static int GetMainTexture(Vector3 worldPos)
    {
        RaycastHit hit;
        if (splatMap == null || !Physics.Raycast(worldPos + Vector3.up * 0.5f, Vector3.down, out hit, 1f))
            return 0;

        Bounds area = hit.collider.bounds;
        int x = Mathf.RoundToInt(Mathf.InverseLerp(area.min.x, area.max.x, worldPos.x) * (splatMap.width - 1));
        int y = Mathf.RoundToInt(Mathf.InverseLerp(area.min.z, area.max.z, worldPos.z) * (splatMap.height - 1));
        Color mix = splatMap.GetPixel(x, y);

        float[] weights = { mix.r, mix.g, mix.b, mix.a };
        int main = 0;
        for (int i = 1; i < weights.Length; i++)
        {
            if (weights[i] > weights[main])
                main = i;
        }
        return main;
    }
}
