/*
 * Keeps two bounded key-value stores per domain name, a static one and a dynamic one, and persists
 * each to its own JSON file under an L2Cache directory. The constructor loads both files on a
 * background task and starts a save loop. The get, set, clear and invalidate methods wait for that
 * load before touching the dictionaries. Writes only mark the cache dirty, and the loop writes
 * both files every ten seconds while it is dirty; ForceFlush and Shutdown write at once under the
 * same lock. Values read from disk stay as JTokens until a typed read converts them and stores the
 * typed object in their place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrenex._App.Core.ElrenexServiceSdk.ServiceInfrastructure.Caching
{
    /// <summary>
    /// Holds the two stores side by side, each with its own dictionary, key queue, item cap and
    /// file.
    /// </summary>
    public class PersistentL2Cache
    {
        private readonly string _cacheDirectory;
        private readonly string _staticFilePath;
        private readonly string _dynamicFilePath;
        
        /// <summary>
        /// Values are JTokens after loading from disk, or caller objects after a set or a
        /// successful typed read.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _staticCache = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentDictionary<string, object> _dynamicCache = new ConcurrentDictionary<string, object>();
        
        /// <summary>
        /// Records keys in first-insertion order and drives eviction: the oldest queued key is
        /// removed first. An overwrite of an existing key does not requeue it.
        /// </summary>
        private readonly ConcurrentQueue<string> _staticKeysOrder = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> _dynamicKeysOrder = new ConcurrentQueue<string>();
        
        private readonly object _writeLock = new object();
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        
        private const int MaxStaticItems = 300;
        private const int MaxDynamicItems = 300;
        /// <summary>
        /// Set by every mutation. ForceFlush clears it before writing and sets it again if the
        /// write fails.
        /// </summary>
        private bool _isDirty = false;
        private readonly Task _initTask;

        public PersistentL2Cache(string domainName, string baseDirectoryPath = null)
        {
            if (string.IsNullOrEmpty(baseDirectoryPath))
            {
                // A null or empty base path falls back to a folder under the user's local
                // application data.
                baseDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElrenexSaverseApp");
            }
            
            _cacheDirectory = Path.Combine(baseDirectoryPath, "L2Cache");
            // For example, domain "Users" gives L2Cache/Users_static.json and
            // L2Cache/Users_dynamic.json.
            _staticFilePath = Path.Combine(_cacheDirectory, $"{domainName}_static.json");
            _dynamicFilePath = Path.Combine(_cacheDirectory, $"{domainName}_dynamic.json");
            
            // File reading runs off the constructor's thread, so construction does not block on
            // disk I/O.
            _initTask = Task.Run(() => Initialize());
            
            // The loop task is discarded; it runs until Shutdown cancels the token.
            _ = BackgroundSaveLoopAsync();
        }

        private void EnsureInitialized()
        {
            // Blocks the caller until loading finishes. Initialize catches its own exceptions, so
            // a failed load leaves whatever was read so far instead of throwing here.
            _initTask?.Wait();
        }

        private void Initialize()
        {
            try
            {
                if (!Directory.Exists(_cacheDirectory))
                {
                    Directory.CreateDirectory(_cacheDirectory);
                }
                
                // A missing file simply leaves that store empty.
                if (File.Exists(_staticFilePath))
                {
                    var json = File.ReadAllText(_staticFilePath);
                    // Values come back as JTokens, not the caller's types; TryGet converts them
                    // lazily.
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    // File content of literal null deserialises to null and is skipped.
                    if (dict != null)
                    {
                        foreach (var kvp in dict)
                        {
                            _staticCache[kvp.Key] = kvp.Value;
                            // The order of keys in the file becomes the eviction order after a
                            // restart.
                            _staticKeysOrder.Enqueue(kvp.Key);
                        }
                    }
                }
                
                if (File.Exists(_dynamicFilePath))
                {
                    var json = File.ReadAllText(_dynamicFilePath);
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    if (dict != null)
                    {
                        foreach (var kvp in dict)
                        {
                            _dynamicCache[kvp.Key] = kvp.Value;
                            _dynamicKeysOrder.Enqueue(kvp.Key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Loading errors are only logged, and the cache keeps working with what it has in
                // memory.
                Console.Error.WriteLine($"[PersistentL2Cache] Initialization failed for files '{_staticFilePath}' / '{_dynamicFilePath}': {ex.Message}");
            }
        }

        public bool TryGetStatic<T>(string key, out T value)
        {
            EnsureInitialized();
            if (_staticCache.TryGetValue(key, out var raw))
            {
                // A value put there by SetStatic or by an earlier conversion is returned as is.
                if (raw is T typedVal)
                {
                    value = typedVal;
                    return true;
                }
                
                if (raw is JToken token)
                {
                    try
                    {
                        // A JSON string read as a non-string type is treated as nested JSON text
                        // and parsed a second time; a string that is not JSON is converted directly.
                        if (token.Type == JTokenType.String && typeof(T) != typeof(string))
                        {
                            var innerJson = token.ToObject<string>();
                            try
                            {
                                // For example, a stored string "{\"a\":1}" read as a class type is
                                // parsed into that type, and "42" read as int gives 42. A string
                                // that is not valid JSON for T falls back to direct token
                                // conversion.
                                value = JsonConvert.DeserializeObject<T>(innerJson);
                            }
                            catch (JsonException)
                            {
                                value = token.ToObject<T>();
                            }
                        }
                        else
                        {
                            value = token.ToObject<T>();
                        }
                        // A successful conversion replaces the JToken, so later reads with the
                        // same T take the fast path. A null result is neither stored nor reported
                        // as a hit.
                        if (value != null)
                            _staticCache[key] = value;
                        return value != null;
                    }
                    catch { }
                }
            }
            // A missing key, a non-JToken value of another type, or any conversion exception all
            // end here as a miss.
            value = default;
            return false;
        }

        /// <summary>
        /// Same lookup and lazy conversion as TryGetStatic, against the dynamic store.
        /// </summary>
        public bool TryGetDynamic<T>(string key, out T value)
        {
            EnsureInitialized();
            if (_dynamicCache.TryGetValue(key, out var raw))
            {
                if (raw is T typedVal)
                {
                    value = typedVal;
                    return true;
                }
                
                if (raw is JToken token)
                {
                    try
                    {
                        if (token.Type == JTokenType.String && typeof(T) != typeof(string))
                        {
                            var innerJson = token.ToObject<string>();
                            try
                            {
                                value = JsonConvert.DeserializeObject<T>(innerJson);
                            }
                            catch (JsonException)
                            {
                                value = token.ToObject<T>();
                            }
                        }
                        else
                        {
                            value = token.ToObject<T>();
                        }
                        if (value != null)
                            _dynamicCache[key] = value;
                        return value != null;
                    }
                    catch { }
                }
            }
            value = default;
            return false;
        }

        public void SetStatic<T>(string key, T value)
        {
            // Null values are ignored and leave any existing entry untouched.
            if (value == null) return;
            EnsureInitialized();
            
            // Newness is checked before the write so that only first insertions enter the key
            // queue.
            bool isNew = !_staticCache.ContainsKey(key);
            _staticCache[key] = value;
            
            if (isNew)
            {
                _staticKeysOrder.Enqueue(key);
                // For example, with 300 entries, adding a 301st new key makes Count 301. The
                // oldest queued key is then dequeued and removed, bringing Count back to 300.
                while (_staticCache.Count > MaxStaticItems)
                {
                    if (_staticKeysOrder.TryDequeue(out var k))
                        _staticCache.TryRemove(k, out _);
                    else
                        break;
                }
            }
            
            // Nothing is written here; the background loop or ForceFlush persists the change
            // later.
            _isDirty = true;
        }

        public void SetDynamic<T>(string key, T value)
        {
            if (value == null) return;
            EnsureInitialized();
            
            bool isNew = !_dynamicCache.ContainsKey(key);
            _dynamicCache[key] = value;
            
            if (isNew)
            {
                _dynamicKeysOrder.Enqueue(key);
                while (_dynamicCache.Count > MaxDynamicItems)
                {
                    // A dequeued key may already be gone from the dictionary, for example after
                    // InvalidateDynamicPrefix. TryRemove then removes nothing, and the loop
                    // dequeues again until Count is within the cap.
                    if (_dynamicKeysOrder.TryDequeue(out var k))
                        _dynamicCache.TryRemove(k, out _);
                    else
                        break;
                }
            }
            
            _isDirty = true;
        }

        public void Clear()
        {
            EnsureInitialized();
            _staticCache.Clear();
            _dynamicCache.Clear();
            // The queues are drained too, so later evictions do not pick keys from before the
            // clear.
            while (_staticKeysOrder.TryDequeue(out _)) { }
            while (_dynamicKeysOrder.TryDequeue(out _)) { }
            _isDirty = true;
            // Writes both files as empty objects at once instead of waiting for the loop.
            ForceFlush();
        }

        public void InvalidateDynamicPrefix(string prefix)
        {
            // Without this check an empty prefix would match and remove every key.
            if (string.IsNullOrEmpty(prefix)) return;
            EnsureInitialized();
            var keysToRemove = new List<string>();
            // Matching uses ordinal, case-sensitive comparison. Keys are gathered first and
            // removed in a separate pass.
            foreach (var key in _dynamicCache.Keys)
            {
                if (key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    keysToRemove.Add(key);
                }
            }
            
            // The dirty flag is raised only when something was actually removed.
            if (keysToRemove.Count > 0)
            {
                foreach (var key in keysToRemove)
                {
                    _dynamicCache.TryRemove(key, out _);
                }
                _isDirty = true;
            }
        }

        public void ForceFlush()
        {
            lock (_writeLock)
            {
                if (!_isDirty) return;
                
                // Clearing the flag before writing means a set that happens during the write marks
                // the cache dirty again for the next flush.
                _isDirty = false;
                try
                {
                    if (!Directory.Exists(_cacheDirectory)) Directory.CreateDirectory(_cacheDirectory);
                    
                    // Each store is copied into a plain Dictionary snapshot before serialising.
                    // Unconverted JTokens are written back as the JSON they came from.
                    var staticJson = JsonConvert.SerializeObject(new Dictionary<string, object>(_staticCache), Formatting.Indented);
                    File.WriteAllText(_staticFilePath, staticJson);
                    
                    var dynamicJson = JsonConvert.SerializeObject(new Dictionary<string, object>(_dynamicCache), Formatting.Indented);
                    File.WriteAllText(_dynamicFilePath, dynamicJson);
                }
                catch (Exception ex)
                {
                    _isDirty = true; // Retry later
                    Console.Error.WriteLine($"[PersistentL2Cache] ForceFlush to disk failed: {ex.Message}");
                }
            }
        }

        private async Task BackgroundSaveLoopAsync()
        {
            while (!_cts.Token.IsCancellationRequested)
            {
                try
                {
                    // Cancellation during the wait throws OperationCanceledException, which ends
                    // the loop.
                    await Task.Delay(10000, _cts.Token); // Sweep every 10 seconds
                    if (_isDirty)
                    {
                        // The flush runs on the thread pool; its lock keeps it from overlapping a
                        // ForceFlush call.
                        await Task.Run(() => ForceFlush(), _cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Other errors are logged and the loop keeps going.
                    Console.Error.WriteLine($"[PersistentL2Cache] BackgroundSaveLoop exception: {ex.Message}");
                }
            }
        }

        public void Shutdown()
        {
            // The loop is cancelled first, then a final flush runs on the caller's thread; the
            // lock makes it wait for any flush the loop already started.
            _cts.Cancel();
            ForceFlush();
        }
    }
}
