using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
    [SerializeField]
        private AnimationCurve animCurve;

    /// <summary>
    /// Kept as Vector2, so the z of any Vector3 assigned here is dropped.
    /// </summary>
    private Vector2 startOffset;
    private Vector2 endOffset;

    [SerializeField]
        private float TweenSpeed = 0.5f;

    public enum PointDirection
    {
        Up,
        Down,
        Left,
        Right
    }

    public TutorialArrow()
    {
    }

    public void Init(PointDirection direction, Vector2 offset)
    {
        startOffset = offset;

        // SetDirection must run before the tween starts, because StartScaleTween reads the
        // localScale it sets.
        SetDirection(direction);
        StartScaleTween();
    }

    public void InitWithPosTween(PointDirection direction, GameObject sourceObj, GameObject destObj, Vector3 sourceOffset, Vector3 destOffset)
    {
        // Both ends come from InverseTransformPoint of the other objects' world positions plus the
        // given offsets.
        startOffset = transform.InverseTransformPoint(sourceObj.transform.position) + sourceOffset;
        endOffset = transform.InverseTransformPoint(destObj.transform.position) + destOffset;

        SetDirection(direction);
        StartPositionTween();
    }

    private void SetDirection(PointDirection direction)
    {
        // Only Right mirrors the arrow; Up, Down and Left all keep the unflipped scale and
        // rotation.
        bool flipX = direction == PointDirection.Right;

        gameObject.transform.localPosition = startOffset;
        gameObject.transform.localScale = new Vector3(flipX ? -1 : 1, 1, 1);
        gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, flipX ? -24.2f : 24.2f)); //this angle has been slightly adjusted since the perfectly symmetrical 25 deg wasn't looking symmetrical. 24.2f looks better, don't ask.
    }

    private void StartScaleTween()
    {
        // Grows the current scale, including any mirroring: for Right, (-1,1,1) becomes
        // (-1.5,1.5,1.5).
        Vector3 scaleTo = gameObject.transform.localScale * 1.5f;

        TweenScale tween = TweenScale.Begin(gameObject, TweenSpeed, scaleTo);
        // PingPong runs back and forth between the base scale and the enlarged one.
        tween.style = UITweener.Style.PingPong;
        tween.animationCurve = animCurve;
    }

    private void StartPositionTween()
    {
        // Movement runs 2.5 times slower than the scale pulse: the default 0.5 gives 1.25 seconds
        // per pass.
        TweenPosition tween = TweenPosition.Begin(gameObject, TweenSpeed * 2.5f, endOffset);
        tween.style = UITweener.Style.Loop;
        tween.animationCurve = animCurve;
    }
    
}
