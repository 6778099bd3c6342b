/*
 * Cycles through animation clips on each interaction: it queues the current clip with an optional
 * delayed sound, then advances with wrap-around. SetInteractionCount takes effect only once and
 * poses the object at the first frame of the clip after the one matching the count.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Dungeon Scripting/Interactable Animation")]
class InteractableAnimation : Interactable
{
	[SerializeField] private AudioSource soundToFire = null; //see inspector
	[SerializeField] private int soundDelayMS = 0; //see inspector
	[SerializeField] private List<AnimationClip> animClips = null; //see inspector
	
	private int currentClip;
	private bool initialized;

	public override void OnInteraction()
	{
		PlayQueuedCurrentClip();
		IncrementClipLooping();
	}
	
	public void SetInteractionCount (int interactionCount)
	{
		if (!initialized)
		{
			// For example, three clips and count 4 give index 2, whose first frame is sampled and
			// which is played next.
			int clipIndex = (interactionCount + 1) % animClips.Count;
			animation[animClips[clipIndex].name].enabled = true;
			animation[animClips[clipIndex].name].time = 0;
			animation[animClips[clipIndex].name].weight = 1;
			animation.Sample();
			animation[animClips[clipIndex].name].enabled = false;
			
			initialized = true;
			currentClip = clipIndex;
		}
	}
	
	void IncrementClipLooping ()
	{
		if (currentClip < animClips.Count - 1) 
		{
			currentClip++;
		}
		else
		{
			currentClip = 0;
		}
	}

	void PlayQueuedCurrentClip ()
	{
		if (animation == null)
		{
			Debug.LogError("Cannot play FireableAnimation, object does not have an Animation component");
			return;
		}

		animation.PlayQueued(animClips[currentClip].name);

		if (soundToFire != null)
		{
			// The delay is stored in milliseconds and converted to seconds here.
			soundToFire.PlayDelayed(soundDelayMS * .001F);
		}
	}
}
