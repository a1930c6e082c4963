/*
 * Holds the sweep's origin and target speeds and ranges, plus the transition time, as settable
 * properties.
 */
namespace Elrenex.Features.Client.StageLight
{
    public class ScannerSweepParameters
    {
        public float SweepSpeedOrigin { get; set; }
        public float SweepSpeedTarget { get; set; }
        public float SweepRangeOrigin { get; set; }
        public float SweepRangeTarget { get; set; }
        public float TransitionTime { get; set; }
    }
}
