using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Elrenex.Features.Client.Runner
{
    /// <summary>
    /// Keeps its object alive across scene loads until logout. Objects holding a camera are kept
    /// apart: a newer kept camera replaces the older ones.
    /// </summary>
    public class DontDestroyKeeper : MonoBehaviour
    {
        private static readonly List<DontDestroyKeeper> Kept = new List<DontDestroyKeeper>();

        private bool HoldsCamera => GetComponentInChildren<Camera>(true) != null;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Kept.Add(this);
        }

        private void OnDestroy()
        {
            Kept.Remove(this);
        }

        /// <summary>Destroys every kept object except the cameras.</summary>
        public static void DestroyAll()
        {
            foreach (var keeper in Kept.ToList())
            {
                if (keeper != null && !keeper.HoldsCamera)
                    Destroy(keeper.gameObject);
            }
        }

        /// <summary>On the next frame, destroys every kept camera but the newest.</summary>
        public static async void DestroyOldCameraAsync()
        {
            await Task.Yield();
            var cameras = Kept.Where(k => k != null && k.HoldsCamera).ToList();
            for (var i = 0; i < cameras.Count - 1; i++)
                Destroy(cameras[i].gameObject);
        }
    }
}
