// Stand-in for Unity's player loop (Unity cannot run here): the scene's objects, the messages
// found by reflection, Instantiate and Destroy, coroutines, Invoke, and one frame of the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly List<IEnumerator> m_Routines = new List<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_ResumeFrame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Waits while keepWaiting is true; runs as a nested routine that is checked once a frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // Work that finishes later (asset bundle requests, scene unloads); a coroutine waits for isDone.
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_IsDone = () => true;
        public bool isDone { get { return m_IsDone(); } }
    }

    internal static class Engine
    {
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static int? s_PendingScene;

        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(o => !o.m_Destroyed).ToList(); }

        internal static void Register(GameObject go, bool withChildren = false)
        {
            go.m_InScene = true;
            if (!s_Objects.Contains(go)) s_Objects.Add(go);
            if (withChildren) foreach (var c in go.transform.m_Children) Register(c.m_GameObject, true);
        }

        internal static object CreateInstance(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        // ---- messages ----
        static MethodInfo[] Methods(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out var found)) return found;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
                return s_Methods[(type, name)] = list.ToArray();
            }
        }


        // Calls a message by name, whatever its access; returns what it returned (null when absent).
        internal static object Invoke(object target, string name, object[] args)
        {
            var methods = Methods(target.GetType(), name);
            int n = args == null ? 0 : args.Length;
            var m = methods.FirstOrDefault(x => x.GetParameters().Length == n) ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static bool SendMessage(MonoBehaviour mb, string name, object[] args)
        {
            if (Methods(mb.GetType(), name).Length == 0) return false;
            var result = Invoke(mb, name, args);
            // Any message that returns an IEnumerator is run as a coroutine here, Awake and Update
            // included; Unity runs Start that way but does not run Awake or Update as coroutines.
            if (result is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine, null);
            return true;
        }

        // The object's behaviours and those of its children; with activeOnly, children that are
        // inactive themselves are left out.
        static IEnumerable<MonoBehaviour> Behaviours(GameObject go, bool activeOnly)
        {
            foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) yield return mb;
            foreach (var child in go.transform.m_Children.ToArray())
                if (!activeOnly || child.m_GameObject.m_ActiveSelf)
                    foreach (var mb in Behaviours(child.m_GameObject, activeOnly)) yield return mb;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; SendMessage(mb, "Awake", null); }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) SendMessage(mb, "OnEnable", null);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var mb in Behaviours(go, true).ToList())
            {
                if (nowActive) Wake(mb);
                else
                {
                    if (mb.m_Enabled && mb.m_Awoken) SendMessage(mb, "OnDisable", null);
                    StopCoroutines(mb, c => true);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool live)
        {
            if (type == typeof(Transform)) return go.transform;
            var c = (Component)CreateInstance(type);
            Serialization.FillNulls(c);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (live && c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
            return c;
        }

        // ---- instantiate and destroy ----
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var p in pairs) Serialization.CopyFields(p.Key, p.Value, map);
            var t = root.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldSpace)
                {
                    t.position = srcGo.transform.position;
                    t.rotation = srcGo.transform.rotation;
                }
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (parent == null || parent.m_GameObject.m_InScene) Register(root, true);
            if (root.activeInHierarchy) foreach (var mb in Behaviours(root, true).ToList()) Wake(mb);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            var st = src.transform;
            go.transform.m_LocalPosition = st.m_LocalPosition;
            go.transform.m_LocalRotation = st.m_LocalRotation;
            go.transform.m_LocalScale = st.m_LocalScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = AddComponent(go, c.GetType(), false);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                var cg = CloneTree(child.m_GameObject, map, pairs);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.IsNull(obj) || obj.m_PendingDestroy) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (delay <= 0f) obj.m_PendingDestroy = true;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        // A destroyed object's behaviours all get OnDisable, then all get OnDestroy; only then are
        // the objects gone.
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var objects = Hierarchy(go).ToList();
                var behaviours = objects.SelectMany(o => o.m_Components.OfType<MonoBehaviour>()).Where(b => !b.m_Destroyed).ToList();
                if (go.activeInHierarchy)
                    foreach (var mb in behaviours) if (mb.m_Enabled && mb.m_Awoken) SendMessage(mb, "OnDisable", null);
                foreach (var mb in behaviours) if (mb.m_Awoken) SendMessage(mb, "OnDestroy", null);
                foreach (var o in objects)
                {
                    foreach (var c in o.m_Components) Forget(c);
                    o.m_Destroyed = true;
                    s_Objects.Remove(o);
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) return;
                if (comp is MonoBehaviour mb && mb.m_Awoken)
                {
                    if (comp.m_GameObject.activeInHierarchy && mb.m_Enabled) SendMessage(mb, "OnDisable", null);
                    SendMessage(mb, "OnDestroy", null);
                }
                Forget(comp);
                comp.m_GameObject.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
                // A destroyed ScriptableObject gets only OnDestroy here; Unity sends it OnDisable
                // first.
                if (obj is ScriptableObject) Invoke(obj, "OnDestroy", null);
            }
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.m_Children.ToList())
                foreach (var o in Hierarchy(child.m_GameObject)) yield return o;
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour owner)
            {
                StopCoroutines(owner, x => true);
                s_Invokes.RemoveAll(i => i.owner == owner);
            }
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            c.m_Routines.Add(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == owner && match(c)).ToList()) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            while (!c.m_Done)
            {
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; break; }
                var top = c.m_Routines[c.m_Routines.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; break; }
                if (!moved)
                {
                    c.m_Routines.RemoveAt(c.m_Routines.Count - 1);
                    if (c.m_Routines.Count == 0) c.m_Done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Routines.Add(nested); continue; }
                c.m_Wait = y;
                c.m_ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) c.m_ResumeAt = Time.time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) c.m_ResumeAt = Time.realtimeSinceStartup + wr.m_Seconds;
                return;
            }
            s_Coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.m_ResumeAt;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return Time.frameCount >= c.m_ResumeFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToList())
                if (!c.m_Done && s_Coroutines.Contains(c) && Ready(c, endOfFrame)) Step(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else s_Invokes.Remove(i);
                if (!i.owner.m_Destroyed) Invoke(i.owner, i.method, null);
            }
        }

        // ---- the frame ----
        static List<MonoBehaviour> LiveBehaviours()
        {
            return s_Objects.Where(o => !o.m_Destroyed && o.activeInHierarchy)
                .SelectMany(o => o.m_Components.OfType<MonoBehaviour>().ToList()).ToList();
        }

        static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy; }

        internal static void Frame()
        {
            var live = LiveBehaviours();
            foreach (var mb in live)
                if (!mb.m_Started && Live(mb)) { mb.m_Started = true; SendMessage(mb, "Start", null); }
            // FixedUpdate is never sent here; Unity calls it on fixed time steps ahead of Update.
            foreach (var mb in live) if (mb.m_Started && Live(mb)) SendMessage(mb, "Update", null);
            RunInvokes();
            RunCoroutines(false);
            foreach (var go in s_Objects.Where(o => !o.m_Destroyed && o.activeInHierarchy).ToList())
                foreach (var c in go.m_Components.ToList())
                    if (c is IFrameTicked t && ((Behaviour)c).m_Enabled && !c.m_Destroyed) t.Tick(Time.deltaTime);
            foreach (var mb in LiveBehaviours()) if (mb.m_Started && Live(mb)) SendMessage(mb, "LateUpdate", null);
            foreach (var cam in Object.FindObjectsOfType<Camera>())
                if (cam.enabled) foreach (var mb in cam.GetComponents<MonoBehaviour>()) if (mb.m_Started && Live(mb)) SendMessage(mb, "OnPostRender", null);
            RunCoroutines(true);
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            // Queued Destroy calls are carried out here, after LateUpdate, OnPostRender and the
            // end-of-frame coroutines; Unity carries them out after the current Update loop and
            // before rendering.
            foreach (var p in s_PendingDestroy.Where(p => p.Value <= Time.time).ToList())
            {
                s_PendingDestroy.Remove(p);
                DestroyNow(p.Key);
            }
            if (s_PendingScene.HasValue)
            {
                int index = s_PendingScene.Value;
                s_PendingScene = null;
                foreach (var go in s_Objects.Where(o => o.transform.m_Parent == null && !o.m_DontDestroy).ToList()) DestroyNow(go);
                UnityEngine.SceneManagement.SceneManager.Loaded(index);
            }
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in LiveBehaviours()) if (Live(mb)) SendMessage(mb, message, new[] { arg });
        }

        // The application quits: every object is destroyed with its messages, then whatever those
        // messages created is dropped.
        internal static void Clear()
        {
            foreach (var go in s_Objects.Where(o => o.transform.m_Parent == null).ToList()) DestroyNow(go);
            foreach (var go in s_Objects.ToList()) { go.m_Destroyed = true; go.transform.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_PendingScene = null;
        }
    }
}
