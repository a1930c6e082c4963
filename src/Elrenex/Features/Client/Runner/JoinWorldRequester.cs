using System;
using System.Threading.Tasks;
using Elrenex.Core.Log;
using Elrenex.Service.Worlds;
using Elrenex.Shared.Datas;
using Elrenex.Shared.Utils;

namespace Elrenex.Features.Client.Runner
{
    /// <summary>
    /// Asks to be taken to another world: through the master server (the session then comes as a
    /// match-found notification), or straight into a known session.
    /// </summary>
    public class JoinWorldRequester
    {
        /// <summary>Raised with the world id once a join request went out.</summary>
        public static event Action<string> OnSendJoinWorldSuccess;

        private readonly WorldServiceClient _worldServiceClient;
        private readonly ClientRunner _clientRunner;

        public JoinWorldRequester(WorldServiceClient worldServiceClient, ClientRunner clientRunner)
        {
            _worldServiceClient = worldServiceClient;
            _clientRunner = clientRunner;
        }

        public Task<WorldData> GetWorldInfoById(string worldId)
        {
            return _worldServiceClient.GetWorldByID(worldId);
        }

        public async void SendJoinWorldRequest(WorldData worldData)
        {
            var region = await _clientRunner.GetRegion();
            _clientRunner.JoinCustomWorld(region, worldData.WorldId,
                () => LogHelper.LogError($"[JoinWorldRequester] The master server refused to join [{worldData.WorldId}]"));
            OnSendJoinWorldSuccess?.Invoke(worldData.WorldId);
        }

        public async Task<bool> SendJoinWorldViaSession(string session)
        {
            var success = await _clientRunner.StartClientAsync(session, true);
            if (success)
                OnSendJoinWorldSuccess?.Invoke(GlobalHelper.GetWorldId(session));
            return success;
        }
    }
}
