/*
 * Keeps an object for TTL seconds, then fades out the first SpriteRenderer found in it or its
 * children and destroys the object.
 */
using UnityEngine;

public class DestroyFadeOut : MonoBehaviour {
	public float TTL;

	float colourfade = 1f;
	Color mycolour;
	SpriteRenderer shaperenderer;

	void Start() {
		shaperenderer = GetComponentInChildren<SpriteRenderer>();
		mycolour = shaperenderer.color;
		// Alpha is forced to 1, so a translucent sprite turns opaque when the fade begins.
		mycolour.a = 1f;
	}

	void Update() {
		TTL -= Time.deltaTime;
		if(TTL <= 0f) {
			// Losing 10 alpha per second takes it from 1 to 0 in about a tenth of a second.
			colourfade -= 10f * Time.deltaTime;
			mycolour.a = colourfade;
			shaperenderer.color = mycolour;
			if(colourfade <= 0f) {
				Destroy(gameObject);
			}
		}
	}
}
