/*
 * Keeps the latest count items: Add drops the oldest when full, and GetList copies them oldest
 * first; with count 3, adding 1 to 4 leaves 2, 3, 4.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RingBuffer<T>
{
    private Queue<T> _list;
    int maxcnt;
    public RingBuffer(int count)
    {
        _list = new Queue<T>(count);
        maxcnt = count;
    }

    public void Add(T item)
    {
        if (_list.Count >= maxcnt)
        {
            _list.Dequeue();
        }
        _list.Enqueue(item);
    }

    public T[] GetList()
    {
        return _list.ToArray();
    }

}
