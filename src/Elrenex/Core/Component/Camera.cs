/*
 * Camera component settings: on/off, an offset, clip distances and field of view, all serialized
 * and shown in the editor, with tagged trigger and handler methods. The alias makes "Camera" mean
 * this class, not UnityEngine.Camera.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Camera = Elrenex.Core.Component.Camera;

namespace Elrenex.Core.Component
{
    /// <summary>
    /// Only the [DataMember] members are written by Json.NET, because the class has [DataContract].
    /// </summary>
    [DataContract]
    public class Camera : StandardComponent
    {
        /// <summary>
        /// Plain bool; under AppJsonSerializerSettings its JSON name stays "isOn".
        /// </summary>
        [DataMember]
        [EditorMember]
        public bool isOn;

        /// <summary>
        /// 距离人物的偏移位置
        /// </summary>
        [DataMember]
        [EditorMember]
        public Vector3 offsetPosition;

        /// <summary>
        /// 近切点距离
        /// </summary>
        [DataMember]
        [EditorMember]
        public float near;

        /// <summary>
        /// 远切点距离
        /// </summary>
        [DataMember]
        [EditorMember]
        public float far;

        /// <summary>
        /// 视野( fieldOfView) = 15 - 60
        /// https://docs.unity3d.com/ScriptReference/Camera-fieldOfView.htm
        /// </summary>
        [DataMember]
        [EditorMember]
        public float fieldOfView;



        // 输出渠道 -------------------------------
        [OutboundMessageTrigger]
        public void OnEventStart()
        {
        }
        /// <summary>
        /// The methods from here down are grouped as outbound triggers and inbound handlers.
        /// </summary>
        [OutboundMessageTrigger]
        public void OnEventStop()
        {
        }


        // 输入渠道 ------------------------------
        [InboundMessageHandler]
        public void OnTriggerStart()
        {
        }

        [InboundMessageHandler]
        public void OnTriggerStop()
        {
        }

        /// <summary>
        /// The methods tagged [InboundMessageHandler] are matched to
        /// InboundMessageHandlerAttribute, not to the InboundMessageHandler class.
        /// </summary>
        [InboundMessageHandler]
        public void OnTriggerReset()
        {

        }

        /// <summary>
        /// 设置镜头参数
        /// </summary>

        [InboundMessageHandler]
        public void OnTriggerUpdateSetting(float near, float far, float fieldOfView)
        {

        }
    }
}
