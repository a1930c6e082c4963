using GraphQL;

namespace Elrenex.Api.User
{
    /// <summary>
    /// The fields the world and profile mutations below select, as GetWorldDetail and Profile do.
    /// </summary>
    internal static class MutationSelections
    {
        internal const string World = @"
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
            world_type";

        internal const string Profile = @"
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
            world_thumbnail";
    }

    /// <summary>
    /// Takes the world's String id and returns the world as the backend reports it after the change.
    /// </summary>
    public class UserJoinWorldGQL
    {
        public static string UserJoinWorldDocument = @"
        mutation UserJoinWorld($id: String!) {
          UserJoinWorld(id: $id) {" + MutationSelections.World + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UserJoinWorldDocument,
                OperationName = "UserJoinWorld",
                Variables = variables,
            };
        }
    }
    /// <summary>
    /// Takes the world's String id and returns the world as the backend reports it after the change.
    /// </summary>
    public class StartUserHomeGQL
    {
        public static string StartUserHomeDocument = @"
        mutation StartUserHome($id: String!) {
          StartUserHome(id: $id) {" + MutationSelections.World + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = StartUserHomeDocument,
                OperationName = "StartUserHome",
                Variables = variables,
            };
        }
    }
    /// <summary>
    /// Takes the world's String id and returns the world as the backend reports it after the change.
    /// </summary>
    public class UserLikeWorldGQL
    {
        public static string UserLikeWorldDocument = @"
        mutation UserLikeWorld($id: String!) {
          UserLikeWorld(id: $id) {" + MutationSelections.World + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UserLikeWorldDocument,
                OperationName = "UserLikeWorld",
                Variables = variables,
            };
        }
    }
    /// <summary>
    /// Takes the world's String id and returns the world as the backend reports it after the change.
    /// </summary>
    public class UserUnLikeWorldGQL
    {
        public static string UserUnLikeWorldDocument = @"
        mutation UserUnLikeWorld($id: String!) {
          UserUnLikeWorld(id: $id) {" + MutationSelections.World + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UserUnLikeWorldDocument,
                OperationName = "UserUnLikeWorld",
                Variables = variables,
            };
        }
    }
    /// <summary>
    /// Takes the world's String id and returns the world as the backend reports it after the change.
    /// </summary>
    public class UserFavoriteWorldGQL
    {
        public static string UserFavoriteWorldDocument = @"
        mutation UserFavoriteWorld($id: String!) {
          UserFavoriteWorld(id: $id) {" + MutationSelections.World + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UserFavoriteWorldDocument,
                OperationName = "UserFavoriteWorld",
                Variables = variables,
            };
        }
    }
    /// <summary>
    /// Takes the world's String id and returns the world as the backend reports it after the change.
    /// </summary>
    public class UserUnFavoriteWorldGQL
    {
        public static string UserUnFavoriteWorldDocument = @"
        mutation UserUnFavoriteWorld($id: String!) {
          UserUnFavoriteWorld(id: $id) {" + MutationSelections.World + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = UserUnFavoriteWorldDocument,
                OperationName = "UserUnFavoriteWorld",
                Variables = variables,
            };
        }
    }
    /// <summary>
    /// Takes the new status text and returns the caller's profile after the change.
    /// </summary>
    public class ChangeStatusGQL
    {
        public static string ChangeStatusDocument = @"
        mutation ChangeStatus($status: String!) {
          ChangeStatus(status: $status) {" + MutationSelections.Profile + @"
          }
        }
        ";

        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query = ChangeStatusDocument,
                OperationName = "ChangeStatus",
                Variables = variables,
            };
        }
    }
}
