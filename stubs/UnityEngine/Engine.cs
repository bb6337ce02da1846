// Stand-in for the Unity engine: the frame loop that runs MonoBehaviours like Unity does (Awake/OnEnable
// on creation, Start before the first update, FixedUpdate 50/s, Update 30/s, coroutines, OnGUI,
// OnApplicationQuit/OnDisable on quit), the console output and the terminal key reader. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine.Video;

namespace UnityEngine
{
    /// <summary>Host and test API of the stand-in engine.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Update runs at a fixed 30 per second here, on both the virtual and the real clock,
        /// whereas Unity calls Update once per rendered frame at whatever rate frames arrive; the
        /// 0.02 s FixedUpdate step matches Unity's default.
        /// </summary>
        public const double FixedStep = 0.02, FrameStep = 1.0 / 30;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<VideoPlayer> videos = new List<VideoPlayer>();
        static readonly List<AudioSource> oneShots = new List<AudioSource>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<(string text, string trace, LogType type)> logQueue = new ConcurrentQueue<(string, string, LogType)>();
        static readonly object outputLock = new object();
        static readonly StringBuilder capture = new StringBuilder();
        const int CaptureLimit = 2_000_000;
        static int mainThread = Thread.CurrentThread.ManagedThreadId;
        static bool deliveringLogs, quitRequested, hasQuit;
        static volatile bool inputEnded;
        static long fixedCount, frameCount;

        /// <summary>Engine time in seconds (virtual under Step, real time under Run).</summary>
        public static double Clock { get; private set; }
        /// <summary>Number of Update frames run so far.</summary>
        public static long FrameCount => frameCount;
        /// <summary>True once Application.Quit() has ended the loop (OnApplicationQuit/OnDisable done).</summary>
        public static bool HasQuit => hasQuit;

        /// <summary>Where the console lines go (Console.Out by default; TextWriter.Null to silence).</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Everything printed since the last ClearCaptured() (only the last ~2 MB are kept).</summary>
        public static string Captured { get { lock (outputLock) return capture.ToString(); } }
        public static void ClearCaptured() { lock (outputLock) capture.Clear(); }

        // ------------------------------------------------------------------ running

        /// <summary>Real-time loop: FixedUpdate 50/s, Update 30/s on a monotonic clock, until Application.Quit()
        /// or the end of terminal input; then OnApplicationQuit and OnDisable.</summary>
        public static void Run()
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            var sw = Stopwatch.StartNew();
            double offset = Clock;
            while (!quitRequested)
            {
                double target = offset + sw.Elapsed.TotalSeconds;
                // Unity's default cap on one frame's delta time (Maximum Allowed Timestep) is
                // about a third of a second, not the 0.25 s used here.
                if (target - Clock > 0.25) { offset -= target - Clock - 0.25; target = Clock + 0.25; }   // late: drop time, as Unity does
                AdvanceTo(target);
                if (quitRequested) break;
                double wait = Math.Min((fixedCount + 1) * FixedStep, (frameCount + 1) * FrameStep) - (offset + sw.Elapsed.TotalSeconds);
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            QuitNow();
            TerminalInput.Restore();
        }

        /// <summary>Deterministic stepping on the virtual clock: runs every FixedUpdate (each 0.02 s) and Update
        /// (each 1/30 s) due in the next `seconds`, in time order (FixedUpdate first when both are due).</summary>
        public static void Step(double seconds)
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            AdvanceTo(Clock + seconds);
        }

        static void AdvanceTo(double target)
        {
            while (!quitRequested)
            {
                double tf = (fixedCount + 1) * FixedStep, tu = (frameCount + 1) * FrameStep;
                if (Math.Min(tf, tu) > target + 1e-9) break;
                if (tf <= tu + 1e-9) { Clock = tf; fixedCount++; FixedPass(); }
                else { Clock = tu; frameCount++; UpdatePass(); }
            }
            if (quitRequested) QuitNow();
            else if (target > Clock) Clock = target;
        }

        static void FixedPass()
        {
            DeliverLogs();
            TickMedia();
            RunStarts();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledSent && !quitRequested) Send(mb, "FixedUpdate");
        }

        static void UpdatePass()
        {
            if (inputEnded && !Input.HasPending) Application.Quit();   // the last keys had their frames
            Input.BeginFrame(frameCount);
            DeliverLogs();
            TickMedia();
            RunStarts();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledSent && !quitRequested) Send(mb, "Update");
            // No LateUpdate message is ever sent in this stub, unlike Unity, which calls
            // LateUpdate on every enabled behaviour after Update and the coroutines of each frame.
            RunCoroutines();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledSent && !quitRequested) Send(mb, "OnGUI");
            DeliverLogs();
            objects.RemoveAll(o => o.destroyed || o.isAsset);
            behaviours.RemoveAll(b => b.destroyed || b.go.isAsset);
        }

        static void RunStarts()
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.enabledSent && !quitRequested) { mb.started = true; Send(mb, "Start"); }
        }

        static void TickMedia()
        {
            videos.RemoveAll(v => v.destroyed);
            foreach (var v in videos.ToArray()) if (!v.destroyed && !v.go.isAsset) v.Tick();
            foreach (var a in oneShots.ToArray()) if (a.destroyed || !a.isPlaying) { oneShots.Remove(a); Destroy(a.go); }
        }

        internal static void DestroyWhenSilent(AudioSource source) => oneShots.Add(source);

        internal static void RequestQuit() => quitRequested = true;

        static void QuitNow()
        {
            if (hasQuit) return;
            hasQuit = true;
            foreach (var mb in behaviours.ToArray()) if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnApplicationQuit");
            foreach (var go in objects.ToArray()) if (go.tr.parentTr == null) Destroy(go);
            DeliverLogs();
        }

        /// <summary>Destroys every object and clears prefabs, coroutines, input, logs, capture, clock and the quit flag.</summary>
        public static void Reset()
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            foreach (var go in objects.ToArray()) if (!go.destroyed && go.tr.parentTr == null) Destroy(go);
            objects.Clear(); behaviours.Clear(); videos.Clear(); oneShots.Clear(); coroutines.Clear();
            Camera.all.Clear();
            Resources.Clear();
            Input.Clear();
            while (logQueue.TryDequeue(out _)) { }
            Application.ClearHandlers();
            quitRequested = hasQuit = false;
            inputEnded = false;
            Clock = 0; fixedCount = frameCount = 0;
            ClearCaptured();
        }

        // ------------------------------------------------------------------ messages

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMessage(Type type, string name)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue((type, name), out var mi)) return mi;
                for (var t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return messageCache[(type, name)] = mi;
            }
        }

        static void Send(MonoBehaviour mb, string message)
        {
            var mi = FindMessage(mb.GetType(), message);
            if (mi == null || mb.destroyed) return;
            // The return value is discarded, so a Start (or other message) declared to return
            // IEnumerator is not run as a coroutine here, unlike Unity, which starts such a Start
            // as a coroutine.
            try { mi.Invoke(mb, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        }

        /// <summary>Runs a callback; an exception is logged as an error and swallowed, like Unity.</summary>
        internal static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { LogException(e); }
        }

        static void LogException(Exception e)
        {
            // the engine's reflection frames say nothing to a reader
            var lines = e.ToString().Split('\n').Where(l => !l.Contains("InvokeStub_") && !l.Contains(" System.Reflection."));
            Print("ERROR " + string.Join("\n", lines));
            Deliver($"{e.GetType().Name}: {e.Message}", e.StackTrace ?? "", LogType.Error);
        }

        // ------------------------------------------------------------------ objects

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) { if (!c.go.isAsset) behaviours.Add(mb); Refresh(mb); }
            else if (c is VideoPlayer vp) videos.Add(vp);
        }

        /// <summary>Sends Awake/OnEnable/OnDisable as the behaviour's state requires.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            var go = mb.go;
            bool live = !mb.destroyed && !go.destroyed && !go.isAsset && !mb.dying && !go.dying && go.activeInHierarchy;
            if (live && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); if (mb.destroyed || go.destroyed) return; }
            bool want = live && mb.enabled;
            if (want && !mb.enabledSent) { mb.enabledSent = true; Send(mb, "OnEnable"); }
            else if (!want && mb.enabledSent) { mb.enabledSent = false; Send(mb, "OnDisable"); }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var child in go.tr.children.ToArray()) RefreshTree(child.go);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            go.tr.parentTr?.children.Remove(go.tr);
            go.tr.parentTr = null;
            SetAsset(go);
        }

        static void SetAsset(GameObject go)
        {
            go.isAsset = true;
            RefreshTree(go);
            foreach (var child in go.tr.children) SetAsset(child.go);
        }

        internal static GameObject Find(string name)
        {
            // Only the exact name is compared. Unity's GameObject.Find also accepts a path such as
            // "Parent/Child" and walks the hierarchy, which this stub does not.
            foreach (var go in objects)
                if (!go.destroyed && !go.isAsset && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal static T[] FindObjectsOfType<T>() where T : Object
        {
            var live = objects.Where(go => !go.destroyed && !go.isAsset && go.activeInHierarchy);
            if (typeof(T) == typeof(GameObject)) return live.Cast<T>().ToArray();
            return live.SelectMany(go => go.components).OfType<T>().Where(c => !c.destroyed).ToArray();
        }

        /// <summary>
        /// Destruction takes effect at once here: the object is marked destroyed and removed from
        /// its owner before this call returns. Unity delays the actual destruction of an object
        /// passed to Destroy until after the current Update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || obj.dying) return;
            if (obj is GameObject go) DestroyTree(go, true);
            else if (obj is Transform) Log("Destroying the Transform component is not permitted.", LogType.Error);
            else if (obj is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb) Refresh(mb);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>
        /// Children are torn down depth first, and a behaviour only receives OnDisable through
        /// Refresh. Unlike Unity, no OnDestroy message is sent, whether on Destroy or on quit.
        /// </summary>
        static void DestroyTree(GameObject go, bool detach)
        {
            go.dying = true;
            foreach (var c in go.components.ToArray()) { c.dying = true; if (c is MonoBehaviour mb) Refresh(mb); }
            foreach (var child in go.tr.children.ToArray()) DestroyTree(child.go, false);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            if (detach) go.tr.parentTr?.children.Remove(go.tr);
        }

        // ------------------------------------------------------------------ instantiate

        internal static Object Instantiate(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var clone = (GameObject)Instantiate(comp.go);
                return clone.components[comp.go.components.IndexOf(comp)];
            }
            if (!(original is GameObject src))
            {
                // MemberwiseClone copies fields one level deep, so lists, arrays and other
                // referenced objects are shared between the original and the copy. Unity's
                // Instantiate of a non-GameObject asset copies its serialised data, which gives
                // the copy its own lists and nested serialisable objects.
                var copy = (Object)CloneShallow(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            var root = CloneObject(src, null, map, created);
            root.tr.CopyLocal(src.tr);
            root.tr.localPosition = src.tr.position;
            root.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            foreach (var go in created) objects.Add(go);
            foreach (var go in created)
                foreach (var c in go.components.ToArray()) { c.OnCloned(); ComponentAdded(c); }
            return root;
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var go = new GameObject(src.name, false) { activeSelf = src.activeSelf };
            map[src] = go;
            created.Add(go);
            go.components.Clear();
            foreach (var c in src.components)
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = go;
                go.components.Add(n);
                map[c] = n;
                if (c == src.tr)
                {
                    go.tr = (Transform)n;
                    go.tr.CopyLocal(src.tr);
                    if (c is RectTransform rt) ((RectTransform)n).pivot = rt.pivot;
                }
            }
            if (parent != null) { go.tr.parentTr = parent; parent.children.Add(go.tr); }
            foreach (var child in src.tr.children) CloneObject(child.go, go.tr, map, created);
            return go;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        // Copies what Unity would serialise: plain values, strings and object references (remapped into the
        // clone) held in public fields of game scripts (all fields of the engine's own components); other
        // references keep the clone's own initial values. Delegates are not copied.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            for (var t = from.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity also serialises private fields marked [SerializeField], skips public
                    // fields marked [NonSerialized], and copies arrays and lists. In this stub a
                    // private field of a game script is never copied, a [NonSerialized] public
                    // field is copied, and an array or list field keeps the clone's initial value.
                    if ((f.IsInitOnly && f.FieldType.IsClass) || !(engineType || f.IsPublic)) continue;
                    var v = f.GetValue(from);
                    if (v is Object o) f.SetValue(to, map.TryGetValue(o, out var m) ? m : o);
                    else if (v == null || f.FieldType.IsValueType || v is string) f.SetValue(to, v);
                }
            }
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CloneShallow(object o) => memberwiseClone.Invoke(o, null);

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            co.lastFrame = frameCount;
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in coroutines) if (ReferenceEquals(co.routine, routine)) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || quitRequested) continue;
                if (co.owner == null || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.lastFrame == frameCount) continue;
                if (co.waitOp != null && !co.waitOp.isDone) continue;
                if (Clock + 1e-9 < co.resumeAt) continue;
                co.lastFrame = frameCount;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            co.waitOp = null;
            co.resumeAt = double.NegativeInfinity;
            try
            {
                while (!co.done)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        if (co.stack.Count == 0) co.done = true;
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator nested: co.stack.Push(nested); continue;
                        case WaitForSeconds w: co.resumeAt = Clock + w.seconds; break;
                        case AsyncOperation op: co.waitOp = op; break;
                    }
                    return;
                }
            }
            catch (Exception e) { co.done = true; LogException(e); }
        }

        // ------------------------------------------------------------------ output and logs

        /// <summary>Writes one line to Output and the capture (thread-safe).</summary>
        internal static void Print(string line)
        {
            lock (outputLock)
            {
                try { Output?.WriteLine(line); Output?.Flush(); } catch (Exception) { }
                capture.Append(line).Append('\n');
                if (capture.Length > CaptureLimit) capture.Remove(0, capture.Length - CaptureLimit / 2);
            }
        }

        internal static void Log(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Print((type == LogType.Log ? "LOG   " : "ERROR ") + text);
            Deliver(text, type == LogType.Log ? "" : new StackTrace(2, false).ToString(), type);
        }

        // logMessageReceived runs on the main thread; messages from other threads (or logged inside a
        // handler) wait in a queue for the frame loop.
        static void Deliver(string text, string trace, LogType type)
        {
            logQueue.Enqueue((text, trace, type));
            if (Thread.CurrentThread.ManagedThreadId == mainThread && !deliveringLogs) DeliverLogs();
        }

        static void DeliverLogs()
        {
            if (deliveringLogs) return;
            deliveringLogs = true;
            try
            {
                while (logQueue.TryDequeue(out var m))
                    try { Application.RaiseLog(m.text, m.trace, m.type); }
                    catch (Exception e) { Print("ERROR " + e); }
            }
            finally { deliveringLogs = false; }
        }

        // ------------------------------------------------------------------ terminal

        /// <summary>Reads keys from standard input (raw mode on a terminal): arrows, Enter, Esc, Home, PageUp,
        /// PageDown and letters, each as a key press (down, then up 6 frames later). End of piped input quits.</summary>
        public static void StartTerminalInput() => TerminalInput.Start(() => inputEnded = true);
    }

    static class TerminalInput
    {
        static string savedStty;
        static Thread reader;
        static PosixSignalRegistration sigint;

        internal static void Start(Action onEnd)
        {
            if (reader != null) return;
            if (!Console.IsInputRedirected)
            {
                savedStty = Stty("-g");
                if (savedStty != null) Stty("-icanon -echo min 1 time 0");
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Restore();
                // Ctrl-C quits through the loop (Console.CancelKeyPress would make .NET manage the terminal itself).
                sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; Application.Quit(); });
            }
            reader = new Thread(() => ReadLoop(onEnd)) { IsBackground = true, Name = "terminal input" };
            reader.Start();
        }

        internal static void Restore()
        {
            var s = savedStty;
            savedStty = null;
            if (s != null) Stty(s);
        }

        static string Stty(string args)
        {
            try
            {
                var psi = new ProcessStartInfo("sh") { RedirectStandardOutput = true, UseShellExecute = false };
                psi.ArgumentList.Add("-c");
                psi.ArgumentList.Add("stty " + args + " < /dev/tty");
                using var p = Process.Start(psi);
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return p.ExitCode == 0 ? output : null;
            }
            catch (Exception) { return null; }
        }

        static void ReadLoop(Action onEnd)
        {
            // fd 0 itself: Console.OpenStandardInput() on a terminal would edit and echo lines.
            var stdin = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle((IntPtr)0, false), FileAccess.Read, 1);
            var buf = new byte[256];
            int n;
            try
            {
                while ((n = stdin.Read(buf, 0, buf.Length)) > 0)
                    for (int i = 0; i < n; i++) i = Decode(buf, i, n);
            }
            catch (Exception) { }
            onEnd();
        }

        static void Press(KeyCode k) => Input.Queue((int)k, true, true);

        // Decodes the key starting at buf[i]; returns the index of its last byte.
        static int Decode(byte[] b, int i, int n)
        {
            byte c = b[i];
            if (c == '\r' || c == '\n') { Press(KeyCode.Return); return i; }
            if (char.IsAsciiLetter((char)c)) { Input.Queue(char.ToLowerInvariant((char)c), true, true); return i; }
            if (c != 27) return i;
            if (i + 2 >= n || (b[i + 1] != '[' && b[i + 1] != 'O')) { Press(KeyCode.Escape); return i; }
            int j = i + 2;
            string num = "";
            while (j < n && b[j] >= '0' && b[j] <= '9') num += (char)b[j++];
            while (j < n && b[j] == ';') { j++; while (j < n && b[j] >= '0' && b[j] <= '9') j++; }
            if (j >= n) return n - 1;
            switch ((char)b[j])
            {
                case 'A': Press(KeyCode.UpArrow); break;
                case 'B': Press(KeyCode.DownArrow); break;
                case 'C': Press(KeyCode.RightArrow); break;
                case 'D': Press(KeyCode.LeftArrow); break;
                case 'H': Press(KeyCode.Home); break;
                case '~':
                    if (num == "1" || num == "7") Press(KeyCode.Home);
                    else if (num == "5") Press(KeyCode.PageUp);
                    else if (num == "6") Press(KeyCode.PageDown);
                    break;
            }
            return j;
        }
    }
}
