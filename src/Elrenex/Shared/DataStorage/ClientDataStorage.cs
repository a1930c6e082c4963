using Elrenex.Shared.Datas;

namespace Elrenex.Shared.DataStorage
{
    /// <summary>
    /// Where the client is now: in the user's home or in a world, and which one.
    /// </summary>
    public class ClientDataStorage
    {
        public bool IsInUserHome { get; set; }
        public string CurrentWorldId { get; set; }
        public WorldData CurrentWorld { get; private set; }

        public void SetCurrentWorld(WorldData worldData)
        {
            CurrentWorld = worldData;
            CurrentWorldId = worldData?.WorldId;
        }
    }
}
