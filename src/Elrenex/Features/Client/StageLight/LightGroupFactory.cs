/*
 * Builds and tracks the stage's light groups under a scene object named GroupsStageLight, through
 * one shared instance created on first use. SetupLightGroups runs in a fixed order. It ensures the
 * beat controller and detector exist on that root and waits until a volumetric beam appears
 * beneath it. It then turns each child whose name parses to a known category into a group
 * component, fills it with beams or particle systems, starts its async initialization and
 * registers it. Beat detection starts only when all registered groups report initialized, and
 * Cleanup destroys the group objects and drops the references.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using VLB;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    public class LightGroupFactory
    {
        #region Properties

        /// <summary>
        /// Keyed by the parsed group name. Mirrored variants such as names ending in 1X and 1Y
        /// share a key, so only the last one processed stays here.
        /// </summary>
        public Dictionary<string, AbstractLightGroup> LightGroups = new();
        public bool IsRandomEffectStageLight = true;
        public bool IsUsedSpectrumBased;

        public AdvancedBeatController AdvancedBeatController;
        public GameObject Elrenex_BFX_Portal;
        public AdvancedBeatDetector advancedBeatDetector;

        private static LightGroupFactory _instance;

        /// <summary>
        /// Created on first access and reused afterwards; Cleanup empties it but keeps the
        /// instance.
        /// </summary>
        public static LightGroupFactory Instance
        {
            get { return _instance ??= new LightGroupFactory(); }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Stops with an error if the root is missing, and the portal field is left null when no
        /// such object exists. Core components must be set up before groups are created, because
        /// each new group is added to the controller's GroupLights map.
        /// </summary>
        public async Task SetupLightGroups(List<TimelineSetting> timelineSettings, List<FieldPropertiesLightBeamConfig> fieldProperties)
        {
            var groupsStageLight = GameObject.Find("GroupsStageLight");
            if (!groupsStageLight)
            {
                Debug.LogError("GroupsStageLight GameObject not found!");
                return;
            }

            Elrenex_BFX_Portal = GameObject.Find("Elrenex_BFX_Portal");

            SetupCoreComponents(groupsStageLight);
            await WaitForBeamsReady(groupsStageLight.transform, Constants.TIME_OUT);
            await InitializeAllLightGroups(groupsStageLight, timelineSettings, fieldProperties);
            CleanupUnusedEffectSettings();
        }


        /// <summary>
        /// Objects are destroyed before the dictionary is cleared, since the destroy loop walks
        /// LightGroups. The controller component stays on the scene object and is only unreferenced
        /// here.
        /// </summary>
        public void Cleanup()
        {
            DestroyLightGroupGameObjects();
            LightGroups.Clear();
            AdvancedBeatController = null;
        }

        #endregion

        #region Core Setup

        private void SetupCoreComponents(GameObject groupsStageLight)
        {
            // Get-or-add means a repeated setup reuses existing components instead of stacking
            // duplicates on the root.
            AdvancedBeatController = RequireComponent<AdvancedBeatController>(groupsStageLight);
            advancedBeatDetector = RequireComponent<AdvancedBeatDetector>(groupsStageLight);
            AdvancedBeatController.BeatDetector = advancedBeatDetector;
        }

        private T RequireComponent<T>(GameObject target) where T : Component
        {
            var component = target.GetComponent<T>();
            if (component == null) component = target.AddComponent<T>();
            return component;
        }

        /// <summary>
        /// Only a non-null source sets up the detector. It also replaces cb, without combining,
        /// with a forwarder that passes genre changes to the detector. A null source leaves cb
        /// unchanged and only logs a warning.
        /// </summary>
        public void SetupBeatDetectorAudio(AudioSource audioSource, ref Action<string> cb)
        {
            if (audioSource != null)
            {
                AdvancedBeatController?.BeatDetector.Setup(audioSource);
                cb = (genre) => { AdvancedBeatController.BeatDetector.OnGenreChanged(genre); };
            }
            else
            {
                Debug.LogWarning("AudioSource not found - BeatDetector will not function");
            }
        }

        /// <summary>
        /// Each direct child of the root is one group, and its name decides the category, mirror
        /// axis and group name. The component goes on the child's first child, so every category
        /// object needs at least one child. Initialization tasks start without being awaited so
        /// groups initialize concurrently, and they are all awaited at the end. A repeated name
        /// overwrites the earlier dictionary entry, while the controller's list keeps both.
        /// </summary>
        private async Task InitializeAllLightGroups(GameObject groupsStageLight, List<TimelineSetting> timelineSettings, List<FieldPropertiesLightBeamConfig> fieldProperties = null,string environmentId = null)
        {
            var tasks = new List<Task>();

            foreach (Transform group in groupsStageLight.transform)
            {
                var nameObject = group.name;
                var (category, mirrorAxis, groupName) = GetInforObject(nameObject);

                if (category == CategoriesGroupLight.None)
                {
                    Debug.LogWarning("Skipping unknown group: " + nameObject);
                    continue;
                }

                var target = group.gameObject.transform.GetChild(0).gameObject;
                var lightGroup = CreateLightGroupComponent(target, category, mirrorAxis, groupName);

                if (lightGroup == null) continue;

                CollectLightsOrVFX(target.transform, category, lightGroup);
                var timelineSetting = FindTimelineSetting(groupName, lightGroup, timelineSettings);
                tasks.Add(lightGroup.Initialize(timelineSetting, fieldProperties));
                if (LightGroups.ContainsKey(groupName))
                    Debug.LogWarning($"Overwriting duplicate light group: {groupName}");
                LightGroups[groupName] = lightGroup;
                // ⭐ Register config cho group mới init
                if (DataEffectConfig.Instance != null)
                {
                    DataEffectConfig.Instance.RegisterAbstractLightGroupConfig(groupName, lightGroup);
                }
            }

            await FinalizeInitialization(tasks, timelineSettings);
        }

        /// <summary>
        /// Any category other than the three handled adds no component and returns null. Each
        /// created group is appended to the controller's list for its name, and that list is
        /// created on first use.
        /// </summary>
        private AbstractLightGroup CreateLightGroupComponent(GameObject target, CategoriesGroupLight category, MirrorAxis mirrorAxis, string groupName)
        {
            AbstractLightGroup group = category switch
            {
                CategoriesGroupLight.SINGLE_LIGHT_GROUP => target.AddComponent<NormalLightGroup>(),
                CategoriesGroupLight.MULTI_LIGHT_GROUP => target.AddComponent<LaserArrayLightGroup>(),
                CategoriesGroupLight.VFX_GROUP => target.AddComponent<VFXsGroup>(),
                _ => null
            };

            if (!group) return null;

            group.GroupName = groupName;
            group.CategoriesGroupLight = category;
            group.MirrorAxis = mirrorAxis;

            var key = group.GroupName;
            if (!AdvancedBeatController.GroupLights.ContainsKey(key))
            {
                AdvancedBeatController.GroupLights[key] = new List<AbstractLightGroup>();
            }

            AdvancedBeatController.GroupLights[key].Add(group);
            return group;
        }

        /// <summary>
        /// With no tasks it returns without enabling beat detection. Otherwise, after all tasks
        /// finish, it checks IsInitialized on every LightGroups entry. A single failure keeps beat
        /// detection off, and the error names the failed groups, e.g. 1/4 failed.
        /// </summary>
        private async Task FinalizeInitialization(List<Task> tasks, List<TimelineSetting> timelineSettings)
        {
            if (tasks.Count == 0)
            {
                Debug.LogWarning("[LightGroupFactory] No light groups to initialize");
                return;
            }

            await Task.WhenAll(tasks);

            var failedGroups = new List<string>();
            foreach (var kvp in LightGroups)
            {
                if (!kvp.Value.IsInitialized)
                {
                    failedGroups.Add(kvp.Key);
                }
            }

            if (failedGroups.Count == 0)
            {
                AdvancedBeatController.EnableBeatDetection(timelineSettings);
            }
            else
            {
                Debug.LogError($"[LightGroupFactory] {failedGroups.Count}/{LightGroups.Count} groups failed to initialize: {string.Join(", ", failedGroups)}. Beat detection will not start.");
            }
        }

        private void CollectLightsOrVFX(Transform group, CategoriesGroupLight category, AbstractLightGroup lightGroup)
        {
            if (category == CategoriesGroupLight.VFX_GROUP)
            {
                CollectVFX(group, lightGroup);
                return;
            }

            CollectLightBeams(group, category, lightGroup);
        }

        private void CollectVFX(Transform group, AbstractLightGroup lightGroup)
        {
            foreach (var particleSystem in group.GetComponentsInChildren<ParticleSystem>())
            {
                lightGroup.GetVFXs().Add(particleSystem);
            }
        }

        /// <summary>
        /// Beams already in the hierarchy get depth blending turned off and are refreshed so the
        /// change applies. Default beams are added to the direct children only when none are found.
        /// </summary>
        private void CollectLightBeams(Transform group, CategoriesGroupLight category, AbstractLightGroup lightGroup)
        {
            var beams = group.GetComponentsInChildren<VolumetricLightBeamSD>();
            if (beams.Length > 0)
            {
                foreach (var beam in beams)
                {
                    beam.depthBlendDistance = 0;
                    beam.UpdateAfterManualPropertyChange();
                    lightGroup.GetBeams().Add(beam);
                }
            }
            else
            {
                AddDefaultBeamsToChildren(group, category, lightGroup);
            }
        }

        /// <summary>
        /// Only direct children are visited. GetComponentsInChildren skips inactive objects by
        /// default, so an inactive child may still hold a beam. TryGetComponent reuses such a beam
        /// as is, without applying defaults.
        /// </summary>
        private void AddDefaultBeamsToChildren(Transform group, CategoriesGroupLight category, AbstractLightGroup lightGroup)
        {
            Debug.Log("[AddDefaultBeamsToChildren]: " + group.name);

            foreach (Transform child in group)
            {
                if (!child.TryGetComponent<VolumetricLightBeamSD>(out var beam))
                {
                    beam = child.gameObject.AddComponent<VolumetricLightBeamSD>();
                    SetDefaultBeamValues(category, beam);
                }

                lightGroup.GetBeams().Add(beam);
            }
        }

        /// <summary>
        /// The common values come first, and the category switch then overrides spotAngle and
        /// fresnelPow. Single groups end with fresnelPow 0 and multi groups with 1, while other
        /// categories keep 10. An occlusion raycaster is added when missing, and the refresh call
        /// comes last so it applies every field set above.
        /// </summary>
        private void SetDefaultBeamValues(CategoriesGroupLight category, VolumetricLightBeamSD beam)
        {
            if (!beam) return;

            beam.colorMode = ColorMode.Flat;
            beam.blendingMode = BlendingMode.Additive;

            beam.fresnelPow = 10;
            beam.fallOffEnd = 30;
            beam.coneRadiusStart = 0.01f;
            beam.fadeOutBegin = 0.0f;
            beam.fadeOutEnd = 200;
            beam.depthBlendDistance = 2;
            beam.geomMeshType = MeshType.Shared;
            beam.shaderAccuracy = ShaderAccuracy.Fast;
            beam.cameraClippingDistance = 0.5f;

            var dynamicOcclusionRaycasting = beam.GetComponent<DynamicOcclusionRaycasting>();
            if (dynamicOcclusionRaycasting == null)
                dynamicOcclusionRaycasting = beam.gameObject.AddComponent<DynamicOcclusionRaycasting>();
            dynamicOcclusionRaycasting.dimensions = Dimensions.Dim3D;
            dynamicOcclusionRaycasting.considerTriggers = false;
            dynamicOcclusionRaycasting.minOccluderArea = 3;

            switch (category)
            {
                case CategoriesGroupLight.SINGLE_LIGHT_GROUP:
                    beam.spotAngle = 15;
                    beam.fresnelPow = 0;
                    break;

                case CategoriesGroupLight.MULTI_LIGHT_GROUP:
                    beam.spotAngle = 0.1f; // Góc cone của laser
                    beam.fresnelPow = 1f; // Edge falloff
                    break;
            }

            beam.UpdateAfterManualPropertyChange();
        }

        /// <summary>
        /// Parses names made of a category, an underscore, a suffix starting with a digit, and
        /// optionally X, Y or Z at the very end. MULTI_LIGHT_GROUP_1X gives category
        /// MULTI_LIGHT_GROUP, axis X and group name MULTI_LIGHT_GROUP_1. SINGLE_LIGHT_GROUP_2 keeps
        /// its full name with axis None. VFX_GROUP has no digit after its underscore, so the whole
        /// name is both category and group name. Empty names and unknown prefixes give category
        /// None.
        /// </summary>
        private (CategoriesGroupLight Category, MirrorAxis MirrorAxis, string GroupName) GetInforObject(string nameObject)
        {
            if (string.IsNullOrEmpty(nameObject))
            {
                return (CategoriesGroupLight.None, MirrorAxis.None, string.Empty);
            }

            var mirrorAxis = MirrorAxis.None;
            var groupName = nameObject;

            var separatorIndex = nameObject.LastIndexOf('_');
            if (separatorIndex > 0 && separatorIndex + 1 < nameObject.Length &&
                char.IsDigit(nameObject[separatorIndex + 1]))
            {
                var lastChar = nameObject[^1];

                mirrorAxis = lastChar switch
                {
                    'X' => MirrorAxis.X,
                    'Y' => MirrorAxis.Y,
                    'Z' => MirrorAxis.Z,
                    _ => MirrorAxis.None
                };

                if (mirrorAxis != MirrorAxis.None)
                {
                    groupName = nameObject[..^1];
                }

                // The cut at the underscore leaves only the category prefix to match below,
                // whether or not an axis letter was found.
                nameObject = nameObject[..separatorIndex];
            }

            var category = nameObject switch
            {
                "SINGLE_LIGHT_GROUP" => CategoriesGroupLight.SINGLE_LIGHT_GROUP,
                "MULTI_LIGHT_GROUP" => CategoriesGroupLight.MULTI_LIGHT_GROUP,
                "VFX_GROUP" => CategoriesGroupLight.VFX_GROUP,
                _ => CategoriesGroupLight.None
            };

            return (category, mirrorAxis, groupName);
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Polls the whole hierarchy, inactive objects included, and returns as soon as any
        /// volumetric beam exists. Yielding between polls lets frames run so Time.time advances. A
        /// timeout only logs, and setup continues anyway.
        /// </summary>
        private async Task WaitForBeamsReady(Transform root, float timeout)
        {
            var start = Time.time;
            while (Time.time - start < timeout)
            {
                if (root.GetComponentsInChildren<VolumetricLightBeamSD>(true).Length > 0)
                    return;

                await Task.Yield();
            }

            Debug.LogWarning("Timeout — không tìm thấy LightBeams sau 5s");
        }

        /// <summary>
        /// Unity's overloaded null check skips components already destroyed, and the catch ignores
        /// a stale reference that fails on access. Unity defers the actual destruction to the end
        /// of the frame.
        /// </summary>
        private void DestroyLightGroupGameObjects()
        {
            foreach (var keyValuePair in LightGroups)
            {
                var lightGroup = keyValuePair.Value;
                if (lightGroup == null) continue;

                try
                {
                    var gameObject = lightGroup.gameObject;
                    if (gameObject != null)
                    {
                        GameObject.Destroy(gameObject);
                    }
                }
                catch (MissingReferenceException)
                {
                }
            }
        }

        #endregion

        #region Create & Setting Effect

        /// <summary>
        /// Linear scan that returns the first setting whose groupName equals the parsed name, or
        /// null when none matches.
        /// </summary>
        private TimelineSetting FindTimelineSetting(string groupName, AbstractLightGroup lightGroup, List<TimelineSetting> timelineSettings)
        {
            foreach (var setting in timelineSettings)
            {
                if (groupName == setting.groupName)
                {
                    return setting;
                }
            }

            return null;
        }

        /// <summary>
        /// Has no await, so it completes synchronously. The new object is named fileName, and
        /// folderName appears only in the error message. Any exception is logged and becomes a null
        /// result.
        /// </summary>
        public static async Task<T> CreateSettings<T>(string fileName, string folderName = "") where T : ScriptableObject
        {
            try
            {
                var instance = ScriptableObject.CreateInstance<T>();
                if (instance == null)
                {
                    Debug.LogError($"[LightGroupFactory] Failed to create instance of {typeof(T).Name}");
                    return null;
                }

                instance.name = fileName;
                return instance;
            }
            catch (Exception ex)
            {
                Debug.LogError(
                    $"[LightGroupFactory] Exception in CreateSettings for {fileName} in folder {folderName}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Abstract types are rejected before any instance is attempted, and groupName is passed on
        /// only for logging. A warning is logged when the EffectType name contains None, but the
        /// settings are still returned.
        /// </summary>
        public static async Task<T> CreateRuntime<T>(string fileName, string groupName)
            where T : EffectSettings
        {
            if (typeof(T).IsAbstract)
            {
                Debug.LogError($"[LightGroupFactory] Cannot create runtime for abstract class {typeof(T)}");
                return null;
            }

            try
            {
                var settings = await CreateSettings<T>($"{fileName}", groupName);
                if (settings == null)
                {
                    Debug.LogError($"[LightGroupFactory] Failed to load/create settings for {fileName} in group {groupName}");
                    return null;
                }

                // Kiểm tra deserialized value nếu cần (e.g., if using serialized enums)
                if (settings.EffectType.ToString() == "None" ||
                    settings.EffectType.ToString().Contains("None"))
                {
                    Debug.LogWarning(
                        $"[LightGroupFactory] Settings {fileName} has potentially invalid MotionEffectType: {settings.EffectType}");
                }

                return settings;
            }
            catch (Exception ex)
            {
                Debug.LogError(
                    $"[LightGroupFactory] Exception in CreateRuntime for {fileName} in group {groupName}: {ex.Message}");
                return null;
            }
        }

        public void CleanupUnusedEffectSettings()
        {
        }

        #endregion
    }
}
