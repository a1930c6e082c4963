using System;
using System.IO;
using System.Linq;
using Elrenex.Features.Client.StageLight;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;
using VLB;
using Xunit;

namespace Elrenex.Tests.StageLight
{
    public class StageLightTests
    {
        static AdvancedBeatController Controller => LightGroupFactory.Instance.AdvancedBeatController;

        /// <summary>Cone motion, static colour and spectrum intensity for the laser group (key 1).</summary>
        static GroupLightEffect[] LaserPick(int intensity = 1) =>
            new[] { new GroupLightEffect(1) { MotionEffect = 1, ColorEffect = 1, IntensityEffect = intensity, VfxEffect = 0 } };

        [Fact]
        public void Bring_up_builds_a_group_per_child_with_beams_dark_and_beat_detection_on()
        {
            using var scene = new StageScene();
            var single = scene.Group("SINGLE_LIGHT_GROUP_1");
            var lasers = scene.Group("MULTI_LIGHT_GROUP_2");
            var vfx = scene.Group("VFX_GROUP_3");

            Assert.IsType<NormalLightGroup>(single);
            Assert.Equal(("Lights", MirrorAxis.X), (single.name, single.MirrorAxis));
            Assert.Same(scene.Config.TimelineData.timelineSettings[0], single.TimelineSetting);
            Assert.All(single.GetBeams(), b => Assert.Equal(0f, b.depthBlendDistance));
            Assert.IsType<LaserArrayLightGroup>(lasers);
            Assert.Null(lasers.TimelineSetting);
            Assert.Equal(15, lasers.DefaultSettings.Count);
            Assert.Equal(3, lasers.GetBeams().Count);
            Assert.All(lasers.GetBeams(), b => Assert.Equal(0.1f, b.spotAngle));
            Assert.All(lasers.GetBeams(), b => Assert.NotNull(b.GetComponent<DynamicOcclusionRaycasting>()));
            Assert.IsType<VFXsGroup>(vfx);
            Assert.False(vfx.GetVFXs().Single().isPlaying);
            Assert.All(single.GetBeams().Concat(lasers.GetBeams()), b => Assert.Equal(0f, b.intensityGlobal));
            Assert.Equal(3, scene.Config.AbstractLightGroupConfigs.Count);
            Assert.Equal(3, Controller.GroupLights.Count);
            Assert.Same(scene.Detector, Controller.BeatDetector);
        }

        [Fact]
        public void Without_GroupsStageLight_bring_up_still_finishes_and_reports_the_missing_detector()
        {
            using var scene = new StageScene(withGroups: false);

            Assert.Contains(UnityHost.Logs, l => l.Message == "GroupsStageLight GameObject not found!");
            Assert.Contains(UnityHost.Logs, l => l.Type == LogType.Error && l.Message.StartsWith("[DataEffectConfig]"));
            Assert.Equal("Song", scene.Config.ListMusic.options.Single().text);
        }

        [Fact]
        public void Timeline_json_reads_modes_and_settings_and_round_trips_through_export_and_reload()
        {
            using var scene = new StageScene();
            var entry = scene.Config.TimelineData.timelineSettings.Single();
            var trigger = entry.effectTriggerDatas.Single();
            Assert.Equal(40f, Assert.IsType<ScannerSweepEffectSettings>(trigger.modeMotion.settingsAsset).sweepRangeOrigin);
            Assert.Equal(Color.green, Assert.IsType<StaticColorEffectSettings>(trigger.modeColor.settingsAsset).staticColor);
            Assert.Equal(2f, entry.defaultSettings.OfType<WaveEffectSettings>().Single().transitionTime);

            scene.Config.AddDefaultSettingData.onClick.Invoke();
            scene.Config.AddTriggerEffect.onClick.Invoke();
            scene.Config.ExportJsonData.onClick.Invoke();
            var json = File.ReadAllText(Path.Combine(scene.Folder, "TimelineData_Layout2.json"));
            Assert.Contains("\"@type\": \"ModeIntensity\"", json);
            scene.Config.ReLoadDataFormJson.onClick.Invoke();

            var reloaded = scene.Config.TimelineData.timelineSettings;
            Assert.NotSame(entry, reloaded[0]);
            Assert.Equal(new[] { "SINGLE_LIGHT_GROUP_1", "MULTI_LIGHT_GROUP_2", "VFX_GROUP_3" }, reloaded.Select(t => t.groupName));
            Assert.Equal(new[] { 2, 2, 2 }, reloaded.Select(t => t.effectTriggerDatas.Count));
            Assert.Equal(15, reloaded[1].defaultSettings.Count);
            Assert.Equal(40f, ((ScannerSweepEffectSettings)reloaded[0].effectTriggerDatas[0].modeMotion.settingsAsset).sweepRangeOrigin);
            Assert.Equal(Color.red, reloaded[0].defaultSettings.OfType<StaticColorEffectSettings>().Single().staticColor);
        }

        [Fact]
        public void An_unknown_mode_type_fails_the_timeline_load_and_the_groups_fall_back_to_defaults()
        {
            using var scene = new StageScene(StageScene.Timeline.Replace("\"@type\":\"ModeColor\"", "\"@type\":\"ModeLaser\""));

            Assert.Contains(UnityHost.Logs, l => l.Type == LogType.Error && l.Message.Contains("Unknown Mode type: ModeLaser"));
            Assert.Null(scene.Group("SINGLE_LIGHT_GROUP_1").TimelineSetting);
            Assert.Equal(15, scene.Group("SINGLE_LIGHT_GROUP_1").DefaultSettings.Count);
        }

        [Fact]
        public void Every_effect_type_maps_to_settings_that_report_it_and_clone_to_the_same_type()
        {
            UnityHost.Boot();
            void Check(EffectSettings s, Func<EffectSettings, bool> reports)
            {
                Assert.True(reports(s), s.name);
                s.transitionTime = 3f;
                var clone = s.Clone();
                Assert.Equal((s.GetType(), s.name, 3f), (clone.GetType(), clone.name, clone.transitionTime));
            }
            foreach (var t in Enum.GetValues<MotionEffectType>().Skip(1)) Check(EffectSettings.CreateDefault(t), s => s.MotionEffectType == t);
            foreach (var t in Enum.GetValues<ColorEffectType>().Skip(1)) Check(EffectSettings.CreateDefault(t), s => s.ColorEffectType == t);
            foreach (var t in Enum.GetValues<IntensityEffectType>().Skip(1)) Check(EffectSettings.CreateDefault(t), s => s.IntensityEffectType == t);
            foreach (var t in Enum.GetValues<VfxEffectType>().Skip(1)) Check(EffectSettings.CreateDefault(t), s => s.VfxEffectType == t);
            Assert.Null(EffectSettings.CreateDefault(MotionEffectType.None));
        }

        [Fact]
        public void Live_detection_finds_beats_in_the_spectrum_estimates_bpm_and_reports_the_stop()
        {
            using var scene = new StageScene();
            var detector = scene.Detector;
            int beats = 0, stops = 0;
            float bpm = 0f;
            detector.OnBeatDetected += (p, _) => beats++;
            detector.OnBeatStoped += (i, _) => stops++;
            detector.OnBPMUpdated += b => bpm = b;
            StageScene.FeedBeats(24); // a beat every 0.4 s at 60 frames a second

            scene.PlaySong();
            UnityHost.RunFrames(230);
            Assert.Equal(10, beats);
            Assert.Equal(150f, bpm, 2);
            Assert.InRange(detector.BeatPeriod, 0.395f, 0.405f);
            Assert.True(detector.Intensity > detector.IntensityLightBeam && detector.IntensityLightBeam > 0f);

            scene.Config.audioSource.Stop();
            UnityHost.Frame();
            Assert.Equal(1, stops);
            Assert.Equal((0f, 0f), (detector.Intensity, detector.IntensityLightBeam));
        }

        [Fact]
        public void A_rise_by_half_after_a_steady_start_is_a_beat()
        {
            using var scene = new StageScene();
            var beatFrames = new System.Collections.Generic.List<int>();
            int first = Time.frameCount + 1;
            scene.Detector.minBeatInterval = 0.05f;
            scene.Detector.OnBeatDetected += (p, _) => beatFrames.Add(Time.frameCount - first);
            // The start (from silence) is a beat; six steady frames later the level rises from 0.01 to 0.015.
            AudioSource.SpectrumFeed = (s, ch, bins) => Enumerable.Repeat(Time.frameCount - first >= 6 ? 0.015f : 0.01f, bins).ToArray();

            scene.PlaySong();
            UnityHost.RunFrames(8);
            Assert.Equal(new[] { 0, 6 }, beatFrames);
        }

        [Fact]
        public void A_beat_gives_the_chosen_group_its_effects_and_beam_shape()
        {
            using var scene = new StageScene();
            var lasers = scene.Group("MULTI_LIGHT_GROUP_2");

            Controller.TriggerAllRandomModes(0.5f, LaserPick());

            Assert.Equal((MotionEffectType.LaserCone, ColorEffectType.StaticColor, IntensityEffectType.SpectrumBased),
                (lasers.CurrentMotionEffect, lasers.CurrentColorEffect, lasers.CurrentIntensityEffect));
            float spot = lasers.CurentShapeBeamType switch { ShapeBeamType.LaserRay => 2f, ShapeBeamType.LaserScanner => 35f, _ => 30f };
            Assert.All(lasers.GetBeams(), b => Assert.Equal(spot, b.spotAngle));
            Assert.Equal(0.5f, lasers.Duration);
            Assert.Equal(IntensityEffectType.None, scene.Group("SINGLE_LIGHT_GROUP_1").CurrentIntensityEffect);
        }

        [Fact]
        public void A_wave_intensity_beat_keeps_its_duration_as_the_transition_time()
        {
            using var scene = new StageScene();

            Controller.TriggerAllRandomModes(0.75f, LaserPick(intensity: 4));

            var settings = scene.Group("MULTI_LIGHT_GROUP_2").DefaultSettings.OfType<WaveIntensityEffectSettings>().Single();
            Assert.Equal(0.75f, settings.transitionTime);
        }

        [Fact]
        public void Each_frame_the_effects_place_colour_and_light_the_beams_and_the_portal_follows_the_music()
        {
            using var scene = new StageScene();
            var lasers = scene.Group("MULTI_LIGHT_GROUP_2");
            scene.Detector.UseTimelineMode = true; // no beats of its own: the test picks the effects
            StageScene.FeedLevel(0.02f);
            scene.PlaySong();
            Controller.TriggerAllRandomModes(0.5f, LaserPick());

            UnityHost.RunFor(1);

            float level = scene.Detector.IntensityLightBeam;
            float radius = lasers.DefaultSettings.OfType<ConeEffectSettings>().Single().radius;
            var color = ((StaticColorEffectSettings)lasers.GetCurrentColorSettings()).staticColor;
            float scale = lasers.CurentShapeBeamType == ShapeBeamType.LaserRay ? 10000f : 1.5f;
            Assert.Equal(0.5f, level, 4);
            Assert.All(lasers.GetBeams(), b =>
            {
                Assert.Equal(radius, b.transform.localPosition.magnitude, 3);
                Assert.Equal(color, b.color);
                Assert.Equal(level * scale, b.intensityGlobal, 2);
            });
            Assert.Equal(4f, scene.Portal.transform.localScale.x, 4);

            // a zero-length trigger blanks the beams, and they stay dark while the music plays on
            lasers.TriggerRandomEffects(0f, MotionEffectType.LaserCone, ColorEffectType.StaticColor, IntensityEffectType.SpectrumBased);
            UnityHost.Frame();
            Assert.All(lasers.GetBeams(), b => Assert.Equal(0f, b.intensityGlobal));
        }

        [Fact]
        public void Timeline_playback_cycles_the_groups_trigger_data_until_stopped()
        {
            using var scene = new StageScene();
            var single = scene.Group("SINGLE_LIGHT_GROUP_1");
            scene.Detector.UseTimelineMode = true;
            StageScene.FeedLevel(0.02f);
            scene.PlaySong();
            scene.Config.abstractLightGroups.Add(single.gameObject);
            scene.Config.tMP_duration.text = "0.5";

            scene.Config.PlayEffectTimeLine.onClick.Invoke();
            UnityHost.RunFor(0.6);

            Assert.Equal((MotionEffectType.ScannerSweep, ColorEffectType.StaticColor, IntensityEffectType.SpectrumBased),
                (single.CurrentMotionEffect, single.CurrentColorEffect, single.CurrentIntensityEffect));
            Assert.All(single.GetBeams(), b => Assert.Equal(Color.green, b.color));
            Assert.EndsWith("with range 40", UnityHost.Logs.Last(l => l.Message.StartsWith("Scanner sweep")).Message);
            scene.Config.StopEffectTimeLine.onClick.Invoke();
            Assert.True(single.StartSimulation);
        }

        [Fact]
        public void Music_is_recorded_to_a_beat_file_and_replayed_into_light_effects()
        {
            using var scene = new StageScene();
            var config = scene.Config;
            Assert.Equal((2.5f, 0.25f, "2.50"), (scene.Detector.sensitivity, scene.Detector.minBeatInterval, config.sensitivity.text));
            StageScene.FeedBeats(24);

            config.PlayMusic.onClick.Invoke();
            UnityHost.RunFrames(110);
            config.StopMusic.onClick.Invoke();
            UnityHost.Frame();
            var file = Path.Combine(scene.Folder, "TimeLine_Song.json");
            var recorded = JsonConvert.DeserializeObject<BeatTimelineData>(File.ReadAllText(file));
            Assert.Equal(5, recorded.beats.Count);

            int triggered = 0;
            Controller.OnTriggerRandomEffect += d => triggered++;
            config.UseTimeLineData.isOn = true;
            config.PlayMusic.onClick.Invoke();
            UnityHost.RunFor(2.1);
            Assert.Equal(recorded.beats.Count, triggered);
        }

        [Fact]
        public void Free_camera_moves_with_the_keys_and_locks_the_cursor_until_escape()
        {
            UnityHost.RealTime = false;
            UnityHost.Boot();
            PlayerMovement camera = null;
            UnityHost.Load(() => camera = new GameObject("Camera").AddComponent<FreeCameraController>());
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            UnityHost.SetKey(KeyCode.W, true);
            UnityHost.RunFor(1);
            UnityHost.SetKey(KeyCode.W, false);
            Assert.InRange(camera.transform.position.z, 9.5f, 10.5f);
            UnityHost.SetAxis("Mouse X", 5f);
            UnityHost.Frame();
            UnityHost.SetAxis("Mouse X", 0f);
            Assert.Equal(10f, camera.transform.eulerAngles.y, 3);

            UnityHost.SetKey(KeyCode.Escape, true);
            UnityHost.Frame();
            Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
            UnityHost.SetMouseButton(0, true);
            UnityHost.Frame();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            UnityHost.RealTime = true;
        }
    }
}
