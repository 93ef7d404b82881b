/*
 * Recycles instances of one prefab through a first-in, first-out queue of inactive objects.
 * GetObject reuses the oldest returned instance or instantiates a new one tagged with a hidden
 * PooledObject that points back to this pool. ReturnObject deactivates the object and parents it
 * under the pool. IObjectPoolNotifier components hear each hand-out, with true only for a fresh
 * instance, and each return.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    readonly private Queue<GameObject> inactiveObjects = new Queue<GameObject>();

    public void Clear()
    {
        // Destroys only the objects waiting in the queue; objects already handed out are left
        // alone.
        foreach (var o in inactiveObjects)
        {
            Destroy(o);
        }
        inactiveObjects.Clear();
    }

    public GameObject GetObject()
    {
        if (inactiveObjects.Count > 0)
        {
            GameObject newObject = inactiveObjects.Dequeue();
            // Detached from the pool so the caller gets a root object, just as with a new
            // instance.
            newObject.transform.parent = null;
            newObject.SetActive(true);

            foreach(var component in newObject.GetComponents<IObjectPoolNotifier>()) {
                component.OnCreatedOrDequeuedFromPool(false);
            }

            return newObject;
        }

        GameObject go = Instantiate(prefab);
        PooledObject script = go.AddComponent<PooledObject>();
        script.owner = this;
        script.hideFlags = HideFlags.HideInInspector;

        foreach(var component in go.GetComponents<IObjectPoolNotifier>()) {
            component.OnCreatedOrDequeuedFromPool(true);
        }

        return go;
    }

    public void ReturnObject(GameObject gameObject)
    {
        // Notified while still active, before the object is hidden and parked.
        foreach(var component in gameObject.GetComponents<IObjectPoolNotifier>()) {
            component.OnEnqueuedToPool();
        }

        gameObject.SetActive(false);

        gameObject.transform.parent = transform;

        inactiveObjects.Enqueue(gameObject);
    }

    public void SetPrefab(GameObject prefab)
    {
        this.prefab = prefab;
    }
}
