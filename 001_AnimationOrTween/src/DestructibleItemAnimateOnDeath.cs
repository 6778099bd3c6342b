/*
 * Plays a named death clip on a legacy Animation component and can run a callback once that clip's
 * length has passed. A missing clip name, component or clip makes it call the callback at once
 * instead. Once the object is marked dead, later calls only log a warning.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Used to animate destructible items that are animation based, like doors, windows etc.
/// </summary>
public class DestructibleItemAnimateOnDeath : MonoBehaviour
{
	#region serialized interface

	[SerializeField] private Animation animator;
	[SerializeField] private string deathAnimName;
	[SerializeField] private bool stopSubParticles; // whether to stop child particle systems emitting upon death
	
	private bool dead;

	#endregion
	
	public void Die(Action callback)
	{
		if (dead)
		{
			Debug.LogWarning(name + " is already dead", this);
			return;
		}

		if (string.IsNullOrEmpty(deathAnimName))
		{
			Debug.LogWarning("No death animation found", this);
			if (callback != null) callback();
			dead = true;
			return;
		}

		if (animator == null)
		{
			Debug.LogError(name + " doesn't have animation component hooked up!", this);
			if (callback != null) callback();
			dead = true;
			return;
		}
		
		// play death animation
		animator.Play(deathAnimName);

		if (callback == null) return;
		
		AnimationClip clip = animator.GetClip(deathAnimName);
		if (clip == null)
		{
			Debug.LogWarning(name + " death anim anme " + deathAnimName + " = null", this);
			callback();
			dead = true;
			return;
		}

		if (stopSubParticles)
		{
			ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particle in particles)
			{
				// Only new emission stops, so particles already alive finish their lifetimes.
				particle.enableEmission = false;
			}
		}

		// The callback runs after clip.length seconds of scaled game time. dead is set right away,
		// so the guard above already rejects calls made during that wait.
		StartCoroutine(CoDelayedAnimationCompletionDelegate(callback, clip.length));
		dead = true;
	}

	private IEnumerator CoDelayedAnimationCompletionDelegate(Action callback, float delay)
	{
		yield return new WaitForSeconds(delay);
		callback();
	}
}
