/*
 * The particle trail of an avatar. Hajimete shows it when the avatar is placed and layers it
 * just under the avatar's sprite, the same layering the board restores after each avatar move.
 */
using UnityEngine;

public class AvatarParticles : MonoBehaviour
{
    public ParticleSystem particles;

    public void Hajimete()
    {
        particles.gameObject.SetActive(true);
        particles.GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA;
        GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA + 1;
    }
}
