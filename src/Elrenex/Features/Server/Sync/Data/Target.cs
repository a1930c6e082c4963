/*
 * A serializable message destination. It is either a broadcast described by type, tags and range,
 * or a specific object and component, and it carries the message and send trigger.
 */
using System;
using System.Collections.Generic;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class Target
    {
        public string sendTrigger;
        public EventMsgTargetType broadcastType;
        /// <summary>
        /// Unlike the other lists in these types, this one is not initialized and starts null.
        /// </summary>
        public List<string> broadcastTags;
        public float broadcastRange;
        
        public string targetObjectId;
        public string targetObjectArgs;

        public string message;
        public string targetComponentId;
    }
}
