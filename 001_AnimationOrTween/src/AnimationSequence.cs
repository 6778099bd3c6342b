/*
 * Plays a clip sequence on the object's legacy Animation component: every intro clip in list
 * order, then one loop clip, then the outro clips, after which the GameObject is destroyed.
 * StartSequence registers the loop clip under a derived name and queues the clips behind one
 * another. Update watches that loop clip and calls PlayOutro once LoopDuration seconds of frame
 * time have passed, or at once if Kill was called during the intro. PlayOutro waits for the summed
 * outro length and then destroys the object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Effects/Animation Sequence")]
public class AnimationSequence : MonoBehaviour
{
    [SerializeField]
    private List<AnimationClip> introClips;

    [SerializeField]
    private AnimationClip loopClip;

    [SerializeField]
    private List<AnimationClip> outroClips;

    [SerializeField]
    private bool fireAtStart;

    public float LoopDuration;

    private float loopElapsed;

    private bool dieAfterIntro;

    private string loopClipName;

    public bool PlayingOutro { get; private set; }

    public bool PlayingIntro
    {
        // This is also true before StartSequence and whenever the loop clip is not playing,
        // because it only checks that no outro has begun.
        get { return !this.PlayingOutro && !this.animation.IsPlaying(this.loopClipName); }
    }

    private void Start()
    {
        if (this.fireAtStart)
        {
            this.StartSequence();
        }
    }

    public void StartSequence(float? loopDuration = null)
    {
        if (loopClip != null)
        {
            // The clip is added as a copy under the name plus "_sequence", and PlayingIntro,
            // Update and the queueing below all look it up by that name.
            this.loopClipName = loopClip.name + "_sequence";
            this.animation.AddClip(this.loopClip, this.loopClipName);
        }

        if (loopDuration.HasValue)
        {
            this.LoopDuration = loopDuration.Value;
        }

        foreach (AnimationClip introClip in this.introClips)
        {
            this.animation.PlayQueued(introClip.name);
        }

        if (!string.IsNullOrEmpty(this.loopClipName))
        {
            this.animation.PlayQueued(this.loopClipName);
        }
        else
        {
            Debug.LogWarning("Anim Sequence does not have a loop clip");
            this.EnqueueOutro();
        }
    }

    private void Update()
    {
        // loopElapsed grows only while the loop clip plays. With LoopDuration 3, the outro starts
        // on the first frame after about 3 seconds of accumulated deltaTime.
        if (this.animation.IsPlaying(this.loopClipName))
        {
            if (this.dieAfterIntro)
            {
                PlayOutro();
            }
            else if (this.loopElapsed < this.LoopDuration)
            {
                this.loopElapsed += Time.deltaTime;
            }
            else
            {
                this.PlayOutro();
            }
        }
    }

    private void EnqueueOutro()
    {
        foreach (AnimationClip outroClip in this.outroClips)
        {
            this.animation.PlayQueued(outroClip.name);
        }
    }

    public void Kill()
    {
        // During the intro the flag only defers the outro until Update sees the loop clip start.
        // Once the outro is running, a second Kill does nothing.
        if (this.PlayingIntro)
        {
            this.dieAfterIntro = true;
        }
        else if (!this.PlayingOutro)
        {
            this.PlayOutro();
        }
    }

    public void PlayOutro()
    {
        // Stopping every clip also stops the loop clip, so Update stops seeing it play and does
        // not call PlayOutro again on later frames.
        this.animation.Stop();
        this.EnqueueOutro();
        this.PlayingOutro = true;
        this.StartCoroutine(this.CoDestroyAfterOutro());
    }

    private IEnumerator CoDestroyAfterOutro()
    {
        // For outro clips of 1.0 and 0.5 seconds, the object is destroyed 1.5 seconds after the
        // outro starts.
        yield return new WaitForSeconds(this.GetOutroTime());
        Destroy(this.gameObject);
    }

    public float GetIntroTime()
    {
        float time = 0f;
        foreach (AnimationClip introClip in this.introClips)
        {
            time += introClip.length;
        }

        return time;
    }

    public float GetOutroTime()
    {
        float time = 0f;
        foreach (AnimationClip introClip in this.outroClips)
        {
            time += introClip.length;
        }

        return time;
    }
}
