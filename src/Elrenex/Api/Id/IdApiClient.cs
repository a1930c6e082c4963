/*
 * Links a guest account to a new email-and-password account by sending the LinkUser mutation.
 * Every outcome the method handles is folded into a LinkAccountResult instead of being thrown. The
 * four arguments become the mutation's variables and the response is read as a Types.Mutation. The
 * result carries either the linked user in Data or an ErrorMessage, plus a server error code when
 * the failure arrives as a GraphQLException.
 */
using GraphQL;
using Elrenex.Core.Networking.GraphQL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Elrenex.Api.Id
{
    /// <summary>
    /// The client sets either Data or ErrorMessage, never both; Code is filled only in the
    /// GraphQLException branch and may be an empty string there.
    /// </summary>
    [Serializable]
    public class LinkAccountResult
    {
        public string ErrorMessage;
        public string Code;
        public Types.UserType Data;
    }
    
    public class IdApiClient : CommonGraphQLApiClient, ITokenApiClient
    {
        #region Constructor
        
        public IdApiClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }
        
        #endregion
        
        #region GraphQL QUery

        public async Task<LinkAccountResult> LinkGuestAccountToNewAccount(string newEmail,
            string newPassword, string newFirstName, string newLastName)
        {
            // The anonymous object's member names must match the $email, $password, $firstName and
            // $lastName variables declared in LinkUserDocument, or the server sees them as
            // missing.
            var request = LinkUserGQL.Request(new
            {
                email = newEmail,
                password = newPassword,
                firstName = newFirstName,
                lastName = newLastName,
            });
            
            try
            {
                var response = await SendMutationAsync<Types.Mutation>(request);

                // Data takes precedence: when linkUser is present, any errors returned alongside
                // it are ignored.
                if (response.Data?.linkUser != null)
                {
                    return new LinkAccountResult()
                    {
                        Data = response.Data.linkUser
                    };
                }
                
                if (response.Errors != null && response.Errors.Any())
                {
                    return new LinkAccountResult()
                    {
                        ErrorMessage = response.Errors.First().Message
                    };
                }
                
                return new LinkAccountResult()
                {
                    ErrorMessage = "Unexpected response from server",
                };
            }
            catch (GraphQLException e)
            {
                Debug.LogError($"[LinkGuestAccountToNewAccount] Link failed cause : \n{e}");

                // Only the first error is reported; if the exception carries none, control leaves
                // the catch and reaches the generic result at the end of the method.
                var error = e.Errors.FirstOrDefault();
                if (error != null)
                {
                    string errorCode = string.Empty;
                    // Code stays empty when the error has no extensions or no "code" entry;
                    // otherwise the entry's value is converted with ToString.
                    if (error.Extensions != null && error.Extensions.TryGetValue("code", out var codeValue))
                        errorCode = codeValue.ToString();

                    return new LinkAccountResult()
                    {
                        ErrorMessage = error.Message,
                        Code = errorCode
                    };
                }
            }
            
            return new LinkAccountResult()
            {
                ErrorMessage = "Unexpected response from server",
            };
        }
        #endregion
    }
}
