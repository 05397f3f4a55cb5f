using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of prefabs and takes them back. A copy goes under DefaultRoot unless a parent
/// is given; it is one made ahead by AddReserve, or a new one. DeSpawn sends OnDeSpawn down the
/// copy and removes it. A copy is never handed out twice, because the game's components do their
/// per-spawn setup in Start, which runs once for each copy.
/// </summary>
public static class PoolSpawner
{
    static Transform s_Root;
    static Transform s_ReserveRoot;
    static Dictionary<GameObject, List<GameObject>> s_Reserves = new Dictionary<GameObject, List<GameObject>>();
    static HashSet<GameObject> s_Leaving = new HashSet<GameObject>();

    /// <summary>
    /// Parent of everything spawned without one; made again after a level load removed it.
    /// </summary>
    public static Transform DefaultRoot
    {
        get
        {
            if (s_Root == null)
                s_Root = new GameObject("PoolSpawner").transform;
            return s_Root;
        }
    }

    /// <summary>
    /// Number of prefabs reserved through AddReserve.
    /// </summary>
    public static int ReservedCount
    {
        get { return s_Reserves.Count; }
    }

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation, null);
    }

    /// <summary>
    /// The copy keeps the prefab's local position, rotation and scale under the parent.
    /// </summary>
    public static GameObject Spawn(GameObject prefab, Transform parent)
    {
        GameObject go = Spawn(prefab, prefab.transform.position, prefab.transform.rotation, parent);
        go.transform.localPosition = prefab.transform.localPosition;
        go.transform.localRotation = prefab.transform.localRotation;
        go.transform.localScale = prefab.transform.localScale;
        return go;
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Spawn(prefab, position, rotation, null);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        GameObject go = TakeReserve(prefab);
        if (go == null)
        {
            go = Object.Instantiate(prefab, position, rotation) as GameObject;
        }
        go.transform.parent = parent != null ? parent : DefaultRoot;
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        return go;
    }

    public static void DeSpawn(GameObject go)
    {
        // A copy already on its way out is not given back twice.
        if (go == null || !go.activeSelf || !s_Leaving.Add(go))
            return;
        go.BroadcastMessage("OnDeSpawn", SendMessageOptions.DontRequireReceiver);
        go.SetActive(false);
        Object.Destroy(go);
        s_Leaving.Remove(go);
    }

    /// <summary>
    /// Registers the prefab and makes count inactive copies of it ahead of need.
    /// </summary>
    public static void AddReserve(GameObject prefab, int count)
    {
        List<GameObject> list;
        if (!s_Reserves.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            s_Reserves[prefab] = list;
        }
        if (s_ReserveRoot == null)
            s_ReserveRoot = new GameObject("PoolSpawnerReserve").transform;
        for (int i = 0; i < count; ++i)
        {
            GameObject go = Object.Instantiate(prefab) as GameObject;
            go.SetActive(false);
            go.transform.parent = s_ReserveRoot;
            list.Add(go);
        }
    }

    /// <summary>
    /// Drops the reserves of the prefabs whose Poolable has the given priority.
    /// </summary>
    public static void ClearCache(Poolable.Priority priority)
    {
        List<GameObject> prefabs = new List<GameObject>(s_Reserves.Keys);
        foreach (GameObject prefab in prefabs)
        {
            Poolable poolable = prefab != null ? prefab.GetComponent<Poolable>() : null;
            if ((poolable != null ? poolable.m_Priority : Poolable.Priority.Normal) != priority)
                continue;
            foreach (GameObject go in s_Reserves[prefab])
            {
                if (go != null)
                    Object.Destroy(go);
            }
            s_Reserves.Remove(prefab);
        }
    }

    static GameObject TakeReserve(GameObject prefab)
    {
        List<GameObject> list;
        if (s_Reserves.TryGetValue(prefab, out list))
        {
            while (list.Count > 0)
            {
                GameObject go = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                // Copies removed by a level load are skipped.
                if (go != null)
                    return go;
            }
        }
        return null;
    }
}
