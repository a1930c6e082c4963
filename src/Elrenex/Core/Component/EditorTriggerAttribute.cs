/*
 * Marker attribute for fields only; it carries no data.
 */
using System;
namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EditorTriggerAttribute: Attribute
    {
        public EditorTriggerAttribute()
        {
        }
    }
}
