/*
 * The outcome of spawning one addressable object: which asset it was, whether the spawn worked,
 * and the object it made.
 */
using UnityEngine;

namespace Elrenex.Core.GameState
{
    public class AddressableSpawnResult
    {
        public string CatalogAlias;
        public string Key;
        public int GameObjectID;
        public bool IsSuccess;
        public GameObject GoVisual;
    }
}
