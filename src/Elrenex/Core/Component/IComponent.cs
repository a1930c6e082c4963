/*
 * Contract for configurable components that also carry a settable string identifier.
 */
namespace Elrenex.Core.Component
{
    public interface IComponent: IConfigableComponent
    {
        string Id { get; set; }
    }
}
