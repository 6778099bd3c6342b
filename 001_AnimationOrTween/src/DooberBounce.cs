/*
 * Launches an object along a three-point iTween path from start to end, arcing through a raised
 * midpoint, and returns the flight time plus any random delay.
 */
using System.Xml.Serialization;
using UnityEngine;

class DooberBounce : MonoBehaviour
{
	private const float lobHeightVariance = .5f;
	private const float lobTimeVariance = .07f;
	private const float maxDelay = .2f;

	private float lobHeight = 3F;
	private float lobTime = .6f;

	public float AnimateWithProperties(GameObject modelObject, Vector3 startPosition, Vector3 endPosition, bool useRandomDelay = false)
	{
		float delay = (useRandomDelay) ? UnityEngine.Random.Range(0, maxDelay) : 0;

		lobHeight += UnityEngine.Random.Range(-lobHeightVariance, lobHeightVariance);
		lobTime += UnityEngine.Random.Range(-lobTimeVariance, lobTimeVariance);
		
		// The midpoint is halfway in x and z but sits lobHeight above the start's y, not above the
		// average of both heights.
		var middlePosition = new Vector3(startPosition.x + ((endPosition.x - startPosition.x) /2), startPosition.y + lobHeight, startPosition.z + ((endPosition.z - startPosition.z) /2));
		var path = new Vector3[] {startPosition, middlePosition, endPosition};
		
		iTween.MoveTo(modelObject, iTween.Hash("position", endPosition, "path", path, "movetopath", false, "time", lobTime, "easeType", iTween.EaseType.linear, "delay", delay));

		return lobTime + delay;
	}
}
