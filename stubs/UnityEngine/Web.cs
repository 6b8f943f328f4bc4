// Stands in for the Unity engine: WWW and WWWForm (real HTTP posts), JsonUtility, Resources and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    /// <summary>Posts the form at once; a coroutine that yields it goes on in the next frame with the answer.</summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public string text { get; private set; } = "";
        public string error { get; private set; }

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return (T)Read(doc.RootElement, typeof(T));
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (type == typeof(int)) return e.ValueKind == JsonValueKind.String ? int.Parse(e.GetString()) : (int)e.GetDouble();
            if (type == typeof(long)) return e.ValueKind == JsonValueKind.String ? long.Parse(e.GetString()) : (long)e.GetDouble();
            if (type == typeof(float)) return e.ValueKind == JsonValueKind.String ? float.Parse(e.GetString()) : (float)e.GetDouble();
            if (type == typeof(double)) return e.GetDouble();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            // A top-level JSON array is read here too, which Unity's JsonUtility does not support.
            if (type.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Read(x, type.GetElementType())).ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && e.TryGetProperty(f.Name, out JsonElement v) && v.ValueKind != JsonValueKind.Null)
                        f.SetValue(obj, Read(v, f.FieldType));
            }
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return obj;
        }
    }

    public class TextAsset : Object { public string text; }

    public static class Resources
    {
        public static string Root
        {
            get
            {
                string baseDir = Path.Combine(AppContext.BaseDirectory, "Resources");
                return Directory.Exists(baseDir) ? baseDir : Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
        }

        /// <summary>
        /// Only .txt and .json files in a Resources folder on disk load, and only as TextAsset; any
        /// other T gives null here, whereas Unity loads any asset type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (string ext in new[] { ".txt", ".json" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file) && typeof(T).IsAssignableFrom(typeof(TextAsset)))
                    return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file).Replace("\r\n", "\n") };
            }
            return null;
        }

        /// <summary>
        /// Only Sprites load, one per file, named after the file and holding no image data; any
        /// other type gives an empty array, whereas Unity loads assets of that type.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder) || typeof(T) != typeof(Sprite)) return new T[0];
            return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)(Object)new Sprite { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        internal static string active = "";
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        /// <summary>Loads at the end of the frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        internal static void Load(string sceneName)
        {
            foreach (GameObject go in Engine.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) Engine.DestroyNow(go);
            active = sceneName;
            if (builders.TryGetValue(sceneName, out Action build)) build();
            foreach (GameObject go in Engine.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, "OnLevelWasLoaded", 0);
        }
    }
}
