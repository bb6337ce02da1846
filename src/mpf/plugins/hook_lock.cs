 /*
  * Runs a three-slot ball lock that a servo-driven indexer and the rear right VUK feed. Hits on
  * the captive ball raise lockProgress to 5, which lights the lock and points the indexer at slot
  * nextLock. A VUK kick sets lockLoading, and the VUK good switch starts a per-slot timer. The
  * hook switch then marks the slot filled and calls gotoNextLock, which moves on or, once full,
  * starts hookLockMB or raises a mode event. Indexer moves are either instant through moveIndexer
  * or gradual, set up by setupHookSlowMove and stepped each tick by mode_tick. The hookLockType
  * string (standard, sally1, sally2, pam3, hookMB*) chooses the award and follow-up at each stage.
  */
 using System;
 using System.Collections.Generic;
 using System.Text;
 using UnityEngine;
 
public class hookLock : Mode
{
    pinballController game;

    public bool modestarted = false;
    public int modeTotalScore;
    /// <summary>
    /// Number of balls physically held in the slots. gotoNextLock increments it, and the dump
    /// methods pass it to trough.lockedToActive and then zero it.
    /// </summary>
    public int lockedHookBalls = 0;
    /// <summary>
    /// Slot (1–3) the indexer should serve next. 4 means no slot is pending, and
    /// moveIndexer(nextLock) then goes to the pass-through position. Several entry points turn a 4
    /// back into 1 before enabling the lock.
    /// </summary>
    public int nextLock = 0;
    public bool hookLockEnable = false;
    public Color32 hookLockColor;
    public byte hookLockBlinkSpeed = 4;
    public bool hookLockPaused = false;
    /// <summary>
    /// 0 = nothing loading, 1 = VUK kicked while the lock was enabled, 2 = VUK good switch seen and
    /// slot timer running. A hook switch landing resets it to 0.
    /// </summary>
    public int lockLoading = 0;
    /// <summary>
    /// Captive ball progress from 0 to 5. At 5 the lock is lit. It also selects which gasLights
    /// entries update_lamps paints.
    /// </summary>
    public int lockProgress = 0;
    /// <summary>
    /// update_lamps reads only entries 1 through 5, so progress n maps to gasLights[n]: 1 is gas_5
    /// and 5 is gas_1. Entry 0 just pads the list for 1-based indexing.
    /// </summary>
    public List<string> gasLights = new List<string>();
    /// <summary>
    /// Entries 1–3 are the slot lamps, indexed by lock number. hookMoveComplete lights or clears
    /// entry 4 after each slow move.
    /// </summary>
    public List<string> hookLights = new List<string>();
    /// <summary>
    /// Per-slot tick counters, indexed 1–3. Entry 0 is never counted. sw_VUK_good_active sets a
    /// slot's counter to 0, and mode_tick increments it while it is below 299.
    /// </summary>
    public int[] lockTimer = { 299, 299, 299, 299 }; //299 = disabled
    public bool diverterLoading = false;

    public int baseMBvalue;
    public int nextHookLockValue;
    public bool hookLockCaptiveAdvance = true;

    public bool lockRightVUKenabled = false;
    public bool lockRightVUKlocked = false;
    /// <summary>
    /// Committed indexer angle, which a slow move steps in fractional degrees. degreesCurrentInt is
    /// the last whole angle actually sent to the servo.
    /// </summary>
    public float degreesCurrentFloat = 0.0f;
    public int degreesCurrentInt = 0;
    /// <summary>
    /// Indexer position index (0–4) last targeted. It is used to pick which slot timer to start
    /// when the VUK good switch fires.
    /// </summary>
    public int currentIndex = 0;
    public bool lightPassThroughAfterMove = false;
    public int[] lockState = { 0, 0, 0, 0 }; // 0 = inactive, 1 = active, 10 = ball locked

    /// <summary>
    /// Ticks left before a scheduled slow move begins. Each setup sets it to at least 1.
    /// </summary>
    public int hookMoveFutureTicks = 0;
    public bool hookSlowMove = false;
    public bool hookMovingManual = false;
    public float hookTarget = 0;
    public bool hookDirection = false;
    /// <summary>
    /// Size of each step, always non-negative. mode_tick picks the direction by comparing the
    /// current angle with hookTarget.
    /// </summary>
    public float hookDegPerTick = 0.5f;
    public string sfxOnMove = null;
    public bool gotoNextLockAfterMove = false;
    /// <summary>
    /// Servo angles per position: 0 is the dump position, 1–3 are the slots and 4 is pass-through.
    /// </summary>
    public int[] indexDegrees = { 47, 60, 80, 100, 120 };   // overwritten by getLockPositions()
    public int indexTest = 90;
    public int nextLockBlink = 0;
    public LightShow showOnHookMoved = null;
    public string hookLockType = "standard";
    public bool hookLockLightShowMoveComplete = true;
    public int indexPosition = 1;
    public bool isHookLockFull = false;

    private int revertTimer = 0;
    private int revertPosition = 1;

    public string captiveBallAdvances;
    public bool diverterNeedsToDrop = false;
    public int diverterClearTries = 0;
    public bool showAll5;    
    public int freezeBonus;
    public int freezeBonusTimer = -1;

    public bool shakerIgnore = false;
    public bool ignoreHookSwitches = false;

    /// <summary>
    /// Position postErrantDump returns the indexer to.
    /// </summary>
    public int positionPreDump = 4;
    public bool vukKickAfterIndexerMove = false;
    public bool tiltSuppressStatusBackup;
    public bool suppressLockPaint = false;

    /// <summary>
    /// Fills the light lists in the order the indexes above rely on. It then loads the angles
    /// before moveIndexer(4) reads them and parks the indexer at pass-through. isTemp is false, so
    /// both stored angles record that position.
    /// </summary>
    public hookLock(pinballController game) : base(game, 100, "hookLock", "game")
    {
        this.game = game;

        gasLights.Add("gas_1");
        gasLights.Add("gas_5");
        gasLights.Add("gas_4");
        gasLights.Add("gas_3");
        gasLights.Add("gas_2");
        gasLights.Add("gas_1");

        hookLights.Add("right_rear_VUK");
        hookLights.Add("hook_lock_1");
        hookLights.Add("hook_lock_2");
        hookLights.Add("hook_lock_3");
        hookLights.Add("pass_thru");

        getLockPositions();
        moveIndexer(4, false);
    }

    public override void mode_tick()
    {
        // hook move services
        if(revertTimer > 0) {
            // A countdown to an instant move back to revertPosition, separate from the slow-move
            // machinery.
            revertTimer--;
            if(revertTimer == 0) moveIndexer(revertPosition, false);
        }
        // When the countdown reaches zero, the slow move starts and the move sound plays once. The
        // setup never leaves it at 0, so even an immediate move waits one tick.
        if(hookMoveFutureTicks > 0) {
            hookMoveFutureTicks--;
            if(hookMoveFutureTicks == 0) {
                hookSlowMove = true;
                if (sfxOnMove != null) audioHelper.playSFX(sfxOnMove);
            }
        }
        if (hookSlowMove) {
            // A zero-distance move has a step of 0, so neither branch below would ever finish it.
            // Without this check hookSlowMove would stay true, and indexerReady would block the
            // VUK forever.
            if(degreesCurrentFloat == hookTarget) {
                hookMoveComplete();
            }

            // Example: from 47° to 100° over 2 s gives 100 ticks at 0.53° per tick. Each tick
            // sends the truncated angle, and the step that reaches or passes the target snaps to
            // it through hookMoveComplete.
            if (degreesCurrentFloat < hookTarget) {
                degreesCurrentFloat += hookDegPerTick;
                if (degreesCurrentFloat >= hookTarget) {
                    hookMoveComplete();
                } else {
                    moveIndexerDirect((int)degreesCurrentFloat);
                }
            }
            if (degreesCurrentFloat > hookTarget) {
                degreesCurrentFloat -= hookDegPerTick;
                if (degreesCurrentFloat <= hookTarget) {
                    hookMoveComplete();
                } else {
                    moveIndexerDirect((int)degreesCurrentFloat);
                }
            }
        }

        // Slot load timeout. If no hook switch arrives within twice the learned average, the slot
        // is treated as loaded, with logTime false so the average is not skewed. Example: an
        // average of 40 times out when the counter reaches 81.
        for (int  x = 1; x < 4;x++) { // hook lock vuk timers
            if (lockTimer[x] < 299) {
                lockTimer[x]++;
                if (lockTimer[x] > game.logicMode.vukToLockAverage[x] * 2) {
                    game.display.Text("TIMEOUT LOCK LOAD HOOK: " + x + "  ticks " + lockTimer[x] + "/" + game.logicMode.vukToLockAverage[x]);
                    // Setting the counter to 299 stops it from counting before the slot is
                    // handled.
                    lockTimer[x] = 299;
                    hookLockAction(x, false);
                }
            }
        }
    }

    /// <summary>
    /// True only when no move is pending, stepping or manual. kickVUKforHookLock defers the kick
    /// while this is false.
    /// </summary>
    public bool indexerReady()
    {
        if(hookMoveFutureTicks > 0 || hookSlowMove || hookMovingManual)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Stops all motion without touching the stored angles. moveIndexer calls it first so an
    /// instant move overrides a slow one.
    /// </summary>
    public void killSlowMove()
    {
        hookMoveFutureTicks = 0;
        hookSlowMove = false;
        hookMovingManual = false;
    }

    /// <summary>
    /// Rebuilds slot states from the hook switches at game start, since balls can already sit in
    /// the slots.
    /// </summary>
    public bool evt_game_started()
    {
        lockTimer[1] = 299;
        lockTimer[2] = 299;
        lockTimer[3] = 299;
        lockState[1] = 0;
        lockState[2] = 0;
        lockState[3] = 0;
        nextLock = 4;

        // The checks run from slot 1 to 3, so nextLock ends one past the highest closed slot. With
        // hooks 1 and 2 closed it is 3. With all three closed, or only hook 3, or none, it is 4.
        if (game.getSwitchState("hook_1") == 1) {
            lockState[1] = 10;
            nextLock = 2;
        }
        if (game.getSwitchState("hook_2") == 1) {
            lockState[2] = 10;
            nextLock = 3;
        }
        if (game.getSwitchState("hook_3") == 1) {
            lockState[3] = 10;
            nextLock = 4;
        }
        if (nextLock != 4) update_lamps();
        moveIndexer(nextLock);
        return true;
    }

    public bool evt_ball_started()
    {
        diverterClearTries = 0;
        // Angles are refreshed from game.indexDegreesStored before resetHookLock moves the
        // indexer.
        getLockPositions();
        resetHookLock();
        update_lamps();
        return true;
    }

    // note: EM's carry over hook progress ball to ball, but the hook lock does not, maintains pseudo logic (i.e. can't move to next lock until VUK sends a ball)
    public bool evt_ball_ended()
    {
        // Player slots are 0-based while getCurrentPlayer is 1-based. Only progress carries over.
        // resetHookLock reloads it at the next ball start.
        game.players[game.getCurrentPlayer() - 1].hookLockProgress = lockProgress;
        return true;
    }

    /// <summary>
    /// Loads the current player's values and returns the lock to its idle or lit state. With
    /// resetProgress, the saved progress is first replaced by hookLockSpotPlayer.
    /// </summary>
    public void resetHookLock(bool resetProgress = false)
    {
        game.display.Text("Hook Lock Reset");

        hookLockPaused = false;
        hookLockEnable = false;
        captiveBallAdvanceSet("hookLockEnable");

        int currentPlayer = game.getCurrentPlayer() - 1;
        baseMBvalue = game.players[currentPlayer].baseMBvalue;
        nextHookLockValue = game.players[currentPlayer].nextHookLockValue;
        if(resetProgress) game.players[currentPlayer].hookLockProgress = game.players[currentPlayer].hookLockSpotPlayer;
        lockProgress = game.players[currentPlayer].hookLockProgress;

        lockLoading = 0;
        // A player who ended a ball at full progress gets the lock relit silently, without the
        // video.
        if (lockProgress == 5)
            lightHookLock(false);
        else {
            moveIndexer(4);
            // A null type gets no award in hookLockAction, while hookLockPostActionFull handles it
            // like standard.
            hookLockType = null;
        }
        update_lamps();
    }

    public void captiveBallHookAdvance(bool state)
    {
        hookLockCaptiveAdvance = state;
        update_lamps();
    }

    public void captiveBallAdvanceSet(string which)
    {
        captiveBallAdvances = which;
    }

    /// <summary>
    /// Routes captive ball hits by the mode string last set through captiveBallAdvanceSet.
    /// enableHookLock switches it to "hookLockValue" and disableHookLock switches it back to
    /// "hookLockEnable".
    /// </summary>
    public bool sw_captive_ball_rollover_active()
    {
        game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time, false);
        switch (captiveBallAdvances) {
            case "hookLockEnable":
                if (hookLockPaused != true) {
                    // Hit n scores 75000 × n. For example, the third hit scores 225000 and plays
                    // hook_captive_hit_3. Progress is clamped at 5, so a hit at 5 relights the
                    // lock.
                    lockProgress++;
                    if (lockProgress >= 5) {
                        lockProgress = 5;
                        lightHookLock();
                    } else {
                        drawHookMBprogress();
                    }
                    audioHelper.playSFX("hook_captive_hit_" + lockProgress, -1, false, 1f, 0.5f);
                    game.addScore(75000 * lockProgress, .1);
                }
                break;
            case "hookLockValue":
                if(hookLockEnable == true && hookLockPaused != true) {
                    advanceHookMBvalue();
                    // Returning here skips the lamp repaint below.
                    return true;
                }
                break;
            case "hookMBactive":
                game.callEvent("hookMBcaptiveHit");
                break;
            case "sallyMode":
                game.callEvent("sally_captiveBall_hit");
                break;
            case "pump_gas":
                game.callEvent("pump_gas_captiveBall_hit");
                break;
            case "genericMode":
                game.callEvent("generic_captiveBall_hit");
                break;
            default:
                game.addScore(10100);
                audioHelper.playSFX("captiveBallGenericSFX", -1, false, 1f, 0.5f);
                break;
        }
        // While paused, the dimmed lamps are left as drawn.
        if (hookLockPaused != true) update_lamps();
        return true;
    }

    // used to draw the chunky text during the power press skip games
    public void drawHookMBprogress()
    {
        game.display.videoSplash("captiveAdvanceBackground", 100);
        game.display.splashTextChunky("lockProgA", game.TCMoffwhite, game.TCMblack, 0f, 12, "HOOK LOCK PROGRESS", 640, 80);

        game.display.splashImage("hook_progress_FG", 640, 225, -5);
        int x = 380;
        // Draws one red block per progress step, 130 px apart from x=380. For example, progress 3
        // draws blocks at 380, 510 and 640.
        for (int i = 0; i < lockProgress; i++) {
            game.display.splashImage("hook_progress_red_BG", x, 225, -4, 0, 0, 65535, 0, "hooky_" + i);
            x += 130;
        }
        game.display.splashImage("greenArrow", 1125, 500, -5, -22, 0, 65535, 4);
        game.display.splashImage("blackArrow", 1125, 500, -4, -22);

        game.display.splashTextChunky("lockProgB", game.TCMoffwhite, game.TCMblack, 0f, 8, "KEEP HITTING ACTIVE BALL", 640, 648, 4);
        game.display.addAnimatedText(new textAnimate(game, "lockProgB", "chunky", 640, 648, 635, 645, "hori"), "splash");
    }

    /// <summary>
    /// Stores the type string, then applies type-specific setup. "standard" and unknown types only
    /// record the string.
    /// </summary>
    public void setHookLockType(string whatAction, Color32 color = default, byte lockBlinkSpeed = 4, bool doLightShow= true)
    {
        hookLockType = whatAction;
        switch (whatAction) {
            case "sally1":
            case "sally2":
                // Picks the first empty slot. Example: with slots 1 and 2 filled, the result is 3.
                // The lock is then enabled without the sound.
                if (nextLock == 4) nextLock = 1;
                if (lockState[1] == 10) nextLock = 2;
                if (lockState[2] == 10) nextLock = 3;
                enableHookLock(default(Color32), 4, true, false);
                break;
            case "pam3":
                if (nextLock == 4) nextLock = 1;
                enableHookLock(default(Color32), 4, true, false);
                break;
            // The hookMB types only toggle the enable flag and the orbit routing. They do not move
            // the indexer.
            case "hookMBlockOn":
                hookLockEnable = true;
                game.logicMode.orbitToVUK = true;
                break;
            case "hookMBlockOff":
                hookLockEnable = false;
                game.logicMode.orbitToVUK = false;
                break;
            case "hookLockOff":
                hookLockEnable = false;
                game.logicMode.orbitToVUK = false;
                break;
            case "standard":
            default:
                break;
        }
    }

    public void lightHookLock(bool showVideo = true)
    {
        lockProgress = 5;
        // Makes sure a real slot is targeted before enableHookLock reads nextLock for the move and
        // the lamp state.
        if (nextLock == 4) nextLock = 1;

        // lamps are elsewhere
        showAll5 = true;
        
        // video animation
        if (showVideo) delaySystem.delay("delayedHookVideo", Name, 0.5, delegate { hookLockLitVideoDelayed(); });
        setHookLockType("standard", default(Color32), 4);
        enableHookLock(default(Color32), 4, true, true);
    }

    public void hookLockLitVideoDelayed()
    {
        // nextLock is read when the delay fires, so the video and text name the slot that is
        // current then.
        game.display.videoSplash("hook_lock_lit_" + nextLock, 100, 0, false, true);
        StringBuilder lockLitText = new StringBuilder("HOOK LOCK ");
        lockLitText.Append(nextLock);
        lockLitText.Append(" LIT");
        game.display.splashTextChunky("lock#lit", game.TCMoffwhite, game.TCMblack, 0f, 12, lockLitText.ToString(), 570, 550);
        game.display.addAnimatedText(new textAnimate(game, "lock#lit", "chunky", 570, 550, 0, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f, true);
        game.display.addAnimatedText(new textAnimate(game, "lock#lit", "chunky", 570, 550, 4, 4, "shake", "chainEnd"), "splash");
        game.display.splashImage("greenArrow", 1080, 550, -5, -10,0,65535,4,"greenArrowHOOKSPLASH");
        game.display.splashImage("blackArrow", 1080, 550, -4, -10,0,65535,0,"blackArrowHOOKSPLASH");

        showAll5 = false;
        delaySystem.delay("delayedHookVideoZ", Name, 0.5, delegate { game.basegamemode.evt_update_display(); });
    }

    /// <summary>
    /// Enables locking at the right VUK itself. The indexer goes straight to pass-through, and
    /// update_lamps blinks hook_lock while lockRightVUKenabled is set.
    /// </summary>
    public bool enableVUKlock()
    {
        game.display.Text("VUK Lock enabled");
        game.logicMode.orbitToVUK = true;
        lockRightVUKenabled = true;
        lockRightVUKlocked = false;
        moveIndexer(4);
        update_lamps();
        return true;
    }

    public bool disableVUKlock()
    {
        game.display.Text("VUK Lock disabled");
        lockRightVUKenabled = false;
        game.logicMode.orbitToVUK = false;
        update_lamps();
        return true;
    }

    public bool sw_VUK_good_active()
    {
        // Only a kick made with the lock enabled (lockLoading 1) starts a slot timer. A
        // pass-through launch, or a repeat while already at 2, changes nothing.
        switch (lockLoading) {
            case 0:
                game.display.Text("VUK launch GOOD (Pass-Thru)");
                break;
            case 1:
                game.display.Text("VUK launch GOOD (Hook Lock)");

                lockLoading = 2;
                // The timer array only has slots 1–3, so the dump and pass-through positions never
                // start one.
                if (currentIndex > 0 && currentIndex < 4) {
                    lockTimer[currentIndex] = 0;
                }
                break;
        }

        return true;
    }

    public bool sw_hook_1_active()
    {
        hookLockAction(1);
        return true;
    }

    public bool sw_hook_2_active()
    {
        hookLockAction(2);
        return true;
    }

    public bool sw_hook_3_active()
    {
        hookLockAction(3);
        return true;
    }

    /// <summary>
    /// Handles a ball landing in a slot. First it updates lockState and timing from the slot's
    /// state, then it gives the award for hookLockType.
    /// </summary>
    public void hookLockAction(int whichLock, bool logTime = true)
    {
        // While shakerIgnore is set, every hook switch hit is ignored.
        if (shakerIgnore) {
            game.display.Text("Ignoring shaker noise...");
            return;
        }

        switch (lockState[whichLock]) {
           // throw ball back at me
            case 0:
                // A ball reached a slot nobody expected. With no slot active or filled, it is
                // thrown back. Otherwise the slot is simply counted as filled and the award below
                // still runs.
                int activeLocks = 0;
                for (int i = 1; i < 4; i++) {
                    if (lockState[i] == 1 || lockState[i] == 10)
                        activeLocks++;
                }
                if (activeLocks == 0) {
                    game.display.Text("Hook lock " + whichLock + " not active, dumping");
                    hookMovingManual = true;
                    // isTemp keeps the stored angle, and hookMovingManual holds off VUK kicks.
                    // After 1.5 s, revertIndexerPosition restores the stored angle and clears the
                    // flag.
                    moveIndexer(0, true);
                    delaySystem.delay("dumpReset", Name, 1.5, delegate { revertIndexerPosition(); });
                    return;
                } else {
                    game.display.Text("Hook lock " + whichLock + " not active, adding to hook locks");
                    lockState[whichLock] = 10;
                }
                break;
            case 1:
                // Still being at 1 means the VUK good switch never fired for this kick.
                if (lockLoading == 1) {
                    game.errorLogger("Check VUK good switch at ball indexer");
                }

                // calibrate timing information
                if (logTime) {
                    switch (whichLock) {
                        case 1:
                            // The measured ticks are passed to timerAccess, and the returned value
                            // becomes the slot's new average for the timeout in mode_tick.
                            game.logicMode.vukToLockAverage[1] = game.logicMode.timerAccess("vuk-lock_1", lockTimer[1]);
                            lockTimer[1] = 299;
                            break;
                        case 2:
                            game.logicMode.vukToLockAverage[2] = game.logicMode.timerAccess("vuk-lock_2", lockTimer[2]);
                            lockTimer[2] = 299;
                            break;
                        case 3:
                            game.logicMode.vukToLockAverage[3] = game.logicMode.timerAccess("vuk-lock_3", lockTimer[3]);
                            lockTimer[3] = 299;
                            break;
                    }
                }

                game.display.Text("Ball loaded into hook lock: " + whichLock);
                lockState[whichLock] = 10;
                lockLoading = 0;

                break;
            // A slot already marked filled ignores further hits.
            case 10:
                game.display.Text("Switch noise on hook lock: " + whichLock);
                return;
        }

        switch (hookLockType) {
            case "standard":
                game.addScore(nextHookLockValue, .25);
                game.logicMode.giFlash(2, 255, 0.8, 255);
                game.lightShows.splats[4].play();
                audioHelper.playSFX("hook_ball_locked", -1, false, 1f, 0.5f);
                game.knockershakermode.shakeItBaby(400, 15);
                game.display.videoSplash("hook_ball_locked", 100, 0, false, true);
                delaySystem.delay("addABall", Name, 0.5, delegate { game.basegamemode.evt_update_display(); });
                StringBuilder lockedText = new StringBuilder("BALL ");
                lockedText.Append(whichLock);
                lockedText.Append(" HOOK LOCKED");
                game.display.splashTextChunky("lock#", game.TCMoffwhite, game.TCMblack, 0f, 10, lockedText.ToString(), 640, 470);
                game.display.addAnimatedText(new textAnimate(game, "lock#", "chunky", 640, 470, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.5, true);
                game.display.addAnimatedText(new textAnimate(game, "lock#", "chunky", 640, 470, 4, 4, "shake", "chainEnd"), "splash");
                game.display.splashTextChunky("lockValue", game.TCMred, game.TCMblack, 0f, 14, game.convertScore(nextHookLockValue), 640, 590, 2);
                // For slots 1 and 2, the lock is advanced now. A slow move to pass-through is
                // scheduled 4.7 s later (235 ticks) and takes 2 s. Clearing showOnHookMoved stops
                // the ready light show from playing on arrival.
                if (whichLock < 3) {
                    game.display.Text("Going to next lock");
                    gotoNextLock();
                    setupHookSlowMove(4.7, 4, 2, "hook_move_revert");
                    showOnHookMoved = null;
                }
                // For slot 3, the indexer moves to position 1 over 4.7 s, starting next tick.
                // nextLockAfterMove defers gotoNextLock, and the full-lock handling, until that
                // move completes.
                if (whichLock == 3) {
                    pinAPI.led_color(hookLights[3], game.arrowColorLock); // needs to be on when ball passes through indexer
                    pinAPI.led_disable("hook_lock"); //passthru already used as an indicator
                    game.display.Text("Pre-MB, going to slot 1...");
                    setupHookSlowMove(0, 1, 4.7, null, true);
                    showOnHookMoved = null;
                }
                break;
            case "sally1":
            case "sally2":
                gotoNextLock();
                break;
            case "pam3":
                game.display.Text("PAM: GOTO next lock");
                gotoNextLock();
                break;
            case "hookMBlockOn":
                // In this type the lock count and nextLock are not advanced here. The event is
                // left to handle the ball.
                game.callEvent("hookMBlockdrop");
                break;
        }
    }

    /// <summary>
    /// Counts the ball and tells the trough, then resets lockProgress to the player's spot value so
    /// the next lock must be earned again. Reaching nextLock 4 takes the full-lock path.
    /// </summary>
    public void gotoNextLock(bool updateDisplay = false)
    {
        lockedHookBalls++;
        game.trough.physicalBallLocked("HOOK");
        lockProgress = game.players[game.getCurrentPlayer() - 1].hookLockSpotPlayer;
        if (updateDisplay) game.basegamemode.evt_update_display();
        nextLock++;
        game.display.Text("gotonextlock() next lock: " + nextLock + " update display: " + updateDisplay);
        if (nextLock == 4) {
            hookLockPostActionFull();
        } else {
            hookBallPostAction();
            // Restores the tilt suppression saved when the VUK took the ball. On the full path,
            // hookLockPostActionFull restores it only for pam3 and the hookMB types.
            game.hookLockMode.restoreTiltSuppressStatus();
        }
        update_lamps();
    }

    // Hook uses this function, and some other functions that resemble the results of a hook.
    public void hookBallPostAction()
    {
        switch (hookLockType) {
            case "standard":
                // During multiball the locked ball is added back as a multiball. Otherwise
                // trough.replaceLockedBalls(1) is called. The lock is then unlit until progress is
                // rebuilt.
                if (game.trough.multiballActive) {
                    game.trough.addMultiballs(1);
                    game.countSeconds = true;
                } else {
                    game.trough.replaceLockedBalls(1);
                    game.countSeconds = true;
                }
                disableHookLock();
                break;
            case "sally1":
                // The indexer starts toward the new nextLock on the next tick and takes 2 s to
                // arrive.
                setupHookSlowMove(0, nextLock, 2, "hook_move_lock");
                showOnHookMoved = null;
                game.trough.replaceLockedBalls(1);
                game.logicMode.orbitToVUK = true;
                update_lamps();

                game.callEvent("sallyPhase1HookLocked");
                game.countSeconds = true;

                break;
            case "sally2":
                setupHookSlowMove(0, nextLock, 2, "hook_move_lock");
                showOnHookMoved = null;
                update_lamps();

                game.callEvent("sallyPhase2HookLocked");
                game.countSeconds = true;

                break;
            case "pam3":
                disableHookLock();

                game.callEvent("pamPhase3HookLocked");
                game.countSeconds = true;

                break;
        }
    }

    public void hookLockPostActionFull()
    {
        switch (hookLockType) {
            case null:
            case "standard":
                // stopper animation
                for (int i = 1; i < 4; i++) {
                    pinAPI.blinkLight(hookLights[i], game.arrowColorLock);
                }

                ignoreHookSwitches = true;
                game.lightShows.hook_MB_start.play(2);
                // Multiball starts by adding hookLockMB as a separate mode.
                game.add_mode(new hookLockMB(game));

                break;
            case "sally1":
                isHookLockFull = true;
                // The indexer parks at pass-through at once so no more balls drop into the full
                // lock.
                moveIndexer(4);
                game.callEvent("sallyPhase1HookLockFull");
                game.countSeconds = true;

                break;

            case "sally2":
                isHookLockFull = true;
                moveIndexer(4);
                game.callEvent("sallyPhase2HookLockFull");
                game.countSeconds = true;

                break;
            case "pam3":
                disableHookLock();
                game.callEvent("pamPhase3HookLockedFull");
                game.hookLockMode.restoreTiltSuppressStatus();
                game.countSeconds = true;
                break;
            case "hookMBlockOff":
                game.countSeconds = true;
                game.hookLockMode.restoreTiltSuppressStatus();
                break;
            case "hookMBlockOn":
                game.countSeconds = true;
                game.hookLockMode.restoreTiltSuppressStatus();
                break;
        }
    }

    // Hook uses this function, and some other functions that resemble the results of a hook.
    public void hookBallRevert()
    {
        switch (hookLockType) {
            case "standard":
                if (hookLockEnable)
                    moveIndexer(nextLock);
                else
                    moveIndexer(4);
                break;
            case "sally1":
                moveIndexer(nextLock);
                break;
            case "sally2":
                moveIndexer(nextLock);
                break;
            case "pam3":
                moveIndexer(4);
                break;
        }
    }

    // generically sets all locks to the same status
    public void setHookLights(int whatValue = 0)
    {
        for (int i = 1; i < 4; i++) {
            lockState[i] = whatValue;
        }
        update_lamps();
    }

    /// <summary>
    /// Schedules a gradual indexer move. Times are in seconds and become ticks at 50 per second.
    /// Example: inFuture 0.5 gives 25 ticks and inFuture 0 gives 1 tick. Moving 47° to 120° over 2
    /// s gives 73 / 100 = 0.73° per tick.
    /// </summary>
    public void setupHookSlowMove(double inFuture, int nextIndexPosition, double howLongToTarget = 2, 
        string sfxToPlayOnMoveStart = null, bool nextLockAfterMove = false, bool lightPassThruAfter = false)     {
        if(inFuture == 0)   inFuture = 1;
        else                inFuture *= 50;     // from seconds to ticks

        // The pass-through lamp is lit after the move only when the target is position 4 and the
        // caller asked for it.
        if (nextIndexPosition == 4 && lightPassThruAfter != false)
        {
            lightPassThroughAfterMove = true;
        } else {
            lightPassThroughAfterMove = false;
        }   

        hookMoveFutureTicks = (int)inFuture;
        gotoNextLockAfterMove = nextLockAfterMove;
        hookTarget = getIndex(nextIndexPosition);
        // currentIndex changes now, before the indexer has moved.
        currentIndex = nextIndexPosition;
        float howBigFloatMove;
        if(hookTarget < degreesCurrentFloat) {
            hookDirection = false;
            howBigFloatMove = degreesCurrentFloat - hookTarget;
        } else {
            hookDirection = true; 
            howBigFloatMove = hookTarget - degreesCurrentFloat;
         }
        howLongToTarget *= 50;   // convert to ticks
        hookDegPerTick = (float)(howBigFloatMove / howLongToTarget);
        sfxOnMove = sfxToPlayOnMoveStart;
    }

    /// <summary>
    /// Ends a slow move by snapping to the exact target. It then runs whatever was chained to the
    /// move: the light show, the pass-through lamp, a deferred VUK kick, and either gotoNextLock or
    /// marking lockState[nextLock] active.
    /// </summary>
    public void hookMoveComplete()
    {
        degreesCurrentFloat = hookTarget;
        hookSlowMove = false;
        if (showOnHookMoved != null) showOnHookMoved.play();

        if(lightPassThroughAfterMove) {
            pinAPI.led_color(hookLights[4], game.TCMyellow);
        } else {
            pinAPI.led_disable(hookLights[4]);
        }

        if (vukKickAfterIndexerMove) {
            game.display.Text("Indexer move complete to #" + currentIndex + " now kicking VUK...");
            vukKickAfterIndexerMove = false;
            kickVUKforHookLock();
        } else {
            game.display.Text("Indexer move complete to #" + currentIndex);
        }

        if (gotoNextLockAfterMove) {
            gotoNextLockAfterMove = false;
            gotoNextLock();
        } else {
            // Sends the exact final angle, because the last step was sent truncated or skipped.
            moveIndexerDirect((int)degreesCurrentFloat);
            lockState[nextLock] = 1;
            update_lamps();
        }
    }

    /// <summary>
    /// Ends a manual (dump) move and performs a VUK kick that was deferred while it ran.
    /// </summary>
    public void manualMoveComplete()
    {
        hookMovingManual = false;
        if(vukKickAfterIndexerMove) {
            vukKickAfterIndexerMove = false;
            kickVUKforHookLock();
        }
    }

    public void dumpBallsSally(bool resetLocks = true)
    {
        // Position 0 releases the held balls. After 2 s, resetLocks(1) points the indexer at slot
        // 1 again.
        moveIndexer(0);
        hookLockEnable = false;
        game.trough.lockedToActive(lockedHookBalls, "SALLY");
        lockedHookBalls = 0;        
        isHookLockFull = false;
        for (int i = 1; i < 4; i++)
            lockState[i] = 0;

        // reset the locks after a few seconds, and add to the trough
        if (resetLocks == true) {
            delaySystem.delay("resetLocks", Name, 2, delegate { this.resetLocks(1); });
        }
    }

    // dumps all hook balls, returns # of balls dumped
    public int dumpBallsGeneric(bool resetLock = true, string dumpVia = "null", int indexTo = 4)
    {
        // Same release as dumpBallsSally, but the caller names the trough source and where the
        // indexer ends up after 1.5 s. It returns the number of balls released.
        moveIndexer(0);
        hookLockEnable = false;
        int ballsDumped = lockedHookBalls;
        game.trough.lockedToActive(lockedHookBalls, dumpVia);
        game.display.Text("-----------------HOOK LOCK GENERIC DUMP via " + dumpVia +" : " + ballsDumped + " balls");
        lockedHookBalls = 0;
        isHookLockFull = false;
        for (int i = 1; i < 4; i++)
            lockState[i] = 0;

        // reset the locks after a few seconds, and add to the trough
        if (resetLock == true) {
            delaySystem.delay("resetLocksGeneric", Name, 1.5, delegate { resetLocks(indexTo); });
        }
        return ballsDumped;
    }

    public int countHookBalls()
    {
        return lockedHookBalls;
    }

    /// <summary>
    /// Resets the lock flags and nextLock to 1 and moves the indexer instantly. lockState is not
    /// cleared here; the dump methods clear it beforehand.
    /// </summary>
    public void resetLocks(int indexerTo = 4)
    {
        hookLockPaused = false;
        hookLockEnable = false;
        lockLoading = 0;
        nextLock = 1;
        moveIndexer(indexerTo);
        update_lamps();
    }

    // cancel blinking hook lock
    public void hookLockPause(bool onOff)
    {
        // Pausing parks the indexer at pass-through and stops orbit routing. Unpausing restores
        // whichever state hookLockEnable calls for.
        hookLockPaused = onOff;

        if (hookLockPaused == true) {
            moveIndexer(4);
            game.logicMode.orbitToVUK = false;
        } else {
            if (hookLockEnable == true) {
                moveIndexer(nextLock);
                game.logicMode.orbitToVUK = true;
            } else {
                moveIndexer(4);
                game.logicMode.orbitToVUK = false;
            }
        }
        
        update_lamps();
    }

    /// <summary>
    /// Lights the lock on slot nextLock. A slow move is scheduled only if the slot's angle differs
    /// from the angle last sent. It starts after 25 ticks and takes 2 s. The default colour falls
    /// back to game.arrowColorLock.
    /// </summary>
    public bool enableHookLock(Color32 color = default, byte lockBlinkSpeed = 4, bool doLightShow = true, bool doSound = true)
    {
        hookLockEnable = true;
        game.logicMode.orbitToVUK = true;
        if (doSound) audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f);
        if (getIndex(nextLock) != degreesCurrentInt) {
            setupHookSlowMove(0.5, nextLock, 2, "hook_move_lock");
        }
        if (doLightShow) showOnHookMoved = game.lightShows.hook_lock_ready;
        lockState[nextLock] = 1;

        if (color.Equals(default(Color32))) hookLockColor = game.arrowColorLock;
        else hookLockColor = color;

        hookLockBlinkSpeed = lockBlinkSpeed;
        // While lit, captive ball hits raise the lock and multiball values instead of progress.
        captiveBallAdvanceSet("hookLockValue");
        update_lamps();
        return true;
    }

    public bool disableHookLock(bool resetIndexer = false)
    {
        hookLockEnable = false;
        game.logicMode.orbitToVUK = false;
        if (resetIndexer) moveIndexer(4);
        // Captive ball hits go back to building progress.
        captiveBallAdvanceSet("hookLockEnable");
        update_lamps();
        return true;
    }

    public void opengate(double theTime = 0.5, bool makeSound = true)
    {
        // Coil hold is capped at 2000 ms, but the mask delay still uses the full time. Example:
        // 3.0 s holds 2000 ms and masks for 3.5 s.
        int holdMs = (int)(theTime * 1000);
        if (holdMs > 2000) holdMs = 2000;
        coilControl.coils["diverter"].configureCoilHold(holdMs, 20);
        coilControl.coils["diverter"].pulse();
        if (makeSound == true) {
            audioHelper.playSFX("diverter_open");
        }
        game.tiltmode.diverterMask = true;
        delaySystem.delay("diverterClose", Name, theTime + 0.5, delegate { game.tiltmode.diverterMask = false; });
        game.countSeconds = false;
        delaySystem.delay("checkDiverterCountSeconds", "CountSeconds", 1.5, delegate { game.countSeconds = true; });

        // The down switch is armed at half the open time and checked at twice it. Example: 0.5 s
        // arms at 0.25 s and checks at 1.0 s.
        delaySystem.delay("checkDiverterDrop1", Name, theTime / 2, delegate { diverterNeedsToDrop = true; });
        delaySystem.delay("checkdiverterdrop2", Name, theTime * 2, delegate { checkDiverter(); });
    }

    /// <summary>
    /// If the diverter is still not down, it reopens for longer and without sound: try n opens for
    /// 1 + 0.5n s, that is 1.5, 2.0 and 2.5 s. The fourth failure logs an error, resets the count
    /// and stops.
    /// </summary>
    public void checkDiverter()
    {
        if(game.getSwitchState("diverter_down") == 0) {
            diverterClearTries++;
            if(diverterClearTries == 4) {
                game.errorLogger("Rear right diverter having issues clearing stuck balls");
                diverterClearTries = 0;
                return; 
            }
            game.display.Text("WARNING:________________________Diverter stuck on a rock or something, re-trying # " + diverterClearTries);
            diverterNeedsToDrop = false;
            opengate(1 + diverterClearTries * 0.5, false);
        }
    }

    public bool sw_diverter_down_active()
    {
        // The closed sound plays only after an opening has armed the switch, so stray closures
        // stay silent.
        if (diverterNeedsToDrop == true) {
            audioHelper.playSFX("diverter_closed");
            diverterNeedsToDrop = false;
            delaySystem.cancel_delayed("checkDiverterDrop2", Name);
        }
        return true;
    }

    /// <summary>
    /// Saves the tilt suppression state and forces suppression on until restoreTiltSuppressStatus
    /// runs. It then waits a type-specific delay before kicking: 1.25 s standard, 1.5 s pam3, 0.25
    /// s hookMBlockOn, 0.5 s otherwise.
    /// </summary>
    public void back_right_VUK_active_hookLock()
    {
        tiltSuppressStatusBackup = game.tiltmode.getTiltSuppressStatus();
        game.tiltmode.setTiltSuppress(true);

        game.display.Text("HOOK TYPE: " + hookLockType + " -------------- Right rear VUK KICK TIMER STARTED");

        double howLong = 0.5;
        switch (hookLockType) {
            case "standard":
                game.display.videoSplash("hook_ball_VUK_pre", 80, 0, false, true);
                // The integer Range excludes its maximum, so values 6–9 pass and the flag is true
                // 4 times in 10.
                game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0,10) > 5));
                audioHelper.playSFX("hookMBintoVUK");
                howLong = 1.25;
                break;
            case "sally1":
                audioHelper.playSFX("hookMBintoVUK");
                break;
            case "sally2":
                audioHelper.playSFX("hookMBintoVUK");
                break;
            case "pam3":
                audioHelper.playSFX("hookMBintoVUK");
                howLong = 1.5;
                break;
            case "hookMBlockOn":
                game.display.videoSplash("bucketVUKit", 100, 0, false, true);
                audioHelper.playSFX("hookMBintoVUK");
                howLong = 0.25;
                break;
        }

        delaySystem.delay("kickVUKforHookLock", Name, howLong, delegate { kickVUKforHookLock(); });
    }

    public void kickVUKforHookLock()
    {
        // The kick waits for the indexer. hookMoveComplete or manualMoveComplete calls this again
        // when vukKickAfterIndexerMove is set.
        if (indexerReady() == false) {
            game.display.Text("Waiting for indexer to stop before kicking VUK");
            vukKickAfterIndexerMove = true;
            return;
        }

        game.lightShows.hookMBVUK.play(2);

        audioHelper.playSFX("right_VUK_kick");
        coilControl.coils["upper_PF_VUK"].pulse();

        // This reads the flag on game.hookLockMode. A kick with the lock enabled sets lockLoading
        // to 1 so the VUK good switch starts the slot timer.
        if (game.hookLockMode.hookLockEnable) {
            game.display.Text("-----------------------------------------------------------Right rear VUK KICKED for HOOK LOCK");
            lockLoading = 1;
        } else {
            game.display.Text("-----------------------------------------------------------Right rear VUK KICKED (null)");
            lockLoading = 0;
        }
    }
    
    public void restoreTiltSuppressStatus()
    {
        game.tiltmode.setTiltSuppress(tiltSuppressStatusBackup);
    }

    public void postErrantDump()
    {
        moveIndexer(positionPreDump);
    }

    /// <summary>
    /// Replaces all five angles with the game's stored values.
    /// </summary>
    public void getLockPositions()
    {
        for (int i = 0; i < 5; i++) {
            indexDegrees[i] = game.indexDegreesStored[i];
        }
    }

    // stores the current hook values for the current player
    public void storeDefaultMBvalues()
    {
        // Writes the values built up by advanceHookMBvalue back to the 0-based player slot.
        int currentPlayer = game.getCurrentPlayer() - 1;
        game.players[currentPlayer].baseMBvalue = baseMBvalue;
        game.players[currentPlayer].nextHookLockValue = nextHookLockValue;
    }

    public void advanceHookMBvalue()
    {
        audioHelper.playSFX("captiveBallGenericSFX", -1, false, 1f, 0.5f);

        // increment defaults
        baseMBvalue += 50000;
        nextHookLockValue += 75000;

        // The value text is drawn only if the splash video was accepted.
        if (game.display.videoSplash("hook_value_build", 80) == true) {
            game.display.splashTextChunky("value_A", game.TCMoffwhite, game.TCMblack, 0f, 8, "NEXT LOCK VALUE", 640, 150);
            game.display.splashTextChunky("value_B", game.TCMyellow, game.TCMblack, 0f, 12, game.convertScore(nextHookLockValue), 640, 250);
            game.display.splashTextChunky("value_C", game.TCMoffwhite, game.TCMblack, 0f, 7, "MULTIBALL BASE VALUE", 640, 450);
            game.display.splashTextChunky("value_D", game.TCMyellow, game.TCMblack, 0f, 12, game.convertScore(baseMBvalue), 640, 550);
        }
    }

    // sets the ball indexer position
    public void moveIndexer(int whereTo, bool isTemp = false)
    {
        // Position 0 is the release position. Its sound plays only during a game, so start-up
        // moves are silent.
        if (whereTo == 0 && game.gameStarted == true) {
            audioHelper.playSFX("hook_release");
        }
        // Cancels any slow move, then sets the servo on channel 4 at once. With isTemp the stored
        // angles keep the previous position so revertIndexerPosition can return to it.
        killSlowMove();
        currentIndex = whereTo;
        pinAPI.setServo(4, indexDegrees[whereTo]);
        if(!isTemp) {
            degreesCurrentFloat = indexDegrees[whereTo];
            degreesCurrentInt = indexDegrees[whereTo];
        }
    }

    public void revertIndexerPosition()
    {
        // Re-sends the stored angle, then ends the manual move, which can trigger a deferred VUK
        // kick.
        moveIndexerDirect(degreesCurrentInt);
        manualMoveComplete();
    }

    /// <summary>
    /// Sends a raw angle and updates only the integer angle. The float angle and currentIndex are
    /// left as they are.
    /// </summary>
    public void moveIndexerDirect(int whatAngle)
    {
        degreesCurrentInt = whatAngle;
        pinAPI.setServo(4, whatAngle);
    }

    public int getIndex(int whichPosition)
    {
        return indexDegrees[whichPosition];
    }

    public override bool update_lamps()
    {
        // While suppressLockPaint is set, nothing here is drawn.
        if (suppressLockPaint) return true;

        for (int i = 1; i < 4; i++) {
            // State 1 blinks when the lock is enabled, is drawn dim while paused and is off when
            // disabled. State 10 is solid, and any other state is off.
            switch (lockState[i]) {
                case (1):
                    if (hookLockEnable) {
                        if (hookLockPaused != true) {
                            pinAPI.blinkLight(hookLights[i], game.arrowColorLock, 4);
                        } else {
                            game.logicMode.dimModeProgress(hookLights[i], game.arrowColorLock);
                        }
                    } else {
                        pinAPI.led_disable(hookLights[i]);
                    }
                    break;
                case (10):
                    pinAPI.led_color(hookLights[i], game.arrowColorLock);
                    break;
                default:
                    pinAPI.led_disable(hookLights[i]);
                    break;
            }
        }
        if (hookLockEnable == true || lockRightVUKenabled == true) {
            if (hookLockPaused != true) {
                pinAPI.blinkLight("hook_lock", hookLockColor, hookLockBlinkSpeed);
            } else {
                game.logicMode.dimModeProgress("hook_lock", hookLockColor);
            }
        } else {
            pinAPI.led_disable("hook_lock");
        }

        if (hookLockCaptiveAdvance == true) {
            // Progress n lights entries 1..n solid, and the next entry pulses as the target.
            // Example: progress 2 lights gas_5 and gas_4 and pulses gas_3. The check below for
            // progress under 5 keeps the pulse index within entry 5.
            for (int i = 1; i < 6; i++) {
                if (lockProgress >= i) {
                    if (hookLockPaused != true) {
                        pinAPI.led_color(gasLights[i], game.arrowColorJackpot);
                    } else {
                        game.logicMode.dimModeProgress(gasLights[i], game.arrowColorJackpot);
                    }
                } else {
                    pinAPI.led_disable(gasLights[i]);
                }
            }
            if (lockProgress < 5 && hookLockPaused != true) {
                pinAPI.pulseLight(gasLights[lockProgress + 1], game.arrowColorJackpot);
            }
        } else {
            // When the captive ball is serving another mode, that mode draws these lamps.
            game.callEvent("draw_captive_lights");
        }
        return true;
    }

    public bool evt_resume_game()
    {
        // recover the indexerS position correctly after switching modes and returning
        getLockPositions();
        // A move in progress already has its target, and mode_tick finishes it.
        if(hookMoveFutureTicks > 0 || hookSlowMove || hookMovingManual) {
            return true;     // already in the process of moving to somewhere
        }
        // Re-sends the last angle so the servo matches the stored state after the mode switch.
        moveIndexerDirect(degreesCurrentInt);
        return true;
    }
}
