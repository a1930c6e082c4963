/*
 * Randomises effect parameters in place across the list of timeline settings given to the
 * constructor. RandomizeTimelineSettings walks each entry's default settings and matches each one
 * against the four requested effect kinds. A matching setting goes to the routine for that kind,
 * which tests the setting's runtime subtype and its random flags before overwriting angles, colors
 * or a direction with UnityEngine.Random draws. The values are written into the setting objects
 * themselves, so any other holder of the same list sees them. No other state is kept, and each
 * call draws new values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class ConfigSettingManager
    {
        /// <summary>
        /// The constructor always replaces this initial empty list, so the caller's list is the one
        /// iterated.
        /// </summary>
        List<TimelineSetting> _timelineSettings = new();
        
        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy, so entries added to it later
        /// are included in the next randomisation.
        /// </summary>
        public ConfigSettingManager(List<TimelineSetting> timelineSettings)
        {
            _timelineSettings = timelineSettings;
        }
        
        /// <summary>
        /// Each setting gets at most one kind of randomisation, checked in motion, color,
        /// intensity, VFX order. Passing None for a kind skips it.
        /// </summary>
        public void RandomizeTimelineSettings(MotionEffectType motionEffect, ColorEffectType colorEffect,
            IntensityEffectType intensityEffect, VfxEffectType vfxEffect)
        {
            foreach (var timelineEntry in _timelineSettings)
            {
                // Entries with no default settings are skipped instead of throwing.
                if (timelineEntry.defaultSettings == null)
                    continue;

                // The randomisers only change fields on each setting and never add to or remove
                // from the lists, which keeps both foreach loops valid.
                foreach (var setting in timelineEntry.defaultSettings)
                {
                    // Requesting None for a kind excludes that branch even for settings whose own
                    // type is None. For example, with motion None and a requested color type, a
                    // setting whose motion type is None skips this branch and can still match the
                    // color branch.
                    if (setting.MotionEffectType == motionEffect && motionEffect != MotionEffectType.None)
                    {
                        RandomizeMotionSettings(setting);
                        continue;
                    }
                    else if (setting.ColorEffectType == colorEffect && colorEffect != ColorEffectType.None)
                    {
                        RandomizeColorSettings(setting);
                        continue;
                    }
                    else if (setting.IntensityEffectType == intensityEffect && intensityEffect != IntensityEffectType.None)
                    {
                        RandomizeIntensitySettings(setting);
                        continue;
                    }
                    else if (setting.VfxEffectType == vfxEffect && vfxEffect != VfxEffectType.None)
                    {
                        RandomizeVFXSettings(setting);
                        continue;
                    }
                }
            }
        
        }
        
        /// <summary>
        /// The branch is chosen by the setting's runtime type. Each branch changes values only when
        /// its random flag is set, so a setting of a listed type with its flags off keeps its
        /// values.
        /// </summary>
        void RandomizeMotionSettings(EffectSettings settings)
        {
          

            // The flag is part of this condition, so a rotate setting with the flag off fails this
            // test and goes on to the later type tests.
            if (settings is RotateEffectSettings rotateSettings && rotateSettings.randomAngleMode)
            {
                rotateSettings.angleOrigin = new Vector3(
                    UnityEngine.Random.Range(rotateSettings.minAngleX, rotateSettings.maxAngleX),
                    UnityEngine.Random.Range(rotateSettings.minAngleY, rotateSettings.maxAngleY),
                    UnityEngine.Random.Range(rotateSettings.minAngleZ, rotateSettings.maxAngleZ)
                );
                
                // The target mirrors the origin through zero, so the motion sweeps symmetrically,
                // e.g. (10, -20, 5) to (-10, 20, -5).
                rotateSettings.angleTarget = -rotateSettings.angleOrigin;
            }
            else if (settings is ConeEffectSettings coneSettings)
            {
                // The two flags in this branch are independent, so the direction angles and the
                // cone angle can be randomised together or separately.
                if (coneSettings.randomAngleMode)
                {
                    coneSettings.angleOrigin = new Vector3(
                        UnityEngine.Random.Range(coneSettings.minAngleX, coneSettings.maxAngleX),
                        UnityEngine.Random.Range(coneSettings.minAngleY, coneSettings.maxAngleY),
                        UnityEngine.Random.Range(coneSettings.minAngleZ, coneSettings.maxAngleZ)
                    );
                    
                    coneSettings.angleTarget = -coneSettings.angleOrigin;
                }

                if (coneSettings.randomConeAngleMode)
                {
                    // Origin and target are drawn independently, so they can be equal or in either
                    // order.
                    coneSettings.coneAngleOrigin = UnityEngine.Random.Range(coneSettings.minConeAngle, coneSettings.maxConeAngle);
                    coneSettings.coneAngleTarget = UnityEngine.Random.Range(coneSettings.minConeAngle, coneSettings.maxConeAngle);
                }
            }
            else if (settings is FanEffectSettings fanSettings)
            {
                if (fanSettings.randomAngleMode)
                {
                    fanSettings.angleOrigin = new Vector3(
                        UnityEngine.Random.Range(fanSettings.minAngleX, fanSettings.maxAngleX),
                        UnityEngine.Random.Range(fanSettings.minAngleY, fanSettings.maxAngleY),
                        UnityEngine.Random.Range(fanSettings.minAngleZ, fanSettings.maxAngleZ)
                    );
                    
                    fanSettings.angleTarget = -fanSettings.angleOrigin;
                }

                // The spread origin and target are drawn independently in the same way as the cone
                // angles, so the spread can grow, shrink or stay about the same.
                if (fanSettings.randomSpreadAngleMode)
                {
                    fanSettings.spreadAngleOrigin = UnityEngine.Random.Range(fanSettings.minSpreadAngle, fanSettings.maxSpreadAngle);
                    fanSettings.targetSpreadAngle = UnityEngine.Random.Range(fanSettings.minSpreadAngle, fanSettings.maxSpreadAngle);
                }
            }
            else if (settings is WaveEffectSettings waveSettings)
            {
                if (waveSettings.randomAngleMode)
                {
                    // angleMin and angleMax are separate draws, so angleMin can be larger than
                    // angleMax on any axis.
                    waveSettings.angleMin = new Vector3(
                        UnityEngine.Random.Range(waveSettings.minAngleX, waveSettings.maxAngleX),
                        UnityEngine.Random.Range(waveSettings.minAngleY, waveSettings.maxAngleY),
                        UnityEngine.Random.Range(waveSettings.minAngleZ, waveSettings.maxAngleZ)
                    );
                    

                    waveSettings.angleMax = new Vector3(
                        UnityEngine.Random.Range(waveSettings.minAngleX, waveSettings.maxAngleX),
                        UnityEngine.Random.Range(waveSettings.minAngleY, waveSettings.maxAngleY),
                        UnityEngine.Random.Range(waveSettings.minAngleZ, waveSettings.maxAngleZ)
                    );
                }

                // The propagation mode is picked whether or not the angles were randomised. The
                // two flags are independent.
                if (waveSettings.usedRandomModeWave)
                {
                    var values = (WaveEffectSettings.WavePropagationMode[])Enum.GetValues(typeof(WaveEffectSettings.WavePropagationMode));
                    // The int overload of Random.Range excludes its upper bound, so every enum
                    // value can be picked.
                    waveSettings.propagationMode = values[UnityEngine.Random.Range(0, values.Length)];
                }
            }
            else if (settings is PingPongEffectSettings pingPongSettings && pingPongSettings.randomAngleMode)
            {
                pingPongSettings.angleMin = new Vector3(
                    UnityEngine.Random.Range(pingPongSettings.minAngleX, pingPongSettings.maxAngleX),
                    UnityEngine.Random.Range(pingPongSettings.minAngleY, pingPongSettings.maxAngleY),
                    UnityEngine.Random.Range(pingPongSettings.minAngleZ, pingPongSettings.maxAngleZ)
                );
                
                // Unlike the wave branch, only angleMin is drawn and angleMax is its negation. For
                // example, (30, 0, -15) gives (-30, 0, 15).
                pingPongSettings.angleMax = -pingPongSettings.angleMin;
            }
            // pan tilt circle
            else if (settings is CircleRotateEffectSettings circleRotateSettings )
            {
                // This effect uses scalar angles rather than vectors. The origin and target are
                // separate draws from the same range.
                if (circleRotateSettings.randomAngle)
                {
                    circleRotateSettings.angleOrigin = UnityEngine.Random.Range(circleRotateSettings.minAngle, circleRotateSettings.maxAngle);
                    circleRotateSettings.angleTarget = UnityEngine.Random.Range(circleRotateSettings.minAngle, circleRotateSettings.maxAngle);
                }
            }
            
        }

        /// <summary>
        /// Only the static and ping-pong color subtypes are handled. Any other color setting routed
        /// here keeps its values.
        /// </summary>
        void RandomizeColorSettings(EffectSettings settings)
        {
            // Static Color
            if (settings is StaticColorEffectSettings staticColorSettings && staticColorSettings.randomColor)
            {
                // ColorHSV with no arguments draws over the full hue, saturation and value ranges,
                // so the result can be dark.
                staticColorSettings.staticColor = UnityEngine.Random.ColorHSV();
            }
            else if (settings is PingPongColorEffectSettings pingPongColorSettings)
            {
                if (pingPongColorSettings.randomColorMode)
                {
                    // The start and end colors are drawn separately, so they can come out close to
                    // each other or far apart.
                    pingPongColorSettings.startColor = UnityEngine.Random.ColorHSV();
                    pingPongColorSettings.endColor = UnityEngine.Random.ColorHSV();
                }
            }
        }
        
        /// <summary>
        /// Unlike the motion and color routines, no opt-in flag is checked here. Every ping-pong
        /// intensity setting that matches gets a new direction on every call.
        /// </summary>
        void RandomizeIntensitySettings(EffectSettings settings)
        {
            // Ping-pong intensity
            if (settings is PingPongIntensityEffectSettings pingPongIntensitySettings)
            {
                // Gives a roughly even chance of either direction.
                pingPongIntensitySettings.forwardDirection = UnityEngine.Random.value >= 0.5f;
            }
        }
        
        void RandomizeVFXSettings(EffectSettings settings)
        {
           
        }
        
    }
}
