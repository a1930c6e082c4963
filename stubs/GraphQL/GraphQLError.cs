// Stand-in for the GraphQL client primitives' GraphQLError and Map: one entry of a reply's "errors" list.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GraphQL
{
    public class GraphQLError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("extensions")]
        public Map Extensions { get; set; }
    }

    public class Map : Dictionary<string, object>
    {
    }
}
