// Stands in for the Unity engine: objects, game objects, components and transforms, with plain behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) Engine.pendingDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // For a child object, this marks the whole root as kept, while Unity warns that
            // DontDestroyOnLoad only works for root objects.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.all.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.isPrefab) continue;
                if (go is T t) result.Add(t);
                foreach (Component c in go.components) if (c is T tc) result.Add(tc);
            }
            return result.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = Engine.CloneTree(source, map);
            // A prefab's instance is always made active here, while Unity copies the source's
            // active flag unchanged.
            if (source.isPrefab) copy.activeSelf = true;
            copy.transform.SetParent(parent);
            Engine.FixReferences(map);
            Engine.Wake(copy);
            return (T)map[original];
        }
    }

    public class Sprite : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;
        internal bool isPrefab;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("GameObject") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.all.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool before = activeInHierarchy;
            activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.ActivationChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = Engine.AddRaw(this, type);
            Engine.WakeComponent(c);
            return c;
        }

        public T GetComponent<T>() { return transform.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>Calls the method by name on every behaviour of this object, as an animation event does.</summary>
        public void SendMessage(string methodName)
        {
            // With no receiver this stays silent, while Unity's SendMessage logs an error by
            // default.
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb) Engine.Send(mb, methodName);
        }

        /// <summary>Sends the message to every active behaviour of this object and its children.</summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) Engine.Send(mb, methodName);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) { return gameObject.tag == tag; }

        public T GetComponent<T>()
        {
            foreach (Component c in gameObject.components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            foreach (T t in GetComponentsInChildren<T>(false)) return t;
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too, while Unity's default GetComponentInParent
            // returns only components on active objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (c is T tc && !c.destroyed) result.Add(tc);
            foreach (Transform child in t.children) Collect(child, includeInactive, result);
        }
    }

    public class Transform : Component
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get => parent_; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.parent_ != null) t = t.parent_; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// This is a stored value, not derived from rotation, and setting it rotates nothing,
        /// unlike in Unity.
        /// </summary>
        public Vector3 right { get; set; } = Vector3.right;

        public Vector3 position
        {
            // World position is the plain sum of local positions up the chain, ignoring the parent
            // rotation and scale that Unity applies.
            get => parent_ == null ? localPosition : parent_.position + localPosition;
            set => localPosition = parent_ == null ? value : value - parent_.position;
        }

        /// <summary>
        /// The local position is kept, so the world position shifts with the new parent, whereas
        /// Unity's SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parent_ == null ? 0 : parent_.children.IndexOf(this); }
        public void SetAsLastSibling() { if (parent_ != null) { parent_.children.Remove(this); parent_.children.Add(this); } }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;
        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                // Enabling sends OnEnable but never queues Start, so a behaviour that was disabled
                // when it awoke gets no Start and therefore no Update, where Unity would call
                // both.
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }
}
