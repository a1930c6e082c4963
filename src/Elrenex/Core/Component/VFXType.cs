/*
 * Three effect kinds: smoke, fire or fireworks.
 */
namespace Elrenex.Core.Component
{
    public enum VFXType
    {
        SMOKE,
        FIRE,
        FIRE_WORKS
    }
}
