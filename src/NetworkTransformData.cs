/*
 * Packs a position, rotation and scale into one fixed 40-byte Fusion network struct, read back as
 * a Pose plus a separate scale.
 */
using System.Runtime.InteropServices;
using Fusion;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Field sizes 12 + 16 + 12 bytes fill exactly 40 bytes, which is the ten 4-byte words declared
/// below.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 40)]
[NetworkStructWeaved(10)]
public struct NetworkTransformData : INetworkStruct
{
    [FieldOffset(0)]
    private Vector3 position;
    [FieldOffset(12)]
    private Quaternion rotation;
    [FieldOffset(28)]
    private Vector3 scale;
    public NetworkTransformData(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
    }

    public Pose GetPoseData() => new(position, rotation);
    public Vector3 GetScaleData() => scale;
    
}
