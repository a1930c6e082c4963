/*
 * Finds scene objects whose names start with a configured prefix once the user home finishes
 * loading. Each one becomes a hidden portal with a trigger collider, a PortalTrigger and a
 * floating TextMeshPro label. The portals are then filled from trending-world data. Start takes
 * the interaction client and join requester from a UserHomeLoader on this object or a parent,
 * while OnEnable and OnDisable tie FetchAndSetupPortals to EnvironmentManager.OnUserHomeLoadDone.
 * Portal i is paired with trending entry i and shown only if that entry has a name and an id.
 * Entering a shown portal looks up that world and sends a join request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elrenex._App.Shared.IN_GAME_DATA.Scripts.Environments;
using Elrenex.Features.Client.Runner;
using Elrenex.Service.Interaction;
using Elrenex.Shared.Datas;
using Elrenex._App.Shared.Datas.ProfileAPI;

using TMPro;
using UnityEngine;

namespace Elrenex._App.Core.Shared.USER_HOME.Scripts
{
    public class UserHomeWorldPortalFetcher : MonoBehaviour
    {
        [Header("Portal Target Settings")]
        [Tooltip("The name prefix to find portal objects in the scene.")]
        public string portalNamePrefix = "Elrenex_BFX_Portal";

        /// <summary>
        /// Applied both to newly created labels and to existing PortalText children; when null, new
        /// labels keep the TextMeshPro default font.
        /// </summary>
        [Tooltip("The font asset to use for the portal text. Assign 'Quicksand-Light SDF' here.")]
        public TMP_FontAsset portalFont;

        /// <summary>
        /// Filled in the order FindObjectsOfType returns transforms; index i here is matched
        /// against trending entry i.
        /// </summary>
        public List<GameObject> goPortals = new();
        
        [Tooltip("Array of cached portal TextMeshPro components.")]
        public List<TextMeshPro> portalTexts = new();

        [Tooltip("Array of cached PortalTrigger components.")]
        public List<PortalTrigger> portalTriggers = new();

        /// <summary>
        /// Local position of a created label, 1.83 units above the portal's origin; existing labels
        /// keep their own position.
        /// </summary>
        private Vector3 textOffset = new Vector3(0, 1.83f, 0);
        private Elrenex.Service.Interaction.InteractionServiceClient _interactionServiceClient;
        private JoinWorldRequester _joinWorldRequester;

        private void Start()
        {
            // GetComponentInParent searches this object first and then its ancestors, and the
            // result is used without a null check.
            _interactionServiceClient = GetComponentInParent<UserHomeLoader>().InteractionServiceClient;
            _joinWorldRequester = GetComponentInParent<UserHomeLoader>().JoinWorldRequester;
        }

        private void OnEnable()
        {
            EnvironmentManager.OnUserHomeLoadDone += FetchAndSetupPortals;
        }

        private void OnDisable()
        {
            EnvironmentManager.OnUserHomeLoadDone -= FetchAndSetupPortals;
        }

        [ContextMenu("GetTrendingPortals")]
        public async Task<List<WorldPresence>> GetTrendingWorldData()
        {
            try
            {
                var responseGetTrendingWorlds = await _interactionServiceClient.GetTrendingWorldsAsync(6, 0);

                // A null response or any thrown exception ends in the empty list below, so the
                // portal loop then shows nothing.
                if (responseGetTrendingWorlds != null)
                    return responseGetTrendingWorlds.Data.Data;
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[UserHome] Failed to fetch Trending world data: {e.Message}");
            }

            return new List<WorldPresence>();
        }

        private void FetchAndSetupPortals()
        {
            // Fresh lists are made on every load event rather than cleared, so references kept
            // from an earlier load are dropped.
            goPortals = new List<GameObject>();
            portalTexts = new List<TextMeshPro>();
            portalTriggers = new List<PortalTrigger>();

            // This overload returns only active objects in loaded scenes.
            Transform[] allTransforms = FindObjectsOfType<Transform>();

            foreach (var t in allTransforms)
            {
                if (t.name.StartsWith(portalNamePrefix))
                {
                    SetupPortal(t.gameObject, portalTexts, portalTriggers);
                }
            }

            // Started only after every matched portal has been deactivated; being async void, it
            // runs on without being awaited.
            SetTrendingWorldData();
        }

        private async void SetTrendingWorldData()
        {
            var trendingWorlds = await GetTrendingWorldData();

            for (var i = 0; i < goPortals.Count; i++)
            {
                // With 4 portals and 2 trending worlds, the loop stops at i = 2, so portals 2 and
                // 3 stay hidden.
                if (i >= trendingWorlds.Count)
                    break;

                var worldData = trendingWorlds[i];


                // An entry missing its name or id leaves its portal hidden, and that entry's slot
                // is not shifted to the next portal.
                if (worldData != null && !string.IsNullOrEmpty(worldData.Name) &&
                    !string.IsNullOrEmpty(worldData.WorldId))
                {
                    goPortals[i].SetActive(true);
                    portalTexts[i].SetText(worldData.Name);
                    // The handler is replaced, not added, so a trigger reused across repeated
                    // home loads fires one join per entry, for the latest world only.
                    portalTriggers[i].onPortalPlayerEnter = () => { OnPortalEnter(worldData); };
                }
            }
        }

        /// <summary>
        /// Looks up the full WorldData by id, then sends the join; if the lookup throws, the method
        /// returns and no join is sent.
        /// </summary>
        private async void OnPortalEnter(WorldPresence worldSocialData)
        {
            var isInMR = HardwareComponentReferences.Instance != null;
            WorldData worldData;
            try
            {
                worldData = await _joinWorldRequester.GetWorldInfoById(worldSocialData.WorldId);
            }
            catch (System.Exception e)
            {
                return;
            }

            _joinWorldRequester.SendJoinWorldRequest(worldData);
        }

        /// <summary>
        /// Reuses whatever collider, trigger and label the object already has and only adds the
        /// missing ones; each portal ends up deactivated.
        /// </summary>
        private void SetupPortal(GameObject portalGo, List<TextMeshPro> textsList, List<PortalTrigger> triggersList)

        {
            goPortals.Add(portalGo);
            // 1. Ensure Collider
            Collider col = portalGo.GetComponent<Collider>();
            // A collider of any type is reused as is; otherwise a sphere of radius 1.08 is added.
            if (col == null)
            {
                SphereCollider sphereCollider = portalGo.AddComponent<SphereCollider>();
                sphereCollider.radius = 1.08f;
                col = sphereCollider;
            }

            // Must be a trigger so that PortalTrigger.OnTriggerEnter fires, instead of the player
            // being physically blocked.
            col.isTrigger = true;

            // 2. Ensure PortalTrigger
            PortalTrigger trigger = portalGo.GetComponent<PortalTrigger>();
            if (trigger == null)
            {
                trigger = portalGo.AddComponent<PortalTrigger>();
            }

            triggersList.Add(trigger);

            // 3. Ensure Text Component
            Transform textChild = portalGo.transform.Find("PortalText");
            TextMeshPro textMesh = null;

            // Transform.Find with a plain name checks direct children only, so a deeper
            // "PortalText" causes a new label to be made.
            if (textChild == null)
            {
                GameObject textGo = new GameObject("PortalText");
                textGo.transform.SetParent(portalGo.transform, false);
                textGo.transform.localPosition = textOffset;
                textGo.transform.localRotation = Quaternion.identity;

                textMesh = textGo.AddComponent<TextMeshPro>();
                textMesh.text = "Portal";
                textMesh.alignment = TextAlignmentOptions.Center;
                textMesh.fontSize = 2.6f;

                // Assign the explicit font if provided
                if (portalFont != null)
                {
                    textMesh.font = portalFont;
                }

                // Adding TextMeshPro gives the object a RectTransform, whose sizeDelta sets the
                // label box to 3.3 by 0.65 units.
                RectTransform rt = textGo.GetComponent<RectTransform>();
                if (rt != null)
                {
                    rt.sizeDelta = new Vector2(3.3f, 0.65f);
                }
            }
            else
            {
                // An existing label keeps its text, size and placement; only its font is replaced
                // when one is assigned.
                textMesh = textChild.GetComponent<TextMeshPro>();
                if (textMesh != null && portalFont != null)
                {
                    textMesh.font = portalFont;
                }
            }

            if (textMesh != null)
            {
                textsList.Add(textMesh);
            }

            // Kept hidden until SetTrendingWorldData gives this portal a valid world.
            portalGo.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the assigned callback whenever a collider on the "Player" layer enters this object's
    /// trigger; with no callback assigned, nothing happens.
    /// </summary>
    public class PortalTrigger : MonoBehaviour
    {
        public System.Action onPortalPlayerEnter;
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                // The logged name belongs to the entering object, not to the portal.
                Debug.Log($"[PortalTrigger] Player entered portal '{other.gameObject.name}'", other.gameObject);
                onPortalPlayerEnter?.Invoke();
            }
        }
    }
}
