using System;

namespace Elrenex.Core.Ioc
{
    /// <summary>
    /// Marks a scene component whose [Inject] members the named scope fills when it builds, before the
    /// component's Awake. The scope is named either by a Scope value or by the scope's own type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class InjectableAttribute : Attribute
    {
        public string ScopeName { get; }

        public InjectableAttribute(Scope scope)
        {
            ScopeName = scope.ToString();
        }

        public InjectableAttribute(Type scopeType)
        {
            ScopeName = scopeType.Name;
        }
    }
}
