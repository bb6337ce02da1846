/*
 * Runs a three-phase pinball mode driven by a per-tick mode_tick and by event handlers. In phase 0
 * a hurry-up asks for the left ramp until the grinder diverts the ball. In phase 1 the grinder
 * runs while spinner advances and yellow build shots raise the jackpot. In phase 2 spinner hits
 * turn a temperature needle toward the doneness printed on a random order, which is then served at
 * the door scoop. cookPhase, orderState, tempFallingState and the tick counters are shared between
 * mode_tick, the handlers and update_display, which redraws the LCD for the current phase. Every
 * award goes through addModeScore, and the mode ends when checkWinCondition or evt_ball_ending
 * picks a win or restart state, posts totals and calls endTheCookMode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Video;

public class cookMode : Mode {

    /// <summary>
    /// Controller reference, assigned partway through the constructor; until then the constructor's
    /// parameter of the same name shadows it, so the early calls there use the parameter.
    /// </summary>
    pinballController game;

    /// <summary>
    /// Set true by the constructor and false by endTheCookMode; mode_tick, evt_mode_door_scoop,
    /// evt_resume_game and evt_update_all_displays do nothing while it is false.
    /// </summary>
    public bool modestarted;
    /// <summary>
    /// 0 = hurry-up to the grinder, 1 = grinding, 2 = cooking; phase handlers check it first, and
    /// clearArrows, update_display and evt_refresh_status_screen branch on it.
    /// </summary>
    public int cookPhase;
    /// <summary>
    /// Counts ticks up to 4 between loop light flicker updates in mode_tick.
    /// </summary>
    public int fireTimer;
    public int fireState;
    /// <summary>
    /// Upper red level for the loop light flicker; a loop shot flares it to 240 and mode_tick
    /// decays it back to the resting level of 10.
    /// </summary>
    public int fireMax;
    /// <summary>
    /// Blue ceiling for the flicker, set to 50 by a loop shot and lowered by 10 per flicker step
    /// while it is positive.
    /// </summary>
    public int blueMax;
    public bool cookEnable;
    public bool meatReady;
    public bool cookComboEnable;
    public bool isCooking;
    public int meatChunksMode;
    public int meatToCookMode;
    public int meatCookedMode;
    public int meatChunksValue;
    /// <summary>
    /// Sum of jackpotValue over collected cook jackpots, reported as COOK JACKPOTS in the totals.
    /// </summary>
    public int meatCookedJackpots;
    /// <summary>
    /// Number of cook jackpots collected; any non-zero count makes modeWasWon report a win.
    /// </summary>
    public int cookJackpotsCount;
    public int cookJackpotsValue;
    public int meatToCookLast;
    /// <summary>
    /// cookSubTimer counts ticks to 50 to take one second off cookTimer; disableCook is called when
    /// cookTimer reaches 0.
    /// </summary>
    public int cookSubTimer;
    public int cookTimer;
    public int cookLevel;
    public int whichTotal;
    public int xPos;
    public int totalState;
    public int totalTimer;

    /// <summary>
    /// Shuffled on each jackpot, and element 0 is shown, giving a random phrase.
    /// </summary>
    List<string> cookPhrases;
    string player_name;
    mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set the first time the mode total passes the stored top score; endTheCookMode writes a new
    /// record only when it is set.
    /// </summary>
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    /// <summary>
    /// Running mode score after the cookMux scaling, kept by addModeScore.
    /// </summary>
    int modeTotalScore;

    float[] cookArrowAngle;
    int[] cookShotStatus;
    int[] cookShotLoc;
    /// <summary>
    /// Six slots, one per yellow shot in cookShotLoc[1..6]; a 1 marks a slot that spawnBuildArrows
    /// lights.
    /// </summary>
    List<int> cookBuildShot;
    /// <summary>
    /// Lit build shots still to collect; buildShotCollect relights a new pair when it reaches 0.
    /// </summary>
    int buildShotCount;
    /// <summary>
    /// Arrow index for each of the six jackpot slots that spawnJackpots may light.
    /// </summary>
    int[] cookJackpotShotLocRamp;
    int[] cookJackpotShotLocNoRamp;
    int cookNextShot;

    /// <summary>
    /// Shared by the hurry-up and countdown blocks in mode_tick; 50 ticks count as one second.
    /// </summary>
    int secondsTick;
    /// <summary>
    /// Seconds left on the mode countdown; leftRampCatchPrompt also reads it to gate the hurry-up
    /// speech.
    /// </summary>
    int secondsCounter;
    /// <summary>
    /// Enables the countdown block in mode_tick; cleared when the phase-1 countdown ejects the
    /// grinder.
    /// </summary>
    bool timerActive;
    /// <summary>
    /// Sum of served order payouts before cookMux, reported as MEAT ORDERS.
    /// </summary>
    int meatOrderValue;
    /// <summary>
    /// Ticks left before servo 5 is disabled after a grinder eject.
    /// </summary>
    int grindTimer;
    /// <summary>
    /// Suffix 0..4 of the next chop_ sample played on a spinner advance.
    /// </summary>
    int chopSound;

    public bool cookHurryUpEnable;
    /// <summary>
    /// Seconds left in the phase 0 hurry-up; evt_addTimeToModes adds 15 while cookHurryUpEnable is
    /// on.
    /// </summary>
    public int cookHurryUpTimer;
    int spinnerValue;
    /// <summary>
    /// Speed bonus paid by sendModeTotals; it loses hurryUpDecPerSec for each hurry-up second and
    /// stops falling once phase 0 ends.
    /// </summary>
    int hurryUpBonus;
    int hurryUpDecPerSec;

    /// <summary>
    /// Turns on the per-tick grinder servo cycle; servoTimerCookStagger is the tick position within
    /// that cycle.
    /// </summary>
    bool servoTimerCookEnable;
    int servoTimerCookStagger;
    /// <summary>
    /// Base value for each cook jackpot and for served orders; build shots, loop shots and BBQ
    /// completion raise it.
    /// </summary>
    int jackpotValue;
    /// <summary>
    /// How many of the six jackpot slots spawnJackpots lights per round.
    /// </summary>
    int maxJackpotShots;
    /// <summary>
    /// While it is 1 the phase 0 display adds the LAST CHANCE RESTART line; evt_grindDiverted moves
    /// it to 99, which removes that line.
    /// </summary>
    int lastChanceRestart;
    /// <summary>
    /// Score multiplier applied in addModeScore; 1 unless the chosen character is cook.
    /// </summary>
    float cookMux;

    /// <summary>
    /// Twelve LED names flickered by stokeTheCoals and turned off by endTheCookMode; both loops
    /// index 0..11, so the list needs at least twelve entries.
    /// </summary>
    public List<string> loopLights;
    /// <summary>
    /// Next order index in tournament mode, cycling 1..5.
    /// </summary>
    int tourneyCook;
    Color32[] tempColors;
    string[] temps;
    string[] tempImages;
    /// <summary>
    /// Doneness band of the needle, 0 RAW to 6 BURNT, set by updateRotation and compared with
    /// orderIndex to open the door and to allow serving.
    /// </summary>
    int currentTempIndex;

    /// <summary>
    /// Counts the start and loads the COOK record. It then turns off combos, progress and
    /// selection, closes the door, seeds the cook tables and the theCookWins-based difficulty
    /// values, and starts video, music and a 4 s rear scoop timer; the hurry-up itself starts only
    /// from the 4 s delay.
    /// </summary>
    public cookMode(pinballController game) : base(game, 100, "cookMode", "game") {

        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();

        // setup the scorekeeper
        modeScoreObject = highscoreHandler.getModeScoreObject("COOK");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        // Built once here, so the status screens show the win count from before this run.
        winStatusString = "TOTAL WINS: " + game.logicMode.theCookWins;

        // normal mode class variables
        this.game = game;
        modestarted = true;
        game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        audioHelper.fadeStop();
        game.logicMode.combo_settings(false, false);
        modeTotalScore = 0;
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        game.logicMode.update_lamps();
        game.doorMode.changeDoor("closed", true);

        // cook class variables
        cookPhrases = new List<string>() { "ORDER UP!", "DELICIOUS!", "FRESH MEAT!", "FINGER LICKIN'!", "TASTES LIKE CHICKEN!" };
        // spawnBuildArrows reads only entries 1..6 of this table and sets arrow 0 on its own.
        cookShotLoc = new int[] { 0, 2, 3, 5, 9, 11, 12 };         // [0] the red left orbit, [1..6] the yellow build shots
        // The two 1s here match the buildShotCount of 2 set in spawnBuildArrows; changing the
        // count of 1s needs that value changed too.
        cookBuildShot = new List<int>() { 1, 1, 0, 0, 0, 0 };      // two build shots lit at a time (buildShotCount)
        cookJackpotShotLocRamp = new int[] { 0, 1, 2, 3, 9, 11 };
        loopLights = new List<string>() { "hitchhiker", "the_cook", "grandpa", "gas_station", "right_woods_chase", "right_orbit_grave",
                                          "right_ramp_2_leatherface", "jerry_wizard", "kirk_wizard", "pam_wizard", "franklin_wizard", "sally_wizard" };
        // by currentTempIndex: RAW, RARE, MEDIUM RARE, MEDIUM, MEDIUM WELL, WELL DONE, BURNT
        tempColors = new Color32[] { new Color32(255, 120, 160, 255), game.TCMred, new Color32(255, 90, 90, 255), game.arrowOrange,
                                     game.TCMyellow, new Color32(170, 110, 60, 255), game.TCMoffwhite };
        // by orderIndex 0..5; 7 = order served (evt_mode_door_scoop), until the next order
        tempImages = new string[] { "temp_raw", "temp_rare", "temp_medium_rare", "temp_medium", "temp_medium_well", "temp_well_done",
                                    "temp_well_done", "temp_well_done" };
        // Three lit jackpots per round out of the six slots in cookJackpotShotLocRamp.
        maxJackpotShots = 3;
        // 500,000 for each win plus one: 500,000 on the first play, 1,500,000 after two wins.
        jackpotValue = 500000 * (game.logicMode.theCookWins + 1);
        // Countdown seeded from game.calculateSeconds with 60 and the win count.
        secondsCounter = game.calculateSeconds(60, game.logicMode.theCookWins, 5, 30);
        tourneyCook = 1;
        // Same start position spawnNewOrder uses before the slip slides in.
        checkXpos = 1450;
        // 10 is the resting flicker level that the decay in mode_tick returns to.
        fireMax = 10;

        // cook character bonus
        cookMux = 1f;
        // PCT = 0.10 × (wins + 1): the first run gives 10% and cookMux 1.1, and one win gives 20%
        // and 1.2; charMultiplier is that percentage as a whole number for the splash text.
        if (game.logicMode.getCharacter() == "cook") {
            float PCT = 0.10f * (game.logicMode.theCookWins + 1);
            cookMux = 1f + PCT;
            var charMultiplier = (int)(PCT * 100);

            game.display.splashTextChunky("cookBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "THE COOK", 640, 540, 0, 3, 1999, "center", -5);
            game.display.splashTextChunky("cookBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "CHARACTER BONUS: +" + charMultiplier + "%", 640, 630, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("COOK BONUS " + charMultiplier + "%");
        }

        // kickoff
        game.display.videoSplash("cookModeStart", 100, 0.25, false, true);
        audioHelper.playMusicChannel("cook_env_m", 1f, 1f, true);
        // The 4.0 s scoop timer lines up with the 4.0 s first_video delay below.
        game.doorMode.rearScoopTimer(4.0, true, true);

        // Keyed to Name, the key endTheCookMode passes to cancel_delayed_mode, so the hurry-up
        // does not start if the mode has already ended.
        delaySystem.delay("first_video", Name, 4.0, () => {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            startHurryUp();
        });
    }

    /// <summary>
    /// Advances everything time-based by one tick. This covers the servo cycle, the hurry-up and
    /// countdown seconds, the flicker, the grinder shutdown timer, the order slip and needle state
    /// machines and the price strip slide; the second counters treat 50 ticks as one second.
    /// </summary>
    public override void mode_tick() {

        // nothing runs until the mode is started
        if (!modestarted) {
            return;
        }

        // this allows the serivo timer (which is used for restarting the left ramping) to stagger the start time
        if (servoTimerCookEnable) {
            // grindRestartTime = 140 + 5 × wins, capped at 160, so 0 wins gives 140 and 4 or more
            // wins give 160. The servo starts at tick 120 and is disabled at that tick, then the
            // count restarts at 1, leaving 119 idle ticks per cycle.
            servoTimerCookStagger += 1;
            if (servoTimerCookStagger == 120) {
                pinAPI.setServo(5, game.logicMode.grinderMinStartPoint);
                game.lightShows.cookScrew.play(2);
                audioHelper.playSFX("grindEnd", 8, false);
            }

            int grindRestartTime = 140 + (game.logicMode.theCookWins * 5);
            if (grindRestartTime > 160) {
                grindRestartTime = 160;
            }

            if (servoTimerCookStagger == grindRestartTime) {
                servoTimerCookStagger = 1;
                pinAPI.disableServo(5);
            }

        }

        // this is the hurry up timer domain
        if ((cookHurryUpEnable) && (game.countSeconds)) {
            // Seconds only advance while game.countSeconds and game.flipperAllowCounter are both
            // true.
            if (game.flipperAllowCounter) {
                secondsTick++;
                if (secondsTick == 50) {
                    secondsTick = 0;
                    // Passing 0 settles the mode through checkWinCondition; no cook jackpot can
                    // exist in phase 0, so this takes the restart branch.
                    cookHurryUpTimer--;
                    if (cookHurryUpTimer < 0) {
                        checkWinCondition();
                    } else {

                        audioHelper.countdown(secondsCounter, 5);

                        // With 4 seconds left, the arrow and grind lamp blink argument drops from
                        // 2 to 1.
                        if (cookHurryUpTimer == 4) {
                            game.arrows[1].modeSet(this, game.arrowColorModeActive, "blinking", 1, true);
                            pinAPI.blinkLight("grind_lamp", game.arrowColorModeActive, 1, 1);
                        }

                        updateHurryUpTimerText();

                        // The bonus starts as decrement × timer, so it reaches 0 exactly as the
                        // original timer runs out; seconds added by evt_addTimeToModes do not
                        // raise it, and the else keeps it at 0 for them.
                        if (hurryUpBonus > 0) {
                            hurryUpBonus -= hurryUpDecPerSec;
                        }
                        else {
                            hurryUpBonus = 0;
                        }
                        updateHurryUpText();
                    }
                }
            }
        }

        // this is the count down domain
        if ((timerActive) && (game.countSeconds)) {
            // Shares secondsTick with the hurry-up block above.
            if (game.flipperAllowCounter) {
                secondsTick++;
                if (secondsTick == 50) {
                    secondsTick = 0;

                    switch (cookPhase) {
                        case 1: {
                                // In phase 1 the count pauses while the grinder diverter is
                                // enabled; at -1 the grinder is ejected with 8, grindTimer gives
                                // 100 ticks before servo shutdown, and the countdown stops. Other
                                // phases end the mode at -1 instead.
                                if (!game.logicMode.grinderDiverterEnable) {
                                    secondsCounter--;
                                    if (secondsCounter == -1) {
                                        game.logicMode.grinderEject(8);
                                        grindTimer = 100;
                                        timerActive = false;
                                    }
                                }
                                break;
                            }
                        default: {
                                secondsCounter--;
                                if (secondsCounter == -1) {
                                    checkWinCondition();
                                } else {
                                    updateTimerText();
                                }
                            break;
                            }
                    }
                }
            }
        }

        // Every 4 ticks the lights are redrawn and decayed: fireMax 240 drops by 10 a step and
        // lands on 10 after 23 steps (92 ticks), and blueMax 50 reaches 0 after 5 steps.
        fireTimer++;
        if (fireTimer == 4) {
            fireTimer = 0;

            stokeTheCoals();

            if (fireMax > 10) {
                fireMax -= 10;
            }
            if (fireMax < 10) {
                fireMax += 1;
            }
            if (blueMax > 0) {
                blueMax -= 10;
            }
        }

        // cookTimer counts down one second per 50 ticks and calls disableCook at 0.
        if (cookTimer > 0) {
            cookSubTimer++;
            if (cookSubTimer == 50) {
                cookSubTimer = 0;
                cookTimer--;
                if (cookTimer == 0) {
                    disableCook();
                }
            }

        }

        // Counts down the 100 ticks set after a grinder eject, then disables servo 5.
        if (grindTimer > 0) {
            grindTimer--;
            if (grindTimer == 0) {
                pinAPI.disableServo(5);
            }
        }

        // State 10 slides the slip left 10 px per tick from 1450 until it reaches 1100 (35 ticks).
        // State 15 eases it right 1 px per tick to 1110 (10 ticks) and settles in 20, the only
        // state evt_spinner heats in. State 30 waits before a new order, and 35 is the overcook
        // grace before failing.
        switch(orderState) {
            case 10: {
                    checkXpos -= 10;
                    if (checkXpos <= checkXtarget) {
                        orderState = 15;
                        checkXtarget = 1110;
                    }
                    updateCheckPos();
                    break;
                }
            case 15: {
                    checkXpos += 1;
                    if (checkXpos >= checkXtarget) {
                        orderState = 20;
                        checkXpos = checkXtarget;
                    }
                    updateCheckPos();
                    break;
                }
            case 30: {
                    orderTimer--;
                    // spawnNewOrder puts the slip back into state 10, and tempFallingState 1
                    // starts the needle reset, so the slip slides in while the needle drops back.
                    if (orderTimer == 0) {
                        spawnNewOrder();
                        tempFallingState = 1;
                        game.display.update_chunky_text("tempatureCook", " ");
                    }
                    break;
            }
            case 35: {
                    orderTimer--;
                    // orderTimer was set to 40 by updateRotation when the needle passed the
                    // ordered band.
                    if (orderTimer == 0) {
                        orderFailed();
                    }
                    break;
            }
            case 20:
                break;
        }

        // State 1 drops the needle 1.5° per tick until it is below -3, and state 10 raises it 0.5°
        // per tick back to 0 and redraws the band. Starting from 90°, that is 63 ticks down to
        // -4.5° and 9 ticks back up. updateRotation ignores the spinner while the state is above
        // 0.
        switch (tempFallingState) {
            case 1: {
                    needleRotation -= 1.5f;
                    if (needleRotation < -3) {
                        tempFallingState = 10;
                    }
                    game.display.update_image("tempNeedle", 0, 272, needleRotation + 3);
                    break;
            }
            case 10: {
                    needleRotation += 0.5f;
                    if (needleRotation >= 0) {
                        needleRotation = 0;
                        tempFallingState = 0;
                        currentTempIndex = 0;
                        updateRotation(0f);
                    }
                    game.display.update_image("tempNeedle", 0, 272, needleRotation + 3);
                    break;
            }
            case 0: {
                    // The jitter swings in 0.125 steps out to ±0.625 and is added only to the
                    // drawn angle, never to needleRotation, so it cannot change the doneness band.
                    if (jitterDir) {
                        jitter += 0.125f;
                        if (jitter > 0.5) {
                            jitterDir = false;
                        }
                    } else {
                        jitter -= 0.125f;
                        if (jitter < -0.5) {
                            jitterDir = true;
                        }
                    }
                    game.display.update_image("tempNeedle", 0, 272, needleRotation + 3 + jitter);
                    break;
            }
        }

        // fun with sliding in ready for graphics
        if (slide) {
            // From -360 toward -30, +20 per tick overshoots to -20 on the 17th tick, where the
            // second test takes it straight to -21; it then steps back 1 per tick and stops
            // sliding when it reaches -30.
            if (priceXpos < priceXtarget) {
                priceXpos += 20;
            }
            if (priceXpos > priceXtarget) {
                priceXpos -= 1;
                if (priceXpos == priceXtarget) {
                    priceXpos = priceXtarget;
                    slide = false;
                }
            }

            game.display.update_image("sale_strip", priceXpos - 60, 309);

            game.display.update_base_text_pos("priceText", priceXpos + 200, 354);
            game.display.update_base_text_pos("moneySymbolPrice", priceXpos + 134 - 3, 425);
            game.display.update_base_text_pos("moneyPrice", priceXpos + 134, 425);
        }

    }

    /// <summary>
    /// Doneness the current order needs, 0 RAW to 5 WELL DONE. It is set to 7 after serving, which
    /// currentTempIndex (at most 6) can neither equal nor exceed, so no door opening or overcook
    /// happens until the next order. It also indexes tempImages, which is why that array has eight
    /// entries.
    /// </summary>
    int orderIndex;
    /// <summary>
    /// Rebuilds the status screen for phase 1; evt_refresh_status_screen picks this or the phase 2
    /// version by cookPhase.
    /// </summary>
    public void updateCookInfoPhase1() {

        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("COOK", winStatusString);

        game.statusmode.addInfoDetail(0, "SPINNER SPEEDS UP GRINDER", 2, 5);
        game.statusmode.addInfoDetail(1, "YELLOW ARROWS BUILD JACKPOT VALUE", 2, 5);

        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    public void updateCookInfoPhase2() {

        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("COOK", winStatusString);

        game.statusmode.addInfoDetail(0, "SPINNER ADVANCES TEMP", 2, 5);
        game.statusmode.addInfoDetail(1, "DOOR SERVES MEAT WHEN COOKED", 2, 5);

        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    /// <summary>
    /// Switches to the named ambience, moves music to game.musicMixLevel, and after howLong seconds
    /// fades the ambience out and returns music to full level.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong) {

        audioHelper.playAmbienceChannel(rampToWhat);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1f);

        delaySystem.delay("resumeCookMusic", Name, howLong, () => {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(1.0f, 1f);
        });
    }

    // The hurry up to catch the ball
    public void startHurryUp() {

        // hurryUpDecPerSec = 50,000 × (wins + 1), and the bonus is that times the timer; if
        // calculateSeconds gave 20 on a first play, the bonus would start at 1,000,000 and fall by
        // 50,000 a second.
        cookPhase = 0;
        clearArrows();
        secondsTick = 0;
        cookHurryUpTimer = game.calculateSeconds(20, game.logicMode.theCookWins, 2, 12);
        hurryUpDecPerSec = 50000 * (game.logicMode.theCookWins + 1);
        hurryUpBonus = hurryUpDecPerSec * cookHurryUpTimer;

        // start up the sound scoop, so you can catch the ball there
        leftRampCatchPrompt();

        // Phase 0 ends in evt_grindDiverted, which turns this flag back off.
        game.logicMode.grinderDiverterEnable = true;
        game.logicMode.update_lamps();
        game.arrows[1].modeSet(this, game.arrowColorModeActive, "blinking", 2, true);
        cookHurryUpEnable = true;

        update_display();
        game.arrows[1].modeSet(this, game.arrowColorModeActive, "blinking", 2, true);
        pinAPI.blinkLight("grind_lamp", game.arrowColorModeActive, 2, 1);


    }

    int leftRampPromptCount;
    /// <summary>
    /// Plays the zoom show on every call but the speech only once per shotPromptsTarget × 2 calls,
    /// and with countdownVoiceEnable only while secondsCounter is above 10. It reschedules itself
    /// every 3 s under whiteZoomAgain until evt_grindDiverted cancels that delay or the mode's
    /// delays are cancelled.
    /// </summary>
    public void leftRampCatchPrompt() {

        if ((++leftRampPromptCount) >= game.shotPromptsTarget * 2) {
            leftRampPromptCount = 0;
            if (game.countdownVoiceEnable) {
                if (secondsCounter > 10) {
                    audioHelper.speechRange("cook_hurry_left_ramp_", 2, false);
                }
            } else {
                audioHelper.speechRange("cook_hurry_left_ramp_", 2, false);
            }
        }

        game.lightShows.cookZoom[11].play(2);

        delaySystem.delay("whiteZoomAgain", Name, 3.0, () => {
            leftRampCatchPrompt();
        });
    }

    public void spawnBuildArrows() {

        // do like we do in other modes with respawning the arrows
        cookBuildShot.Shuffle();     //randomize shots
        // cookShotLoc[i + 1] skips the orbit entry, so slot i maps to yellow shot i + 1, and each
        // lit shot calls buildShotCollect.
        for (int i = 0; i < 6; i++) {
            if (cookBuildShot[i] > 0) {
                game.arrows[cookShotLoc[i + 1]].modeHandler(game.arrowColorBuild, "blinking", 3, new AnonDelayedHandler(() => {
                    buildShotCollect();
                }), true);
            }
        }

        // Matches the number of 1s in cookBuildShot, so the countdown in buildShotCollect ends
        // after exactly the lit pair.
        buildShotCount = 2;

        game.arrows[0].modeSet(this, game.arrowColorJackpot, "blinking", 2, false);

    }

    /// <summary>
    /// Awards 25,000 (scaled by cookMux) and raises the jackpot by 250,000. After the second lit
    /// shot a new random pair is lit 1 s later, and the display is redrawn after 0.5 s to show the
    /// new base value.
    /// </summary>
    public void buildShotCollect() {

        audioHelper.playSFX("jackpot_build_SFX", -1, false);
        addModeScore(25000);

        jackpotValue += 250000;

        game.display.videoSplash("meatZoom", 100);
        game.display.splashTextChunky("cookShotAdded", game.TCMoffwhite, game.TCMblack, 0f, 12, "NEW JACKPOT VALUE", 640, 340, 0);
        game.display.splashTextChunky("door_prompt", game.TCMyellow, game.TCMblack, 0f, 18, game.convertScore(jackpotValue), 640, 510);

        audioHelper.playSFX("cookBuildJackpot", -1, false);

        if (--buildShotCount == 0) {
            delaySystem.delay("spawnBuildBBB", Name, 1.0, () => {
                spawnBuildArrows();
            });
        }

        delaySystem.delay("spawnBuildAAX", Name, 0.5, () => {
            update_display();
        });


    }

    /// <summary>
    /// Moves from grinding to cooking. It ducks music for 11 s, sets phase 2, queues the first
    /// order after 3 s, lights a jackpot round, pauses the hook lock, starts a ball save, and
    /// lights arrows 8 and 22.
    /// </summary>
    public void startCookingMeat() {

        game.logicMode.giFade(50, 255);

        audioHelper.playAmbienceChannel("cook_ramp_3", 0.75f);
        audioHelper.fadeMusicChannelTo(0.1f, 0.75f);

        delaySystem.delay("resumeMusicStart", Name, 11.0, () => {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(1.0f, 1f);
        });

        clearArrows();
        // turn off the insert
        game.arrows[10].modeOff();

        game.logicMode.update_lamps();


        // From here on clearArrows skips arrow 8, which this method lights below.
        cookPhase = 2;

        game.display.videoSplash("cook_phase2_start", 100);
        game.display.splashTextChunky("cooking_Start", game.TCMred, game.TCMblack, 0f, 14, "COOKING BEGINS", 640, 600, 0);
        game.display.addAnimatedText(new textAnimate(game, "cooking_Start", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");
 
        // Until this order spawns, orderIndex keeps whatever value it already holds.
        delaySystem.delay("spawnOrderXXX", Name, 3.0, () => {
            spawnNewOrder();
        });

        clearArrows();
        spawnJackpots();

        game.hookLockMode.hookLockPause(true);
        game.hookLockMode.captiveBallHookAdvance(false);
        game.ballsavemode.startMBsave(game.standard_MBsave_time);

        rgbMode.runShow(19);

        game.logicMode.superSpinnerMask = false;
        game.logicMode.updateLeftOrbitInserts();

        game.arrows[8].modeSet(this, game.arrowColorBuild, "blinking", 2, false);
        game.arrows[22].modeSet(this, game.arrowColorBuild, "blinking", 2, false);

        delaySystem.delay("updateUnder", Name, 1.0, () => {
            update_display();
        });

        updateCookInfoPhase2();
    }

    List<int> cookJackpotShotList = new List<int>();
    int totalJackpots;

    /// <summary>
    /// Turns off the orbit arrow and spinner advance. It then builds a six-entry list with
    /// maxJackpotShots ones and the rest zeros, shuffles it, and lights the arrows from
    /// cookJackpotShotLocRamp for the 1 entries. Each handler receives that arrow index and slot
    /// index as extra arguments.
    /// </summary>
    public void spawnJackpots(bool leftRampLit = false) {

        game.arrows[0].modeOff();

        game.logicMode.setSpinnerAdvance(false, 3);

        // reset
        cookJackpotShotList.Clear();

        // cookJackpotCollect counts this down and spawns a new round when it reaches 0.
        totalJackpots = maxJackpotShots;

        for (int i = 0; i < 6; i++) {
            if (i < totalJackpots) {
                cookJackpotShotList.Add(1);
            } else {
                cookJackpotShotList.Add(0);
            }
        }

        cookJackpotShotList.Shuffle();     //randomize shots

        for (int i = 0; i < 6; i++) {
            if (cookJackpotShotList[i] > 0) {
                game.arrows[cookJackpotShotLocRamp[i]].modeHandler(game.arrowColorJackpot, "blinking", 2, new arrowHandler((int p0, int p1, int p2) => {
                    cookJackpotCollect(p0, p1);
                }), true, cookJackpotShotLocRamp[i], i);
            }
        }

    }

    /// <summary>
    /// Sets the hit arrow solid in jackpot colour and awards jackpotValue through addModeScore.
    /// When the last lit jackpot of the round is taken, a fresh round is spawned 1 s later.
    /// meatCookedJackpots records the value before the cookMux scaling.
    /// </summary>
    public void cookJackpotCollect(int arrowIndex, int arrayIndex) {

        cookJackpotsCount++;
        game.arrows[arrowIndex].modeSet(this, game.arrowColorJackpot, "solid", 1, false);

        addModeScore(jackpotValue);

        cookPhrases.Shuffle();
        game.display.videoSplash("meatZoom", 100);
        game.display.splashTextChunky("meatPhrase", game.TCMoffwhite, game.TCMred, 0f, 12, cookPhrases[0], 640, 130, 0);
        game.display.addAnimatedText(new textAnimate(game, "meatPhrase", "chunky", 640, 130, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2f);

        game.display.addAnimatedText(new textAnimate(game, "meatPhrase", "chunky", 640, 130, 4, 4, "shake", "chainEnd"), "splash");

        game.toggleRot();

        game.display.splashTextChunky("cookShotAdded", game.TCMoffwhite, game.TCMblack, game.rotationToggle, 14, "JACKPOT!", 640, 340, 0);
        game.display.splashTextChunky("door_prompt", game.TCMred, game.TCMblack, game.rotationToggle, 18, game.convertScore(jackpotValue), 640, 510, 2);

        audioHelper.playSFX("cookJackpotGet", -1, false);
        game.slingmode.jackpotSpeech(false, 0.5);

        game.lightShows.cookZoom[9].play(1);

        if (--totalJackpots == 0) {
            delaySystem.delay("jackpotDone", Name, 1.0, () => {
                game.display.Text("COOK - Spawning new jackpots");
                spawnJackpots(true);
            });
        }

        delaySystem.delay("spawnBuild", Name, 0.5, () => {
            update_display();
        });

        rgbMode.setFlash("speakers", 1, 30, game.kitRed);
        delaySystem.delay("flashTopper", Name, 0.25, () => {
            rgbMode.setFlash("topper", 1, 30, game.kitWhite);
        });

        meatCookedJackpots += jackpotValue;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so red lands in fireMax/2 to
    /// fireMax − 1, for example 5..9 at rest and 120..239 after a flare. Blue is drawn only while
    /// blueMax is positive, and each of the twelve lights gets its own values.
    /// </summary>
    public void stokeTheCoals() {
        for (int i = 0; i < 12; i++) {
            byte redLight = (byte)UnityEngine.Random.Range(fireMax / 2, fireMax);
            byte blueLight = 0;
            if (blueMax > 0) {
                blueLight = (byte)UnityEngine.Random.Range(blueMax / 2, blueMax);
            }

            pinAPI.led_color(loopLights[i], redLight, 0, blueLight, 1);
        }
    }

    public void clearArrows() {
        // Turns off arrows 0..13 only, skipping 8 during phase 2; endTheCookMode clears 0..22
        // itself.
        for (int i = 0; i < 14; i++) {

            // keep the order arrow going
            if ((i == 8) && (cookPhase == 2)) {
                continue;
            }
            game.arrows[i].modeHandlerOff();
        }
    }

    /// <summary>
    /// Random.Range(1, 6) gives 1..5, and a 1 becomes RAW only when the second roll is 96..99, 4 in
    /// 100, so RAW comes up on about 0.8% of orders. Tournament play overrides this with a fixed
    /// 1..5 cycle that never gives RAW.
    /// </summary>
    public void spawnNewOrder() {

        // randomize
        orderIndex = UnityEngine.Random.Range(1, 6);

        // put that Raw Joint ... er RARE to about 5%
        if (orderIndex == 1) {
            if (UnityEngine.Random.Range(0, 100) > 95) {
                orderIndex = 0;
            }
        }

        if (game.tournamentMode) {
            orderIndex = tourneyCook;
            if (++tourneyCook > 5) {
                tourneyCook = 1;
            }
        }

        // jitter it
        checkRotation = UnityEngine.Random.Range(-3f, 3f);
        textRotation = UnityEngine.Random.Range(-7f, 7f);
        muxRotation = UnityEngine.Random.Range(-4f, 4f);

        // A RAW order opens the door at once; serving still requires currentTempIndex to be 0.
        if (orderIndex == 0) {
            // open the door
            game.doorMode.changeDoor("open");
            game.arrows[10].modeSet(this, game.arrowColorSuper, "blinking", 1, false);
        } else {
            game.doorMode.changeDoor("closed");
        }

        game.display.remove_image_by_name("order_check");
        game.display.remove_image_by_name("text_temperature");
        game.display.remove_flat_text_by_name("order_mux");

        // Start and target for the slip; state 10 in mode_tick moves it.
        checkXpos = 1450;
        checkXtarget = 1100;

        // motor the paper in
        orderState = 10;

        // Payout multiplier: RAW 1X, RARE 2X, up to WELL DONE 6X.
        int mux = orderIndex + 1;

        game.display.baseImage("order_check", "order_check", checkXpos, -20, -1, checkRotation, 0, 65535, 0, 0f, false, false, 100f);
        game.display.baseImage(tempImages[orderIndex], "text_temperature", checkXpos, 86, -2, textRotation, 0, 65535, 0, 0f, false, false, 100f);
        game.display.baseTextFlat("order_mux", new Color32(0, 0, 0, 128), -2, muxRotation, 6, mux.ToString() + "X", checkXpos + 60, 215);



    }

    /// <summary>
    /// Closes the door and turns off arrow 10. orderState 30 with 125 ticks waits before the next
    /// order, and the slip graphics are removed after 0.3 s.
    /// </summary>
    public void orderFailed () {
        game.doorMode.changeDoor("closed");
        game.arrows[10].modeOff();
        orderState = 30;
        orderTimer = 125;

        game.display.videoSplash("burnt", 100);
        audioHelper.playSFX("burnt", -1, false);
        game.display.splashTextChunky("ruined", game.TCMoffwhite, game.TCMblack, 0f, 14, "ORDER FAILED", 640, 500);
        game.display.addAnimatedText(new textAnimate(game, "ruined", "chunky", 640, 500, 3, 3, "shake", "single"), "splash");

        delaySystem.delay("destroy_all_humans", Name, 0.3, () => {
            game.display.remove_image_by_name("order_check");
            game.display.remove_image_by_name("text_temperature");
            game.display.remove_flat_text_by_name("order_mux");
            game.display.update_chunky_text("tempatureCook", " ");
        });
    }

    /// <summary>
    /// Maps an angle of 0..180° linearly onto min..max and clamps it; with updateRotation's
    /// 105..175, 90° gives 105 + 0.5 × 70 = 140 °F, and negative angles clamp to 105.
    /// </summary>
    private float rotationToF(float floatValue, float minFloatValue, float maxFloatValue) {

        float maxAngle = 180f;
        float proportion = floatValue / maxAngle;
        return Mathf.Clamp(minFloatValue + proportion * (maxFloatValue - minFloatValue), minFloatValue, maxFloatValue);
    }

    /// <summary>
    /// 140 °F gives 108 / 1.8 = 60 °C.
    /// </summary>
    public float convertFahrenheitToCelsius(float fahrenheit) {
        return (fahrenheit - 32) / 1.8f;
    }

    /// <summary>
    /// 140 °F gives 60 + 273.15 = 333.15 K.
    /// </summary>
    public float convertFahrenheitToKelvin(float fahrenheit) {
        return (fahrenheit - 32) * 5 / 9 + 273.15f;
    }

    /// <summary>
    /// Needle angle in degrees; each spinner hit adds 3, and it is drawn with a +3 offset.
    /// </summary>
    float needleRotation;
    /// <summary>
    /// Random tilts chosen per order for the slip, its temperature image and its multiplier label.
    /// </summary>
    float checkRotation;
    float textRotation;
    float muxRotation;
    /// <summary>
    /// Slip x position and the target for the current slide state.
    /// </summary>
    int checkXpos;
    int checkXtarget;

    /// <summary>
    /// Adds howMuch to the needle and redraws it, then builds the temperature text in the unit from
    /// cookModeUnits (0 Kelvin, 1 Celsius, otherwise Fahrenheit) followed by the band name, and
    /// compares the band with the order. Passing 0 just refreshes.
    /// </summary>
    public void updateRotation(float howMuch) {

        // While the needle is resetting, hits are dropped and the text reads RESETTING.
        if (tempFallingState > 0) {
            game.display.update_chunky_text("tempatureCook", "RESETTING");
            game.display.update_chunky_color("tempatureCook", game.TCMoffwhite);
            return;
        }

        needleRotation += howMuch;
        game.display.update_image("tempNeedle", 0, 272, needleRotation + 3);

        // Do I have to explain me?
        float cookingTempF = rotationToF(needleRotation, 105, 175);

        // For example, 60° maps to 128.33 °F, which in Celsius mode shows "53.52 C  MEDIUM RARE".
        StringBuilder sbCook = new StringBuilder();

        switch (game.cookModeUnits) {
            case 0: {
                    sbCook.Append(convertFahrenheitToKelvin(cookingTempF).ToString("0.00"));
                    sbCook.Append(" K  ");
                    break;
            }
            case 1: {
                    sbCook.Append(convertFahrenheitToCelsius(cookingTempF).ToString("0.00"));
                    sbCook.Append(" C  ");
                    break;
            }
            default: {
                    sbCook.Append(cookingTempF.ToString("0.00"));
                    sbCook.Append(" F  ");
                    break;
            }
        }

        // accept a range for each one. This keep the insert in range
        if (needleRotation < 15) {
            // Bands are 30° wide after a 15° RAW band; at 3° a hit, 5 hits (15°) read RARE and 20
            // hits (60°) read MEDIUM RARE.
            currentTempIndex = 0;
            sbCook.Append("RAW");
        } else if (needleRotation < 45) {
            currentTempIndex = 1;
            sbCook.Append("RARE");
        } else if (needleRotation < 75) {
            currentTempIndex = 2;
            sbCook.Append("MEDIUM RARE");
        } else if (needleRotation < 105) {
            currentTempIndex = 3;
            sbCook.Append("MEDIUM");
        } else if (needleRotation < 135) {
            currentTempIndex = 4;
            sbCook.Append("MEDIUM WELL");
        } else if (needleRotation < 165) {
            currentTempIndex = 5;
            sbCook.Append("WELL DONE");
        } else {
            currentTempIndex = 6;
            sbCook.Append("BURNT");
        }

        game.display.update_chunky_text("tempatureCook", sbCook.ToString());

        game.display.update_chunky_color("tempatureCook", tempColors[currentTempIndex]);

        // check to see if they went past
        if ((currentTempIndex > orderIndex) && (orderState != 30) && (orderState != 35)) {
            // Passing the ordered band starts a 40-tick grace in state 35 before orderFailed; the
            // check is skipped in states 30 and 35 so a running timer is not restarted.
            orderState = 35;
            orderTimer = 40;
        }

        // check to see if they straight up put it in
        if (currentTempIndex == orderIndex) {
            // Nothing in this method closes the door again; serving or orderFailed does that.
            game.doorMode.changeDoor("open");
            game.arrows[10].modeSet(this, game.arrowColorSuper, "blinking", 1, false);
        } 
    }

    // direct evt_base handlers, that don't need to do any polling
    public bool evt_mode_door_scoop() {

        // nothing runs until the mode is started
        if (!modestarted) {
            // Serving is ignored unless the mode is running, cooking is under way and the needle
            // band equals the order.
            return true;
        }

        if (cookPhase != 2) {
            return true;
        }

        if (currentTempIndex != orderIndex) {
            return true;
        }

        // With jackpotValue 1,000,000 and a MEDIUM order (index 3), mux is 4 and the payout is
        // 4,000,000 before cookMux.
        int mux = orderIndex + 1;
        int jackpotMuxValue = (jackpotValue * mux);

        game.display.videoSplash("eatingMeat", 100);
        delaySystem.delay("cha-ching!", Name, 1.0, () => {
            audioHelper.playSFX("sellSouvenir", -1, false);
        });

        audioHelper.playSFX("jackpot_super_SFX", -1, false);
        game.slingmode.jackpotSpeech(true, 0.5);

        // Price is 1.20 × inflationRate; it is added to cashMoney below and shown on the sliding
        // strip.
        double currentItemPrice = 1.20 * game.logicMode.inflationRate;

        // The strip starts at -360 and mode_tick slides it toward -30 once slide is set.
        priceXpos = -360;
        priceXtarget = -30;

        game.display.splashImage("sale_strip", priceXpos - 50, 339, -2, 0f);
        game.display.splashTextFlat("priceText", game.TCMblack, 0f, 6, "BBQ", priceXpos + 180, 384);
        game.display.splashTextFlat("moneySymbolPrice", game.TCMblack, 0f, 7, "$", priceXpos + 134 - 3, 455, 0, 0, 1999, "right");
        game.display.splashTextFlat("moneyPrice", game.TCMblack, 0f, 9, currentItemPrice.ToString("0.00"), priceXpos + 134, 455, 0, 0, 1999, "left");

        slide = true;

        StringBuilder sbMeatMux = new StringBuilder("DONENESS ");
        sbMeatMux.Append(mux.ToString());
        sbMeatMux.Append(" X ");
        sbMeatMux.Append(game.convertScore(jackpotValue));

        game.display.splashTextChunky("meatMux", game.TCMred, game.TCMblack, 0f, 8, sbMeatMux.ToString(), 640, 80);
        game.display.splashTextChunky("meat_served", game.TCMmagenta, game.TCMblack, 0f, 11, "MEAT SERVED", 640, 400);
        game.display.addAnimatedText(new textAnimate(game, "meat_served", "chunky", 640, 400, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2);
        game.display.splashTextChunky("meatValue", game.TCMoffwhite, game.TCMblack, 0f, 18, game.convertScore(jackpotMuxValue), 640, 575, 2);
        game.display.addAnimatedText(new textAnimate(game, "meatValue", "chunky", 640, 575, 4, 4, "shake", "single"), "splash");

        // The award is scaled by cookMux, while meatOrderValue keeps the unscaled payout.
        addModeScore(jackpotMuxValue);
        meatOrderValue += jackpotMuxValue;

        // Range(0, 10) gives 0..9, so values 6..9 pick true, 4 times in 10.
        game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5 ? true : false);

        delaySystem.delay("destroy_all_humansX", Name, 0.3, () => {
            game.display.remove_image_by_name("order_check");
            game.display.remove_image_by_name("text_temperature");
            game.display.remove_flat_text_by_name("order_mux");
            game.display.update_chunky_text("tempatureCook", " ");
        });

        // 255 ticks before the next order, about 5 s at the 50-ticks-a-second rate the counters
        // use.
        orderState = 30;
        orderTimer = 255;

        game.logicMode.cashMoney += currentItemPrice;

        game.arrows[10].modeOff();
        game.doorMode.changeDoor("closed");

        // reset so you cannot get it
        orderIndex = 7;        

        return true;
    }
    public bool evt_mode_front_scoop_eject () {
        
        game.lightShows.cookEject.play(1);

        return true;
    }

    
    /// <summary>
    /// Heats only in phase 2 while the needle is idle and the slip has settled (state 20); each hit
    /// adds 3°.
    /// </summary>
    public bool evt_spinner() {

        if (cookPhase != 2) {
            return true;
        }

        // extra exciting
        if ((tempFallingState == 0) && (orderState == 20)) {
            audioHelper.playSFX("sizzle", -1, false);
            game.logicMode.giFlash(1, 255, 0.75f, 255);
            updateRotation(3f);
            return true;
        }

        return true;
    }

    /// <summary>
    /// In phase 1 a spinner advance blinks the super spinner and turns it back to jackpot colour
    /// after 1 s. It plays chop_0 through chop_4 in turn, awards 250,000 × (wins + 1), and shortens
    /// the servo cycle's wait.
    /// </summary>
    public bool evt_spinAdvanced() {

        if (cookPhase != 1) {
            return true;
        }

        pinAPI.blinkLight("super_spinner", game.arrowColorModeActive, 1, 1);

        delaySystem.delay("super_spinner_red", Name, 1.0, () => {
            pinAPI.blinkLight("super_spinner", game.arrowColorJackpot, 2, 1);
        });

        StringBuilder sbChopSound = new StringBuilder("chop_");
        sbChopSound.Append(chopSound.ToString());

        audioHelper.playSFX(sbChopSound.ToString(), -1, false);

        if (++chopSound > 4) {
            chopSound = 0;
        }

        addModeScore(250000 * (game.logicMode.theCookWins + 1));
        game.lightShows.cookZoom[7].play(2);

        game.logicMode.apronFlash(0.5);  // two beats

        // Jumping to 119 makes the servo start on the next tick; if the servo is already running
        // (120 or more), nothing changes.
        if (servoTimerCookStagger < 120) {
            servoTimerCookStagger = 119;
        }

        return true;
    }

    // The Hurry Up, and Start of the mode
    public bool evt_grindDiverted() {

        // Moves from hurry-up to grinding. It stops the prompt loop, adds a ball with a ball save,
        // starts the speaker and topper fades, and ends the hurry-up. It also turns off the
        // diverter, starts the servo cycle from 1, lights build arrows after 1 s and turns on
        // spinner advance.
        if (cookPhase != 0) {
            return true;
        }

        delaySystem.cancel_delayed("whiteZoomAgain", Name);

        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        game.trough.addMultiballs(1);

        rgbMode.setFade("speakers", 20, true, game.arrowColorJackpot, game.arrowOrange);
        rgbMode.setFade("topper", 20, true, game.arrowOrange, game.arrowColorJackpot);

        if (lastChanceRestart == 1) {
            lastChanceRestart = 99;
        }
        
        cookPhase = 1;
        game.logicMode.superSpinnerMask = true;
        pinAPI.blinkLight("super_spinner", game.arrowColorJackpot, 2, 1);

        // Ending the hurry-up here freezes hurryUpBonus at its current value until sendModeTotals
        // pays it.
        cookHurryUpEnable = false;
        game.arrows[1].modeOff();
        pinAPI.led_disable("grind_lamp", 1, true);

        game.logicMode.grinderDiverterEnable = false;

        servoTimerCookEnable = true;
        servoTimerCookStagger = 1;
        game.logicMode.isGrinding = true;

        update_display();

        clearArrows();

        delaySystem.delay("spawnBuild", Name, 1.0, () => {
            spawnBuildArrows();
        });

        game.logicMode.setSpinnerAdvance(true, 3);
        game.logicMode.spinnerSoundEnable = false;

        game.logicMode.giFade(25, 255);

        updateCookInfoPhase1();

        return true;
    }

    /// <summary>
    /// Acts only in phase 1: it stops the servo cycle and grinding, then starts cooking.
    /// </summary>
    public bool evt_grindExit() {
        if (cookPhase == 1) {    // make double sure
            game.display.Text("GRIND EXIT COOK MODE: GOTO PHASE 2");
            audioHelper.playSFX("grindExit", 8, false);
            servoTimerCookEnable = false;
            servoTimerCookStagger = 0;
            pinAPI.disableServo(5);
            game.logicMode.isGrinding = false;
            startCookingMeat();

        }
        return true;


    }

    public bool evt_BBQ_complete() {

        // Waits 2.75 s when the BBQ completion video is flagged; otherwise the boost shows at
        // once.
        if (game.bbqMode.BBQcompleteVideo) {
            delaySystem.delay("resumeMusicStart", Name, 2.75, () => {
                showBBQBoost();
            });
        } else {
            showBBQBoost();
        }
        return true;
    }

    public bool delayGrindVideo;
    /// <summary>
    /// Raises jackpotValue by 500,000 for an in-order completion, clearing that flag so it pays
    /// once, or by 250,000 otherwise.
    /// </summary>
    public void showBBQBoost () {
        game.display.videoSplash("meatZoom", 100);
        game.display.splashTextChunky("BBQ_A", game.TCMmagenta, game.TCMblack, 0f, 12, "BBQ COMPLETE", 640, 120, 0);
        game.display.splashTextChunky("BBQ_B", game.TCMoffwhite, game.TCMblack, 0f, 12, "NEW JACKPOT VALUE", 640, 310, 0);
        game.display.addAnimatedText(new textAnimate(game, "BBQ_B", "chunky", 640, 310, 2, 2, "shake", "single"), "splash");
        game.display.splashTextChunky("BBQ_C", game.TCMred, game.TCMblack, 0f, 16, game.convertScore(jackpotValue), 640, 450, 4);
        game.display.addAnimatedText(new textAnimate(game, "BBQ_C", "chunky", 640, 450, 4, 4, "shake", "single"), "splash");

        if (game.bbqMode.BBQcompleteInOrder) {
            jackpotValue += 500000;
            game.display.splashTextChunky("BBQ_D", game.TCMyellow, game.TCMblack, 0f, 7, "IN-ORDER BONUS", 640, 640, 4);
            game.bbqMode.BBQcompleteInOrder = false;
        } else {
            jackpotValue += 250000;
        }
    }

    /// <summary>
    /// Starts false, so left loops count only after a right ramp 2 shot plus 3 s; each further
    /// right ramp 2 shot blocks them for another 3 s.
    /// </summary>
    public bool ramp2leftOrbitEnable;
    public bool evt_mode_left_loop() {

        if (!ramp2leftOrbitEnable) {
            return true;
        }

        loopCookValueAdvance("newCookValueLeft");

        return true;
    }
    /// <summary>
    /// Right loops always forward here; the phase check is in loopCookValueAdvance.
    /// </summary>
    public bool evt_mode_right_loop() {

        loopCookValueAdvance("newCookValueRight");

        return true;
    }
    public bool evt_mode_right_ramp_2() {
        ramp2leftOrbitEnable = false;
        delaySystem.delay("ramp2leftOrbitEnable", Name, 3.0, () => {
            ramp2leftOrbitEnable = true;
        });

        return true;
    }

    /// <summary>
    /// In phase 2 only, it flares the loop lights (fireMax 240, blueMax 50, which mode_tick
    /// decays). It also raises the jackpot by 250,000 and awards 75,000 scaled by cookMux.
    /// </summary>
    public void loopCookValueAdvance(string whichVideo) {

        if (cookPhase != 2) {
            return;
        }

        fireMax = 240;
        blueMax = 50;

        jackpotValue += 250000;

        audioHelper.playSFX("burnShotFlame", -1, false);

        game.display.videoSplash(whichVideo, 100, 0, false, true);
        game.display.splashTextChunky("moreValue", game.TCMoffwhite, game.TCMred, 0f, 16, game.convertScore(jackpotValue), 640, 470, 2, 0.3);

        delaySystem.delay("updateUnder", Name, 0.5, () => {
            update_display();
        });

        addModeScore(75000);

    }

    public void disableCook() {

    }

    public bool evt_delayGrindVideoOn() {
        delayGrindVideo = true;
        return true;
    }

    public bool evt_delayGrindVideoOff() {
        delayGrindVideo = false;
        return true;
    }


    /// <summary>
    /// theCookWins++ raises the starting jackpot, the spinner award and the hurry-up decrement of
    /// later runs. It also clears enable and progress, adds meatChunksMode to theCookMeats, removes
    /// the subE_cook door start and rechecks modes.
    /// </summary>
    public void setWinState() {

        game.logicMode.theCookWins++;
        game.logicMode.theCookEnable = false;
        game.logicMode.theCookProgress = 0;

        game.logicMode.theCookMeats += meatChunksMode;

        game.doorMode.removeModeStart("subE_cook");

        game.logicMode.checkForModes();
    }

    /// <summary>
    /// Leaves the mode enabled with progress set to 99.
    /// </summary>
    public void setRestartState() {
        game.logicMode.theCookEnable = true;
        game.logicMode.theCookProgress = 99;
    }

    /// <summary>
    /// Pays hurryUpBonus through addModeScore with a 0.3 s delay and no record splash, then adds
    /// four total rows. It runs on both outcomes, so the speed bonus is paid even on a restart; the
    /// SPEED BONUS row shows the unscaled value.
    /// </summary>
    public void sendModeTotals (string modeStatus = "MODE COMPLETE") {

        addModeScore(hurryUpBonus, 0.3, false);

        game.showTotalsMode.addModeTotal("THE COOK", "MEAT ORDERS", game.convertScore(meatOrderValue), modeStatus);
        game.showTotalsMode.addModeTotal("THE COOK", "COOK JACKPOTS", game.convertScore(meatCookedJackpots), modeStatus);
        game.showTotalsMode.addModeTotal("THE COOK", "SPEED BONUS", game.convertScore(hurryUpBonus), modeStatus);
        game.showTotalsMode.addModeTotal("THE COOK", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Saves the record only if it was beaten, and undoes the setup from the constructor and
    /// phases. Cancelling every delay under Name also stops the whiteZoomAgain loop and any pending
    /// respawns. It turns off arrows 0..22 and the twelve loop lights, sets the LCD to ending
    /// unless tilted, and queues the mode for termination.
    /// </summary>
    public bool endTheCookMode() {

        if (modeScoreBeatFlag) {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        game.logicMode.setSpinnerAdvance(false, 3);
        game.logicMode.spinnerSoundEnable = true;
        game.logicMode.giBinaryControl(true);
        game.logicMode.apronControl(true);

        pinAPI.led_disable("door_mode_square", 1, true);
        pinAPI.led_disable("door_kill_square", 1, true);

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        
        delaySystem.cancel_delayed_mode(Name);

        game.hookLockMode.captiveBallHookAdvance(true);
        game.hookLockMode.hookLockPause(false);

        audioHelper.fadeAmbienceChannelOut(1.0f);
        audioHelper.playMusicChannel("cook_ramp_2", 0.25f);

        for (int i = 0; i < 23; i++) {
            game.arrows[i].modeHandlerOff();
        }

        for (int i = 0; i < 12; i++) {
            pinAPI.led_disable(loopLights[i], 1, true);
        }

        game.logicMode.grinderDisable();
        game.logicMode.combo_settings(true, true);

        if (!game.tiltmode.tilted) {
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.logicMode.unpauseSelection();
        game.logicMode.progressEnable();
        game.logicMode.update_lamps();

        modestarted = false;
        game.addToTerminateList(Name);
        return true;
    }

    /// <summary>
    /// Returns false on a tilt; otherwise one cook jackpot, which exists only in phase 2, is a win.
    /// A win also offers KIRK and DINNER door starts when those wins exist and enables HITCHHIKER
    /// if it is off, so each call repeats these side effects.
    /// </summary>
    public bool modeWasWon() {

        bool winFlag = false;

        if (game.tiltmode.tilted) {
            return winFlag;
        }

        // if they scored a jackpot in the mode ... winner winner
        if (cookJackpotsCount > 0) {
            winFlag = true;

            if (game.logicMode.hitchhikerWins > 0) {
                if (game.doorMode.addModeStart("subS_kirk")) {
                    game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");
                }
            }
            if (game.logicMode.leatherfaceWins > 0) {
                if (game.doorMode.addModeStart("subI_dinner")) {
                    game.showTotalsMode.addNextLit("DINNER", "dinner_thumb", "dinnerModeStartPrompt");
                }
            }

            if (!game.logicMode.hitchhikerEnable) {
                game.logicMode.hitchhikerEnable = true;
                game.showTotalsMode.addNextLit("HITCHHIKER", "hitch_thumb", "hitchhikerModeReady");
            }

            game.logicMode.modeCompletedCheck(true);
        }

        return winFlag;
    }

    public void checkWinCondition() {
       // On a win the win state is set before the totals are sent and shown; on a restart the
       // totals screen is skipped when tilted.
       if (modeWasWon()) {
            setWinState();
            sendModeTotals();
            game.showTotalsMode.runModeTotals();
            endTheCookMode();
        } else {
            setRestartState();
            if (!game.tiltmode.tilted) {
                sendModeTotals("COOK MORE MEAT");
                game.showTotalsMode.runModeTotals();
            }
            endTheCookMode();
        }
    }

    public bool evt_ball_ending() {

        // Both branches record totals without calling runModeTotals, and on a win the totals are
        // sent before setWinState runs.
        if (modeWasWon()) {
            sendModeTotals();
            setWinState();
        } else {
            setRestartState();
            sendModeTotals("COOK MORE MEAT");
        }

        endTheCookMode();
        return true;
    }

    // what happens if the MB time ran out, and you forgot to dump the grinder?
    public bool evt_MBover() {
        // If the multiball ends while still grinding, the grinder is dumped before the mode is
        // settled.
        switch (cookPhase) {
            case 1: {
                    game.logicMode.dumpGrinder(true);
                    break;
                }
        }
        checkWinCondition();
        return true;
    }

    // what happens if they tilt with the ball within the cook?
    // end the mode, and score the wins
    public bool evt_tilt() {

        // With tiltmode.tilted set, modeWasWon returns false, so this takes the restart state and
        // skips the totals screen.
        checkWinCondition();

        return true;
    }

    // update the display
    public bool evt_player_added() {

        // Redraws 0.75 s after a player is added.
        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, () => {
            update_display();
        });
        
        return true;
    }

    // update the LCD down low!

    public void updateTimerText() {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    public void updateHurryUpTimerText() {
        game.display.update_chunky_text("timer_left", cookHurryUpTimer.ToString());
        game.display.update_chunky_text("timer_right", cookHurryUpTimer.ToString());
    }

    public void updateHurryUpText () {
        StringBuilder sbHurry = new StringBuilder("BONUS: ");
        sbHurry.Append(game.convertScore(hurryUpBonus));
        game.display.update_chunky_text("hurry_up_bonus", sbHurry.ToString());
    }

    public void updateCheckPos() {
        game.display.update_image("order_check", checkXpos, 20, checkRotation);
        game.display.update_image("text_temperature", checkXpos, 135, textRotation);
        game.display.update_base_text_pos("order_mux", checkXpos + 60, 215);
    }

    bool slide;
    int priceXpos;
    int priceXtarget;

    /// <summary>
    /// Phase 1 display-list page: yellow arrow markers, jackpot base value and a scrolling build
    /// prompt.
    /// </summary>
    public bool dis_build_cook_A() {

        game.display.arrowLCD("yellowArrow", 200, 320, 6);
        game.display.arrowLCD("yellowArrow", 1080, 320, -6);

        game.display.baseTextChunky("jackpot_A1", game.TCMyellow, game.TCMblack, -10, 0f, 7, "JACKPOT BASE VALUE", 640, 70);
        game.display.baseTextChunky("jackpot_B1", game.TCMyellow, game.TCMblack, -10, 0f, 7, game.convertScore(jackpotValue), 640, 140);

        game.display.baseTextChunky("m1_promptA1", game.TCMyellow, game.TCMred, -10, 0f, 8, "YELLOW SHOTS BUILD JACKPOT", 640, 460);
        game.display.addAnimatedText(new textAnimate(game, "m1_promptA1", "chunky", 640, 460, 630, 650, "hori", "single"), "base");

        updateTimerText();

        game.basegamemode.draw_base_scores();

        return true;
    }

    /// <summary>
    /// Second phase 1 page, pointing at the spinner and repeating the jackpot base value.
    /// </summary>
    public bool dis_build_cook_B() {

        game.display.arrowLCD("whiteArrow", 115, 420, 6);

        game.display.baseTextChunky("jackpot_A2", game.TCMyellow, game.TCMblack, -10, 0f, 7, "JACKPOT BASE VALUE", 640, 70);
        game.display.baseTextChunky("jackpot_B2", game.TCMyellow, game.TCMblack, -10, 0f, 7, game.convertScore(jackpotValue), 640, 140);

        game.display.baseTextChunky("m1_promptA2", game.TCMoffwhite, game.TCMblack, -10, 0f, 9, "SPINNER GRINDS FASTER", 680, 460);
        game.display.addAnimatedText(new textAnimate(game, "m1_promptA2", "chunky", 680, 460, 4, 4, "shake", "single"), "base");

        updateTimerText();

        game.basegamemode.draw_base_scores();

        return true;
    }

    /// <summary>
    /// Clears the display list and LCD arrows, then redraws for the current phase: the hurry-up
    /// screen, the two alternating build pages, or the thermometer with the order slip.
    /// </summary>
    public void update_display() {

        // clear out the display.
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        game.displayUpdateTimeCheck();

        switch (cookPhase) {
            // didn't earn the mode
            case 0: {

                    // Creates hurry_up_bonus and the timer labels that updateHurryUpText and
                    // updateHurryUpTimerText later rewrite.
                    game.display.videoBase("cook_hurry_up_BG");
                    game.display.baseTextChunky("hurry_up_bonus", game.TCMyellow, game.TCMred, -10, 0f, 8, " ", 640, 100);
                    updateHurryUpText();
                    game.display.arrowLCD("whiteArrow", 125, 430, 5, 2, 0, 100, "blackArrow");
                    game.display.baseTextChunky("lock_prompt", game.TCMoffwhite, game.TCMred, -10, 0f, 12, "SHOOT LEFT RAMP", 680, 450);
                    game.display.addAnimatedText(new textAnimate(game, "lock_prompt", "chunky", 680, 450, 5, 5, "shake", "single"), "base");
                    if (lastChanceRestart == 1) {
                        game.display.baseTextChunky("last_chance", game.TCMoffwhite, game.TCMred, -10, 0f, 8, "LAST CHANCE RESTART!", 750, 250);
                        game.display.addAnimatedText(new textAnimate(game, "last_chance", "chunky", 640, 250, 6, 6, "shake", "single"), "base");
                    }

                    game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, cookHurryUpTimer.ToString(), 95, 100);
                    game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, cookHurryUpTimer.ToString(), 1185, 100);
                    game.basegamemode.draw_base_scores();
                    break;
                }

            case 1: {

                    // Both pages are queued and runDisplayList takes over drawing them.
                    game.displaylist.addDisplayList("build_cook_A");
                    game.displaylist.addDisplayList("build_cook_B");
                    game.displaylist.runDisplayList(-1);
                    break;
            }
            case 2: {

                    game.display.videoBase("cook_spinner_prompt_BG");
                    game.display.baseTextChunky("jackpot_A1", game.TCMyellow, game.TCMblack, -10, 0f, 7, "JACKPOT BASE VALUE", 640, 70);
                    game.display.baseTextChunky("jackpot_B1", game.TCMyellow, game.TCMblack, -10, 0f, 7, game.convertScore(jackpotValue), 640, 140);

                    game.display.baseImage("tempTop", "tempTop", 0, 272, -3);
                    game.display.baseImage("tempNeedle", "tempNeedle", 0, 272, -2, needleRotation + 3);
                    game.display.baseImage("tempBottom", "tempBottom", 0, 272, -1);

                    game.display.arrowLCD("whiteArrow", 320, 255, 6);
                    game.display.baseTextChunky("spinner_A1", game.TCMoffwhite, game.TCMblack, -10, 0f, 8, "SPINNER HEATS MEAT", 640, 400, 5);
                    game.display.addAnimatedText(new textAnimate(game, "spinner_A1", "chunky", 640, 400, 4, 4, "shake", "single"), "base");
                    game.display.baseTextChunky("tempatureCook", tempColors[currentTempIndex], game.TCMblack, -10, 0f, 8, " ", 640, 485);

                    // Fills the temperature text and colour without moving the needle; it also
                    // repeats the order comparison, so a matching band opens the door again.
                    updateRotation(0f);

                    int mux = orderIndex + 1;
                                        
                    game.display.baseImage("order_check", "order_check", checkXpos, 20, -1, checkRotation, 0, 65535, 0, 0f, false, false, 100f);
                    // Works for orderIndex 7 after serving, since tempImages has entries up to
                    // index 7.
                    game.display.baseImage(tempImages[orderIndex], "text_temperature", checkXpos, 120, -2, textRotation, 0, 65535, 0, 0f, false, false, 100f);
                   
                    game.display.baseTextFlat("order_mux", new Color32(0, 0, 0, 128), -2, muxRotation, 6, mux.ToString() + "X", checkXpos + 60, 215);

                    game.basegamemode.draw_base_scores();
                    break;
                }
        }
    }

    /// <summary>
    /// Slip state (10, 15, 20, 30, 35) and the tick timer that states 30 and 35 count down.
    /// </summary>
    int orderState;
    int orderTimer;

    /// <summary>
    /// Needle reset state: 1 falling, 10 rising, 0 idle with jitter.
    /// </summary>
    int tempFallingState;
    float jitter;
    bool jitterDir;

    // mux score
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true) {

        // The cast truncates; with cookMux 1.1, 25,000 becomes 27,500. The scaled amount is
        // returned and added to the game score.
        int addedScore = (int)(points * cookMux);
        modeTotalScore += addedScore;

        // Once the total passes the top, modeTopScore follows the running total; the first pass
        // sets the flag and the name YOU and shows the record splash unless canShowRecord is
        // false.
        if (modeTotalScore > modeTopScore) {
            modeTopScore = modeTotalScore;
            if (!modeScoreBeatFlag) {
                if (canShowRecord) {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }
        game.addScore(addedScore, theDelay);
        return addedScore;
    }

    // the outside events that update the display
    public bool evt_resume_game() {
        if (modestarted) {
            // On resume, a running servo cycle restarts from 1 with the servo off.
            if (servoTimerCookEnable) {
                servoTimerCookStagger = 1;
                pinAPI.disableServo(5);
            }
            update_display();
        }

        return true;
    }

    public bool evt_update_all_displays() {

        if (modestarted) {
            update_display();
        }

        return true;
    }

    // update the status screen
    public bool evt_refresh_status_screen() {

        // Phase 0 has no status screen to refresh.
        switch (cookPhase) {
            case 1: {
                    updateCookInfoPhase1();
                    break;
            }
            case 2: {
                    updateCookInfoPhase2();
                    break;
            }

        }

        return true;
    }

    // to help other modes
    // used for anything that needs to add time, like a scoop event
    public bool evt_addTimeToModes() {

        // Adds 15 s only during the hurry-up; hurryUpBonus is not raised with it.
        if (cookHurryUpEnable) {
            cookHurryUpTimer += 15;
            game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0f, 8, "15 SECONDS ADDED", 640, 80, 4);
        }

        return true;
    } 

}
