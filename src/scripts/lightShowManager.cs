/*
 * Keeps a list of light shows in which only the last one is ticked. play_show resets the given
 * show. If no show is running, or the show at currentShow does not repeat, it replaces the whole
 * list. Otherwise it resumes the current top show and adds the new one above it. currentShow stays
 * 0 in this file, so the repeat check always reads the first show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class lightShowManager {


    //Manage which light shows are running, need to be executed in the order in which they are created
    public static List<LightShow> shows;
    public static bool isShowRunning;
    
    //Total Shows and Current Show
    public static int totalShows;
    public static int currentShow;
    
    static lightShowManager()
    {
        shows = new List<LightShow>();
        isShowRunning = false;
        totalShows=0;
        currentShow=0;
    }

    public static void play_show(LightShow show, byte mask)
    {
        show.reset();

        if (isShowRunning == false)
        {
            shows.Clear();
            shows.Add(show);
            isShowRunning = true;
        }
        else if (shows[currentShow].repeat == true)
        {
            // The new show goes to the end of the list, so tick_ drives it rather than the show
            // that was just resumed.
            shows[shows.Count() - 1].resume();
            shows.Add(show);
        }
        else
        {
            shows.Clear();
            shows.Add(show);
            isShowRunning = true;
        }
    }

    public static void stop_all()
    {
        //Stop all light shows
        while (shows.Count > 0)
        {
            // The loop only ends once the list is empty, so each stop() has to take shows[0] out
            // of the list, as stop_show does.
            shows[0].stop();
        }
        //Reset isShowRunning
        isShowRunning = false;
    }

    public static void stop_show(LightShow show)
    {
        if (shows.Count() == 0)
        {
            return;
        }

        // Every copy is removed, since the same show can be added more than once while a repeating
        // show is running.
        shows.RemoveAll(s => s == show);

        if (shows.Count == 0)
        {
            isShowRunning = false;
        }
    }

    public static void tick_()
    {
        if (shows == null || shows.Count == 0)
        {
            return;
        }

        // Only the newest show advances. The shows below it wait until the ones above are removed.
        shows[shows.Count() - 1].theTick();
    }
}
