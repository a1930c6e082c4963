/*
 * Adds a serialized list of colors, empty on a new asset, to the partial PingPong color settings
 * class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public partial class PingPongColorEffectSettings : EffectSettings
    {
        [Header("PingPong Color Settings")]
        [SerializeField] public List<Color> colors = new();
    }
}
