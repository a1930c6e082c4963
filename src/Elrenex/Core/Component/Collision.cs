/*
 * Collision component settings: on, trigger mode and gravity, with tagged trigger and handler
 * methods. It also overrides the area-message hook from StandardComponent. The class declared in
 * this namespace takes precedence over UnityEngine.Collision inside this file.
 */
using System.Runtime.Serialization;
using UnityEngine;


namespace Elrenex.Core.Component
{
    /// <summary>
    /// The [DataContract] makes the serialization opt-in per [DataMember].
    /// </summary>
    [DataContract]
    public class Collision : StandardComponent
    {
        [DataMember]
        [EditorMember]
        public bool isOn;

        /// <summary>
        /// Serialized and shown in the editor.
        /// </summary>
        [DataMember]
        [EditorMember]
        public bool isTrigger;

        /// <summary>
        /// 是否受重力影响
        /// </summary>
        [DataMember]
        [EditorMember]
        public bool isGravity;

        // 输出渠道 -------------------------------
        [OutboundMessageTrigger]
        public void OnEventStart()
        {
        }

        [OutboundMessageTrigger]
        public void OnEventStop()
        {
        }


        // 输入渠道 ------------------------------
        [InboundMessageHandler]
        public void OnTriggerStart(string isOn)
        {
            // Writes to the Unity console each time it is called.
            UnityEngine.Debug.Log("OnTriggerStart called");
        }


        [InboundMessageHandler]
        public void OnTriggerStop()
        {
            UnityEngine.Debug.Log("OnTriggerStop called");
        }

        [InboundMessageHandler]
        public void OnTriggerReset()
        {

        }

        [InboundMessageHandler]
        public void OnTriggerUpdateSetting()
        {

        }

       
        /// <summary>
        /// Passes the message straight to the base class, so behaviour is the same as
        /// StandardComponent's.
        /// </summary>
        public override void OnAreaMessageReceived(string message)
        {
            base.OnAreaMessageReceived(message);
        }
    }
}
