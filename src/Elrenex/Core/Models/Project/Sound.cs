/*
 * Background sound reference: an id and a name.
 */
using System;

namespace Elrenex.Core.Models.Project
{
    /// <summary>
    /// 背景声音
    /// </summary>
    [Serializable]
    public class Sound
    {
        public string id { set; get; }
        public string name { set; get; }
    }
}
