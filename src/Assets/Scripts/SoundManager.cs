/*
 * Drives all game audio as one persistent object: Start builds two voice sources, ten sound-effect
 * sources, two music sources and one ambience source. Fades and pans are stepped once per
 * FixedUpdate from shared step, target and direction arrays, where index 0 and 1 are the music
 * sources and index 2 is ambience. Music alternates between its two sources so a new track or a
 * loop restart can crossfade against the old one. Each level is the caller's unscaled value times
 * masterVolume and a per-kind master, and the unscaled values are kept for rescaling. PlayVoice
 * lines queue on the first voice source and duck the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public List<AudioSource> music_channel = new List<AudioSource>();
    public List<AudioSource> sfx_channel = new List<AudioSource>();
    /// <summary>
    /// Unscaled volume last passed to PlaySFX for each of the ten sound-effect channels, kept so
    /// updateMusicVolume can reapply it after masterVolume changes.
    /// </summary>
    public float[] sfx_channel_input_volume = new float[]{1f,1f,1f,1f,1f,1f,1f,1f,1f,1f};
    /// <summary>
    /// Pending sound-effect fades; FixedUpdate services them and removes one that reports done, and
    /// updateMusicVolume jumps all of them to their targets and drops them.
    /// </summary>
    public List<fadeObject> fadeObjects = new List<fadeObject>();

    /// <summary>
    /// Set by Awake to the first SoundManager that wakes; any later one destroys its own
    /// GameObject.
    /// </summary>
    public static SoundManager Instance = null;

    /// <summary>
    /// True from PlaySFX until the channel is cleaned; clean_sfx_7_9 reads it to free finished
    /// channels 7 to 9.
    /// </summary>
    bool[] sfx_channel_active = new bool[10];
    /// <summary>
    /// Static, so the level and its maximum are shared by every instance; setVolume derives
    /// masterVolume as volume / maxVolume, e.g. 5 / 20 = 0.25.
    /// </summary>
    public static byte volume = 5;
    public static byte maxVolume = 20;
    public static int max_sfx_channels = 10;
    public float previous_music_volume = 1.0f;

    /// <summary>
    /// Unscaled volumes as callers requested them: index 0 and 1 for the music sources, index 2 for
    /// ambience. Both the rescale in updateMusicVolume and the voice duck multiply these by the
    /// current masters.
    /// </summary>
    private float[] lastMusicVolumePrescaled = {1.0f, 1.0f, 1.0f};
    private float[] lastMusicVolume = {0.5f, 0.5f, 0.5f};
    
    public int finishedLoading = 0; //0 is false, 1 is true, -1 means true already sent
    /// <summary>
    /// Last automatically chosen sound-effect channel; PlaySFX advances it before use, so it cycles
    /// 1 through 6 and then 0.
    /// </summary>
    private int whichSFX;

    public AudioSource ambience_channel;
    public AudioSource voice_channel;
    public AudioSource voice_channel_2;

    /// <summary>
    /// Counts FixedUpdate calls; at 100 it resets and triggers clean_sfx_7_9.
    /// </summary>
    private int sfx_clean_timer = 0;
    /// <summary>
    /// Handles of the latest voice-queue and un-duck coroutines, kept so an overriding PlayVoice
    /// can stop them.
    /// </summary>
    public static IEnumerator lastVoiceCoRoutine;
    public static IEnumerator lastVoiceDuckCoRoutine;

    /// <summary>
    /// True while a delaySystem restart is scheduled for the current track; restartMusic does
    /// nothing once it is false.
    /// </summary>
    public bool musicWillLoop = false;
    
    // volume globals
    public float masterVolume;
    public float voiceMasterVolume;
    public float sfxMasterVolume;
    public float musicMasterVolume;
    public float ambienceMasterVolume;
    /// <summary>
    /// Fraction of the unscaled music level kept while a PlayVoice line is playing.
    /// </summary>
    public float duckLevel;

    // voice ducking support
    public static bool voiceDuck = false;
    /// <summary>
    /// Keys waiting for the first voice source; PlayVoice appends while a clip is assigned, and
    /// check_voice_queue plays them oldest first.
    /// </summary>
    public static List<string> voice_queue = new List<string>();
    public static bool increaseMusicVolume = false;
    public static bool fadeoutTime = false;
    public static float fadeoutStep = 0.0f; // step for less than 1 sec fadeout

    // used for 2 background music lanes
    int activeMusicChannel = 0;
    /// <summary>
    /// The music source that was active before the latest playMusicChannel switch; it is the one
    /// stopped or faded out.
    /// </summary>
    private int lastMusicChannel = 1;
    /// <summary>
    /// Per-lane fade state stepped by FixedUpdate: index 0 and 1 belong to the music sources and
    /// index 2 to ambience. Static, so it is shared by every instance.
    /// </summary>
    private static float[] fadeStep = {0.0f, 0.0f, 0.0f};
    private static bool[] fadeDirection = {false, false, false}; // false is down, true is up
    private static float[] targetVolume = {0.0f, 0.0f, 0.0f};
    private static float[] targetPan = {0.0f, 0.0f, 0.0f};

    /// <summary>
    /// Pan lanes use the same indices; panActive rather than the audio state decides whether a lane
    /// is stepped, so a pan runs independently of any fade.
    /// </summary>
    private static float[] panStep = {0.0f, 0.0f, 0.0f};
    private static bool[] panActive = {false, false, false};
    private static bool[] panDirection = {false, false, false}; // false is down, true is up

    /// <summary>
    /// Lane state: fadeTo moves toward targetVolume and then becomes playing, fadeOut steps down to
    /// zero and then stops the source; only these two states are stepped in FixedUpdate.
    /// </summary>
    private enum audioState
    {
        off, fadeTo, playing, fadeOut
    }
    private audioState ambienceChannelState = audioState.off;
    /// <summary>
    /// One state per music source; a new array of this enum starts both entries at off, its first
    /// member.
    /// </summary>
    private static audioState[] musicChannelState = new audioState[2];

    /// <summary>
    /// Clip that restartMusic replays when a looping track reaches its scheduled restart.
    /// </summary>
    private AudioClip currentMainClip = null;
    private pinballController game;
    /// <summary>
    /// When false, PlayVoice leaves the music level alone.
    /// </summary>
    public bool duckEnabled = true;

    public AudioClip mySound;

    /// <summary>
    /// Length in seconds of the last clip started on the first voice source by PlayVoice.
    /// </summary>
    public float last_voice_length { get; set; }

    void LogCallback(string condition, string stackTrace, LogType type)
    {
        Debug.Log(condition);
        Debug.Log(stackTrace);
        Debug.Log(type);
    }

    /// <summary>
    /// Keeps one SoundManager: the first to wake becomes Instance and any later one destroys its
    /// own GameObject. DontDestroyOnLoad keeps the object across scene loads.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    public void Start()
    {
        // this starts up after the Awake() function
        float tempVolume = (float)SoundManager.volume/(float)SoundManager.maxVolume/2.0f;

        // Each source gets its own GameObject at the origin. All start at half the volume
        // fraction, e.g. 5 / 20 / 2 = 0.125 with the default statics, until setVolume or a play
        // call sets their level.
        GameObject voice_ch = new GameObject("Voice_Channel");
        voice_channel = voice_ch.AddComponent<AudioSource>();
        voice_channel.loop = false;
        voice_channel.volume = tempVolume;
        voice_ch.transform.position = new Vector3(0, 0, 0);

        GameObject voice_ch_2 = new GameObject("Voice_Channel_2");
        voice_channel_2 = voice_ch_2.AddComponent<AudioSource>();
        voice_channel_2.loop = false;
        voice_channel_2.volume = tempVolume;
        voice_ch_2.transform.position = new Vector3(0, 0, 0);
        
        // Creates max_sfx_channels sources; other methods index channels 0 to 9 directly, and
        // sfx_channel_input_volume and sfx_channel_active hold ten entries, so they assume exactly
        // ten.
        for(int f = 0; f < SoundManager.max_sfx_channels; f++) {
            GameObject _SFXObj = new GameObject("sfx_Channel_" + f.ToString());
            AudioSource newSource = _SFXObj.AddComponent<AudioSource>();
            newSource.loop = false;

            newSource.volume = tempVolume;

            sfx_channel.Add(newSource);

            _SFXObj.transform.position = new Vector3(0, 0, 0);
        } 

        whichSFX = 0;
        
        // Two music sources, so playMusicChannel can start a track on one while the other fades
        // out. Looping is not set here; playMusicChannel turns it off and schedules restarts
        // itself.
        for(int f = 0; f < 2; f++) {
            GameObject _MusObj = new GameObject("Music_Channel_" + f.ToString());
            AudioSource newSource = _MusObj.AddComponent<AudioSource>();
            newSource.volume = tempVolume;
            
            music_channel.Add(newSource);

            _MusObj.transform.position = new Vector3(0, 0, 0);
        } 

        GameObject _AmbObj = new GameObject("Ambience_Channel");
        ambience_channel = _AmbObj.AddComponent<AudioSource>();
        ambience_channel.loop = false;
        ambience_channel.volume = tempVolume;
        
        _AmbObj.transform.position = new Vector3(0, 0, 0);
    }

    public void oingo()
    {
        // PlayClipAtPoint plays mySound on a temporary source at the origin that Unity removes
        // after the clip, outside the managed channels and their volume scaling.
        AudioSource.PlayClipAtPoint(mySound, new Vector3(0,0,0));
    }

    public void FixedUpdate()
    {
        // pan the ambience channel, if it is active
        if (this.ambienceChannelState != audioState.off && this.ambienceChannelState != audioState.playing)
        {
            switch (this.ambienceChannelState)
            {
                // Moves by fadeStep toward targetVolume; once a step reaches or passes the target,
                // the volume is snapped to it and the lane becomes playing. Example: target 0.25
                // from 0 over 2 seconds gives a step of 0.0025 and ends on the 100th tick.
                case audioState.fadeTo:
                    {
                        bool fadeDone = false;
                        if (fadeDirection[2] == true) // volume up
                        {
                            ambience_channel.volume += fadeStep[2];
                            if (ambience_channel.volume >= targetVolume[2])
                            {
                                fadeDone = true;
                            }
                        }
                        else
                        {
                            ambience_channel.volume -= fadeStep[2];
                            if (ambience_channel.volume <= targetVolume[2])
                            {
                                fadeDone = true;
                            }
                        }
                        if (fadeDone)
                        {
                            ambience_channel.volume = targetVolume[2];
                            this.ambienceChannelState = audioState.playing;
                        }
                    }
                    break;

                case audioState.fadeOut:
                    {
                        // A fade-out takes one extra tick: the volume is pulled to 0 once it falls
                        // below 0.001, and the next tick finds it at 0 and calls stopAmbience,
                        // which stops the source and clears its clip.
                        if (ambience_channel.volume > 0.0f)
                        {
                            ambience_channel.volume -= fadeStep[2];
                            if (ambience_channel.volume < 0.001f)
                            {
                                ambience_channel.volume = 0.0f;
                            }
                        }
                        else
                        {
                            this.stopAmbience();
                        }
                    }
                    break;
            }
        }

        // Panning is checked apart from the fade state, so a pan and a fade can run on the same
        // lane in the same tick.
        if (panActive[2])
        {
            bool panDone = false;
            if (panDirection[2] == true) // pan right
            {
                this.ambience_channel.panStereo += panStep[2];
                if (this.ambience_channel.panStereo >= targetPan[2])
                {
                    panDone = true;
                }
            }
            else
            {
                this.ambience_channel.panStereo -= panStep[2];
                if (this.ambience_channel.panStereo <= targetPan[2])
                {
                    panDone = true;
                }
            }
            if (panDone)
            {
                this.ambience_channel.panStereo = targetPan[2];
                panActive[2] = false;
            }
        }

        // pan the active music channel, if it is active
        for (int channel = 0; channel < 2; channel++)
        {
            // Same fade logic as the ambience lane, using the music channel's own index into the
            // shared arrays.
            if (musicChannelState[channel] != audioState.off && musicChannelState[channel] != audioState.playing)
            {
                switch (musicChannelState[channel])
                {
                    case audioState.fadeTo:
                        {
                            bool fadeDone = false;
                            if (fadeDirection[channel] == true) // volume up
                            {
                                music_channel[channel].volume += fadeStep[channel];
                                if (music_channel[channel].volume >= targetVolume[channel])
                                {
                                    fadeDone = true;
                                }
                            }
                            else
                            {
                                music_channel[channel].volume -= fadeStep[channel];
                                if (music_channel[channel].volume <= targetVolume[channel])
                                {
                                    fadeDone = true;
                                }
                            }
                            if (fadeDone)
                            {
                                music_channel[channel].volume = targetVolume[channel];
                                musicChannelState[channel] = audioState.playing;
                            }
                        }
                        break;

                    case audioState.fadeOut:
                        {
                            if (music_channel[channel].volume > 0.0f)
                            {
                                music_channel[channel].volume -= fadeStep[channel];
                                if (music_channel[channel].volume < 0.001f)
                                {
                                    music_channel[channel].volume = 0.0f;
                                }
                            }
                            else
                            {
                                // stopMusic with zero time also cancels this channel's scheduled
                                // loop restart and sets the state to off.
                                this.stopMusic(0.0f, channel);
                            }
                        }
                        break;
                }
            }

            if (panActive[channel])
            {
                bool panDone = false;
                if (panDirection[channel] == true) // pan right
                {
                    this.music_channel[channel].panStereo += panStep[channel];
                    if (this.music_channel[channel].panStereo >= targetPan[channel])
                    {
                        panDone = true;
                    }
                }
                else
                {
                    this.music_channel[channel].panStereo -= panStep[channel];
                    if (this.music_channel[channel].panStereo <= targetPan[channel])
                    {
                        panDone = true;
                    }
                }
                if (panDone)
                {
                    this.music_channel[channel].panStereo = targetPan[channel];
                    panActive[channel] = false;
                }
            }
        }
        
        // Channels 7 to 9 get no per-play cleanup coroutine, so they are polled here every 100th
        // tick instead.
        this.sfx_clean_timer += 1;
        if(this.sfx_clean_timer == 100) {
            this.sfx_clean_timer = 0;
            this.clean_sfx_7_9(); // clean up the highest channels
        }
        // Once loading has started and pinAPI reports progress 3, loading is marked complete and
        // finishedLoading is set to -1.
        if(!pinAPI.audioLoadComplete && pinAPI.audioFileLoadingStarted && pinAPI.audioLoadProgress == 3) {
            pinAPI.audioFileLoadingStarted = false;
            pinAPI.audioLoadComplete = true;
            this.finishedLoading = -1;
        }

        // service active fades
        bool did_something = false;
        // service is called on each fade in order until one returns true; later fades wait for the
        // next tick. The break is also needed because removing from the list would invalidate the
        // running foreach enumerator.
        foreach (fadeObject item in fadeObjects)
        {
            did_something = item.service();
            if (did_something == true)
            {
                this.fadeObjects.Remove(item);
                // only perform 1 task per update
                break;
            }
        }
    }

    /// <summary>
    /// Replaces any pending fade on the same channel and queues a new one. The target is scaled by
    /// the masters, e.g. toWhere 0.8 with masterVolume 0.25 and sfxMasterVolume 1 gives 0.2; the
    /// unscaled toWhere is passed along as well.
    /// </summary>
    public void fadeSFX(int whichChannel, float toWhere, float fadeTime) {
        float target = toWhere * (this.masterVolume*this.sfxMasterVolume);      
        // Only the first fade found for the channel is removed; the break ends the loop before the
        // changed list is enumerated again.
        foreach (fadeObject fade in this.fadeObjects)
        {
            if (fade.channel == whichChannel)
            {
                this.fadeObjects.Remove(fade);
                break;
            }
        }
        this.fadeObjects.Add(new fadeObject(this, whichChannel, target, fadeTime, toWhere));
    }

    /// <summary>
    /// Drops pending sound-effect fades where they stand; unlike updateMusicVolume, no fade is
    /// jumped to its target.
    /// </summary>
    public void clearFades()
    {
        this.fadeObjects.Clear();
    }

    public void linkit(pinballController gameit)
    {
        this.game = gameit;
    }

    /// <summary>
    /// Changes only the divisor; masterVolume keeps its old value until the next setVolume.
    /// </summary>
    public void setMaxVolume(byte newMax)
    {
        SoundManager.maxVolume = newMax;
    }

    public byte getMaxVolume()
    {
        return SoundManager.maxVolume;
    }

    public byte getVolume()
    {
        return SoundManager.volume;
    }

    /// <summary>
    /// Clamps to 0..maxVolume, stores the level, derives masterVolume and reapplies channel
    /// volumes. Example: 25 with maxVolume 20 is stored as 20, giving masterVolume 1.0, and 20 is
    /// returned.
    /// </summary>
    public byte setVolume(byte newVolume)
    {
        if(newVolume >= SoundManager.maxVolume)
        {
            newVolume = SoundManager.maxVolume;
        }
        // A byte cannot be negative, so this only matches 0.
        if(newVolume <= 0)
        {
            newVolume = 0;
        }

        SoundManager.volume = newVolume;
        
        this.masterVolume = (float)SoundManager.volume/(float)SoundManager.maxVolume;

        this.updateMusicVolume();

        return SoundManager.volume;
    }
    
    /// <summary>
    /// Channel -1 picks the next of 0 to 6 in turn; 7 to 9 are used only when named. _volume is
    /// stored unscaled and played times masterVolume and sfxMasterVolume, e.g. 0.5 * 0.25 * 1 =
    /// 0.125.
    /// </summary>
    public void PlaySFX(string key, bool loops = false, AudioClip clip = null, float _volume = 1.0f, int channel = -1, float pan = 0.5f)
    {
        int myChannel;
        if(channel == -1) {
            this.whichSFX += 1;
            if(this.whichSFX > 6) {
                this.whichSFX = 0;
            }
            myChannel = this.whichSFX;
        } else {
            myChannel = channel;
        }

        this.sfx_channel_input_volume[myChannel] = _volume;
        sfx_channel[myChannel].clip = clip;
        sfx_channel[myChannel].volume = _volume * (this.masterVolume*sfxMasterVolume);
        sfx_channel[myChannel].loop = loops;
        this.sfx_channel[myChannel].panStereo = pan;
        this.sfx_channel[myChannel].Play();
        this.sfx_channel_active[myChannel] = true;

        // Non-looping sounds on channels 0 to 6 are cleared by a coroutine after the clip's
        // length; looping ones stay until stopSFX, and channels 7 to 9 are left to clean_sfx_7_9.
        if(!loops) {
            if(myChannel < 7) {
                StartCoroutine(clean_sfx_0_6(myChannel, this.sfx_channel[myChannel].clip.length));
            }
        }
    }
    
    /// <summary>
    /// Waits the clip length, then stops the channel, clears its clip and loop flag and marks it
    /// inactive.
    /// </summary>
    private IEnumerator clean_sfx_0_6(int channel, float delay) {
        yield return new WaitForSeconds(delay);

        this.sfx_channel[channel].Stop();
        this.sfx_channel[channel].loop = false;
        this.sfx_channel[channel].clip = null;
        this.sfx_channel_active[channel] = false;
    }

    /// <summary>
    /// Frees channels 7 to 9 that were started and have stopped playing; a looping channel stays
    /// busy because it keeps playing.
    /// </summary>
    public void clean_sfx_7_9() {
        for(int i = 7;i<10;i++) {
            if(this.sfx_channel_active[i] && !this.sfx_channel[i].isPlaying) {
                this.sfx_channel[i].Stop();
                this.sfx_channel[i].loop = false;
                this.sfx_channel[i].clip = null;
                this.sfx_channel_active[i] = false;
            }
        }
    }

    public void stopAllSFX()
    {
        this.stopSFX(-1);
    }

    /// <summary>
    /// -1 stops and clears all ten channels; any other value stops and clears just that one.
    /// </summary>
    public void stopSFX(int channel = -1)
    {
        if(channel == -1) {
            for(int f = 0; f < 10; f++) {
                sfx_channel[f].Stop();
                sfx_channel[f].clip = null;
                sfx_channel[f].loop = false;
            }
            return;    
        }
        sfx_channel[channel].Stop();
        sfx_channel[channel].clip = null;
        sfx_channel[channel].loop = false;
    }
    
    /// <summary>
    /// Linear search returning the key of the first entry whose value Equals the given one, or null
    /// when none does; with duplicate values, which key comes back depends on Hashtable's unordered
    /// enumeration.
    /// </summary>
    public object GetKeyByValue(Hashtable ht, object value)
    {
        foreach (DictionaryEntry item in ht)
        {
            if (item.Value.Equals(value))
            {
                return item.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// Widens the stored float length to double.
    /// </summary>
    public double get_last_voice_len() {
        return this.last_voice_length;
    }

    public bool is_voice_playing() {
        // returns True if either or both voice channels are playing
        if(this.voice_channel.isPlaying) {
            return true;
        }
        if(this.voice_channel_2.isPlaying) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A line owns the first voice source from here until check_voice_queue clears the clip after
    /// its length, so the assigned clip, not isPlaying, decides whether a new key is queued.
    /// Returns the clip length, or 0 when the key was queued.
    /// </summary>
    public float PlayVoice(string key, bool overRideVoice = false, bool killQueue = false)
    {
        // A missing key is reported on the game display and replaced by the voice404 clip.
        if (!audioVoiceFiles.voice_exists(key)) 
        {
            game.display.Text("ERROR____________________Voice file MISSING: " + key);
            key = "voice404";
        }

        // Override stops the previous line and its queue and un-duck coroutines; keys already
        // queued then wait for the new line's own queue coroutine.
        if (overRideVoice) 
        {
            if (SoundManager.lastVoiceCoRoutine != null)
            {
                StopCoroutine(SoundManager.lastVoiceCoRoutine);
                StopCoroutine(SoundManager.lastVoiceDuckCoRoutine);
            }
            voice_channel.Stop();
        }
        else 
        {
            if(voice_channel.clip != null)
            {
                voice_queue.Add(key);
                return 0.0f;
            }
        }
        
        // Reached only when this line plays now, so it discards keys that were queued behind
        // earlier lines.
        if(killQueue) 
        {
           voice_queue.Clear();
        }
        
        voice_channel.clip = (AudioClip)audioVoiceFiles.clips[key];
        voice_channel.volume = this.masterVolume * this.voiceMasterVolume;

        this.last_voice_length = voice_channel.clip.length;

        voice_channel.Play();
        
        // After the clip length this coroutine frees the source and starts the next queued key,
        // chaining the queue one line at a time.
        SoundManager.lastVoiceCoRoutine = check_voice_queue(voice_channel.clip.length);
        this.StartCoroutine(SoundManager.lastVoiceCoRoutine);
        
        // Half a second before the line ends, the music is faded back up if nothing else is
        // queued; if another key waits, the later line's own check handles it.
        SoundManager.lastVoiceDuckCoRoutine = unDuckMusicCheck(voice_channel.clip.length - 0.5f);
        StartCoroutine(SoundManager.lastVoiceDuckCoRoutine);
        // Ducks only a playing active music channel, and only once per run of lines. The target is
        // the unscaled level times duckLevel, which fadeMusicChannelTo scales again, e.g. 1.0 *
        // 0.3 * 0.25 * 1 = 0.075 over 0.5 s.
        if(musicChannelState[this.activeMusicChannel] == audioState.playing && !SoundManager.voiceDuck && this.duckEnabled) {
            SoundManager.voiceDuck = true;
            this.fadeMusicChannelTo(this.lastMusicVolumePrescaled[this.activeMusicChannel]*this.duckLevel, 0.5f);
        }

        return voice_channel.clip.length;
    }

    private IEnumerator check_voice_queue(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Clearing the clip before PlayVoice lets the next key play instead of being queued again.
        this.voice_channel.clip = null;
        if(voice_queue.Count > 0)
        {
            string nextKey = voice_queue[0];
            voice_queue.RemoveAt(0);
            this.PlayVoice(nextKey);
        }
    }

    private IEnumerator unDuckMusicCheck(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Restores the active music channel to its unscaled level and clears voiceDuck, so the
        // next line can duck again.
        if(voice_queue.Count == 0 && SoundManager.voiceDuck)
        {
            this.fadeMusicChannelTo(this.lastMusicVolumePrescaled[this.activeMusicChannel], 0.5f);
            SoundManager.voiceDuck = false;
        }
    }

    /// <summary>
    /// Plays on the second voice source, cutting off its previous line; it has no queue, no ducking
    /// and no coroutines, and returns the clip length.
    /// </summary>
    public float PlayVoice_noduck(string key)
    {
        if (!audioVoiceFiles.voice_exists(key)) 
        {
            game.display.Text("ERROR____________________Voice file MISSING: " + key);
            key = "voice404";
        }

        this.stopVoice_noduck();
        
        voice_channel_2.clip = (AudioClip)audioVoiceFiles.clips[key];
        voice_channel_2.volume = this.masterVolume * this.voiceMasterVolume;
        voice_channel_2.Play();

        return voice_channel_2.clip.length;
    }

    public void stopVoice() {
        voice_channel.Stop();
        this.check_voice_queue(0);
    }

    public void stopVoice_noduck() {
        voice_channel_2.Stop();
    }

    /// <summary>
    /// Clearing the clip as well as the queue lets the next PlayVoice start at once rather than
    /// queueing.
    /// </summary>
    public void clearVoiceQueue() {
        voice_queue.Clear();
        voice_channel.Stop();
        voice_channel.clip = null;
        SoundManager.increaseMusicVolume = false;
    }

    /// <summary>
    /// Starts clip from the beginning on the ambience source and returns its length. The unscaled
    /// level goes to slot 2 for rescaling; with crossFade above 0 it fades in from silence, e.g.
    /// 1.0 * 0.25 * 1 over 2 s steps 0.0025 per tick.
    /// </summary>
    public float playAmbienceChannel(AudioClip clip, float _volume = 1.0f, bool loop = true, float crossFade = 0.0f) {
        game.display.Text("Playing ambience channel" + clip.name);
        this.lastMusicVolumePrescaled[2] = _volume;
        _volume *= (this.masterVolume * ambienceMasterVolume);

        if(crossFade == 0.0f) {
            ambienceChannelState = audioState.playing;
            ambience_channel.volume = _volume;
            game.display.Text("SMASH CUT TO ambience channel");
        } else {
            ambience_channel.volume = 0.0f;
            fadeStep[2] = _volume/(50.0f*(crossFade));
            targetVolume[2] = _volume;
            fadeDirection[2] = true;
            ambienceChannelState = audioState.fadeTo;
            game.display.Text("FADE IN to ambience channel volume " + _volume + " over " + crossFade + " seconds");
        }
        
        ambience_channel.clip = clip;
        ambience_channel.time = 0.0f;
        ambience_channel.loop = loop;
        ambience_channel.Play();

        return ambience_channel.clip.length;
    }

    /// <summary>
    /// Only a playing ambience source can be faded; calls while it is off or mid-fade are ignored.
    /// The step is the scaled distance divided by 50 ticks per second of fadeTime.
    /// </summary>
    public void fadeAmbienceChannelTo(float newTargetVolume = 1.0f, float fadeTime = 0.0f) 
    {
        if(ambienceChannelState != audioState.playing) 
        {
            return;
        }

        game.display.Text("Fading ambience channel to volume " + newTargetVolume);
        float oldVolume = ambience_channel.volume;

        newTargetVolume *= (this.masterVolume * ambienceMasterVolume);
        
        if(oldVolume == newTargetVolume) {
            return;
        }
        float diff;

        if(oldVolume < newTargetVolume) {
            //target is more than current volume - fade in
            fadeDirection[2] = true;
            diff = newTargetVolume - oldVolume;			
        } else {
            fadeDirection[2] = false;
            diff = oldVolume - newTargetVolume;
        }

        //update at 50 frames per second (1sec/50 = 20ms)
        fadeStep[2] = diff/(50.0f*(fadeTime));
        targetVolume[2] = newTargetVolume;
        ambienceChannelState = audioState.fadeTo;
    }

    /// <summary>
    /// Fades to zero from the current volume, after which FixedUpdate stops the source; ignored
    /// unless the source is playing.
    /// </summary>
    public void fadeAmbienceChannelOut(float secondsFade = 0.5f)
    {
        if(this.ambienceChannelState != audioState.playing) 
        {
            return;
        }

        game.display.Text("Fading ambience channel out");
        //update at 50 frames per second (1sec/50 = 20ms)
        fadeStep[2] = ambience_channel.volume/(50.0f*(secondsFade));
        targetVolume[2] = 0.0f;
        this.ambienceChannelState = audioState.fadeOut;
    }

    /// <summary>
    /// panStereo runs from -1 (left) to 1 (right). A panTime of 0 sets the pan at once; otherwise
    /// FixedUpdate moves it by the computed step until it reaches panTo.
    /// </summary>
    public void panAmbienceChannel(float panTo, float panTime) 
    {
        float oldStereoPan = ambience_channel.panStereo;

        if(panTime == 0) {
            game.display.Text("Ambience pan set to " + panTo);
            ambience_channel.panStereo = panTo;
            return;
        }
        if(oldStereoPan == panTo) {
            return;
        }
        float diff;

        if(oldStereoPan < panTo) {
            //going right
            panDirection[2] = true;
            diff = panTo - oldStereoPan;			
        } else {
            panDirection[2] = false;
            diff = oldStereoPan - panTo;
        }

        //update at 50 frames per second (1sec/50 = 20ms)
        panStep[2] = diff/(50.0f*(panTime));
        targetPan[2] = panTo;
        panActive[2] = true;
        game.display.Text("Panning ambience channel to " + panTo + " over " + panTime + " seconds");
    }

    /// <summary>
    /// Starts clip on the music source that is not active, then makes it active. With crossFade 0
    /// the old source is stopped at once; otherwise the new one fades in from silence while the old
    /// one fades out over the same time.
    /// </summary>
    public float playMusicChannel(AudioClip clip, float _volume = 1.0f, bool loop = true, float crossFade = 0.0f)
    {
        game.display.Text("Playing music: " + clip.name + " volume " + _volume + " loop " + loop.ToString() + " crossfade " + crossFade);
        // A pending loop restart belongs to the previous track, so it is cancelled before the new
        // one is scheduled.
        if(this.musicWillLoop) {
            //music was going to loop already - cancel that task
            this.musicWillLoop = false;
            delaySystem.cancel_delayed_mode("music");
        }
        
        this.currentMainClip = clip;

        // 99 is a sentinel that keeps the active source's current, already scaled volume and skips
        // both the scaling and the prescaled record.
        if (_volume == 99.0f) {
            _volume = music_channel[activeMusicChannel].volume;
        } else {
        this.lastMusicVolumePrescaled[activeMusicChannel] = _volume;
        _volume *= (this.masterVolume * this.musicMasterVolume);
        }

        // Alternates the active source, 0 to 1 and 1 to 0, with lastMusicChannel holding the old
        // one.
        this.lastMusicChannel = this.activeMusicChannel;
        this.activeMusicChannel += 1;
        if(this.activeMusicChannel > 1) {
            this.activeMusicChannel = 0;
        }


        if(crossFade == 0.0f) {
            musicChannelState[this.activeMusicChannel] = audioState.playing;
            // A source that is off needs no stop, and one already fading out is left to finish on
            // its own.
            if(musicChannelState[this.lastMusicChannel] != audioState.off && musicChannelState[this.lastMusicChannel] != audioState.fadeOut) {
                this.stopMusic(0.0f, this.lastMusicChannel);
            }
            music_channel[this.activeMusicChannel].volume = _volume;
            game.display.Text("SMASH CUT TO music channel #" + this.activeMusicChannel);

        } else {
            music_channel[this.activeMusicChannel].volume = 0.0f;
            fadeStep[this.activeMusicChannel] = _volume/(50.0f*(crossFade));
            targetVolume[this.activeMusicChannel] = _volume;
            fadeDirection[this.activeMusicChannel] = true;
            musicChannelState[this.activeMusicChannel] = audioState.fadeTo;

            // The old source steps from its own current volume over the same crossfade, so both
            // lanes take the same number of ticks, e.g. 0.25 over 1 s steps 0.005 per tick.
            if(musicChannelState[this.lastMusicChannel] != audioState.off && musicChannelState[this.lastMusicChannel] != audioState.fadeOut) {
                //song crossfade  - fade out the current one
                fadeStep[this.lastMusicChannel] = music_channel[this.lastMusicChannel].volume/(50.0f*(crossFade));
                musicChannelState[this.lastMusicChannel] = audioState.fadeOut;
                game.display.Text("CROSSFADE from music channel #" + this.lastMusicChannel + " to music channel #" + this.activeMusicChannel + " over " + crossFade + " seconds");
            } else {
                game.display.Text("FADE IN to music channel #" + this.activeMusicChannel + " over " + crossFade + " seconds");
            }
        }
        
        music_channel[this.activeMusicChannel].clip = clip;
        this.lastMusicVolume[this.activeMusicChannel] = _volume;
        music_channel[this.activeMusicChannel].time = 0.0f;
        // The source never loops on its own; looping is done by the scheduled restart below.
        music_channel[this.activeMusicChannel].loop = false;
        music_channel[this.activeMusicChannel].Play();

        float clipLenMusic = music_channel[this.activeMusicChannel].clip.length;
       
        // One second before the clip ends, restartMusic plays it again on the other source with a
        // 1 s crossfade, e.g. a 60 s clip restarts at 59 s. Each channel has its own delay name so
        // cancelMusicLoopDelay can remove the right one.
        if(loop) {
            this.musicWillLoop = true;
            if(this.activeMusicChannel == 0)
            {
                game.display.Text("Scheduling music restart channel 0_____________");
                delaySystem.delay("musicLooper_ch0", "music", clipLenMusic-1, delegate()
                {
                    this.restartMusic();
                });
            }
            else
            {
                game.display.Text("Scheduling music restart channel 1_____________");
                delaySystem.delay("musicLooper_ch1", "music", clipLenMusic-1, delegate()
                {
                    this.restartMusic();
                });
            }
        } else {
            this.musicWillLoop = false;
        }

        return clipLenMusic;
    }

    /// <summary>
    /// Reapplies the current masters: the active music source is set from its unscaled level,
    /// pending sound-effect fades are jumped to their targets and dropped, other playing
    /// sound-effect channels are rescaled, and a playing or fading-in ambience source is set to its
    /// rescaled level.
    /// </summary>
    public void updateMusicVolume()
    {
        float volTarget = this.lastMusicVolumePrescaled[this.activeMusicChannel];
        volTarget *= (this.masterVolume * this.musicMasterVolume);
        music_channel[this.activeMusicChannel].volume = volTarget;
        List<int> skipUpdate = new List<int>();

        // ToArray iterates a copy so the list can be emptied inside the loop; the channels are
        // remembered so the rescale below does not overwrite the fade targets.
        foreach (fadeObject item in fadeObjects.ToArray())
        {
            skipUpdate.Add(item.channel);
            item.jumpToTarget();
            this.fadeObjects.Remove(item);
        }

        for( int i = 0; i< 10; i++)
        {
            if(!skipUpdate.Contains(i))
            {
                if(this.sfx_channel[i].isPlaying) {
                    this.sfx_channel[i].volume = this.sfx_channel_input_volume[i] * (this.masterVolume*this.sfxMasterVolume);
                }
            }
        }

        float ambVolume = this.lastMusicVolumePrescaled[2];
        ambVolume *= (this.masterVolume * this.ambienceMasterVolume);

        switch (this.ambienceChannelState)
        {
            case audioState.fadeTo:
                {
                    ambience_channel.volume = ambVolume;
                    this.ambienceChannelState = audioState.playing;
                }
                break;

            case audioState.playing:
                {
                    ambience_channel.volume = ambVolume;
                }
                break;
        }
    }

    /// <summary>
    /// Always fades the active music source. A fadeTime of 0 makes the step infinite, so the first
    /// tick overshoots and the done check snaps the volume to the target.
    /// </summary>
    public void fadeMusicChannelTo(float newTargetVolume = 1.0f, float fadeTime = 0.0f)
    {
        int whichChannel = this.activeMusicChannel;
        float oldVolume = music_channel[whichChannel].volume;
        newTargetVolume *= (this.masterVolume * this.musicMasterVolume);
        
        if(oldVolume == newTargetVolume) {
            return;
        }
        float diff;

        if(oldVolume < newTargetVolume) {
            //target is more than current volume - fade in
            fadeDirection[whichChannel] = true;
            diff = newTargetVolume - oldVolume;			
        } else {
            fadeDirection[whichChannel] = false;
            diff = oldVolume - newTargetVolume;
        }

        //update at 50 frames per second (1sec/50 = 20ms)
        fadeStep[whichChannel] = diff/(50.0f*(fadeTime));
        targetVolume[whichChannel] = newTargetVolume;
        musicChannelState[whichChannel] = audioState.fadeTo;
    }

    /// <summary>
    /// 255 means the active source. The state becomes fadeOut whatever it was, and the step is the
    /// current volume over 50 ticks per second of secondsFade.
    /// </summary>
    public void fadeMusicChannelOut(float secondsFade = 0.5f, int whichChannel = 255)
    {
        int musicChannel = (whichChannel == 255) ? this.activeMusicChannel : whichChannel;
        //update at 50 frames per second (1sec/50 = 20ms)
        fadeStep[musicChannel] = music_channel[musicChannel].volume/(50.0f*(secondsFade));
        targetVolume[musicChannel] = 0.0f;
        musicChannelState[musicChannel] = audioState.fadeOut;
    }

    // used for intro player skip
    public void fadeStop()
    {
        // Finishes both music fades at once. A fade-out here only drops to volume 0 and state off;
        // the source is not stopped, its clip is kept and no loop restart is cancelled.
        for(int f = 0; f < 2; f++){ 
            if(musicChannelState[f] == audioState.fadeTo) {
                // fading IN - jump to target volume
                game.display.Text("Jumping music channel " + f + " to target volume " + targetVolume[f]);
                music_channel[f].volume = targetVolume[f];
                musicChannelState[f] = audioState.playing;
            }
            //fading OUT - jump to "off"
            if(musicChannelState[f] == audioState.fadeOut) {
                game.display.Text("Jumping music channel " + f + " to fade out zero volume");
                music_channel[f].volume = 0;
                musicChannelState[f] = audioState.off;
            }
        }
    }

    /// <summary>
    /// Pans the active music source, stepped by FixedUpdate; a panTime of 0 gives an infinite step,
    /// so the first tick overshoots and is snapped to panTo.
    /// </summary>
    public void panMusicChannel(float panTo, float panTime)
    {
        int whichChannel = this.activeMusicChannel;
        float oldStereoPan = music_channel[whichChannel].panStereo; //get current channel pan position
        if(oldStereoPan == panTo) {
            return;
        }
        float diff;

        if(oldStereoPan < panTo) {
            //going right
            panDirection[whichChannel] = true;
            diff = panTo - oldStereoPan;			
        } else {
            panDirection[whichChannel] = false;
            diff = oldStereoPan - panTo;
        }

        //update at 50 frames per second (1sec/50 = 20ms)
        panStep[whichChannel] = diff/(50.0f*(panTime));
        targetPan[whichChannel] = panTo;
        panActive[whichChannel] = true;
        game.display.Text("Panning music channel #" + whichChannel + " to " + panTo + " over " + panTime + " seconds");
    }

    public void panSFXChannelSet(int whichChannel, float panTo)
    {
        this.sfx_channel[whichChannel].panStereo = panTo;
    }

    /// <summary>
    /// Runs from the scheduled loop delay; it replays currentMainClip at unscaled level 1.0 with a
    /// 1 s crossfade, and that call schedules the next restart in turn.
    /// </summary>
    public void restartMusic() {
        if(this.musicWillLoop) {
            game.display.Text("__________________Restarting music");
            this.playMusicChannel(this.currentMainClip, 1.0f, true, 1.0f);
        }
    }

    public int getActiveMusicChannel() {
        return this.activeMusicChannel;
    }

    // NOTE this only works before the channel switches begin...
    public int getOtherMusicChannel() {
        // Flips the low bit: 0 gives ~0 & 1 = 1, and 1 gives ~1 & 1 = 0.
        return ~this.activeMusicChannel & 1;
    }

    /// <summary>
    /// 255 means the active source; other values pause channel 0 or 1, and anything from 2 up is
    /// ignored.
    /// </summary>
    public void pauseMusic(int whichChannel = 255)
    {
        if(whichChannel == 255) 
        {
            music_channel[this.activeMusicChannel].Pause();
        } 
        else 
        {
            if(whichChannel < 2) 
            {
                music_channel[whichChannel].Pause();
            }
        }
    }

    public void resumeMusic(int whichChannel = 255)
    {
        if(whichChannel == 255) 
        {
            music_channel[this.activeMusicChannel].Play();
        } 
        else 
        {
            if(whichChannel < 2) 
            {
                music_channel[whichChannel].Play();
            }
        }
    }

    /// <summary>
    /// 255 means the active source. A positive fadeOutTime hands over to fadeMusicChannelOut, and
    /// FixedUpdate later calls back here with 0; with 0 the loop restart is cancelled and the
    /// source stopped, cleared and set off. A channel already off is left alone.
    /// </summary>
    public void stopMusic(float fadeOutTime = 0.0f, int whichChannel = 255) {
        if(whichChannel == 255) {
            whichChannel = this.activeMusicChannel;
        }
        if(fadeOutTime > 0.0f) {
            if(musicChannelState[whichChannel] != audioState.off) {
                this.fadeMusicChannelOut(fadeOutTime, whichChannel);
            }
	    } else {
            if(musicChannelState[whichChannel] != audioState.off) {
                this.cancelMusicLoopDelay(whichChannel);
                music_channel[whichChannel].Stop();
                music_channel[whichChannel].clip = null;
                musicChannelState[whichChannel] = audioState.off;
	        }
        }
    }

    /// <summary>
    /// Any value other than 0 selects channel 1's restart delay.
    /// </summary>
    public void cancelMusicLoopDelay(int whichOne) {
        if(whichOne == 0) {
            delaySystem.cancel_delayed("musicLooper_ch0", "music");
            game.display.Text("Removing loop delay channel 0");
        } else {
            delaySystem.cancel_delayed("musicLooper_ch1", "music");
            game.display.Text("Removing loop delay channel 1");
        }
    }

    /// <summary>
    /// Same pattern as stopMusic for the ambience source, with no loop restart to cancel.
    /// </summary>
    public void stopAmbience(float fadeOutTime = 0.0f) {
        if(fadeOutTime > 0.0f) {
            if(this.ambienceChannelState != audioState.off) {
                this.fadeAmbienceChannelOut(fadeOutTime);
            }
	    } else {
            if(this.ambienceChannelState != audioState.off) {
                ambience_channel.Stop();
                ambience_channel.clip = null;
                this.ambienceChannelState = audioState.off;
	        }
        }
    }
}
