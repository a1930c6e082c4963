/*
 * Groups the messages sent for one trigger name under the JSON key messages; both fields start
 * non-null, sendTrigger as an empty string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [Serializable]
    public class OutboundMessageHandlerRecord
    {
        [EditorMember]
        [EditorTrigger]
        public string sendTrigger = "";
        [EditorMember]
        [JsonProperty("messages")]
        public List<OutboundMessage> Messages = new List<OutboundMessage>();
    }
}
