using System;
using System.Collections;
using Elrenex.Core.SceneLoader;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elrenex.Core.GameState
{
    /// <summary>
    /// Tells when a world has finished loading and when all its components are set up: once for
    /// each world scene that loads (any scene but the client's login and loading scenes).
    /// </summary>
    public class ProcessingManagerForComponent : MonoBehaviour
    {
        public static event Action OnLoadedAll;
        public static event Action OnAllComponentSetupDone;

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == ClientSceneLoader.ClientScene || scene.name == ClientSceneLoader.LoadingScene)
                return;
            StartCoroutine(RaiseWhenStarted());
        }

        /// <summary>
        /// A scene is reported loaded before its components' Start; one frame later they have all run.
        /// </summary>
        private IEnumerator RaiseWhenStarted()
        {
            yield return null;
            OnLoadedAll?.Invoke();
            OnAllComponentSetupDone?.Invoke();
        }
    }
}
