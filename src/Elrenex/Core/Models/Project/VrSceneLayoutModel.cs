/*
 * Layout data for a VR scene: platform-specific resource references, scenes, a flat entity list
 * and media lists. It is read with the app JSON settings and written with default settings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Elrenex.Core.Json.Converter;

namespace Elrenex.Core.Models.Project
{
    /// <summary>
    /// VR场景布局，定义了商业版场景或生活模拟版场景布局数据信息。
    /// </summary>
    [Serializable]
    public class VrSceneLayoutModel 
    {

        // LocalBuild 模式下的网络地址
        public string storePrefabsDomain { set; get; }

        // IOS，Windows 平台下的资源引用
        public string layoutPrefabName { set; get; }

        // Android 平台下的资源引用
        public string layoutPrefabNameForAndroid { set; get; }

     
        /// <summary>
        /// 场景列表
        /// </summary>
        public List<Environment> environments { set; get; } = new List<Environment>();


        /// <summary>
        /// 实体列表
        /// </summary>
        public List<Entity> entities { set; get; } = new List<Entity>();

        /// <summary>
        /// 背景音乐列表
        /// </summary>
        public List<Sound> musics { set; get; } = new List<Sound>();

        /// <summary>
        /// 视频列表
        /// </summary>
        public List<Video> videos { set; get; } = new List<Video>();

        /// <summary>
        /// 天空盒列表
        /// </summary>
        public List<Skybox> skyboxes { set; get; } = new List<Skybox>();

        public static VrSceneLayoutModel FromJson(string json)
        {
            // Reads with the app settings, so "$type" checks and converters apply.
            return JsonConvert.DeserializeObject<VrSceneLayoutModel>(json, AppJsonSerializerSettings.Default);
        }

        public string ToJson()
        {
            // Only indentation is set here, so output does not use the app's converters or naming
            // strategy.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
