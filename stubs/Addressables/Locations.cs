// Stand-in for Unity Addressables' locations, locators and provider data: a catalog's keys mapped to asset and bundle locations.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
        string PrimaryKey { get; }
        IList<IResourceLocation> Dependencies { get; }
        object Data { get; }
        Type ResourceType { get; }
    }

    public class ResourceLocationBase : IResourceLocation
    {
        /// <summary>
        /// Unlike Addressables, whose constructor takes a provider id and a params array of
        /// dependencies and leaves Data to be set later, this stub takes Data and a dependency list
        /// here and has no provider id; a null list becomes an empty one.
        /// </summary>
        public ResourceLocationBase(string primaryKey, string internalId, Type resourceType, object data, IList<IResourceLocation> dependencies)
        {
            PrimaryKey = primaryKey;
            InternalId = internalId;
            ResourceType = resourceType;
            Data = data;
            Dependencies = dependencies ?? new List<IResourceLocation>();
        }

        public string InternalId { get; }
        public string PrimaryKey { get; }
        public IList<IResourceLocation> Dependencies { get; }
        public object Data { get; }
        public Type ResourceType { get; }
        public override string ToString() => InternalId;
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    using UnityEngine.SceneManagement;

    public class AssetBundleRequestOptions
    {
        public string Hash { get; set; }
        public string BundleName { get; set; }
        public long BundleSize { get; set; }
    }

    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    /// <summary>The locator a loaded catalog adds: its keys and their locations.</summary>
    public class ResourceLocationMap : IResourceLocator
    {
        readonly Dictionary<object, List<IResourceLocation>> locations = new();

        public IEnumerable<object> Keys => locations.Keys;

        public void Add(object key, IResourceLocation location)
        {
            if (!locations.TryGetValue(key, out var list)) locations[key] = list = new List<IResourceLocation>();
            list.Add(location);
        }

        public bool Locate(object key, Type type, out IList<IResourceLocation> found)
        {
            found = null;
            if (key == null || !locations.TryGetValue(key, out var all)) return false;
            var matching = all.FindAll(l => type == null || type == typeof(object) || type.IsAssignableFrom(l.ResourceType));
            if (matching.Count == 0) return false;
            found = matching;
            return true;
        }
    }
}
