/*
 * Shows the level caption with its number, starts the text fade and plays particles; the academy
 * variant uses a separate caption string.
 */
using TMPro;
using UnityEngine;

public class SessionLevelID : MonoBehaviour {
	public RollingTextFade fade;
	public ParticleSystem particles;

	public void Hajimete( int level ) {
		gameObject.SetActive( true );
		GetComponent<TMP_Text>().text = string.Format( "{0} {1}", MiscStrings.Get("level-caption"), level );
		GetComponent<RollingTextFade>().FadeOut();
		particles.Play();
	}

	public void HajimeteAcademy( int level ) {
		gameObject.SetActive( true );
		GetComponent<TMP_Text>().text = string.Format( "{0} {1}", MiscStrings.Get("level-caption-tut"), level );
		GetComponent<RollingTextFade>().FadeOut();
		particles.Play();
	}
}
