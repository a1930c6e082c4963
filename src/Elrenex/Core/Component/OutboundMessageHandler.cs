/*
 * Holds outbound message records under the JSON name records, and declares SendTargetType, which
 * OutboundMessage uses to choose between Specific and Area sending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Elrenex.Core.Component
{
    [Serializable]
    public class OutboundMessageHandler
    {
        [EditorMember]
        [JsonProperty("records")]
        public List<OutboundMessageHandlerRecord> Records = new List<OutboundMessageHandlerRecord>();

        public class EntityInfo
        {

        }
        [Serializable]
        public enum SendTargetType
        {
            Specific,
            Area
        }
    }
}
