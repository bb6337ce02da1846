// Stand-in for the Unity engine (UnityEngine): application, logging, settings and keyboard input
// as the TCM game uses them. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error = 0, Log = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised on the main thread (messages logged on other threads are delivered by the frame loop).</summary>
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void ClearHandlers() => logMessageReceived = null;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>$TCM_DATA_PATH, else /game/code/uptest/main_Data.</summary>
        public static string dataPath
        {
            get { var p = Environment.GetEnvironmentVariable("TCM_DATA_PATH"); return string.IsNullOrEmpty(p) ? "/game/code/uptest/main_Data" : p; }
        }

        /// <summary>Ends the frame loop after the current callback; then OnApplicationQuit and OnDisable run.</summary>
        public static void Quit() => EngineLoop.RequestQuit();
    }

    public static class Debug
    {
        public static void Log(object message) => EngineLoop.Log(message, LogType.Log);
        public static void LogError(object message) => EngineLoop.Log(message, LogType.Error);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27,
        A = 97, B = 98, Q = 113, S = 115, T = 116, U = 117, Y = 121,
        Keypad1 = 257, Keypad2 = 258, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Home = 278, PageUp = 280, PageDown = 281,
    }

    /// <summary>Keys come from a queue: Simulate* (tests) or the terminal reader (EngineLoop.StartTerminalInput).
    /// Each key event takes effect in one Update frame; a key's events never share a frame.</summary>
    public static class Input
    {
        const int TerminalHoldFrames = 6;
        static readonly object gate = new object();
        static readonly List<(int frame, int key, bool down)> pending = new List<(int, int, bool)>();
        static readonly Dictionary<int, long> keyFreeFrame = new Dictionary<int, long>();
        static readonly HashSet<int> downNow = new HashSet<int>(), upNow = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key) => downNow.Contains((int)key);
        public static bool GetKeyUp(KeyCode key) => upNow.Contains((int)key);
        /// <summary>Single characters ("l") name the key with that lower-case character code.</summary>
        public static bool GetKeyDown(string name) => name != null && name.Length == 1 && downNow.Contains(char.ToLowerInvariant(name[0]));

        /// <summary>Test API: the key goes down in the next free frame.</summary>
        public static void SimulateKeyDown(KeyCode key) => Queue((int)key, true, false);
        /// <summary>Test API: the key goes up in the next free frame (after any queued down).</summary>
        public static void SimulateKeyUp(KeyCode key) => Queue((int)key, false, false);
        /// <summary>A typed key: down in the next free frame, up 6 frames later (terminals have no key-up).</summary>
        public static void SimulateKeyPress(KeyCode key) => Queue((int)key, true, true);

        internal static void Queue(int key, bool down, bool press)
        {
            lock (gate)
            {
                long first = EngineLoop.FrameCount + 1;
                if (keyFreeFrame.TryGetValue(key, out var free) && free > first) first = free;
                pending.Add(((int)first, key, down));
                if (press) pending.Add(((int)first + TerminalHoldFrames, key, false));
                keyFreeFrame[key] = first + (press ? TerminalHoldFrames + 1 : 1);
            }
        }

        internal static bool HasPending { get { lock (gate) return pending.Count > 0; } }

        internal static void BeginFrame(long frame)
        {
            downNow.Clear(); upNow.Clear();
            lock (gate)
            {
                for (int i = 0; i < pending.Count; i++)
                {
                    var e = pending[i];
                    if (e.frame > frame) continue;
                    (e.down ? downNow : upNow).Add(e.key);
                    pending.RemoveAt(i--);
                }
            }
        }

        internal static void Clear()
        {
            lock (gate) { pending.Clear(); keyFreeFrame.Clear(); }
            downNow.Clear(); upNow.Clear();
        }
    }
}
