using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out inactive copies of its prefab, making a new one when none is free.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public PoolableObject prefab;

    private readonly Queue<PoolableObject> free = new Queue<PoolableObject>();

    public PoolableObject PopObject()
    {
        if (free.Count == 0)
        {
            PoolableObject made = Instantiate(prefab, transform);
            made.pool = this;
            return made;
        }
        PoolableObject one = free.Dequeue();
        one.gameObject.SetActive(true);
        return one;
    }

    public void Return(PoolableObject one)
    {
        if (!free.Contains(one))
            free.Enqueue(one);
    }
}
