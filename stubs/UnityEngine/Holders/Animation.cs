// Stand-in for the Unity engine (UnityEngine): legacy Animation as a plain holder of its clips and of which states are
// playing (no pose is sampled and states do not advance with time).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Loop = 2,
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2,
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> events = new List<AnimationEvent>();

        /// <summary>Length in seconds (0: no curves here).</summary>
        public float length { get; }

        public void AddEvent(AnimationEvent evt)
        {
            this.events.Add(evt);
        }
    }

    /// <summary>One clip's playback state in an Animation; a copy of the Animation (Instantiate) gets copies.</summary>
    [Serializable]
    public sealed class AnimationState
    {
        private List<Transform> mixing = new List<Transform>();

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            this.speed = 1f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; }
        public float time { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return (object)this.clip == null ? 0f : this.clip.length; }
        }

        public float normalizedTime
        {
            get { return this.length > 0f ? this.time / this.length : 0f; }
            set { this.time = value * this.length; }
        }

        public void AddMixingTransform(Transform mix, bool recursive = true)
        {
            this.mixing.Add(mix);
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // Not readonly: Instantiate copies the states, as Unity's copy of an Animation keeps its clips.
        private List<AnimationState> states = new List<AnimationState>();
        private AnimationClip defaultClip;

        /// <summary>The default clip.</summary>
        public AnimationClip clip
        {
            get
            {
                return this.defaultClip;
            }
        }

        /// <summary>The state named so, or null.</summary>
        public AnimationState this[string name]
        {
            get { return this.states.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return this.states.Exists(s => s.enabled); }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(this.states).GetEnumerator();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("Animation.AddClip: clip is null");
                return;
            }
            AnimationState old = this[newName];
            if (old != null)
            {
                this.states.Remove(old);
            }
            this.states.Add(new AnimationState(clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public bool Play()
        {
            return (object)this.defaultClip != null && this.Play(this.defaultClip.name);
        }

        public bool Play(string animation)
        {
            return this.CrossFade(animation, 0f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation)
        {
            this.CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            this.CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        /// <summary>Starts the state at full weight and stops the others of its layer (or all, with StopAll).</summary>
        public bool CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState state = this.Find(animation);
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in this.states)
            {
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
                {
                    other.enabled = false;
                    other.weight = 0f;
                    other.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.time = 0f;
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        /// <summary>Sets the state's weight without touching the others; a weight of 0 stops it.</summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = this.Find(animation);
            if (state != null)
            {
                state.weight = targetWeight;
                state.enabled = targetWeight > 0f;
            }
        }

        /// <summary>Queued plays start at once: states do not advance, so nothing would ever finish before them.</summary>
        public AnimationState PlayQueued(string animation)
        {
            return this.CrossFadeQueued(animation, 0f, QueueMode.CompleteOthers);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            return this.CrossFade(animation, fadeLength, PlayMode.StopSameLayer) ? this[animation] : null;
        }

        public void Stop()
        {
            foreach (AnimationState state in this.states)
            {
                state.enabled = false;
                state.weight = 0f;
                state.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.enabled = false;
                state.weight = 0f;
                state.time = 0f;
            }
        }

        /// <summary>Samples the current pose in Unity; there is no pose here.</summary>
        public void Sample()
        {
        }

        /// <summary>Keeps a layer's states in step in Unity; states do not advance here.</summary>
        public void SyncLayer(int layer)
        {
        }

        private AnimationState Find(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
            }
            return state;
        }
    }
}
