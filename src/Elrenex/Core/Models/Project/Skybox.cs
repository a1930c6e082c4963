using System;

namespace Elrenex.Core.Models.Project
{
    /// <summary>
    /// 天空盒
    /// </summary>
    [Serializable]
    public class Skybox
    {
        /// <summary>
        /// id
        /// </summary>
        public string key { set; get; }

        /// <summary>
        /// 资源名称
        /// </summary>
        public string name { set; get; }

        /// <summary>
        /// 模型名称
        /// </summary>
        public string prefabName { set; get; }

        /// <summary>
        /// 是否默认
        /// </summary>
        public bool isDefault { set; get; } = true;

        /// <summary>
        /// 默认的展示图
        /// </summary>
        public string icon { set; get; } = "sample";
    }

}
