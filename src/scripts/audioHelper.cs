/*
 * Wraps the scene's SoundManager in static calls that the game uses for all sound. The manager is
 * looked up once, on first use of the class. Most playback calls first check a flag or the clip
 * tables, then forward to the manager. A missing SFX, music or ambience key is reported on the
 * game display and a fallback clip plays in its place. Voice keys are built from a base name plus
 * a numeric suffix. Clips are loaded from disk by coroutines that store them in the SFX, voice or
 * music clip tables under their key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

//-----------------------------------------------------
public static class audioHelper
{
    /// <summary>
    /// Set only by attach; countdown, playSFX's missing-file path and the music and ambience calls
    /// read its fields, so attach must run before them.
    /// </summary>
    private static pinballController game;
    public static GameObject audioObject;
    public static SoundManager manager;
    /// <summary>
    /// True selects the narrator ("N_") countdown voice and false the hitchhiker ("H_") one;
    /// speechCountdown reads it when it builds the key.
    /// </summary>
    public static bool countdownWho;
    /// <summary>
    /// While true, playSFX and playSFXonShot return at once, including the "music404" fallback that
    /// the music and ambience calls play through playSFX; nothing in these calls resets it.
    /// </summary>
    public static bool suppressNextSFX;
    /// <summary>
    /// Checked only by playVoice, so the no-duck voice path still plays while it is set.
    /// </summary>
    public static bool voice_blocked;

    static audioHelper()
    {
        countdownWho = true;
        suppressNextSFX = false;
        voice_blocked = false;
        // The scene must contain an object with this exact name, or the GetComponent call on the
        // next line fails the static initializer.
        audioObject = GameObject.Find("SoundManager");
        manager = (SoundManager)audioObject.GetComponent(typeof(SoundManager));
    }

    public static void attach(pinballController thegame)
    {
        game = thegame;
    }

    public static void countdownVoiceSelect(string who = "narrator")
    {
        // Only the exact string "hitchhiker" switches voices; any other value, including a typo,
        // falls back to the narrator.
        if (who == "hitchhiker")
        {
            countdownWho = false;
        }
        else
        {
            countdownWho = true;
        }
    }

    public static bool countdown(int time, int startAtOverride = 10, bool allowSpeakerClock = true)
    {
        // The threshold is the smaller of the game setting and the override, plus one. For
        // example, a setting of 5 with the default override of 10 gives 6, so the clock shows
        // times 0 to 5 and voices speak 1 to 5.
        int countdownTimeFinal = game.countdownVoiceStartsAt;
        if (startAtOverride < countdownTimeFinal)
        {
            countdownTimeFinal = startAtOverride;
        }
        countdownTimeFinal++;
        // A time of 0 still reaches the speaker clock, but the voice branch skips it.
        if (time > -1 && time < countdownTimeFinal && game.countdownSpeakerClockEnable)
        {
            if (allowSpeakerClock)
            {
                rgbMode.speakerClock((byte)time, game.TCMred);
            }
        }

        if (game.countdownVoiceEnable)
        {
            if (time < countdownTimeFinal && time != 0)
            {
                speechCountdown("countdown", time, true);
            }
            // Returns true whenever voice countdown is enabled, even when this time was outside
            // the range and nothing was spoken.
            return true;
        }
        else
        {
            return false;
        }
    }

    public static void speechCountdown(string fileName, int whichOne, bool noQueue = false)
    {
        // Only 1 to 10 have clips; anything else is dropped silently.
        if (whichOne < 1 || whichOne > 10) return;
        StringBuilder voiceKey = new StringBuilder(fileName);
        //-----------------------------------
        if (countdownWho)
        {
            // The key is the file name, then the voice letter, then the number: "countdown",
            // narrator and 3 give "countdownN_3".
            voiceKey.Append("N_");
        }
        else
        {
            voiceKey.Append("H_");
        }
        voiceKey.Append(whichOne.ToString());
        // noQueue is used for both forcePlay and killQueue, so one flag both forces the clip and
        // clears the queue.
        playVoice(voiceKey.ToString(), noQueue, noQueue);
    }

    public static void speechWhich(string fileName, int whichOne, bool noQueue = false)
    {
        StringBuilder voiceKey = new StringBuilder(fileName);
        voiceKey.Append(whichOne.ToString());
        playVoice(voiceKey.ToString(), noQueue, noQueue);
    }

    public static float speechRange(string baseFilename, int topRange, bool noDuck = false, bool forcePlay = false, bool killQueue = false)
    {
        // Unity's integer Random.Range excludes its upper bound, so adding one makes topRange
        // itself reachable: topRange 3 picks a suffix from 0 to 3.
        int which = Random.Range(0, topRange + 1);

        StringBuilder voiceKey = new StringBuilder(baseFilename);
        voiceKey.Append(which.ToString());
        //----for voice files must allow it to duck--------
        if (noDuck)
        {
            // The no-duck path takes precedence and does not check voice_blocked.
            return playVoice_noduck(voiceKey.ToString());
        }
        else
        {
            return playVoice(voiceKey.ToString(), forcePlay, killQueue);
        }
    }
    //------------------------------------------------------------------------------

    public static void playSFX(string key, int channel = -1, bool loops = false, float volume_multiplier = 1f, float pan = 0.5f)
    {
        if (suppressNextSFX) return;  // squelch this sfx!
        //-------------------------------------------------
        if (!audioSFXFiles.sfx_exists(key))
        {
            game.display.Text("ERROR____________________SFX file MISSING: " + key);
            volume_multiplier = 1f;
            key = "sfx404";
        }
        //-------------------------------
        manager.PlaySFX(key, loops, (AudioClip)audioSFXFiles.clips[key], volume_multiplier, channel, pan);
    }

    public static void playSFXonShot(string key, int channel = -1, bool loops = false, float volume_multiplier = 1f)
    {
        if (suppressNextSFX) return;  // squelch this sfx!
        //-------------------------------------------------
        if (!audioSFXFiles.sfx_exists(key))
        {
            game.display.Text("ERROR____________________SFX file MISSING: " + key);
            volume_multiplier = 1f;
            key = "sfx404";
        }
        //-------------------------------
        manager.PlaySFX(key, loops, (AudioClip)audioSFXFiles.clips[key], volume_multiplier, channel, 0.5f);
    }

    public static void stopSFX(int channel = -1)
    {
        manager.stopSFX(channel);
    }

    public static void stopAllSFX()
    {
        manager.stopAllSFX();
    }

    //--------------------------------------------------------
    public static float playAmbienceChannel(string key, float crossFade = 0f, float volume = 1f, bool loop = true)
    {
        // A tilted game plays no ambience and reports a length of 0, the same value returned for a
        // missing file.
        if (game.tiltmode.tilted) return 0;
        //----------------------------------
        //-------------------------------------------------
        if (!audioMusicFiles.music_exists(key))
        {
            playSFX("music404");
            game.display.Text("ERROR____________________Ambience file MISSING: " + key);
            return 0f;
        }
        //-----------------
        return manager.playAmbienceChannel((AudioClip)audioMusicFiles.clips[key], volume, loop, crossFade);
    }

    public static void fadeAmbienceChannelTo(float newTargetVolume = 1f, float fadeTime = 0f)
    {
        manager.fadeAmbienceChannelTo(newTargetVolume, fadeTime);
    }

    public static void fadeAmbienceChannelOut(float secondsFade = 0.5f)
    {
        manager.fadeAmbienceChannelOut(secondsFade);
    }

    public static void panAmbienceChannel(float panTo, float panTimeSeconds)
    {
        manager.panAmbienceChannel(panTo, panTimeSeconds);
    }

    //--------------------------------------------------------
    public static float playMusicChannel(string key, float crossFade = 0f, float volume = 1f, bool loop = true)
    {
        // The returned float comes from the manager on success; callers get 0 when tilted or when
        // the key is missing.
        if (game.tiltmode.tilted) return 0;
        //----------------------------------
        //-------------------------------------------------
        if (!audioMusicFiles.music_exists(key))
        {
            playSFX("music404");
            game.display.Text("ERROR____________________Music file MISSING: " + key);
            return 0f;
        }
        //-----------------
        return manager.playMusicChannel((AudioClip)audioMusicFiles.clips[key], volume, loop, crossFade);
    }

    public static void fadeMusicChannelTo(float newTargetVolume = 1f, float fadeTime = 0f)
    {
        manager.fadeMusicChannelTo(newTargetVolume, fadeTime);
    }

    public static void fadeMusicChannelOut(float secondsFade = 0.5f)
    {
        manager.fadeMusicChannelOut(secondsFade, 255);
    }

    public static void fadeStop()
    {
        manager.fadeStop();
    }

    public static void panMusicChannel(float panTo, float panTimeSeconds)
    {
        manager.panMusicChannel(panTo, panTimeSeconds);
    }

    public static void panSFXChannelSet(int whichChannel, float panTo)
    {
        manager.panSFXChannelSet(whichChannel, panTo);
    }

    public static void fadeSFXChannelTo(int whichChannel, float toWhere, float fadeTime = 0f)
    {
        manager.fadeSFX(whichChannel, toWhere, fadeTime);
    }

    public static void clearFades()
    {
        manager.clearFades();
    }

    public static int getActiveMusicChannel()
    {
        return manager.getActiveMusicChannel();
    }

    public static int getOtherMusicChannel()
    {
        return manager.getOtherMusicChannel();
    }

    public static void pauseMusic()
    {
        manager.pauseMusic(255);
    }

    public static void resumeMusic()
    {
        manager.resumeMusic(255);
    }

    public static void stopMusic(float fadeOutTime = 0f)
    { 
        // Both music channels, 0 and 1, are stopped so that a crossfade in progress cannot leave
        // the other track playing.
        manager.stopMusic(fadeOutTime, 0);
        manager.stopMusic(fadeOutTime, 1);
    }

    public static void stopAmbience(float fadeOutTime = 0f)
    {
        manager.stopAmbience(fadeOutTime);
    }

    public static bool is_voice_playing()
    {
        return manager.is_voice_playing();
    }

    public static double get_last_voice_length()
    {
        return manager.get_last_voice_len();
    }

    public static void block_voices()
    {
        voice_blocked = true;
    }

    public static void unblock_voices()
    {
        voice_blocked = false;
    }

    public static float playVoice(string key, bool forcePlay = false, bool killQueue = false)
    {
        if (voice_blocked) return 0f;
        //-------------------------------------------------
        return manager.PlayVoice(key, forcePlay, killQueue);
    }

    public static float playVoice_noduck(string key, bool forcePlay = false, bool killQueue = false)
    {
        return manager.PlayVoice_noduck(key);
    }


    public static void clearVoiceQueue()
    {
        manager.clearVoiceQueue();
    }

    public static void stopVoice()
    {
        manager.stopVoice();
    }

    public static void stopVoice_noduck()
    {
        manager.stopVoice_noduck();
    }

    public static void duckMusic(double time)
    {
    }


    public static void LoadAudio_ogg(string key, string filename, int type)
    {
        CoroutineController.Start(LoadAudio_OGG_coroutine(key, filename));
    }

    public static IEnumerator LoadAudio_OGG_coroutine(string key, string filename)
    {
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file:///" + filename, AudioType.OGGVORBIS))
        {
            // Waits until the request finishes; GetContent then throws on a failed download, and
            // the catch logs it without storing anything in the table.
            yield return request.SendWebRequest();
            AudioClip myClip = null;
            try
            {
                myClip = DownloadHandlerAudioClip.GetContent(request);
                myClip.name = key;
                audioMusicFiles.clips[key] = myClip;
            }
            catch
            {
                Debug.Log("ERROR____________________Could not load OGG: " + key);
            }
        }
    }

    public static void LoadAudio_oggX(string key, string filename)
    {
        CoroutineController.Start(LoadAudio_OGG_coroutineX(key, filename));
    }

    // used when a pre-search of directory has determined the sfx file actually exists...

    public static IEnumerator LoadAudio_OGG_coroutineX(string key, string filename)
    {
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(filename, AudioType.OGGVORBIS))
        {
            yield return request.SendWebRequest();
            AudioClip myClip = null;
            try
            {
                myClip = DownloadHandlerAudioClip.GetContent(request);
                myClip.name = key;
                // Starts loading the sample data right away rather than on first playback.
                myClip.LoadAudioData();
                audioMusicFiles.clips[key] = myClip;
            }
            catch (System.Exception msg)
            {
                Debug.Log("ERROR: Could not load OGG - " + msg.Message);
            }
        }
    }

    //------------------------------
    //----------------------------
    public static void LoadAudio(string key, string filename, int type)
    {
        CoroutineController.Start(LoadAudio_coroutine(key, filename, type));
    }

    public static IEnumerator LoadAudio_coroutine(string key, string filename, int type)
    {
        StringBuilder link = new StringBuilder("file:///");
        //-------------------------------
        link.Append(filename);
        //---------------------------------
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(link.ToString(), AudioType.WAV))
        {
            yield return request.SendWebRequest();
            AudioClip myClip = null;

            try
            {
                myClip = DownloadHandlerAudioClip.GetContent(request);
                myClip.name = key;

                // Type 1 stores the clip in the SFX table and type 2 in the voice table; the key
                // is what playSFX and the voice calls later look up.
                switch (type)
                {
                    case 1:
                        audioSFXFiles.clips[key] = myClip;
                        break;
                    case 2:
                        //------added to 0.49---------------------
                        audioVoiceFiles.clips[key] = myClip;
                        break;
                }
            }
            catch (System.Exception oops)
            {
                Debug.Log("ERROR " + oops + "____________________Could not load WAV: " + key);
            }
        }
    }
}
