/*
 * Video reference: an id and a name.
 */
using System;

namespace Elrenex.Core.Models.Project
{

    /// <summary>
    /// 视频
    /// </summary>
    [Serializable]
    public class Video
    {
        public string id { set; get; }
        public string name { set; get; }
    }

}
