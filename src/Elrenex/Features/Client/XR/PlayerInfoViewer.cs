/*
 * Registered for injection in the client root scope, this holds the right-hand XR ray interactor
 * and its activate action. Its handler for that action checks whether the ray's 3D hit is a
 * collider on the Player layer. Hits are ignored while the ray is over UI.
 */
using Elrenex.Core.Ioc;
using Elrenex.Core.Log;
using Elrenex.Features.Server.Sync;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.VContainer;
using Elrenex.Shared.Web.MemberInfo;
using VContainer;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit;

namespace Elrenex.Features.Client.XR
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class PlayerInfoViewer : MonoBehaviour
    {
        [SerializeField] private XRRayInteractor _rightRayInteractor;
        [SerializeField] private InputActionReference _rightRayActivate;
        /// <summary>
        /// Looked up through InGameLifeTimeScope.Instance each time it is read, so it reflects the
        /// current scope rather than one stored earlier.
        /// </summary>
        private InGamePresenter _inGamePresenter => InGameLifeTimeScope.Instance.InGamePresenter;

        [Inject] [SerializeField] private ClientDataStorage _clientDataStorage;
        private RaycastHit _currentRaycastHit;

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        private void OnRightRayActivate(InputAction.CallbackContext obj)
        {
            // The UI check comes first, so a ray pointing at a panel never reaches a player
            // standing behind it.
            if (_rightRayInteractor.IsOverUIGameObject())
            {
                return;
            }

            if (_rightRayInteractor.TryGetCurrent3DRaycastHit(out _currentRaycastHit))
            {
                if (_currentRaycastHit.collider != null &&
                    _currentRaycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Player"))
                {
                    var itemGameObject = _currentRaycastHit.collider.gameObject;
                }
            }
        }
    }
}
