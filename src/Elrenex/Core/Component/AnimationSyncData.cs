/*
 * Plain serializable value that carries a resource id, an animation clip name, a playback speed
 * and a default flag.
 */
using System;

namespace Elrenex.Core.Component
{
    [Serializable]
    public struct AnimationSyncData
    {
        public string resourceId;
        public string animationClipName;
        public float animationSpeed;
        public bool isDefault;
    }
}
