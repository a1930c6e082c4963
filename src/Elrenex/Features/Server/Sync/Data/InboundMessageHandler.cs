/*
 * A serializable pairing of a handler name with a messages array, which starts null.
 */
using System;
using Elrenex.Features.Server.Sync.Comp;
using Elrenex.Shared.Utils;
using UnityEngine;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class InboundMessageHandler
    {
        public string handler;
        public string[] messages;
    }
}
