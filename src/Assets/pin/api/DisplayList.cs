/*
 * Plays a looping list of display items, each a name, a clean-loop flag and a flag for setting it
 * as the video base. runDisplayList picks the start index and calls nextDisplayItem, which fires
 * the item's display event and then waits. Once the base video has loaded, startFrameCounter turns
 * its length into 20 ms game frames. tick counts those frames and moves on when they run out,
 * wrapping to the first item after the last.
 */
using System;
using System.Collections.Generic;

// for when video is only 10 or 12 times we can call the next display event instead of starting compelety over again
//generic way to break lag up
public class DisplayList
{
    pinballController game;
    bool frameCounterActive;
    int frameCounter;
    /// <summary>
    /// Index of the next item to show, already advanced past the one now playing.
    /// </summary>
    int displayIndex;
    /// <summary>
    /// Item count captured by runDisplayList; items added later are not reached until it runs
    /// again.
    /// </summary>
    int displayTotal;
    string currentDisplay;
    List<Tuple<string, bool, bool>> displayItems = new List<Tuple<string, bool, bool>>();
    int displayFramesTotal;
    /// <summary>
    /// Frames taken off a non-clean-loop item's count, so the switch to the next item happens that
    /// many ticks earlier.
    /// </summary>
    int videoLagFrames;
    /// <summary>
    /// Set by nextDisplayItem so that startFrameCounter acts only once per item; other calls do
    /// nothing.
    /// </summary>
    bool waitingForBaseLoad;
    bool cleanLoop;

    public DisplayList(pinballController game)
    {
        this.game = game;
        frameCounterActive = false;
        frameCounter = 0;
        displayIndex = 0;
        displayTotal = 0;
        displayFramesTotal = 0;
        videoLagFrames = 7;       // was between 5 and 7 for iversion
    }

    public void tick()      // 20ms ticks use ths for frame array sync
    {
        // this would be a counter for the video frames
        if (frameCounterActive && !game.display.getBasePauseState())
        {
            frameCounter += 1;
            if( frameCounter >= displayFramesTotal)
            {
                frameCounter = 0;
                nextDisplayItem();
            }
        }
    }

    public void startFrameCounter()
    {
        if(waitingForBaseLoad)
        {
            waitingForBaseLoad = false;
            double videoLength = game.display.get_video_base_length();
            if (videoLength == 0)
            {
                videoLength = 4.0;
                game.display.Text("________________________DISPLAY LIST: Bad timecode, using default: 4");
            }
            // Example: 2.5 s gives 125 frames, and without clean loop 125 - 7 = 118 ticks, about
            // 2.36 s. A video of 7 frames or fewer leaves a count of zero or less, so the next
            // counted tick moves on at once.
            displayFramesTotal = convertVideoLength(videoLength);   // get the video video_base_length
            if (!cleanLoop)
            {
                displayFramesTotal -= videoLagFrames;
            }
            frameCounterActive = true;
            return;
        }
    }

    public void nextDisplayItem()
    {
        if (displayItems.Count == 0)
        {
            game.display.Text("Something kept running DISPLAY LIST error: No items in list");
            clearDisplayList();
            return;
        }

        currentDisplay = displayItems[displayIndex].Item1;
        cleanLoop = displayItems[displayIndex].Item2;
        if (displayItems[displayIndex].Item3)
        {
            game.display.videoBase(currentDisplay);
        }

        game.callDisplayEvent(currentDisplay);
        waitingForBaseLoad = true;
        frameCounterActive = false;
        frameCounter = 0;
        displayIndex++;
        // Wrapping at displayTotal makes the list repeat until clearDisplayList is called.
        if (displayIndex == displayTotal)
        {
            displayIndex = 0;
        }
    }

    public void clearDisplayList()
    {
        frameCounterActive = false;
        displayItems.Clear();
        displayIndex = 0;
        displayTotal = 0;
        currentDisplay = null;
        displayFramesTotal = 0;
}

    // only bassed game frames  use for video base
    public int convertVideoLength(double length)
    {
        // converts the on screen length to game frames
        int fullseconds = (int) length;
        double part = ((length - fullseconds) * 50);
        int frames = fullseconds * 50 + (int)part;
        return frames;
    }

    public void addDisplayList(string theName, bool cleanLoop = false, bool auto = true)
    {
        displayItems.Add(new Tuple<string, bool, bool>(theName, cleanLoop, auto));
    }

    public void runDisplayList(int startAt = -1)
    {
        if(startAt == -1)
        {
            displayIndex = 0;
        }
        else
        {
            if (startAt < displayItems.Count)
            {
                displayIndex = startAt;
            } else
            {
                displayIndex = 0;
            }
        }
        displayTotal = displayItems.Count;
        nextDisplayItem();
    }

    /// <summary>
    /// Restarts the current item's count; returns false when no count is running, such as while
    /// waiting for the base load.
    /// </summary>
    public bool resetTimer()
    {
        if(frameCounterActive)
        {
            frameCounter = 0;
            return true;
        }
        return false;
    }
    
}
