/*
 * Holds the list of handler records for a component. Each record keeps a back-link to the list
 * that holds it. That link is not written to JSON, and InboundMessageHandlerJsonConverter restores
 * it after reading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elrenex.Core.Component
{
    [Serializable]
    public class InboundMessageHandler
    {
        [EditorMember]
        [JsonProperty("records")]
        public List<InboundMessageHandlerRecord> Records = new List<InboundMessageHandlerRecord>();
    }

    [Serializable]
    public class InboundMessageHandlerRecord
    {
        /// <summary>
        /// Ignored in JSON, so the record does not write its owner back out and cause a loop. It is
        /// set again when the records are read.
        /// </summary>
        [JsonIgnore]
        public InboundMessageHandler Target;

        [EditorMember]
        public string handler = "";
         
        [EditorMember]
        public List<string> messages =  new List<string>();

        /// <summary>
        /// The parameterless constructor lets Json.NET create records, leaving Target null until
        /// the converter sets it.
        /// </summary>
        public InboundMessageHandlerRecord()
        {
            
        }

        public InboundMessageHandlerRecord(InboundMessageHandler target)
        {
            Target = target;
        }
    }
}
