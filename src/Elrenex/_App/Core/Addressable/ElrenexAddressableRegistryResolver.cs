/*
 * Holds an in-memory map from package identifier to catalog URL, which the scoped loader consults
 * to find a package's catalog. Callers fill it through Register on the shared Instance. Lookups
 * only read the map and never fetch anything.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Elrenex.Unity.Addressable;

namespace Elrenex._App.Core.Addressable
{
    public class ElrenexAddressableRegistryResolver : IRegistryResolver
    {
        public static readonly ElrenexAddressableRegistryResolver Instance = new ElrenexAddressableRegistryResolver();

        private readonly ConcurrentDictionary<string, string> _catalogUrlsByPackageIdentifier = new ConcurrentDictionary<string, string>();

        private ElrenexAddressableRegistryResolver()
        {
        }

        public void Register(string packageIdentifier, string catalogUrl)
        {
            // Null or empty inputs are ignored, and registering an identifier again replaces its
            // URL.
            if (string.IsNullOrEmpty(packageIdentifier) || string.IsNullOrEmpty(catalogUrl))
            {
                return;
            }

            _catalogUrlsByPackageIdentifier[packageIdentifier] = catalogUrl;
        }

        public bool TryResolve(ScopedKey scopedKey, out string catalogUrl)
        {
            catalogUrl = null;
            // A null scoped key gives false, with catalogUrl left null.
            return scopedKey != null && _catalogUrlsByPackageIdentifier.TryGetValue(scopedKey.GetPackageIdentifier(), out catalogUrl);
        }

        public Task<string> PrefetchAsync(string packageIdentifier)
        {
            // Resolves at once from the map, so an unknown identifier gives a completed task
            // holding null.
            _catalogUrlsByPackageIdentifier.TryGetValue(packageIdentifier, out var catalogUrl);
            return Task.FromResult(catalogUrl);
        }

        public void ClearCache()
        {
            _catalogUrlsByPackageIdentifier.Clear();
        }
    }
}
