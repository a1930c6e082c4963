/*
 * Models the JSON error envelope a GraphQL server returns: an errors list plus a data object. Each
 * Error carries its message, source locations, path and an Extensions block whose details group
 * messages by property. Newtonsoft.Json maps every member through its JsonProperty name. The
 * serializer writes a GraphQLException as indented JSON and reads error text back into an
 * ErrorResponse.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Elrenex.Core.Networking.GraphQL;

namespace Elrenex.Api.Id
{
    public class ErrorResponse
    {
        [JsonProperty("errors")]
        public List<Error> Errors { get; set; }
        
        /// <summary>
        /// Typed as object, so the data member holds whatever untyped value the JSON reader
        /// produces for it.
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }
    }

    public class Error
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("locations")]
        public List<Location> Locations { get; set; }

        [JsonProperty("path")]
        public List<string> Path { get; set; }

        [JsonProperty("extensions")]
        public Extensions Extensions { get; set; }
    }

    public class Location
    {
        [JsonProperty("line")]
        public int Line { get; set; }

        [JsonProperty("column")]
        public int Column { get; set; }
    }

    public class Extensions
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Read as an int, so a missing status comes out as 0.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("details")]
        public List<Detail> Details { get; set; }

        [JsonProperty("stacktrace")]
        public List<string> Stacktrace { get; set; }
    }

    public class Detail
    {
        [JsonProperty("property")]
        public string Property { get; set; }

        [JsonProperty("errors")]
        public List<string> Errors { get; set; }
    }

    public static class ErrorResponseSerializer
    {
        public static string Serialize(GraphQLException exception)
        {
            // The exception object itself is serialized, not an ErrorResponse, so the output
            // follows the exception's own public members.
            return JsonConvert.SerializeObject(exception, Formatting.Indented);
        }
        
        public static ErrorResponse Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<ErrorResponse>(json);
        }
    }
}
