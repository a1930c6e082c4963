/*
 * Grab settings component with an on/off flag and a weight, serialized and shown in the editor,
 * plus tagged trigger and handler methods.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    /// <summary>
    /// Only members marked [DataMember] are serialized, because of [DataContract].
    /// </summary>
    [DataContract]
    public class Grabbable : StandardComponent
    {
        [DataMember]
        [EditorMember]
        public bool isOn;

        /// <summary>
        /// 重量
        /// </summary>

        [DataMember]
        [EditorMember]
        public Weight weight;



        // 输出渠道 -------------------------------
        [OutboundMessageTrigger]
        public void OnEventStart()
        {
        }
        /// <summary>
        /// Stop trigger; the handlers follow below.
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

        /// <summary>
        /// Handler tags here resolve to InboundMessageHandlerAttribute.
        /// </summary>
        [InboundMessageHandler]
        public void OnTriggerStop()
        {
        }

        /// <summary>
        /// Reset handler, with no parameters.
        /// </summary>
        [InboundMessageHandler]
        public void OnTriggerReset()
        {

        }
    }
}
