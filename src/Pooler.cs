/*
 * A pool of instances of one prefab. It starts with startingSize inactive instances; Get hands out a
 * free one (inactive and not destroyed), active and placed, or a new instance when none is free;
 * Free deactivates an object back into the pool. Each instance's PoolableObject points back here.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pooler
{
    private GameObject prefab;
    private List<GameObject> objects = new List<GameObject>();

    public Pooler(GameObject prefab, int startingSize)
    {
        this.prefab = prefab;
        for (int i = 0; i < startingSize; i++)
        {
            objects.Add(CreateInstance());
        }
    }

    private GameObject CreateInstance()
    {
        GameObject obj = Object.Instantiate(prefab);
        obj.SetActive(false);
        obj.GetComponent<PoolableObject>().SetPool(this);
        return obj;
    }

    public GameObject Get()
    {
        return Get(prefab.transform.position, prefab.transform.rotation);
    }

    public GameObject Get(Vector3 position, Quaternion rotation)
    {
        // Objects destroyed with their parent (ClearMap) are dropped, never handed out.
        objects.RemoveAll(o => o == null);
        GameObject obj = objects.Find(o => !o.activeSelf);
        if (obj == null)
        {
            obj = CreateInstance();
            objects.Add(obj);
        }
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }

    public void Free(GameObject obj)
    {
        obj.SetActive(false);
    }
}
