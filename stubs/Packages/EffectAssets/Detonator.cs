// Stand-in for Detonator (Detonator Explosion Framework asset): an explosion that goes off at Start
// unless Explode already set it off, counts its explosions, and removes its object a few seconds
// after the last one; nothing is drawn.
using UnityEngine;

public class Detonator : MonoBehaviour
{
    const float DestroyDelay = 7f;

    public float size = 10f;

    int _explosions;
    float _lastExplosion;

    void Start()
    {
        if (_explosions == 0) Explode();
    }

    void Update()
    {
        if (_explosions > 0 && Time.time - _lastExplosion >= DestroyDelay) Destroy(gameObject);
    }

    public void Explode()
    {
        _explosions++;
        _lastExplosion = Time.time;
    }
}
