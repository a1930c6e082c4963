/*
 * A scope type whose container supplies one shared HelloService1 to anything resolved through it.
 */
using Elrenex.Core.Ioc;
using VContainer;

namespace Elrenex.Core.VContainer.Demo
{
    public class LifetimeScope1 : SingletonNamedLifetimeScope<LifetimeScope1>
    {
        protected override void Configure(IContainerBuilder builder)
        {
            // With Singleton lifetime, the factory's instance is reused on every later resolve.
            builder.Register<HelloService1>(container => new HelloService1(), Lifetime.Singleton);
        }
    }
}
