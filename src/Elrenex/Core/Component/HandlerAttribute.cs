/*
 * Class attribute that stores a handler Type for later lookup.
 */
using System;
namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HandlerAttribute : Attribute
    {
        public HandlerAttribute(Type handlerType)
        {
            HandlerType = handlerType;
        }

        public Type HandlerType { get; set; }
    
    }
}
