using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the static color effect, holding per-beam colors.
    /// </summary>
    /// <summary>
    /// Configuration settings for applying a static color effect to light beams,
    /// with per-beam colors.
    /// </summary>
    public partial class StaticColorEffectSettings : EffectSettings
    {
        public ColorFrequency perBeamColor = new ColorFrequency();
    }
}
