/*
 * List that takes a private lock around Count, Clear, Remove, Add, the indexer and TrimExcess.
 * Because they hide the base members with new, the lock applies only through a ConcurrentList
 * reference; other List members, enumeration and Insert among them, run unlocked.
 */
using System.Collections.Generic;

public class ConcurrentList<T> : List<T>
{  
    private readonly object _LockObject = new object();

    public new int Count
    {
        // Reading Count and then indexing takes the lock twice, so the list can change between the
        // two calls.
        get { int result; lock (_LockObject) { result = base.Count; } return result; }
    }

    public new void Clear()
    {
        lock (_LockObject)
        {
            base.Clear();
        }
    }

    public new void Remove(T item)
    {
        lock (_LockObject)
        {
            base.Remove(item);
        }
    }

    public new void Add(T item)
    {
        lock (_LockObject)
        {
            base.Add(item);
        }
    }

    public new T this[int key]
    {
        get
        {
            lock (_LockObject)
            {
                return base[key];
            }
        }
        set
        {
            lock (_LockObject)
            {
                base[key] = value;
            }
        }
    }

    public new void TrimExcess()
    {
        lock (_LockObject)
        {
            base.TrimExcess();
        }
    }
}
