/*
 * A marker that Reflection's serializable-member checks use to exclude a field or property.
 */
using System;

namespace Elrenex.Core.Component
{
    public class SerializeIgnore : Attribute { }
}
