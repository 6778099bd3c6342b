/*
 * Steps through a list of animation clips, one per fire count, on the object's Animation
 * component, optionally playing a delayed sound with each clip. The first SetFireCount, run from
 * OnEnable, snaps the object to the end pose of the matching clip. Later calls queue clips in turn
 * until the matching one is reached.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Dungeon Scripting/Fireable Animation")]
class FireableAnimation : Fireable
{
	[SerializeField] private AudioSource soundToFire = null; //see inspector
	[SerializeField] private int soundDelayMS = 0; //see inspector
	[SerializeField] private List<AnimationClip> animClips = null; //see inspector
	[SerializeField] private float animSpeed = 1; //see inspector
	
	private int currentClip;
	private bool initialized;
	private int fireCount;

	void OnEnable()
	{
		SetFireCount(fireCount);
	}
	
	public override void SetFireCount (int fireCount)
	{
		this.fireCount = fireCount;

		if (!initialized)
		{
			// Sampling at normalized time 1 applies the clip's final pose without playing it.
			int clipIndex = this.fireCount % animClips.Count;
			if (animClips[clipIndex] != null )
			{
				animation[animClips[clipIndex].name].enabled = true;
				animation[animClips[clipIndex].name].normalizedTime = 1;
				animation[animClips[clipIndex].name].weight = 1;
				animation.Sample();
				animation[animClips[clipIndex].name].enabled = false;
			}
			
			initialized = true;
			currentClip = clipIndex;
		}
		else 
		{
			int clipIndex = this.fireCount % animClips.Count;
			// For example, with three clips, current clip 0 and fire count 5, the target is 2, so
			// clips 1 and 2 are queued.
			while (currentClip != clipIndex) 
			{
				IncrementClipLooping();
				PlayQueuedCurrentClip();
			}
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

		if (animClips[currentClip] == null)
		{
			return;
		}

		animation.PlayQueued(animClips[currentClip].name);

		foreach (AnimationState state in animation)
		{
			state.speed = animSpeed;
		}

		if (soundToFire != null)
		{
			soundToFire.PlayDelayed(soundDelayMS * .001F);
		}
	}
}
