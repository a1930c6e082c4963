/*
 * Drives AvatarServiceClient against a local GraphQL backend, checking the operations and
 * variables it sends, how list and detail results are cached, the optimistic select flow with
 * rollback, and how session changes, invalidation, quit and session clearing affect the cache.
 * Each test gets a fresh backend and client from the constructor, primes answers by operation
 * name, awaits client calls through Frames.Await and then inspects the recorded requests. Dispose
 * releases the client before the backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendStandIn;
using Elrenex._App.Core.ElrenexServiceSdk.ServiceInfrastructure.Caching;
using Elrenex.Service.Avatar;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Api
{
    public class AvatarServiceClientTests : IDisposable
    {
        private readonly Backend _backend;
        private readonly AvatarServiceClient _client;
        /// <summary>
        /// List calls are cached per method name and pager, so this one pager is reused both for
        /// fetching and for TryGetCachedAvatarList lookups.
        /// </summary>
        private readonly Types.Pager _pager = new Types.Pager { page = 1, size = 10 };

        public AvatarServiceClientTests()
        {
            UnityHost.Boot();
            _backend = Backend.Start();
            _client = new AvatarServiceClient(new Uri(_backend.BaseUrl + "/avatar/graphql"));
        }

        public void Dispose()
        {
            _client.Dispose();
            _backend.Dispose();
        }

        /// <summary>
        /// Avatar builds the JSON shape of one avatar; likedCount 3 is what the detail test reads
        /// back.
        /// </summary>
        private static object Avatar(string id) => new { id, name = "Avatar " + id, createdAt = "2026-01-01T00:00:00Z", updatedAt = "2026-01-02T00:00:00Z", likedCount = 3 };
        /// <summary>
        /// Page wraps one avatar in a data array with pagination, the shape the list queries
        /// return.
        /// </summary>
        private static object Page(string id) => new { data = new[] { Avatar(id) }, pagination = new { page = 1, size = 10, total = 1 } };

        /// <summary>
        /// Answer registers a data payload for an operation name, with one field named after the
        /// GraphQL response field.
        /// </summary>
        private void Answer(string operation, string field, object value) =>
            _backend.AnswerData(operation, new Dictionary<string, object> { [field] = value });

        [Fact]
        public void AvatarListsAreFetchedOnceThenServedFromTheCache()
        {
            Answer("GetMyAvatars", "getMyAvatars", Page("mine"));
            Answer("GetPopulars", "getPopulars", Page("popular"));
            Answer("GetNewestAvatars", "getNewestAvatars", Page("newest"));
            Answer("GetTrendings", "getTrendings", Page("trending"));
            Answer("GetRecentSelectedAvatars", "getRecentSelectedAvatars", Page("recent"));
            Answer("GetAvatarsByOwner", "getAvatarsByOwner", Page("owned"));
            Answer("GetRecentAvatarsByUser", "getRecentAvatarsByUser", Page("used"));
            Answer("GetFeatureAvatars", "getFeatureAvatars", Page("featured"));
            Answer("SearchAvatar", "searchAvatar", new { data = new[] { new { id = "found", name = "Fox" } } });

            // FetchAll makes ten calls in a fixed order, so each result lines up with expected and
            // with its index in _backend.Requests.
            string[] FetchAll() => new[]
            {
                Frames.Await(_client.GetMyAvatarsAsync(_pager)).data[0].id,
                Frames.Await(_client.GetPopularAvatarsAsync(_pager)).data[0].id,
                Frames.Await(_client.GetNewestAvatarsAsync(_pager)).data[0].id,
                Frames.Await(_client.GetGetTrendingsAsync(_pager)).data[0].id,
                Frames.Await(_client.GetRecentSelectedAvatarsAsync(_pager)).data[0].id,
                Frames.Await(_client.GetAvatarsByOwnerAsync("u2", _pager)).data[0].id,
                Frames.Await(_client.GetListAvatarsOfOtherUserByID("u3", _pager)).data[0].id,
                Frames.Await(_client.GetRecentAvatarsByUserAsync("u2", _pager)).data[0].id,
                Frames.Await(_client.GetFeatureAvatars(1, 10))[0].id,
                Frames.Await(_client.SearchAvatarAsync("fox", _pager)).data[0].id,
            };
            // "owned" appears twice because GetListAvatarsOfOtherUserByID receives the
            // GetAvatarsByOwner answer, while its request at index 6 carries userId u3.
            var expected = new[] { "mine", "popular", "newest", "trending", "recent", "owned", "owned", "used", "featured", "found" };

            Assert.Equal(expected, FetchAll());
            // Ten calls make ten requests, so the u2 and u3 owner lookups are separate cache
            // entries.
            Assert.Equal(10, _backend.Requests.Count);
            Assert.Equal(expected, FetchAll());
            // The second pass adds no requests, so all ten results come from the cache.
            Assert.Equal(10, _backend.Requests.Count);
            Assert.True(_client.TryGetCachedAvatarList("GetPopularAvatarsAsync", _pager, out var popular));
            Assert.Equal("popular", popular.data[0].id);
            Assert.Equal("u3", (string)_backend.Requests[6].Variables["userId"]);
            Assert.Equal("fox", (string)_backend.Requests[9].Variables["keyword"]);
        }

        [Fact]
        public void DetailAndCurrentAvatar()
        {
            Answer("GetAvatarDetail", "getAvatarDetail", Avatar("5"));
            Answer("GetCurrentAvatar", "getCurrentAvatar", Avatar("1"));
            Answer("GetCurrentAvatarByUser", "getCurrentAvatarByUser", Avatar("7"));

            // An empty id returns null without reaching the backend, as the empty request list
            // shows.
            Assert.Null(Frames.Await(_client.GetAvatarDetailAsync("")));
            Assert.Empty(_backend.Requests);
            Assert.Equal(3, Frames.Await(_client.GetAvatarDetailAsync("5")).likedCount);
            Assert.Equal("5", (string)_backend.Requests.Last().Variables["getAvatarDetailId"]);
            Assert.True(_client.TryGetCachedAvatarDetail("5", out var cached));
            Assert.Equal("Avatar 5", cached.name);

            Assert.Equal("1", Frames.Await(_client.GetCurrentAvatarAsync()).id);
            Assert.Equal("1", _client.GetCurrentAvatar().id);
            Assert.Equal("7", Frames.Await(_client.GetCurrentAvatarByUserAsync("u7")).id);
            Assert.Equal("u7", (string)_backend.Requests.Last().Variables["userId"]);
            // SetCurrentAvatar overrides the avatar last fetched by GetCurrentAvatarAsync.
            _client.SetCurrentAvatar(cached);
            Assert.Equal("5", _client.GetCurrentAvatar().id);
        }

        [Fact]
        public void SelectingIsOptimisticAndRolledBackWhenTheServerRefuses()
        {
            Answer("GetAvatarDetail", "getAvatarDetail", Avatar("5"));
            var previous = Frames.Await(_client.GetAvatarDetailAsync("5"));
            // The current avatar is set to id 1 so the rollback has a known previous value.
            _client.SetCurrentAvatar(new Types.AvatarVersionsResponse { id = "1" });
            var selected = new List<bool>();
            var used = new List<string>();
            _client.OnActionSelectAvatar += selected.Add;
            _client.OnActionUsedAvatar += a => used.Add(a?.id);

            Answer("SelectAvatar", "selectAvatar", false);
            Assert.False(Frames.Await(_client.SelectAvatarByIDAsync("5")));
            // The events trace the optimistic flow: select true and used "5" fire before the
            // server answers, then false and "1" restore the previous avatar after the refusal.
            Assert.Equal(new[] { true, false }, selected);
            Assert.Equal(new[] { "5", "1" }, used);
            Assert.Equal("1", _client.GetCurrentAvatar().id);
            Assert.Equal("5", (string)_backend.Requests.Last().Variables["selectAvatarId"]);

            // A GraphQL errors payload is treated like a refusal: the call returns false, the
            // current avatar stays "1", and an error log names SelectAvatarGQL and the server
            // message.
            _backend.Answer("SelectAvatar", "{\"errors\":[{\"message\":\"avatar locked\"}],\"data\":null}");
            Assert.False(Frames.Await(_client.SelectAvatarAsync(previous)));
            Assert.Equal("1", _client.GetCurrentAvatar().id);
            Assert.Contains(UnityHost.Logs, l => l.Type == LogType.Error && l.Message.Contains("SelectAvatarGQL failed") && l.Message.Contains("avatar locked"));

            selected.Clear();
            Answer("SelectAvatar", "selectAvatar", true);
            Answer("GetAvatarDetail", "getAvatarDetail", Avatar("9"));
            // Avatar 9 has no cached detail, and the last request is expected to be
            // GetAvatarDetail; on success only the single true select event fires.
            Assert.True(Frames.Await(_client.SelectAvatarByIDAsync("9")));
            Assert.Equal("GetAvatarDetail", _backend.Requests.Last().OperationName);
            Assert.Equal("9", _client.GetCurrentAvatar().id);
            Assert.Equal(new[] { true }, selected);
        }

        [Fact]
        public void ShareSendsTheDeclaredVariables()
        {
            Answer("ShareAvatar", "shareAvatar", true);
            Assert.True(Frames.Await(_client.ShareAvatarAsync("5", "u2")));
            var sent = _backend.Requests.Single();
            Assert.Equal(("5", "u2"), ((string)sent.Variables["shareAvatarId"], (string)sent.Variables["toUserId"]));
        }

        [Fact]
        public void SessionChangesScopeTheCacheAndQuitFlushesItToDisk()
        {
            Answer("GetMyAvatars", "getMyAvatars", Page("mine"));
            Answer("GetAvatarDetail", "getAvatarDetail", Avatar("5"));
            // Broadcasting a user id scopes the cache: switching to u2 hides u1's list, and
            // switching back shows it again, so entries are kept per user rather than wiped.
            CacheSessionBroadcaster.Broadcast("u1");
            Frames.Await(_client.GetMyAvatarsAsync(_pager));
            Frames.Await(_client.GetAvatarDetailAsync("5"));
            CacheSessionBroadcaster.Broadcast("u2");
            Assert.False(_client.TryGetCachedAvatarList("GetMyAvatarsAsync", _pager, out _));
            CacheSessionBroadcaster.Broadcast("u1");
            Assert.True(_client.TryGetCachedAvatarList("GetMyAvatarsAsync", _pager, out _));

            // Invalidating avatar 5 removes its detail and also the cached GetMyAvatars list.
            _client.InvalidateAvatarCache("5");
            Assert.False(_client.TryGetCachedAvatarDetail("5", out _));
            Assert.False(_client.TryGetCachedAvatarList("GetMyAvatarsAsync", _pager, out _));

            Frames.Await(_client.GetMyAvatarsAsync(_pager));
            // Quit flushes the cache to L2Cache/avatar_dynamic.json and avatar_static.json under
            // persistentDataPath; the refetched list appears in the dynamic file.
            UnityHost.Quit();
            var file = Path.Combine(Application.persistentDataPath, "L2Cache", "avatar_dynamic.json");
            Assert.Contains("\"mine\"", File.ReadAllText(file));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "L2Cache", "avatar_static.json")));

            var cleared = 0;
            // The token is captured before clearing so the check below sees the old token
            // cancelled.
            var oldToken = _client.CacheSessionCancellationToken;
            _client.SessionCacheCleared += () => cleared++;
            // ClearSessionCache raises SessionCacheCleared once, cancels the old session token,
            // clears the current avatar and empties the list cache.
            _client.ClearSessionCache();
            Assert.Equal(1, cleared);
            Assert.True(oldToken.IsCancellationRequested);
            Assert.Null(_client.GetCurrentAvatar());
            Assert.False(_client.TryGetCachedAvatarList("GetMyAvatarsAsync", _pager, out _));
        }
    }
}
