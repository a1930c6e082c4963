/*
 * Declares a skybox component with one serialized on flag, and a plain serializable pair of string
 * fields.
 */
using System;
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Skybox : StandardComponent
    {
        [DataMember]
        [EditorMember]
        public bool isOn;
    }

    [Serializable]
    public class SkyboxSyncData
    {
        public string key;
        public string isDefault;
    }
}
