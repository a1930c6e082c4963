/*
 * Holds serializable settings and API models for weather, time, audio, particle effects, lighting,
 * templates and world listings, plus StageLightSystemRuntimeData. StageLightSystemRuntimeData
 * accepts a stage light layout and timelines under many JSON key spellings and keeps only
 * non-blank values. On request it resolves them into JSON text. A value can be inline JSON, an
 * object wrapping a payload, a direct payload object, or a key naming an entry. Keys are looked up
 * first among the object's own unmapped JSON properties and then in a caller-supplied dictionary.
 */
using System;
using System.Collections.Generic;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Shared.Datas;
using UnityEngine;

namespace Elrenex.Shared.Datas
{
    /// <summary>
    /// Bundles one weather preset's audio, lighting, post-processing and particle effect settings;
    /// every member is a settable property with no validation.
    /// </summary>
    [Serializable]
    public class WeatherSettings
    {
        public bool IsDefault { get; set; }
        public float Intensity { get; set; }
        public AudioSettings AudioSettings { get; set; }
        public LightSettingsData LightSettings { get; set; }
        public PostProcessingSettingsData PostProcessingSettings { get; set; }
        public List<EffectSettingsDaTa> EffectSettings { get; set; }
    }

    [Serializable]
    public class TimeSettingsData
    {
        public bool IsDynamic { get; set; }
        public float DayLength { get; set; }
        public float CurrentTime { get; set; }
    }
    

    /// <summary>
    /// The explicit ISoundSettings.Loop implementation forwards to IsLooping, so code that reads
    /// the interface sees the same flag.
    /// </summary>
    [Serializable]
    public class AudioSettings : ISoundSettings
    {
        public ResourceData Resource { get; set; }

        public string AudioClipName { get; set; }
        public float Volume { get; set; }
        public bool IsLooping { get; set; }
        public float PitchVariation { get; set; }
        bool ISoundSettings.Loop => IsLooping;
    }

    [Serializable]
    public class EffectSettingsDaTa
    {
        public ResourceData resource { get; set; }
        public string ParticleSystemId { get; set; }
        public float EmissionRate { get; set; }
        public float Speed { get; set; }
        public float Size { get; set; }
        /// <summary>
        /// Color is kept as a string, and nothing in this class parses or checks its format.
        /// </summary>
        public string Color { get; set; }
        public float Lifetime { get; set; }
        public ParticleArea ParticleArea { get; set; }
        public float GravityModifier { get; set; }
        public float StartDelay { get; set; }
    }
    
    [Serializable]
    public class ParticleArea
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    [Serializable]
    public class LightSettingsData
    {
        public float AmbientIntensity { get; set; }
        public string AmbientColor { get; set; }
        public float DirectionalLightIntensity { get; set; }
        public string DirectionalLightColor { get; set; }
    }

    [Serializable]
    public class TemplateData
    {
        public string id;
        public string name;
        public string thumbnail_url;
        public string world_type;
        public string description;
        public string owner_id;
        public string[] tags;
        public string file_url;
        public int limit_user;
        public bool actived;


        /// <summary>
        /// The instance it is called on is not used or changed; a new object is returned. Because
        /// of the as cast, the result is null when deserialization does not yield a TemplateData.
        /// </summary>
        public TemplateData FromJson(string json)
        {
            return JsonConvert.DeserializeObject(json, typeof(TemplateData), Core.Json.Converter.AppJsonSerializerSettings.Default) as TemplateData;
        }
    }

    /// <summary>
    /// Layout is a single token, while timelines are a list that alias keys append to.
    /// </summary>
    [Serializable]
    public sealed class StageLightSystemRuntimeData
    {
        [JsonProperty("stage_light_timelines")]
        public List<JToken> StageLightTimelines { get; set; } = new List<JToken>();

        /// <summary>
        /// Json.NET stores every JSON property that matches no member in this dictionary. The
        /// resolvers use it as local data, so a layout string such as "main" can point to a sibling
        /// property "main.json" in the same JSON object.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _extensionData = new Dictionary<string, JToken>();

        [JsonProperty("stage_light_layout")]
        public JToken StageLightLayout { get; set; }

        /// <summary>
        /// A layout counts as present when it is non-null, not a JSON null and not a blank string;
        /// an empty object or array still counts.
        /// </summary>
        [JsonIgnore]
        public bool HasLayoutReference => HasMeaningfulToken(StageLightLayout);

        [JsonIgnore]
        public bool HasTimelineReference => HasAnyMeaningfulToken(StageLightTimelines);

        /// <summary>
        /// These write-only aliases are filled only during deserialization. They go through
        /// SetLayoutToken, so a null or blank alias never clears a layout already read. When
        /// several aliases hold values, the last meaningful one read wins.
        /// </summary>
        [JsonProperty("stageLightLayout")]
        private JToken StageLightLayoutCamel
        {
            set => SetLayoutToken(value);
        }

        [JsonProperty("stageLightLayoutJson")]
        private JToken StageLightLayoutJsonCamel
        {
            set => SetLayoutToken(value);
        }

        [JsonProperty("stage_light_layout_json")]
        private JToken StageLightLayoutJsonSnake
        {
            set => SetLayoutToken(value);
        }

        [JsonProperty("layout")]
        private JToken LayoutAlias
        {
            set => SetLayoutToken(value);
        }

        [JsonProperty("layoutJson")]
        private JToken LayoutJsonAlias
        {
            set => SetLayoutToken(value);
        }

        /// <summary>
        /// Timeline aliases append rather than replace, so values under several of these keys
        /// accumulate in StageLightTimelines.
        /// </summary>
        [JsonProperty("stage_light_timeline")]
        private JToken StageLightTimelineSnake
        {
            set => SetTimelineToken(value);
        }

        [JsonProperty("stageLightTimeline")]
        private JToken StageLightTimelineCamel
        {
            set => SetTimelineToken(value);
        }

        /// <summary>
        /// List-valued aliases go through SetTimelineTokens, which adds each element in turn
        /// through SetTimelineToken.
        /// </summary>
        [JsonProperty("stageLightTimelines")]
        private List<JToken> StageLightTimelinesCamel
        {
            set => SetTimelineTokens(value);
        }

        [JsonProperty("StageLightTimelines")]
        private List<JToken> StageLightTimelinesPascal
        {
            set => SetTimelineTokens(value);
        }

        [JsonProperty("stageLightTimelineJson")]
        private JToken StageLightTimelineJsonCamel
        {
            set => SetTimelineToken(value);
        }

        [JsonProperty("stage_light_timeline_json")]
        private JToken StageLightTimelineJsonSnake
        {
            set => SetTimelineToken(value);
        }

        [JsonProperty("timeline")]
        private JToken TimelineAlias
        {
            set => SetTimelineToken(value);
        }

        [JsonProperty("timelineJson")]
        private JToken TimelineJsonAlias
        {
            set => SetTimelineToken(value);
        }

        public void SetLayoutToken(JToken token)
        {
            if (HasMeaningfulToken(token))
            {
                StageLightLayout = token;
            }
        }

        /// <summary>
        /// Arrays are flattened recursively. For example, [["a"], "b", null] adds "a" and "b" and
        /// skips the null. An empty array passes the meaningful check but adds nothing.
        /// </summary>
        public void SetTimelineToken(JToken token)
        {
            if (!HasMeaningfulToken(token))
            {
                return;
            }

            if (token.Type == JTokenType.Array)
            {
                foreach (var child in token)
                {
                    SetTimelineToken(child);
                }
                return;
            }

            EnsureStageLightTimelines().Add(token);
        }

        public void SetTimelineTokens(List<JToken> tokens)
        {
            if (tokens == null)
            {
                return;
            }

            for (int i = 0; i < tokens.Count; i++)
            {
                SetTimelineToken(tokens[i]);
            }
        }

        /// <summary>
        /// Unlike SetLayoutToken, this always replaces the layout, even when json is null. In that
        /// case the wrapper holds an empty string.
        /// </summary>
        public void SetLayoutJsonPayload(string json, string sourceId)
        {
            StageLightLayout = CreateInlinePayload(json, sourceId);
        }

        public void SetTimelineJsonPayload(string json, string sourceId)
        {
            // Clearing first makes the inline payload the only timeline entry.
            EnsureStageLightTimelines().Clear();
            SetTimelineToken(CreateInlinePayload(json, sourceId));
        }

        /// <summary>
        /// Merge only fills parts that are missing here; layout and timelines are checked
        /// independently. Source tokens are deep-cloned, so later edits to source do not reach this
        /// object.
        /// </summary>
        public void Merge(StageLightSystemRuntimeData source)
        {
            if (source == null)
            {
                return;
            }

            if (!HasLayoutReference && source.HasLayoutReference)
            {
                StageLightLayout = source.StageLightLayout?.DeepClone();
            }

            if (!HasTimelineReference && source.HasTimelineReference)
            {
                StageLightTimelines = CloneTokenList(source.StageLightTimelines);
            }
        }

        /// <summary>
        /// The copy has empty extension data, so string references that only resolved through local
        /// properties need externalData to resolve on the copy. CloneTokenList also drops blank or
        /// null timeline entries.
        /// </summary>
        public StageLightSystemRuntimeData Clone()
        {
            return new StageLightSystemRuntimeData
            {
                StageLightLayout = StageLightLayout?.DeepClone(),
                StageLightTimelines = CloneTokenList(StageLightTimelines)
            };
        }

        /// <summary>
        /// Each part becomes an inline {json, sourceId} wrapper when it resolves. Otherwise the
        /// unresolved reference is cloned as is. For timelines, only the first entry that resolves
        /// is kept, so a list of three where the second resolves becomes one wrapper holding that
        /// second entry's JSON.
        /// </summary>
        public StageLightSystemRuntimeData CreateResolvedCopy(IDictionary<string, JToken> externalData)
        {
            var resolved = new StageLightSystemRuntimeData();

            if (TryGetLayoutJson(externalData, out var layoutJson, out var layoutSourceId))
            {
                resolved.SetLayoutJsonPayload(layoutJson, layoutSourceId);
            }
            else if (HasLayoutReference)
            {
                resolved.StageLightLayout = StageLightLayout?.DeepClone();
            }

            if (TryGetTimelineJson(externalData, out var timelineJson, out var timelineSourceId))
            {
                resolved.SetTimelineJsonPayload(timelineJson, timelineSourceId);
            }
            else if (HasTimelineReference)
            {
                resolved.StageLightTimelines = CloneTokenList(StageLightTimelines);
            }

            return resolved;
        }

        /// <summary>
        /// Lookup uses this object's extension data before externalData.
        /// </summary>
        public bool TryGetLayoutJson(IDictionary<string, JToken> externalData, out string json, out string sourceId)
        {
            return TryResolvePayload(StageLightLayout, PayloadKind.Layout, _extensionData, externalData, out json, out sourceId);
        }

        public bool TryGetLayoutJson(out string json, out string sourceId)
        {
            return TryGetLayoutJson(null, out json, out sourceId);
        }

        /// <summary>
        /// Entries are tried in list order. Entries that fail are skipped, and the first success
        /// wins; later entries are never examined.
        /// </summary>
        public bool TryGetTimelineJson(IDictionary<string, JToken> externalData, out string json, out string sourceId)
        {
            json = null;
            sourceId = null;

            if (StageLightTimelines == null)
            {
                return false;
            }

            for (int i = 0; i < StageLightTimelines.Count; i++)
            {
                if (TryResolvePayload(StageLightTimelines[i], PayloadKind.Timeline, _extensionData, externalData, out json, out sourceId))
                {
                    return true;
                }
            }

            return false;
        }

        public bool TryGetTimelineJson(out string json, out string sourceId)
        {
            return TryGetTimelineJson(null, out json, out sourceId);
        }

        public static bool HasAnyData(StageLightSystemRuntimeData data)
        {
            return data != null && (data.HasLayoutReference || data.HasTimelineReference);
        }

        /// <summary>
        /// Lazily restores the list, because the public setter allows it to be set to null.
        /// </summary>
        private List<JToken> EnsureStageLightTimelines()
        {
            if (StageLightTimelines == null)
            {
                StageLightTimelines = new List<JToken>();
            }

            return StageLightTimelines;
        }

        /// <summary>
        /// Never returns null: a null source yields an empty list.
        /// </summary>
        private static List<JToken> CloneTokenList(List<JToken> source)
        {
            var clone = new List<JToken>();
            if (source == null)
            {
                return clone;
            }

            for (int i = 0; i < source.Count; i++)
            {
                if (HasMeaningfulToken(source[i]))
                {
                    clone.Add(source[i].DeepClone());
                }
            }

            return clone;
        }

        /// <summary>
        /// sourceId is trimmed and omitted when blank. A null json is stored as an empty string.
        /// </summary>
        private static JToken CreateInlinePayload(string json, string sourceId)
        {
            var payload = new JObject
            {
                ["json"] = json ?? string.Empty
            };

            if (!string.IsNullOrWhiteSpace(sourceId))
            {
                payload["sourceId"] = sourceId.Trim();
            }

            return payload;
        }

        /// <summary>
        /// Dispatches on token type. Arrays are serialized compactly as they are, with sourceId
        /// "layout_inline" or "timeline_inline". Numbers, booleans and other types never resolve.
        /// </summary>
        private static bool TryResolvePayload(
            JToken token,
            PayloadKind kind,
            IDictionary<string, JToken> localData,
            IDictionary<string, JToken> externalData,
            out string json,
            out string sourceId)
        {
            json = null;
            sourceId = null;

            if (!HasMeaningfulToken(token))
            {
                return false;
            }

            switch (token.Type)
            {
                case JTokenType.Object:
                    return TryResolveObjectPayload((JObject)token, kind, localData, externalData, out json, out sourceId);
                case JTokenType.Array:
                    sourceId = kind.ToString().ToLowerInvariant() + "_inline";
                    json = token.ToString(Formatting.None);
                    return true;
                case JTokenType.String:
                    return TryResolveStringPayload(token.Value<string>(), kind, localData, externalData, out json, out sourceId);
                default:
                    return false;
            }
        }

        /// <summary>
        /// LooksLikeJson only checks the first character. So "{oops" is returned as JSON text
        /// without parsing, and anything else is treated as a lookup key.
        /// </summary>
        private static bool TryResolveStringPayload(
            string value,
            PayloadKind kind,
            IDictionary<string, JToken> localData,
            IDictionary<string, JToken> externalData,
            out string json,
            out string sourceId)
        {
            json = null;
            sourceId = null;

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var normalized = value.Trim();
            sourceId = normalized;

            if (LooksLikeJson(normalized))
            {
                json = normalized;
                return true;
            }

            // The nested call discards its sourceId, so the outer result keeps the original key.
            // For example, "main.json" that finds an object yields that object's JSON with
            // sourceId "main.json".
            return TryFindReferencedPayload(normalized, localData, externalData, out var referencedToken) &&
                   TryResolvePayload(referencedToken, kind, localData, externalData, out json, out _);
        }

        /// <summary>
        /// Resolution order is: a referenced entry by id, then a wrapped payload field, then the
        /// object itself as a direct payload. Example: {"id":"intro","cues":[]} with no stored
        /// "intro" has no payload field. It resolves as a timeline with "version":1 added and
        /// sourceId "intro".
        /// </summary>
        private static bool TryResolveObjectPayload(
            JObject value,
            PayloadKind kind,
            IDictionary<string, JToken> localData,
            IDictionary<string, JToken> externalData,
            out string json,
            out string sourceId)
        {
            json = null;
            // Names are tried in this order. The first non-blank string value wins, so
            // {"id":5,"name":"x"} yields "x".
            sourceId = FirstString(value, "sourceId", "source_id", "id", "name", "key");

            // When the id matches no stored entry, or only this object itself, resolution falls
            // through to the inline fields below while keeping the id as sourceId.
            if (!string.IsNullOrWhiteSpace(sourceId) &&
                TryFindReferencedPayload(sourceId, localData, externalData, out var referencedToken) &&
                !ReferenceEquals(referencedToken, value))
            {
                return TryResolvePayload(referencedToken, kind, localData, externalData, out json, out _);
            }

            if (TryGetObjectPayloadField(value, out var payload) &&
                TryResolvePayload(payload, kind, localData, externalData, out json, out _))
            {
                // An id found above is kept. Only objects without one get the "<kind>_inline"
                // name.
                sourceId ??= kind.ToString().ToLowerInvariant() + "_inline";
                return true;
            }

            if (IsDirectPayload(value, kind))
            {
                json = NormalizeDirectPayload(value, kind).ToString(Formatting.None);
                sourceId ??= kind.ToString().ToLowerInvariant() + "_inline";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Field names are matched case-insensitively in this order, and blank values are skipped.
        /// So {"json":"","payload":{...}} uses payload.
        /// </summary>
        private static bool TryGetObjectPayloadField(JObject value, out JToken payload)
        {
            var names = new[] { "json", "payload", "content", "value" };
            for (int i = 0; i < names.Length; i++)
            {
                if (value.TryGetValue(names[i], StringComparison.OrdinalIgnoreCase, out payload) &&
                    HasMeaningfulToken(payload))
                {
                    return true;
                }
            }

            payload = null;
            return false;
        }

        /// <summary>
        /// Six lookups are tried in order: the local dictionary with the key as given, without
        /// ".json" and with ".json", then the external dictionary the same way. For "stage", the
        /// candidates are "stage", "stage", "stage.json".
        /// </summary>
        private static bool TryFindReferencedPayload(
            string key,
            IDictionary<string, JToken> localData,
            IDictionary<string, JToken> externalData,
            out JToken token)
        {
            token = null;
            if (string.IsNullOrWhiteSpace(key))
            {
                return false;
            }

            var normalized = key.Trim();
            var withoutExtension = normalized.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                ? normalized.Substring(0, normalized.Length - ".json".Length)
                : normalized;
            var withExtension = normalized.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                ? normalized
                : normalized + ".json";

            return TryGetToken(localData, normalized, out token) ||
                   TryGetToken(localData, withoutExtension, out token) ||
                   TryGetToken(localData, withExtension, out token) ||
                   TryGetToken(externalData, normalized, out token) ||
                   TryGetToken(externalData, withoutExtension, out token) ||
                   TryGetToken(externalData, withExtension, out token);
        }

        /// <summary>
        /// This is a linear scan with case-insensitive keys. Entries whose values are null or blank
        /// are passed over, so a later key differing only in case can still match.
        /// </summary>
        private static bool TryGetToken(IDictionary<string, JToken> data, string key, out JToken token)
        {
            token = null;
            if (data == null || string.IsNullOrWhiteSpace(key))
            {
                return false;
            }

            foreach (var pair in data)
            {
                if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase) &&
                    HasMeaningfulToken(pair.Value))
                {
                    token = pair.Value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A property with a JSON null value still counts as present here, because Json.NET's
        /// indexer returns a null-typed token for it, not a C# null. Layouts are recognised by
        /// version, data, layers or sceneObjects, and timelines by version or cues.
        /// </summary>
        private static bool IsDirectPayload(JObject value, PayloadKind kind)
        {
            if (value == null)
            {
                return false;
            }

            if (kind == PayloadKind.Layout)
            {
                return value["version"] != null || value["data"] != null || value["layers"] != null || value["sceneObjects"] != null;
            }

            return value["version"] != null || value["cues"] != null;
        }

        /// <summary>
        /// The input is deep-cloned first, so the caller's token is not changed. A version property
        /// is added only when absent, and an existing version is never overwritten.
        /// </summary>
        private static JObject NormalizeDirectPayload(JObject value, PayloadKind kind)
        {
            var payload = (JObject)value.DeepClone();
            if (kind == PayloadKind.Layout)
            {
                if (payload["version"] == null)
                {
                    payload["version"] = 3;
                }
                return payload;
            }

            if (payload["version"] == null)
            {
                payload["version"] = 1;
            }

            return payload;
        }

        private static string FirstString(JObject value, params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (value.TryGetValue(names[i], StringComparison.OrdinalIgnoreCase, out var token) &&
                    token.Type == JTokenType.String)
                {
                    var actual = token.Value<string>();
                    if (!string.IsNullOrWhiteSpace(actual))
                    {
                        return actual.Trim();
                    }
                }
            }

            return null;
        }

        private static bool LooksLikeJson(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var trimmed = value.TrimStart();
            return trimmed.StartsWith("{", StringComparison.Ordinal) ||
                   trimmed.StartsWith("[", StringComparison.Ordinal);
        }

        /// <summary>
        /// Only null, JSON null, undefined and blank strings are rejected; empty objects and arrays
        /// pass.
        /// </summary>
        private static bool HasMeaningfulToken(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return false;
            }

            return token.Type != JTokenType.String || !string.IsNullOrWhiteSpace(token.Value<string>());
        }

        private static bool HasAnyMeaningfulToken(List<JToken> tokens)
        {
            if (tokens == null)
            {
                return false;
            }

            for (int i = 0; i < tokens.Count; i++)
            {
                if (HasMeaningfulToken(tokens[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The kind selects the marker keys and default version for direct payloads. Its lowercased
        /// name also forms the "&lt;kind&gt;_inline" source id.
        /// </summary>
        private enum PayloadKind
        {
            Layout,
            Timeline
        }
    }

    public class WorldMetadata
    {
        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("description")] public string Description { get; set; }

        [JsonProperty("tags")] public List<string> Tags { get; set; }

        [JsonProperty("supported_device")] public string SupportedDevice { get; set; }

        [JsonProperty("stage_light_data")] public StageLightData StageLightData { get; set; }
    }

    public class StageLightData
    {
        [JsonProperty("is_stage_world")] public bool IsStageWorld { get; set; }

        [JsonProperty("stage_template")] public string StageTemplate { get; set; }
    }
    // Generic API Response
    public class ApiResponse<T>
    {
        /// <summary>
        /// Status and StatusCode both come from the response body; IsSuccess reads both.
        /// </summary>
        [JsonProperty("status")] public string Status { get; set; }

        [JsonProperty("statusCode")] public int StatusCode { get; set; }

        [JsonProperty("data")] public T Data { get; set; }

        [JsonProperty("error")] public object Error { get; set; }

        [JsonProperty("request_id")] public string RequestId { get; set; }

        [JsonProperty("timestamp")] public string Timestamp { get; set; }
        
        /// <summary>
        /// Both parts must hold: StatusCode 200 with "Success" fails, because Equals compares
        /// case-sensitively.
        /// </summary>
        public bool IsSuccess => StatusCode == 200 && Status.Equals("success");
    }

    // Pagination Info
    public class Pagination
    {
        /// <summary>
        /// These values are copied from the response as they are; nothing here checks that they
        /// agree with one another, such as TotalPages against TotalCount and Limit.
        /// </summary>
        [JsonProperty("current_page")] public int CurrentPage { get; set; }

        [JsonProperty("limit")] public int Limit { get; set; }

        [JsonProperty("offset")] public int Offset { get; set; }

        [JsonProperty("total_count")] public int TotalCount { get; set; }

        [JsonProperty("total_pages")] public int TotalPages { get; set; }
    }
    
    public class WorldData
    {
        [JsonProperty("world_id")] public string WorldId { get; set; }

        [JsonProperty("template_key")] public string TemplateKey { get; set; }

        [JsonProperty("template_id")] public int TemplateId { get; set; }

        [JsonProperty("template_version")] public string TemplateVersion { get; set; }

        [JsonProperty("owner_id")] public string OwnerId { get; set; }

        [JsonProperty("metadata")] public WorldMetadata Metadata { get; set; }

        [JsonProperty("status")] public string Status { get; set; }

        [JsonProperty("publish_status")] public string PublishStatus { get; set; }

        [JsonProperty("thumbnail")] public string Thumbnail { get; set; }

        [JsonProperty("likes")] public int Likes { get; set; }

        [JsonProperty("joins")] public int Joins { get; set; }

        [JsonProperty("total_duration")] public int TotalDuration { get; set; }

        [JsonProperty("trending")] public bool Trending { get; set; }

        /// <summary>
        /// Json.NET parses these timestamps into DateTime; they are not kept as raw strings.
        /// </summary>
        [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")] public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// IsLikes is never read from or written to JSON, so it keeps its default until code sets
        /// it.
        /// </summary>
        [JsonIgnore]
        public bool IsLikes { get; set; }
    }

    public class WorldListResult
    {
        [JsonProperty("items")] public List<WorldData> Items { get; set; }

        [JsonProperty("pagination")] public Pagination Pagination { get; set; }
    }

}
