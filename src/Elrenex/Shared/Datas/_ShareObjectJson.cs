/*
 * Data model for a room layout read from JSON: RoomLayoutData holds environments, entities and
 * spawn points. Each EnvironmentData bundles scene, fog, sky, light, weather, cycle, sound, time
 * and post-processing settings plus its own entity list, and EntityData can be turned into the
 * runtime SceneObject. Both FromJson methods pass AppJsonSerializerSettings.Default, so whatever
 * that settings object configures also governs nested types such as Vector3 and the stage-light
 * data. The classes are property bags without validation: absent keys leave null in reference
 * members and 0 or false in value members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Elrenex.Core.Json.Converter;
using Elrenex.Features.Client.StageLight;
using Elrenex.Shared.Datas;
using UnityEngine;

namespace Elrenex.Shared.Datas
{
    [Serializable]
    public class RoomLayoutData
    {
        /// <summary>
        /// Left null when the JSON lacks the key, unlike Spawnpoints, which starts as an empty
        /// list.
        /// </summary>
        public List<EnvironmentData> Environments;
        public List<EntityData> Entities;
        public List<Vector3> Spawnpoints = new List<Vector3>();

        /// <summary>
        /// Instance method that ignores its receiver: it builds and returns a new RoomLayoutData,
        /// so callers must use the return value. For a JSON null literal the non-generic
        /// DeserializeObject returns null and the as cast passes that null through rather than
        /// throwing.
        /// </summary>
        public RoomLayoutData FromJson(string json)
        {
            return JsonConvert.DeserializeObject(json, typeof(RoomLayoutData),
                AppJsonSerializerSettings.Default) as RoomLayoutData;
        }
    }
    
    /// <summary>
    /// One string per platform; the lowercase property names match the JSON keys windows and
    /// android directly.
    /// </summary>
    public class CatalogEntry
    {
        public string windows { get; set; }
        public string android { get; set; }
    }

    /// <summary>
    /// Deriving from Dictionary lets a JSON object with arbitrary string keys deserialize straight
    /// into this type, each value becoming a CatalogEntry.
    /// </summary>
    public class CatalogUrls : Dictionary<string, CatalogEntry>
    {
    }

    [Serializable]
    public class EntityData
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public ResourceData Resource { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Kept as raw JObject values, so each component's JSON is held without a fixed schema;
        /// ToSceneObject passes this array on to SceneObject.
        /// </summary>
        [JsonProperty("components")]
        public JObject[] Components { get; set; }

        public bool IsGroup { get; set; }

        /// <summary>
        /// Maps this object onto SceneObject: Id, ParentId, Name and Components are assigned
        /// directly, and Resource is rewritten field by field into ResourceObjectData. Type and
        /// IsGroup have no counterpart in the result.
        /// </summary>
        public SceneObject ToSceneObject()
        {
            // Without a Resource the result carries default(ResourceObjectData); for example,
            // entity JSON with no resource key yields resource set to that default rather than an
            // object holding empty strings.
            var resourceObjectdata = default(ResourceObjectData);
            if (Resource != null)
            {
                resourceObjectdata = new ResourceObjectData
                {
                    key = Resource.key,
                    type = Resource.type,
                    version = Resource.version
                };
            }

            return new SceneObject
            {
                id = Id,
                parentId = ParentId,
                resource = resourceObjectdata,
                name = Name,
                components = Components
            };
        }
    }

    [Serializable]
    public class EnvironmentData
    {
        public string Id { get; set; }

        public bool IsDefault { get; set; }

        public ResourceData Scene { get; set; }

        public string DefaultLocomotion { get; set; }

        public FogSettingsData FogSettings { get; set; }

        public VROptimizedSettings VROptimized { get; set; }

        public List<WeatherSettings> WeatherSettings { get; set; }

        public CycleSettings CycleSettings { get; set; }

        public BgSoundSettings BgSoundSettings { get; set; }

        public SkyboxSettingsData SkyboxSettings { get; set; }

        public LightSettingsData LightSettings { get; set; }

        public TimeSettingsData TimeSettings { get; set; }
        
        public PostProcessingSettingsData PostProcessingSettings { get; set; }

        /// <summary>
        /// Environment-level entities, separate from RoomLayoutData.Entities, though both lists use
        /// the same EntityData shape.
        /// </summary>
        public List<EntityData> Entities { get; set; }

        /// <summary>
        /// The camelCase names still bind, because Newtonsoft falls back to a case-insensitive key
        /// match when no exact match exists; on serialization the names are written as spelled here
        /// unless the settings rename them.
        /// </summary>
        public List<TimelineSetting> timelineSettings { get; set; }

        public StageLightSystemRuntimeData stageLightSystemRuntimeData { get; set; }

        /// <summary>
        /// Same pattern as RoomLayoutData.FromJson but with the generic overload; the receiver is
        /// not modified, so only the return value carries the result.
        /// </summary>
        public EnvironmentData FromJson(string json)
        {
            return JsonConvert.DeserializeObject<EnvironmentData>(json, AppJsonSerializerSettings.Default);
        }
    }
    
    /// <summary>
    /// Post-Processing設定データ
    /// </summary>
    [Serializable]
    public class PostProcessingSettingsData
    {
        public bool IsUsePostProcessing { get; set; }
        public BloomSettings BloomSettings { get; set; }
    }
    
    /// <summary>
    /// ブルーム設定データ
    /// </summary>
    [Serializable]
    public class BloomSettings
    {
        public float BloomIntensity { get; set; }
        public float BloomThreshold { get; set; }
        public float BloomRadius { get; set; }
    }

    [Serializable]
    public class ResourceData
    {
        public string type;

        /// <summary>
        /// Key: guid/file extension
        /// </summary>
        public string key;

        /// <summary>
        /// Version: local,addressable
        /// </summary>
        public string version;
    }

    [Serializable]
    public class SkyboxSettingsData
    {
        /// <summary>
        /// Lowercase property name; it binds the same way as the PascalCase Resource members
        /// elsewhere.
        /// </summary>
        public ResourceData resource { get; set; }
    }

    [Serializable]
    public class BgSoundSettings : ISoundSettings
    {
        public ResourceData Resource { get; set; }
        public float Volume { get; set; }
        public bool Loop { get; set; }
        public float PitchVariation { get; set; }
    }
    
    [Serializable]
    public class CycleSettings
    {
        /// <summary>
        /// Free string, not an enum, so an unknown mode deserializes without error.
        /// </summary>
        public string CycleMode { get; set; }
        public List<WeatherCycle> WeatherCycles { get; set; }
        public bool Loop { get; set; }
    }

    [Serializable]
    public class WeatherCycle
    {
        /// <summary>
        /// Plain ints with no units or bounds given here; missing keys read as 0.
        /// </summary>
        public int WeatherIndex { get; set; }
        public int Duration { get; set; }
        public int RepeatCount { get; set; }
    }

    [Serializable]
    public class FogSettingsData
    {
        public bool IsUseFog { get; set; }
        /// <summary>
        /// Fog mode is stored as an int and FogColor as text; no conversion to engine fog or colour
        /// types happens in this class.
        /// </summary>
        public int FogMode { get; set; }
        public string FogColor { get; set; }
        public float FogDensity { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
    }

    [Serializable]
    public class VROptimizedSettings
    {
        public int MaxParticles { get; set; }
        public float QualityScale { get; set; }
    }
}
