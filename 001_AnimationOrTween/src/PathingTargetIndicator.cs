/*
 * Lifts itself by an offset, optionally fades in and out with iTween, and destroys itself once its
 * animation stops playing.
 */
using UnityEngine;
using System.Collections;

public class PathingTargetIndicator : MonoBehaviour
{
	[SerializeField]
	private Vector3 offset = new Vector3(0,0.1f,0);
	
	[SerializeField]
	private bool doFade = true;
	[SerializeField]
	private float fadeInTime = 0.15f;
	[SerializeField]
	private float fadeOutTime = 0.15f;

	void Start ()
	{
		transform.position += offset;
		
		if(doFade)
		{
			if(fadeInTime > 0)
				iTween.FadeFrom (gameObject, new Hashtable() {{"alpha", 0f},{"time", fadeInTime}});
				
			// The delay makes the fade-out finish with the clip: with a 1 s clip and a 0.15 s
			// fade, fading starts at 0.85 s.
			if(fadeOutTime > 0)
				iTween.FadeTo (gameObject, new Hashtable() {{"alpha", 0f},{"time", fadeOutTime}, { "delay" , animation.clip.length - fadeOutTime }});
		}
	}
	
	void Update () {
		if(!animation.isPlaying)
			Destroy(gameObject);
	}
}
