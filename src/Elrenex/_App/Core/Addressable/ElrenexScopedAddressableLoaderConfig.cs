/*
 * Gives the scoped loader exactly one resolver, the shared
 * ElrenexAddressableRegistryResolver.Instance, so URLs registered there are the ones the loader
 * resolves.
 */
using System.Collections.Generic;
using Elrenex.Unity.Addressable;

namespace Elrenex._App.Core.Addressable
{
    public class ElrenexScopedAddressableLoaderConfig : ScopedAddressableLoaderConfig
    {
        public override List<IRegistryResolver> GetRegistryResolvers()
        {
            return new List<IRegistryResolver>
            {
                ElrenexAddressableRegistryResolver.Instance
            };
        }
    }
}
