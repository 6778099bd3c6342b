/*
 * Holds the one item the player is interacting with in static state and points the camera at it.
 * Type 2 items also pause input, zoom in close, shift the camera sideways, turn to face the player
 * and play a greeting; EndInteraction reverses those same steps for that type and clears the item.
 */
using System;
using UnityEngine;

using Photon.MmoDemo.Client;

class InteractionStateController
{
	private const float zoomTime = 1f;
	
	private const float offsetDampTime = 0.3f;

	/// <summary>
	/// Camera distance saved when a type 2 interaction starts, so EndInteraction can zoom back to
	/// it.
	/// </summary>
	private static float previousTargetDistance;

	public static Item InteractionItem
	{
		get;
		private set;
	}

	public static bool IsInteracting
	{
		get
		{
			return InteractionItem != null;
		}
	}

	public static void StartInteraction(Item interactionItem)
	{
		if (interactionItem == null)
		{
			throw new ArgumentNullException ("interactionItem");
		}

		InteractionItem = interactionItem;

		ItemModelResponder responder = GameController.Instance.GetItemModelResponderForItem(interactionItem);

		// Type 2 gets the full treatment; any other type only becomes a camera target, with weight
		// 0.67 instead of 1.
		if (interactionItem.Type == 2)
		{
			GameController.Instance.InputController.SetPaused(true);
			CameraController.Instance.AddTarget(responder.gameObject, 1f);
			previousTargetDistance = CameraController.Instance.DesiredCameraDistance;
			// Zooms to the minimum distance over one second under the TalkingToNPC priority.
			CameraController.Instance.ZoomToDistance(CameraController.Instance.MinDistance, zoomTime, CameraController.ZoomPriority.TalkingToNPC);
			CameraController.Instance.SmoothDampToAdditionalOffset(new Vector3(1.5f, 0, 0), offsetDampTime);

			responder.FacePlayer();

			CharacterSoundController sounds = responder.CharacterSounds;

			if (sounds != null)
			{
				sounds.PlayClipForContext(AudioContext.Hello, 1, false, false);
			}
		}
		else
		{
			CameraController.Instance.AddTarget(responder.gameObject, 0.67f);
		}
	}

	public static void EndInteraction()
	{
		// Ending with no current item does nothing.
		if (InteractionItem == null)
		{
			return;
		}

		ItemModelResponder responder = GameController.Instance.GetItemModelResponderForItem(InteractionItem);

		CameraController.Instance.RemoveTarget(responder.gameObject);

		if (InteractionItem.Type == 2)
		{
			GameController.Instance.InputController.SetPaused(false);
			CameraController.Instance.ZoomToDistance(previousTargetDistance, zoomTime, CameraController.ZoomPriority.TalkingToNPC);
			CameraController.Instance.SmoothDampToAdditionalOffset(Vector3.zero, offsetDampTime);

			responder.EndFacePlayer();

			CharacterSoundController sounds = responder.CharacterSounds;

			if (sounds != null)
			{
				sounds.PlayClipForContext(AudioContext.Goodbye, 1, false, false);
			}
		}

		// Cleared last so InteractionItem is still available while the camera and responder are
		// restored.
		InteractionItem = null;
	}
}
