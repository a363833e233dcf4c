// The game's start: builds the house scene as Unity would load it, then plays it from commands
// read on standard input, one a line, printing what the game logs (see the README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityHost;

public static class Program
{
    /// <summary>
    /// Builds the scene, advances the host by 0.5 as a "wait 0.5" command would, then reads
    /// commands until input ends.
    /// </summary>
    public static void Main()
    {
        Scene.Build();
        Host.Run(0.5f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Everything after the first '#' is dropped, so "tap 3 4 # sofa" runs as "tap 3 4". A
            // line holding only a comment or spaces is skipped.
            line = line.Split('#')[0].Trim();
            if (line.Length == 0) continue;
            try
            {
                // Empty entries are removed and the trimmed line is non-empty, so a[0] always
                // exists in Run.
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // A missing argument, an unparsable number or key name, or an unknown object path
                // each ends up here as one "error:" line, and reading goes on with the next
                // command.
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale. A non-number
    /// throws FormatException.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] a)
    {
        switch (a[0])
        {
            case "wait":
                Host.Run(F(a[1]));
                break;
            case "tap":
                Touch(TouchPhase.Began, F(a[1]), F(a[2]));
                Touch(TouchPhase.Ended, F(a[1]), F(a[2]));
                break;
            case "drag":
                Vector2 from = new Vector2(F(a[1]), F(a[2])), to = new Vector2(F(a[3]), F(a[4]));
                Touch(TouchPhase.Began, from.x, from.y);
                // Thirty Moved touches run at fractions 1/30 to 30/30 of the way. Dragging from 0
                // 0 to 3 0 passes x 0.1, 0.2 and so on up to 3.0, so the last Moved is already on
                // the end point before Ended.
                for (int i = 1; i <= 30; i++)
                {
                    Vector2 p = from + (to - from) * (i / 30f);
                    Touch(TouchPhase.Moved, p.x, p.y);
                }
                Touch(TouchPhase.Ended, to.x, to.y);
                break;
            case "down":
            case "move":
            case "up":
                Touch(a[0] == "down" ? TouchPhase.Began : a[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended, F(a[1]), F(a[2]));
                break;
            case "click":
                // Calls the UI Button's listeners directly rather than through a touch, then runs
                // one frame.
                Find(Rest(a, 1)).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Host.Frame();
                break;
            case "type":
                // Picks the longest run of words after "type" that names an object. For "type
                // InputSubscribe hello world" (Length 4), n is tried as 4, then 3, then 2, and n =
                // 2 matches. If nothing matches, First throws.
                int words = Enumerable.Range(2, a.Length - 1).Reverse().First(n => Exists(Rest(a, 1, n)));
                // The words after the path become the text. No frame follows.
                Find(Rest(a, 1, words)).GetComponent<UnityEngine.UI.InputField>().text = Rest(a, words);
                break;
            case "key":
                // Enum.Parse needs a KeyCode member name spelled exactly and throws otherwise.
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                Host.Frame();
                break;
            case "push":
                // Sends a one-entry message: the key is the second word and the value is the
                // third, or empty when absent. Any further words are ignored.
                Firebase.Messaging.FirebaseMessaging.Deliver(new Dictionary<string, string> { { a[1], a.Length > 2 ? a[2] : string.Empty } });
                Host.Frame();
                break;
            case "send":
                // The last word is the message name, and the words between name the object.
                Find(Rest(a, 1, a.Length - 1)).SendMessage(a[a.Length - 1]);
                Host.Frame();
                break;
            case "show":
                Show(Find(Rest(a, 1)));
                break;
            case "list":
                foreach (GameObject g in Host.Objects) Console.WriteLine(Path(g) + (g.activeInHierarchy ? " active " : " inactive ") + ScreenPos(g));
                break;
            default:
                Console.WriteLine("unknown command: " + a[0]);
                break;
        }
    }

    static void Touch(TouchPhase phase, float x, float y)
    {
        // Uses finger 0 every time, and each touch event gets its own frame.
        Host.Touch(0, phase, new Vector2(x, y));
        Host.Frame();
    }

    // Words from..to (exclusive) joined: a path may hold spaces ("Root/Main Camera").
    static string Rest(string[] a, int from, int to = -1) => string.Join(" ", a.Skip(from).Take((to < 0 ? a.Length : to) - from));

    /// <summary>
    /// Matches a full path or a tail that follows a '/'. "Main Camera" finds "Root/Main Camera",
    /// but "ain Camera" finds nothing.
    /// </summary>
    static bool Exists(string path) => Host.Objects.Any(o => Path(o) == path || Path(o).EndsWith("/" + path));

    /// <summary>
    /// Walks up the parents recursively. The garage key's path comes out as Root/House/Floor0/Key.
    /// </summary>
    public static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

    public static GameObject Find(string path)
    {
        // An exact path beats a tail match. Among several tail matches, the first in Host.Objects
        // order wins, so "Cloud" may pick either floor's Cloud while "Floor3/Cloud" pins one down.
        GameObject g = Host.Objects.FirstOrDefault(o => Path(o) == path) ?? Host.Objects.FirstOrDefault(o => Path(o).EndsWith("/" + path));
        if (g == null) throw new ArgumentException("no object " + path);
        return g;
    }

    // Where it shows: a UI element by its anchored position, else through the camera it sits
    // under (the HUD's) or the main one.
    static string ScreenPos(GameObject g)
    {
        if (g.transform is RectTransform rect) return "ui " + rect.anchoredPosition;
        Camera cam = g.GetComponentInParent<Camera>() ?? Camera.main;
        // The Vector2 cast drops the depth. With no camera found, this part of the output is
        // empty.
        return cam ? "screen " + (Vector2)cam.WorldToScreenPoint(g.transform.position) : string.Empty;
    }

    static void Show(GameObject g)
    {
        Transform t = g.transform;
        Console.WriteLine(Path(g) + (g.activeInHierarchy ? " active" : " inactive") + " tag " + g.tag + " layer " + g.layer);
        Console.WriteLine("  position " + t.position + " " + ScreenPos(g) + " scale " + t.localScale + " rotation " + t.eulerAngles);
        // Transform is skipped because its position, scale and rotation were just printed.
        foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Lists the public instance fields of each component, inherited ones included.
            var values = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Format(f.GetValue(c)));
            // Public, non-indexed, value-typed properties declared on the type are added only for
            // types from the assembly that defines Component. The project's own scripts show their
            // fields alone.
            if (c.GetType().Assembly == typeof(Component).Assembly)
            {
                values = values.Concat(c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Where(p => p.GetIndexParameters().Length == 0 && p.PropertyType.IsValueType).Select(p => p.Name + "=" + Format(p.GetValue(c))));
            }
            if (c is Behaviour b) values = values.Append("enabled=" + b.enabled);
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static string Format(object v)
    {
        // The !o test uses UnityEngine.Object's bool conversion, so an object that converts to
        // false prints "null" just like a real null.
        if (v == null || v is UnityEngine.Object o && !o) return "null";
        if (v is UnityEngine.Object obj) return obj.name;
        // Strings are quoted and cut to 60 characters followed by "..." when longer.
        if (v is string s) return "\"" + (s.Length > 60 ? s.Substring(0, 60) + "..." : s) + "\"";
        // This check comes after the string check because a string is IEnumerable too. Only the
        // first ten elements are shown, each formatted recursively.
        if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(10).Select(Format)) + "]";
        // Floats print with at most three decimals and no trailing zeros: 1.23456 gives 1.235, and
        // 2 gives 2.
        if (v is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
        if (v is ParticleSystem.MinMaxCurve curve) return Format(curve.constant);
        return Convert.ToString(v, CultureInfo.InvariantCulture);
    }
}
