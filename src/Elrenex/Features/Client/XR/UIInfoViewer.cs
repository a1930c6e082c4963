/*
 * Registered for injection in the client root scope, this holds left and right XR ray interactors
 * with their activate actions, plus a UI raycast result slot for each hand. It looks up the
 * in-game presenter through InGameLifeTimeScope.Instance each time it is read. Its Update body is
 * empty, so the component does no per-frame work.
 */
using Elrenex.Core.Log;
using Elrenex.Core.Ioc;
using Elrenex.Core.Web;
using Elrenex.Features.Server.Sync;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.VContainer;
using Elrenex.Shared.Web.MemberInfo;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit;

namespace Elrenex.Features.Client.XR
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class UIInfoViewer : MonoBehaviour
    {
        [SerializeField] private XRRayInteractor _rightRayInteractor;
        [SerializeField] private XRRayInteractor _leftRayInteractor;
        [SerializeField] private InputActionReference _rightRayActivate;
        [SerializeField] private InputActionReference _leftRayActivate;

        private InGamePresenter _inGamePresenter => InGameLifeTimeScope.Instance.InGamePresenter;
        private RaycastResult _currentRightRaycastHitUI;
        private RaycastResult _currentLeftRaycastHitUI;
        

        private void Update()
        {
        }
    }
}
