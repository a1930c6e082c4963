/*
 * Holds a rotation speed and rotation axis as settable properties.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class ScannerRotateParameters
    {
        public float RotationSpeed { get; set; }
        public Vector3 RotationAxis { get; set; }
    }
}
