// Host-facing controls of the game engine stand-in (not part of the real engine library): the
// test or program that runs the game drives frames, the screen, taps and drags from here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Drives the engine stand-in: frames, time, screen, pointer gestures and recorded URLs.</summary>
    public static class EngineHost
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_WallOffset;
        static bool s_Synced;

        /// <summary>Seconds of game time per frame (Time.deltaTime). Default 1/30.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>
        /// When true each frame waits so that Time.time does not run ahead of the wall clock (counted
        /// from the first frame after Reset or after RealTime was off). Default true.
        /// </summary>
        public static bool RealTime = true;

        /// <summary>Every URL passed to Application.OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Exceptions thrown by scripts (messages, coroutines, callbacks) that the engine logged and went on from.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>What Application.platform reports (default LinuxPlayer).</summary>
        public static RuntimePlatform Platform
        {
            get { return Application.s_Platform; }
            set { Application.s_Platform = value; }
        }

        /// <summary>
        /// A fresh engine: live scripts get OnDisable (so they leave static events), then every object
        /// is dropped; no scenes registered, time and frame count 0, screen 1080x1920, platform
        /// LinuxPlayer, input cleared, Random seeded with 0, no URLs or exceptions recorded.
        /// Application.persistentDataPath stays as set.
        /// </summary>
        public static void Reset()
        {
            EngineRuntime.Reset();
            Networking.UnityWebRequest.ResetAll();
            Screen.s_Width = 1080;
            Screen.s_Height = 1920;
            Screen.s_SleepTimeout = SleepTimeout.SystemSetting;
            Input.Clear();
            Application.s_Platform = RuntimePlatform.LinuxPlayer;
            Random.InitState(0);
            OpenedUrls.Clear();
            Exceptions.Clear();
            EventSystem.current = null;
            s_Synced = false;
        }

        /// <summary>
        /// Runs one frame: time advances by FrameTime, Start for scripts not yet started, Update,
        /// due coroutines, audio sources, finished web requests, layout groups, then end-of-frame
        /// destroys and a pending scene load.
        /// </summary>
        public static void Frame()
        {
            if (RealTime)
            {
                double wall = s_Clock.Elapsed.TotalSeconds + s_WallOffset;
                if (!s_Synced)
                {
                    s_WallOffset += Time.s_Time - wall;
                    wall = Time.s_Time;
                    s_Synced = true;
                }
                double target = Time.s_Time + FrameTime;
                if (wall < target)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(target - wall));
                }
            }
            else
            {
                s_Synced = false;
            }
            EngineRuntime.RunFrame(FrameTime);
        }

        /// <summary>Runs frames until that many seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            double end = Time.s_Time + seconds - 1e-6;
            while (Time.s_Time < end) Frame();
        }

        /// <summary>Runs frames until the condition holds or the time limit (game seconds) passes; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Time.s_Time + maxSeconds;
            while (!condition())
            {
                if (Time.s_Time >= end) return false;
                Frame();
            }
            return true;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.s_Width = width;
            Screen.s_Height = height;
        }

        /// <summary>
        /// A tap on go: pointer down, pointer up and pointer click to the enabled handlers on go
        /// (for each kind, when go has none, to the nearest parent that has one). A Button on go
        /// is a click handler and raises its onClick. The mouse is held at go's position meanwhile.
        /// </summary>
        public static void Tap(GameObject go)
        {
            PointerEventData data = NewPointerData(go);
            Input.SetMouse(data.position, true);
            Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
            Input.SetMouse(data.position, false);
            Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
            data.clickCount = 1;
            Send<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d));
        }

        /// <summary>
        /// A drag on go by delta: pointer down, initialize-potential-drag, begin drag, drag (delta),
        /// end drag, pointer up; no click and no onClick. The mouse moves with the pointer.
        /// </summary>
        public static void Drag(GameObject go, Vector2 delta)
        {
            PointerEventData data = NewPointerData(go);
            Input.SetMouse(data.position, true);
            Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
            Send<IInitializePotentialDragHandler>(go, data, (h, d) => h.OnInitializePotentialDrag(d));
            data.dragging = true;
            Send<IBeginDragHandler>(go, data, (h, d) => h.OnBeginDrag(d));
            data.delta = delta;
            data.position = data.pressPosition + delta;
            Input.SetMouse(data.position, true);
            Send<IDragHandler>(go, data, (h, d) => h.OnDrag(d));
            Send<IEndDragHandler>(go, data, (h, d) => h.OnEndDrag(d));
            data.dragging = false;
            Input.SetMouse(data.position, false);
            Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        }

        static PointerEventData NewPointerData(GameObject go)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            Vector2 pos = go.transform.position;
            data.position = pos;
            data.pressPosition = pos;
            data.pointerPress = go;
            return data;
        }

        /// <summary>Sends to every enabled handler of that kind on go, or on the nearest parent that has one.</summary>
        static void Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            for (Transform t = go.transform; (object)t != null; t = t.parent)
            {
                List<T> handlers = new List<T>();
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                }
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try
                    {
                        call(h, data);
                    }
                    catch (Exception e)
                    {
                        EngineRuntime.ReportException(e);
                    }
                }
                return;
            }
        }
    }
}
