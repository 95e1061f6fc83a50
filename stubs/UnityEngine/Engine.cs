// Stand-in for the game engine's API (not the engine): the internal object registry, lifecycle
// messages, Instantiate/Destroy and the frame loop that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityEngine
{
    internal static class Engine
    {
        [ThreadStatic] internal static GameObject constructing;
        internal static int nextId;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool inFrame, endOfFrame;
        internal static int errors;

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool), MethodInfo> messages = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly object[] NoArgs = new object[0];

        // ---- messages ----

        /// <summary>The most-derived method of that name with no parameter (or one, when withArg or no
        /// parameterless one exists), any access, along the whole class chain.</summary>
        internal static MethodInfo FindMessage(Type type, string name, bool withArg)
        {
            lock (messages)
            {
                if (messages.TryGetValue((type, name, withArg), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    var ms = t.GetMethods(All).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToList();
                    if (ms.Count == 0) continue;
                    found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms[0];
                    break;
                }
                return messages[(type, name, withArg)] = found;
            }
        }

        static MethodInfo Life(MonoBehaviour mb, string name)
        {
            var m = FindMessage(mb.GetType(), name, false);
            return m != null && m.GetParameters().Length == 0 ? m : null;
        }

        internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { LogException(e); }
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            if (mb.destroyed) return;
            var m = Life(mb, name);
            if (m == null) return;
            Invoke(mb, m, NoArgs);
        }

        internal static void LogException(Exception e)
        {
            errors++;
            var lines = e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.Engine.Invoke"));
            Console.WriteLine("Error: " + string.Join("\n", lines).TrimEnd());
        }

        /// <summary>Delivers a message to every script of the object; false when none has it.</summary>
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var m = FindMessage(mb.GetType(), name, arg != null);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object[] args = NoArgs;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                Invoke(mb, m, args);
            }
            return any;
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type t)
        {
            // Only m_Type0 of each attribute is added, while Unity also adds the second and third
            // types a RequireComponent can name.
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);
            var c = Create(go, t);
            go.components.Add(c);
            if (go.live)
            {
                Register(c);
                if (go.activeSent && c is MonoBehaviour mb) Awaken(mb);
            }
            return c;
        }

        internal static Component Create(GameObject go, Type t)
        {
            var prev = constructing;
            constructing = go;
            try { return (Component)Activator.CreateInstance(t, true); }
            finally { constructing = prev; }
        }

        static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Animator a) animators.Add(a);
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Message(mb, "Awake");
            if (mb.isEnabled && !mb.destroyed && mb.gameObject.activeSent) Enable(mb);
        }
        static void Enable(MonoBehaviour mb)
        {
            if (mb.enableSent) return;
            mb.enableSent = true;
            Message(mb, "OnEnable");
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent) return;
            mb.enableSent = false;
            Message(mb, "OnDisable");
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.isEnabled == value) return;
            b.isEnabled = value;
            if (b is MonoBehaviour mb && mb.awoken && mb.gameObject != null && mb.gameObject.activeSent && !mb.destroyed)
            {
                if (value) Enable(mb); else Disable(mb);
            }
        }

        /// <summary>Brings an object and its children up to date with their active state: Awake and
        /// OnEnable when they become active, OnDisable and stopped coroutines when they stop.</summary>
        internal static void Refresh(GameObject go)
        {
            bool now = go.live && !go.destroyed && go.activeInHierarchy;
            if (now != go.activeSent)
            {
                go.activeSent = now;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (now) { if (!mb.awoken) Awaken(mb); else if (mb.isEnabled) Enable(mb); }
                    else { Disable(mb); StopCoroutines(mb, x => true); }
                    if (go.activeSent != now) break;
                }
            }
            foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        /// <summary>Turns built (prefab-like) objects into scene objects; Awake/OnEnable run once all exist.</summary>
        internal static void MakeLive(IList<GameObject> tops)
        {
            foreach (var g in tops)
            {
                Mark(g);
                if (g.transform.parentT == null && !roots.Contains(g)) roots.Add(g);
            }
            foreach (var g in tops) Refresh(g);
        }
        static void Mark(GameObject g)
        {
            if (g.live) return;
            g.live = true;
            foreach (var c in g.components) Register(c);
            foreach (var ch in g.transform.children) Mark(ch.gameObject);
        }

        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var ch in g.transform.children) Subtree(ch.gameObject, into);
        }

        // ---- destroy ----

        internal static void Destroy(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        /// <summary>Every caller destroys a GameObject: its whole subtree goes.</summary>
        internal static void DestroyNow(Object o)
        {
            // A component or asset passed to Destroy has no effect here, while Unity removes a
            // component from its object and frees an asset.
            if (!(o is GameObject go) || go.destroyed) return;
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb, x => true); }
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Message(mb, "OnDestroy");
            if (go.destroyed) return;
            var p = go.transform.parentT;
            if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
            foreach (var g in all)
            {
                g.destroyed = true;
                g.activeSent = false;
                foreach (var c in g.components) c.destroyed = true;
            }
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original)
        {
            // Only a GameObject can be copied here, while Unity also clones a Component together
            // with its object, or a lone asset such as a Material.
            if (!(original is GameObject src) || src.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, null, map);
            root.name = src.name + "(Clone)";
            root.transform.lp = src.transform.position;
            root.transform.lr = src.transform.rotation;
            var pairs = map.Where(kv => kv.Key is GameObject).ToList();
            foreach (var kv in pairs)
            {
                var dst = (GameObject)kv.Value;
                foreach (var sc in ((GameObject)kv.Key).components)
                {
                    if (sc is Transform) continue;
                    var dc = Create(dst, sc.GetType());
                    dst.components.Add(dc);
                    map[sc] = dc;
                }
            }
            foreach (var kv in map.ToList())
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            MakeLive(new[] { root });
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { activeFlag = src.activeFlag, layer = src.layer };
            map[src] = g;
            map[src.transform] = g.transform;
            var t = g.transform;
            t.lp = src.transform.lp; t.lr = src.transform.lr; t.ls = src.transform.ls;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            foreach (var ch in src.transform.children) CopyTree(ch.gameObject, t, map);
            return g;
        }

        static bool EngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);

        /// <summary>Fields copied memberwise (delegates and [NonSerialized] left as constructed);
        /// arrays, lists and dictionaries copied; references into the copied hierarchy remapped.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, including private fields without SerializeField and
            // dictionaries, while Unity's Instantiate copies only serialized fields and leaves the
            // rest as the constructor and field initialisers set them.
            for (var t = src.GetType(); !EngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            if (src is Behaviour sb) ((Behaviour)dst).isEnabled = sb.isEnabled;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsPrimitive)
                        for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map), i);
                    return na;
            }
            var t = v.GetType();
            if (!t.IsGenericType || t.Namespace != "System.Collections.Generic" || t.GetConstructor(Type.EmptyTypes) == null) return v;
            if (v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in list) nl.Add(CopyValue(x, map));
                return nl;
            }
            if (v is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return nd;
            }
            return v;
        }

        // ---- finding ----

        /// <summary>An active scene object by name, or by its '/' path or the end of it.</summary>
        internal static GameObject FindActive(string name)
        {
            foreach (var (p, g) in Walk())
                if (name.Contains('/') ? p == name || p.EndsWith("/" + name) : g.name == name) return g;
            return null;
        }

        /// <summary>Active scene objects depth-first, with their '/' paths.</summary>
        internal static IEnumerable<(string path, GameObject go)> Walk()
        {
            var stack = new Stack<(string, GameObject)>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push((roots[i].name, roots[i]));
            while (stack.Count > 0)
            {
                var (p, g) = stack.Pop();
                if (g.destroyed || !g.activeSelf) continue;
                yield return (p, g);
                var ch = g.transform.children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push((p + "/" + ch[i].gameObject.name, ch[i].gameObject));
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (mb.destroyed || mb.gameObject == null || !mb.gameObject.activeSent)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = mb };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines) if (c.owner == (object)mb && !c.done && which(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more || c.done) { c.done = true; return; }
            object y = c.routine.Current;
            c.readyFrame = Time.frames + 1;
            c.kind = Coroutine.Frame;
            c.until = null;
            // Any other yielded value, including WaitForFixedUpdate and a yielded Coroutine,
            // resumes after next frame's Update, while Unity resumes the first after the physics
            // step and makes the second wait until that coroutine finishes.
            switch (y)
            {
                case WaitForSeconds w: c.kind = Coroutine.Seconds; c.resumeAt = Time.now + w.seconds; break;
                case WaitForEndOfFrame _:
                    c.kind = Coroutine.EndOfFrame;
                    c.readyFrame = inFrame && !endOfFrame ? Time.frames : Time.frames + 1;
                    break;
                case WWW w: c.until = () => w.isDone; break;
            }
        }

        static void Resume(bool eof)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || (c.kind == Coroutine.EndOfFrame) != eof || Time.frames < c.readyFrame) continue;
                if (c.kind == Coroutine.Seconds && Time.now + 1e-6 < c.resumeAt) continue;
                if (c.until != null && !c.until()) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- the frame ----

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.isEnabled && mb.gameObject.activeSent;

        static void Each(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (Runs(mb) && mb.started) Message(mb, name);
        }

        static void Starts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = behaviours.Where(mb => !mb.started && Runs(mb)).ToList();
                if (todo.Count == 0) return;
                foreach (var mb in todo)
                    if (!mb.started && Runs(mb)) { mb.started = true; Message(mb, "Start"); }
            }
        }

        internal static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            CrossPlatformInputManager.BeginFrame();
            inFrame = true;
            endOfFrame = false;
            try
            {
                SceneManager.Step();
                behaviours.RemoveAll(b => b.destroyed);
                animators.RemoveAll(a => a.destroyed);
                Starts();
                // FixedUpdate catches up as many steps as the elapsed time needs, while Unity
                // stops at Time.maximumDeltaTime worth of steps per frame.
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.now + 1e-6)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try { Each("FixedUpdate"); } finally { Time.inFixed = false; }
                }
                Starts();
                Each("Update");
                Resume(false);
                foreach (var a in animators.ToArray())
                {
                    if (a.destroyed || !a.isEnabled || !a.gameObject.activeSent) continue;
                    a.Update(Time.deltaTime);
                    foreach (var c in a.gameObject.components.ToArray())
                        if (c is MonoBehaviour mb && Runs(mb)) Message(mb, "OnAnimatorMove");
                    a.rootPos = null; a.rootRot = null;
                }
                Each("LateUpdate");
                endOfFrame = true;
                Resume(true);
                for (int i = 0; i < pendingDestroy.Count; i++) DestroyNow(pendingDestroy[i]);
                pendingDestroy.Clear();
            }
            finally { inFrame = false; endOfFrame = false; }
        }

        /// <summary>To every live script (OnApplicationPause, OnApplicationQuit).</summary>
        internal static void Broadcast(string name, object arg)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.awoken) continue;
                var m = FindMessage(mb.GetType(), name, arg != null);
                if (m != null && m.GetParameters().Length == (arg != null ? 1 : 0)) Invoke(mb, m, arg != null ? new[] { arg } : NoArgs);
            }
        }

        internal static void Reset()
        {
            foreach (var g in roots.ToArray()) DestroyNow(g);
            roots.Clear(); behaviours.Clear(); animators.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            inFrame = endOfFrame = false;
            errors = 0;
        }
    }
}
