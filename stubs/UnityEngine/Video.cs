// Stand-in for the Unity engine (UnityEngine.Video): a video player that "plays" on the engine clock,
// with the length read from WebM/Matroska files. Nothing is shown. Not Unity's code.
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    /// <summary>Setting url starts loading and playback (frame -1 until the next tick, then 0 and counting at 30 fps).
    /// At the end of content loopPointReached is raised (each time, also when looping); looping restarts, otherwise it stops.
    /// Prints "VIDEO &lt;object&gt;: &lt;file&gt;[ (loop)]" when playback of a url starts.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        /// <summary>
        /// Unity takes the frame rate from the clip; here every video counts frames at 30 fps.
        /// </summary>
        internal const double FrameRate = 30;
        internal enum State { Stopped, Loading, Playing, Paused, Ended }
        internal State state;
        string currentUrl = "";
        double len, playStart, pausedPos, loadClock;
        bool pauseWhenLoaded, announced;

        public bool isLooping { get; set; }
        /// <summary>
        /// This flag is never read in this stub, where playback starts whenever url is set; in
        /// Unity it decides whether playback begins when the component awakes.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public VideoRenderMode renderMode { get; set; }
        public double length => len;
        public bool isPlaying => state == State.Playing;

        public string url
        {
            get => currentUrl;
            set
            {
                currentUrl = value ?? "";
                // Length is read only by the WebM/Matroska parser, whereas Unity takes it from any
                // format it can play.
                len = MediaInfo.WebmLength(MediaInfo.PathFromUri(currentUrl));
                announced = false;
                state = State.Stopped;
                if (currentUrl != "") Load();
            }
        }

        public long frame
        {
            get
            {
                switch (state)
                {
                    case State.Playing: return ToFrame(EngineLoop.Clock - playStart);
                    case State.Paused: return ToFrame(pausedPos);
                    case State.Ended: return LastFrame;
                    default: return -1;
                }
            }
            set
            {
                double pos = System.Math.Max(0, value) / FrameRate;
                if (state == State.Playing) playStart = EngineLoop.Clock - pos;
                else if (state == State.Paused || state == State.Ended) { pausedPos = pos; if (state == State.Ended) state = State.Paused; }
            }
        }

        long LastFrame => System.Math.Max(0, (long)System.Math.Ceiling(len * FrameRate) - 1);
        long ToFrame(double pos) { long f = (long)(pos * FrameRate); return len > 0 ? System.Math.Min(f, LastFrame) : f; }

        void Load() { state = State.Loading; loadClock = EngineLoop.Clock; pauseWhenLoaded = false; }

        public void Play()
        {
            if (state == State.Paused) { playStart = EngineLoop.Clock - pausedPos; state = State.Playing; }
            else if (state == State.Loading) pauseWhenLoaded = false;
            else if ((state == State.Stopped || state == State.Ended) && currentUrl != "") { announced = false; Load(); }
        }

        public void Pause()
        {
            if (state == State.Playing) { pausedPos = EngineLoop.Clock - playStart; state = State.Paused; }
            else if (state == State.Loading) pauseWhenLoaded = true;
        }

        public void Stop() => state = State.Stopped;

        /// <summary>
        /// This does nothing here; Unity turns the given audio track on or off.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }

        internal override void OnCloned() { prepareCompleted = null; loopPointReached = null; if (state != State.Stopped) Load(); }

        /// <summary>Called by the frame loop on the main thread.</summary>
        internal void Tick()
        {
            double now = EngineLoop.Clock;
            if (state == State.Loading && now > loadClock)
            {
                state = pauseWhenLoaded ? State.Paused : State.Playing;
                playStart = now; pausedPos = 0;
                if (!announced)
                {
                    announced = true;
                    EngineLoop.Print($"VIDEO {name}: {Path.GetFileName(MediaInfo.PathFromUri(currentUrl))}{(isLooping ? " (loop)" : "")}");
                }
                Raise(prepareCompleted);
                return;
            }
            if (state != State.Playing || now <= playStart || now - playStart < len) return;
            if (isLooping) playStart = len > 0 ? playStart + len * System.Math.Floor((now - playStart) / len) : now;
            else state = State.Ended;
            Raise(loopPointReached);
        }

        void Raise(EventHandler handler)
        {
            if (handler != null) EngineLoop.Guard(() => handler(this));
        }
    }
}
