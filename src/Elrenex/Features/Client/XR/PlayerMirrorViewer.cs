/*
 * Shows and hides a mirror in front of the player's root transform. Player controller input is
 * blocked through ClientRunner while the mirror is shown. A single mirror instance is reused
 * across calls and destroyed when hidden. The face-only mode shifts the reflecting plane so that
 * only the upper body is framed. Menu items call ShowMirror for testing in the editor.
 */
using Elrenex.Features.Client.Runner;
using Elrenex.Core.Ioc;
using UnityEngine;
using VContainer;

namespace Elrenex.Features.Client.XR
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class PlayerMirrorViewer : MonoBehaviour
    {
        [SerializeField] private GameObject _mirrorPrefab;
        [SerializeField] private Transform _kccTransform;
        [Inject] [SerializeField] private ClientRunner _clientRunner;
        
        private const float MIRROR_DISTANCE = 2.3f;
        private const float MIRROR_HEIGHT = 1.3f;
        private GameObject _goMirror;
        private void Awake()
        {
            if (_kccTransform == null)
            {
                // Without an assigned root, the mirror is placed relative to this component's own
                // transform.
                _kccTransform = transform;
            }
        }
        
        [ContextMenu("TestShowMirrorFaceOnly")]
        public void TestShowMirrorFaceOnly()
        {
            ShowMirror(true, true);
        }
        
        [ContextMenu("TestShowMirror")]
        public void TestShowMirror()
        {
            ShowMirror(true);
        }
        
        [ContextMenu("TestHideMirror")]
        public void TestHideMirror()
        { 
            ShowMirror(false);
        }

        public void ShowMirror(bool isShow, bool isShowFaceOnly = false)
        {
            // The input block follows isShow, so hiding the mirror releases it again. Without an
            // injected ClientRunner, input is left alone.
            if (_clientRunner != null)
                _clientRunner.BlockPlayerInputFromController(isShow);
            
            if (isShow)
            {
                if(_goMirror == null)
                    _goMirror = Instantiate(_mirrorPrefab, transform, false);
            
                // Pointing the mirror against the player's forward direction makes it face back
                // toward the player.
                _goMirror.transform.forward = -_kccTransform.forward;
                //Set Face Only
                
                var mirrorPlane = _goMirror.transform.GetChild(0).transform.GetChild(0);
                mirrorPlane.localPosition = isShowFaceOnly? new Vector3(1.4f, 1.4f, mirrorPlane.localPosition.z) : Vector3.zero;

                // For example, a player at the origin facing +Z gets a mirror at (0, 1.3, 2.3).
                var pos = _kccTransform.position + _kccTransform.forward * MIRROR_DISTANCE;
                pos.y += MIRROR_HEIGHT;
                _goMirror.transform.position = pos;
            }
            else
            {
                if(_goMirror != null)
                    Destroy(_goMirror);
            }
        }
    }
}
