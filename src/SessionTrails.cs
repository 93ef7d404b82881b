/*
 * Flies pooled particle objects in a straight line between two points, one coroutine per trail.
 * The public overloads turn objects and offsets into fixed world coordinates. The coroutine waits
 * out the start delay, tweens the particle and registers it in trails. When the tween finishes,
 * the callback runs and the object goes back to the pool. Restart cancels everything still in
 * flight.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class SessionTrails : MonoBehaviour {

    public SuperPool trailParticlesPool;

    public delegate void TrailsCallbackType();
    
    List<GameObject> trails = new List<GameObject>();
    
    Vector2 p1;
	Vector2 p2;

    /// <summary>
    /// Waiting coroutines are stopped and running sequences are killed before pooling, so no
    /// OnComplete runs and pending onDone callbacks are never called.
    /// </summary>
    public void Restart() {
        StopAllCoroutines();

        foreach (GameObject g in trails) {
            g.GetComponent<SessionSequentiable>().Reinitialize();
            g.ReturnToSuperPool();
        }

        trails.Clear();
    }

    public void ShowTrail(GameObject source, GameObject target) {
        ShowTrail(source, target, 0, ()=>{});
    }

    public void ShowTrail(GameObject source, GameObject target, TrailsCallbackType onDone) {
        ShowTrail (source, target, 0, onDone);
    }

    void ShowTrail(GameObject source, GameObject target, float startDelay, TrailsCallbackType onDone) {
        if (source == null || target == null) {
            return;
        }

        // Positions are read once, when the call is made, so a target that moves later is not
        // followed.
        StartCoroutine (ShowTrail (source.transform.position.x, source.transform.position.y, target.transform.position.x, target.transform.position.y, startDelay, 1, onDone, 0));
    }
    
    public void ShowTrail(GameObject source, GameObject target, float target_offset_x, float target_offset_y, float startDelay, float speedFactor, TrailsCallbackType onDone) {
        if (source == null || target == null) {
            return;
        }

        StartCoroutine (ShowTrail (source.transform.position.x, source.transform.position.y, target.transform.position.x + target_offset_x, target.transform.position.y + target_offset_y, startDelay, speedFactor, onDone, 0));
    }

    public void ShowTrail(float source_x, float source_y, GameObject target, float target_offset_x, float target_offset_y, float startDelay, float speedFactor, TrailsCallbackType onDone) {
        ShowTrail (source_x, source_y, target, target_offset_x, target_offset_y, startDelay, speedFactor, onDone, 0);
    }

    public void ShowTrail(float source_x, float source_y, GameObject target, float target_offset_x, float target_offset_y, float startDelay, float speedFactor, TrailsCallbackType onDone, float atTheEndDelay) {
        if (target == null) {
            return;
        }
        
        StartCoroutine (ShowTrail(source_x, source_y, target.transform.position.x + target_offset_x, target.transform.position.y + target_offset_y, startDelay, speedFactor, onDone, atTheEndDelay));
    }

    IEnumerator ShowTrail(float x0, float y0, float x1, float y1, float startDelay, float speedFactor, TrailsCallbackType onDone, float atTheEndDelay) {

        if (startDelay > 0) {
            yield return new WaitForSeconds(startDelay);
        }

		p1.Set(x0, y0);
		p2.Set(x1, y1);

		// Duration grows with distance: speedFactor 1 over 5 units gives 0.5 seconds, and a larger
		// factor makes the trail slower.
		float dur = speedFactor * 0.1f * Vector2.Distance (p1, p2);

        GameObject particles = trailParticlesPool.GetObject();
        // Both ends of the path are shifted one unit down in y.
        particles.transform.position = new Vector3 (x0, y0 + -1, 0);

        particles.SetActive (true);

        if (particles.GetComponent<Effekseer.EffekseerEmitter>() != null) {
            particles.GetComponent<Effekseer.EffekseerEmitter>().Play();
        }

        Sequence h = DOTween.Sequence ();
        h.Append(particles.transform.DOMove(new Vector3(x1, y1 + -1, 0), dur)); 

        // The optional pause delays onDone and the return to the pool until after the particle
        // arrives.
        if (atTheEndDelay > 0.001f) {
            h.AppendInterval(atTheEndDelay);
        }

        h.OnComplete(()=>{
			onDone();
            particles.ReturnToSuperPool();
            trails.Remove(particles);
        });
        h.Play ();
         
        // Stored on the particle so Restart can kill this sequence through Reinitialize.
        particles.GetComponent<SessionSequentiable>().exitSequence = h;

        trails.Add(particles);        
	}
}
