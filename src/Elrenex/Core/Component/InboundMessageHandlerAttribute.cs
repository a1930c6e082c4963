/*
 * Marker for methods that handle inbound messages. It is what the [InboundMessageHandler] tags on
 * components refer to.
 */
using System;

namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InboundMessageHandlerAttribute : Attribute
    {
        public InboundMessageHandlerAttribute()
        { 
        }
    }
}
