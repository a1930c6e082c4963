/*
 * Serializable scene node with id, parent id, resource reference and name, keeping its components
 * as raw JSON objects.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine.Serialization;

namespace Elrenex.Shared.Datas
{
    [Serializable]
    public struct SceneObject
    {
        public string id;
        public string parentId;

        public ResourceObjectData resource;

        public string name;

        public JObject[] components;
    }
}
