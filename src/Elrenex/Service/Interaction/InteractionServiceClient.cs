/*
 * Fetches the trending worlds page by page through the session cache these service clients share.
 * Each call builds a cache key from its paging values, and when the cache has to load, it sends
 * the GetTrendingWorlds query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elrenex._App.Shared.Datas.ProfileAPI;
using Elrenex.Core.Networking.GraphQL;
using GraphQL;
using Newtonsoft.Json;

namespace Elrenex.Service.Interaction
{
    /// <summary>
    /// The interaction service: the worlds people play most now, cached for the session.
    /// </summary>
    public class InteractionServiceClient : SessionCachedServiceClient
    {
        private const string GetTrendingWorldsDocument =
            "query GetTrendingWorlds($limit: Int!, $offset: Int!) { getTrendingWorlds(limit: $limit, offset: $offset) { world_id name thumbnail is_liked total_likes total_joined total_playtime total_invited } }";

        public InteractionServiceClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        public class TrendingWorlds
        {
            [JsonProperty("getTrendingWorlds")] public List<WorldPresence> Data { get; set; }
        }

        public Task<GraphQLApiResponse<TrendingWorlds>> GetTrendingWorldsAsync(int limit, int offset)
        {
            // Limit and offset are both in the key, so each page is cached on its own: limit 10
            // and offset 20 give GetTrendingWorlds|l=10|o=20, with the numbers formatted in the
            // invariant culture.
            return Cache.GetWithSwrAsync(FormattableString.Invariant($"GetTrendingWorlds|l={limit}|o={offset}"), ct =>
            {
                var request = new GraphQLRequest { Query = GetTrendingWorldsDocument, OperationName = "GetTrendingWorlds", Variables = new { limit, offset } };
                return SendQueryAsync<TrendingWorlds>(request, ct);
            });
        }
    }
}
