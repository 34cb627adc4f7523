/*
 * Remembers the Pooler that owns this object. RemoveFromPool hands the object back to that pool,
 * or destroys it when no pool was set.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    Pooler poolManager;

    public void SetPool(Pooler pool)
    {
        poolManager = pool;
    }

    public Pooler GetPool()
    {
        return poolManager;
    }

    public void RemoveFromPool()
    {
        if (poolManager != null)
        {
            poolManager.Free(this.gameObject);    
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
