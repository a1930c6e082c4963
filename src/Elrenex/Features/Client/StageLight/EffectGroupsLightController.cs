/*
 * Drives stage-light groups kept by name. TriggerRandomMode picks which keyed groups get
 * randomized effects, either from caller-supplied GroupLightEffect entries or as one random group,
 * and sends every other usable group through TriggerGroupEffects with no forced effects. For each
 * chosen group, the effect ids are parsed into the shared _current* fields, and ApplyMode in All
 * mode then triggers the group twice, the second time forcing those fields. TriggerGroupEffects
 * decides per call between each group's timeline and random effects and passes the chosen effect
 * types to ConfigSettingManager. The _current* fields are scratch state between these calls, so
 * each write must stay paired with the read that follows it.
 */
using Elrenex.Features.Client.StageLight;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Elrenex.Features.Client.StageLight
{






    public class EffectGroupsLightController
    {
        /// <summary>
        /// Maps a group name to its light groups; only keys whose list has a non-null first element
        /// take part in TriggerRandomMode.
        /// </summary>
        private Dictionary<string, List<AbstractLightGroup>> _groupLights = new Dictionary<string, List<AbstractLightGroup>>();
        /// <summary>
        /// Scratch values written by SetCurrentEffects or RandomizeEffectsForGroup and read by
        /// TriggerGroupEffects; the shape beam type is read on every call, forced or not.
        /// </summary>
        private MotionEffectType _currentMotionEffect;
        private ColorEffectType _currentColorEffect;
        private IntensityEffectType _currentIntensityEffect;
        private VfxEffectType _currentVfxEffect;
        private ShapeBeamType _currentShapeBeamType;
        private AdvancedBeatController _beatController;
        private ConfigSettingManager _configSettingManager;

        public EffectGroupsLightController(Dictionary<string, List<AbstractLightGroup>> groupLights, AdvancedBeatController beatController, ConfigSettingManager configSettingManager)
        {
            _groupLights = groupLights;
            _beatController = beatController;
            _configSettingManager = configSettingManager;
        }


     
        /// <summary>
        /// groupLightKey values index the filtered key list, which follows the dictionary's
        /// enumeration order, not _groupLights itself; out-of-range indices are skipped.
        /// </summary>
        public void TriggerRandomMode(float duration, GroupLightEffect[] groupLights = null)
        {
            var listKeyGroupLight = new List<string>();
            foreach (var pair in _groupLights)
            {
                var options = pair.Value;
                if (options != null && options.Count > 0 && options[0] != null)
                {
                    listKeyGroupLight.Add(pair.Key);
                }
            }

            // With no usable group, nothing is triggered at all.
            if (listKeyGroupLight.Count == 0) return;
            Dictionary<string, GroupLightEffect> groupLightEffects = new Dictionary<string, GroupLightEffect>();

            if (groupLights != null && groupLights.Length > 0)
            {
                for (int i = 0; i < groupLights.Length; i++)
                {
                    int key = groupLights[i].groupLightKey;
                    if (key >= 0 && key < listKeyGroupLight.Count)
                    {
                        // Each index may appear once: a repeated one makes Dictionary.Add throw.
                        groupLightEffects.Add(listKeyGroupLight[groupLights[i].groupLightKey], groupLights[i]);
                    }
                }

                // If every supplied index was out of range, the call ends here before any group is
                // triggered.
                if (groupLightEffects.Count == 0) return;
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so with 3 usable keys indexKey
                // is 0, 1 or 2.
                int indexKey = Random.Range(0, listKeyGroupLight.Count);
                string selectedKeyGroupLight = listKeyGroupLight[indexKey];
                groupLightEffects.Add(selectedKeyGroupLight, new GroupLightEffect(indexKey));
            }


            // Groups not chosen still get a plain trigger with forceRandom false, so they play
            // their timeline or random effects whose types are all None.
            for (int i = 0; i < listKeyGroupLight.Count; i++)
            {
                string key = listKeyGroupLight[i];
                if (!groupLightEffects.Keys.Contains(key))
                    TriggerGroupEffects(_groupLights[key], duration);
            }

            foreach (KeyValuePair<string, GroupLightEffect> groupLight in groupLightEffects)
            {
                string groupKey = groupLight.Key;
                GroupLightEffect groupEffect = groupLight.Value;
                // SetCurrentEffects writes shared fields, so it must run right before ApplyMode for the
                // same group; the next group overwrites them.
                SetCurrentEffects(groupEffect.MotionEffect, groupEffect.ColorEffect, groupEffect.IntensityEffect, groupEffect.VfxEffect);

                // Only All is passed here, so the Alternating branch of ApplyMode is never reached
                // from this method.
                GroupsLightEffectType mode = GroupsLightEffectType.All;
                ApplyMode(groupKey, mode, duration);
            }
        }

        private void SetCurrentEffects(int motionEffect, int colorEffect, int intensityEffect, int vfxEffect)
        {
            // Undefined ids fall back per type: motion None, color StaticColor, intensity
            // SpectrumBased, vfx VFX_Simultaneous.
            _currentMotionEffect = ParseEffectEnum(motionEffect, MotionEffectType.None);
            _currentColorEffect = ParseEffectEnum(colorEffect, ColorEffectType.StaticColor);
            _currentIntensityEffect = ParseEffectEnum(intensityEffect, IntensityEffectType.SpectrumBased);
            _currentVfxEffect = ParseEffectEnum(vfxEffect, VfxEffectType.VFX_Simultaneous);
            // The integer Random.Range yields 0 to 3, picked independently of the group's effect
            // entry.
            _currentShapeBeamType = (ShapeBeamType)Random.Range(0, 4);
        }

        /// <summary>
        /// Example: a value of 99 that is not a defined member of T logs a warning with the value,
        /// type name and fallback and returns the fallback; a defined value is boxed and cast
        /// straight to T.
        /// </summary>
        private T ParseEffectEnum<T>(int value, T fallback = default) where T : struct, System.Enum
        {
            if (System.Enum.IsDefined(typeof(T), value))
                return (T)(object)value;

            Debug.LogWarning($"Giá trị {value} không hợp lệ cho {typeof(T).Name}. Sử dụng fallback: {fallback}");
            return fallback;
        }

        private void RandomizeEffectsForGroup(string key)
        {
            var groups = _groupLights[key];

            // Intensity is chosen first because a None intensity forces motion and color to None,
            // while VFX and shape are still randomized.
            _currentIntensityEffect = GetRandomIntensityForGroup(groups);
            if (_currentIntensityEffect != IntensityEffectType.None)
                {
                _currentMotionEffect = GetRandomMotionForGroup(groups);
                _currentColorEffect = GetRandomColorForGroup(groups);
            }
            else
            {
                _currentMotionEffect = MotionEffectType.None;
                _currentColorEffect = ColorEffectType.None;
            }

            _currentVfxEffect = GetRandomVfxForGroup(groups);
            _currentShapeBeamType = (ShapeBeamType)Random.Range(0, 4);
        }

        private void ApplyMode(string selectedKey, GroupsLightEffectType mode, float duration)
        {
            var groups = _groupLights[selectedKey];
            if (groups == null || groups.Count == 0)
            {
                return;
            }

            // Every mode first runs a non-forced trigger; All then triggers again with forceRandom
            // true so the _current* effects are applied.
            TriggerGroupEffects(groups, duration);

            switch (mode)
            {
                case GroupsLightEffectType.All:
                    TriggerGroupEffects(groups, duration, true);
                    break;
                case GroupsLightEffectType.Alternating:
                    // Alternating splits by list position: indices 0, 2, 4 go to the even list and
                    // 1, 3 to the odd list, and the beat controller receives both.
                    var evenGroups = new List<AbstractLightGroup>();
                    var oddGroups = new List<AbstractLightGroup>();
                    for (int i = 0; i < groups.Count; i++)
                    {
                        if (i % 2 == 0)
                        {
                            evenGroups.Add(groups[i]);
                        }
                        else
                        {
                            oddGroups.Add(groups[i]);
                        }
                    }
                    _beatController.StartAlternating(evenGroups, oddGroups, duration);
                    break;
            }
        }

        public void TriggerGroupEffects(List<AbstractLightGroup> groups, float duration, bool forceRandom = false)
        {
            if (groups == null || groups.Count == 0)
            {
                return;
            }

            // count stays -1 when no group has timeline trigger data; only the first group that
            // has data is counted.
            int count = -1;
            foreach (var group in groups)
            {
                if (group != null && group.TimelineSetting?.effectTriggerDatas != null && group.TimelineSetting.effectTriggerDatas.Count > 0)
                {
                    count = group.TimelineSetting.effectTriggerDatas.Count;
                    break;
                }
            }

            // Random effects are used when there is no timeline data or the factory flag is set;
            // otherwise each group plays its timeline.
            bool isRandomEffect = count <= 0 || LightGroupFactory.Instance.IsRandomEffectStageLight;
            MotionEffectType motionEffect = MotionEffectType.None;
            ColorEffectType colorEffect = ColorEffectType.None;
            IntensityEffectType intensityEffect = IntensityEffectType.None;
            VfxEffectType vfxEffect = VfxEffectType.None;
            ShapeBeamType shapeBeamType;
            // Forced effects need all three conditions; a call with duration 0, or without
            // forceRandom, sends every effect type as None.
            if (forceRandom && isRandomEffect && duration>0)
            {
                intensityEffect = _currentIntensityEffect;
                motionEffect = _currentMotionEffect;
                colorEffect = _currentColorEffect;
                vfxEffect = _currentVfxEffect;
            }
            // The shape type comes from the last randomization even on non-forced calls.
            shapeBeamType = _currentShapeBeamType;
            // Called on every path, the timeline path included, with the effect types chosen
            // above.
            _configSettingManager.RandomizeTimelineSettings(motionEffect, colorEffect, intensityEffect, vfxEffect);

            foreach (var lightGroup in groups)
            {
                if (lightGroup == null)
                {
                    continue;
                }

                if (!isRandomEffect)
                {
                    lightGroup.TriggerTimeLineEffect(duration);
                }
                else
                {
                    // VFX groups receive only the VFX effect and no shape; other groups receive
                    // motion, color, intensity and shape but VfxEffectType.None.
                    if (lightGroup.CategoriesGroupLight == CategoriesGroupLight.VFX_GROUP)
                    {
                        lightGroup.TriggerRandomEffects(duration, MotionEffectType.None, ColorEffectType.None, IntensityEffectType.None, vfxEffect, ShapeBeamType.None);
                    }
                    else
                    {
                        lightGroup.TriggerRandomEffects(duration, motionEffect, colorEffect, intensityEffect, VfxEffectType.None, shapeBeamType);
                    }
                }
            }

        }

        private MotionEffectType GetRandomMotionForGroup(List<AbstractLightGroup> groups)
        {
            if (groups == null || groups.Count == 0)
                return MotionEffectType.None;

            // Only the first group's type decides the pool: laser arrays draw from the multi list,
            // normal groups from the single list, and any other type gets None.
            var group = groups[0];

            if (group is LaserArrayLightGroup)
                return Constants.MULTI_MOTION_EFFECTS[Random.Range(0, Constants.MULTI_MOTION_EFFECTS.Count)];


            if (group is NormalLightGroup)
                return Constants.SINGLE_LIGHT_MOTION_EFFECTS[Random.Range(0, Constants.SINGLE_LIGHT_MOTION_EFFECTS.Count)];
            return MotionEffectType.None;
        }

        private ColorEffectType GetRandomColorForGroup(List<AbstractLightGroup> groups)
        {
            if (groups == null || groups.Count == 0)
                return ColorEffectType.None;
            return Constants.COLOR_EFFECTS[Random.Range(0, Constants.COLOR_EFFECTS.Count)];
        }

        private IntensityEffectType GetRandomIntensityForGroup(List<AbstractLightGroup> groups)
        {
            if (groups == null || groups.Count == 0)
                return IntensityEffectType.None;
            return Constants.INTENSITY_EFFECTS[Random.Range(0, Constants.INTENSITY_EFFECTS.Count)];
        }

        private VfxEffectType GetRandomVfxForGroup(List<AbstractLightGroup> groups)
        {
            if (groups == null || groups.Count == 0)
                return VfxEffectType.None;
            return Constants.VFX_EFFECTS[Random.Range(0, Constants.VFX_EFFECTS.Count)];
        }

        /// <summary>
        /// Parses names of the form CATEGORY_number with an optional trailing X, Y or Z. Example:
        /// "VFX_GROUP_2X" gives (VFX_GROUP, X, "VFX_GROUP_2"); "SINGLE_LIGHT_GROUP_1" gives
        /// (SINGLE_LIGHT_GROUP, None, the name unchanged); "VFX_GROUP" has no digit after its last
        /// underscore, so it is matched whole and gets no axis.
        /// </summary>
        private (CategoriesGroupLight, MirrorAxis, string) GetInforObject(string nameObject)
        {
            if (string.IsNullOrEmpty(nameObject))
                return (CategoriesGroupLight.None, MirrorAxis.None, string.Empty);

            var mirrorAxis = MirrorAxis.None;
            var restNameObject = nameObject;

            int lastUnderscore = nameObject.LastIndexOf('_');
            // Only a digit right after the last underscore marks a numbered suffix; otherwise the
            // whole name is matched as the category.
            if (lastUnderscore > 0 && lastUnderscore + 1 < nameObject.Length && char.IsDigit(nameObject[lastUnderscore + 1]))
            {
                char mirrorAxisChar = nameObject[nameObject.Length - 1];
                mirrorAxis = mirrorAxisChar switch
                {
                    'X' => MirrorAxis.X,
                    'Y' => MirrorAxis.Y,
                    'Z' => MirrorAxis.Z,
                    _ => MirrorAxis.None
                };

                // restNameObject drops only the axis letter and keeps the number, while nameObject
                // drops the whole suffix for the category match.
                if (mirrorAxis != MirrorAxis.None) restNameObject = nameObject.Substring(0, nameObject.Length - 1);

                nameObject = nameObject.Substring(0, lastUnderscore); // Strip trailing number
            }

            // Names matching none of the three categories give None.
            var categories = nameObject switch
            {
                "SINGLE_LIGHT_GROUP" => CategoriesGroupLight.SINGLE_LIGHT_GROUP,
                "MULTI_LIGHT_GROUP" => CategoriesGroupLight.MULTI_LIGHT_GROUP,
                "VFX_GROUP" => CategoriesGroupLight.VFX_GROUP,
                _ => CategoriesGroupLight.None
            };

            return (categories, mirrorAxis, restNameObject);
        }
    }
}
