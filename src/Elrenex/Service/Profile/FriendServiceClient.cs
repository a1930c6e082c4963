/*
 * Sends the answer to a friend request as a GraphQL mutation. Accept and Reject differ only in
 * operation and field name, and both go through Answer, which builds the mutation text from the
 * shared parameter list and selection. Answer reads the result under the field's name, raises
 * OnFriendRequestActionCompleted when the server names a notification, and then returns the
 * status. Mutations go straight to the service, not through the session cache.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elrenex.Core.Networking.GraphQL;
using GraphQL;
using Newtonsoft.Json;

namespace Elrenex.Service.Profile
{
    /// <summary>
    /// The friend service's answers to friend requests.
    /// </summary>
    public class FriendServiceClient : SessionCachedServiceClient
    {
        private const string Selection = "(receiverId: $receiverId, senderId: $senderId, invitationId: $invitationId) { status notification_id }";
        private const string Parameters = "($receiverId: String!, $senderId: String!, $invitationId: String!)";

        /// <summary>
        /// Raised with the request's notification id once the server has taken an answer.
        /// </summary>
        public Action<string> OnFriendRequestActionCompleted;

        public FriendServiceClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        private class FriendRequestResult
        {
            [JsonProperty("status")] public string Status { get; set; }
            [JsonProperty("notification_id")] public string NotificationId { get; set; }
        }

        /// <summary>
        /// The request's status after the answer, or empty when the server gave none.
        /// </summary>
        public Task<string> AcceptFriendRequest(string receiverId, string senderId, string invitationId)
        {
            return Answer("AcceptFriendRequest", "acceptFriendRequest", receiverId, senderId, invitationId);
        }

        public Task<string> RejectFriendRequest(string receiverId, string senderId, string invitationId)
        {
            return Answer("RejectFriendRequest", "rejectFriendRequest", receiverId, senderId, invitationId);
        }

        private async Task<string> Answer(string operation, string field, string receiverId, string senderId, string invitationId)
        {
            // For AcceptFriendRequest the text comes out as mutation
            // AcceptFriendRequest($receiverId: String!, $senderId: String!, $invitationId:
            // String!) { acceptFriendRequest(receiverId: $receiverId, ...) { status
            // notification_id } }; the doubled braces in the template are literal braces.
            var request = new GraphQLRequest
            {
                Query = $"mutation {operation}{Parameters} {{ {field}{Selection} }}",
                OperationName = operation,
                Variables = new { receiverId, senderId, invitationId },
            };
            var response = await SendMutationAsync<Dictionary<string, FriendRequestResult>>(request);
            // The data is keyed by the mutation's field name. Missing data, a missing key or a
            // null result all give an empty status and raise no event.
            if (response.Data == null || !response.Data.TryGetValue(field, out var result) || result == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(result.NotificationId))
                OnFriendRequestActionCompleted?.Invoke(result.NotificationId);
            return result.Status ?? string.Empty;
        }
    }
}
