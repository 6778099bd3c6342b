using UnityEngine;

public class LabelPopper : MonoBehaviour
{
    [SerializeField]
    private UILabel label;

    private float duration;

    public bool InProgress { get; private set; }

    public void Init(string text, float delay = 2.0f, float duration = 2.0f)
    {
        if (label == null)
        {
            Debug.LogError("LabelPopper doesn't have a UILabel assigned!");
            return;
        }

        label.text = text;

        // Hidden until Pop shows it.
        NGUITools.SetActive(gameObject, false);

        this.duration = duration;
        
        // A negative delay leaves the label hidden and never in progress.
        if (delay >= 0f)
        {
            Invoke("Pop", delay);
            InProgress = true;
        }
    }

    /// <summary>
    /// Finishes the Popper without waiting for timers, starting transitions, or effect changes.
    /// </summary>
    public void FinishNow()
    {
        if (InProgress)
        {
            // The pending call is cancelled so Pop does not run twice.
            CancelInvoke("Pop");
            Pop();
        }
    }

    /// <summary>
    /// Resumes from waiting for a delay, by turning self back on and tweening alpha toggle 
    /// and punching scale toggle to reveal/emphasize the end state.
    /// </summary>
    public void Pop()
    {
        // Guard makes repeated or late calls do nothing.
        if (InProgress)
        {
            InProgress = false;
            NGUITools.SetActive(gameObject, true);
            TweenAlpha.Begin(gameObject, duration, 1.0f);

            // Fade and punch use the same duration passed to Init.
            UIHelpers.Instance.TweenPunchScale(gameObject, duration, 2.0f);
        }
    }
}
