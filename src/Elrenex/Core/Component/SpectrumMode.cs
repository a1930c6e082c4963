/*
 * Three choices for the spectrum band: bass, mid or treble.
 */
namespace Elrenex.Core.Component
{
    public enum SpectrumMode
    {
        BASS,
        MID,
        TREBLE
    }
}
