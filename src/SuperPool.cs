/*
 * Recycles instances of one prefab, the newer sibling of ObjectPool. GetObject reuses the oldest
 * parked instance or instantiates a new one under the pool, tagged with a hidden SuperPoolMember
 * that points back here, and hands it out active. Every handed-out object is recorded, so
 * RecollectAll can take them all back at once. Objects come back through the ReturnToSuperPool
 * extension, which calls ReturnObject: ISuperPoolNotifier components hear each hand-out and each
 * return, and the object is deactivated and parked under the pool. Pools are also created at run
 * time with AddComponent and get their prefab later through SetPrefab, so nothing here waits for
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperPool : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    readonly private Queue<GameObject> inactiveObjects = new Queue<GameObject>();
    readonly private HashSet<GameObject> activeObjects = new HashSet<GameObject>();

    public void SetPrefab(GameObject prefab)
    {
        this.prefab = prefab;
    }

    /// <summary>
    /// Destroys the parked objects. Objects still handed out are forgotten, so returning one later
    /// destroys it instead of parking an instance of the old prefab.
    /// </summary>
    public void Clear()
    {
        foreach (var o in inactiveObjects)
        {
            Destroy(o);
        }
        inactiveObjects.Clear();
        activeObjects.Clear();
    }

    /// <summary>
    /// The object stays under the pool transform; callers set its position and scale, and may
    /// reparent it.
    /// </summary>
    public GameObject GetObject()
    {
        bool created = inactiveObjects.Count == 0;
        GameObject go;
        if (created)
        {
            go = Instantiate(prefab, transform);
            SuperPoolMember member = go.AddComponent<SuperPoolMember>();
            member.owner = this;
            member.hideFlags = HideFlags.HideInInspector;
        }
        else
        {
            go = inactiveObjects.Dequeue();
        }

        go.GetComponent<SuperPoolMember>().inPool = false;
        activeObjects.Add(go);
        go.SetActive(true);

        foreach (var component in go.GetComponents<ISuperPoolNotifier>())
        {
            component.OnCreatedOrDequeuedFromPool(created);
        }

        return go;
    }

    /// <summary>
    /// Returning an object that is already parked does nothing, so callers may return every child
    /// of a pool, parked ones included.
    /// </summary>
    public void ReturnObject(GameObject go)
    {
        SuperPoolMember member = go.GetComponent<SuperPoolMember>();
        if (member.inPool)
        {
            return;
        }
        if (!activeObjects.Remove(go))
        {
            Destroy(go);
            return;
        }

        // Notified while still active, before the object is hidden and parked.
        foreach (var component in go.GetComponents<ISuperPoolNotifier>())
        {
            component.OnEnqueuedToPool();
        }

        go.SetActive(false);
        go.transform.SetParent(transform);
        member.inPool = true;
        inactiveObjects.Enqueue(go);
    }

    /// <summary>
    /// Returns every object handed out and not yet returned. Objects destroyed meanwhile are
    /// skipped.
    /// </summary>
    public void RecollectAll()
    {
        foreach (var go in new List<GameObject>(activeObjects))
        {
            if (go != null)
            {
                ReturnObject(go);
            }
        }
        activeObjects.Clear();
    }
}
