// Stand-in for VContainer (DI for Unity): a small working container — registrations by factory, type or instance,
// singleton lifetimes, parent fallback, [Inject] on fields, properties and methods (base classes too).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VContainer
{
    /// <summary>
    /// Only Singleton exists in this stub; VContainer also has Transient and Scoped lifetimes.
    /// </summary>
    public enum Lifetime { Singleton }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class InjectAttribute : Attribute { }

    public class VContainerException : Exception
    {
        /// <summary>
        /// This stub drops the type argument; VContainer keeps it in the exception's InvalidType
        /// property.
        /// </summary>
        public VContainerException(Type type, string message) : base(message) { }
    }

    public interface IObjectResolver
    {
        object Resolve(Type type);
        void Inject(object instance);
    }

    public interface IContainerBuilder
    {
        void Register(Type type, Func<IObjectResolver, object> factory, Lifetime lifetime);
    }

    public static class ContainerBuilderExtensions
    {
        public static void Register<T>(this IContainerBuilder builder, Func<IObjectResolver, T> factory, Lifetime lifetime)
            => builder.Register(typeof(T), r => factory(r), lifetime);

        public static void Register<T>(this IContainerBuilder builder, Lifetime lifetime)
            => builder.Register(typeof(T), r => ((Container)r).Construct(typeof(T)), lifetime);

        public static void RegisterInstance<T>(this IContainerBuilder builder, T instance)
            => builder.Register(typeof(T), r => instance, Lifetime.Singleton);

        /// <summary>A scene component: registered as itself and injected when the container is built.</summary>
        public static void RegisterComponent<T>(this IContainerBuilder builder, T component)
        {
            builder.RegisterInstance(component);
            ((ContainerBuilder)builder).injectOnBuild.Add(component);
        }
    }

    public static class ObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver) => (T)resolver.Resolve(typeof(T));
    }

    public sealed class ContainerBuilder : IContainerBuilder
    {
        readonly Dictionary<Type, (Func<IObjectResolver, object> factory, Lifetime lifetime)> registrations = new();

        public void Register(Type type, Func<IObjectResolver, object> factory, Lifetime lifetime) => registrations[type] = (factory, lifetime);

        internal readonly List<object> injectOnBuild = new();

        public IObjectResolver Build(IObjectResolver parent = null)
        {
            var container = new Container(registrations, parent as Container);
            foreach (var component in injectOnBuild) container.Inject(component);
            return container;
        }
    }

    /// <summary>One singleton per container; what a container lacks it asks its parent for.</summary>
    public sealed class Container : IObjectResolver
    {
        readonly Dictionary<Type, (Func<IObjectResolver, object> factory, Lifetime lifetime)> registrations;
        readonly Dictionary<Type, object> singletons = new();
        readonly Container parent;

        internal Container(Dictionary<Type, (Func<IObjectResolver, object>, Lifetime)> registrations, Container parent)
        {
            this.registrations = new(registrations);
            this.parent = parent;
        }

        public object Resolve(Type type)
        {
            if (type == typeof(IObjectResolver)) return this;
            if (registrations.TryGetValue(type, out var registration))
            {
                if (!singletons.TryGetValue(type, out var instance))
                    singletons[type] = instance = registration.factory(this);
                return instance;
            }
            if (parent != null) return parent.Resolve(type);
            throw new VContainerException(type, $"No such registration of type: {type}");
        }

        internal object Construct(Type type)
        {
            // This stub always takes the public constructor with the most parameters and ignores
            // [Inject] on constructors, whereas VContainer uses the constructor marked [Inject]
            // when there is one.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            Inject(instance);
            return instance;
        }

        public void Inject(object instance)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute))))
                    field.SetValue(instance, Resolve(field.FieldType));
                foreach (var property in type.GetProperties(flags).Where(p => p.IsDefined(typeof(InjectAttribute))))
                    property.SetValue(instance, Resolve(property.PropertyType));
                foreach (var method in type.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    method.Invoke(instance, method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
        }
    }
}

namespace VContainer.Unity
{
    using UnityEngine;

    /// <summary>A scene's container: built in Awake, before the scene's other components (execution order -5000).</summary>
    [DefaultExecutionOrder(-5000)]
    public class LifetimeScope : MonoBehaviour
    {
        /// <summary>The parent scope (set in the scene, as VContainer's parent reference); null for a root.</summary>
        public LifetimeScope parent;

        public IObjectResolver Container { get; private set; }

        protected virtual void Awake() => Build();

        public void Build()
        {
            if (Container != null) return;
            if (parent != null) parent.Build();
            var builder = new ContainerBuilder();
            Configure(builder);
            Container = builder.Build(parent?.Container);
        }

        protected virtual void Configure(IContainerBuilder builder) { }
    }
}
