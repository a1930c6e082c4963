using System;
using Elrenex.Core.Ioc;
using Elrenex.Features.Client;
using Elrenex.Features.Client.Runner;
using Elrenex.Service.Interaction;
using Elrenex.Shared.DataStorage;
using UnityEngine;
using VContainer;

namespace Elrenex._App.Core.Shared.USER_HOME.Scripts
{
    /// <summary>
    /// The root of the user's home world. When the home starts it marks the client as at home and
    /// raises OnJoinUserHome; it hands the client's services to the home's components.
    /// </summary>
    [Injectable(Scope.CLIENT_ROOT)]
    public class UserHomeLoader : MonoBehaviour
    {
        public static event Action OnJoinUserHome;

        [Inject] private InteractionServiceClient _interactionServiceClient;
        [Inject] private JoinWorldRequester _joinWorldRequester;
        [Inject] private ClientDataStorage _clientDataStorage;

        public InteractionServiceClient InteractionServiceClient => _interactionServiceClient;
        public JoinWorldRequester JoinWorldRequester => _joinWorldRequester;

        private void Awake()
        {
            // The home loads after the client scene built its scope, so it asks the scope itself.
            if (_clientDataStorage == null && ClientRootLifetimeScope.Instance != null)
                ClientRootLifetimeScope.Instance.Container.Inject(this);
        }

        private void Start()
        {
            if (_clientDataStorage != null)
                _clientDataStorage.IsInUserHome = true;
            OnJoinUserHome?.Invoke();
        }
    }
}
