/*
 * A Unity component that runs a stage-light editor as a single shared instance. On Awake it loads
 * a timeline JSON and a music config JSON from a folder under Application.persistentDataPath,
 * loads the MP3 clips named in that config, hands the timeline settings to LightGroupFactory and
 * subscribes to the factory's beat detector. Picking a song copies its ConfigsInput into the input
 * fields and the detector, and editing a field writes the parsed float back to the detector.
 * Playing music either records live beats into a BeatTimelineData, saved per clip when the
 * detector reports a stop, or with the toggle on replays a saved file through a coroutine. The
 * classes that follow are the JSON shapes of these files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using _App.Features.CLIENT.STAGE_LIGHT.StageLight.Scritps.StageLightEnum;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Awake makes the first instance Instance; any later copy destroys its own GameObject, so at
    /// most one stays live at a time.
    /// </summary>
    public class DataEffectConfig : MonoBehaviour
    {
        [Header("Cài đặt File")]
        [SerializeField] private string timelineFileName = "TimelineData_Layout2.json";
        [SerializeField] private string musicConfigFileName = "MusicConfig.json";

        [SerializeField] private string relativeFolderInProject =
            "_App/Features/CLIENT/STAGE_LIGHT/StageLight/Scritps/EffectFactory/TimelineSettings";

        /// <summary>
        /// Subfolder under persistentDataPath that holds the timeline, the music config and the MP3
        /// files; GetBeatTimelinePath writes the literal "StageLightConfigs" instead of this field,
        /// so beat timelines stay there if this value changes.
        /// </summary>
        [SerializeField] private string folderNameInBuild = "StageLightConfigs";

        /// <summary>
        /// Filled by LoadAudioClipsFromMusicConfigAsync; LoadListMusic builds the dropdown in this
        /// same order, so a dropdown index is used directly as an index into this list.
        /// </summary>
        public List<AudioClip> audioClips = new List<AudioClip>();

        /// <summary>
        /// GameObjects whose AbstractLightGroup component gets play and stop of timeline settings;
        /// null entries and objects without the component are skipped.
        /// </summary>
        [Header("Nhóm đèn")] public List<GameObject> abstractLightGroups = new List<GameObject>();
        /// <summary>
        /// Appended only by RegisterAbstractLightGroupConfig, one entry per distinct group name;
        /// the add-effect and add-default buttons walk it.
        /// </summary>
        public List<RegisterAbstractLightGroupConfig> AbstractLightGroupConfigs = new();
        /// <summary>
        /// Tracks the names already registered, so a repeated name is not added to
        /// AbstractLightGroupConfigs twice.
        /// </summary>
        private readonly Dictionary<string, AbstractLightGroup> _registeredGroups = new();
        /// <summary>
        /// Matched against environmentId in lightBeamConfigSettings.Configs during Awake to pick
        /// the field properties for the light groups.
        /// </summary>
        public string EnvironmentId = "EV_X_BURN";

        [Header("UI - Thông số Beat Detection")]
        public TMP_InputField sensitivity;

        public TMP_InputField superFluxSensitivity;
        public TMP_InputField minBeatInterval;
        public TMP_InputField superFluxWeightLow;
        public TMP_InputField superFluxWeightMid;
        public TMP_InputField superFluxWeightHigh;

        [Header("UI - Các nút chức năng")]
        public Button AddTriggerEffect;

        public Button ExportJsonData;
        public Button ReLoadDataFormJson;
        public Button PlayEffectTimeLine;
        public Button StopEffectTimeLine;
        public Button AddDefaultSettingData;
        public Button PlayMusic;
        public Button StopMusic;
        public TMP_Dropdown ListMusic;
        public TMP_InputField tMP_duration;
        public TextMeshProUGUI Notification;
        public Toggle UseTimeLineData;

        /// <summary>
        /// Keyed by audioClipName ignoring case, so "Song" and "song" share one entry and the later
        /// one in the file wins; OnMusicSelected looks up by clip name.
        /// </summary>
        private Dictionary<string, ConfigsInput> musicConfigs =
            new Dictionary<string, ConfigsInput>(StringComparer.OrdinalIgnoreCase);

        public static DataEffectConfig Instance { get; private set; }
        /// <summary>
        /// Set to an empty object early in Awake and replaced on each successful load or reload; a
        /// JSON that deserializes to null also yields an empty object.
        /// </summary>
        public TimelineData TimelineData { get; private set; }

        [Header("Tham chiếu khác")] public AudioSource audioSource;
        /// <summary>
        /// Passed by ref to SetupBeatDetectorAudio, so the factory can assign this static field
        /// itself.
        /// </summary>
        public static Action<string> OnTest;
        public LightBeamConfigSettings lightBeamConfigSettings;
        /// <summary>
        /// Each read creates the folder if it is missing, so callers can write to the returned path
        /// without checking.
        /// </summary>
        private string TimelineJsonPath
        {
            get
            {
                var folder = Path.Combine(
                    Application.persistentDataPath,
                    folderNameInBuild
                );

                Directory.CreateDirectory(folder);
                return Path.Combine(folder, timelineFileName);
            }
        }

        /// <summary>
        /// Reads TimelineJsonPath only for its folder, so getting this path also creates the
        /// folder.
        /// </summary>
        private string MusicConfigPath
        {
            get
            {
                var folder = Path.GetDirectoryName(TimelineJsonPath);
                return Path.Combine(folder, musicConfigFileName);
            }
        }

        /// <summary>
        /// Taken from the factory in Awake and may be null; Awake then skips the input field and
        /// beat event wiring.
        /// </summary>
        private AdvancedBeatDetector _beatDetector;
        /// <summary>
        /// Set by OnPlayMusic to a fresh empty timeline for live recording or to one read from disk
        /// for replay; OnBeatDetected appends to it and OnBeatStopped saves it.
        /// </summary>
        private BeatTimelineData _currentBeatTimeline;

// ==================== LIFECYCLE ====================

        private async void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // ??= keeps an existing object and only creates one when none is set yet.
            TimelineData ??= new TimelineData();

            Notification.gameObject.SetActive(false);

            // The order matters: the timeline must be loaded before SetupLightGroups reads its
            // settings, and the music config before the clip loader, which iterates musicConfigs.
            // Awake returns to Unity at its first unfinished await, so OnEnable and later frames
            // can run before these loads end.
            await LoadTimelineDataAsync();
            await LoadMusicConfigAsync();
            await LoadAudioClipsFromMusicConfigAsync();
            
            // The null-conditional chain gives null when the settings asset or its list is
            // missing, which takes the same path as no match for EnvironmentId.
            var lightBeamConfig = lightBeamConfigSettings
                ?.Configs?
                .Find(c => c.environmentId == EnvironmentId);

            // With no light-beam config for EnvironmentId, the light groups are not set up here,
            // and with no beat controller the detector audio below is left unwired.
            if (lightBeamConfig != null)
            {
                await LightGroupFactory.Instance.SetupLightGroups(
                    TimelineData.timelineSettings, lightBeamConfig.fieldProperties);
            }

            LightGroupFactory.Instance.SetupBeatDetectorAudio(audioSource, ref OnTest);

            _beatDetector = LightGroupFactory.Instance.advancedBeatDetector;
            if (_beatDetector == null)
            {
                Debug.LogError("[DataEffectConfig] Không tìm thấy AdvancedBeatDetector trong LightGroupFactory!");
            }
            else
            {
                Debug.Log("[DataEffectConfig] Đã kết nối thành công với AdvancedBeatDetector");
            }

            LoadListMusic();

            if (ListMusic != null)
            {
                ListMusic.onValueChanged.AddListener(OnMusicSelected);
                // AddListener does not fire for the current value, so the selected song's config
                // is applied once here by hand.
                if (ListMusic.options.Count > 0)
                    OnMusicSelected(ListMusic.value);
            }

            // Registered after the first OnMusicSelected, so the text written for the initial song
            // does not echo back into the detector.
            RegisterInputFieldListeners();

            if (_beatDetector != null)
            {
                _beatDetector.OnBeatDetected += OnBeatDetected;
                _beatDetector.OnBeatStoped += OnBeatStopped;
            }
        }

        /// <summary>
        /// Clears the list first, so a missing or broken config leaves no clips. For each named
        /// config it loads "&lt;folder&gt;/&lt;name&gt;.mp3" and skips missing files or failed
        /// loads with a log, so the list can be shorter than musicConfigs.
        /// </summary>
        private async Task LoadAudioClipsFromMusicConfigAsync()
        {
            audioClips.Clear();

            // The file is checked rather than the dictionary: if the file exists but failed to
            // parse, musicConfigs is empty and the loop loads nothing.
            if (!File.Exists(MusicConfigPath))
            {
                Debug.LogWarning("❌ Không tìm thấy MusicConfig.json");
                return;
            }

            var folder = Path.Combine(Application.persistentDataPath, folderNameInBuild);
            Directory.CreateDirectory(folder);

            foreach (var cfg in musicConfigs.Values)
            {
                if (string.IsNullOrEmpty(cfg.audioClipName)) continue;

                var path = Path.Combine(folder, cfg.audioClipName + ".mp3");
                if (!File.Exists(path))
                {
                    Debug.LogWarning($"⚠️ Không tìm thấy file MP3: {path}");
                    continue;
                }

                var clip = await LoadMp3Async(path);
                if (clip != null)
                {
                    // OnMusicSelected looks up musicConfigs by clip.name, and OnPlayMusic builds
                    // the beat timeline path from it, so the name must equal the config key.
                    clip.name = cfg.audioClipName; // 👈 RẤT QUAN TRỌNG
                    audioClips.Add(clip);
                    Debug.Log($"🎵 Đã load MP3: {cfg.audioClipName}");
                }
            }

            // Rebuilds the dropdown so its options line up with the clips just loaded.
            LoadListMusic();
        }

        private async Task<AudioClip> LoadMp3Async(string path)
        {
            using var request = UnityWebRequestMultimedia.GetAudioClip(
                "file://" + path,
                AudioType.MPEG // MP3
            );

            request.SendWebRequest();

            while (!request.isDone)
                await Task.Yield();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"❌ Load MP3 thất bại: {path}\n{request.error}");
                return null;
            }

            return DownloadHandlerAudioClip.GetContent(request);
        }

        /// <summary>
        /// Saves the live recording to TimeLine_&lt;clip&gt;.json and overwrites any earlier file.
        /// It skips when nothing was recorded or when the timeline toggle is on, so a replayed
        /// timeline is never written back over itself.
        /// </summary>
        private void OnBeatStopped(float intensity, GroupLightEffect[] groupLights = null)
        {
            if (_currentBeatTimeline == null
                || _currentBeatTimeline.beats == null
                || _currentBeatTimeline.beats.Count == 0
                || UseTimeLineData.isOn)
            {
                Debug.Log("OnBeatStopped → Không có dữ liệu beat để lưu");
                return;
            }

            try
            {
                var clipName = _currentBeatTimeline.audioClipName;
                var path = GetBeatTimelinePath(clipName);

                var json = JsonConvert.SerializeObject(
                    _currentBeatTimeline,
                    Formatting.Indented
                );

                File.WriteAllText(path, json);

                Debug.Log(
                    $"💾 Đã lưu Beat Timeline\n" +
                    $"🎵 Bài hát: {clipName}\n" +
                    $"📂 Đường dẫn: {path}\n" +
                    $"🔥 Số beat: {_currentBeatTimeline.beats.Count}");
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Lưu Beat Timeline thất bại: {e.Message}");
            }
        }

        /// <summary>
        /// Replaces every character the platform forbids in file names with '_'; for example "A/B"
        /// gives "TimeLine_A_B.json" in the StageLightConfigs folder.
        /// </summary>
        private string GetBeatTimelinePath(string clipName)
        {
            var folder = Path.Combine(Application.persistentDataPath, "StageLightConfigs");
            Directory.CreateDirectory(folder);

            foreach (var c in Path.GetInvalidFileNameChars())
                clipName = clipName.Replace(c, '_');

            return Path.Combine(folder, $"TimeLine_{clipName}.json");
        }

        /// <summary>
        /// Has two roles. In timeline mode, or with no detector, it forwards the beat to
        /// AdvancedBeatController.TriggerAllRandomModes; PlayTimelineBeats uses this path.
        /// Otherwise it records the beat at audioSource.time, with beatPeriod as its duration.
        /// </summary>
        private void OnBeatDetected(float beatPeriod, GroupLightEffect[] groupLights = null)
        {
            if (_beatDetector == null || _beatDetector.UseTimelineMode)
            {
                Debug.Log($"[Beat Ignored] Đang ở chế độ Timeline - thời gian: {audioSource?.time:F3}s");
                LightGroupFactory.Instance.AdvancedBeatController.TriggerAllRandomModes(beatPeriod, groupLights);
                return;
            }

            // Nothing is recorded until OnPlayMusic has created a timeline.
            if (_currentBeatTimeline == null || audioSource == null)
                return;

            var time = audioSource.time;

            // Only time and duration are stored, so groupLights on a recorded beat stays null even
            // if the detector passed some.
            _currentBeatTimeline.beats.Add(new BeatTriggerData
            {
                time = time,
                duration = beatPeriod,
            });

            Debug.Log(
                $"🔥 PHÁT HIỆN BEAT | " +
                $"{_currentBeatTimeline.audioClipName} | " +
                $"Time={time:F3}s | Duration={beatPeriod:F3}s");
        }

        /// <summary>
        /// A missing file or a read or parse error leaves TimelineData as it was, which on startup
        /// is the empty object made in Awake.
        /// </summary>
        private async Task LoadTimelineDataAsync()
        {
            var path = TimelineJsonPath;
            Debug.Log($"Đang load Timeline: {path}");

            if (!File.Exists(path))
            {
                Debug.LogWarning($"Không tìm thấy Timeline: {path}");
                return;
            }

            try
            {
                var json = await File.ReadAllTextAsync(path);
                // Uses the same converters as the export, so files written by OnExportJsonData
                // read back with the same types.
                var settings = CreateJsonSettings();

                // Deserialize với settings đã cấu hình
                TimelineData = JsonConvert.DeserializeObject<TimelineData>(json, settings) ?? new TimelineData();
                Debug.Log($"Đã load Timeline thành công");
            }
            catch (Exception e)
            {
                Debug.LogError($"Load Timeline thất bại: {e.Message}");
            }
        }

        /// <summary>
        /// The dictionary is cleared only after deserializing succeeds, so a parse error keeps
        /// earlier entries. Entries with no clip name are dropped, and a repeated name replaces the
        /// earlier one.
        /// </summary>
        private async Task LoadMusicConfigAsync()
        {
            var path = MusicConfigPath;
            Debug.Log($"Đang load MusicConfig: {path}");

            if (!File.Exists(path))
            {
                Debug.LogWarning("Không tìm thấy MusicConfig.json");
                return;
            }

            try
            {
                var json = await File.ReadAllTextAsync(path);
                var data = JsonConvert.DeserializeObject<MusicConfig>(json);

                musicConfigs.Clear();
                foreach (var cfg in data?.configsInputs ?? [])
                {
                    if (string.IsNullOrEmpty(cfg.audioClipName))
                        continue;

                    musicConfigs[cfg.audioClipName] = cfg;
                }

                Debug.Log($"Đã load {musicConfigs.Count} cấu hình nhạc");
            }
            catch (Exception e)
            {
                Debug.LogError($"Load MusicConfig thất bại: {e.Message}");
            }
        }

        /// <summary>
        /// The index is both the dropdown position and the audioClips position; an out-of-range
        /// index or a null clip is ignored.
        /// </summary>
        private void OnMusicSelected(int index)
        {
            if (index < 0 || index >= audioClips.Count || audioClips[index] == null)
                return;

            var clipName = audioClips[index].name;

            if (musicConfigs.TryGetValue(clipName, out var config))
            {
                // ApplyBeatConfig runs first. Once the listeners exist, its text writes fire
                // BindField and set the detector to the two-decimal value. The direct assignments
                // below then restore the exact floats; for example 1.834 shows as "1.83" while the
                // detector keeps 1.834.
                ApplyBeatConfig(config);

                if (_beatDetector != null)
                {
                    _beatDetector.sensitivity = config.sensitivity;
                    _beatDetector.superFluxSensitivity = config.superFluxSensitivity;
                    _beatDetector.minBeatInterval = config.minBeatInterval;
                    _beatDetector.superFluxWeightLow = config.superFluxWeightLow;
                    _beatDetector.superFluxWeightMid = config.superFluxWeightMid;
                    _beatDetector.superFluxWeightHigh = config.superFluxWeightHigh;

                    Debug.Log($"✅ Đã cập nhật BeatDetector cho bài: {clipName}");
                }
            }
            else
            {
                Debug.Log($"❌ Không tìm thấy config cho bài: {clipName}");
            }
        }

        private void RegisterInputFieldListeners()
        {
            if (_beatDetector == null) return;

            BindField(sensitivity, v => _beatDetector.sensitivity = v);
            BindField(superFluxSensitivity, v => _beatDetector.superFluxSensitivity = v);
            BindField(minBeatInterval, v => _beatDetector.minBeatInterval = v);
            BindField(superFluxWeightLow, v => _beatDetector.superFluxWeightLow = v);
            BindField(superFluxWeightMid, v => _beatDetector.superFluxWeightMid = v);
            BindField(superFluxWeightHigh, v => _beatDetector.superFluxWeightHigh = v);
        }

        /// <summary>
        /// Text that does not parse, such as "" or "-", is ignored, so the detector keeps its last
        /// value while the user is still typing. float.TryParse uses the current culture, matching
        /// the ToString("F2") text that SetField writes.
        /// </summary>
        internal static void BindField(TMP_InputField field, Action<float> setter)
        {
            if (field == null) return;

            field.onValueChanged.AddListener(text =>
            {
                if (float.TryParse(text, out var value))
                {
                    setter(value);
                    Debug.Log($"UI → BeatDetector: {field.name} = {value:F2}");
                }
            });
        }

        private void ApplyBeatConfig(ConfigsInput config)
        {
            SetField(sensitivity, config.sensitivity);
            SetField(superFluxSensitivity, config.superFluxSensitivity);
            SetField(minBeatInterval, config.minBeatInterval);
            SetField(superFluxWeightLow, config.superFluxWeightLow);
            SetField(superFluxWeightMid, config.superFluxWeightMid);
            SetField(superFluxWeightHigh, config.superFluxWeightHigh);
        }

        /// <summary>
        /// A null field is skipped, so a song's config can be applied with some input fields left
        /// unassigned.
        /// </summary>
        private void SetField(TMP_InputField field, float value)
        {
            if (field != null)
                field.text = value.ToString("F2");
        }

        // ==================== CẤU HÌNH CHUNG ====================
        private JsonSerializerSettings CreateJsonSettings() => new()
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            Converters =
            [
                new ModeJsonConverter(),
                new EffectSettingsJsonConverter(),
                new Vector3Converter(),
                new ColorConverter(),
            ],
        };

        /// <summary>
        /// Options follow the audioClips order, and a null clip shows as "NULL" so that indexes
        /// stay aligned; an empty list leaves the dropdown cleared.
        /// </summary>
        private void LoadListMusic()
        {
            if (ListMusic == null) return;

            ListMusic.ClearOptions();
            if (audioClips == null || audioClips.Count == 0)
                return;
            var names = new List<string>();
            foreach (var clip in audioClips)
            {
                names.Add(clip?.name ?? "NULL");
            }

            ListMusic.AddOptions(names);
            ListMusic.RefreshShownValue();
        }

        /// <summary>
        /// Calls TimelineData.AddEffect once for each registered group, passing its name and
        /// component.
        /// </summary>
        private void OnAddTriggerEffect()
        {
            foreach (var abstractLightGroupConfig in AbstractLightGroupConfigs)
            {
                TimelineData.AddEffect(abstractLightGroupConfig.groupName,
                    abstractLightGroupConfig.abstractLightGroup);
            }
        }

        /// <summary>
        /// Returns when there are no timeline settings. Otherwise it overwrites TimelineJsonPath
        /// with the same serializer settings used for loading.
        /// </summary>
        private void OnExportJsonData()
        {
            if (TimelineData?.timelineSettings.Count == 0) return;

            var path = TimelineJsonPath;

            try
            {
                // Sử dụng cùng một settings như khi load
                var settings = CreateJsonSettings();
                var json = JsonConvert.SerializeObject(TimelineData, settings);
                File.WriteAllText(path, json);
                Debug.Log($"Export JSON thành công: {path}");
            }
            catch (Exception e)
            {
                Debug.LogError($"Export JSON thất bại: {e.Message}");
            }
        }

        /// <summary>
        /// A synchronous version of LoadTimelineDataAsync for the reload button; on a missing file
        /// or an error, TimelineData is kept.
        /// </summary>
        private void OnApplyDataFormJson()
        {
            var path = TimelineJsonPath;
            if (!File.Exists(path)) return;

            try
            {
                var json = File.ReadAllText(path);
                var settings = CreateJsonSettings();

                TimelineData = JsonConvert.DeserializeObject<TimelineData>(json, settings) ?? new TimelineData();
                Debug.Log($"Reload Timeline từ JSON thành công");
            }
            catch (Exception e)
            {
                Debug.LogError($"Reload JSON thất bại: {e.Message}");
            }
        }

        /// <summary>
        /// A positive number parsed from tMP_duration is used as is, and anything else falls back
        /// to 60: "12.5" gives 12.5, while "0" or "abc" gives 60.
        /// </summary>
        private void OnPlayEffectTimeLine()
        {
            float duration = (float.TryParse(tMP_duration?.text, out var d) && d > 0) ? d : 60f;

            foreach (var go in abstractLightGroups)
            {
                if (go == null) continue;
                var group = go.GetComponent<AbstractLightGroup>();
                group?.PlayEffectTimeLineSettings(duration);
            }
        }

        private void OnStopEffectTimeLine()
        {
            foreach (var go in abstractLightGroups)
            {
                var group = go?.GetComponent<AbstractLightGroup>();
                group?.StopEffectTimeLineSettings();
            }
        }

        /// <summary>
        /// Calls TimelineData.AddDefaultSetting once for each registered group.
        /// </summary>
        private void OnAddDefaultSettings()
        {
            foreach (var abstractLightGroupConfig in AbstractLightGroupConfigs)
            {
                TimelineData.AddDefaultSetting(abstractLightGroupConfig.groupName,
                    abstractLightGroupConfig.abstractLightGroup);
            }
        }


        /// <summary>
        /// Every factory light group is reset before any early return, so simulation stops even
        /// when no clip can be played. A running replay is then stopped, the clip is loaded at time
        /// 0, and the toggle picks replay or live recording.
        /// </summary>
        public void OnPlayMusic()
        {
            foreach (var lightGroup in LightGroupFactory.Instance.LightGroups.Values)
            {
                lightGroup.StartSimulation = false;
                lightGroup.Duration = 0;
            }

            if (audioSource == null || ListMusic == null || audioClips.Count == 0)
                return;

            var index = ListMusic.value;
            if (index < 0 || index >= audioClips.Count || audioClips[index] == null)
                return;

            // Stops an earlier replay, so two coroutines never fire beats at the same time.
            if (_timelineCoroutine != null)
            {
                StopCoroutine(_timelineCoroutine);
                _timelineCoroutine = null;
            }

            audioSource.Stop();
            audioSource.clip = audioClips[index];
            audioSource.time = 0;

            var clipName = audioClips[index].name;

            // ===== PHÁT VÀ DỰNG TIMELINE =====
            if (UseTimeLineData.isOn)
            {
                // Replay mode reads TimeLine_<clip>.json. When it is missing, a notice is shown
                // and the method returns with the audio stopped and nothing playing.
                var filePath = GetBeatTimelinePath(clipName);
                if (!File.Exists(filePath))
                {
                    Notification.gameObject.SetActive(UseTimeLineData.isOn);
                    Notification.text = $"Không tìm thấy dữ liệu timeline cho bài {clipName}";

                    return;
                }

                var json = File.ReadAllText(filePath);


                _currentBeatTimeline = JsonConvert.DeserializeObject<BeatTimelineData>(json);

                // A file without a beats array deserializes to null here, so an empty list is put
                // in its place.
                _currentBeatTimeline.beats ??= new List<BeatTriggerData>();

                // Timeline mode makes OnBeatDetected forward the replayed beats instead of
                // recording them; the coroutine starts the audio itself.
                _beatDetector.UseTimelineMode = true;
                _timelineCoroutine = StartCoroutine(PlayTimelineBeats());
                return;
            }

            // The toggle is off on this path, so this hides any notice left from a failed replay.
            Notification.gameObject.SetActive(UseTimeLineData.isOn);

            _beatDetector.UseTimelineMode = false;

            // A fresh, empty recording. Each detected beat is added to it, and OnBeatStopped saves
            // it.
            _currentBeatTimeline = new BeatTimelineData
            {
                audioClipName = clipName,
                beats = new List<BeatTriggerData>()
            };

            audioSource.Play();

            Debug.Log($"▶ Phát nhạc (real-time beat): {_currentBeatTimeline.audioClipName}");
        }


        /// <summary>
        /// Stops a replay and the audio and turns timeline mode off; saving a recording happens
        /// only through the detector's OnBeatStopped event.
        /// </summary>
        public void OnStopMusic()
        {
            if (_timelineCoroutine != null)
            {
                StopCoroutine(_timelineCoroutine);
                _timelineCoroutine = null;
            }

            audioSource?.Stop();
            _beatDetector.UseTimelineMode = false;
        }


        private Coroutine _timelineCoroutine;

        /// <summary>
        /// Copies the beats, so changes to the list during playback cannot break the loop. Each
        /// wait is worked out again from Time.time since start, so delays do not add up. Beats fire
        /// in list order; for times 0.5, 1.2 and 1.0 it waits 0.5, then about 0.7, and fires the
        /// 1.0 beat at once because its time has passed.
        /// </summary>
        private IEnumerator PlayTimelineBeats()
        {
            if (_currentBeatTimeline?.beats == null || _currentBeatTimeline.beats.Count == 0)
            {
                Debug.LogWarning("Timeline không có beat nào để phát");
                yield break;
            }

            var beatsToTrigger = new List<BeatTriggerData>(_currentBeatTimeline.beats);

            audioSource.Play();
            var startTime = Time.time;

            foreach (var beat in beatsToTrigger)
            {
                var elapsed = Time.time - startTime;
                var timeUntilBeat = beat.time - elapsed;

                if (timeUntilBeat > 0)
                    yield return new WaitForSeconds(timeUntilBeat);

                OnBeatDetected(beat.duration, beat.groupLights);
            }

            Debug.Log($"Đã phát xong timeline beat cho bài: {_currentBeatTimeline.audioClipName}");
        }

        /// <summary>
        /// Ignores an empty name or a null group; for a repeated name, the first registration is
        /// kept.
        /// </summary>
        public void RegisterAbstractLightGroupConfig(string groupName, AbstractLightGroup group)
        {
            if (string.IsNullOrEmpty(groupName) || group == null)
                return;

            if (_registeredGroups.ContainsKey(groupName))
                return;

            _registeredGroups[groupName] = group;
            AbstractLightGroupConfigs.Add(new RegisterAbstractLightGroupConfig(groupName, group));
        }

        /// <summary>
        /// Each listener added here is removed in OnDisable, so disabling and enabling again does
        /// not stack handlers.
        /// </summary>
        private void OnEnable()
        {
            AddTriggerEffect?.onClick.AddListener(OnAddTriggerEffect);
            ExportJsonData?.onClick.AddListener(OnExportJsonData);
            ReLoadDataFormJson?.onClick.AddListener(OnApplyDataFormJson);
            PlayEffectTimeLine?.onClick.AddListener(OnPlayEffectTimeLine);
            StopEffectTimeLine?.onClick.AddListener(OnStopEffectTimeLine);
            AddDefaultSettingData?.onClick.AddListener(OnAddDefaultSettings);
            PlayMusic?.onClick.AddListener(OnPlayMusic);
            StopMusic?.onClick.AddListener(OnStopMusic);
        }

        private void OnDisable()
        {
            AddTriggerEffect?.onClick.RemoveListener(OnAddTriggerEffect);
            ExportJsonData?.onClick.RemoveListener(OnExportJsonData);
            ReLoadDataFormJson?.onClick.RemoveListener(OnApplyDataFormJson);
            PlayEffectTimeLine?.onClick.RemoveListener(OnPlayEffectTimeLine);
            StopEffectTimeLine?.onClick.RemoveListener(OnStopEffectTimeLine);
            AddDefaultSettingData?.onClick.RemoveListener(OnAddDefaultSettings);
            PlayMusic?.onClick.RemoveListener(OnPlayMusic);
            StopMusic?.onClick.RemoveListener(OnStopMusic);
            ListMusic?.onValueChanged.RemoveListener(OnMusicSelected);
        }

        private void OnDestroy()
        {
            // Clears Instance only when this object holds it, so destroying a rejected duplicate
            // leaves the live instance in place.
            if (Instance == this) Instance = null;
        }
    }

    // ==================== JSON CONFIG ====================
    [Serializable]
    public class RegisterAbstractLightGroupConfig
    {
        public string groupName;
        public AbstractLightGroup abstractLightGroup;

        /// <summary>
        /// Parameterless constructor for serializers that create the object before filling its
        /// fields.
        /// </summary>
        public RegisterAbstractLightGroupConfig()
        {
        }

        public RegisterAbstractLightGroupConfig(string n, AbstractLightGroup g)
        {
            groupName = n;
            abstractLightGroup = g;
        }
    }

    [Serializable]
    public class MusicConfig
    {
        /// <summary>
        /// Root of MusicConfig.json: an object whose configsInputs array holds one entry per song.
        /// </summary>
        public List<ConfigsInput> configsInputs = new();
    }

    [Serializable]
    public class ConfigsInput
    {
        public string audioClipName;
        /// <summary>
        /// Newtonsoft.Json only sets members present in the JSON, so these initializers act as
        /// defaults for any value an entry leaves out.
        /// </summary>
        public float sensitivity = 1.8f;
        public float superFluxSensitivity = 6f;
        public float minBeatInterval = 1.5f;
        public float superFluxWeightLow = 3f;
        public float superFluxWeightMid = 8f;
        public float superFluxWeightHigh = 10f;
    }

    [Serializable]
    public class BeatTimelineData
    {
        /// <summary>
        /// Matches the clip and config name, and is used in the log once replay finishes.
        /// </summary>
        public string audioClipName;
        public List<BeatTriggerData> beats = new List<BeatTriggerData>();
    }

    [Serializable]
    public class BeatTriggerData
    {
        /// <summary>
        /// Seconds from the start of the clip, from audioSource.time when recorded;
        /// PlayTimelineBeats waits until this point after the audio starts.
        /// </summary>
        public float time;
        public float duration;
        public GroupLightEffect[] groupLights;
    }

    [Serializable]
    public class GroupLightEffect
    {
        public int groupLightKey;
        public int MotionEffect;
        public int ColorEffect;
        public int IntensityEffect;
        public int VfxEffect;


        /// <summary>
        /// UnityEngine.Random.Range with ints excludes the upper bound, so MotionEffect falls in 0
        /// to 2, ColorEffect in 0 to 4 and IntensityEffect in 1 to 9.
        /// </summary>
        public GroupLightEffect(int groupLightKey)
        {
            this.groupLightKey = groupLightKey;

            this.MotionEffect = UnityEngine.Random.Range(0, 3);
            this.ColorEffect = UnityEngine.Random.Range(0, 5);
            this.IntensityEffect = UnityEngine.Random.Range(1, 10);
            this.VfxEffect = UnityEngine.Random.Range(0, 1);
        }
    }
}
