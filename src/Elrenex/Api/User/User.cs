/*
 * Builds GraphQL request objects for friend, block, invite, profile, world, template and avatar
 * operations, and sends nothing itself. Each class pairs a public static document string with a
 * Request method that wraps it in a GraphQLRequest, setting Query to the document and
 * OperationName to the operation it declares. Operations with arguments also get a Variables
 * value, passed through unchanged. Each class also has a get...GQL method that returns the same
 * request with no variables. Callers hand the request to a GraphQL client elsewhere and map the
 * selected fields onto their own result types.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Numerics;
using GraphQL;
using Elrenex.Core.Networking.GraphQL;
namespace Elrenex.Api.User
{
    /// <summary>
    /// Wraps the UnFriend mutation. Its result is the friendship record (user and friend ids, block
    /// and favorite flags, timestamps), not a user profile.
    /// </summary>
    public class UnFriendGQL
    {
        /// <summary>
        /// Request reads this public, writable field on every call, so assigning a new string
        /// changes every later UnFriend request. The operation name inside the string must stay
        /// UnFriend to match the OperationName set below, or a server following the GraphQL spec
        /// cannot pick the operation.
        /// </summary>
        public static string UnFriendDocument = @"
        mutation UnFriend($friend_id: Int!) {
          UnFriend(friend_id: $friend_id) {
            friend_id
            is_block
            is_favorite
            updated_at
            user_id
            created_at
          }
        }
        ";

        /// <summary>
        /// Variables is stored as given. Because the document declares friend_id as Int!, it must
        /// hold an integer friend_id. For example, new { friend_id = 42 } becomes {"friend_id":42}
        /// if the serializer keeps property names as written.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            // A new GraphQLRequest is built on each call, so a caller that changes the returned
            // object does not affect other callers.
            return new GraphQLRequest
            {
                Query = UnFriendDocument,
                OperationName = "UnFriend",
                Variables = variables,
            };
        }

        /// <summary>
        /// Same as Request(null): Variables stays null. The non-null $friend_id is only satisfied
        /// if Variables is set on the returned object before it is sent.
        /// </summary>
        public static GraphQLRequest getUnFriendGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps the FriendInvite mutation, which takes the same friend_id argument as UnFriend. Its
    /// selection is an invitation record with its own id and a status, instead of block and
    /// favorite flags.
    /// </summary>
    public class FriendInviteGQL
    {
        public static string FriendInviteDocument = @"
        mutation FriendInvite($friend_id: Int!) {
          FriendInvite(friend_id: $friend_id) {
            created_at
            friend_id
            id
            status
            updated_at
            user_id
          }
        }
        ";

        /// <summary>
        /// Variables needs friend_id as an integer, as in UnFriendGQL.Request.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = FriendInviteDocument,
                OperationName = "FriendInvite",
                Variables = variables,
            };
        }

        /// <summary>
        /// Returns the request with null Variables, like the other get...GQL methods.
        /// </summary>
        public static GraphQLRequest getFriendInviteGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps BlockUser. It takes friend_id like BlockFriend, but it selects the full user profile
    /// fields, the same set as Profile and FriendProfile. Its result therefore fits the profile
    /// shape, not the friendship record.
    /// </summary>
    public class BlockUserGQL
    {
        /// <summary>
        /// block_users, friends, favorite_avatar and favorite_world are selected without subfields.
        /// The schema must therefore type them as scalars or lists of scalars, because GraphQL
        /// requires a subselection for object-typed fields.
        /// </summary>
        public static string BlockUserDocument = @"
        mutation BlockUser($friend_id: Int!) {
          BlockUser(friend_id: $friend_id) {
            account_id
            avatar_id
            avatar_model
            avatar_thumbnail
            bio
            block_users
            favorite_avatar
            favorite_world
            friends
            name
            nick_name
            online
            recent_world_id
            status
            world_name
            world_thumbnail
          }
        }
        ";

        /// <summary>
        /// Variables needs friend_id as an integer.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = BlockUserDocument,
                OperationName = "BlockUser",
                Variables = variables,
            };
        }

        public static GraphQLRequest getBlockUserGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps BlockFriend. It selects the same six friendship fields as UnFriend and UnBlockFriend,
    /// so one result type can map all three.
    /// </summary>
    public class BlockFriendGQL
    {
        public static string BlockFriendDocument = @"
        mutation BlockFriend($friend_id: Int!) {
          BlockFriend(friend_id: $friend_id) {
            created_at
            friend_id
            is_block
            is_favorite
            updated_at
            user_id
          }
        }
        ";

        /// <summary>
        /// Variables needs friend_id as an integer.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = BlockFriendDocument,
                OperationName = "BlockFriend",
                Variables = variables,
            };
        }

        public static GraphQLRequest getBlockFriendGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps UnBlockFriend, the counterpart of BlockFriend, with the same argument and the same
    /// friendship-record selection.
    /// </summary>
    public class UnBlockFriendGQL
    {
        public static string UnBlockFriendDocument = @"
        mutation UnBlockFriend($friend_id: Int!) {
          UnBlockFriend(friend_id: $friend_id) {
            created_at
            friend_id
            is_block
            is_favorite
            updated_at
            user_id
          }
        }
        ";

        /// <summary>
        /// Variables needs friend_id as an integer.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UnBlockFriendDocument,
                OperationName = "UnBlockFriend",
                Variables = variables,
            };
        }

        public static GraphQLRequest getUnBlockFriendGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps UnBlockUser, the counterpart of BlockUser, with the same argument and the same
    /// profile-field selection.
    /// </summary>
    public class UnBlockUserGQL
    {
        public static string UnBlockUserDocument = @"
        mutation UnBlockUser($friend_id: Int!) {
          UnBlockUser(friend_id: $friend_id) {
            account_id
            avatar_id
            avatar_model
            avatar_thumbnail
            bio
            block_users
            favorite_avatar
            favorite_world
            friends
            name
            nick_name
            online
            recent_world_id
            status
            world_name
            world_thumbnail
          }
        }
        ";

        /// <summary>
        /// Variables needs friend_id as an integer.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UnBlockUserDocument,
                OperationName = "UnBlockUser",
                Variables = variables,
            };
        }

        public static GraphQLRequest getUnBlockUserGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps InviteJoinWorld, the only mutation here that takes an input object. The selection
    /// returns a record with title, body, type, is_readed, invite_id and world_id along with its
    /// own id and timestamps.
    /// </summary>
    public class InviteJoinWorldGQL
    {
        /// <summary>
        /// $input is typed InviteJoinWorldDto!. Variables therefore needs one key named input whose
        /// value serializes to that input type's fields, not flat top-level values.
        /// </summary>
        public static string InviteJoinWorldDocument = @"
        mutation InviteJoinWorld($input: InviteJoinWorldDto!) {
          InviteJoinWorld(input: $input) {
            account_id
            body
            created_at
            id
            invite_id
            is_readed
            status
            title
            type
            updated_at
            world_id
          }
        }
        ";

        /// <summary>
        /// Variables is passed through as given; the input key must be present because the argument
        /// is non-null.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = InviteJoinWorldDocument,
                OperationName = "InviteJoinWorld",
                Variables = variables,
            };
        }

        public static GraphQLRequest getInviteJoinWorldGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps FriendProfile. Here $id is Int!, while the world and template detail queries declare
    /// id as String!. The same id value cannot be passed with one type to both kinds of query.
    /// </summary>
    public class FriendProfileGQL
    {
        public static string FriendProfileDocument = @"
        query FriendProfile($id: Int!) {
          FriendProfile(id: $id) {
            account_id
            avatar_id
            avatar_model
            avatar_thumbnail
            bio
            block_users
            favorite_avatar
            favorite_world
            friends
            name
            nick_name
            online
            recent_world_id
            status
            world_name
            world_thumbnail
          }
        }
        ";

        /// <summary>
        /// Variables needs id as an integer, for example new { id = 7 }.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = FriendProfileDocument,
                OperationName = "FriendProfile",
                Variables = variables,
            };
        }

        public static GraphQLRequest getFriendProfileGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetTemplateDetail. Its fields are a subset of the world detail fields: it lacks
    /// favorite_users, like_users, users_online, world_template_id and status.
    /// </summary>
    public class GetTemplateDetailGQL
    {
        public static string GetTemplateDetailDocument = @"
        query GetTemplateDetail($id: String!) {
          GetTemplateDetail(id: $id) {
            actived
            created_at
            description
            file_url
            id
            limit_user
            name
            owner_id
            project_id
            tags
            thumbnail_url
            updated_at
            world_type
          }
        }
        ";

        /// <summary>
        /// Variables needs id as a string, per $id: String!.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetTemplateDetailDocument,
                OperationName = "GetTemplateDetail",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetTemplateDetailGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps ServerGetWorldDetail. It selects every field of GetWorldDetail except status, so a
    /// result type shared with GetWorldDetail leaves status unset for this query.
    /// </summary>
    public class ServerGetWorldDetailGQL
    {
        public static string ServerGetWorldDetailDocument = @"
        query ServerGetWorldDetail($id: String!) {
          ServerGetWorldDetail(id: $id) {
            actived
            created_at
            description
            favorite_users
            file_url
            id
            like_users
            limit_user
            name
            owner_id
            project_id
            tags
            thumbnail_url
            updated_at
            users_online
            world_template_id
            world_type
          }
        }
        ";

        /// <summary>
        /// Variables needs id as a string.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = ServerGetWorldDetailDocument,
                OperationName = "ServerGetWorldDetail",
                Variables = variables,
            };
        }

        public static GraphQLRequest getServerGetWorldDetailGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetTrendding, the only paged query with a second argument. Both keyword and pagination
    /// are non-null, so Variables must contain both keys.
    /// </summary>
    public class GetTrenddingGQL
    {
        /// <summary>
        /// The result wraps a data list of worlds with a pagination block of limit, page and total.
        /// GetTrendding, SearchWorldActived, GetFavorite, GetRecent and RecentUpdate select exactly
        /// the same fields, so one paged world type can map all five.
        /// </summary>
        public static string GetTrenddingDocument = @"
        query GetTrendding($keyword: String!, $pagination: PageOptionsDto!) {
          GetTrendding(keyword: $keyword, pagination: $pagination) {
            data {
              actived
              created_at
              description
              favorite_users
              file_url
              id
              like_users
              limit_user
              name
              owner_id
              project_id
              status
              tags
              thumbnail_url
              updated_at
              users_online
              world_template_id
              world_type
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// For example, new { keyword = "x", pagination = ... }, where the pagination value must
        /// match the PageOptionsDto input type.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetTrenddingDocument,
                OperationName = "GetTrendding",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetTrenddingGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetUserHomeWorld. It takes no arguments and returns a single world, not a paged list,
    /// with the same eighteen fields as GetWorldDetail.
    /// </summary>
    public class GetUserHomeWorldGQL
    {
        public static string GetUserHomeWorldDocument = @"
        query GetUserHomeWorld {
          GetUserHomeWorld {
            actived
            created_at
            description
            favorite_users
            file_url
            id
            like_users
            limit_user
            name
            owner_id
            project_id
            status
            tags
            thumbnail_url
            updated_at
            users_online
            world_template_id
            world_type
          }
        }
        ";

        /// <summary>
        /// There is no variables parameter and Variables is never assigned, because the document
        /// declares no variables.
        /// </summary>
        public static GraphQLRequest Request()
        {
            return new GraphQLRequest
            {
                Query = GetUserHomeWorldDocument,
                OperationName = "GetUserHomeWorld",
            };
        }

        /// <summary>
        /// Identical to Request(). It gives this class the same get...GQL entry point as the
        /// classes with arguments.
        /// </summary>
        public static GraphQLRequest getGetUserHomeWorldGQL()
        {
            return Request();
        }
    }
    /// <summary>
    /// Wraps SearchWorldActived, a paged world list whose only argument is pagination.
    /// </summary>
    public class SearchWorldActivedGQL
    {
        public static string SearchWorldActivedDocument = @"
        query SearchWorldActived($pagination: PageOptionsDto!) {
          SearchWorldActived(pagination: $pagination) {
            data {
              actived
              created_at
              description
              favorite_users
              file_url
              id
              like_users
              limit_user
              name
              owner_id
              project_id
              status
              tags
              thumbnail_url
              updated_at
              users_online
              world_template_id
              world_type
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key matching PageOptionsDto.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = SearchWorldActivedDocument,
                OperationName = "SearchWorldActived",
                Variables = variables,
            };
        }

        public static GraphQLRequest getSearchWorldActivedGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetFavorite, a paged world list with the same shape as SearchWorldActived.
    /// </summary>
    public class GetFavoriteGQL
    {
        public static string GetFavoriteDocument = @"
        query GetFavorite($pagination: PageOptionsDto!) {
          GetFavorite(pagination: $pagination) {
            data {
              actived
              created_at
              description
              favorite_users
              file_url
              id
              like_users
              limit_user
              name
              owner_id
              project_id
              status
              tags
              thumbnail_url
              updated_at
              users_online
              world_template_id
              world_type
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key matching PageOptionsDto.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetFavoriteDocument,
                OperationName = "GetFavorite",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetFavoriteGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetRecent, a paged world list with the same shape as SearchWorldActived.
    /// </summary>
    public class GetRecentGQL
    {
        public static string GetRecentDocument = @"
        query GetRecent($pagination: PageOptionsDto!) {
          GetRecent(pagination: $pagination) {
            data {
              actived
              created_at
              description
              favorite_users
              file_url
              id
              like_users
              limit_user
              name
              owner_id
              project_id
              status
              tags
              thumbnail_url
              updated_at
              users_online
              world_template_id
              world_type
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key matching PageOptionsDto.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetRecentDocument,
                OperationName = "GetRecent",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetRecentGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps RecentUpdate, a paged world list with the same shape as SearchWorldActived.
    /// </summary>
    public class RecentUpdateGQL
    {
        public static string RecentUpdateDocument = @"
        query RecentUpdate($pagination: PageOptionsDto!) {
          RecentUpdate(pagination: $pagination) {
            data {
              actived
              created_at
              description
              favorite_users
              file_url
              id
              like_users
              limit_user
              name
              owner_id
              project_id
              status
              tags
              thumbnail_url
              updated_at
              users_online
              world_template_id
              world_type
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key matching PageOptionsDto.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = RecentUpdateDocument,
                OperationName = "RecentUpdate",
                Variables = variables,
            };
        }

        public static GraphQLRequest getRecentUpdateGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetWorldDetail. It returns one world with the same fields as each data item of the
    /// paged world lists, so the item type can be reused for it.
    /// </summary>
    public class GetWorldDetailGQL
    {
        public static string GetWorldDetailDocument = @"
        query GetWorldDetail($id: String!) {
          GetWorldDetail(id: $id) {
            actived
            created_at
            description
            favorite_users
            file_url
            id
            like_users
            limit_user
            name
            owner_id
            project_id
            status
            tags
            thumbnail_url
            updated_at
            users_online
            world_template_id
            world_type
          }
        }
        ";

        /// <summary>
        /// Variables needs id as a string, unlike FriendProfile's integer id.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetWorldDetailDocument,
                OperationName = "GetWorldDetail",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetWorldDetailGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetElrenexWorlds, which takes no arguments. It selects only asia, euro, lobby and usa,
    /// each without subfields.
    /// </summary>
    public class GetElrenexWorldsGQL
    {
        public static string GetElrenexWorldsDocument = @"
        query GetElrenexWorlds {
          GetElrenexWorlds {
            asia
            euro
            lobby
            usa
          }
        }
        ";

        /// <summary>
        /// Variables is left unset because the document declares none.
        /// </summary>
        public static GraphQLRequest Request()
        {
            return new GraphQLRequest
            {
                Query = GetElrenexWorldsDocument,
                OperationName = "GetElrenexWorlds",
            };
        }

        /// <summary>
        /// Identical to Request().
        /// </summary>
        public static GraphQLRequest getGetElrenexWorldsGQL()
        {
            return Request();
        }
    }
    public class GetMyWorldGQL
    {
        /// <summary>
        /// Takes pagination but selects the same four fields as GetElrenexWorlds, with no data or
        /// pagination wrapper. Its result therefore deserializes like GetElrenexWorlds and not
        /// like the paged world lists.
        /// </summary>
        public static string GetMyWorldDocument = @"
        query GetMyWorld($pagination: PageOptionsDto!) {
          GetMyWorld(pagination: $pagination) {
            asia
            euro
            lobby
            usa
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key, because $pagination is non-null even though the
        /// selection has no pagination block to read back.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetMyWorldDocument,
                OperationName = "GetMyWorld",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetMyWorldGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps GetFriendOnline, a paged list. Each data item carries the same profile fields as
    /// Profile, FriendProfile, BlockUser and UnBlockUser.
    /// </summary>
    public class GetFriendOnlineGQL
    {
        public static string GetFriendOnlineDocument = @"
        query GetFriendOnline($pagination: PageOptionsDto!) {
          GetFriendOnline(pagination: $pagination) {
            data {
              account_id
              avatar_id
              avatar_model
              avatar_thumbnail
              bio
              block_users
              favorite_avatar
              favorite_world
              friends
              name
              nick_name
              online
              recent_world_id
              status
              world_name
              world_thumbnail
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key matching PageOptionsDto.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetFriendOnlineDocument,
                OperationName = "GetFriendOnline",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetFriendOnlineGQL()
        {
            return Request(null);
        }
    }
    /// <summary>
    /// Wraps Profile, which takes no arguments and selects the sixteen profile fields shared with
    /// FriendProfile.
    /// </summary>
    public class ProfileGQL
    {
        public static string ProfileDocument = @"
        query Profile {
          Profile {
            account_id
            avatar_id
            avatar_model
            avatar_thumbnail
            bio
            block_users
            favorite_avatar
            favorite_world
            friends
            name
            nick_name
            online
            recent_world_id
            status
            world_name
            world_thumbnail
          }
        }
        ";

        /// <summary>
        /// No variables parameter and no Variables assignment, because the document declares none.
        /// </summary>
        public static GraphQLRequest Request()
        {
            return new GraphQLRequest
            {
                Query = ProfileDocument,
                OperationName = "Profile",
            };
        }

        /// <summary>
        /// Identical to Request().
        /// </summary>
        public static GraphQLRequest getProfileGQL()
        {
            return Request();
        }
    }
    /// <summary>
    /// Wraps GetFavoriteAvatars, the only avatar query here. Its paged data items are avatar
    /// records with price, rate_point, gender, avatar_type, is_free and is_default, under the same
    /// pagination block as the world lists.
    /// </summary>
    public class GetFavoriteAvatarsGQL
    {
        public static string GetFavoriteAvatarsDocument = @"
        query GetFavoriteAvatars($pagination: PageOptionsDto!) {
          GetFavoriteAvatars(pagination: $pagination) {
            data {
              actived
              avatar_type
              created_at
              description
              favorite_users
              file_url
              gender
              id
              is_default
              is_free
              name
              price
              rate_point
              thumbnail_url
              updated_at
              user_id
            }
            pagination {
              limit
              page
              total
            }
          }
        }
        ";

        /// <summary>
        /// Variables needs a pagination key matching PageOptionsDto.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = GetFavoriteAvatarsDocument,
                OperationName = "GetFavoriteAvatars",
                Variables = variables,
            };
        }

        public static GraphQLRequest getGetFavoriteAvatarsGQL()
        {
            // Returns the request with null Variables, like the other get...GQL methods of classes
            // that take arguments.
            return Request(null);
        }
    }
}
