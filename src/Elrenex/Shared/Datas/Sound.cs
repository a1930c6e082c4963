/*
 * Serializable sound reference that holds only an id and a name.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;
using UnityEngine.Serialization;

namespace Elrenex.Shared.Datas
{
    [Serializable]
    public struct Sound
    {
        public string id;
        public string name;
    }
}
