using System;
using Elrenex.Features.Client.Runner;
using UnityEngine;

namespace Elrenex.Core.Networking.Checker
{
    /// <summary>
    /// Watches the game connection: a lost or failed connection escalates to FusionReconnecting, and
    /// to FusionFailed after more than _maxReconnects failures in a row; a connection resets it to
    /// Connected.
    /// </summary>
    public class NetworkConnectivityChecker : MonoBehaviour
    {
        public enum EscalationState
        {
            Connected,
            FusionReconnecting,
            FusionFailed
        }

        public static event Action<EscalationState> OnEscalateState;

        [SerializeField] private int _maxReconnects = 3;
        private int _failures;

        public EscalationState State { get; private set; }

        private void OnEnable()
        {
            ClientRunner.OnConnected += OnConnected;
            ClientRunner.OnConnectedFailed += OnConnectedFailed;
        }

        private void OnDisable()
        {
            ClientRunner.OnConnected -= OnConnected;
            ClientRunner.OnConnectedFailed -= OnConnectedFailed;
        }

        private void OnConnected()
        {
            _failures = 0;
            Escalate(EscalationState.Connected);
        }

        private void OnConnectedFailed()
        {
            _failures++;
            if (_failures > _maxReconnects)
            {
                Escalate(EscalationState.FusionFailed);
                return;
            }

            Escalate(EscalationState.FusionReconnecting);
        }

        private void Escalate(EscalationState state)
        {
            State = state;
            OnEscalateState?.Invoke(state);
        }
    }
}
