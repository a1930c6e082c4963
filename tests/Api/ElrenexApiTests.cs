/*
 * Checks the ElrenexApi facade: the shipped settings must all point at loopback addresses, and one
 * facade routed to the local backend makes user, region, join-world, REST playlist and
 * resource-URL calls, then logs out. The second test also checks that every recorded request
 * carried the bearer token set before the calls, and counts them.
 */
using System;
using System.Linq;
using BackendStandIn;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.Networking.GraphQL;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Api
{
    public class ElrenexApiTests : IDisposable
    {
        private readonly Backend _backend;

        public ElrenexApiTests()
        {
            UnityHost.Boot();
            _backend = Backend.Start();
        }

        public void Dispose() => _backend.Dispose();

        [Fact]
        public void ShippedSettingsPointAtThisMachine()
        {
            var shipped = ElrenexApiSettings.Load();
            var urls = new[] { shipped.UserGraphQL, shipped.AvatarGraphQL, shipped.AuthGraphQL, shipped.MasterServerGraphQL, shipped.RestApi };
            // Each URL must parse and be loopback; the URL itself is the failure message.
            Assert.All(urls, url => Assert.True(new Uri(url).IsLoopback, url));
        }

        [Fact]
        public void FacadeCallsCarryTheTokenAndLogoutDropsIt()
        {
            var root = _backend.BaseUrl;
            // All five endpoints are routed under the backend's base URL, and the access token is
            // set through the initializer.
            var api = new ElrenexApi(new ElrenexApiSettings
            {
                UserGraphQL = root + "/user/graphql", AvatarGraphQL = root + "/avatar/graphql", AuthGraphQL = root + "/auth/graphql",
                MasterServerGraphQL = root + "/master/graphql", RestApi = root + "/api",
            }) { AccessToken = "tok-1" };
            _backend.AnswerData("GetUserHomeWorld", new { GetUserHomeWorld = new { id = "home-1" } });
            _backend.AnswerData("GetCountry", new { getCountry = new { country = "VN", region = "asia" } });
            _backend.AnswerData("JoinWorld", new { joinWorld = new { vrWorldSession = "" } });
            _backend.AnswerData("Logout", new { logout = true });
            _backend.Rest("GET", "/api/vr/public/world/home-1/playlists", "{\"status\":\"success\",\"statusCode\":200,\"data\":[]}");
            _backend.Rest("GET", "/api/resources/song/versions/2/url", "{\"url\":\"http://127.0.0.1/files/song.mp3\",\"metadata\":{\"fileName\":\"song.mp3\"}}");

            Assert.Equal("home-1", Frames.Await(api.User.GetUserHomeWorld()).id);
            Assert.Equal("asia", Frames.Await(api.MasterServerRegion.GetCountryAsync()).region);
            Assert.Equal("", Frames.Await(api.MasterServerJoinWorld.JoinWorldAsync("asia", "home-1")).vrWorldSession);
            // A null region makes JoinWorldAsync throw GraphQLException, and this request still
            // reaches the backend.
            Assert.Throws<GraphQLException>(() => Frames.Await(api.MasterServerJoinWorld.JoinWorldAsync(null, "home-1")));
            // The X-Unity-Token set here is sent as a header on the playlist GET.
            api.WorldPlayListRequest.SetXUnityToken("unity-1");
            Assert.Contains("success", Frames.Await(api.WorldPlayListRequest.GetAsync("/vr/public/world/home-1/playlists")));
            Assert.Equal("unity-1", _backend.Requests.Last().Headers["X-Unity-Token"]);
            Assert.Equal("song.mp3", Frames.Await(api.ApiResourcesService.GetResourceUrl("song", "2")).Metadata.FileName);
            // Logout clears AccessToken locally, yet the Logout request itself still carries the
            // old bearer token.
            Frames.Await(api.LogoutFromCurrentSession());

            Assert.Null(api.AccessToken);
            Assert.Equal("Logout", _backend.Requests.Last().OperationName);
            Assert.All(_backend.Requests, r => Assert.Equal("Bearer tok-1", r.Headers["Authorization"]));
            // Six successful calls plus the failed JoinWorld give 7 requests.
            Assert.Equal(7, _backend.Requests.Count);
        }
    }
}
