// Stand-in for the engine's runtime services (UnityEngine, UnityEngine.SceneManagement): Time,
// Screen, Input (set by the host), Application, Resources (a registry the host fills), WWW (reads
// local files), PlayerPrefs (kept in a file the host names), SceneManager and audio playback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1 / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>Mouse button 0 and touches, as the host sets them between frames.</summary>
    public static class Input
    {
        static bool s_Held, s_Previous, s_Down, s_Up;
        static Vector3 s_Position;
        static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition => s_Position;
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();

        internal static void BeginFrame() { s_Down = s_Held && !s_Previous; s_Up = !s_Held && s_Previous; }
        internal static void EndFrame() => s_Previous = s_Held;
        internal static void Set(bool held, Vector3 position) { s_Held = held; s_Position = position; }
        internal static void SetTouches(Vector2[] points) =>
            s_Touches = points.Select(p => new Touch { position = p }).ToArray();
        internal static void Reset() { s_Held = s_Previous = s_Down = s_Up = false; s_Position = Vector3.zero; s_Touches = new Touch[0]; }
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>Set by the host: the folder the game's images are read from.</summary>
        public static string streamingAssetsPath { get; set; } = "";
        internal static void Reset() { streamingAssetsPath = ""; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int m_Frame = Time.frameCount;
        /// <summary>Done from the frame after the request.</summary>
        public bool isDone => Time.frameCount > m_Frame;
        internal override bool KeepWaiting => !isDone;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    /// <summary>Engine assets by path: the host registers the prefabs, sprites and clips a run needs.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        /// <summary>Stand-in only: answers a load the registry has no entry for (null: none).</summary>
        public static Func<string, Type, Object> Provider;

        /// <summary>Stand-in only: a game object registered here becomes a prefab, outside any scene.</summary>
        public static void Register(string path, Object asset)
        {
            s_Assets[path] = asset;
            if (asset is GameObject go) Host.MarkAsset(go);
        }

        internal static void Clear() { s_Assets.Clear(); Provider = null; }

        static Object Find(string path, Type type)
        {
            if (!s_Assets.TryGetValue(path, out var asset)) asset = Provider?.Invoke(path, type);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Find(path, typeof(T));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { m_Asset = Find(path, typeof(T)) };

        public static T[] LoadAll<T>(string path) where T : Object =>
            s_Assets.Where(kv => kv.Key == path || kv.Key.StartsWith(path + "/")).Select(kv => kv.Value).OfType<T>().ToArray();
    }

    /// <summary>Reads a local file ("file://" URL or path); done from the next frame.</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int m_Frame = Time.frameCount;
        readonly byte[] m_Bytes;
        public string error { get; }
        public bool isDone => Time.frameCount > m_Frame;
        public override bool keepWaiting => !isDone;

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = $"Cannot connect to destination host: {url}"; }
        }

        public Texture2D texture => Decode();
        public Texture2D textureNonReadable => Decode();

        /// <summary>Only a PNG's size is read (from its header); pixels stay blank. Other data gives the engine's 8x8 error texture.</summary>
        Texture2D Decode()
        {
            var b = m_Bytes ?? new byte[0];
            bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            int w = png ? b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19] : 8;
            int h = png ? b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] : 8;
            return new Texture2D(w, h);
        }

        public void Dispose() { }
    }

    /// <summary>Kept in the file the host names (Host.UsePrefsFile) so progress survives a restart.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        static string s_Path;

        internal static void Open(string path)
        {
            s_Path = path;
            s_Values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i > 0) s_Values[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }

        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => s_Values[key] = value.ToString();

        public static void Save()
        {
            if (s_Path != null) File.WriteAllLines(s_Path, s_Values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; }
        /// <summary>Stand-in only: clips are engine assets that the host registers.</summary>
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>Plays nothing aloud: the host hears each clip that starts (Host.Played).</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool m_Playing;
        float m_Start;

        public bool isPlaying => m_Playing && clip && (loop || Time.time < m_Start + clip.length);

        public void Play()
        {
            if (!clip) return;
            m_Playing = true;
            m_Start = Time.time;
            Host.Heard(clip.name);
        }

        public void Stop() => m_Playing = false;
    }

    public static partial class Host
    {
        /// <summary>Where PlayerPrefs live; null keeps them in memory only.</summary>
        public static void UsePrefsFile(string path) => PlayerPrefs.Open(path);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Replaces the scene at the end of the frame, keeping what DontDestroyOnLoad marked.</summary>
        public static void LoadScene(string sceneName) => Host.QueueSceneLoad(sceneName);
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Only the namespace is used (an import in BottleTool); nothing of the social API is.</summary>
    internal static class Unused { }
}
