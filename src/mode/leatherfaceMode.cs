/*
 * Runs a timed, two-stage scoring mode whose stage lives in leatherfacePhase: 0 until the opening
 * delay ends, 1 while door knocks and drop-target hits count chops toward doorChopsTarget, and 10
 * while nine lit shots award growing chop values. The constructor seeds every value from the
 * player's previous wins and schedules startDoorChopMode. Reaching the chop target calls
 * doorCatch, which records a kill and later starts the chop stage. Enough chops there light a door
 * shot, which loops back through restartDoorPhase, and a cash-out button that ends the mode.
 * mode_tick counts the shared secondsCounter down, and expiry, tilt or ball end all go through
 * modeWasWon, which needs one kill, before endLeatherfaceMode.
 */
using UnityEngine;
using System;

public class leatherfaceMode : Mode {
    // standard references
    pinballController game;
    /// <summary>
    /// Set in the constructor and cleared in endLeatherfaceMode; evt_resume_game and
    /// evt_update_all_displays redraw only while it is true.
    /// </summary>
    public bool modestarted;

    // mode phase and visual data
    public int leatherfacePhase;

    /// <summary>
    /// Built as "PLAYER n" and used both to label the top-score line and as the name saved with a
    /// new mode record.
    /// </summary>
    string player_name;
    /// <summary>
    /// Record handle for this mode, fetched by name in the constructor and reused when a beaten
    /// record is saved at the end.
    /// </summary>
    mode_score modeScoreObject;
    /// <summary>
    /// Status line showing the player's previous win count, shown on every info screen.
    /// </summary>
    string winStatusString;

    // high score
    bool modeScoreBeatFlag;
    string modeTopName;
    /// <summary>
    /// Starts as the stored record, then follows modeTotalScore upward once beaten, so the status
    /// screen shows the live score as the top.
    /// </summary>
    long modeTopScore;
    /// <summary>
    /// Sum of every fixedPoints value returned by addModeScore during this run.
    /// </summary>
    int modeTotalScore;

    // timer words
    bool timerActive = false;
    /// <summary>
    /// Counts mode_tick calls; every 50 calls is one second off secondsCounter.
    /// </summary>
    int secondsTick;
    /// <summary>
    /// Seconds each round starts with; startDoorChopMode lowers it by 5 per door round, with a
    /// floor of 15.
    /// </summary>
    int secondsStart;
    /// <summary>
    /// Remaining seconds shown on screen; going below zero ends the mode through checkWinCondition.
    /// </summary>
    int secondsCounter;

    /// <summary>
    /// Number of completed door kills; any value above zero makes modeWasWon report a win.
    /// </summary>
    int killCount;

    /// <summary>
    /// Running sums shown in the end-of-mode totals by sendModeTotals.
    /// </summary>
    int leatherfaceKillTotal;
    int leatherfaceSpeedBonus;
    int leatherfaceChopValue;

    // local phase variables -- better scope for variables that only this mode uses

    //doorChops
    bool doorKnockEnable;
    /// <summary>
    /// Chops landed this round, counted up by door knocks and drop-target hits and reset by
    /// startDoorChopMode.
    /// </summary>
    int doorChops;
    /// <summary>
    /// Chops needed to trigger doorCatch; restartDoorPhase raises it by one each round, capped at
    /// 5.
    /// </summary>
    int doorChopsTarget;
    /// <summary>
    /// Picks which of three chop sounds plays, cycling 1, 2, 3, 1.
    /// </summary>
    int doorChopSound = 1;

    // victim knocks in
    int victimGender = 0;
    /// <summary>
    /// True from doorCatch until the door scoop reports a ball or the delayed reset fires; while
    /// set, a scoop hit schedules the rear eject instead of restarting.
    /// </summary>
    bool victimKillPhase;

    /// <summary>
    /// victimValue is scored on each door chop and raised by victimInc on each orbit build;
    /// chopValue is scored per chop shot and raised by chopInc after each.
    /// </summary>
    int victimInc;
    int victimValue;
    int chopInc;
    int chopValue;

    /// <summary>
    /// Multiplier applied to every point in addModeScore, set once from the victims carried in from
    /// the woods chase plus one.
    /// </summary>
    int modeMultiplier = 1;

    /// <summary>
    /// Only when set does sendModeTotals list the super total.
    /// </summary>
    bool cashOutCollected;
    /// <summary>
    /// When true, the action button cashes out superValue; set at the overtime target and cleared
    /// on cash out, on continuing, and on restart.
    /// </summary>
    bool cashOutLit = false;

    /// <summary>
    /// superValue starts at superValueInc and grows by the same step on each chop made after
    /// continueLit is set.
    /// </summary>
    int superValueInc;
    int superValue;

    /// <summary>
    /// Alternates 0 and 1 so successive chops play the left and then the right slice light show.
    /// </summary>
    int whichSlice = 0;
    /// <summary>
    /// overtimeChopTarget is how many chops in stage 10 light the door and cash out; it grows by
    /// one per restart, capped at 9. overtimeChops counts chops this round.
    /// </summary>
    int overtimeChopTarget;
    int overtimeChops;

    /// <summary>
    /// Set when overtimeChops reaches the target; while set, chops also raise superValue and a
    /// door-scoop hit restarts the door stage.
    /// </summary>
    bool continueLit;

    /// <summary>
    /// The nine arrow indices lit as chop shots in stage 10; endLeatherfaceMode turns off the same
    /// list. Its contents cover every arrow given a handler in startDoorChopMode except 10, which
    /// is turned off on its own.
    /// </summary>
    int[] shotLoc = new int[] { 0, 1, 5, 8, 9, 11, 12, 2, 3 };

    /// <summary>
    /// Seconds to wait before ejecting the rear scoop during a kill; doorCatch sets it to the
    /// chosen kill delay minus 3.5.
    /// </summary>
    double ejectDelay = 6;
    /// <summary>
    /// Multiplier for orbit and side-shot extras, rising by one per extra up to 6 and never reset
    /// within a run.
    /// </summary>
    int slamCount = 1;
    /// <summary>
    /// Volume of the chainsaw idle loop on SFX channel 8: 0.2 at the start of a door round, plus
    /// 0.2 per chop, capped at 0.6.
    /// </summary>
    float idleVolume;
    /// <summary>
    /// Character bonus applied to raw points before modeMultiplier; stays 1 unless the chosen
    /// character is leatherface.
    /// </summary>
    float leatherMux = 1f;

    /// <summary>
    /// The constructor stops other scoring states, seeds all values from leatherfaceWins, and
    /// schedules the door stage 4.5 seconds out. Until then leatherfacePhase is 0, so the timer and
    /// display switches do nothing.
    /// </summary>
    public leatherfaceMode(pinballController game) : base(game, 100, "leatherfaceMode", "game") {

        // this is a precursor to the "total modes (started) this game" tracker
        // this tracker gets reset in pinballController.Start()
        game.modesStartedThisGame++;

        // Used later both as the record owner's name and to match against the stored top name when
        // labelling the TOP line.
        player_name = "PLAYER " + game.getCurrentPlayer();

        // setup the scorekeeper
        modeScoreObject = highscoreHandler.getModeScoreObject("LEATHERFACE");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.leatherfaceWins;

        // normal mode class variables
        this.game = game;
        modestarted = true;
        // Shuts down combos, next-lit prompts and an open slice, and puts the base display into
        // its mode-active state before this mode draws anything.
        game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        // leatherface class variables
        modeTotalScore = 0;
        audioHelper.fadeStop();
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        this.game.logicMode.update_lamps();
        update_lamps();

        // kickoff
        modeMultiplier = game.logicMode.victimsInHouse + 1;

        game.display.videoSplash("leatherfaceModeStart", 100, 0.25, false, true);
        audioHelper.playSFX("leatherfaceModeStart");

        // Leatherface character bonuses
        if (game.logicMode.getCharacter() == "leatherface") {
            // Bonus grows 10 percent per previous win: with one win, lfMux is 0.2, leatherMux is
            // 1.2 and the splash reads "+20%".
            float lfMux = 0.10f * (game.logicMode.leatherfaceWins + 1);
            leatherMux = 1f + lfMux;
            var charMultiplier = (int)(lfMux * 100);

            game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "LEATHERFACE", 640, 540, 0, 3, 1999, "center", -5);
            game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "CHARACTER BONUS: +" + charMultiplier + "%", 640, 630, 4, 3, 1999, "center", -5);

            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + charMultiplier + "%");
        }

        // After the intro video, shows the round card and enters the door stage; startDoorChopMode
        // is what sets leatherfacePhase to 1.
        delaySystem.delay("first_videoAAX", Name, 4.5, delegate {
            showVictimData();
            startDoorChopMode();
        });
        game.doorMode.rearScoopTimer(5, true, true);

        // initial timer seconds
        secondsStart = game.calculateSeconds(65, game.logicMode.leatherfaceWins, 5, 35);

        // With one win and one speed booster the target is 3 + 1 - 1 = 3 chops. Only
        // restartDoorPhase applies the cap of 5, so a high first-round target drops back to 5
        // after the first restart.
        doorChopsTarget = 3 + this.game.logicMode.leatherfaceWins - game.logicMode.modSpeedBooster;

        audioHelper.playMusicChannel("leatherface_env_m", 1f, 1f, true);
        // resume music
        delaySystem.delay("firstMusicRamp", Name, 5, delegate { firstMusicRamp(); });

        // The integer overload of Random.Range excludes its maximum, so this yields 0 or 1.
        victimGender = UnityEngine.Random.Range(0, 2);
        if (victimGender > 1) { victimGender = 1; }

        winStatusString = "TOTAL WINS: " + game.logicMode.leatherfaceWins;

        // All mode values scale with wins + 1: with no wins, super starts at 1,000,000, chops at
        // 75,000, the first victim at 250,000 with a 75,000 build step, and the overtime target is
        // 3.
        superValueInc = (game.logicMode.leatherfaceWins + 1) * 1000000;
        superValue = superValueInc;

        chopInc = (game.logicMode.leatherfaceWins + 1) * 75000;
        chopValue = chopInc;

        overtimeChopTarget = 3 + game.logicMode.leatherfaceWins;

        victimInc = (game.logicMode.leatherfaceWins + 1) * 75000;
        victimValue = 250000 * (game.logicMode.leatherfaceWins + 1);
    }
    /// <summary>
    /// Rebuilds the stage-1 status pages: one with the instruction, live mode score and record, and
    /// one with the multiplier, kills and both chop targets.
    /// </summary>
    public void updateLeatherfaceInfoPhase1() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "SMASH DOOR TO GET VICTIM", 2, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);

        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WOODS VICTIM MUX", modeMultiplier, 0);

        game.statusmode.addInfoDetail(2, "KILL COUNT", killCount, 0);
        game.statusmode.addInfoDetail(3, "DOOR CHOP TARGET", doorChopsTarget, 0);
        game.statusmode.addInfoDetail(4, "OVERTIME SLICE TARGET", overtimeChopTarget, 0);
    }
    /// <summary>
    /// Stage-10 status has a single page with the instruction, mode score and record.
    /// </summary>
    public void updateLeatherfaceInfoPhase2() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "JACKPOTS LITE NEW VICTIM", 2, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }
    /// <summary>
    /// Runs every game tick; time passes only when the mode timer is active and the game also
    /// allows counting and has the flippers live.
    /// </summary>
    public override void mode_tick() {
        // timer stuff
        if (timerActive && game.countSeconds && game.flipperAllowCounter) {
            // 50 ticks make one second. For example, with secondsCounter at 0, the next second
            // makes it -1, which ends the mode instead of playing a countdown sound or redrawing
            // the timer.
            if (++secondsTick == 50) {
                secondsTick = 0;
                secondsCounter--;
                if (secondsCounter < 0) {
                    switch (leatherfacePhase) {
                        case 1: {
                                checkWinCondition();
                                break;
                            }
                        // Both stages end the same way; modeWasWon decides win or restart from
                        // killCount.
                        case 10: {
                                checkWinCondition();
                                break;
                            }
                    }
                }
                else {
                    // The countdown call gets 10 in the door stage and 5 in the chop stage; it is
                    // given the remaining seconds every second.
                    switch (leatherfacePhase) {
                        case 1: {
                                audioHelper.countdown(secondsCounter, 10);
                                break;
                            }
                        case 10: {
                                audioHelper.countdown(secondsCounter, 5);
                                break;
                            }
                    }
                    updateTimerText();
                }
                // fade music away for finales
                if (secondsCounter == 5 && leatherfacePhase == 10) {
                    audioHelper.fadeAmbienceChannelOut(4);
                }
            }
        }
    }
    /// <summary>
    /// Entered from the door scoop once continueLit is set; it resets cash-out, raises the targets,
    /// swaps the victim, and after 2.6 seconds re-enters the door stage. leatherfacePhase stays 10
    /// until that delay fires.
    /// </summary>
    void restartDoorPhase() {
        // allow another cash out
        game.logicMode.actionCashInEnable = true;
        game.logicMode.checkComboBarPaintButtons();
        cashOutLit = false;

        // target up
        game.bbqMode.targetUp();

        // change the creature
        victimGender++;
        if (victimGender == 2) { victimGender = 0; }

        // increase overtime relight target
        overtimeChopTarget++;
        // Example: with a target of 9, it stays at 9, so a round never asks for more than nine
        // chops.
        if (overtimeChopTarget > 9) { overtimeChopTarget = 9; }

        // increase the door target
        doorChopsTarget++;
        if (doorChopsTarget > 5) { doorChopsTarget = 5; }

        game.display.videoSplash("leatherfaceCycleRepeat", 100, 0, false, true);
        //victim types
        game.display.splashTextChunky("vic20", game.TCMoffwhite, game.TCMred, 0f, 12, "A FRESH NEW VICTIM!", 640, 600, 5, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "vic20", "chunky", 640, 600, 4, 4, "shake", "single"), "splash");
        audioHelper.speechRange("new_victim_leatherface_pursue_", 1, false, false, false);

        // The door closes half a second in, before startDoorChopMode closes it again and resets
        // the chop count.
        delaySystem.delay("door_close_sync", Name, 0.5, delegate { game.doorMode.changeDoor("closed", true); });
        delaySystem.delay("first_videoA", Name, 2.6, delegate { showVictimData(); startDoorChopMode(); });

        audioHelper.playMusicChannel("woodsChaseLong", 0.5f, 0.5f, true);

        delaySystem.delay("chainsawTrack", Name, 3, delegate { secondMusicRamp(); });
        // Re-arms the rear scoop's auto kick that doorCatch turned off, giving a risky-save window
        // two seconds longer than standard.
        delaySystem.delay("eject_door_scoopyWWW2", Name, 3, delegate { game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time + 2); game.doorMode.eject_scoop_rear(); game.doorMode.doorScoopAutoKick = true; });
    }
    /// <summary>
    /// The first round's music build: an ambience ramp over the mix-level music, then after 20
    /// seconds a fade back to full music.
    /// </summary>
    public void firstMusicRamp() {
        // start building ramp
        audioHelper.playAmbienceChannel("leatherface_ramp_4", 1f, 1f, true);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1f);
        // complete the ramp and favor the music
        delaySystem.delay("resumeLeatherfaceMusic", Name, 20, delegate { audioHelper.fadeAmbienceChannelOut(1f); audioHelper.fadeMusicChannelTo(1f, 1f); });
    }
    /// <summary>
    /// Same build as firstMusicRamp with a different ramp track and 19 seconds. Both use the delay
    /// name "resumeLeatherfaceMusic", and the door round and later round schedule one or the other.
    /// </summary>
    public void secondMusicRamp() {
        // start building ramp
        audioHelper.playAmbienceChannel("leatherface_ramp_1", 1f, 1f, true);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1f);
        // complete the ramp and favor the music
        delaySystem.delay("resumeLeatherfaceMusic", Name, 19, delegate { audioHelper.fadeAmbienceChannelOut(1f); audioHelper.fadeMusicChannelTo(1f, 1f); });
    }
    /// <summary>
    /// Restores the full round time and restarts the partial second; doorCatch uses it so the next
    /// stage starts fresh.
    /// </summary>
    public void resetCounter() {
        secondsCounter = secondsStart;
        secondsTick = 0;
    }
    /// <summary>
    /// Starts a door round: shortens and resets the timer, clears arrows, lights the door, target
    /// and build shots, and brings up the chainsaw idle loop. The timer itself starts 2 seconds
    /// later.
    /// </summary>
    public void startDoorChopMode() {
        // timer
        secondsTick = 0;
        // Example: a base of 40 gives a 35-second round, and a base of 18 gives 13, which is
        // raised to the floor of 15.
        secondsStart -= 5;
        if (secondsStart < 15) {
            secondsStart = 15;
        }
        secondsCounter = secondsStart;

        leatherfacePhase = 1;
        game.doorMode.changeDoor("closed", true);
        // Clears arrows 0 to 13 and turns off killAfterHandler so each shot's handler stays lit
        // after it fires and can be hit again.
        for (int i = 0; i < 14; i++) {
            game.arrows[i].modeHandlerOff(true);
            game.arrows[i].killAfterHandler = false;
        }

        // Arrows 10 and 5 only blink here; their hits arrive through evt_doorKnocked and
        // evt_drop_target_dropped.
        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 2);
        game.arrows[5].modeSet(this, game.arrowColorModeActive, "blinking", 2);

        // The two build shots raise victimValue; the argument is passed as the pan of the sound,
        // 0.25 for this arrow and 0.75 for arrow 3.
        game.arrows[0].modeHandler(game.arrowColorBuild, "pulsing", 2, new AnonDelayedHandler(delegate { game.lightShows.chain_cw.play(2); buildVictimValue(0.25f); }), false);
        game.arrows[3].modeHandler(game.arrowColorBuild, "pulsing", 2, new AnonDelayedHandler(delegate { game.lightShows.chain_ccw.play(2); buildVictimValue(0.75f); }), false);

        doorKnockEnable = true;
        doorChops = 0;

        audioHelper.playMusicChannel("leatherface_env_m", 1f, 1f, true);

        // Same delay name as in showVictimData; both start the timer and draw the stage pages.
        delaySystem.delay("first_video", Name, 2, delegate { timerActive = true; update_display(); });
        // Arrows 9 and 11 give 75,000 per hit, arrow 1 gives 25,000 and arrow 2 gives 50,000, each
        // times the rising slamCount.
        game.arrows[9].modeHandler(0, 0, 50, "pulsing", 2, new AnonDelayedHandler(delegate { leatherfaceExtra(75000); }), false);
        game.arrows[11].modeHandler(0, 0, 50, "pulsing", 5, new AnonDelayedHandler(delegate { leatherfaceExtra(75000); }), false);
        //left ortbit
        game.arrows[1].modeHandler(0, 0, 50, "pulsing", 5, new AnonDelayedHandler(delegate { leatherfaceExtra(25000); }), false);
        //right orbit
        game.arrows[2].modeHandler(0, 0, 50, "pulsing", 5, new AnonDelayedHandler(delegate { leatherfaceExtra(50000); }), false);

        idleVolume = 0.2f;
        // Idle chainsaw loop on channel 8, faded to 0.2; doorAdvance12 raises it and
        // startHumanChopMode fades it out.
        audioHelper.playSFX("chainsaw_idle_louder", 8, true, 0);
        audioHelper.fadeSFXChannelTo(8, idleVolume, 1);

        rgbMode.runShow(17, true, false, true, true, true);
        rgbMode.setFade("speakers", 2, true, game.kitRed, game.kitOff);

        // Sends the figure to its home position for the door stage.
        game.doorMode.leatherfaceFindHome(true);

        // Fills the status screens with the door-stage pages.
        updateLeatherfaceInfoPhase1();
    }
    /// <summary>
    /// Handles every chop except the final one; callers have already incremented doorChops.
    /// doMagnet is true unless a caller passes false.
    /// </summary>
    public void doorAdvance12(bool doMagnet = true) {
        ListExtensions.Shuffle(game.lightShows.redSlashes);
        game.lightShows.redSlashes[0].play(2);

        // 0.2 rises to 0.4 and then 0.6 and stays there.
        idleVolume += 0.2f;
        if (idleVolume > 0.6f) { idleVolume = 0.6f; }
        audioHelper.fadeSFXChannelTo(8, idleVolume, 1);

        // kill the ding
        var chopVideo = "leatherfaceChop";
        // doorChops is the count after this chop. With a target of 4, chops 1 and 2 play
        // "leatherfaceChop1" and "leatherfaceChop2", and chop 3 plays "leatherfaceChopFinal" and
        // turns off the drop-target arrow.
        if (doorChops == doorChopsTarget - 1) {
            game.arrows[5].modeOff();
            chopVideo += "Final";
        }
        else {
            // Limits the clip suffix to 5; higher counts reuse clip 5.
            var doorChopL = Math.Min(doorChops, 5);
            chopVideo += doorChopL;
        }
        game.display.videoSplash(chopVideo, 100, 0, false, true);

        // chop report
        audioHelper.playSFX("doorChop" + doorChopSound);
        // Each non-final chop scores the current victimValue, so building orbits first makes every
        // later chop worth more.
        addModeScore(victimValue, 0.3);

        // hitch report
        if (game.countdownVoiceEnable) {
            if (secondsCounter > 10) {
                delaySystem.delay("doorHitch", Name, 0.75, delegate { audioHelper.speechRange("lf_hitch_", 6, false, false, false); });
            }
        }

        else {
            delaySystem.delay("doorHitch", Name, 0.75, delegate { audioHelper.speechRange("lf_hitch_", 6, false, false, false); });
        }

        // cycle sounds
        if (++doorChopSound > 3) { doorChopSound = 1; }

        // open door knock gate
        doorKnockEnable = false;

        // pulse the magnet
        if (doMagnet) { coilControl.coils["magnet"].configureCoilHold(700, coilControl.magnetHoldDuty); coilControl.coils["magnet"].pulse(); }

        // After 0.9 seconds the ball is flung from the magnet and the timer text is refreshed.
        delaySystem.delay("slingbladeA", Name, 0.9, delegate { game.doorMode.magnaSlingSimple(); updateTimerText(); });
        delaySystem.delay("slingbladeB", Name, 1.5, delegate { doorKnockEnable = true; });

        delaySystem.delay("update_lcd_display", Name, 0.75, delegate { update_display(); });
        pinAPI.led_disable("door_kill_square");

        // One chop from the kill: the door square blinks and arrow 10 takes the jackpot color;
        // otherwise arrow 10 keeps the normal mode color.
        if (doorChops == doorChopsTarget - 1) {
            pinAPI.blinkLight("door_kill_square", 255, 0, 0, 4, 1);
            game.arrows[10].modeSet(this, game.arrowColorJackpot, "blinking", 2);
        }
        else {
            game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 2);
        }

        // rotor open and close
        game.doorMode.doorPartialOpen(0.5);

        // Random.Range(0, 10) gives 0 to 9, so the flag is true for 6 to 9, a 40 percent chance.
        game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);

        rgbMode.setFlash("topper", 2, 30, game.kitWhite);
        rgbMode.setFlash("speakers", 1, 30, game.kitOrange);
    }
    /// <summary>
    /// Called after a spin finishes; queues four sentry angles centered on 180 and starts the sweep
    /// with a value that depends on the stage. Outside stages 1 and 10 it does nothing.
    /// </summary>
    public bool evt_leatherface_spin_done() {
        switch (leatherfacePhase) {
            case 1: {
                    game.doorMode.leatherfaceSentryAddPos(220);
                    game.doorMode.leatherfaceSentryAddPos(180);
                    game.doorMode.leatherfaceSentryAddPos(140);
                    game.doorMode.leatherfaceSentryAddPos(180);
                    game.doorMode.leatherfaceSentryStart(25);
                    break;
                }
            case 10: {
                    // The chop stage sweeps 90 degrees each side of 180, wider than the door
                    // stage's 40.
                    game.doorMode.leatherfaceSentryAddPos(270);
                    game.doorMode.leatherfaceSentryAddPos(180);
                    game.doorMode.leatherfaceSentryAddPos(90);
                    game.doorMode.leatherfaceSentryAddPos(180);
                    game.doorMode.leatherfaceSentryStart(10);
                    break;
                }
        }
        return true;
    }
    /// <summary>
    /// The kill: scores kill value plus a speed bonus, stops the timer, plays the kill clip, and
    /// schedules stage 10 to start one second before the clip ends.
    /// </summary>
    public void doorCatch() {
        pinAPI.blinkLight("door_kill_square", 255, 0, 0, 1, 1);
        audioHelper.stopMusic(2);
        audioHelper.stopAmbience(1);

        // process "kills"
        killCount++;

        // factor in super chainsaw
        int superBonus = game.logicMode.modSuperChainsaw * 500000;
        int killValue = 500000 * killCount + superBonus;
        leatherfaceKillTotal += killValue;


        game.doorMode.changeDoor("open", true);

        audioHelper.playSFX("doorChop" + doorChopSound);
        if (++doorChopSound > 3) { doorChopSound = 1; }

        var killClip = new System.Text.StringBuilder("leatherfaceKill");
        // The clip name is the base plus the victim number plus the violence setting text; the
        // sound effect below uses the same name.
        killClip.Append(victimGender);
        killClip.Append(game.logicMode.violence);
        game.display.videoSplash(killClip.ToString(), 100, 0, false, true);
        game.display.splashTextChunky("killValueX", game.TCMyellow, game.TCMblack, 0f, 6, "LEATHERFACE KILLS BOOST COOK VALUE", 640, 80, 0, 0, 1999, "center", -5);
        // The super-chainsaw line uses the same screen position as the kill-value line and is
        // drawn only when there is a bonus.
        if (superBonus > 0) {
            var chainsawText = new System.Text.StringBuilder("SUPER CHAINSAW BONUS: ");
            chainsawText.Append(game.convertScore(superBonus));
            game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0f, 8, chainsawText.ToString(), 640, 80, 0, 0, 1999, "center", -5);
        }
        game.display.splashTextChunky("killValueA", game.TCMred, game.TCMblack, 0, 10, "KILL TOTAL", 640, 450, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("killValueB", game.TCMred, game.TCMblack, 0, 16, game.convertScore(leatherfaceKillTotal), 640, 600, 2, 0, 1999, "center", -5);

        audioHelper.playSFX(killClip.ToString());

        doorKnockEnable = false;

        var gender = victimGender;
        // Kill clip lengths, indexed by victimGender plus 2 when violence is "GORY", giving
        // indices 0 to 3.
        double[] delayValue = { 5.6, 4.3, 6.7, 7 };
        if (game.logicMode.violence == "GORY") { gender += 2; }

        // speed bonus for how fast you make it happen
        var speedBonus = secondsCounter * ((killCount + 1) * 5000);
        leatherfaceSpeedBonus += speedBonus;

        addModeScore(killValue + speedBonus, 0.3);

        // Timer stops and resets so the chop stage begins with the full secondsStart;
        // victimKillPhase makes a scoop hit during the clip schedule a delayed eject.
        timerActive = false;
        victimKillPhase = true;
        resetCounter();

        // Auto kick stays off until an eject callback re-arms it, and knocks stay closed until the
        // sling closes after the configured hold time plus one second.
        game.doorMode.doorScoopAutoKick = false;
        game.doorMode.magnaDoorSling();

        delaySystem.delay("slingblade", Name, 2.8, delegate { pinAPI.led_disable("door_kill_square"); game.display.clearArrowsLCD(); });
        delaySystem.delay("magnaSUCKS", Name, (double)game.gameplay_settings.door_sling_hold_time.value + 1, delegate { game.doorMode.closeDoorSling(); doorKnockEnable = true; });

        // man death
        delaySystem.delay("first_videoASSSSS", Name, delayValue[gender] - 1, delegate { startHumanChopMode(); });
        delaySystem.delay("first_videoBAAS", Name, delayValue[gender], delegate { update_display(); });

        // eject shenanigans
        delaySystem.delay("eject_door_scoopyBAAA", Name, delayValue[gender] + 1, delegate { victimKillPhase = false; });
        ejectDelay = delayValue[gender] - 3.5;

        game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));

        // Stops the cabinet light shows and fades topper and speakers up to red for the kill.
        rgbMode.sendCommand("topper", "killall");
        rgbMode.sendCommand("speakers", "killall");
        rgbMode.setFade("topper", 3, false, game.kitOff, game.kitRed);
        rgbMode.setFade("speakers", 3, false, game.kitOff, game.kitRed);
    }
    /// <summary>
    /// Enters stage 10: resets and starts the timer, replaces all lighting with nine jackpot shots
    /// and the grinder, resets the overtime count, and moves the chainsaw loop from channel 8 to
    /// channel 9.
    /// </summary>
    public void startHumanChopMode() {
        audioHelper.fadeAmbienceChannelOut(1);  // stops aura if it's still going
        audioHelper.playMusicChannel("leatherface_ramp_3", 0, 1, true);
        leatherfacePhase = 10;

        // timer
        secondsCounter = secondsStart;
        secondsTick = 0;
        timerActive = true;

        // Clears arrows 0 to 22, a wider range than the 14 cleared in the door stage.
        for (int i = 0; i < 23; i++) {
            game.arrows[i].modeHandlerOff(true);
        }
        for (int i = 0; i < 9; i++) {
            // The index i is passed with each handler, and the callback hands its first argument
            // to chopHumanShotMade as the shot number; the true argument keeps each shot live
            // after it is hit.
            game.arrows[shotLoc[i]].modeHandler(game.arrowColorJackpot, "blinking", 2, new arrowHandler((shot, p1, p2) => { chopHumanShotMade(shot); }), true, i, 0, 0);
        }
        // grinder on
        game.logicMode.grinderEnable(20, true, true, false, game.arrowColorJackpot);
        // Turned off after grinderEnable; chopHumanShotMade relights it when the overtime target
        // is reached.
        game.arrows[10].modeHandlerOff(true);

        // cash out number
        overtimeChops = 0;

        audioHelper.fadeSFXChannelTo(8, 0f, 1);
        audioHelper.playSFX("chainsaw_idle_louder", 9, true, 0);
        audioHelper.fadeSFXChannelTo(9, 0.6f, 1);
        resumeLFcabChop();
    }
    /// <summary>
    /// Scores one chop: plays the effects, awards chopValue, or double for shot 1, grows super
    /// after the door is lit, lights the door and cash out at the overtime target, then raises
    /// chopValue for the next chop.
    /// </summary>
    public void chopHumanShotMade(int whichShot) {
        rgbMode.runShow(18, false, true, true, true, true);
        rgbMode.setFlash("speakers", 0, 30, game.kitWhite);
        delaySystem.delay("resumeLFcabChop", Name, 1.25, delegate { resumeLFcabChop(); });

        audioHelper.playSFX("jackpot_SFX");

        game.slingmode.jackpotSpeech();
        delaySystem.delay("delayScreamLF", Name, 0.25, delegate { delayScream(); });
        game.logicMode.apronFlash(0.3);

        game.display.videoSplash("leatherfaceChopHuman", 100, 0, false, true);

        game.knockershakermode.chainsawChop();

        // Example with no wins: chops score 75,000, then 150,000, then 225,000, because chopValue
        // grows by chopInc after each one.
        int totalValue = chopValue;

        if (whichShot == 1) {
            game.display.splashTextChunky("totalPeepsGRIND", game.TCMyellow, game.TCMblack, 0f, 8, "2X GRINDER BONUS", 640, 80, 1, 0, 1999, "center", -5);
            totalValue *= 2;
        }
        game.toggleRot();

        game.display.splashTextChunky("totalPeepsA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 14, "VICTIM CHOPPED!", 640, 275, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsA", "chunky", 640, 275, 20, 100, "zoom", "single"), "splash").setScaleTime(0.2f);
        game.display.splashTextChunky("totalPeepsB", game.TCMoffwhite, game.TCMred, game.rotationToggle, 16, game.convertScore(totalValue), 640, 440, 4, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsB", "chunky", 640, 440, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsB", "chunky", 640, 440, 5, 5, "shake", "chainEnd"), "splash");

        game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);

        // Only chops after the one that set continueLit add to super. With super starting at
        // 1,000,000, the next chop makes it 2,000,000.
        if (continueLit) {
            superValue += superValueInc;
            var superText = new System.Text.StringBuilder("SUPER VALUE NOW ");
            superText.Append(game.convertScore(superValue));
            game.display.splashTextChunky("totalPeepsC", game.TCMmagenta, game.TCMblack, 0f, 8, superText.ToString(), 640, 640, 0, 0, 1999, "center", -5);
        }

        overtimeChops++;
        // Equality fires once per round; extra chops pass the target without lighting the door
        // again.
        if (overtimeChops == overtimeChopTarget) {
            game.doorMode.doorScoopAutoKick = false;
            continueLit = true;
            cashOutLit = true;
            game.doorMode.changeDoor("open", true);
            // Turns off cash-in so the action button goes to sw_actionButton_active for the cash
            // out, and takes the auto kick off so the door scoop can report the ball for
            // restartDoorPhase.
            game.logicMode.actionCashInEnable = false;
            game.logicMode.checkComboBarPaintButtons();
            rgbMode.setFade("buttons", 25, true, game.TCMmagenta, game.TCMoffwhite);

            game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 1);
        }

        addModeScore(totalValue, 0.3);
        chopValue += chopInc;
        leatherfaceChopValue += chopValue;

        // Alternates the left and right slice shows on each chop.
        if (whichSlice == 0) { whichSlice = 1; game.lightShows.slice_left.play(2); }
        else { whichSlice = 0; game.lightShows.slice_right.play(2); }

        // Redraws half a second later so the pages show the new chop count and next values.
        delaySystem.delay("update_BG", Name, 0.5, delegate { update_display(); });
    }
    /// <summary>
    /// Returns the cabinet to the chop light show; chopHumanShotMade schedules this 1.25 seconds
    /// after each flash.
    /// </summary>
    public void resumeLFcabChop() {
        rgbMode.runShow(17, true, false, true, true, true);
        rgbMode.setFade("speakers", 30, true, game.kitRed, game.kitOff);
    }
    /// <summary>
    /// The scream follows the current victim: 0 is male, anything else female.
    /// </summary>
    public void delayScream() {
        if (victimGender == 0) { game.slingmode.killSoundMale(); }
        else { game.slingmode.killSoundFemale(); }
    }
    /// <summary>
    /// Shows the round card: the round number is killCount + 1 and the multiplier is
    /// modeMultiplier. After 2.8 seconds it shows the record and starts the timer.
    /// </summary>
    public void showVictimData() {
        game.display.videoSplash("leatherfaceStats", 100, 0, false, true);
        var round = killCount + 1;

        game.display.splashTextChunky("lf_mode0", game.TCMoffwhite, game.TCMred, 0f, 10, "LEATHERFACE", 640, 125, 0, 0, 1999, "center", -5);

        var roundText = new System.Text.StringBuilder("ROUND ");
        roundText.Append(round);
        game.display.splashTextChunky("lf_modeA", game.TCMoffwhite, game.TCMred, 0f, 14, roundText.ToString(), 640, 250, 4, 0, 1999, "center", -5);

        var multiplierText = new System.Text.StringBuilder(modeMultiplier.ToString());
        multiplierText.Append("X MODE MULTIPLIER");
        game.display.splashTextChunky("lf_modeB", game.TCMoffwhite, game.TCMred, 0f, 8, multiplierText.ToString(), 640, 500, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("lf_modeC", game.TCMoffwhite, game.TCMred, 0f, 10, "FROM WOODS CHASE", 640, 600, 0, 0, 1999, "center", -5);
        delaySystem.delay("first_video", Name, 2.8, delegate { {
                game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
                timerActive = true; update_display();
        } });
    }
    /// <summary>
    /// Adds victimInc to victimValue and shows the new value. Example: 250,000 plus 75,000 makes
    /// 325,000 for each chop after this.
    /// </summary>
    public void buildVictimValue(float pan = 0.5f) {
        rgbMode.setFlash("speakers", 2, 30, game.kitYellow);
        audioHelper.playSFX("jackpot_build_SFX");
        game.display.videoSplash("leatherfaceBuild", 100, 0, false, true);
        victimValue += victimInc;

        game.display.splashTextChunky("totalPeepsX1", game.TCMoffwhite, game.TCMblack, 0f, 11, "NEXT VICTIM VALUE", 640, 450, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsX1", "chunky", 640, 450, 4, 4, "shake", "single"), "splash");

        game.display.splashTextChunky("totalPeepsX2", game.TCMyellow, game.TCMblack, 0f, 13, game.convertScore(victimValue), 640, 590, 2, 0, 1999, "center", -5);
    }
    /// <summary>
    /// Plays a slam sound numbered by slamCount and scores value × slamCount. Example: the third
    /// extra from a 75,000 shot gives 225,000 before multipliers; from the sixth on, it is always ×
    /// 6.
    /// </summary>
    public void leatherfaceExtra(int value) {
        var slamSound = new System.Text.StringBuilder("leatherfaceSlam");
        slamSound.Append(slamCount);
        audioHelper.playSFX(slamSound.ToString());
        addModeScore(value * slamCount);

        if (++slamCount > 6) { slamCount = 6; }
    }
    /// <summary>
    /// Door knocks count only in stage 1 and while the gate is open; the chop that reaches the
    /// target goes to doorCatch instead of doorAdvance12. Every path returns true.
    /// </summary>
    public bool evt_doorKnocked() {
        if (doorKnockEnable == false) { return true; }
        else {
            if (leatherfacePhase == 1) {
                doorChops++;
                if (doorChops == doorChopsTarget) {
                    pinAPI.led_disable("door_kill_square");
                    doorCatch();
                }
                else {
                    doorAdvance12();
                }
            }
        }
        return true;
    }
    /// <summary>
    /// The drop target counts a chop only in stage 1, and never the final one. At target - 1 it
    /// returns early, so the kill must come from the door, matching phase_1_C leaving the display
    /// list.
    /// </summary>
    public bool evt_drop_target_dropped() {
        if (leatherfacePhase != 1) { return true; }
        else {
            if (doorChops == doorChopsTarget - 1) { return true; }
            doorChops++;
            doorAdvance12();
            // Restores the target arrow's blink and raises the target again after half a second
            // for the next hit.
            game.arrows[5].modeSet(this, game.arrowColorModeActive, "blinking", 2);
            delaySystem.delay("targetUp_LF", Name, 0.5, delegate { game.bbqMode.targetUp(); });
        }
        return true;
    }
    /// <summary>
    /// A scoop hit during a kill schedules the rear eject after ejectDelay. After the overtime
    /// target it restarts the door stage. Any other time it does nothing.
    /// </summary>
    public bool evt_mode_door_scoop() {
        if (victimKillPhase) {
            victimKillPhase = false;
            delaySystem.delay("eject_door_scoopyWWW", Name, ejectDelay, delegate { game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time + 2); game.doorMode.eject_scoop_rear(); game.doorMode.doorScoopAutoKick = true; });
            return true;
        }
        if (continueLit) {
            cashOutLit = false;
            continueLit = false;
            restartDoorPhase();
            return true;
        }
        return true;
    }
    /// <summary>
    /// Does nothing unless cash out is lit. Otherwise it scores superValue once, marks it for the
    /// totals, and ends the mode after 2.7 seconds through checkWinCondition. That reports a win
    /// unless tilted, because stage 10 follows at least one doorCatch.
    /// </summary>
    public bool sw_actionButton_active() {
        if (cashOutLit == false) { return true; }
        else {
            cashOutLit = false;
            game.display.videoSplash("leatherfaceCashOut", 100, 0, false, true);
            audioHelper.playSFX("combo_cashIn");

            game.toggleRot();

            game.display.splashTextChunky("cashA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12, "CASH OUT VALUE", 640, 225, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("cashB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 16, game.convertScore(superValue), 640, 425, 2, 0, 1999, "center", -5);

            addModeScore(superValue, 0.3);
            cashOutCollected = true;

            coilControl.coils["knocker"].pulse(coilControl.softKnockerPulse);

            delaySystem.delay("endModeLF", Name, 2.7, delegate { checkWinCondition(); });
        }
        return true;
    }
    /// <summary>
    /// Counts the win, turns the mode off, clears its progress and removes its start from the door
    /// before the game re-checks which modes are available.
    /// </summary>
    public void setWinState() {
        game.logicMode.leatherfaceWins++;
        game.logicMode.leatherfaceEnable = false;
        game.logicMode.leatherfaceProgress = 0;
        game.doorMode.removeModeStart("subD_leatherface");
        game.logicMode.checkForModes();
    }
    /// <summary>
    /// Leaves the mode enabled with progress 99 after a loss.
    /// </summary>
    public void setRestartState() {
        game.logicMode.leatherfaceEnable = true;
        game.logicMode.leatherfaceProgress = 99;
    }
    /// <summary>
    /// Queues the mode's total lines with the status text; the super line appears only if a cash
    /// out happened.
    /// </summary>
    public void sendModeTotals(string modeStatus) {
        game.showTotalsMode.addModeTotal("LEATHERFACE", "KILL TOTAL", game.convertScore(leatherfaceKillTotal), modeStatus);
        game.showTotalsMode.addModeTotal("LEATHERFACE", "SPEED BONUSES", game.convertScore(leatherfaceSpeedBonus), modeStatus);
        game.showTotalsMode.addModeTotal("LEATHERFACE", "CHOP TOTAL", game.convertScore(leatherfaceChopValue), modeStatus);
        if (cashOutCollected) { game.showTotalsMode.addModeTotal("LEATHERFACE", "SUPER TOTAL", game.convertScore(superValue), modeStatus); }
        game.showTotalsMode.addModeTotal("LEATHERFACE", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }
    /// <summary>
    /// Shuts the mode down: saves a beaten record, restores cash-in, turns off the grinder,
    /// display, chainsaw loops, delayed calls and mode arrows, re-arms the scoop auto kick, and
    /// queues the mode for removal by Name.
    /// </summary>
    public bool endLeatherfaceMode() {
        if (modeScoreBeatFlag) {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        // put that arrow back to pre-boost
        game.logicMode.actionCashInEnable = true;
        game.logicMode.checkComboBarPaintButtons();

        // kill things
        game.logicMode.grinderDisable();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        audioHelper.fadeSFXChannelTo(9, 0f, 0.5f);
        audioHelper.fadeSFXChannelTo(8, 0f, 0.5f);

        // cancel delayed events
        delaySystem.cancel_delayed_mode(Name);

        // kill all the active arrows (we don't use killAll because we want the spinners to keep doing their thing)
        for (int i = 0; i < 9; i++) {
            game.arrows[shotLoc[i]].modeHandlerOff(true);
        }
        game.arrows[10].modeHandlerOff(true);

        pinAPI.led_disable("door_kill_square");

        // set up the door to respond to future rear scoop kicks
        game.doorMode.doorScoopAutoKick = true;

        game.logicMode.unpauseSelection();
        // The ending music and the ending display state are used only when progressEnable returns
        // true and the game is not tilted.
        if (game.logicMode.progressEnable() && !game.tiltmode.tilted) {
            audioHelper.fadeAmbienceChannelOut(1);
            audioHelper.playMusicChannel("leatherface_ramp_2", 0.25f, 1f, false);
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }

        game.logicMode.update_lamps();
        modestarted = false;
        game.addToTerminateList(Name);
        return true;
    }
    /// <summary>
    /// A tilt counts as a loss. Otherwise a single kill wins: it banks the kills, unlocks the woods
    /// chase, and adds door starts that depend on earlier wins, with a next-lit prompt only when
    /// the add succeeds.
    /// </summary>
    public bool modeWasWon() {
        if (game.tiltmode.tilted) { return false; }

        bool winStatus = false;
        if (killCount > 0) {
            winStatus = true;
            game.logicMode.leatherfaceKills += killCount;

            if (game.logicMode.woodsChaseEnable == false) {
                game.logicMode.woodsChaseEnable = true;
                game.showTotalsMode.addNextLit("WOODS CHASE", "woods_thumb", "woodschaseModeReady");
            }
            if (game.logicMode.woodsChaseWins > 0) {
                if (game.doorMode.addModeStart("subV_franklin")) {
                    game.showTotalsMode.addNextLit("FRANKLIN", "franklin_thumb", "franklinModeStartPrompt");
                }
            }
            if (game.logicMode.theCookWins > 0) {
                if (game.doorMode.addModeStart("subI_dinner")) {
                    game.showTotalsMode.addNextLit("DINNER", "dinner_thumb", "dinnerModeStartPrompt");
                }
            }
            game.logicMode.modeCompletedCheck(true);
        }
        return winStatus;
    }
    /// <summary>
    /// The timer, cash-out and tilt paths end here. Totals are shown with the status text, except
    /// after a tilt, where the totals screen is skipped.
    /// </summary>
    public void checkWinCondition() {
        if (modeWasWon()) {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endLeatherfaceMode();
        }
        else {
            setRestartState();
            if (!game.tiltmode.tilted) {
                sendModeTotals("GET MORE KILLS");
                game.showTotalsMode.runModeTotals(false);
            }
            endLeatherfaceMode();
        }
    }
    /// <summary>
    /// At ball end the totals are queued but not run, unlike checkWinCondition, and the win and
    /// restart states are set the same way.
    /// </summary>
    public bool evt_ball_ending() {
        if (modeWasWon()) {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else {
            setRestartState();
            sendModeTotals("GET MORE KILLS");
        }
        endLeatherfaceMode();
        return true;
    }
    /// <summary>
    /// Turns off the magnet first, then ends the mode; modeWasWon reports a loss because the game
    /// is tilted.
    /// </summary>
    public bool evt_tilt() {
        coilControl.coils["magnet"].disable();
        checkWinCondition();
        return true;
    }
    public bool evt_player_added() {
        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate { update_display(); });
        return true;
    }
    /// <summary>
    /// isNew creates the "combo_progress" text; false only replaces its string, so the text must
    /// already exist.
    /// </summary>
    public void updateChopProgressText(bool isNew) {
        var progressText = new System.Text.StringBuilder("DOOR CHOPS ");
        progressText.Append(doorChops);
        progressText.Append("/");
        progressText.Append(doorChopsTarget);
        if (isNew) { game.display.baseTextChunky("combo_progress", game.TCMyellow, game.TCMred, -10, 0, 16, progressText.ToString(), 640, 275, 0); }
        else { game.display.update_chunky_text("combo_progress", progressText.ToString()); }
    }
    /// <summary>
    /// Changes only the two timer texts that the stage pages create, so it has an effect only after
    /// a page has drawn them.
    /// </summary>
    public void updateTimerText() {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }
    /// <summary>
    /// Door-stage page: timers in both corners, the door instruction and the chop progress, with a
    /// speed-boost banner when the booster is active.
    /// </summary>
    public bool dis_leatherface_phase_1_A() { // SMASH DOOR
        if (game.logicMode.modSpeedBooster > 0) {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 6, "SPEED BOOST ACTIVE", 640, 80, 2);
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 100, 80, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1180, 80, 0);

        game.display.arrowLCD("whiteArrow", 640, 225);

        game.display.baseTextChunky("text_1A", game.TCMoffwhite, game.TCMred, -10, 0, 9, "SMASH DOOR", 640, 375);
        game.display.addAnimatedText(new textAnimate(game, "text_1A", "chunky", 640, 375, 4, 4, "shake", "single"), "base");

        var progressText = new System.Text.StringBuilder("DOOR PROGRESS ");
        progressText.Append(doorChops);
        progressText.Append("/");
        progressText.Append(doorChopsTarget);
        game.display.baseTextChunky("text_2A", game.TCMoffwhite, game.TCMred, -10, 0, 8, progressText.ToString(), 640, 475, 0);

        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Second door-stage page: points both orbits at the next chop's value, victimValue.
    /// </summary>
    public bool dis_leatherface_phase_1_B() { // WOODS KILLS BUILD VALUE
        if (game.logicMode.modSpeedBooster > 0) {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 6, "SPEED BOOST ACTIVE", 640, 80, 2);
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 100, 80, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1180, 80, 0);

        game.display.arrowLCD("yellowArrow", 75, 425, 10);
        game.display.arrowLCD("yellowArrow", 1205, 425, -10);

        game.display.baseTextChunky("text_1B", game.TCMyellow, game.TCMred, -10, 0, 8, "ORBITS BUILD VALUE", 640, 375);
        game.display.addAnimatedText(new textAnimate(game, "text_1B", "chunky", 640, 375, 630, 650, "hori", "single"), "base");

        var nextSmashText = new System.Text.StringBuilder("NEXT SMASH: ");
        nextSmashText.Append(game.convertScore(victimValue));

        game.display.baseTextChunky("text_2B", game.TCMoffwhite, game.TCMred, -10, 0, 8, nextSmashText.ToString(), 640, 475, 0);

        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Drop-target page, left out of the display list when one chop remains, because the target no
    /// longer counts then.
    /// </summary>
    public bool dis_leatherface_phase_1_C() { // SHOOT TARGET
        if (game.logicMode.modSpeedBooster > 0) {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 6, "SPEED BOOST ACTIVE", 640, 80, 2);
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 100, 80, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1180, 80, 0);

        game.display.arrowLCD("whiteArrow", 100, 375, 90);

        game.display.baseTextChunky("text_1C", game.TCMoffwhite, game.TCMred, -10, 0, 9, "SMASH DROP TARGET", 640, 375);
        game.display.addAnimatedText(new textAnimate(game, "text_1C", "chunky", 640, 375, 4, 4, "shake", "single"), "base");

        var progressText = new System.Text.StringBuilder("DOOR PROGRESS ");
        progressText.Append(doorChops);
        progressText.Append("/");
        progressText.Append(doorChopsTarget);
        game.display.baseTextChunky("text_2C", game.TCMoffwhite, game.TCMred, -10, 0, 8, progressText.ToString(), 640, 475, 0);

        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Chop-stage page. Once the overtime target is met, it points to the door and the growing
    /// super value; before that, it shows chops left and the next chop value.
    /// </summary>
    public bool dis_leatherface_phase_2_A() { // CLEAR SPINNERS
        var chopsNeeded = overtimeChopTarget - overtimeChops;

        if (chopsNeeded < 1) {
            game.display.baseTextChunky("text_0", game.TCMoffwhite, game.TCMblack, -10, 0, 7, "SHOOT DOOR TO CONTINUE", 640, 80, 4);
            game.display.addAnimatedText(new textAnimate(game, "text_0", "chunky", 640, 80, 4, 4, "shake", "single"), "base");
            game.display.arrowLCD("redArrow", 75, 425, 10);
            game.display.arrowLCD("redArrow", 1205, 425, -10);

            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0, 8, "RED ARROWS BUILD SUPER", 640, 370, 4);
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");

            var superText = new System.Text.StringBuilder("NEXT SUPER ");
            superText.Append(game.convertScore(superValue));

            game.display.baseTextChunky("text_2", game.TCMmagenta, game.TCMblack, -10, 0, 8, superText.ToString(), 640, 470, 0);
        }
        else {
            game.display.baseTextChunky("text_0", game.TCMmagenta, game.TCMblack, -10, 0, 8, chopsNeeded + " MORE TO LITE DOOR", 640, 80, 0);

            game.display.arrowLCD("redArrow", 75, 425, 10, 6);
            game.display.arrowLCD("redArrow", 1205, 425, -10, 6);

            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0, 8, "RED ARROWS CHOP MEAT", 640, 370, 6);
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");

            var sliceText = new System.Text.StringBuilder("NEXT SLICE: ");
            sliceText.Append(game.convertScore(chopValue));
            game.display.baseTextChunky("text_2", game.TCMoffwhite, game.TCMred, -10, 0, 8, sliceText.ToString(), 640, 470, 0);
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 120, 80, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1160, 80, 0);
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Same layout as phase_2_A, except that after the target the headline points to the action
    /// button cash out.
    /// </summary>
    public bool dis_leatherface_phase_2_B() { // CASH OUT
        var chopsNeeded = overtimeChopTarget - overtimeChops;
        if (chopsNeeded < 1) {
            game.display.baseTextChunky("text_0", game.TCMmagenta, game.TCMblack, -10, 0, 7, "ACTION TO CASH OUT SUPER", 640, 80, 4);
            game.display.addAnimatedText(new textAnimate(game, "text_0", "chunky", 640, 80, 4, 4, "shake", "single"), "base");
            game.display.arrowLCD("redArrow", 75, 425, 10);
            game.display.arrowLCD("redArrow", 1205, 425, -10);

            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0, 8, "RED ARROWS BUILD SUPER", 640, 370, 4);
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");

            var superText = new System.Text.StringBuilder("NEXT SUPER ");
            superText.Append(game.convertScore(superValue));

            game.display.baseTextChunky("text_2", game.TCMmagenta, game.TCMblack, -10, 0, 8, superText.ToString(), 640, 470, 0);
        }
        else {
            game.display.baseTextChunky("text_0", game.TCMmagenta, game.TCMblack, -10, 0, 8, chopsNeeded + " MORE TO LITE DOOR", 640, 80, 0);

            game.display.arrowLCD("redArrow", 75, 425, 10, 6);
            game.display.arrowLCD("redArrow", 1205, 425, -10, 6);

            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0, 8, "RED ARROWS CHOP MEAT", 640, 370, 6);
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");

            var sliceText = new System.Text.StringBuilder("NEXT SLICE: ");
            sliceText.Append(game.convertScore(chopValue));
            game.display.baseTextChunky("text_2", game.TCMoffwhite, game.TCMred, -10, 0, 8, sliceText.ToString(), 640, 470, 0);
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 120, 80, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1160, 80, 0);
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Rebuilds the rotating page list for the current stage. Stage 0 clears the screen and adds
    /// nothing.
    /// </summary>
    public void update_display() {
        game.displayUpdateTimeCheck();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        switch (leatherfacePhase) {
            case 1: {
                game.displaylist.addDisplayList("leatherface_phase_1_A", false, true);
                game.displaylist.addDisplayList("leatherface_phase_1_B", false, true);
                // Example: with a target of 4 and 3 chops done, only pages A and B rotate.
                if (doorChops != doorChopsTarget - 1) {
                    game.displaylist.addDisplayList("leatherface_phase_1_C", false, true);
                }
                game.displaylist.runDisplayList();
                break;
            }
            case 10: {
                game.displaylist.addDisplayList("leatherface_phase_2_A", false, true);
                game.displaylist.addDisplayList("leatherface_phase_2_B", false, true);
                game.displaylist.runDisplayList();
                break;
            }
        }
    }
    /// <summary>
    /// The one scoring path for the mode. Points are scaled as (int)(points × leatherMux) ×
    /// modeMultiplier, so 250,000 at 1.1 with a 3x multiplier gives 825,000. The record banner
    /// fires at most once, when the total first passes the record and canShowRecord is true.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true) {
        int fixedPoints = (int)(points * leatherMux) * modeMultiplier;
        modeTotalScore += fixedPoints;
        if (modeTotalScore > modeTopScore) {
            modeTopScore = modeTotalScore;
            if (modeScoreBeatFlag == false) {
                if (canShowRecord) { //false in the scenario where you get multiple Shukys and one after the 2 seconds covers the mode record.
                    // The banner uses the old record holder's name, because modeTopName becomes
                    // "YOU" only after this call.
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }
        // The scaled amount goes to the player's game score after theDelay and is also returned.
        game.addScore(fixedPoints, theDelay);
        return fixedPoints;
    }
    public bool evt_resume_game() {
        if (modestarted) { update_display(); }
        return true; 
    }
    public bool evt_update_all_displays() {
        if (modestarted) { update_display(); }
        return true;
    }
    /// <summary>
    /// Refreshes the status screens for the current stage; nothing is added before stage 1 begins.
    /// </summary>
    public bool evt_refresh_status_screen() {
        switch (leatherfacePhase) {
            case 1: { updateLeatherfaceInfoPhase1(); break; }
            case 10: { updateLeatherfaceInfoPhase2(); break; }
        }
        return true;
    }
    /// <summary>
    /// Adds 23 seconds to the remaining time in either stage, with no upper cap; the splash reads
    /// "20 SECONDS ADDED".
    /// </summary>
    public bool evt_addTimeToModes() {
        secondsCounter += 23;
        game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0f, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center", -5);
        return true;
    }
}
