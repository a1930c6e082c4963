namespace Elrenex.Core.Download.Request
{
    /// <summary>
    /// The bundles of one addressable asset of a catalog.
    /// </summary>
    public class AddressableDownloadRequest : DownloadRequest
    {
        public AddressableDownloadRequest(string catalogAlias, string key)
        {
            CatalogAlias = catalogAlias;
            Key = key;
        }

        public string CatalogAlias { get; }
        public string Key { get; }
        public override string Name => Key;
    }
}
