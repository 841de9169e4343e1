// Stand-in for UnityEngine (Unity engine): Debug, Input, Application, Screen, Camera, Resources, WWW and small platform helpers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Writes to standard error only when the environment variable UNITY_LOG is 1.</summary>
    public static class Debug
    {
        static bool On => Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        static void Write(string kind, object message) { if (On) Console.Error.WriteLine(kind + message); }
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e);
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool mouseDown, mousePrev;

        /// <summary>Host: the pointer position (screen pixels) and whether the left button (or a touch) is down.</summary>
        public static void SetMouse(Vector3 position, bool down) { mouse = position; mouseDown = down; }

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is ever read here, so buttons 1 and 2 always report up; Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown && !mousePrev;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseDown && mousePrev;
        // No keys or pads here: a named button is never down.
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;

        internal static void EndFrame()
        {
            mousePrev = mouseDown;
        }
        internal static void ResetAll()
        {
            mouse = Vector3.zero; mouseDown = mousePrev = false;
        }
    }
}

namespace UnityEngine
{
    /// <summary>A phone held upright: 640 x 1136 pixels at 320 dpi.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed, writable fields in this stub, unlike Unity, whose read-only properties report the
        /// actual display size.
        /// </summary>
        public static int width = 640;
        public static int height = 1136;
        public static float dpi = 320;
    }

    /// <summary>An orthographic camera looking down -z; main is the active camera tagged MainCamera.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                               c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
    }
}

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static string streamingAssetsPath => Engine.StreamingAssetsPath;
        public static string temporaryCachePath => Engine.TemporaryCachePath;
        public static int targetFrameRate = -1;
        public static void OpenURL(string url)
        {
            // This stub only records and logs the URL, while Unity opens it in the browser or the
            // registered app.
            Engine.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    /// <summary>Assets under Engine.ResourcesPath: a ScriptableObject from &lt;path&gt;.json, other assets as blank placeholders.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out var o)) return o;
            string file = Path.Combine(Engine.ResourcesPath, path + ".json");
            // A ScriptableObject needs its json file, but any other constructible type yields a
            // blank named placeholder even when no asset exists; Unity returns null for a missing
            // path.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file)) return null;
                var so = ScriptableObject.CreateInstance(type);
                Newtonsoft.Json.JsonConvert.PopulateObject(File.ReadAllText(file), so);
                so.name = LastSegment(path);
                o = so;
            }
            else o = Placeholder(type, LastSegment(path));
            if (o != null) cache[key] = o;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(Engine.ResourcesPath, path);
            string sheet = dir + ".json";
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(sheet))
            {
                // A sliced sprite sheet: its placeholder file gives how many sprites the importer cut from it.
                int count = (int)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(sheet))["sprites"];
                for (int i = 0; i < count; i++) list.Add((T)Placeholder(typeof(T), LastSegment(path) + "_" + i));
            }
            else if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                var seen = new HashSet<string>();
                foreach (var f in files)
                {
                    var n = Path.GetFileNameWithoutExtension(f);
                    if (f.EndsWith(".meta") || !seen.Add(n)) continue;
                    if (Load(path + "/" + n, typeof(T)) is T t) list.Add(t);
                }
            }
            return list.ToArray();
        }

        static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Object) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }

        static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        internal static void ResetAll() => cache.Clear();
    }

    /// <summary>Reads a local file at once.</summary>
    public sealed class WWW : IDisposable
    {
        public byte[] bytes { get; }
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            // Read synchronously at construction, and a missing file gives empty bytes rather than
            // the error Unity's WWW reports.
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else { bytes = new byte[0]; }
        }
        public void Dispose() { }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes an empty file at Application.persistentDataPath/filename.</summary>
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(Path.Combine(Engine.PersistentDataPath, filename), new byte[0]);
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
