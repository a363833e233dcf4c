// Stand-in for Unity's Input, Camera and Physics2D: touches and keys that the host feeds, an
// orthographic camera's screen/world conversion, and 2D queries on box and circle colliders placed
// by their transforms (rotation ignored).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static partial class Input
    {
        static readonly Dictionary<int, Touch> held = new Dictionary<int, Touch>();
        static readonly Dictionary<int, Touch> fed = new Dictionary<int, Touch>();
        static readonly HashSet<KeyCode> keysFed = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Mouse reads as position zero and never pressed, even while a touch is held; Unity by
        /// default also reports the first touch as the mouse.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Feed(int finger, TouchPhase phase, Vector2 position) => fed[finger] = new Touch { fingerId = finger, position = position, phase = phase };
        internal static void FeedKey(KeyCode key) => keysFed.Add(key);

        internal static void Reset()
        {
            held.Clear();
            fed.Clear();
            keysFed.Clear();
            keysDown = new HashSet<KeyCode>();
            touches = new Touch[0];
        }

        // A finger that is down and not fed this frame stays, Stationary; an ended one is gone.
        internal static void BeginFrame()
        {
            foreach (int f in held.Keys.ToList())
            {
                if (held[f].phase == TouchPhase.Ended || held[f].phase == TouchPhase.Canceled) held.Remove(f);
                else held[f] = new Touch { fingerId = f, position = held[f].position, phase = TouchPhase.Stationary };
            }
            foreach (var t in fed) held[t.Key] = t.Value;
            fed.Clear();
            touches = held.Values.OrderBy(t => t.fingerId).ToArray();
            keysDown = new HashSet<KeyCode>(keysFed);
            keysFed.Clear();
        }
    }

    public partial class Camera : Behaviour
    {
        /// <summary>
        /// The orthographic flag is never read: the screen and world conversions below always use
        /// orthographic math and ignore the camera's rotation and viewport rect.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5;

        public static Camera main => Runtime.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float UnitsPerPixel => orthographicSize * 2 / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
        }
    }

    public partial class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal Vector3 Center => transform.position + Vector3.Scale((Vector3)offset, transform.lossyScale);
        public virtual Bounds bounds => new Bounds(Center, Vector3.zero);
        internal virtual bool Contains(Vector2 p) => false;
        public bool OverlapPoint(Vector2 point) => Contains(point);

        // Distance along a ray to where it enters (0 when it starts inside), or -1.
        internal virtual float Enter(Vector2 origin, Vector2 dir, float max)
        {
            return -1;
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(Center, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }

        internal override bool Contains(Vector2 p)
        {
            Bounds b = bounds;
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }

        internal override float Enter(Vector2 origin, Vector2 dir, float max)
        {
            Bounds b = bounds;
            float near = 0, far = max;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { b.min.x, b.min.y }, hi = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        float WorldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
        public override Bounds bounds => new Bounds(Center, new Vector3(WorldRadius * 2, WorldRadius * 2, 0));
        internal override bool Contains(Vector2 p) => (p - (Vector2)Center).magnitude <= WorldRadius;

        internal override float Enter(Vector2 origin, Vector2 dir, float max)
        {
            if (Contains(origin)) return 0;
            Vector2 m = origin - (Vector2)Center;
            float b = m.x * dir.x + m.y * dir.y, c = m.x * m.x + m.y * m.y - WorldRadius * WorldRadius;
            float disc = b * b - c;
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 && t <= max ? t : -1;
        }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Queries read transforms as they are now; Unity's 2D physics sees a moved transform only
        /// after a simulation step or a transform sync, unless auto sync is on.
        /// </summary>
        static IEnumerable<Collider2D> Colliders(int layerMask) => Runtime.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
            .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        // A zero direction tests the point; among several, the one nearest the camera (lowest z).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            float length = direction.magnitude;
            foreach (Collider2D c in Colliders(layerMask))
            {
                float t = length < 1e-9f ? (c.Contains(origin) ? 0 : -1) : c.Enter(origin, direction / length, distance);
                if (t >= 0) hits.Add(new RaycastHit2D { collider = c, distance = t, point = length < 1e-9f ? origin : origin + direction / length * t });
            }
            return hits.OrderBy(h => h.distance).ThenBy(h => h.collider.transform.position.z).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => c.Contains(point)).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => Overlaps(c, point, radius)).ToArray();

        static bool Overlaps(Collider2D c, Vector2 p, float r)
        {
            if (c is CircleCollider2D circle) return (p - (Vector2)circle.Center).magnitude <= r + circle.bounds.extents.x;
            Bounds b = c.bounds;
            Vector2 nearest = new Vector2(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y));
            return (p - nearest).magnitude <= r;
        }
    }
}
