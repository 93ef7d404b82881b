/*
 * Plays a piece's Effekseer hit effect when the piece is struck.
 */
using Effekseer;
using UnityEngine;

public class EffekseerOnHit : MonoBehaviour
{
    public EffekseerEmitter emitter;

    public void PlayEffect()
    {
        emitter.Play();
    }
}
