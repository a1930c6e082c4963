/*
 * Carries per-object metadata, a parent id, two flags and a tag list, as a data-contract
 * component; OutboundMessage reads its Id to fill a message's target object id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Meta : BaseComponent
    {
        [DataMember()]
        public string parentId; // deprecated handle by real time sync
        [EditorMember] [DataMember] public bool IsDjGroup;
        [EditorMember] [DataMember()] public bool IsGrabbable;
        [DataMember()] [EditorMember] public List<string> tags = new List<string>();

        public Meta()
        {
        }
    }
}
