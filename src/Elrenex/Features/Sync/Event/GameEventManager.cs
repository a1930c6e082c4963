using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elrenex.Features.Sync.Event
{
    /// <summary>
    /// Holds the data of the world's synced event objects by id; it is static so it outlives a
    /// scene, and is cleared before the next world is joined.
    /// </summary>
    public class GameEventManager
    {
        public static readonly Dictionary<string, object> DataObjects = new Dictionary<string, object>();

        public Task ClearDataObjectStaticAsync()
        {
            lock (DataObjects)
                DataObjects.Clear();
            return Task.CompletedTask;
        }
    }
}
