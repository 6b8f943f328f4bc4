// Stands in for the Unity engine: values, math, time, logging, settings storage and plain components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; } }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        /// <summary>
        /// Exact comparison here, unlike Unity, whose Vector2 == counts two vectors as equal when
        /// they are only approximately the same.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override bool Equals(object o) { return o is Vector2 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color cyan => new Color(0, 1, 1, 1);
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public static class ColorUtility
    {
        /// <summary>
        /// Only #RRGGBB and #RRGGBBAA parse in this stub, whereas Unity also accepts #RGB, #RGBA
        /// and color names such as red.
        /// </summary>
        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = new Color(1, 1, 1, 1);
            if (string.IsNullOrEmpty(html) || html[0] != '#' || (html.Length != 7 && html.Length != 9)) return false;
            try
            {
                float At(int i) => Convert.ToInt32(html.Substring(i, 2), 16) / 255f;
                color = new Color(At(1), At(3), At(5), html.Length == 9 ? At(7) : 1f);
                return true;
            }
            catch (FormatException) { return false; }
        }
    }

    public static class Mathf
    {
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Abs(float v) { return Math.Abs(v); }
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>
    /// Values live in memory only and Save does nothing, so nothing lasts past the process, unlike
    /// Unity, which keeps them between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }

    public enum SystemLanguage { ChineseSimplified, ChineseTraditional, English, Japanese, Korean }

    public static class Application
    {
        public static string lastOpenedURL;
        public static bool isQuitting;
        /// <summary>
        /// Always English in this stub, unlike Unity, which reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static void OpenURL(string url) { lastOpenedURL = url; Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { isQuitting = true; }
    }

    public static class Screen { public static int width = 720; }

    /// <summary>One id per device; the host picks the device.</summary>
    public static class SystemInfo { public static string deviceUniqueIdentifier { get; internal set; } = Guid.NewGuid().ToString("N"); }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }

    public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }

    public enum ForceMode2D { Force, Impulse }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first camera found, whatever its tag, whereas Unity's Camera.main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().Length > 0 ? Object.FindObjectsOfType<Camera>()[0] : null;
        /// <summary>
        /// A fixed 10 by 16 view around the camera's position, not Unity's projection: viewport (1,
        /// 1) gives position plus (5, 8).
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p) { return new Vector3((p.x - 0.5f) * 10f, (p.y - 0.5f) * 16f, p.z) + transform.position; }
    }

    public class Collider2D : Behaviour { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public bool freezeRotation;
        public float mass = 1f;
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        /// <summary>
        /// Velocity changes at once here, with Force mode scaled by Time.deltaTime, whereas Unity
        /// applies forces in the next physics step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) { velocity = velocity + force * (mode == ForceMode2D.Impulse ? 1f / mass : Time.deltaTime / mass); }
        public void AddTorque(float torque) { if (!freezeRotation) angularVelocity += torque / mass; }
    }

    public class SpriteRenderer : Behaviour { public Sprite sprite; }

    public class Animator : Behaviour
    {
        public string playedState;
        public void Play(string stateName) { playedState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { playedState = stateName; }
    }

    public class AudioSource : Behaviour
    {
        public int playCount;
        public void Play() { playCount++; }
    }

    public static class AudioListener { public static float volume = 1f; }

    public class Canvas : Behaviour { public Camera worldCamera; }
    public class CanvasGroup : Component { public float alpha = 1f; }
}
