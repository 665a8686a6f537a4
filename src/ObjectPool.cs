/*
 * Uses two static maps: one from each prefab to its idle, inactive instances, and one from each
 * live spawned instance back to its prefab. Spawn takes the most recently idled instance or
 * instantiates a new one. Recycle moves the instance back to its prefab's idle list. CreatePool
 * only tops up the idle list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prefab pools. Recycle deactivates the object and detaches it from its parent at once.
/// </summary>
public static class ObjectPool
{
    static Dictionary<Component, List<Component>> m_Pooled = new Dictionary<Component, List<Component>>();
    static Dictionary<Component, Component> m_Spawned = new Dictionary<Component, Component>();

    public static void CreatePool<T>(T prefab, int initialPoolSize) where T : Component
    {
        var pool = Pool(prefab);
        // Existing idle instances count, so two calls with 5 leave 5 idle, not 10.
        while (pool.Count < initialPoolSize)
        {
            var obj = Object.Instantiate(prefab);
            obj.gameObject.SetActive(false);
            pool.Add(obj);
        }
    }

    public static T Spawn<T>(T prefab) where T : Component
    {
        // The instance has no parent and takes the prefab's own local position.
        return Spawn(prefab, null, prefab.transform.localPosition);
    }

    public static T Spawn<T>(T prefab, Transform parent, Vector3 localPosition) where T : Component
    {
        var pool = Pool(prefab);
        // Destroyed instances, which Unity reports as null, are dropped before one is taken.
        pool.RemoveAll(obj => obj == null);
        T spawned;
        if (pool.Count > 0)
        {
            // Taking from the end makes removal constant time.
            spawned = (T)pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            spawned = Object.Instantiate(prefab);
        }
        spawned.transform.SetParent(parent);
        spawned.transform.localPosition = localPosition;
        spawned.gameObject.SetActive(true);
        m_Spawned[spawned] = prefab;
        return spawned;
    }

    public static void Recycle<T>(T obj) where T : Component
    {
        Component prefab;
        // An object that did not come from Spawn, or that was already recycled, is destroyed
        // instead of pooled.
        if (!m_Spawned.TryGetValue(obj, out prefab))
        {
            Object.Destroy(obj.gameObject);
            return;
        }
        m_Spawned.Remove(obj);
        obj.transform.SetParent(null);
        obj.gameObject.SetActive(false);
        Pool(prefab).Add(obj);
    }

    public static int CountSpawned<T>(T prefab) where T : Component
    {
        // Destroyed instances that were never recycled stay in the map; the null check keeps them
        // out of the count.
        return m_Spawned.Count(pair => pair.Value == prefab && pair.Key != null);
    }

    static List<Component> Pool(Component prefab)
    {
        List<Component> pool;
        if (!m_Pooled.TryGetValue(prefab, out pool))
            m_Pooled[prefab] = pool = new List<Component>();
        return pool;
    }
}
