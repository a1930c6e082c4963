/*
 * Builds per-resource default command message lists from raw JSON component data.
 * DefaultCommandTriggerData walks an array of resource objects and creates one
 * DefaultCommandMessages per element. That object reads four optional string lists from the
 * element's "defaultCommand" object. The parameterless constructors leave every list empty, so an
 * instance can also be filled by a deserializer.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class DefaultCommandTriggerData
    {
        public System.Collections.Generic.List<DefaultCommandMessages> ListDefaultCommandData = new();


        public DefaultCommandTriggerData()
        {
        }

        /// <summary>
        /// For example, with arrayKey "items" and resourceKey "name", the input
        /// {"items":[{"name":"a","defaultCommand":{...}}]} yields one entry whose ResourceName is
        /// "a".
        /// </summary>
        public DefaultCommandTriggerData(JObject componentRawData, string resourceKey, string arrayKey)
        {
            //----default command data 
            if (componentRawData[arrayKey] is JArray jArrayResources)
            {
                foreach (var item in jArrayResources)
                {
                    // The direct cast throws InvalidCastException when an array element is not a
                    // JSON object.
                    var jitem = (JObject)item;

                    // The "as" cast yields null when "defaultCommand" is absent or not an object,
                    // and the message constructor then keeps all four lists empty.
                    var defautlCommandRawData = jitem["defaultCommand"] as JObject;
                    var resourceName = (string)jitem[resourceKey];


                    var defaultCommandMessages = new DefaultCommandMessages(defautlCommandRawData)
                    {
                        ResourceName = resourceName,
                    };

                    ListDefaultCommandData.Add(defaultCommandMessages);
                }
            }
        }
    }

    [Serializable]
    public class DefaultCommandMessages
    {
        public string ResourceName;
        public System.Collections.Generic.List<string> InPlayMessages = new();
        public System.Collections.Generic.List<string> InStopMessages = new();
        public System.Collections.Generic.List<string> OutPlayMessages = new();
        public System.Collections.Generic.List<string> OutStopMessages = new();

        public DefaultCommandMessages()
        {
        }

        public DefaultCommandMessages(JObject jObject)
        {
            // The "??" covers a null jObject, a missing key and an explicit JSON null, so each
            // list is never null after construction.
            InPlayMessages = jObject?["inPlayMessages"]?.ToObject<System.Collections.Generic.List<string>>() ?? new();
            InStopMessages = jObject?["inStopMessages"]?.ToObject<System.Collections.Generic.List<string>>() ?? new();
            OutPlayMessages = jObject?["outPlayMessages"]?.ToObject<System.Collections.Generic.List<string>>() ?? new();
            OutStopMessages = jObject?["outStopMessages"]?.ToObject<System.Collections.Generic.List<string>>() ?? new();
        }
    }
}
