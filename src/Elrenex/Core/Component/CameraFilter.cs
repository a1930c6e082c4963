/*
 * Colour-filter settings component: threshold, intensity, exposure, contrast, filter colour, hue
 * shift and saturation, each serialized and shown in the editor, with tagged trigger and handler
 * methods.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Camera = Elrenex.Core.Component.Camera;

namespace Elrenex.Core.Component
{
    /// <summary>
    /// With [DataContract], only the [DataMember] fields go into JSON.
    /// </summary>
    [DataContract]
    public class CameraFilter : StandardComponent
    {
        [DataMember]
        [EditorMember]
        public bool isOn;

        /// <summary>
        /// 阀值
        /// </summary>

        [DataMember]
        [EditorMember]
        public float threshold;
        /// <summary>
        /// 强度
        /// </summary>
        [DataMember]
        [EditorMember]
        public float intensity;
        /// <summary>
        /// 曝光强度
        /// </summary>
        [DataMember]
        [EditorMember]
        public float postExposure;
        /// <summary>
        /// 对比度
        /// </summary>
        [DataMember]
        [EditorMember]
        public float contrast;

        /// <summary>
        /// Under AppJsonSerializerSettings this Color passes through the registered ColorConverter.
        /// </summary>
        [DataMember]
        [EditorMember]
        public Color filterColor;

        /// <summary>
        /// 色彩位移强度
        /// </summary>
        [DataMember]
        [EditorMember]
        public float hueShift;

        /// <summary>
        /// 饱和度
        /// </summary>
        [DataMember]
        [EditorMember]
        public float saturation;

        // 输出渠道 -------------------------------
        [OutboundMessageTrigger]
        public void OnEventStart()
        {
        }
        /// <summary>
        /// Outbound triggers end here; the handlers below take no arguments.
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
        /// Tags here resolve to InboundMessageHandlerAttribute.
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
        /// Takes no parameters, unlike Camera.OnTriggerUpdateSetting.
        /// </summary>
        [InboundMessageHandler]
        public void OnTriggerUpdateSetting()
        {

        }
    }

}
