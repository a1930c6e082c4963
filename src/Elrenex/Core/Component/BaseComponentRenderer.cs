/*
 * Abstract Unity behaviour that renders one component type and can reload.
 */
using UnityEngine;

namespace Elrenex.Core.Component
{
    public abstract class BaseComponentRenderer<TComponent>: MonoBehaviour, IComponentRenderer<TComponent> where TComponent : IComponent
    {
        public abstract void Render(TComponent component);
        public abstract void Reload();
    }
}
