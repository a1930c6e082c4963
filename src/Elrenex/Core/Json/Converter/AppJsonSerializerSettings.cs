/*
 * Builds one shared JSON settings object used by the project and layout FromJson methods. It sets
 * camelCase names, indented output, ignored reference loops, and "$type" names when a runtime type
 * differs from the declared one. The binder checks every "$type" against an allow-list, and the
 * converters cover Unity value types and message-handler objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Elrenex.Core;
using Elrenex.Core.Component;

namespace Elrenex.Core.Json.Converter
{

    public static class AppJsonSerializerSettings
    {
        /// <summary>
        /// Public and static, so a change to this one instance affects every later call that uses
        /// Default.
        /// </summary>
        public static  JsonSerializerSettings _defaultInstance;
        public static JsonSerializerSettings Default => _defaultInstance;

        static AppJsonSerializerSettings()
        {
            // Built once in the static constructor, before the first use of the class.
            _defaultInstance = new JsonSerializerSettings()
            {
                ContractResolver = new DefaultContractResolver()
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                    {
                        OverrideSpecifiedNames = false
                    },
                },
                Formatting = Formatting.Indented,

                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,

                // 此配置支持反序列化为原实例
                TypeNameHandling = TypeNameHandling.Auto, 
                SerializationBinder = new ComponentTypeBinder(),

                // 自定义数据转化器
                // Custom data converter
                Converters = new List<JsonConverter>()
                {
                    // New Unity Type Converters
                    new Vector2JsonConverter(),
                    new Elrenex.Features.Client.StageLight.Vector3Converter(),
                    new Vector4JsonConverter(),
                    new QuaternionJsonConverter(),
                    new Elrenex.Features.Client.StageLight.ColorConverter(),

                    new InboundMessageHandlerJsonConverter(),
                    new OutboundMessageHandlerJsonConverter(),
                    new OutboundMessageJsonConverter(),
                },
            };
        }

        /// <summary>
        /// Checks each type named by a "$type" entry while reading. Unresolvable or disallowed
        /// names throw JsonSerializationException, so the whole read fails.
        /// </summary>
        private sealed class ComponentTypeBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                {
                    throw new JsonSerializationException($"Type '{typeName}' is not allowed in layout data.");
                }
                return type;
            }

            /// <summary>
            /// Applied recursively: an array is checked by its element type, and a generic type by
            /// each of its arguments. For example, List&lt;Entity&gt; passes when Entity's assembly
            /// is allowed, and Dictionary&lt;string, object&gt; passes because string and object
            /// do.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type == null) return false;
                if (type.IsArray) return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    foreach (var arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg)) return false;
                    }
                    var def = type.GetGenericTypeDefinition();
                    // A generic type that is not a struct must come from the assembly that defines
                    // List<T> and be enumerable.
                    return type.IsValueType
                           || (def.Assembly == typeof(List<>).Assembly && typeof(IEnumerable).IsAssignableFrom(type));
                }
                if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string)) return true;
                // Component and JToken types pass wherever they are defined.
                if (typeof(IComponent).IsAssignableFrom(type) || typeof(JToken).IsAssignableFrom(type)) return true;
                // Any other class must live in the core or converter assembly; one from a third
                // assembly is rejected.
                return type.Assembly == typeof(IComponent).Assembly
                       || type.Assembly == typeof(AppJsonSerializerSettings).Assembly;
            }
        }
    }
}
