/*
 * Loads scenes and assets from several Addressables content catalogs, each reached through an
 * alias. Every public call first goes through LocateAsync, which turns an alias and a key into one
 * resource location. It asks ResolveCatalogUrl for the catalog URL, taken from the constructor's
 * table or else from a scoped key resolved by the registry. It then reuses or loads that catalog's
 * cached handle. Scene and asset handles are retained in AddressableHandleRegistry under the
 * alias, while download and size handles are released before their method returns.
 */
namespace Elrenex.Core.Addressable
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Elrenex._App.Core.Addressable;
    using Elrenex.Unity.Addressable;
    using Elrenex.Unity.AsyncOperations;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.AddressableAssets.ResourceLocators;
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceLocations;
    using UnityEngine.ResourceManagement.ResourceProviders;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Loads addressables from several projects' catalogs, each known by an alias. Scoped aliases
    /// (@org/package[@version]) resolve through the scoped registry. Loaded handles are kept in
    /// AddressableHandleRegistry under their alias.
    /// </summary>
    public class MultiProjectAddressableLoader
    {
        private readonly IReadOnlyDictionary<string, string> catalogUrlsByAlias;
        /// <summary>
        /// Catalog handles are keyed by URL, not alias, so two aliases for one URL share a single
        /// load; an entry is replaced once its handle is invalid and removed when its load fails.
        /// </summary>
        private readonly Dictionary<string, AsyncOperationHandle<IResourceLocator>> catalogs = new Dictionary<string, AsyncOperationHandle<IResourceLocator>>();

        public MultiProjectAddressableLoader(IReadOnlyDictionary<string, string> catalogUrlsByAlias)
        {
            this.catalogUrlsByAlias = catalogUrlsByAlias;
        }

        public async Task<SceneInstance> LoadSceneAsync(string alias, string key, LoadSceneMode mode)
        {
            var location = await LocateAsync(alias, key, typeof(SceneInstance));
            var handle = Addressables.LoadSceneAsync(location, mode);
            // The handle is retained before it is awaited, so it is registered even when the load
            // then throws.
            AddressableHandleRegistry.Retain(alias, handle);
            return await handle.AsTask(null, default);
        }

        public async Task<T> LoadAssetAsync<T>(string alias, string key, IProgress<float> progress, CancellationToken cancellationToken, bool throwOnFailure) where T : UnityEngine.Object
        {
            try
            {
                var handle = Addressables.LoadAssetAsync<T>(await LocateAsync(alias, key, typeof(T)));
                AddressableHandleRegistry.Retain(alias, handle);
                return await handle.AsTask(progress, cancellationToken);
            }
            catch (Exception exception) when (!throwOnFailure)
            {
                // When throwOnFailure is false, any error, including an unknown alias or key or a
                // cancellation, is logged and becomes a null result; when it is true, exceptions
                // pass through.
                Debug.LogError($"[MultiProjectAddressableLoader] Load failed alias={alias} key={key}: {exception.Message}");
                return null;
            }
        }

        /// <summary>Downloads the asset's bundles that are not cached yet.</summary>
        public async Task DownloadAsync(string alias, string key, IProgress<float> progress, CancellationToken cancellationToken)
        {
            // The false argument keeps the handle alive after completion so its status and
            // exception can still be read, and the finally block releases it.
            var handle = Addressables.DownloadDependenciesAsync(new List<IResourceLocation> { await LocateAsync(alias, key, null) }, false);
            try
            {
                while (!handle.IsDone)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The loop polls once per yield and reports the percentage; a cancellation
                    // stops the wait, but the finally block still releases the handle.
                    progress?.Report(handle.GetDownloadStatus().Percent);
                    await Task.Yield();
                }

                if (handle.Status == AsyncOperationStatus.Failed)
                {
                    throw handle.OperationException;
                }

                // A final 1 is reported because the loop exits as soon as the handle is done,
                // possibly before a full percentage was reported.
                progress?.Report(1f);
            }
            finally
            {
                Addressables.Release(handle);
            }
        }

        /// <summary>Bytes still to download for the asset.</summary>
        public async Task<long> GetDownloadSizeAsync(string alias, string key)
        {
            var handle = Addressables.GetDownloadSizeAsync(new List<IResourceLocation> { await LocateAsync(alias, key, null) });
            try
            {
                return await handle.AsTask(null, default);
            }
            finally
            {
                Addressables.Release(handle);
            }
        }

        /// <summary>
        /// Total bytes of the asset's bundles, cached or not. Bundles already in
        /// countedBundleNames are skipped, and the counted ones are added to it.
        /// </summary>
        public async Task<long> GetDependencyBundleSizeAsync(string alias, string key, ISet<string> countedBundleNames = null, CancellationToken cancellationToken = default, bool throwOnFailure = false)
        {
            try
            {
                var location = await LocateAsync(alias, key, null);
                cancellationToken.ThrowIfCancellationRequested();
                // A fresh set is used when none is passed, so a bundle shared by several
                // dependencies is still counted only once within this call.
                return SumBundleSizes(location, countedBundleNames ?? new HashSet<string>());
            }
            catch (Exception) when (!throwOnFailure)
            {
                // With throwOnFailure false, a missing catalog or key reads as zero bytes.
                return 0L;
            }
        }

        private static long SumBundleSizes(IResourceLocation location, ISet<string> counted)
        {
            // Adds BundleSize only for a location with AssetBundleRequestOptions whose bundle
            // name, or InternalId when that name is null, is new to counted, then recurses into
            // the dependencies. For example, a location with no options and dependencies X (100
            // bytes) and Y (50 bytes), where Y is already counted, gives 100 and adds X to the
            // set.
            long total = location.Data is AssetBundleRequestOptions options && counted.Add(options.BundleName ?? location.InternalId) ? options.BundleSize : 0L;
            foreach (var dependency in location.Dependencies)
            {
                total += SumBundleSizes(dependency, counted);
            }

            return total;
        }

        private async Task<IResourceLocation> LocateAsync(string alias, string key, Type type)
        {
            var catalogUrl = ResolveCatalogUrl(alias, key) ?? throw new KeyNotFoundException($"No catalog for alias '{alias}'");
            // The handle is stored before it is awaited, so concurrent calls for the same URL
            // await the same load.
            if (!catalogs.TryGetValue(catalogUrl, out var handle) || !handle.IsValid())
            {
                handle = Addressables.LoadContentCatalogAsync(catalogUrl, false);
                catalogs[catalogUrl] = handle;
            }

            IResourceLocator locator;
            try
            {
                locator = await handle.AsTask(null, default);
            }
            catch
            {
                // A failed catalog is dropped so the next call loads it again.
                if (catalogs.Remove(catalogUrl) && handle.IsValid())
                {
                    Addressables.Release(handle);
                }

                throw;
            }

            if (!locator.Locate(key, type, out var locations))
            {
                throw new KeyNotFoundException($"Key '{key}' not found in catalog '{catalogUrl}'");
            }

            return locations[0];
        }

        private string ResolveCatalogUrl(string alias, string key)
        {
            if (alias != null && catalogUrlsByAlias != null && catalogUrlsByAlias.TryGetValue(alias, out var catalogUrl))
            {
                return catalogUrl;
            }

            // Reached only when the alias is missing from the table; the alias and key are joined
            // as "alias#key", and a failed parse or resolve yields null, which LocateAsync turns
            // into KeyNotFoundException.
            return ScopedKeyParser.TryParseScopedKey($"{alias}#{key}", out var scopedKey) &&
                   ElrenexAddressableRegistryResolver.Instance.TryResolve(scopedKey, out catalogUrl)
                ? catalogUrl
                : null;
        }
    }
}
