/*
 * Reads and changes avatar data over GraphQL. Every read goes through a DoubleLayerSwrCache whose
 * string keys are built from the method name plus its arguments, so repeated calls with the same
 * arguments share one entry. The selection methods update the in-memory current avatar first, fire
 * the selection events, drop the list and detail entries the change touches, and restore the
 * earlier avatar if the server rejects the call or it throws. Session state is shared in two ways:
 * through a replaceable cancellation source that ClearSessionCache swaps, and through the user id
 * the static CacheSessionBroadcaster pushes in. GetMyAvatarsGQL holds one query's text and wraps
 * it with variables into a request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GraphQL;
using Newtonsoft.Json;
using Elrenex.Core.Networking.GraphQL;
using System.Runtime.InteropServices;
using UnityEngine;
using Elrenex.Service.Types;
using Elrenex._App.Core.ElrenexServiceSdk.ServiceInfrastructure.Caching;

namespace Elrenex.Service.Avatar
{
    /// <summary>
    /// From the constructor onward it holds a subscription to the static CacheSessionBroadcaster,
    /// which keeps the instance reachable until Dispose removes it. It also keeps the last known
    /// current avatar in memory alongside the cached copies.
    /// </summary>
    public class AvatarServiceClient : CommonGraphQLApiClient, ITokenApiClient, IDisposable
    {
        /// <summary>
        /// Raised with the outcome of a selection: true when a selection is applied locally or
        /// confirmed by the server, and false on rejection or error. On success it can fire twice
        /// for one call.
        /// </summary>
        public Action<bool> OnActionSelectAvatar;
        public Action<bool> OnActionUnSelectAvatar;
        public Action<Types.AvatarVersionsResponse> OnActionSelectedAvatar;
        /// <summary>
        /// Receives _currentAvatar each time the selection methods change it, including the
        /// restored previous value, which may be null, after a rollback.
        /// </summary>
        public Action<Types.AvatarVersionsResponse> OnActionUsedAvatar;
        /// <summary>
        /// Last avatar known to be current. SetCurrentAvatar, GetCurrentAvatarAsync and its
        /// revalidation callback write it, and ClearSessionCache resets it to null.
        /// </summary>
        private Types.AvatarVersionsResponse _currentAvatar;
        private readonly PersistentL2Cache? _l2Cache;
        private readonly DoubleLayerSwrCache _cacheManager;

        /// <summary>
        /// Swapped to a new token on <see cref="ClearSessionCache" />,
        /// cancels in-flight cache-only background refreshes from the previous session.
        /// </summary>
        public CancellationToken CacheSessionCancellationToken => _cacheSessionCts.Token;

        /// <summary>
        /// Fires after <see cref="ClearSessionCache" /> so callers can drop stale in-memory state.
        /// </summary>
        public event Action? SessionCacheCleared;

        /// <summary>
        /// Not readonly because ClearSessionCache replaces it through Interlocked.Exchange and then
        /// disposes the old instance.
        /// </summary>
        private CancellationTokenSource _cacheSessionCts = new CancellationTokenSource();

        public AvatarServiceClient(Uri endPoint, List<IRequestInterceptor> interceptors = null)
            : base(endPoint, interceptors)
        {
            // On-disk layer stored under Unity's persistent data path in the "avatar" domain, so
            // entries outlive the process. It is shut down both on app quit and in Dispose.
            _l2Cache = new PersistentL2Cache(
                domainName: "avatar",
                baseDirectoryPath: Application.persistentDataPath);

            // The session token is supplied through a lambda rather than a captured token. Each
            // time the cache asks, it reads the property and gets the source installed by the
            // latest ClearSessionCache. Reads that pass no customTtl use the 30-second default,
            // while the detail, feature, search and current-by-user lookups pass their own.
            _cacheManager = new DoubleLayerSwrCache(
                maxItems: 200,
                defaultTtl: TimeSpan.FromSeconds(30),
                l2: _l2Cache,
                enableStaleWhileRevalidate: true,
                sessionCancellationTokenProvider: () => CacheSessionCancellationToken);

            // Shuts the disk layer down when the app quits even if Dispose is never called.
            Application.quitting += OnAppQuitting;
            // Static event: while subscribed, the broadcaster holds a reference to this instance
            // until Dispose unsubscribes.
            CacheSessionBroadcaster.OnUserSessionChanged += SetUserSession;
        }

        private void OnAppQuitting()
        {
            _l2Cache?.Shutdown();
        }

        public void Dispose()
        {
            // Both handlers are removed before the caches are disposed or shut down, so neither a
            // later session change nor a quit notification calls into them afterwards.
            CacheSessionBroadcaster.OnUserSessionChanged -= SetUserSession;
            Application.quitting -= OnAppQuitting;
            _cacheManager?.Dispose();
            _l2Cache?.Shutdown();
        }

        public Task<TokenResponse> RefreshTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

          /// <summary>
          /// Resets client-side avatar cache and cancels background SWR refreshes from the previous session.
          /// </summary>
          public void ClearSessionCache()
          {
              _cacheManager.Clear();
              // Forget the cached current avatar so the UI doesn't keep showing the previous user's avatar.
              _currentAvatar = null;
              // Cancel in-flight background refreshes from the previous session before signalling subscribers
              // so they observe a fresh, un-cancelled token.
              var old = Interlocked.Exchange(ref _cacheSessionCts, new CancellationTokenSource());
              old.Cancel();
              try
              {
                  // Subscribers run while the old source is cancelled but not yet disposed. The
                  // finally block still disposes it if a handler throws.
                  SessionCacheCleared?.Invoke();
              }
              finally
              {
                  old.Dispose();
              }
          }
        public void SetUserSession(string userId)
        {
            // A null or empty id is ignored, so the cache manager keeps whatever user session it
            // had last.
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            _cacheManager.SetUserSession(userId);
        }

        /// <summary>
        /// Produces the pager part of a cache key. A null pager becomes the fixed text "p=_|s=_",
        /// so all calls with a null pager share one entry; page 2 with size 20 gives "p=2|s=20".
        /// </summary>
        private static string PagerSegment(Types.Pager pager)
        {
            if (pager == null)
                return "p=_|s=_";
            var p = pager.page;
            var s = pager.size;
            // Invariant formatting keeps keys identical across device cultures, so a number cannot
            // pick up a culture-specific separator and miss an existing entry.
            return FormattableString.Invariant($"p={p}|s={s}");
        }

        /// <summary>
        /// Key for reads without arguments: just the method name, such as "GetCurrentAvatarAsync".
        /// </summary>
        private static string CacheKeyMethodOnly(string methodName) => methodName;
        /// <summary>
        /// Internal so other code can build matching keys. For example ("GetPopularAvatarsAsync",
        /// page 1, size 10) gives "GetPopularAvatarsAsync|p=1|s=10". Because every key begins with
        /// the method name, InvalidatePrefix on that name reaches every page of a list.
        /// </summary>
        internal static string CacheKeyPager(string methodName, Types.Pager pager) =>
            $"{methodName}|{PagerSegment(pager)}";

        /// <summary>
        /// Puts the user id between the name and the pager, as in
        /// "GetAvatarsByOwnerAsync|u=u1|p=1|s=10". A null userId interpolates as empty text, giving
        /// "u=".
        /// </summary>
        private static string CacheKeyUserIdPager(string methodName, string userId, Types.Pager pager) =>
            $"{methodName}|u={userId}|{PagerSegment(pager)}";

        /// <summary>
        /// GetCurrentAvatarByUserAsync also calls this with a user id, so the "id=" segment holds
        /// whatever id the calling method keys on.
        /// </summary>
        private static string CacheKeyAvatarId(string methodName, string avatarId) =>
            $"{methodName}|id={avatarId}";

        /// <summary>
        /// The keyword is used as given, so "Bob" and "bob" get separate entries, and a null
        /// keyword yields the same key as an empty one.
        /// </summary>
        private static string CacheKeySearch(string keyword, Types.Pager pager) =>
            $"SearchAvatarAsync|kw={keyword}|{PagerSegment(pager)}";

        /// <summary>
        /// Builds keys like "GetFeatureAvatars|p=1|s=10". Invariant formatting matters because the
        /// float arguments could otherwise render as "1,5" instead of "1.5" in some cultures.
        /// </summary>
        private static string CacheKeyFeature(float pageNum, float sizeItem) =>
            FormattableString.Invariant($"{"GetFeatureAvatars"}|p={pageNum}|s={sizeItem}");

        /// <summary>
        /// Shared by the detail read, the cache peek, both selection methods and both invalidation
        /// methods, so all of them address one entry, for example "GetAvatarDetailAsync|id=a1" for
        /// id "a1".
        /// </summary>
        internal static string BuildAvatarDetailCacheKey(string avatarId) =>
            CacheKeyAvatarId("GetAvatarDetailAsync", avatarId);

        /// <summary>
        /// Cache-only peek for avatar detail (no network).
        /// </summary>
        public bool TryGetCachedAvatarDetail(string avatarId, out Types.AvatarVersionsResponse value)
        {
            value = null;
            // Empty ids are rejected before the cache is touched, leaving value null.
            if (string.IsNullOrEmpty(avatarId))
                return false;

            var key = BuildAvatarDetailCacheKey(avatarId);
            return _cacheManager.TryGet(key, out value);
        }

        /// <summary>
        /// methodName must be the exact string a list method uses for its key, such as
        /// "GetNewestAvatarsAsync". User-scoped lists add a "u=" segment and cannot be reached
        /// through this peek, and nothing is fetched on a miss.
        /// </summary>
        public bool TryGetCachedAvatarList(string methodName, Types.Pager pager, out Types.AvatarsPagination value)
        {
            value = null;
            var key = CacheKeyPager(methodName, pager);
            return _cacheManager.TryGet(key, out value);
        }

        /// <summary>
        /// Every pager list read follows this shape: build the key, then let GetWithSwrAsync choose
        /// between cached data and the fetch delegate. forceRefresh and onRevalidated pass through
        /// unchanged.
        /// </summary>
        public Task<Types.AvatarsPagination> GetMyAvatarsAsync(
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            // For page 1 and size 20 the key is "GetMyAvatarsAsync|p=1|s=20"; the bare method name
            // is the prefix that InvalidateAfterSelectMutation clears.
            var cacheKey = CacheKeyPager("GetMyAvatarsAsync", pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    // The anonymous object's property name has to match the $pagination variable
                    // declared in the query document.
                    var request = GetMyAvatarsGQL.Request(new { pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);

                    return result.Data.getMyAvatars;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        public Task<Types.AvatarsPagination> GetListAvatarsOfOtherUserByID(
            string userID,
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            // Sends the same owner query as GetAvatarsByOwnerAsync but under a differently named
            // key, so the two methods keep separate entries for the same user and page.
            var cacheKey = CacheKeyUserIdPager("GetListAvatarsOfOtherUserByID", userID, pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetAvatarsByOwnerGQL.Request(new { userId = userID, pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getAvatarsByOwner;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        public Task<Types.AvatarsPagination> GetPopularAvatarsAsync(
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            var cacheKey = CacheKeyPager("GetPopularAvatarsAsync", pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetPopularsGQL.Request(new { pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getPopulars;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        public Task<Types.AvatarsPagination> GetNewestAvatarsAsync(
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            var cacheKey = CacheKeyPager("GetNewestAvatarsAsync", pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetNewestAvatarsGQL.Request(new { pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getNewestAvatars;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        public Task<Types.AvatarsPagination> GetGetTrendingsAsync(
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            // This key prefix is the method's name, and InvalidateAvatarCache repeats it verbatim
            // to clear these pages.
            var cacheKey = CacheKeyPager("GetGetTrendingsAsync", pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetTrendingsGQL.Request(new { pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getTrendings;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        public Task<Types.AvatarsPagination> GetRecentSelectedAvatarsAsync(
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            // After any selection change, InvalidateAfterSelectMutation drops every page stored
            // under this name.
            var cacheKey = CacheKeyPager("GetRecentSelectedAvatarsAsync", pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetRecentSelectedAvatarsGQL.Request(new { pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);

                    return result.Data.getRecentSelectedAvatars;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        /// <summary>
        /// Returns only the in-memory value. It is null until a fetch, SetCurrentAvatar or a
        /// selection sets it, and null again after ClearSessionCache.
        /// </summary>
        public Types.AvatarVersionsResponse GetCurrentAvatar() => _currentAvatar;

        /// <summary>
        /// Seed <see cref="_currentAvatar"/> from an external source (e.g. account profile)
        /// out-of-band. Drops the SWR entry under GetCurrentAvatarAsync so callers can't
        /// observe a stale value after the assignment.
        /// </summary>
        public void SetCurrentAvatar(Types.AvatarVersionsResponse avatar)
        {
            _currentAvatar = avatar;
            _cacheManager.Invalidate(CacheKeyMethodOnly("GetCurrentAvatarAsync"));
        }

        public async Task<Types.AvatarVersionsResponse> GetCurrentAvatarAsync(
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarVersionsResponse> onRevalidated = null)
        {
            const string MethodName = "GetCurrentAvatarAsync";
            var cacheKey = CacheKeyMethodOnly(MethodName);
            // The revalidation callback updates _currentAvatar before forwarding the value. A
            // background refresh that lands after this call returns therefore still replaces the
            // value set below.
            var result = await _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetCurrentAvatarGQL.Request();
                    var response = await SendQueryAsync<Types.Query>(request, ct);
                    return response.Data.getCurrentAvatar;
                },
                forceRefresh,
                cancellationToken,
                fresh =>
                {
                    _currentAvatar = fresh;
                    onRevalidated?.Invoke(fresh);
                });
            // Stores the returned value whether it came from cache or network, so GetCurrentAvatar
            // reflects the latest read.
            _currentAvatar = result;
            return result;
        }

        /// <summary>Apply an avatar from an in-hand DTO (e.g. caller already fetched detail and wants the right version pills attached).</summary>
        public async Task<bool> SelectAvatarAsync(
            Types.AvatarVersionsResponse avatarVersions,
            CancellationToken cancellationToken = default)
        {
            // A null DTO is refused before any state changes or events fire.
            if (avatarVersions == null)
            {
                Debug.LogError("SelectAvatarAsync: avatarVersions is null!");
                return false;
            }

            // Saved for rollback; it may itself be null if no avatar was known yet.
            var previousAvatar = _currentAvatar;
            // Optimistic step: the DTO becomes current and the events fire before the mutation is
            // sent, so subscribers see the switch without waiting for the server.
            SetCurrentAvatar(avatarVersions);
            InvalidateAfterSelectMutation(avatarVersions.id);
            OnActionSelectAvatar?.Invoke(true);
            OnActionUsedAvatar?.Invoke(_currentAvatar);

            try
            {
                var request = SelectAvatarGQL.Request(new { selectAvatarId = avatarVersions.id });
                // Any exception from the request, including cancellation through
                // cancellationToken, lands in the catch block and triggers the rollback.
                var response = await SendQueryAsync<Types.Mutation>(request, cancellationToken);

                if (response.Data.selectAvatar)
                {
                    // On success, subscribers receive true a second time, after the one fired
                    // during the optimistic step.
                    OnActionSelectAvatar?.Invoke(true);
                    return true;
                }

                // On server rejection, the restore goes through SetCurrentAvatar, so the
                // GetCurrentAvatarAsync entry is dropped again. The lists and detail cleared by
                // the optimistic step are cleared once more.
                SetCurrentAvatar(previousAvatar);
                InvalidateAfterSelectMutation(avatarVersions.id);
                OnActionSelectAvatar?.Invoke(false);
                OnActionUsedAvatar?.Invoke(_currentAvatar);
                return false;
            }
            catch (Exception ex)
            {
                Debug.LogError(
                    $"SelectAvatarGQL failed for avatar ID: {avatarVersions.id}\n{ex}");
                SetCurrentAvatar(previousAvatar);
                InvalidateAfterSelectMutation(avatarVersions.id);
                OnActionSelectAvatar?.Invoke(false);
                OnActionUsedAvatar?.Invoke(_currentAvatar);
                return false;
            }
        }

            /// <summary>
            /// Applies an avatar by id locally, then fires <c>selectAvatar</c> on the server.
            ///
            /// Optimistic UI rules:
            ///   1/ If details are already cached, set that DTO as current and trigger
            ///      <c>OnActionUsedAvatar</c> / <c>OnActionSelectAvatar(true)</c> before the mutation.
            ///   2/ Otherwise, once the mutation succeeds, await <c>GetAvatarDetailAsync</c> once,
            ///      set it as current avatar, and trigger the same local UI events.
            ///   3/ If the mutation fails, roll back to the previous avatar when it was applied optimistically.
            /// </summary>
            public async Task<bool> SelectAvatarByIDAsync(
                string avatarID,
                CancellationToken cancellationToken = default)
            {
                // Captured before any change so every failure path can restore it.
                var previousAvatar = _currentAvatar;

                // A cache hit decides the whole flow. With detail in hand the avatar is applied
                // before the mutation; without it, nothing local changes until the server
                // confirms.
                var hasCachedDetail = _cacheManager.TryGet<Types.AvatarVersionsResponse>(BuildAvatarDetailCacheKey(avatarID), out var cachedDetail);
                if (hasCachedDetail)
                {
                    SetCurrentAvatar(cachedDetail);
                    // This also drops the detail entry that was just read, along with the
                    // recent-selected and my-avatars pages.
                    InvalidateAfterSelectMutation(avatarID);
                    OnActionSelectAvatar?.Invoke(true);
                    OnActionUsedAvatar?.Invoke(_currentAvatar);
                }

                try
                {
                    var request = SelectAvatarGQL.Request(new { selectAvatarId = avatarID });
                    var response = await SendQueryAsync<Types.Mutation>(request, cancellationToken);

                    if (response.Data.selectAvatar)
                    {
                        if (!hasCachedDetail)
                        {

                            // Cache-first read of the detail. An exception here is caught below,
                            // and the method returns false even though the server accepted the
                            // selection.
                            var detail = await GetAvatarDetailAsync(avatarID, cancellationToken, forceRefresh: false);
                            SetCurrentAvatar(detail);
                            InvalidateAfterSelectMutation(avatarID);
                            OnActionSelectAvatar?.Invoke(true);
                            OnActionUsedAvatar?.Invoke(_currentAvatar);
                        }
                        else
                        {
                            // The avatar was already applied before the mutation, so only the
                            // confirmation event is repeated.
                            OnActionSelectAvatar?.Invoke(true);
                        }

                        return true;
                    }

                    // Only the optimistic path changed local state, so only it needs a rollback;
                    // otherwise subscribers just receive false.
                    if (hasCachedDetail)
                    {
                        SetCurrentAvatar(previousAvatar);
                        InvalidateAfterSelectMutation(avatarID);
                        OnActionSelectAvatar?.Invoke(false);
                        OnActionUsedAvatar?.Invoke(_currentAvatar);
                    }
                    else
                    {
                        OnActionSelectAvatar?.Invoke(false);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Debug.LogError($"SelectAvatarGQL failed for avatar ID: {avatarID}\n{ex}");

                    if (hasCachedDetail)
                    {
                        SetCurrentAvatar(previousAvatar);
                        InvalidateAfterSelectMutation(avatarID);
                        OnActionSelectAvatar?.Invoke(false);
                        OnActionUsedAvatar?.Invoke(_currentAvatar);
                    }
                    else
                    {
                        OnActionSelectAvatar?.Invoke(false);
                    }
                    return false;
                }
            }

        /// <summary>
        /// Drops every page of the recent-selected and my-avatars lists plus the given avatar's
        /// detail entry; an empty id skips the detail step. The current-avatar entry is left to
        /// SetCurrentAvatar, which each caller invokes first.
        /// </summary>
        private void InvalidateAfterSelectMutation(string avatarId)
        {
            _cacheManager.InvalidatePrefix("GetRecentSelectedAvatarsAsync");
            _cacheManager.InvalidatePrefix("GetMyAvatarsAsync");
            if (!string.IsNullOrEmpty(avatarId))
                _cacheManager.Invalidate(BuildAvatarDetailCacheKey(avatarId));
        }

        /// <summary>
        /// An empty id returns without touching any entry. Otherwise, the detail entry and every
        /// cached page of the my, recent-selected, popular, trending and newest lists are each
        /// passed to RegisterMutation and then invalidated, key or prefix in turn.
        /// </summary>
        public void InvalidateAvatarCache(string avatarId)
        {
            if (string.IsNullOrEmpty(avatarId)) return;
            var detailKey = BuildAvatarDetailCacheKey(avatarId);
            _cacheManager.RegisterMutation(detailKey);
            _cacheManager.Invalidate(detailKey);

            // Also invalidate list scoped avatar caches.
            _cacheManager.RegisterMutation("GetMyAvatarsAsync");
            _cacheManager.InvalidatePrefix("GetMyAvatarsAsync");
            _cacheManager.RegisterMutation("GetRecentSelectedAvatarsAsync");
            _cacheManager.InvalidatePrefix("GetRecentSelectedAvatarsAsync");
            _cacheManager.RegisterMutation("GetPopularAvatarsAsync");
            _cacheManager.InvalidatePrefix("GetPopularAvatarsAsync");
            _cacheManager.RegisterMutation("GetGetTrendingsAsync");
            _cacheManager.InvalidatePrefix("GetGetTrendingsAsync");
            _cacheManager.RegisterMutation("GetNewestAvatarsAsync");
            _cacheManager.InvalidatePrefix("GetNewestAvatarsAsync");
        }

        /// <summary>
        /// Uses a two-minute TTL and passes no forceRefresh, so the cache alone decides freshness.
        /// Page and size are floats and are sent as floats in the variables.
        /// </summary>
        public Task<List<Types.AvatarVersionsResponse>> GetFeatureAvatars(
            float pageNum = 1,
            float sizeItem = 1,
            CancellationToken cancellationToken = default,
            Action<List<Types.AvatarVersionsResponse>> onRevalidated = null)
        {
            var cacheKey = CacheKeyFeature(pageNum, sizeItem);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetFeatureAvatarsGQL.Request(new { page = pageNum, size = sizeItem });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    // Only the first GraphQL error is logged, and the list under data is still
                    // returned to the cache.
                    if (result.Errors != null && result.Errors.Any())
                        Debug.LogError(result.Errors.First().Message);
                    return result.Data.getFeatureAvatars.data;
                },
                cancellationToken: cancellationToken,
                onRevalidated: onRevalidated,
                customTtl: TimeSpan.FromMinutes(2));
        }

        public Task<Types.AvatarVersionsResponse> GetAvatarDetailAsync(
            string avatarId,
            CancellationToken cancellationToken = default,
            bool forceRefresh = false,
            Action<Types.AvatarVersionsResponse> onRevalidated = null)
        {
            // Returns a completed null task for an empty id, with no cache lookup and no request.
            if (string.IsNullOrEmpty(avatarId))
                return Task.FromResult<Types.AvatarVersionsResponse>(null);

            var cacheKey = BuildAvatarDetailCacheKey(avatarId);
            // Detail entries live 15 minutes. In this signature forceRefresh comes after
            // cancellationToken, which is why SelectAvatarByIDAsync passes it by name.
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetAvatarDetailGQL.Request(new { getAvatarDetailId = avatarId });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getAvatarDetail;
                },
                forceRefresh: forceRefresh,
                cancellationToken: cancellationToken,
                onRevalidated: onRevalidated,
                customTtl: TimeSpan.FromMinutes(15));
        }

        public Task<Types.SearchPagination> SearchAvatarAsync(
            string nickName,
            Types.Pager pager,
            CancellationToken cancellationToken = default)
        {
            var cacheKey = CacheKeySearch(nickName, pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = SearchAvatarGQL.Request(new { keyword = nickName, pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    // A null search result is replaced by an empty SearchPagination, so callers
                    // and the cache receive an object rather than null.
                    return result.Data.searchAvatar ?? new Types.SearchPagination();
                },
                cancellationToken: cancellationToken,
                customTtl: TimeSpan.FromMinutes(2));
        }

        /// <summary>
        /// Not cached and followed by no invalidation; exceptions from the query reach the caller.
        /// </summary>
        public async Task<bool> ShareAvatarAsync(
            string avatarId,
            string userId,
            CancellationToken cancellationToken = default)
        {
            var request  = ShareAvatarGQL.Request(new { shareAvatarId = avatarId, toUserId = userId });
            var response = await SendQueryAsync<Types.Mutation>(request, cancellationToken);
            return response.Data.shareAvatar;
        }

            /// <summary>
            /// Keyed by user id with a three-minute TTL and always sent with forceRefresh false. It
            /// never reads or writes _currentAvatar.
            /// </summary>
            public Task<Types.AvatarVersionsResponse> GetCurrentAvatarByUserAsync(
                string userId,
                CancellationToken cancellationToken = default,
                Action<Types.AvatarVersionsResponse> onRevalidated = null)
            {
                if (string.IsNullOrEmpty(userId))
                    return Task.FromResult<Types.AvatarVersionsResponse>(null);

                var cacheKey = CacheKeyAvatarId("GetCurrentAvatarByUserAsync", userId);
                return _cacheManager.GetWithSwrAsync(
                    cacheKey,
                    async ct =>
                    {
                        var request = GetCurrentAvatarByUserGQL.Request(new { userId = userId });
                        var result  = await SendQueryAsync<Types.Query>(request, ct);
                        return result.Data.getCurrentAvatarByUser;
                    },
                    forceRefresh: false,
                    cancellationToken,
                    onRevalidated,
                    customTtl: TimeSpan.FromMinutes(3));
            }

        #region avatar list by userId (Profile screen)

        public Task<Types.AvatarsPagination> GetAvatarsByOwnerAsync(
            string userId,
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            var cacheKey = CacheKeyUserIdPager("GetAvatarsByOwnerAsync", userId, pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetAvatarsByOwnerGQL.Request(new { userId = userId, pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getAvatarsByOwner;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        public Task<Types.AvatarsPagination> GetRecentAvatarsByUserAsync(
            string userId,
            Types.Pager pager,
            bool forceRefresh = false,
            CancellationToken cancellationToken = default,
            Action<Types.AvatarsPagination> onRevalidated = null)
        {
            // Neither InvalidateAfterSelectMutation nor InvalidateAvatarCache touches this prefix.
            // These pages change only through forceRefresh, the cache's own expiry and
            // revalidation, or ClearSessionCache.
            var cacheKey = CacheKeyUserIdPager("GetRecentAvatarsByUserAsync", userId, pager);
            return _cacheManager.GetWithSwrAsync(
                cacheKey,
                async ct =>
                {
                    var request = GetRecentAvatarsByUserGQL.Request(new { userId = userId, pagination = pager });
                    var result  = await SendQueryAsync<Types.Query>(request, ct);
                    return result.Data.getRecentAvatarsByUser;
                },
                forceRefresh,
                cancellationToken,
                onRevalidated);
        }

        #endregion
    }

    /// <summary>
    /// Holds the GetMyAvatars query text. Its $pagination variable is declared Pager!, so the
    /// variables object must carry a non-null pagination field.
    /// </summary>
    public class GetMyAvatarsGQL
    {
        public static string GetMyAvatarsDocument =
            @"
        query GetMyAvatars($pagination: Pager!) {
          getMyAvatars(pagination: $pagination) {
            data {
              createdAt
              description
              extendInfo
              gender
              id
              likedCount
              name
              ownerId
              public
              region
              selectedCount
              source
              styles
              tags
              types
              updatedAt
              versions {
                active
                contexts
                createdAt
                id
                no
                note
                prefabFormat
                prefabUrl
                thumbnailUrl
                updatedAt
              }
            }
          }
        }
        ";

        /// <summary>
        /// OperationName matches the operation named in the document, "GetMyAvatars". Variables
        /// pass through as given, so the anonymous object from GetMyAvatarsAsync supplies
        /// pagination.
        /// </summary>
        public static GraphQLRequest Request(object variables = null)
        {
            return new GraphQLRequest
            {
                Query         = GetMyAvatarsDocument,
                OperationName = "GetMyAvatars",
                Variables     = variables
            };
        }

        public static GraphQLRequest getGetMyAvatarsGQL()
        {
            return Request();
        }
    }
}
