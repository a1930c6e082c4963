using System;
using Fusion;

namespace Elrenex.Features.Server.Sync
{
    /// <summary>
    /// The room's shared state about its players: who holds control authority (e.g. over the music).
    /// </summary>
    public class UsersRoomManager : NetworkBehaviour
    {
        private PlayerRef _controlAuthority;

        public event Action<PlayerRef> OnChangeControlAuthority;

        public PlayerRef ControlAuthority
        {
            get => _controlAuthority;
            set
            {
                if (_controlAuthority.Equals(value))
                    return;
                _controlAuthority = value;
                OnChangeControlAuthority?.Invoke(value);
            }
        }
    }
}
