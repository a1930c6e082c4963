/*
 * Drives the stage-light groups from an AdvancedBeatDetector. EnableBeatDetection builds an
 * EffectGroupsLightController over GroupLights and sends both the detector's beat event and its
 * stop event to TriggerAllRandomModes. TriggerAllRandomModes and the ping-pong and alternating
 * coroutines all call that controller, so EnableBeatDetection must run first. LateUpdate rescales
 * the portal from the detector's light-beam intensity. OnDisable unhooks the events and drops
 * GroupLights, the detector and the controller, so all three must be supplied again before the
 * next enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class AdvancedBeatController : MonoBehaviour
    {
        #region References
        [Header("Beat Detector")]
        public AdvancedBeatDetector BeatDetector;
        #endregion

        #region Data
        [Header("Group Controllers")]
        public Dictionary<string, List<AbstractLightGroup>> GroupLights = new();
        #endregion

        #region Event
        public event Action<float> OnTriggerRandomEffect;
        #endregion
     
        #region Variables

        private EffectGroupsLightController _effectGroupsController;
        /// <summary>
        /// Stops EnableBeatDetection from subscribing the handler twice. DisableBeatDetection
        /// clears it, so the next enable builds a new controller.
        /// </summary>
        private bool isInitialized;
        private const float IntensityThreshold = 0.1f;
        /// <summary>
        /// Starts far from any real intensity, so the change check in LateUpdate passes on the
        /// first frame that has a detector.
        /// </summary>
        private float _portalScale = -999f;
        #endregion

        public void EnableBeatDetection(List<TimelineSetting> timelineSettings)
        {
            if (isInitialized) return;

            if (BeatDetector == null)
            {
                Debug.LogError("BeatDetector is null");
                return;
            }

            _effectGroupsController = new EffectGroupsLightController(GroupLights, this, new ConfigSettingManager(timelineSettings));
            BeatDetector.OnBeatDetected += TriggerAllRandomModes;
            // The stop event uses the same handler. The detector's Update raises it with Intensity
            // already set to 0, so a stop asks for a random mode with duration 0.
            BeatDetector.OnBeatStoped += TriggerAllRandomModes;
            isInitialized = true;
        }

        public void EnableLightGroups(bool enable)
        {
            foreach (var groups in GroupLights.Values)
            {
                foreach (var group in groups)
                {
                    group.gameObject.SetActive(enable);
                }
            }
        }
        
        public void DisableBeatDetection()
        {
            if (!isInitialized) return;

            if (BeatDetector != null)
            {
                BeatDetector.OnBeatDetected -= TriggerAllRandomModes;
                BeatDetector.OnBeatStoped -= TriggerAllRandomModes;
            }

            isInitialized = false;
        }

        private void OnDisable()
        {
            DisableBeatDetection();
            GroupLights.Clear();
            BeatDetector = null;
            _effectGroupsController = null;
        }

        public void TriggerAllRandomModes(float duration, GroupLightEffect[] groupLights  = null)
        {
            OnTriggerRandomEffect?.Invoke(duration);
            // After OnDisable this controller is null until EnableBeatDetection creates it again.
            _effectGroupsController.TriggerRandomMode(duration, groupLights);
        }

        public void StartPingPong(List<AbstractLightGroup> groups, float duration)
        {
            StartCoroutine(PingPongCoroutine(groups, duration));
        }

        IEnumerator PingPongCoroutine(List<AbstractLightGroup> groups, float duration)
        {
            // Spreads the group starts evenly while each group still gets the full duration: 4
            // groups over 2 s start 0.5 s apart. With an empty list the loop body never runs.
            float delay = duration / groups.Count;

            for (int i = 0; i < groups.Count; i++)
            {
                _effectGroupsController.TriggerGroupEffects(new List<AbstractLightGroup>() { groups[i] }, duration, true);
                yield return new WaitForSeconds(delay);
            }
        }

        public void StartAlternating(List<AbstractLightGroup> even, List<AbstractLightGroup> odd, float duration)
        {
            StartCoroutine(AlternatingCoroutine(even, odd, duration));
        }

        IEnumerator AlternatingCoroutine(List<AbstractLightGroup> even, List<AbstractLightGroup> odd, float duration)
        {
            // In the first half the odd groups get false and the even groups get true, each for
            // duration / 2. After the wait the flags swap, so with a duration of 1 the two sides
            // trade at 0.5 s.
            _effectGroupsController.TriggerGroupEffects(odd, duration / 2, false);
            _effectGroupsController.TriggerGroupEffects(even, duration / 2, true);

            yield return new WaitForSeconds(duration /2);
            
            _effectGroupsController.TriggerGroupEffects(even, duration / 2, false);
            _effectGroupsController.TriggerGroupEffects(odd, duration / 2, true);
        }
        
        private void LateUpdate()
        {
            if (BeatDetector == null) return;

            // Chỉ cập nhật khi có thay đổi đáng kể để tránh GC allocation mỗi frame
            if (Mathf.Abs(BeatDetector.Intensity - _portalScale) > IntensityThreshold)
            {
                // The scale grows linearly from 3: IntensityLightBeam 0 gives 3 and 1.5 gives 6.
                // The z scale stays 1.
                _portalScale = 3 + BeatDetector.IntensityLightBeam * 2;

                var portal = LightGroupFactory.Instance.Elrenex_BFX_Portal;
                if (portal != null)
                {
                    portal.transform.localScale = new Vector3(_portalScale, _portalScale, 1f);
                }
            }
        }
    }
}
