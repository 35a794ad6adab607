/// <summary>
/// Keeps Point entries in a binary min-heap ordered by f, stored from slot 1 so that slot i has
/// parent i/2 and children 2i and 2i+1. Every move writes the Point's heapInd, so after lowering
/// p.f a caller can call DecreaseKey(p.heapInd, p, false); ExtractMin sets heapInd to 0 and closed
/// to true.
/// </summary>
public class AStarHeap
{
    private Point[] m_array;
    public int m_heapSize;

    /// <summary>
    /// Slot 0 is never used, so a heap built with size n holds at most n - 1 points.
    /// </summary>
    public AStarHeap(int size)
    {
        m_array = new Point[size];
        m_heapSize = 0;
    }

    private int Parent(int i) { return i >> 1; }
    private int Left(int i) { return i << 1; }
    private int Right(int i) { return (i << 1) | 1; }

    private void Exchange(int x, int y)
    {
        var tmp = m_array[x];
        m_array[x] = m_array[y];
        m_array[x].heapInd = x;
        m_array[y] = tmp;
        m_array[y].heapInd = y;
    }

    public void MinHeapify(int i)
    {
        var l = Left(i);
        var r = Right(i);
        // Both branches below overwrite this initial value.
        int lowest = 100;
        if (l <= m_heapSize && m_array[l].f < m_array[i].f)
        {
            lowest = l;
        }
        else
        {
            lowest = i;
        }

        if (r <= m_heapSize && m_array[r].f < m_array[lowest].f)
        {
            lowest = r;
        }

        if (lowest != i)
        {
            Exchange(i, lowest);
            MinHeapify(lowest);
        }
        else
        {
            m_array[i].heapInd = i;
        }
    }

    public Point Min()
    {
        return m_array == null ? null : m_array[1];
    }

    public Point ExtractMin()
    {
        if (m_array == null || m_heapSize <= 0)
            return null;

        var min = m_array[1];
        min.heapInd = 0;
        min.closed = true;

        if (m_heapSize > 1)
            m_array[1] = m_array[m_heapSize];
        else m_array[1] = null;

        m_heapSize--;
        if (m_heapSize > 0)
            MinHeapify(1);

        return min;
    }

    public void DecreaseKey(int i, Point key, bool assign = true)
    {
        if (m_array == null)
            return;

        if (assign)
        {
            m_array[i] = key;
            m_array[i].heapInd = i;
        }

        for (; i > 1 && m_array[Parent(i)].f > m_array[i].f; i = Parent(i))
        {
            Exchange(i, Parent(i));
        }
    }

    public void Insert(Point key)
    {
        if (m_array == null)
            return;

        m_heapSize++;
        m_array[m_heapSize] = null;
        DecreaseKey(m_heapSize, key, true);
    }

    /// <summary>
    /// Only the count is reset; old entries stay in the array with their heapInd and closed
    /// untouched.
    /// </summary>
    public void Clear()
    {
        m_heapSize = 0;
    }
}
