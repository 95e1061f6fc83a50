/*
 * Object pool keyed by name: CreateObj hands out an idle instance for the key or instantiates a
 * new one with a PoolObject attached, and RecycleObj deactivates it for reuse. A nonzero lifetime
 * enables the PoolObject, whose Update recycles the object when the time runs out. All instances
 * are parented under a PoolContainer child of this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchPool : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last MatchPool to wake is the one used.
    /// </summary>
    public static MatchPool Instance;
    private GameObject PoolContainer;
    private Dictionary<string, List<PoolObject>> pool = new Dictionary<string, List<PoolObject>>();

    void Awake()
    {
        Instance = this;
        PoolContainer = new GameObject("PoolContainer");
        PoolContainer.transform.parent = transform;
    }

    public GameObject CreateObj(string key, GameObject obj, float lifetime)
    {
        if (pool.ContainsKey(key))
        {
            List<PoolObject> list = pool[key];
            // Reuses the first idle instance. It is rewound and reactivated, and gets the new
            // lifetime (zero: no timer).
            foreach (var elem in list)
            {
                if (!elem.InUse)
                {
                    ResetObj(elem);
                    elem.enabled = lifetime != 0;
                    elem.LifeTime = lifetime;
                    elem.InUse = true;
                    return elem.gameObject;
                }
            }
        }
        else
        {
            pool[key] = new List<PoolObject>();
        }

        // Nothing idle for this key, or a new key: a fresh copy is added. With lifetime 0 the
        // PoolObject stays disabled and never recycles itself.
        GameObject newobj = Object.Instantiate(obj) as GameObject;
        PoolObject p = newobj.AddComponent<PoolObject>();
        newobj.transform.parent = PoolContainer.transform;
        p.InUse = true;
        if (lifetime == 0)
            p.enabled = false;
        else
        {
            p.enabled = true;
            p.LifeTime = lifetime;
        }

        pool[key].Add(p);
        p.InUse = true;

        return newobj;
    }

    public void RecycleObj(GameObject obj)
    {
        if (obj == null)
            return;
        // The object must come from this pool, since its PoolObject is used without a check.
        PoolObject p = obj.GetComponent<PoolObject>();
        p.InUse = false;
        obj.SetActive(false);
        obj.transform.parent = PoolContainer.transform;
    }

    public void Clear()
    {
        //清除时需要强制删除
        foreach (var item in pool.Keys)
        {
            List<PoolObject> objList = pool[item];
            foreach (var poolObj in objList)
            {

                GameObject.Destroy(poolObj.gameObject);
            }
        }
        pool.Clear();
    }

    void ResetObj(PoolObject newobj)
    {
        // Rewinds every particle system so that reactivating the object replays its effects from
        // the start.
        ParticleSystem[] particles = newobj.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var item in particles)
        {
            item.time = 0;
            item.playOnAwake = true;
        }
        newobj.gameObject.SetActive(true);
    }
}
