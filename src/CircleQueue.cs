/*
 * A fixed-capacity ring buffer. Push writes at tail and, once the buffer is full, overwrites the
 * oldest item by moving head along with tail, so Count never exceeds the capacity. Pop reads from
 * head and clears that slot, and the indexer counts from head, so [0] is the oldest stored item.
 */
using System.Text;

/// <summary>
/// 环形队列实现
/// </summary>
/// <typeparam name="T"></typeparam>
public class CircleQueue<T>
{
    private T[] data = null;
    private int head = 0;
    private int tail = 0;
    private int size = 0;

    public CircleQueue(int cap)
    {
        data = new T[cap];
        head = 0;
        tail = 0;
        size = 0;
    }

    public int Count
    {
        get 
        {
            return size;
        }
    }

    /// <summary>
    /// For example, with capacity 3 holding 1,2,3 (head 0, tail 0), Push(4) writes slot 0 and sets
    /// tail and head to 1, so the items now read 2,3,4.
    /// </summary>
    public void Push(T val)
    {
        data[tail] = val;
        tail = NextIndex(tail);

        if (size == data.Length)
        {
            head = tail;
        }
        else
        {
            size += 1;
        }
    }

    /// <summary>
    /// On an empty queue, returns false and sets val to default.
    /// </summary>
    public bool Pop(out T val)
    {
        val = default(T);
        if (size == 0)
        {
            return false;
        }

        val = data[head];
        data[head] = default(T);
        head = NextIndex(head);
        size -= 1;

        return true;
    }

    /// <summary>
    /// Returns default both when the queue is empty and when the oldest stored value is default, so
    /// callers cannot tell the two apart.
    /// </summary>
    public T Pop()
    {
        T val;
        Pop(out val);
        return val;
    }

    /// <summary>
    /// idx is not checked against Count; it wraps modulo the capacity, so indexes at or past Count
    /// return slots that are empty or already cleared.
    /// </summary>
    public T this[int idx]
    {
        get
        {
            return data[(head + idx) % data.Length];
        }
    }

    private int NextIndex(int idx)
    {
        if (idx + 1 >= data.Length)
        {
            return 0;
        }

        return (idx + 1);
    }

    private int PrevIndex(int idx)
    {
        if (idx == 0)
        {
            return data.Length - 1;
        }

        return idx - 1;
    }

    /// <summary>
    /// Lists the raw slots in array order, including cleared ones, rather than in queue order.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(base.ToString());
        sb.Append("{ ");
        for (int i = 0; i < data.Length; i++)
        {
            if (i != 0)
                sb.Append(", ");

            T val = data[i];
            sb.Append(val);
        }
        sb.Append(" }");
        return sb.ToString();
    }

    /// <summary>
    /// The newest item sits in the slot just before tail, wrapping to the last slot when tail is 0.
    /// </summary>
    public T TailValue
    {
        get
        {
            if (size == 0)
            { return default(T); }
            return data[PrevIndex(tail)];
        }
    }

    public T FrontValue
    {
        get
        {
            if (size == 0)
            { return default(T); }
            return data[head];
        }
    }
}
