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
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool mouseDown, mousePrev;
        static Dictionary<string, bool> buttons = new Dictionary<string, bool>(), buttonsPrev = new Dictionary<string, bool>();

        /// <summary>Host: the pointer position (screen pixels) and whether the left button (or a touch) is down.</summary>
        public static void SetMouse(Vector3 position, bool down) { mouse = position; mouseDown = down; }
        /// <summary>Host: the state of a named virtual button (e.g. "Fire1").</summary>
        public static void SetButton(string name, bool down) { buttons[name] = down; }

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown && !mousePrev;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseDown && mousePrev;
        static bool State(Dictionary<string, bool> d, string name) => d.TryGetValue(name, out var v) && v;
        public static bool GetButton(string name) => State(buttons, name);
        public static bool GetButtonDown(string name) => State(buttons, name) && !State(buttonsPrev, name);
        public static bool GetButtonUp(string name) => !State(buttons, name) && State(buttonsPrev, name);

        internal static void EndFrame()
        {
            mousePrev = mouseDown;
            buttonsPrev = new Dictionary<string, bool>(buttons);
        }
        internal static void ResetAll()
        {
            mouse = Vector3.zero; mouseDown = mousePrev = false;
            buttons.Clear(); buttonsPrev.Clear();
        }
    }
}

namespace UnityEngine
{
    /// <summary>A phone held upright: 640 x 1136 pixels.</summary>
    public static class Screen
    {
        public static int width = 640;
        public static int height = 1136;
    }

    /// <summary>An orthographic camera looking down -z; main is the active camera tagged MainCamera.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor = Color.black;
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
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
        }
    }
}
