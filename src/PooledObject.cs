/*
 * Hidden tag that ObjectPool adds to each instance it creates, pointing back to the pool that
 * ReturnToPool hands the object to.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour
{
    public ObjectPool owner;
}
