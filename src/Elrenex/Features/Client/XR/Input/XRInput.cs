/*
 * LocalInputBase is a base for input sources, kept across scene loads, where the first instance to
 * awaken becomes Instance. XRInput attaches to Fusion's NetworkEvents.OnInput. On each input poll
 * it builds a headset sample from the head's local pose and both controllers' data, then hands the
 * sample to Fusion. Its input action assets are enabled with the component and disabled with it.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using UnityEngine.InputSystem;
using Elrenex.Core.Log;
using Elrenex.Core.Ioc;

namespace Elrenex.Features.Client.XR.Input
{
    /// <summary>
    /// Base class for various input methods.
    /// </summary>
    public abstract class LocalInputBase : MonoBehaviour
    {
        public static LocalInputBase Instance;
        public abstract void Setup(NetworkRunner runner);
        protected virtual void Awake()
        {
            // A destroyed instance counts as false under Unity's bool conversion, so a new
            // component can take over after the first one is gone; otherwise duplicates destroy
            // their whole GameObject.
            if (Instance)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            
            DontDestroyOnLoad(gameObject);            
        }
    }
    public partial class XRInput : LocalInputBase
    {
        [SerializeField, Tooltip("Input action assets to affect when inputs are enabled or disabled.")]
        private List<InputActionAsset> ActionAssets;
        [SerializeField] public LocalController LeftController;
        [SerializeField] public LocalController RightController;
        [SerializeField] public Transform LocalHeadTransform;
        [SerializeField] Camera Camera;

        /// <summary>
        /// The runner must carry a NetworkEvents component. Each call adds another listener, so
        /// calling it twice would build two samples per poll.
        /// </summary>
        public override void Setup(NetworkRunner runner)
        {
            runner.GetComponent<NetworkEvents>().OnInput.AddListener(OnInput);
        }

        private void OnEnable()
        {
            EnableInput();
        }

        private void OnDisable()
        {
            DisableInput();
        }

        public void EnableInput()
        {
            if (ActionAssets == null) return;
            foreach (var asset in ActionAssets)
            {
                if (asset != null)
                {
                    asset.Enable();
                }
            }
        }
        
        public void DisableInput()
        {
            // Only the singleton disables the shared assets. A duplicate still gets OnDisable when
            // Awake destroys it, and this check stops it from switching off input for the live
            // instance.
            if(Instance != this)
                return;
            
            if (ActionAssets == null) return;
            foreach(var asset in ActionAssets)
            {
                if(asset != null)
                {
                    asset.Disable();
                }
            }
        }

        public void OnInput(NetworkRunner runner, NetworkInput inputContainer)
        {
            // A new sample is created on each poll, so nothing from the previous tick carries
            // over.
            CurrentHeadsetInput = new();
            CurrentHeadsetInput.HeadPosition = LocalHeadTransform.localPosition;
            CurrentHeadsetInput.HeadRotation = LocalHeadTransform.localRotation;  

            // For each hand, OnInput writes the pose and states before GetData reads them.
            // ResetData follows GetData, so collected actions are sent on one tick only.
            LeftController.OnInput(runner);
            CurrentHeadsetInput.Left = LeftController.GetData();
            LeftController.ResetData();
            RightController.OnInput(runner);
            CurrentHeadsetInput.Right = RightController.GetData();
            RightController.ResetData();

            inputContainer.Set(CurrentHeadsetInput);
        }
    }
}
