/*
 * Destroys its GameObject on the first LateUpdate in which the attached particle system is no
 * longer alive.
 */
using UnityEngine;

public class AutoDestructParticleSystem : MonoBehaviour
{
	void LateUpdate()
	{
		// auto destruction
		if (!particleSystem.IsAlive())
		{
			GameObject.Destroy(gameObject);
		}
	}
}
