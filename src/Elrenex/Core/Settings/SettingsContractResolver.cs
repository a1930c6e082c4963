/*
 * Changes Json.NET's default member contract for the settings JSON so that delegates and
 * callback-like members are neither written nor read. Each member first goes through the base
 * CreateProperty. The result is then marked ignored if its type is a delegate, its name starts
 * with "On" or contains "Action", or it is one of four listed names.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Elrenex.Core.Settings
{
    public class SettingsContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // PENGECEKAN KHUSUS: Abaikan MulticastDelegate (Action, Func, event delegates)
            bool isDelegate = typeof(Delegate).IsAssignableFrom(property.PropertyType);

            // Atau pengecekan berdasarkan pola nama
            bool isTargetedName = property.PropertyName != null &&
                                 (property.PropertyName.StartsWith("On") ||
                                  property.PropertyName.Contains("Action"));

            // The name test is broad: a plain data member named OnlineMode or LastActionTime would
            // also be dropped. ShouldSerialize stops writing, and Ignored also stops Json.NET from
            // filling the member on read.
            if (isDelegate || isTargetedName)
            {
                property.ShouldSerialize = instance => false;
                property.Ignored = true;
            }

            // Pengecekan spesifik berdasarkan nama properti
            if (property.PropertyName == "fieldContributors" ||
                property.PropertyName == "OnSettingsChanged" ||
                property.PropertyName == "OnFinalIntensityUpdated" ||
                property.PropertyName == "OnFinalRangeUpdated")
            {
                property.ShouldSerialize = instance => false;
                property.Ignored = true;
            }

            return property;
        }
    }
}
