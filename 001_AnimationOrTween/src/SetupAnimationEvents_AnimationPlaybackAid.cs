/*
 * Serializable per-clip event tables, each entry a message name and a frame number converted to
 * seconds at 30 frames per second. A component passes them to SetupAnimationEvents.SetupEvents in
 * Awake.
 */
using System;
using UnityEngine;


#region Animation Definitions
[Serializable]
public class AnimationDefinitions
{
	[Serializable]
	public class AnimationClipData
	{
		[Serializable]
		public class ClipEventData
		{
			public string messageName;
			public int frameNumber;

			public float Time
			{
				// Example: frame 45 gives 1.5 seconds.
				get { return (float)frameNumber / 30.0f; }
			}
		}
		
		public AnimationClip clip;
		public ClipEventData[] clipData;
	}
	public Animation animationComponent;
	public AnimationClipData[] allClipData;
}
#endregion

#region Animation Data
class AnimationEventData : MonoBehaviour
{
	[SerializeField]
	private AnimationDefinitions definition;

	#region Unity Callbacks

	void Awake()
	{
		SetupAnimationEvents.SetupEvents(definition, this);
	}
	#endregion
}
#endregion
