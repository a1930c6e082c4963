using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Configuration settings for applying a static color effect to light beams,
    /// with per-beam colors.
    /// </summary>
    public partial class StaticColorEffectSettings : EffectSettings
    {
        public ColorFrequency perBeamColor = new ColorFrequency();
    }
}
