/*
 * Answers a world invitation by its id with a one-field GraphQL mutation. The result is read as a
 * map from field name to string, and neither call goes through the session cache.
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
    /// The profile service's world invitations: accept or reject one by its id.
    /// </summary>
    public class ProfileServiceClient : SessionCachedServiceClient
    {
        private const string AcceptDocument =
            "mutation AcceptInvitationWorld($invitationId: String!) { acceptInvitationWorld(invitationId: $invitationId) }";
        private const string RejectDocument =
            "mutation RejectInvitationWorld($invitationId: String!) { rejectInvitationWorld(invitationId: $invitationId) }";

        public ProfileServiceClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }

        public async Task AcceptInvitationWorldAsync(string invitationId)
        {
            var request = new GraphQLRequest { Query = AcceptDocument, OperationName = "AcceptInvitationWorld", Variables = new { invitationId } };
            // The answer is awaited but never read, so accepting gives the caller nothing back
            // beyond completion.
            await SendMutationAsync<Dictionary<string, string>>(request);
        }

        /// <summary>
        /// The invitation's new status, or empty when the server did not reject it.
        /// </summary>
        public async Task<string> RejectInvitationWorldAsync(string invitationId)
        {
            var request = new GraphQLRequest { Query = RejectDocument, OperationName = "RejectInvitationWorld", Variables = new { invitationId } };
            var response = await SendMutationAsync<Dictionary<string, string>>(request);
            // The status sits under the rejectInvitationWorld key. Missing data, a missing key or
            // a null value all come back as an empty string.
            return response.Data != null && response.Data.TryGetValue("rejectInvitationWorld", out var status) ? status ?? string.Empty : string.Empty;
        }
    }
}
