/*
 * Resource reference as plain strings, with the same three fields as ResourceSceneObject.
 */
namespace Elrenex.Shared.Datas
{
    public struct ResourceObjectData
    {
        public string type;
        public string key;
        public string version;
    }
}
