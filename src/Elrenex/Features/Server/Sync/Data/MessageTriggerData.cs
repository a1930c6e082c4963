/*
 * A serializable record of three strings: the target component id, its arguments and a trigger
 * name.
 */
using System;
using Elrenex.Features.Server.Sync.Comp;
using Elrenex.Shared.Utils;
using UnityEngine;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class MessageTriggerData
    {
        public string msgTargetComponentId;
        public string args;
        public string trigger;
    }
}
