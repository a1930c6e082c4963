/*
 * Four movement shapes: fixed point, sphere, cube or circle.
 */
namespace Elrenex.Core.Component
{
    public enum MovementType
    {
        FIXED_POINT,
        SPHERE,
        CUBE,
        CIRCLE
    }
}
