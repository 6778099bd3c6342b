using UnityEngine;

/// <summary>
/// Assigns a random offset to the time of the currently playing animation on an animation component.
/// </summary>
public class AnimationRandomOffset : MonoBehaviour
{
	void Start()
	{
		if (animation == null)
		{
			Debug.LogWarning("AnimationRandomOffset: " + name + "No animation component found", gameObject);
			Destroy(this);
			return;
		}
		if (animation.clip == null)
		{
			Debug.LogWarning("AnimationRandomOffset: " + name + " has no animation clip set on it's animation component", gameObject);
			Destroy(this);
			return;
		}
		// Starts at a random point so copies of the same prop do not move in sync.
		animation[animation.clip.name].time = UnityEngine.Random.Range(0.0f, animation.clip.length);
		animation.Play();
		
		// The offset is applied once, then this component removes itself.
		Destroy(this); // Run only once
	}
}
