// Stand-in for the Unity engine (UnityEngine audio, UnityEngine.Networking): clips whose length is read
// from the file, sources that "play" on the engine clock, and file requests. No sound is made. Not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { OGGVORBIS = 14, WAV = 20 }

    public class AudioClip : Object
    {
        /// <summary>Seconds, read from the WAV or Ogg Vorbis headers (0 if unreadable).</summary>
        public float length { get; internal set; }
        public bool LoadAudioData() => true;
    }

    /// <summary>Prints "AUDIO &lt;object&gt;: &lt;clip&gt;" on Play. A non-looping clip stops by itself once its length has passed.</summary>
    public class AudioSource : Behaviour
    {
        AudioClip current;
        float vol = 1f, pan;
        bool playing, paused;
        double startClock, pausedAt;

        public AudioClip clip { get => current; set { if (!ReferenceEquals(current, value)) { playing = paused = false; pausedAt = 0; } current = value; } }
        public float volume { get => vol; set => vol = Mathf.Clamp(value, 0f, 1f); }
        public float panStereo { get => pan; set => pan = Mathf.Clamp(value, -1f, 1f); }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && current != null && EngineLoop.Clock > startClock && EngineLoop.Clock - startClock >= current.length)
                    playing = false;
                return playing;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying) return (float)pausedAt;
                double t = EngineLoop.Clock - startClock, len = current?.length ?? 0;
                return (float)(loop && len > 0 ? t % len : t);
            }
            set { if (playing) startClock = EngineLoop.Clock - value; else pausedAt = value; }
        }

        /// <summary>Plays the clip from `time` (a paused source resumes where it was).</summary>
        public void Play()
        {
            if (current == null) return;
            startClock = EngineLoop.Clock - pausedAt;
            if (!paused) EngineLoop.Print($"AUDIO {name}: {current.name}{(loop ? " (loop)" : "")}");
            playing = true; paused = false; pausedAt = 0;
        }

        public void Stop() { playing = paused = false; pausedAt = 0; }

        public void Pause()
        {
            if (!isPlaying) return;
            pausedAt = time; playing = false; paused = true;
        }

        /// <summary>Plays on a temporary "One shot audio" object that is destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var src = go.AddComponent<AudioSource>();
            src.clip = clip;
            src.Play();
            EngineLoop.DestroyWhenSilent(src);
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>A request for a local file ("file:////game/x.wav", "file:///C:/x.wav" or a bare path).</summary>
    public class UnityWebRequest : IDisposable
    {
        internal string path;
        internal AudioClip clip;

        /// <summary>Reads the file at once; the returned operation is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            clip = path != null && File.Exists(path) ? MediaInfo.LoadClip(path) : null;
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest { path = MediaInfo.PathFromUri(uri) };
    }

    public static class DownloadHandlerAudioClip
    {
        /// <summary>The clip, or null (never an exception) if the file was missing or not WAV/Ogg.</summary>
        public static AudioClip GetContent(UnityWebRequest www) => www?.clip;
    }
}
