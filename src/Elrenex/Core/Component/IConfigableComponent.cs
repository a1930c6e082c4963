namespace Elrenex.Core.Component
{
    /// <summary>
    /// Marks the types the editor and the reflection helpers treat as configurable components.
    /// </summary>
    public interface IConfigableComponent
    {
    }
}
