/*
 * Hidden tag that SuperPool adds to each instance it creates: the owning pool, and whether the
 * instance is parked there now, so returning it twice is harmless.
 */
using UnityEngine;

public class SuperPoolMember : MonoBehaviour
{
    public SuperPool owner;
    public bool inPool;
}
