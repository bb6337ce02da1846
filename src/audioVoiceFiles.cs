/*
 * Loads voice WAV clips from the platform's voice folder, where each subfolder holds clips keyed
 * by file name without extension. There are two entry points. load hands each file to audioHelper
 * through a coroutine that waits one frame, then adds the file count to pinAPI.audioFilesToLoad.
 * load_all_voice stores the game, counts the files for the display, then starts
 * Load_Voice_Coroutine, which fetches clips one at a time into clips and counts down on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;
using UnityEngine.Audio;
using UnityEngine.Networking;



public static class audioVoiceFiles
{
    /// <summary>
    /// Filled only by Load_Voice_Coroutine; a file with the same name in another subfolder
    /// overwrites the earlier entry.
    /// </summary>
    public static Hashtable clips;
    
    
    /// <summary>
    /// Load_Voice_Coroutine uses this for display updates, so load_all_voice must set it before the
    /// coroutine runs.
    /// </summary>
    public static pinballController game;
    static audioVoiceFiles()
    {
        
        
        // Starting at 9 means the second loaded clip pushes this to 11 and refreshes the display;
        // after that, it refreshes every 11th clip.
        updateCount = 9;
        clips = new Hashtable();
    }
    

    public static bool voice_exists(string k){return clips.ContainsKey(k);}

    public static void load()
    {
        string basePath;

        // Both platforms use absolute paths, so the folder location does not depend on the working
        // directory.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            basePath = "/game/code/assets/sound/voice/";
        }
        else
        {
            basePath = "C:/GameEngine_DEVELOPEMENT/assets/sound/voice/";
        }
        
        List<string> directories = new List<string>(Directory.GetDirectories(basePath));
        int totalFiles = 0;
        
        for (int i = 0; i < directories.Count; i++)
        {
            // Only files directly inside each subfolder are scanned; files in basePath itself and
            // in deeper folders are skipped.
            List<string> files = new List<string>(Directory.GetFiles(Path.GetFullPath(directories[i])));
            
            for (int j = 0; j < files.Count; j++)
            {
                // EndsWith is case-sensitive here, so a name ending in ".WAV" is not counted or
                // loaded.
                if (Path.GetFileName(files[j]).EndsWith(".wav"))
                {
                    totalFiles++;
                    CoroutineController.Start(co_load(Path.GetFileNameWithoutExtension(files[j]), files[j], 2));
                }
            }


        }

        Debug.Log("____________________________________Voice directories: "+directories.Count+"    Voice files: "+totalFiles);
        
        // This is added once, after every load coroutine has been started.
        pinAPI.audioFilesToLoad += totalFiles;
    }
    
    
    public static IEnumerator co_load(string key, string output, int type)
    {
        // The first yield puts off each load by one frame, so the loop above only schedules work.
        yield return null;
        audioHelper.LoadAudio(key, output, type);
    }
    

    /// <summary>
    /// Clips still to load; the display shows this value.
    /// </summary>
    public static int fileNameCount;
    public static int updateCount;
    public static void load_all_voice(pinballController gameit)
    {        
        game = gameit;
        
        string basePath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            basePath = "/game/code/assets/sound/voice/";
        }
        else
        {
            basePath = "C:/GameEngine_DEVELOPEMENT/assets/sound/voice/";
        }
        
        
        // basePath is rooted, so Path.Combine drops the data path and the Resources part, and
        // fullPath equals basePath.
        string fullPath = Path.Combine(Application.dataPath, "Resources", basePath);
        // Count the number of directories and .wav files
        try
        {
            // If this search throws, fileNameCount keeps its earlier value (0 on first use), and
            // that value is still shown below.
            string[] directories = Directory.GetDirectories(fullPath, "*", SearchOption.AllDirectories);
            string[] wavFiles = Directory.GetFiles(fullPath, "*.wav", SearchOption.AllDirectories);
            
            int countDirectories = directories.Length;
            fileNameCount = wavFiles.Length;
            
            Debug.Log("------------------------------| Voice directories: " + countDirectories + " | Voice files: " + fileNameCount);
        }
        catch (Exception ex)
        {
            Debug.LogError("Error counting directories and .wav files: " + ex.Message);
        }
        
        game.display.update_text("voice_count", fileNameCount.ToString());
        CoroutineController.Start(Load_Voice_Coroutine());
    }

    public static IEnumerator Load_Voice_Coroutine() {
        string basePath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            basePath = "/game/code/assets/sound/voice/";
        }
        else
        {
            basePath = "C:/GameEngine_DEVELOPEMENT/assets/sound/voice/";
        }
        List<string> directories = new List<string>(Directory.GetDirectories(Path.Combine(Application.dataPath, "Resources", basePath)));
        foreach (string path in directories){
            string[] files = Directory.GetFiles(path, "*.wav", SearchOption.TopDirectoryOnly);
            foreach (var file in files){
                string key = Path.GetFileNameWithoutExtension(file);
                AudioClip clip;
                // Backslashes become forward slashes so that a Windows path forms a valid file
                // URI.
                string uri = "file:///" + file.Replace('\\', '/');
                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.WAV)){
                    // The coroutine yields until this request finishes, so clips load one after
                    // another.
                    yield return www.SendWebRequest();
                    clip = DownloadHandlerAudioClip.GetContent(www);
                    if (clip != null){
                        clip.name = key;
                        clips[key] = clip;
                        // Failed loads never decrement the counter; the final update below sets
                        // the display to 0 regardless.
                        fileNameCount--;
                        if(++updateCount>10) 
                            {
                                updateCount = 0;
                                game.display.update_text("voice_count", fileNameCount.ToString());
                            }
                        
                    }else {
                        Debug.LogError("Failed to load voice clip: " + key);  // Otherwise, log the error message
                    }
                }
                
            }
        }
        
        game.display.update_text("voice_count", "0");
        Debug.Log("VOICE FILES - loaded");
        // This counts one finished voice batch, not the number of clips.
        pinAPI.audioLoadProgress++;
    }
}
