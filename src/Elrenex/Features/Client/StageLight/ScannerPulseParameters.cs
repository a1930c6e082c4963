/*
 * Holds pulse speed and intensity bounds as settable properties.
 */
namespace Elrenex.Features.Client.StageLight
{
    public class ScannerPulseParameters
    {
        public float PulseSpeed { get; set; }
        public float MinIntensity { get; set; }
        public float MaxIntensity { get; set; }
    }
}
