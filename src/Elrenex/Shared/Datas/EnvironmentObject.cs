/*
 * Serializable environment entry pairing an id, name, icon and default flag with its
 * EnvironmentData.
 */
using System;
using UnityEngine;

namespace Elrenex.Shared.Datas
{
    [Serializable]
    public struct EnvironmentObject
    {
        public string id;
        public string name;
        public string icon;

        public bool isDefault;

        public EnvironmentData data;
    }
}
