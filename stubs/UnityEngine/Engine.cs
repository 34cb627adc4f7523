/*
 * Stand-in for the Unity engine: the host side that the real engine keeps to itself. It holds the
 * scene's objects, sends scripts their messages (Awake, OnEnable, Start, FixedUpdate, Update,
 * LateUpdate, OnDisable, OnDestroy, ...), runs coroutines and invokes, clones hierarchies for
 * Instantiate, loads scenes by index and runs the frame loop: 60 frames a second with fixed steps
 * of 0.02 s. Engine itself is not Unity API: it is the one entry a host uses to drive the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Only isDone is kept; Unity's AsyncOperation also has progress, allowSceneActivation and a
    /// completed event.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double time, float rate)> invokes = new List<(MonoBehaviour, string, double, float)>();
        static readonly List<(Object obj, double time)> pendingDestroys = new List<(Object, double)>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static (int index, AsyncOperation op)? pendingScene;
        static bool loading;

        // Kept in double, so that long runs keep their precision; scripts read floats.
        internal static double time, fixedTime;
        internal static bool inFixedStep;
        internal static int frameCount;

        /// <summary>Exceptions that scripts threw; the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // ================ HOST ENTRY ================

        /// <summary>Registers what builds the scene with this build index.</summary>
        public static void AddScene(int index, Action build) { sceneBuilders[index] = build; }

        /// <summary>Marks an object and its children as a prefab: an asset outside the scene.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            go.isAsset = true;
            Unregister(go);
            return go;
        }

        static void Unregister(GameObject go)
        {
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                    behaviours.Remove(mb);
            }
            foreach (Transform child in go.transform.children)
                Unregister(child.gameObject);
        }

        /// <summary>Ends the current scene's objects and builds the scene with this index.</summary>
        public static void LoadScene(int index)
        {
            List<GameObject> leaving = objects.FindAll(go => !go.transform.root.gameObject.dontDestroyOnLoad);
            foreach (GameObject go in leaving)
                DisableAll(go);
            foreach (GameObject go in leaving)
                DestroyNow(go, false);
            loading = true;
            try
            {
                sceneBuilders[index]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.destroyed)
                    Reconcile(go);
            }
        }

        /// <summary>Runs the scene for the given game time, frame by frame.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>Carries out the destroys asked for outside the frame loop, as the frame's end would.</summary>
        public static void Flush()
        {
            FlushDestroys();
            if (pendingScene != null)
                LoadPending();
        }

        /// <summary>Sends a message to every script of an active object, as the engine does for taps and app pauses.</summary>
        public static void Send(GameObject target, string message, params object[] args)
        {
            foreach (Component c in target.components.ToArray())
            {
                if (c is MonoBehaviour mb && IsLive(mb) && mb.enabled)
                    Call(mb, message, args);
            }
        }

        /// <summary>The active scene objects with this name, in scene order.</summary>
        public static List<GameObject> ActiveObjects(string name)
        {
            return objects.FindAll(go => !go.destroyed && go.name == name && go.activeInHierarchy);
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                Call(mb, message, args);
        }

        // ================ FRAME LOOP ================

        static void Frame()
        {
            frameCount++;
            time += FrameTime;
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                try
                {
                    RunStarts();
                    Broadcast("FixedUpdate");
                    Physics.Step();
                }
                finally
                {
                    inFixedStep = false;
                }
            }
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            Flush();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (!mb.started && mb.enabled && IsLive(mb))
                    {
                        mb.started = true;
                        any = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.started && mb.enabled && IsLive(mb))
                    Call(mb, message);
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            return behaviours.FindAll(IsLive);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed)
                    yield return go;
            }
        }

        static bool IsLive(Component c)
        {
            return !c.destroyed && c.m_GameObject != null && !c.m_GameObject.destroyed && c.m_GameObject.activeInHierarchy && !c.m_GameObject.IsAsset && !loading;
        }

        // ================ MESSAGES ================

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        internal static void Call(MonoBehaviour target, string message, params object[] args)
        {
            // Only a method with exactly as many parameters as arguments passed is called; Unity's
            // SendMessage also calls a parameterless method, ignoring the argument.
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null)
                return;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ================ OBJECTS AND LIFECYCLE ================

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb && !go.IsAsset)
                behaviours.Add(mb);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable so that each script matches its object's state.</summary>
        internal static void Reconcile(GameObject go, Component only = null)
        {
            if (loading || go.destroyed || go.IsAsset)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (only != null && c != only)
                    continue;
                if (c.destroyed)
                    continue;
                if (c is MonoBehaviour mb)
                {
                    if (active && !mb.awoken)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
                    bool want = active && go.activeInHierarchy && mb.enabled && !mb.destroyed;
                    if (want && !mb.enableSent)
                    {
                        mb.enableSent = true;
                        Call(mb, "OnEnable");
                    }
                    else if (!want && mb.enableSent)
                    {
                        mb.enableSent = false;
                        Call(mb, "OnDisable");
                    }
                    if (!go.activeInHierarchy)
                        StopCoroutines(mb, co => true);
                }
                else
                {
                    c.OnLiveChanged(active);
                }
            }
            if (only != null)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                Reconcile(child.gameObject);
        }

        static void DisableAll(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.enableSent)
                {
                    mb.enableSent = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                DisableAll(child.gameObject);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.IsNull(obj))
                return;
            pendingDestroys.Add((obj, time + delay));
        }

        static void FlushDestroys()
        {
            List<(Object obj, double time)> due = pendingDestroys.FindAll(p => p.time <= time + 1e-5f);
            pendingDestroys.RemoveAll(p => p.time <= time + 1e-5f);
            foreach ((Object obj, double _) in due)
            {
                if (Object.IsNull(obj))
                    continue;
                if (obj is GameObject go)
                {
                    DisableAll(go);
                    DestroyNow(go, true);
                }
                else if (obj is Component c && !(c is Transform))
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.enableSent)
                        {
                            mb.enableSent = false;
                            Call(mb, "OnDisable");
                        }
                        if (mb.awoken)
                            Call(mb, "OnDestroy");
                        Forget(mb);
                        behaviours.Remove(mb);
                    }
                    c.OnLiveChanged(false);
                    c.destroyed = true;
                    c.m_GameObject.components.Remove(c);
                }
                else
                {
                    // A Transform is only flagged destroyed here; Unity refuses to destroy a
                    // Transform and logs an error.
                    obj.destroyed = true;
                }
            }
        }

        static void DestroyNow(GameObject go, bool detach)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyNow(child.gameObject, false);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && !mb.destroyed)
                        Call(mb, "OnDestroy");
                    Forget(mb);
                    behaviours.Remove(mb);
                }
                c.OnLiveChanged(false);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            if (detach && go.transform.m_Parent != null)
            {
                go.transform.m_Parent.children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, co => true);
            CancelInvokes(mb, null);
        }

        // ================ INSTANTIATE ================

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose)
        {
            // Unity also instantiates other objects, such as ScriptableObject assets; here those
            // throw.
            if (!(original is GameObject) && !(original is Component))
                throw new ArgumentException("Only game objects and components are instantiated here");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneObject(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            if (pose != null)
            {
                clone.transform.localPosition = pose.Value.position;
                clone.transform.localRotation = pose.Value.rotation;
            }
            if (parent != null)
                clone.transform.SetParent(parent, worldPositionStays);
            Reconcile(clone);
            return map[original] as Object;
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_Active = source.m_Active;
            go.tag = source.tag;
            go.layer = source.layer;
            Transform t = go.transform, st = source.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                if (child.destroyed)
                    continue;
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.m_Parent = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        static readonly object Skip = new object();

        // Copies what the engine serialises: public and [SerializeField] fields, not delegates.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        continue;
                    object value = CopyValue(f.GetValue(from), map);
                    if (value != Skip)
                        f.SetValue(to, value);
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object v = CopyValue(array.GetValue(i), map);
                    copy.SetValue(v == Skip ? null : v, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object v = CopyValue(item, map);
                    copy.Add(v == Skip ? null : v);
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }

        // ================ COROUTINES AND INVOKES ================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, lastFrame = frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = frameCount;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = yielded;
                if (yielded is WaitForSeconds wait)
                    co.resumeAt = time + wait.seconds;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.lastFrame == frameCount)
                    continue;
                bool ready = co.waitingFor switch
                {
                    WaitForSeconds _ => time >= co.resumeAt - 1e-5f,
                    Coroutine other => other.done,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready)
                    Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && match(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add((owner, method, time + delay, rate));
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            while (true)
            {
                int index = invokes.FindIndex(i => i.time <= time + 1e-5f);
                if (index < 0)
                    return;
                var inv = invokes[index];
                invokes.RemoveAt(index);
                if (inv.rate > 0f)
                    invokes.Add((inv.owner, inv.method, inv.time + inv.rate, inv.rate));
                if (!inv.owner.destroyed)
                    Call(inv.owner, inv.method);
            }
        }

        // ================ SCENES ================

        internal static AsyncOperation LoadSceneAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            pendingScene = (index, op);
            return op;
        }

        static void LoadPending()
        {
            var (index, op) = pendingScene.Value;
            pendingScene = null;
            LoadScene(index);
            op.isDone = true;
        }
    }

    public static class Time
    {
        public static float time => (float)(Engine.inFixedStep ? Engine.fixedTime : Engine.time);
        /// <summary>
        /// Outside fixed steps this is always 1/60 s; Unity gives the measured length of the last
        /// frame, scaled by Time.timeScale, which this stub does not have.
        /// </summary>
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : Engine.FrameTime;
        /// <summary>
        /// This value is fixed and read-only here; in Unity, 0.02 is only the default, and scripts
        /// can set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float fixedTime => (float)Engine.fixedTime;
        public static int frameCount => Engine.frameCount;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is built whole at the next Flush, at the latest at the end of the current
        /// frame; Unity loads it in the background over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.LoadSceneAsync(sceneBuildIndex); }
    }
}
