using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The play scene's pools: one per block type, in the order of a stage's box columns, and the fragments.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
    private static ObjectPoolManager instance;
    public static ObjectPoolManager Instance { get { return instance; } }

    public List<ObjectPool> blockPoolList;
    public ObjectPool fragmentPool;

    void Awake()
    {
        instance = this;
    }
}
