using UnityEngine;

/// <summary>
/// An object its pool hands out; Push hides it and gives it back.
/// </summary>
public class PoolableObject : MonoBehaviour
{
    public ObjectPool pool;

    public virtual void Push()
    {
        gameObject.SetActive(false);
        if (pool != null)
            pool.Return(this);
    }
}
