/*
 * Dictionary of property values that also carries a type name under the reserved "@type" key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Elrenex.Core.Models.Project
{
    [Serializable]
    public class Properties : Dictionary<string, Object>
    {
        /// <summary>
        /// The type name is an ordinary entry, so it is serialized along with the other keys.
        /// </summary>
        static string TYPE_KEY = "@type";
         
        [JsonIgnore]
        public string Type
        {
            set
            {
                // Removing first lets repeated sets replace the value instead of throwing on a
                // duplicate key.
                Remove(TYPE_KEY);
                Add(TYPE_KEY, value);
            }
            get
            {
                // Returns null when the key is missing or its value is not a string.
                this.TryGetValue(TYPE_KEY, out var jsonElement);
                return jsonElement as string;
            }
        }

        public Properties()
        {

        }

        public Properties(string type)
        {
            // Goes through the setter, so the new dictionary starts with one "@type" entry.
            Type = type;
        }
    }

}
