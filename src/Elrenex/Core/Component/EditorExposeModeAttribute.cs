/*
 * Marker attribute for classes; it carries no data.
 */
using System;
namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Class)]
    public class EditorExposeModeAttribute : Attribute
    {
        public EditorExposeModeAttribute()
        {
        }
    }
}
