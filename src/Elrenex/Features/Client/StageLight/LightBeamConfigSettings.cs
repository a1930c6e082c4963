using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Represents a scriptable object that stores configuration settings
    /// for light beam properties, including environment-specific adjustments.
    /// </summary>
    [CreateAssetMenu(fileName = "LightBeamPropertiesConfig", menuName = "LightBeamPropertiesConfig/LightBeam Properties Config")]
    public class LightBeamConfigSettings : ScriptableObject
    {
        /// <summary>
        /// One entry per environment; entries are told apart by environmentId.
        /// </summary>
        public List<LightBeamConfig> Configs = new();
    }

    /// <summary>
    /// Contains a collection of configurations for light beam properties
    /// specific to various environments.
    /// </summary>
    [Serializable]
    public class LightBeamConfig
    {
        /// <summary>
        /// Key that ties this entry's beam properties to an environment.
        /// </summary>
        public string environmentId;

        /// <summary>
        /// A collection of properties defining the light beam's configuration.
        /// This list contains a set of FieldPropertiesLightBeamConfig objects,
        /// each representing a distinct property of the light beam such as
        /// color, intensity, or environment-specific adjustments.
        /// </summary>
        public List<FieldPropertiesLightBeamConfig> fieldProperties = new();
    }

    /// <summary>
    /// Represents a collection of attributes that define the configuration of a light beam,
    /// including properties related to cone, beam behavior, and shimmering effects.
    /// </summary>
    [Serializable]
    public class FieldPropertiesLightBeamConfig
    {
        /// <summary>
        /// Beam properties for one beam shape in this environment.
        /// </summary>
        public ShapeBeamType shapeBeamType;

        public float fallOffEnd;
        public float spotAngle;

        public float fresnelPow;

        public Vector3 localScale;

        /// <summary>
        /// Defaults to -1 rather than 0, so an entry whose start radius was never set can be told
        /// apart from a real zero radius.
        /// </summary>
        public float coneRadiusStart = -1f;
    }
}
