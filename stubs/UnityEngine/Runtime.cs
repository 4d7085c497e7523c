// Stand-in for the Unity engine: Time, Input, Debug, Application, Screen, Resources, TextAsset, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Fixed game time: 30 frames per second, advanced by Engine.RunFrame.
    public static class Time
    {
        public static float deltaTime => 1f / 30f;
        public static float time => (float)Engine.Now;
    }

    public enum KeyCode
    {
        None = 0,
        PageUp = 280,
        PageDown = 281,
    }

    public struct Touch
    {
        Vector2 m_Position;

        public Vector2 position { get => m_Position; set => m_Position = value; }
    }

    // State set by the host through Engine.SetMousePosition/SetMouseButton/SetScroll/SetKey. No touches.
    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static Vector2 s_Scroll;
        internal static readonly bool[] s_Held = new bool[3];
        internal static readonly bool[] s_Down = new bool[3];
        internal static readonly bool[] s_Up = new bool[3];
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_Scroll;
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];

        internal static void EndFrame()
        {
            Array.Clear(s_Down);
            Array.Clear(s_Up);
            s_Scroll = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(s_Held);
            s_Keys.Clear();
            s_MousePosition = Vector3.zero;
        }
    }

    // Writes to Console.Out; exceptions are also kept in Engine.LoggedExceptions.
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);

        public static void LogException(Exception exception)
        {
            Engine.LoggedExceptions.Add(exception);
            Console.Out.WriteLine(exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
    }

    // dataPath and persistentDataPath are both the running program's folder.
    public static class Application
    {
        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        public static string persistentDataPath => dataPath;
        /// <summary>
        /// Always false here, whereas Unity reports true when the player runs on a mobile device.
        /// </summary>
        public static bool isMobilePlatform => false;
        /// <summary>
        /// Plain storage: Time.deltaTime stays 1/30 whatever value this holds, whereas in Unity
        /// setting it changes the frame rate the player aims for.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
    }

    // A fixed 1280 x 720 screen.
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    // <dataPath>/Resources/<path> + .xml or .txt gives a TextAsset, + .png a Texture2D; otherwise null.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (s_Loaded.TryGetValue(path, out Object cached) && cached != null)
            {
                return cached;
            }
            string file = Path.Combine(Application.dataPath, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            Object loaded = null;
            if (File.Exists(file + ".xml"))
            {
                loaded = new TextAsset(File.ReadAllText(file + ".xml"));
            }
            else if (File.Exists(file + ".txt"))
            {
                loaded = new TextAsset(File.ReadAllText(file + ".txt"));
            }
            else if (File.Exists(file + ".png"))
            {
                loaded = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
            }
            if (loaded != null)
            {
                loaded.m_Name = Path.GetFileName(path);
                s_Loaded[path] = loaded;
            }
            return loaded;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;
    }

    public struct LayerMask
    {
        // Unity's built-in layers only.
        public static int NameToLayer(string layerName) => Array.IndexOf(s_Layers, layerName);

        static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
    }
}
