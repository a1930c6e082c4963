/*
 * Builds the stage-light tool scene for the tests. It writes the timeline, the music config and a
 * silent song into the persistent StageLightConfigs folder, and creates the objects and UI fields
 * DataEffectConfig uses. It then runs frames until that component logs a '[DataEffectConfig]'
 * message. Spectrum data reaches the audio source through AudioSource.SpectrumFeed, which
 * FeedBeats and FeedLevel replace and Dispose clears. Tests read groups and the detector back from
 * the LightGroupFactory singleton, which the constructor clears first.
 */
using System;
using System.IO;
using System.Linq;
using Elrenex.Features.Client.StageLight;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using VLB;

namespace Elrenex.Tests.StageLight
{
    /// <summary>
    /// The stage-light tool scene as a host builds it: a main camera, a GroupsStageLight root with
    /// a single-light group (two beams), a laser group (three empty slots) and a VFX group, the
    /// portal, and the DataEffectConfig object with its UI and the EV_X_BURN beam config.
    /// </summary>
    internal sealed class StageScene : IDisposable
    {
        /// <summary>
        /// Holds one timeline entry, for SINGLE_LIGHT_GROUP_1. It has one trigger (a scanner sweep
        /// with range 40, static green and spectrum intensity) and five default settings. Of these,
        /// the red static colour and the Wave motion with transition time 2 carry the values the
        /// tests check.
        /// </summary>
        public const string Timeline = @"{""timelineSettings"":[{""groupName"":""SINGLE_LIGHT_GROUP_1"",
 ""effectTriggerDatas"":[{""modeMotion"":{""@type"":""ModeMotion"",""motionEffect"":""ScannerSweep"",
   ""settingsAsset"":{""EffectType"":""MotionEffectType"",""MotionEffectType"":""ScannerSweep"",""sweepRangeOrigin"":40.0,""sweepRangeTarget"":40.0}},
  ""modeColor"":{""@type"":""ModeColor"",""colorEffect"":""StaticColor"",
   ""settingsAsset"":{""EffectType"":""ColorEffectType"",""ColorEffectType"":""StaticColor"",""staticColor"":{""r"":0.0,""g"":1.0,""b"":0.0,""a"":1.0},""randomColor"":false}},
  ""modeIntensity"":{""@type"":""ModeIntensity"",""intensityEffect"":""SpectrumBased"",
   ""settingsAsset"":{""EffectType"":""IntensityEffectType"",""IntensityEffectType"":""SpectrumBased""}}}],
 ""defaultSettings"":[
  {""EffectType"":""ColorEffectType"",""ColorEffectType"":""StaticColor"",""staticColor"":{""r"":1.0,""g"":0.0,""b"":0.0,""a"":1.0},""randomColor"":false},
  {""EffectType"":""ColorEffectType"",""ColorEffectType"":""PingPongColor""},
  {""EffectType"":""ColorEffectType"",""ColorEffectType"":""RandomPerBeam""},
  {""EffectType"":""IntensityEffectType"",""IntensityEffectType"":""SpectrumBased""},
  {""EffectType"":""MotionEffectType"",""MotionEffectType"":""Wave"",""transitionTime"":2.0}]}]}";

        /// <summary>
        /// Holds one music entry, for the clip named Song. Its sensitivity of 2.5 and
        /// minBeatInterval of 0.25 are what the detector starts with.
        /// </summary>
        public const string Music = @"{""configsInputs"":[{""audioClipName"":""Song"",""sensitivity"":2.5,""superFluxSensitivity"":4.0,""minBeatInterval"":0.25}]}";

        public DataEffectConfig Config;
        public GameObject Portal;
        /// <summary>
        /// This is persistentDataPath/StageLightConfigs, where the config files are written and
        /// where exports are read back.
        /// </summary>
        public readonly string Folder;

        /// <summary>Loud (0.05) on the next frame and every beatFrames-th frame after, quiet (0.01)
        /// between.</summary>
        public static void FeedBeats(int beatFrames)
        {
            // Counting starts at the next frame. With beatFrames 24, frames first, first+24,
            // first+48 and so on are loud, and all the others are quiet.
            int first = Time.frameCount + 1;
            AudioSource.SpectrumFeed = (s, ch, bins) =>
                Enumerable.Repeat((Time.frameCount - first) % beatFrames == 0 ? 0.05f : 0.01f, bins).ToArray();
        }

        /// <summary>The same spectrum every frame.</summary>
        public static void FeedLevel(float level) =>
            AudioSource.SpectrumFeed = (s, ch, bins) => Enumerable.Repeat(level, bins).ToArray();

        /// <summary>Plays the song loaded from Song.mp3.</summary>
        public void PlaySong()
        {
            // Uses the first loaded clip; Song.mp3 is the only audio file the scene writes.
            Config.audioSource.clip = Config.audioClips[0];
            Config.audioSource.Play();
        }

        public StageScene(string timeline = Timeline, bool withSong = true, bool withGroups = true)
        {
            // Log echo and real time stay off for the scene's life and are turned back on in
            // Dispose.
            UnityHost.EchoLogs = false;
            UnityHost.RealTime = false;
            UnityHost.Boot();
            // Clears the groups and detector left on the singleton by an earlier test.
            LightGroupFactory.Instance.Cleanup();
            Folder = Path.Combine(Application.persistentDataPath, "StageLightConfigs");
            Directory.CreateDirectory(Folder);
            // A null timeline writes no timeline file.
            if (timeline != null) File.WriteAllText(Path.Combine(Folder, "TimelineData_Layout2.json"), timeline);
            File.WriteAllText(Path.Combine(Folder, "MusicConfig.json"), Music);
            if (withSong) File.WriteAllBytes(Path.Combine(Folder, "Song.mp3"), Mp3(30));

            UnityHost.Load(() =>
            {
                // The camera is tagged MainCamera.
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.AddComponent<Camera>();
                if (withGroups)
                {
                    var root = new GameObject("GroupsStageLight");
                    // The single group sits two levels down: GroupsStageLight, then the group
                    // object, then 'Lights', which holds two beams.
                    var single = Child(Child(root, "SINGLE_LIGHT_GROUP_1X"), "Lights");
                    Child(single, "Beam0").AddComponent<VolumetricLightBeamSD>();
                    Child(single, "Beam1").AddComponent<VolumetricLightBeamSD>();
                    var lasers = Child(Child(root, "MULTI_LIGHT_GROUP_2"), "Lasers");
                    // The laser slots start empty, and the tests expect one beam per slot after
                    // bring-up.
                    for (int i = 0; i < 3; i++) Child(lasers, "Slot" + i);
                    var vfx = Child(Child(root, "VFX_GROUP_3"), "Fx");
                    Child(vfx, "Sparks").AddComponent<ParticleSystem>();
                }
                Portal = new GameObject("Elrenex_BFX_Portal");

                var go = new GameObject("DataEffectConfig");
                Config = go.AddComponent<DataEffectConfig>();
                // Each UI field is a bare component on its own object. Tests invoke the buttons'
                // onClick and set the toggle and the inputs directly.
                Config.audioSource = go.AddComponent<AudioSource>();
                Config.Notification = new GameObject("Notification").AddComponent<TextMeshProUGUI>();
                Config.UseTimeLineData = new GameObject("UseTimeLine").AddComponent<Toggle>();
                Config.ListMusic = new GameObject("ListMusic").AddComponent<TMP_Dropdown>();
                Config.sensitivity = new GameObject("Sensitivity").AddComponent<TMP_InputField>();
                Config.tMP_duration = new GameObject("Duration").AddComponent<TMP_InputField>();
                Config.AddTriggerEffect = new GameObject("AddTrigger").AddComponent<Button>();
                Config.AddDefaultSettingData = new GameObject("AddDefaults").AddComponent<Button>();
                Config.ExportJsonData = new GameObject("Export").AddComponent<Button>();
                Config.ReLoadDataFormJson = new GameObject("Reload").AddComponent<Button>();
                Config.PlayMusic = new GameObject("Play").AddComponent<Button>();
                Config.StopMusic = new GameObject("Stop").AddComponent<Button>();
                Config.PlayEffectTimeLine = new GameObject("PlayTimeline").AddComponent<Button>();
                Config.StopEffectTimeLine = new GameObject("StopTimeline").AddComponent<Button>();

                // Adds one beam config, for environment EV_X_BURN: a LaserRay shape with spot
                // angle 2.
                var beamConfig = ScriptableObject.CreateInstance<LightBeamConfigSettings>();
                beamConfig.Configs.Add(new LightBeamConfig
                {
                    environmentId = "EV_X_BURN",
                    fieldProperties =
                    {
                        new FieldPropertiesLightBeamConfig
                        {
                            shapeBeamType = ShapeBeamType.LaserRay, fallOffEnd = 12f, spotAngle = 2f,
                            fresnelPow = 0.5f, localScale = new Vector3(1f, 1f, 3f)
                        }
                    }
                });
                Config.lightBeamConfigSettings = beamConfig;
            });
            // Bring-up ends with a log starting '[DataEffectConfig]', both on success and when the
            // detector is missing. The wait gives up at a limit of 5.
            UnityHost.RunUntil(() => UnityHost.Logs.Any(l => l.Message.StartsWith("[DataEffectConfig]")), 5);
        }

        /// <summary>
        /// Keys are group object names, such as MULTI_LIGHT_GROUP_2.
        /// </summary>
        public AbstractLightGroup Group(string name) => LightGroupFactory.Instance.LightGroups[name];

        public AdvancedBeatDetector Detector => LightGroupFactory.Instance.advancedBeatDetector;

        public void Dispose()
        {
            // Later tests start without a spectrum feed.
            AudioSource.SpectrumFeed = null;
            UnityHost.RealTime = true;
            UnityHost.EchoLogs = true;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>A mono MPEG-2.5 layer III stream at 8 kbps / 11025 Hz: only frame headers and
        /// silence, enough for a clip of that length.</summary>
        static byte[] Mp3(int seconds)
        {
            // At 8 kbps one second is 1000 bytes, so 30 seconds gives 30000 bytes. Only the first
            // four bytes are set, and the rest stay zero.
            var bytes = new byte[seconds * 1000];
            bytes[0] = 0xFF; bytes[1] = 0xE2; bytes[2] = 0x10; bytes[3] = 0xC0;
            return bytes;
        }
    }
}
