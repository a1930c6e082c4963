// Stand-in for Unity's LayerMask: layer names and bit masks, members the project calls.
using System;

namespace UnityEngine
{
    /// <summary>A set of layers as a 32-bit mask.</summary>
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>Index of the named layer, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName) =>
            string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(UnityStandIn.LayerNames.Names, layerName);
    }
}

namespace UnityStandIn
{
    /// <summary>The 32 layer names of the project settings (Unity's Tags and Layers); a host may name user layers 8..31.</summary>
    public static class LayerNames
    {
        public static readonly string[] Names = new string[32];

        static LayerNames()
        {
            Names[0] = "Default";
            Names[1] = "TransparentFX";
            Names[2] = "Ignore Raycast";
            Names[4] = "Water";
            Names[5] = "UI";
        }
    }
}
