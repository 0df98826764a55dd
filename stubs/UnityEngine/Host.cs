// Stand-in only: the engine's player loop, which has no public API in the engine itself. The host
// (a test or the example) calls Host.Frame to advance time by a step and run one frame: pointer
// events, Start and Update, Invoke, coroutines, tweens, LateUpdate, end-of-frame coroutines, the
// destroys of the frame and a pending scene load. It also keeps what the engine would show or play
// (the log, the errors, the sounds heard) so that the host can read them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<Transform> s_Roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_BuildDepth;
        static bool s_InEndOfFrame;
        static string s_PendingScene;
        static double s_Time;

        /// <summary>Errors and exceptions the engine would have logged; callbacks that throw are logged, not rethrown.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Every clip that started to play, by name, in order.</summary>
        public static readonly List<string> Played = new List<string>();
        /// <summary>Receives each log line (kind, text); silent when null.</summary>
        public static Action<string, string> Log;
        /// <summary>Called with each clip's name as it starts to play.</summary>
        public static Action<string> OnSound;

        class InvokeCall { public MonoBehaviour owner; public string method; public double time; public float repeat; }

        /// <summary>Clears every object, asset, scene, setting and input: a fresh start of the engine.</summary>
        public static void Reset()
        {
            s_Roots.Clear(); s_Behaviours.Clear(); s_Pending.Clear(); s_DestroyQueue.Clear();
            s_Coroutines.Clear(); s_Invokes.Clear(); s_Scenes.Clear();
            s_BuildDepth = 0; s_InEndOfFrame = false; s_PendingScene = null; s_Time = 0;
            Time.time = 0; Time.deltaTime = 1 / 60f; Time.frameCount = 0;
            Errors.Clear(); Played.Clear(); Log = null; OnSound = null;
            // The screen starts at a fixed 1024 by 768, full screen, after every reset; the engine
            // takes its resolution from the display and the player settings instead.
            Input.Reset(); Screen.SetResolution(1024, 768, true); Application.Reset();
            Resources.Clear(); PlayerPrefs.Open(null); EventSystem.Reset();
            DG.Tweening.DOTween.KillAll();
            // The generator is seeded with 0 on every reset, so random draws repeat from run to
            // run; the engine seeds it with a varying value when it starts.
            Random.InitState(0);
        }

        /// <summary>Registers how a scene is built; SceneManager.LoadScene builds it in place of the old one.</summary>
        public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;

        /// <summary>
        /// Defers Awake and OnEnable of what is created inside the scope to its end, as a scene or
        /// prefab load does, so that fields can be set first.
        /// </summary>
        public static IDisposable Build() { s_BuildDepth++; return new BuildScope(); }

        sealed class BuildScope : IDisposable
        {
            bool m_Done;
            public void Dispose()
            {
                if (m_Done) return;
                m_Done = true;
                if (--s_BuildDepth > 0) return;
                var pending = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (var mb in pending)
                {
                    if (mb.m_Destroyed || mb.gameObject.m_IsAsset || !mb.gameObject.activeInHierarchy) continue;
                    if (!mb.m_Awoken) Awake(mb);
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Enable(mb);
                }
            }
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime = 1 / 60f)
        {
            // Time moves on by the step passed in, not by the real time the frame took as in the
            // engine, so a run gives the same times on any machine; Time.time is the running sum
            // of these steps.
            s_Time += deltaTime;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time = (float)s_Time;
            Input.BeginFrame();
            EventSystem.current.Process();

            var snapshot = s_Behaviours.ToArray();
            foreach (var mb in snapshot)
                if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled && !mb.gameObject.m_IsAsset)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            foreach (var mb in snapshot)
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");

            RunInvokes();
            RunCoroutines();
            DG.Tweening.DOTween.Tick(deltaTime);
            foreach (var mb in snapshot)
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");

            s_InEndOfFrame = true;
            RunCoroutines();
            s_InEndOfFrame = false;

            while (s_DestroyQueue.Count > 0)
            {
                var o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (s_PendingScene != null) LoadPendingScene();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();
        }

        /// <summary>Runs frames of deltaTime until at least the given seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        // ---- scenes ----

        internal static void QueueSceneLoad(string name) => s_PendingScene = name;

        static void LoadPendingScene()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (var root in s_Roots.ToArray())
                if (!root.gameObject.m_DontDestroy) DestroyNow(root.gameObject);
            if (s_Scenes.TryGetValue(name, out var build))
            {
                using (Build()) build();
            }
            else Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
        }

        // ---- hierarchy ----

        internal static void AddRoot(Transform t) { if (!t.gameObject.m_IsAsset) s_Roots.Add(t); }
        internal static void RemoveRoot(Transform t) => s_Roots.Remove(t);
        internal static void ReplaceRoot(Transform old, Transform t)
        {
            int i = s_Roots.IndexOf(old);
            if (i >= 0) s_Roots[i] = t;
        }

        /// <summary>Active game objects, depth first in hierarchy order: later ones draw on top.</summary>
        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in s_Roots.ToArray()) Walk(r, list);
            return list;
        }
        static void Walk(Transform t, List<GameObject> list)
        {
            if (t.m_Destroyed || !t.gameObject.m_ActiveSelf) return;
            list.Add(t.gameObject);
            foreach (var c in t.m_Children.ToArray()) Walk(c, list);
        }

        internal static IEnumerable<Component> AllLive() =>
            ActiveObjects().SelectMany(go => go.m_Components.Where(c => !c.m_Destroyed).ToArray());

        /// <summary>Marks a prefab's hierarchy as an asset: it takes no part in the frame until instantiated.</summary>
        internal static void MarkAsset(GameObject go)
        {
            if (go.transform.m_Parent is null) RemoveRoot(go.transform);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.m_IsAsset = true;
                foreach (var mb in t.gameObject.m_Components.OfType<MonoBehaviour>()) { s_Behaviours.Remove(mb); s_Pending.Remove(mb); }
            }
        }

        // ---- life cycle ----

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.m_IsAsset) return;
            s_Behaviours.Add(mb);
            if (s_BuildDepth > 0) { s_Pending.Add(mb); return; }
            if (!mb.gameObject.activeInHierarchy) return;
            Awake(mb);
            if (mb.enabled && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        static void Awake(MonoBehaviour mb) { mb.m_Awoken = true; Call(mb, "Awake"); }
        static void Enable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableState) return;
            mb.m_OnEnableState = true;
            Call(mb, "OnEnable");
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableState) return;
            mb.m_OnEnableState = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.activeInHierarchy == wasActive) return;
            var behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
            if (go.activeInHierarchy)
            {
                foreach (var mb in behaviours)
                {
                    if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) continue;
                    if (!mb.m_Awoken) { if (s_BuildDepth > 0) continue; Awake(mb); }
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Enable(mb);
                }
            }
            else
            {
                foreach (var mb in behaviours)
                {
                    Disable(mb);
                    StopCoroutines(mb, c => true);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_Awoken || b.gameObject.m_IsAsset || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(mb); else Disable(mb);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return s_Methods[key] = m;
        }

        static void Call(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message, 0);
            if (m == null) return;
            try
            {
                var result = m.Invoke(mb, null);
                // Any message that returns an enumerator, Awake and Update included, is run here
                // as a coroutine; the engine allows this for Start and some other messages, but
                // not for Awake or Update.
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>SendMessage: the named method with one parameter taking the value, or with none.</summary>
        internal static bool Send(MonoBehaviour mb, string message, object value)
        {
            var m = FindMethod(mb.GetType(), message, 1);
            object[] args = { value };
            if (m == null || value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
            {
                m = FindMethod(mb.GetType(), message, 0);
                args = null;
            }
            if (m == null) return false;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o) { if (!s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var mb in all.OfType<MonoBehaviour>())
                {
                    Disable(mb);
                    StopCoroutines(mb, c => true);
                    CancelInvoke(mb, null);
                }
                foreach (var mb in all.OfType<MonoBehaviour>())
                    if (mb.m_Awoken && !mb.gameObject.m_IsAsset) Call(mb, "OnDestroy");
                var t = go.transform;
                if (t.m_Parent is null) RemoveRoot(t); else t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                foreach (var c in all) { c.m_Destroyed = true; c.gameObject.m_Destroyed = true; }
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb, x => true);
                    CancelInvoke(mb, null);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines)
                if (c.m_Owner == (object)owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            c.m_WaitEndOfFrame = false;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                c.m_WaitFrame = Time.frameCount;
                switch (y)
                {
                    case IEnumerator nested:
                        c.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.m_Wait = w;
                        c.m_WaitUntil = (float)(s_Time + w.m_Seconds);
                        return;
                    case WaitForEndOfFrame _:
                        c.m_WaitEndOfFrame = true;
                        if (!s_InEndOfFrame) c.m_WaitFrame--;
                        return;
                    default:
                        c.m_Wait = y as YieldInstruction;
                        return;
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (c.m_WaitEndOfFrame != s_InEndOfFrame || Time.frameCount <= c.m_WaitFrame) continue;
                if (c.m_Wait is WaitForSeconds && s_Time + 1e-4 < c.m_WaitUntil) continue;
                if (c.m_Wait != null && !(c.m_Wait is WaitForSeconds) && c.m_Wait.KeepWaiting) continue;
                Step(c);
            }
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            s_Invokes.Add(new InvokeCall { owner = owner, method = method, time = s_Time + Math.Max(0, time), repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var call in s_Invokes.ToArray())
            {
                while (s_Invokes.Contains(call) && call.time <= s_Time + 1e-4)
                {
                    if (call.repeat > 0) call.time += call.repeat; else s_Invokes.Remove(call);
                    if (!call.owner) { s_Invokes.Remove(call); break; }
                    var m = FindMethod(call.owner.GetType(), call.method, 0);
                    if (m == null) { Debug.LogError($"Trying to Invoke method: {call.method} couldn't be called."); break; }
                    try { m.Invoke(call.owner, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
        }

        // ---- instantiate ----

        /// <summary>
        /// A deep copy of a game object's hierarchy and components. Serialized fields (public or
        /// [SerializeField]) are copied; references into the copied hierarchy point to the copies.
        /// </summary>
        internal static Object Clone(Object original)
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // Only game objects and components can be copied here; the engine's Instantiate also
            // copies other objects, such as scriptable objects and materials, which throw
            // NotSupportedException in this stub.
            if (srcGo == null) throw new NotSupportedException("Only game objects and components are instantiated here.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            using (Build())
            {
                var root = CloneObject(srcGo.transform, null, map, pairs);
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
                root.m_LocalPosition = srcGo.transform.position;
                root.m_LocalRotation = srcGo.transform.rotation;
                root.gameObject.name = srcGo.name + "(Clone)";
            }
            return map[original];
        }

        static Transform CloneObject(Transform src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.gameObject.name, src is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            var t = go.transform;
            if (parent is not null) { RemoveRoot(t); t.m_Parent = parent; parent.m_Children.Add(t); }
            go.m_ActiveSelf = src.gameObject.m_ActiveSelf;
            go.layer = src.gameObject.layer;
            t.m_LocalPosition = src.m_LocalPosition; t.m_LocalRotation = src.m_LocalRotation; t.m_LocalScale = src.m_LocalScale;
            if (src is RectTransform sr && t is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
            map[src.gameObject] = go;
            map[src] = t;
            foreach (var c in src.gameObject.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                Added(copy);
            }
            foreach (var ch in src.m_Children.ToArray())
                if (!ch.m_Destroyed) CloneObject(ch, t, map, pairs);
            return t;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            var stop = src is Component ? typeof(Component) : typeof(object);
            foreach (var f in SerializedFields(src.GetType(), stop))
                f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.Copy(map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
            }
            var type = v.GetType();
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
            {
                var clone = s_MemberwiseClone.Invoke(v, null);
                CopyFields(v, clone, map);
                return clone;
            }
            return v;
        }

        /// <summary>What the engine's serializer gives a new component: events and arrays are never null.</summary>
        internal static void InitSerializedFields(Component c)
        {
            foreach (var f in SerializedFields(c.GetType(), typeof(Component)))
            {
                if (f.GetValue(c) != null) continue;
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                else if (f.FieldType.IsArray)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
        }

        // ---- output ----

        internal static void Write(string kind, object message) => Log?.Invoke(kind, message?.ToString() ?? "Null");

        internal static void Heard(string clip)
        {
            Played.Add(clip);
            OnSound?.Invoke(clip);
        }
    }
}
