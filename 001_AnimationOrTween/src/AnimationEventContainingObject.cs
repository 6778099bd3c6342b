using UnityEngine;
using System;
using Photon.MmoDemo.Common;

/// <summary>
/// Assigned to a listener object, the one that listens to the OnAnimationCalls.
/// Unity requires the object to not only recieve the events, but also to actually
/// run the animation, so this is where we can put things like particle effect playback calls so the rock effect can be
/// run.
/// </summary>
public class AnimationEventReceiver : MonoBehaviour
{
	[SerializeField]
	private CharacterSoundController soundController;

	/// <summary>
	/// Search order: the serialized field, then this object, then the parent. With none found the
	/// component removes itself.
	/// </summary>
	void Start()
	{
		if (soundController != null) return; // no problem, continue on... 


		if (soundController == null) Debug.LogWarning("sound controller not hooke dup in the Animation Event Receiver on " + name + ", please hook this up!", this);
		if (soundController == null)
		{
			soundController = GetComponent<CharacterSoundController>();
			if (soundController != null) return;
		}
		if (transform.parent == null)
		{
			// With no parent there is nowhere else to look, so it is removed silently.
			Destroy(this);
			return;
		}
		soundController = transform.parent.GetComponent<CharacterSoundController>();
		if (soundController == null)
		{
			Debug.LogWarning("removing animation event receiver on " + name + " since it can't seem to find a character sound controller on itself or its parent", gameObject);
			Destroy(this);
			return;
		}
	}

	/// <summary>
	/// Null is refused so a controller that was set cannot be cleared by this call.
	/// </summary>
	public void SetSoundController(CharacterSoundController soundController)
	{
		if (soundController == null)
		{
			throw new System.ArgumentNullException("soundController");
		}

		this.soundController = soundController;
	}

	public void PlayStepSound()
	{
		if (soundController == null)
		{
			Debug.LogWarning(name + " doesn't have a sound controller set, cannot play step sounds", this);
			return;
		}

		soundController.PlayStepSound();
	}
}

/// <summary>
/// Redirects animation events to the animation event receiver
/// hook this up to objects that have an animation on it, they then call the methods with the same name as specified within the animation events in the animation system
/// (newer units) see the character animation prefab for more info.
/// </summary>
public class AnimationEventRedirector : MonoBehaviour
{
	[SerializeField]
	private AnimationEventReceiver animEventReceiver;
	
	private float timeOfLastEvent;
	[SerializeField]
	private float minTimeBetweenEvents = 0.1f;

	void Start()
	{
		if ((animEventReceiver == null) && (transform.parent != null)) animEventReceiver = transform.parent.GetComponent<AnimationEventReceiver>();
		if (animEventReceiver == null) Debug.LogWarning(name + " doesn't have an animation event receiver set on the Animation Event Redirector", this);
	}

	/// <summary>
	/// Called by name from animation events, so the method name has to match the event.
	/// </summary>
	void PlayStepSound()
	{
		if (animEventReceiver == null)
		{
			Debug.LogWarning("no animation event receiver on " + name + ", cannot forward step events", this);
			return;
		}
		// Events closer together than minTimeBetweenEvents (0.1 s by default) are dropped, e.g.
		// when blended clips fire steps together.
		if (Time.time - timeOfLastEvent < minTimeBetweenEvents) return;
		
		animEventReceiver.PlayStepSound();

		// Only forwarded events reset the timer, so a steady stream of dropped events cannot hold
		// off the next step.
		timeOfLastEvent = Time.time;
	}
}
