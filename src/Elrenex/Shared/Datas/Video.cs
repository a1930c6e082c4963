/*
 * Serializable video reference holding only an id and a name.
 */
using UnityEngine;

namespace Elrenex.Shared.Datas
{
    [System.Serializable]
    public struct Video
    {
        public string id;
        public string name;
    }
}
