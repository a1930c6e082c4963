using System;
using System.Collections;
using UnityEngine;

namespace Elrenex._App.Shared.IN_GAME_DATA.Scripts.Environments
{
    /// <summary>
    /// The environment of a world scene. Once the scene's objects have all started (one frame
    /// after the load), the user home's environment reports itself ready through OnUserHomeLoadDone.
    /// </summary>
    public class EnvironmentManager : MonoBehaviour
    {
        public static event Action OnUserHomeLoadDone;

        [SerializeField] private bool _isUserHome;

        private IEnumerator Start()
        {
            yield return null;
            if (_isUserHome)
                OnUserHomeLoadDone?.Invoke();
        }
    }
}
