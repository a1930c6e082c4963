/*
 * Tests the scoped addressable loader against packages written to a temp root and registered with
 * the registry resolver under "@elrenex/<package>@1.0". Most tests boot the host through Start and
 * wait for the resolver to register, and Register then writes a catalog and maps the alias to it.
 * Tasks are awaited by pumping the engine until they finish, and the checks are made on assets,
 * handles, bundle cache files and log messages. Shared-bundle tests register several packages that
 * share one bundle name, so download sizes and hash clashes show up across packages.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elrenex._App.Core.Addressable;
using Elrenex.Shared.Utils;
using Elrenex.Unity.Addressable;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Addr
{
    public class ScopedAddressableTests : IDisposable
    {
        private readonly string root = AddrContent.NewFolder();
        /// <summary>
        /// A unique package per test instance keeps aliases, shared-bundle names and cached bundles
        /// from mixing between tests.
        /// </summary>
        private readonly string package = "pkg" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Booted inside each test, so the engine's context (not xunit's) owns the async void work.
        private void Start()
        {
            UnityHost.Boot();
            Assert.True(UnityHost.RunUntil(() => HasLog("Resolver registered: ElrenexAddressableRegistryResolver")));
        }

        public void Dispose() => Directory.Delete(root, true);

        private string Alias => $"@elrenex/{package}@1.0";
        private static ScopedAddressableLoader Loader => SingletonMonoBehaviour<ScopedAddressableLoader>.Instance;
        private static bool HasLog(string text) => UnityHost.Logs.Any(l => l.Message.Contains(text));

        internal static T Await<T>(Task<T> task)
        {
            // The engine is pumped until the task finishes, for at most 20; a timeout fails with
            // "timed out".
            Assert.True(UnityHost.RunUntil(() => task.IsCompleted, 20), "timed out");
            // GetResult rethrows the task's own exception rather than wrapping it in an
            // AggregateException.
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Turns a plain Task into a Task&lt;int&gt; so the generic Await can pump it; the
        /// continuation runs on the default scheduler and rethrows any failure through GetResult.
        /// </summary>
        internal static void Await(Task task) => Await(task.ContinueWith(t => { t.GetAwaiter().GetResult(); return 0; }, TaskScheduler.Default));

        private string Register(string package = null, string sharedHash = null)
        {
            // The shared bundle's name is always "shared-" + this.package, so every package
            // registered in one test names the same shared bundle; only a passed sharedHash makes
            // its content differ.
            var catalog = AddrContent.WritePackage(root, package ?? this.package, "shared-" + this.package, sharedHash ?? "hash-shared-" + this.package);
            ElrenexAddressableRegistryResolver.Instance.Register($"@elrenex/{package ?? this.package}@1.0", catalog);
            return catalog;
        }

        [Fact]
        public void ScopedKeysParseAndBadKeysThrow()
        {
            var key = ScopedKeyParser.ParseScopedKey("@org/pkg@1.2#Props/Cube");
            Assert.Equal(("org", "pkg", "1.2", "Props/Cube", "@org/pkg@1.2"), (key.Organization, key.PackageName, key.Version, key.AssetName, key.PackageKey));
            Assert.Equal("@org/pkg", ScopedKeyParser.ParseScopedKey("@org/pkg#Cube").GetPackageIdentifier());
            Assert.Equal("1.2", ScopedKeyParser.ParsePackageKey("@org/pkg@1.2").Version);
            Assert.Equal("@org/pkg@1.2#Cube", ScopedKeyParser.CreateScopedKey("org", "pkg", "Cube", "1.2"));
            // Without the leading '@', parsing throws.
            Assert.Throws<ScopedKeyParseException>(() => ScopedKeyParser.ParseScopedKey("org/pkg#Cube"));
            // A package key with no "#asset" part is not a scoped key, so TryParse returns false.
            Assert.False(ScopedKeyParser.TryParseScopedKey("@org/pkg@1.2", out _));
        }

        [Fact]
        public void BootCreatesTheLoaderWithItsConfig()
        {
            Start();
            var loaderObject = GameObject.Find("[Singleton] ScopedAddressableLoader");
            Assert.NotNull(loaderObject.GetComponent<ElrenexScopedAddressableLoaderConfig>());
            Assert.Same(Loader, loaderObject.GetComponent<ScopedAddressableLoader>());
            Assert.True(HasLog("Addressables initialized"));
            Assert.NotNull(Addressables.InternalIdTransformFunc);
        }

        [Fact]
        public void ResolversRegisterOnceAndCleanupDropsThem()
        {
            Start();
            Register();
            Assert.True(ElrenexAddressableRegistryResolver.Instance.TryResolve(ScopedKeyParser.ParseScopedKey(Alias + "#Cube"), out var url));
            Assert.EndsWith("catalog.json", url);
            // Registering the same resolver a second time only logs "Resolver already registered".
            Loader.RegisterResolver(ElrenexAddressableRegistryResolver.Instance);
            Assert.True(HasLog("Resolver already registered"));

            // Cleanup drops the registered resolvers, so the next load finds none, logs it and
            // returns null.
            Loader.Cleanup();

            Assert.Null(Await(Loader.LoadAssetAsync<GameObject>(Alias + "#Cube")));
            Assert.True(HasLog("No resolvers registered"));
        }

        [Fact]
        public void DownloadReportsProgressAndSizesFollowTheCache()
        {
            Start();
            var bytes = AddrContent.PackageBytes(Register());
            using var server = new FileServer(root);
            // Re-pointing the alias at the HTTP catalog makes the download go through the file
            // server.
            ElrenexAddressableRegistryResolver.Instance.Register(Alias, $"{server.Url}{package}/catalog.json");
            var scopedKey = ScopedKeyParser.ParseScopedKey(Alias + "#Cube");
            // Before any download, the total and the remaining size both equal the two bundles'
            // declared sizes.
            Assert.Equal((bytes, bytes), Await(ScopedAddressableAssetLoader.GetDownloadSizeAsync(scopedKey)));

            float last = -1;
            var progress = new Reporter(p => last = p);
            Await(ScopedAddressableAssetLoader.DownloadAsync(Alias, "Cube", scopedKey, progress, default));

            Assert.Equal(1f, last);
            // Two cached files: the package's assets bundle and the shared bundle.
            Assert.Equal(2, Directory.GetFiles(Addressables.BundleCachePath).Length);
            Assert.Equal((bytes, 0L), Await(ScopedAddressableAssetLoader.GetDownloadSizeAsync(scopedKey)));
        }

        [Fact]
        public void LoadedAssetStaysUntilItsHandlesAreReleased()
        {
            Start();
            Register();
            var scopedKey = ScopedKeyParser.ParseScopedKey(Alias + "#Cube");
            var cube = Await(ScopedAddressableAssetLoader.LoadAsync<GameObject>(Alias, "Cube", scopedKey));
            var result = Await(Loader.LoadAssetAsync<GameObject>(scopedKey));
            Assert.Equal("Cube", cube.name);
            Assert.Same(cube, result.asset);

            // The registry holds one handle for the alias; releasing it leaves the handle returned
            // by LoadAssetAsync still valid.
            AddressableHandleRegistry.ReleaseAlias(Alias);
            Assert.True(HasLog($"Released alias={Alias} handles=1"));
            Assert.True(result.handle.IsValid());
            Addressables.Release(result.handle);

            Assert.False(result.handle.IsValid());
            // Compared with == rather than Assert.Null, so an asset destroyed once its last handle
            // was released counts as null.
            Assert.True(cube == null);
            Assert.Null(Await(Loader.LoadAssetAsync<GameObject>(Alias + "#Nope")));
            Assert.True(HasLog("Asset 'Nope' not found"));
        }

        [Fact]
        public void InstantiateGivesALiveCopy()
        {
            Start();
            Register();
            var parent = new GameObject("Parent").transform;
            var cube = Await(Loader.InstantiateAsync(Alias + "#Cube", parent));
            Assert.Same(parent, cube.transform.parent);
            // "Body" is the child listed for the prefab in the bundle written by WritePackage.
            Assert.Equal("Body", cube.transform.GetChild(0).name);
            Assert.True(cube.activeInHierarchy);
        }

        [Fact]
        public void CleanBundleCacheDeletesBundlesOfReleasedCatalogs()
        {
            Start();
            Register();
            Await(Loader.DownloadAssetAsync(ScopedKeyParser.ParseScopedKey(Alias + "#Cube")));
            Assert.NotEmpty(Directory.GetFiles(Addressables.BundleCachePath));

            Loader.Cleanup();
            // The cache files are removed after the call returns, so the test waits until the
            // folder is empty.
            Loader.CleanBundleCache();

            Assert.True(UnityHost.RunUntil(() => Directory.GetFiles(Addressables.BundleCachePath).Length == 0));
        }

        [Fact]
        public void SharedBundlesDownloadOnceAndNameClashesAreReported()
        {
            Start();
            var first = Register();
            // The second package uses the same shared bundle name and hash as the first, whose
            // download already cached that bundle.
            var second = Register(package + "b");
            Await(Loader.DownloadAssetAsync(ScopedKeyParser.ParseScopedKey(Alias + "#Cube")));

            var (total, remaining) = Await(ScopedAddressableAssetLoader.GetDownloadSizeAsync(ScopedKeyParser.ParseScopedKey($"@elrenex/{package}b@1.0#Cube")));

            Assert.Equal(AddrContent.PackageBytes(second), total);
            // Only the shared bundle (1000 bytes) is cached, so the assets bundle alone is left to
            // download.
            Assert.Equal(total - 1000, remaining);
            Assert.True(HasLog($"Reusing already-registered copy of content 'hash-shared-{package}'"));
            // Package c ships the same bundle name with another hash, which the loader reports as
            // an error.
            Register(package + "c", "hash-other-" + package);
            Await(ScopedAddressableAssetLoader.GetDownloadSizeAsync(ScopedKeyParser.ParseScopedKey($"@elrenex/{package}c@1.0#Cube")));
            Assert.Contains(UnityHost.Logs, l => l.Type == LogType.Error && l.Message.Contains("ships DIFFERENT content"));
        }

        [Fact]
        public void AFailedCatalogIsLoadedAgainOnTheNextCall()
        {
            Start();
            // The alias points at a catalog that does not exist yet, so the first load faults.
            var catalog = Path.Combine(root, package, "catalog.json");
            ElrenexAddressableRegistryResolver.Instance.Register(Alias, catalog);
            var failed = Loader.LoadAssetAsync<GameObject>(Alias + "#Cube");
            Assert.True(UnityHost.RunUntil(() => failed.IsCompleted));
            Assert.True(failed.IsFaulted);

            Register();

            // Loading again after Register writes the catalog succeeds, so the failed catalog load
            // was not kept.
            Assert.Equal("Cube", Await(Loader.LoadAssetAsync<GameObject>(Alias + "#Cube")).asset.name);
        }

        [Fact]
        public void ALoadOfAnUnknownPackageIsTriedAgainOnceItIsRegistered()
        {
            Start();
            var scopedKey = ScopedKeyParser.ParseScopedKey(Alias + "#Cube");
            // An alias with no registration gives null rather than a fault, and the same call
            // succeeds once the package is registered.
            Assert.Null(Await(ScopedAddressableAssetLoader.LoadAsync<GameObject>(Alias, "Cube", scopedKey)));

            Register();

            Assert.Equal("Cube", Await(ScopedAddressableAssetLoader.LoadAsync<GameObject>(Alias, "Cube", scopedKey)).name);
        }

        /// <summary>
        /// Calls the callback at once on the reporting thread, unlike Progress&lt;T&gt;, which
        /// posts each report to the context it captured.
        /// </summary>
        private sealed class Reporter : IProgress<float>
        {
            private readonly Action<float> report;
            public Reporter(Action<float> report) => this.report = report;
            public void Report(float value) => report(value);
        }
    }
}
