/*
 * Defines fixed-layout Fusion network structs for a scene object and an environment entry, plus a
 * set of short string codes for environment object types. Both structs use explicit offsets
 * counted in 4-byte words. Each field therefore sits at a fixed position inside the declared total
 * size, and the structs can be carried as network state.
 */
using System;
using System.Runtime.InteropServices;
using Fusion;
using UnityEngine;

namespace Elrenex.Common.Data.Network
{
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 409 * 4)]
    public struct NetworkedSceneObject : INetworkStruct
    {
        /// <summary>
        /// Each offset is multiplied by 4, so one unit is a 4-byte word. Consecutive
        /// NetworkString&lt;_32&gt; fields are placed 33 words apart. The resource field gets the
        /// 139 words between offsets 66 and 205.
        /// </summary>
        [FieldOffset(0 * 4)] public NetworkString<_32> id;
        [FieldOffset(33 * 4)] public NetworkString<_32> parentId;
        [FieldOffset(66 * 4)] public ResourceSceneObject resource;
        [FieldOffset(205 * 4)] public NetworkString<_32> name;
        [FieldOffset(238 * 4)] public NetworkBool isGrabbable;

        [Networked, Capacity(10)]
        public NetworkArray<NetworkString<_16>> tags => default;
    }

    public class NetEnvironmentType
    {
        /// <summary>
        /// These are plain string constants; nothing in these structs checks that a type or tag
        /// actually holds one of these codes.
        /// </summary>
        public const string DEFAULT = "OTR";
        public const string PHYSIC = "PHY";
        public const string SEAT = "SEAT";
        public const string ORDER_TABLET = "ATB";
        public const string CREATE_TABLET = "CTB";
        public const string BARTENDER = "BTD";
        public const string LIGHT = "LGT";
        public const string VFX = "VFX";
        public const string DANCER = "CHR";
        public const string HOLOGRAM = "HLG";
        public const string BOIDS = "BOIDS";
        public const string BACKDROP = "BDR";
        public const string SOUND_EFFECT = "SNC";
        public const string CAMERA_EFFECT = "CEF";
        public const string FOLDER = "FOLDER";
        public const string FOLLOWABLE_LINE = "FFL";
        public const string ENVIRONMENT_EFFECT = "EEF";
        public const string MIRROR_CAMERA = "MCM";
        public const string SERVER_PORTAL = "SVP";
        public const string BAR_ITEMS = "MNU";
    }

    [StructLayout(LayoutKind.Explicit, Size = 795 * 4)]
    public struct EnvironmentObjectData : INetworkStruct
    {
        [FieldOffset(0 * 4)] public NetworkString<_32> id;
        [FieldOffset(33 * 4)] public NetworkString<_32> name;
        [FieldOffset(66 * 4)] public NetworkString<_32> icon;
        [FieldOffset(99 * 4)] public NetworkString<_32> skyboxDefault;
        [FieldOffset(132 * 4)] public NetworkBool isDefault;
        [FieldOffset(133 * 4)] public NetworkBool isDisplay;

        [Networked, Capacity(20)]
        public NetworkArray<NetworkString<_32>> skyboxes => default;

        /// <summary>
        /// type sits at word 134, right after the two flags, and follows the same 4-byte word
        /// scheme as the fields above.
        /// </summary>
        [FieldOffset(134 * 4)] public int type;
    }
}
