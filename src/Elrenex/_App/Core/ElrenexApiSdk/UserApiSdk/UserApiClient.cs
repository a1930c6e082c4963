/*
 * Wraps user-facing GraphQL operations of the backend in one async method per operation, covering
 * world templates, profiles, worlds, friends, account status, contacts and world invites. Each
 * method builds a request from a prebuilt operation's Request helper, passing an anonymous object
 * of variables, sends it through the inherited SendQueryAsync and returns one field of the typed
 * response data. Reads are received as Types.Query and writes as Types.Mutation; the type argument
 * decides which root type's members the method can read its result from. No method reads or writes
 * instance state, so each call stands alone and calls need no particular order. Every paged method
 * copies limit, order and page from a PageOptionsDto into a nested pagination object.
 */
using GraphQL;
using Elrenex.Api.User;
using static Elrenex.Api.User.Types;
using Elrenex.Core.Networking.GraphQL;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elrenex._App.Core.ElrenexApiSdk.UserApiSdk
{
    public class UserApiClient : CommonGraphQLApiClient
    {
        public string CurrentWorldID { get; set; }

        /// <summary>
        /// Khởi tạo một instance của UserApiClient để liên kết với Backend ELRENEX UserGraphQL
        /// </summary>
        /// <param name="endPoint">URL Backend User GraphQL</param>
        /// <param name="interceptors">Urls bắt buộc chứa request Header</param>
        public UserApiClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {

        }

        #region --------: World template :--------

        public async Task<Elrenex.Api.User.Types.WorldTemplate> GetWorldTemplate(string templateId)
        {
            // The template id goes out under the variable name id, exactly as given; null or empty
            // strings are not checked here and reach the request as they are.
            var request = GetTemplateDetailGQL.Request(new { id = templateId });
            var response = await SendQueryAsync<Types.Query>(request);
            // Only the getTemplateDetail member of the query data is returned; anything else in
            // the response data is dropped at this point.
            return response.Data.getTemplateDetail;
        }

        #endregion

        #region --------: Profile :--------

        public async Task<UserProfile> GetFriendProfile(int userId)
        {
            // Unlike the string world ids used elsewhere in this class, the user id here is an int
            // and is placed in the variables as a number.
            var request = FriendProfileGQL.Request(new { id = userId });
            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.friendProfile;
        }

        #endregion

        #region --------: World :--------

        public async Task<WorldActiveOpeningDto> UserJoinWorld(string worldID)
        {
            var request = UserJoinWorldGQL.Request(new { id = worldID });
            // Joining is a write, so the data is read as Types.Mutation even though the send
            // method is named for queries.
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.userJoinWorld;

        }

        /// <summary>
        /// Starting the home world gives back the same WorldActiveOpeningDto type that joining a
        /// world returns, read from the startUserHome member.
        /// </summary>
        public async Task<WorldActiveOpeningDto> StartUserHome(string worldID)
        {
            var request = StartUserHomeGQL.Request(new { id = worldID });
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.startUserHome;
        }

        public async Task<WorldActiveOpeningDto> GetServerWorldDetail(string worldID)
        {
            // This query and GetWorldDetail both take a world id and return a
            // WorldActiveOpeningDto, but they read different members: serverGetWorldDetail here,
            // getWorldDetail there.
            var request = ServerGetWorldDetailGQL.Request(new { id = worldID });
            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.serverGetWorldDetail;
        }

        public async Task<WorldActiveOpeningDto> GetUserHomeWorld()
        {
            // No variables are passed, so which home world comes back depends on the request
            // context rather than on any argument.
            var request = GetUserHomeWorldGQL.Request();
            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getUserHomeWorld;
        }

        /// <summary>
        /// Despite the Get prefix, this method and the three after it send mutations (like, unlike,
        /// favourite, unfavourite) and return the affected world from the matching mutation member.
        /// </summary>
        public async Task<WorldActiveOpeningDto> GetUserLikeWorld(string id)
        {
            var request = UserLikeWorldGQL.Request(new { id = id });
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.userLikeWorld;
        }

        public async Task<WorldActiveOpeningDto> GetUserUnLikeWorld(string id)
        {
            var request = UserUnLikeWorldGQL.Request(new { id = id });
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.userUnLikeWorld;
        }

        /// <summary>
        /// Favouriting reads userFavoriteWorld and the next method reads userUnFavoriteWorld;
        /// pairing the wrong operation with a field would read a member the mutation did not fill.
        /// </summary>
        public async Task<WorldActiveOpeningDto> GetUserFavoriteWorld(string id)
        {
            var request = UserFavoriteWorldGQL.Request(new { id = id });
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.userFavoriteWorld;

        }

        public async Task<WorldActiveOpeningDto> GetUserUnFavoriteWorld(string id)
        {
            var request = UserUnFavoriteWorldGQL.Request(new { id = id });
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.userUnFavoriteWorld;
        }

        /// <summary>
        /// pageOptionsDto must be non-null, since its three members are read while the variables
        /// are built; keyWord may be null and is passed unchanged.
        /// </summary>
        public async Task<ApiWorldActiveOpeningResponse> GetTrendding(string keyWord, PageOptionsDto pageOptionsDto)
        {
            // keyword sits at the top level beside pagination; for example keyWord "castle" with
            // limit 10 and page 1 yields keyword "castle" and a pagination object holding limit
            // 10, the given order, and page 1.
            var request = GetTrenddingGQL.Request(
                new
                {
                    keyword = keyWord,
                    pagination = new
                    {
                        limit = pageOptionsDto.limit,
                        order = pageOptionsDto.order,
                        page = pageOptionsDto.page,
                    }
                });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getTrendding;
        }

        public async Task<ApiWorldActiveOpeningResponse> SearchWorldActived(PageOptionsDto pageOptionsDto)
        {
            // Same pagination shape as GetTrendding but without a keyword; values are copied one
            // for one, so a page of 0 or a negative limit goes out unchanged.
            var request = SearchWorldActivedGQL.Request(
              new
              {
                  pagination = new
                  {
                      limit = pageOptionsDto.limit,
                      order = pageOptionsDto.order,
                      page = pageOptionsDto.page,
                  }
              });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.searchWorldActived;
        }

        public async Task<ApiWorldActiveOpeningResponse> GetFavorite(PageOptionsDto pageOptionsDto)
        {
            // The favourite worlds list is read from getFavorite as an
            // ApiWorldActiveOpeningResponse; the avatar list below uses the same variables but a
            // different result type.
            var request = GetFavoriteGQL.Request(
                new
                {
                    pagination = new
                    {
                        limit = pageOptionsDto.limit,
                        order = pageOptionsDto.order,
                        page = pageOptionsDto.page,
                    }
                });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getFavorite;
        }


        /// <summary>
        /// The request is built from the favourite-avatars query, and the result is read from its
        /// "GetFavoriteAvatars" field of the response data.
        /// </summary>
        public async Task<ApiAvatarsResponse> GetFavoriteAvatars(PageOptionsDto pageOptionsDto)
        {
            var request = GetFavoriteAvatarsGQL.Request(
                new
                {
                    pagination = new
                    {
                        limit = pageOptionsDto.limit,
                        order = pageOptionsDto.order,
                        page = pageOptionsDto.page,
                    }
                });
            var response = await SendQueryAsync<Types.Query>(request);
            // The result type here is ApiAvatarsResponse, not the world list type the neighbouring
            // paged methods return.
            return response.Data.getFavoriteAvatars;
        }

        public async Task<ApiWorldActiveOpeningResponse> GetRecent(PageOptionsDto pageOptionsDto)
        {
            // The recent-worlds query builds its pagination the same way as every other paged
            // method in this class.
            var request = GetRecentGQL.Request(
              new
              {
                  pagination = new
                  {
                      limit = pageOptionsDto.limit,
                      order = pageOptionsDto.order,
                      page = pageOptionsDto.page,
                  }
              });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getRecent;

        }

        public async Task<ApiWorldActiveOpeningResponse> RecentUpdate(PageOptionsDto pageOptionsDto)
        {
            // RecentUpdate takes the same variables as GetRecent but reads recentUpdate instead of
            // getRecent.
            var request = RecentUpdateGQL.Request(
              new
              {
                  pagination = new
                  {
                      limit = pageOptionsDto.limit,
                      order = pageOptionsDto.order,
                      page = pageOptionsDto.page,
                  }
              });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.recentUpdate;
        }

        /// <summary>
        /// The lookup text is sent as the query's "id" variable.
        /// </summary>
        public async Task<WorldActiveOpeningDto> GetWorldDetail(string worldId)
        {
            // Only the id variable is sent; there is no pagination for a single world lookup.
            var request = GetWorldDetailGQL.Request(
                new
                {
                    id = worldId
                });
            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getWorldDetail;
        }

        public async Task<ElrenexWorldResultDto> GetElrenexWorlds()
        {
            // No variables are sent; the result is an ElrenexWorldResultDto, the same type
            // GetMyWorld returns with paging.
            var request = GetElrenexWorldsGQL.Request();
            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getElrenexWorlds;
        }

        public async Task<ElrenexWorldResultDto> GetMyWorld(PageOptionsDto pageOptionsDto)
        {
            // pageOptionsDto must be non-null here too; its limit, order and page become the
            // pagination object for the caller's own worlds.
            var request = GetMyWorldGQL.Request(
              new
              {
                  pagination = new
                  {
                      limit = pageOptionsDto.limit,
                      order = pageOptionsDto.order,
                      page = pageOptionsDto.page,
                  }
              });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getMyWorld;
        }

        #endregion

        #region --------: friend :--------

        public async Task<ApiUserProfileResponse> GetFriendOnline(PageOptionsDto pageOptionsDto)
        {
            // The online-friends list comes back as an ApiUserProfileResponse, paged with the same
            // pagination object as the world lists.
            var request = GetFriendOnlineGQL.Request(
                new
                {
                    pagination = new
                    {
                        limit = pageOptionsDto.limit,
                        order = pageOptionsDto.order,
                        page = pageOptionsDto.page,
                    }
                });

            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.getFriendOnline;
        }
        #endregion

        #region --------: account :--------

        /// <summary>
        /// Takes no id, so the profile returned is the one for the caller's own request context;
        /// GetFriendProfile reads the "FriendProfile" field for another user's id.
        /// </summary>
        public async Task<UserProfile> GetProfile()
        {

            // Request() takes no variables, so nothing identifies the user in the request body
            // itself.
            var request = ProfileGQL.Request();
            var response = await SendQueryAsync<Types.Query>(request);
            return response.Data.profile;
        }

        public async Task<UserProfile> ChangeStatusProfile(string status)
        {
            // The status text is forwarded unchanged under the variable status; the updated
            // profile is read back from changeStatus.
            var request = ChangeStatusGQL.Request(
                new
                {
                    status = status
                });
            var response = await SendQueryAsync<Types.Mutation>(request);
           
            return response.Data.changeStatus;
        }
        #endregion

        #region --------: contact :--------

        public async Task<FriendEndtity> UnFriend(int friend_id)
        {
            // The variable keeps the snake_case name friend_id, matching the parameter, while
            // other methods use camelCase names such as worldId.
            var request = UnFriendGQL.Request(
             new
             {
                 friend_id = friend_id
             });
            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.unFriend;
        }

        /// <summary>
        /// The request is built with the block mutation, and the result is read from its
        /// "BlockFriend" field of the response data.
        /// </summary>
        public async Task<FriendEndtity> BlockFriend(int friend_id)
        {
            // Built the same way as UnFriend, with the single friend_id variable.
            var request = BlockFriendGQL.Request(
            new
            {
                friend_id = friend_id
            });

            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.blockFriend;
        }

        public async Task<FriendEndtity> UnBlockFriend(int friend_id)
        {
            // Unblocking a friend returns a FriendEndtity, like BlockFriend and UnFriend.
            var request = UnBlockFriendGQL.Request(
                new
                {
                    friend_id = friend_id
                });

            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.unBlockFriend;
        }

        /// <summary>
        /// BlockUser and UnBlockUser also take friend_id but return a UserProfile, read from
        /// blockUser and unBlockUser, rather than a FriendEndtity.
        /// </summary>
        public async Task<UserProfile> BlockUser(int friend_id)
        {
            var request = BlockUserGQL.Request(
               new
               {
                   friend_id = friend_id
               });

            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.blockUser;
        }

        public async Task<UserProfile> UnBlockUser(int friend_id)
        {
            // Mirrors BlockUser with the unblock mutation; the result is read from unBlockUser.
            var request = UnBlockUserGQL.Request(
               new
               {
                   friend_id = friend_id
               });

            var response = await SendQueryAsync<Types.Mutation>(request);
            return response.Data.unBlockUser;
        }
        #endregion

        #region --------: InviteJoinWorld :--------


        /// <summary>
        /// The two ids are nested inside a single "input" object rather than sent as top-level
        /// variables, matching the mutation's one input argument of that name.
        /// </summary>
        public async Task<AccountMessage> InviteJoinWorld(InviteJoinWorldDto inviteJoinWorldDto)
        {
            // inviteJoinWorldDto must be non-null, since both its userId and worldId are read
            // while the nested input object is built.
            var request = InviteJoinWorldGQL.Request(
                new
                {
                    input = new
                    {
                        userId = inviteJoinWorldDto.userId,
                        worldId = inviteJoinWorldDto.worldId
                    }
                });
            var response = await SendQueryAsync<Types.Mutation>(request);

            // The result is an AccountMessage read from inviteJoinWorld, not a world or profile
            // record.
            return response.Data.inviteJoinWorld;

        }


        #endregion
    }


}
