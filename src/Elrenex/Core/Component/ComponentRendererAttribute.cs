/*
 * Class attribute naming the component type that a renderer class renders.
 */
using System;
namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentRendererAttribute : Attribute
    {
        /// <summary>
        /// ComponentUtils reads For to key its renderer map.
        /// </summary>
        public ComponentRendererAttribute(Type forType)
        {
            For = forType;
        }

        public Type For { set; get; }
    
    }
}
