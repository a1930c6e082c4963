// Stand-in for Unity Addressables (UnityEngine.AddressableAssets): JSON catalogs from a path or URL, bundles copied into a cache folder, reference-counted operations finished on later frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Catalog format (JSON): {"bundles": {"name": {"file": "path or URL, relative to the catalog", "hash": "...", "size": bytes}},
    /// "assets": {"key": {"type": "GameObject|Scene", "path": "internal id", "bundles": ["name", ...]}}}.
    /// The first bundle of an asset holds it; a bundle file is JSON: {"internal id": {"name": "...", "children": ["..."]}}.
    /// </summary>
    public static class Addressables
    {
        static readonly HttpClient Http = new();
        static readonly List<AsyncOp> Pending = new();
        static readonly Dictionary<string, AsyncOp> Cached = new();   // load ops by location and type, bundle ops by cache file
        static readonly List<IResourceLocator> Locators = new();

        public static Func<IResourceLocation, string> InternalIdTransformFunc { get; set; }

        /// <summary>Folder of the downloaded bundles (stand-in only; defaults under Application.persistentDataPath).</summary>
        public static string BundleCachePath => Path.Combine(Application.persistentDataPath, "com.unity.addressables", "BundleCache");

        /// <summary>
        /// Succeeds on a later pump with an empty location map that is never added to the locators,
        /// unlike Unity, which loads the runtime settings and the project's content catalog here.
        /// </summary>
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() =>
            new(Start(new AsyncOp { Tick = op => { op.Succeed(new ResourceLocationMap()); return true; } }));

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, bool autoReleaseHandle = false)
        {
            var read = Task.Run(() => ReadText(catalogPath));
            var op = new AsyncOp();
            op.Tick = o =>
            {
                if (!read.IsCompleted) return false;
                try
                {
                    var locator = ParseCatalog(catalogPath, read.GetAwaiter().GetResult());
                    Locators.Add(locator);
                    o.Succeed(locator);
                }
                catch (Exception e)
                {
                    o.Fail(new Exception($"Unable to load content catalog '{catalogPath}': {e.Message}", e));
                }
                if (autoReleaseHandle) o.Release();
                return true;
            };
            return new(Start(op));
        }

        public static void RemoveResourceLocator(IResourceLocator locator) => Locators.Remove(locator);

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) =>
            new(Start(new AsyncOp
            {
                Tick = op =>
                {
                    op.Succeed(Bundles(keys.Cast<object>().SelectMany(ToLocations))
                        .Where(b => !File.Exists(CacheFile(b))).Sum(b => ((AssetBundleRequestOptions)b.Data).BundleSize));
                    return true;
                }
            }));

        public static AsyncOperationHandle DownloadDependenciesAsync(IList<IResourceLocation> locations, bool autoReleaseHandle = false)
        {
            var op = new AsyncOp();
            op.Deps.AddRange(Bundles(locations).Select(BundleOp));
            op.Tick = o => WhenDeps(o, () => o.Succeed(true), autoReleaseHandle);
            return new AsyncOperationHandle(Start(op), op.Version);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location) =>
            new(Shared(location.InternalId + "|" + typeof(TObject).FullName + "|" + string.Join("|", Bundles(new[] { location }).Select(CacheFile)), () =>
            {
                var op = WithBundles(location);
                op.Tick = o => WhenDeps(o, () =>
                {
                    var asset = Build(location, ReadEntry(location));
                    if (asset is TObject) o.Succeed(asset);
                    else o.Fail(new InvalidCastException($"Asset at '{location.InternalId}' is not a {typeof(TObject).Name}"));
                });
                op.Destroyed = o => { if (o.Result is Object asset) Object.DestroyImmediate(asset); };
                return op;
            }));

        /// <summary>
        /// Only a parent can be given here, unlike Unity, whose overloads also take a world-space
        /// flag or instantiation parameters and a tracking flag.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(IResourceLocation location, Transform parent = null)
        {
            var prefab = LoadAssetAsync<GameObject>(location).op;
            var op = new AsyncOp();
            op.Deps.Add(prefab);
            op.Tick = o => WhenDeps(o, () => o.Succeed(Object.Instantiate((GameObject)prefab.Result, parent)));
            op.Destroyed = o => { if (o.Result is GameObject instance) Object.Destroy(instance); };
            return new(Start(op));
        }

        /// <summary>
        /// The scene's contents are only empty objects named by the entry's children, registered
        /// with the host and then loaded by name, unlike Unity, which loads the scene stored in the
        /// bundle.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            var op = WithBundles(location);
            AsyncOperation loading = null;
            string sceneName = null;
            op.Tick = o =>
            {
                if (loading == null)
                {
                    return WhenDeps(o, () =>
                    {
                        var entry = ReadEntry(location);
                        sceneName = (string)entry["name"] ?? location.PrimaryKey;
                        UnityHost.RegisterScene(sceneName, () => Children(entry, null));
                        loading = SceneManager.LoadSceneAsync(sceneName, loadMode);
                    });
                }
                if (!loading.isDone) return false;
                o.Succeed(new SceneInstance { Scene = SceneManager.GetSceneByName(sceneName) });
                return true;
            };
            return new(Start(op));
        }

        public static void Release(AsyncOperationHandle handle) => Release(handle.op, handle.IsValid());

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release(handle.op, handle.IsValid());

        /// <summary>Deletes cached bundles that no loaded catalog names and no live operation holds.</summary>
        public static AsyncOperationHandle<bool> CleanBundleCache() =>
            new(Start(new AsyncOp
            {
                Tick = op =>
                {
                    var keep = new HashSet<string>(Locators.OfType<ResourceLocationMap>()
                        .SelectMany(l => Bundles(l.Keys.SelectMany(k => l.Locate(k, null, out var found) ? found : new List<IResourceLocation>())))
                        .Select(CacheFile).Concat(Cached.Keys));
                    if (Directory.Exists(BundleCachePath))
                        foreach (var file in Directory.GetFiles(BundleCachePath).Where(f => !keep.Contains(f)))
                            File.Delete(file);
                    op.Succeed(true);
                    return true;
                }
            }));

        // ---- the engine behind the API ----

        static AsyncOp Start(AsyncOp op)
        {
            UnityHost.EngineUpdate -= Pump;   // (re)hooked on every start: a new engine boot may have cleared the event
            UnityHost.EngineUpdate += Pump;
            Pending.Add(op);
            return op;
        }

        static void Pump()
        {
            foreach (var op in Pending.ToArray())
            {
                bool finished;
                try { finished = op.Tick(op); }
                catch (Exception e) { if (!op.IsDone) op.Fail(e); finished = true; }
                if (finished) Pending.Remove(op);
            }
        }

        /// <summary>An operation shared by everyone asking for the same thing: a second request adds a reference.</summary>
        static AsyncOp Shared(string key, Func<AsyncOp> create)
        {
            if (Cached.TryGetValue(key, out var op))
            {
                op.RefCount++;
                return op;
            }
            op = create();
            var destroyed = op.Destroyed;
            op.Destroyed = o => { Cached.Remove(key); destroyed?.Invoke(o); };
            Cached[key] = op;
            return Start(op);
        }

        static AsyncOp WithBundles(IResourceLocation location)
        {
            var op = new AsyncOp();
            op.Deps.AddRange(Bundles(new[] { location }).Select(BundleOp));
            return op;
        }

        /// <summary>Waits for the dependencies, fails with the first failed one, else runs <paramref name="then"/>.</summary>
        static bool WhenDeps(AsyncOp op, Action then, bool autoRelease = false)
        {
            if (op.Deps.Any(d => !d.IsDone)) return false;
            var failed = op.Deps.FirstOrDefault(d => d.Status == AsyncOperationStatus.Failed);
            if (failed != null) op.Fail(failed.Error);
            else then();
            if (autoRelease && op.IsDone) op.Release();
            return op.IsDone;
        }

        static void Release(AsyncOp op, bool valid)
        {
            if (!valid)
            {
                Debug.LogError("Addressables.Release was called on an invalid operation handle.");
                return;
            }
            op.Release();
            if (op.RefCount <= 0) Pending.Remove(op);
        }

        /// <summary>A bundle: shared per cache file; downloaded (copied or fetched over HTTP) when not cached yet.</summary>
        static AsyncOp BundleOp(IResourceLocation bundle)
        {
            var file = CacheFile(bundle);
            return Shared(file, () =>
            {
                Task download = null;
                var op = new AsyncOp();
                op.Tick = o =>
                {
                    if (download == null)
                    {
                        if (File.Exists(file))
                        {
                            o.Succeed(file);
                            return true;
                        }
                        o.TotalBytes = ((AssetBundleRequestOptions)bundle.Data).BundleSize;
                        var source = Transform(bundle);
                        download = Task.Run(() => Download(source, file, o));
                        return false;
                    }
                    if (!download.IsCompleted) return false;
                    if (download.IsFaulted) o.Fail(new Exception($"Unable to download bundle '{bundle.InternalId}': {download.Exception.GetBaseException().Message}"));
                    else o.Succeed(file);
                    return true;
                };
                return op;
            });
        }

        /// <summary>
        /// Bundles are plain files copied from disk or fetched over HTTP into the cache folder,
        /// unlike Unity, which downloads them through UnityWebRequest into its asset bundle cache.
        /// </summary>
        static async Task Download(string source, string file, AsyncOp op)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var part = file + ".part";
            using (var input = IsHttp(source) ? await Http.GetStreamAsync(source) : File.OpenRead(LocalPath(source)))
            using (var output = File.Create(part))
            {
                var buffer = new byte[64 * 1024];
                int n;
                while ((n = await input.ReadAsync(buffer)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, n));
                    Interlocked.Add(ref op.DownloadedBytes, n);
                }
            }
            File.Move(part, file, true);
        }

        static string Transform(IResourceLocation location) => InternalIdTransformFunc?.Invoke(location) ?? location.InternalId;

        /// <summary>The cache file of a bundle: keyed by its (transformed) id and its hash.</summary>
        static string CacheFile(IResourceLocation bundle)
        {
            var id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Transform(bundle)))).Substring(0, 16);
            return Path.Combine(BundleCachePath, id + "_" + (((AssetBundleRequestOptions)bundle.Data).Hash ?? "0") + ".bundle");
        }

        static IEnumerable<IResourceLocation> ToLocations(object key)
        {
            if (key is IResourceLocation location) return new[] { location };
            return Locators.SelectMany(l => l.Locate(key, null, out var found) ? found : new List<IResourceLocation>());
        }

        /// <summary>The unique bundle locations in the dependency trees of the given locations.</summary>
        static List<IResourceLocation> Bundles(IEnumerable<IResourceLocation> locations)
        {
            var bundles = new List<IResourceLocation>();
            void Walk(IResourceLocation l)
            {
                if (l.Data is AssetBundleRequestOptions && !bundles.Any(b => b.InternalId == l.InternalId)) bundles.Add(l);
                foreach (var d in l.Dependencies) Walk(d);
            }
            foreach (var l in locations) Walk(l);
            return bundles;
        }

        static JObject ReadEntry(IResourceLocation location)
        {
            var bundle = location.Dependencies.FirstOrDefault() ?? throw new Exception($"'{location.InternalId}' has no bundle");
            return JObject.Parse(File.ReadAllText(CacheFile(bundle)))[location.InternalId] as JObject
                ?? throw new Exception($"Bundle '{bundle.InternalId}' does not hold '{location.InternalId}'");
        }

        /// <summary>
        /// The asset is built as a new GameObject named from the bundle entry, with one empty child
        /// per listed name, unlike Unity, which loads the serialized asset out of the bundle.
        /// </summary>
        static Object Build(IResourceLocation location, JObject entry)
        {
            return UnityHost.Prefab(() =>
            {
                var root = new GameObject((string)entry["name"] ?? location.PrimaryKey);
                Children(entry, root.transform);
                return root;
            });
        }

        static void Children(JObject entry, Transform parent)
        {
            foreach (var child in entry["children"]?.Values<string>() ?? Enumerable.Empty<string>())
                new GameObject(child).transform.SetParent(parent, false);
        }

        static bool IsHttp(string path) => path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        static string LocalPath(string path) => path.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(path).LocalPath : path;

        static async Task<string> ReadText(string path) => IsHttp(path) ? await Http.GetStringAsync(path) : await File.ReadAllTextAsync(LocalPath(path));

        /// <summary>
        /// Reads only the JSON layout described above, not Unity's content catalog format.
        /// </summary>
        static IResourceLocator ParseCatalog(string catalogPath, string json)
        {
            var root = JObject.Parse(json);
            var baseUri = IsHttp(catalogPath) ? new Uri(catalogPath) : new Uri(Path.GetFullPath(LocalPath(catalogPath)));
            var bundles = new Dictionary<string, IResourceLocation>();
            foreach (var b in (root["bundles"] as JObject ?? new JObject()).Properties())
            {
                var file = new Uri(baseUri, (string)b.Value["file"]);
                bundles[b.Name] = new ResourceLocationBase(b.Name, file.IsFile ? file.LocalPath : file.AbsoluteUri, typeof(object),
                    new AssetBundleRequestOptions { Hash = (string)b.Value["hash"], BundleName = b.Name, BundleSize = (long?)b.Value["size"] ?? 0 }, null);
            }
            var locator = new ResourceLocationMap();
            foreach (var a in (root["assets"] as JObject ?? new JObject()).Properties())
            {
                var type = (string)a.Value["type"] == "Scene" ? typeof(SceneInstance) : typeof(GameObject);
                var deps = a.Value["bundles"]?.Values<string>().Select(n => bundles[n]).ToList();
                locator.Add(a.Name, new ResourceLocationBase(a.Name, (string)a.Value["path"] ?? a.Name, type, null, deps));
            }
            return locator;
        }
    }
}
