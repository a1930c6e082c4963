using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BackendStandIn;
using Elrenex._App.Core.ElrenexApiSdk.UserApiSdk;
using Elrenex.Api.User;
using Elrenex.Core.Networking.GraphQL;
using Xunit;

namespace Elrenex.Tests.Api
{
    public class UserApiClientTests : IDisposable
    {
        private readonly Backend _backend = Backend.Start();
        private readonly UserApiClient _client;

        public UserApiClientTests()
        {
            _client = new UserApiClient(new Uri(_backend.BaseUrl + "/user/graphql"));
        }

        public void Dispose() => _backend.Dispose();

        /// <summary>
        /// A one-world payload whose id names the operation it answers, so each assertion can tell
        /// which answer a call read.
        /// </summary>
        private static object World(string id) => new { id, name = "World " + id, created_at = "2026-01-02T03:04:05Z", users_online = new[] { 7 } };
        /// <summary>
        /// Wraps one item in the paged shape: a data array plus limit, page and total.
        /// </summary>
        private static object Page(object item) => new { data = new[] { item }, pagination = new { limit = 10, page = 1, total = 1 } };
        private static object Profile(int id) => new { account_id = id, name = "User " + id, online = true, status = "busy" };

        /// <summary>
        /// Stores the value under a data field named after the operation itself, e.g. GetRecent
        /// answers { "GetRecent": … }.
        /// </summary>
        private void Answer(string operation, object value) =>
            _backend.AnswerData(operation, new Dictionary<string, object> { [operation] = value });

        [Fact]
        public async Task PagedListsSendThePagerAsDeclaredAndReadTheirOwnField()
        {
            // These names are used as they stand. Each one both keys the answer and becomes the
            // returned world's id.
            foreach (var op in new[] { "GetTrendding", "SearchWorldActived", "GetFavorite", "GetRecent", "RecentUpdate" })
                Answer(op, Page(World(op)));
            Answer("GetMyWorld", new { asia = new[] { "a" }, euro = new string[0] });
            Answer("GetElrenexWorlds", new { lobby = new[] { "l" } });
            Answer("GetFavoriteAvatars", Page(new { id = 3, name = "Fox" }));
            var pager = new Types.PageOptionsDto { limit = 10, page = 1, order = "DESC" };

            Assert.Equal("GetTrendding", (await _client.GetTrendding("plaza", pager)).data[0].id);
            Assert.Equal("SearchWorldActived", (await _client.SearchWorldActived(pager)).data[0].id);
            Assert.Equal("GetFavorite", (await _client.GetFavorite(pager)).data[0].id);
            Assert.Equal("GetRecent", (await _client.GetRecent(pager)).data[0].id);
            Assert.Equal(1, (await _client.RecentUpdate(pager)).pagination.total);
            Assert.Single((await _client.GetMyWorld(pager)).asia);
            Assert.Single((await _client.GetElrenexWorlds()).lobby);
            Assert.Equal("Fox", (await _client.GetFavoriteAvatars(pager)).data[0].name);

            // Only the seven paged calls send a pagination variable. GetElrenexWorlds takes no
            // pager, so it is the eighth request, the one not counted here.
            var paged = _backend.Requests.Where(r => r.Variables?["pagination"] != null).ToList();
            Assert.Equal(7, paged.Count);
            Assert.All(paged, r => Assert.Equal("DESC", (string)r.Variables["pagination"]["order"]));
            // A null pager throws locally, and the request count stays at the eight already sent.
            await Assert.ThrowsAsync<NullReferenceException>(() => _client.GetRecent(null));
            Assert.Equal(8, _backend.Requests.Count);
        }

        [Fact]
        public async Task WorldLookupsReturnTheWorldAndAMissingIdIsRefused()
        {
            Answer("GetWorldDetail", World("w1"));
            Answer("GetTemplateDetail", new { id = "t1", name = "Template" });
            Answer("ServerGetWorldDetail", World("w2"));
            Answer("GetUserHomeWorld", World("home"));

            var world = await _client.GetWorldDetail("w1");
            // The UTC timestamp string is parsed into a DateTime. Converting it back to UTC makes
            // the comparison independent of the machine's time zone.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), world.createdAt.Value.ToUniversalTime());
            Assert.Equal("w1", (string)_backend.Requests.Last().Variables["id"]);
            Assert.Equal("Template", (await _client.GetWorldTemplate("t1")).name);
            Assert.Equal("w2", (await _client.GetServerWorldDetail("w2")).id);
            Assert.Equal("home", (await _client.GetUserHomeWorld()).id);

            // A null id reaches the server. The refusal comes back as a GraphQLException whose
            // message names the $id variable.
            var refused = await Assert.ThrowsAsync<GraphQLException>(() => _client.GetWorldDetail(null));
            Assert.Contains("$id", refused.Message);
        }

        [Fact]
        public async Task WorldActionsAreMutationsOnTheWorldId()
        {
            // The method names differ from the operations they send. For example, GetUserLikeWorld
            // sends UserLikeWorld, so this table pairs each expected operation with its method
            // group.
            var calls = new (string Op, Func<string, Task<Types.WorldActiveOpeningDto>> Call)[]
            {
                ("UserJoinWorld", _client.UserJoinWorld), ("StartUserHome", _client.StartUserHome),
                ("UserLikeWorld", _client.GetUserLikeWorld), ("UserUnLikeWorld", _client.GetUserUnLikeWorld),
                ("UserFavoriteWorld", _client.GetUserFavoriteWorld), ("UserUnFavoriteWorld", _client.GetUserUnFavoriteWorld),
            };
            foreach (var (op, call) in calls)
            {
                // The answer is registered right before each call, so every call must read a field
                // named after its own operation.
                Answer(op, World(op));
                Assert.Equal(op, (await call("w9")).id);
                var sent = _backend.Requests.Last();
                Assert.Equal(op, sent.OperationName);
                Assert.Equal("w9", (string)sent.Variables["id"]);
            }
        }

        [Fact]
        public async Task ProfileAndPresence()
        {
            Answer("Profile", Profile(1));
            Answer("FriendProfile", Profile(2));
            Answer("ChangeStatus", Profile(1));
            Answer("GetFriendOnline", Page(Profile(3)));

            Assert.Equal(1, (await _client.GetProfile()).accountId);
            Assert.Equal("User 2", (await _client.GetFriendProfile(2)).name);
            Assert.Equal("busy", (await _client.ChangeStatusProfile("busy")).status);
            // The new status goes out as a top-level status variable, and the returned profile
            // echoes it back.
            Assert.Equal("busy", (string)_backend.Requests.Last().Variables["status"]);
            Assert.Equal(3, (await _client.GetFriendOnline(new Types.PageOptionsDto { limit = 5, page = 1 })).data[0].accountId);
        }

        [Fact]
        public async Task ContactsReadTheFieldOfTheirOwnMutation()
        {
            // Unfriend and block replies use friend_id and is_block, which map to friendId and
            // isBlock.
            Answer("UnFriend", new { friend_id = 1, is_block = false });
            Answer("BlockFriend", new { friend_id = 2, is_block = true });
            Answer("UnBlockFriend", new { friend_id = 3, is_block = false });
            Answer("BlockUser", Profile(4));
            Answer("UnBlockUser", Profile(5));
            Answer("InviteJoinWorld", new { id = 9, title = "Join me", world_id = "w1" });

            Assert.Equal(1, (await _client.UnFriend(1)).friendId);
            Assert.True((await _client.BlockFriend(2)).isBlock);
            Assert.Equal(3, (await _client.UnBlockFriend(3)).friendId);
            Assert.Equal(4, (await _client.BlockUser(4)).accountId);
            Assert.Equal(5, (await _client.UnBlockUser(5)).accountId);
            var message = await _client.InviteJoinWorld(new Types.InviteJoinWorldDto { userId = 7, worldId = "w1" });
            Assert.Equal("Join me", message.title);
            // The invite goes out as a single input object that carries userId.
            Assert.Equal(7, (int)_backend.Requests.Last().Variables["input"]["userId"]);
        }
    }
}
