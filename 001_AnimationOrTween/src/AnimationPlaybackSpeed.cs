/*
 * Applies one configured playback speed to every animation state at start.
 */
using UnityEngine;

public class AnimationPlaybackSpeed : MonoBehaviour
{
	[SerializeField] private float playbackSpeed = 1;

	void Start()
	{
		foreach (AnimationState state in animation)
		{
			state.speed = playbackSpeed;
		}
	}
}
