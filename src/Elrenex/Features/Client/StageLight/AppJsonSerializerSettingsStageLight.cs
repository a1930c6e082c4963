/*
 * Builds one shared set of Newtonsoft settings in the static constructor and exposes it through
 * Default. The settings give camelCase names, indented output, and the Vector3, Color,
 * effect-settings and mode converters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Elrenex.Features.Client.StageLight
{
    public static class AppJsonSerializerSettingsStageLight
    {
        public static JsonSerializerSettings _defaultInstance;

        public static JsonSerializerSettings Default => _defaultInstance;

        static AppJsonSerializerSettingsStageLight()
        {
            // Because OverrideSpecifiedNames is false, names set by an attribute keep their
            // spelling. Auto writes a $type entry only when a runtime type differs from its
            // declared type.
            _defaultInstance = new JsonSerializerSettings
            {
                ContractResolver    = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = false }
                },
                Formatting          = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling      = TypeNameHandling.Auto,
                Converters = new List<JsonConverter>
                {
                    new Vector3Converter(),
                    new ColorConverter(),
                    new EffectSettingsJsonConverter(),
                    new ModeJsonConverter()
                }
            };
        }
    }
}
