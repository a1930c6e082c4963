/*
 * Calls the public identity endpoint for two mutations: creating a user and requesting a password
 * reset. CreateUser returns the created user or null and lets any exception reach the caller.
 * ForgotPassword turns every outcome into a ForgotPasswordResult, thrown exceptions included. Both
 * send their mutation document through SendQueryAsync and read the response as a Types.Mutation.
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
    public class IdPublicApiClient : CommonGraphQLApiClient, ITokenApiClient
    {
        #region Constructor
        
        public IdPublicApiClient(Uri endPoint, List<IRequestInterceptor> interceptors = null) : base(endPoint, interceptors)
        {
        }
        
        #endregion
        
        #region GraphQL

        public async Task<Types.UserType> CreateUser(Types.CreateUser createUser)
        {
            // The CreateUser object is passed as it is under the $input variable, so
            // GetInputObject is not involved in building these variables.
            var request = CreateUserGQL.Request(new { input = createUser });

            var res = await SendQueryAsync<Types.Mutation>(request);

            Debug.Log($"[CreateUser Resp] " + res.Data?.createUser?.ToString());
            // Null when the response has no data or no createUser field. CreateUserDocument
            // selects only id and email, so the other UserType fields keep their defaults.
            return res.Data?.createUser;
        }

        public async Task<ForgotPasswordResult> ForgotPassword(Types.ForgotPasswordInput forgotPasswordInput)
        {
            var request = ForgotPasswordGQL.Request(new { input = forgotPasswordInput });

            try
            {
                var response = await SendQueryAsync<Types.Mutation>(request);
                
                // A non-null forgotPassword string counts as success and becomes Message, even if
                // errors came back with it.
                if (response.Data?.forgotPassword != null)
                {
                    return new ForgotPasswordResult()
                    {
                        Success = true,
                        Message = response.Data.forgotPassword
                    };
                }
                
                if (response.Errors != null && response.Errors.Any())
                {
                    return new ForgotPasswordResult()
                    {
                        Success = false,
                        ErrorMessage = response.Errors.First().Message
                    };
                }
                
                return new ForgotPasswordResult()
                {
                    Success = false,
                    ErrorMessage = "Unexpected response from server",
                };
            }catch (Exception e)
            {
                // Any exception type ends here, so a failure while sending or reading the response
                // returns Success = false with the exception's message after "Error: ".
                return new ForgotPasswordResult()
                {
                    Success = false,
                    ErrorMessage = "Error: " + e.Message
                };
            }
        }
        #endregion
     
        #region Struct

        /// <summary>
        /// When Success is true, Message holds the server's forgotPassword string and ErrorMessage
        /// is null; otherwise ErrorMessage explains the failure and Message stays null.
        /// </summary>
        public class ForgotPasswordResult
        {
            public string Message { get; set; }
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
        }
        #endregion
    }
}
