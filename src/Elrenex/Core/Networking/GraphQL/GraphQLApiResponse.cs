using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GraphQL;
using Newtonsoft.Json;

namespace Elrenex.Core.Networking.GraphQL
{
    using Task = System.Threading.Tasks.Task; // 012's Elrenex.Core.Task namespace would take the name
    /// <summary>
    /// One GraphQL reply: the typed data and the errors that came with it.
    /// </summary>
    public class GraphQLApiResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("errors")]
        public GraphQLError[] Errors { get; set; }
    }

    /// <summary>
    /// A reply that carried errors and no data, or a failed HTTP reply with no GraphQL body (then
    /// Errors is empty).
    /// </summary>
    public class GraphQLException : Exception
    {
        public GraphQLError[] Errors { get; }

        public GraphQLException(GraphQLError[] errors, string message = null)
            : base(message ?? string.Join("; ", errors.Select(e => e.Message)))
        {
            Errors = errors;
        }
    }

    /// <summary>
    /// Adds what a request needs besides its body (e.g. token headers) before it is sent.
    /// </summary>
    public interface IRequestInterceptor
    {
        Task InterceptAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Marks a client of a service that issues tokens.
    /// </summary>
    public interface ITokenApiClient
    {
    }

    public class TokenResponse
    {
    }
}

namespace Elrenex.Core.Networking.GraphQL.DefaultProxy
{
}
