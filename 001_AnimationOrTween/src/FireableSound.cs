/*
 * Plays clips from a list in rotation as one-shots on the object's AudioSource; Fire advances the
 * index after each play and wraps to the start.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Dungeon Scripting/Fireable Sound")]
class FireableSound : Fireable
{
	[SerializeField] private List<AudioClip> audioClips = null; // see inspector

	private int currentClipIndex;

	public override void Fire()
	{
		if(audio == null)
		{
			Debug.LogError("Cannot play FireableSound, object is not an AudioSource");
			return;
		}

		var clip = audioClips[currentClipIndex];
		audio.PlayOneShot(clip);

		IncrementClipLooping();
	}
	
	public override void SetFireCount (int fireCount)
	{
		// For example, four clips and a fire count of 6 step the index forward to 2.
		int clipIndex = fireCount % audioClips.Count;
		while (currentClipIndex != clipIndex)
		{
			IncrementClipLooping();
		}
	}

	void IncrementClipLooping ()
	{
		if (currentClipIndex < audioClips.Count - 1) 
		{
			currentClipIndex++;
		}
		else
		{
			currentClipIndex = 0;
		}
	}
}
