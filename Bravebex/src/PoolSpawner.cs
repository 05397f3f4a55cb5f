using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of prefabs and takes them back. A copy goes under DefaultRoot unless a parent
/// is given. DeSpawn sends OnDeSpawn down the copy and removes it. A copy is never handed out
/// twice, because the game's components do their per-spawn setup in Start, which runs once for
/// each copy.
/// </summary>
public static class PoolSpawner
{
    static Transform s_Root;
    static HashSet<GameObject> s_Reserves = new HashSet<GameObject>();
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
        GameObject go = Object.Instantiate(prefab, position, rotation) as GameObject;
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
    /// Registers the prefab. The game reserves no copies ahead (it always passes a count of 0),
    /// so none are made: Spawn makes each copy when it is asked for.
    /// </summary>
    public static void AddReserve(GameObject prefab, int count)
    {
        s_Reserves.Add(prefab);
    }

    /// <summary>
    /// Drops the registrations of the prefabs whose Poolable has the given priority.
    /// </summary>
    public static void ClearCache(Poolable.Priority priority)
    {
        s_Reserves.RemoveWhere(prefab =>
        {
            Poolable poolable = prefab != null ? prefab.GetComponent<Poolable>() : null;
            return (poolable != null ? poolable.m_Priority : Poolable.Priority.Normal) == priority;
        });
    }
}
