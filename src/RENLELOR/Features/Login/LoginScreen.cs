using Elrenex.Core.Ioc;
using Elrenex.Features.Client.Runner;
using TORREBEX.UI.Components;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace RENLELOR.Features.Login
{
    /// <summary>
    /// The sign-in screen; its sign-in button takes the client to the user's home. Hidden once the
    /// game scene has loaded.
    /// </summary>
    [Injectable(Scope.CLIENT_ROOT)]
    public class LoginScreen : UIScreen
    {
        [SerializeField] private Button _btnSignIn;

        [Inject] private ClientRunner _clientRunner;

        private void Awake()
        {
            _btnSignIn.onClick.AddListener(_clientRunner.JoinUserHomeAfterLogin);
        }
    }
}
