/*
 * A scope type whose container supplies one shared HelloService2 to anything resolved through it.
 */
using Elrenex.Core.Ioc;
using VContainer;

namespace Elrenex.Core.VContainer.Demo
{
    public class LifetimeScope2 : SingletonNamedLifetimeScope<LifetimeScope2>
    {
        protected override void Configure(IContainerBuilder builder)
        {
            // With Singleton lifetime, the factory's instance is reused on every later resolve.
            builder.Register<HelloService2>(container => new HelloService2(), Lifetime.Singleton);
        }
    }
}
