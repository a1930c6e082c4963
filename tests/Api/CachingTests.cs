/*
 * Tests the persistent second-level cache and the two-layer stale-while-revalidate cache built on
 * it. Each test instance has its own temporary directory, which the caches write into and Dispose
 * deletes. The L2 tests cover typed values surviving a reload, prefix invalidation, clearing and
 * first-in eviction past 300 keys. The SWR tests cover expiry with background refresh, per-user
 * key scoping, and dropping a fetch that overlaps a mutation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Elrenex._App.Core.ElrenexServiceSdk.ServiceInfrastructure.Caching;
using Xunit;

namespace Elrenex.Tests.Api
{
    public class CachingTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own directory and no cache
        /// files are shared.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "elrenex-api-cache-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        [Fact]
        public void L2CacheKeepsTypedEntriesAcrossARestart()
        {
            // The name "test" becomes the file prefix, so the files are written as
            // test_static.json and its dynamic counterpart under _dir/L2Cache.
            var cache = new PersistentL2Cache("test", _dir);
            cache.SetStatic("count", 42);
            cache.SetStatic("when", "2026-01-02T03:04:05Z");
            var id = Guid.NewGuid();
            cache.SetStatic("id", id);
            cache.SetDynamic("owner", id);
            cache.SetDynamic("list|p=1", new List<string> { "a" });
            cache.SetDynamic("list|p=2", new List<string> { "b" });
            cache.SetDynamic("other", new List<string> { "c" });
            // The prefix removes both "list|" pages but leaves "other", which the reload then
            // still finds.
            cache.InvalidateDynamicPrefix("list|");
            // Shutdown writes the entries to disk, and the second instance reads them back.
            cache.Shutdown();
            Assert.True(File.Exists(Path.Combine(_dir, "L2Cache", "test_static.json")));

            var reloaded = new PersistentL2Cache("test", _dir);
            Assert.True(reloaded.TryGetStatic("count", out int count));
            Assert.Equal(42, count);
            Assert.True(reloaded.TryGetStatic("when", out string when));
            Assert.Equal("2026-01-02T03:04:05Z", when);
            // Guid and string values come back typed after the JSON round trip, not only ints.
            Assert.True(reloaded.TryGetStatic("id", out Guid staticId));
            Assert.Equal(id, staticId);
            Assert.True(reloaded.TryGetDynamic("owner", out Guid dynamicId));
            Assert.Equal(id, dynamicId);
            Assert.False(reloaded.TryGetDynamic("list|p=1", out List<string> _));
            Assert.True(reloaded.TryGetDynamic("other", out List<string> other));
            Assert.Equal("c", other[0]);

            // Clear followed by Shutdown persists the empty state, so a third instance finds
            // nothing.
            reloaded.Clear();
            reloaded.Shutdown();
            Assert.False(new PersistentL2Cache("test", _dir).TryGetStatic("count", out int _));
        }

        [Fact]
        public void L2CacheDropsTheFirstInsertedKeyPast300()
        {
            var cache = new PersistentL2Cache("fifo", _dir);
            // 301 inserts, k0 through k300, put one key past the limit of 300, so the oldest key,
            // k0, is dropped.
            for (int i = 0; i < 301; i++)
                cache.SetStatic("k" + i, i);
            Assert.False(cache.TryGetStatic("k0", out int _));

            // Overwriting k1 keeps its original insertion slot; adding k301 then makes 301 keys
            // again and drops k1 as the oldest, while k2 keeps its value 2.
            cache.SetStatic("k1", -1);
            cache.SetStatic("k301", 301);
            Assert.False(cache.TryGetStatic("k1", out int _));
            Assert.True(cache.TryGetStatic("k2", out int two));
            Assert.Equal(2, two);
            cache.Shutdown();
        }

        [Fact]
        public async Task SwrServesAnExpiredValueAtOnceAndRefreshesItInTheBackground()
        {
            // The 50 ms freshness window is short enough that the 100 ms delay below makes the
            // entry stale.
            var cache = new DoubleLayerSwrCache(10, TimeSpan.FromMilliseconds(50), new PersistentL2Cache("swr", _dir), true, () => CancellationToken.None);
            int fetches = 0;
            // Each call counts itself and returns "v" plus the count, so values show which fetch
            // produced them.
            Func<CancellationToken, Task<string>> fetch = _ => Task.FromResult("v" + Interlocked.Increment(ref fetches));

            Assert.Equal("v1", await cache.GetWithSwrAsync("k", fetch));
            Assert.Equal("v1", await cache.GetWithSwrAsync("k", fetch));
            Assert.Equal(1, fetches);

            await Task.Delay(100);
            var revalidated = new TaskCompletionSource<string>();
            // A stale entry returns the old v1 at once, while a background fetch produces v2 and
            // reports it through onRevalidated.
            Assert.Equal("v1", await cache.GetWithSwrAsync("k", fetch, onRevalidated: v => revalidated.TrySetResult(v)));
            Assert.Equal("v2", await revalidated.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal("v2", await cache.GetWithSwrAsync("k", fetch));
            Assert.Equal(2, fetches);
        }

        [Fact]
        public async Task SwrKeysArePerUserAndAFetchOlderThanAMutationIsNotKept()
        {
            // A one-minute window keeps anything from expiring during this test.
            var cache = new DoubleLayerSwrCache(10, TimeSpan.FromMinutes(1), new PersistentL2Cache("scope", _dir), true, () => CancellationToken.None);
            cache.SetUserSession("a");
            await cache.GetWithSwrAsync("k", _ => Task.FromResult("A"));
            cache.SetUserSession("b");
            Assert.False(cache.TryGet("k", out string _));

            var server = new TaskCompletionSource<string>();
            // The fetch starts before the mutation is registered and finishes after it; the caller
            // still receives the value, but it is not stored.
            var pending = cache.GetWithSwrAsync("k", _ => server.Task);
            cache.RegisterMutation("k");
            server.SetResult("before-mutation");
            Assert.Equal("before-mutation", await pending);
            Assert.False(cache.TryGet("k", out string _));

            // Switching back to user "a" shows its entry intact, so session switches hide entries
            // rather than delete them.
            cache.SetUserSession("a");
            Assert.True(cache.TryGet("k", out string a));
            Assert.Equal("A", a);
        }
    }
}
