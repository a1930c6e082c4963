/*
 * Settings asset for the static color effect. It holds a fixed color that defaults to white and a
 * random-color flag that defaults to on.
 */
#region

using UnityEngine;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(
        fileName = "StaticColorEffectSettings",
        menuName = "StageLight/Effect Settings/Color/Static Color",
        order = 10)]
    public partial class StaticColorEffectSettings : EffectSettings
    {
        public override EffectType EffectType => EffectType.ColorEffectType;
        public override ColorEffectType ColorEffectType => ColorEffectType.StaticColor;

        public Color staticColor = Color.white;
        public bool randomColor = true;

        /// <summary>
        /// Copies the color, the random flag and perBeamColor only onto another static color
        /// settings object; other targets are ignored.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is StaticColorEffectSettings colorTarget)
            {
                colorTarget.staticColor = staticColor;
                colorTarget.randomColor = randomColor;
                colorTarget.perBeamColor = perBeamColor;
            }
        }
    }
}
