// Stand-in for the VLB (Volumetric Light Beam) package: beam, geometry and occlusion components that store what is set.
using UnityEngine;

namespace VLB
{
    public enum ColorMode { Flat }
    public enum BlendingMode { Additive }
    public enum MeshType { Shared }
    public enum ShaderAccuracy { Fast }
    public enum Dimensions { Dim3D }

    public class VolumetricLightBeamSD : MonoBehaviour
    {
        public Color color = Color.white;
        public float intensityGlobal = 1f;
        public float spotAngle;
        public float fallOffEnd;
        public float fresnelPow;
        public float coneRadiusStart;
        public float fadeOutBegin;
        public float fadeOutEnd;
        public float depthBlendDistance;
        public float cameraClippingDistance;
        public ColorMode colorMode;
        public BlendingMode blendingMode;
        public MeshType geomMeshType;
        public ShaderAccuracy shaderAccuracy;

        BeamGeometrySD _geometry;

        /// <summary>Nothing is drawn here, so there is no geometry or material to refresh.</summary>
        public void UpdateAfterManualPropertyChange() { }

        /// <summary>The geometry is made on first use, on the beam's own object.</summary>
        public BeamGeometryAbstractBase GetBeamGeometry()
        {
            if (_geometry == null) _geometry = gameObject.AddComponent<BeamGeometrySD>();
            return _geometry;
        }
    }

    public abstract class BeamGeometryAbstractBase : MonoBehaviour { }

    public class BeamGeometrySD : BeamGeometryAbstractBase
    {
        /// <summary>True when there is a camera to render this beam for.</summary>
        public bool OnWillCameraRenderThisBeam(Camera cam) => cam != null;
    }

    public class DynamicOcclusionRaycasting : MonoBehaviour
    {
        public Dimensions dimensions;
        public bool considerTriggers;
        public float minOccluderArea;
    }
}
