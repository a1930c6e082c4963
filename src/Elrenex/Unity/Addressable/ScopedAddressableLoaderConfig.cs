using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Unity.Addressable
{
    /// <summary>
    /// Component that supplies the resolvers ScopedAddressableLoader registers when it starts.
    /// </summary>
    public abstract class ScopedAddressableLoaderConfig : MonoBehaviour
    {
        public abstract List<IRegistryResolver> GetRegistryResolvers();
    }
}
