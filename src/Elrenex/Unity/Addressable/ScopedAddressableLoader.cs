/*
 * Loads Addressables assets named by scoped keys from per-package remote content catalogs. A
 * scoped key becomes a catalog URL through the first registered resolver that knows it, or else
 * through the first resolver whose prefetch returns a URL. That catalog is then loaded once,
 * cached by URL and searched for the asset's location. Before any download, load or instantiate,
 * the location's bundle dependency tree is reduced to a sorted set of gate keys, and one
 * process-wide semaphore is taken per key, so overlapping bundles are fetched by one flow at a
 * time. Every public load, download and instantiate call first awaits the initialization that
 * Start begins, which also registers the resolvers supplied by the config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using Elrenex.Unity.AsyncOperations;
using Elrenex.Shared.Utils;

namespace Elrenex.Unity.Addressable
{
    /// <summary>
    /// Public entry points may be called before Start has finished, since each awaits
    /// initCompletionSource before it touches resolvers or catalogs.
    /// </summary>
    public class ScopedAddressableLoader : SingletonMonoBehaviour<ScopedAddressableLoader>
    {
        /// <summary>
        /// Supplies the resolvers registered in Start; Start dereferences it, so an unassigned
        /// field makes initialization fail and every waiting call then throws that exception.
        /// </summary>
        [SerializeField]
        private ScopedAddressableLoaderConfig config;
        
        /// <summary>
        /// Keyed by catalog URL; a handle is stored only after its load was awaited without
        /// throwing, and entries are dropped only after ReleaseCatalogHandle has removed their
        /// locator.
        /// </summary>
        private Dictionary<string, AsyncOperationHandle<IResourceLocator>> loadedCatalogs = new();
        /// <summary>
        /// Queried in registration order; the first resolver that answers wins, both for cached
        /// lookups and for prefetching.
        /// </summary>
        private List<IRegistryResolver> resolvers = new();
        /// <summary>
        /// Completed once by Start, either with true or with the initialization exception; awaiting
        /// it in a public method rethrows that exception on every later call.
        /// </summary>
        private TaskCompletionSource<bool> initCompletionSource = new();

        /// <summary>
        /// Holds the task of each catalog load still running, keyed by URL, so concurrent requests
        /// for one URL await a single load; the entry is removed when that load ends, whether it
        /// succeeded or failed.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task> catalogLoadsInFlight = new();
        
        // Process-wide bundle download gates, one per canonical bundle content key,
        // shared across every ScopedAddressableLoader instance so that two flows never
        // download the same underlying bundle concurrently. Unrelated gates run
        // fully concurrently.
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> s_BundleGates = new();

        /// <summary>
        /// Gates are created on first use and kept for the process lifetime; each one admits a
        /// single holder at a time.
        /// </summary>
        private static SemaphoreSlim GetOrCreateBundleGate(string key) =>
            s_BundleGates.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));

        /// <summary>
        /// Acquires download gates for every canonical bundle content key in the resource location's
        /// dependency tree, in sorted key order (prevents circular deadlocks if two flows acquire
        /// gates for overlapping multi-bundle key sets). Falls back to the location InternalId if
        /// no content key could be collected.
        /// </summary>
        private static async Task<List<SemaphoreSlim>> AcquireBundleGatesAsync(IResourceLocation resourceLocation, CancellationToken cancellationToken)
        {
            // Ordinal sorting gives every flow the same acquisition order. Example: flows needing
            // {b, a} and {a, c} both wait on a first, so neither can hold b or c while blocked on
            // a gate the other holds.
            var gateKeys = new SortedSet<string>(StringComparer.Ordinal);
            CollectBundleGateKeys(resourceLocation, gateKeys);
            if (gateKeys.Count == 0)
            {
                // A location with no recognized content key still gets one gate, keyed by its
                // InternalId, so requests for that location are serialized as well.
                gateKeys.Add(resourceLocation.InternalId);
            }

            var acquired = new List<SemaphoreSlim>(gateKeys.Count);
            try
            {
                foreach (var gateKey in gateKeys)
                {
                    var gate = GetOrCreateBundleGate(gateKey);
                    // A cancelled wait throws before the gate is added to acquired, so the catch
                    // releases only the gates actually held.
                    await gate.WaitAsync(cancellationToken);
                    acquired.Add(gate);
                }
                return acquired;
            }
            catch
            {
                // Cancellation or an error mid-acquisition releases the gates already taken.
                ReleaseBundleGates(acquired);
                throw;
            }
        }

        /// <summary>
        /// Expects exactly the list that AcquireBundleGatesAsync returned; gates are released in
        /// the reverse of their acquisition order, each one once.
        /// </summary>
        private static void ReleaseBundleGates(List<SemaphoreSlim> gates)
        {
            for (int i = gates.Count - 1; i >= 0; i--)
            {
                gates[i].Release();
            }
        }

        /// <summary>
        /// Walks the location and all its dependencies depth-first, and the set collapses
        /// duplicates when several locations share a bundle. A location whose content-key lookup
        /// yields null adds nothing itself, but its dependencies are still visited.
        /// </summary>
        private static void CollectBundleGateKeys(IResourceLocation location, ISet<string> keys)
        {
            if (location == null)
            {
                return;
            }

            var contentKey = SharedBundleIdCanonicalizer.TryGetContentKey(location);
            if (contentKey != null)
            {
                keys.Add(contentKey);
            }

            if (location.Dependencies == null)
            {
                return;
            }

            foreach (var dependency in location.Dependencies)
            {
                CollectBundleGateKeys(dependency, keys);
            }
        }
        
        /// <summary>
        /// Initialization errors are logged and stored in initCompletionSource rather than thrown,
        /// so they reach the callers that await it.
        /// </summary>
        async void Start()
        {
            try
            {
                // Addressables must be initialized before any content catalog is loaded or
                // located.
                await Addressables.InitializeAsync().Task;
                Debug.Log("Addressables initialized");
                
                config.GetRegistryResolvers().ForEach(RegisterResolver);
                
                // Resolvers from the config are registered before completion is signalled, so
                // callers released by this already see them in place.
                initCompletionSource.TrySetResult(true);
            }
            catch (Exception ex)
            {
                Debug.LogError($"[ScopedAddressableLoader] Initialization failed: {ex}");
                initCompletionSource.TrySetException(ex);
            }
        }
        
        /// <summary>
        /// Public so that resolvers can also be added after Start; a null resolver, or an instance
        /// already present by List.Contains, is logged and ignored.
        /// </summary>
        public void RegisterResolver(IRegistryResolver resolver)
        {
            if (resolver == null)
            {
                Debug.LogError("Resolver cannot be null");
                return;
            }

            if (resolvers.Contains(resolver))
            {
                Debug.LogWarning("Resolver already registered, skipping duplicate registration");
                return;
            }

            resolvers.Add(resolver);
            Debug.Log($"Resolver registered: {resolver.GetType().Name}");
        }

        /// <summary>
        /// Removing a resolver affects only later lookups; catalogs already loaded through it stay
        /// cached.
        /// </summary>
        public void UnregisterResolver(IRegistryResolver resolver)
        {
            if (resolver == null)
                return;

            if (resolvers.Remove(resolver))
            {
                Debug.Log($"Resolver unregistered: {resolver.GetType().Name}");
            }
        }

        /// <summary>
        /// An empty URL completes at once without loading, and EnsureCatalogLoadedAsync then finds
        /// no cached handle and returns null.
        /// </summary>
        private Task LoadCatalogAsync(string catalogUrl)
        {
            if (string.IsNullOrEmpty(catalogUrl))
            {
                Debug.LogError("Catalog URL cannot be null or empty");
                return Task.CompletedTask;
            }

            // Concurrent callers for the same catalog share one in-flight load
            // instead of racing.
            return catalogLoadsInFlight.GetOrAdd(catalogUrl, LoadCatalogInternalAsync);
        }

        private async Task LoadCatalogInternalAsync(string catalogUrl)
        {
            try
            {
                // Yields first, so GetOrAdd has stored this task before the finally below removes it.
                await Task.Yield();
                // Check if catalog is already loaded
                if (loadedCatalogs.TryGetValue(catalogUrl, out var existingHandle) && existingHandle.IsValid())
                {
                    // A cached handle whose task throws is treated as stale: its locator is
                    // removed and the handle released, so a fresh load can take its place.
                    try
                    {
                        await existingHandle.Task;
                        Debug.Log($"Catalog already loaded: {catalogUrl}");
                        return;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning($"Cached catalog validation failed: {catalogUrl} - {ex.Message}. Reloading...");
                        ReleaseCatalogHandle(existingHandle);
                        loadedCatalogs.Remove(catalogUrl);
                    }
                }

                // Load new catalog
                try
                {
                    // With autoReleaseHandle false the handle stays valid for caching. It is
                    // stored only if the awaited load did not throw; a failed load leaves no
                    // entry, and the exception reaches every caller that shares this task.
                    var handle = Addressables.LoadContentCatalogAsync(catalogUrl, false);
                    await handle.AsTask(null, CancellationToken.None);
                    loadedCatalogs[catalogUrl] = handle;
                    Debug.Log($"Catalog loaded successfully: {catalogUrl}");
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Failed to load catalog: {catalogUrl} - {ex.Message}");
                    throw;
                }
            }
            finally
            {
                // The in-flight entry is removed in every outcome, so a later call can retry a URL
                // that failed.
                catalogLoadsInFlight.TryRemove(catalogUrl, out _);
            }
        }

        /// <summary>
        /// Releases a catalog handle. A successfully-loaded catalog handle also owns a
        /// ResourceLocator, which is removed from Addressables before the handle is released.
        /// </summary>
        private static void ReleaseCatalogHandle(AsyncOperationHandle<IResourceLocator> handle)
        {
            // Handles that are already invalid are skipped, so a handle is never released twice
            // through this path.
            if (!handle.IsValid())
            {
                return;
            }

            // Only a load that succeeded produced a locator to remove; a failed handle is just
            // released.
            if (handle.Status == AsyncOperationStatus.Succeeded && handle.Result != null)
            {
                Addressables.RemoveResourceLocator(handle.Result);
            }

            Addressables.Release(handle);
        }

        /// <summary>
        /// Returns false for a null key, for an empty resolver list and for an unresolved key
        /// alike. Except for a null key, the caller then prefetches, which finds nothing when no
        /// resolvers exist.
        /// </summary>
        private bool TryResolveCatalogUrl(ScopedKey scopedKey, out string catalogUrl)
        {
            catalogUrl = null;
            if (scopedKey == null)
            {
                Debug.LogError("ScopedKey cannot be null");
                return false;
            }

            if (resolvers.Count == 0)
            {
                Debug.LogError("No resolvers registered");
                return false;
            }

            foreach (var resolver in resolvers)
            {
                if (resolver.TryResolve(scopedKey, out catalogUrl))
                {
                    Debug.Log($"Catalog URL resolved from cache using {resolver.GetType().Name}: {catalogUrl}");
                    return true;
                }
            }

            Debug.Log($"Catalog URL not found in cache for scoped key: {scopedKey.FullKey}. Will prefetch from server.");
            return false;
        }
        
        /// <summary>
        /// Resolves the catalog URL from the resolver caches, or else by prefetch, then hands it to
        /// the URL overload; a null result means no locator is available and the reason was logged.
        /// </summary>
        private async Task<IResourceLocator> EnsureCatalogLoadedAsync(ScopedKey scopedKey)
        {
            if (scopedKey == null)
            {
                Debug.LogError("ScopedKey cannot be null");
                return null;
            }

            // Try to resolve from cache first
            if (!TryResolveCatalogUrl(scopedKey, out var catalogUrl))
            {
                Debug.Log($"Prefetching catalog URL from server for package: {scopedKey.GetPackageIdentifier()}");
                // Use resolver's PrefetchAsync to fetch from server
                catalogUrl = await TryPrefetchFromResolverAsync(scopedKey.GetPackageIdentifier());

                if (string.IsNullOrEmpty(catalogUrl))
                {
                    Debug.LogError($"Failed to resolve catalog URL for scoped key: {scopedKey.FullKey}. No resolver with PrefetchAsync support found or prefetch failed.");
                    return null;
                }

                Debug.Log($"Catalog URL prefetched successfully: {scopedKey.GetPackageIdentifier()} -> {catalogUrl}");
            }

            return await EnsureCatalogLoadedAsync(catalogUrl);
        }

        private async Task<string> TryPrefetchFromResolverAsync(string packageIdentifier)
        {
            // Resolvers are awaited one after another; a null or empty URL moves on to the next,
            // and an exception from any resolver ends the loop and propagates.
            foreach (var resolver in resolvers)
            {
                var prefetchedUrl = await resolver.PrefetchAsync(packageIdentifier);
                if (!string.IsNullOrEmpty(prefetchedUrl))
                {
                    return prefetchedUrl;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Whatever path is taken, the locator is read back from loadedCatalogs, so a load that was
        /// skipped or left no succeeded handle yields null, while a load that throws propagates its
        /// exception instead.
        /// </summary>
        private async Task<IResourceLocator> EnsureCatalogLoadedAsync(string catalogUrl)
        {
            // Load catalog if not in cache or validation failed
            if (!loadedCatalogs.TryGetValue(catalogUrl, out var handle) || !handle.IsValid())
            {
                await LoadCatalogAsync(catalogUrl);
            }
            else
            {
                // Validate that the task hasn't been released
                try
                {
                    await handle.Task;
                }
                catch (Exception ex)
                {
                    // Cache invalid, reload
                    Debug.LogWarning($"Cached catalog validation failed: {catalogUrl} - {ex.Message}. Reloading...");
                    // LoadCatalogInternalAsync checks the same handle again, finds that it fails,
                    // and releases it before loading anew.
                    await LoadCatalogAsync(catalogUrl);
                }
            }

            // Get resource locator
            if (loadedCatalogs.TryGetValue(catalogUrl, out handle) && handle.IsValid() && handle.Status == AsyncOperationStatus.Succeeded)
            {
                return handle.Result;
            }

            Debug.LogError($"Failed to get resource locator for catalog: {catalogUrl}");
            return null;
        }
        
        /// <summary>
        /// When the key matches several locations, only the first is used; a missing asset is
        /// logged and reported as false rather than thrown.
        /// </summary>
        private bool TryLocateAsset(IResourceLocator locator, string assetName, Type type, out IResourceLocation location)
        {
            location = null;
            if (locator == null)
            {
                Debug.LogError("Resource locator cannot be null");
                return false;
            }

            if (!locator.Locate(assetName, type, out IList<IResourceLocation> locations) || locations == null || locations.Count == 0)
            {
                Debug.LogError($"Asset '{assetName}' not found in catalog locator");
                return false;
            }

            location = locations[0];
            return true;
        }
        
        private async Task<IResourceLocation> ResolveResourceLocationAsync(ScopedKey scopedKey, Type type)
        {
            // Ensure catalog is loaded
            var locator = await EnsureCatalogLoadedAsync(scopedKey);
            if (locator == null)
                return null;

            // Locate asset in catalog
            if (!TryLocateAsset(locator, scopedKey.AssetName, type, out var resourceLocation))
                return null;

            return resourceLocation;
        }
        
        /// <summary>
        /// Returns without error when the key cannot be resolved to a location; the cancellation
        /// token covers gate waiting and download polling but not catalog resolution.
        /// </summary>
        public async Task DownloadAssetAsync(ScopedKey scopedKey, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await initCompletionSource.Task;

            var resourceLocation = await ResolveResourceLocationAsync(scopedKey, typeof(UnityEngine.Object));
            if (resourceLocation == null)
                return;

            // The gates are held for the whole download, so another flow that shares a bundle
            // waits until this download has finished.
            var gates = await AcquireBundleGatesAsync(resourceLocation, cancellationToken);
            try
            {
                await DownloadDependenciesAsync(scopedKey, resourceLocation, progress, cancellationToken);
            }
            finally
            {
                ReleaseBundleGates(gates);
            }
        }

        /// <summary>
        /// Measures the download size of the location together with its dependencies. Example: a
        /// size of 0 means everything is already cached, so progress jumps straight to 1 and no
        /// download handle is created.
        /// </summary>
        private async Task DownloadDependenciesAsync(ScopedKey scopedKey, IResourceLocation resourceLocation, IProgress<float> progress, CancellationToken cancellationToken)
        {
            // Get download size first
            var dependencyLocations = new List<IResourceLocation> { resourceLocation };
            var sizeHandle = Addressables.GetDownloadSizeAsync(dependencyLocations);
            long downloadSize;
            try
            {
                downloadSize = await sizeHandle.Task;
            }
            finally
            {
                if (sizeHandle.IsValid())
                {
                    Addressables.Release(sizeHandle);
                }
            }

            if (downloadSize <= 0)
            {
                // No download needed, already cached
                progress?.Report(1f);
                return;
            }

            // Report initial progress
            progress?.Report(0f);

            // Download dependencies
            var downloadHandle = Addressables.DownloadDependenciesAsync(dependencyLocations, false);

            try
            {
                // Polls once per yield and reports Percent; a cancellation throws between polls,
                // and the finally then releases the handle.
                while (!downloadHandle.IsDone)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var status = downloadHandle.GetDownloadStatus();
                    progress?.Report(status.Percent);
                    await Task.Yield();
                }

                if (downloadHandle.Status == AsyncOperationStatus.Failed)
                {
                    throw new Exception($"Failed to download dependencies for '{scopedKey.AssetName}': {downloadHandle.OperationException?.Message}",
                        downloadHandle.OperationException);
                }

                progress?.Report(1f);
            }
            finally
            {
                if (downloadHandle.IsValid())
                {
                    Addressables.Release(downloadHandle);
                }
            }
        }

        /// <summary>
        /// Returns null when the key does not resolve; on success the caller holds the handle
        /// inside the result and is responsible for releasing it.
        /// </summary>
        public async Task<LoadAssetResult<TObject>> LoadAssetAsync<TObject>(ScopedKey scopedKey, IProgress<float> progress = null, CancellationToken cancellationToken = default) where TObject : UnityEngine.Object
        {
            await initCompletionSource.Task;

            var resourceLocation = await ResolveResourceLocationAsync(scopedKey, typeof(TObject));
            if (resourceLocation == null)
                return null;

            // The gates stay held through both the download and the load, and are released even
            // when either of them throws.
            var gates = await AcquireBundleGatesAsync(resourceLocation, cancellationToken);
            try
            {
                await DownloadDependenciesAsync(scopedKey, resourceLocation, progress, cancellationToken);

                var handle = Addressables.LoadAssetAsync<TObject>(resourceLocation);
                try
                {
                    // The handle is returned together with the asset so the caller can release it.
                    var asset = await handle.AsTask(null, cancellationToken);
                    return new LoadAssetResult<TObject>(asset, handle);
                }
                catch
                {
                    // On failure no LoadAssetResult is returned, so the handle is released here.
                    if (handle.IsValid())
                    {
                        Addressables.Release(handle);
                    }
                    throw;
                }
            }
            finally
            {
                ReleaseBundleGates(gates);
            }
        }

        /// <summary>
        /// A malformed key surfaces as a ScopedKeyParseException from the returned task before
        /// initialization is awaited.
        /// </summary>
        public async Task<LoadAssetResult<TObject>> LoadAssetAsync<TObject>(string scopedKey, IProgress<float> progress = null, CancellationToken cancellationToken = default) where TObject : UnityEngine.Object
        {
            return await LoadAssetAsync<TObject>(ScopedKeyParser.ParseScopedKey(scopedKey), progress, cancellationToken);
        }
        
        /// <summary>
        /// Instantiates under parent, or at the scene root when parent is null; on success only the
        /// GameObject is returned, and on failure the instantiate handle is released here.
        /// </summary>
        public async Task<GameObject> InstantiateAsync(ScopedKey scopedKey, Transform parent = null, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await initCompletionSource.Task;

            var resourceLocation = await ResolveResourceLocationAsync(scopedKey, typeof(GameObject));
            if (resourceLocation == null)
                return null;

            var gates = await AcquireBundleGatesAsync(resourceLocation, cancellationToken);
            try
            {
                await DownloadDependenciesAsync(scopedKey, resourceLocation, progress, cancellationToken);

                var handle = Addressables.InstantiateAsync(resourceLocation, parent);
                try
                {
                    return await handle.AsTask(null, cancellationToken);
                }
                catch
                {
                    if (handle.IsValid())
                    {
                        Addressables.Release(handle);
                    }
                    throw;
                }
            }
            finally
            {
                ReleaseBundleGates(gates);
            }
        }

        public async Task<GameObject> InstantiateAsync(string scopedKey, Transform parent = null, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return await InstantiateAsync(ScopedKeyParser.ParseScopedKey(scopedKey), parent, progress, cancellationToken);
        }
        
        public ScopedKey ParseScopedKey(string scopedKey)
        {
            return ScopedKeyParser.ParseScopedKey(scopedKey);
        }
        
        public bool TryParseScopedKey(string scopedKey, out ScopedKey result)
        {
            return ScopedKeyParser.TryParseScopedKey(scopedKey, out result);
        }
        
        public bool IsValidScopedKey(string scopedKey)
        {
            return ScopedKeyParser.IsValidScopedKey(scopedKey);
        }

        /// <summary>
        /// Releases every cached catalog and its locator, then clears each resolver's cache and
        /// removes all resolvers, so later loads need resolvers registered again through
        /// RegisterResolver.
        /// </summary>
        public void Cleanup()
        {
            // Release catalog handles. A successfully-loaded content catalog also owns a
            // ResourceLocator that was added to Addressables; it is removed before the
            // handle is released.
            foreach (var handle in loadedCatalogs.Values)
            {
                ReleaseCatalogHandle(handle);
            }
            loadedCatalogs.Clear();

            foreach (var resolver in resolvers)
            {
                resolver.ClearCache();
            }
            resolvers.Clear();
        }

        /// <summary>
        /// The caller gets no task to await, so it cannot tell when the cache cleaning has
        /// finished.
        /// </summary>
        public async void CleanBundleCache()
        {
            await Addressables.CleanBundleCache().Task;
        }
    }
}
