/*
 * Two beam modes: a picked color or a random color.
 */
namespace Elrenex.Core.Component
{
    public enum LightBeamMode
    {
        PICKED_COLOR,
        RANDOM_COLOR
    }
}
