// Stand-in for the Unity player loop the host drives: scene loads with Awake/OnEnable in creation
// order, Start, FixedUpdate + trigger enter, Update, Invoke, coroutines (yield return null),
// LateUpdate, OnPostRender, Destroy, DontDestroyOnLoad and Instantiate. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
        internal class Routine { public MonoBehaviour owner; public string method; public IEnumerator body; public int frame; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Routine> coroutines = new List<Routine>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static bool loading;
        static int frame;
        static float fixedTime;

        /// <summary>Builds the objects of a level; the host sets it.</summary>
        public static Action<int> LevelBuilder;
        public static bool QuitRequested;
        public static readonly List<string> Errors = new List<string>();

        public static void Log(object message) => Console.Error.WriteLine(message);

        static void Error(MonoBehaviour mb, string method, Exception e)
        {
            if (e is TargetInvocationException t) e = t.InnerException;
            string text = mb.GetType().Name + "." + method + ": " + e;
            Errors.Add(text);
            Log(text);
        }

        public static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            throw new ArgumentException("No component type " + name);
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return false;
            try { m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Error(mb, name, e); }
            return true;
        }

        /// <summary>Ends every object, kept ones too, and every pending call: a new start in this process.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            touching.Clear();
            Errors.Clear();
            Application.pendingLevel = -1;
            QuitRequested = false;
            Time.timeScale = 1f;
            fixedTime = Time.time;
        }

        /// <summary>Loads a level: every object not kept by DontDestroyOnLoad goes, the builder makes the new ones, then they wake in creation order.</summary>
        public static void LoadLevel(int level)
        {
            foreach (var go in roots.ToArray()) if (!go.keepOnLoad) DestroyNow(go);
            Application.loadedLevel = level;
            int first = behaviours.Count;
            loading = true;
            try { LevelBuilder(level); }
            finally { loading = false; }
            foreach (var mb in behaviours.Skip(first).ToArray()) Refresh(mb);
        }

        internal static void Added(Component c)
        {
            if (c is Collider collider) colliders.Add(collider);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (!loading) Refresh(mb);
            }
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (loading || mb.destroyed) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            bool enable = active && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed;
            if (enable && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
            else if (!enable && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            if (!mb.gameObject.activeInHierarchy) coroutines.RemoveAll(r => r.owner == mb);
        }

        internal static void ActiveChanged(GameObject go)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) Refresh(mb);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string method)
        {
            var m = Find(owner.GetType(), method);
            if (!owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine " + method + " couldn't be started because " + owner.name + " is inactive");
                return null;
            }
            var r = new Routine { owner = owner, method = method, body = (IEnumerator)m.Invoke(owner, null), frame = frame };
            coroutines.Add(r);
            Step(r);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Error(r.owner, r.method, e); more = false; }
            if (!more) coroutines.Remove(r);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var c in go.transform.children.ToArray()) DestroyNow(c.gameObject);
                foreach (var c in go.components.ToArray()) if (c is Transform) c.destroyed = true; else DestroyNow(c);
                go.destroyed = true;
                if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform); else roots.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else
            {
                if (obj is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                    invokes.RemoveAll(i => i.owner == mb);
                    coroutines.RemoveAll(r => r.owner == mb);
                }
                if (obj is Collider collider) colliders.Remove(collider);
                obj.destroyed = true;
                if (obj is Component c && !c.gameObject.destroyed) c.gameObject.components.Remove(c);
            }
        }

        static void FlushDestroys(bool all)
        {
            var due = destroys.Where(d => all || d.time <= Time.time).ToList();
            foreach (var d in due) { destroys.Remove(d); DestroyNow(d.obj); }
        }

        static IEnumerable<MonoBehaviour> Running() =>
            behaviours.ToArray().Where(mb => mb.onEnabled && mb.started && !mb.destroyed);

        static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                var mb = behaviours[i];
                if (mb.onEnabled && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            }
        }

        static void RunAll(string method)
        {
            foreach (var mb in Running())
                if (mb.onEnabled && Find(mb.GetType(), method) != null) Call(mb, method);
        }

        /// <summary>One frame of the player loop, dt seconds of real time.</summary>
        public static void Frame(float dt)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            float start = Time.time, end = start + dt * Time.timeScale;

            RunStarts();
            // This loop runs every fixed step that fits in the frame with no upper bound. Unity
            // instead caps a frame's scaled time at Time.maximumDeltaTime, so one long dt here can
            // run many more FixedUpdate and trigger passes than Unity would.
            while (fixedTime + Time.fixedDeltaTime <= end + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunAll("FixedUpdate");
                Triggers();
                FlushDestroys(false);
            }

            Time.time = end;
            Time.deltaTime = end - start;
            RunStarts();
            RunAll("Update");
            for (Invocation due; (due = invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).FirstOrDefault()) != null;)
            {
                if (due.repeat > 0f) due.time += due.repeat; else invokes.Remove(due);
                if (!due.owner.destroyed) Call(due.owner, due.method);
            }
            // Each routine resumes on the next frame whatever it yielded, so WaitForSeconds,
            // WaitForFixedUpdate, WaitForEndOfFrame or a nested Coroutine each pause for one frame
            // only. Unity waits on those values. A routine started during this frame has frame ==
            // this frame and is not stepped again until the next one.
            foreach (var r in coroutines.ToArray())
                if (r.frame < frame && coroutines.Contains(r)) Step(r);
            RunAll("LateUpdate");
            foreach (var mb in Running())
                if (mb.GetComponent<Camera>() is Camera cam && cam.enabled && Find(mb.GetType(), "OnPostRender") != null) Call(mb, "OnPostRender");
            FlushDestroys(false);
            Input.EndFrame();

            if (Application.pendingLevel >= 0)
            {
                int level = Application.pendingLevel;
                Application.pendingLevel = -1;
                FlushDestroys(true);
                LoadLevel(level);
            }
        }

        internal static IEnumerable<Collider> LiveColliders() =>
            colliders.Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy);

        /// <summary>
        /// Only OnTriggerEnter is sent, once when a pair starts to overlap. Unity also sends
        /// OnTriggerStay each step and OnTriggerExit when they part, and neither is raised here.
        /// </summary>
        static void Triggers()
        {
            var live = LiveColliders().ToList();
            foreach (var c in live) c.Prepare();
            live.Sort((a, b) => (a.worldCenter.x - a.radius).CompareTo(b.worldCenter.x - b.radius));
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count && live[j].worldCenter.x - live[j].radius <= live[i].worldCenter.x + live[i].radius; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || (a.body == null && b.body == null) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    Send(a, b);
                    Send(b, a);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send(Collider to, Collider other)
        {
            if (to.destroyed || other.destroyed || !to.gameObject.activeInHierarchy) return;
            foreach (var mb in to.GetComponents<MonoBehaviour>())
                if (mb.onEnabled) Call(mb, "OnTriggerEnter", other);
        }

        internal static Object Clone(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var made = new List<MonoBehaviour>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, null, map, made);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { loading = wasLoading; }
            foreach (var mb in made) Refresh(mb);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> made)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, isStatic = source.isStatic };
            go.SetActive(source.activeSelf);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var clone = go.AddComponent(c.GetType());
                map[c] = clone;
                if (clone is MonoBehaviour mb) made.Add(mb);
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, go.transform, map, made);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (!fields.TryGetValue(from.GetType(), out var list))
            {
                var found = new List<FieldInfo>();
                for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || t.Assembly == typeof(Component).Assembly)) found.Add(f);
                fields[from.GetType()] = list = found.ToArray();
            }
            // Only public fields of script types are copied, so a private script field that Unity
            // would serialize, such as one marked [SerializeField], keeps its default in the
            // clone. Remap gives new arrays and generic lists, but any other class instance stays
            // shared by reference between original and copy. Unity deep-copies serializable
            // classes and leaves non-serialized types out.
            foreach (var f in list) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
