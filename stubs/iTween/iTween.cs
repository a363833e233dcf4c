// Stand-in for the iTween tweening library: each tween is an iTween component on its target that
// runs in game time (Time.deltaTime) and removes itself when done. Own code, written from the
// game's calls.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Each call adds an iTween component that reads its arguments by lower-cased key and waits out the
/// delay. On its first step it captures the start values and ends the other started tweens of the
/// same kind. Each Update then applies the eased fraction. The last step sets the exact target,
/// destroys the component and sends onupdate and oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, easeInBack, easeOutBack, easeInOutBack, spring
    }

    public string method;   // "MoveTo", "ScaleTo", ...
    public string type;     // "move", "scale", "rotate", "color" or "audio"

    Hashtable args;
    float time, delay;
    EaseType ease;
    double elapsed;
    bool started, done;
    Vector3 from, to;
    bool hasX, hasY, hasZ;
    SpriteRenderer[] renderers;
    Color[] fromColors;
    Color toColor;
    AudioSource source;
    float fromVolume, toVolume;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, "MoveTo", args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, "ScaleTo", args);
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        RotateTo(target, Hash("rotation", rotation, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, "RotateTo", args);
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        Launch(target, "ColorTo", Hash("color", color, "time", time));
    }

    public static void AudioTo(GameObject target, Hashtable args)
    {
        Launch(target, "AudioTo", args);
    }

    public static void Stop(GameObject target)
    {
        Stop(target, null);
    }

    // type: the method name ("AudioTo") or its kind ("audio"), any case.
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (type == null || string.Equals(type, tween.method, StringComparison.OrdinalIgnoreCase)
                || string.Equals(type, tween.type, StringComparison.OrdinalIgnoreCase))
            {
                tween.done = true;
                Destroy(tween);
            }
        }
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    static void Launch(GameObject target, string method, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.method = method;
        tween.type = method.Substring(0, method.Length - 2).ToLowerInvariant();
        tween.args = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            tween.args[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        // Only time, delay, easetype, the target values, onupdate, oncomplete, oncompleteparams
        // and oncompletetarget are read. So iTween keys such as speed, looptype, islocal,
        // ignoretimescale or onstart have no effect here.
        tween.time = tween.Number("time", 1);
        tween.delay = tween.Number("delay", 0);
        object ease = tween.args["easetype"] ?? tween.args["ease"];
        // iTween's default easing is easeOutExpo.
        tween.ease = ease == null ? EaseType.easeOutExpo
            : ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
    }

    float Number(string key, float otherwise)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key], CultureInfo.InvariantCulture) : otherwise;
    }

    void Update()
    {
        if (done)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay - 1e-5)
        {
            return;
        }
        if (!started)
        {
            Begin();
        }
        float t = time > 0 ? (float)((elapsed - delay) / time) : 1;
        if (t >= 1 - 1e-5f)
        {
            // The exact target, a last update, then the completion.
            Apply(1);
            done = true;
            Destroy(this);
            Send("onupdate", null);
            Send("oncomplete", args["oncompleteparams"]);
            return;
        }
        Apply(Ease(ease, t));
        Send("onupdate", null);
    }

    void Begin()
    {
        started = true;
        // A tween that starts replaces the running ones of its kind.
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.started && !other.done && other.type == type)
            {
                other.done = true;
                Destroy(other);
            }
        }
        switch (type)
        {
            case "move":
                from = transform.position;
                Target("position");
                break;
            case "scale":
                from = transform.localScale;
                Target("scale");
                break;
            case "rotate":
                from = transform.eulerAngles;
                Target("rotation");
                // The shortest way round on each axis.
                to = new Vector3(from.x + Turn(from.x, to.x), from.y + Turn(from.y, to.y), from.z + Turn(from.z, to.z));
                break;
            case "color":
                renderers = GetComponentsInChildren<SpriteRenderer>();
                fromColors = new Color[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    fromColors[i] = renderers[i].color;
                }
                toColor = (Color)args["color"];
                break;
            case "audio":
                source = args["audiosource"] as AudioSource ?? GetComponent<AudioSource>();
                fromVolume = source.volume;
                toVolume = Number("volume", fromVolume);
                break;
        }
    }

    // The target from a Vector3 under key, or from x/y/z; a missing axis keeps its current value.
    void Target(string key)
    {
        bool whole = args[key] is Vector3;
        to = whole ? (Vector3)args[key] : new Vector3(Number("x", 0), Number("y", 0), Number("z", 0));
        hasX = whole || args.Contains("x");
        hasY = whole || args.Contains("y");
        hasZ = whole || args.Contains("z");
    }

    static float Turn(float a, float b)
    {
        return ((b - a) % 360 + 540) % 360 - 180;
    }

    static float Mix(float a, float b, float e)
    {
        return e == 1 ? b : a + (b - a) * e;
    }

    Vector3 Mix(Vector3 current, float e)
    {
        return new Vector3(hasX ? Mix(from.x, to.x, e) : current.x, hasY ? Mix(from.y, to.y, e) : current.y,
            hasZ ? Mix(from.z, to.z, e) : current.z);
    }

    void Apply(float e)
    {
        switch (type)
        {
            case "move":
                transform.position = Mix(transform.position, e);
                break;
            case "scale":
                transform.localScale = Mix(transform.localScale, e);
                break;
            case "rotate":
                transform.eulerAngles = Mix(transform.eulerAngles, e);
                break;
            case "color":
                for (int i = 0; i < renderers.Length; i++)
                {
                    Color c = fromColors[i];
                    renderers[i].color = new Color(Mix(c.r, toColor.r, e), Mix(c.g, toColor.g, e),
                        Mix(c.b, toColor.b, e), Mix(c.a, toColor.a, e));
                }
                break;
            case "audio":
                source.volume = Mix(fromVolume, toVolume, e);
                break;
        }
    }

    void Send(string key, object param)
    {
        string name = args[key] as string;
        if (name == null)
        {
            return;
        }
        // Here onupdate also goes to oncompletetarget and always gets a null argument, while
        // iTween sends it to onupdatetarget with onupdateparams.
        GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
        target.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
    }

    // The eased fraction (0 to 1, overshooting for back and spring) at progress t.
    static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f, s2 = s * 1.525f;
        float u = 1 - t;
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1 - u * u;
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * u * u;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1 - u * u * u;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * u * u * u;
            case EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
            case EaseType.easeInOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
            case EaseType.easeInExpo: return Mathf.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return 1 - Mathf.Pow(2, -10 * t);
            case EaseType.easeInOutExpo: return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : 1 - Mathf.Pow(2, 10 - 20 * t) / 2;
            case EaseType.easeInCirc: return 1 - Mathf.Sqrt(1 - t * t);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1 - u * u);
            case EaseType.easeInOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (1 + Mathf.Sqrt(1 - 4 * u * u)) / 2;
            case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
            case EaseType.easeOutBack: return 1 - u * u * ((s + 1) * u - s);
            case EaseType.easeInOutBack: return t < 0.5f ? 2 * t * t * ((s2 + 1) * 2 * t - s2) : 1 - 2 * u * u * ((s2 + 1) * 2 * u - s2);
            case EaseType.spring: return 1 - u * u * u * Mathf.Cos(3.5f * Mathf.PI * t);
            default: return t;
        }
    }
}
