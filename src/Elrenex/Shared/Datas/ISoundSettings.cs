/*
 * Read-only sound settings: looping, volume, pitch variation and the ResourceData they apply to.
 */
using UnityEngine;

namespace Elrenex.Shared.Datas
{
    public interface ISoundSettings
    {
        public bool Loop { get; }
        public float Volume { get; }
        public float PitchVariation { get; }

        public ResourceData Resource { get; }
    }
}
