/*
 * Settings asset for the ping-pong color effect. It carries a start color, an end color, a
 * random-mode flag that defaults to on, and a colors value.
 */
#region

using UnityEngine;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(
        fileName = "PingPongColorEffectSettings",
        menuName = "StageLight/Effect Settings/Color/PingPong Color",
        order = 12)]
    public partial class PingPongColorEffectSettings : EffectSettings
    {
        public override EffectType EffectType => EffectType.ColorEffectType;
        public override ColorEffectType ColorEffectType => ColorEffectType.PingPongColor;

        public Color startColor = Color.red;
        public Color endColor = Color.blue;

        public bool randomColorMode = true;

        /// <summary>
        /// Copies only when the target is the same settings type. Any other target is left
        /// untouched, so copying across effect types does nothing here.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is PingPongColorEffectSettings pingPongTarget)
            {
                pingPongTarget.startColor = startColor;
                pingPongTarget.endColor = endColor;
                pingPongTarget.randomColorMode = randomColorMode;
                pingPongTarget.colors = colors;
            }
        }
    }
}
