/*
 * A serializable container pairing inbound handler entries with outbound handler entries; both
 * lists start empty rather than null.
 */
using System;
using System.Collections.Generic;
using Elrenex.Features.Server.Sync.Comp;
using Elrenex.Shared.Utils;
using UnityEngine;

namespace Elrenex.Features.Server.Sync.Data
{
    
    [Serializable]
    public class EventMessageHandler
    {
        public List<InboundMessageHandler> inboundMessagesHandler = new();
        public List<OutboundMessageHandler> outboundMessagesHandler = new();
        
    }
}
