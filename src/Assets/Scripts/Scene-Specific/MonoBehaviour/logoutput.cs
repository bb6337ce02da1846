/*
 * Collects Unity log messages through Application.logMessageReceived. It keeps the newest-first
 * text in a 3000-character buffer for an on-screen scroll view and appends each message to a
 * timestamped log file. OnEnable subscribes Log, and OnDisable unsubscribes it before closing the
 * file. Start opens the file, so messages arriving earlier only reach the screen. The L key cycles
 * show_log, which OnGUI reads to pick the panel layout. The buffer, the file and the mode are
 * static and shared by all instances.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Security;

public class logoutput : MonoBehaviour
{


    GUIStyle header = new GUIStyle();
    GUIStyle logwindow = new GUIStyle();
    Texture2D blackTexture;
    Vector2 scrollPosition = Vector2.zero;

    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    void Start()
    {
        if (this.init_logfile() == -1)
        {
            Debug.LogError("Failed to initialize log file.");
        }
    }

    static string log_string = "";
    static string logfile_name = "";
    static int show_log = 0;
    static int log_chars = 3000;
    static StreamWriter logfile = null;
    public void Log(string _log_string, string stack_trace, LogType type)
    {
        // Jumps back to the top, where the newest message is.
        scrollPosition.y = 0;

        // For warnings, errors, asserts and exceptions the trace is prepended first and the
        // message above it, so the message reads before its trace.
        if (type != LogType.Log)
        {
            log_string = stack_trace + "\n" + log_string;
        }

        log_string = _log_string + "\n" + log_string;

        // Keeps the first 3000 characters, which hold the newest messages, and drops the oldest
        // tail.
        if (log_string.Length > log_chars)
        {
            log_string = log_string.Substring(0, log_chars);
        }

        try
        {
            if (logfile != null)
            {
                logfile.WriteLine(_log_string);
                if (type != LogType.Log)
                {
                    logfile.WriteLine(stack_trace);
                }
            }
        }
        catch (Exception e)
        {
            // The writer is dropped before Debug.Log, which calls back into Log. With logfile
            // null, that nested call skips the file and does not loop.
            logfile = null;
            Debug.Log("Unable to write to logfile\n" + e.ToString());
        }
    }

    void OnGUI()
    {

        //Print the logs 
        switch (show_log)
        {
            case 0: // don't print
                {
                    break;
                }
            case 1: // print full errors
                { 
                    logOnScreen(140, 70, 1000, 630, true);
                    break; 
                }
            case 2: // print full logs
                {
                    logOnScreen(140, 70, 1000, 630, false);
                    break;
                }
            case 3: // print window logs
                {
                    logOnScreen(50, 70, 500, 630, false);
                    break;
                }
            case 4: // print window errors
                {
                    logOnScreen(730, 70, 500, 630, false);
                    break;
                }
            case 5: //print bottom logs
                {
                    logOnScreen(140, 500, 1000, 210, false);
                    break;
                }
        }
    }

    /// <summary>
    /// endX and endY are used as the width and height of the view, not as corner positions.
    /// </summary>
    public void logOnScreen(int startX, int startY, int endX, int endY, bool isError)
    {
        //Set background to black
        if (blackTexture == null)
        {
            // The 1x1 black texture is built once and reused as the background for both styles.
            blackTexture = new Texture2D(1, 1);
            blackTexture.SetPixel(0, 0, Color.black);
            blackTexture.Apply();
        }

        //Set style for window header
        header.normal.textColor = Color.white;
        header.fontSize = 40;
        header.alignment = TextAnchor.MiddleCenter;
        header.normal.background = blackTexture;

        // Show label for errors
        if (isError == true)
        {
            GUI.Label(new Rect(0, 10, 1280, 50), "TCM ERROR LOG", header);
        }

        //Set style for log window
        logwindow.normal.background = blackTexture;     //Set background to black
        logwindow.normal.textColor = Color.white;
        logwindow.fontSize = 16;
        logwindow.alignment = TextAnchor.UpperLeft;
        logwindow.wordWrap = true;

        //Initial height is text height. Once text is added it expands.
        float height = logwindow.CalcHeight(new GUIContent(log_string), 1000);

        // The content rect is as tall as the text measured at width 1000, so the view scrolls once
        // the text is taller than endY.
        scrollPosition = GUI.BeginScrollView(new Rect(startX, startY, endX, endY), scrollPosition, new Rect(0, 0, endX, height));
        // TextArea returns the edited text, so keys typed into the panel change the shared buffer.
        log_string = GUI.TextArea(new Rect(0, 0, endX, height), log_string, logwindow);
        GUI.EndScrollView();   
    }

    private Texture2D MakeTex(int width, int height, Color color)
    {
        var pixels = new Color[width * height];
        for (var i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        var result = new Texture2D(width, height);
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }

    /// <summary>
    /// StreamWriter buffers lines, so Close is what flushes the last of them to disk.
    /// </summary>
    public void Close()
    {
        if (logfile != null)
        {
            logfile.Close();
        }
    }

    void Update()
    {
        //Toggle log screens with L key
        if (Input.GetKeyDown("l"))
        {
            // The cycle is 0, 2, 3, 4, 5 and back to 0. Mode 1 is reached only through guiState,
            // and the next press moves it to 2.
            switch (show_log)
            {
                case 0: { show_log = 2; break; }
                case 1: { show_log = 2; break; }
                case 2: { show_log = 3; break; }
                case 3: { show_log = 4; break; }
                case 4: { show_log = 5; break; }
                case 5: { show_log = 0; break; }
            }
        }

        //Scroll up and down log page with Page Up and Page Down keys
        if(Input.GetKeyDown(KeyCode.PageUp))
        {
            // Each press moves the view 100 pixels; any new log message resets it to the top.
            scrollPosition.y -= 100;
        }

        else if (Input.GetKeyDown(KeyCode.PageDown))
        {
            scrollPosition.y += 100;
        }

        //Reset log to the top with Home key
        if (Input.GetKeyDown(KeyCode.Home))
        {
            scrollPosition.y = 0;
        }
    }

    public void guiState(int theState)
    {
        show_log = theState;
    }

    public int init_logfile()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // The name carries the start time to the second. Because the writer appends, two
            // starts in the same second share one file.
            logfile_name = "/game/logs/TCM_unity_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".log";
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            logfile_name = @"c:\TCM_game\logs\TCM_unity_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".log";
        }
        else
        {
            if (Constants.debug_level >= 1)
            {
                Debug.Log("ERROR: OS not recognized");
            }

            // Returns -1 for an unrecognised OS or a file that cannot be opened, and 0 once the
            // writer is open.
            return -1;
        }

        logfile = null;
        try
        {
            // Will append to the existing file
            logfile = new StreamWriter(logfile_name, true);
        }
        catch (Exception e)
        {
            logfile = null;
            Debug.Log("Could not initialize logfile " + logfile_name);
            Debug.Log(e.ToString());
            return -1;
        }

        return 0;
    }

    void OnDisable()
    {
        // Unsubscribing before Close keeps this handler from writing to a closed stream.
        Application.logMessageReceived -= Log;
        this.Close();
    }
}
