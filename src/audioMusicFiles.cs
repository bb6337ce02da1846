/*
 * Loads music clips, keyed by file name without extension, for lookup through music_exists. load
 * scans the OS-specific music folder on disk and hands each .ogg file to audioHelper.LoadAudio_ogg
 * in its own coroutine, adding the file count to pinAPI.audioFilesToLoad. load_OGGX loads
 * synchronously from the Resources/music subfolders. load_all_music counts those Resources files,
 * shows the count and starts LoadAudio_OGG_Coroutine, which loads one clip per frame, counts down
 * on screen and increments pinAPI.audioLoadProgress when finished.
 */
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;


public static class audioMusicFiles
{
   
    /// <summary>
    /// In the Resources loaders, a file name repeated in another subfolder replaces the earlier
    /// clip.
    /// </summary>
    public static Hashtable clips = new Hashtable();
    public static List<string> directoryNames;
    public static int totalMusicFiles;

    public static pinballController game;

    /// <summary>
    /// Shared by load_all_music, which adds to it, and the coroutine, which subtracts from it. It
    /// is never reset, so a second call counts down from the leftover value plus the new total.
    /// </summary>
    public static int fileNameCount;

    public static bool music_exists(string k)
    {
        return clips.ContainsKey(k);

    }

    public static void load() // STATIC FUNCTION NAMED load
    {
        string dir;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            dir = "/game/code/assets/sound/music/";
        }
        else
        {
            dir = "C:/GameEngine_DEVELOPEMENT/assets/sound/music/";
        }

        // Only immediate subfolders are scanned; files placed directly in the music folder are
        // ignored.
        directoryNames = new List<string>(System.IO.Directory.GetDirectories(dir));
        int count = 0;
        for (int i = 0; i < directoryNames.Count; i++)
        {
            List<string> files = new List<string>(System.IO.Directory.GetFiles(Path.GetFullPath(directoryNames[i])));
            for (int j = 0; j < files.Count; j++)
            {
                // Substring tests: "theme.ogg" passes, while "theme.ogg.meta" is excluded.
                if (Path.GetFileName(files[j]).Contains(".ogg") && !Path.GetFileName(files[j]).Contains(".meta") && !Path.GetFileName(files[j]).Contains(".xml"))
                {
                    count = count + 1;

                    // Type 0 is passed for music.
                    CoroutineController.Start(co_load(Path.GetFileNameWithoutExtension(files[j]),files[j],0));

                }

            }

        }
        Debug.Log("____________________________________Music directories: " + directoryNames.Count.ToString() + "    Music files: " + count.ToString());
        // Adds to the shared total rather than replacing it.
        pinAPI.audioFilesToLoad += count;

    }


    public static IEnumerator co_load(string key, string filename, int type)
    {
        // Every coroutine started in the same frame waits one frame, so all their loads run
        // together in the next frame.
        yield return null; // wait one frame
        audioHelper.LoadAudio_ogg(key, filename, type);

    }

 
    public static void load_OGGX()
    {
        string assetLocation = "music";
        // Resources.Load needs paths relative to the Resources folder with no extension, hence the
        // music/subfolder/name form below.
        string[] subDirectories = Directory.GetDirectories(Application.dataPath + "/Resources/" + assetLocation,"*",SearchOption.TopDirectoryOnly);
        int loadedCount = 0;

        foreach (string subDirectory in subDirectories)
        {
            // Get all .ogg files in the subdirectory
            string[] files = Directory.GetFiles(subDirectory, "*.ogg", SearchOption.TopDirectoryOnly);

            foreach (string fullPath in files)
            {
                // Extract the filename without extension and path
                string fileName = Path.GetFileNameWithoutExtension(fullPath);

                // Load the audio clip using the relative path
                AudioClip loadedClip = Resources.Load<AudioClip>(assetLocation + "/" + Path.GetFileName(subDirectory) + "/" + fileName);

                if (loadedClip != null)
                {
                    clips[fileName] = loadedClip;
                    Debug.Log("Loaded OGG: " + fileName);
                    loadedCount = loadedCount + 1;
                }
                else
                {
                    Debug.LogError("Failed to load audio clip: " + fileName);
                }
            }
        }

        Debug.Log("Loaded " + loadedCount + " audio clips from the 'music' folder.");

    }


    public static void load_all_music(pinballController gameIt)
    {
 
        game = gameIt;
        string assetLocation = "music"; // Folder inside Resources where .ogg files are stored
        string[] subDirectories;
        float dirCount;
        string[] files;
       
        subDirectories = Directory.GetDirectories(Application.dataPath + "/Resources/" + assetLocation, "*", SearchOption.TopDirectoryOnly);
        dirCount = subDirectories.Length;

        // Loop through each subdirectory
        foreach (string subDirectory in subDirectories)
        {
            // Get all .ogg files in the subdirectory
            files = Directory.GetFiles(subDirectory, "*.ogg", SearchOption.TopDirectoryOnly);
            // Added, not assigned, so the starting value carries over from earlier calls.
            fileNameCount = fileNameCount + files.Length;
        }
        game.display.update_text("music_count", fileNameCount.ToString());
        Debug.Log("------------------------------| Music directories: " + dirCount.ToString() + " | Music files: " + fileNameCount.ToString());

        // game must already be set, because the coroutine updates game.display.
        CoroutineController.Start(LoadAudio_OGG_Coroutine());

    }

    public static IEnumerator LoadAudio_OGG_Coroutine()
    {
        string assetLocation = "music"; // Folder inside Resources where .ogg files are stored
        string[] subDirectories;
        string[] files;

        subDirectories = Directory.GetDirectories(Application.dataPath + "/Resources/" + assetLocation, "*", SearchOption.TopDirectoryOnly);

        // Loop through each subdirectory
        foreach (string subDirectory in subDirectories)
        {
            // Get all .ogg files in the subdirectory
            files = Directory.GetFiles(subDirectory, "*.ogg", SearchOption.TopDirectoryOnly);

            foreach (string fullPath in files)
            {
                 // Extract the filename without extension and path
                string fileName = Path.GetFileNameWithoutExtension(fullPath);

                // Load the audio clip using the relative path
                AudioClip loadedClip = Resources.Load<AudioClip>(assetLocation + "/" + Path.GetFileName(subDirectory) + "/" + fileName);

                if (loadedClip != null)
                {

                    clips[fileName] = loadedClip;
                    
                    // Only successful loads count down, so each failed clip leaves the displayed
                    // count one above zero.
                    fileNameCount = fileNameCount - 1;
                    game.display.update_text("music_count", fileNameCount.ToString());

                     // Yields after each successful clip to spread the loading over frames. Failed
                     // clips do not yield.
                     yield return null;
                }
                else
                {
                    Debug.LogError("Failed to load music clip: " + fileName);
                }
            }
        }


        Debug.Log("MUSIC FILES - loaded");
        
        // Marks the music set as finished.
        pinAPI.audioLoadProgress = pinAPI.audioLoadProgress + 1;

        yield break;
    }






}
