/*
 * Defines the typed records that JSON responses are read into, and the input objects that are
 * turned into loose key/value maps before being sent. Response records map snake_case or
 * mixed-case JSON keys onto properties through JsonProperty attributes and use mostly nullable
 * types, so a key absent from the JSON leaves its property null. Query and Mutation sit at the top
 * of a response, each property pointing to one of the record types below. Input classes carry no
 * JsonProperty names; instead each has an identical GetInputObject that copies its required and
 * non-null properties into an ExpandoObject keyed by the C# property names.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Elrenex.Api.User
{
    /// <summary>
    /// Acts only as a container with no members of its own, so every type below is reached through
    /// it, as Types.Avatar or Types.NotificationFilter.
    /// </summary>
    public class Types
    {
        /// <summary>
        /// Message record filled from snake_case JSON; Mutation returns it for AcceptJoinWorld,
        /// InviteJoinWorld and RefuseJoinWorld. Every property is nullable, so a key the JSON omits
        /// stays null rather than taking a default such as 0 or false.
        /// </summary>
        public class AccountMessage 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("account_id")]
            public int? accountId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("body")]
            public string body { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("invite_id")]
            public int? inviteId { get; set; } 
            /// <summary>
            /// The JSON key is_readed binds here; the attribute string, not the property name, is
            /// what has to match the JSON.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("is_readed")]
            public bool? isReaded { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("status")]
            public string status { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("title")]
            public string title { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public string type { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            /// <summary>
            /// World ids are strings here and in WorldActiveOpeningDto.id, while account, invite
            /// and message ids are nullable ints.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("world_id")]
            public string worldId { get; set; } 
        }

        /// <summary>
        /// Wraps one page of avatars with its paging data; Query uses it for GetAllAvatars,
        /// GetFavoriteAvatars, GetMyAvatar and getAvatars. A null data list and an empty one
        /// differ: the first means the key was missing or null in the JSON, the second an empty
        /// array.
        /// </summary>
        public class ApiAvatarsResponse 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("data")]
            public List<Avatar> data { get; set; } 
            /// <summary>
            /// PaginationType is shared with the user-profile and world page wrappers, so a change
            /// to it alters all three responses.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("pagination")]
            public PaginationType pagination { get; set; } 
        }

        /// <summary>
        /// Page of user profiles with paging data; Query returns it for GetFriendOnline and Search.
        /// </summary>
        public class ApiUserProfileResponse 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("data")]
            public List<UserProfile> data { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("pagination")]
            public PaginationType pagination { get; set; } 
        }

        /// <summary>
        /// Page of world records with paging data; Query returns it for GetFavorite, GetRecent,
        /// GetTrendding, RecentUpdate and SearchWorldActived.
        /// </summary>
        public class ApiWorldActiveOpeningResponse 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("data")]
            public List<WorldActiveOpeningDto> data { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("pagination")]
            public PaginationType pagination { get; set; } 
        }

        /// <summary>
        /// Avatar record read from snake_case JSON; Mutation returns it for AddFavorite and
        /// UnFavorite, and Query returns it for GetAvatarInfo and inside the avatar page wrapper.
        /// </summary>
        public class Avatar 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("actived")]
            public bool? actived { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("avatar_type")]
            public string avatarType { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("description")]
            public string description { get; set; } 
            /// <summary>
            /// User ids are numeric here, while UserProfile keeps its id lists as strings; a JSON
            /// null leaves this list null, so a null check comes before iterating.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("favorite_users")]
            public List<int> favoriteUsers { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("file_url")]
            public string fileUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("gender")]
            public int? gender { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("is_default")]
            public bool? isDefault { get; set; } 
            /// <summary>
            /// isFree and price are read independently; this type does not derive either one from
            /// the other.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("is_free")]
            public bool? isFree { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("name")]
            public string name { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("price")]
            public int? price { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("rate_point")]
            public int? ratePoint { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("thumbnail_url")]
            public string thumbnailUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("user_id")]
            public int? userId { get; set; } 
        }

        /// <summary>
        /// Avatar record extended with avatarId, isFavorite and userName and lacking ratePoint.
        /// Mutation returns it for changeAvatar and Query for GetPublicAvatars and GetRecentUsed,
        /// each as a single record rather than a list or page.
        /// </summary>
        public class AvatarUserInfo 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("actived")]
            public bool? actived { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("avatar_id")]
            public int? avatarId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("avatar_type")]
            public string avatarType { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("description")]
            public string description { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("favorite_users")]
            public List<int> favoriteUsers { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("file_url")]
            public string fileUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("gender")]
            public int? gender { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("is_default")]
            public bool? isDefault { get; set; } 
            /// <summary>
            /// isFavorite exists only on this avatar shape; Avatar carries the favoriteUsers list
            /// alone.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("is_favorite")]
            public bool? isFavorite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("is_free")]
            public bool? isFree { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("name")]
            public string name { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("price")]
            public int? price { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("thumbnail_url")]
            public string thumbnailUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("user_id")]
            public int? userId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("user_name")]
            public string userName { get; set; } 
        }

        public class BooleanFieldComparison 
        {
            public bool? @is { get; set; } 
            public bool? isNot { get; set; } 
            /// <summary>
            /// Builds the map to send by reflection over this object's public instance properties.
            /// A property is copied when it carries JsonRequired or when its value differs from its
            /// type's default. The same body appears in every input class below, so a change here
            /// has to be repeated in each. Example: is = true with isNot unset gives the map { is:
            /// true }.
            /// </summary>
            public object GetInputObject()
            {
                // ExpandoObject implements IDictionary<string, object>, so assigning through the
                // indexer adds a key; the returned object can be read back either as a dictionary
                // or as a dynamic object.
                IDictionary<String, Object> res = new ExpandoObject();
                // GetProperties returns properties only, so GetInputObject itself never becomes a
                // key, and a property added to the class later is picked up with no other change.
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    // GetValue boxes the value: a nullable with no value comes back as null, and a
                    // nullable holding a value comes back as the boxed underlying value.
                    object val = prop.GetValue(this);
                    // For Nullable<T>, Activator.CreateInstance returns null, and for reference
                    // types the ternary gives null, so for every optional property in these inputs
                    // the default compared against is null.
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    // The != compares object references. With defVal null it reduces to a null
                    // check, so false, 0, empty strings and empty lists are all still copied and
                    // only null is dropped. Every non-nullable value-type property in these input
                    // classes is JsonRequired, so the first test copies those before the
                    // comparison comes into play.
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                // The ExpandoObject is returned typed as object; its set of keys carries the
                // meaning, and property values are stored as they are, with no conversion of
                // nested objects.
                return res;
            }
        }

        /// <summary>
        /// Input holding a single required token string.
        /// </summary>
        public class CreateDeviceTokenInput 
        {
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string token { get; set; } 
            /// <summary>
            /// Same pattern as BooleanFieldComparison.GetInputObject; because token is
            /// JsonRequired, an instance with no token still yields { token: null } rather than an
            /// empty map.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Input with only optional fields: a new instance maps to an empty ExpandoObject, and each
        /// field set to a non-null value adds one key.
        /// </summary>
        public class CreateNotificationInput 
        {
            public bool? active { get; set; } 
            public string created { get; set; } 
            public string createdBy { get; set; } 
            public int? id { get; set; } 
            /// <summary>
            /// Typed as object, so whatever is assigned, whether a list, a dictionary or an
            /// anonymous object, goes into the map unchanged and its shape is left to the caller.
            /// </summary>
            public object languages { get; set; } 
            public string start { get; set; } 
            public string type { get; set; } 
            /// <summary>
            /// userIds is one string rather than a list; GetInputObject passes it through exactly
            /// as given.
            /// </summary>
            public string userIds { get; set; } 
            /// <summary>
            /// Example: active = false and type = "x" gives { active: false, type: "x" }; false
            /// survives because only null is filtered out, and the other six properties are
            /// omitted.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Friend link between userId and friendId with block and favorite flags; Mutation returns
        /// it for BlockFriend, FavoriteFriend, UnBlockFriend, UnFavoriteFriend and UnFriend. Unlike
        /// the invite record it has no id key.
        /// </summary>
        public class FriendEndtity 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("friend_id")]
            public int? friendId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("is_block")]
            public bool? isBlock { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("is_favorite")]
            public bool? isFavorite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("user_id")]
            public int? userId { get; set; } 
        }

        /// <summary>
        /// Friend invite record with its own id and a status string; Mutation returns it for
        /// AcceptInvite, FriendInvite and RefusedInvite.
        /// </summary>
        public class FriendInviteRequestEndtity 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("friend_id")]
            public int? friendId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("status")]
            public string status { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("user_id")]
            public int? userId { get; set; } 
        }

        /// <summary>
        /// Input naming a user and a world, both marked required.
        /// </summary>
        public class InviteJoinWorldDto 
        {
            /// <summary>
            /// userId is a non-nullable int, so if never set it holds 0, and JsonRequired makes
            /// GetInputObject copy that 0 into the map.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public int userId { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string worldId { get; set; } 
            /// <summary>
            /// Example: worldId = "w1" with userId unset yields { userId: 0, worldId: "w1" }; an
            /// unset worldId would appear as a null entry instead of being dropped.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Top-level container for mutation results. Each property binds to the JSON key in its
        /// attribute; keys mix PascalCase (AcceptInvite) and camelCase (changeAvatar), and only
        /// keys present in a response are filled while the rest stay null.
        /// </summary>
        public class Mutation 
        {
            /// <summary>
            /// Binding follows the attribute string, so renaming the C# property leaves
            /// deserialization unchanged, while editing the string changes which JSON key fills it.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("AcceptInvite")]
            public FriendInviteRequestEndtity acceptInvite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("AcceptJoinWorld")]
            public AccountMessage acceptJoinWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("AddFavorite")]
            public Avatar addFavorite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("BlockFriend")]
            public FriendEndtity blockFriend { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("BlockUser")]
            public UserProfile blockUser { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("ChangeStatus")]
            public UserProfile changeStatus { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("FavoriteFriend")]
            public FriendEndtity favoriteFriend { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("FriendInvite")]
            public FriendInviteRequestEndtity friendInvite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("InviteJoinWorld")]
            public AccountMessage inviteJoinWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("RefuseJoinWorld")]
            public AccountMessage refuseJoinWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("RefusedInvite")]
            public FriendInviteRequestEndtity refusedInvite { get; set; } 
            /// <summary>
            /// The Start and Stop results here, and the user world actions further down, all share
            /// the WorldActiveOpeningDto shape.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("StartAsiaWorld")]
            public WorldActiveOpeningDto startAsiaWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("StartEuroWorld")]
            public WorldActiveOpeningDto startEuroWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("StartLobbyWorld")]
            public WorldActiveOpeningDto startLobbyWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("StartUsaWorld")]
            public WorldActiveOpeningDto startUsaWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("StartUserHome")]
            public WorldActiveOpeningDto startUserHome { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("StartWorld")]
            public WorldActiveOpeningDto startWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("StopWorld")]
            public WorldActiveOpeningDto stopWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UnBlockFriend")]
            public FriendEndtity unBlockFriend { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UnBlockUser")]
            public UserProfile unBlockUser { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UnFavorite")]
            public Avatar unFavorite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UnFavoriteFriend")]
            public FriendEndtity unFavoriteFriend { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UnFriend")]
            public FriendEndtity unFriend { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UpdateBio")]
            public UserProfile updateBio { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UpdateNickname")]
            public UserProfile updateNickname { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UserFavoriteWorld")]
            public WorldActiveOpeningDto userFavoriteWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UserJoinWorld")]
            public WorldActiveOpeningDto userJoinWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UserLikeWorld")]
            public WorldActiveOpeningDto userLikeWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UserQuitWorld")]
            public WorldActiveOpeningDto userQuitWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UserUnFavoriteWorld")]
            public WorldActiveOpeningDto userUnFavoriteWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("UserUnLikeWorld")]
            public WorldActiveOpeningDto userUnLikeWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("changeAvatar")]
            public AvatarUserInfo changeAvatar { get; set; } 
            /// <summary>
            /// createNotification and updateNotification return NotificationEntity, while the two
            /// sub-query results use Notification; the two types differ in keys such as languages
            /// against relateLanguages.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("createNotification")]
            public NotificationEntity createNotification { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("removeSubQueryFromNotification")]
            public Notification removeSubQueryFromNotification { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("setSubQueryOnNotification")]
            public Notification setSubQueryOnNotification { get; set; } 
            /// <summary>
            /// signedDeviceToken returns the token record, whose userId is a string rather than an
            /// int.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("signedDeviceToken")]
            public UserNotificationTokenEntity signedDeviceToken { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updateNotification")]
            public NotificationEntity updateNotification { get; set; } 
        }

        /// <summary>
        /// Notification record with camelCase keys. Timestamps such as created, start and updated
        /// are typed as strings, not DateTime?, so any parsing or ordering is left to the code that
        /// reads them. relateLanguages holds a list of language rows and subQuery a single one.
        /// </summary>
        public class Notification 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("active")]
            public bool? active { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("createdBy")]
            public string createdBy { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("relateLanguages")]
            public List<NotificationLanguage> relateLanguages { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("start")]
            public string start { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("status")]
            public string status { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("subQuery")]
            public NotificationLanguage subQuery { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public string type { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated")]
            public string updated { get; set; } 
        }

        /// <summary>
        /// Grouped values of a notification aggregate, using the same five names as
        /// NotificationSortFields and NotificationCountAggregate; the min and max aggregates drop
        /// active.
        /// </summary>
        public class NotificationAggregateGroupBy 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("active")]
            public bool? active { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("start")]
            public string start { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public string type { get; set; } 
        }

        /// <summary>
        /// Average of ids, typed double? because an average of ints can be fractional: ids 1 and 2
        /// average 1.5.
        /// </summary>
        public class NotificationAvgAggregate 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public double? id { get; set; } 
        }

        /// <summary>
        /// Paged notification list returned by Query.notifications: nodes holds the page, pageInfo
        /// tells whether pages exist after and before it, and totalCount gives the overall count.
        /// totalCount is a plain int, so a response without that key leaves it at 0 instead of
        /// null.
        /// </summary>
        public class NotificationConnection 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("nodes")]
            public List<Notification> nodes { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("pageInfo")]
            public OffsetPageInfo pageInfo { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("totalCount")]
            public int totalCount { get; set; } 
        }

        /// <summary>
        /// Per-field counts, each nullable so a count absent from the response stays null rather
        /// than reading as 0.
        /// </summary>
        public class NotificationCountAggregate 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("active")]
            public int? active { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public int? created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("start")]
            public int? start { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public int? type { get; set; } 
        }

        /// <summary>
        /// Notification record returned by getNotification, getNotifications, createNotification
        /// and updateNotification. It carries languages, userIds and an update key, where
        /// Notification has relateLanguages, subQuery and updated.
        /// </summary>
        public class NotificationEntity 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("active")]
            public bool? active { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("createdBy")]
            public string createdBy { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("languages")]
            public List<NotificationLanguage> languages { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("start")]
            public string start { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("status")]
            public string status { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public string type { get; set; } 
            /// <summary>
            /// The JSON key here is update, not updated as on Notification, so the two types do not
            /// share a mapping for this field.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("update")]
            public string update { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("userIds")]
            public string userIds { get; set; } 
        }

        /// <summary>
        /// Filter input for notifications: each field takes a comparison object, and and/or take
        /// lists of further filters, so conditions can nest to any depth.
        /// </summary>
        public class NotificationFilter 
        {
            public BooleanFieldComparison active { get; set; } 
            /// <summary>
            /// and and or hold lists of NotificationFilter; GetInputObject copies the list object
            /// itself, so nested filters keep all their properties, nulls included, unless the
            /// serializer drops them.
            /// </summary>
            public List<NotificationFilter> and { get; set; } 
            public StringFieldComparison created { get; set; } 
            public NumberFieldComparison id { get; set; } 
            public List<NotificationFilter> or { get; set; } 
            public StringFieldComparison start { get; set; } 
            /// <summary>
            /// subQuery filters on the related language rows, by title only.
            /// </summary>
            public NotificationFilterNotificationLanguageFilter subQuery { get; set; } 
            public StringFieldComparison type { get; set; } 
            /// <summary>
            /// Example: id = new NumberFieldComparison { gt = 5 } yields { id: &lt;that
            /// NumberFieldComparison&gt; }. Null filtering applies to this level only, since the
            /// nested object is not passed through its own GetInputObject.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Filter on notification language rows, used under NotificationFilter.subQuery, with a
        /// title comparison and recursive and/or lists.
        /// </summary>
        public class NotificationFilterNotificationLanguageFilter 
        {
            public List<NotificationFilterNotificationLanguageFilter> and { get; set; } 
            public List<NotificationFilterNotificationLanguageFilter> or { get; set; } 
            public StringFieldComparison title { get; set; } 
            /// <summary>
            /// Example: title = new StringFieldComparison { eq = "News" } with and/or left null
            /// gives { title: &lt;that comparison&gt; }; an empty and list, unlike a null one,
            /// would be copied as a key.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Language row of a notification, linked by notificationId and languageId and carrying
        /// title and description; its timestamps are strings as on Notification.
        /// </summary>
        public class NotificationLanguage 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("description")]
            public string description { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("languageId")]
            public int? languageId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("notificationId")]
            public int? notificationId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("title")]
            public string title { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated")]
            public string updated { get; set; } 
        }

        /// <summary>
        /// Maximum values per field: created, start and type as strings, id as a nullable int.
        /// </summary>
        public class NotificationMaxAggregate 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("start")]
            public string start { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public string type { get; set; } 
        }

        /// <summary>
        /// Minimum counterpart of NotificationMaxAggregate with the same keys and types.
        /// </summary>
        public class NotificationMinAggregate 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("start")]
            public string start { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("type")]
            public string type { get; set; } 
        }

        /// <summary>
        /// Fields a notification list can be sorted on. With no explicit values, active is 0 and
        /// type is 4, so active is the default, and NotificationSort.field holds it when never
        /// assigned.
        /// </summary>
        public enum NotificationSortFields 
        {
            active,
            created,
            id,
            start,
            type,
        }

        /// <summary>
        /// Sort input: a required direction and field, plus optional null placement.
        /// </summary>
        public class NotificationSort 
        {
            /// <summary>
            /// SortDirection is a non-nullable enum, so when unset it is ASC, its first member, and
            /// JsonRequired makes GetInputObject copy it anyway.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public SortDirection direction { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public NotificationSortFields field { get; set; } 
            /// <summary>
            /// nulls is nullable, so leaving it unset drops the key from the map; only an explicit
            /// NULLS_FIRST or NULLS_LAST is copied.
            /// </summary>
            public SortNulls? nulls { get; set; } 
            /// <summary>
            /// Example: field = created with direction and nulls unset gives { direction: ASC,
            /// field: created } as enum values; how those are written out as text depends on the
            /// serializer used afterwards.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Sum of ids, typed double? like the average aggregate.
        /// </summary>
        public class NotificationSumAggregate 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public double? id { get; set; } 
        }

        /// <summary>
        /// Comparison operators for an integer field. GetInputObject copies every non-null
        /// operator, so several operators may be set together and all of them are sent.
        /// </summary>
        public class NumberFieldComparison 
        {
            /// <summary>
            /// between and notBetween take a range object whose two bounds are both required.
            /// </summary>
            public NumberFieldComparisonBetween between { get; set; } 
            public int? eq { get; set; } 
            public int? gt { get; set; } 
            public int? gte { get; set; } 
            public List<int> @in { get; set; } 
            public bool? @is { get; set; } 
            public bool? isNot { get; set; } 
            public int? lt { get; set; } 
            public int? lte { get; set; } 
            public int? neq { get; set; } 
            public NumberFieldComparisonBetween notBetween { get; set; } 
            public List<int> notIn { get; set; } 
            /// <summary>
            /// Example: gte = 10 and lt = 20 gives { gte: 10, lt: 20 }; the other ten properties
            /// are null and omitted.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Range bounds for between and notBetween; both are plain ints marked JsonRequired.
        /// </summary>
        public class NumberFieldComparisonBetween 
        {
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public int lower { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public int upper { get; set; } 
            /// <summary>
            /// Example: upper = 10 alone yields { lower: 0, upper: 10 }, since an unset bound is 0
            /// and required fields are always copied; the bounds are not compared or reordered
            /// here.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Paging flags returned with NotificationConnection, telling whether pages exist after and
        /// before the current one.
        /// </summary>
        public class OffsetPageInfo 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("hasNextPage")]
            public bool? hasNextPage { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("hasPreviousPage")]
            public bool? hasPreviousPage { get; set; } 
        }

        /// <summary>
        /// Offset-based paging input with an optional limit and offset.
        /// </summary>
        public class OffsetPaging 
        {
            public int? limit { get; set; } 
            public int? offset { get; set; } 
            /// <summary>
            /// Example: limit = 10 with offset unset gives { limit: 10 }; the offset key is left
            /// out rather than sent as 0.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Page-based paging input with an optional limit, page number and order text.
        /// </summary>
        public class PageOptionsDto 
        {
            public int? limit { get; set; } 
            public string order { get; set; } 
            public int? page { get; set; } 
            /// <summary>
            /// Example: page = 2 and limit = 20 gives { limit: 20, page: 2 }; order is added only
            /// when non-null, and an empty string counts as set.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Paging data returned alongside the avatar, profile and world page wrappers: limit, page
        /// and total, each nullable.
        /// </summary>
        public class PaginationType 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("limit")]
            public int? limit { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("page")]
            public int? page { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("total")]
            public int? total { get; set; } 
        }

        /// <summary>
        /// Top-level container for query results, binding each property to the JSON key in its
        /// attribute; only keys present in a response are filled and the rest stay null.
        /// </summary>
        public class Query 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("FriendProfile")]
            public UserProfile friendProfile { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetAllAvatars")]
            public ApiAvatarsResponse getAllAvatars { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetAvatarInfo")]
            public Avatar getAvatarInfo { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetFavorite")]
            public ApiWorldActiveOpeningResponse getFavorite { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetFavoriteAvatars")]
            public ApiAvatarsResponse getFavoriteAvatars { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetFriend")]
            public UserProfile getFriend { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetFriendOnline")]
            public ApiUserProfileResponse getFriendOnline { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetMyAvatar")]
            public ApiAvatarsResponse getMyAvatar { get; set; } 
            /// <summary>
            /// GetMyWorld and GetElrenexWorlds share ElrenexWorldResultDto, whose region lists are
            /// untyped.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("GetMyWorld")]
            public ElrenexWorldResultDto getMyWorld { get; set; } 
            /// <summary>
            /// GetPublicAvatars and GetRecentUsed bind to a single AvatarUserInfo, not a list or a
            /// page.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("GetPublicAvatars")]
            public AvatarUserInfo getPublicAvatars { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetRecent")]
            public ApiWorldActiveOpeningResponse getRecent { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetRecentUsed")]
            public AvatarUserInfo getRecentUsed { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetElrenexWorlds")]
            public ElrenexWorldResultDto getElrenexWorlds { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetTemplateDetail")]
            public WorldTemplate getTemplateDetail { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetTrendding")]
            public ApiWorldActiveOpeningResponse getTrendding { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetUserHomeWorld")]
            public WorldActiveOpeningDto getUserHomeWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("GetWorldDetail")]
            public WorldActiveOpeningDto getWorldDetail { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("Profile")]
            public UserProfile profile { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("RecentUpdate")]
            public ApiWorldActiveOpeningResponse recentUpdate { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("Search")]
            public ApiUserProfileResponse search { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("SearchWorldActived")]
            public ApiWorldActiveOpeningResponse searchWorldActived { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("ServerGetWorldDetail")]
            public WorldActiveOpeningDto serverGetWorldDetail { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("getAvatars")]
            public ApiAvatarsResponse getAvatars { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("getNotification")]
            public NotificationEntity getNotification { get; set; } 
            /// <summary>
            /// getNotifications binds a plain list, while notifications binds a
            /// NotificationConnection with page flags and totalCount.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("getNotifications")]
            public List<NotificationEntity> getNotifications { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("notification")]
            public Notification notification { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("notifications")]
            public NotificationConnection notifications { get; set; } 
            /// <summary>
            /// sayHello binds a bare string rather than a record.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("sayHello")]
            public string sayHello { get; set; } 
        }

        /// <summary>
        /// Input with two required string ids; an unset one appears as a null entry, never omitted.
        /// </summary>
        public class RemoveSubQueryFromNotificationInput 
        {
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string id { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string relationId { get; set; } 
            /// <summary>
            /// Example: id = "1" and relationId = "2" yields { id: "1", relationId: "2" }; with
            /// neither set it yields { id: null, relationId: null }.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Groups world entries under four keys. Each list is List&lt;object&gt;, so Newtonsoft
        /// leaves the elements as JSON tokens rather than typed records, and code reading them
        /// converts each element itself.
        /// </summary>
        public class ElrenexWorldResultDto 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("asia")]
            public List<object> asia { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("euro")]
            public List<object> euro { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("lobby")]
            public List<object> lobby { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("usa")]
            public List<object> usa { get; set; } 
        }

        /// <summary>
        /// Same shape and map output as RemoveSubQueryFromNotificationInput: two required string
        /// ids.
        /// </summary>
        public class SetSubQueryOnNotificationInput 
        {
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string id { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string relationId { get; set; } 
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Comparison operators for a string field, including like and iLike pattern matches and
        /// the in and notIn lists.
        /// </summary>
        public class StringFieldComparison 
        {
            public string eq { get; set; } 
            public string gt { get; set; } 
            public string gte { get; set; } 
            public string iLike { get; set; } 
            public List<string> @in { get; set; } 
            /// <summary>
            /// is and isNot are nullable bools while the other operators are strings or string
            /// lists.
            /// </summary>
            public bool? @is { get; set; } 
            public bool? isNot { get; set; } 
            public string like { get; set; } 
            public string lt { get; set; } 
            public string lte { get; set; } 
            public string neq { get; set; } 
            public string notILike { get; set; } 
            public List<string> notIn { get; set; } 
            public string notLike { get; set; } 
            /// <summary>
            /// Example: eq = "" gives { eq: "" }, because an empty string is not null; leaving
            /// every operator null yields an empty map.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Update input with the same eight optional fields as CreateNotificationInput; id is
        /// optional too, so an instance without it still yields a map, just one lacking id.
        /// </summary>
        public class UpdateNotificationInput 
        {
            public bool? active { get; set; } 
            public string created { get; set; } 
            public string createdBy { get; set; } 
            public int? id { get; set; } 
            public object languages { get; set; } 
            public string start { get; set; } 
            public string type { get; set; } 
            public string userIds { get; set; } 
            /// <summary>
            /// Example: id = 3 and active = true gives { active: true, id: 3 }; unset fields are
            /// omitted, so only the provided fields reach the map.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Device token record returned by signedDeviceToken, with camelCase keys, id as a nullable
        /// int and userId as a string.
        /// </summary>
        public class UserNotificationTokenEntity 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("active")]
            public bool? active { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created")]
            public string created { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public int? id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("token")]
            public string token { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("userId")]
            public string userId { get; set; } 
        }

        /// <summary>
        /// User profile read from snake_case JSON; Query returns it for Profile, FriendProfile and
        /// GetFriend, and Mutation for BlockUser, UnBlockUser, ChangeStatus, UpdateBio and
        /// UpdateNickname.
        /// </summary>
        public class UserProfile 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("account_id")]
            public int? accountId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("avatar_id")]
            public int? avatarId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("avatar_model")]
            public string avatarModel { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("avatar_thumbnail")]
            public string avatarThumbnail { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("bio")]
            public string bio { get; set; } 
            /// <summary>
            /// The id lists on this type are strings, unlike the int lists on Avatar and
            /// WorldActiveOpeningDto; a missing key leaves each list null.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("block_users")]
            public List<string> blockUsers { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("favorite_avatar")]
            public List<string> favoriteAvatar { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("favorite_world")]
            public List<string> favoriteWorld { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("friends")]
            public List<string> friends { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("name")]
            public string name { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("nick_name")]
            public string nickName { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("online")]
            public bool? online { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("recent_world_id")]
            public string recentWorldId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("status")]
            public string status { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("world_name")]
            public string worldName { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("world_thumbnail")]
            public string worldThumbnail { get; set; } 
        }

        /// <summary>
        /// Input for leaving a world, with a required playtime and world id.
        /// </summary>
        public class UserQuitWorldDto 
        {
            /// <summary>
            /// playtime is a plain int, so when unset it is copied into the map as 0.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public int playtime { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string worldId { get; set; } 
            /// <summary>
            /// Example: worldId = "w1" and playtime = 120 gives { playtime: 120, worldId: "w1" };
            /// both keys are present even when unset.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// World record read from snake_case JSON with a string id; Query and Mutation use it for
        /// world details, starts, stops, joins, quits, likes and favourites, and the world page
        /// wrapper lists it.
        /// </summary>
        public class WorldActiveOpeningDto 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("actived")]
            public bool? actived { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("description")]
            public string description { get; set; } 
            /// <summary>
            /// favoriteUsers, likeUsers and usersOnline are int id lists; a missing key leaves each
            /// null and an empty JSON array gives an empty list.
            /// </summary>
            [Newtonsoft.Json.JsonPropertyAttribute("favorite_users")]
            public List<int> favoriteUsers { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("file_url")]
            public string fileUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public string id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("like_users")]
            public List<int> likeUsers { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("limit_user")]
            public int? limitUser { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("name")]
            public string name { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("owner_id")]
            public int? ownerId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("project_id")]
            public int? projectId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("status")]
            public string status { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("tags")]
            public List<string> tags { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("thumbnail_url")]
            public string thumbnailUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("users_online")]
            public List<int> usersOnline { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("world_template_id")]
            public string worldTemplateId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("world_type")]
            public string worldType { get; set; } 
        }

        /// <summary>
        /// Input with a required string id and a required int pid.
        /// </summary>
        public class WorldStartDto 
        {
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public string id { get; set; } 
            [System.ComponentModel.DataAnnotations.Required]
            [Newtonsoft.Json.JsonRequiredAttribute]
            public int pid { get; set; } 
            /// <summary>
            /// Example: id = "w1" with pid unset yields { id: "w1", pid: 0 }, because required
            /// fields are always copied and an unset int is 0.
            /// </summary>
            public object GetInputObject()
            {
                IDictionary<String, Object> res = new ExpandoObject();
                foreach (var prop in this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    object val = prop.GetValue(this);
                    object defVal = prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null;
                    if (prop.GetCustomAttributes(typeof(Newtonsoft.Json.JsonRequiredAttribute), false).Length > 0 || val != defVal)
                        res[prop.Name] = val;
                }
                return res;
            }
        }

        /// <summary>
        /// Template record returned by GetTemplateDetail; it shares its keys with
        /// WorldActiveOpeningDto but has no favorite, like, online, status or world_template_id
        /// fields.
        /// </summary>
        public class WorldTemplate 
        {
            [Newtonsoft.Json.JsonPropertyAttribute("actived")]
            public bool? actived { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("created_at")]
            public DateTime? createdAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("description")]
            public string description { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("file_url")]
            public string fileUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("id")]
            public string id { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("limit_user")]
            public int? limitUser { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("name")]
            public string name { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("owner_id")]
            public int? ownerId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("project_id")]
            public int? projectId { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("tags")]
            public List<string> tags { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("thumbnail_url")]
            public string thumbnailUrl { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("updated_at")]
            public DateTime? updatedAt { get; set; } 
            [Newtonsoft.Json.JsonPropertyAttribute("world_type")]
            public string worldType { get; set; } 
        }

        /// <summary>
        /// Sort direction; ASC is 0 and so is the value an unset NotificationSort.direction holds.
        /// </summary>
        public enum SortDirection
        {
    	    ASC,
    	    DESC,
        }

        /// <summary>
        /// Null placement for sorting; NotificationSort holds it as SortNulls?, so NULLS_FIRST, the
        /// 0 value, is copied only when set explicitly.
        /// </summary>
        public enum SortNulls
        {
    	    NULLS_FIRST,
    	    NULLS_LAST,
        }
    }
}
