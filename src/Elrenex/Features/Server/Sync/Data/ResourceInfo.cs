/*
 * A plain holder for one url string, without the Serializable attribute.
 */
namespace Elrenex.Features.Server.Sync.Data
{
    public class ResourceInfo
    {
        public string url;
    }
}
