/*
 * A serializable record of an action string and its targets list, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class EventsHandler
    {
        public string action;

        public List<Target> targets = new();
    }
}
