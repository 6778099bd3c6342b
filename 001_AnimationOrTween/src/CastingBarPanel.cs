using System;
using UnityEngine;

/// <summary>
/// Provides UI for casting bar of the skill that's used
/// </summary>
[AddComponentMenu("Panels/Nameplate Panel")]
public class CastingBarPanel : NGPanel
{
    [SerializeField]
    private UISlider castingBar;    // casting bar slider

    [SerializeField]
    private UILabel textObject;     // name of the skill to be displayed on the casting bar

    private float currentTime;      // time elapsed since the beginning of casting
    private float targetTime;       // time at which casting is completed

    // property that gets/sets the value of the casting bar in form
    // of a value ranging from 0 - 1
    public float Value
    {
        get { return castingBar.value; }
        set { castingBar.value = value; }
    }

    // this delegate executes when casting is complete
    public Action OnComplete { get; set; }

    private void Start()
    {
        // initialize current time and target time
        currentTime = 0f;
        // A very large target keeps the bar from completing before SetTime is called.
        targetTime = 1000f;
    }

    private void Update()
    {
        // updates the current time by adding the amount of time elapsed since last frame
        currentTime += Time.deltaTime;

        // we have reached the time when casting is completed
        if (currentTime >= targetTime)
        {
            // executes the OnComplete delegate if it is not null
            if (OnComplete != null)
            {
                // OnComplete is invoked before Visible is set to false.
                OnComplete();
            }

            // panel is no longer visible
            Visible = false;
        }
        else
        {
            // sets the value of the casting bar so that it reflects the progress
            castingBar.value = currentTime / targetTime;
        }
    }

    // sets the text to be displayed on the casting bar
    public void SetText(string text)
    {
        // Null text leaves the previous label in place.
        if (text == null) return;

        textObject.text = text;
    }

    // sets the time of the time slider
    public void SetTime(float currentTime, float targetTime)
    {
        if (!Visible)
        {
            Visible = true;
        }

        // converts time from millisecond to seconds
        this.targetTime = targetTime / 1000f;
        // Both arguments are in milliseconds; for example 500 and 2000 give 0.5 of 2 seconds, a
        // bar at 25%.
        this.currentTime = currentTime/1000f;

        // enabled is set to true again so that Update keeps running after a new time is set.
        enabled = true;

        if(GameController.Instance.Listener.IsDebugLogEnabled)
        {
            Debug.Log("Showing Casting Bar -- Time = " + targetTime);
        }
    }
}
