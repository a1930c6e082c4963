/*
 * Groups one field of each primitive type, plus Unity vectors and colors and Fusion's own types,
 * into one struct that Fusion can store and sync as networked state. As an INetworkStruct, its
 * fields must keep a fixed size.
 */
using Fusion;
using JetBrains.Annotations;
using UnityEngine;
namespace Elrenex.Common.Data.Network
{
    public struct MyCustomType : INetworkStruct
    {
        public byte bType; // 1
        public sbyte sBtype; // 1
        public short shortType; // 2
        public ushort uShortType; // 2
        public int intType; // 4
        public uint uIntType; // 4
        public long longType; // 8
        public ulong uLongType;
        public float floatType;
        public double doubleType;
        public Vector3 vThree;
        public Color color;
        
        /// <summary>
        /// Capacity fixes the array at 10 ints. The Networked attribute makes Fusion supply the
        /// storage for this property.
        /// </summary>
        [Networked, Capacity(10)] public NetworkArray<int> networkArray => default;
        public NetworkBool netBool;
        public NetworkString<_512> netString;
        public PlayerRef playerRef; // 4
    }

}
