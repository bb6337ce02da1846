/*
 * Runs the machine. The constructor registers the controller and then builds the display,
 * settings, hardware, audio, arrows, combos and modes in that order, applying the settings last.
 * Each gameLoop tick drains hardware switch messages into dispatchSwitch, counts down queued
 * events and fires the due ones through handleEvents, then ticks the delays, modes, arrows,
 * combos, light shows and display list. Switches reach modes from the highest priority down and
 * stop at a handler that returns false; events reach every mode from the lowest priority up.
 * Handlers are looked up by name through reflection and cached, and modes leave _modes only
 * through the terminate list or reset, which keeps the modes loaded at boot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

///<summary>
/// The game's controller: vplayer builds it at start and calls gameLoop() 50 times a second.
/// It connects the hardware, holds the settings, players and scores, and hands every switch
/// and event on to the modes that modeConfig.load_modes() puts in _modes.
///</summary>
public class pinballController : modeConfig
{
    //---------------------------
    //----COLORS-----------------
    //---------------------------
    public Color32 TCMblack = new Color32(0, 0, 0, 255);
    /// <summary>
    /// Every color in these groups is fully opaque (alpha 255), and several share a value: TCMred
    /// and TCMredSG are both pure red, and arrowOrange matches arrowColorProgress1.
    /// </summary>
    public Color32 TCMoffwhite = new Color32(240, 235, 220, 255);
    public Color32 TCMwhite = new Color32(255, 255, 255, 255);
    public Color32 TCMyellow = new Color32(255, 255, 0, 255);
    public Color32 TCMred = new Color32(255, 0, 0, 255);
    public Color32 TCMredSG = new Color32(255, 0, 0, 255);
    public Color32 TCMmagenta = new Color32(255, 0, 255, 255);
    public Color32 TCMlightblue = new Color32(100, 180, 255, 255);
    public Color32 TCMgreen = new Color32(0, 255, 0, 255);

    public Color32 arrowColorModeActive = new Color32(255, 255, 255, 255);
    public Color32 arrowColorBuild = new Color32(255, 255, 0, 255);
    public Color32 arrowColorJackpot = new Color32(255, 0, 0, 255);
    public Color32 arrowColorSuper = new Color32(255, 0, 255, 255);
    public Color32 arrowColorBlue = new Color32(0, 0, 255, 255);
    public Color32 arrowLowBlue = new Color32(0, 0, 64, 255);
    public Color32 arrowColorLightBlue = new Color32(0, 190, 255, 255);
    public Color32 arrowColorLock = new Color32(0, 255, 0, 255);
    public Color32 arrowOrange = new Color32(255, 128, 0, 255);
    public Color32 arrowColorCombo = new Color32(0, 255, 200, 255);
    public Color32 arrowColorProgress1 = new Color32(255, 128, 0, 255);
    public Color32 arrowColorProgress2 = new Color32(255, 255, 0, 255);
    public Color32 arrowSaveTimer = new Color32(0, 255, 0, 255);
    public Color32 arrowMBsaveTimer = new Color32(0, 0, 255, 255);
    public Color32 arrowBBQ = new Color32(255, 80, 0, 255);

    public Color32 kitOff = new Color32(0, 0, 0, 255);
    public Color32 kitWhite = new Color32(255, 255, 255, 255);
    public Color32 kitRed = new Color32(255, 0, 0, 255);
    public Color32 kitBlue = new Color32(0, 0, 255, 255);
    public Color32 kitYellow = new Color32(255, 255, 0, 255);
    public Color32 kitMagenta = new Color32(255, 0, 255, 255);
    public Color32 kitOrange = new Color32(255, 128, 0, 255);
    public Color32 kitGreen = new Color32(0, 255, 0, 255);

    //---------------------------
    //----DISPLAY, LIGHTS, MODES-
    //---------------------------
    public videoHelper display;
    public DisplayList displaylist;
    public LightShows lightShows;
    public List<arrow> arrows = new List<arrow>();
    public List<comboObject> combos = new List<comboObject>();
    public List<Mode> _modes = new List<Mode>();
    /// <summary>
    /// Snapshot of _modes taken right after load_modes at boot; reset removes every mode not in
    /// this list, so modes added during a game are dropped while the boot set survives.
    /// </summary>
    List<Mode> coreModes = new List<Mode>();
    /// <summary>
    /// Modes waiting to be removed; they are taken out only in processTerminateList, so a mode can
    /// ask to end from inside its own handler without changing _modes while it is being walked.
    /// </summary>
    List<Mode> terminateList = new List<Mode>();
    /// <summary>
    /// Pending events with their countdown in ticks; every access in this class goes through
    /// lock(eventQueue).
    /// </summary>
    List<Event_> eventQueue = new List<Event_>();
    List<Delayed> delaysBeforeEvent;                    // the timers already set when the event being handled came
    /// <summary>
    /// Rising counter that gives each event its id and each delayed addScore a unique delay name.
    /// </summary>
    int eventId;
    /// <summary>
    /// Maps "TypeFullName.handlerName" to the matching public method, or to null when there is
    /// none, so misses are cached too and each type is reflected over only once per name.
    /// </summary>
    Dictionary<string, MethodInfo> handlerCache = new Dictionary<string, MethodInfo>();

    //---------------------------
    //----SETTINGS---------------
    //---------------------------
    public gameplay_Settings gameplay_settings;
    public price_replay_Settings machine_pricing;
    public Coil_Settings coil_settings;
    public Servo_Settings servo_settings;
    public AV_Settings AV_settings;
    public Game_Audits game_audits;

    public double currentVersion = 1.00;
    public string updateFileName;
    public bool checkMediaFlag;
    public bool gameupdated;

    //---------------------------
    //----PLAYERS AND SCORES-----
    //---------------------------
    public List<Player> players = new List<Player>();
    /// <summary>
    /// Ball number of the game in progress; reset sets it to 0, and advancePlayer raises it after
    /// the last player.
    /// </summary>
    public int ball;
    public int balls_per_game = 3;
    /// <summary>
    /// One-based: 1 is the first player and 0 means no player, so list access always subtracts one.
    /// </summary>
    public int current_player_index;
    public int scoreBase = 10000;
    /// <summary>
    /// Shown as a percentage by getBonusMuxAsString, e.g. 150 becomes "150%".
    /// </summary>
    public int bonusMultiplier;
    public int playfieldMultiplier = 1;
    public bool playfieldMultiplierActive;
    public int playfieldMultiplierTimer;
    public int playfieldMultiplierTimerStart = 30;
    /// <summary>
    /// Only the points added by the playfield multiplier, beyond what the shot alone would score.
    /// </summary>
    public long totalExtraMuxPoints;
    /// <summary>
    /// Whole seconds, added from the stopwatch ticks each time stopStopWatch runs.
    /// </summary>
    public int secondsPerGame;
    public int modesStartedThisGame;
    public int modesCompletedThisGame;
    /// <summary>
    /// toggleRot only flips its sign, so it alternates between +5 and -5.
    /// </summary>
    public float rotationToggle = 5f;
    public double lastDisplayUpdate;
    bool stopWatchRunning;
    /// <summary>
    /// Counts gameLoop ticks while the stopwatch runs; stopStopWatch turns it into seconds by
    /// dividing by 50.
    /// </summary>
    int stopWatchTicks;

    //---------------------------
    //----GAME AND MACHINE STATE-
    //---------------------------
    public bool gameStarted;
    public bool gameJustEnded;
    public bool gamePaused;
    public bool machine_ready;
    public bool menuActive;
    public bool hardware_connected;
    public bool scoring_enabled;
    public bool stuckBall;
    public bool chaseBall;
    public bool chaseDrainCheck;
    public int chaseDrainTimer;
    public int ballsMissing;
    public int num_balls_total = 7;
    public bool allowGameStartWith1BallMissing;
    public bool freeplay;
    public bool valid_game = true;
    public bool checked_game_name;
    public bool countSeconds = true;
    public bool flipperAllowCounter = true;
    public bool modeToggler;
    public bool killOverlayAfterBallStarted;
    public bool modeEndSpeechOverride;
    public bool sallyWaitFor5thBall;
    public bool creditDotFlag;
    public bool showTheCreditDot;
    public bool speakNswitchEnable;
    public bool countdownVoiceEnable;
    public bool countdownSpeakerClockEnable;
    public bool adult_mode;
    public bool tournamentMode;
    public bool riskyBallSaveEnabled;
    public int menuCategoryIndex;
    public int tickerSoundPFmux;
    /// <summary>
    /// Makes sure machine_ready is queued only once, even though audioLoadComplete stays true.
    /// </summary>
    bool audioReadySent;

    //---------------------------
    //----TUNING FROM SETTINGS---
    //---------------------------
    public int tilt_warnings = 3;
    public double tilt_cooldown = 2;
    public double standard_ballsave_time = 10;
    public double standard_MBsave_time = 20;
    public double standard_riskysave_time = 5;
    public double MBshortDivider = 2;
    public double lightGapGrace = 2;
    public double standardBallSearchStartAfter = 15;
    public int ballLaunchTimeoutSeconds;
    public double ball_launch_SS_holdTime = 5;
    public double highScoreEntryTimeout = 30;
    /// <summary>
    /// On a 0-128 scale: updateSettings converts the percentage setting before passing it to
    /// pinAPI.setGI.
    /// </summary>
    public int apronBrightness = 128;
    public int cookModeUnits = 2;
    public double grinderMaxGrindTimeSetting = 600;
    public int grinderMoveMinStored;
    public int grinderStoppedStored;
    public int freezerPamClosed;
    public int freezerPamOpen;
    /// <summary>
    /// Servo angles in the order release, ball 1 load, ball 2 load, ball 3 load, pass through;
    /// updateSettings replaces these defaults with the servo settings.
    /// </summary>
    public int[] indexDegreesStored = new int[] { 47, 60, 80, 100, 120 };
    public int hookLockSpotted;
    public int pamShotsToStart;
    public int countdownVoiceStartsAt = 10;
    public int comboSingleTimerStart = 4;
    public int comboChainTimerStart = 6;
    public int modesToLightExtraBall;
    public int howManyLoopCombosToHoldMultiplier;
    public int shotPromptsTarget = 3;
    /// <summary>
    /// Main volume on the 0-20 main_volume scale, not the 0-10 mix levels.
    /// </summary>
    public byte volume = 5;
    public float musicMixLevel = 1f;

    /// <summary>
    /// Static so that appends from every thread calling errorLogger are serialized on one object.
    /// </summary>
    static readonly object errorLock = new object();

    public pinballController()
    {
        // Registered before anything else is built, so the objects created below can already reach
        // the controller through staticVars.
        staticVars.setGameContoller(this);

        //---display
        vplayer driver = UnityEngine.Object.FindObjectsOfType<vplayer>()[0];
        // Uses the first vplayer found; with none in the scene, indexing [0] throws and
        // construction fails.
        display = new videoHelper(driver, this);
        displaylist = new DisplayList(this);

        //---settings and audits
        gameplay_settings = (gameplay_Settings)new gameplay_Settings().Load("", "game_settings");
        // Load returns the base settings type, so each result is cast back; all five settings
        // objects share the "game_settings" folder, while audits go to "audits".
        machine_pricing = (price_replay_Settings)new price_replay_Settings().Load("", "game_settings");
        coil_settings = (Coil_Settings)new Coil_Settings().Load("", "game_settings");
        servo_settings = (Servo_Settings)new Servo_Settings().Load("", "game_settings");
        AV_settings = (AV_Settings)new AV_Settings().Load("", "game_settings");
        game_audits = (Game_Audits)new Game_Audits("_game_audits.json").Load("", "audits");

        //---hardware
        hardware_connected = pinAPI.connect(this);
        // The RGB bank range runs from 0 to the last light index, e.g. light_count 100 gives banks
        // 0..99.
        pinAPI.setRGBbanks(0, (byte)(LightConfig.light_count - 1));
        rgbMode.game = this;
        rgbMode.connectRGB();
        if (driver.sendTCPdebug)
        {
            messageTCP.connectTCP();
        }
        coilControl.createCoils();
        coilControl.apply_settings(this);
        SwitchConfig.initializeSwitches2024production(this);     // boot scan 1
        // Polls switches 0 through 95 one at a time after the initialization scan.
        for (int i = 0; i < 96; i++)
        {
            pinAPI.pollSwitchState(i);                            // boot scan 2
        }

        //---audio
        audioHelper.attach(this);
        audioHelper.manager.linkit(this);
        audioSFXFiles.load_all_sfx(this);
        audioVoiceFiles.load_all_voice(this);
        audioMusicFiles.load_all_music(this);
        // Loading finishes later: gameLoop polls audioLoadComplete and queues machine_ready once
        // it is true.
        pinAPI.audioFileLoadingStarted = true;

        //---lights, shots and scores
        lightShows = new LightShows();
        // Builds 23 arrows with ids 50-72. canCombo is true for i = 0-3, 7-9, 11 and 12, and the
        // fifth argument is i only below 11, else -1; for example i = 8 gives (58, 8, …, 8, true),
        // and i = 12 gives (62, 12, …, -1, true).
        for (int i = 0; i < 23; i++)
        {
            bool canCombo = (i < 4) || (i > 6 && i < 10) || i == 11 || i == 12;
            arrows.Add(new arrow((byte)(50 + i), i, 1.0f, this, i < 11 ? i : -1, canCombo));
        }
        combos.Add(new comboObject("lowLeftCombo", this));
        combos.Add(new comboObject("lowRightCombo", this));
        combos.Add(new comboObject("upLeftCombo", this));
        combos.Add(new comboObject("upRightCombo", this));
        highscoreHandler.load_scores();

        //---modes
        load_modes(this);
        // Sorted before coreModes copies the list, so the boot snapshot is already in dispatch
        // order.
        sortModes();
        coreModes.AddRange(_modes);

        // Runs last because it drives the GI, the servos, the sound manager and the camera, all of
        // which are set up above.
        updateSettings();
    }

    //------------------------------------------------------------
    // GAME LOOP: one 20ms tick, called from vplayer.FixedUpdate
    //------------------------------------------------------------
    public void gameLoop()
    {
        IDictionary<string, int> message;
        // Drains every waiting hardware message before anything else runs, so switch handlers see
        // this tick's switch changes before the events and timers do.
        while ((message = pinAPI.getMessage()) != null)
        {
            foreach (KeyValuePair<string, int> pair in message)
            {
                // Only these two keys are switch edges; their value is the switch number, which is
                // turned back into a name for the handler lookup.
                if (pair.Key == "_active" || pair.Key == "_inactive")
                {
                    dispatchSwitch(SwitchConfig.getSwitchName((byte)pair.Value), pair.Value, pair.Key);
                }
            }
        }

        lock (eventQueue)
        {
            // Counts down in ticks: callEvent("x", 2) stores 100, so after 100 gameLoop calls the
            // timer reaches 0 and handleEvents fires it.
            foreach (Event_ e in eventQueue)
            {
                e.timer -= 1;
            }
        }
        handleEvents();
        delaySystem.dispatch_delays();
        // Iterates a copy, so a mode_tick that adds or ends a mode does not break the loop.
        foreach (Mode mode in _modes.ToArray())
        {
            mode.mode_tick();
        }
        foreach (arrow a in arrows)
        {
            a.arrowTick();
        }
        foreach (comboObject c in combos)
        {
            c.comboTick();
        }
        lightShowManager.tick_();
        displaylist.tick();
        if (stopWatchRunning)
        {
            stopWatchTicks++;
        }
        // Removes the modes that asked to end during this tick's events, delays or mode ticks.
        processTerminateList();

        //---3rd boot pass: the audio is loaded
        if (pinAPI.audioLoadComplete && !audioReadySent)
        {
            audioReadySent = true;
            callEvent("machine_ready");
        }
        // One-shot flag: it is cleared before the update starts, so the update runs once per
        // request.
        if (checkMediaFlag)
        {
            checkMediaFlag = false;
            machinemode.machine_update_starting();
        }
    }

    //------------------------------------------------------------
    // SWITCHES
    //------------------------------------------------------------
    public void key2Switch(string switchName, string edge)
    {
        // Keyboard path: stores 1 or 0 in Warden.keystates for the switch, then takes the same
        // dispatch route as a hardware edge.
        int number = SwitchConfig.getSwitchNumber(switchName);
        Warden.keystates[number] = (edge == "_active") ? 1 : 0;
        dispatchSwitch(switchName, number, edge);
    }

    // highest priority first; a handler that returns false has used the switch and stops the rest.
    // sw_any goes to every mode the switch reaches, after its own handler let it pass
    // (troughMode's sw_any settles on the shooter and troughjam it also handles by name).
    // While the service menu is up the buttons belong to it.
    void dispatchSwitch(string name, int number, string edge)
    {
        // The handler name is built from the switch name and edge, e.g. "sw_" + name + "_active".
        int state = (edge == "_active") ? 1 : 0;
        string handlerName = "sw_" + name + edge;
        foreach (Mode mode in _modes.ToArray())
        {
            // While menuActive is set, modes whose name does not begin with "menu" (ignoring case)
            // receive neither the named handler nor sw_any.
            if (menuActive && !mode.Name.StartsWith("menu", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            MethodInfo handler = findHandler(mode, handlerName);
            // Only a bool false stops dispatch, and the stopping mode does not get sw_any either;
            // true, a void handler (null) or no handler at all lets the switch go on.
            if (handler != null && invoke(handler, mode, null) is bool passOn && !passOn)
            {
                break;
            }
            mode.sw_any(number, name, state);
        }
        // Modes that a switch handler asked to end are removed before the next switch or event
        // arrives.
        processTerminateList();
    }

    public int getSwitchState(string name)
    {
        // Name to number through SwitchConfig, then the current state from pinAPI.
        return pinAPI.getSwitchState(SwitchConfig.getSwitchNumber(name));
    }

    public byte getSwitchNumber(string name)
    {
        return SwitchConfig.getSwitchNumber(name);
    }

    MethodInfo findHandler(Mode mode, string handlerName)
    {
        string key = mode.GetType().FullName + "." + handlerName;
        MethodInfo method;
        if (!handlerCache.TryGetValue(key, out method))
        {
            // Takes the first public instance method with that name and at most one parameter; the
            // result, even null, is stored under the key.
            method = mode.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == handlerName && m.GetParameters().Length <= 1);
            handlerCache[key] = method;
        }
        return method;
    }

    //------------------------------------------------------------
    // EVENTS
    //------------------------------------------------------------
    public void callEvent(string evt, double timer = 0, string msg = null)
    {
        lock (eventQueue)
        {
            // The delay in seconds becomes ticks at 50 per second, e.g. 0.5 gives 25; eventId++
            // gives each event a distinct id.
            eventQueue.Add(new Event_(eventId++, evt, timer * 50.0, msg));
        }
    }

    // dispatch every queued event now, also those queued by the handlers
    public void handleEvents()
    {
        // Caps one call at 10000 events, so handlers that keep queueing due events cannot loop
        // forever.
        int guard = 0;
        while (guard++ < 10000)
        {
            Event_ next;
            lock (eventQueue)
            {
                // Among due events, the earliest queued goes first; one queued with timer 0 by a
                // handler fires within this same call.
                next = eventQueue.FirstOrDefault(e => e.timer <= 0);
                if (next == null)
                {
                    return;
                }
                // Taken out of the queue under the lock before any handler runs, so handlers can
                // call callEvent without interference.
                eventQueue.Remove(next);
            }
            // lowest priority first: the system modes (machineMode last of all) clean up after the game modes
            delaysBeforeEvent = delaySystem.delays.ToList();
            try
            {
                // OrderBy is stable, so modes of equal priority keep their _modes order; a mode
                // added by a handler does not get the event being handled.
                foreach (Mode mode in _modes.OrderBy(m => m.Priority).ToArray())
                {
                    MethodInfo handler = findHandler(mode, "evt_" + next.evt);
                    if (handler != null)
                    {
                        // A one-parameter handler receives the event message (null if none was
                        // given); a parameterless one gets no arguments.
                        invoke(handler, mode, handler.GetParameters().Length == 1 ? new object[] { next.msg } : null);
                    }
                }
            }
            finally
            {
                // Cleared even when a handler throws, so a later reset outside event handling
                // cannot use a stale snapshot.
                delaysBeforeEvent = null;
            }
        }
    }

    public void removeAllEvents()
    {
        lock (eventQueue)
        {
            eventQueue.Clear();
        }
    }

    public void callDisplayEvent(string name)
    {
        // Calls "dis_" + name on every mode that has it, in _modes order; unlike switches, no
        // return value stops it.
        foreach (Mode mode in _modes.ToArray())
        {
            MethodInfo handler = findHandler(mode, "dis_" + name);
            if (handler != null)
            {
                invoke(handler, mode, null);
            }
        }
    }

    // a handler's own exception, not the reflection wrapper, goes up to vplayer
    object invoke(MethodInfo handler, Mode mode, object[] parameters)
    {
        try
        {
            return handler.Invoke(mode, parameters);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the handler's own exception with its original stack trace; the return below
            // is never reached.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            return null;
        }
    }

    public void highscore_finished()
    {
        callEvent("highscore_ended");
    }

    public void match_global_finished()
    {
        callEvent("match_ended");
    }

    //------------------------------------------------------------
    // MODES
    //------------------------------------------------------------
    public void add_mode(Mode mode, bool callStarted = true, int priority = -1)
    {
        // -1 keeps the priority the mode already has.
        if (priority > -1)
        {
            mode.Priority = priority;
        }
        _modes.Add(mode);
        // Re-sorted from highest to lowest priority on every add, so switch dispatch and mode
        // ticks see the new mode in its place at once.
        sortModes();
        if (callStarted)
        {
            // mode_started runs after the mode is already in _modes.
            mode.mode_started();
        }
    }

    void sortModes()
    {
        // stable: equal priorities keep the order they were added in
        List<Mode> sorted = _modes.OrderByDescending(m => m.Priority).ToList();
        _modes.Clear();
        _modes.AddRange(sorted);
    }

    public void addToTerminateList(string modeName)
    {
        // Queues every mode with that name, each only once; nothing is removed until
        // processTerminateList runs.
        foreach (Mode mode in _modes)
        {
            if (mode.Name == modeName && !terminateList.Contains(mode))
            {
                terminateList.Add(mode);
            }
        }
    }

    void processTerminateList()
    {
        while (terminateList.Count > 0)
        {
            Mode mode = terminateList[0];
            terminateList.RemoveAt(0);
            // mode_stopped runs only if the mode was still in _modes, so a mode already removed
            // (for example by reset) is not stopped twice.
            if (_modes.Remove(mode))
            {
                mode.mode_stopped();
            }
        }
    }

    public void balls_missing()
    {
        // Walks a copy, so a mode may end or add modes from balls_missing.
        foreach (Mode mode in _modes.ToArray())
        {
            mode.balls_missing();
        }
    }

    // back to no game: players, scores, the modes added during it, its timers, lamps; attract starts again when asked.
    // The timers that the handlers of the event calling reset have just set (the end-of-game saves) still run.
    public void reset(bool toAttract)
    {
        // Inside an event handler this is the snapshot from before the handlers ran; otherwise
        // every current timer is removed.
        List<Delayed> gameDelays = delaysBeforeEvent ?? delaySystem.delays.ToList();
        delaySystem.delays.RemoveAll(d => gameDelays.Contains(d));
        lightShowManager.stop_all();
        displaylist.clearDisplayList();
        foreach (Mode mode in _modes.ToArray())
        {
            // Only modes added after boot are removed and stopped; boot modes stay and get
            // mode.reset() below instead.
            if (!coreModes.Contains(mode))
            {
                _modes.Remove(mode);
                mode.mode_stopped();
            }
        }
        // Pending terminations are dropped because the modes they point to are either gone or are
        // boot modes that stay.
        terminateList.Clear();
        foreach (arrow a in arrows)
        {
            a.modeHandlerOff();
            a.bbqOff();
            a.rainbowOff();
        }
        foreach (comboObject c in combos)
        {
            c.clear();
        }

        players.Clear();
        ball = 0;
        current_player_index = 0;
        gameStarted = false;
        gamePaused = false;
        scoring_enabled = false;
        bonusMultiplier = 0;
        playfieldMultiplier = 1;
        playfieldMultiplierActive = false;
        playfieldMultiplierTimer = 0;
        totalExtraMuxPoints = 0;
        secondsPerGame = 0;
        modesStartedThisGame = 0;
        modesCompletedThisGame = 0;
        stopWatchRunning = false;
        stopWatchTicks = 0;
        countSeconds = true;
        flipperAllowCounter = true;

        // Runs after the counters are cleared, so each remaining mode resets against a no-game
        // state.
        foreach (Mode mode in _modes.ToArray())
        {
            mode.reset();
        }
        if (toAttract)
        {
            // Only queued here; attract starts when the event is handled.
            callEvent("start_attract");
        }
    }

    //------------------------------------------------------------
    // PLAYERS, BALLS AND SCORES
    //------------------------------------------------------------
    public Player addPlayer()
    {
        // Four players at most; a fifth call returns null and adds nobody.
        if (players.Count == 4)
        {
            return null;
        }
        // Names count from one, e.g. the third player added is "PLAYER 3".
        Player p = new Player("PLAYER " + (players.Count + 1));
        players.Add(p);
        return p;
    }

    // only the last player, only on ball 1; returns its number or 0
    public int removePlayer()
    {
        if (ball != 1 || players.Count < 2)
        {
            return 0;
        }
        // Returns the number of the removed player: with 3 players it returns 3, and a current
        // index of 3 is pulled back to 2.
        int removed = players.Count;
        players.RemoveAt(players.Count - 1);
        if (current_player_index > players.Count)
        {
            current_player_index = players.Count;
        }
        return removed;
    }

    public void advancePlayer()
    {
        current_player_index++;
        // Wraps after the last player and moves to the next ball, e.g. with 2 players index 2
        // becomes 1 and ball goes from 1 to 2.
        if (current_player_index > players.Count)
        {
            current_player_index = 1;
            ball++;
        }
    }

    // extra ball: the same player plays the same ball again
    public void shootAgain()
    {
        // Needs a current player: with index 0, the lookup at -1 throws.
        players[current_player_index - 1].shootagain += 1;
    }

    public int getCurrentPlayer()
    {
        return current_player_index;
    }

    public int getCurrentPlayerIndex()
    {
        return current_player_index - 1;
    }

    public int getPlayerCount()
    {
        return players.Count;
    }

    public int getCurrentBall()
    {
        return ball;
    }

    public long getPlayerScore(int playerNumber)
    {
        // Player numbers are one-based, like current_player_index.
        return players[playerNumber - 1].score;
    }

    public void addScore(long points, double delay = 0, bool useMultiplier = true)
    {
        if (delay > 0)
        {
            // Schedules the same call with no delay; the name takes a fresh eventId so it does not
            // clash with other pending addScore delays.
            delaySystem.delay("addScore" + eventId++, "pinballController", delay, new AnonDelayedHandler(() => addScore(points, 0, useMultiplier)));
            return;
        }
        // With no current player (index 0), points are dropped.
        if (current_player_index < 1)
        {
            return;
        }
        // The multiplier applies only while active and above 1: 1000 points at 3X adds 2000 to
        // totalExtraMuxPoints and 3000 to the score.
        bool multiplied = useMultiplier && playfieldMultiplierActive && playfieldMultiplier > 1;
        if (multiplied)
        {
            totalExtraMuxPoints += points * (playfieldMultiplier - 1);
            points *= playfieldMultiplier;
        }
        players[current_player_index - 1].score += points;
        display.update_current_score(multiplied);
        replaycontrolmode.checkReplayScore();
    }

    public void addEarnedCredits(int n)
    {
        coindropmode.creditInc(n);
    }

    public string convertScore(long score)
    {
        // Adds group separators with no decimals, e.g. 1234567 becomes "1,234,567" when the
        // current culture groups with commas.
        return score.ToString("#,##0");
    }

    public string getBonusMuxAsString()
    {
        return bonusMultiplier + "%";
    }

    public string getPlayfieldMuxAsString()
    {
        return playfieldMultiplier + "X";
    }

    // mode timers shrink with each win down to a floor
    public int calculateSeconds(int start, int wins, int step, int min)
    {
        // Falls by step per win but never below min: start 30, step 5, min 10 gives 15 after 3
        // wins and 10 after 5.
        return Math.Max(min, start - wins * step);
    }

    public string parseCurrentPlayer(string playerName, string topName)
    {
        // "YOU" is replaced by the player name only in a multiplayer game; every other name, and
        // "YOU" in a one-player game, passes through.
        if (topName == "YOU" && players.Count > 1)
        {
            return playerName;
        }
        return topName;
    }

    public void startStopWatch()
    {
        stopWatchRunning = true;
    }

    public void stopStopWatch()
    {
        if (stopWatchRunning)
        {
            // Integer division drops partial seconds: 149 ticks add 2 seconds. Calling it while
            // stopped just clears the counters.
            secondsPerGame += stopWatchTicks / 50;
        }
        stopWatchRunning = false;
        stopWatchTicks = 0;
    }

    //------------------------------------------------------------
    // DISPLAY HELPERS
    //------------------------------------------------------------
    public void displayUpdateTimeCheck()
    {
        lastDisplayUpdate = Time.GetTime();
    }

    public void toggleRot()
    {
        rotationToggle = -rotationToggle;
    }

    public void drawTimer(int seconds, int y)
    {
        // The same number is drawn at x 85 and x 1195 at the given height.
        display.baseTextChunky("timer_left", TCMoffwhite, TCMred, -10, 0, 8, seconds.ToString(), 85, y, 0, "TCM_1", "center");
        display.baseTextChunky("timer_right", TCMoffwhite, TCMred, -10, 0, 8, seconds.ToString(), 1195, y, 0, "TCM_1", "center");
    }

    // bottom line of the menus: what BACK, the flippers and START do
    public void contextControls(string back, string leftRight, string start)
    {
        display.baseTextFlat("context_back", TCMyellow, -20, 0, 3, back, 200, 690, 0, 0, 1999, "center");
        display.baseTextFlat("context_flippers", TCMyellow, -20, 0, 3, leftRight, 640, 690, 0, 0, 1999, "center");
        display.baseTextFlat("context_start", TCMyellow, -20, 0, 3, start, 1080, 690, 0, 0, 1999, "center");
    }

    // one menu row at height y: label on the left, value and its unit on the right
    public void drawItem(bool editing, int y, string label, string value, string type)
    {
        display.baseTextFlat("item_label_" + y, TCMoffwhite, -20, 0, 4, label, 100, y, 0, 0, 1999, "left");
        // The value turns green only when editing and only on the row at y 145; names include y,
        // so each row keeps its own text items.
        display.baseTextFlat("item_value_" + y, editing && y == 145 ? TCMgreen : TCMyellow, -20, 0, 4, value, 900, y, 0, 0, 1999, "right");
        display.baseTextFlat("item_type_" + y, TCMoffwhite, -20, 0, 4, type, 920, y, 0, 0, 1999, "left");
    }

    public void drawItemLight(bool editing, int y, string label, string extras)
    {
        // Here the label, not a value, turns green while editing, on any row.
        display.baseTextFlat("item_label_" + y, editing ? TCMgreen : TCMoffwhite, -20, 0, 4, label, 100, y, 0, 0, 1999, "left");
        display.baseTextFlat("item_type_" + y, TCMoffwhite, -20, 0, 4, extras, 920, y, 0, 0, 1999, "left");
    }

    public void drawItemNoType(bool editing, int y, string label, string value)
    {
        display.baseTextFlat("item_label_" + y, TCMoffwhite, -20, 0, 4, label, 100, y, 0, 0, 1999, "left");
        display.baseTextFlat("item_value_" + y, editing && y == 145 ? TCMgreen : TCMyellow, -20, 0, 4, value, 1180, y, 0, 0, 1999, "right");
    }

    public void Debug(string text)
    {
        display.Text(text);
    }

    //------------------------------------------------------------
    // SETTINGS
    //------------------------------------------------------------
    // copy the settings into the values the modes read, and apply them to the hardware and sound
    public void updateSettings()
    {
        // Each cast must match the type boxed in the setting's value, or it throws.
        balls_per_game = (int)gameplay_settings.balls_per_game.value;
        tilt_warnings = (int)gameplay_settings.tilt_warnings_max.value;
        tilt_cooldown = (double)gameplay_settings.tilt_cooldown.value;
        standard_ballsave_time = (double)gameplay_settings.ball_save_timer.value;
        standard_MBsave_time = (double)gameplay_settings.MB_save_timer.value;
        standard_riskysave_time = (double)gameplay_settings.risk_save_timer.value;
        standardBallSearchStartAfter = (double)gameplay_settings.ball_search_time.value;
        ball_launch_SS_holdTime = (double)gameplay_settings.ball_launch_hold.value;
        allowGameStartWith1BallMissing = gameplay_settings.allow_1_ball_missing.value == "YES";
        // Converts percent to the 0-128 scale before sending it: 50 gives 64 and 100 gives 128.
        apronBrightness = (int)gameplay_settings.apron_brightness.value * 128 / 100;
        pinAPI.setGI(24, (byte)apronBrightness);
        highScoreEntryTimeout = (double)gameplay_settings.highScoreTimeout.value;
        ballLaunchTimeoutSeconds = (int)gameplay_settings.ballLaunchTimeout.value;
        cookModeUnits = (int)gameplay_settings.cookModeUnitsIndex.value;
        grinderMaxGrindTimeSetting = (double)gameplay_settings.grinderMaxGrindTime.value;
        hookLockSpotted = (int)gameplay_settings.captiveBallSpotted.value;
        pamShotsToStart = (int)gameplay_settings.pamShotsSpotted.value;
        countdownVoiceEnable = gameplay_settings.countdownVoice.value != "NEVER";
        // "NEVER" turns the countdown start into 0; any other choice is parsed from its text, e.g.
        // "10" gives 10.
        countdownVoiceStartsAt = gameplay_settings.countdownVoiceFrom.value == "NEVER" ? 0 : int.Parse(gameplay_settings.countdownVoiceFrom.value.ToString());
        countdownSpeakerClockEnable = gameplay_settings.speakerClock.value != "NEVER";
        comboChainTimerStart = (int)gameplay_settings.combo_chain_time.value;
        modesToLightExtraBall = (int)gameplay_settings.lightExtraBallModes.value;
        howManyLoopCombosToHoldMultiplier = (int)gameplay_settings.combosToHoldMultiplier.value;
        adult_mode = gameplay_settings.adult_mode.value == "YES";
        tournamentMode = gameplay_settings.tournamentModeSetting.value == "YES";
        riskyBallSaveEnabled = gameplay_settings.riskyBallEnabled.value == "YES";
        stuckBall = (int)gameplay_settings.stuck_ball.value == 1;
        playfieldMultiplierTimerStart = (int)gameplay_settings.pfMuxTimerMinimum.value;

        freezerPamClosed = (int)servo_settings.freezerClosed.value;
        freezerPamOpen = (int)servo_settings.freezerOpen.value;
        grinderMoveMinStored = (int)servo_settings.grinderMoveMin.value;
        grinderStoppedStored = (int)servo_settings.grinderStopped.value;
        // Built in the same order as the default indexDegreesStored: release, three ball loads,
        // pass through.
        indexDegreesStored = new int[] {
            (int)servo_settings.indexRelease.value, (int)servo_settings.indexBall1Load.value,
            (int)servo_settings.indexBall2Load.value, (int)servo_settings.indexBall3Load.value,
            (int)servo_settings.indexBallPassThrough.value };
        // Called after the servo values above are stored.
        doorMode.getDoorServoSettings();
        hookLockMode.getLockPositions();

        freeplay = machine_pricing.free_play.value;

        volume = (byte)AV_settings.main_volume.value;
        speakNswitchEnable = AV_settings.speakNswitch.value;
        showTheCreditDot = AV_settings.showCreditDot.value;
        // Levels 0-10 become 0.0-1.0, e.g. music level 8 gives 0.8.
        musicMixLevel = (int)AV_settings.music_level.value / 10f;
        SoundManager manager = audioHelper.manager;
        manager.voiceMasterVolume = (int)AV_settings.voice_level.value / 10f;
        manager.sfxMasterVolume = (int)AV_settings.sfx_level.value / 10f;
        manager.musicMasterVolume = (int)AV_settings.music_level.value / 10f;
        manager.ambienceMasterVolume = (int)AV_settings.ambience_level.value / 10f;
        manager.duckEnabled = AV_settings.music_voice_duck.value == "YES";
        manager.duckLevel = (int)AV_settings.music_voice_duck_level.value / 10f;
        // Passes the 0-20 main volume, not a 0-10 level, on to the sound manager.
        setVolume(volume);
        updateCamera();
    }

    // after a USB import: keep the imported settings and use them
    public void save_settings()
    {
        // Writes all five settings objects but not the audits, then applies them to the coils and
        // everything updateSettings drives.
        gameplay_settings.Save("", "game_settings");
        machine_pricing.Save("", "game_settings");
        coil_settings.Save("", "game_settings");
        servo_settings.Save("", "game_settings");
        AV_settings.Save("", "game_settings");
        coilControl.apply_settings(this);
        updateSettings();
    }

    public void resetGameSettings()
    {
        // Fresh objects carry the constructor defaults; save_settings then writes them over the
        // stored files and applies them. Audits are left as they are.
        gameplay_settings = new gameplay_Settings();
        machine_pricing = new price_replay_Settings();
        coil_settings = new Coil_Settings();
        servo_settings = new Servo_Settings();
        AV_settings = new AV_Settings();
        save_settings();
    }

    public void setVolume(byte v)
    {
        audioHelper.manager.setVolume(v);
    }

    public void updateCamera()
    {
        Camera cam = Camera.main;
        Vector3 pos = cam.transform.position;
        // Offsets of -100..100 become -1..1 world units on x and y.
        pos.x = (int)AV_settings.cameraXpos.value / 100f;
        pos.y = (int)AV_settings.cameraYpos.value / 100f;
        cam.transform.position = pos;
        // Zoom is a percentage dividing a base size of 3.6: 100% gives 3.6, 150% gives 2.4
        // (closer), 50% gives 7.2.
        cam.orthographicSize = 3.6f * 100f / (int)AV_settings.cameraZoom.value;
    }

    //------------------------------------------------------------
    // SYSTEM
    //------------------------------------------------------------
    // called from the serial receive thread too: plain file writes only
    public void errorLogger(string msg, bool critical = false)
    {
        // The log folder depends on the OS, with one file for critical errors and one for the
        // rest.
        string folder = RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "/game/audits/" : @"c:\TCM_game\audits\";
        string file = folder + (critical ? "critical_error_log_TCM.txt" : "error_log_TCM.txt");
        lock (errorLock)
        {
            try
            {
                // Each line is a local timestamp plus the message; a failed write goes to the
                // Unity console instead of throwing.
                File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("ERROR LOG NOT WRITTEN: " + e.Message);
            }
        }
        // Set after every call, whether or not the write succeeded.
        creditDotFlag = true;
    }

    public string Bash(string cmd)
    {
        ProcessStartInfo info = new ProcessStartInfo("/bin/bash");
        // The whole command goes to bash as one -c argument; only standard output is captured.
        info.ArgumentList.Add("-c");
        info.ArgumentList.Add(cmd);
        info.RedirectStandardOutput = true;
        info.UseShellExecute = false;
        using (Process process = Process.Start(info))
        {
            // Reads all output before WaitForExit, so a full output pipe cannot block the child
            // while this thread waits.
            string result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return result;
        }
    }

    public bool checkForUSBMediaMounted()
    {
        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            // True as soon as any drive's name contains "/game/media"; false if none does.
            if (drive.Name.Contains(@"/game/media"))
            {
                return true;
            }
        }
        return false;
    }
}
