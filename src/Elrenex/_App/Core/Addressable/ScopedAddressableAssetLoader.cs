/*
 * Wraps the scoped loader singleton, removing duplicate concurrent downloads and loads and adding
 * a download-size query. Concurrent calls for the same alias and key share one in-flight task held
 * in a static dictionary. Each task removes its own entry when it finishes, so a later call starts
 * fresh. Successful loads retain their handle in AddressableHandleRegistry under the catalog
 * alias, where it must later be released. The size query reaches private loader methods by
 * reflection and reports zeros whenever a step cannot complete.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Elrenex.Unity.Addressable;
using Elrenex.Shared.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace Elrenex._App.Core.Addressable
{
    public static class ScopedAddressableAssetLoader
    {
        /// <summary>
        /// Keyed by alias#key, and an entry lives only while its task is running.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task> DownloadsInFlight = new ConcurrentDictionary<string, Task>();
        private static readonly ConcurrentDictionary<string, Task<UnityEngine.Object>> LoadsInFlight = new ConcurrentDictionary<string, Task<UnityEngine.Object>>();

        public static Task DownloadAsync(
            string catalogAlias,
            string addressableKey,
            ScopedKey scopedKey,
            IProgress<float> progress,
            CancellationToken cancellationToken)
        {
            var dedupKey = BuildKey(catalogAlias, addressableKey);
            // Later callers with the same key get the first caller's task, so their progress
            // reporter and cancellation token are not used.
            return DownloadsInFlight.GetOrAdd(dedupKey, _ => DownloadInternalAsync(dedupKey, scopedKey, progress, cancellationToken));
        }

        public static async Task<(long totalBytes, long remainingBytes)> GetDownloadSizeAsync(ScopedKey scopedKey, CancellationToken cancellationToken = default)
        {
            var loader = SingletonMonoBehaviour<ScopedAddressableLoader>.Instance;
            var loaderType = loader.GetType();
            // Both private methods are looked up by name, with EnsureCatalogLoadedAsync matched on
            // a single ScopedKey parameter.
            var ensureCatalogMethod = loaderType.GetMethod("EnsureCatalogLoadedAsync", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(ScopedKey) }, null);
            var tryLocateMethod = loaderType.GetMethod("TryLocateAsset", BindingFlags.Instance | BindingFlags.NonPublic);
            if (ensureCatalogMethod == null || tryLocateMethod == null)
            {
                return (0L, 0L);
            }

            var locatorTask = ensureCatalogMethod.Invoke(loader, new object[] { scopedKey }) as Task<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator>;
            if (locatorTask == null)
            {
                return (0L, 0L);
            }

            var locator = await locatorTask;
            if (locator == null)
            {
                return (0L, 0L);
            }

            // The fourth slot receives TryLocateAsset's out parameter, because reflection writes
            // out values back into the argument array.
            var parameters = new object[] { locator, scopedKey.AssetName, typeof(UnityEngine.Object), null };
            if (!(bool)tryLocateMethod.Invoke(loader, parameters) || !(parameters[3] is IResourceLocation resourceLocation))
            {
                return (0L, 0L);
            }

            var locations = new System.Collections.Generic.List<IResourceLocation> { resourceLocation };
            var sizeHandle = Addressables.GetDownloadSizeAsync(locations);
            long remainingBytes;
            try
            {
                // Polls once per yield until the size operation completes, checking the token
                // between polls. Cancellation throws OperationCanceledException, and the finally
                // still releases the handle.
                while (!sizeHandle.IsDone)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Yield();
                }

                remainingBytes = Math.Max(0L, sizeHandle.Result);
            }
            finally
            {
                if (sizeHandle.IsValid())
                {
                    Addressables.Release(sizeHandle);
                }
            }

            var totalBytes = SumDependencyBundleSize(resourceLocation, new System.Collections.Generic.HashSet<string>());
            // Total falls back to the remaining bytes when no bundle size could be summed; for
            // example, a total of 0 and 4096 remaining gives (4096, 4096).
            return (totalBytes > 0L ? totalBytes : remainingBytes, remainingBytes);
        }

        /// <summary>
        /// Walks the location and its dependencies depth first and adds each asset bundle's
        /// declared size once, keyed by bundle name, else internal id, else primary key. For
        /// example, bundle A (100) depending on B (50) and C (30), where C also depends on B, sums
        /// to 180 because B is counted once.
        /// </summary>
        private static long SumDependencyBundleSize(IResourceLocation location, System.Collections.Generic.HashSet<string> visitedBundleKeys)
        {
            if (location == null)
            {
                return 0L;
            }

            long total = 0L;
            // A location whose data is not bundle options adds nothing itself, but its
            // dependencies are still walked.
            if (location.Data is AssetBundleRequestOptions bundleOptions)
            {
                var bundleKey = !string.IsNullOrEmpty(bundleOptions.BundleName)
                    ? bundleOptions.BundleName
                    : (!string.IsNullOrEmpty(location.InternalId) ? location.InternalId : location.PrimaryKey);
                if (!string.IsNullOrEmpty(bundleKey) && visitedBundleKeys.Add(bundleKey))
                {
                    total += Math.Max(0L, bundleOptions.BundleSize);
                }
            }

            if (location.Dependencies == null)
            {
                return total;
            }

            foreach (var dependency in location.Dependencies)
            {
                total += SumDependencyBundleSize(dependency, visitedBundleKeys);
            }

            return total;
        }

        private static async Task DownloadInternalAsync(
            string dedupKey,
            ScopedKey scopedKey,
            IProgress<float> progress,
            CancellationToken cancellationToken)
        {
            try
            {
                // Yields first, so GetOrAdd has stored this task before the finally below removes it.
                await Task.Yield();
                await SingletonMonoBehaviour<ScopedAddressableLoader>.Instance.DownloadAssetAsync(scopedKey, progress, cancellationToken);
            }
            finally
            {
                DownloadsInFlight.TryRemove(dedupKey, out _);
            }
        }

        public static async Task<T> LoadAsync<T>(
            string catalogAlias,
            string addressableKey,
            ScopedKey scopedKey) where T : UnityEngine.Object
        {
            var dedupKey = BuildKey(catalogAlias, addressableKey);
            // The cached task is not typed by T, so a second caller asking for another type shares
            // the first load and gets null from the cast if the asset does not match.
            var task = LoadsInFlight.GetOrAdd(dedupKey, _ => LoadInternalAsync<T>(dedupKey, catalogAlias, addressableKey, scopedKey));
            var asset = await task;
            return asset as T;
        }

        private static async Task<UnityEngine.Object> LoadInternalAsync<T>(
            string dedupKey,
            string catalogAlias,
            string addressableKey,
            ScopedKey scopedKey) where T : UnityEngine.Object
        {
            try
            {
                // Yields for the same ordering reason as the download path, so the removal in
                // finally comes after GetOrAdd has stored the task.
                await Task.Yield();
                // Loads run without progress reporting and cannot be cancelled.
                var result = await SingletonMonoBehaviour<ScopedAddressableLoader>.Instance.LoadAssetAsync<T>(scopedKey, null, default(CancellationToken));
                var asset = result == null ? null : result.asset;
                if (asset == null)
                {
                    Debug.LogError($"[ScopedAddressableAssetLoader] LoadAssetAsync returned null package={catalogAlias} key={addressableKey}");
                    return null;
                }

                // Retained only after a non-null asset, so a failed load leaves no handle in the
                // registry.
                AddressableHandleRegistry.Retain(catalogAlias, result.handle);
                return asset;
            }
            finally
            {
                LoadsInFlight.TryRemove(dedupKey, out _);
            }
        }

        private static string BuildKey(string catalogAlias, string addressableKey)
        {
            // For example, alias packA and key ui/icon give packA#ui/icon.
            return $"{catalogAlias}#{addressableKey}";
        }
    }
}
