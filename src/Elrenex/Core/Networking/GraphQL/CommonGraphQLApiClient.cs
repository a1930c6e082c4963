using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GraphQL;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Elrenex.Core.Networking.GraphQL
{
    /// <summary>
    /// Base of the GraphQL service clients: POSTs {query, operationName, variables} to one endpoint,
    /// lets each interceptor add its headers, and reads {data, errors} into a typed response.
    /// </summary>
    public class CommonGraphQLApiClient
    {
        private static readonly HttpClient Http = new HttpClient();

        // Variable names go out as written; enums go out by name, as GraphQL expects.
        private static readonly JsonSerializerSettings RequestSettings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() }
        };

        private readonly Uri _endPoint;
        private readonly List<IRequestInterceptor> _interceptors;

        public CommonGraphQLApiClient(Uri endPoint, List<IRequestInterceptor> interceptors = null)
        {
            _endPoint = endPoint;
            _interceptors = interceptors;
        }

        protected Task<GraphQLApiResponse<T>> SendQueryAsync<T>(GraphQLRequest request, CancellationToken cancellationToken = default)
        {
            return SendAsync<T>(request, cancellationToken);
        }

        protected Task<GraphQLApiResponse<T>> SendMutationAsync<T>(GraphQLRequest request, CancellationToken cancellationToken = default)
        {
            return SendAsync<T>(request, cancellationToken);
        }

        /// <summary>
        /// Errors with no data throw GraphQLException; data is returned even when errors come with
        /// it. A non-2xx reply without a GraphQL body throws a GraphQLException with no errors.
        /// </summary>
        private async Task<GraphQLApiResponse<T>> SendAsync<T>(GraphQLRequest request, CancellationToken cancellationToken)
        {
            var body = JsonConvert.SerializeObject(request, RequestSettings);
            using (var message = new HttpRequestMessage(HttpMethod.Post, _endPoint))
            {
                message.Content = new StringContent(body, Encoding.UTF8, "application/json");
                if (_interceptors != null)
                {
                    foreach (var interceptor in _interceptors)
                        await interceptor.InterceptAsync(message, cancellationToken);
                }

                using (var reply = await Http.SendAsync(message, cancellationToken))
                {
                    var text = await reply.Content.ReadAsStringAsync(cancellationToken);
                    GraphQLApiResponse<T> response = null;
                    try
                    {
                        response = JsonConvert.DeserializeObject<GraphQLApiResponse<T>>(text);
                    }
                    catch (JsonException) when (!reply.IsSuccessStatusCode)
                    {
                    }

                    bool hasErrors = response?.Errors != null && response.Errors.Length > 0;
                    if (!reply.IsSuccessStatusCode && (response == null || (response.Data == null && !hasErrors)))
                        throw new GraphQLException(new GraphQLError[0], $"HTTP {(int)reply.StatusCode} {reply.ReasonPhrase} from {_endPoint}");
                    if (response != null && response.Data == null && hasErrors)
                        throw new GraphQLException(response.Errors);
                    return response ?? new GraphQLApiResponse<T>();
                }
            }
        }
    }
}
