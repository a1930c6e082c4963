using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the ping-pong color effect, which moves between the colors in the list.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "PingPongColorEffectSettings",
        menuName = "StageLight/Effect Settings/Color/PingPong Color",
        order = 8)]
    public class PingPongColorEffectSettings : EffectSettings
    {
        [Header("PingPong Color Settings")]
        [SerializeField] public List<Color> colors = new();
        public override EffectType EffectType => EffectType.ColorEffectType;
        public override ColorEffectType ColorEffectType => ColorEffectType.PingPongColor;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is PingPongColorEffectSettings settings)
            {
                settings.colors = colors;
            }
        }
    }
}
