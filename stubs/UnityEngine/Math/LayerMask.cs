// Stand-in for Unity's math types (Unity engine not rebuilt): LayerMask and the table of the 32 layer names.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Converts between masks, layer indices and names; names come from the static layerNames table
    /// here, not from Unity's project settings.
    /// </summary>
    public struct LayerMask
    {
        // Unity's built-in layers; the game's own names are filled in elsewhere. Unnamed layers are null.
        internal static string[] layerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null,
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32) return "";
            return LayerMask.layerNames[layer] ?? "";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++)
                if (LayerMask.layerNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
