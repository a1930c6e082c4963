using System.Threading.Tasks;

namespace Elrenex.Unity.Addressable
{
    /// <summary>
    /// Resolves catalog URLs of packages by key.
    /// </summary>
    public interface IRegistryResolver
    {
        /// <summary>
        /// Synchronously resolves a cached catalog URL for a scoped key, or returns false.
        /// </summary>
        bool TryResolve(ScopedKey scopedKey, out string catalogUrl);

        /// <summary>
        /// Fetches the index of a package and caches its catalog URLs.
        /// Returns the root URL of the package's catalog, or null if the package or catalog is unknown.
        /// </summary>
        Task<string> PrefetchAsync(string packageIdentifier);

        /// <summary>Flushes the URL cache.</summary>
        void ClearCache();
    }
}
