/*
 * Particle systems that travel with a board tile or piece. Hajimete runs each time the object is
 * placed, pooled reuse included: it switches the systems back on, since exit animations switch
 * them off, and draws them at the given sorting order.
 */
using UnityEngine;

public class AttachedParticles : MonoBehaviour
{
    public ParticleSystem[] systems;

    public void Hajimete(int sortingOrder)
    {
        foreach (ParticleSystem p in systems)
        {
            p.gameObject.SetActive(true);
            p.GetComponent<Renderer>().sortingOrder = sortingOrder;
        }
    }
}
