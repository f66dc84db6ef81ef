// Stand-in for UnityEngine.LayerMask (Unity engine API): written from the game's calls.
// The project's layer table: Unity's built-in layers plus the user layers the game names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Build", "MovingBuild", "Ground", "Wall", "Destructible", "Destructible_ex", "Animal", "Player",
            "Dino_Home", "Dino_Explore", "OffensiveAnimal", "QTE_object", "Internal_decoration",
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        // Also how a scene manifest's number becomes a LayerMask field.
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Layer index of a name in the table, -1 when it has none.
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(s_Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
