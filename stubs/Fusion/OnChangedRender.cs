// Stand-in for Photon Fusion's [OnChangedRender]: the named method runs in the render pass after the [Networked] property's value changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Fusion
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OnChangedRenderAttribute : Attribute
    {
        public string MethodName { get; }

        public OnChangedRenderAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }

    /// <summary>
    /// Keeps, per spawned behaviour, the last rendered values of its [OnChangedRender] properties.
    /// Snapshot takes them just before Spawned (so what Spawned sets renders as a change); Render
    /// compares and runs the callbacks of the changed properties, each method once per pass, in
    /// declaration order.
    /// </summary>
    internal static class ChangedRender
    {
        private static readonly Dictionary<Type, (PropertyInfo Property, MethodInfo Method)[]> Hooks = new Dictionary<Type, (PropertyInfo, MethodInfo)[]>();
        private static readonly ConditionalWeakTable<NetworkBehaviour, object[]> Values = new ConditionalWeakTable<NetworkBehaviour, object[]>();

        internal static void Snapshot(NetworkBehaviour behaviour)
        {
            var hooks = HooksOf(behaviour.GetType());
            if (hooks.Length > 0) Values.AddOrUpdate(behaviour, hooks.Select(h => h.Property.GetValue(behaviour)).ToArray());
        }

        internal static void Render(NetworkBehaviour behaviour)
        {
            if (!Values.TryGetValue(behaviour, out var last)) return;
            var hooks = HooksOf(behaviour.GetType());
            var changed = new List<MethodInfo>();
            for (int i = 0; i < hooks.Length; i++)
            {
                var value = hooks[i].Property.GetValue(behaviour);
                if (Equals(value, last[i])) continue;
                last[i] = value;
                if (!changed.Contains(hooks[i].Method)) changed.Add(hooks[i].Method);
            }
            foreach (var method in changed)
            {
                try { method.Invoke(behaviour, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        private static (PropertyInfo Property, MethodInfo Method)[] HooksOf(Type type)
        {
            if (Hooks.TryGetValue(type, out var hooks)) return hooks;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var list = new List<(PropertyInfo Property, MethodInfo Method)>();
            foreach (var property in type.GetProperties(flags))
            {
                var attribute = property.GetCustomAttribute<OnChangedRenderAttribute>();
                if (attribute == null) continue;
                MethodInfo method = null;
                for (var t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(attribute.MethodName, flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) throw new MissingMethodException(type.Name, attribute.MethodName);
                list.Add((property, method));
            }
            return Hooks[type] = list.ToArray();
        }
    }
}
