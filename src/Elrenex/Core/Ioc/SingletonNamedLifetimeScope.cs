using System.Reflection;
using UnityEngine;
using VContainer.Unity;

namespace Elrenex.Core.Ioc
{
    /// <summary>
    /// A lifetime scope with one live instance per type and a name. When it builds (its Awake runs before the
    /// scene's other components), it injects every scene component marked [Injectable] with its name, so those
    /// components can use their [Inject] fields from their own Awake.
    /// </summary>
    public abstract class SingletonNamedLifetimeScope<T> : LifetimeScope where T : SingletonNamedLifetimeScope<T>
    {
        public static T Instance { get; private set; }

        /// <summary>The name [Injectable] uses for this scope: the scope's type name unless a Scope value names it.</summary>
        public virtual string ScopeName => typeof(T).Name;

        protected override void Awake()
        {
            Instance = (T)this;
            base.Awake();
            foreach (var component in FindObjectsOfType<MonoBehaviour>(true))
            {
                if (component.GetType().GetCustomAttribute<InjectableAttribute>()?.ScopeName == ScopeName)
                    Container.Inject(component);
            }
        }
    }
}
