/*
 * Plain serializable settings types that make up one scene: fog, VR tuning, audio, lighting, bloom
 * and post-processing, particle effects, weather presets and their cycle, background sound,
 * skybox, and the scene's entities. Every member is a public auto-property, so Json.NET reads and
 * writes them all. Their camelCase names are unchanged by the app's naming strategy. Nested
 * settings objects are null unless set or present in JSON. List properties start empty, so they
 * stay empty lists when the JSON leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Elrenex.Core.Models.Project
{

    /// <summary>
    /// Colours here are strings, not Unity Color, so they do not pass through the ColorConverter.
    /// </summary>
    [Serializable]
    public class FogSettings
    {
        /// <summary>
        /// Keeps the "is" prefix in JSON as "isUseFog".
        /// </summary>
        public bool isUseFog { set; get; }
        public string fogColor { set; get; }
        public float fogDensity { set; get; }
        public float fogStart { set; get; }
        public float fogEnd { set; get; }
    }

    /// <summary>
    /// Plain numeric tuning values; defaults are 0 when absent from JSON.
    /// </summary>
    [Serializable]
    public class VrOptimized
    {
        /// <summary>
        /// Integer count; a fractional JSON value fails to read into int.
        /// </summary>
        public int maxParticles { set; get; }
        public float qualityScale { set; get; }
    }

    /// <summary>
    /// Weather audio; it has the same resource-id shape as BgSoundSettings, plus a clip name.
    /// </summary>
    [Serializable]
    public class AudioSettings
    {
        /// <summary>
        /// 素材的ID
        /// </summary>
        public string resourceId { set; get; }

        /// <summary>
        /// 音频名称
        /// </summary>
        public string audioClipName { set; get; }

        /// <summary>
        /// 音量大小（0-1之间）
        /// </summary>
        public float volume { set; get; }

        /// <summary>
        /// 是否启用循环播放
        /// </summary>
        public bool isLooping { set; get; }

        /// <summary>
        /// 音调变化（-1到1之间的浮点值，默认值为0）
        /// </summary>
        public float pitchVariation { set; get; }
    }

    /// <summary>
    /// The Vector3 used in this class is the one declared in this namespace, not
    /// UnityEngine.Vector3.
    /// </summary>
    [Serializable]
    public class LightSettings
    {
        /// <summary>
        /// 环境光亮度
        /// </summary>
        public float ambientIntensity { set; get; }

        /// <summary>
        /// 环境光颜色
        /// </summary>
        public string ambientColor { set; get; }


        /// <summary>
        /// 方向性光亮度/ 如果动态时设置为1
        /// </summary>
        public float directionalLightIntensity { set; get; }

        /// <summary>
        /// 方向性光颜色
        /// </summary>
        public string directionalLightColor { set; get; }

        /// <summary>
        /// 动态太阳光强度变化
        /// </summary>
        public bool isDynamic { set; get; }

        /// <summary>
        /// 昼夜长度
        /// </summary>
        public float dayLength { set; get; }

        /// <summary>
        /// 光照强度随时间渐变
        /// </summary>
        public float currentTime { set; get; }


        /// <summary>
        /// 光照颜色（产生光照的颜色）
        /// </summary>
        public string lightColor { set; get; }


        /// <summary>
        /// 光照方向（产生光照的方向向量）
        /// </summary>
        public Vector3 lightDirection { set; get; }
    }

    /// <summary>
    /// Bloom values are stored only here and are reached through PostProcessingSettings.
    /// </summary>
    [Serializable]
    public class BloomSettings
    {
        public float bloomIntensity { set; get; }
        public float bloomThreshold { set; get; }
        public float bloomRadius { set; get; }
    }

    /// <summary>
    /// bloomSettings is null unless given.
    /// </summary>
    [Serializable]
    public class PostProcessingSettings
    {
        public bool isUsePostProcessing { set; get; }
        public BloomSettings bloomSettings { set; get; }
    }

    /// <summary>
    /// One particle-effect preset, held in WeatherSettings.effectSettings.
    /// </summary>
    [Serializable]
    public class EffectSettings
    {
        /// <summary>
        /// 素材的ID
        /// </summary>
        public string resourceId { set; get; }

        /// <summary>
        /// 粒子系统资源的ID
        /// </summary>
        public string particleSystemId { set; get; }

        /// <summary>
        /// 粒子发射率
        /// </summary>
        public float emissionRate { set; get; }

        /// <summary>
        /// 粒子速度 - 初始变化，粒子运动过程中的速度也会有大约的变化
        /// </summary>
        public float speed { set; get; }

        /// <summary>
        /// 粒子尺寸 - 标准大小
        /// </summary>
        public float size { set; get; }

        /// <summary>
        /// 颜色字段表示粒子的颜色属性，应该是一个颜色的RGBA值的组合或十六进制表示（如#FF0000代表红色）
        /// </summary>
        public string color { set; get; }


        /// <summary>
        /// 粒子生命周期 - 每个粒子存活的时间（单位秒）
        /// </summary>
        public float lifetime { set; get; }


        /// <summary>
        /// 粒子区域 - 定义粒子生成的三维空间范围（x,y,z坐标）
        /// </summary>
        public Vector3 particleArea { set; get; }


        /// <summary>
        /// 重力参数 - 0表示无重力影响；正值代表向下的加速度，负值代表向上的加速度
        /// </summary>
        public float gravityModifier { set; get; }


        /// <summary>
        /// 粒子生成的时间延迟 - 相对于场景初始化的时间偏移量，单位秒
        /// </summary>
        public float startDelay { set; get; }
    }

    /// <summary>
    /// One weather preset that bundles audio, light, post-processing and effects. effectSettings
    /// starts empty and is filled from JSON.
    /// </summary>
    [Serializable]
    public class WeatherSettings
    {
        public bool isDefault { set; get; }
        public float intensity { set; get; }
        /// <summary>
        /// Nested objects here are null unless present in JSON.
        /// </summary>
        public AudioSettings audioSettings { set; get; }
        public LightSettings lightSettings { set; get; }
        public PostProcessingSettings postProcessingSettings { set; get; }
        public List<EffectSettings> effectSettings { set; get; } = new List<EffectSettings>();
        /// <summary>
        /// Object values come back as JSON.NET tokens or primitives. A "$type" in them is checked
        /// by ComponentTypeBinder when read with the app settings.
        /// </summary>
        public Dictionary<string, object> atmosphereSettings { set; get; }
    }

    /// <summary>
    /// One step of a weather cycle, with an integer index, a duration and a repeat count.
    /// </summary>
    [Serializable]
    public class WeatherCycle
    {
        public int weatherIndex { set; get; }
        public float duration { set; get; }
        public int repeatCount { set; get; }
    }

    /// <summary>
    /// The cycle mode is free text, and weatherCycles starts empty.
    /// </summary>
    [Serializable]
    public class CycleSettings
    {
        public string cycleMode { set; get; }
        public bool loop { set; get; }
        public List<WeatherCycle> weatherCycles { set; get; } = new List<WeatherCycle>();
    }

    /// <summary>
    /// Background sound reference, with volume, loop and pitch.
    /// </summary>
    [Serializable]
    public class BgSoundSettings
    {
        /// <summary>
        /// 素材的ID
        /// </summary>
        public string resourceId { set; get; }

        /// <summary>
        /// No range check is made here.
        /// </summary>
        public float volume { set; get; }
        public bool loop { set; get; }
        public float pitchVariation { set; get; }
    }

    /// <summary>
    /// Only the resource id is stored.
    /// </summary>
    [Serializable]
    public class SkyboxSettings
    {
        /// <summary>
        /// 天空盒引用的ID， 对应 resourcesDefinitionconfig中的id
        /// </summary>
        public string resourceId { set; get; }
    }


    /// <summary>
    /// Simple class with x, y and z properties. It is used in place of UnityEngine.Vector3 for
    /// every Vector3 named in this namespace, so the app's Vector3Converter does not apply to it.
    /// </summary>
    [Serializable]
    public class Vector3
    {
        public float x { set; get; }
        public float y { set; get; }
        public float z { set; get; }
    }


    /// <summary>
    /// 场景
    /// </summary>
    [Serializable]
    public class Environment

    {
        /// <summary>
        /// 场景ID
        /// </summary>
        public string id { set; get; }

        /// <summary>
        /// 是否为默认场景
        /// </summary>
        public bool isDefault { set; get; }


        /// <summary>
        /// 场景名称
        /// </summary>
        public string scene { set; get; }


        /// <summary>
        /// 可以替换默认寒霜值，后期版本根据策划案进行修改
        /// </summary>
        public Dictionary<string, object> atmosphereSettings { set; get; }

        /// <summary>
        /// 雾化设置
        /// </summary>
        public FogSettings fogSettings { set; get; }

        /// <summary>
        /// VR性能设置
        /// </summary>
        public VrOptimized vrOptimized { set; get; }

        /// <summary>
        /// 循环设置
        /// </summary>
        public CycleSettings cycleSettings { set; get; }

        /// <summary>
        /// 背景音设置
        /// </summary>
        public BgSoundSettings bgSoundSettings { set; get; }

        /// <summary>
        /// 天空盒设置
        /// </summary>
        public SkyboxSettings skyboxSettings { set; get; }

        /// <summary>
        /// 光源设置
        /// </summary>
        public LightSettings lightSettings { set; get; }

        /// <summary>
        /// 后期设置
        /// </summary>
        public PostProcessingSettings postProcessingSettings { set; get; }

        /// <summary>
        /// 天气设置
        /// </summary>
        public List<WeatherSettings> weatherSettings { set; get; } = new List<WeatherSettings>();

        /// <summary>
        /// 保存的实体数据json
        /// </summary>
        public List<Entity> entities { set; get; } = new List<Entity>();
    }
}
