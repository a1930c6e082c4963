/*
 * Finds renderer classes by their ComponentRendererAttribute and caches a map from component type
 * to renderer type, filled on first read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Elrenex.Core.Component
{
    public class ComponentUtils
    {
        /// <summary>
        /// Static cache shared by all callers.
        /// </summary>
        static readonly IDictionary<Type, Type> _componentRendererMapper = new Dictionary<Type, Type>();

        public static IDictionary<Type, Type> ComponentRenderers
        {
            get
            {
                // An empty map triggers a scan, so if no renderer types exist the scan runs on
                // every read.
                if (_componentRendererMapper.Count == 0)
                {
                    var types = Reflection.GetTypesWithAttribute<ComponentRendererAttribute>();

                    foreach (var type in types)
                    {
                        var attr = type.GetCustomAttribute<ComponentRendererAttribute>();
                        // Uses the indexer, so a second renderer for the same component type
                        // replaces the first.
                        _componentRendererMapper[attr.For] = type;

                    }

                }


                return _componentRendererMapper;
            }

        }

        public static Type GetComponentRendererType<TComponent>() where TComponent : IComponent
        {
            // Exact-type lookup: a subclass of a rendered component finds nothing, and a missing
            // key throws KeyNotFoundException.
            return ComponentRenderers[typeof(TComponent)];
        }


        public static void Test()
        {
        }

    }
}
