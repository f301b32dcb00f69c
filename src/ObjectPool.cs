/*
 * Reuses Unity objects cloned from one prefab. Get pops an idle instance, or instantiates a new
 * one when none is idle, then runs the optional onGet callback. Release runs the optional
 * onRelease callback and pushes the object back. Both callbacks may be null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T> where T: UnityEngine.Object
{
    /// <summary>
    /// Counts only instantiations. For example, 3 created and 1 released gives CountActive = 3 - 1
    /// = 2.
    /// </summary>
    public int CountAll { get; private set; }
    public int CountActive => CountAll - CountInactive;
    public int CountInactive => pool.Count;

    private readonly Action<T> onGet;
    private readonly Action<T> onRelease;
    private readonly T prefab;
    
    /// <summary>
    /// Idle objects are kept last-in, first-out, so the most recently released one is reused first.
    /// </summary>
    private readonly Stack<T> pool = new Stack<T>();

    public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease, T prefab)
    {
        this.onGet = actionOnGet;
        this.onRelease = actionOnRelease;
        this.prefab = prefab;
    }

    public ObjectPool(Action<T> actionOnRelease, T prefab)
    {
        this.onRelease = actionOnRelease;
        this.prefab = prefab;
    }

    public ObjectPool(T prefab)
    {
        this.prefab = prefab;
    }

    public T Get()
    {
        T element;
        if (pool.Count == 0)
        {

            element = UnityEngine.Object.Instantiate(prefab);
            CountAll++;
        }
        else
        {
            element = pool.Pop();
        }

        onGet?.Invoke(element);
        return element;
    }

    public void Release(T element)
    {
        onRelease?.Invoke(element);
        
        pool.Push(element);
    }
}
