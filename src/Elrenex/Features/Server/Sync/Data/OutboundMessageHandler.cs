/*
 * A serializable pairing of a send trigger with the Target entries it sends, starting empty.
 */
using System;
using System.Collections.Generic;
using Elrenex.Features.Server.Sync.Comp;
using UnityEngine;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class OutboundMessageHandler
    {
        public string sendTrigger;
        public List<Target> messages = new();
    }
}
