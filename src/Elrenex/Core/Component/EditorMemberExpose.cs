/*
 * Two-value choice between exposing all members or only properties.
 */
namespace Elrenex.Core.Component
{
    public enum EditorMemberExpose
    {
        ALL,
        PROPERTY
    }
}
