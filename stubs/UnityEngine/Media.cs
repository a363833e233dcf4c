// Stand-in for Unity's sound, particles, animation, sprites, text meshes and textures: state only,
// no device. Texture2D decodes with StbImageSharp and encodes PNG with StbImageWriteSharp.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public partial class AudioClip : Object
    {
        public float length = 1;
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public AudioClip lastOneShot;
        public int oneShots;
        bool playing;
        float startAt;

        public bool isPlaying => playing && Time.time >= startAt;
        public void Play() => PlayDelayed(0);

        public void PlayDelayed(float delay)
        {
            playing = true;
            startAt = Time.time + delay;
        }

        public void Stop() => playing = false;

        /// <summary>
        /// This stub plays nothing and ignores volumeScale, unlike Unity, which plays the clip; it
        /// only records the last clip and counts the calls.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            lastOneShot = clip;
            oneShots++;
        }
    }

    public partial class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // A view on its system, as Unity's module structs are.
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
            public MinMaxCurve rateOverTime { get { return rate; } set { rate = value; } }
        }

        public bool emissionEnabled = true;
        public MinMaxCurve emissionRate = 10;
        public Color startColor = Color.white;
        public EmissionModule emission => new EmissionModule { system = this };
    }

    public partial class Animation : Behaviour
    {
        public bool isPlaying;
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public partial class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public partial class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture ? texture.name : null };
    }

    public partial class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { this.text = text; }
    }

    public partial class Texture2D : Object
    {
        public int width, height;
        public TextureFormat format;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        byte[] rgba;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            rgba = new byte[width * height * 4];
        }

        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                rgba = image.Data;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, which uploads the texture's pixel changes
        /// to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public static partial class Gizmos
    {
        public static Color color;
        /// <summary>
        /// These Gizmos draw calls have empty bodies in this stub, unlike Unity, which draws in the
        /// Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
