/*
 * Loads sound effect clips keyed by file name without extension, for lookup through sfx_exists.
 * load hands every .wav file in the OS-specific sfx subfolders to audioHelper.LoadAudio in its own
 * coroutine and adds the count to pinAPI.audioFilesToLoad. load_all_sfx counts the files, shows
 * the count and starts Load_SFX_Coroutine, which fetches each file with UnityWebRequest one at a
 * time, counts down on screen, and then increments pinAPI.audioLoadProgress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.Networking;


public static class audioSFXFiles
{
    
    public static Hashtable clips = new Hashtable();
    public static pinballController game;

    /// <summary>
    /// Set by load_all_sfx and counted down by the coroutine as clips load.
    /// </summary>
    public static int fileNameCount;

    public static bool sfx_exists(string k)
    {
        return clips.ContainsKey(k);
    }

    public static void load() // STATIC FUNCTION NAMED load
    {
        string dir;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            dir = "/game/code/assets/sound/sfx/";
        }
        else
        {
            dir = "C:/GameEngine_DEVELOPEMENT/assets/sound/sfx/";
        }

        List<string> directoryNames = new List<string>(System.IO.Directory.GetDirectories(dir));
        int count = 0;
        for (int i = 0; i < directoryNames.Count; i++)
        {
            List<string> files = new List<string>(System.IO.Directory.GetFiles(Path.GetFullPath(directoryNames[i])));
            for (int j = 0; j < files.Count; j++)
            {
                // Uses EndsWith, so "hit.wav.meta" is excluded.
                if (Path.GetFileName(files[j]).EndsWith(".wav"))
                {
                    count++;

                    // Type 1 is passed for sound effects.
                    CoroutineController.Start(co_load(Path.GetFileNameWithoutExtension(files[j]), files[j],1));

                }
            }
        }
        Debug.Log("____________________________________SFX directories: " + directoryNames.Count.ToString() + "    SFX files: " + count.ToString());
        pinAPI.audioFilesToLoad += count;

    }

    


    public static IEnumerator co_load(string key, string filename, int type)
    {
        // All coroutines started together wait the same single frame before loading.
        yield return null; // wait one frame
        audioHelper.LoadAudio(key, filename,type);

    }



    public static void load_all_sfx(pinballController gameit)
    {

        game = gameit;

        string directoryPath;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            directoryPath = "/game/code/assets/sound/sfx/";
        }
        else
        {
            directoryPath = "C:/GameEngine_DEVELOPEMENT/assets/sound/sfx/";
        }

        try
        {
            // Counts recursively, including nested subfolders, while the coroutine loads only the
            // first level of subfolders.
            string[] subDirectories = Directory.GetDirectories(directoryPath, "*", SearchOption.AllDirectories); // Get all subdirectories
            string[] wavFiles = Directory.GetFiles(directoryPath, "*.wav", SearchOption.AllDirectories); // Get all .wav files

            int dirCount = subDirectories.Length; // Total number of subdirectories
            // Assigned, not added. If counting throws, the previous value stays and is still
            // displayed.
            fileNameCount = wavFiles.Length; // Total number of .wav files

            Debug.Log("------------------------------| SFX directories: " + dirCount + " | SFX files: " + fileNameCount);
        }
        catch (Exception e)
        {
            Debug.LogError("Error counting directories and .wav files: " + e.Message);
        }

        game.display.update_text("sfx_count", fileNameCount.ToString());

        CoroutineController.Start(Load_SFX_Coroutine());

    }

    public static IEnumerator Load_SFX_Coroutine()
    {
        string directoryPath;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            directoryPath = "/game/code/assets/sound/sfx/";
        }
        else
        {
            directoryPath = "C:/GameEngine_DEVELOPEMENT/assets/sound/sfx/";
        }



        // directoryPath is rooted, so Path.Combine returns it unchanged and the dataPath and
        // "Resources" parts are dropped. The disk folder is what gets scanned.
        List<string> subDirectories = new List<string>(System.IO.Directory.GetDirectories(Path.Combine(Application.dataPath, "Resources", directoryPath)));

        // Loop through each subdirectory
        foreach (string subDirectory in subDirectories)
        {
            // Get all .wav files in the subdirectory
            string[] files = Directory.GetFiles(subDirectory, "*.wav", SearchOption.TopDirectoryOnly);

            foreach (string fullPath in files)
            {
                // Extract the filename without extension and path
                string fileName = Path.GetFileNameWithoutExtension(fullPath);

                // Construct the 'file:///' URL for loading the file
                string fileUrl = "file:///" + fullPath.Replace('\\', '/');

                // Use UnityWebRequest to load the .wav file
                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(fileUrl, AudioType.WAV))
                {
                    // Waits for each request to finish, so files load one after another.
                    yield return www.SendWebRequest();

                    // Load the audio clip
                    AudioClip loadedClip = DownloadHandlerAudioClip.GetContent(www);

                    if (loadedClip != null)
                    {
                        // The clip name is set to the file name, matching its key in clips.
                        loadedClip.name = fileName; // Set the name of the AudioClip

                        clips[fileName] = loadedClip;
                        fileNameCount = fileNameCount - 1;
                        game.display.update_text("sfx_count", fileNameCount.ToString());

                    }
                    else
                    {
                        Debug.LogError("Failed to load SFX clip: " + fileName);
                    }
                }
            }
        }

        // Sets the display to 0 at the end, whatever count is left after failures.
        game.display.update_text("sfx_count", "0");

        Debug.Log("SFX FILES - loaded");
        // Marks the sound effect set as finished.
        pinAPI.audioLoadProgress = pinAPI.audioLoadProgress + 1;

        yield break;
    }

    


   

}
