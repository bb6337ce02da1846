/*
 * Runs a two-stage timed mode. First comes a chase, where a moving window of lit shots must be hit
 * a set number of times. Then comes a feed, where lit LED rows drain one at a time as listed
 * switches are hit, followed by a timed door bonus. The constructor builds the row and switch
 * tables, then either starts the chase or, if this player reached the feed on an earlier attempt,
 * jumps straight to the feed. mode_tick drives the countdown, the chase movement and a small LED
 * state machine (bloodState), while grandpaPhase gates which switch, door and display handling
 * applies. Every path ends in checkWinCondition or evt_ball_ending, which score totals, store
 * per-player restart state and terminate the mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class grandpaMode : Mode
{
    // game variables
    pinballController game = null;
    public bool modestarted = false;
    /// <summary>
    /// Phase values set in this class: 1 chase, 2 victim caught with the door prompt pending, 4
    /// door/build window or a shutdown pending, 5 feed, 99 drain finished, 10 door bonus. Case 3 is
    /// handled but does nothing.
    /// </summary>
    int grandpaPhase;
    string player_name;

    /// <summary>
    /// Mode record loaded in the constructor; addModeScore overwrites modeTopScore and modeTopName
    /// once the current total passes the record.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set the first time the record is passed; endGrandpaMode only stores a new top score when
    /// this is true.
    /// </summary>
    bool modeScoreBeatFlag = false;
    string modeTopName = "";
    long modeTopScore = 0;
    int modeTotalScore = 0;

    /// <summary>
    /// Pulse direction for bloodState 2: true means the top row is brightening, false means it is
    /// dimming.
    /// </summary>
    bool bloodFillDir = true;

    /// <summary>
    /// Ticks counted within the current second; 50 ticks make one counted second in mode_tick.
    /// </summary>
    int secondsTick = 0;
    /// <summary>
    /// Time allotted for the current phase; the door prompt derives its own shorter time from it.
    /// </summary>
    int secondsStart = 0;
    /// <summary>
    /// Visible countdown; the mode's outcome is decided when it passes below zero.
    /// </summary>
    int secondsCounter = 0;
    /// <summary>
    /// Gates the countdown only; chase movement and LED animation keep running while it is false.
    /// </summary>
    bool timerActive = false;

    /// <summary>
    /// Index into grandpaRows of the row currently being filled, pulsed or drained; rows below it
    /// are the lit ones.
    /// </summary>
    int bloodTopRow = 0;
    /// <summary>
    /// Rows drained in this feed, shown as progress against startingBloodLevel - 2.
    /// </summary>
    int bloodRowCount = 0;
    /// <summary>
    /// Next row to repaint red while bloodState is 99.
    /// </summary>
    int bloodRefillRow = 0;
    /// <summary>
    /// LED state machine run by mode_tick: 0 idle, 1 filling, 2 pulsing the top row, 10 draining
    /// one row, 15 draining the last rows after a win, 99 repainting rows red.
    /// </summary>
    int bloodState = 0;
    int bloodFillTimer = 0;
    int bloodFillColor = 0;
    /// <summary>
    /// Scored once when the feed starts; the yellow build arrows raise it by 200,000 or 300,000 per
    /// hit during the door prompt.
    /// </summary>
    int bloodSuckedValue = 150000;
    /// <summary>
    /// Running sum of per-switch feed points; sendModeTotals reports it and adds it to the score on
    /// top of the per-switch points already scored.
    /// </summary>
    int bloodSuckedTotal = 0;

    /// <summary>
    /// A non-zero count is what modeWasWon treats as a win.
    /// </summary>
    int totalVictimsSucked = 0;

    int playerIndex = 0;

    /// <summary>
    /// LED indices for each row, filled from index 0 upward; it has 21 rows and is kept
    /// index-aligned with switchListRow.
    /// </summary>
    List<byte[]> grandpaRows = new List<byte[]>();
    /// <summary>
    /// Switches that currently score during the feed; sw_any only checks whether a name is present.
    /// </summary>
    Dictionary<string, int> bloodSwitches = new Dictionary<string, int>();

    /// <summary>
    /// Rebuilds the live set with all 30 names; Clear runs first because Dictionary.Add throws on a
    /// key that is already present.
    /// </summary>
    void fillSwitchList()
    {
        bloodSwitches.Clear();
        bloodSwitches.Add("left_outlane", 2);
        bloodSwitches.Add("left_inlane", 1);
        bloodSwitches.Add("right_inlane", 1);
        bloodSwitches.Add("right_outlane", 2);
        bloodSwitches.Add("sling_right_switch", 1);
        bloodSwitches.Add("sling_left_switch", 1);
        bloodSwitches.Add("left_front_scoop", 2);
        bloodSwitches.Add("freeze_target_bottom", 2);
        bloodSwitches.Add("right_trap_ball", 3);
        bloodSwitches.Add("freeze_target_top", 3);
        bloodSwitches.Add("freeze_target_middle", 2);
        bloodSwitches.Add("spinner", 1);
        bloodSwitches.Add("standup_B", 1);
        bloodSwitches.Add("drop_target", 1);
        bloodSwitches.Add("standup_Q", 1);
        bloodSwitches.Add("left_middle_scoop_entry", 2);
        bloodSwitches.Add("left_sneakback", 4);
        bloodSwitches.Add("captive_ball_rollover", 1);
        bloodSwitches.Add("captive_ball_opto", 1);
        bloodSwitches.Add("left_ramp_2", 1);
        bloodSwitches.Add("left_orbit", 2);
        bloodSwitches.Add("left_loop", 3);
        bloodSwitches.Add("back_left_standup", 2);
        bloodSwitches.Add("left_ramp_1", 2);
        bloodSwitches.Add("door_opto", 1);
        bloodSwitches.Add("back_right_standup", 2);
        bloodSwitches.Add("right_ramp_1", 2);
        bloodSwitches.Add("right_loop", 3);
        bloodSwitches.Add("right_ramp_2", 2);
        bloodSwitches.Add("right_orbit", 2);
    }

    /// <summary>
    /// For each row of grandpaRows, the switch names that stop scoring once that row is drained;
    /// empty lists drain no switches.
    /// </summary>
    List<List<string>> switchListRow = new List<List<string>>();
    /// <summary>
    /// Switches taken out of play this feed; hitting one feeds the nag counter in sw_any.
    /// </summary>
    List<string> deadSwitches = new List<string>();
    /// <summary>
    /// Moves a row's switch names from the live set to the dead list; names that appear in no row
    /// list, such as the lanes and slings, stay live for the whole feed.
    /// </summary>
    void removeSwitchesAtIndex(int index)
    {
        // An out-of-range index only writes a console message and changes nothing.
        if (index >= 0 && index < switchListRow.Count)
        {
            foreach (string switchName in switchListRow[index])
            {
                bloodSwitches.Remove(switchName);
                deadSwitches.Add(switchName);
            }
        }
        else
        {
            Console.WriteLine("Invalid index.");
        }
    }

    /// <summary>
    /// Points per live switch hit, also added to bloodSuckedTotal.
    /// </summary>
    int perSwitchValue = 0;

    /// <summary>
    /// Hits counted toward the next row drain; reset to 0 each time a drain is triggered.
    /// </summary>
    int switchesPerLine = 0;
    int switchesPerLineTarget = 0;
    /// <summary>
    /// Nine sound names played in shuffled order; sw_any reshuffles after all nine have played.
    /// </summary>
    List<string> sucks = new List<string>();
    int suckPointer = 0;
    /// <summary>
    /// Accumulated twice: from the seconds left when the feed starts and again when the door bonus
    /// starts.
    /// </summary>
    int speedBonusPoints = 0;
    int speedBonus = 0;
    /// <summary>
    /// Door-bonus award; mode_tick lowers it each second while grandpaPhase is 10.
    /// </summary>
    int superBonus = 0;

    /// <summary>
    /// Counts dead-switch hits; every third one triggers the red-switches warning.
    /// </summary>
    int switchNag = 0;

    /// <summary>
    /// Status line shown with the totals when the mode is lost; each phase change rewrites it to
    /// that phase's instruction.
    /// </summary>
    string failReason = "MAKE WHITE SHOTS";

    /// <summary>
    /// General illumination level during the feed, moved 14 per row and clamped to 0–255 by setGI.
    /// </summary>
    int giBloodBright = 255;
    /// <summary>
    /// Row index the fill climbs to; read from the player record, which modeWasWon resets to 18 and
    /// setRestartState sets to the row reached.
    /// </summary>
    int startingBloodLevel = 0;

    /// <summary>
    /// Sets up a fresh run: records, timers, row and switch tables, chase tuning from the win
    /// count, then either the chase or an immediate feed.
    /// </summary>
    public grandpaMode(pinballController game) : base(game, 100, typeof(grandpaMode).ToString(), "game")
    {
        game.modesStartedThisGame++;

        // Used both as the record holder's name and when matching the current player against the
        // top name.
        player_name = "PLAYER " + game.getCurrentPlayer().ToString();

        modeScoreObject = highscoreHandler.getModeScoreObject("GRANDPA");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

        winStatusString = "TOTAL WINS: " + game.logicMode.grandpaWins.ToString();

        // Per-player data is read by index here and written back by modeWasWon and
        // setRestartState.
        playerIndex = game.getCurrentPlayerIndex();
        startingBloodLevel = game.players[playerIndex].grandpaStartingBloodLevel;

        this.game = game;
        modestarted = true;
        audioHelper.fadeStop();

        modeTotalScore = 0;
        // Quiets the rest of the game while the mode runs; endGrandpaMode reverses the selection
        // pause, LCD state and insert painting.
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        pinAPI.led_color("grandpa", 255, 255, 255, 1, true);
        pinAPI.led_color("door_mode_square", 255, 255, 255, 1, true);
        game.display.videoSplash("grandpaModeStart", 100, 0.25, false, true);

        timerActive = false;
        // Chase time from calculateSeconds; secondsCounter starts one higher because the first
        // decrement only happens after a full second of ticks.
        secondsStart = game.calculateSeconds(60, game.logicMode.grandpaWins, 5, 45);
        secondsCounter = secondsStart + 1;
        speedBonus = secondsStart;
        // Marks that this mode voices its own ending; setWinState plays its own end speech.
        game.modeEndSpeechOverride = true;
        totalVictimsSucked = 0;

        audioHelper.speechRange("grandpa_start_", 4, false, false, false);

        // Row tables are built pairwise so grandpaRows[i] and switchListRow[i] describe the same
        // row; removeSwitchesAtIndex relies on that alignment.
        grandpaRows.Add(new byte[] { 15, 17, 19 });
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new byte[] { 14, 18 });
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new byte[] { 10, 11, 13, 28, 21, 20 });
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new byte[] { 12 });
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new byte[] { 9, 29, 27, 26, 25, 22 });
        switchListRow.Add(new List<string>() { "left_ramp_2" });
        grandpaRows.Add(new byte[] { 30, 33, 34, 35, 38, 24, 23 });
        switchListRow.Add(new List<string>() { "freeze_target_middle" });
        grandpaRows.Add(new byte[] { 8, 31, 36, 37 });
        switchListRow.Add(new List<string>() { "left_orbit", "spinner" });
        grandpaRows.Add(new byte[] { 7, 32, 39 });
        switchListRow.Add(new List<string>() { "freeze_target_top"});
        grandpaRows.Add(new byte[] { 6, 40, 41 });
        switchListRow.Add(new List<string>() { "right_trap_ball", "right_ramp_2"});
        grandpaRows.Add(new byte[] { 5, 54, 53, 42 });
        switchListRow.Add(new List<string>() { "standup_Q", "captive_ball_rollover"});
        grandpaRows.Add(new byte[] { 56, 55, 52, 51, 43, 44 });
        switchListRow.Add(new List<string>() { "drop_target", "left_middle_scoop_entry", "right_orbit" });
        grandpaRows.Add(new byte[] { 57, 50, 48, 45 });
        switchListRow.Add(new List<string>() { "standup_B" });
        grandpaRows.Add(new byte[] { 58, 49, 46 });
        switchListRow.Add(new List<string>() { "left_sneakback" });
        grandpaRows.Add(new byte[] { 59, 47 });
        switchListRow.Add(new List<string>() { "right_loop" });
        grandpaRows.Add(new byte[] { 72, 60 });
        switchListRow.Add(new List<string>() { });
        grandpaRows.Add(new byte[] { 4, 71, 73, 61 });
        switchListRow.Add(new List<string>() { "back_left_standup" , "left_loop" });
        grandpaRows.Add(new byte[] { 3, 70, 74, 75, 62 });
        switchListRow.Add(new List<string>() { "left_ramp_1","right_ramp_1" ,"back_right_standup"});
        grandpaRows.Add(new byte[] { 2, 69, 63 });
        switchListRow.Add(new List<string>() { "door_opto"});
        grandpaRows.Add(new byte[] { 1, 64 });
        switchListRow.Add(new List<string>() { });
        grandpaRows.Add(new byte[] { 0, 65 });
        switchListRow.Add(new List<string>() { });
        grandpaRows.Add(new byte[] { 68, 67, 66 });
        switchListRow.Add(new List<string>() { });

        // Builds suck_0 to suck_8 and shuffles them so consecutive switch hits vary their sound.
        for (int i = 0; i < 9; i++)
        {
            sucks.Add("suck_" + i);
        }
        sucks.Shuffle();

        // Door bonus grows with wins: 0 wins gives 7,500,000, 2 wins gives 22,500,000.
        superBonus = (game.logicMode.grandpaWins + 1) * 7500000;

        // Chase tuning by win count. With 0 wins: chase value 1,000,000, switch target 2, 12,500
        // per switch. With 2 wins: 2,000,000, target 4, 37,500 per switch.
        chaseValue = 1000000 + game.logicMode.grandpaWins * 500000;
        chaseCounterTarget = 2 + game.logicMode.grandpaWins;
        // The speed booster lowers the number of catches needed; startGrandpaChase then adds one
        // more.
        chaseCounterTarget -= game.logicMode.modSpeedBooster;
        switchesPerLineTarget = 2 + game.logicMode.grandpaWins;
        perSwitchValue = (game.logicMode.grandpaWins + 1) * 12500;

        // The grandpa character drains a row on every live switch and adds 5,000 per switch, so
        // with 0 wins each hit is worth 17,500.
        if (game.logicMode.getCharacter() == "grandpa")
        {
            switchesPerLineTarget = 1;
            perSwitchValue += 5000;

            game.basegamemode.changeScoreModifier("GRANDPA FAST SWITCHES");
        }

        // grandpaGotSuck is set when a feed begins and cleared only on a win, so a player who
        // reached the feed before resumes there and skips the chase.
        if(game.players[playerIndex].grandpaGotSuck == false)
        {
            
            if (game.logicMode.getCharacter() == "grandpa")
            {
                game.display.splashTextChunky("cookBonusA", game.TCMyellow, game.TCMblack, 0, 7, "GRANDPA", 640, 540, 0, 2.7, 1999, "center");
                game.display.splashTextChunky("cookBonusB", game.TCMyellow, game.TCMblack, 0, 7, "CHARACTER BONUS: FAST SWITCHES", 640, 630, 4, 2.7, 1999, "center");
            }


            // The countdown only starts after the 3.5 s intro video; the chase itself starts
            // moving at once.
            delaySystem.delay("first_video", Name, 3.5, delegate ()
            {  
                timerActive = true;
                game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore); 
                update_display();                    
            });
            grandpaPhase = 1;
            startGrandpaChase(true);
            audioHelper.playMusicChannel("grandpa_env_m", 1.0f, 1.0f, true);
            delaySystem.delay("firstMusicRamp", Name, 4.0, delegate ()
            {
                firstMusicRamp();
            });
        }
        else
        {
            // Jumped path: startTheFeed skips the shake and light-show stop it would do after a
            // chase.
            startTheFeed(jumpedHere: true);
        }
    }

    

    /// <summary>
    /// Status text for the chase and door phases; evt_refresh_status_screen re-runs it for phases
    /// 1, 2 and 4.
    /// </summary>
    void updateGrandpaInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS CATCH VICTIM", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
    }
    /// <summary>
    /// Status text for the feed and door bonus, refreshed for phases 5 and 10.
    /// </summary>
    void updateGrandpaInfoPhase2()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(0, "RED SWITCHES DRAIN BLOOD", 2);
        game.statusmode.addInfoDetail(1, "DARK AREAS DO NOT SCORE", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
    }

    /// <summary>
    /// Called every tick: countdown first, then chase movement, then one step of the LED state
    /// machine.
    /// </summary>
    public override void mode_tick()
    {
        // Counting also waits on the game's own seconds and flipper flags, so pauses elsewhere
        // stop this clock too.
        if (timerActive == true && game.countSeconds == true && game.flipperAllowCounter == true)
        {
            if (++secondsTick == 50)
            {
                secondsTick = 0;
                // The check runs on -1, so the displayed 0 lasts a full second before the outcome
                // is decided.
                if (--secondsCounter == -1)
                {
                    checkWinCondition();
                }
                else
                {
                    // During the door bonus each second costs 200,000 while the bonus is positive;
                    // 15 seconds can remove at most 3,000,000.
                    if (grandpaPhase == 10)
                    {
                        if (superBonus > 0)
                        {
                            superBonus -= 200000;
                        }
                        else
                        {
                            superBonus = 0;
                        }
                        updateSuperBonusText();
                    }
                    audioHelper.countdown(secondsCounter, 10, true);
                    updateTimerText();
                }
            }
        }

        // Chase movement runs whenever chaseActive is set, independent of timerActive.
        if (chaseActive == true)
        {
            // The window steps every chaseTimerStart ticks; moveShots may overwrite chaseTimer
            // with a doubled pause at either end.
            if (--chaseTimer == 0)
            {
                chaseTimer = chaseTimerStart;
                moveShots();
            }

            // 99 means the rotating top prompt is off; update_display for the chase sets it to 0
            // with a 75-tick interval.
            if (topPromptWhich != 99)
            {
                if (--topPromptTimer == 0)
                {
                    topPromptTimer = 75;
                    topPrompt();
                }
            }
        }

        //blood flow
        switch (bloodState)
        {
            case 0:

                break;

            // Fill: each tick adds 42, capped at 255, so a row takes 7 ticks (42, 84 ... 252, then
            // 255) before the next row begins.
            case 1:
                bloodFillColor += 42;
                if (bloodFillColor > 255)
                {
                    bloodFillColor = 255;
                }
                drawbloodRow(bloodTopRow, (byte)bloodFillColor);
                if (bloodFillColor == 255)
                {
                    // Stops when bloodTopRow equals startingBloodLevel, so that row is never
                    // filled here; it becomes the pulsing row of state 2. With level 18, rows 0–17
                    // light and row 18 pulses.
                    if (++bloodTopRow == startingBloodLevel)
                    {
                        bloodState = 2;
                        bloodFillTimer = 5;
                        bloodFillDir = false;
                        giBloodBright = 255;
                    }
                    else
                    {
                        bloodFillColor = 0;
                        // GI is stepped up per filled row; setGI clamps it, and it is reset to 255
                        // once the fill completes.
                        giBloodBright += 14;
                    }
                    setGI(giBloodBright);
                }
                break;

            // Pulse: every 5 ticks the top row moves 42 toward full or off, reversing at each end,
            // so one swing takes about 35 ticks.
            case 2:
                if (--bloodFillTimer == 0)
                {

                    bloodFillTimer = 5;
                    if (bloodFillDir == true)
                    {
                        bloodFillColor += 42;
                        if (bloodFillColor > 255)
                        {
                            bloodFillColor = 255;
                            bloodFillDir = false;
                        }
                        drawbloodRow(bloodTopRow, (byte)bloodFillColor);
                    }
                    else
                    {
                        bloodFillColor -= 42;
                        if (bloodFillColor < 0)
                        {
                            bloodFillColor = 0;
                            bloodFillDir = true;
                        }
                        drawbloodRow(bloodTopRow, (byte)bloodFillColor);
                    }
                }  
                break;

            // Drain: the top row fades as grey from 255 by 20 per tick; after 13 ticks it goes
            // below zero, is cleared, and the next row down becomes the top.
            case 10:
                bloodFillColor -= 20;
                if (bloodFillColor < 0)
                {
                    bloodFillColor = 0;
                    drawbloodRow(bloodTopRow, 0);
                    bloodFillDir = false;
                    bloodFillColor = 255;
                    bloodRowCount++;
                    // Reaching row 2 ends the feed: bloodDrainingComplete runs and state 15 clears
                    // rows 2, 1 and 0.
                    if (--bloodTopRow == 2) 
                    {
                        updateSwitchNeed(false,true);
                        bloodState = 15;
                        bloodDrainingComplete();
                    }
                    else
                    {
                        // Kills the switches of the row just cleared. With level 18, the first
                        // drain clears row 18 (empty list); the second clears row 17, taking
                        // door_opto out of play.
                        removeSwitchesAtIndex(bloodTopRow + 1);
                        bloodState = 2;
                        updateSwitchNeed(false,true);
                        // Landing on rows 13 and 8 each adds 15 seconds.
                        switch (bloodTopRow)
                        {
                            case 8:
                            case 13:
                                secondsCounter += 15;
                                break;
                        }
                    }
                    // GI dims 14 for each drained row, down to the 0 floor in setGI.
                    giBloodBright -= 14;
                    setGI(giBloodBright);
                }
                else
                {
                    drawbloodRow(bloodTopRow, (byte)bloodFillColor, (byte)bloodFillColor, (byte)bloodFillColor);
                }
                break;

            // Final drain after the feed: the same fade is applied row by row until row 0 is
            // cleared, then the machine goes idle.
            case 15:
                bloodFillColor -= 20;
                if (bloodFillColor < 0)
                {
                    bloodFillColor = 0;
                    drawbloodRow(bloodTopRow, 0);
                    bloodFillDir = false;
                    bloodFillColor = 255;
                    if (--bloodTopRow < 0)
                    {
                        bloodState = 0;
                    }
                }
                else
                {
                    drawbloodRow(bloodTopRow, (byte)bloodFillColor, (byte)bloodFillColor, (byte)bloodFillColor);
                }
                break;

            // Repaint: one row per tick is drawn pure red from bloodRefillRow until reaching
            // bloodTopRow, which then resumes pulsing.
            case 99:
                drawbloodRow(bloodRefillRow, 255, 0, 0);
                if (++bloodRefillRow == bloodTopRow)
                {
                    bloodState = 2;
                    bloodFillTimer = 5;
                    bloodFillDir = false;
                }
                else
                {
                    bloodFillColor = 0;
                }
                break;

        }
    }

    //--- switches and other events
    void firstMusicRamp()
    {
        // The ambience track plays over the music for 19 s, then fades out while the music returns
        // to full level.
        audioHelper.playAmbienceChannel("grandpa_ramp_2", 1f, 1f, false);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1.0f);
        delaySystem.delay("resumeGrandpaMusic", Name, 19.0, delegate()
        {            
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(1f, 1f);
        });
    }

    /// <summary>
    /// Maps the nine chase positions to arrow indices; position 4 is arrow 10, the arrow the door
    /// prompts light.
    /// </summary>
    List<int> grandpaLoc = new List<int>(){
        0, 1, 8, 9, 10, 11, 12, 2, 3
    };

    /// <summary>
    /// Width of the lit chase window; it shrinks by one per catch, down to 2.
    /// </summary>
    int chaseSize = 4;

    /// <summary>
    /// Starts or restarts the chase: opens the door, picks a random direction and start position,
    /// and sets the step speed from the win count.
    /// </summary>
    void startGrandpaChase(bool firstTime)
    {        
        grandpaPhase = 1;
        game.lightShows.bloodSidesBeat.play(2, true);
        game.doorMode.doorScoopAutoKick = false;
        chaseSound = 1;

        game.logicMode.giFade(5, 255, -1.0, 255, false);
        
        game.doorMode.changeDoor("open", true);
        chaseActive = true;
        chaseDir = UnityEngine.Random.Range(0, 2) == 0;
        chaseSize = 4;
        // Random.Range with int arguments excludes the maximum, so the window starts at position
        // 1, 2 or 3 and never touches an end.
        chaseBase = UnityEngine.Random.Range(1, 8 - chaseSize);
        // Step interval: 100 ticks at 0 wins, 5 fewer per win, never below 20.
        chaseTimerStart = 100 - (game.logicMode.grandpaWins * 5);
        if (chaseTimerStart < 20)
        {
            chaseTimerStart = 20;
        }
        chaseTimer = 20; //fast first chase

        game.lightShows.bloodYellow.play();
        chaseCounter = 0;
        // Adds one to the target set in the constructor. With 0 wins and no booster, three catches
        // are needed.
        chaseCounterTarget++;

        rgbMode.setFade("topper", 25, true, game.kitYellow, game.kitOff);
        rgbMode.setFade("speakers", 25, true, game.kitOff, game.kitYellow);

        updateGrandpaInfoPhase1();
    }
    /// <summary>
    /// Start position of the next window, indexed by the position just hit; every entry keeps the
    /// shrunken window within positions 0–8.
    /// </summary>
    List<int> chaseChain = new List<int>(){
        1, 5, 2, 3, 4, 1, 4, 5, 4
    };
    bool chaseDir = true;

    /// <summary>
    /// Turns off the current window, shifts it one position, and relights it with hit handlers.
    /// </summary>
    void moveShots()
    {
        for(int i = 0; i < chaseSize; i++)
        {            
            game.arrows[grandpaLoc[chaseBase+i]].modeHandlerOff();
        }

        if (chaseDir == true)
        {
            chaseBase++;
            // The window bounces at either end, where base + size reaches 9 or base reaches 0, and
            // the pause there is doubled.
            if (chaseBase + chaseSize == 9)
            {
                chaseDir = false;
                chaseTimer = chaseTimerStart * 2;
            }
        }
        else
        {
            chaseBase--;
            if (chaseBase == 0)
            {
                chaseDir = true;
                chaseTimer = chaseTimerStart * 2;
            }
        }

        // Recomputed every move: true only when the next catch completes the chase and the window
        // includes arrow 10; the door scoop handler then skips its manual kick.
        doorIsFinalShot = false;

        for (int i = 0; i < chaseSize; i++)
        {
            // Each hit calls advanceChase1 with the shot index; advanceChase1 uses that index as a
            // chase position 0–8 into shotValue and chaseChain.
            game.arrows[grandpaLoc[chaseBase+i]].modeHandler(game.arrowColorModeActive, "pulsing", 1, new arrowHandler((shot, p1, p2) => advanceChase1(shot)), true, chaseBase+i);
            game.arrows[grandpaLoc[chaseBase+i]].setHandlerFlash(game.arrowColorBlue);
            if (chaseCounter == chaseCounterTarget - 1 && grandpaLoc[chaseBase + i] == 10)
            {
                doorIsFinalShot = true;
            }
        }

    }

    int chaseBase = 0;
    int chaseTimerStart = 50;
    int chaseTimer = 0;
    int chaseCounterTarget = 0;
    int chaseCounter = 0;

    int chaseValue = 0;

    int topPromptTimer = 0;
    int topPromptWhich = 99;
    /// <summary>
    /// Rotates the top text every 75 ticks: chase value, then the sneak-shot hint, then the
    /// speed-boost line only when the booster is active.
    /// </summary>
    void topPrompt()
    {
        switch (topPromptWhich)
        {
            case 0:
                game.display.update_chunky_color("nextValue", game.TCMoffwhite);
                game.display.update_chunky_text("nextValue", "NEXT CHASE BONUS: " + game.convertScore(chaseValue));
                topPromptWhich = 1;
                break;
            case 1:
                game.display.update_chunky_color("nextValue", game.TCMmagenta);
                game.display.update_chunky_text("nextValue", "SNEAK SHOT ADVANCES BONUS");
                pinAPI.blinkLight("left_flipper_sneak",game.arrowColorSuper, 3, 1, true);
                if (game.logicMode.modSpeedBooster > 0)
                {
                    topPromptWhich = 2;
                }
                else
                {
                    topPromptWhich = 0;
                }
                break;
            case 2:
                game.display.update_chunky_text("nextValue", "SPEED BOOST ACTIVE");
                topPromptWhich = 0;
                break;
        }
    }

    int chainNext = 0;

    bool chaseActive = false;

    int chaseVideo = 1;
    int chaseSound = 1;

    /// <summary>
    /// Handles a hit on a lit chase shot: scores it, adds time, and either finishes the chase or
    /// schedules the next, smaller window.
    /// </summary>
    void advanceChase1(int whichShot)
    {
        // Stopping movement here keeps moveShots from relighting the window while the hit sequence
        // plays out.
        chaseActive = false;

        chainNext = whichShot;
        pinAPI.led_disable("left_flipper_sneak");

        //chase points        
        int points = shotValue[whichShot]*(5-chaseSize);
        points += chaseValue;
        audioHelper.playSFX("grandpaChase" + chaseSound, -1, false, 1.0f, 0.5f);
        secondsCounter += 10;
        // The chase sound climbs grandpaChase1 to grandpaChase4 and then stays at 4.
        if (++chaseSound > 4){ chaseSound = 4; }
        chaseCounter++;        
        // The caught path gets the raw points and applies its own multiplier before scoring.
        if (chaseCounter == chaseCounterTarget)
        {
            startCaughtDoorPrompt(points, whichShot);
        }
        else
        {
            game.display.videoSplash("grandpa_chased" + chaseVideo, 100, 0, false, true);
            audioHelper.playSFX("chaseYell" + chaseVideo, -1, false, 1.0f, 0.5f);
            if (++chaseVideo > 2) { chaseVideo = 1;}
            

            game.display.splashTextChunky("chased", game.TCMyellow, game.TCMblack, 0, 14, "VICTIM CHASED!", 640, 125, 0);
            game.display.addAnimatedText(new textAnimate(game, "chased", "chunky", 640, 125, 4, 4, "shake", "chainStart"), "splash");

            game.display.splashTextChunky("chaseValue", game.TCMyellow, game.TCMblack, 0, 18, game.convertScore(points), 640, 580, 2);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue", "chunky", 640, 580, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2, true);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue", "chunky", 640, 580, 6, 6, "shake", "chainEnd"), "splash");


            addModeScore(points,0.3,true);

            // The old window blinks without handlers for 0.4 s, so further hits on it do nothing.
            for (int i = 0; i < chaseSize; i++)
            {
                game.arrows[grandpaLoc[chaseBase + i]].modeHandlerOff();
                game.arrows[grandpaLoc[chaseBase + i]].modeSet(this, game.arrowColorModeActive, "blinking", 1, false);
            }
            delaySystem.delay("advance2", Name, 0.4, delegate()
            {
                advanceChase2();
            });
        }
    }
    /// <summary>
    /// Sets up the next chase round: clears the old window, speeds up, narrows, reverses, and
    /// resumes after half a second.
    /// </summary>
    void advanceChase2()
    {
        for (int i = 0; i < chaseSize; i++)
        {
            game.arrows[grandpaLoc[chaseBase + i]].modeOff();            
        }

        // The interval drops by 5 per catch; since it starts at a multiple of 5, it stops at 20.
        if (chaseTimerStart > 20)
        {
            chaseTimerStart -= 5;
        }

        // The first step of the new round comes after only 20 ticks.
        chaseTimer = 20;
        game.lightShows.bloodYellow.play();

        chaseSize--;
        if (chaseSize < 2)
        {
            chaseSize = 2;
        }

        chaseDir = !chaseDir;

        // The new window starts from chaseChain at the position just hit; it is lit on the next
        // moveShots step.
        chaseBase = chaseChain[chainNext];
        update_display();
        delaySystem.delay("nextChase", Name, 0.5, delegate ()
        {
            chaseActive = true;
            timerActive = true;
        });

    }

    /// <summary>
    /// Clamps the GI level to 0–255 before passing it on, since giBloodBright can drift past either
    /// end.
    /// </summary>
    void setGI(int level)
    {
        if (level < 0)
        {
            level = 0;
        }
        if (level > 255)
        {
            level = 255;
        }
        game.logicMode.giSetBrightness(level);        
    }

    /// <summary>
    /// Extra score from catching on the door position; startTheFeed shows it and treats non-zero as
    /// the instant path.
    /// </summary>
    int instantValue = 0;
    bool doorIsFinalShot = false;

    /// <summary>
    /// Ends the chase on the final catch. A catch on position 4 goes straight to shutdown; any
    /// other position opens the door-and-build prompt.
    /// </summary>
    void startCaughtDoorPrompt(int points, int whichShot)
    {
        timerActive = false;
        
        // Catch points are multiplied by wins + 2: 1,500,000 at 0 wins scores 3,000,000.
        points = points * (game.logicMode.grandpaWins + 2);
        for (int i = 0; i < chaseSize; i++)
        {
            game.arrows[grandpaLoc[chaseBase + i]].modeHandlerOff();
            game.arrows[grandpaLoc[chaseBase + i]].modeSet(this, game.arrowColorModeActive, "blinking", 1, false);
        }
        lightShowManager.stop_all();
        // Position 4 is arrow 10, so a final catch there skips the door prompt and also scores
        // four times the points, five times in total.
        if (whichShot == 4)
        {
            instantValue = points * 4;
            addModeScore(points + instantValue, 0.3, true);
            grandpaPhase = 4;
            shutdown();
        }
        else
        {
            
            rgbMode.setFade("topper", 50, true, game.kitYellow, game.kitOff);
            rgbMode.setFade("speakers", 50, true, game.kitOff, game.kitYellow);

            audioHelper.playSFX("chaseCaughtClip");
            game.display.videoSplash("grandpa_chase_caught", 100, 0, false, true);


            game.display.splashTextChunky("chased", game.TCMyellow, game.TCMblack, 0, 14, "VICTIM CAUGHT!", 640, 125, 0);
            game.display.addAnimatedText(new textAnimate(game, "chased", "chunky", 640, 125, 4, 4, "shake", "chainStart"), "splash");

            game.display.splashTextChunky("chaseValue", game.TCMyellow, game.TCMblack, 0, 18, game.convertScore(points), 640, 580, 2);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue", "chunky", 640, 580, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2, true);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue", "chunky", 640, 580, 6, 6, "shake", "chainEnd"), "splash");


            addModeScore(points,0.3,true);

            // Phase 2 covers the 1.5 s before the prompt lights; phase 4 is set once the door
            // arrow is live.
            grandpaPhase = 2;
            delaySystem.delay("doorPrompt", Name, 4.0, delegate()
            {                
                update_display();
            });
            delaySystem.delay("startCaughtDoorPrompt2", Name, 1.5, delegate ()
            {
                startCaughtDoorPrompt2();
            });

            failReason = "DOOR STARTS SUCK";
        }
            // Runs for both the instant and prompt paths.
            game.logicMode.giFade(15, 255, -1.0, 255, false);
        
    }

    /// <summary>
    /// Turns off the chase window and plays the door prompt show; insta skips lighting the door and
    /// build arrows.
    /// </summary>
    void startCaughtDoorPrompt2(bool insta = false)
    {
        game.lightShows.doorPrompt.play(2, true); 
        for (int i = 0; i < chaseSize; i++)
        {
            game.arrows[grandpaLoc[chaseBase + i]].modeOff();
        }

        if (insta == false)
        {
            delaySystem.delay("startCaughtDoorPrompt3", Name, 0.5, delegate ()
            {
                startCaughtDoorPrompt3();
            });
        }
    }

    /// <summary>
    /// Lights the door (arrow 10) and the two build arrows, then gives the player a third of the
    /// chase time.
    /// </summary>
    void startCaughtDoorPrompt3()
    {
        audioHelper.playSFX("drippingSound", 8, true);

        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 2, false);
        pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 2, 1, true);

        game.arrows[0].modeHandler(game.arrowColorBuild, "blinking", 3, new AnonDelayedHandler(feedBuildValueA), false);
        game.arrows[3].modeHandler(game.arrowColorBuild, "blinking", 3, new AnonDelayedHandler(feedBuildValueB), false);

        // With 60 chase seconds this gives 20. The -25 tick start adds half a second before the
        // first decrement.
        secondsCounter = secondsStart / 3;
        secondsTick = -25;
        timerActive = true;
        game.doorMode.doorScoopAutoKick = false;
        grandpaPhase = 4;
    }

    /// <summary>
    /// Adds to the suck value scored at feed start; the value splash only shows if the video splash
    /// is accepted.
    /// </summary>
    void feedBuildValue(int theValue, string whichSFX)
    {
        bloodSuckedValue += theValue;

        if(game.display.videoSplash("grandpa_build_suck", 90, 0, false, true))
        {
            game.display.splashTextChunky("chaseValueX1", game.TCMyellow, game.TCMblack, 0, 16, "NEW SUCK VALUE", 640, 200, 0);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue1", "chunky", 640, 200, 1, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);

            game.display.splashTextChunky("chaseValueX2", game.TCMoffwhite, game.TCMblack, 0, 18, game.convertScore(bloodSuckedValue), 640, 520, 0);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue2", "chunky", 640, 520, 1, 100, "zoom", "chainStart"), "splash").setScaleTime(0.4, true);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue2", "chunky", 640, 520, 6, 6, "shake", "chainEnd"), "splash");
        }

        audioHelper.playSFX("jackpot_build_SFX");
    }

    void feedBuildValueA()
    {
        feedBuildValue(200000, "suckBuildLeft");
    }
    void feedBuildValueB()
    {
        feedBuildValue(300000, "suckBuildRight");
    }

    /// <summary>
    /// Pauses the hook lock and asks the game to wait for balls to settle; evt_shutdown_complete
    /// continues with the big show when grandpaPhase is 4.
    /// </summary>
    void shutdown()
    {
        game.hookLockMode.hookLockPause(true);
        game.hookLockMode.captiveBallHookAdvance(false);
        timerActive = false;
        audioHelper.stopSFX(8);
        lightShowManager.stop_all();
        game.logicMode.shutdown_start("grandpaShutdownWait");
    }
    
    /// <summary>
    /// Door scoop: in the door prompt it starts the shutdown, in the door bonus it awards the
    /// bonus, and otherwise it may request a manual kick.
    /// </summary>
    public bool evt_mode_door_scoop()
    {
        switch (grandpaPhase)
        {
            case 4:
                lightShowManager.stop_all();
                shutdown();                
                return true;
            
            case 10:
                bloodEndBonus();
                return true;

        }
        // Skips the kick when auto-kick is on or the door is the final chase shot.
        if (!game.doorMode.doorScoopAutoKick && !doorIsFinalShot)
        {
            game.display.Text("GRANDPA MANUAL KICK");
            game.doorMode.rearScoopTimer(0.5f, false, false);
        }       
        
        return true;
    }

    public bool evt_shutdown_complete()
    {
        if (grandpaPhase == 4)
        {
            grandpaBigShow();
        }

        return true;
    }
    /// <summary>
    /// Plays the feed-start show: closes the door, runs three shakes, and starts the feed after 4.6
    /// s.
    /// </summary>
    void grandpaBigShow()
    {
        game.doorMode.changeDoor("closed", true);
        timerActive = false;
        game.arrows[10].modeOff();

        game.display.videoSplash("suckStartX", 100, 0, false, true);
        audioHelper.playSFX("chaseMBstart", -1, false, 1.0f, 0.5f);

        // Starting at 1, shakeIt runs three times (0.4 s, 1.9 s, 3.4 s) using light shows 6 to 8,
        // then stops when the count reaches 4.
        shakesLeft = 1;
        delaySystem.delay("gasShakeItsloth", Name, 0.4, delegate ()
        {
            shakeIt();
        }); 

        delaySystem.delay("gasShakeItY", Name, 4.6, delegate ()
        {
            startTheFeed();
        }); 
    }
    int shakesLeft = 0;

    void shakeIt()
    {   
        game.knockershakermode.shakeItBaby(250, 25);        
        
        //leatherface gun
        game.lightShows.gasChaseShows[shakesLeft + 5].play();
        game.doorMode.leatherfaceShowTurn();

        if (++shakesLeft < 4)
        {
            delaySystem.delay("gasShakeItXdinner", Name, 1.5, delegate ()
            {
                shakeIt();
            });
        }
    }

    /// <summary>
    /// Starts the feed: marks the player as having reached it, banks a speed bonus, hands inserts
    /// to the mode, resets live switches, and schedules the fill and countdown.
    /// </summary>
    void startTheFeed(bool jumpedHere = false)
    {
        // From here a lost mode restarts straight into the feed, with setRestartState keeping the
        // row reached.
        game.players[playerIndex].grandpaGotSuck = true;
        // Speed bonus from the seconds left: 12 seconds at 0 wins adds 60,000; at 1 win, 120,000.
        int speedbonusval = (secondsCounter * 5000)*(game.logicMode.grandpaWins + 1);
        speedBonusPoints += speedbonusval;

        game.logicMode.giFlash(2, 255, 2.5, 255, true);

        rgbMode.setFlash("topper", 0, 60, game.kitRed);
        rgbMode.setFlash("speakers", 0, 60, game.kitRed);
        delaySystem.delay("bloodBuilder", Name, 2.0, delegate()
        {            
            rgbMode.setFade("topper", 10, true, game.kitRed, game.kitOff);
            rgbMode.setFade("speakers", 10, true, game.kitRed, game.kitOff);
            game.logicMode.giBinaryControl(false);
            game.logicMode.apronControl(true);
        }); 

        delaySystem.delay("tiltRevert", Name, 3.0, delegate ()
        {
            game.tiltmode.setTiltSuppress(false);
        });

        game.logicMode.checkComboBarPaintButtons();

        // After a chase the big show already ran, so only then does the feed add its shake and
        // stop the light shows.
        if (!jumpedHere)
        {            
            game.knockershakermode.shake_1p5_sec();
            lightShowManager.stop_all();
        }

        // Inserts and light shows stay handed to this mode until startDoorBonusPrompt or
        // endGrandpaMode restores them.
        pinAPI.swapInsertLayers = true;
        pinAPI.lightShowEnable = false;
        for (int i = 0; i < 14; i++)
        {
            game.arrows[i].modeHandlerOff();
        }

        // Every feed starts with all 30 switches live and none dead, even when resuming at a lower
        // row.
        fillSwitchList();
        deadSwitches.Clear();

        grandpaPhase = 5;
        bloodRowCount = 0;

        audioHelper.playAmbienceChannel("grandpa_ramp_3", 0, 1f,false);
        delaySystem.delay("resumeGrandpaMusic2", Name, 16.0, delegate()
        {            
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.playMusicChannel("grandpa_env_m",1f,1f,true);
        });


        game.logicMode.disableInsertPaint = true;
        game.arrows[10].modeOff();
        pinAPI.led_color("door_mode_square", 255, 255, 255, 1, true);

        addModeScore(bloodSuckedValue, 0, true);

        game.doorMode.changeDoor("closed", true);
        game.arrows[10].modeOff();
        game.arrows[0].modeHandlerOff();
        game.arrows[3].modeHandlerOff();
        if (instantValue > 0)
        {
            game.display.splashTextChunky("suckPhaseINSTA", game.TCMoffwhite, game.TCMblack, 0, 8, "INSTANT START BONUS: " + game.convertScore(instantValue), 640, 630, 4);
            delaySystem.delay("startCaughtDoorPrompt2X", Name, 1.5, delegate ()
            {
                startCaughtDoorPrompt2(insta: true);
            });
        }

        // The countdown stays paused for 4 s while the fill (starting at 3 s) begins; sw_any
        // ignores hits until then.
        timerActive = false;
        delaySystem.delay("eject_door_scoopyAAS", Name, 4.0, delegate()
        {
            timerActive = true;
            audioHelper.speechRange("feed_begins_", 4, false, false, false);
        });
        
        secondsStart = game.calculateSeconds(90, game.logicMode.grandpaWins, 5, 60);
        secondsCounter = secondsStart + 1;

        delaySystem.delay("fillTheBloodXREX", Name, 3.0, delegate()
        {
            fillTheBlood();
        });

        game.doorMode.rearScoopTimer(3.0f, true,true);

        switchesPerLine = 0;
        game.rolloverMode.rolloverShowVideo = false;
        // Stops the rollover and sling modes reacting to any switch while the feed runs;
        // endGrandpaMode turns this back off.
        game.rolloverMode.anySwitchSuppress = true;
        game.slingmode.anySwitchSuppress = true;
        failReason = "RED SWITCHES DRAIN BLOOD";
        

        update_display();
        // Random.Range(0, 10) gives 0–9, so the spin direction flag is true for 6–9, four times in
        // ten.
        game.doorMode.leatherfaceSpin(1,(UnityEngine.Random.Range(0, 10) > 5) ? true : false);
        game.logicMode.standupMaskSwitch = true;
        updateGrandpaInfoPhase2();

    }

    /// <summary>
    /// Ends the feed with a win: counts the victim, scores 500,000 and moves to phase 99 so sw_any
    /// stops counting, then opens the door bonus after 1.5 s.
    /// </summary>
    void bloodDrainingComplete()
    {
        totalVictimsSucked++;
        int points = 500000;

        game.display.videoSplash("grandpaBloodSuckedDry", 100, 0, false, true);


        game.display.splashTextChunky("bloodtest", game.TCMoffwhite, game.TCMred, 0, 16, "BLOOD DRAINED", 640, 125, 0);
        game.display.splashTextChunky("grandpaBloodSuckedValue", game.TCMoffwhite, game.TCMred, 0, 16, game.convertScore(points), 640, 580, 2);

        game.display.addAnimatedText(new textAnimate(game, "grandpaBloodSuckedValue", "chunky", 640, 580, 6, 6, "shake", "single"), "splash");

        addModeScore(points, 0, true);

        game.logicMode.standupMaskSwitch = false;
        grandpaPhase = 99;
        delaySystem.delay("goForBonus", Name, 1.5, delegate ()
        {
            startDoorBonusPrompt();
        });

    }
    void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    void updateSuperBonusText()
    {
        string base_text = "SUPER BONUS: ";
        base_text += game.convertScore(superBonus);
        
        game.display.update_chunky_text("superBonusText", base_text);
    }

    /// <summary>
    /// Redraws both feed counters; each flag adds a zoom animation to one of them.
    /// </summary>
    void updateSwitchNeed(bool zoomBumpS, bool zoomBumpR)
    {
        
        string base_text = "SWITCHES: ";

        base_text += switchesPerLine  + "/" + switchesPerLineTarget; 
        game.display.update_chunky_text("switchesNeeded_A", base_text);

        base_text = "BLOOD PROGRESS: ";
        // Total drains needed is startingBloodLevel - 2, because the feed ends at row 2: from 18
        // that is 16.
        base_text += bloodRowCount + "/" + (startingBloodLevel-2).ToString();
        game.display.update_chunky_text("blood_progress_A", base_text);

        if (zoomBumpS == true)
        {
            game.display.addAnimatedText(new textAnimate(game, "switchesNeeded_A", "chunky", 290, 50, 108, 100, "zoom", "single"), "base").setScaleTime(0.3, false);
        }
        if (zoomBumpR == true)
        {
            game.display.addAnimatedText(new textAnimate(game, "blood_progress_A", "chunky", 900, 50, 108, 100, "zoom", "single"), "base").setScaleTime(0.3, false);
        }
    }

    //blood drain
    void fillTheBlood()
    {
        // Fill always starts from row 0, so on a restart the rows up to the saved level are
        // refilled.
        bloodTopRow = 0;
        bloodState = 1;
        bloodFillColor = 0;
        bloodFillTimer = 5;
        audioHelper.playSFX("grandpaBloodFill", -1, false, 1.0f, 0.5f);
    }
    /// <summary>
    /// A zero first colour turns the row's LEDs off; with g and b left at 0 the row is pure red,
    /// and equal values give the grey used by the drains.
    /// </summary>
    void drawbloodRow(int whatRow, byte whatColor, byte g = 0, byte b = 0)
    {
        byte[] leds = grandpaRows[whatRow];
        for (int i = 0;i < leds.Length; i++)        
        {
            if (whatColor == 0)
            {
                pinAPI.led_disable(leds[i], 1, false);
            }
            else
            {
                pinAPI.led_color_send(leds[i], whatColor, g, b, 1, false);
            }
        }
    }

    /// <summary>
    /// Chase shot values by position, multiplied in advanceChase1 by 5 - chaseSize.
    /// </summary>
    int[] shotValue = new int[]
    {
        300000,
        100000,
        500000,
        400000,
        100000,
        400000,
        600000,
        200000,
        300000
    };


    /// <summary>
    /// Opens the door bonus: banks a larger speed bonus, returns inserts and light shows, and gives
    /// 15 seconds to hit the door while superBonus counts down.
    /// </summary>
    void startDoorBonusPrompt()
    {
        // Worth double the feed-start rate: 20 seconds left at 0 wins adds 200,000.
        int speedbonusval = (secondsCounter * 10000) * (game.logicMode.grandpaWins + 1);
        speedBonusPoints += speedbonusval;

        pinAPI.swapInsertLayers = false;
        pinAPI.lightShowEnable = true;
        audioHelper.playSFX("drippingSound", 8, true);
        game.lightShows.bloodDripFill.play(2, true); 

        grandpaPhase = 10;

        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 1, false);
        pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 1, 1, true);

        game.doorMode.doorScoopAutoKick = false;
        game.doorMode.changeDoor("open", true);

        update_display();

        secondsCounter = 15;
        timerActive = true;

        game.doorMode.leatherfaceSpin(20, true);
        game.logicMode.giFade(30, 255, -1.0, 255, false);
    }

    /// <summary>
    /// Awards whatever superBonus remains, then runs checkWinCondition after 3.5 s; a win is
    /// certain because bloodDrainingComplete counted a victim.
    /// </summary>
    void bloodEndBonus()
    {
        game.arrows[10].modeOff();
        timerActive = false;
        audioHelper.stopSFX(8);
        game.knockershakermode.shake_1_sec();

        audioHelper.playSFX("grandpaBloodBoom", -1, false, 1.0f, 0.5f);

        game.lightShows.bloodDripFill.stop();
        game.lightShows.bloodsplosionman.play();


        game.display.videoSplash("grandpaBloodSuckedFinal", 100, 0, false, true);

        game.display.splashTextChunky("superBonus!", game.TCMmagenta, game.TCMblack, 0, 15, "SUPER BONUS", 640, 125, 0);
        game.display.addAnimatedText(new textAnimate(game, "superBonus!", "chunky", 640, 125, 10, 100, "zoom", "single"), "splash").setScaleTime(0.3, true);

        game.display.splashTextChunky("superBonusValue!", game.TCMmagenta, game.TCMblack, 0, 15, game.convertScore(superBonus), 640, 595, 2);
        game.display.addAnimatedText(new textAnimate(game, "superBonusValue!", "chunky", 640, 595, 4, 4, "shake", "single"), "splash");

        addModeScore(superBonus, 0.3, true);
        delaySystem.delay("superEndTheMode", Name, 3.5, delegate ()
        {
            checkWinCondition();
        });

        game.doorMode.rearScoopTimer(4.0f, true, true);
        game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5) ? true : false);

    }

    /// <summary>
    /// Feed switch handler: only closures during phase 5 with the timer running count, and nothing
    /// counts while rows are still filling.
    /// </summary>
    public override void sw_any(int sw, string name, int state)
    {
        if (state == 0 || grandpaPhase != 5 ||  timerActive == false)
        {
            return;
        }

        if (bloodState == 1)
        {
            return;
        }
        
        // Live switch: score, sound and flash, then count toward the next drain.
        if (bloodSwitches.ContainsKey(name))
        {
            rgbMode.setFlash("topper", 2, 40, game.kitRed);
            rgbMode.setFlash("speakers", 1, 30, game.kitRed);

            audioHelper.playSFX(sucks[suckPointer]);
            addModeScore(perSwitchValue,0,true);
            bloodSuckedTotal += perSwitchValue;

            game.logicMode.apronFlash(0.2);
            // After all nine sounds have played the order is reshuffled.
            if (++suckPointer == 9)
            {
                suckPointer = 0; 
                sucks.Shuffle();
            }
            
            // Reaching the target starts a one-row drain. A target reached during a drain restarts
            // that same row's fade from 255, because the row index only moves when a fade
            // finishes.
            if (++switchesPerLine >= switchesPerLineTarget)
            {
                updateSwitchNeed(true, false);
                switchesPerLine = 0;
                // Odd-numbered rows also trigger the hitch speech.
                if ((bloodTopRow & 1) == 1)
                {
                    audioHelper.speechRange("suck_hitch_",9,false, true, true);
                }
                bloodState = 10; //drain one down                
                bloodFillColor = 255;
                
            }
            else
            {
                updateSwitchNeed(true, false);
            }
        }
        else
        {            
            // Hits on dead switches never score; only every third one shows the warning, and only
            // if the splash is accepted.
            if (deadSwitches.Contains(name))
            {
                if(++switchNag == 3)
                {
                    switchNag = 0;                    
                    if (game.display.videoSplash("grandpa_bad_switch", 80, 0, false, true))
                    {
                        game.display.splashTextChunky("redOnly", game.TCMred, game.TCMblack, 0, 13, "RED SWITCHES ONLY", 640, 550, 0);
                        game.display.addAnimatedText(new textAnimate(game, "redOnly", "chunky", 640, 550, 3, 3, "shake", "single"), "splash");
                        audioHelper.playSFX("wrong_path", -1, false, 1.0f, 0.5f);
                    }
                }
            }
        }

    }

    /// <summary>
    /// During the chase, the sneak shot raises the chase value by 500,000 × (wins + 1) and scores
    /// 100,000.
    /// </summary>
    public bool evt_mode_left_sneakback()
    {
        if (grandpaPhase == 1)
        {
            audioHelper.playSFX("chaseYell1");
            chaseValue += 500000*(game.logicMode.grandpaWins+1);
            game.display.videoSplash("grandpa_sneak_bonus", 100, 0, false, true);
            game.display.splashTextChunky("sneak", game.TCMyellow, game.TCMblack, 0, 14, "SNEAK!", 640, 200, 0);
            game.display.addAnimatedText(new textAnimate(game, "sneak", "chunky", 640, 200, 25, 100, "zoom", "single"), "splash").setScaleTime(0.3, true);

            game.display.splashTextChunky("nextValueText", game.TCMoffwhite, game.TCMblack, 0, 12, "NEW CHASE VALUE", 640, 400, 0);
            game.display.splashTextChunky("newChaseValue", game.TCMyellow, game.TCMblack, 0, 14, game.convertScore(chaseValue), 640, 540, 0);
            game.display.addAnimatedText(new textAnimate(game, "newChaseValue", "chunky", 640, 520, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2, true);
            game.display.addAnimatedText(new textAnimate(game, "chaseValue", "chunky", 640, 520, 6, 6, "shake", "chainEnd"), "splash");

            addModeScore(100000,0.3,true);
        }
        return true;

    }

    public bool evt_combo_paintover()
    {
        return true;
    }

    bool MBstackedOnThis = false;
    public bool evt_MBstackStarted()
    {
        MBstackedOnThis = true;
        return true;
    }   

    /// <summary>
    /// Decides the outcome and, on a win, also resets this player's feed state to a fresh start at
    /// level 18 and unlocks follow-on modes, so it changes state each time it runs.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted == true)
        {
            return false;
        }
        
        bool win = false;
        if (totalVictimsSucked > 0)
        {
            win = true;
            game.players[playerIndex].grandpaGotSuck = false;
            game.players[playerIndex].grandpaStartingBloodLevel = 18;
            if(game.logicMode.gasStationWins > 0)
            {
                if(game.doorMode.addModeStart("subU_jerry"))
                {
                    game.showTotalsMode.addNextLit("JERRY SEARCH","jerry_thumb","jerryModeStartPrompt");
                }
            }
            
            game.logicMode.gasStationEnable = true;
            game.logicMode.gasStationProgress = 0;

            game.logicMode.modeCompletedCheck(true);
            
        }
        return win;
    }

    /// <summary>
    /// Timer expiry, door bonus end and tilt end here; on a tilt no totals are shown.
    /// </summary>
    void checkWinCondition()
    {
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endGrandpaMode();
        }
        else
        {
            setRestartState();
            if (game.tiltmode.tilted == false)
            {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);
            }
            endGrandpaMode();
        }
    }

    /// <summary>
    /// Counts the win and disables the mode's start until progress lights it again.
    /// </summary>
    void setWinState()
    {
        game.logicMode.grandpaWins += 1;
        game.logicMode.grandpaEnable = false;
        game.logicMode.grandpaProgress = 0;
        game.logicMode.checkForModes();

        //other speech calls
        if (game.logicMode.modeEndSpeechCheck())
        {
            audioHelper.speechRange("feeding_done_", 4, false, false, false);
        }
    }

    /// <summary>
    /// A loss relights the mode at progress 2. If the feed was reached, the current top row becomes
    /// the next starting level, so a retry refills only that far.
    /// </summary>
    void setRestartState()
    {
        game.logicMode.grandpaEnable = true;
        game.logicMode.grandpaProgress = 2; //lite shot
        if (game.players[playerIndex].grandpaGotSuck == true)
        {
            game.players[playerIndex].grandpaStartingBloodLevel = bloodTopRow;
        }
    }

    /// <summary>
    /// Speed bonus and switch total are scored here with record display off, then listed alongside
    /// the mode total.
    /// </summary>
    void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        addModeScore(speedBonusPoints + bloodSuckedTotal,0.3,false);

        game.showTotalsMode.addModeTotal("GRANDPA", "SPEED BONUS", game.convertScore(speedBonusPoints), modeStatus);
        game.showTotalsMode.addModeTotal("GRANDPA", "BLOOD SUCKED", game.convertScore(bloodSuckedTotal), modeStatus);
        game.showTotalsMode.addModeTotal("GRANDPA", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Tears the mode down: stores a beaten record, cancels every delay under this mode's name,
    /// restores switch suppression, inserts, GI and arrows, and queues termination.
    /// </summary>
    void endGrandpaMode()
    {
        if (modeScoreBeatFlag == true)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        game.logicMode.standupMaskSwitch = false;
        // Cancelling all named delays here stops any pending phase callbacks from firing after the
        // mode is gone.
        delaySystem.cancel_delayed_mode(Name);
        audioHelper.stopSFX(8);

        game.rolloverMode.anySwitchSuppress = false;
        game.slingmode.anySwitchSuppress = false;

        // Clears LEDs 0–75 on both layer settings, since the feed drew rows into the swapped
        // insert layer.
        pinAPI.led_disable(0, 76, true);
        pinAPI.led_disable(0, 76, false);
        pinAPI.swapInsertLayers = false;
        pinAPI.lightShowEnable = true;
        lightShowManager.stop_all();
        game.logicMode.giBinaryControl(true);
        game.logicMode.apronControl(true);

        game.display.Text("----------------------------------------GRANDPA MODE END");
        game.doorMode.doorScoopAutoKick = true;
        game.rolloverMode.rolloverShowVideo = true;
        for (int i = 0; i < 14; i++)
        {
            game.arrows[i].modeHandlerOff(); 
        }
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
        game.logicMode.defaultComboTimers();

        game.logicMode.disableInsertPaint = false;
        game.logicMode.unpauseSelection();
        

        // The ending music, LCD state and hook-lock resume happen only when progressEnable returns
        // true.
        if (game.logicMode.progressEnable())
        {
            if (game.tiltmode.tilted == false)
            {
                audioHelper.playMusicChannel("grandpa_ramp_4", 0.25f, 1f, false);
                game.basegamemode.LCDstate = basegameMode.gameStates.ending;
            }
            if (MBstackedOnThis)
            {
                game.hookLockMode.resetHookLock(true);
            }

            game.hookLockMode.captiveBallHookAdvance(true);
            game.hookLockMode.hookLockPause(false);
        }

        game.logicMode.update_lamps();
        modestarted = false;
        game.addToTerminateList(Name); 
    }

    /// <summary>
    /// On ball end the mode closes without the totals screen; a drain before any victim counts as a
    /// loss.
    /// </summary>
    public bool evt_ball_ending()
    {
        if (modeWasWon())
        {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else
        {
            setRestartState();
            sendModeTotals(failReason);
        }

        endGrandpaMode();

        return true;
    }
    /// <summary>
    /// A tilt always ends as a loss, because modeWasWon returns false while tilted.
    /// </summary>
    public bool evt_tilt()
    {
        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate ()
        {
            update_display();
        });

        return true;
    }

    //--- display
    public void showHurryUp()
    {
        // Shows a hurry-up line on the base layer; it is not called from the shown methods.
        game.display.baseTextChunky("hurry_dafuck_up", game.TCMyellow, game.TCMred, -5, 0f, 12, "HURRY UP!", 640, 225, 2, "TCM_1", "center");
    }
    
    /// <summary>
    /// One page of the door prompt rotation: door arrow, door-starts text and the timers.
    /// </summary>
    public bool dis_grandpa_door_A()
    {
        game.display.clearArrowsLCD();
        game.display.arrowLCD("redArrow", 640, 220, 0, 2, 0, 100, "blackArrow");

        game.display.baseTextChunky("door_starts", game.TCMoffwhite, game.TCMblack, -10, 0f, 8, "DOOR STARTS", 640, 375, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "door_starts", "chunky", 640, 375, 355, 375, "vert", "single"), "base");

        game.display.baseTextChunky("blood_suck", game.TCMred, game.TCMblack, -10, 0f, 10, "BLOOD SUCK", 640, 470, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "blood_suck", "chunky", 640, 470, 4, 4, "shake", "single"), "base");

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 85, 220, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1195, 220, 0, "TCM_1", "center");
        updateTimerText();

        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Other page of the rotation: the two build arrows and their prompt.
    /// </summary>
    public bool dis_grandpa_door_B()
    {


        game.display.clearArrowsLCD();
        game.display.arrowLCD("yellowArrow", 100, 422, 8, 2, 0, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1180, 422, -8, 2, 0, 100, "blackArrow");

        game.display.baseTextChunky("yellow_arrows", game.TCMyellow, game.TCMblack, -10, 0f, 8, "YELLOW ARROWS", 640, 375, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "yellow_arrows", "chunky", 640, 375, 625, 655, "hori", "single"), "base");

        game.display.baseTextChunky("blood_build", game.TCMred, game.TCMblack, -10, 0f, 10, "BUILD SUCK VALUE", 640, 470, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "blood_build", "chunky", 640, 470, 4, 4, "shake", "single"), "base");

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 85, 220, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1195, 220, 0, "TCM_1", "center");
        updateTimerText();

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Redraws the LCD for the current phase; phases 3 and 99 draw nothing.
    /// </summary>
    void update_display()
    {
        game.displayUpdateTimeCheck();
        switch (grandpaPhase)
        {
            case 1: //chase prompt
                
                game.display.clearArrowsLCD();
                game.display.videoBase("grandpa_chase_prompt");

                game.display.baseTextChunky("nextValue", game.TCMoffwhite, game.TCMblack, -10, 0f, 7, "NEXT CHASE VALUE: " + chaseValue, 640, 80, 0, "TCM_1", "center");
                if (game.logicMode.modSpeedBooster > 0)
                {
                    game.display.baseTextChunky("GRANDPA_speed_boost", game.TCMyellow, game.TCMblack, -10, 0f, 5, $"SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
                }
                // Restarts the top-text rotation that mode_tick runs during the chase.
                topPromptWhich = 0;
                topPromptTimer = 75;

                game.display.baseTextChunky("yellow_chase", game.TCMoffwhite, game.TCMblack, -10, 0f, 8, "WHITE SHOTS TO CHASE", 640, 395, 0, "TCM_1", "center");
                game.display.addAnimatedText(new textAnimate(game, "yellow_chase", "chunky", 640, 395, 630, 650, "hori", "single"), "base");

                game.display.baseTextChunky("chase_progress", game.TCMyellow, game.TCMblack, -10, 0f, 8, "CHASE PROGRESS: " + chaseCounter.ToString()+"/"+chaseCounterTarget.ToString(), 640, 485, 0, "TCM_1", "center");

                // Draws one LCD arrow per lit chase shot, for window widths 2 to 4.
                switch (chaseSize)
                {
                    case 2:
                        game.display.arrowLCD("whiteArrow", 565, 220, 5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 715, 220, -5, 4, 0, 100, "blackArrow");
                        break;
                    case 3:
                        game.display.arrowLCD("whiteArrow", 490, 230, 5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 640, 220, 0, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 790, 230, -5, 4, 0, 100, "blackArrow");
                        break;
                    case 4:
                        game.display.arrowLCD("whiteArrow", 415, 230, 10, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 565, 220, 5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 715, 220, -5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 865, 230, -10, 4, 0, 100, "blackArrow");
                        break;

                }
                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 85, 220, 0, "TCM_1", "center");
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1195, 220, 0, "TCM_1", "center");
                updateTimerText();

                game.basegamemode.draw_base_scores();
                break;

            
            // Both door phases rotate between the dis_grandpa_door_A and dis_grandpa_door_B pages
            // through the display list.
            case 2: //door prompt
            case 4:
                game.displaylist.clearDisplayList();                
                game.displaylist.addDisplayList("grandpa_door_A");
                game.displaylist.addDisplayList("grandpa_door_B");

                game.displaylist.runDisplayList();
                break;

            case 3:
                

                break;

            case 5: //main show
                game.displaylist.clearDisplayList();
                game.display.videoBase("grandpa_switches_BG");
                // Counter texts start blank and are filled by updateSwitchNeed.
                game.display.baseTextChunky("switchesNeeded_A", game.TCMoffwhite, game.TCMblack, -10, 0f, 7, " ", 280, 75, 0, "TCM_1", "center");
                game.display.baseTextChunky("blood_progress_A", game.TCMoffwhite, game.TCMblack, -10, 0f, 7, " ", 890, 75, 0, "TCM_1", "center");
                updateSwitchNeed(false, false);


                game.display.baseTextChunky("prompt_REDSHOTS", game.TCMred, game.TCMblack, -10, 0f, 8, "RED SHOTS DRAIN BLOOD", 640, 460, 0, "TCM_1", "center");
                game.display.addAnimatedText(new textAnimate(game, "prompt_REDSHOTS", "chunky", 640, 460, 450, 470, "vert", "single"), "base");

                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 85, 460, 0, "TCM_1", "center");
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1195, 460, 0, "TCM_1", "center");
                updateTimerText();

                game.basegamemode.draw_base_scores();
                break;

            case 10: //door bonus


                game.display.clearArrowsLCD();
                game.display.videoBase("grandpa_bonus_BG");

                game.display.baseTextChunky("superBonusText", game.TCMyellow, game.TCMblack, -10, 0f, 8, " ", 640, 80, 0, "TCM_1", "center");
                updateSuperBonusText();

                game.display.arrowLCD("whiteArrow", 640, 330, 0, 2, 0, 100, "blackArrow");

                game.display.baseTextChunky("yellow_chase", game.TCMyellow, game.TCMblack, -10, 0f, 10, "SHOOT DOOR FOR BONUS", 640, 480, 0, "TCM_1", "center");
                game.display.addAnimatedText(new textAnimate(game, "yellow_chase", "chunky", 640, 480, 6, 6, "shake", "single"), "base");

                
                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 85, 80, 0, "TCM_1", "center");
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1195, 80, 0, "TCM_1", "center");
                updateTimerText();


                game.basegamemode.draw_base_scores();
                break;

            
        }
    }
    /// <summary>
    /// Returns true without drawing, leaving lamp control to this mode's own calls.
    /// </summary>
    public override bool update_lamps()
    {
        return true;
    }

    /// <summary>
    /// Adds to the mode total and the game score. The first time the total passes the record, the
    /// record announcement shows (if allowed) and the top name becomes YOU. Example: with a record
    /// of 2,000,000 and a total of 1,900,000, adding 500,000 makes both values 2,400,000.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        modeTotalScore += points;
        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;
            if (modeScoreBeatFlag == false)
            {
                if (canShowRecord)
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }
        game.addScore(points, theDelay);
        return points;
    }

    /// <summary>
    /// Redraws only while the mode is running, after the game resumes.
    /// </summary>
    public bool evt_resume_game()
    {
        if (modestarted == true)
        {
            update_display();
        }

        return true;
    }
    public bool evt_update_all_displays()
    {
        if (modestarted == true)
        {
            update_display();
        }
        return true;
    }

    /// <summary>
    /// Picks the status screen matching the phase; phases 3 and 99 leave it unchanged.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (grandpaPhase)
        {
            case 1:
            case 2:
            case 4:                

                updateGrandpaInfoPhase1();
                break;

            case 5:
            case 10:
                updateGrandpaInfoPhase2();
                break;

            case 3:

                break;
        }

        return true;
    }

    public bool evt_addTimeToModes()
    {
        // Extra time is granted only during the chase, and the amount added is 23 seconds.
        if (grandpaPhase == 1)
        {
            secondsCounter += 23;
            game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0, 8, "20 SECONDS ADDED", 640, 80, 4);
        }
        return true;
    }
}
