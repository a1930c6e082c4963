/*
 * Newtonsoft contracts for profile, friend, invite and block payloads. ProfileDataBase holds basic
 * display fields that ProfileData inherits, and ProfileData adds counters, flags and the nested
 * RelationStatus and WorldPresence objects. The list classes wrap item lists together with the
 * shared Pagination type. Members mix public fields and properties, which Newtonsoft binds alike
 * through their JsonProperty names. Several keys recur across types with different C# types or
 * member names, so the attribute strings, not the member names, decide the mapping.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Elrenex.Shared.Datas;

namespace Elrenex._App.Shared.Datas.ProfileAPI
{
    [Serializable]
    public class ProfileListData
    {
        /// <summary>
        /// Paged list envelope: items plus the shared Pagination type from the
        /// Elrenex.Shared.Datas namespace.
        /// </summary>
        [JsonProperty("items")]
        public List<ProfileData> Items { get; set; }
        [JsonProperty("pagination")]
        public Elrenex.Shared.Datas.Pagination Pagination { get; set; }
    }

    /// <summary>
    /// A ProfileData instance reads and writes these keys alongside its own, since they are
    /// inherited members.
    /// </summary>
    [Serializable]
    public class ProfileDataBase
    {
        /// <summary>
        /// Public field, unlike its sibling properties; Newtonsoft binds it through the attribute
        /// all the same.
        /// </summary>
        [JsonProperty("nick_name")]
        public string NickName;
            
        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("nation")]
        public string Nation { get; set; }

        [JsonProperty("bio")]
        public string Bio { get; set; }
        
        [JsonProperty("display_mode")]
        public string DisplayMode { get; set; }

        /// <summary>
        /// String here, while PlayerProfileData.avatar_id is a long.
        /// </summary>
        [JsonProperty("avatar_id")]
        public string AvatarId { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        /// <summary>
        /// Kept as a string, not DateTime, so no date parsing or format check happens on read.
        /// </summary>
        [JsonProperty("birthday")]
        public string Birthday { get; set; }
    }

    [Serializable]
    public class ProfileData : ProfileDataBase
    {
        [JsonProperty("user_id")]
        public string UserId;

        /// <summary>
        /// The initializer runs for every new instance, so a payload that omits user_home_id keeps
        /// this fixed id; under default settings an explicit null in the JSON overwrites it.
        /// </summary>
        [JsonProperty("user_home_id")]
        public string UserHomeId { get; set; } = "2063826736147075072";

        [JsonProperty("likes")]
        public int Likes;

        [JsonProperty("groups")]
        public int Groups;

        [JsonProperty("region")]
        public string Region;

        /// <summary>
        /// Typed as object, so Newtonsoft stores whatever token arrives: a JArray for a JSON array,
        /// a JObject for an object, or a primitive value. Callers must check the runtime type
        /// before use, and Favorites and AvatarFavorites below behave the same way.
        /// </summary>
        [JsonProperty("interests")]
        public object Interests;

        [JsonProperty("online")]
        public bool Online;

        [JsonProperty("vr_world_id")]
        public string VrWorldId;

        [JsonProperty("favorites")]
        public object Favorites;

        [JsonProperty("avatar_favorites")]
        public object AvatarFavorites;

        [JsonProperty("version")]
        public int Version;

        [JsonProperty("created_at")]
        public DateTime CreatedAt;

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt;

        /// <summary>
        /// Also present as RelationStatus.IsBlocked and RelationStatus.IsFriend; the copies are
        /// bound independently from separate keys, and nothing here keeps them in agreement.
        /// </summary>
        [JsonProperty("is_blocked")]
        public bool IsBlocked;

        [JsonProperty("is_friend")]
        public bool IsFriend;
        
        [JsonProperty("friend_count")]
        public int FriendCount { get; set; }

        [JsonProperty("follower_count")]
        public int FollowerCount { get; set; }

        [JsonProperty("following_count")]
        public int FollowingCount { get; set; }
        
        [JsonProperty("interaction_score")]
        public int InteractionScore { get; set; }
        
        [JsonProperty("relation")]
        public string Relation { get; set; }
        
        /// <summary>
        /// Same key name as RelationStatus.RequestStatus, but bound separately from the top-level
        /// object.
        /// </summary>
        [JsonProperty("request_status")]
        public string RequestStatus { get; set; }

        [JsonProperty("is_verified")]
        public bool IsVerified { get; set; }

        /// <summary>
        /// Null when the payload has no relation_status object, so read its flags only after a null
        /// check.
        /// </summary>
        [JsonProperty("relation_status")]
        public RelationStatus RelationStatus { get; set; }

        /// <summary>
        /// Null when world_presence is absent; its counters are ints with no unit stated here.
        /// </summary>
        [JsonProperty("world_presence")]
        public WorldPresence WorldPresence { get; set; }
    }
    
    [Serializable]
    public class RelationStatus
    {
        [JsonProperty("is_friend")]
        public bool IsFriend { get; set; }

        [JsonProperty("is_following")]
        public bool IsFollowing { get; set; }

        [JsonProperty("is_followed_by")]
        public bool IsFollowedBy { get; set; }

        [JsonProperty("is_blocked")]
        public bool IsBlocked { get; set; }

        [JsonProperty("is_blocked_by")]
        public bool IsBlockedBy { get; set; }

        [JsonProperty("request_status")]
        public string RequestStatus { get; set; }
        
        [JsonProperty("friend_request_state")]
        public string FriendRequestState { get; set; }
    }
    
    [Serializable]
    public class WorldPresence
    {
        [JsonProperty("world_id")]
        public string WorldId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("is_liked")]
        public bool IsLiked { get; set; }

        [JsonProperty("total_likes")]
        public int TotalLikes { get; set; }

        [JsonProperty("total_joined")]
        public int TotalJoined { get; set; }

        [JsonProperty("total_playtime")]
        public int TotalPlaytime { get; set; }

        [JsonProperty("total_invited")]
        public int TotalInvited { get; set; }

        /// <summary>
        /// Reads DateTime.MinValue when joined_at is missing.
        /// </summary>
        [JsonProperty("joined_at")]
        public DateTime JoinedAt { get; set; }
    }

    #region Friend
    [Serializable]
    public class FriendData
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// No JsonProperty: Newtonsoft falls back to the member name and, finding no exact key,
        /// matches case-insensitively, so a status key fills it.
        /// </summary>
        public string Status { get; set; }

        [JsonProperty("online")]
        public bool Online { get; set; }

        [JsonProperty("vr_world_id")]
        public string VrWorldId { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        /// <summary>
        /// Declared as string here, while ProfileData declares the same interaction_score key as
        /// int.
        /// </summary>
        [JsonProperty("interaction_score")]
        public string InteractionScore { get; set; }

        [JsonProperty("nick_name")]
        public string NickName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }
    
    /// <summary>
    /// Invite row with sender and receiver ids plus nick_name and thumbnail for display; the
    /// invitation_id key binds to InviteId.
    /// </summary>
    [Serializable]
    public class InviteData
    {
        [JsonProperty("invitation_id")]
        public string InviteId { get; set; }

        [JsonProperty("sender_id")]
        public string SenderId { get; set; }

        [JsonProperty("receiver_id")]
        public string ReceiverId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("nick_name")]
        public string NickName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }

    [Serializable]
    public class BlockData
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("nick_name")]
        public string NickName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }
    
    [Serializable]
    public class FriendListData
    {
        [JsonProperty("items")]
        public List<FriendData> Items { get; set; }

        [JsonProperty("pagination")]
        public Elrenex.Shared.Datas.Pagination Pagination { get; set; }
    }
    [Serializable]
    public class InviteListData
    {
        [JsonProperty("items")]
        public List<InviteData> Items { get; set; }

        /// <summary>
        /// Pagination resolves through the imported Elrenex.Shared.Datas namespace, the same type
        /// named in full above.
        /// </summary>
        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }
    }
    [Serializable]
    public class BlockListData
    {
        [JsonProperty("items")]
        public List<BlockData> Items { get; set; }

        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }
    }
    #endregion
    
    /// <summary>
    /// One row type combining keys that FriendData, InviteData and ProfileData also use.
    /// </summary>
    [Serializable]
    public class UserShortData
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("invitation_id")]
        public string InvitationId { get; set; }

        /// <summary>
        /// Bound to the online key, not status; the status key goes to FriendStatus below, so these
        /// C# names do not follow the JSON names.
        /// </summary>
        [JsonProperty("online")]
        public string Status { get; set; }

        [JsonProperty("vr_world_id")]
        public string VrWorldId { get; set; }

        [JsonProperty("status")]
        public string FriendStatus { get; set; }

        [JsonProperty("nick_name")]
        public string NickName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("is_blocked")]
        public bool IsBlocked { get; set; }
        
        [JsonProperty("is_friend")]
        public bool IsFriend { get; set; }
    }
    
    /// <summary>
    /// Same envelope shape as FriendListData and BlockListData, holding UserShortData rows.
    /// </summary>
    [Serializable]
    public class UserShortListData
    {
        [JsonProperty("items")]
        public List<UserShortData> Items { get; set; }

        [JsonProperty("pagination")]
        public Elrenex.Shared.Datas.Pagination Pagination { get; set; }
    }
}
