/*
 * Loads one world's details by id through the session cache. On a load it sends the GetWorldByID
 * query and returns the world found under that field of the answer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elrenex.Core.Networking.GraphQL;
using Elrenex.Shared.Datas;
using GraphQL;
using Newtonsoft.Json;

namespace Elrenex.Service.Worlds
{
    /// <summary>
    /// The world service: world details by id, cached for the session.
    /// </summary>
    public class WorldServiceClient : SessionCachedServiceClient
    {
        private const string GetWorldByIdDocument =
            "query GetWorldByID($worldId: String!) { getWorldByID(worldId: $worldId) { world_id template_key template_id template_version owner_id metadata { name description tags supported_device } status publish_status thumbnail likes joins trending } }";

        public WorldServiceClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        private class Query
        {
            [JsonProperty("getWorldByID")] public WorldData World { get; set; }
        }

        public Task<WorldData> GetWorldByID(string worldId)
        {
            // The key holds the id, so each world is cached separately: id abc is stored under
            // GetWorldByID|id=abc. The cancellation token the cache passes in is handed on to the
            // query.
            return Cache.GetWithSwrAsync("GetWorldByID|id=" + worldId, async ct =>
            {
                var request = new GraphQLRequest { Query = GetWorldByIdDocument, OperationName = "GetWorldByID", Variables = new { worldId } };
                var response = await SendQueryAsync<Query>(request, ct);
                return response.Data.World;
            });
        }
    }
}
