/*
 * Tracks downloads of addressable assets, scenes and plain files queued on the injected download
 * manager, records each as a job in the inherited jobsById table, and reports one combined
 * progress figure for the current batch. Public download methods first get or prefetch a size,
 * then enqueue a request and register the job. Registering the first job starts a download session
 * and a 100 ms polling loop. The methods then wait, load or spawn as asked. Download manager
 * events update each job's progress and status. Every completion, failure or registration restarts
 * a one-second debounce; once all registered jobs have settled, it reports 100%, stops the loop
 * and calls CheckAllDownloadsCompleted.
 */
namespace Elrenex.Core.GameState
{
    using Cysharp.Threading.Tasks;
    using Elrenex.Core.Addressable;
    using Elrenex.Core.Common.Utils;
    using Elrenex.Core.Download;
    using Elrenex.Core.Download.Request;
    using Elrenex.Core.JobManager;
    using Elrenex.Core.ElrenexApiSdk;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using _App.Core.Addressable;
    using System.Text.RegularExpressions;
    using UnityEngine;
    using UnityEngine.Networking;

    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceProviders;
    using UnityEngine.SceneManagement;
    using Unity.Addressable;
    using global::VContainer;

    /// <summary>
    /// Builds on ProcessingManager, whose jobsById table, UpdateJobStatus,
    /// CalculateDownloadPercentage and progress event are used throughout the download flow here.
    /// </summary>
    public class ProcessingManagerForDownload : ProcessingManager
    {
        private const bool EnableDownloadProgressLogs = false;

        /// <summary>
        /// The injected fields must be set before OnEnable runs, since it subscribes to
        /// _downloadManager events straight away.
        /// </summary>
        [Inject]
        private ElrenexApi _elrenexApi;

        [Inject]
        private IDownloadManager _downloadManager;

        [Inject]
        private Elrenex.Core.Addressable.MultiProjectAddressableLoader _addressableLoader;

        // ============================================================
        // Progress aggregation state
        // ============================================================
        private bool _isAggregatingProgress;
        /// <summary>
        /// Percent last sent to listeners. It moves down only when the byte total grows, so the
        /// reported value does not jitter backwards.
        /// </summary>
        private float _lastReportedPercent01;
        /// <summary>
        /// Byte total of the last report, compared with the next total to detect that new jobs
        /// joined the batch.
        /// </summary>
        private long _lastReportedTotalBytes;
        /// <summary>
        /// Exponentially smoothed transfer speed, reset to zero whenever a session starts, resets
        /// or finalizes.
        /// </summary>
        private float _emaSpeedBytesPerSec;
        /// <summary>
        /// Set from the first job registration until finalize or OnDisable; while it is set, new
        /// jobs join the same batch instead of resetting the counters.
        /// </summary>
        private bool _isDownloadSessionActive;
        /// <summary>
        /// Guards FinalizeAggregateProgress so the 100% report and the completion check happen once
        /// per session.
        /// </summary>
        private bool _hasRaisedAllDownloadsCompleted;
        /// <summary>
        /// Incremented by each ScheduleFinalizeAggregateProgress call; a pending finalize aborts if
        /// the number changed while it waited.
        /// </summary>
        private int _downloadCompletionVersion;
        /// <summary>
        /// Cancels the polling loop; null when no loop is running.
        /// </summary>
        private CancellationTokenSource _aggregateProgressCts;
        /// <summary>
        /// Size keys seen in this download session; only the first job per key gets
        /// CountInDownloadTotal set.
        /// </summary>
        private readonly HashSet<string> _countedDownloadSizeKeys = new HashSet<string>();
        /// <summary>
        /// Job ids registered in this download session; finalize waits until each of them is
        /// downloaded or failed.
        /// </summary>
        private readonly HashSet<string> _activeDownloadJobIds = new HashSet<string>();
        /// <summary>
        /// Size keys seen in this world session; for addressables, a job's bytes are recorded only
        /// if its key is new here.
        /// </summary>
        private readonly HashSet<string> _worldCountedDownloadSizeKeys = new HashSet<string>();
        /// <summary>
        /// Job ids whose progress the polling loop sums into the reported figure.
        /// </summary>
        private readonly HashSet<string> _worldDownloadJobIds = new HashSet<string>();
        /// <summary>
        /// The world session stays open until it is marked completed, either by OnLoadedAll or by
        /// ResetWorldDownloadProgressSession; the next download session then starts a fresh world
        /// set.
        /// </summary>
        private bool _isWorldDownloadSessionActive;
        private bool _worldDownloadCompleted;

        // ============================================================
        // Download progress aggregation
        // ============================================================

        private void OnEnable()
        {
            // These subscriptions are paired with the removals in OnDisable. Without them, the
            // static OnLoadedAll event would keep calling into this instance after it is disabled.
            _downloadManager.DownloadProgressChanged += OnDownloadProgressChanged;
            _downloadManager.DownloadCompleted += OnDownloadCompleted;
            _downloadManager.DownloadFailed += OnDownloadFailed;
            ProcessingManagerForComponent.OnLoadedAll += OnWorldLoadedAll;
        }

        private void OnDisable()
        {
            _downloadManager.DownloadProgressChanged -= OnDownloadProgressChanged;
            _downloadManager.DownloadCompleted -= OnDownloadCompleted;
            _downloadManager.DownloadFailed -= OnDownloadFailed;
            ProcessingManagerForComponent.OnLoadedAll -= OnWorldLoadedAll;
            StopAggregateProgressLoop();
            // Ends the download and world sessions so that a later enable starts counting from zero.
            _isDownloadSessionActive = false;
            ResetWorldDownloadProgressSession();
        }

        /// <summary>
        /// Returns at once while a session is active, so every job registered before finalize lands
        /// in one batch. A new session zeroes the counters, clears the per-session key and id sets,
        /// may open a world session, and starts a fresh polling loop.
        /// </summary>
        private void BeginDownloadSessionIfNeeded()
        {
            if (_isDownloadSessionActive)
            {
                return;
            }

            _isDownloadSessionActive = true;
            _hasRaisedAllDownloadsCompleted = false;
            _downloadCompletionVersion = 0;
            // downloadPercent is inherited; it is zeroed so the new batch does not start from the
            // previous batch's value.
            downloadPercent = 0f;

            _lastReportedPercent01 = 0f;
            _lastReportedTotalBytes = 0L;
            _emaSpeedBytesPerSec = 0f;
            _countedDownloadSizeKeys.Clear();
            _activeDownloadJobIds.Clear();
            BeginWorldDownloadSessionIfNeeded();

            // Any loop left from before is cancelled first, so at most one token source is live.
            // The returned Task is not awaited; the loop catches and logs its own errors.
            StopAggregateProgressLoop();
            _aggregateProgressCts = new CancellationTokenSource();
            _ = RunAggregateProgressLoopAsync(_aggregateProgressCts.Token);
        }

        /// <summary>
        /// Opens a new world session only when none is active or the last one completed; otherwise
        /// jobs keep accumulating into the current world set. It is called only from
        /// BeginDownloadSessionIfNeeded, so the world set resets only when a download session
        /// starts.
        /// </summary>
        private void BeginWorldDownloadSessionIfNeeded()
        {
            if (_isWorldDownloadSessionActive && !_worldDownloadCompleted)
            {
                return;
            }

            _isWorldDownloadSessionActive = true;
            _worldDownloadCompleted = false;
            _worldCountedDownloadSizeKeys.Clear();
            _worldDownloadJobIds.Clear();
        }

        /// <summary>
        /// Clears the world sets and the reporting baseline, and marks the world session completed
        /// so the next download session opens a new one. Download-session state, including
        /// _activeDownloadJobIds and the running loop, is left as it is.
        /// </summary>
        public void ResetWorldDownloadProgressSession()
        {
            _isWorldDownloadSessionActive = false;
            _worldDownloadCompleted = true;
            _worldCountedDownloadSizeKeys.Clear();
            _worldDownloadJobIds.Clear();
            _lastReportedPercent01 = 0f;
            _lastReportedTotalBytes = 0L;
            _emaSpeedBytesPerSec = 0f;
        }

        /// <summary>
        /// Repeated calls return early on the null check. Clearing _isAggregatingProgress lets a
        /// loop started right afterwards pass its entry guard.
        /// </summary>
        private void StopAggregateProgressLoop()
        {
            if (_aggregateProgressCts == null)
            {
                return;
            }

            _aggregateProgressCts.Cancel();
            _aggregateProgressCts.Dispose();
            _aggregateProgressCts = null;
            _isAggregatingProgress = false;
        }

        /// <summary>
        /// Only jobs already in jobsById are updated; events for unknown ids are ignored. Values
        /// above 1 are read on a 0–100 scale and others on a 0–1 scale, so 45 becomes 0.45 and
        /// shows as "45.0%", while 0.45 stays 0.45. Results are clamped to 0–1.
        /// </summary>
        private void OnDownloadProgressChanged(int jobId, float percent)
        {
            string jobKey = jobId.ToString();
            if (jobsById.TryGetValue(jobKey, out var job))
            {
                float normalized = percent > 1f ? percent / 100f : percent;
                normalized = Mathf.Clamp01(normalized);
                job.Progress01 = normalized;
                job.percent = $"{normalized * 100f:F1}%";
            }
        }

        /// <summary>
        /// Every 100 ms until cancelled, sums the world jobs into a byte total, a progress-weighted
        /// downloaded count and the bytes actually transferred, then raises the progress event.
        /// Returns at once if a loop is already marked as running.
        /// </summary>
        private async Task RunAggregateProgressLoopAsync(CancellationToken token)
        {
            if (_isAggregatingProgress)
            {
                return;
            }

            _isAggregatingProgress = true;
            // Baseline for the first speed sample, so bytes moved before the loop began do not
            // show up as a speed spike.
            long prevTransferredBytes = GetWorldTransferredBytes();
            float lastTime = Time.realtimeSinceStartup;

            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Task.Delay throws OperationCanceledException once the token is cancelled,
                    // which ends the loop through the catch below.
                    await Task.Delay(100, token);

                    long totalBytes = 0;
                    long downloadedBytes = 0;
                    long transferredBytes = 0;
                    int totalJobs = 0;
                    int prefetchedJobs = 0;
                    int settledJobs = 0;
                    // Ids without a jobsById entry are skipped and do not count toward totalJobs.
                    foreach (var jobId in _worldDownloadJobIds)
                    {
                        if (!jobsById.TryGetValue(jobId, out var job))
                        {
                            continue;
                        }

                        totalJobs++;
                        // A job counts as settled at any status at or past DOWNLOADED in enum
                        // order, or at DOWNLOAD_FAILED.
                        if (job.Status >= WorldObjectStatus.DOWNLOADED || job.Status == WorldObjectStatus.DOWNLOAD_FAILED)
                        {
                            settledJobs++;
                        }

                        if (job.SizePrefetched)
                        {
                            prefetchedJobs++;
                        }

                        // Only counted jobs with a positive size add bytes. downloadedBytes
                        // weights the display size by progress; transferredBytes weights only the
                        // bytes still to fetch and drives the speed. A 50 MB job with 30 MB
                        // remaining at 50% adds 25 MB downloaded and 15 MB transferred.
                        if (job.CountInDownloadTotal && job.TotalBytes > 0)
                        {
                            totalBytes += job.TotalBytes;
                            downloadedBytes += (long)(job.TotalBytes * GetEffectiveProgress01(job));
                            transferredBytes += (long)(job.RemainingDownloadBytes * GetEffectiveProgress01(job));
                        }
                    }

                    // Until every world job has its size, the percent stays at 0, so the value
                    // does not jump back when late sizes enlarge the total. The 1 ms floor on dt
                    // avoids a division by zero.
                    bool allSizesKnown = totalJobs > 0 && prefetchedJobs == totalJobs;
                    float now = Time.realtimeSinceStartup;
                    float dt = Mathf.Max(0.001f, now - lastTime);

                    long deltaBytes = transferredBytes - prevTransferredBytes;
                    // A negative delta, such as when jobs leave the world set, is clamped to zero
                    // speed.
                    float instantSpeed = Mathf.Max(0f, deltaBytes / dt);
                    // Exponential smoothing with a 0.75 s time constant. At dt = 0.1 s, alpha =
                    // 0.1 / 0.85 ≈ 0.118, so a jump from 0 to an instant 1,000,000 B/s shows about
                    // 117,650 B/s on the first tick.
                    float alpha = dt / (0.75f + dt);
                    _emaSpeedBytesPerSec = Mathf.Max(0f, Mathf.Lerp(_emaSpeedBytesPerSec, instantSpeed, alpha));

                    float percent01;
                    if (!allSizesKnown)
                    {
                        percent01 = 0f;
                    }
                    else if (totalBytes > 0)
                    {
                        percent01 = Mathf.Clamp01((float)downloadedBytes / totalBytes);
                    }
                    else
                    {
                        // When all sizes are known but no bytes are counted (sizes unavailable or
                        // all duplicates), progress falls back to the share of settled jobs: 3 of
                        // 4 gives 0.75.
                        percent01 = totalJobs > 0 ? Mathf.Clamp01((float)settledJobs / totalJobs) : 0f;
                    }

                    // The percent never drops unless the total grew. With 0.8 reported over 100
                    // MB, a new 100 MB job gives 80/200 = 0.4, which the Min lets through. Without
                    // growth, a dip from 0.8 to 0.79 is held at 0.8 by the Max.
                    if (totalBytes > _lastReportedTotalBytes)
                    {
                        _lastReportedPercent01 = Mathf.Min(_lastReportedPercent01, percent01);
                    }

                    _lastReportedPercent01 = Mathf.Max(_lastReportedPercent01, percent01);
                    _lastReportedTotalBytes = totalBytes;

                    RaiseUpdateDownloadProgress(new DownloadProgressInfo
                    {
                        TotalBytes = totalBytes,
                        DownloadedBytes = downloadedBytes,
                        Percent01 = _lastReportedPercent01,
                        SpeedBytesPerSec = _emaSpeedBytesPerSec,
                        DebugTotalJobs = totalJobs,
                        DebugPrefetchedJobs = prefetchedJobs,
                        DebugAllSizesKnown = allSizesKnown,
                        DebugJobSummary = string.Empty,
                    });

                    // Carried to the next tick as the baseline for deltaBytes and dt.
                    prevTransferredBytes = transferredBytes;
                    lastTime = now;
                }
            }
            catch (OperationCanceledException)
            {
                // Session stopped
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop with a warning; no new loop starts until the
                // next download session begins.
                Debug.LogWarning($"[AggregateProgressLoop] Error: {ex.Message}");
            }
            finally
            {
                // Cleared on every exit path so a later call can pass the entry guard.
                _isAggregatingProgress = false;
            }
        }

        /// <summary>
        /// Same transferred-bytes sum as the loop, used for its first baseline; it filters on
        /// positive remaining bytes rather than positive total bytes.
        /// </summary>
        private long GetWorldTransferredBytes()
        {
            long transferredBytes = 0;
            foreach (var jobId in _worldDownloadJobIds)
            {
                if (jobsById.TryGetValue(jobId, out var job) &&
                    job.CountInDownloadTotal &&
                    job.RemainingDownloadBytes > 0)
                {
                    transferredBytes += (long)(job.RemainingDownloadBytes * GetEffectiveProgress01(job));
                }
            }

            return transferredBytes;
        }

        /// <summary>
        /// Ends the current world session; its job set stays until the next download session opens
        /// a new one.
        /// </summary>
        private void OnWorldLoadedAll()
        {
            _worldDownloadCompleted = true;
        }

        /// <summary>
        /// Reports 100% with downloaded bytes equal to the total and zero speed. It then closes the
        /// session, stops the loop and calls the inherited CheckAllDownloadsCompleted. Afterwards,
        /// pending or new ScheduleFinalizeAggregateProgress calls return early until a new session
        /// begins.
        /// </summary>
        private void FinalizeAggregateProgress()
        {
            if (_hasRaisedAllDownloadsCompleted)
            {
                return;
            }

            long totalBytes = 0;
            long downloadedBytes = 0;
            int jobCount = 0;
            int prefetchedJobs = 0;
            foreach (var jobId in _worldDownloadJobIds)
            {
                if (!jobsById.TryGetValue(jobId, out var job))
                {
                    continue;
                }

                jobCount++;
                if (job.SizePrefetched)
                {
                    prefetchedJobs++;
                }

                if (job.CountInDownloadTotal && job.TotalBytes > 0)
                {
                    totalBytes += job.TotalBytes;
                    downloadedBytes += job.TotalBytes;
                }
            }

            bool allSizesKnown = jobCount > 0 && prefetchedJobs == jobCount;
            string jobSummary = string.Empty;
            _lastReportedPercent01 = 1f;
            _lastReportedTotalBytes = totalBytes;
            _emaSpeedBytesPerSec = 0f;
            RaiseUpdateDownloadProgress(new DownloadProgressInfo
            {
                TotalBytes = totalBytes,
                DownloadedBytes = downloadedBytes,
                Percent01 = 1f,
                SpeedBytesPerSec = 0f,
                DebugTotalJobs = jobCount,
                DebugPrefetchedJobs = prefetchedJobs,
                DebugAllSizesKnown = allSizesKnown,
                DebugJobSummary = jobSummary,
            });

            SceneTransitionFlowLogger.Log(
                "Download",
                "AggregateProgressFinalized",
                $"jobs={jobCount} prefetched={prefetchedJobs} downloaded={downloadedBytes} total={totalBytes} allSizesKnown={allSizesKnown}");

            _hasRaisedAllDownloadsCompleted = true;
            _isDownloadSessionActive = false;
            StopAggregateProgressLoop();
            SceneTransitionFlowLogger.Log(
                "Download",
                "CheckAllDownloadsCompletedAfterAggregateFinalize",
                $"activeJobs={_activeDownloadJobIds.Count}");
            CheckAllDownloadsCompleted();
        }

        /// <summary>
        /// Debounce: each call bumps the version and waits 1 s, so only the call after the last
        /// event in a quiet second goes on. It then requires every registered job to be settled,
        /// waits up to 3 s for size prefetches, and rechecks both conditions, since new jobs may
        /// register during the wait.
        /// </summary>
        private async void ScheduleFinalizeAggregateProgress()
        {
            if (!_isDownloadSessionActive || _hasRaisedAllDownloadsCompleted)
            {
                return;
            }

            // Registrations at t = 0 and t = 0.5 s give versions 1 and 2. The first call wakes at
            // 1 s, sees 2 and returns; the second continues at 1.5 s.
            int version = ++_downloadCompletionVersion;

            await Task.Delay(1000);
            if (version != _downloadCompletionVersion)
            {
                return;
            }

            if (!AllRegisteredDownloadsCompleted())
            {
                return;
            }

            await WaitForSizePrefetchesAsync(3f);

            if (version != _downloadCompletionVersion)
            {
                return;
            }

            if (!AllRegisteredDownloadsCompleted())
            {
                return;
            }

            FinalizeAggregateProgress();
        }

        /// <summary>
        /// Returns false for an empty set, so a session with no registered jobs never finalizes
        /// here. A job id missing from jobsById also counts as unfinished.
        /// </summary>
        private bool AllRegisteredDownloadsCompleted()
        {
            if (_activeDownloadJobIds.Count == 0)
            {
                return false;
            }

            foreach (var jobId in _activeDownloadJobIds)
            {
                if (!jobsById.TryGetValue(jobId, out var job))
                {
                    return false;
                }

                // Relies on enum order: any status at or past DOWNLOADED, or DOWNLOAD_FAILED,
                // counts as done.
                if (job.Status < WorldObjectStatus.DOWNLOADED && job.Status != WorldObjectStatus.DOWNLOAD_FAILED)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps the success flag to DOWNLOADED or DOWNLOAD_FAILED, refreshes the inherited
        /// percentage, then restarts the finalize debounce.
        /// </summary>
        private void OnDownloadCompleted(int jobId, bool isSuccess, string jobName)
        {
            if (isSuccess)
            {
                UpdateJobStatus(jobId.ToString(), WorldObjectStatus.DOWNLOADED);
            }
            else
            {
                UpdateJobStatus(jobId.ToString(), WorldObjectStatus.DOWNLOAD_FAILED);
            }

            CalculateDownloadPercentage();
            ScheduleFinalizeAggregateProgress();
        }

        /// <summary>
        /// Sets the same status as a failed DownloadCompleted; the version counter collapses the
        /// repeated schedule calls into one finalize.
        /// </summary>
        private void OnDownloadFailed(int jobId, string jobName, string errorMessage)
        {
            UpdateJobStatus(jobId.ToString(), WorldObjectStatus.DOWNLOAD_FAILED);
            Debug.LogError($"[DownloadAddressable] DOWNLOAD_FAILED with jobIdGo : {jobId}] \n jobName: {jobName} \n" + errorMessage);
            ScheduleFinalizeAggregateProgress();
        }
        
        /// <summary>
        /// Sizes are read before Enqueue so they describe the asset before this job starts fetching
        /// it. Registration then starts or joins the session.
        /// </summary>
        public async Task<int> DownloadAddressable<T>(string catalogAlias, string addressableKey,
            Action<T, string> onDownloadCompleted = null) where T : UnityEngine.Object
        {
            var sizeBeforeEnqueue = await GetAddressableDownloadSizeBeforeEnqueueAsync(catalogAlias, addressableKey);
            int jobId = _downloadManager.Enqueue(new AddressableDownloadRequest(catalogAlias, addressableKey));
            RegisterAddressableJob(jobId.ToString(), catalogAlias, addressableKey, sizeBeforeEnqueue.displaySize,
                sizeBeforeEnqueue.remainingSize);
            // Without a callback, the spawn goes to the inherited spawn queue and the job id
            // returns at once. With one, the method waits for the download, loads the asset and
            // invokes the callback with the asset and the job id as a string before returning.
            if (onDownloadCompleted == null)
            {
                // Spawn but not wait
                EnqueueGameObjectSpawn(() => SpawnAction(jobId, catalogAlias, addressableKey));
            }
            else
            {
                // Wait for download complete
                await _downloadManager.WaitAsync(jobId);

                // Load the asset
                T t = await LoadAddressableAsset<T>(catalogAlias, addressableKey);

                // Callback
                onDownloadCompleted.Invoke(t, jobId.ToString());
            }

            return jobId;
        }

        /// <summary>
        /// Uses the same size, enqueue and register steps as DownloadAddressable, then waits and
        /// loads the scene through the multi-project loader. Failures while waiting, loading or
        /// running onDownloadCompleted are caught, logged and reported through onLoadedFailed, and
        /// the returned Task completes normally. Exceptions thrown before the try still propagate.
        /// </summary>
        public async Task DownloadSceneAddressable(string catalogAlias, string addressableKey, LoadSceneMode mode,
            Action<SceneInstance, string> onDownloadCompleted = null, Action onLoadedFailed = null)
        {
            SceneTransitionFlowLogger.Log(
                "Download",
                "SceneAddressableDownloadStart",
                $"catalog={catalogAlias ?? "<null>"} key={addressableKey ?? "<null>"} mode={mode}");
            var sizeBeforeEnqueue = await GetAddressableDownloadSizeBeforeEnqueueAsync(catalogAlias, addressableKey);
            SceneTransitionFlowLogger.Log(
                "Download",
                "SceneAddressableSizeResolved",
                $"catalog={catalogAlias ?? "<null>"} key={addressableKey ?? "<null>"} displayBytes={sizeBeforeEnqueue.displaySize} remainingBytes={sizeBeforeEnqueue.remainingSize}");
            int jobIdScene = _downloadManager.Enqueue(new AddressableDownloadRequest(catalogAlias, addressableKey));
            RegisterAddressableJob(jobIdScene.ToString(), catalogAlias, addressableKey,
                sizeBeforeEnqueue.displaySize, sizeBeforeEnqueue.remainingSize);
            SceneTransitionFlowLogger.Log(
                "Download",
                "SceneAddressableJobRegistered",
                $"jobId={jobIdScene} catalog={catalogAlias ?? "<null>"} key={addressableKey ?? "<null>"}");
            try
            {
                SceneTransitionFlowLogger.Log(
                    "Download",
                    "SceneAddressableWaitDownloadStart",
                    $"jobId={jobIdScene} key={addressableKey ?? "<null>"}");
                await _downloadManager.WaitAsync(jobIdScene);
                SceneTransitionFlowLogger.Log(
                    "Download",
                    "SceneAddressableWaitDownloadDone",
                    $"jobId={jobIdScene} key={addressableKey ?? "<null>"}");
                SceneTransitionFlowLogger.Log(
                    "Download",
                    "SceneAddressableLoadSceneStart",
                    $"catalog={catalogAlias ?? "<null>"} key={addressableKey ?? "<null>"} mode={mode}");
                var sceneInstance = await _addressableLoader.LoadSceneAsync(catalogAlias, addressableKey, mode);
                SceneTransitionFlowLogger.Log(
                    "Download",
                    "SceneAddressableLoadSceneDone",
                    $"jobId={jobIdScene} key={addressableKey ?? "<null>"} scene={sceneInstance.Scene.name} valid={sceneInstance.Scene.IsValid()}");
                onDownloadCompleted?.Invoke(sceneInstance, jobIdScene.ToString());
            }
            catch (Exception exception)
            {
                SceneTransitionFlowLogger.Log(
                    "Download",
                    "SceneAddressableFailed",
                    $"catalog={catalogAlias ?? "<null>"} key={addressableKey ?? "<null>"} error={exception.Message}");
                Debug.LogError($"[DownloadSceneAddressable] Failed to load scene: {addressableKey}\nError: {exception}");
                onLoadedFailed?.Invoke();
            }
        }

        /// <summary>
        /// Builds "alias#key"; if ScopedKeyParser accepts it, the asset loads through
        /// ScopedAddressableAssetLoader with the parsed result, otherwise through the multi-project
        /// loader.
        /// </summary>
        private async Task<T> LoadAddressableAsset<T>(string catalogAlias, string addressableKey)
            where T : UnityEngine.Object
        {
            if (Elrenex.Unity.Addressable.ScopedKeyParser.TryParseScopedKey($"{catalogAlias}#{addressableKey}", out var parsedScoped))
            {
                return await Elrenex._App.Core.Addressable.ScopedAddressableAssetLoader.LoadAsync<T>(catalogAlias, addressableKey, parsedScoped);
            }

            return await _addressableLoader.LoadAssetAsync<T>(
                catalogAlias,
                addressableKey,
                null,
                default,
                false);
        }

        /// <summary>
        /// Does not throw. Any failure while waiting, loading or instantiating is caught, the job
        /// is marked SPAWN_FAILED, and a result with IsSuccess false is returned. On success,
        /// GoVisual is the first instantiated object and the job becomes SPAWNED.
        /// </summary>
        private async Task<AddressableSpawnResult> SpawnAction(int jobIdGo, string catalogAlias, string addressableKey)
        {
            var spawnResult = new AddressableSpawnResult
            {
                CatalogAlias = catalogAlias,
                Key = addressableKey,
                GameObjectID = jobIdGo
            };

            try
            {
                await _downloadManager.WaitAsync(jobIdGo);

                var goVisualPrefab = await LoadAddressableAsset<GameObject>(catalogAlias, addressableKey);
                if (goVisualPrefab == null)
                {
                    Debug.LogError($"[EntitiesRootLoad] LoadAssetAsync returned null jobId={jobIdGo} catalog={catalogAlias} key={addressableKey}");
                }
                var instantiateOperation = InstantiateAsync(goVisualPrefab);
                await instantiateOperation;

                spawnResult.IsSuccess = true;
                spawnResult.GoVisual = instantiateOperation.Result[0];
                UpdateJobStatus(jobIdGo.ToString(), addressableKey, WorldObjectStatus.SPAWNED);
            }
            catch (Exception e)
            {
                spawnResult.IsSuccess = false;
                spawnResult.GoVisual = null;
                UpdateJobStatus(jobIdGo.ToString(), addressableKey, WorldObjectStatus.SPAWN_FAILED);
                Debug.LogError($"[EntitiesRootLoad] SpawnAction failed jobId={jobIdGo} catalog={catalogAlias} key={addressableKey}\n{e}");
            }

            return spawnResult;
        }
        /// <summary>
        /// Resolves the URL and metadata through the resources API and prefers the metadata file
        /// name. It falls back to a HEAD request when that name is empty or has no dot. An existing
        /// file at the target path is returned without enqueuing or registering a job, so it adds
        /// nothing to progress.
        /// </summary>
        public async Task<string> DownloadFile(string key, string version, string saveLocation)
        {
            var data = await _elrenexApi.ApiResourcesService.GetResourceUrl(key, version);
            string fileName = GetPlainFileName(data.Metadata.FileName);
            string fileUrl = data.Url;
            if (string.IsNullOrEmpty(fileName) || !fileName.Contains("."))
            {
                fileName = await GetFileNameFromUrl(fileUrl);
            }

            string filePath = Path.Combine(saveLocation, fileName);
            if (File.Exists(filePath))
            {
                return filePath;
            }

            int jobIdFile = _downloadManager.Enqueue(new FileDownloadRequest(fileUrl, filePath, null));
            RegisterFileJob(jobIdFile.ToString(), fileName, fileUrl);
            await _downloadManager.WaitAsync(jobIdFile);
            UpdateJobStatus(jobIdFile.ToString(), fileName, WorldObjectStatus.DOWNLOADED);

            return filePath;
        }

        /// <summary>
        /// Always sends a HEAD request to pick the name, even when the file turns out to exist;
        /// otherwise follows the resource-key overload.
        /// </summary>
        public async Task<string> DownloadFile(string fileUrl, string saveLocation)
        {
            string fileName = await GetFileNameFromUrl(fileUrl);

            string filePath = Path.Combine(saveLocation, fileName);
            if (!File.Exists(filePath))
            {
                int jobIdFile = _downloadManager.Enqueue(new FileDownloadRequest(fileUrl, filePath, null));
                RegisterFileJob(jobIdFile.ToString(), fileName, fileUrl);
                await _downloadManager.WaitAsync(jobIdFile);
                UpdateJobStatus(jobIdFile.ToString(), fileName, WorldObjectStatus.DOWNLOADED);
            }

            return filePath;
        }

        /// <summary>
        /// Downloads and loads each URL in turn, not in parallel. Clips are added only by the
        /// success callback, so a failed load is logged and leaves no entry, and the list can be
        /// shorter than urls.
        /// </summary>
        public async Task<List<AudioClip>> DownloadListAudioClips(List<string> urls, string saveLocation)
        {
            if (!Directory.Exists(saveLocation))
            {
                Directory.CreateDirectory(saveLocation);
            }

            List<AudioClip> listClips = new List<AudioClip>();
            foreach (var url in urls)
            {
                string filePath = await DownloadFile(url, saveLocation);
                await AudioUtils.LoadAudioClip(filePath, (clip) => { listClips.Add(clip); },
                    (exception) => Debug.LogError("Load audioClip failed: " + exception));
            }

            return listClips;
        }

        /// <summary>
        /// Same as DownloadListAudioClips, but each key is resolved through the resources API with
        /// an empty version.
        /// </summary>
        public async Task<List<AudioClip>> DownloadListAudioClipsByResourceKeys(List<string> resourceKeys,
            string saveLocation)
        {
            if (!Directory.Exists(saveLocation))
            {
                Directory.CreateDirectory(saveLocation);
            }

            List<AudioClip> listClips = new List<AudioClip>();
            foreach (var resourceKey in resourceKeys)
            {
                string filePath = await DownloadFile(resourceKey, string.Empty, saveLocation);
                await AudioUtils.LoadAudioClip(filePath, (clip) => { listClips.Add(clip); },
                    (exception) => Debug.LogError("Load audioClip failed: " + exception));
            }

            return listClips;
        }

        /// <summary>
        /// Returns null when loading fails, since audioClip is set only by the success callback.
        /// </summary>
        public async Task<AudioClip> DownloadAudioClipsByResourceKey(string resourceKey, string saveLocation)
        {
            if (!Directory.Exists(saveLocation))
            {
                Directory.CreateDirectory(saveLocation);
            }

            AudioClip audioClip = null;
            string filePath = await DownloadFile(resourceKey, string.Empty, saveLocation);
            await AudioUtils.LoadAudioClip(filePath, (clip) => { audioClip = clip; },
                (exception) => Debug.LogError("Load audioClip failed: " + exception));


            return audioClip;
        }

        /// <summary>
        /// Sends a HEAD request and polls with Task.Yield until it finishes. The name comes from
        /// the Content-Disposition filename, or else from the last segment of the URL.
        /// </summary>
        public async Task<string> GetFileNameFromUrl(string url)
        {
            using (UnityWebRequest headRequest = UnityWebRequest.Head(url))
            {
                var op = headRequest.SendWebRequest();
                
                while (!op.isDone)
                    await Task.Yield();

                if (headRequest.result != UnityWebRequest.Result.Success)
                {
                    // A fallback name derived from the URL is used when the HEAD request fails, so
                    // each such URL in a folder maps to its own path.
                    return $"UnknownFile_{Hash128.Compute(url)}.mp3";
                }

                // Check Content-Disposition header
                string contentDisposition = headRequest.GetResponseHeader("Content-Disposition");
                if (!string.IsNullOrEmpty(contentDisposition))
                {
                    // Regex to check filename
                    Match match = Regex.Match(contentDisposition, "filename=\"?([^\";]+)\"?");
                    // The pattern captures the value after filename= up to a quote or semicolon,
                    // so attachment; filename="song 1.mp3" gives song 1.mp3. The filename*= form
                    // does not match, because the asterisk comes before the equals sign.
                    if (match.Success)
                    {
                        // Header names are reduced to their last path segment, so a value
                        // containing folders becomes a plain name inside saveLocation.
                        string headerFileName = GetPlainFileName(match.Groups[1].Value); // File name
                        if (!string.IsNullOrEmpty(headerFileName))
                        {
                            return headerFileName;
                        }
                    }
                }

                // Otherwise take the file name from the url
                return GetPlainFileName(url);
            }
        }

        /// <summary>
        /// Backslashes become slashes first, so the last segment is found the same way on every
        /// platform: a\b\c.wav and a/b/c.wav both give c.wav. "." and ".." map to empty, so callers
        /// treat them as missing; null or empty input is returned as it is.
        /// </summary>
        private static string GetPlainFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            string baseName = Path.GetFileName(name.Replace('\\', '/'));
            return baseName == "." || baseName == ".." ? string.Empty : baseName;
        }

        /// <summary>
        /// Starts or joins the download session, creates the job or moves it up to DOWNLOADING
        /// (never back in enum order), and adds it to both id sets. A repeat of the same
        /// catalog:key pair gets CountInDownloadTotal false in one session and zero bytes in one
        /// world session, so its size is not added twice. Sizes were fetched before Enqueue, so
        /// SizePrefetched is set at once.
        /// </summary>
        private void RegisterAddressableJob(string jobId, string catalogAlias, string addressableKey, long displaySize, long remainingSize)
        {
            BeginDownloadSessionIfNeeded();

            if (!jobsById.TryGetValue(jobId, out var job))
            {
                job = new ProcessingJob
                {
                    JobID = jobId,
                    JobName = addressableKey,
                    Status = WorldObjectStatus.DOWNLOADING
                };
                jobsById[jobId] = job;
            }
            else if (job.Status < WorldObjectStatus.DOWNLOADING)
            {
                job.Status = WorldObjectStatus.DOWNLOADING;
            }

            job.JobName = addressableKey;
            job.CatalogAlias = catalogAlias;
            job.AddressableKey = addressableKey;
            _activeDownloadJobIds.Add(jobId);
            _worldDownloadJobIds.Add(jobId);
            job.DownloadSizeKey = BuildAddressableDownloadSizeKey(catalogAlias, addressableKey);
            job.CountInDownloadTotal = _countedDownloadSizeKeys.Add(job.DownloadSizeKey);
            bool countInWorldTotal = _worldCountedDownloadSizeKeys.Add(job.DownloadSizeKey);
            // Negative sizes are clamped to 0, and a job with 0 bytes is left out of the byte
            // sums.
            job.TotalBytes = countInWorldTotal ? Math.Max(0L, displaySize) : 0L;
            job.RemainingDownloadBytes = countInWorldTotal ? Math.Max(0L, remainingSize) : 0L;
            job.SizePrefetched = true;
            ScheduleFinalizeAggregateProgress();
        }
        /// <summary>
        /// Polls every 50 ms until every active job has its size or the timeout passes. A timeout
        /// returns normally, so the caller finalizes with whatever sizes are known.
        /// </summary>
        private async Task WaitForSizePrefetchesAsync(float timeoutSeconds)
        {
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < timeoutSeconds)
            {
                if (_activeDownloadJobIds.Count > 0 && _activeDownloadJobIds
                        .All(jobId => jobsById.TryGetValue(jobId, out var job) && job.SizePrefetched))
                {
                    return;
                }

                await Task.Delay(50);
            }
        }

        /// <summary>
        /// Returns (displaySize, remainingSize). Scoped keys ask ScopedAddressableAssetLoader.
        /// Other keys take remainingSize from GetDownloadSizeAsync and displaySize from the
        /// dependency bundle size, falling back to remainingSize when that is 0: (0, 30 MB) gives
        /// (30 MB, 30 MB). Any exception yields (0, 0), which leaves the job out of the byte
        /// totals.
        /// </summary>
        private async Task<(long displaySize, long remainingSize)> GetAddressableDownloadSizeBeforeEnqueueAsync(string catalogAlias, string addressableKey)
        {
            if (Elrenex.Unity.Addressable.ScopedKeyParser.TryParseScopedKey($"{catalogAlias}#{addressableKey}", out var parsedScoped))
            {
                try
                {
                    var scopedSize = await Elrenex._App.Core.Addressable.ScopedAddressableAssetLoader.GetDownloadSizeAsync(parsedScoped);
                    return (Math.Max(0L, scopedSize.Item1), Math.Max(0L, scopedSize.Item2));
                }
                catch (Exception)
                {
                    return (0L, 0L);
                }
            }

            try
            {
                long size = await _addressableLoader.GetDownloadSizeAsync(catalogAlias, addressableKey);
                long remainingSize = Math.Max(0L, size);

                // With throwOnFailure set, a failed lookup lands in the catch below and the result
                // is (0, 0).
                long dependencyBundleSize = await _addressableLoader.GetDependencyBundleSizeAsync(catalogAlias, addressableKey, null, default, throwOnFailure: true);
                long displaySize = Math.Max(0L, dependencyBundleSize);
                return (displaySize > 0 ? displaySize : remainingSize, remainingSize);
            }
            catch (Exception)
            {
                return (0L, 0L);
            }
        }

        /// <summary>
        /// This colon-joined pair is the dedup key for addressable jobs; file jobs use their URL
        /// instead.
        /// </summary>
        private static string BuildAddressableDownloadSizeKey(string catalogAlias, string addressableKey)
        {
            return $"{catalogAlias}:{addressableKey}";
        }

    /// <summary>
    /// Settled jobs, failed ones included, count as 1, so a failure does not hold the aggregate
    /// below 100%. Other jobs use their reported progress clamped to 0–1, and null gives 0.
    /// </summary>
    private static float GetEffectiveProgress01(ProcessingJob job)
        {
            if (job == null)
            {
                return 0f;
            }

            if (job.Status >= WorldObjectStatus.DOWNLOADED || job.Status == WorldObjectStatus.DOWNLOAD_FAILED)
            {
                return 1f;
            }

            return Mathf.Clamp01(job.Progress01);
        }

        /// <summary>
        /// Works like RegisterAddressableJob but is keyed by URL, which is also stored as
        /// AddressableKey. The size arrives later from a HEAD request that runs without being
        /// awaited.
        /// </summary>
        private void RegisterFileJob(string jobId, string fileName, string fileUrl)
        {
            BeginDownloadSessionIfNeeded();

            if (!jobsById.TryGetValue(jobId, out var job))
            {
                job = new ProcessingJob
                {
                    JobID = jobId,
                    JobName = fileName,
                    Status = WorldObjectStatus.DOWNLOADING
                };
                jobsById[jobId] = job;
            }
            else if (job.Status < WorldObjectStatus.DOWNLOADING)
            {
                job.Status = WorldObjectStatus.DOWNLOADING;
            }

            job.JobName = fileName;
            job.AddressableKey = fileUrl;
            _activeDownloadJobIds.Add(jobId);
            _worldDownloadJobIds.Add(jobId);
            job.DownloadSizeKey = fileUrl;
            job.CountInDownloadTotal = _countedDownloadSizeKeys.Add(job.DownloadSizeKey);
            // A URL already seen in either the download session or the world session is not
            // counted, so the same file's bytes are not summed twice.
            if (!_worldCountedDownloadSizeKeys.Add(job.DownloadSizeKey))
            {
                job.CountInDownloadTotal = false;
            }
            PrefetchFileJobSizeAsync(job, fileUrl);
            ScheduleFinalizeAggregateProgress();
        }

        /// <summary>
        /// Callers do not wait for this. It reads Content-Length from a HEAD request and sets
        /// TotalBytes and RemainingDownloadBytes, using 0 for uncounted jobs. Any failure leaves
        /// the sizes unchanged, but the finally block still marks the job prefetched, so
        /// allSizesKnown and WaitForSizePrefetchesAsync are not held up.
        /// </summary>
        private async void PrefetchFileJobSizeAsync(ProcessingJob job, string fileUrl)
        {
            if (job == null || job.SizePrefetched)
            {
                return;
            }

            try
            {
                using (UnityWebRequest headRequest = UnityWebRequest.Head(fileUrl))
                {
                    var op = headRequest.SendWebRequest();
                    while (!op.isDone)
                    {
                        await Task.Yield();
                    }

                    if (headRequest.result == UnityWebRequest.Result.Success &&
                        long.TryParse(headRequest.GetResponseHeader("Content-Length"), out long size))
                    {
                        // Remaining is set equal to the total, so the whole file counts toward
                        // transferred bytes and speed.
                        job.TotalBytes = job.CountInDownloadTotal ? size : 0;
                        job.RemainingDownloadBytes = job.TotalBytes;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                job.SizePrefetched = true;
            }
        }

        /// <summary>
        /// Builds one entry for each active job found in jobsById, giving its status, progress to
        /// three decimals, sizes and flags, and joins the entries with "; ".
        /// </summary>
        private string BuildDownloadJobDebugSummary()
        {
            var parts = new List<string>();
            foreach (var jobId in _activeDownloadJobIds)
            {
                if (!jobsById.TryGetValue(jobId, out var job))
                {
                    continue;
                }

                parts.Add($"{job.JobID}:{job.JobName},status={job.Status},p={job.Progress01:F3},size={job.TotalBytes},remaining={job.RemainingDownloadBytes},prefetched={job.SizePrefetched},count={job.CountInDownloadTotal}");
            }

            return string.Join("; ", parts);
        }
    }
}
