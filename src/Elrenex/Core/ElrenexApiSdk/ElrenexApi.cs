/*
 * Builds the backend clients from the endpoint settings and gives them one shared interceptor
 * list. Its single TokenHeaderInterceptor reads AccessToken each time it handles a request, so a
 * token set or cleared later applies to clients already built. The GraphQL clients send fixed
 * queries or mutations and take a named field out of the response data. The two REST services use
 * RestGet, which applies the same interceptors to a plain GET. Logout calls the auth client and
 * then clears the token whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Elrenex._App.Core.ElrenexApiSdk.UserApiSdk;
using Elrenex.Core.Log;
using Elrenex.Core.Networking.GraphQL;
using Elrenex.Service.Avatar;
using GraphQL;
using Newtonsoft.Json;

namespace Elrenex.Core.ElrenexApiSdk
{
    using Task = System.Threading.Tasks.Task; // 012's Elrenex.Core.Task namespace would take the name
    /// <summary>
    /// The backend clients of the program, built from the endpoint settings. Every request carries
    /// the signed-in user's token through the shared interceptor.
    /// </summary>
    public class ElrenexApi
    {
        public UserApiClient User { get; }
        public AvatarServiceClient AvatarServiceClient { get; }
        public MasterServerRegion MasterServerRegion { get; }
        public MasterServerJoinWorld MasterServerJoinWorld { get; }
        public WorldPlayListRequest WorldPlayListRequest { get; }
        public ApiResourcesService ApiResourcesService { get; }

        /// <summary>
        /// The signed-in user's access token; null when signed out.
        /// </summary>
        public string AccessToken { get; set; }

        private readonly AuthApiClient _auth;

        public ElrenexApi(ElrenexApiSettings settings)
        {
            // The lambda captures this, not the current token, so AccessToken is read again for
            // each request; the same list instance goes to all seven clients.
            var interceptors = new List<IRequestInterceptor> { new TokenHeaderInterceptor(() => AccessToken) };
            User = new UserApiClient(new Uri(settings.UserGraphQL), interceptors);
            AvatarServiceClient = new AvatarServiceClient(new Uri(settings.AvatarGraphQL), interceptors);
            // Both master-server clients use the same GraphQL endpoint.
            MasterServerRegion = new MasterServerRegion(new Uri(settings.MasterServerGraphQL), interceptors);
            MasterServerJoinWorld = new MasterServerJoinWorld(new Uri(settings.MasterServerGraphQL), interceptors);
            // The REST clients take the base URL as a plain string, and paths are joined onto it
            // by string concatenation.
            WorldPlayListRequest = new WorldPlayListRequest(settings.RestApi, interceptors);
            ApiResourcesService = new ApiResourcesService(settings.RestApi, interceptors);
            _auth = new AuthApiClient(new Uri(settings.AuthGraphQL), interceptors);
        }

        /// <summary>
        /// Ends the session on the server; the token is dropped even when that call fails, and the
        /// failure is logged, not thrown.
        /// </summary>
        public async Task LogoutFromCurrentSession()
        {
            try
            {
                // The returned bool is not checked; only a thrown exception counts as a failed
                // logout here.
                await _auth.LogoutAsync();
            }
            catch (Exception e)
            {
                LogHelper.LogWarning("[Logout] The server did not end the session: " + e.Message);
            }
            finally
            {
                AccessToken = null;
            }
        }
    }

    /// <summary>
    /// Puts "Authorization: Bearer &lt;token&gt;" on each request while a token is held.
    /// </summary>
    public class TokenHeaderInterceptor : IRequestInterceptor
    {
        private readonly Func<string> _token;

        public TokenHeaderInterceptor(Func<string> token)
        {
            _token = token;
        }

        public Task InterceptAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The delegate is called per request, so the header carries the token as it is at send
            // time; a null or empty token adds no header.
            var token = _token();
            if (!string.IsNullOrEmpty(token))
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
            return Task.CompletedTask;
        }
    }

    public class AuthApiClient : CommonGraphQLApiClient
    {
        public AuthApiClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        public async Task<bool> LogoutAsync()
        {
            var request = new GraphQLRequest { Query = "query Logout { logout }", OperationName = "Logout" };
            var response = await SendQueryAsync<Elrenex.Api.Auth.Types.Query>(request);
            // The result is the logout field of the typed auth query response.
            return response.Data.logout;
        }
    }

    /// <summary>
    /// Shape of the getCountry result; the property names match the fields the query asks for.
    /// </summary>
    public class CountryInfo
    {
        [JsonProperty("country")] public string country { get; set; }
        [JsonProperty("region")] public string region { get; set; }
    }

    /// <summary>
    /// The master server's view of where the caller is (which region to play in).
    /// </summary>
    public class MasterServerRegion : CommonGraphQLApiClient
    {
        public MasterServerRegion(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        public async Task<CountryInfo> GetCountryAsync()
        {
            var request = new GraphQLRequest { Query = "query GetCountry { getCountry { country region } }", OperationName = "GetCountry" };
            var response = await SendQueryAsync<Dictionary<string, CountryInfo>>(request);
            // The data is read as a map from field name to value and the getCountry entry is
            // returned; if that entry is missing, the dictionary indexer throws
            // KeyNotFoundException.
            return response.Data["getCountry"];
        }
    }

    public class JoinWorldResponse
    {
        /// <summary>
        /// Empty when the request was queued; the session itself comes later as a match-found
        /// notification.
        /// </summary>
        [JsonProperty("vrWorldSession")] public string vrWorldSession { get; set; }
    }

    public class MasterServerJoinWorld : CommonGraphQLApiClient
    {
        public MasterServerJoinWorld(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        public async Task<JoinWorldResponse> JoinWorldAsync(string region, string worldId)
        {
            var request = new GraphQLRequest
            {
                Query = "mutation JoinWorld($region: String!, $worldId: String!) { joinWorld(region: $region, worldId: $worldId) { vrWorldSession } }",
                OperationName = "JoinWorld",
                Variables = new { region, worldId },
            };
            // Sent as a mutation; the result is read the same way as getCountry, through the
            // joinWorld key.
            var response = await SendMutationAsync<Dictionary<string, JoinWorldResponse>>(request);
            return response.Data["joinWorld"];
        }
    }

    /// <summary>
    /// GETs of the world-playlist REST paths; the X-Unity-Token set here goes on each of them.
    /// </summary>
    public class WorldPlayListRequest
    {
        private readonly string _baseUrl;
        private readonly List<IRequestInterceptor> _interceptors;
        /// <summary>
        /// Null until SetXUnityToken is called; while it is null, RestGet adds no X-Unity-Token
        /// header.
        /// </summary>
        private string _xUnityToken;

        public WorldPlayListRequest(string baseUrl, List<IRequestInterceptor> interceptors)
        {
            _baseUrl = baseUrl;
            _interceptors = interceptors;
        }

        public void SetXUnityToken(string token)
        {
            _xUnityToken = token;
        }

        public Task<string> GetAsync(string path)
        {
            return RestGet.GetStringAsync(_baseUrl + path, _interceptors, _xUnityToken);
        }
    }

    public class ResourceMetadata
    {
        [JsonProperty("fileName")] public string FileName { get; set; }
    }

    public class ResourceUrl
    {
        [JsonProperty("url")] public string Url { get; set; }
        [JsonProperty("metadata")] public ResourceMetadata Metadata { get; set; }
    }

    /// <summary>
    /// Download links of stored resources by key and version.
    /// </summary>
    public class ApiResourcesService
    {
        private readonly string _baseUrl;
        private readonly List<IRequestInterceptor> _interceptors;

        public ApiResourcesService(string baseUrl, List<IRequestInterceptor> interceptors)
        {
            _baseUrl = baseUrl;
            _interceptors = interceptors;
        }

        public async Task<ResourceUrl> GetResourceUrl(string key, string version)
        {
            // Key and version are each escaped as a single path segment, so a key "a/b" becomes
            // "a%2Fb" and stays one segment; no X-Unity-Token is sent.
            var json = await RestGet.GetStringAsync($"{_baseUrl}/resources/{Uri.EscapeDataString(key)}/versions/{Uri.EscapeDataString(version)}/url", _interceptors, null);
            return JsonConvert.DeserializeObject<ResourceUrl>(json);
        }
    }

    internal static class RestGet
    {
        /// <summary>
        /// A single HttpClient serves every REST GET in the program.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        public static async Task<string> GetStringAsync(string url, List<IRequestInterceptor> interceptors, string xUnityToken)
        {
            // Both the request and the response are disposed once the body string has been read.
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                // The X-Unity-Token goes on first, then each interceptor runs in list order, so
                // the bearer header comes from the shared token interceptor.
                if (xUnityToken != null)
                    request.Headers.TryAddWithoutValidation("X-Unity-Token", xUnityToken);
                foreach (var interceptor in interceptors)
                    await interceptor.InterceptAsync(request, CancellationToken.None);
                using (var reply = await Http.SendAsync(request))
                {
                    // A non-success status throws HttpRequestException before the body is read, so
                    // callers never get an error body as data.
                    reply.EnsureSuccessStatusCode();
                    return await reply.Content.ReadAsStringAsync();
                }
            }
        }
    }
}
