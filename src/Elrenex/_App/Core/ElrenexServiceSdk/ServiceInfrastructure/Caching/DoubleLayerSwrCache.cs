/*
 * Caches fetched values under keys prefixed with the signed-in user, in a bounded memory
 * dictionary backed by a PersistentL2Cache. GetWithSwrAsync reads through TryRead, which checks
 * memory and then L2 and copies an L2 hit into memory, and writes through Store, which fills both
 * layers. A stale hit starts Revalidate, one background fetch per key whose result goes through
 * the same Store. Each write compares the mutation counter read before its fetch with the counters
 * that RegisterMutation and Clear leave per prefix, so a result fetched before a change is
 * dropped. The memory state is guarded by one lock, and the L2 calls are made outside it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Elrenex._App.Core.ElrenexServiceSdk.ServiceInfrastructure.Caching
{
    /// <summary>
    /// A memory layer (least recently used out past maxItems) over a PersistentL2Cache, with a time
    /// to live per entry. A fresh hit is returned as is; an expired hit is returned at once and
    /// refreshed in the background (stale-while-revalidate); a miss waits for the fetch. Keys are
    /// scoped to the current user session.
    /// </summary>
    public sealed class DoubleLayerSwrCache : IDisposable
    {
        // Ends every key written to L2, so removing one key by prefix never takes a longer key.
        private const char KeyEnd = '\u001F';

        private sealed class MemoryEntry
        {
            public object Value;
            public DateTime ExpiresAtUtc;
            /// <summary>
            /// The entry's place in _recency, kept so a hit can move it to the front without
            /// searching the list.
            /// </summary>
            public LinkedListNode<string> Node;
        }

        /// <summary>
        /// What L2 holds for a key: the value and when it goes stale (L2 keeps no time itself).
        /// </summary>
        private sealed class StoredEntry<T>
        {
            public T Value;
            public DateTime ExpiresAtUtc;
        }

        private readonly int _maxItems;
        private readonly TimeSpan _defaultTtl;
        private readonly PersistentL2Cache _l2;
        private readonly bool _staleWhileRevalidate;
        private readonly Func<CancellationToken> _sessionToken;
        private readonly object _lock = new object();
        private readonly Dictionary<string, MemoryEntry> _memory = new Dictionary<string, MemoryEntry>();
        private readonly LinkedList<string> _recency = new LinkedList<string>();
        /// <summary>
        /// Scoped key prefix to the counter value at its last mutation; Store skips a write whose
        /// key starts with any prefix here that has a value above the write's startedAt.
        /// </summary>
        private readonly Dictionary<string, long> _mutations = new Dictionary<string, long>();
        /// <summary>
        /// Keys with a background refresh running; used as a set, so the byte value is never read.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> _revalidating = new ConcurrentDictionary<string, byte>();
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();
        private long _mutationCounter;
        private string _session = string.Empty;

        public DoubleLayerSwrCache(int maxItems, TimeSpan defaultTtl, PersistentL2Cache l2,
            bool enableStaleWhileRevalidate, Func<CancellationToken> sessionCancellationTokenProvider)
        {
            _maxItems = maxItems;
            _defaultTtl = defaultTtl;
            _l2 = l2;
            _staleWhileRevalidate = enableStaleWhileRevalidate;
            _sessionToken = sessionCancellationTokenProvider;
        }

        public async Task<T> GetWithSwrAsync<T>(string key, Func<CancellationToken, Task<T>> fetch,
            bool forceRefresh = false, CancellationToken cancellationToken = default,
            Action<T> onRevalidated = null, TimeSpan? customTtl = null)
        {
            // A stale hit with stale-while-revalidate off falls through to the awaited fetch
            // below, as a miss or forceRefresh does.
            var ttl = customTtl ?? _defaultTtl;
            var scoped = Scoped(key);
            if (!forceRefresh && TryRead(scoped, out T cached, out bool fresh))
            {
                if (fresh)
                    return cached;
                if (_staleWhileRevalidate)
                {
                    Revalidate(scoped, fetch, ttl, onRevalidated);
                    return cached;
                }
            }

            // Read before the fetch starts, so a RegisterMutation during the fetch raises the
            // counter above startedAt and Store drops the result. For example, startedAt 5 and
            // RegisterMutation("feed") setting "u=abc/feed" to 6 block the write of
            // "u=abc/feed/1".
            long startedAt = Interlocked.Read(ref _mutationCounter);
            var value = await fetch(cancellationToken);
            Store(scoped, value, ttl, startedAt);
            return value;
        }

        /// <summary>
        /// Cache-only peek: any held value, fresh or stale; never fetches.
        /// </summary>
        public bool TryGet<T>(string key, out T value)
        {
            return TryRead(Scoped(key), out value, out _);
        }

        public void Invalidate(string key)
        {
            var scoped = Scoped(key);
            lock (_lock)
                RemoveMemory(scoped);
            _l2?.InvalidateDynamicPrefix(scoped + KeyEnd);
        }

        public void InvalidatePrefix(string prefix)
        {
            var scoped = Scoped(prefix);
            lock (_lock)
            {
                foreach (var key in _memory.Keys.Where(k => k.StartsWith(scoped, StringComparison.Ordinal)).ToList())
                    RemoveMemory(key);
            }
            // No KeyEnd here, so every L2 key that starts with the scoped prefix goes.
            _l2?.InvalidateDynamicPrefix(scoped);
        }

        /// <summary>
        /// Marks a change on the server to keys starting with keyOrPrefix: a fetch that began
        /// before it does not write its (older) result into the cache.
        /// </summary>
        public void RegisterMutation(string keyOrPrefix)
        {
            lock (_lock)
                _mutations[Scoped(keyOrPrefix)] = Interlocked.Increment(ref _mutationCounter);
        }

        public void Clear()
        {
            lock (_lock)
            {
                _memory.Clear();
                _recency.Clear();
                // The empty prefix matches every key, so any fetch that started before Clear is
                // kept out of both layers.
                _mutations[string.Empty] = Interlocked.Increment(ref _mutationCounter);
            }
            _l2?.Clear();
        }

        /// <summary>
        /// Later reads and writes go to this user's keys.
        /// </summary>
        public void SetUserSession(string userId)
        {
            // A null user id gives the prefix "u=/".
            lock (_lock)
                _session = userId ?? string.Empty;
        }

        public void Dispose()
        {
            // Ends every running background refresh, whose token is linked to this source; L2 is
            // left as it is.
            _disposed.Cancel();
            lock (_lock)
            {
                _memory.Clear();
                _recency.Clear();
            }
        }

        private string Scoped(string key)
        {
            lock (_lock)
                return "u=" + _session + "/" + key;
        }

        private bool TryRead<T>(string scoped, out T value, out bool fresh)
        {
            var now = DateTime.UtcNow;
            lock (_lock)
            {
                // An entry of another type than T counts as a memory miss, and the lookup goes on
                // to L2.
                if (_memory.TryGetValue(scoped, out var entry) && entry.Value is T typed)
                {
                    _recency.Remove(entry.Node);
                    _recency.AddFirst(entry.Node);
                    value = typed;
                    fresh = now < entry.ExpiresAtUtc;
                    return true;
                }
            }

            // A null value stored in L2 is treated as a miss.
            if (_l2 != null && _l2.TryGetDynamic(scoped + KeyEnd, out StoredEntry<T> stored) && stored.Value != null)
            {
                lock (_lock)
                    PutMemory(scoped, stored.Value, stored.ExpiresAtUtc);
                value = stored.Value;
                fresh = now < stored.ExpiresAtUtc;
                return true;
            }

            value = default;
            fresh = false;
            return false;
        }

        private void Store<T>(string scoped, T value, TimeSpan ttl, long startedAt)
        {
            // Null results are never cached, so the next read fetches again.
            if (value == null)
                return;
            var expires = DateTime.UtcNow + ttl;
            lock (_lock)
            {
                // A mutation on this key since the fetch began makes its result older than the server.
                if (_mutations.Any(m => m.Value > startedAt && scoped.StartsWith(m.Key, StringComparison.Ordinal)))
                    return;
                PutMemory(scoped, value, expires);
            }
            _l2?.SetDynamic(scoped + KeyEnd, new StoredEntry<T> { Value = value, ExpiresAtUtc = expires });
        }

        private void Revalidate<T>(string scoped, Func<CancellationToken, Task<T>> fetch, TimeSpan ttl, Action<T> onRevalidated)
        {
            // A second stale read of the same key while a refresh runs returns without starting
            // another.
            if (!_revalidating.TryAdd(scoped, 0))
                return;
            // Captured on the caller's thread, so onRevalidated later runs there and not on the
            // thread pool.
            var context = SynchronizationContext.Current;
            var session = _sessionToken?.Invoke() ?? CancellationToken.None;
            var linked = CancellationTokenSource.CreateLinkedTokenSource(session, _disposed.Token);
            var token = linked.Token;
            long startedAt = Interlocked.Read(ref _mutationCounter);
            Task.Run(async () =>
            {
                try
                {
                    var fresh = await fetch(token);
                    // A session change or Dispose during the fetch drops its result.
                    if (token.IsCancellationRequested)
                        return;
                    Store(scoped, fresh, ttl, startedAt);
                    if (onRevalidated == null)
                        return;
                    if (context != null)
                        context.Post(_ => onRevalidated(fresh), null);
                    else
                        onRevalidated(fresh);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[DoubleLayerSwrCache] Background refresh of '{scoped}' failed: {ex.Message}");
                }
                finally
                {
                    // Frees the key on every path, including failure and cancellation, so a later
                    // stale read can refresh again.
                    linked.Dispose();
                    _revalidating.TryRemove(scoped, out _);
                }
            });
        }

        private void PutMemory(string scoped, object value, DateTime expiresAtUtc)
        {
            // Drops any older node for the key first, so each key has only one node in _recency.
            RemoveMemory(scoped);
            var entry = new MemoryEntry { Value = value, ExpiresAtUtc = expiresAtUtc, Node = _recency.AddFirst(scoped) };
            _memory[scoped] = entry;
            // Evicts from the tail, the least recently read or written. For example, with maxItems
            // 2 holding A and B and B read last, adding C evicts A; with maxItems 0 the new entry
            // itself is evicted.
            while (_memory.Count > _maxItems)
                RemoveMemory(_recency.Last.Value);
        }

        private void RemoveMemory(string scoped)
        {
            if (_memory.Remove(scoped, out var entry))
                _recency.Remove(entry.Node);
        }
    }

    /// <summary>
    /// Tells the caches whose keys are scoped per user that the signed-in user changed.
    /// </summary>
    public static class CacheSessionBroadcaster
    {
        /// <summary>
        /// A static event, so subscribers stay attached until they unsubscribe.
        /// </summary>
        public static event Action<string> OnUserSessionChanged;

        public static void Broadcast(string userId)
        {
            // With no subscribers the broadcast does nothing.
            OnUserSessionChanged?.Invoke(userId);
        }
    }
}
