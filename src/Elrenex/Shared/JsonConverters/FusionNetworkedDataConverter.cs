/*
 * Fills fixed-size Fusion networked array properties on a struct of type T from JSON arrays,
 * choosing how to read each element by the array's element type. CanConvert accepts only the
 * INetworkStruct interface type itself, and writing is not supported. ParseJarrayWithType takes
 * the target by ref. It reads the property's NetworkArray through reflection on a boxed copy, sets
 * slot i from JSON element i, then stores the boxed copy back, so callers see the result only
 * through their ref variable.
 */
using System;
using System.Reflection;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Features.Server.Sync.Comp;
using Elrenex.Features.Server.Sync.Data;
using UnityEngine;

namespace Elrenex.Shared.JsonConverters
{
    public partial class FusionNetworkedDataConverter<T> : JsonConverter where T : new()
    {

        /// <summary>
        /// The comparison is exact equality with the interface type, so a concrete struct such as
        /// SoundEffectComponentSyncData does not pass this check.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(INetworkStruct);
        }

        /// <summary>
        /// CanWrite is not overridden here and keeps its default of true, so serializing a value
        /// bound to this converter reaches this throw.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Copies each JSON element into the same index of the fixed-size networked array on
        /// target. A null array leaves target unchanged.
        /// </summary>
        void ParseJarrayWithType(ref T target, PropertyInfo property, JArray jArray, Type type)
        {
            if (jArray == null) return;
            // Each branch boxes target, writes through the boxed copy and unboxes it back into
            // target. Writing to an unboxed copy of the struct would be lost when the method
            // returns.
            switch (type)
            {
                // The type argument is the element type of the networked array, not the property
                // type. A type that no case matches falls out of the switch and leaves target as
                // it was.
                case var _ when type == typeof(JObject):
                    // The whole array is converted in one call, so a single element that is not a
                    // JSON object throws before any slot is written.
                    var getData1 = jArray.ToObject<JObject[]>();
                    object boxed1 = target;
                    var prop1 = (NetworkArray<JObject>)property.GetValue(boxed1);
                    // Element i of the JSON goes to slot i, so a JSON array longer than the
                    // networked property's capacity reaches Set with an index past its end.
                    for (int i = 0; i < getData1.Length; i++)
                    {
                        prop1.Set(i, getData1[i]);
                    }

                    target = (T)boxed1;
                    break;
                case var _ when type == typeof(string):
                    // Elements are converted with the serializer's default settings, and a JSON
                    // null element stays null when it is set into its slot.
                    var getData2 = jArray.ToObject<string[]>();
                    object boxed2 = target;
                    var prop2 = (NetworkArray<string>)property.GetValue(boxed2);
                    for (int i = 0; i < getData2.Length; i++)
                    {
                        prop2.Set(i, getData2[i]);
                    }

                    target = (T)boxed2;
                    break;
                case var _ when type == typeof(Vector3):
                    // Unlike the struct branches below, Vector3 elements are read in bulk with the
                    // default serializer rather than with NetworkJsonSerializerSettings.Default.
                    var getData3 = jArray.ToObject<Vector3[]>();
                    object boxed3 = target;
                    var prop3 = (NetworkArray<Vector3>)property.GetValue(boxed3);
                    for (int i = 0; i < getData3.Length; i++)
                    {
                        prop3.Set(i, getData3[i]);
                    }

                    target = (T)boxed3;
                    break;

                case var _ when type == typeof(AnimationSyncData):
                    object boxed4 = target;
                    var getData4 = (NetworkArray<AnimationSyncData>)property.GetValue(boxed4);
                    // Elements are parsed one at a time with the shared network settings, so
                    // NetworkBool and NetworkString fields inside them use the custom converters.
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        // Each element is turned back into JSON text and parsed again. For a
                        // three-element array, elements 0, 1 and 2 go to slots 0, 1 and 2, and any
                        // later slots keep the values they already had.
                        var getComp = JsonConvert.DeserializeObject<AnimationSyncData>(jArray[i].ToString(),NetworkJsonSerializerSettings.Default);
                        getData4.Set(i, getComp);

                    }
                    target = (T)boxed4;
                    break;
                    
                    
                // This uses the same per-element parse as the animation branch and serves arrays
                // such as the soundData property of SoundEffectComponentSyncData, whose capacity
                // is 30.
                case var _ when type == typeof(SoundObjectData):
                    object boxed5 = target;
                    var getData5 = (NetworkArray<SoundObjectData>)property.GetValue(boxed5);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        var getComp = JsonConvert.DeserializeObject<SoundObjectData>(jArray[i].ToString(),NetworkJsonSerializerSettings.Default);
                        getData5.Set(i, getComp);

                    }
                    target = (T)boxed5;
                    break; 

                // Skybox elements follow the same pattern, with each element parsed separately
                // using the network settings.
                case var _ when type == typeof(SkyboxSyncData):
                    object boxed11 = target;
                    var getData11 = (NetworkArray<SkyboxSyncData>)property.GetValue(boxed11);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        var getComp = JsonConvert.DeserializeObject<SkyboxSyncData>(jArray[i].ToString(),NetworkJsonSerializerSettings.Default);
                        getData11.Set(i, getComp);

                    }
                    target = (T)boxed11;
                    break;
                    
                    // Each string is cast straight to the fixed-size NetworkString, with no
                    // converter involved.
                    case var _ when type == typeof(NetworkString<_8>):
                    object boxed6 = target;
                    var getData6 = (NetworkArray<NetworkString<_8>>)property.GetValue(boxed6);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        // For a JSON string element, ToString yields the text without quotes,
                        // while an object or array element yields its JSON text instead.
                        var getComp = (NetworkString<_8>)jArray[i].ToString();
                        getData6.Set(i, getComp);
                    }
                    target = (T)boxed6;
                    break;
                    
                    // The NetworkString cases differ only in their capacity type, and the match is
                    // exact. The type argument must therefore name the same capacity as the
                    // property, or the cast of the GetValue result throws.
                    case var _ when type == typeof(NetworkString<_16>):
                    object boxed7 = target;
                    var getData7 = (NetworkArray<NetworkString<_16>>)property.GetValue(boxed7);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        var getComp = (NetworkString<_16>)jArray[i].ToString();
                        getData7.Set(i, getComp);

                    }
                    target = (T)boxed7;
                    break;
                    case var _ when type == typeof(NetworkString<_32>):
                    object boxed8 = target;
                    var getData8 = (NetworkArray<NetworkString<_32>>)property.GetValue(boxed8);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        var getComp = (NetworkString<_32>)jArray[i].ToString();
                        getData8.Set(i, getComp);

                    }
                    target = (T)boxed8;
                    break;
                    
                    case var _ when type == typeof(NetworkString<_64>):
                    object boxed9 = target;
                    var getData9 = (NetworkArray<NetworkString<_64>>)property.GetValue(boxed9);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        var getComp = (NetworkString<_64>)jArray[i].ToString();
                        getData9.Set(i, getComp);

                    }
                    target = (T)boxed9;
                    break;
                    
                    // The 128-capacity case is the largest one handled. Strings for any other
                    // capacity type fall through the switch with no change to target.
                    case var _ when type == typeof(NetworkString<_128>):
                    object boxed10 = target;
                    var getData10 = (NetworkArray<NetworkString<_128>>)property.GetValue(boxed10);
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        var getComp = (NetworkString<_128>)jArray[i].ToString();
                        getData10.Set(i, getComp);

                    }
                    target = (T)boxed10;
                    break;
            }
        }
    }
}
