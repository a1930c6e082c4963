using System;
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace Elrenex.Unity.Addressable
{
    /// <summary>
    /// Canonicalizes bundle URLs of hash-keyed (shared) bundles.
    /// </summary>
    /// <remarks>
    /// Hooks <see cref="Addressables.InternalIdTransformFunc"/>, chaining any previously installed
    /// transform. Bundle URLs whose <c>AssetBundleRequestOptions.Hash</c> is set are collapsed into
    /// the first URL registered for that content hash, <i>before</i> Unity uses it as a cache key.
    /// For bundles without a hash nothing is recorded and the URL is returned unchanged.
    /// </remarks>
    internal static class SharedBundleIdCanonicalizer
    {
        private static Func<IResourceLocation, string> _previousTransform;
        private static bool _installed;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Install()
        {
            if (_installed)
            {
                return;
            }

            _installed = true;
            // The earlier transform is saved before replacing it, so Transform can run it first
            // and keep its rewrite; the _installed guard stops a second call from chaining
            // Transform to itself.
            _previousTransform = Addressables.InternalIdTransformFunc;
            Addressables.InternalIdTransformFunc = Transform;
            Debug.Log("[SharedBundleIdCanonicalizer] Installed.");
        }

        private static string Transform(IResourceLocation location)
        {
            // Falls back to the raw InternalId when no earlier transform exists or it returns
            // null; a null location with no earlier transform yields null.
            var internalId = _previousTransform?.Invoke(location) ?? location?.InternalId;

            // Only URLs ending in ".bundle", compared case-insensitively, are canonicalized; null,
            // empty or other ids pass through.
            if (string.IsNullOrEmpty(internalId) ||
                !internalId.EndsWith(".bundle", StringComparison.OrdinalIgnoreCase))
            {
                return internalId;
            }

            var contentKey = TryGetContentKey(location);
            if (contentKey == null)
            {
                // Not a Unity-hash-keyed (shared content) bundle — leave untouched.
                return internalId;
            }

            // The first URL registered for this content wins and is kept for the session.
            var canonical = CanonicalIdByContentKey.GetOrAdd(contentKey, internalId);

            // Ordinal comparison, so URLs differing only in case count as different copies and are
            // logged.
            if (!string.Equals(canonical, internalId, StringComparison.Ordinal))
            {
                Debug.Log(
                    $"[SharedBundleIdCanonicalizer] Reusing already-registered copy of content '{contentKey}'.\n" +
                    $"  requested: {internalId}\n" +
                    $"  reused   : {canonical}");
            }

            // Runs for every hash-keyed bundle, including the one whose URL was just registered,
            // so the first sighting of each bundle name is recorded.
            WarnOnBundleNameCollision(location, internalId, contentKey);

            // Every later location with the same hash gets the first URL, so Unity sees one cache
            // key and loads the content once.
            return canonical;
        }

        /// <summary>
        /// Content hash first seen for each bundle name.
        /// </summary>
        /// <remarks>
        /// When a bundle name shows up with a different content hash, an error naming the offending
        /// url is logged, once per bundle name per session.
        /// </remarks>
        private static readonly ConcurrentDictionary<string, string> ContentKeyByBundleName = new();
        private static readonly ConcurrentDictionary<string, bool> ReportedBundleNameCollisions = new();

        private static void WarnOnBundleNameCollision(IResourceLocation location, string internalId, string contentKey)
        {
            // Bundle names are case-sensitive keys; locations without options or without a name
            // are not tracked.
            if (location.Data is not AssetBundleRequestOptions options || string.IsNullOrEmpty(options.BundleName))
            {
                return;
            }

            var previousContent = ContentKeyByBundleName.GetOrAdd(options.BundleName, contentKey);
            if (string.Equals(previousContent, contentKey, StringComparison.Ordinal))
            {
                return;
            }

            // TryAdd succeeds only once per bundle name, which limits the error to one report per
            // session.
            if (!ReportedBundleNameCollisions.TryAdd(options.BundleName, true))
            {
                return;
            }

            Debug.LogError(
                $"[SharedBundleIdCanonicalizer] Bundle '{options.BundleName}' ships DIFFERENT content in two packages " +
                $"(content hashes '{previousContent}' vs '{contentKey}'). They share one internal CAB name, so Unity " +
                "cannot keep both loaded: whichever loads second will fail, or resolve against the wrong " +
                $"shaders/assets.\n  offending url: {internalId}\n  " +
                "Fix in the build pipeline: give each package a distinct AddressableAssetSettings.ShaderBundleNaming " +
                "(Custom per package id, or DefaultGroupGuid).");
        }

        /// <summary>
        /// Keyed by content hash; entries are never removed, so the first URL stays canonical for
        /// the session.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> CanonicalIdByContentKey = new();

        /// <summary>
        /// Returns the Unity asset hash used by the Addressables content pipeline, or null.
        /// </summary>
        /// <remarks>
        /// Reads <see cref="AssetBundleRequestOptions.Hash"/> from the location's data; returns null
        /// when the location carries no bundle options or the hash is empty.
        /// </remarks>
        internal static string TryGetContentKey(IResourceLocation location)
        {
            if (location?.Data is not AssetBundleRequestOptions options)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(options.Hash))
            {
                return options.Hash;
            }

            return null;
        }
    }
}
