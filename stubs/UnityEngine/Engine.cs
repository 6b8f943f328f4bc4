// Stands in for the Unity engine: MonoBehaviour messages, coroutines, object lifetimes and copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }
    }

    public class YieldInstruction { }
    public class CustomYieldInstruction : YieldInstruction { public virtual bool keepWaiting => false; }

    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitUntil : YieldInstruction { internal Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> ready;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal bool Ready => !done && (ready == null || ready());

        /// <summary>As in the engine, an exception is logged and ends the coroutine.</summary>
        internal void Advance()
        {
            try { Step(); }
            catch (Exception ex) { Debug.LogError(ex); Stop(); }
        }

        void Step()
        {
            ready = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case Coroutine other: if (other.done) continue; ready = () => other.done; return;
                    case WaitForSeconds w: { float until = Time.time + w.seconds; ready = () => Time.time >= until; return; }
                    case WaitForSecondsRealtime w: { float until = Time.realtimeSinceStartup + w.seconds; ready = () => Time.realtimeSinceStartup >= until; return; }
                    case WaitUntil w: ready = w.predicate; return;
                    case CustomYieldInstruction cy: ready = () => !cy.keepWaiting; return;
                    default: { int frame = Engine.frame + 1; ready = () => Engine.frame >= frame; return; }
                }
            }
        }
    }

    /// <summary>The engine's own bookkeeping: every object alive, pending destroys and scene loads.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static int frame;
        internal static string pendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsAbstract);
            return messages[(type, name)] = m;
        }

        /// <summary>Sends a message by name, as the engine does; an IEnumerator answer runs as a coroutine.</summary>
        public static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null || mb.destroyed) return;
            object[] call = m.GetParameters().Length == args.Length ? args : new object[m.GetParameters().Length];
            try
            {
                object result = m.Invoke(mb, call);
                // Any message whose method returns an IEnumerator becomes a coroutine here,
                // including Awake and Update, while Unity runs only certain messages, such as
                // Start, as coroutines.
                if (result is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException);
            }
        }

        internal static Component AddRaw(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            if (c is Transform t)
            {
                Transform old = go.transform;
                t.localPosition = old.localPosition;
                t.localScale = old.localScale;
                t.SetParent(old.parent_);
                foreach (Transform child in old.children.ToArray()) child.SetParent(t);
                old.SetParent(null);
                go.components.Remove(old);
                go.transform = t;
                go.components.Insert(0, t);
                return t;
            }
            go.components.Add(c);
            return c;
        }

        internal static void WakeComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || !c.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && c.gameObject.activeInHierarchy && !mb.destroyed)
            {
                Send(mb, "OnEnable");
                pendingStart.Add(mb);
            }
        }

        internal static void Wake(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) WakeComponent(c);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in Below(go.transform))
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (nowActive)
                {
                    if (!mb.awoken) WakeComponent(mb);
                    else if (mb.enabled) { Send(mb, "OnEnable"); if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb); }
                }
                else
                {
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
        }

        // Components of t and of its descendants whose own activeSelf is set.
        static IEnumerable<Component> Below(Transform t)
        {
            foreach (Component c in t.gameObject.components.ToArray()) yield return c;
            foreach (Transform child in t.children.ToArray())
                if (child.gameObject.activeSelf)
                    foreach (Component c in Below(child)) yield return c;
        }

        /// <summary>
        /// No OnDestroy message is ever sent here, unlike Unity, which calls OnDestroy on each
        /// awoken behaviour it destroys.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (active && mb.awoken && mb.enabled) Send(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                    c.destroyed = true;
                }
                go.transform.SetParent(null);
                go.destroyed = true;
                all.Remove(go);
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform destroys its whole game object here, while Unity refuses
                // and logs an error saying to destroy the game object instead.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour mb)
                {
                    if (mb.isActiveAndEnabled && mb.awoken) Send(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(map.Count == 0 ? source.name + "(Clone)" : source.name);
            copy.activeSelf = source.activeSelf;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = c is Transform && c.GetType() == typeof(Transform) ? copy.transform : AddRaw(copy, c.GetType());
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        internal static void FixReferences(Dictionary<object, object> map)
        {
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = src.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType == typeof(List<Transform>) || f.Name == "parent_") continue;
                    if (!engineType && !IsSerialized(f)) continue;
                    if (f.IsInitOnly && f.FieldType.IsSubclassOf(typeof(Events.UnityEventBase))) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // A UnityEvent comes out empty in the copy, whereas Unity copies its persistent
            // listeners.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            // Any other value, such as a serializable plain class or a Dictionary, is shared by
            // reference with the original here; Unity gives the copy its own copy of such a class
            // and leaves unserializable types at their defaults.
            return value;
        }

        internal static void RunFrame(float dt)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            // Real time advances by the frame's dt here, not by the wall clock as in Unity.
            Time.realtimeSinceStartup += dt;
            foreach (MonoBehaviour mb in pendingStart.ToArray())
            {
                if (mb.destroyed) { pendingStart.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                pendingStart.Remove(mb);
                mb.started = true;
                Send(mb, "Start");
            }
            // Only Start and Update are sent each frame; FixedUpdate, LateUpdate and the other
            // per-frame messages Unity sends never run here.
            foreach (GameObject go in all.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) { coroutines.Remove(c); continue; }
                if (c.Ready) c.Advance();
            }
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManagement.SceneManager.Load(scene);
            }
        }
    }
}
