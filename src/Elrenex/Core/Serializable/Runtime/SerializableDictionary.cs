using System;
using System.Collections.Generic;

namespace Elrenex.Core.Serializable.Runtime
{
    /// <summary>
    /// A dictionary that can sit in a serialized field of an asset.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
