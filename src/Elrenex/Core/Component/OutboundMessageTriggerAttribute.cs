/*
 * A marker attribute that is allowed on methods only and carries no data.
 */
using System;

namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OutboundMessageTriggerAttribute : Attribute
    {
    }
}
