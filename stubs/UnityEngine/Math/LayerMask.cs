// Stand-in for UnityEngine's LayerMask: a 32-bit layer mask, and the project's layer names (a table the host can fill).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct LayerMask
    {
        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        // Unity's built-in layers, then the project's user layers (8..31). A name the host has not defined takes
        // the next free user layer the first time it is asked for, so the same name always gives the same layer.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer)) return layer;
                for (layer = 8; layer < 32; layer++)
                    if (!s_Layers.ContainsValue(layer)) { s_Layers[layerName] = layer; return layer; }
                return -1;
            }
        }

        internal static void Define(string layerName, int layer)
        {
            lock (s_Layers) { s_Layers.Remove(layerName); s_Layers[layerName] = layer; }
        }
    }
}

namespace UnityEngine.Hosting
{
    // The host names the project's layers as its Tag Manager would (e.g. "Vehicles" = 8).
    public static class Layers
    {
        public static void Define(string layerName, int layer) { LayerMask.Define(layerName, layer); }
    }
}
