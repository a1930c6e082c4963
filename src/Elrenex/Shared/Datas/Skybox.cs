/*
 * Serializable skybox entry with key, name, prefab name, icon and a default flag.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Elrenex.Shared.Datas
{

    [System.Serializable]
    public struct Skybox
    {
        public string key;
        public string name;
        public string prefabName;
        public string icon;
        public bool isDefault;
    }
}
