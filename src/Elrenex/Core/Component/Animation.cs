/*
 * Animation component data: an on/off flag, an animation type and clip data, plus methods tagged
 * as outbound triggers or inbound handlers. The alias makes "Animation" in this file mean this
 * class, not UnityEngine.Animation.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Animation = Elrenex.Core.Component.Animation;

namespace Elrenex.Core.Component
{
    /// <summary>
    /// Because of [DataContract], Json.NET and DataContractSerializer serialize only the members
    /// marked [DataMember].
    /// </summary>
    [DataContract]
    public class Animation : StandardComponent
    {
        /// <summary>
        /// [EditorMember] with no argument leaves EditorMemberAttribute.Name null.
        /// </summary>
        [DataMember]
        [EditorMember]
        public bool isOn;

        /// <summary>
        /// 动画类型
        /// </summary>
        [DataMember]
        [EditorMember("Animation type")]
        public string animationType;

        /// <summary>
        /// 动画数据
        /// </summary>
        [DataMember]
        [EditorMember("Animation clips")]
        public AnimationSyncData[] animationClips = Array.Empty<AnimationSyncData>();

        // 输出渠道 -------------------------------
        [OutboundMessageTrigger]
        public void OnEventStart()
        {

        }
        /// <summary>
        /// These methods are grouped by the section comments as outbound triggers and inbound
        /// handlers.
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
        /// The [InboundMessageHandler] tag resolves to InboundMessageHandlerAttribute, because the
        /// class with the shorter name is not an Attribute.
        /// </summary>
        [InboundMessageHandler]
        public void OnTriggerStop()
        {
        }
        [InboundMessageHandler]
        public void OnTriggerReset()
        {
        }

        /// <summary>
        /// 改变动画
        /// </summary>
        [InboundMessageHandler]
        public void OnTriggerChangeAnimation(string animation, float speed = 1)
        {
        }
    }
}
