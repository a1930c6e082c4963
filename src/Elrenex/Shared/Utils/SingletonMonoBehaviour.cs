/*
 * Gives each MonoBehaviour subclass T one shared instance, reached through Instance. The first
 * access searches the scene for a T. If none is found, it creates a new GameObject carrying T and
 * keeps it across scene loads. OnDestroy clears the cached reference, so the next access searches
 * or creates again. Once the quitting flag is set, Instance returns null instead.
 */
using UnityEngine;

namespace Elrenex.Shared.Utils
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour   where T : MonoBehaviour
    {
        // Variables
        static object _lock = new object();
        static bool applicationIsQuitting = false;
        static T _instance;
        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
                        "' already destroyed on application quit." +
                        " Won't create again - returning null.");
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        // When more than one T exists, this logs an error and returns the one
                        // already found without creating anything.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong " +
                                " - there should never be more than 1 singleton!" +
                                " Reopenning the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = "(singleton)" + typeof(T).ToString();

                            // This keeps the created object alive across scene changes, so later
                            // accesses reuse it.
                            DontDestroyOnLoad(singleton);

                            Debug.LogWarning("[Singleton] An instance of " + typeof(T) +
                                " is needed in the scene, so '" + singleton +
                                "' was created with DontDestroyOnLoad.");
                        }
                    }

                    return _instance;
                }
            }
        }

        //존재하는지 체크
        public static bool IsExistInstance()
        {
            // This checks only the cached field, so it is false before the first Instance access
            // even when a T is already in the scene.
            return _instance != null;
        }

        /// <summary>
        /// Clearing the cache here makes the next Instance access search the scene or create a new
        /// object.
        /// </summary>
        public void OnDestroy()
        {
           _instance = null;
        }
    }
}
