/*
 * Two trigger volume shapes: a box or a sphere.
 */
namespace Elrenex.Core.Component
{
    public enum TriggerEventType
    {
        BOX,
        SPHERE
    }
}
