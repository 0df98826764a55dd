// Stand-in for the engine's rendering values (UnityEngine): textures with pixels kept in memory,
// sprites, materials, renderers, the animator and particle switches, and an orthographic camera
// that maps screen pixels to world units. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Bilinear }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;
    }

    public sealed class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => m_Pixels = (Color32[])colors.Clone();
        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity repeats
        /// them when wrapMode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Does nothing; in Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Vector2 pivot { get; private set; }
        public bool packed => false;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight) =>
            new Sprite { texture = texture, textureRect = rect, pivot = pivot };
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, even for an unknown name; Unity returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public sealed class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> m_Floats = new System.Collections.Generic.Dictionary<string, float>();
        public Texture mainTexture;
        public Shader shader { get; }

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class Animator : Behaviour { }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        Color m_StartColor = Color.white;

        public MainModule main => new MainModule(this);
        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public Color startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
        }
    }

    /// <summary>Orthographic, looking along +z, unrotated: orthographicSize is half the view's height in world units.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// The first enabled camera found, with no tag check; Unity picks the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Host.AllLive().OfType<Camera>().FirstOrDefault(c => c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
    }
}
