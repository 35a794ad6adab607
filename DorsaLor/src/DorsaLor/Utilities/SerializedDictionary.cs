using System;
using System.Collections.Generic;

namespace DorsaLor.Utilities
{
    /// <summary>
    /// Base of the data bases' inspector tables (id to sprite, name to key). Assets fill it when
    /// they load; in code it is a plain dictionary.
    /// </summary>
    [Serializable]
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
