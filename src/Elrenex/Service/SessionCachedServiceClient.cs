using System;
using System.Collections.Generic;
using System.Threading;
using Elrenex._App.Core.ElrenexServiceSdk.ServiceInfrastructure.Caching;
using Elrenex.Core.Networking.GraphQL;

namespace Elrenex.Service
{
    /// <summary>
    /// A GraphQL service client whose reads go through an in-memory stale-while-revalidate cache
    /// scoped to the user session, as the avatar client's do.
    /// </summary>
    public abstract class SessionCachedServiceClient : CommonGraphQLApiClient, ITokenApiClient
    {
        protected readonly DoubleLayerSwrCache Cache;
        private CancellationTokenSource _cacheSessionCts = new CancellationTokenSource();

        protected SessionCachedServiceClient(Uri endPoint, List<IRequestInterceptor> interceptors)
            : base(endPoint, interceptors)
        {
            Cache = new DoubleLayerSwrCache(
                maxItems: 200,
                defaultTtl: TimeSpan.FromSeconds(30),
                l2: null,
                enableStaleWhileRevalidate: true,
                sessionCancellationTokenProvider: () => _cacheSessionCts.Token);
            CacheSessionBroadcaster.OnUserSessionChanged += userId =>
            {
                if (!string.IsNullOrEmpty(userId))
                    Cache.SetUserSession(userId);
            };
        }

        /// <summary>
        /// Forgets what the last session read and cancels its background refreshes.
        /// </summary>
        public void ClearSessionCache()
        {
            Cache.Clear();
            var old = Interlocked.Exchange(ref _cacheSessionCts, new CancellationTokenSource());
            old.Cancel();
            old.Dispose();
        }
    }
}
