using System;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Per-beam colour data held by StaticColorEffectSettings.perBeamColor; nothing reads its
    /// contents yet.
    /// </summary>
    [Serializable]
    public class ColorFrequency
    {
    }
}
