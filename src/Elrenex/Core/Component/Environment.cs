/*
 * Environment component: an on/off flag and an effect type. The alias makes "Environment" mean
 * this class, not System.Environment.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Environment = Elrenex.Core.Component.Environment;

namespace Elrenex.Core.Component
{
    [DataContract]
    public class Environment : StandardComponent
    {
        [DataMember]
        [EditorMember]
        public bool isOn;

        [DataMember]
        [EditorMember]
        public string effectType;

    }
}
