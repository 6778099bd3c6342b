/*
 * Moves a UISlider from a start value to an end value over drainTime seconds, after a waitTime
 * pause. Each Drain call restarts the animation. While the pause is still running, a new call
 * keeps the slider's current value instead of jumping to the new start, so quick repeated calls
 * merge into one move.
 */
using UnityEngine;
using System.Collections;

public class DrainingBar : MonoBehaviour
{
    [SerializeField] UISlider slider;

    float goalValue;
    bool isWaiting;
    float drainHealthTimer;

    [SerializeField] float waitTime = 0.5f;
    float drainTime = 0.5f;

    void OnEnable()
    {
        // The bar starts at 0 every time it is enabled.
        slider.value = 0;
    }

    void OnDisable ()
    {
        StopAllCoroutines();
        isWaiting = false;
    }

    public void Drain (float start, float end)
    {
        if (!isWaiting) 
            slider.value = start;

        goalValue = end;

        StopAllCoroutines();
        StartCoroutine(DrainAnimation());
    }

    IEnumerator DrainAnimation ()
    {
        isWaiting = true;
        yield return new WaitForSeconds(waitTime);
        isWaiting = false;

        drainHealthTimer = drainTime;

        var startingValue = slider.value;

        while (drainHealthTimer > 0)
        {
            // Example: with drainTime 0.5 and 0.25 s left, t is 0.5, so the slider sits halfway
            // between its starting value and the goal.
            var smoothVal = Mathf.Lerp(startingValue, goalValue, (drainTime - drainHealthTimer) / drainTime);

            slider.value = smoothVal;
            drainHealthTimer -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

            // The loop ends as soon as the timer reaches 0 or less, before t reaches 1, so the
            // goal is set exactly here.
            slider.value = goalValue;
            drainHealthTimer = 0;
    }
}
