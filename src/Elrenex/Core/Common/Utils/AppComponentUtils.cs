/*
 * Builds a name-to-value map of an object's serializable fields and properties by reflection. It
 * can copy arrays so the map does not share them with the source. GetPropMap puts that map into a
 * Properties dictionary tagged with the object's full type name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Core.Component;
using Elrenex.Core.Models.Project;
using Elrenex.Core.Json.Converter;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Elrenex.Core.Common.Utils
{
    public class AppComponentUtils
    {
        public static Properties GetPropMap(IComponent com)
        {
            // The runtime type is used, so a derived component records its own class name under
            // "@type".
            var result = new Properties(com.GetType().FullName);

            var data = GetSerializablePropertyMap(com);

            // Add throws if a member is itself named "@type", because the constructor has already
            // added that key.
            foreach (var (key, value) in data)
            {
               result.Add(key, value);
            }

            return result;
        }

        public static Dictionary<string, object> GetSerializablePropertyMap(object obj, bool clone = false)
        {
            var result = new Dictionary<string, object>();
            var members = Reflection.GetSerializableMembers(obj.GetType(), true);

            foreach (var member in members)
            {
                object value;
                if (member is PropertyInfo propInfo)
                {
                    value = propInfo.GetValue(obj);
                }
                else
                {
                    // Any member that is not a PropertyInfo is taken to be a FieldInfo.
                    var fieldInfo = member as FieldInfo;
                    value = fieldInfo.GetValue(obj);

                }

                // deep clone value
                if (clone && value is Array array)
                {
                    var copy = array.Clone() as Array;
                    for (var i = 0; i < copy.Length; i++)
                    {
                        var item = copy.GetValue(i);
                        if (item is ICloneable cloneable)
                        {
                            item = cloneable.Clone();
                        }
                        copy.SetValue(item, i);
                    }
                    value = copy;
                }

                // Add throws if two members have the same name.
                result.Add(member.Name, value);

            }

            return result;
        }



    }



}
