/*
 * A serializable pairing of a handler name with a list of message strings that starts empty.
 */
using System;
using System.Collections.Generic;
using Elrenex.Features.Server.Sync.Comp;
using Elrenex.Shared.Utils;
using UnityEngine;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class MessageHandler
    {
        public string handler;
        public List<string> messages = new();
    }
}
