// Stand-in for the engine's UnityEngine.LayerMask: layer names from a fixed table of the engine's built-in layers and the game's own.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Built-in layers keep the engine's numbers; the game's layers take the free user slots from 8 on.
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "PhysicalSurface", "AimableSurface", "AimablePhysicalSurface", "AimablePhysicalNavigationSurface",
            "InteractibleSurface", "NavMeshObstacle", "Extra", "PhysicalSpecialSurface", "BuildingParts",
            "NavigationCollision", "RendererHiding", "BuildingBlocker", "RemoveableProps",
            "", "", "", "", "", "", "", "", "", "", "",
        };

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] : ""; }

        public static int GetMask(params string[] layerNames)
        {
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
