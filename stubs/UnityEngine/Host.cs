// Stands in for the Unity engine's host: it runs the frames, builds what a scene would hold, and turns taps into UI events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>How many elements a null array or list field of a scene object gets.</summary>
        public const int ArraySize = 10;
        const int Depth = 4;

        public static void Step(float dt = 1f / 30f) { Engine.RunFrame(dt); }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        /// <summary>Runs frames until the condition holds, at most the given game seconds; answers whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10f, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds; t += dt)
            {
                if (condition()) return true;
                Step(dt);
            }
            return condition();
        }

        /// <summary>A new active GameObject with T, its inspector references filled as a scene would hold them, then woken.</summary>
        /// <param name="setup">Runs after the references are filled and before anything wakes, as a scene's own settings would be.</param>
        public static T Create<T>(string name = null, Transform parent = null, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.transform.SetParent(parent);
            var c = (T)Engine.AddRaw(go, typeof(T));
            Fill(c, Depth);
            setup?.Invoke(c);
            Engine.Wake(go);
            return c;
        }

        /// <summary>Adds T to an existing object, filling its inspector references first.</summary>
        public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
        {
            var c = (T)Engine.AddRaw(go, typeof(T));
            Fill(c, Depth);
            setup?.Invoke(c);
            Engine.WakeComponent(c);
            return c;
        }

        static void Fill(Component c, int depth)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Engine.IsSerialized(f) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        Type et = ft.GetElementType();
                        Array array = Array.CreateInstance(et, ArraySize);
                        for (int i = 0; i < ArraySize; i++) array.SetValue(Make(et, f.Name + i, c.transform, prefab, depth), i);
                        f.SetValue(c, array);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var list = (IList)Activator.CreateInstance(ft);
                        Type et = ft.GetGenericArguments()[0];
                        if (Fillable(et) || et.IsValueType || et == typeof(string))
                            for (int i = 0; i < ArraySize; i++) list.Add(Make(et, f.Name + i, c.transform, prefab, depth));
                        f.SetValue(c, list);
                    }
                    else if (Fillable(ft) && depth > 0) f.SetValue(c, Make(ft, f.Name, c.transform, prefab, depth));
                }
            }
        }

        static bool Fillable(Type t)
        {
            return t == typeof(GameObject) || t == typeof(Sprite) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        }

        static object Make(Type t, string name, Transform parent, bool prefab, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (!Fillable(t) || depth <= 0) return null;
            if (t == typeof(Sprite)) return new Sprite { name = name };
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            if (prefab) { go.activeSelf = false; go.isPrefab = true; }
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            Component c = Engine.AddRaw(go, t);
            Fill(c, depth - 1);
            return c;
        }

        /// <summary>A tap: the button's onClick when it is active and interactable, else the pointer click handlers.</summary>
        public static void Click(GameObject target)
        {
            if (!target.activeInHierarchy) return;
            Button button = target.GetComponent<Button>();
            if (button != null)
            {
                if (button.interactable && button.enabled) button.onClick.Invoke();
                return;
            }
            foreach (Component c in target.components.ToArray())
                if (c is IPointerClickHandler h) h.OnPointerClick(new PointerEventData());
        }

        /// <summary>A trigger contact: OnTriggerEnter2D on a's behaviours with b's collider.</summary>
        public static void Trigger(GameObject a, GameObject b)
        {
            Collider2D col = b.GetComponent<Collider2D>() ?? (Collider2D)b.AddComponent(typeof(Collider2D));
            foreach (Component c in a.components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Engine.Send(mb, "OnTriggerEnter2D", col);
        }

        /// <summary>What the host puts into a scene when it loads.</summary>
        public static void OnScene(string name, Action build) { SceneManager.builders[name] = build; }

        /// <summary>Marks an object as a prefab: inactive, never run, copied active by Instantiate.</summary>
        public static T Prefab<T>(T component) where T : Component
        {
            component.gameObject.activeSelf = false;
            component.gameObject.isPrefab = true;
            return component;
        }

        /// <summary>Forgets every object, pending destroy, coroutine and scene builder: a fresh process. PlayerPrefs,
        /// kept only in memory here, stay when asked, as a device keeps them across a restart.</summary>
        public static void Reset(bool keepPlayerPrefs = false)
        {
            foreach (GameObject go in Engine.all.ToArray()) Engine.DestroyNow(go);
            Engine.pendingDestroy.Clear();
            Engine.coroutines.Clear();
            Engine.pendingStart.Clear();
            Engine.pendingScene = null;
            SceneManager.builders.Clear();
            SceneManager.active = "";
            if (!keepPlayerPrefs) PlayerPrefs.DeleteAll();
        }

        public static string ActiveScene => SceneManager.GetActiveScene().name;
        public static void Seed(int seed) { Random.InitState(seed); }

        /// <summary>The device the game runs on, for several players in one run.</summary>
        public static void Device(string id) { SystemInfo.deviceUniqueIdentifier = id; }
    }
}
