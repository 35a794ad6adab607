/*
 * Dictionary that serializes its indexer, Count, ContainsKey, Add, Remove and Clear on one private
 * lock. These members hide rather than override the base ones, so calls through a Dictionary-typed
 * reference, enumeration and TryGetValue take no lock.
 */
using System.Collections.Generic;

public class ConcurrentDictionary<tkey, tvalue> : Dictionary<tkey, tvalue>
{
    private readonly object syncLock = new object();

    public new tvalue this[tkey key]
    {
        get { lock (syncLock) { return base[key]; } }
        set { lock (syncLock) { base[key] = value; } }
    }

    public new int Count
    {
        get { lock (syncLock) { return base.Count; } }
    }

    public new bool ContainsKey(tkey item)
    {
        lock (syncLock) { return base.ContainsKey(item); }
    }

    public new void Add(tkey key, tvalue val)
    {
        lock (syncLock) { base.Add(key, val); }
    }

    public new void Remove(tkey key)
    {
        lock (syncLock) { base.Remove(key); }
    }

    public new void Clear()
    {
        lock (syncLock) { base.Clear(); }
    }
}
