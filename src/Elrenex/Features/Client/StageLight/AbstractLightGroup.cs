/*
 * Drives a group of volumetric light beams and particle systems through four effect slots: motion,
 * color, intensity and VFX. Each slot holds an ILightEffect that EffectFactory builds from a name
 * string mapped from an enum. A Switch method creates the effect, binds it to this group and hands
 * it the matching settings asset, and LateUpdate calls UpdateEffect on the active slots every
 * frame. Initialize must run first: it blanks the beams, fills the settings fields and starts the
 * motion effect. After that, effects change through TriggerRandomEffects, a self-repeating
 * simulation in LateUpdate, or a timeline coroutine; the last two share the elapsed-time counter
 * and Duration.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using UnityEngine;

using VLB;

namespace Elrenex.Features.Client.StageLight
{
	/// <summary>
	/// Subclasses supply the list of motion effects they offer, a default settings asset, and the
	/// settings for the current motion and VFX effects. Color and intensity settings are resolved
	/// here from the serialized fields.
	/// </summary>
	[Serializable]
	public abstract class AbstractLightGroup : MonoBehaviour, ILightGroup
	{
		public CategoriesGroupLight CategoriesGroupLight;
		protected float _intensity;
		[Header("GROUP LIGHT NAME ")]

		public string GroupName;

		/// <summary>
		/// GetMirrorAxis returns this value as it is; nothing in this class reads it.
		/// </summary>
		public MirrorAxis MirrorAxis;

		/// <summary>
		/// SetShapeBeamLight searches this list for the first entry whose shapeBeamType matches. If
		/// no entry matches, the hard-coded presets in ApplyFallback are used. Initialize replaces
		/// the list when it is given a non-null one.
		/// </summary>
		public List<FieldPropertiesLightBeamConfig> fieldPropertiesLightBeamConfigs;

		/// <summary>
		/// While true, LateUpdate skips the silence check, TriggerRandomEffects is ignored, and the
		/// current effects are re-created and re-triggered every Duration seconds.
		/// </summary>
		public bool StartSimulation = false;

		public ShapeBeamType CurentShapeBeamType;

		/// <summary>
		/// Period in seconds, shared by the simulation in LateUpdate and by RunTimeline.
		/// TriggerRandomEffects and PlayEffectTimeLineSettings overwrite it. A value of zero or
		/// less stops the simulation from ever re-triggering.
		/// </summary>
		public float Duration = 0f;

		[Header("CURRENT EFFECT")]
		[Header("Motion")]
		[SerializeField] public MotionEffectType CurrentMotionEffect = MotionEffectType.None;
		[Header("Color")]
		[SerializeField] public ColorEffectType CurrentColorEffect = ColorEffectType.None;
		[Header("Intensity")]
		[SerializeField] public IntensityEffectType CurrentIntensityEffect = IntensityEffectType.None;
		[Header("Vfx")]
		[SerializeField] public VfxEffectType CurrentVFXEffect = VfxEffectType.None;

		[Header("Motion Effect Settings")]

		[SerializeField] protected WaveEffectSettings waveSettings;
		[SerializeField] protected RotateEffectSettings rotateSettings;
		[SerializeField] protected CircleRotateEffectSettings circleRotateSettings;
		[SerializeField] protected PingPongEffectSettings pingPongEffectSettings;
		[SerializeField] protected ConeEffectSettings coneSettings;
		[SerializeField] protected FanEffectSettings fanSettings;

		[Header("Color Effect Settings")]

		[SerializeField] protected EffectSettings StaticColorEffectSettings;
		[SerializeField] protected EffectSettings PingPongColorEffectSettings;
		[SerializeField] protected EffectSettings RandomPerBeamColorEffectSettings;

		[Header("Intensity Effect Settings")]

		[SerializeField] protected EffectSettings SpectrumBasedIntensityEffectSettings;
		[SerializeField] protected EffectSettings PingPongIntensityEffectSettings;
		[SerializeField] protected EffectSettings AlternatingBeamsIntensityEffectSettings;
		[SerializeField] protected EffectSettings WaveIntensityEffectSettings;

		[Header("VFX Effect Settings")]

		[SerializeField] protected VFXSimultaneousEffectSettings vfxSimultaneousEffectSettings;
		[SerializeField] protected VFXWaveEffectSettings vfxWaveEffectSettings;

		// SERVICES
		protected ILightEffect _currentMotionEffect;
		protected ILightEffect _currentColorEffect;
		protected ILightEffect _currentIntensityEffect;
		protected ILightEffect _currentVFXEffect;
		protected EffectFactory _effectFactory;

		/// <summary>
		/// Live list that every beam operation iterates. Null entries, such as destroyed beams, are
		/// skipped everywhere. GetBeams hands out this same list object.
		/// </summary>
		private List<VolumetricLightBeamSD> _lightBeamSDs = new List<VolumetricLightBeamSD>();
		private List<ParticleSystem> Vfxs = new List<ParticleSystem>();

		protected bool _isInitialized = false;

		/// <summary>
		/// Collects every settings asset resolved by LoadSetting, including null results.
		/// ApplyTimelineOverride replaces it with the timeline's own list.
		/// </summary>
		public List<EffectSettings> DefaultSettings = new List<EffectSettings>();

		protected Color _color = Color.white;

		public TimelineSetting TimelineSetting;
		/// <summary>
		/// Index of the next timeline entry to play. It wraps to 0 after the last entry.
		/// </summary>
		private int _timelineIndex = 0;

		/// <summary>
		/// Seconds accumulated since the last re-trigger. LateUpdate's simulation and RunTimeline
		/// both add to it and reset it to 0.
		/// </summary>
		private float _duration;

		private Coroutine _timelineCoroutine;
		/// <summary>
		/// Loop condition for RunTimeline. Clearing it ends the coroutine on its next frame.
		/// </summary>
		private bool _isTimelineRunning = false;
		public abstract List<MotionEffectType> GetAvailableMotionEffects();
		public abstract EffectSettings CreateDefaultSettings();
		public abstract EffectSettings GetCurrentMotionSettings();
		public abstract EffectSettings GetCurrentVFXSettings();

		/// <summary>
		/// LateUpdate writes this every frame, and UpdateIntensityLights sets it, so effects
		/// reading it see the level from the latest update.
		/// </summary>
		public float Intensity
		{
			get => _intensity;
			set => _intensity = value;
		}

		/// <summary>
		/// Returns white when the index is out of range or the beam has been destroyed, so callers
		/// never need to check bounds.
		/// </summary>
		public Color GetColorOfBeam(int index)
		{
			if (index >= 0 && index < _lightBeamSDs.Count && _lightBeamSDs[index] != null)
			{
				return _lightBeamSDs[index].color;
			}
			return Color.white;
		}
		public string GetGoupName()
		{
			return GroupName;
		}

		public MirrorAxis GetMirrorAxis()
		{
			return MirrorAxis;
		}
		public bool IsInitialized => _isInitialized;

		/// <summary>
		/// Runs after all Update calls, once per frame. It updates the VFX slot, then motion, color
		/// and intensity, then refreshes the intensity level and advances the simulation timer.
		/// </summary>
		void LateUpdate()
		{
			if (!_isInitialized)
			{
				return;
			}

			// When a beat controller with a detector exists and reports zero beam intensity, and
			// no simulation is running, all effect types are set to None. That silences every slot
			// until something switches them again. Without a controller or detector, this check is
			// skipped entirely.
			var beatController = LightGroupFactory.Instance.AdvancedBeatController;

			if (beatController?.BeatDetector is { } && beatController.BeatDetector.IntensityLightBeam == 0f && !StartSimulation)
			{
				CurrentIntensityEffect = IntensityEffectType.None;
				CurrentVFXEffect = VfxEffectType.None;
				CurrentColorEffect = ColorEffectType.None;
				CurrentMotionEffect = MotionEffectType.None;
				CurentShapeBeamType = ShapeBeamType.None;
				return;
			}


			// B1: Update Vfx Effect first
			if (CurrentVFXEffect != VfxEffectType.None)
			{
				// VFX is updated before the intensity gate below, so particles keep animating even
				// when no intensity effect is active.
				_currentVFXEffect?.UpdateEffect();
			}

			// With no intensity effect, motion and color are frozen too: the return comes before
			// their updates.
			if (CurrentIntensityEffect == IntensityEffectType.None)
			{
				return;
			}
			// B2: Update Motion Effectset
			if (CurrentMotionEffect != MotionEffectType.None && CurrentIntensityEffect != IntensityEffectType.None)
			{
				_currentMotionEffect?.UpdateEffect();
			}

			// B3: Update Color Effectset
			if (CurrentColorEffect != ColorEffectType.None && CurrentIntensityEffect != IntensityEffectType.None)
			{
				_currentColorEffect?.UpdateEffect();
			}

			if (CurrentIntensityEffect != IntensityEffectType.None)
			{
				// B4: Update Intensity Effect 
				_currentIntensityEffect?.UpdateEffect();
			}

			// SpectrumBased follows the detector's live level, and every other intensity effect
			// runs at a constant 1. These assignments come after the UpdateEffect calls, so
			// effects read last frame's value in the same frame.
			if (CurrentIntensityEffect == IntensityEffectType.SpectrumBased)
			{
				var listeningServiceController = LightGroupFactory.Instance.AdvancedBeatController;

				var beatDetector = listeningServiceController?.BeatDetector;

				if (beatDetector == null)
				{
					return;
				}

				_intensity = beatDetector.IntensityLightBeam;
			}
			else
			{
				_intensity = 1;
			}

			if (StartSimulation)
			{
				if (Duration <= 0)
				{
					return;
				}

				// Example: with Duration 2 at 60 frames per second, this reaches 2 after about 120
				// frames. The four effects are then rebuilt from their current types and
				// re-triggered, and the counter restarts from 0.
				_duration += Time.deltaTime;

				if (_duration >= Duration)
				{
					// The Switch calls create fresh effect instances before the transitions start.
					// Only the motion effect receives the shape and the simulation flag; the
					// others get None and false.
					SwitchMotionEffect(CurrentMotionEffect);
					SwitchColorEffect(CurrentColorEffect);
					SwitchIntensityEffect(CurrentIntensityEffect);
					SwitchVFXEffect(CurrentVFXEffect);

					_currentMotionEffect?.TriggerTransition(Duration, CurentShapeBeamType, StartSimulation);
					_currentColorEffect?.TriggerTransition(Duration, ShapeBeamType.None, false);
					_currentIntensityEffect?.TriggerTransition(Duration, ShapeBeamType.None, false);
					_currentVFXEffect?.TriggerTransition(Duration, ShapeBeamType.None, false);

					_duration = 0f;
				}
			}
		}


		/// <summary>
		/// Ignored before Initialize or while simulating. The intensity type and shape are stored
		/// first, so they change even if the method returns early at the settings check below.
		/// </summary>
		public void TriggerRandomEffects(float duration,
			MotionEffectType motionEffect = MotionEffectType.None,
			ColorEffectType colorEffect = ColorEffectType.None,
			IntensityEffectType intensityEffect = IntensityEffectType.None,
			VfxEffectType vfxEffectType = VfxEffectType.None,
			ShapeBeamType shapeBeamType = ShapeBeamType.None
		)
		{
			if (!_isInitialized || StartSimulation)
			{
				return;
			}

			CurrentIntensityEffect = intensityEffect;
			CurentShapeBeamType = shapeBeamType;

			if (intensityEffect != IntensityEffectType.None)
			{
				// This resolves to the single-parameter overload, which sets the shape instantly
				// with no lerp. The shape is applied only when an intensity effect is requested.
				SetShapeBeamLight(CurentShapeBeamType);
			}

			// When any of these four assets is missing, no effect is switched or triggered. Only
			// the intensity type and shape set above take effect.
			if (StaticColorEffectSettings == null || PingPongColorEffectSettings == null ||
			RandomPerBeamColorEffectSettings == null || SpectrumBasedIntensityEffectSettings == null)
			{
				return;
			}


			// Switch all effects
			SwitchMotionEffect(motionEffect);
			SwitchColorEffect(colorEffect);
			SwitchIntensityEffect(intensityEffect);
			SwitchVFXEffect(vfxEffectType);

			// Every slot receives the same duration and shape. Duration is stored afterwards, so a
			// later simulation reuses this period.
			_currentMotionEffect?.TriggerTransition(duration, CurentShapeBeamType, false);
			_currentColorEffect?.TriggerTransition(duration, CurentShapeBeamType, false);
			_currentIntensityEffect?.TriggerTransition(duration, CurentShapeBeamType, false);
			_currentVFXEffect?.TriggerTransition(duration, CurentShapeBeamType, false);

			Duration = duration;

		}

		/// <summary>
		/// Plays one timeline entry and moves the index forward. The caller must ensure
		/// TimelineSetting and its entry list are non-null and the index is in range; RunTimeline
		/// checks the first two before calling.
		/// </summary>
		public void TriggerTimeLineEffect(float duration)
		{
			var data = TimelineSetting.effectTriggerDatas[_timelineIndex];
			// The index advances before the null check, so a null entry is skipped and costs one
			// step.
			_timelineIndex++;
			if (data == null)
			{
				return;
			}

			if (data != null)
			{
				// Each slot changes only when its mode field holds a value of the matching type. A
				// slot left null keeps its current effect. The entry's own settings asset
				// overrides the one SwitchMotionEffect applied.
				if (data.modeMotion is ModeMotion ef)
				{
					SwitchMotionEffect(ef.motionEffect);
					_currentMotionEffect?.SetParameters(ef.settingsAsset);
					_currentMotionEffect?.TriggerTransition(duration, ShapeBeamType.None, false);
				}
			}

			if (data != null)
			{
				if (data.modeColor is ModeColor ef)
				{
					SwitchColorEffect(ef.colorEffect);
					_currentColorEffect?.SetParameters(ef.settingsAsset);
					_currentColorEffect?.TriggerTransition(duration, ShapeBeamType.None, false);
				}
			}

			if (data != null)
			{
				if (data.modeIntensity is ModeIntensity ef)
				{
					SwitchIntensityEffect(ef.intensityEffect);
					_currentIntensityEffect?.SetParameters(ef.settingsAsset);
					_currentIntensityEffect?.TriggerTransition(duration, ShapeBeamType.None, false);
				}
			}

			if (data != null)
			{
				if (data.vfx is ModeVfx ef)
				{
					SwitchVFXEffect(ef.vfxEffect);

					_currentVFXEffect?.SetParameters(ef.settingsAsset);
					_currentVFXEffect?.TriggerTransition(duration, ShapeBeamType.None, false);
				}
			}

			// Wraps the index to 0 after the last entry. Example: with 3 entries the order is 0,
			// 1, 2, 0.
			if (_timelineIndex >= TimelineSetting.effectTriggerDatas.Count)
			{
				_timelineIndex = 0;
			}
		}

		/// <summary>
		/// Drops the effect instances while the Current* enums stay as they are. The
		/// null-conditional calls in LateUpdate then do nothing until a Switch method runs again.
		/// </summary>
		protected virtual void OnDisable()
		{
			_currentMotionEffect = null;
			_currentColorEffect = null;
			_currentIntensityEffect = null;
			_currentVFXEffect = null;
		}

		[ContextMenu("Enable Simulator")]
		public void EnableSimulator()
		{
			// Toggles, so calling it twice restores the previous state.
			StartSimulation = !StartSimulation;
		}

		[ContextMenu("Play Effect TimeLine Settings")]
		public void PlayEffectTimeLineSettings(float duration)
		{
			// Turning off the simulation keeps LateUpdate from re-triggering effects while the
			// timeline owns _duration. Duration is stored before it is validated.
			_isTimelineRunning = true;
			StartSimulation = false;
			Duration = duration;

			if (Duration <= 0)
			{
				Debug.LogWarning("Duration must be > 0");
				return;
			}

			// Stops any earlier run, so only one timeline coroutine advances _duration at a time.
			if (_timelineCoroutine != null)
			{
				StopCoroutine(_timelineCoroutine);
			}

			_timelineCoroutine = StartCoroutine(RunTimeline());
		}

		public void StopEffectTimeLineSettings()
		{
			_isTimelineRunning = false;
			if (_timelineCoroutine != null)
			{
				StopCoroutine(_timelineCoroutine);
			}
			// Stopping the timeline switches the simulation on, which hands re-triggering back to
			// LateUpdate.
			StartSimulation = true;
		}

		/// <summary>
		/// Steps through the timeline, yielding once per frame and counting elapsed time. The
		/// coroutine ends at once if the timeline has no entries when the first step comes due.
		/// </summary>
		private IEnumerator RunTimeline()
		{
			_duration = 0f;

			while (_isTimelineRunning)
			{
				_duration += Time.deltaTime;

				if (_duration >= Duration)
				{
					if (TimelineSetting == null || TimelineSetting.effectTriggerDatas == null || TimelineSetting.effectTriggerDatas.Count == 0)
					{
						yield break;
					}

					// Passes the elapsed time, which may slightly exceed Duration. Example: with
					// Duration 1 and 0.4-second frames, the counter reads 0.4, 0.8, then 1.2, and
					// 1.2 is passed.
					TriggerTimeLineEffect(_duration);

					_duration = 0f;

					if (_timelineIndex >= TimelineSetting.effectTriggerDatas.Count)
					{
						_timelineIndex = 0;
					}
				}

				yield return null;
			}
		}


		/// <summary>
		/// The same pattern is used by all four Switch methods. The factory is looked up lazily,
		/// the enum is stored, and a new effect is created by name and bound to this group with
		/// ApplyEffect. Parameters are then set from the current settings. If there are no
		/// settings, the beams are dimmed to 0 instead. The previous instance is replaced.
		/// </summary>
		public virtual void SwitchMotionEffect(MotionEffectType motionEffect)
		{
			if (_effectFactory == null)
			{
				_effectFactory = EffectFactory.Instance;
			}

			CurrentMotionEffect = motionEffect;
			string effectName = GetMotionEffectName(motionEffect);
			_currentMotionEffect = _effectFactory.CreateEffect(effectName);

			if (_currentMotionEffect != null)
			{
				_currentMotionEffect.ApplyEffect(this);

				var current = GetCurrentMotionSettings();
				if (current != null)
				{
					_currentMotionEffect.SetParameters(current);
				}
				else
				{
					// Missing settings blank every beam, so an unconfigured effect shows nothing.
					UpdateIntensityLights(0);
				}
			}
			else
			{
				_currentMotionEffect = null;
			}
		}

		public void SwitchColorEffect(ColorEffectType colorEffect)
		{
			if (_effectFactory == null)
			{
				_effectFactory = EffectFactory.Instance;
			}

			CurrentColorEffect = colorEffect;
			string effectName = GetColorEffectName(colorEffect);
			_currentColorEffect = _effectFactory.CreateEffect(effectName);

			if (_currentColorEffect != null)
			{
				_currentColorEffect.ApplyEffect(this);
				var current = GetCurrentColorSettings();
				if (current != null)
				{
					_currentColorEffect.SetParameters(current);
				}
				else
				{
					UpdateIntensityLights(0);
				}
			}
		}

		public void SwitchIntensityEffect(IntensityEffectType intensityEffect)
		{
			if (_effectFactory == null)
			{
				_effectFactory = EffectFactory.Instance;
			}

			CurrentIntensityEffect = intensityEffect;
			string effectName = GetIntensityEffectName(intensityEffect);
			_currentIntensityEffect = _effectFactory.CreateEffect(effectName);

			if (_currentIntensityEffect != null)
			{
				_currentIntensityEffect.ApplyEffect(this);
				var current = GetCurrentIntensitySettings();
				if (current != null)
				{
					_currentIntensityEffect.SetParameters(current);
				}
				else
				{
					UpdateIntensityLights(0);
				}
			}
		}

		public void SwitchVFXEffect(VfxEffectType vfxEffectType)
		{
			if (_effectFactory == null)
			{
				_effectFactory = EffectFactory.Instance;
			}

			CurrentVFXEffect = vfxEffectType;
			string effectName = GetVFXEffectName(vfxEffectType);
			_currentVFXEffect = _effectFactory.CreateEffect(effectName);

			if (_currentVFXEffect != null)
			{
				_currentVFXEffect.ApplyEffect(this);
				var current = GetCurrentVFXSettings();
				if (current != null)
				{
					_currentVFXEffect.SetParameters(current);
				}
				else
				{
					// For VFX, missing settings stop all particle systems rather than dimming the
					// beams.
					SetStatusVfxs(false);
				}
			}
		}

		// Helper methods to get effect names from enums
		protected string GetMotionEffectName(MotionEffectType motionEffect)
		{
			return motionEffect switch
			{
				MotionEffectType.Wave => "Wave",
				MotionEffectType.PingPong => "PingPong",
				MotionEffectType.Rotate => "Rotate",
				MotionEffectType.Circle_Rotate => "CircleRotate",
				MotionEffectType.LaserCone => "Cone",
				MotionEffectType.LaserFan => "Fan",
				MotionEffectType.ScannerSweep => "ScannerSweep",
				MotionEffectType.ScannerPulse => "ScannerPulse",
				MotionEffectType.ScannerRotate => "ScannerRotate",
				_ => "Wave"
			};
		}

		protected string GetColorEffectName(ColorEffectType colorEffect)
		{
			return colorEffect switch
			{
				ColorEffectType.StaticColor => "StaticColor",
				ColorEffectType.RandomPerBeam => "RandomPerBeam",
				ColorEffectType.PingPongColor => "PingPongColor",
				_ => "StaticColor"
			};
		}

		protected string GetIntensityEffectName(IntensityEffectType intensityEffect)
		{
			return intensityEffect switch
			{
				IntensityEffectType.SpectrumBased => "SpectrumBased",
				IntensityEffectType.PingPongIntensity => "PingPongIntensity",
				IntensityEffectType.AlternatingBeams => "AlternatingBeams",
				IntensityEffectType.WaveIntensity => "WaveIntensity",
				_ => "SpectrumBased"
			};
		}

		protected string GetVFXEffectName(VfxEffectType vfxEffectType)
		{
			return vfxEffectType switch
			{
				VfxEffectType.VFX_Simultaneous => "VFX_Simultaneous",
				VfxEffectType.VFX_Wave => "VFX_Wave",
				_ => "VFX_Simultaneous"
			};
		}

		/// <summary>
		/// Returns null for None or unlisted types, which makes SwitchColorEffect dim the beams.
		/// </summary>
		public EffectSettings GetCurrentColorSettings()
		{
			return CurrentColorEffect switch
			{
				ColorEffectType.StaticColor => StaticColorEffectSettings,
				ColorEffectType.RandomPerBeam => RandomPerBeamColorEffectSettings,
				ColorEffectType.PingPongColor => PingPongColorEffectSettings,
				_ => null
			};
		}

		/// <summary>
		/// Returns null for None or unlisted types, which makes SwitchIntensityEffect dim the
		/// beams.
		/// </summary>
		public EffectSettings GetCurrentIntensitySettings()
		{
			return CurrentIntensityEffect switch
			{
				IntensityEffectType.SpectrumBased => SpectrumBasedIntensityEffectSettings,
				IntensityEffectType.PingPongIntensity => PingPongIntensityEffectSettings,
				IntensityEffectType.AlternatingBeams => AlternatingBeamsIntensityEffectSettings,
				IntensityEffectType.WaveIntensity => WaveIntensityEffectSettings,
				_ => null
			};
		}

		/// <summary>
		/// Starts with beams at 0 and VFX stopped. _isInitialized is set early because LoadSetting
		/// clears it on a failure and the loading loop checks it. While loading awaits, LateUpdate
		/// may already run; the empty effect slots keep that harmless.
		/// </summary>
		public async Task Initialize(TimelineSetting timelineSetting = null, List<FieldPropertiesLightBeamConfig> fieldProperties = null)
		{
			UpdateIntensityLights(0);
			SetStatusVfxs(false);

			_isInitialized = true;
			if (fieldProperties != null)
			{
				fieldPropertiesLightBeamConfigs = fieldProperties;
			}
			try
			{
				// Initialize default settings        
				if (timelineSetting == null)
				{
					// A failed load leaves the group uninitialized and returns before any effect
					// is created.
					await LoadAllDefaultSettings();
					if (!_isInitialized) return;
				}
				else
				{
					TimelineSetting = timelineSetting;
					// Timeline defaults replace the serialized settings without any loading.
					ApplyTimelineOverride(timelineSetting);
				}

				_effectFactory = EffectFactory.Instance;

				// Only the motion slot is started here. The other slots stay empty until a trigger
				// or the simulation switches them.
				SwitchMotionEffect(CurrentMotionEffect);

				_isInitialized = true;
			}
			catch (Exception ex)
			{
				// Any exception during setup is logged with the group name and leaves the group
				// uninitialized, so LateUpdate and TriggerRandomEffects stay inert.
				Debug.LogError($"[LightGroup] Initialize failed on {GroupName}: {ex}");

				_isInitialized = false;
			}
			await Task.CompletedTask;
		}

		/// <summary>
		/// Resolves all fifteen settings fields one after another rather than in parallel. Each
		/// lambda writes its result back to its own field. Loading stops at the first failure,
		/// which LoadSetting signals by clearing _isInitialized.
		/// </summary>
		private async Task LoadAllDefaultSettings()
		{
			var tasks = new List<Func<Task>>
			    {
					// CreateRuntime
			        async () => { waveSettings = (WaveEffectSettings)await LoadSetting(waveSettings, "WaveEffectSettings"); },
			        async () => { rotateSettings = (RotateEffectSettings)await LoadSetting(rotateSettings, "RotateEffectSettings"); },
			        async () => { circleRotateSettings = (CircleRotateEffectSettings)await LoadSetting(circleRotateSettings, "CircleRotateEffectSettings"); },
			        async () => { pingPongEffectSettings = (PingPongEffectSettings)await LoadSetting(pingPongEffectSettings, "PingPongEffectSettings"); },
			        async () => { coneSettings = (ConeEffectSettings)await LoadSetting(coneSettings, "ConeEffectSettings"); },
			        async () => { fanSettings = (FanEffectSettings)await LoadSetting(fanSettings, "FanEffectSettings"); },

			        async () => { StaticColorEffectSettings = (StaticColorEffectSettings)await LoadSetting(StaticColorEffectSettings, "StaticColorEffectSettings"); },
			        async () => { PingPongColorEffectSettings = (PingPongColorEffectSettings)await LoadSetting(PingPongColorEffectSettings, "PingPongColorEffectSettings"); },
			        async () => { RandomPerBeamColorEffectSettings = (RandomPerBeamColorEffectSettings)await LoadSetting(RandomPerBeamColorEffectSettings, "RandomPerBeamColorEffectSettings"); },

			        async () => { SpectrumBasedIntensityEffectSettings = (SpectrumBasedIntensityEffectSettings)await LoadSetting(SpectrumBasedIntensityEffectSettings, "SpectrumBasedIntensityEffectSettings"); },
			        async () => { PingPongIntensityEffectSettings = (PingPongIntensityEffectSettings)await LoadSetting(PingPongIntensityEffectSettings, "PingPongIntensityEffectSettings"); },
			        async () => { AlternatingBeamsIntensityEffectSettings = (AlternatingBeamsIntensityEffectSettings)await LoadSetting(AlternatingBeamsIntensityEffectSettings, "AlternatingBeamsIntensityEffectSettings"); },
			        async () => { WaveIntensityEffectSettings = (WaveIntensityEffectSettings)await LoadSetting(WaveIntensityEffectSettings, "WaveIntensityEffectSettings"); },

			        async () => { vfxSimultaneousEffectSettings = (VFXSimultaneousEffectSettings)await LoadSetting(vfxSimultaneousEffectSettings, "VFXSimultaneousEffectSettings"); },
			        async () => { vfxWaveEffectSettings = (VFXWaveEffectSettings)await LoadSetting(vfxWaveEffectSettings, "VFXWaveEffectSettings"); }
			    };

			foreach (var task in tasks)
			{
				await task();
				if (!_isInitialized)
				{
					return;
				}
			}
		}
		/// <summary>
		/// Assigns each asset to the field of its exact type. Assets of unrecognized types are
		/// ignored, and a later asset of the same type overwrites an earlier one.
		/// </summary>
		private void ApplyTimelineOverride(TimelineSetting timelineSetting)
		{
			foreach (var effect in timelineSetting.defaultSettings)
			{
				switch (effect)
				{
					case WaveEffectSettings t: waveSettings = t; break;
					case RotateEffectSettings t: rotateSettings = t; break;
					case CircleRotateEffectSettings t: circleRotateSettings = t; break;
					case PingPongEffectSettings t: pingPongEffectSettings = t; break;
					case ConeEffectSettings t: coneSettings = t; break;
					case FanEffectSettings t: fanSettings = t; break;

					case StaticColorEffectSettings t: StaticColorEffectSettings = t; break;
					case PingPongColorEffectSettings t: PingPongColorEffectSettings = t; break;
					case RandomPerBeamColorEffectSettings t: RandomPerBeamColorEffectSettings = t; break;

					case SpectrumBasedIntensityEffectSettings t: SpectrumBasedIntensityEffectSettings = t; break;
					case PingPongIntensityEffectSettings t: PingPongIntensityEffectSettings = t; break;
					case AlternatingBeamsIntensityEffectSettings t: AlternatingBeamsIntensityEffectSettings = t; break;
					case WaveIntensityEffectSettings t: WaveIntensityEffectSettings = t; break;

					case VFXSimultaneousEffectSettings t: vfxSimultaneousEffectSettings = t; break;
					case VFXWaveEffectSettings t: vfxWaveEffectSettings = t; break;
				}
			}

			DefaultSettings = timelineSetting.defaultSettings;
		}

		/// <summary>
		/// A field that is already assigned, for example in the inspector, is reused as it is.
		/// Otherwise the name picks the concrete settings type.
		/// </summary>
		private async Task<EffectSettings> LoadSetting(EffectSettings currentValue, string resourceName)
		{
			if (currentValue != null)
			{
				DefaultSettings.Add(currentValue);
				return currentValue;
			}

			Type type = resourceName switch
			{
				"WaveEffectSettings" => typeof(WaveEffectSettings),
				"RotateEffectSettings" => typeof(RotateEffectSettings),
				"CircleRotateEffectSettings" => typeof(CircleRotateEffectSettings),
				"PingPongEffectSettings" => typeof(PingPongEffectSettings),
				"ConeEffectSettings" => typeof(ConeEffectSettings),
				"FanEffectSettings" => typeof(FanEffectSettings),
				"StaticColorEffectSettings" => typeof(StaticColorEffectSettings),
				"PingPongColorEffectSettings" => typeof(PingPongColorEffectSettings),
				"RandomPerBeamColorEffectSettings" => typeof(RandomPerBeamColorEffectSettings),
				"SpectrumBasedIntensityEffectSettings" => typeof(SpectrumBasedIntensityEffectSettings),
				"PingPongIntensityEffectSettings" => typeof(PingPongIntensityEffectSettings),
				"AlternatingBeamsIntensityEffectSettings" => typeof(AlternatingBeamsIntensityEffectSettings),
				"WaveIntensityEffectSettings" => typeof(WaveIntensityEffectSettings),
				"VFXSimultaneousEffectSettings" => typeof(VFXSimultaneousEffectSettings),
				"VFXWaveEffectSettings" => typeof(VFXWaveEffectSettings),
				_ => null
			};

			if (type == null || type.IsAbstract)
			{
				Debug.LogError($"[{GroupName}] Unknown or abstract type for {resourceName}");
				_isInitialized = false;
				return null;
			}

			// The type is known only at run time, so the generic LightGroupFactory.CreateRuntime
			// method is closed over it by reflection and invoked with the resource name and group
			// name.
			var method = typeof(LightGroupFactory)
				.GetMethod("CreateRuntime", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
				.MakeGenericMethod(type);

			var task = (Task)method.Invoke(null, new object[] { resourceName, GroupName });
			await task;

			// The returned Task<T> cannot be named statically, so its Result property is read by
			// reflection once the task has completed.
			var result = task.GetType().GetProperty("Result").GetValue(task) as EffectSettings;

			// A null result is still recorded in DefaultSettings before the failure is flagged.
			DefaultSettings.Add(result);

			if (result == null)
			{
				Debug.LogError($"[{GroupName}] Failed to load {resourceName}");
				_isInitialized = false;
			}

			return result;
		}
		// Methods for IntensityLightEffect
		public virtual void UpdateIntensityLights(float intensity = 0)
		{
			// The level is stored even when there are no beams or camera, so the Intensity
			// property reflects it either way.
			_intensity = intensity;

			// Kiểm tra list null trước
			if (_lightBeamSDs == null || _lightBeamSDs.Count == 0)
			{
				return;
			}

			Camera camera = Camera.main;
			// Kiểm tra camera null trước khi cast
			if (camera == null)
			{
				return;
			}

			int lightBeamCount = _lightBeamSDs.Count;
			for (int i = 0; i < lightBeamCount; i++)
			{
				var lightBeamSD = _lightBeamSDs[i];
				// Kiểm tra lightBeamSD null
				if (lightBeamSD == null)
				{
					continue;
				}

				// Kiểm tra geometry và cast
				var geometry = lightBeamSD.GetBeamGeometry() as BeamGeometrySD;
				if (geometry == null)
				{
					continue;
				}

				// Only beams with BeamGeometrySD geometry get the new level. The rendering check's
				// return value is ignored here, so visibility does not limit intensity.
				lightBeamSD.intensityGlobal = _intensity;
				lightBeamSD.UpdateAfterManualPropertyChange();
				geometry.OnWillCameraRenderThisBeam(camera);
			}
		}

		public virtual void UpdateColorLights(Color color = default)
		{
			// The color is stored before the early returns. Unlike intensity, it is applied only
			// to beams the main camera reports it will render, so culled beams keep their old
			// color.
			_color = color;

			// Kiểm tra list null trước
			if (_lightBeamSDs == null || _lightBeamSDs.Count == 0)
			{
				return;
			}

			Camera camera = Camera.main;
			// Kiểm tra camera null trước khi cast
			if (camera == null)
			{
				return;
			}

			int lightBeamCount = _lightBeamSDs.Count;
			for (int i = 0; i < lightBeamCount; i++)
			{
				var lightBeamSD = _lightBeamSDs[i];
				// Kiểm tra lightBeamSD null
				if (lightBeamSD == null)
				{
					continue;
				}

				// Kiểm tra geometry và cast
				var geometry = lightBeamSD.GetBeamGeometry() as BeamGeometrySD;
				if (geometry == null)
				{
					continue;
				}

				// Chỉ update nếu camera có thể render beam này
				if (geometry.OnWillCameraRenderThisBeam(camera))
				{
					lightBeamSD.color = _color;
					lightBeamSD.UpdateAfterManualPropertyChange();
				}
			}
		}

		public void SetColorAllBeams(Color color = default)
		{
			UpdateColorLights(color);
		}

		public void SetColorPerBeam(int index, Color color)
		{
			// Out-of-range indexes and destroyed beams are ignored. The beam changes only if the
			// main camera will render it.
			if (index < 0 || index >= _lightBeamSDs.Count)
			{
				return;
			}

			var lightBeamSD = _lightBeamSDs[index];
			if (lightBeamSD == null)
			{
				return;
			}

			var geometry = lightBeamSD.GetBeamGeometry() as BeamGeometrySD;
			if (geometry == null || !geometry.OnWillCameraRenderThisBeam(Camera.main))
			{
				return;
			}

			lightBeamSD.color = color;
			lightBeamSD.UpdateAfterManualPropertyChange();
		}

		/// <summary>
		/// A call that passes only the shape binds to the instant overload below, so this lerping
		/// version runs only when a duration is given. Each beam gets its own interpolation
		/// coroutine toward the matching config, or the fallback preset when no config matches.
		/// </summary>
		public void SetShapeBeamLight(ShapeBeamType shapeType, float duration = 0.5f)
		{
			var target = fieldPropertiesLightBeamConfigs.Find(f => f.shapeBeamType == shapeType);
			if (target == null)
			{
				ApplyFallback(shapeType);
				return;
			}

			foreach (var beamSD in _lightBeamSDs)
			{
				if (beamSD == null)
					continue;

				StopCoroutine("LerpBeamShape");
				StartCoroutine(LerpBeamShape(beamSD, target, duration));

			}
		}

		/// <summary>
		/// Captures the starting values and blends toward the target with t = time / duration,
		/// clamped to 0..1. Example: with duration 0.5 and 0.1-second frames, t is 0.2, 0.4 and so
		/// on up to 1. The final assignments snap to the exact target; if duration is 0 or less,
		/// they apply at once.
		/// </summary>
		private IEnumerator LerpBeamShape(VolumetricLightBeamSD beamSD, FieldPropertiesLightBeamConfig target, float duration)
		{
			float time = 0f;

			float startFallOffEnd = beamSD.fallOffEnd;
			float startSpotAngle = beamSD.spotAngle;
			float startFresnelPow = beamSD.fresnelPow;
			Vector3 startScale = beamSD.transform.localScale;

			while (time < duration)
			{
				time += Time.deltaTime;
				float t = Mathf.Clamp01(time / duration);

				beamSD.fallOffEnd = Mathf.Lerp(startFallOffEnd, target.fallOffEnd, t);
				beamSD.spotAngle = Mathf.Lerp(startSpotAngle, target.spotAngle, t);
				beamSD.fresnelPow = Mathf.Lerp(startFresnelPow, target.fresnelPow, t);
				beamSD.transform.localScale = Vector3.Lerp(startScale, target.localScale, t);

				beamSD.UpdateAfterManualPropertyChange();
				yield return null;
			}

			beamSD.fallOffEnd = target.fallOffEnd;
			beamSD.spotAngle = target.spotAngle;
			beamSD.fresnelPow = target.fresnelPow;
			beamSD.transform.localScale = target.localScale;
			beamSD.UpdateAfterManualPropertyChange();
		}
		/// <summary>
		/// Applies the matching config to every beam in one step, with no interpolation. It falls
		/// back to the presets when no config matches.
		/// </summary>
		public void SetShapeBeamLight(ShapeBeamType shapeType)
		{
			var target = fieldPropertiesLightBeamConfigs.Find(f => f.shapeBeamType == shapeType);
			if (target == null)
			{
				ApplyFallback(shapeType);
				return;
			}

			foreach (var beamSD in _lightBeamSDs)
			{
				if (beamSD == null)
				{
					continue;
				}

				beamSD.fallOffEnd = target.fallOffEnd;
				beamSD.spotAngle = target.spotAngle;
				beamSD.fresnelPow = target.fresnelPow;
				beamSD.gameObject.transform.localScale = target.localScale;
				beamSD.UpdateAfterManualPropertyChange();
			}
		}

		/// <summary>
		/// Hard-coded presets used when no config matches. None and Normal set the same values,
		/// LaserRay narrows the spot angle to 0.1, and LaserScanner squeezes local X scale to 0.1.
		/// Any other shape value changes nothing.
		/// </summary>
		public void ApplyFallback(ShapeBeamType shapeType)
		{
			switch (shapeType)
			{
				case ShapeBeamType.None:
					foreach (var beamSD in _lightBeamSDs)
					{
						if (beamSD == null)
						{
							continue;
						}

						beamSD.fallOffEnd = 40f;
						beamSD.spotAngle = 30f;
						beamSD.fresnelPow = 9.999f;
						beamSD.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
						beamSD.UpdateAfterManualPropertyChange();
					}
					break;

				case ShapeBeamType.Normal:
					foreach (var beamSD in _lightBeamSDs)
					{

						if (beamSD == null)
						{
							continue;
						}

						beamSD.fallOffEnd = 40f;
						beamSD.spotAngle = 30f;
						beamSD.fresnelPow = 9.999f;
						beamSD.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
						beamSD.UpdateAfterManualPropertyChange();
					}
					break;

				case ShapeBeamType.LaserRay:
					foreach (var beamSD in _lightBeamSDs)
					{
						if (beamSD == null)
						{
							continue;
						}

						beamSD.fallOffEnd = 40f;
						beamSD.spotAngle = 0.1f;
						beamSD.fresnelPow = 0.0001f;
						beamSD.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
						beamSD.UpdateAfterManualPropertyChange();
					}
					break;

				case ShapeBeamType.LaserScanner:
					foreach (var beamSD in _lightBeamSDs)
					{

						if (beamSD == null)
						{
							continue;
						}

						beamSD.fallOffEnd = 40f;
						beamSD.spotAngle = 35f;
						beamSD.fresnelPow = 0.1f;
						beamSD.gameObject.transform.localScale = new Vector3(0.1f, 1f, 1f);
						beamSD.UpdateAfterManualPropertyChange();
					}
					break;
			}
		}

		public void SetStatusVfxs(bool status)
		{
			foreach (var vfx in Vfxs)
			{
				if (vfx == null)
				{
					continue;
				}

				// Simulate(0, true, true, false) resets each system and its children to time zero
				// before Play, so every start begins fresh.
				if (status)
				{
					vfx.Simulate(0f, true, true, false);
					vfx.Play();
				}
				else if (vfx.isPlaying)
				{
					vfx.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
				}
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so changes made by callers affect every beam
		/// operation here.
		/// </summary>
		public List<VolumetricLightBeamSD> GetBeams()
		{
			return _lightBeamSDs;
		}

		/// <summary>
		/// Returns the live list that SetStatusVfxs iterates.
		/// </summary>
		public List<ParticleSystem> GetVFXs()
		{
			return Vfxs;
		}
	}
}
