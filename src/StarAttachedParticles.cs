/*
 * Switches a group of particle systems on or off together and gives them consecutive sorting
 * orders.
 */
using UnityEngine;

public class StarAttachedParticles : MonoBehaviour
{
    public ParticleSystem[] particles;

    public void Activate() {
        foreach(ParticleSystem p in particles) {
            p.gameObject.SetActive(true);
        }
    }

    public void Deactivate() {
        foreach (ParticleSystem p in particles) {
            p.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Orders go up by one per system in array order. For example, 5 with three systems gives 5, 6
    /// and 7.
    /// </summary>
    public void SetSortingOrder(int order) {
        foreach (ParticleSystem p in particles) {
            p.GetComponent<ParticleSystemRenderer>().sortingOrder = order;
            order++;
        }
    }
}
