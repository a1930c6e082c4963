/*
 * Scope names as compile-time constants, usable anywhere a constant is required, such as attribute
 * arguments.
 */
namespace Elrenex.Core.VContainer.Demo
{
    public static class Scopes
    {
        public const string MyScope1 = "MyScope1";
        public const string MyScope2 = "MyScope2";
    }
}
