/*
 * Contract for rendering one component of a given type and for reloading.
 */
namespace Elrenex.Core.Component
{
    public interface IComponentRenderer<TComponent> where TComponent: IComponent
    {
        void Render(TComponent component);

        void Reload();
    }
}
