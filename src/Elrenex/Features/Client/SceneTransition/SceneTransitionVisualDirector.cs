/*
 * Keeps one director alive across scene loads and turns connection and loading events into screen
 * blinks and fades on every active camera fader. The director is created or found on first use,
 * and also once after the first scene loads. Its event handlers are attached in OnEnable and
 * detached in OnDisable or OnDestroy. The server, home-join and component-setup events trigger
 * blinks; a server disconnect fades to black; a Fusion reconnect or failure fades back in. The
 * static entry points let other code clear fades or switch between the loading camera and the main
 * camera.
 */
using System;
using System.Collections.Generic;
using Elrenex.Core.Log;
using Elrenex.Core.Networking.Checker;
using Elrenex.Features.Client.Runner;
using Elrenex._App.Core.Shared.USER_HOME.Scripts;
using Elrenex.Core.GameState;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Elrenex.Features.Client.SceneTransition
{
    /// <summary>
    /// App-facing wrapper around low-level fader and camera ownership.
    ///
    /// This director decides which camera owns the black-screen loading phase and routes
    /// screen blink/fade requests to the underlying camera faders.
    /// </summary>
    [DefaultExecutionOrder(-50)]
    public sealed class SceneTransitionVisualDirector : MonoBehaviour
    {
        /// <summary>
        /// Shared by EnsureInstance, Awake and OnDestroy: the first director to claim it is the one
        /// that receives events, and later ones destroy themselves.
        /// </summary>
        private static SceneTransitionVisualDirector _instance;
        /// <summary>
        /// Passed to each fader as the fade-to-black duration when the server reports it is not
        /// done.
        /// </summary>
        private const float ServerDisconnectedFadeDuration = 0.8f;

        /// <summary>
        /// A reusable buffer that ResolveFaders clears and refills on every call, so a caller must
        /// finish with the returned list before the next fade request.
        /// </summary>
        private readonly List<AdvancedCameraFader> _faders = new List<AdvancedCameraFader>();
        /// <summary>
        /// Makes Subscribe and Unsubscribe run at most once each, so OnDisable followed by
        /// OnDestroy detaches the handlers only once.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Reading Instance creates the director if none exists, so it never returns null while the
        /// game is running.
        /// </summary>
        public static SceneTransitionVisualDirector Instance => EnsureInstance();

        /// <summary>
        /// Runs once after the first scene has loaded, so the event handlers are attached even if
        /// no code ever asks for Instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            EnsureInstance();
        }

        public static void SetLoadingCameraActive(bool isLoading, string reason, UnityEngine.Object context = null)
        {
            EnsureInstance().SetLoadingCameraActiveInternal(isLoading, reason, context);
        }

        public static void ClearFade(string reason, UnityEngine.Object context = null)
        {
            EnsureInstance().ClearFadeInternal(reason, context);
        }

        /// <summary>
        /// Checks three sources in order: the cached reference, then a scene search that includes
        /// inactive objects, then a new GameObject. Only the new object is marked DontDestroyOnLoad
        /// here; a director placed in a scene does this in its own Awake.
        /// </summary>
        private static SceneTransitionVisualDirector EnsureInstance()
        {
            if (_instance != null)
                return _instance;

            var existing = FindObjectOfType<SceneTransitionVisualDirector>(true);
            if (existing != null)
            {
                _instance = existing;
                return _instance;
            }

            var go = new GameObject("SceneTransitionVisualDirector");
            DontDestroyOnLoad(go);
            // AddComponent runs Awake straight away, and Awake already sets _instance to this
            // component, so this assignment stores the same object.
            _instance = go.AddComponent<SceneTransitionVisualDirector>();
            return _instance;
        }

        private void Awake()
        {
            // A second director destroys its whole GameObject, leaving the first one as the single
            // owner of the events.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnEnable()
        {
            Subscribe();
        }

        private void OnDisable()
        {
            Unsubscribe();
        }

        private void OnDestroy()
        {
            Unsubscribe();
            // The reference is cleared only by the live director, so a duplicate being destroyed
            // does not wipe it.
            if (_instance == this)
                _instance = null;
        }

        private void Subscribe()
        {
            if (_subscribed)
                return;

            ClientRunner.OnServerChanged += OnServerChanged;
            UserHomeLoader.OnJoinUserHome += OnJoinedUserHome;
            ProcessingManagerForComponent.OnAllComponentSetupDone += OnAllComponentSetupDone;
            NetworkConnectivityChecker.OnEscalateState += OnFailedToConnectFusion;
            _subscribed = true;
        }

        private void Unsubscribe()
        {
            if (!_subscribed)
                return;

            ClientRunner.OnServerChanged -= OnServerChanged;
            UserHomeLoader.OnJoinUserHome -= OnJoinedUserHome;
            ProcessingManagerForComponent.OnAllComponentSetupDone -= OnAllComponentSetupDone;
            NetworkConnectivityChecker.OnEscalateState -= OnFailedToConnectFusion;
            _subscribed = false;
        }

        private void OnFailedToConnectFusion(NetworkConnectivityChecker.EscalationState state)
        {
            // Only these two escalation states lift the black screen; all other states are
            // ignored. FadeFromBlack passes its default of -1 as the duration, and the fader
            // decides what that means.
            if (state is NetworkConnectivityChecker.EscalationState.FusionReconnecting
                         or NetworkConnectivityChecker.EscalationState.FusionFailed)
            {
                FadeFromBlack("FusionEscalation");
            }
        }

        private void OnJoinedUserHome()
        {
            Blink("JoinUserHome");
        }

        private void OnAllComponentSetupDone()
        {
            Blink("AllComponentSetupDone");
        }

        private void OnServerChanged(bool isDone)
        {
            // isDone true blinks the screen as the connection completes; false fades to black over
            // 0.8 seconds.
            if (isDone)
            {
                Blink("ServerConnected");
                return;
            }

            FadeToBlack("ServerDisconnected", ServerDisconnectedFadeDuration);
        }

        private void Blink(string reason)
        {
            foreach (var fader in ResolveFaders())
                fader.StartBlink();
        }

        private void FadeToBlack(string reason, float duration)
        {
            foreach (var fader in ResolveFaders())
                fader.FadeToBlack(duration);
        }

        private void FadeFromBlack(string reason, float duration = -1f)
        {
            foreach (var fader in ResolveFaders())
                fader.FadeFromBlack(duration);
        }

        private void ClearFadeInternal(string reason, UnityEngine.Object context)
        {
            foreach (var fader in ResolveFaders())
                fader.ClearImmediately();
        }

        /// <summary>
        /// Searches the scenes again on every request, including inactive objects, then keeps only
        /// faders that are active and enabled. A fader on a disabled camera gets no request and
        /// keeps its current state.
        /// </summary>
        private List<AdvancedCameraFader> ResolveFaders()
        {
            _faders.Clear();
            var faders = FindObjectsOfType<AdvancedCameraFader>(true);
            foreach (var fader in faders)
            {
                if (fader != null && fader.isActiveAndEnabled)
                    _faders.Add(fader);
            }

            return _faders;
        }

        /// <summary>
        /// Does nothing unless both the loading camera and the main camera exist. While loading,
        /// the loading camera is enabled and the main camera becomes an Overlay camera, so it is no
        /// longer a Base camera; when loading ends, both changes are reversed.
        /// </summary>
        private void SetLoadingCameraActiveInternal(bool isLoading, string reason, UnityEngine.Object context)
        {
            var hardwareRef = HardwareComponentReferences.Instance;
            var loadingCam = hardwareRef != null ? hardwareRef.LoadingCamera : null;
            var mainCam = hardwareRef != null ? hardwareRef.MainCameraTransform : null;
            if (loadingCam == null || mainCam == null)
                return;

            loadingCam.enabled = isLoading;
            var mainCamData = mainCam.GetUniversalAdditionalCameraData();
            mainCamData.renderType = isLoading ? CameraRenderType.Overlay : CameraRenderType.Base;
        }
    }
}
