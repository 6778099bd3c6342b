/*
 * Bobs the object up and down from its starting local position while enabled. A coroutine, started
 * on enable and stopped on disable, samples a two-bounce AnimationCurve at the end of each frame,
 * using Time.time wrapped to timeLength.
 */
using System.Collections;
using UnityEngine;

public class SimpleBounce : MonoBehaviour
{
    public int timeLength = 3; // the length of an entire "bob"
    public float bounceHeight = 1; // height of entire bounce
    public float timeStartOffset = 0f;

    private AnimationCurve anim;
    private bool hasInit;

    private Transform cachedTransform;
    private Vector3 startingPosition;

    private void Init()
    {
        // Init runs only once, so re-enabling keeps the first captured starting position.
        cachedTransform = this.transform;

        startingPosition = cachedTransform.localPosition;

        // Five keys 0.15 s apart put two peaks of bounceHeight at 0.15 and 0.45 s past
        // timeStartOffset, ending at 0.6 s; steep tangents at the ground keys give sharp landings.
        float steepness = 60;
        float np1 = 0.15f;
        Keyframe[] k;
        k = new Keyframe[5];
        k[0] = new Keyframe(timeStartOffset + np1 * 0, 0.0f, 0.0f, steepness);
        k[1] = new Keyframe(timeStartOffset + np1 * 1, bounceHeight, 0.0f, 0.0f);
        k[2] = new Keyframe(timeStartOffset + np1 * 2, 0.0f, steepness, steepness);
        k[3] = new Keyframe(timeStartOffset + np1 * 3, bounceHeight, 0.0f, 0.0f);
        k[4] = new Keyframe(timeStartOffset + np1 * 4, 0.0f, steepness, 0.0f);

        anim = new AnimationCurve(k);

        hasInit = true;
    }

    private void OnEnable()
    {
        StartCoroutine("Animate");
    }

    private void OnDisable()
    {
        StopCoroutine("Animate");
    }

    private IEnumerator Animate()
    {
        WaitForEndOfFrame continueWaitCondition = new WaitForEndOfFrame();

        yield return continueWaitCondition;

        if (!this.hasInit)
        {
            this.Init();
        }
        
        // Waits Time.time modulo timeLength before moving; at Time.time 4.5 with timeLength 3 that
        // is 1.5 s.
        yield return new WaitForSeconds(Time.time % timeLength);
        Vector3 temp = new Vector3(0, anim.Evaluate(Time.time % timeLength), 0);

        while (true)
        {
            cachedTransform.localPosition = this.startingPosition + temp;

            yield return continueWaitCondition;

            // Past the last key the curve holds 0, so the object rests for the rest of each cycle.
            temp.Set(0, anim.Evaluate(Time.time % timeLength), 0);
        }
    }
}
