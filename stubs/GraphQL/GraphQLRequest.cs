// Stand-in for the GraphQL client primitives' GraphQLRequest: the query document, operation name and variables sent as the JSON body.
using Newtonsoft.Json;

namespace GraphQL
{
    public class GraphQLRequest
    {
        [JsonProperty("query")]
        public string Query { get; set; }

        [JsonProperty("operationName", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationName { get; set; }

        [JsonProperty("variables")]
        public object Variables { get; set; }
    }
}
