/*
 * Draws a debug overlay of frame-time spread, frame rates, network traffic and ping. Awake builds
 * seven interval probes: three frame-rate probes over 0.5, 1 and 3 second intervals, and four
 * network-rate probes reading the Photon peer. Start runs one coroutine per probe on this
 * component, and each probe samples its counter every interval and turns the change into a
 * per-second rate. Update feeds every frame time into FpsDeviation, and OnGUI draws ToString in a
 * box; ToLog gives the same figures as one tab-separated row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Photon.MmoDemo.Client;
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    private IntervalFloatProbe[] intervalFloatProbes;
    private FpsDeviation fpsDeviation;

    public void Awake()
    {
        const float intervalSec = 1.0f;
        // Order matters: ToString reads index 1, the one-second frame-count probe, for its short
        // display.
        intervalFloatProbes = new[]
        {
            new IntervalFloatProbe("fpsB", 0.5f, () => Time.frameCount),
            new IntervalFloatProbe("fpsC", 1.0f, () => Time.frameCount),
            new IntervalFloatProbe("fpsD", 3.0f, () => Time.frameCount),
            new IntervalFloatProbe("KBdn", intervalSec, PeerValue(p => p.BytesIn / 1024.0f)),
            new IntervalFloatProbe("KBup", intervalSec, PeerValue(p => p.BytesOut / 1024.0f)),
            new IntervalFloatProbe("Send", intervalSec, PeerValue(p => p.TrafficStatsOutgoing.TotalCommandCount)),
            new IntervalFloatProbe("Recv", intervalSec, PeerValue(p => p.TrafficStatsIncoming.TotalCommandCount)),
        };

        // A window of 50 actually keeps 49 frame times, because AddFrame dequeues as soon as the
        // count reaches 50.
        fpsDeviation = new FpsDeviation(50);
    }

    /// <summary>
    /// Wraps a peer getter so a probe reads 0 while the controller, game or peer is missing,
    /// instead of throwing inside the coroutine.
    /// </summary>
    private static Func<float> PeerValue(Func<PhotonPeer, float> get)
    {
        return () =>
        {
            return GameController.Instance != null
                && GameController.Instance.Game != null
                && GameController.Instance.Game.Peer != null
                ? get(GameController.Instance.Game.Peer)
                : 0.0f;
        };
    }

    private static float PeerRtt()
    {
        // Gives 0 when there is no game or peer yet.
        return GameController.Instance.Game != null
            && GameController.Instance.Game.Peer != null
            ? GameController.Instance.Game.Peer.RoundTripTime
            : 0;
    }

    public void Start()
    {
        // The coroutines live on this MonoBehaviour, so they run only while it is enabled and
        // active.
        foreach (var probe in intervalFloatProbes)
        {
            probe.StartCoroutine(this);
        }
    }

    /// <summary>
    /// Clears all statistics and turns on and zeroes the peer's traffic counters. The Send and Recv
    /// probes read those counters, and the reset probes take their baselines on their next tick.
    /// </summary>
    private void Reinitialize()
    {
        fpsDeviation.Reset();

        foreach (var probe in intervalFloatProbes)
        {
            probe.Reset();
        }

        if (GameController.Instance.Game != null && GameController.Instance.Game.Peer != null)
        {
            var peer = GameController.Instance.Game.Peer;
            peer.TrafficStatsEnabled = true;
            peer.TrafficStatsReset();
        }
    }

    public void Update()
    {
        fpsDeviation.AddFrame(Time.deltaTime);
    }

    private static bool ControlO()
    {
        // True only on the frame O goes down while left Control is held.
        return Input.GetKeyDown(KeyCode.O) && Input.GetKey(KeyCode.LeftControl);
    }

    private static bool TwoFingerDoubleTap()
    {
        // True while exactly two touches are down and the first has been tapped more than once in
        // a row.
        return Input.touchCount == 2 && Input.GetTouch(0).tapCount > 1;
    }

    /// <summary>
    /// True only when every probe has produced at least one reading since its last reset.
    /// </summary>
    private bool IsValid
    {
        get
        {
            foreach (var probe in intervalFloatProbes)
            {
                if (!probe.IsValid)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public void OnGUI()
    {
        // Level 0 hides the overlay; level 2 shows only frame rate and ping, and any other level
        // of 1 or more shows everything.
        if (GameController.DebugUILevel < 1) return;

        if (DebugConsole.Instance != null)
        {
            if (DebugConsole.Instance.IsOpen) return;
            GUI.skin = DebugConsole.Instance.DebugGUISkin;
        }

        var content = new GUIContent(ToString());
        // The box is sized to its text and pinned to the left edge, 50 pixels above the bottom of
        // the screen.
        var size = GUI.skin.GetStyle("Box").CalcSize(content);
        var rect = new Rect(0.0f, Screen.height - size.y - 50, size.x, size.y);
        GUI.Box(rect, content);
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        if (GameController.DebugUILevel == 2)
        {
            // Rounded one-second frame-count rate, e.g. 60 frames over 1.0 s gives "fps: 60".
            sb.AppendLine(" fps: " + Mathf.Round(intervalFloatProbes[1].Value));
        }
        else
        {
            sb.AppendLine(fpsDeviation.ToString());
            foreach (var probe in intervalFloatProbes)
            {
                sb.AppendLine(probe.ToString());
            }
        }

        sb.Append("ping: ");
        sb.Append(PeerRtt().ToString());

        return sb.ToString();
    }

    public string ToLog()
    {
        var sb = new StringBuilder();

        sb.Append(fpsDeviation.ToLog());
        foreach (var probe in intervalFloatProbes)
        {
            sb.Append(probe.ToLog());
        }
        // Ping is the row's last column with no trailing tab; every other entry ends with one.
        sb.Append(PeerRtt().ToString());

        return sb.ToString();
    }

    /// <summary>
    /// Tracks how uneven frame times are over a sliding window, along with the lowest and highest
    /// spread seen since the last reset.
    /// </summary>
    private sealed class FpsDeviation
    {
        private readonly int numFrames;

        public FpsDeviation(int numFrames)
        {
            this.numFrames = numFrames;
            Reset();
        }

        public float Value { get; private set; }
        public float Min { get; private set; }
        public float Max { get; private set; }
        public bool IsValid { get; private set; }

        public void Reset()
        {
            IsValid = false;
            frameTimes.Clear();
            Value = 0;
            // Starting Min at the largest float and Max at the smallest makes the first computed
            // Value become both.
            Min = float.MaxValue;
            Max = float.MinValue;
        }

        private readonly Queue<float> frameTimes = new Queue<float>();

        public void AddFrame(float frameTime)
        {
            frameTimes.Enqueue(frameTime);
            if (frameTimes.Count == numFrames)
            {
                frameTimes.Dequeue();
                CalcValue();
            }
        }

        /// <summary>
        /// Value is the square root of the summed squared deviations from the window mean, with no
        /// division by the count. For example, frame times 0.01 and 0.03 (mean 0.02) give
        /// sqrt(0.0001 + 0.0001) ≈ 0.014.
        /// </summary>
        private void CalcValue()
        {
            var avg = frameTimes.Average();
            var sum = 0.0f;
            foreach (var frameTime in frameTimes)
            {
                var devi = frameTime - avg;
                sum += (devi * devi);
            }

            Value = Mathf.Sqrt(sum);
            Min = Mathf.Min(Min, Value);
            Max = Mathf.Max(Max, Value);
            IsValid = true;
        }

        public override string ToString()
        {
            return IsValid
                ? string.Format("devi: {0:0.00}\t\t{1:0.00}\t\t{2:0.00}", Value, Min, Max)
                : "?";
        }

        public string ToLog()
        {
            // An invalid state still emits three tab-separated blanks, so log columns stay
            // aligned.
            return IsValid
                ? string.Format("{0}\t{1}\t{2}\t", Value, Min, Max)
                : " \t \t \t";
        }
    }

    /// <summary>
    /// Turns a steadily increasing counter into a per-second rate by sampling it on a timer and
    /// dividing the change by the real time elapsed.
    /// </summary>
    private sealed class IntervalFloatProbe
    {
        private readonly Func<float> getValue;
        private readonly float intervalSec;
        private readonly string label;

        public IntervalFloatProbe(string label, float intervalSec, Func<float> getValue)
        {
            this.label = label;
            this.intervalSec = intervalSec;
            this.getValue = getValue;

            DoReset();
        }

        public float Value { get; private set; }
        public float Min { get; private set; }
        public float Max { get; private set; }
        public bool IsValid { get; private set; }

        /// <summary>
        /// Only flags the reset; the coroutine's next Tick performs it, so the new baseline is
        /// taken on the probe's own schedule.
        /// </summary>
        public void Reset()
        {
            wantReset = true;
            IsValid = false;
        }

        private float previousSec;
        private float previousValue;
        private bool wantReset;

        private void Tick()
        {
            // Uses unscaled real time, while WaitForSeconds waits in scaled time, so the rate
            // stays per real second even when the time scale changes.
            var nowSec = Time.realtimeSinceStartup;
            var deltaSec = nowSec - previousSec;
            previousSec = nowSec;

            // A resetting tick only records a new baseline; the first new reading comes one
            // interval later.
            if (wantReset)
            {
                DoReset();
                return;
            }

            UpdateValues(deltaSec);
        }

        private void DoReset()
        {
            Value = 0;
            Min = float.MaxValue;
            Max = float.MinValue;
            previousSec = Time.realtimeSinceStartup;
            // The baseline lets the first rate be measured against the value at reset rather than
            // from zero.
            previousValue = getValue();
            IsValid = false;
            wantReset = false;
        }

        private void UpdateValues(float deltaSec)
        {
            var currentValue = getValue();
            var deltaValue = currentValue - previousValue;
            previousValue = currentValue;

            // For example, frameCount rising from 1000 to 1030 over 0.5 s gives 60.
            Value = deltaValue / deltaSec;
            Min = Mathf.Min(Min, Value);
            Max = Mathf.Max(Max, Value);
            IsValid = true;
        }

        public void StartCoroutine(MonoBehaviour host)
        {
            host.StartCoroutine(Coroutine());
        }

        /// <summary>
        /// Runs until the host is disabled or destroyed; the first sample is taken one interval
        /// after start.
        /// </summary>
        public IEnumerator Coroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(intervalSec);
                Tick();
            }
        }

        public override string ToString()
        {
            return IsValid
                ? string.Format("{0}: {1:0.00}\t\t{2:0.00}\t\t{3:0.00}", label, Value, Min, Max)
                : "?";
        }

        public string ToLog()
        {
            return IsValid
                ? string.Format("{0}\t{1}\t{2}\t", Value, Min, Max)
                : " \t \t \t";
        }
    }
}
