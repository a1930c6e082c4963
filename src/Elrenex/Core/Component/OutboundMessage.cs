/*
 * Describes one message to send: its content and message text, a target given as an object
 * reference or as ids, and a broadcast mode with a range and tags. Setting targetObject derives
 * both target ids from the assigned object. The JsonIgnore members keep object references out of
 * JSON, so only the ids travel.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Elrenex.Core.Component.OutboundMessageHandler;

namespace Elrenex.Core.Component
{
    [Serializable]
    public class OutboundMessage
    {
        [EditorMember]
        public string content;
        [JsonIgnore] public UnityEngine.Object _targetObject;
        public string targetObjectId;     // id of target object to send message, deprecated by real time sync
        public string targetComponentId;  // id of target component to send message
        [EditorMember]
        public string targetObjectArgs;   // deprecated, now target with id

        [EditorMember]
        public string message;
        [EditorMember]
        public SendTargetType broadcastType;
        /// <summary>
        /// Range(10, 100) limits the value in the Unity inspector only; code or deserialized data
        /// can still assign any int.
        /// </summary>
        [Range(10, 100)]
        [EditorMember]
        public int broadcastRange;
        [EditorMember]
        public List<string> broadcastTags = new List<string>();
        [EditorMember]
        public UnityEngine.Object test;
        public string sendTrigger = "";
        [JsonIgnore]
        public OutboundMessageHandler Target;

        public OutboundMessage() { }

        public OutboundMessage(OutboundMessageHandler target)
        {
            Target = target;
        }

        [JsonIgnore]
        public UnityEngine.Object targetObject
        {
            get => _targetObject;
            set
            {
                _targetObject = value;
                // Meta is looked up on the object as a GameObject, otherwise as a Component;
                // assigning null leaves both ids null.
                var targetObjectMeta = (_targetObject as UnityEngine.GameObject)?.GetComponent<Meta>() ?? (_targetObject as UnityEngine.Component)?.GetComponent<Meta>();
                targetObjectId = targetObjectMeta?.Id;
                // targetComponentId is set only when the assigned object itself implements
                // IComponent.
                var targetObjectComponent = _targetObject as IComponent;
                targetComponentId = targetObjectComponent?.Id;
            }

        }
    }
}
