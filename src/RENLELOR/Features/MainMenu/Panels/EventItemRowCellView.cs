/*
 * Represents one event item inside a category row. It references its container, a like button,
 * hover, selected and normal sprites, and the EventItemViewModel that carries the item's bindable
 * data, which it exposes read-only. The window manager, popup manager, API client, client data
 * storage and interaction service client are supplied by injection in the client-root scope.
 */
using EnhancedUI.EnhancedScroller;
using Elrenex.Core.Ioc;
using TORREBEX.UI.Management;
using RENLELOR.Datas;
using RENLELOR.Features.Datas;
using RENLELOR.Features.MainMenu.Controllers;
using RENLELOR.Features.MainMenu.Datas;
using RENLELOR.Features.Popups;
using RENLELOR.Features.MainMenu.Scroller;
using UnityEngine;
using UnityEngine.UI;
using Elrenex.Shared.DataStorage;
using VContainer;
using TMPro;
using DG.Tweening;
using TORREBEX.UI.Features.Popups;
using Elrenex.Core.Net.Rest;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.ElrenexApiSdk.Api;
using Elrenex.Service.Interaction;
using Elrenex.Shared.Datas;
using TORREBEX.UI.Features.MainMenu.Datas;

namespace RENLELOR.Features.MainMenu.Panels
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class EventItemRowCellView : MonoBehaviour
    {
        [SerializeField] private GameObject _container;

        [SerializeField] private Button _btnLikeAvatar;

        [SerializeField] private EventItemViewModel _eventItemViewModel;
        
        [SerializeField] private Sprite _spriteItemHover;
        [SerializeField] private Sprite _spriteItemSelected;
        [SerializeField] private Sprite _spriteItemNormal;
        
        [Inject] private WindowManager _windowManager;
        
        [Inject] private PopupManager _popupManager;
        
        [Inject] private Elrenex.Core.ElrenexApiSdk.ElrenexApi _elrenexApi;
        
        [Inject] private ClientDataStorage _clientDataStorage;
        
        [Inject] private InteractionServiceClient _interactionServiceClient;

        /// <summary>
        /// Read-only access to the serialized view model, which is assigned through serialization
        /// rather than in code.
        /// </summary>
        public EventItemViewModel EventItemViewModel => _eventItemViewModel;
    }
}
