// Replaces iTween, the tweening script: each call adds an iTween component to the target that moves the
// values over time in its Update (Time.deltaTime), then sends "oncomplete" (with "oncompleteparams") to
// "oncompletetarget", or to the target, and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each public call adds a new iTween component to the target. Before that, it stops any unfinished
/// tween of the same kind on that object, copies the arguments into a case-insensitive table and
/// adds the component to the static running list that StopByName searches. Update counts down
/// "delay", then Begin reads the start values and builds the apply step. Update calls that step
/// every frame with the eased fraction of "time" until the fraction reaches 1. Complete then
/// removes the tween and sends "oncomplete".
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only seven of iTween's ease types are defined here. A name outside them, given as a string,
    /// fails to parse in GetEase and falls back to that method's default.
    /// </summary>
    public enum EaseType
    {
        easeInQuad,
        easeInBack,
        easeOutBack,
        easeInElastic,
        easeOutElastic,
        easeOutBounce,
        linear,
    }

    private enum Kind
    {
        Move,
        Scale,
        Rotate,
        Punch,
        Shake,
        Value,
        Fade,
    }

    private static readonly List<iTween> running = new List<iTween>();

    private Kind kind;
    private Hashtable args;
    private bool reverse;
    private bool relative;
    private string tweenName;
    private float time;
    private float delay;
    private EaseType easeType;
    private bool started;
    private bool done;
    private float elapsed;
    private Action<float> apply;

    /// <summary>Builds the argument table from name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // With an odd argument count, the last item is silently dropped here, whereas iTween's
        // Hash logs an error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>Moves to "position" (or "x"/"y"/"z", or along "path"), in local space with "islocal".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, false, false);
    }

    /// <summary>Starts at "position" (or the path) and moves back to where the object is now.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, true, false);
    }

    /// <summary>Scales to "scale" (or "x"/"y"/"z").</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, false, false);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    /// <summary>Rotates to the Euler angles "rotation" (or "x"/"y"/"z") the short way round.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate, false, false);
    }

    /// <summary>Rotates by "amount" (or "x"/"y"/"z") full turns, in local space.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate, false, true);
    }

    /// <summary>Bounces the scale by "amount" and settles back.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Punch, false, false);
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    /// <summary>Shakes the position randomly by up to "amount" (or "x"/"y"/"z"), fading out, then restores it.</summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Shake, false, false);
    }

    /// <summary>Sends "onupdate" to "onupdatetarget" each frame with a value between "from" and "to" (float, Vector2, Vector3 or Color).</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value, false, false);
    }

    /// <summary>Fades the renderers' material alpha to "alpha".</summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Fade, false, false);
    }

    /// <summary>Starts the renderers' material alpha at "alpha" and fades back to the current one.</summary>
    public static void FadeFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Fade, true, false);
    }

    /// <summary>Stops every running tween started with that "name", without completing it.</summary>
    public static void StopByName(string name)
    {
        foreach (iTween tween in running.ToArray())
        {
            if (tween.tweenName == name)
            {
                tween.Stop();
            }
        }
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind, bool reverse, bool relative)
    {
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.kind == kind && !other.done)
            {
                other.Stop();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.reverse = reverse;
        tween.relative = relative;
        tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        tween.tweenName = tween.args["name"] as string;
        tween.delay = tween.GetFloat("delay", 0f);
        tween.easeType = tween.GetEase();
        running.Add(tween);
    }

    /// <summary>
    /// Time.deltaTime is always used and a tween runs only once, so "ignoretimescale" and
    /// "looptype" have no effect here, unlike iTween, which supports real-time and looping or
    /// ping-pong tweens.
    /// </summary>
    private void Update()
    {
        if (done)
        {
            return;
        }
        if (!started)
        {
            delay -= Time.deltaTime;
            if (delay > 0f)
            {
                return;
            }
            // "onstart" is never sent here, unlike iTween, which calls it when a tween starts.
            started = true;
            Begin();
            elapsed = 0f;
        }
        else
        {
            elapsed += Time.deltaTime;
        }
        float percent = time <= 0f ? 1f : Math.Min(elapsed / time, 1f);
        apply(percent);
        if (percent >= 1f)
        {
            Complete();
        }
    }

    private void OnDestroy()
    {
        running.Remove(this);
    }

    private void Stop()
    {
        done = true;
        running.Remove(this);
        Destroy(this);
    }

    private void Complete()
    {
        Stop();
        string onComplete = args["oncomplete"] as string;
        if (!string.IsNullOrEmpty(onComplete))
        {
            GameObject receiver = args["oncompletetarget"] as GameObject;
            (receiver != null ? receiver : gameObject).SendMessage(onComplete, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Reads the start values now (after the delay) and sets up the per-frame step.</summary>
    private void Begin()
    {
        Transform t = transform;
        bool isLocal = args["islocal"] is bool && (bool)args["islocal"];
        switch (kind)
        {
            case Kind.Move:
            {
                Vector3 current = isLocal ? t.localPosition : t.position;
                Vector3[] points = MovePoints(current);
                SetTime(Vector3.Distance(points[0], points[points.Length - 1]));
                apply = p =>
                {
                    Vector3 v = PathPoint(points, Ease(p));
                    if (isLocal)
                    {
                        t.localPosition = v;
                    }
                    else
                    {
                        t.position = v;
                    }
                };
                break;
            }
            case Kind.Scale:
            {
                Vector3 from = t.localScale;
                Vector3 to = GetVector("scale", from);
                SetTime(Vector3.Distance(from, to));
                apply = p => t.localScale = Lerp(from, to, Ease(p));
                break;
            }
            case Kind.Rotate:
            {
                bool local = isLocal || relative;
                Vector3 from = local ? t.localEulerAngles : t.eulerAngles;
                Vector3 to;
                if (relative)
                {
                    to = from + GetVector("amount", Vector3.zero) * 360f;
                }
                else
                {
                    to = GetVector("rotation", from);
                    to = new Vector3(ShortTarget(from.x, to.x), ShortTarget(from.y, to.y), ShortTarget(from.z, to.z));
                }
                SetTime(Vector3.Distance(from, to));
                apply = p =>
                {
                    Vector3 v = Lerp(from, to, Ease(p));
                    if (local)
                    {
                        t.localEulerAngles = v;
                    }
                    else
                    {
                        t.eulerAngles = v;
                    }
                };
                break;
            }
            case Kind.Punch:
            {
                Vector3 from = t.localScale;
                Vector3 amount = GetVector("amount", Vector3.zero);
                SetTime(amount.magnitude);
                apply = p => t.localScale = from + amount * (float)(Math.Sin(p * Math.PI * 4.0) * (1.0 - p));
                break;
            }
            case Kind.Shake:
            {
                bool world = !isLocal && !(args["space"] is Space && (Space)args["space"] == Space.Self);
                Vector3 from = world ? t.position : t.localPosition;
                Vector3 amount = GetVector("amount", Vector3.zero);
                SetTime(0f);
                apply = p =>
                {
                    Vector3 offset = p >= 1f ? Vector3.zero : new Vector3(
                        UnityEngine.Random.Range(-amount.x, amount.x),
                        UnityEngine.Random.Range(-amount.y, amount.y),
                        UnityEngine.Random.Range(-amount.z, amount.z)) * (1f - p);
                    if (world)
                    {
                        t.position = from + offset;
                    }
                    else
                    {
                        t.localPosition = from + offset;
                    }
                };
                break;
            }
            case Kind.Value:
            {
                object from = args["from"];
                object to = args["to"];
                string onUpdate = args["onupdate"] as string;
                GameObject receiver = args["onupdatetarget"] as GameObject;
                SetTime(0f);
                // "onupdate" is sent only by ValueTo here, whereas iTween also sends "onupdate"
                // each frame for its other tweens.
                apply = p =>
                {
                    if (!string.IsNullOrEmpty(onUpdate))
                    {
                        (receiver != null ? receiver : gameObject).SendMessage(onUpdate, Interpolate(from, to, Ease(p)), SendMessageOptions.DontRequireReceiver);
                    }
                };
                break;
            }
            case Kind.Fade:
            {
                // Renderers of all children, inactive ones included, are always faded, because
                // "includechildren" is not read here, unlike iTween's FadeTo, which honours it.
                Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
                float[] current = new float[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    current[i] = renderers[i].material.color.a;
                }
                float given = GetFloat("alpha", GetFloat("amount", 0f));
                SetTime(0f);
                apply = p =>
                {
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        float a = reverse ? Unclamped(given, current[i], Ease(p)) : Unclamped(current[i], given, Ease(p));
                        Color c = renderers[i].material.color;
                        renderers[i].material.color = new Color(c.r, c.g, c.b, a);
                    }
                };
                break;
            }
        }
    }

    /// <summary>The points a move passes through, first to last.</summary>
    private Vector3[] MovePoints(Vector3 current)
    {
        var points = new List<Vector3>();
        Vector3[] path = args["path"] as Vector3[];
        if (path != null && path.Length > 0)
        {
            bool moveToPath = !(args["movetopath"] is bool) || (bool)args["movetopath"];
            if (moveToPath && !reverse)
            {
                points.Add(current);
            }
            points.AddRange(path);
            if (reverse && points[points.Count - 1] != current)
            {
                points.Add(current);
            }
        }
        else
        {
            Vector3 given = GetVector("position", current);
            points.Add(reverse ? given : current);
            points.Add(reverse ? current : given);
        }
        return points.ToArray();
    }

    /// <summary>A point on the Catmull-Rom curve through the points, at p from 0 to 1.</summary>
    private static Vector3 PathPoint(Vector3[] points, float p)
    {
        int segments = points.Length - 1;
        if (segments < 1)
        {
            return points[0];
        }
        float scaled = Math.Max(0f, Math.Min(p, 1f)) * segments;
        int i = Math.Min((int)scaled, segments - 1);
        float u = scaled - i;
        Vector3 p0 = points[Math.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = points[Math.Min(i + 2, segments)];
        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }

    /// <summary>Uses "time"; without it, "speed" over the distance; else one second.</summary>
    private void SetTime(float distance)
    {
        if (args.ContainsKey("time"))
        {
            time = GetFloat("time", 1f);
        }
        else if (args.ContainsKey("speed") && GetFloat("speed", 0f) > 0f && distance > 0f)
        {
            time = distance / GetFloat("speed", 1f);
        }
        else
        {
            time = 1f;
        }
    }

    private float GetFloat(string key, float fallback)
    {
        object value = args[key];
        return value == null ? fallback : Convert.ToSingle(value);
    }

    /// <summary>The Vector3 (or Transform position) under key, else fallback with any "x"/"y"/"z" given.</summary>
    private Vector3 GetVector(string key, Vector3 fallback)
    {
        object value = args[key];
        if (value is Vector3)
        {
            return (Vector3)value;
        }
        if (value is Transform)
        {
            return ((Transform)value).position;
        }
        return new Vector3(GetFloat("x", fallback.x), GetFloat("y", fallback.y), GetFloat("z", fallback.z));
    }

    private EaseType GetEase()
    {
        object value = args["easetype"];
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        EaseType parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
        {
            return parsed;
        }
        // Without a usable "easetype", this falls back to easeInQuad, whereas iTween's default
        // ease is easeOutExpo.
        return EaseType.easeInQuad;
    }

    private float Ease(float p)
    {
        const float back = 1.70158f;
        switch (easeType)
        {
            case EaseType.linear:
                return p;
            case EaseType.easeInQuad:
                return p * p;
            case EaseType.easeInBack:
                return p * p * ((back + 1f) * p - back);
            case EaseType.easeOutBack:
            {
                float u = p - 1f;
                return u * u * ((back + 1f) * u + back) + 1f;
            }
            case EaseType.easeInElastic:
                return p <= 0f || p >= 1f ? p : (float)(-Math.Pow(2, 10 * p - 10) * Math.Sin((p * 10 - 10.75) * (2 * Math.PI / 3)));
            case EaseType.easeOutElastic:
                return p <= 0f || p >= 1f ? p : (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.easeOutBounce:
                return Bounce(p);
            default:
                return p;
        }
    }

    private static float Bounce(float p)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (p < 1f / d)
        {
            return n * p * p;
        }
        if (p < 2f / d)
        {
            p -= 1.5f / d;
            return n * p * p + 0.75f;
        }
        if (p < 2.5f / d)
        {
            p -= 2.25f / d;
            return n * p * p + 0.9375f;
        }
        p -= 2.625f / d;
        return n * p * p + 0.984375f;
    }

    /// <summary>The angle equal to to (mod 360) nearest to from.</summary>
    private static float ShortTarget(float from, float to)
    {
        float delta = ((to - from) % 360f + 540f) % 360f - 180f;
        return from + delta;
    }

    private static float Unclamped(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return a + (b - a) * t;
    }

    private static object Interpolate(object from, object to, float t)
    {
        if (from is Color && to is Color)
        {
            Color a = (Color)from;
            Color b = (Color)to;
            return new Color(Unclamped(a.r, b.r, t), Unclamped(a.g, b.g, t), Unclamped(a.b, b.b, t), Unclamped(a.a, b.a, t));
        }
        if (from is Vector3 && to is Vector3)
        {
            return Lerp((Vector3)from, (Vector3)to, t);
        }
        if (from is Vector2 && to is Vector2)
        {
            Vector2 a = (Vector2)from;
            Vector2 b = (Vector2)to;
            return new Vector2(Unclamped(a.x, b.x, t), Unclamped(a.y, b.y, t));
        }
        return Unclamped(Convert.ToSingle(from), Convert.ToSingle(to), t);
    }
}
