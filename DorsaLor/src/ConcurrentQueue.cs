/*
 * Queue that takes a private lock around Count, Clear, Dequeue, Enqueue and TrimExcess; as with
 * the list wrapper, only calls through this type are locked.
 */
using System.Collections.Generic;

public class ConcurrentQueue<T> : Queue<T>
{  
    private readonly object _LockObject = new object();

    public new int Count
    {
        get { int result; lock (_LockObject) { result = base.Count; } return result; }
    }

    public new void Clear()
    {
        lock (_LockObject)
        {
            base.Clear();
        }
    }

    /// <summary>
    /// Dequeue on an empty queue throws InvalidOperationException, and a prior Count check is a
    /// separate lock that can go stale.
    /// </summary>
    public new T Dequeue()
    {
        T result;
        lock (_LockObject)
        {
            result = base.Dequeue();
        }
        return result;
    }

    public new void Enqueue(T item)
    {
        lock (_LockObject)
        {
            base.Enqueue(item);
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
