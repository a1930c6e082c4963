using System.Collections.Generic;
using Elrenex.Features.Client.XR;
using Elrenex.Features.Client.XR.Input;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityStandIn;
using InputAction = UnityEngine.InputSystem.InputAction;
using InputActionAsset = UnityEngine.InputSystem.InputActionAsset;
using InputActionProperty = UnityEngine.InputSystem.InputActionProperty;

namespace Elrenex.Tests.XR
{
    /// <summary>
    /// The player prefab's XR rig, built as a load: XRInput and XrPoseDeviceManager on
    /// the root, an XROrigin with the tracked camera under its offset, and two hands each under its hand root.
    /// Every input action lives in one asset, named "Side/Field" for the controllers and "Head/…" for the camera.
    /// </summary>
    public class XrRig
    {
        public InputActionAsset Asset;
        public readonly Dictionary<string, InputAction> Actions = new Dictionary<string, InputAction>();
        public XRInput Input;
        public XrPoseDeviceManager Manager;
        public XROrigin Origin;
        public Transform CameraOffset;
        public AdvancedTrackedPoseDriver Driver;
        public LocalController Left, Right;

        /// <summary>Builds a rig with its own action asset, or one that shares the asset of another rig.</summary>
        public static XrRig Build(XrRig sharing = null)
        {
            var rig = new XrRig { Asset = sharing?.Asset ?? ScriptableObject.CreateInstance<InputActionAsset>() };
            UnityHost.Load(() => rig.Make());
            return rig;
        }

        private void Make()
        {
            var root = new GameObject("XR Rig");
            Input = root.AddComponent<XRInput>();
            Manager = root.AddComponent<XrPoseDeviceManager>();
            Origin = Child(root.transform, "XR Origin").AddComponent<XROrigin>();
            CameraOffset = Child(Origin.transform, "Camera Offset").transform;
            var head = Child(CameraOffset, "Main Camera");
            Origin.Camera = head.AddComponent<Camera>();
            Driver = head.AddComponent<AdvancedTrackedPoseDriver>();
            Driver.positionInput = new InputActionProperty(Add("Head/Position"));
            Driver.rotationInput = new InputActionProperty(Add("Head/Rotation"));
            UnityHost.SetField(Driver, "_cameraXrOffset", CameraOffset);
            Left = Hand("Left");
            Right = Hand("Right");

            UnityHost.SetField(Input, "ActionAssets", new List<InputActionAsset> { Asset });
            Input.LeftController = Left;
            Input.RightController = Right;
            Input.LocalHeadTransform = head.transform;
            UnityHost.SetField(Manager, "_xrOrigin", Origin);
            UnityHost.SetField(Manager, "_head", head.transform);
            UnityHost.SetField(Manager, "_leftHand", Left.transform);
            UnityHost.SetField(Manager, "_rightHand", Right.transform);
            UnityHost.SetField(Manager, "_xrInput", Input);
        }

        private LocalController Hand(string side)
        {
            var controller = Child(Child(CameraOffset, side + " Hand Root").transform, side + " Hand").AddComponent<LocalController>();
            foreach (var field in typeof(LocalController).GetFields())
                if (field.FieldType == typeof(InputActionProperty))
                    field.SetValue(controller, new InputActionProperty(Add(side + "/" + field.Name)));
            return controller;
        }

        private InputAction Add(string name) => Actions[name] = Asset.AddAction(name);

        private static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
