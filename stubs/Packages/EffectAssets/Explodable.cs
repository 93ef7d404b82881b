// Stand-in for Explodable and ExplosionForce (2D sprite fragmentation asset): they record that the
// sprite was broken up and where the force was applied; no fragments or physics are made.
using UnityEngine;

public class Explodable : MonoBehaviour
{
    int _explosions;

    public void explode()
    {
        _explosions++;
    }
}

public class ExplosionForce : MonoBehaviour
{
    Vector3 _lastCentre;
    int _explosions;

    public void doExplosion(Vector3 position)
    {
        _lastCentre = position;
        _explosions++;
    }
}
