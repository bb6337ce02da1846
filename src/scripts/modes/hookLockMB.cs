/*
 * Runs the hook-lock multiball, releasing the balls held in the hook lock and then, when it is not
 * stacked, running a three-bucket scoring game. The bucket colours are yellow, white and red
 * (indices 1 to 3). The right select button picks a bucket, and the lit shots of that colour add
 * value to it. A right-orbit lock then captures a ball into that bucket's hook slot, and
 * hookLockMode.lockState marks it 10 once locked. When the locks fill or the playfield empties,
 * the summed bucket values are multiplied by the cycle and win count, scored, the hook balls are
 * dumped and a new cycle of shots is spawned. The captive ball, grinder and freezer add timed
 * super jackpots. mode_tick drives the countdowns, delaySystem staggers the start, dump and
 * respawn steps, and checkWinCondition followed by endHookMBmode restores the other subsystems and
 * terminates the mode.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Mode subclass holding the per-ball multiball state. The bucket arrays use index 0 as an unused
/// slot so that bucket indices 1 to 3 match selectLock and the hook lockState slots.
/// </summary>
public class hookLockMB : Mode {
    public List<string> loopLights  = new List<string>();
    pinballController game;
    public bool modestarted;
    string player_name;
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    public int modeTotalScore;
    public int subTimer;
    public int loopChasePointerStart;
    public int loopChasePointerEnd;
    public int loopChaseType;
    bool canChange;
    bool selectDirection;
    /// <summary>
    /// Starts out of range and is set to 1 by every start path and by setupBucketShotChanger before
    /// any lights are drawn; afterwards it stays within 1 to 3.
    /// </summary>
    int selectLock = 99;
    int bucketCountYellow;
    int bucketCountWhite;
    int bucketCountRed;
    int bucketCycle;
    /// <summary>
    /// Accumulated value of each bucket, indexed 1 to 3; zeroed at start and after every dump. A
    /// bucket with value 0 cannot be locked on the right orbit.
    /// </summary>
    int[] bucketValue = new int [4];
    int changeTimer;
    /// <summary>
    /// Colour per bucket index: index 0 is fully transparent black, then yellow, white and red, so
    /// bucketColors[selectLock] is always the current bucket's colour.
    /// </summary>
    Color32[] bucketColors = {new Color32(0,0,0,0), new Color32(255,255,0,255), new Color32(255,255,255,255), new Color32(255,0,0,255)};
    /// <summary>
    /// Value added to a bucket when the shot at the same slot index (0 to 7) is made; for example
    /// slot 1 adds 400,000.
    /// </summary>
    int[] bucketFillValues = {300000, 400000, 500000, 200000, 200000, 200000, 350000, 150000};
    /// <summary>
    /// Maps each of the 8 shot slots to an index in game.arrows, so slot i drives arrow
    /// bucketLoc[i].
    /// </summary>
    int[] bucketLoc = {0, 5, 7, 8, 9, 11, 12, 2 };
    List<int> bucketList = new List<int>();
    /// <summary>
    /// Per-colour flags, one per shot slot: 1 means that slot is lit for this colour and still
    /// collectable.
    /// </summary>
    int[] bucketLocYellow = new int [8];
    int[] bucketLocWhite = new int [8];
    int[] bucketLocRed = new int [8];
    public bool hookStackedMB;
    public bool diverterNeedsToDrop;
    public int diverterClearTries;
    public bool showAll5;
    bool grinderSuperActive;
    bool freezeLockActive;
    public int freezeBonus;
    /// <summary>
    /// -1 means no freezer countdown; it is set to 100 when a ball is frozen and counted down once
    /// every 50 ticks in mode_tick.
    /// </summary>
    public int freezeBonusTimer = -1;
    int secondsTick;
    int doorTimerTicks;
    /// <summary>
    /// Ticks per door countdown second; the leatherface character bonus doubles it to 200 so the
    /// six-step door countdown runs twice as long.
    /// </summary>
    int doorTimerTicktarget = 100;
    int doorSeconds;
    bool doorState;
    bool arrowDir = true;
    int hookSelectArrowX;
    bool doorSuperGrace;
    /// <summary>
    /// Multiplier applied to every award in addModeScore; it is 1.3 only when the grandpa character
    /// bonus is active.
    /// </summary>
    float MBmux = 1f;
    /// <summary>
    /// The *Total fields add up raw award values for the end-of-mode totals screen, while the score
    /// added in addModeScore is scaled by MBmux.
    /// </summary>
    int jackpotsTotal;
    int superJackpotsTotal;
    int bucketsTotal;
    /// <summary>
    /// Hit counters; jackpotsGeneric counts every bucket shot and super jackpot and is what
    /// modeWasWon tests.
    /// </summary>
    int bucketJackpots;
    int jackpotsGeneric;
    int superJackpots;
    int hookDumps;
    /// <summary>
    /// Wins plus one, set at start; it scales each bucket cash-out and reduces how many shots spawn
    /// per colour.
    /// </summary>
    int winMux;
    /// <summary>
    /// Grinder stagger on/off tick counts passed to grinderEnableStagger; the cook character bonus
    /// changes them to 15 and 70.
    /// </summary>
    int staggerOnTicks = 20;
    int staggerOffTicks = 50;
    /// <summary>
    /// When true, a collected bucket shot goes dark and its colour count drops; the hitchhiker
    /// bonus sets it false so shots stay lit.
    /// </summary>
    bool shotsClearAfterHit = true;
    int updateTimer;
    /// <summary>
    /// -1 keeps the prompt-bar cycle in mode_tick idle until update_display first resets it to 0.
    /// </summary>
    int selectPromptTimer = -1;
    /// <summary>
    /// Base values of the three super jackpot boosts; each qualifying event adds
    /// superJackpotBoostBase (150,000) to the relevant boost and collection adds the boost to a
    /// fixed base.
    /// </summary>
    int doorBoostValue = 500000;
    int grinderBoostValue = 200000;
    int freezerBoostValue = 750000;
    int superJackpotBoostBase = 150000;
    /// <summary>
    /// Number of lit shots per colour each cycle; recomputed from wins at start as 6 minus winMux,
    /// floored at 3.
    /// </summary>
    int bucketToSpawn = 5;

    /// <summary>
    /// Builds the 0 to 7 slot list that spawnBucketShots reorders, plays the start splash,
    /// schedules the ball-kicking shakes and immediately picks the stacked or standalone path.
    /// </summary>
    public hookLockMB(pinballController game) : base(game, 100, "hookLockMB", "game") {
        this.game = game;
        //this list will be used to shuffle which of the 8 buckets are active
        for (int i = 0; i < 8; i++) {
            bucketList.Add(i);
        }
        //start sound and clip
        game.display.videoSplash("hook_MB_start", 100, 0, false, true);
        audioHelper.playSFX("hook_MB_start");

        // pullstarter runs a quarter second later so the start splash and sound begin before the
        // shaker fires.
        delaySystem.delay("pullstarter", Name, 0.25, delegate() {
            pullstarter();
        });
        hook_MB_stackCheck();
    }   

    /// <summary>
    /// Two shaker calls: a short shake now and, half a second later, a longer one with an extra
    /// argument.
    /// </summary>
    public void pullstarter() {
        //shake before balls drop out
        game.knockershakermode.shakeItBaby(400);
        //kick balls out just a few ticks later
        delaySystem.delay("startHookMB_stacked_PULL", Name, 0.5, delegate() {
            game.knockershakermode.shakeItBaby(3500, 12);
        });
    }

    /// <summary>
    /// Called every tick; nothing runs until one of the start paths sets modestarted. Timers here
    /// are counted in ticks, with 50 ticks taken as one freezer step and doorTimerTicktarget ticks
    /// as one door step.
    /// </summary>
    public override void mode_tick() {
        if (modestarted == false) {
            return;
        }

        //the freeze lock had its own countdown in this particular tick handler
        if (++secondsTick == 50) {
            secondsTick = 0;
            if (freezeLockActive) {
                if (--freezeBonusTimer == -1) {
                    //player failed to shoot for frozen ball in time, just reset the wizard rules
                    frozenBallRelease(false);
                    // frozenBallRelease already clears freezeLockActive; the timer is pinned to -1
                    // so the countdown stays idle until the next freeze lock sets it again.
                    freezeBonusTimer = -1;
                }
            }
        }
        
        //runs while the door is lit for super
        if (doorState == true) {
            // Each door step advances doorSeconds; step 6 times the door out, steps 1 to 5 redraw
            // the countdown.
            if (++doorTimerTicks == doorTimerTicktarget) {
                doorTimerTicks = 0;
                doorSeconds++;
                if (doorSeconds == 6) {
                    //timeout ended, turn the super door state off
                    liteDoorSuperOff(true);
                    audioHelper.playSFX("wrong_path");
                    game.display.videoSplash("door_timeout_MB", 100, 0, false, true);
                    game.display.splashTextChunky("promptAAA", game.TCMoffwhite, game.TCMblack, 0, 14, "DOOR TIMED OUT", 640, 360, 0, 0, 1999, "center", -5);
                } else {
                    //countdown is in progress
                    game.display.videoSplash("door_" + doorSeconds, 100, 0, false, true);
                    // For example, at doorSeconds 2 this shows 4 seconds left and a time bonus of
                    // (6 - 2) * 1,000,000 = 4,000,000, the same term evt_mode_door_scoop uses.
                    int secondsLeft = 6 - doorSeconds;
                    game.display.splashTextChunky("promptSeconds", game.TCMoffwhite, game.TCMblack, 0, 18, secondsLeft + "", 640, 180, 0, 0, 1999, "center", -5);
                    game.display.splashTextChunky("promptAAA", game.TCMoffwhite, game.TCMblack, 0, 14, "SHOOT THE DOOR", 640, 360, 2, 0, 1999, "center", -5);

                    StringBuilder tempString = new StringBuilder("TIME BONUS: ");
                    tempString.Append(game.convertScore((6 - doorSeconds)*1000000));
                    game.display.splashTextChunky("promptAAX", game.TCMyellow, game.TCMblack, 0, 8, tempString.ToString(), 640, 520, 0, 0, 1999, "center", -5);

                    tempString = new StringBuilder("SUPER BOOST: ");
                    tempString.Append(game.convertScore(doorBoostValue));
                    game.display.splashTextChunky("super_burst_for_countdown", game.TCMyellow, game.TCMblack, 0, 8, tempString.ToString(), 640, 620, 0, 0, 1999, "center", -5);
                    
                    //gas lights counting down
                    pinAPI.led_disable(game.hookLockMode.gasLights[6 - doorSeconds], 1, true);
                    audioHelper.countdown(6 - doorSeconds, 6, true);
                }
                //reset display after splashtext is done
                delaySystem.delay("update_displaySLOTH", Name, 0.5, delegate()
                { 
                    update_display(); 
                });
            }
        }


        // Prompt-bar cycle: at 150 ticks the bar switches to the select hint if a change is
        // allowed, otherwise the count restarts; past 299 it returns to the shot prompt. With
        // canChange set, the two messages alternate every 150 ticks.
        if (selectPromptTimer > -1) {
            selectPromptTimer++;
            if (selectPromptTimer == 150) {
                if (canChange) {
                    makePromptMessage("SELECT CHANGES SHOTS", game.TCMlightblue, 6, false, 5);
                } else {
                    selectPromptTimer = 0;
                }
            }
            if (selectPromptTimer > 299) {
                selectPromptTimer = 0;
                drawShotPromptBarText();
            }
        }

        // The select arrow only moves during the hint half of the cycle, bouncing between x 970
        // and 1010 one pixel per tick; otherwise it is parked off screen at x -640.
        if (canChange && selectPromptTimer > 149) {
            if (arrowDir) {
                hookSelectArrowX++;
                if (hookSelectArrowX > 1010) {
                    arrowDir = false;
                }
            } else {
                hookSelectArrowX--;
                if (hookSelectArrowX < 970) {
                    arrowDir = true;
                }
            }
            game.display.update_image("select_MB_arrow", hookSelectArrowX, 177);
        } else {
            game.display.update_image("select_MB_arrow", -640, 177);
        }

        // Debounce for the select button; sw_right_select_active sets it to 25 and ignores presses
        // until it reaches 0.
        if (changeTimer > 0) {
            changeTimer--;
        }
    }

    /// <summary>
    /// Flashes only the gas lights that are still lit: the loop stops at 6 - doorSeconds. At
    /// doorSeconds 2 that is lights 1 to 3, and at doorSeconds 0 all five. Type 1 blinks and type 2
    /// pulses.
    /// </summary>
    public void superGasFlash(int type) {
        //handles the flashing of lights in the status area during the leatherface door
        int startingPoint = 6 - doorSeconds;
        for (int i = 1; i < 6; i++) {
            if (i == startingPoint) {
                break;
            }
            if (type == 1) {
                pinAPI.blinkLight(game.hookLockMode.gasLights[i], game.arrowColorModeActive, 1);
            }
            if (type == 2) {
                pinAPI.pulseLight(game.hookLockMode.gasLights[i], game.arrowColorModeActive);
            }
        }
    }

    /// <summary>
    /// Chooses the mode variant. If logicMode reports progress lit, the current character's bonus
    /// is applied and the standalone bucket game starts at once. Otherwise the multiball is stacked
    /// onto the running mode after a 3-second delay.
    /// </summary>
    public void hook_MB_stackCheck()
    {
        // Resets the score-modifier label to a blank so only a character bonus below can set a new
        // one.
        game.basegamemode.changeScoreModifier(" ");
        
        //is character mode lit?
        if (game.logicMode.checkProgressState()) {
            switch (game.logicMode.getCharacter()) {
                case "cook":
                    game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0, 8, "THE COOK", 640, 540, 0, 0, 1999, "center", -5);
                    game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0, 8, "LONGER GRINDER TIME", 640, 630, 4, 0, 1999, "center", -5);
                    game.basegamemode.changeScoreModifier("LONGER GRINDER TIME");
                    staggerOnTicks = 15;
                    staggerOffTicks = 70;
                break;
                case "leatherface":
                    game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0, 8, "LEATHERFACE", 640, 540, 0, 0, 1999, "center", -5);
                    game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0, 7, "SUPER DOOR OPEN LONGER", 640, 630, 4, 0, 1999, "center", -5);
                    game.basegamemode.changeScoreModifier("SUPER DOOR OPEN LONGER");
                    // Doubling the tick target stretches each of the six door countdown steps from
                    // 100 to 200 ticks.
                    doorTimerTicktarget *= 2;
                break;
                case "hitchhiker":
                    game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0, 8, "HITCHHIKER", 640, 540, 0, 0, 1999, "center", -5);
                    game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0, 8, "BUILD SHOTS STAY LIT", 640, 630, 4, 0, 1999, "center", -5);
                    game.basegamemode.changeScoreModifier("BUILD SHOTS STAY LIT");
                    shotsClearAfterHit = false;
                break;
                case "grandpa":
                    game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0, 8, "GRANDPA", 640, 540, 0, 0, 1999, "center", -5);
                    game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0, 8, "MULTIBALL SCORING +30%", 640, 630, 4, 0, 1999, "center", -5);
                    game.basegamemode.changeScoreModifier("MULTIBALL SCORING +30%");
                    // Read by addModeScore, so every award in this mode, including bucket
                    // cash-outs, is scaled by 1.3.
                    MBmux = 1.3f;
                break;
            }
            hook_MB_standalone_start();
            return;
        } else { //go into the mode!
            // Stacked path: other modes get extra time and the balls are released after 3 seconds.
            game.callEvent("addTimeToModes", 0, null);
            //run the rest a tiny bit later!
            delaySystem.delay("startHookMB_stacked_start", Name, 3, delegate() {
                hook_MB_stack_start();
            });
        }
    }

    /// <summary>
    /// Stacked variant: releases the hook balls as a plain multiball with ball save. Setting
    /// hookStackedMB makes every bucket, door, grinder and freezer handler, and update_display,
    /// return early, so only the ball release and end-of-multiball handling run.
    /// </summary>
    public void hook_MB_stack_start()
    {
        game.display.Text("Stacking Hook Lock MB on current mode");
        game.hookLockMode.moveIndexer(0);
        modestarted = true;
        //move the balls to live balls
        game.hookLockMode.hookLockEnable = false;
        // Locked hook balls become active balls before the lock counters are cleared; the count
        // passed here is read before lockedHookBalls is zeroed below.
        game.trough.lockedToActive(game.hookLockMode.lockedHookBalls, "HOOK MB STACKED");
        //mark multiballActive
        game.trough.multiballActive = true;
        //start the ballsave time adder
        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        game.countSeconds = true;
        //reset the hook lock logic
        game.hookLockMode.lockedHookBalls = 0;
        game.hookLockMode.isHookLockFull = false;
        game.trough.debugBallEvent("HOOK RELEASE MB STACKED");
        
        //this mode is GO!
        delaySystem.delay("resetLocks", Name, 1, delegate()
        {
            game.hookLockMode.hookLockPaused = false;
            game.hookLockMode.hookLockEnable = false;
            game.hookLockMode.lockLoading = 0;
            game.hookLockMode.moveIndexer(1);
        });
        
        game.callEvent("MBstackStarted", 0, null);
        game.hookLockMode.setHookLights(0);
        hookStackedMB = true;
    }

    public bool evt_standalone_upgrade() {
        hook_MB_standalone_upgrade();
        return true;
    }

    /// <summary>
    /// First half of the standalone start: records audits and high-score data, switches music,
    /// lamps and display to mode state, and turns off unrelated features. Ball release and bucket
    /// setup follow in hook_MB_standalone_start_B 3.4 seconds later.
    /// </summary>
    public void hook_MB_standalone_start()
    {
        game.modesStartedThisGame++;
        game.game_audits.total_hook_multiballs_started.which++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        // gets the name of the leader and their value for progress lamp
        modeScoreObject = highscoreHandler.getModeScoreObject("HOOK MULTIBALL");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        // Player numbers are 1-based, so the player record is at getCurrentPlayer() - 1; the same
        // indexing is used everywhere players[] is read here.
        winStatusString = "TOTAL WINS: " + game.players[game.getCurrentPlayer()-1].hookMBwins;

        game.display.Text("Starting STANDALONE Hook Lock MB");

        game.logicMode.giFlash(2, 255, -1, 255, false);

        modestarted = true;
        game.freezerMode.handleDoubleBalls = false;
        game.trough.MBoverAutomatic = false;
        hookStackedMB = false;
        game.hookLockMode.captiveBallAdvanceSet("hookMBactive");
        game.hookLockMode.captiveBallHookAdvance(false);
        // Called without a grace period so no stale door super carries into the mode.
        liteDoorSuperOff();

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        audioHelper.fadeStop();
        audioHelper.playMusicChannel("mb_3", 1.0f, 1.0f, true);

        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice();

        game.logicMode.pauseSelection();
        game.logicMode.progressDisable();
        game.logicMode.update_lamps();
        game.arrows[10].modeHandlerOff();

        delaySystem.delay("hook_MB_standalone_start_B", Name, 3.4, delegate() { 
            hook_MB_standalone_start_B(); 
        });

        //set bucket to spawn based on how many wins there are
        winMux = (game.players[game.getCurrentPlayer()-1].hookMBwins)+1;
        bucketToSpawn = 6-winMux;
        if (bucketToSpawn < 3) {
            bucketToSpawn = 3;
        }
    }

    /// <summary>
    /// Second half of the standalone start: releases the hook balls into play with ball save,
    /// selects the yellow bucket, enables the freezer lock and grinder stagger, and closes the
    /// door. Bucket shots are spawned 2 seconds later.
    /// </summary>
    public void hook_MB_standalone_start_B()
    {
        game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);

        update_display();
        // The second argument is true when a random integer from 0 to 9 exceeds 5, i.e. for 6 to
        // 9.
        game.doorMode.leatherfaceSpin(3, (UnityEngine.Random.Range(0,10) > 5));

        game.hookLockMode.hookLockEnable = false;
        game.hookLockMode.moveIndexer(0);

        // The left orbit is ignored for 4 seconds while the released balls leave the lock area.
        game.logicMode.leftOrbitSuppress = true;
        delaySystem.delay("leftOrbitSuppress_MB_0", Name, 4, delegate() {
            //return orbit shot - the left one now starts the mb
            game.logicMode.leftOrbitSuppress = false;
        });


        game.trough.lockedToActive(game.hookLockMode.lockedHookBalls, "HOOK MB");
        game.trough.multiballActive = true;
        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        game.hookLockMode.lockedHookBalls = 0;
        game.hookLockMode.isHookLockFull = false;
        game.countSeconds = true;
        delaySystem.delay("resetLocks", Name, 5, delegate()
        {
            game.hookLockMode.ignoreHookSwitches = false;
        });
        game.trough.debugBallEvent("HOOK RELEASE MB");

        // Yellow is selected first; the one-second delayed block below moves the hook indexer to
        // this slot.
        selectLock = 1;
        delaySystem.delay("resetLocks", Name, 1, delegate()
        {
            game.hookLockMode.hookLockPaused = false;
            game.hookLockMode.hookLockEnable = false;
            game.hookLockMode.lockLoading = 0;
            //workaround
            game.hookLockMode.moveIndexer(selectLock);
            game.hookLockMode.restoreTiltSuppressStatus();
        });
        // First cycle multiplier; dumpHooksMB increments it after each cash-out.
        bucketCycle = 1;
        game.hookLockMode.setHookLights(0);

        game.freezerMode.enable_freezer_lock(game.arrowColorLock);
        game.freezerMode.freezerRespondToMBover = true;
        game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);

        game.doorMode.changeDoor("closed");
        pinAPI.led_disable("door_kill_square");
        doorState = false;

        // All four entries are cleared, including the unused index 0, so no bucket can be locked
        // until a colour shot is made.
        for (int i = 0; i < 4; i++) {
            bucketValue[i] = 0;
        }

        delaySystem.delay("hook_MB_standalone_start_C", Name, 2, delegate() { 
            setupBucketShotChanger();
        });
        
        game.logicMode.giFade(5, 255, -1, 255, false);
        game.logicMode.vukAllowTest = true;
        game.hookLockMode.suppressLockPaint = true;
    }

    /// <summary>
    /// Upgrade path into the standalone bucket game, reached through evt_standalone_upgrade. It
    /// repeats the standalone setup without the audit count, ball release delay or orbit
    /// suppression, sets the hook lock state directly, and spawns bucket shots after one second.
    /// </summary>
    public void hook_MB_standalone_upgrade() {
        game.display.Text("Starting STANDALONE UPGRADE Hook Lock MB");
        game.modesStartedThisGame++;

        player_name = "PLAYER " + game.getCurrentPlayer();
        // gets the name of the leader and their value for progress lamp
        modeScoreObject = highscoreHandler.getModeScoreObject("HOOK MULTIBALL");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.players[game.getCurrentPlayer()-1].hookMBwins;

        hookStackedMB = false;
        //start the ballsave time adder
        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        game.freezerMode.handleDoubleBalls = false;
        game.trough.MBoverAutomatic = false;
        game.hookLockMode.captiveBallAdvanceSet("hookMBactive");
        game.hookLockMode.captiveBallHookAdvance(false);
        liteDoorSuperOff();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        
        audioHelper.playMusicChannel("mb_3", 1.0f, 1.0f, true);
        game.logicMode.pauseSelection();
        game.logicMode.update_lamps();
        game.arrows[10].modeHandlerOff();

        winMux = (game.players[game.getCurrentPlayer()-1].hookMBwins)+1;
        bucketToSpawn = 6-winMux;
        if (bucketToSpawn < 3) {
            bucketToSpawn = 3;
        }

        delaySystem.delay("update_displayUPGRADE", Name, 0.5, delegate()
        { 
            update_display(); 
        });

        game.hookLockMode.hookLockEnable = false;
        game.countSeconds = true;

        bucketCycle = 1;
        game.hookLockMode.setHookLights(0);

        game.freezerMode.enable_freezer_lock(game.arrowColorLock);
        game.freezerMode.freezerRespondToMBover = true;
        game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
        game.doorMode.changeDoor("closed");
        pinAPI.led_disable("door_kill_square");
        doorState = false;
        selectLock = 1;
        for (int i = 0; i < 4; i++) {
            bucketValue[i] = 0;
        }

        game.hookLockMode.hookLockPaused = false;
        game.hookLockMode.hookLockEnable = false;
        game.hookLockMode.lockLoading = 0;

        game.hookLockMode.moveIndexer(selectLock);

        delaySystem.delay("hook_MB_standalone_start_C", Name, 1.0, delegate() { 
            setupBucketShotChanger();
        });

        game.logicMode.giFade(5, 255, -1, 255, false);
        game.hookLockMode.suppressLockPaint = true;
    }

    /// <summary>
    /// Starts a bucket cycle: yellow is selected, fresh shots are spawned for all three colours,
    /// and the lights are redrawn, with the display refresh delayed by half a second when
    /// updateDisplay is true.
    /// </summary>
    public void setupBucketShotChanger(bool updateDisplay=false) {
        selectLock = 1;
        spawnBucketShots();
        drawHookMBHookLights(updateDisplay, 0.5);
        selectDirection = true; //reset back to "up" mode
    }

    /// <summary>
    /// Lights bucketToSpawn distinct slots per colour. Because bucketList holds 0 to 7 once each,
    /// the first bucketToSpawn entries after each Shuffle call are distinct slots. Each colour is
    /// drawn separately, so colours may share slots. Counts are reset to match and bucket changes
    /// are allowed again.
    /// </summary>
    public void spawnBucketShots()
    {
        //zero them
        for (int i = 0; i < 8; i++) {
            bucketLocYellow[i] = 0;
            bucketLocWhite[i] = 0;
            bucketLocRed[i] = 0;
        }
        //shuffle and spawn - there are now 3 different list of bucketarrows
        //each color needs its own bucketarrows
        bucketList.Shuffle();
        for (int i = 0; i < bucketToSpawn; i++) {
            bucketLocYellow[bucketList[i]] = 1;
        }
        bucketList.Shuffle();
        for (int i = 0; i < bucketToSpawn; i++) {
            bucketLocWhite[bucketList[i]] = 1;
        }
        bucketList.Shuffle();
        for (int i = 0; i < bucketToSpawn; i++) {
            bucketLocRed[bucketList[i]] = 1;
        }
        bucketCountYellow = bucketToSpawn;
        bucketCountWhite = bucketToSpawn;
        bucketCountRed = bucketToSpawn;
        canChange = true;
    }

    /// <summary>
    /// Paints all bucket-related lamps from the current state. Buckets 1 to 3 show dim when empty,
    /// pulsing when locked (state 10), blinking when selected, and solid otherwise. The orbit and
    /// hook lock are lit only when the selected bucket has value and is unlocked. Finally, every
    /// bucket arrow is turned off and only the selected colour's lit slots are turned back on.
    /// </summary>
    public void drawHookMBHookLights(bool updateDisplay=false, double updateDisplayDelay=0) {
        int i;

        //turns off all the hook lock lights based on which bucket is selected
        //active buckets are bright, charging buckets are dim
        for (i = 1; i < 4; i++) {
            if (bucketValue[i] == 0) {
                game.logicMode.dimModeProgress(game.hookLockMode.hookLights[i], bucketColors[i]);
            } else {
                if (game.hookLockMode.lockState[i] == 10) {
                    pinAPI.pulseLight(game.hookLockMode.hookLights[i], bucketColors[i]);
                } else if (selectLock == i) {
                    pinAPI.blinkLight(game.hookLockMode.hookLights[i], bucketColors[i], 2);
                } else {
                    pinAPI.led_color(game.hookLockMode.hookLights[i], bucketColors[i]);
                }
            }
        }

        // Marking lockState 1 lets the lock graphics know this slot is armed; the else branch puts
        // it back to 0 but never touches a slot already locked (10).
        if (bucketValue[selectLock] > 0 && game.hookLockMode.lockState[selectLock] != 10) {
            //make the mapped orbit arrow match the color of the hook state
            pinAPI.blinkLight("right_orbit_arrow", bucketColors[selectLock], 2);
            pinAPI.blinkLight("hook_lock", bucketColors[selectLock], 2);
            //turn the hook lock state on
            game.hookLockMode.setHookLockType("hookMBlockOn", new Color32(), 4);
            //helps set up the chase light on graphics
            game.hookLockMode.lockState[selectLock] = 1;
        } else {
            game.logicMode.dimModeProgress("right_orbit_arrow", bucketColors[selectLock]);
            game.logicMode.dimModeProgress("hook_lock", bucketColors[selectLock]);
            game.hookLockMode.setHookLockType("hookMBlockOff", new Color32(), 4);
            if (game.hookLockMode.lockState[selectLock] != 10) {
                game.hookLockMode.lockState[selectLock] = 0;
            }
        }

        //turns off all running bucket shot arrows
        for (i = 0; i < 8; i++) {
            // All 8 arrows are cleared first, so the previous colour's shots go dark before the
            // new colour's are registered.
            game.arrows[bucketLoc[i]].modeHandlerOff();
        }

        //turns on the current colors based on selectLock
        switch(selectLock) {
            case 1:
                //turn on yellow arrows
                for (i = 0; i < 8; i++) {
                    if (bucketLocYellow[i] == 1) {
                        // The slot index i and colour number are passed along, and
                        // bucketShotJackpot uses whichShot as the slot index into bucketFillValues
                        // and the flag arrays and whichColor as the bucket index.
                        game.arrows[bucketLoc[i]].modeHandler(bucketColors[1], "pulsing", 1, new arrowHandler((whichShot, whichColor, unused) => bucketShotJackpot(whichShot, whichColor)), shotsClearAfterHit, i, 1);
                    }
                }
            break;
            case 2:
                //turn on white arrows
                for (i = 0; i < 8; i++) {
                    if (bucketLocWhite[i] == 1) {
                        game.arrows[bucketLoc[i]].modeHandler(bucketColors[2], "pulsing", 1, new arrowHandler((whichShot, whichColor, unused) => bucketShotJackpot(whichShot, whichColor)), shotsClearAfterHit, i, 2);
                    }
                }
            break;
            case 3:
                //turn on red arrows
                for (i = 0; i < 8; i++) {
                    if (bucketLocRed[i] == 1) {
                        game.arrows[bucketLoc[i]].modeHandler(bucketColors[3], "pulsing", 1, new arrowHandler((whichShot, whichColor, unused) => bucketShotJackpot(whichShot, whichColor)), shotsClearAfterHit, i, 3);
                    }
                }
            break;
        }
            
        //update the kickers to match the current color
        rgbMode.setAll("speakers", bucketColors[selectLock]);

        // A positive delay lets a pending splash finish before the base display is redrawn.
        if (updateDisplay) {
            if (updateDisplayDelay > 0) {
                delaySystem.delay("over_bucket_splash", Name, updateDisplayDelay, delegate() { 
                    update_display(); 
                });
            } else {
                update_display();
            }
        }
    }

    /// <summary>
    /// Scores one lit bucket shot. The bucket gains bucketFillValues for that slot, for example
    /// slot 0 adds 300,000 to the colour hit. The player also gets baseMBvalue as a jackpot, scaled
    /// by MBmux. When shots clear after a hit, the slot goes dark and the colour count drops; a
    /// count of 0 switches the prompt to the right orbit. Redrawing the lights re-registers the
    /// remaining lit shots.
    /// </summary>
    public void bucketShotJackpot(int whichShot, int whichColor) {
        game.logicMode.giFlash(1, 255, 1, -1, false);
        bucketJackpots++;
        jackpotsGeneric++;
        bucketValue[whichColor] = bucketValue[whichColor] + (bucketFillValues[whichShot]);
        addModeScore(game.hookLockMode.baseMBvalue);
        // Totals record the unscaled baseMBvalue, while addModeScore above adds the MBmux-scaled
        // amount to the score.
        jackpotsTotal = jackpotsTotal + (game.hookLockMode.baseMBvalue);

        game.display.videoSplash("bucketIncrease", 100, 0, false, true);
        audioHelper.playSFX("jackpot_SFX");
        game.slingmode.jackpotSpeech();

        StringBuilder tempString = new StringBuilder();
        if (shotsClearAfterHit) {
            switch (whichColor) {
                case 1:
                    tempString.Append("YELLOW VALUE ADD");
                    bucketLocYellow[whichShot] = 0;
                    bucketCountYellow--;
                break;
                case 2:
                    tempString.Append("WHITE VALUE ADD");
                    bucketLocWhite[whichShot] = 0; 
                    bucketCountWhite--;
                break;
                case 3:
                    tempString.Append("RED VALUE ADD");
                    bucketLocRed[whichShot] = 0;
                    bucketCountRed--;
                break;
            }
        }

        tempString = new StringBuilder();
        switch (whichColor) {
            case 1:
                tempString.Append("YELLOW");
            break;
            case 2:
                tempString.Append("WHITE");
            break;
            case 3:
                tempString.Append("RED");
            break;
        }
        tempString.Append(" VALUE: ");
        tempString.Append(game.convertScore(bucketValue[whichColor]));

        game.display.splashTextChunky("value_C", bucketColors[whichColor], game.TCMblack, 0, 8, tempString.ToString(), 640, 80, 0, 0, 1999, "center", -5);

        game.toggleRot();
        game.display.splashTextChunky("jackpot", game.TCMoffwhite, game.TCMred, game.rotationToggle, 16, "JACKPOT", 640, 300, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "jackpot", "chunky", 640, 300, 5, 100, "zoom", "single"),
            "splash").setScaleTime(0.2, true);
        game.display.splashTextChunky("jpValue", bucketColors[whichColor], game.TCMblack, game.rotationToggle, 20, game.convertScore(game.hookLockMode.baseMBvalue), 640, 510, 2, 0, 1999, "center", -5);
        //update the display if no re-spawning is needed, there is some special logic with that
        drawHookMBHookLights(true, 0.5);
    }

    /// <summary>
    /// Only handles a right orbit made while the selected bucket is still empty: it shows how to
    /// fill it and awards 50,000 (times MBmux). With value in the bucket nothing happens here; the
    /// lock is handled by evt_hookMBlockdrop.
    /// </summary>
    public bool evt_mode_right_orbit() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        //need to make selection (and bucket needs to have a value) to work otherwise 50k is awarded
        if (bucketValue[selectLock] == 0) {
            game.display.videoSplash("right_orbit_MB_prompt", 100, 0, false, true);
            audioHelper.playSFX("wrong_path");
            string arrow = "redArrow";
            switch (selectLock) {
                case 1:
                    arrow = "yellowArrow";
                    break;
                case 2:
                    arrow = "whiteArrow";
                    break;
                case 3:
                    arrow = "redArrow";
                    break;
            }
            
            game.display.splashImage(arrow, 200, 190, -5, 15, 0, 0xffff, 0);
            game.display.splashImage("blackArrow", 200, 190, -4, 15, 0, 0xffff, 0);
            game.display.splashImage(arrow, 1080, 190, -5, -15, 0, 0xffff, 0);
            game.display.splashImage("blackArrow", 1080, 190, -4, -15, 0, 0xffff, 0);

            game.display.splashTextChunky("promptF", game.TCMoffwhite, game.TCMblack, 0, 12, "MAKE COLOR SHOTS", 640, 400, 4, 0, 1999, "center", -5);
            game.display.splashTextChunky("promptG", game.TCMoffwhite, game.TCMblack, 0, 10, "TO LITE ORBIT LOCKS", 640, 580, 0, 0, 1999, "center", -5);

            addModeScore(50000);

            delaySystem.delay("update_displayCOW", Name, 0.5, delegate()
            { 
                update_display(); 
            });
        }
        return true;
    }

    /// <summary>
    /// Each door hit before the door is open raises doorBoostValue by 150,000, so the first hit
    /// takes it from 500,000 to 650,000, and tells the player the captive ball opens the door.
    /// </summary>
    public bool evt_doorKnocked() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        game.display.videoSplash("doorMB_how_to", 100, 0, false, true);
        audioHelper.playSFX("wrong_path");
        
        doorBoostValue += superJackpotBoostBase;
        
        StringBuilder tempString = new StringBuilder("DOOR BOOST: ");
        tempString.Append(game.convertScore(doorBoostValue));
        game.display.splashTextChunky("promptAA", game.TCMyellow, game.TCMblack, 0, 8, tempString.ToString(), 640, 80, 0, 0, 1999, "center", -5);
        
        game.display.splashTextChunky("promptF", game.TCMoffwhite, game.TCMblack, 0, 8, "CAPTIVE BALL\nOPENS DOOR FOR", 640, 360, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("promptG", game.TCMmagenta, game.TCMblack, 0, 10, "SUPER JACKPOT", 640, 520, 2, 0, 1999, "center", -5);
        
        delaySystem.delay("update_displayFROG", Name, 0.5, delegate()
        { 
            update_display(); 
        });
        return true;
    }

    /// <summary>
    /// A ball has dropped into the hook lock for the selected bucket: it shows the locked value and
    /// counts the ball as physically locked. The next bucket choice waits for the drain scan so the
    /// active-ball count is settled.
    /// </summary>
    public bool evt_hookMBlockdrop() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        audioHelper.playSFX("bucketLocked");
        game.display.videoSplash("bucketsFilled", 100, 0, false, true);
        string[] colors = {" ", "YELLOW", "WHITE", "RED"};
        game.display.splashTextChunky("jackpotX", bucketColors[selectLock], game.TCMblack, 0, 12, colors[selectLock]+" VALUE LOCKED", 640, 360, 4, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "jackpotX", "chunky", 640, 360, 5, 100, "zoom", "single"),
            "splash").setScaleTime(0.2, true);
        game.display.splashTextChunky("jpValueX", bucketColors[selectLock], game.TCMblack, 0, 20, game.convertScore(bucketValue[selectLock]), 640, 550, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(
            new textAnimate(game, "jpValueX", "chunky", 640, 550, 3,3, "shake", "single"),
            "splash");

        game.hookLockMode.lockedHookBalls++;
        game.trough.physicalBallLocked("HOOK MB");
        //add a delay to let the device settle first
        if (!game.trough.checkDrainSettle("hookMBlockdrop_drainScanDelayA")) {
            evt_hookMBlockdrop_drainScanDelayA();
        }
        return true;
    }

    /// <summary>
    /// Decides what follows a lock. With balls still in play, it picks the next unlocked bucket
    /// and, if only one ball remains, shuts the grinder and, unless a ball is frozen, the freezer
    /// lock. With none in play, a frozen ball is released to continue, otherwise the buckets are
    /// cashed out 2.8 seconds later.
    /// </summary>
    public bool evt_hookMBlockdrop_drainScanDelayA()
    {
        game.hookLockMode.restoreTiltSuppressStatus();
        
        if (game.trough.activeBalls != 0) {
            game.logicMode.giFlash(2, 255, 1, -1, true);
            // Bucket changes are blocked until 1.5 seconds after a lock so the hook indexer can
            // settle.
            delaySystem.delay("icanchangeicanchange", Name, 1.5, delegate() {
                canChange = true;
            });
            findEmptyLock();
            
            if (checkForOneBall()) {
                //dump the grinder
                if (game.logicMode.isGrinding == false) {
                    game.logicMode.grinderDisable();
                } else {
                    game.logicMode.dumpGrinder();
                }

                if (game.freezerMode.frozenBall == false) {
                    game.freezerMode.disable_freezer_lock();
                }
            }
            return true;
        }
        game.logicMode.giFlash(1, 255, 2, -1, true);
        drawHookMBHookLights(false);
        if (game.freezerMode.frozenBall) {
            //kick out this frozen ball after a short delay
            frozenBallRelease(false);
            //give time for frozen ball to clear
            findEmptyLock();
            //create some delay for another user bucket change
            delaySystem.delay("icanchangeicanchange", Name, 1.5, delegate() {
                canChange = true;
            });
        } else {
            //only 1 bucket full left? - this ball doesn't count, don't enable slingshot rules
            canChange = false;
            delaySystem.delay("bucketsFilledLOAD", Name, 2.8, delegate() {
                allBucketsLoaded();
            });
        }
        return true;
    }

    /// <summary>
    /// Moves selection to the next bucket after a lock, preferring the neighbour in the current
    /// direction and skipping a locked middle bucket. For example, yellow locked goes to white
    /// going up, and white then goes to red; red locked goes to white, or to yellow if white is
    /// locked.
    /// </summary>
    public void findEmptyLock()
    {
        bool up = true; //true move up, false move down
        switch (selectLock) {
            case 1:
                if (game.hookLockMode.lockState[2] == 10) {
                    selectLock = 3;
                    selectDirection = false;
                } else {
                    selectLock = 2;
                    selectDirection = true;
                }
            break;
            case 2:
                if (selectDirection == false) {
                    //did that one
                    if (game.hookLockMode.lockState[1] == 10) {
                        selectLock = 3;
                        selectDirection = false;
                    } else {
                        selectLock = 1;
                        selectDirection = true;
                    }
                } else if(selectDirection == up) {
                    if (game.hookLockMode.lockState[3] == 10) {
                        selectLock = 1;
                        selectDirection = true;
                    } else {
                        selectLock = 3;
                        selectDirection = false;
                    }
                }
            break;
            case 3:
                if (game.hookLockMode.lockState[2] == 10) {
                    selectLock = 1;
                    selectDirection = true;
                } else {
                    selectLock = 2;
                    selectDirection = false;
                }
            break;
        }
        game.hookLockMode.moveIndexer(selectLock);
        drawHookMBHookLights(true, 0.5);
    }

    /// <summary>
    /// Cashes out the cycle: the three bucket values are summed and multiplied by bucketCycle and
    /// winMux. For example, 700,000 + 400,000 + 300,000 in cycle 2 with no previous wins gives
    /// 1,400,000 * 2 * 1 = 2,800,000. That amount is added to the score (scaled by MBmux) and to
    /// bucketsTotal (unscaled), and the hook balls are dumped 2.5 seconds later.
    /// </summary>
    public void allBucketsLoaded() {
        hookDumps++;
        StringBuilder message;

        int bucketsThisCycle = bucketValue[1]+bucketValue[2]+bucketValue[3];

        bucketsThisCycle = bucketsThisCycle * (bucketCycle) * winMux;
        game.display.videoSplash("bucketTotals", 100, 0, false, true);

        message = new StringBuilder("CYCLE MUX: " + bucketCycle);
        message.Append("X          MODE MUX: " + winMux + "X");
        game.display.splashTextChunky("mathWarsEpisode1", game.TCMyellow, game.TCMblack, 0, 7, message.ToString(), 640, 80, 0, 0, 1999, "center", -5);
        

        game.display.splashTextChunky("totalBucketX", game.TCMoffwhite, game.TCMblack, 0, 12, "TOTAL BUCKET VALUE", 640, 360, 0, 0, 1999, "center", -5);
        var totalTextAnimation = game.display.addAnimatedText(new textAnimate(
            game, "totalBucketX", "chunky", 640, 360, 5, 100, "zoom", "single"),
            "splash");
            totalTextAnimation.setScaleTime(0.2, true);
        game.display.splashTextChunky("totalValueY", bucketColors[selectLock], game.TCMblack, 0, 20, game.convertScore(bucketsThisCycle), 640, 550, 2, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "totalValueY", "chunky", 640, 550, 0, 100, "zoom", "chainStart"), "splash");
            totalTextAnimation.setScaleTime(0.4, true);
        game.display.addAnimatedText(new textAnimate(
            game, "totalValueY", "chunky", 640, 550, 5, 5, "shake", "chainEnd"),
            "splash");
        
        audioHelper.playSFX("bucketsFilled");
        addModeScore(bucketsThisCycle);
        bucketsTotal = bucketsTotal + (bucketsThisCycle);

        //shake knockerbox for the npc
        game.knockershakermode.shake_1_sec();
        
        //Reward these please
        bucketsFilled(2.5);

        //update mode total in LCD
        delaySystem.delay("update_displaySLOTH", Name, 0.5, delegate()
        {
            update_display();
        });
    }

    /// <summary>
    /// Common entry to dumping: it blocks bucket changes, then either redraws and dumps after
    /// dumpGap seconds to start another cycle, or dumps immediately with endMode to finish the
    /// mode.
    /// </summary>
    public void bucketsFilled(double dumpGap=1, bool resetAfter=true) {
        canChange = false;
        if (resetAfter) {
            drawHookMBHookLights(false);
            
            delaySystem.delay("dumpHooksMBandReset", Name, dumpGap, delegate() {
                dumpHooksMB();
            });
        } else {
            dumpHooksMB(true);
        }
    }

    /// <summary>
    /// Releases every ball in the hook lock and clears the lock counters. With endMode, all 23
    /// arrows are turned off, modestarted is cleared so tick and handlers go quiet, and the win
    /// check runs 1.5 seconds later. Otherwise the next cycle is prepared: values cleared, cycle
    /// multiplier raised, ball save refreshed, and new shots spawned after 2.5 seconds.
    /// </summary>
    public void dumpHooksMB(bool endMode=false)
    {
        //this makes the lights from all 3 locks go dark during the motor move over
        game.hookLockMode.hookMovingManual = true;
        // Indexer 0 is the release position; the delayed block below moves it back to slot 1 once
        // the balls are out.
        game.hookLockMode.moveIndexer(0);

        //move the balls to live balls
        game.trough.lockedToActive(game.hookLockMode.lockedHookBalls, "HOOK MB");

        delaySystem.delay("dumpHooksMBsoundFX", Name, 0.25, delegate() { 
            //play sound after the balls have been released
            audioHelper.playSFX("bucketsDumped");
        });
        game.hookLockMode.lockedHookBalls = 0;
        game.hookLockMode.hookLockEnable = false;
        game.hookLockMode.isHookLockFull = false;
        game.hookLockMode.setHookLights(0);

        if (endMode) {
            game.display.Text("Dumping hook balls and ending mode...");
            //turn off all the arrows
            for (int j = 0; j < 23; j++) {
                game.arrows[j].modeHandlerOff();
            }
            modestarted = false;
            delaySystem.delay("resetLocksEndMode", Name, 1.5, delegate()
            {
                checkWinCondition();
            });
            return;
        }

        
        //add a delay to let the device settle first
        if (!game.trough.checkDrainSettle("dumpHooksMB_drainScanDelay")) {
            evt_dumpHooksMB_drainScanDelay();
        }

        game.display.Text("Dumping hook balls for MB");
        delaySystem.delay("resetLocksMB", Name, 1, delegate()
        {
            game.hookLockMode.hookLockPaused = false;
            game.hookLockMode.hookLockEnable = false;
            game.hookLockMode.lockLoading = 0;
            //workaround
            game.hookLockMode.moveIndexer(1);
            game.hookLockMode.manualMoveComplete();
            //refresh the ballsave timer to start again
            game.ballsavemode.startMBsave(game.standard_MBsave_time);
        });
        if (!game.tiltmode.tilted) {
            update_display();
        }
        
        //increment the mux and set this bucket cycle back up
        for (int i = 0; i < 4; i++) {
            bucketValue[i] = 0;
        }
        bucketCycle++;

        delaySystem.delay("gapSLOTH!", Name, 2.5, delegate() {
            setupBucketShotChanger();
        });

        
        game.logicMode.leftOrbitSuppress = true;
        delaySystem.delay("leftOrbitSuppress_MB", Name, 4, delegate() {
            game.logicMode.leftOrbitSuppress = false;
        });
    }

    /// <summary>
    /// After a dump settles, the freezer lock and grinder stagger are re-enabled only if more than
    /// one ball is active, since both are shut off when play is down to one ball.
    /// </summary>
    public bool evt_dumpHooksMB_drainScanDelay()
    {
        if (checkForMultipleBalls()) {
            game.freezerMode.enable_freezer_lock(game.arrowColorLock);
            game.freezerMode.freezerRespondToMBover = true;
            //enable it here again
            game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
        }
        return true;
    }

    /// <summary>
    /// Ends a freeze: it clears the freeze timer state and target lamps, kicks the frozen ball out,
    /// and after the drain scan re-arms the grinder and freezer if several balls are in play.
    /// success only appears in the debug text; the award, if any, is given by the caller.
    /// </summary>
    public void frozenBallRelease(bool success)
    {
        //make sure this wasn't a stale / queued hook release
        if (modestarted == false) {
            return;
        }

        //spawn a new ball this way at least
        game.display.Text("HOOK MB Frozen Ball release " + success);
        freezeLockActive = false;
        pinAPI.led_disable("right_target_1");
        pinAPI.led_disable("right_target_2");
        pinAPI.led_disable("right_target_3");
        game.freezerMode.targetAltControl(false);
        freezeBonus = 0;

        game.freezerMode.releaseFrozenBall();

        //add a delay to let the device settle first
        if (!game.trough.checkDrainSettle("frozenBallRelease_drainScanDelay")) {
            evt_frozenBallRelease_drainScanDelay();
        }
    }

    public bool evt_frozenBallRelease_drainScanDelay()
    {
        if (checkForMultipleBalls()) {
            if (game.logicMode.isGrinding == false) {
                game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
            }
            
            //re-enable the freezer, there may be 2 balls to chill out now
            game.freezerMode.enable_freezer_lock(game.arrowColorLock);
            game.freezerMode.freezerRespondToMBover = true; 
        }
        return true;
    }

    /// <summary>
    /// Awards the grinder super jackpot of 1,000,000 plus grinderBoostValue, which is 1,200,000 at
    /// start and 150,000 more per grinder divert. grinderSuperActive tells evt_grindExit that this
    /// collection already scheduled a display refresh.
    /// </summary>
    public void collectGrinderSuper() {
        if (game.logicMode.isGrinding) {
            game.logicMode.dumpGrinder();
        }
        jackpotsGeneric++;
        superJackpots++;
        grinderSuperActive = true;
        int finalValue = 1000000 + grinderBoostValue;

        game.display.videoSplash("grinderSuperMB", 100, 0, false, true);
        audioHelper.playSFX("jackpot_super_SFX");
        game.slingmode.jackpotSpeech(true, 0.5);

        game.toggleRot();
        game.display.splashTextChunky("jackpot", game.TCMmagenta, game.TCMblack, 
        game.rotationToggle, 16, "SUPER JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single"),
            "splash").setScaleTime(0.2, true);
        game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, 
        game.rotationToggle, 20, game.convertScore(finalValue), 640, 470, 2, 0, 1999, "center", -5);
        //add to the total score for this mode
        addModeScore(finalValue);
        superJackpotsTotal = superJackpotsTotal + (finalValue);
        //update mode total in LCD
        delaySystem.delay("update_displayWORMS", Name, 0.5, delegate()
        { 
            update_display(); 
        });
    }

    public bool checkForMultipleBalls()
    {
        if (game.trough.activeBalls > 1) {
            game.display.Text("HOOK LOCK MB: MULTIPLE BALLS DETECTED, ENABLING SECONDARY LOCKS");
            return true;
        }
        return false;
    }

    public bool checkForOneBall()
    {
        if (game.trough.activeBalls == 1) {
            game.display.Text("One active ball remaining, taking action(s)...");
            return true;
        } else if (game.trough.activeBalls == 0) {
            bucketsFilled(1, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// First captive ball hit opens the door super; further hits while it is open add 300,000
    /// (twice the boost base) to doorBoostValue and flash the remaining gas lights, pulsing them a
    /// second later.
    /// </summary>
    public bool evt_hookMBcaptiveHit()
    {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        if (doorState == false) {
            liteDoorSuper();
        } else {
            doorBoostValue += superJackpotBoostBase*2;
            StringBuilder tempString = new StringBuilder("SUPER BOOST: ");
            tempString.Append(game.convertScore(doorBoostValue));
            game.display.update_chunky_text("super_burst_for_countdown", tempString.ToString());
            audioHelper.playSFX("superDoorBuild");
            superGasFlash(1);
            delaySystem.delay("superGasFlashM", Name, 1, delegate(){
                superGasFlash(2);
            });
        }
        return true;
    }

    /// <summary>
    /// Opens the door for the timed super: the door and arrow 10 are lit and the countdown is
    /// reset. Setting doorState makes mode_tick start counting door steps.
    /// </summary>
    public void liteDoorSuper() {
        game.doorMode.changeDoor("open");
        pinAPI.blinkLight("door_kill_square", game.arrowColorSuper, 2);
        game.arrows[10].modeSet(this, game.arrowColorSuper, "blinking", 2, false);
        audioHelper.playSFX("superDoorOpen");

        doorSeconds = 0;
        doorTimerTicks = 0;
        doorState = true;
        superGasFlash(2);

        audioHelper.speechRange("shoot_the_door_", 3, false, false, false);
    }

    /// <summary>
    /// Closes the door super and resets its lamps. The grace window is opened only if the door was
    /// actually open, so a routine call from a start path cannot create one. doorSeconds is set to
    /// -1.
    /// </summary>
    public void liteDoorSuperOff(bool gracePeriod=false) {
        if (gracePeriod) {
            if (doorState) {
                doorSuperGrace = true;
                delaySystem.delay("gracePeriodDoorSuper", Name, 1, delegate() {
                    doorSuperGrace = false;
                });
            }
        }
        doorState = false;
        doorSeconds = -1;
        game.doorMode.changeDoor("closed");
        pinAPI.led_disable("door_kill_square");
        game.arrows[10].modeOff();
        for (int i = 1; i < 6; i++) {
            pinAPI.pulseLight(game.hookLockMode.gasLights[i], game.TCMmagenta);
        }
        game.arrows[10].modeOff();
    }

    /// <summary>
    /// A divert into the grinder raises grinderBoostValue by 150,000 and arms arrow 1 to collect
    /// the grinder super. If the drain scan then finds one ball in play with another frozen, the
    /// frozen ball is released.
    /// </summary>
    public bool evt_grindDiverted() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        grinderBoostValue += superJackpotBoostBase;
        game.display.videoSplash("grinderDivertedMB", 100, 0, false, true);
        StringBuilder tempString = new StringBuilder("GRINDER BOOST: ");
        tempString.Append(game.convertScore(grinderBoostValue));
        game.display.splashTextChunky("promptDEAD", game.TCMred, game.TCMblack, 
        0, 8, tempString.ToString(), 640, 80, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("promptBEEF", game.TCMgreen, game.TCMblack, 
        0, 14, "GRINDER LOCKED", 640, 580, 4, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "promptBEEF", "chunky", 640, 580, 4,4, "shake", "single"),
            "splash");

        game.arrows[1].modeHandler(game.arrowColorSuper, "blinking", 2, new AnonDelayedHandler(delegate() { 
            collectGrinderSuper(); 
        }), true);
        grinderSuperActive = false;
        delaySystem.delay("updateBG_stuff", Name, 0.5, delegate()
        { 
            update_display(); 
        });
        //add a delay to let the device settle first
        if (!game.trough.checkDrainSettle("grindDiverted_drainScanDelay")) {
            evt_grindDiverted_drainScanDelay();
        }
        return true;
    }

    public bool evt_grindDiverted_drainScanDelay()
    {
        if (game.trough.activeBalls == 1 && game.freezerMode.frozenBall) {
            frozenBallRelease(false);
        }
        return true;
    }

    /// <summary>
    /// Collects the door super while the door is open or within the one-second grace after timeout.
    /// The value is 2,000,000 plus 1,000,000 per unexpired door step plus doorBoostValue. For
    /// example, at doorSeconds 2 with the base boost that is 2,000,000 + 4,000,000 + 500,000 =
    /// 6,500,000. A grace collection is doubled.
    /// </summary>
    public bool evt_mode_door_scoop()
    {

        if (hookStackedMB || modestarted == false) {
            return true;
        }

        // collect the super jackpot for the door
        if (doorState || doorSuperGrace) {
            doorState = false;
            jackpotsGeneric++;
            superJackpots++;
            //cancel the super gas light flashing
            delaySystem.cancel_delayed("superGasFlashM", Name);
            int finalValue = 2000000 + ((6 - doorSeconds)*1000000) + doorBoostValue;
            game.display.videoSplash("doorReleased", 100, 0, false, true);
            audioHelper.playSFX("superDoorCollect");
            game.slingmode.jackpotSpeech(true);

            game.toggleRot();
            game.display.splashTextChunky("jackpot", game.TCMmagenta, game.TCMblack, 
            game.rotationToggle, 16, "SUPER JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(
                game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single"),
                "splash").setScaleTime(0.2, true);
            game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, 
            game.rotationToggle, 20, game.convertScore(finalValue), 640, 470, 2, 0, 1999, "center", -5);
            if (doorSuperGrace) {
                
                game.display.splashTextChunky("promptDEADBEEF", game.TCMoffwhite, 
                game.TCMblack, 0, 8, "NICK OF TIME BONUS!", 640, 80, 2, 0, 1999, "center", -5);
                // The splash above already showed the undoubled value; only the score and totals
                // get the doubled amount.
                finalValue = finalValue * 2;
                doorSuperGrace = false;
            }
            //turn off the timer and door state variables
            liteDoorSuperOff();

            //add to the total score for this mode
            addModeScore(finalValue);
            superJackpotsTotal = superJackpotsTotal + (finalValue);
            //leatherface spin
            game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0,10) > 5));
            //update mode total in LCD
            delaySystem.delay("update_displayBIRD", Name, 0.5, delegate()
            { 
                update_display(); 
            });
        }
        return true;
    }

    /// <summary>
    /// The grinder has released its ball: arrow 1 is turned off, the display is refreshed unless
    /// collectGrinderSuper already did so, and the grinder stagger is re-enabled after the drain
    /// scan if several balls remain.
    /// </summary>
    public bool evt_grindExit()
    {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        game.arrows[1].modeHandlerOff();
        if (grinderSuperActive == false) {
            delaySystem.delay("updateBG_stuff", Name, 0.5, delegate()
            { 
                update_display(); 
            });
        }
        grinderSuperActive = false;
        //add a delay to let the device settle first
        if (!game.trough.checkDrainSettle("grindExit_drainScanDelay")) {
            evt_grindExit_drainScanDelay();
        }
        return true;
    }

    public bool evt_grindExit_drainScanDelay()
    {
        if (checkForMultipleBalls()) {
            game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
        }
        return true;
    }

    /// <summary>
    /// A ball was frozen: freezerBoostValue rises by 150,000, the right three targets are lit and
    /// handed over from the freezer, and the 100-step release countdown starts. If the drain scan
    /// finds only one ball left, the grinder is shut.
    /// </summary>
    public bool evt_freezeBallLocked() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        game.lightShows.hookMBfreezerLocked.play(2, false, null);
        game.display.videoSplash("freezerMBlock", 100, 0, false, true);
        audioHelper.playSFX("hookMBfreezerLocked");
        
        freezerBoostValue += superJackpotBoostBase;
        StringBuilder tempString = new StringBuilder("FREEZER BOOST: ");
        tempString.Append(game.convertScore(freezerBoostValue));
        game.display.splashTextChunky("promptDD", game.TCMlightblue, 
        game.TCMblack, 0, 8, tempString.ToString(), 640, 80, 0, 0, 1999, "center", -5);
        
        game.display.splashTextChunky("promptEE", game.TCMlightblue, 
        game.TCMblack, 0, 14, "FREEZER LOCKED", 640, 360, 4, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "promptEE", "chunky", 640, 360, 4,3, "shake", "single"),
            "splash");
        pinAPI.blinkLight("right_target_1", game.arrowColorSuper, 2);
        pinAPI.blinkLight("right_target_2", game.arrowColorSuper, 2);
        pinAPI.blinkLight("right_target_3", game.arrowColorSuper, 2);

        game.freezerMode.targetAltControl(true);
        //alt control the right 3 target color
        freezeLockActive = true;
        freezeBonusTimer = 100;
        // Set to 100 * 500,000 = 50,000,000 here and reset to 0 by frozenBallRelease and evt_tilt.
        freezeBonus = freezeBonusTimer * 500000;
        delaySystem.delay("updateBG_stuffX2", Name, 0.5, delegate()
        { 
            update_display(); 
        });
        //add a delay to let the device settle first
        if (!game.trough.checkDrainSettle("freezeBallLocked_drainScanDelay")) {
            evt_freezeBallLocked_drainScanDelay();
        }

        //if the timer ever hits 0, freezer kicks out and buckets will have to be filled to restart the orbit color
        return true;
    }

    public bool evt_freezeBallLocked_drainScanDelay()
    {
        if (checkForOneBall()) {
            //disable grinder if no other ball joined - freezer stays alive since mode overi will flush it
            if (game.logicMode.isGrinding == false) {
                game.logicMode.grinderDisable();
            } else {
                game.logicMode.dumpGrinder();
            }
        }
        return true;
    }

    public bool evt_targetAltModePaint() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        //this event gets called on bar_thruster_tick only when the 6-target bank is all hit and the target_modal coil is pulsed
        if (freezeLockActive) {
            pinAPI.blinkLight("right_target_1", game.arrowColorSuper, 2);
            pinAPI.blinkLight("right_target_2", game.arrowColorSuper, 2);
            pinAPI.blinkLight("right_target_3", game.arrowColorSuper, 2);
        }
        return true;
    }

    /// <summary>
    /// Any freezer switch while a ball is frozen pays the freezer super and releases it. lastSwitch
    /// is reset to 0 after freezerPlayerRelease has read it.
    /// </summary>
    public bool evt_anyFreezerSwitch() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        if (game.freezerMode.frozenBall) {
            freezerPlayerRelease(false);    
        }
        game.freezerMode.lastSwitch = 0;
        return true;
    }

    public bool evt_freezerDoubleLoaded() {
        if (hookStackedMB || modestarted == false) {
            return true;
        }
        freezerPlayerRelease(true);
        return true;
    }

    /// <summary>
    /// Pays the freezer super of 2,000,000 plus freezerBoostValue (2,750,000 at the base boost). It
    /// is doubled for a double-loaded freezer and multiplied by 4 when freezerMode.shatz is set, so
    /// both together give 22,000,000 at the base boost. The frozen ball is then released, and shatz
    /// is cleared only when the last switch was 3.
    /// </summary>
    public void freezerPlayerRelease(bool doubleBall=false) {
        jackpotsGeneric++;
        superJackpots++;
        game.lightShows.hookMBfreezerReleased.play(2, false, null);
        game.display.videoSplash("jerryFreezerJackpot", 100, 0, false, true);
        audioHelper.playSFX("hookMBfreezerReleased");

        int finalValue = 2000000 + freezerBoostValue;
        if (doubleBall) {
            game.display.splashTextChunky("DOUBLEDOUCHE", game.TCMyellow, game.TCMblack,
            0, 8, "DOUBLE BONUS!", 640, 640, 2, 0, 1999, "center", -5);
            finalValue = finalValue * 2;
        }

        //shatz mod!
        if (game.freezerMode.shatz) {
            game.display.splashTextChunky("SHATZSHOW", game.TCMyellow, game.TCMred,
            0, 8, "4X SHATZ BONUS!", 640, 640, 2, 0, 1999, "center", -5);
            finalValue = finalValue * 4;
        }

        game.toggleRot();
        game.display.splashTextChunky("jackpot", game.TCMmagenta, game.TCMblack, 
        game.rotationToggle, 16, "SUPER JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(
            game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single"),
            "splash").setScaleTime(0.2, true);
        game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, 
        game.rotationToggle, 20, game.convertScore(finalValue), 640, 470, 2, 0, 1999, "center", -5);
        //add to the total score for this mode
        addModeScore(finalValue);
        superJackpotsTotal = superJackpotsTotal + (finalValue);

        if (game.freezerMode.lastSwitch == 3) {
            frozenBallRelease(true);
            game.freezerMode.shatz = false;
        } else {
            frozenBallRelease(true);
        }

        //update mode total in LCD
        delaySystem.delay("updateBG_stuff", Name, 0.5, delegate()
        { 
            update_display(); 
        });
    }
    
    /// <summary>
    /// The back right VUK switch blocks bucket changes; canChange is set again by spawnBucketShots
    /// or the delay after a hook lock.
    /// </summary>
    public bool sw_back_right_VUK_active() {
        if (hookStackedMB || game.gameStarted == false || modestarted == false) {
            return true;
        }
        if (canChange) {
            canChange = false;
        }
        
        return true;
    }

    /// <summary>
    /// Select button handler. It is ignored while a lock is loading, while changes are blocked,
    /// within 25 ticks of the last change, while the diverter loads, or when two or more buckets
    /// are locked. Selection ping-pongs through unlocked buckets: with none locked, presses go 1,
    /// 2, 3, 2, 1, 2, 3. selectDirection records whether white was entered going up or down.
    /// </summary>
    public bool sw_right_select_active()
    {   
        if (hookStackedMB || game.gameStarted == false || modestarted == false) {
            return true;
        }
        if (game.hookLockMode.lockLoading > 0 || canChange == false || changeTimer > 0 || game.hookLockMode.diverterLoading) {
            return true;
        }
        
        //figure out dual color state and handle it
        int oldSelect = selectLock;
        bool up = true; //true move up, false move down
        int lockedCount = 0;
        //is it locked, make sure a new bucket is selected
        for (int i = 1; i < 4; i++) {
            if (game.hookLockMode.lockState[i] == 10) {
                lockedCount++;
            }
        }       
        // With two buckets locked only one choice remains, so the press is ignored and no debounce
        // is started.
        if (lockedCount > 1) {
            return true;
        } else {
            changeTimer = 25;   
        }

        switch (selectLock) {
            case 1:
                if (game.hookLockMode.lockState[2] != 10) {
                    selectLock = 2;
                    selectDirection = true;
                } else if (game.hookLockMode.lockState[3] != 10) {
                    selectLock = 3;
                    selectDirection = false;
                } else {
                    selectLock = 1;
                    selectDirection = true;
                }
            break;
            case 2:
                if (selectDirection == up) {
                    // Always true inside this branch, since up is true.
                    if (selectDirection == true) {
                        if (game.hookLockMode.lockState[3] != 10) {
                            selectLock = 3;
                            selectDirection = false;
                        } else if (game.hookLockMode.lockState[1] != 10) {
                            selectLock = 1;
                            selectDirection = true;
                        } else {
                            selectLock = 2;
                        }
                    }
                } else {
                    if (game.hookLockMode.lockState[1] != 10) {
                        selectLock = 1;
                        selectDirection = true;
                    } else if (game.hookLockMode.lockState[3] != 10) {
                        selectLock = 3;
                        selectDirection = false;
                    } else {
                        selectLock = 2;
                    }
                }
            break;
            case 3:
                selectDirection = false;
                if (game.hookLockMode.lockState[2] != 10) {
                    selectLock = 2;
                } else if (game.hookLockMode.lockState[1] != 10) {
                    selectLock = 1;
                    selectDirection = true;
                } else {
                    selectLock = 3;
                }
            break;
        } 

        // All feedback only runs when the selection actually moved, so a press with no other
        // unlocked bucket is silent.
        if (oldSelect != selectLock) {
            game.display.videoSplash("colorSplash" + selectLock, 100, 0.25, false, true);
            game.hookLockMode.moveIndexer(selectLock);
            audioHelper.playSFX("bucketChanged");
            drawHookMBHookLights(true, 0.5);

            //run a tilt light show with the new color based on selection
            rgbMode.runShow((byte)(37+selectLock), false, true, true, true);

            //prevents the quick switch back and forth problem
            game.hookLockMode.hookMovingManual = true;
            delaySystem.delay("hookMovingManual", Name, 0.5, delegate()
            {
                 game.hookLockMode.manualMoveComplete();
            });
        }
        return true;
    }

    /// <summary>
    /// Queues the four end-of-mode totals under the same mode heading. JACKPOTS, SUPER JACKPOTS and
    /// BUCKET TOTAL are unscaled sums, while MODE TOTAL is the MBmux-scaled score.
    /// </summary>
    public void sendModeTotals(string modeStatus="MODE COMPLETE") {
        game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "JACKPOTS", game.convertScore(jackpotsTotal), modeStatus);
        game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "SUPER JACKPOTS", game.convertScore(superJackpotsTotal), modeStatus);
        game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "BUCKET TOTAL", game.convertScore(bucketsTotal), modeStatus);
        game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Tears the mode down. A beaten mode record is stored first, then the freezer, grinder, hook
    /// lock, lamps, arrows, music, combos and selection are returned to normal play. The mode is
    /// finally queued for termination.
    /// </summary>
    public void endHookMBmode()
    {
        // did we beat the score, update the highscore object now
        if (modeScoreBeatFlag == true) {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        game.logicMode.giBinaryControl(true);
        game.freezerMode.handleDoubleBalls = true;
        game.hookLockMode.captiveBallHookAdvance(true);
        game.trough.MBoverAutomatic = true;
        game.freezerMode.targetAltControl(false);
        audioHelper.fadeAmbienceChannelOut(1f);
        
        // Cancelling every pending step under this mode's name keeps delayed dumps, respawns and
        // display refreshes from running after the mode ends.
        delaySystem.cancel_delayed_mode(Name);
        delaySystem.cancel_delayed_mode("music");
        game.hookLockMode.suppressLockPaint = false;
        lightShowManager.stop_all();
        audioHelper.playMusicChannel("woods_ramp_3", 0.25f, 1f, false);

        game.freezerMode.disable_freezer_lock();
        pinAPI.led_disable("door_kill_square");
        game.hookLockMode.storeDefaultMBvalues();
        game.hookLockMode.resetHookLock();
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
        //turn off all the arrows
        for (int j = 0; j < 23; j++) {
            game.arrows[j].modeHandlerOff();
        }
        game.hookLockMode.setHookLights(0);
        lightShowManager.stop_all();
        game.logicMode.combo_settings(true);
        game.doorMode.doorScoopAutoKick = true;
        if (game.logicMode.isGrinding == false) {
            game.logicMode.grinderDisable();
        } else {
            game.logicMode.dumpGrinder();
        }
        if (!game.tiltmode.tilted) {
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.logicMode.defaultComboTimers();
        game.logicMode.unpauseSelection();
        game.logicMode.progressEnable();
        game.hookLockMode.update_lamps();
        game.logicMode.update_lamps();

        game.logicMode.vukAllowTest = false;
        modestarted = false;
        game.addToTerminateList(Name);
    }

    // victory is to earn 1 or more JPs. yes 11 bucket bonuses could exist with 0 JP.
    public bool modeWasWon()
    {   
        // A tilt never counts as a win. Otherwise any jackpot, bucket shot or super, wins the
        // mode, and the player's win count rises, which raises winMux and lowers bucketToSpawn
        // next time. Each call on a win changes audits and player records, so it should be called
        // once per mode end.
        if (game.tiltmode.tilted) {
            return false;
        }
        if (jackpotsGeneric > 0) {
            game.game_audits.total_hook_multiballs_completed.which++;
            game.logicMode.modeCompletedCheck(false);
            game.players[game.getCurrentPlayer()-1].hookMBwins++;
            game.players[game.getCurrentPlayer()-1].hookLockSpotPlayer--;
            // hookLockSpotPlayer is decremented but floored at 0.
            if (game.players[game.getCurrentPlayer()-1].hookLockSpotPlayer < 0){
                game.players[game.getCurrentPlayer()-1].hookLockSpotPlayer = 0;
            }
            
            return true;
        }
        return false;
    } 

    /// <summary>
    /// Both branches end the mode; totals are shown for a win, or for a loss unless the machine
    /// tilted.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon()) {
            sendModeTotals();
            game.showTotalsMode.runModeTotals(false);
            endHookMBmode();
        } else { //END OCCURS HERE
            if (!game.tiltmode.tilted) {
                sendModeTotals();
                game.showTotalsMode.runModeTotals(false);
            }
            endHookMBmode();
        }
    }

    /// <summary>
    /// Called when a ball leaves play. A stacked (or not yet started) mode ends itself as soon as
    /// one ball remains. Otherwise 0 or 1 remaining balls are handed to the specific handlers, and
    /// with two or more nothing happens.
    /// </summary>
    public bool evt_MBdecrementManual()
    {
        //there are no real mode related events in this mode that should cause a freezer wall to release
        if (hookStackedMB || modestarted == false) { //stacked MB is set up to never decrement but nice to have backup logic here
            //need to auto-end stacked mode if last ball is headed for the drain
            if (game.trough.activeBalls == 1) {
                game.display.Text("Only 1 active ball left, ending Stacked MB");
                modestarted = false;
                game.addToTerminateList(Name);
            }
            return true;
        }

        //handle extra ball specific modes
        switch(game.trough.activeBalls) {
            case 0:
                hookZeroActiveLeft();
            break;
            case 1:
                hookOneActiveLeft();
            break;
        }
        return true;
    }

    public bool evt_MBover()
    {
        if (hookStackedMB || modestarted == false) {
            game.hookLockMode.resetHookLock();
        }
        return true;
    }

    /// <summary>
    /// On a standalone tilt, a frozen ball is released directly and the hook balls are dumped with
    /// endMode, whose delayed checkWinCondition ends the mode. With no hook balls the mode ends at
    /// once. modeWasWon returns false while tilted, so a tilt is never a win.
    /// </summary>
    public bool evt_tilt()
    {
        if (hookStackedMB == false) {
            if (freezeLockActive) {
                //spawn a new ball this way at least
                game.display.Text("HOOK MB Frozen Ball release for TILT");
                freezeLockActive = false;
                pinAPI.led_disable("right_target_1");
                pinAPI.led_disable("right_target_2");
                pinAPI.led_disable("right_target_3");
                game.freezerMode.targetAltControl(false);
                freezeBonus = 0;

                game.freezerMode.releaseFrozenBall();
            }

            if (game.hookLockMode.lockedHookBalls > 0) {
                game.display.Text("HOOK MB: Hook lock ball(s) dumping for TILT");
                //dump the balls to the play field
                dumpHooksMB(true);
            } else {
                checkWinCondition();
            }
            game.hookLockMode.killSlowMove();
        }
        return true;
    }

    /// <summary>
    /// No balls on the playfield. With none locked anywhere the mode ends and the ball drains. With
    /// one locked, it is freed as the final ball and the mode ends. With more locked, a frozen ball
    /// is released to keep play going, or else the buckets are cashed out, which dumps the hook
    /// balls.
    /// </summary>
    public void hookZeroActiveLeft()
    {
        game.display.Text("HOOK MB: No active balls left on PF");
        if (game.trough.lockedBalls == 0) {
            //mode winner check happens often - it's very difficult to lose the one and only ball
            checkWinCondition();
            game.trough.down_the_drain();
        } else {
            if (game.trough.lockedBalls == 1) {
                //there are no more lockedballs, they all came live
                game.trough.multiballActive = false;
                //alert the trough that there is just 1 ball left
                if (game.freezerMode.isFreezerLoaded()) {
                    //release it for the final single ball
                    game.display.Text("HOOK MB: Freezer ball -> single active ball");
                    frozenBallRelease(false);
                    checkWinCondition();
                }

                if (game.hookLockMode.lockedHookBalls > 0) {
                    game.display.Text("HOOK MB: Hook lock ball -> single active ball");
                    dumpHooksMB(true);
                }
            } else {
                //there are locked balls left 2,3,4
                //still in play, potentially with a frozen ball, release it right now
                if (game.freezerMode.isFreezerLoaded()) {
                    //release the ball right now to fill back in the freezer wall
                    game.display.Text("HOOK MB: Freezer ball -> single active ball");
                    frozenBallRelease(false);
                } else {
                    //make sure the buckets aren't already scheduled for release
                    if (delaySystem.getRemainingTime("dumpHooksMBandReset", Name) == 0) {
                        allBucketsLoaded();
                    }
                }
            }
        }
    }

    /// <summary>
    /// One ball left. With nothing locked, the standalone mode turns multiball off and runs the win
    /// check, while a stacked mode simply terminates. With balls still locked, only the grinder is
    /// shut, holding its ball or dumping it if it is grinding.
    /// </summary>
    public void hookOneActiveLeft()
    {
        game.display.Text("HOOK MB: 1 active ball left on PF");
        if (game.trough.lockedBalls == 0) {
            if (hookStackedMB == false) {
                game.trough.multiballActive = false;
                game.display.Text("HOOK MB: PF ball -> single active ball");
                game.trough.MBoverAutomatic = false;
                checkWinCondition();
            } else {
                game.display.Text("HOOK MB: One ball left - stacked mode OVER");
                game.hookLockMode.update_lamps();
                game.logicMode.update_lamps();
                modestarted = false;
                game.addToTerminateList(Name);
            }
        } else {
            //dump the grinder if it's active
            if (game.logicMode.isGrinding == false) {
                game.logicMode.grinderDisable();
            } else {
                game.logicMode.dumpGrinder();
            }
        }
    }

    /// <summary>
    /// Replaces the prompt-bar text, stopping any running base-layer text animation first so an old
    /// scroll does not move the new message; animate adds a horizontal scroll.
    /// </summary>
    public void makePromptMessage(string message, Color32 color, int size, bool animate=false, int blinkTime=0) {
        game.display.killAnimatedTextBase();
        game.display.remove_text_by_name("MBpromptBarText");
        game.display.baseTextFlat("MBpromptBarText", color, -5, 0, size, message, 640, 177, blinkTime);
        if (animate) {
            game.display.addAnimatedText(new textAnimate(game, "MBpromptBarText", "flat", 640, 177, 630, 650, "hori", "single"), "base");
        }
    }

    public void drawLockArrow() {
        if (game.freezerMode.isFreezerLockLit()) {
            game.display.arrowLCD("greenArrow", 1213, 207, -23, 4, 0f, 50f, "blackArrow");
            game.display.baseTextChunky("HOOK_LOCKLIT", game.TCMoffwhite, game.TCMblack, -10, 0, 7, "LOCK LIT", 1120, 300, 0, "center");
        }
    }

    /// <summary>
    /// Shot prompt for the selected bucket: once its colour has no lit shots left it points to the
    /// right orbit and blinks, otherwise it asks for that colour's shots and scrolls.
    /// </summary>
    public void drawShotPromptBarText()
    {
        switch(selectLock) {
            case 1:
                if (bucketCountYellow == 0) {
                    makePromptMessage("SHOOT RIGHT ORBIT", game.TCMyellow, 7, false, 4);
                } else {
                    makePromptMessage("MAKE YELLOW SHOTS", game.TCMyellow, 7, true);
                }
                break;
            case 2:
                if (bucketCountWhite == 0) {
                    makePromptMessage("SHOOT RIGHT ORBIT", game.TCMoffwhite, 7, false, 4);
                } else {
                    makePromptMessage("MAKE WHITE SHOTS", game.TCMoffwhite, 7, true);
                }
                break;
            case 3:
                if (bucketCountRed == 0) {
                    makePromptMessage("SHOOT RIGHT ORBIT", game.TCMoffwhite, 7, false, 4);
                } else {
                    makePromptMessage("MAKE RED SHOTS", game.TCMred, 7, true);
                }
                break;
        }
    }

    /// <summary>
    /// Background layout that draws the next cycle multiplier and the three bucket values, then the
    /// base scores; dis_hook_BG_1_2 draws the same layout.
    /// </summary>
    public bool dis_hook_BG_1_1()
    {
        StringBuilder message = new StringBuilder("NEXT BUCKETS FILLED MULTIPLIER: ");
        message.Append(game.convertScore(bucketCycle));
        game.display.baseTextChunky("bucket_mux_text", game.TCMoffwhite, game.TCMred, -5, 0, 7, 
            message.ToString(),
            640, 80, 0, "center");

        game.display.baseTextChunky("bucket1A", game.TCMyellow, game.TCMblack, -10, 0, 5, "YELLOW VALUE", 250, 420, 0, "center");
        game.display.baseTextChunky("bucket1", game.TCMyellow, game.TCMblack, -10, 0, 6, game.convertScore(bucketValue[1]), 250, 500, 0, "center");

        game.display.baseTextChunky("bucket2A", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "WHITE VALUE", 640, 420, 0, "center");
        game.display.baseTextChunky("bucket2", game.TCMoffwhite, game.TCMblack, -10, 0, 6, game.convertScore(bucketValue[2]), 640, 500, 0, "center");
        
        game.display.baseTextChunky("bucket3A", game.TCMred, game.TCMblack, -10, 0, 5, "RED VALUE", 1030, 420, 0, "center");
        game.display.baseTextChunky("bucket3", game.TCMred, game.TCMblack, -10, 0, 6, game.convertScore(bucketValue[3]), 1030, 500, 0, "center");

        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_hook_BG_1_2()
    {
        StringBuilder message = new StringBuilder("NEXT BUCKETS FILLED MULTIPLIER: ");
        message.Append(game.convertScore(bucketCycle));
        game.display.baseTextChunky("bucket_mux_text", game.TCMoffwhite, game.TCMred, -5, 0, 7, 
            message.ToString(),
            640, 80, 0, "center");

        game.display.baseTextChunky("bucket1A", game.TCMyellow, game.TCMblack, -10, 0, 5, "YELLOW VALUE", 250, 420, 0, "center");
        game.display.baseTextChunky("bucket1", game.TCMyellow, game.TCMblack, -10, 0, 6, game.convertScore(bucketValue[1]), 250, 500, 0, "center");

        game.display.baseTextChunky("bucket2A", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "WHITE VALUE", 640, 420, 0, "center");
        game.display.baseTextChunky("bucket2", game.TCMoffwhite, game.TCMblack, -10, 0, 6, game.convertScore(bucketValue[2]), 640, 500, 0, "center");
        
        game.display.baseTextChunky("bucket3A", game.TCMred, game.TCMblack, -10, 0, 5, "RED VALUE", 1030, 420, 0, "center");
        game.display.baseTextChunky("bucket3", game.TCMred, game.TCMblack, -10, 0, 6, game.convertScore(bucketValue[3]), 1030, 500, 0, "center");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Redraws the whole mode screen from current state: bucket values and locked/building images,
    /// the arrow under the selected bucket, the prompt bar, and indicators for the lit lock,
    /// freezer, grinder and door. It restarts the prompt-bar cycle at 0, and a stacked mode draws
    /// nothing.
    /// </summary>
    public void update_display()
    {
        if (hookStackedMB) {
            return;
        }
        game.displayUpdateTimeCheck();
        game.display.clearArrowsLCD();
        game.display.videoBase("hook_MB_paper");
        //top of screen - bucket values and filled/animated status images
        game.display.baseTextFlat("bucket1value", game.TCMyellow, -3, 0, 6, game.convertScore(bucketValue[1]), 232, 66);
        if (game.hookLockMode.lockState[1] == 10) {
            game.display.baseImage("bucket_locked", "bucket_1", 232, 66, -2);
        } else {
            game.display.baseImage("bucket_build", "bucket_1", 232, 66, -2);
        }

        game.display.baseTextFlat("bucket2value", game.TCMoffwhite, -3, 0, 6, game.convertScore(bucketValue[2]), 640, 66);
        if (game.hookLockMode.lockState[2] == 10) {
            game.display.baseImage("bucket_locked", "bucket_2", 640, 66, -2, 180);
        } else {
            game.display.baseImage("bucket_build", "bucket_2", 640, 66, -2, 180);
        }

        game.display.baseTextFlat("bucket3value", game.TCMred, -3, 0, 6, game.convertScore(bucketValue[3]), 1048, 66);
        if (game.hookLockMode.lockState[3] == 10) {
            game.display.baseImage("bucket_locked", "bucket_3", 1048, 66, -2);
        } else {
            game.display.baseImage("bucket_build", "bucket_3", 1048, 66, -2);
        }

        switch(selectLock) {
            case 1:
                game.display.baseImage("link_arrow", "link_arrow1", 368, 114, -1);
            break;
            case 2:
                game.display.baseImage("link_arrow", "link_arrow2", 640, 114, -1);
            break;
            case 3:
                game.display.baseImage("link_arrow", "link_arrow3", 912, 114, -1);
            break;
        }

        game.display.baseImage("MB_prompt_bar", "MB_prompt_bar", 640, 177, -2);

        if (canChange) {
            game.display.baseImage("select_MB_arrow", 990, 177, -3);
            // Resets the bouncing arrow's x so mode_tick's 970 to 1010 bounce starts from the
            // centre.
            hookSelectArrowX = 990;
        }

        selectPromptTimer = 0;
        drawShotPromptBarText();

        //LOCK LITA LOCK LITB - if needed
        if (selectLock > 0 && selectLock < 4 && bucketValue[selectLock] > 0 && game.hookLockMode.lockState[selectLock] != 10) {
            switch (selectLock) {
                case 1:
                    game.display.arrowLCD("yellowArrow", 1200, 200, -23, 4, 0f, 50f, "blackArrow");
                    game.display.baseTextChunky("LOCK_LITA", game.TCMyellow, game.TCMblack, -10, 0, 5, "YELLOW", 1120, 275, 0, "center");
                break;
                case 2:
                    game.display.arrowLCD("whiteArrow", 1200, 200, -23, 4, 0f, 50f, "blackArrow");
                    game.display.baseTextChunky("LOCK_LITA", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "WHITE", 1120, 275, 0, "center");
                break;
                case 3:
                    game.display.arrowLCD("redArrow", 1200, 200, -23, 4, 0f, 50f, "blackArrow");
                    game.display.baseTextChunky("LOCK_LITA", game.TCMred, game.TCMblack, -10, 0, 5, "RED", 1120, 275, 0, "center");
                break;
            }
            game.display.baseTextChunky("LOCK_LITB", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "LOCK LIT", 1120, 325, 0, "center");
        }

        if (game.freezerMode.isFreezerLockLit()) {
            game.display.arrowLCD("greenArrow", 1187, 475, -63, 4, 0f, 50f, "blackArrow");
            game.display.baseTextChunky("FREEZER", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "FREEZER", 1025, 450, 0, "center");
            game.display.baseTextChunky("FREEZER_LOCKLIT", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "LOCK LIT", 1025, 500, 0, "center");

        }

        if (game.logicMode.grinderDiverterEnable) {
            game.display.arrowLCD("greenArrow", 67, 200, 16, 4, 0f, 50f, "blackArrow");
            game.display.baseTextChunky("GRINDER", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "GRINDER", 160, 275, 0, "center");
            game.display.baseTextChunky("GRINDER_LANELIT", game.TCMoffwhite, game.TCMblack, -10, 0, 5, "LANE LIT", 160, 325, 0, "center");
        }

        if (game.logicMode.isGrinding) {
            game.display.arrowLCD("magentaArrow", 67, 200, 16, 4, 0f, 50f, "blackArrow");
            game.display.baseTextChunky("GRINDER", game.TCMmagenta, game.TCMblack, -10, 0, 5, "SUPER", 170, 275, 0, "center");
            game.display.baseTextChunky("GRINDER_LANELIT", game.TCMmagenta, game.TCMblack, -10, 0, 5, "JACKPOT LIT", 170, 325, 0, "center");
        }

        //the "JACKPOT LIT" can slide when the frozen info is also running
        int doorXstart = 640;
        //freeze wants to show, prompts for it are on the left
        if (game.freezerMode.isFreezerLoaded()) {
            game.display.arrowLCD("magentaPointArrow", 1187, 400, -110, 4, 0f, 50f, "blackPointArrow");
            game.display.arrowLCD("magentaPointArrow", 1187, 450, -90, 4, 0f, 50f, "blackPointArrow");
            game.display.arrowLCD("magentaPointArrow", 1187, 500, -70, 4, 0f, 50f, "blackPointArrow");
            game.display.baseTextChunky("FREEZER", game.TCMmagenta, game.TCMblack, -10, 0, 5, "RELEASE BALL", 975, 400, 0, "center");
            game.display.baseTextChunky("FREEZER_LOCKLIT", game.TCMmagenta, game.TCMblack, -10, 0, 5, "SUPER JACKPOT", 975, 450, 0, "center");
            game.display.baseTextChunky("FREEZER_VALUE", game.TCMmagenta, game.TCMblack, -10, 0, 5, "VALUE: 200,000", 975, 500, 0, "center");

            // A loaded freezer shows its prompts on the right, so the door prompt shifts left from
            // x 640 to 465.
            doorXstart = doorXstart - (175);
        } 

        if (doorState == false) {
            game.display.baseTextChunky("doorPrompt1", game.TCMoffwhite, game.TCMblack, -10, 0, 6, 
            "CAPTIVE BALL", doorXstart, 415, 0, "center");
            game.display.baseTextChunky("doorPrompt2", game.TCMoffwhite, game.TCMblack, -10, 0, 8, 
            "OPENS DOOR", doorXstart, 490, 0, "center");            
            game.display.baseImage("silverBall", (doorXstart+220), 383, -5, 0, 0, 0xffff, 6);
            game.display.baseImage("blackBall", (doorXstart+220), 383, -4);
        }

        game.basegamemode.draw_base_scores();
    }

    /// <summary>
    /// Scales the award by MBmux, truncating to int, so 50,000 with the grandpa bonus becomes
    /// 65,000. The result is added to the mode total and the player's score, and returned to the
    /// caller. In a standalone mode the top score is tracked, and the first time the total passes
    /// it the beat is announced once and the leader name becomes YOU.
    /// </summary>
    public int addModeScore(int points, double theDelay=0) {
        // returns to the mode what the actual added value was
        int returnScore;
        returnScore = (int)(points * MBmux);
        modeTotalScore = modeTotalScore + returnScore;
        
        if (hookStackedMB == false) {
            if (modeTotalScore > modeTopScore) {
                modeTopScore = modeTotalScore;
                if (modeScoreBeatFlag == false)
                {   
                    game.logicMode.scoreModeBeat(
                        modeScoreObject.modeName,
                        modeTotalScore,
                        modeTopName,
                        modeTopScore
                    );
                    modeScoreBeatFlag = true;
                    modeTopName = "YOU";
                }
            }
        }
        game.addScore(returnScore, theDelay, false);
        return returnScore; // now useful as a return to mode if the caller needs to know modified value
    }
        
    /// <summary>
    /// Redraws the mode screen after a resume or a global refresh, but only while the standalone
    /// mode is running.
    /// </summary>
    public bool evt_resume_game() {
        if (modestarted) {
            if (hookStackedMB == false) {
                update_display();
            }
        }  
        return true;
    }

    public bool evt_update_all_displays()
    {
        if (modestarted) {
            if (hookStackedMB == false) {
                update_display();
            }
        }
        return true;
    }
    /// <summary>
    /// Handled without drawing anything, so the status-screen refresh does nothing in this mode.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        return true;
    }
}
