/*
 * GameObject extensions that hand a pooled object back to the pool that created it:
 * ReturnToSuperPool for SuperPool instances and ReturnToPool for ObjectPool instances. An object
 * that no pool created is logged and left alone.
 */
using UnityEngine;

public static class PoolExtensions
{
    public static void ReturnToSuperPool(this GameObject gameObject)
    {
        var member = gameObject.GetComponent<SuperPoolMember>();
        if (member == null)
        {
            Debug.LogError("Cannot return " + gameObject.name + " to a SuperPool: no pool created it.", gameObject);
            return;
        }
        member.owner.ReturnObject(gameObject);
    }

    public static void ReturnToPool(this GameObject gameObject)
    {
        var pooledObject = gameObject.GetComponent<PooledObject>();
        if (pooledObject == null)
        {
            Debug.LogError("Cannot return " + gameObject.name + " to an ObjectPool: no pool created it.", gameObject);
            return;
        }
        pooledObject.owner.ReturnObject(gameObject);
    }
}
