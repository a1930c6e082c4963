/*
 * Defines JSON-mapped data shapes for avatar operations: response classes whose JsonProperty
 * attributes bind wire field names to properties, and input DTO classes that turn themselves into
 * a name-to-value map through reflection. Query and Mutation hold results keyed by operation field
 * name. Paged results arrive wrapped in AvatarsPagination or SearchPagination, which pair a data
 * list with a shared Pagination block. Each DTO's GetInputObject walks its public instance
 * properties and keeps those marked JsonRequired or holding a non-null value, so optional fields
 * left unset drop out of the map. The five GetInputObject bodies are identical copies with no
 * shared base, so a change to the filtering rule has to be repeated in each.
 */
namespace Elrenex.Service.Avatar
{
    using System;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Reflection;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Acts only as a container; the nested classes refer to one another through the Types prefix.
    /// </summary>
    public class Types
    {
        /// <summary>
        /// One page of full avatar records plus the Pagination block; most list-returning fields in
        /// Query use this shape.
        /// </summary>
        public class AvatarsPagination
        {
            [JsonProperty("data")]
            public List<Types.AvatarVersionsResponse> data { get; set; }

            [JsonProperty("pagination")]
            public Types.Pagination pagination { get; set; }
        }

        /// <summary>
        /// Full avatar record including its nested versions; timestamps deserialize into DateTime
        /// here, while the search shapes keep them as strings.
        /// </summary>
        public class AvatarVersionsResponse
        {
            [JsonProperty("active")]
            public bool active { get; set; }

            [JsonProperty("createdAt")]
            public DateTime createdAt { get; set; }

            [JsonProperty("description")]
            public string description { get; set; }

            /// <summary>
            /// Typed as object, so Json.NET stores whatever JSON token arrives (a JObject for a
            /// JSON object) rather than a fixed class.
            /// </summary>
            [JsonProperty("extendInfo")]
            public object extendInfo { get; set; }

            [JsonProperty("gender")]
            public string gender { get; set; }

            [JsonProperty("id")]
            public string id { get; set; }

            /// <summary>
            /// The Obsolete mark only makes the compiler warn where the property is used;
            /// deserialization still fills it.
            /// </summary>
            [Obsolete("request Social service")]
            [JsonProperty("likedCount")]
            public double likedCount { get; set; }

            [JsonProperty("name")]
            public string name { get; set; }

            [JsonProperty("ownerId")]
            public string ownerId { get; set; }

            /// <summary>
            /// The @ prefix allows the C# keyword as an identifier, and JsonProperty binds it to
            /// the "public" field.
            /// </summary>
            [JsonProperty("public")]
            public bool @public { get; set; }

            [JsonProperty("region")]
            public string region { get; set; }

            [JsonProperty("selectedCount")]
            public double selectedCount { get; set; }

            [JsonProperty("source")]
            public string source { get; set; }

            [JsonProperty("styles")]
            public List<string> styles { get; set; }

            [JsonProperty("tags")]
            public List<string> tags { get; set; }

            [JsonProperty("types")]
            public List<string> types { get; set; }

            [JsonProperty("updatedAt")]
            public DateTime updatedAt { get; set; }

            [Obsolete("request Social service")]
            [JsonProperty("userLiked")]
            public bool userLiked { get; set; }

            [JsonProperty("versions")]
            public List<Types.VersionResponse> versions { get; set; }
        }

        /// <summary>
        /// Input for creating an avatar; Required serves DataAnnotations validation, and
        /// JsonRequired is also the marker GetInputObject checks to always emit a property.
        /// </summary>
        public class CreateAvatarDto
        {
            [Required]
            [JsonRequired()]
            public string description { get; set; }

            public object extendInfo { get; set; }
            public string gender { get; set; }

            [Required]
            [JsonRequired()]
            public string name { get; set; }

            /// <summary>
            /// Being marked JsonRequired, this flag is always emitted by GetInputObject, false
            /// included.
            /// </summary>
            [Required]
            [JsonRequired()]
            public bool @public { get; set; }

            [Required]
            [JsonRequired()]
            public string readyplayermeId { get; set; }
            public string source { get; set; }
            public List<string> styles { get; set; }
            public List<string> tags { get; set; }
            public List<string> types { get; set; }

            /// <summary>
            /// Builds the input map by reflection; for example name "A", description "d", public
            /// false, readyplayermeId "r" and everything else null gives exactly the keys
            /// description, name, public and readyplayermeId.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo info in properties)
                {
                    object value = info.GetValue(this, null);
                    object defaultValue;
                    // Nullable and reference types both yield null here, since
                    // Activator.CreateInstance on a Nullable type returns a null boxed value.
                    defaultValue = info.PropertyType.IsValueType ? Activator.CreateInstance(info.PropertyType) : null;
                    // The required check comes first, so a required property left null still
                    // enters the map with a null value.
                    if (info.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        // The key is the C# property name as reflection reports it, so @public
                        // becomes "public"; no JsonProperty name is consulted.
                        expando[info.Name] = value;
                    }
                }
                // Returned as object; callers can treat it as IDictionary<string, object> because
                // ExpandoObject implements that interface.
                return expando;
            }
        }

        /// <summary>
        /// Input for a new version: four required strings and an optional contexts list.
        /// </summary>
        public class CreateVersionDto
        {
            public List<string> contexts { get; set; }

            [Required]
            [JsonRequired()]
            public string note { get; set; }

            [Required]
            [JsonRequired()]
            public string prefabFormat { get; set; }

            [Required]
            [JsonRequired()]
            public string prefabUrl { get; set; }

            [Required]
            [JsonRequired()]
            public string thumbnailUrl { get; set; }

            /// <summary>
            /// Same reflection walk as CreateAvatarDto; note, prefabFormat, prefabUrl and
            /// thumbnailUrl are always emitted, contexts only when non-null.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo info in properties)
                {
                    object value = info.GetValue(this, null);
                    object defaultValue;
                    defaultValue = info.PropertyType.IsValueType ? Activator.CreateInstance(info.PropertyType) : null;
                    if (info.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[info.Name] = value;
                    }
                }
                return expando;
            }
        }

        /// <summary>
        /// Holds mutation results keyed by field name; createAvatar yields a string, every other
        /// field a bool.
        /// </summary>
        public class Mutation
        {
            [JsonProperty("createAvatar")]
            public string createAvatar { get; set; }

            [JsonProperty("deleteAvatar")]
            public bool deleteAvatar { get; set; }

            [JsonProperty("editAvatar")]
            public bool editAvatar { get; set; }

            [JsonProperty("editVersion")]
            public bool editVersion { get; set; }

            [JsonProperty("likeAvatar")]
            public bool likeAvatar { get; set; }

            [JsonProperty("selectAvatar")]
            public bool selectAvatar { get; set; }

            [JsonProperty("shareAvatar")]
            public bool shareAvatar { get; set; }

            [JsonProperty("unlikeAvatar")]
            public bool unlikeAvatar { get; set; }
        }

        /// <summary>
        /// Paging input whose fields are both nullable, so an unset one is left out of the input
        /// map.
        /// </summary>
        public class Pager
        {
            public double? page { get; set; }
            public double? size { get; set; }

            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo info in properties)
                {
                    object value = info.GetValue(this, null);
                    object defaultValue;
                    // For double? the default computed here is null, so an explicit 0 still counts
                    // as set: page 0 with size null gives just {page: 0}.
                    defaultValue = info.PropertyType.IsValueType ? Activator.CreateInstance(info.PropertyType) : null;
                    if (info.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[info.Name] = value;
                    }
                }
                return expando;
            }
        }

        /// <summary>
        /// Paging block returned with list results; page, size and total come back as doubles.
        /// </summary>
        public class Pagination
        {
            [JsonProperty("page")]
            public double page { get; set; }

            [JsonProperty("size")]
            public double size { get; set; }

            [JsonProperty("total")]
            public double total { get; set; }
        }

        /// <summary>
        /// Receives query results; each property binds to the like-named field, and fields absent
        /// from a response stay null.
        /// </summary>
        public class Query
        {
            /// <summary>
            /// Returns a plain list, whereas getFeatureAvatars, which the Obsolete message points
            /// to, returns the paged AvatarsPagination form.
            /// </summary>
            [Obsolete("-> getFeatureAvatars")]
            [JsonProperty("getAvailableAvatars")]
            public List<Types.AvatarVersionsResponse> getAvailableAvatars { get; set; }

            [JsonProperty("getAvatarDetail")]
            public Types.AvatarVersionsResponse getAvatarDetail { get; set; }

            [JsonProperty("getAvatarsByOwner")]
            public Types.AvatarsPagination getAvatarsByOwner { get; set; }

            [JsonProperty("getCurrentAvatar")]
            public Types.AvatarVersionsResponse getCurrentAvatar { get; set; }

            [JsonProperty("getCurrentAvatarByUser")]
            public Types.AvatarVersionsResponse getCurrentAvatarByUser { get; set; }

            [JsonProperty("getFavorites")]
            public Types.AvatarsPagination getFavorites { get; set; }

            [JsonProperty("getFeatureAvatars")]
            public Types.AvatarsPagination getFeatureAvatars { get; set; }

            [JsonProperty("getLastSelectedAvatarId")]
            public string getLastSelectedAvatarId { get; set; }

            [JsonProperty("getMyAvatars")]
            public Types.AvatarsPagination getMyAvatars { get; set; }

            [JsonProperty("getNewestAvatars")]
            public Types.AvatarsPagination getNewestAvatars { get; set; }

            [JsonProperty("getPopulars")]
            public Types.AvatarsPagination getPopulars { get; set; }

            [JsonProperty("getReadyplayermeToken")]
            public Types.ReadyplayermeTokenResponse getReadyplayermeToken { get; set; }

            /// <summary>
            /// Same token shape as getReadyplayermeToken; the Obsolete mark only raises a compiler
            /// warning on use.
            /// </summary>
            [Obsolete("temporary sprint")]
            [JsonProperty("getReadyplayermeTokenBypass")]
            public Types.ReadyplayermeTokenResponse getReadyplayermeTokenBypass { get; set; }

            [JsonProperty("getRecentAvatarsByUser")]
            public Types.AvatarsPagination getRecentAvatarsByUser { get; set; }

            [JsonProperty("getRecentSelectedAvatars")]
            public Types.AvatarsPagination getRecentSelectedAvatars { get; set; }

            [JsonProperty("getRecommends")]
            public Types.AvatarsPagination getRecommends { get; set; }

            [JsonProperty("getTrendings")]
            public Types.AvatarsPagination getTrendings { get; set; }

            [JsonProperty("searchAvatar")]
            public Types.SearchPagination searchAvatar { get; set; }
        }

        /// <summary>
        /// Three string fields from the token query; getReadyplayermeToken and
        /// getReadyplayermeTokenBypass both deserialize into it.
        /// </summary>
        public class ReadyplayermeTokenResponse
        {
            [JsonProperty("partner")]
            public string partner { get; set; }

            [JsonProperty("prefabId")]
            public string prefabId { get; set; }
            [JsonProperty("token")]
            public string token { get; set; }
        }

        /// <summary>
        /// Slimmer avatar shape used by searchAvatar: no active flag, createdAt, counts, region or
        /// source, and updatedAt stays a raw string with no date parsing.
        /// </summary>
        public class SearchAvatarResponse
        {
            [JsonProperty("description")]
            public string description { get; set; }

            [JsonProperty("gender")]
            public string gender { get; set; }

            [JsonProperty("id")]
            public string id { get; set; }

            [JsonProperty("name")]
            public string name { get; set; }

            [JsonProperty("ownerId")]
            public string ownerId { get; set; }

            [JsonProperty("public")]
            public bool @public { get; set; }

            [JsonProperty("styles")]
            public List<string> styles { get; set; }

            [JsonProperty("tags")]
            public List<string> tags { get; set; }

            [JsonProperty("types")]
            public List<string> types { get; set; }

            [JsonProperty("updatedAt")]
            public string updatedAt { get; set; }

            [JsonProperty("versions")]
            public List<Types.SearchVersionResponse> versions { get; set; }
        }

        /// <summary>
        /// Search results page; shares the same Pagination block as AvatarsPagination.
        /// </summary>
        public class SearchPagination
        {
            [JsonProperty("data")]
            public List<Types.SearchAvatarResponse> data { get; set; }

            [JsonProperty("pagination")]
            public Types.Pagination pagination { get; set; }
        }

        /// <summary>
        /// Reduced version shape inside search results, again with updatedAt kept as a string.
        /// </summary>
        public class SearchVersionResponse
        {
            [JsonProperty("id")]
            public string id { get; set; }

            [JsonProperty("no")]
            public double no { get; set; }

            [JsonProperty("note")]
            public string note { get; set; }

            [JsonProperty("thumbnailUrl")]
            public string thumbnailUrl { get; set; }

            [JsonProperty("updatedAt")]
            public string updatedAt { get; set; }
        }

        /// <summary>
        /// Partial update input with no required properties, so GetInputObject emits only the
        /// properties that were set.
        /// </summary>
        public class UpdateAvatarDto
        {
            public string description { get; set; }
            public object extendInfo { get; set; }
            public string gender { get; set; }
            public string name { get; set; }
            /// <summary>
            /// Nullable so that an explicit false is emitted while an unset value is omitted.
            /// </summary>
            public bool? @public { get; set; }
            public string source { get; set; }
            public List<string> styles { get; set; }
            public List<string> tags { get; set; }
            public List<string> types { get; set; }

            /// <summary>
            /// Example: name "x" and public false with the rest null gives {name: "x", public:
            /// false}; an empty string or empty list still counts as set, since only null is
            /// filtered out.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo info in properties)
                {
                    object value = info.GetValue(this, null);
                    object defaultValue;
                    defaultValue = info.PropertyType.IsValueType ? Activator.CreateInstance(info.PropertyType) : null;
                    if (info.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[info.Name] = value;
                    }
                }
                return expando;
            }
        }

        /// <summary>
        /// Version update input; every property is an optional reference type.
        /// </summary>
        public class UpdateVersionDto
        {
            public List<string> contexts { get; set; }
            public string note { get; set; }
            public string prefabFormat { get; set; }
            public string prefabUrl { get; set; }
            public string thumbnailUrl { get; set; }

            /// <summary>
            /// Only null is filtered here, so an empty note "" or an empty contexts list is still
            /// emitted.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<string, object> expando = new ExpandoObject();
                PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo info in properties)
                {
                    object value = info.GetValue(this, null);
                    object defaultValue;
                    defaultValue = info.PropertyType.IsValueType ? Activator.CreateInstance(info.PropertyType) : null;
                    if (info.GetCustomAttributes(typeof(JsonRequiredAttribute), false).Length > 0 || value != defaultValue)
                    {
                        expando[info.Name] = value;
                    }
                }
                return expando;
            }
        }

        /// <summary>
        /// Full version record nested in AvatarVersionsResponse; no is a double and both timestamps
        /// parse into DateTime.
        /// </summary>
        public class VersionResponse
        {
            [JsonProperty("active")]
            public bool active { get; set; }

            [JsonProperty("contexts")]
            public List<string> contexts { get; set; }

            [JsonProperty("createdAt")]
            public DateTime createdAt { get; set; }

            [JsonProperty("id")]
            public string id { get; set; }

            [JsonProperty("no")]
            public double no { get; set; }

            [JsonProperty("note")]
            public string note { get; set; }

            [JsonProperty("prefabFormat")]
            public string prefabFormat { get; set; }

            [JsonProperty("prefabUrl")]
            public string prefabUrl { get; set; }

            [JsonProperty("thumbnailUrl")]
            public string thumbnailUrl { get; set; }

            [JsonProperty("updatedAt")]
            public DateTime updatedAt { get; set; }
        }
    }
}
