using System;

namespace Elrenex.Features.Server.Sync.Data
{
    /// <summary>
    /// How a Target is addressed: one object and component by id, or the tagged objects in a range.
    /// </summary>
    [Serializable]
    public enum EventMsgTargetType
    {
        Specific,
        Area
    }
}
