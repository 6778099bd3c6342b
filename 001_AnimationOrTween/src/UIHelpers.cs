/*
 * Singleton set in Awake that starts scale or colour tweens shaped by curvePunch. TweenPunchScale
 * multiplies the object's current scale, so a call made mid-tween multiplies an already changed
 * scale. TweenPunchScaleAbsolute multiplies a given startScale instead.
 */
using UnityEngine;

public class UIHelpers : MonoBehaviour
{
	public static UIHelpers Instance { get; private set; }

	public AnimationCurve curvePunch;
	
	private void Awake() 
	{
		Instance = this;
	}
	
	public void TweenPunchScale(GameObject go, float duration, float amount = 2.0f)
	{
		TweenScale tween = TweenScale.Begin(go, duration, go.transform.localScale * amount);
		tween.animationCurve = curvePunch;
	}
	
	public void TweenPunchColor(GameObject go, float duration, Color color)
	{
		TweenColor tween = TweenColor.Begin(go, duration, color);
		tween.animationCurve = curvePunch;
	}
	
	public void TweenPunchScaleAbsolute(GameObject go, float duration, Vector3 startScale, float amount = 2.0f)
	{
		TweenScale tween = TweenScale.Begin(go, duration, startScale * amount);
		tween.animationCurve = curvePunch;
	}
}
