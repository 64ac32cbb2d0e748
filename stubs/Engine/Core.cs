// Stand-in for the game engine's static services (not the real engine library): time, screen,
// input, random numbers, logging, application, and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Frame time, advanced by EngineHost.Frame.</summary>
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;

        /// <summary>Seconds since the engine started, at the start of this frame.</summary>
        public static float time { get { return (float)s_Time; } }

        /// <summary>Seconds the last frame took (EngineHost.FrameTime).</summary>
        public static float deltaTime { get { return s_DeltaTime; } }
    }

    /// <summary>Screen size in pixels (set by EngineHost.SetScreen).</summary>
    public static class Screen
    {
        internal static int s_Width = 1080;
        internal static int s_Height = 1920;
        internal static int s_SleepTimeout = SleepTimeout.SystemSetting;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }

        public static int sleepTimeout
        {
            set { s_SleepTimeout = value; }
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum KeyCode
    {
        X = 120, Z = 122
    }

    /// <summary>
    /// Touches, mouse and keys. The engine reads only what the host set through the Set… calls.
    /// </summary>
    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_MousePosition;
        static readonly bool[] s_MouseButtons = new bool[3];
        static Vector2 s_ScrollDelta;
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static Vector2 mouseScrollDelta { get { return s_ScrollDelta; } }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < s_MouseButtons.Length && s_MouseButtons[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Keys.Contains(key);
        }

        /// <summary>Host: the mouse position and whether the left button is held.</summary>
        public static void SetMouse(Vector3 position, bool button0Down)
        {
            s_MousePosition = position;
            s_MouseButtons[0] = button0Down;
        }

        /// <summary>Host: the touches now on the screen (none clears them).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        /// <summary>Host: whether a key is held.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Keys.Add(key);
            else s_Keys.Remove(key);
        }

        /// <summary>Host: the mouse wheel movement this frame.</summary>
        public static void SetScrollDelta(Vector2 delta)
        {
            s_ScrollDelta = delta;
        }

        internal static void Clear()
        {
            s_Touches = new Touch[0];
            s_MousePosition = Vector3.zero;
            for (int i = 0; i < s_MouseButtons.Length; i++) s_MouseButtons[i] = false;
            s_ScrollDelta = Vector2.zero;
            s_Keys.Clear();
        }
    }

    /// <summary>Seedable random numbers (System.Random inside).</summary>
    public static class Random
    {
        static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        /// <summary>A whole number from min up to but not including max (min when max is not above it).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return s_Random.Next(minInclusive, maxExclusive);
        }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value
        {
            get { return s_Random.Next(0, 16777217) / 16777216f; }
        }

        /// <summary>A random point inside a circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Random.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(s_Random.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }

    /// <summary>Logging; everything goes to stderr so stdout stays for the host.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    /// <summary>The running application.</summary>
    public static class Application
    {
        internal static string s_PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-standin", "persistent");
        internal static RuntimePlatform s_Platform = RuntimePlatform.LinuxPlayer;
        internal static string s_Identifier = "com.standin.game";

        /// <summary>
        /// Folder for saved data, created when read. Host: settable (default a folder under the
        /// system temp folder); EngineHost.Reset leaves it as set.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static RuntimePlatform platform { get { return s_Platform; } }

        public static string identifier { get { return s_Identifier; } }

        /// <summary>Prints "OpenURL: url" to stdout and records it in EngineHost.OpenedUrls.</summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }
    }

    // ---- Script attributes ----

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines;
        public readonly int maxLines;

        public TextAreaAttribute(int minLines, int maxLines)
        {
            this.minLines = minLines;
            this.maxLines = maxLines;
        }
    }
}
