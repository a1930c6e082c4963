using UnityEngine.ResourceManagement.AsyncOperations;

namespace Elrenex.Unity.Addressable
{
    /// <summary>
    /// A loaded asset with the handle that keeps it loaded; the caller releases the handle.
    /// </summary>
    public class LoadAssetResult<TObject>
    {
        public readonly TObject asset;
        public readonly AsyncOperationHandle<TObject> handle;

        public LoadAssetResult(TObject asset, AsyncOperationHandle<TObject> handle)
        {
            this.asset = asset;
            this.handle = handle;
        }
    }
}
