/*
 * Plain Newtonsoft.Json contracts for follow, like and invitation payloads, with no behaviour of
 * their own. Each JsonProperty attribute ties a snake_case JSON key to a PascalCase member, so
 * renaming a C# member is harmless but changing an attribute string changes the wire format.
 * Single records such as Follow, LikeResponse, AvatarLikeStatus and WorldInvitationResponse sit
 * beside paged envelopes whose Items lists hold richer per-user rows. Timestamps are DateTime, so
 * the JSON date strings are parsed on read, and a malformed one makes deserialization throw. The
 * two invite body types carry no attributes, so their keys come from the serializer's naming
 * rules.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Elrenex.Shared.Datas
{
    /// <summary>
    /// Record with its own id plus user_id and target_id; FollowItem below repeats the same keys
    /// without id and adds display fields.
    /// </summary>
    [Serializable]
    public class Follow
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("target_id")]
        public string TargetId { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        /// <summary>
        /// A missing created_at leaves default(DateTime), that is DateTime.MinValue, because
        /// Newtonsoft leaves a value-type member untouched when its key is absent.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
    
    /// <summary>
    /// Binds only a message string; no other field of the response body is read.
    /// </summary>
    [Serializable]
    public class UnfollowResponse
    {
        [JsonProperty("message")]
        public string Message { get; set; }
    }
    
    /// <summary>
    /// Counts are int, so a missing key reads as 0 and cannot be told apart from a real zero.
    /// </summary>
    [Serializable]
    public class FollowStats
    {
        [JsonProperty("followers")]
        public int Followers { get; set; }

        [JsonProperty("following")]
        public int Following { get; set; }
    }
    
    /// <summary>
    /// Row type used by both PagedFollowings and PagedFollowers; it adds nick_name and thumbnail to
    /// the follow keys.
    /// </summary>
    [Serializable]
    public class FollowItem
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("target_id")]
        public string TargetId { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("nick_name")]
        public string NickName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }

    [Serializable]
    public class PagedFollowings
    {
        /// <summary>
        /// No initializer, so Items stays null when the payload omits items, unlike PagedFollowers;
        /// callers must null-check here.
        /// </summary>
        [JsonProperty("items")]
        public List<FollowItem> Items { get; set; }

        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }
    }

    [Serializable]
    public class PagedFollowers
    {
        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        /// <summary>
        /// Public field with an initializer rather than a property; Newtonsoft binds fields too
        /// and, with default object creation handling, adds parsed rows into this existing list, so
        /// Items is null only if the JSON sends items as null.
        /// </summary>
        [JsonProperty("items")]
        public List<FollowItem> Items = new List<FollowItem>();
    }
    
    /// <summary>
    /// A single like: which user liked which entity_type and entity_id, and when.
    /// </summary>
    public class LikeResponse 
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("entity_type")]
        public string EntityType { get; set; }

        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("liked_at")]
        public DateTime LikedAt { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }
    }
    
    /// <summary>
    /// Same keys as LikeResponse plus nick_name and thumbnail, for rows that list who liked an
    /// entity.
    /// </summary>
    public class LikedRecordEntity 
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }
        
        [JsonProperty("entity_type")]
        public string EntityType { get; set; }

        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("liked_at")]
        public DateTime LikedAt { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("nick_name")]
        public string NickName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }

    /// <summary>
    /// Paged with has_more and total instead of the Pagination object the follow envelopes use;
    /// Items starts as an empty list, so it is non-null unless the JSON sends items as null.
    /// </summary>
    public class PagedEntityLikes
    {
        [JsonProperty("items")]
        public List<LikedRecordEntity> Items { get; set; } = new List<LikedRecordEntity>();
        
        [JsonProperty("has_more")]
        public bool HasMore { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }
    }

    /// <summary>
    /// One like flag plus four separate int counters; each missing key reads as 0.
    /// </summary>
    public class AvatarLikeStatus
    {
        [JsonProperty("avatar_id")]
        public string AvatarId { get; set; }

        [JsonProperty("is_liked")]
        public bool IsLiked { get; set; }
        
        [JsonProperty("total_likes")]
        public int TotalLikes { get; set; }

        [JsonProperty("unique_users_count")]
        public int UniqueUsersCount { get; set; }
        
        [JsonProperty("current_users_count")]
        public int CurrentUsersCount { get; set; }
        
        [JsonProperty("total_equips_count")]
        public int TotalEquipsCount { get; set; }
    }
    
    /// <summary>
    /// Type and Status are free strings and Priority a plain int, with no enum or range check, so
    /// any server value passes through unchanged.
    /// </summary>
    public class WorldInvitationResponse 
    {
        [JsonProperty("invitation_id")]
        public string InvitationId { get; set; }

        [JsonProperty("service_id")]
        public string ServiceId { get; set; }

        [JsonProperty("sender_id")]
        public string SenderId { get; set; }

        [JsonProperty("receiver_id")]
        public string ReceiverId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("expires_at")]
        public DateTime ExpiresAt { get; set; }
    }
    
    /// <summary>
    /// No JsonProperty attributes, so the serializer settings decide the keys; with default
    /// Newtonsoft settings they are UserId, WorldId and WorldName as spelled, not the snake_case
    /// used by the response types.
    /// </summary>
    public class WorldInviteBody     
    {
        public string UserId { get; set; }
        public string WorldId { get; set; }        
        /// <summary>
        /// Use to show UI in Receiver
        /// </summary>
        public string WorldName { get; set; }        
    }
    
    /// <summary>
    /// Also unattributed: under default settings the keys are ShareAvatarId and ToUserId exactly as
    /// written.
    /// </summary>
    public class AvatarInviteBody     
    {
        public string ShareAvatarId { get; set; }
        public string ToUserId { get; set; }        
    }
}
