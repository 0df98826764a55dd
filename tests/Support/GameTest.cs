using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// Each test starts the program afresh in the stand-in engine: a new progress file, the
    /// shipped streaming-assets folder, a main camera, a clip for any sound, the game's statics
    /// back to their first values. A test fails if the engine logged an error.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>The repository's StreamingAssets folder: the blank art the game ships.</summary>
        public static readonly string Shipped = FindShipped(AppContext.BaseDirectory);

        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

        static string FindShipped(string dir) =>
            Directory.Exists(Path.Combine(dir, "StreamingAssets")) && File.Exists(Path.Combine(dir, "README.md")) ? Path.Combine(dir, "StreamingAssets") : FindShipped(Path.GetDirectoryName(dir));

        protected GameTest()
        {
            Directory.CreateDirectory(Dir);
            AppStore.Store.Reset();
            Restart();
        }

        /// <summary>What a restart of the program does: all starts again but the progress file and the store account.</summary>
        protected void Restart()
        {
            Host.Reset();
            Scenes.Setup(Shipped, Path.Combine(Dir, "prefs.txt"));
            ResetStatics();
        }

        static void ResetStatics()
        {
            foreach (var type in typeof(GameManager).Assembly.GetTypes())
            {
                if (type.Name.Contains('<') || type.IsGenericTypeDefinition) continue;
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (type.TypeInitializer == null) continue;
                // Reflection will not run a static constructor twice; a call from IL does.
                var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }

        protected static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        protected static RectTransform Rect(string name, Transform parent = null) => Add<RectTransform>(name, parent);

        /// <summary>Loads a scene as the engine does at start, without a loading screen.</summary>
        protected static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Host.Frame();
        }

        protected static GameObject Named(string name) => Scenes.Named(name);

        protected static void Tap(string target) => Host.Click(Named(target));

        /// <summary>Runs frames until done holds, for at most the given seconds; says whether it held.</summary>
        protected static bool RunUntil(Func<bool> done, float seconds = 30)
        {
            for (int frames = (int)(seconds * 60); !done(); frames--)
            {
                if (frames <= 0) return false;
                Host.Frame();
            }
            return true;
        }

        protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>Runs until the page of type T is up and its OnLoadingRemoved has run.</summary>
        protected static bool Arrive<T>(float seconds = 30) where T : BasePageManager
        {
            if (!RunUntil(() => Find<T>() is T page && page.isReady && !Loading.isLoading, seconds)) return false;
            Host.Frame();
            return true;
        }

        /// <summary>Enters a scene the way the game does, through the loading screen.</summary>
        protected static void Enter<T>(string scene) where T : BasePageManager
        {
            Loading.Create(scene);
            Assert.True(Arrive<T>(), scene + " did not come up");
        }

        protected static Vector3 Pos(string target) => Named(target).transform.position;

        protected static void DragPath(int steps, params Vector3[] points) => Program.DragPath(steps, points);

        /// <summary>Drags a tool there and lets go.</summary>
        protected static void DragTo(string tool, Vector3 world, int steps = 10) => DragPath(steps, Pos(tool), world);

        protected static void Scribble(string tool, Vector3 center, float w, float h) => Program.Scribble(Pos(tool), center, w, h);

        /// <summary>Opens a level from a map that reached it, and waits through its storyboard and menu.</summary>
        protected void Play(int level)
        {
            UnlockManager.instance.SetMapLevel(level);
            Enter<GamePageManager>("Level" + level);
            Assert.True(RunUntil(() => Find<StoryBoardPopup>() == null, 8));
            Host.Run(2.5f);
        }

        protected static int Count(string sound) => Host.Played.FindAll(s => s == sound).Count;

        public virtual void Dispose()
        {
            try { Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors)); }
            finally { try { Directory.Delete(Dir, true); } catch (IOException) { } }
        }
    }
}
