/*
 * Runs a multi-stage pinball mode: a timed chase on alternating white shots, a timed round of blue
 * tie-up shots, then a multiball with rotating jackpots that ends in a doubled-jackpot finale. The
 * constructor only prepares state and presentation. Play advances through events: the front scoop
 * eject starts phase 1, shot handlers and door scoop hits move through the phase start methods,
 * and the logic mode's shutdown completion launches the multiball. The fields chasePhase and
 * doorModeState are shared by mode_tick, the door scoop handler and update_display, so each phase
 * start method must set them before the display is redrawn. The mode ends through
 * checkWinCondition or evt_ball_ending, and it counts as won only if at least one jackpot was
 * collected.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class gasChaseMode : Mode
{ 
    pinballController game;
    /// <summary>
    /// Gates the display refreshes in evt_resume_game and evt_update_all_displays; endGasChaseMode
    /// clears it.
    /// </summary>
    bool modestarted;
    string player_name;

    /// <summary>
    /// Record holder for the "NIGHT CHASE" mode; the top name and score are read from it once, in
    /// the constructor.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set the first time modeTotalScore passes modeTopScore; endGasChaseMode stores a new record
    /// only when it is set.
    /// </summary>
    bool modeScoreBeatFlag;
    string modeTopName;
    /// <summary>
    /// Overwritten with the running total once the record is beaten, so the status lines show the
    /// live record.
    /// </summary>
    long modeTopScore;
    /// <summary>
    /// Sum of character-multiplied points from addModeScore; shown on status screens and in the
    /// final totals.
    /// </summary>
    int modeTotalScore;
    /// <summary>
    /// Phase 1 and 2 time bonus: it starts at phaseBonusDecPerSec times the phase's starting
    /// seconds and drops by one step per counted second, so it reaches exactly zero when the
    /// starting seconds run out.
    /// </summary>
    int phaseBonus;
    int phaseBonusDecPerSec;

    /// <summary>
    /// Name of the bonus text element most recently drawn by drawTimer, so updateTimerText can
    /// rewrite the same element.
    /// </summary>
    string phase_name_global;

    /// <summary>
    /// Ticks toward the next counted second; mode_tick counts one second every 50 ticks, and
    /// starting at 49 makes the first count happen on the first active tick.
    /// </summary>
    int secondsTick;
    int secondsStart;
    int secondsCounter;
    /// <summary>
    /// Multiball bonus countdown used only in phase 3; when it runs below zero the final phase
    /// starts.
    /// </summary>
    int secondsCounterMB;
    /// <summary>
    /// Enables the second countdown in mode_tick; it is switched off while the door transitions and
    /// videos play, so those moments cost no time.
    /// </summary>
    bool timerActive;

    /// <summary>
    /// 0 waits for launch, 1 is the chase, 2 is tie-ups, 3 is multiball with the jackpot-bonus
    /// timer, 4 is the final multiball with doubled jackpots.
    /// </summary>
    int chasePhase;
    /// <summary>
    /// 1 while the door is open and waiting for a shot, which switches the display to door prompts
    /// and lets the door scoop advance the phase; 99 once the door shot has been taken.
    /// </summary>
    int doorModeState;
    /// <summary>
    /// 0 when the left pair is lit and 1 when the right pair is lit; movePath reads it to pick the
    /// opposite side next.
    /// </summary>
    int whichPath;
    /// <summary>
    /// Counts up from 1; shakeIt plays gasChaseShows[shakesLeft + 5] and repeats while the count
    /// stays below 4, giving three shakes with shows 6, 7 and 8.
    /// </summary>
    int shakesLeft;

    /// <summary>
    /// Screen positions of the six tie-up arrows, indexed by tie-up slot like tiedUpState; the Y
    /// values are drawn 25 pixels lower in the phase 2 prompt.
    /// </summary>
    int[] LCDArrowLocX = new int[] { 140, 340, 540, 740, 940, 1140 }; 
    int[] LCDArrowLocY = new int[] { 280, 250, 230, 230, 250, 280 };

    /// <summary>
    /// Arrow indices cleared before each chase path is relit, covering both side pairs and the
    /// centre pair.
    /// </summary>
    int[] erasePathShots = new int[] { 0, 1, 9, 11, 2, 3 };

    int chaseProgress;
    /// <summary>
    /// Number of chase shots needed to finish phase 1; for example, 1 previous win and no speed
    /// booster gives 3 + 1 - 0 = 4 shots.
    /// </summary>
    int chaseTarget;

    /// <summary>
    /// Tilt of each tie-up arrow on the screen, fanning out from the centre.
    /// </summary>
    float[] tiedUpAngle = new float[] { 15f, 10f, 5f, -5f, -10f, -15f };
    /// <summary>
    /// Maps tie-up slot index to playfield arrow index.
    /// </summary>
    int[] tiedUpShots = new int[] {0, 1, 9, 11, 2, 3 };
    /// <summary>
    /// Per-slot tie-up state: 0 unlit, 1 lit and waiting, 10 already tied.
    /// </summary>
    int[] tiedUpState = new int[6];
    /// <summary>
    /// Order in which slots are lit; only the first tieUpsNeeded entries are used, so 4 needed
    /// lights slots 1, 2, 3 and 4, which are arrows 1, 9, 11 and 2.
    /// </summary>
    int[] tieUpSpawns = new int[] { 1, 2, 3, 4, 0, 5 };
    /// <summary>
    /// Reassigned in the constructor from the speed booster and character.
    /// </summary>
    int tieUpsNeeded = 6;
    int tiedShotsMade;

    /// <summary>
    /// Ticks between jackpot moves; set in the constructor for phase 3 and shortened by
    /// startFinalMBphase.
    /// </summary>
    int jackpotTimerStart;
    int jackpotTimer;
    /// <summary>
    /// 0 keeps the jackpot rotation in mode_tick idle; values 1 to 4 select which shot pair, or the
    /// door, carries the jackpot.
    /// </summary>
    int jackpotWhich;
    /// <summary>
    /// Base jackpot before jackpotBonus and the shot multiplier; raised by jackpotBuildScreen on
    /// every build shot.
    /// </summary>
    int jackpotValue;
    int jackpotsCollected;
    /// <summary>
    /// Added to every jackpot during multiball; set by chaseBigShowA and lowered by drains during
    /// multiball save.
    /// </summary>
    int jackpotBonus;
    /// <summary>
    /// Build amount shown on the prompt screens; it mirrors the value registered with the current
    /// build arrows.
    /// </summary>
    int nextJackpotBoost;
    int chaseBonus;
    int tieUpBonus;
    /// <summary>
    /// Sum of the jackpot awards, reported as its own line in the mode totals.
    /// </summary>
    int jackpotTotal;

    /// <summary>
    /// Set when another multiball stacks on this mode; endGasChaseMode then resets the hook lock if
    /// play reached phase 3.
    /// </summary>
    bool MBstackedOnThis;

    /// <summary>
    /// Chooses the jackpot video; it is incremented before use, so clips run 2, 3, 4, 1 and repeat.
    /// </summary>
    int frenzyJPclip = 1;
    /// <summary>
    /// Amount shown in the drain splash of evt_MBdecrementDuringMBsave.
    /// </summary>
    int jackpotBonusDecBy = 50000;
    /// <summary>
    /// Multiplies every build value registered on the build arrows; for example, phase 1 builds are
    /// 50000 * 3 = 150000.
    /// </summary>
    int jackpotBuildScaler = 3;

    /// <summary>
    /// Status line shown in the totals when the mode fails; each phase updates it to that phase's
    /// goal.
    /// </summary>
    string failReason = "WHITE SHOTS CHASE VICTIM";
    /// <summary>
    /// Character score multiplier applied to modeTotalScore in addModeScore; 1 unless the cook or
    /// leatherface is the chosen character.
    /// </summary>
    float thisCharMux = 1f;

    /// <summary>
    /// Prepares scoring, timers and media but leaves chasePhase at 0; the chase starts only when
    /// evt_mode_front_scoop_eject arrives.
    /// </summary>
    public gasChaseMode(pinballController game) : base(game, 100, "modeProgressMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer().ToString();
        modeScoreObject = highscoreHandler.getModeScoreObject("NIGHT CHASE");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.gasChaseWins.ToString();

        rgbMode.sendCommand("topper", "killall");
        rgbMode.sendCommand("speakers", "killall");

        this.game = game;
        modestarted = true;

        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        audioHelper.fadeStop();

        this.game.logicMode.combo_settings(false, false);
        setEyeballs(true);
        game.logicMode.eyeBallsBuildSally = false;

        modeTotalScore = 0;
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        this.game.doorMode.changeDoor("closed", true);
        this.game.logicMode.update_lamps();

        this.game.display.videoSplash("gasChaseModeStart", 100, 0.25, false, true);
        audioHelper.playSFX("gasChaseModeStart", -1, false, 1f, 0.5f);

        // Starting at 49 makes the first countdown step fire on the first tick once the timer is
        // enabled.
        secondsTick = 49;
        secondsStart = game.calculateSeconds(60, game.logicMode.gasChaseWins, 5, 30);
        secondsCounter = secondsStart;
        // The per-second drain scales with wins, and the starting bonus is that drain times the
        // starting seconds; with 0 wins and 60 seconds that is 50000 per second and 3,000,000 in
        // total.
        phaseBonusDecPerSec = 50000 * (game.logicMode.gasChaseWins + 1);
        phaseBonus = phaseBonusDecPerSec * secondsStart;
        // Base jackpot of 500000 per win step; with 2 previous wins it starts at 1,500,000.
        jackpotValue = 500000 * (game.logicMode.gasChaseWins + 1);

        
        chasePhase = 0;
        // Waits until the 4.8-second start video has played before showing the top-score slice and
        // the phase prompts.
        delaySystem.delay("first_night_video", Name, 4.8, () =>
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
        });

        chaseTarget = 3 + this.game.logicMode.gasChaseWins - game.logicMode.modSpeedBooster;
        chaseProgress = 0;

        // Rotation period falls by 10 ticks per win but never below 70; 3 wins gives 120 ticks,
        // and 8 or more wins give 70.
        jackpotTimerStart = 150 - (10 * game.logicMode.gasChaseWins);
        if (jackpotTimerStart < 70)
        {
            jackpotTimerStart = 70;
        }

        // Each speed booster level removes one required tie-up shot.
        tieUpsNeeded = 6 - game.logicMode.modSpeedBooster;

        // The cook needs one fewer tie-up and scores more; with theCookWins at 1 the multiplier is
        // 1 + 0.1 * 2 = 1.2, shown as "+20%".
        if (game.logicMode.getCharacter() == "cook")
        {
            tieUpsNeeded--;
            float cookMux = 0.1f * (game.logicMode.theCookWins + 1);
            thisCharMux = 1f + cookMux;
            int cookPerc = (int)(cookMux * 100f);

            game.display.splashTextChunky("cookBonusA", game.TCMyellow, game.TCMblack, 0f, 8,
                "THE COOK", 640, 540, 0, 3, 1999, "center", -5);

            StringBuilder cookSB = new StringBuilder(cookPerc.ToString());
            cookSB.Append("%");

            game.display.splashTextChunky("cookBonusB", game.TCMyellow, game.TCMblack, 0f, 8,
                "CHARACTER BONUS: +" + cookSB.ToString(), 640, 630, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("COOK BONUS " + cookSB.ToString());
        }
        // Leatherface gets a larger 0.2 step on the multiplier but keeps the full tie-up count.
        if (game.logicMode.getCharacter() == "leatherface")
        {
            float lfMux = 0.2f * (game.logicMode.theCookWins + 1);
            thisCharMux = 1f + lfMux;
            int lfPerc = (int)(lfMux * 100f);

            game.display.splashTextChunky("lfBonusA", game.TCMyellow, game.TCMblack, 0f, 8,
                "LEATHERFACE", 640, 540, 0, 3, 1999, "center", -5);

            StringBuilder lfSB = new StringBuilder(lfPerc.ToString());
            lfSB.Append("%");

            game.display.splashTextChunky("lfBonusB", game.TCMyellow, game.TCMblack, 0f, 8,
                "CHARACTER BONUS: +" + lfSB.ToString(), 640, 630, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + lfSB.ToString());
        }

        audioHelper.speechRange("gasNight_start_", 4, false, false, false);
        audioHelper.playMusicChannel("gasNight_env_m");
        // Starts the first music ramp after the opening speech has begun.
        delaySystem.delay("firstMusicRamp", Name, 4, () =>
        {
            musicRamp("gasNight_ramp_1", 15);
        });


        // Clears any handler on the door arrow; later phases take it over with modeSet.
        game.arrows[10].modeHandlerOff();
        rgbMode.runShow(24, true);
    }

    /// <summary>
    /// Rebuilds the status screen for phase 1: the mode name and wins, the instruction, the mode
    /// score, and the record holder with that holder's score.
    /// </summary>
    public void updateNightChaseInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS CHASE VICTIM", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
    }

    /// <summary>
    /// Same layout as phase 1, with the tie-up instruction.
    /// </summary>
    public void updateNightChaseInfoPhase2()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "BLUE SHOTS TIE SALLY", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
    }

    /// <summary>
    /// Same layout, with the jackpot instruction; it also serves phase 4.
    /// </summary>
    public void updateNightChaseInfoPhase3()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "COLLECT JACKPOTS", 2);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
    }

    /// <summary>
    /// Runs every tick in two parts. The countdown needs timerActive and the game's permission
    /// flags, and counts one second per 50 ticks. The jackpot rotation runs whenever jackpotWhich
    /// is nonzero, even when the countdown is paused.
    /// </summary>
    public override void mode_tick()
    {
        if (timerActive && game.countSeconds && game.flipperAllowCounter)
        {
            secondsTick++;
            if (secondsTick == 50)
            {
                secondsTick = 0;
                switch (chasePhase)
                {
                    case 1:
                    case 2:
                        // In phases 1 and 2, running out of seconds ends the mode through
                        // checkWinCondition; time added by shots only delays this.
                        secondsCounter--;
                        if (secondsCounter < 0)
                        {
                            checkWinCondition();
                        }
                        else
                        {
                            audioHelper.countdown(secondsCounter);
                            // Clamps the bonus at zero once it has run out, which happens when
                            // shots added time beyond the starting seconds.
                            if (phaseBonus > 0)
                            {
                                phaseBonus -= phaseBonusDecPerSec;
                            }
                            else
                            {
                                phaseBonus = 0;
                            }
                            updateTimerText();
                        }
                        break;
                    case 3:
                        // Phase 3 counts its own timer; when it runs out, play moves to phase 4
                        // instead of ending the mode.
                        secondsCounterMB--;
                        if (secondsCounterMB < 0)
                        {
                            startFinalMBphase();
                        }
                        else
                        {
                            audioHelper.countdown(secondsCounterMB);
                            updateMBtext1();
                        }
                        
                        break;
                }
                
            }
            
        }
        // jackpotWhich stays 0 until chasePhase3StartD, so this rotation only runs during
        // multiball.
        if (jackpotWhich > 0)
        {
            jackpotTimer--;
            // Advances 1 to 2 to 3 to 4 and wraps to 1; jackpotMove resets the timer for the door
            // stage to 1.5 times the period.
            if (jackpotTimer == 0)
            {
                jackpotTimer = jackpotTimerStart;
                jackpotWhich++;
                if (jackpotWhich > 4)
                {
                    jackpotWhich = 1;
                }
                jackpotMove();
            }
            // Ten ticks before a move, a warning light show plays; when jackpotWhich is 3, the
            // next move goes to the door super jackpot, so the door callout plays too.
            if (jackpotTimer == 10)
            {
                if (chasePhase == 3)
                {
                    if (jackpotWhich == 3)
                    {
                        game.lightShows.jackpotChange1B.play(2);
                        audioHelper.speechRange("shoot_the_door_", 3, false, false, false);
                    }
                    else
                    {
                        game.lightShows.jackpotChange1A.play(2);
                    }
                }
                else
                {
                    if (jackpotWhich == 3)
                    {
                        game.lightShows.jackpotChange2B.play(2);
                        audioHelper.speechRange("shoot_the_door_", 3, false, false, false);
                    }
                    else
                    {
                        game.lightShows.jackpotChange2A.play(2);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Plays a ramp cue on the ambience channel with the music lowered to the mix level, then after
    /// howLong seconds fades the ambience out and brings the music back to full.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong)
    {
        audioHelper.playAmbienceChannel(rampToWhat);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1f);
        delaySystem.delay("resumeGrandpaMusic", Name, howLong, () =>
        {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(1f, 1f);
        }, null);
    }

    /// <summary>
    /// Lights the left pair, arrows 0 and 1, for 250000 and 200000, and after 5 seconds hands over
    /// to movePath. All path switches share the delay name "switch_path", so pathTaken can cancel
    /// whichever switch is pending.
    /// </summary>
    public void setupLeftPath()
    {
        whichPath = 0;
        for (int theShot = 0; theShot < 6; theShot++)
        {
            game.arrows[erasePathShots[theShot]].modeHandlerOff();
        }

        game.arrows[0].modeHandler(255, 255, 255, "blinking", 2, (AnonDelayedHandler)delegate
        {
            pathTaken(250000);
        });
        game.arrows[1].modeHandler(255, 255, 255, "blinking", 2, (AnonDelayedHandler)delegate
        {
            pathTaken(200000);
        });
        game.lightShows.gasChaseShows[0].play(2, true);
        delaySystem.delay("switch_path", Name, 5, () =>
        {
            movePath();
        });
    }

    /// <summary>
    /// Mirror of setupLeftPath: it lights arrows 2 and 3 and records whichPath as 1 so movePath
    /// swings back to the left.
    /// </summary>
    public void setupRightPath()
    {
        whichPath = 1;
        for (int theShot = 0; theShot < 6; theShot++)
        {
            game.arrows[erasePathShots[theShot]].modeHandlerOff();
        }

        game.arrows[2].modeHandler(255, 255, 255, "blinking", 2, (AnonDelayedHandler)delegate
        {
            pathTaken(200000);
        });
        game.arrows[3].modeHandler(255, 255, 255, "blinking", 2, (AnonDelayedHandler)delegate
        {
            pathTaken(250000);
        });
        game.lightShows.gasChaseShows[2].play(2, true);
        delaySystem.delay("switch_path", Name, 5, () =>
        {
            movePath();
        });
    }

    /// <summary>
    /// Lights the centre pair, arrows 9 and 11, for 500000 each for 1 second, then lights the side
    /// opposite the last one. The cycle runs left for 5 s, centre for 1 s, right for 5 s, centre
    /// for 1 s, and so on.
    /// </summary>
    public void movePath()
    {
        for (int theShot = 0; theShot < 6; theShot++)
        {
            game.arrows[erasePathShots[theShot]].modeHandlerOff();
        }
        game.arrows[9].modeHandler(128, 255, 255, "blinking", 2, (AnonDelayedHandler)delegate
        {
            pathTaken(500000);
        });
        game.arrows[11].modeHandler(128, 255, 255, "blinking", 2, (AnonDelayedHandler)delegate
        {
            pathTaken(500000);
        });

        if (whichPath == 1)
        {
            game.lightShows.gasChaseShows[3].play(2, true);
            delaySystem.delay("switch_path", Name, 1, () =>
            {
                setupLeftPath();
            }); ;
        }
        else
        {
            game.lightShows.gasChaseShows[1].play(2, true);
            delaySystem.delay("switch_path", Name, 1, () =>
            {
                setupRightPath();
            }); ;
        }
    }

    /// <summary>
    /// Scores a chase shot. It cancels the pending path switch and clears the lit arrows, then adds
    /// time and advances chaseProgress. The final shot pays double and opens the door stage; any
    /// other shot relights the centre pair after 1 second.
    /// </summary>
    public void pathTaken(int value)
    {
        game.lightShows.gasChaseShows[4].play(2);
        delaySystem.cancel_delayed("switch_path", Name);
        int theShot;
        for (theShot = 0; theShot < 6; theShot++)
        {
            game.arrows[erasePathShots[theShot]].modeHandlerOff();
        }

        rgbMode.runShow(25, false, true);
        delaySystem.delay("whitedown", Name, 2, () =>
        {
            rgbMode.runShow(24, true);
        });

        // Every chase shot adds 8 seconds; shots that aren't final add 7 more below, 15 in total.
        secondsCounter += 8;
        chaseProgress++;

        // Uses equality, so the door stage opens on exactly the shot that brings progress to the
        // target.
        if (chaseProgress == chaseTarget)
        {
            game.display.videoSplash("gasChasePhase1_makeShotLast", 100, 0, false, true);
            audioHelper.playSFX("phase1lastShotMade", -1, false, 1f, 0.5f);
            game.display.splashTextChunky("victimSlowed", game.TCMoffwhite, game.TCMblack, 0f, 12,
                "VICTIM CHASED", 640, 120, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(game, "victimSlowed", "chunky", 640, 120,
                3, 3, "shake", "single"), "splash");

            game.display.splashTextChunky("victimSlowedValue", game.TCMyellow, game.TCMblack, 0f, 16,
                game.convertScore(value * 2), 640, 600, 2, 0, 1999, "center", -5);
            // For example, taking a centre shot as the last chase shot adds 1,000,000 before the
            // character multiplier.
            addModeScore(value * 2, 0);

            chasePhase2StartA();

            // Unity's integer Random.Range excludes its upper bound, so 0 to 9 is drawn and the 6
            // to 9 branch is taken 4 times in 10.
            game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));
        }
        else
        {
            game.display.videoSplash("gasChasePhase1_makeShot", 100, 0, false, true);
            audioHelper.playSFX("phase1shotMade", -1, false, 1f, 0.5f);
            game.display.splashTextChunky("victimSlowed", game.TCMoffwhite, game.TCMblack, 0f, 12,
                "VICTIM SLOWED", 640, 120, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(game, "victimSlowed", "chunky", 640, 120,
                3, 3, "shake", "single"), "splash");

            game.display.splashTextChunky("victimSlowedValue", game.TCMyellow, game.TCMblack, 0f, 16,
                game.convertScore(value), 640, 600, 2, 0, 1999, "center", -5);
            addModeScore(value, 0);

            secondsCounter += 7;

            // After a shot that isn't final, the next lit path is the centre pair, not a side.
            delaySystem.delay("switch_path", Name, 1, () =>
            {
                movePath();
            });

            game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));

            delaySystem.delay("update_under_splash", Name, 0.5, () =>
            {
                update_display();
            });
        }
    }

    /// <summary>
    /// whichShot is the tie-up slot index registered with the arrow handler. A lit slot (state 1)
    /// counts toward tieUpsNeeded, adds 8 seconds and becomes 10. Hitting a tied slot again pays a
    /// sixth of the tie-up value, and an unlit slot does nothing.
    /// </summary>
    public void tiedUpShotCheck(int whichShot)
    {
        int valueGet = 250000 * (game.logicMode.gasChaseWins + 1);
        switch (tiedUpState[whichShot])
        {
            case 1:
                tiedShotsMade++;
                secondsCounter += 8;

                rgbMode.setFlash("topper", 0, 40, game.kitWhite);
                rgbMode.setFlash("speakers", 0, 40, game.kitWhite);

                StringBuilder theString = new StringBuilder("sally_tie_");
                // Picks the tie-up video by count, so the first tie plays "sally_tie_1".
                theString.Append(tiedShotsMade.ToString());
                game.display.videoSplash(theString.ToString(), 100, 0, false, true);

                audioHelper.playSFX("tieUpSound", -1, false, 1f, 0.5f);
                audioHelper.speechRange("tieup_", 5, false, false, false);              
                game.toggleRot();

                game.display.splashTextChunky("tieupvalueX", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12,
                "TIE-UP", 640, 200, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "tieupvalueX", "chunky", 640, 200,
                    5, 100, "zoom", "single"), "splash").setScaleTime(0.2);

                game.display.splashTextChunky("tieupvalueA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 20,
                    game.convertScore(valueGet), 640, 380, 2, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "tieupvalueA", "chunky", 640, 380,
                    5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
                game.display.addAnimatedText(new textAnimate(game, "tieupvalueA", "chunky", 640, 380,
                    2, 2, "shake", "chainEnd"), "splash");

                delaySystem.delay("tieup_BG", Name, 0.25, () =>
                {
                    update_display();
                });

                addModeScore(150000, 0);

                // Marks the slot as tied so later hits take the smaller repeat award and the phase
                // 2 prompt stops drawing its arrow.
                tiedUpState[whichShot] = 10;
                break;
            case 10:
                audioHelper.playSFX("wrong_path", -1, false, 1f, 0.5f);
                // Integer division: with 0 wins, 250000 / 6 gives 41666.
                addModeScore(valueGet / 6, 0);
                break;
        }
        // Checked after every hit, including repeats; reaching the required count opens the door
        // stage for phase 3.
        if (tiedShotsMade >= tieUpsNeeded)
        {
            chasePhase3StartA();
        }
        else
        {
            StringBuilder theMinus = new StringBuilder();
            theMinus.Append(tieUpsNeeded - tiedShotsMade);
            theMinus.Append(" MORE TO GO");
            game.display.splashTextChunky("tieProgressX", game.TCMyellow, game.TCMblack, 0f, 10,
                theMinus.ToString(), 640, 620, 4, 0, 1999, "center", -5);
        }
    }

    /// <summary>
    /// theValue is the build amount registered with the arrow, and it is scaled by wins + 1 before
    /// being added to jackpotValue. For example, a phase 1 build of 150000 with 1 win adds 300000.
    /// The new value is shown, and the prompts are redrawn after 0.5 s.
    /// </summary>
    public void jackpotBuildScreen(int theValue)
    {
        game.display.videoSplash("chaseJackpotBuild", 100, 0, false, true);
        audioHelper.playSFX("jackpot_build_SFX", -1, false, 1f, 0.5f);
        rgbMode.setFlash("speakers", 0, 30, game.kitYellow);

        jackpotValue += theValue * (game.logicMode.gasChaseWins + 1);

        game.display.splashTextChunky("jackpotB A", game.TCMyellow, game.TCMblack, 0f, 10,
            "NEW JACKPOT VALUE", 640, 460, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "jackpotB A", "chunky", 640, 480,
            0, 100, "zoom", "single"), "splash").setScaleTime(0.3, false);

        game.display.splashTextChunky("jackpotB B", game.TCMyellow, game.TCMblack, 0f, 16,
            game.convertScore(jackpotValue), 640, 600, 2, 0, 1999, "center", -5);
        delaySystem.delay("update_under_splashBUILD", Name, 0.5, () =>
        {
            update_display();
        });
    }

    /// <summary>
    /// Starts the chase: it enables the timer, lights a random side and makes arrows 8 and 22
    /// jackpot build shots.
    /// </summary>
    public void chasePhase1Start()
    {
        chasePhase = 1;
        timerActive = true;
        whichPath = 0;
        // Random.Range(0, 9) yields 0 to 8, so the right side is chosen for 6, 7 or 8, 3 times in
        // 9.
        if (UnityEngine.Random.Range(0, 9) > 5)
        {
            whichPath = 1;
            setupRightPath();
        }
        else
        {
            setupLeftPath();
        }
        game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, (50000 * jackpotBuildScaler));
        game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, (50000 * jackpotBuildScaler));
        nextJackpotBoost = 50000 * jackpotBuildScaler;
        updateNightChaseInfoPhase1();
    }

    /// <summary>
    /// Ends the chase shots and opens the door stage while chasePhase stays 1, so the timer keeps
    /// running and the door scoop advances play. The chase bonus comes from the seconds left; 20
    /// seconds with 0 wins gives 500000.
    /// </summary>
    public void chasePhase2StartA()
    {
        chaseBonus = secondsCounter * (25000 * (game.logicMode.gasChaseWins + 1));

        lightShowManager.stop_all();
        // Setting this before the delayed redraw makes update_display pick the door prompts.
        doorModeState = 1;
        delaySystem.delay("chasePhase2StartA_BG", Name, 1, () =>
        {
            update_display();
        });
        game.doorMode.changeDoor("open", true);
        for (int theShot = 0; theShot < 14; theShot++)
        {
            game.arrows[theShot].modeHandlerOff();
        }
        game.arrows[22].modeHandlerOff();
        // The door arrow is lit through modeSet; this phase gets no jackpot-build handler on it.
        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 4, false);

        game.arrows[1].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, 30000 * jackpotBuildScaler);
        game.arrows[2].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, 30000 * jackpotBuildScaler);
        nextJackpotBoost = 30000 * jackpotBuildScaler;

        // With auto-kick off, the door scoop handler decides whether to advance or eject the ball.
        game.doorMode.doorScoopAutoKick = false;

        musicRamp("gasNight_ramp_1", 15);
        failReason = "DOOR ENTERS GAS STATION";
    }

    /// <summary>
    /// Runs when the door shot is taken in phase 1. It stops the timer, awards any remaining phase
    /// bonus and closes the door 3.1 s later. chasePhase stays 1 until chasePhase2StartC runs 5.5 s
    /// later, and doorModeState 99 makes the scoop eject during that gap.
    /// </summary>
    public void chasePhase2StartB()
    {
        timerActive = false;
        delaySystem.delay("closeDoorTimed", Name, 3.1, () =>
        {
            closeDoorTimed();
        });
        for (int theShot = 0; theShot < 14; theShot++)
        {
            game.arrows[theShot].modeHandlerOff();
        }
        game.arrows[10].modeOff();
        doorModeState = 99;
        game.display.videoSplash("gasChasePhase2Start", 100, 0, false, true);

        // Only a positive bonus is paid and shown; a bonus drained to zero skips the splash.
        if (phaseBonus > 0)
        {
            addModeScore(phaseBonus);
            game.display.splashTextChunky("phaseBonus", game.TCMoffwhite, game.TCMblack, 0f, 10,
                "PHASE BONUS", 640, 470, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("bonusValue", game.TCMoffwhite, game.TCMblack, 0f, 14,
                game.convertScore(phaseBonus), 640, 590, 2, 0, 1999, "center", -5);
        }
        game.doorMode.doorScoopAutoKick = true;
        delaySystem.delay("chasePhase2StartC", Name, 5.5, () =>
        {
            chasePhase2StartC();
        });

        audioHelper.speechRange("gasNight_enter_", 4, false, false, false);
        audioHelper.playVoice("cooperate!");

        delaySystem.delay("secondMusicRamp", Name, 5, () =>
        {
            musicRamp("gasNight_ramp_2", 13);
        });
        updateNightChaseInfoPhase2();
    }

    /// <summary>
    /// Starts phase 2 with a fresh timer and bonus. With 0 wins and 80 seconds, the bonus is
    /// 8,000,000 and drains by 100000 per second, because the per-second step is recomputed as
    /// bonus / seconds.
    /// </summary>
    public void chasePhase2StartC()
    {
        chasePhase = 2;
        secondsStart = game.calculateSeconds(80, game.logicMode.gasChaseWins, 5, 40);
        secondsCounter = secondsStart;
        phaseBonus = secondsCounter * (100000 * (game.logicMode.gasChaseWins + 1));
        phaseBonusDecPerSec = phaseBonus / secondsCounter;
        update_display();
        // Re-arms the rear scoop timer for this phase.
        game.doorMode.rearScoopTimer(0.25, true, true);
        timerActive = true;
        for (int theShot = 0; theShot < 14; theShot++)
        {
            game.arrows[theShot].modeHandlerOff();
        }

        tiedShotsMade = 0;

        // Clears every slot first so tie-ups left from an earlier run of the mode don't carry
        // over.
        for (int theShot = 0; theShot < 6; theShot++)
        {
            tiedUpState[theShot] = 0;
        }
        // Lights the first tieUpsNeeded slots in tieUpSpawns order; the slot index is passed as
        // the handler's value so tiedUpShotCheck knows which slot was hit.
        for (int theSpawn = 0; theSpawn < tieUpsNeeded; theSpawn++)
        {
            tiedUpState[tieUpSpawns[theSpawn]] = 1;
            game.arrows[tiedUpShots[tieUpSpawns[theSpawn]]].modeHandler(game.arrowColorBlue, "blinking", 4, (arrowHandler)delegate (int whichShot, int unused1, int unused2)
            {
                tiedUpShotCheck(whichShot);
            }, true, tieUpSpawns[theSpawn]);
        }

        game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, 70000 * jackpotBuildScaler);
        game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, 70000 * jackpotBuildScaler);
        nextJackpotBoost = 70000 * jackpotBuildScaler;

        failReason = "MAKE TIE-UP SHOTS";

        rgbMode.runShow(19, true, false, true, true, false);
    }

    /// <summary>
    /// Ends tie-ups and opens the door for the multiball while chasePhase stays 2, so the phase 2
    /// timer still runs and the door scoop calls chasePhase3StartB1. The tie-up bonus comes from
    /// the seconds left; 30 seconds with 0 wins gives 900000.
    /// </summary>
    public void chasePhase3StartA()
    {
        tieUpBonus = secondsCounter * (30000 * (game.logicMode.gasChaseWins + 1));

        doorModeState = 1;
        delaySystem.delay("chasePhase3StartA_BG", Name, 1, () =>
        {
            update_display();
        });
        for (int theShot = 0; theShot < 14; theShot++)
        {
            game.arrows[theShot].modeHandlerOff();
        }
        game.arrows[22].modeHandlerOff();
        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 4, false);

        game.doorMode.changeDoor("open", true);
        game.doorMode.doorScoopAutoKick = false;

        game.lightShows.doorPrompt.play(2, true);

        game.arrows[1].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, 60000 * jackpotBuildScaler);
        game.arrows[2].modeHandler(game.arrowColorBuild, "blinking", 2, (arrowHandler)delegate (int buildValue, int unused1, int unused2)
        {
            jackpotBuildScreen(buildValue);
        }, false, 60000 * jackpotBuildScaler);
        nextJackpotBoost = 60000 * jackpotBuildScaler;

        audioHelper.playVoice("costOfElectricity");
        musicRamp("gasNight_ramp_3", 18);

        rgbMode.setFade("topper", 30, true, game.kitBlue, game.kitYellow);
        rgbMode.setFade("speaker", 30, true, game.kitYellow, game.kitBlue);
    }

    /// <summary>
    /// Runs when the door shot is taken in phase 2. It closes the door, pauses the hook lock, stops
    /// the timer and pays the phase bonus. After 4.5 s it asks the logic mode to shut down; the
    /// multiball itself starts from evt_shutdown_complete.
    /// </summary>
    public void chasePhase3StartB1()
    {
        game.doorMode.changeDoor("closed", true);
        lightShowManager.stop_all();
        game.hookLockMode.hookLockPause(true);
        game.hookLockMode.captiveBallHookAdvance(false);

        timerActive = false;

        game.arrows[10].modeOff();
        doorModeState = 99;
        for (int theShot = 0; theShot < 14; theShot++)
        {
            game.arrows[theShot].modeHandlerOff();
        }
        game.display.videoSplash("gasChasePhase3Start", 100, 0, false, true);

        delaySystem.delay("gasNight_capture", Name, 1, () =>
        {
            audioHelper.speechRange("gasNight_capture_", 4, false, true, true);
        });
        

        if (phaseBonus > 0)
        {
            addModeScore(phaseBonus);
            game.display.splashTextChunky("phaseBonus", game.TCMoffwhite, game.TCMblack, 0f, 10,
                "PHASE BONUS", 640, 470, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("bonusValue", game.TCMoffwhite, game.TCMblack, 0f, 14,
                game.convertScore(phaseBonus), 640, 590, 2, 0, 1999, "center", -5);
        }

        // The ball is back under auto-kick, since the door scoop won't advance anything until the
        // multiball runs.
        game.doorMode.doorScoopAutoKick = true;

        delaySystem.delay("chasePhase3StartB2", Name, 4.5, () =>
        {
            shutdown();            
        });
        failReason = "MAKE JACKPOTS";
    }

    /// <summary>
    /// Starts the multiball only while chasePhase is still 2, which is the state chasePhase3StartB1
    /// leaves it in.
    /// </summary>
    public bool evt_shutdown_complete()
    {
        if (chasePhase == 2)
        {
            chaseBigShowA();
        }
        return true;
    }

    public void shutdown()
    {
        game.logicMode.shutdown_start();
    }

    /// <summary>
    /// Presents the multiball start and schedules its steps: three shakes from 0.4 s, added balls
    /// at 4.6 s through chasePhase3StartC, and phase 3 at 6 s through chasePhase3StartD. The delay
    /// names here don't match the methods they run, which matters when cancelling one by name.
    /// </summary>
    public void chaseBigShowA()
    {
        game.doorMode.changeDoor("closed", true);
        timerActive = false;
        game.arrows[10].modeOff();
        doorModeState = 99;
        
        game.display.videoSplash("chaseMBstart", 100, 0, false, true);
        audioHelper.playSFX("chaseMBstart", -1, false, 1f, 0.5f);

        // Bonus time is 50 seconds less 5 per win, never below 20; 2 wins gives 40, and 6 or more
        // wins give 20.
        secondsCounterMB = 50 - (game.logicMode.gasChaseWins * 5);
        if (secondsCounterMB < 20) secondsCounterMB = 20;

        // Jackpot bonus starts at 500000 plus 100000 per win and is lowered by drains during ball
        // save.
        jackpotBonus = 500000 + (game.logicMode.gasChaseWins * 100000);

        shakesLeft = 1;
        
        delaySystem.delay("gasShakeIt", Name, 0.4, () =>
        {
            shakeIt();
        });
        delaySystem.delay("gasShakeItY", Name, 4.6, () =>
        {
            chasePhase3StartC();
        });

        delaySystem.delay("chasePhase3StartC", Name, 6, () =>
        {
            chasePhase3StartD();
        });
        failReason = "KEEP BALLS ACTIVE";
    }

    /// <summary>
    /// Restores lamps and lighting, then launches the balls. The save prompt is suppressed so
    /// drains go through evt_MBdecrementDuringMBsave. Two balls are added with a multiball save,
    /// and the timer is re-enabled.
    /// </summary>
    public void chasePhase3StartC()
    {
        game.logicMode.apronControl(true);
        game.logicMode.giBinaryControl(true);
        game.logicMode.update_lamps();

        rgbMode.setFlash("topper", 0, 60, game.kitBlue);
        rgbMode.setFlash("speakers", 0, 60, game.kitBlue);

        game.lightShows.chaseMBstart.play(2);
        delaySystem.delay("topperRevertXXX", Name, 2, () =>
        {
            rgbMode.setFade("topper", 25, true, game.kitWhite, game.kitBlue);
            rgbMode.setFade("speakers", 25, true, game.kitBlue, game.kitWhite);
        });

        game.logicMode.checkComboBarPaintButtons();
        game.trough.suppressMBsavePrompt = true;
        
        game.knockershakermode.shake_1p5_sec();
        // The tilt suppression is released 3 seconds after the shake.
        delaySystem.delay("tiltRevert", Name, 3, () =>
        {
            game.tiltmode.setTiltSuppress(false);
        });
        game.ballsavemode.startMBsave(200);
        game.trough.addMultiballs(2);
        timerActive = true;
        game.logicMode.update_lamps();
    }

    /// <summary>
    /// Enters phase 3. The first jackpot period is doubled, so the first pair stays lit twice as
    /// long. The grinder is enabled; evt_grinder_tick pays only from phase 3 on.
    /// </summary>
    public void chasePhase3StartD()
    {
        chasePhase = 3;
        delaySystem.delay("gasNight_return", Name, 2, () =>
        {
            audioHelper.speechRange("gasNight_return_", 4, false, false, false);
        });
        setEyeballs(true);
        audioHelper.playMusicChannel("mb_3");
        
        update_display();
        game.doorMode.rearScoopTimer(0.25, true, true);
        game.doorMode.doorScoopAutoKick = true;

        jackpotTimer = jackpotTimerStart * 2;
        jackpotWhich = 1;
        // jackpotWhich must be nonzero before mode_tick's rotation starts counting.
        jackpotMove();

        game.logicMode.grinderEnableTicks(20);
        game.logicMode.grinderEnable(0, true, true, true,
            new Color32(255, 255, 0, 255), true);
        updateNightChaseInfoPhase3();
    }

    /// <summary>
    /// Runs when the phase 3 bonus timer runs out. It moves to phase 4, where jackpotCollect
    /// doubles every multiplier, and restores the save prompt. It shortens the rotation to 100 less
    /// 10 per win, never below 50. The mode then ends when evt_MBover arrives.
    /// </summary>
    public void startFinalMBphase()
    {
        game.ballsavemode.saveFrameCounterMB = 1;
        game.logicMode.update_lamps();
        game.trough.suppressMBsavePrompt = false;
        timerActive = false;
        chasePhase = 4;

        jackpotTimerStart = 100 - (10 * game.logicMode.gasChaseWins);
        if (jackpotTimerStart < 50)
        {
            jackpotTimerStart = 50;
        }
        jackpotTimer = jackpotTimerStart;

        game.display.videoSplash("eternalMBover", 100, 0, false, true);
        audioHelper.playSFX("eternalMBover", -1, false, 1f, 0.5f);
        game.toggleRot();

        game.display.splashTextChunky("ETover1", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12,
                "ETERNAL MULTIBALL", 580, 150, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "ETover1", "chunky", 580, 150,
            3, 3, "shake", "single"), "splash");

        game.display.splashTextChunky("ETover2", game.TCMoffwhite, game.TCMred, game.rotationToggle, 20,
           "OVER", 580, 340, 4, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "ETover2", "chunky", 580, 340,
            5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
        game.display.addAnimatedText(new textAnimate(game, "ETover2", "chunky", 580, 340,
            4, 4, "shake", "chainEnd"), "splash");

        delaySystem.delay("eternalChampeons", Name, 0.5, () =>
        {
            update_display();
        });
    }

    /// <summary>
    /// Each call shakes the cabinet, plays a show and turns the figure, then schedules itself 1.5 s
    /// later until shakesLeft reaches 4.
    /// </summary>
    public void shakeIt()
    {
        game.knockershakermode.shakeItBaby(250, 25);
        game.lightShows.gasChaseShows[shakesLeft + 5].play(2);
        game.doorMode.leatherfaceShowTurn();
        shakesLeft++;

        if (shakesLeft < 4)
        {
            delaySystem.delay("gasShakeItX", Name, 1.5, () =>
            {
                shakeIt();
            });
        }
    }

    /// <summary>
    /// Called 3.1 s after the phase 2 door shot so the door closes after the entry video starts.
    /// </summary>
    public void closeDoorTimed()
    {
        game.doorMode.changeDoor("closed", true);
    }

    /// <summary>
    /// Clears arrows 0 to 13 and lights the jackpot for the current jackpotWhich. Stage 1 is arrows
    /// 0 and 3 at 3x, stage 2 is arrows 1 and 2 at 1x, and stage 3 is arrows 9 and 11 at 2x. Stage
    /// 4 is the door at 4x with the super flag, and only stage 4 opens the door; stage 1 closes it
    /// again.
    /// </summary>
    public void jackpotMove()
    {
        for (int theShot = 0; theShot < 14; theShot++)
        {
            game.arrows[theShot].modeHandlerOff();
        }
        if (chasePhase == 3)
        {
            audioHelper.playSFX("jackpotChangeA", -1, false, 1f, 0.5f);
        }
        else
        {
            audioHelper.playSFX("jackpotChangeB", -1, false, 1f, 0.5f);
        }

        switch (jackpotWhich)
        {
            case 1:
                game.doorMode.changeDoor("closed", true);
                game.arrows[0].modeHandler(game.arrowColorJackpot, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(3);
                });
                game.arrows[0].showSplat = true;
                game.arrows[3].modeHandler(game.arrowColorJackpot, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(3);
                });
                game.arrows[3].showSplat = true;
                break;
            case 2:

                game.arrows[1].modeHandler(game.arrowColorJackpot, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(1);
                });
                game.arrows[1].showSplat = true;
                game.arrows[2].modeHandler(game.arrowColorJackpot, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(1);
                });
                game.arrows[2].showSplat = true;
                break;
            case 3:

                game.arrows[9].modeHandler(game.arrowColorJackpot, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(2);
                });
                game.arrows[9].showSplat = true;
                game.arrows[11].modeHandler(game.arrowColorJackpot, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(2);
                });
                game.arrows[11].showSplat = true;
                break;
            case 4:
                game.doorMode.changeDoor("open", true);
                game.arrows[10].modeHandler(game.arrowColorSuper, "blinking", 4, (arrowHandler)delegate (int unused0, int unused1, int unused2)
                {
                    jackpotCollect(4, true);
                });
                // The door stage lasts 1.5 periods; a period of 150 gives 225 ticks.
                jackpotTimer = jackpotTimerStart + (jackpotTimerStart / 2);
                break;
        }
    }

    /// <summary>
    /// Each jackpot pays (jackpotValue + jackpotBonus) times the shot multiplier, with the
    /// multiplier doubled in phase 4. With 0 wins and no builds or drains, that is 1,000,000, so a
    /// 3x pair pays 3,000,000, and 6,000,000 in phase 4. Any collection makes modeWasWon report a
    /// win.
    /// </summary>
    public void jackpotCollect(float shotMux, bool isSuper=false)
    {
        jackpotsCollected++;
        game.toggleRot();
        
        frenzyJPclip++;
        if (frenzyJPclip > 4)
        {
            frenzyJPclip = 1;
        }

        if (chasePhase == 4)
        {
            shotMux *= 2f;
        }
        int valueGet = jackpotValue + jackpotBonus;
        // shotMux is a float but truncated to int here; every multiplier used is a whole number.
        valueGet *= (int)shotMux;

        if (isSuper)
        {
            game.display.videoSplash("frenzy_super_jackpot", 100, 0, false, true);
            game.display.splashTextChunky("jackpotT", game.arrowColorSuper, game.TCMblack, game.rotationToggle, 12,
                "SUPER " + shotMux + "X JACKPOT", 640, 230, 0, 0, 1999, "center", -5);
            isSuper = true;
            game.lightShows.jackpotSuperGet.play(2);
            game.knockershakermode.shake_1_sec();
            rgbMode.setFlash("topper", 0, 40, game.kitMagenta);
            rgbMode.setFlash("speakers", 0, 40, game.kitMagenta);
            audioHelper.playSFX("jackpot_super_SFX", -1, false, 1f, 0.5f);
            game.slingmode.jackpotSpeech(true, 0.5);
        }
        else
        {
            game.display.videoSplash("frenzy_jackpot_" + frenzyJPclip, 100, 0, false, true);
            game.display.splashTextChunky("jackpotT", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12,
                "FRENZY " + shotMux + "X JACKPOT", 640, 230, 0, 0, 1999, "center", -5);
            rgbMode.setFlash("topper", 0, 40, game.kitRed);
            rgbMode.setFlash("speakers", 0, 40, game.kitRed);
            audioHelper.playSFX("jackpot_SFX", -1, false, 1f, 0.5f);
            game.slingmode.jackpotSpeech(false, 0.5);
        }
        
        game.display.addAnimatedText(new textAnimate(game, "jackpotT", "chunky", 640, 230,
            5, 100, "zoom", "single"), "splash").setScaleTime(0.2);

        game.display.splashTextChunky("jpValue", game.TCMoffwhite, game.TCMred, game.rotationToggle, 18,
            game.convertScore(valueGet), 640, 420, 2, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 420,
            5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 420,
            4, 4, "shake", "chainEnd"), "splash");

        // The bonus line is shown only while drains haven't worn jackpotBonus down to zero.
        if (jackpotBonus > 0)
        {
            StringBuilder bonusSB = new StringBuilder("+ JACKPOT BONUS: ");
            bonusSB.Append(game.convertScore(jackpotBonus));
            game.display.splashTextChunky("bonusValueXXX", game.TCMyellow, game.TCMblack, 0f, 6,
                bonusSB.ToString(), 640, 620, 0, 0, 1999, "center", -5);
        }

        addModeScore(valueGet);
        jackpotTotal += valueGet;
        delaySystem.delay("changeJackpotShotsB", Name, 0.5, () =>
        {
            update_display();
        });
        game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));
        delaySystem.delay("update_under_splashMB", Name, 0.5, () =>
        {
            update_display();
        });
    }

    /// <summary>
    /// The front scoop eject starts the chase only once, from phase 0; later ejects are ignored.
    /// </summary>
    public bool evt_mode_front_scoop_eject()
    {
        if (chasePhase == 0)
        {
            chasePhase1Start();
        }
        return true;
    }

    /// <summary>
    /// In phases 1 and 2 a door scoop hit advances play only while the door stage is open
    /// (doorModeState 1). Every other case ejects the ball after 0.75 s, including phases 3 and 4,
    /// where the super jackpot comes through the door arrow's handler.
    /// </summary>
    public bool evt_mode_door_scoop()
    {
        switch (chasePhase)
        {
            case 1:
                if (doorModeState == 1)
                {
                    audioHelper.playSFX("gasNightDoor", -1, false, 1f, 0.5f);
                    chasePhase2StartB();
                }
                else
                {
                    delaySystem.delay("eject_door_scoopyXXA", Name, 0.75, () =>
                    {
                        game.doorMode.eject_scoop_rear();
                    }); ;
                }
                break;
            case 2:
                if (doorModeState == 1)
                {
                    audioHelper.playSFX("gasNightDoor", -1, false, 1f, 0.5f);
                    chasePhase3StartB1();
                }
                else
                {
                    delaySystem.delay("eject_door_scoopyXXA", Name, 0.75, () =>
                    {
                        game.doorMode.eject_scoop_rear();
                    }); ;
                }
                break;
            case 4:
            default:
                delaySystem.delay("eject_door_scoopyXXA", Name, 0.75, () =>
                {
                    game.doorMode.eject_scoop_rear();
                }); ;
                break;
        }
        return true;
    }

    /// <summary>
    /// During multiball, door knocks play a reaction only for particular door states.
    /// </summary>
    public bool evt_doorKnocked()
    {
        switch (chasePhase)
        {
            case 3:
                switch (doorModeState)
                {
                    case 100:
                        game.display.videoBase("lookWhatBrother");
                        audioHelper.playSFX("lookWhatBrother", -1, false, 1f, 0.5f);
                        break;
                    case 110:
                        
                        break;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Flashes the left eyeball, returns it to its pulse after 1 s and awards the Sally bonus.
    /// </summary>
    public bool evt_eyeball_left()
    {
        pinAPI.blinkLight("back_left_eyeball", game.arrowColorModeActive, 1, 1);
        delaySystem.delay("eyeBallRevertA", Name, 1, () =>
        {
            setEyeballs(true);
        });
        eyeballNightChase("eyeballCollectLeft");
        return true;
    }

    public bool evt_eyeball_right()
    {
        pinAPI.blinkLight("back_right_eyeball", game.arrowColorModeActive, 1, 1);
        delaySystem.delay("eyeBallRevertB", Name, 1, () =>
        {
            setEyeballs(true);
        });
        eyeballNightChase("eyeballCollectRight");
        return true;
    }

    /// <summary>
    /// Pays a quarter of the Sally value, doubled while the ricochet flag is set. It then sets the
    /// flag for 0.75 s, so a hit on the other eyeball inside that window doubles. For example, a
    /// Sally value of 400000 pays 100000, or 200000 on a ricochet; a value of 0 pays nothing.
    /// </summary>
    public void eyeballNightChase(string whichVideo)
    {
        if (game.logicMode.sallyValue == 0) return;

        int scoreSally;
        scoreSally = game.logicMode.sallyValue / 4;

        game.display.videoSplash(whichVideo, 100, 0, false, true);

        if (game.logicMode.sallyRicochet)
        {
            game.display.splashTextChunky("sallyValueTextAAA", game.TCMyellow, game.TCMblack, 0f, 10,
               "2X RICOCHET BONUS", 640, 80, 2, 0, 1999, "center", -5);
            scoreSally *= 2;
        }

        game.display.splashTextChunky("sallyValueText", game.TCMoffwhite, game.TCMblack, 0f, 12,
                "SALLY BONUS", 640, 450, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "sallyValueText", "chunky", 640, 450,
            0, 100, "zoom", "single"), "splash").setScaleTime(0.25);

        game.display.splashTextChunky("sallyValueValue", game.TCMgreen, game.TCMblack, 0f, 14,
        game.convertScore(scoreSally), 640, 600, 2, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600,
            5, 5, "shake", "single"), "splash");

        audioHelper.playSFX("eyeCollectSFX", -1, false, 1f, 0.5f);

        addModeScore(scoreSally);
        game.logicMode.sallyRicochet = true;
        delaySystem.delay("sallyRicochetOFF", Name, 0.75, () =>
        {
            game.logicMode.sallyRicochet = false;
        });
    }

    /// <summary>
    /// true pulses both eyeballs green; false turns them off, as at mode end.
    /// </summary>
    public void setEyeballs(bool state)
    {
        if (state)
        {
            pinAPI.pulseLight("back_left_eyeball", game.TCMgreen);
            pinAPI.pulseLight("back_right_eyeball", game.TCMgreen);
        }
        else
        {
            pinAPI.led_disable("back_left_eyeball", 1);
            pinAPI.led_disable("back_right_eyeball", 1);
        }
        
    }

    public bool evt_MBstackStarted()
    {
        MBstackedOnThis = true;
        return true;
    }

    /// <summary>
    /// From phase 3 on, each grinder tick plays one of three crunch clips (0 to 2) and scores 3200.
    /// </summary>
    public bool evt_grinder_tick()
    {
        if (chasePhase > 2)
        {
            int voiceGet = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + voiceGet, -1, false, 1f, 0.5f);
            game.logicMode.apronFlash(0.2);
            addModeScore(3200);
        }
        return true;
    }

    /// <summary>
    /// Records the win. Incrementing gasChaseWins raises the scaling of every timer and value the
    /// next time the mode runs. It also restores whichever left-ramp feature was lit before, as
    /// saved in the player's leftRampLitWas, then clears that record; getCurrentPlayer is 1-based,
    /// hence the minus one.
    /// </summary>
    public void setWinState()
    {
        game.logicMode.gasChaseWins++;
        game.logicMode.gasChaseEnable = false;
        game.logicMode.gasChaseProgress = 0;
        game.logicMode.checkForModes();
        switch (game.players[game.getCurrentPlayer() - 1].leftRampLitWas) //revert left ramp
        {
            case "gasStationEnable": game.logicMode.gasStationEnable = true; break;
            case "grandpaEnable": game.logicMode.grandpaEnable = true; break;
        }
        game.players[game.getCurrentPlayer() - 1].leftRampLitWas = "";
    }

    /// <summary>
    /// Leaves the mode enabled at progress 2, so it can be restarted after a failure.
    /// </summary>
    public void setRestartState()
    {
        game.logicMode.gasChaseEnable = true;
        game.logicMode.gasChaseProgress = 2;
    }

    /// <summary>
    /// Pays the chase and tie-up bonuses, delayed 0.3 s and without the record splash, then lists
    /// the totals rows. A bonus stays 0 when its phase was never reached, and this runs on failure
    /// as well as success.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        addModeScore(chaseBonus + tieUpBonus, 0.3, false);
        game.showTotalsMode.addModeTotal("NIGHT CHASE", "CHASE BONUS", game.convertScore(chaseBonus), modeStatus);
        game.showTotalsMode.addModeTotal("NIGHT CHASE", "TIE UP BONUS", game.convertScore(tieUpBonus), modeStatus);
        game.showTotalsMode.addModeTotal("NIGHT CHASE", "JACKPOTS", game.convertScore(jackpotTotal), modeStatus);
        game.showTotalsMode.addModeTotal("NIGHT CHASE", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Tears the mode down. It saves a beaten record, clears the display and all delays under this
    /// mode's name and "music", and turns off arrows 0 to 22. It dumps the grinder if a ball is on
    /// it and restores the door auto-kick and hook lock. Ending music and the ending LCD state are
    /// used only when progressEnable returns true and the game isn't tilted.
    /// </summary>
    public bool endGasChaseMode(bool resetDisplay)
    {
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
        delaySystem.cancel_delayed_mode(Name);
        delaySystem.cancel_delayed_mode("music");
        setEyeballs(false);
        game.logicMode.eyeBallsBuildSally = true;
        lightShowManager.stop_all();
        for (int theArrow=0; theArrow < 23; theArrow++)
        {
            game.arrows[theArrow].modeHandlerOff();
        }
        game.logicMode.grinderDisableTicks();
        if (game.logicMode.isGrinding)
        {
            game.display.Text("Ball on grinder, dumping...");
            game.logicMode.dumpGrinder(true);
        }
        else
        {
            game.logicMode.grinderDisable();
        }
        game.doorMode.doorScoopAutoKick = true;
        game.hookLockMode.captiveBallHookAdvance(true);
        game.hookLockMode.hookLockPause(false);

        // The hook lock is reset only when another multiball stacked on this one after play
        // reached phase 3.
        if (chasePhase > 2 && MBstackedOnThis)
        {
            game.hookLockMode.resetHookLock();
        }

        game.logicMode.unpauseSelection();
        if (game.logicMode.progressEnable() && !game.tiltmode.tilted)
        {
            audioHelper.playMusicChannel("gasNight_ramp_4", 0.25f);
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.logicMode.update_lamps();
        modestarted = false;
        game.addToTerminateList(Name);
        return true;
    }

    /// <summary>
    /// A tilt always counts as a loss; otherwise the mode is won once any jackpot has been
    /// collected, so success depends on reaching multiball and scoring there.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted)
        {
            return false;
        }
        bool wonBool = false;

        if (jackpotsCollected > 0)
        {
            wonBool = true;
            game.logicMode.modeCompletedCheck();
        }
        return wonBool;
    }

    /// <summary>
    /// Used when a timer runs out, at the end of the final multiball and on tilt. On a win it
    /// records the win and shows the totals; on a loss it keeps the mode restartable and shows
    /// totals unless tilted, with failReason as the status.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endGasChaseMode(false);
        }
        else
        {
            setRestartState();
            if (!game.tiltmode.tilted)
            {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);
            }
            endGasChaseMode(false);
        }
    }

    /// <summary>
    /// Same outcome logic as checkWinCondition, but totals are queued without runModeTotals, and
    /// tilts still add totals.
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
        
        endGasChaseMode(false);
        return true;
    }

    /// <summary>
    /// Only the end of the final phase 4 multiball ends the mode; balls lost during phase 3 don't.
    /// </summary>
    public bool evt_MBover()
    {
        if (chasePhase == 4)
        {
            checkWinCondition();
        }
        return true;
    }

    /// <summary>
    /// Each drain during the multiball save lowers jackpotBonus by 50000 while it is positive;
    /// starting at 500000, ten drains bring it to 0. The splash is shown only when the video call
    /// returns true.
    /// </summary>
    public bool evt_MBdecrementDuringMBsave()
    {
        if (game.display.videoSplash("gasBallDecrement", 80, 0, false, true))
        {
            audioHelper.playSFX("gasBallDecrement", -1, false, 1f, 0.5f);
            game.display.splashTextChunky("mutantX1", game.TCMred, game.TCMblack, 0f, 10,
                "JACKPOT BONUS", 640, 470, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("mutantX2", game.TCMred, game.TCMblack, 0f, 10,
                "LOWERS BY " + game.convertScore(jackpotBonusDecBy), 640, 590, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(game, "mutantX2", "chunky", 640, 590,
                4, 4, "shake", "single"), "splash");
        }
        audioHelper.playSFX("wrong_path", -1, false, 1f, 0.5f);
        if (jackpotBonus > 0)
        {
            jackpotBonus -= 50000;
            updateMBtext1();
        }
        return true;
    }

    /// <summary>
    /// modeWasWon returns false while tilted, so a tilt always takes the restart path without
    /// showing totals.
    /// </summary>
    public bool evt_tilt()
    {
        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, () =>
        {
            update_display();
        });
        return true;
    }

    /// <summary>
    /// Rewrites the text elements created by drawTimer; it must follow a drawTimer call so
    /// phase_name_global names an existing element.
    /// </summary>
    public void updateTimerText()
    {
        StringBuilder bonusString = new StringBuilder("PHASE " + chasePhase + " BONUS: ");
        bonusString.Append(game.convertScore(phaseBonus));
        game.display.update_chunky_text(phase_name_global, bonusString.ToString());

        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    /// <summary>
    /// Fills the two multiball text elements, using "SECOND" for exactly 1 and "SECONDS" otherwise.
    /// </summary>
    public void updateMBtext1()
    {
        StringBuilder mbJPboostString = new StringBuilder("JACKPOT BONUS: ");
        mbJPboostString.Append(game.convertScore(jackpotBonus));
        game.display.update_chunky_text("jackpotBonusText", mbJPboostString.ToString());
        StringBuilder mbJPboostStringB = new StringBuilder("FOR ");
        mbJPboostStringB.Append(secondsCounterMB.ToString());
        if (secondsCounterMB == 1)
        {
            mbJPboostStringB.Append(" SECOND");
        }
        else
        {
            mbJPboostStringB.Append(" SECONDS");
        }
        game.display.update_chunky_text("MBpromptB", mbJPboostStringB.ToString());
    }

    /// <summary>
    /// Draws the phase 1 page queued by update_display as "gasChasePhase1_promptA": the timer with
    /// the speed boost line, the shot instruction and chase progress as "CHASE VICTIM n/target".
    /// </summary>
    public bool dis_gasChasePhase1_promptA()
    {
        drawTimer(true, "phase1A");
        game.display.baseTextChunky("gasChasePhase1A", game.TCMoffwhite, game.TCMblack, -10, 0f, 10,
                "WHITE SHOTS", 640, 350, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1A", "chunky", 640, 350,
            630, 650, "hori", "single"), "base");

        StringBuilder cvString = new StringBuilder("CHASE VICTIM ");
        cvString.Append(chaseProgress);
        cvString.Append("/");
        cvString.Append(chaseTarget);
        game.display.baseTextChunky("gasChasePhase2A", game.arrowColorBlue, game.TCMblack, -10, 0f, 10, cvString.ToString(), 
            640, 460, 0, "TCM_1", "center");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Second phase 1 page: arrows at both sides pointing to the build shots and the next build
    /// amount.
    /// </summary>
    public bool dis_gasChasePhase1_promptB()
    {
        drawTimer(true, "phase1B");
        game.display.arrowLCD("yellowArrow", 100, 400, 10f, 2, 0, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1180, 400, -10f, 2, 0, 100, "blackArrow");

        StringBuilder njBoostString = new StringBuilder("NEXT JACKPOT BOOST: ");
        njBoostString.Append(game.convertScore(nextJackpotBoost));
        game.display.baseTextChunky("gasChasePhaseXB", game.TCMyellow, game.TCMblack, -10, 0f, 6,
               njBoostString.ToString(), 640, 360, 0, "TCM_1", "center");
        
        game.display.baseTextChunky("gasChasePhase1B", game.TCMyellow, game.TCMblack, -10, 0f, 8,
            "LOOP BUILDS JACKPOT", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1B", "chunky", 640, 460,
            620, 660, "hori", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Door-stage page for phase 1, used while doorModeState is 1; the timer is drawn without the
    /// boost line.
    /// </summary>
    public bool dis_gasChasePhase1_promptA_D()
    {
        drawTimer(false, "phase1AD");
        game.display.arrowLCD("whiteArrow", 640, 320, 0f, 2, 0, 100, "blackArrow");
        game.display.baseTextChunky("gasChasePhase1", game.TCMoffwhite, game.TCMblack, -10, 0f, 8,
            "DOOR ENTERS GAS STATION", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460,
            455, 465, "vert", "single"), "base");
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Second door-stage page for phase 1, pointing at the build shots.
    /// </summary>
    public bool dis_gasChasePhase1_promptB_D()
    {
        drawTimer(false, "phase1BD");
        game.display.arrowLCD("yellowArrow", 150, 320, 10f, 2, 0, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1130, 320, -10f, 2, 0, 100, "blackArrow");
        game.display.baseTextChunky("gasChasePhase1", game.TCMyellow, game.TCMblack, -10, 0f, 8,
            "YELLOW SHOTS BUILD JACKPOT", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460,
            620, 660, "hori", "single"), "base");
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Draws a blue arrow only for slots still in state 1, so tied slots disappear when the display
    /// is rebuilt after each tie.
    /// </summary>
    public bool dis_gasChasePhase2_promptA()
    {
        drawTimer(true, "phase2A");

        for (int t = 0; t < 6; t++)
        {
            if (tiedUpState[t] == 1)
            {
                game.display.arrowLCD("blueArrow", LCDArrowLocX[t], LCDArrowLocY[t] + 25, tiedUpAngle[t], 2, 0, 100, "blackArrow");
            }
        }
        game.display.baseTextChunky("gasChasePhase1A", game.arrowColorBlue, game.TCMblack, -10, 0f, 8,
             "BLUE SHOTS", 640, 400, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1A", "chunky", 640, 400,
            630, 650, "hori", "single"), "base");

        game.display.baseTextChunky("gasChasePhase2A", game.arrowColorModeActive, game.TCMblack, -10, 0f, 8,
            "TIE UP SALLY", 640, 485, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase2A", "chunky", 640, 485,
            3, 3, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Second phase 2 page, steeper side arrows pointing at the build shots.
    /// </summary>
    public bool dis_gasChasePhase2_promptB()
    {
        drawTimer(true, "phase2B");
        game.display.arrowLCD("yellowArrow", 100, 400, 45f, 2, 0, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1180, 400, -45f, 2, 0, 100, "blackArrow");

        StringBuilder njBoostString = new StringBuilder("NEXT JACKPOT BOOST: ");
        njBoostString.Append(game.convertScore(nextJackpotBoost));
        game.display.baseTextChunky("gasChasePhaseXB", game.TCMyellow, game.TCMblack, -10, 0f, 6,
               njBoostString.ToString(), 640, 360, 0, "TCM_1", "center");

        game.display.baseTextChunky("gasChasePhase1B", game.TCMyellow, game.TCMblack, -10, 0f, 8,
            "LOOP BUILDS JACKPOT", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1B", "chunky", 640, 460,
            620, 660, "hori", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Door-stage page for phase 2, pointing at the door that starts the multiball.
    /// </summary>
    public bool dis_gasChasePhase2_promptA_D()
    {
        drawTimer(false, "phase2AD");
        game.display.arrowLCD("whiteArrow", 640, 300, 0f, 2, 0, 100, "blackArrow");
        game.display.baseTextChunky("gasChasePhase1", game.TCMoffwhite, game.TCMblack, -10, 0f, 8,
            "DOOR STARTS MULTIBALL", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460,
            455, 465, "vert", "single"), "base");
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Second door-stage page for phase 2, pointing at the build shots.
    /// </summary>
    public bool dis_gasChasePhase2_promptB_D()
    {
        drawTimer(false, "phase2BD");
        game.display.arrowLCD("yellowArrow", 150, 320, 10f, 2, 0, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1130, 320, -10f, 2, 0, 100, "blackArrow");
        game.display.baseTextChunky("gasChasePhase1", game.TCMyellow, game.TCMblack, -10, 0f, 8,
            "YELLOW SHOTS BUILD JACKPOT", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460,
            620, 660, "hori", "single"), "base");
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Creates the bonus and countdown text elements with blank text, then fills them through
    /// updateMBtext1, which updates elements by name and so needs them to exist.
    /// </summary>
    public bool dis_gasChase_MB_prompt_A()
    {
        game.display.baseTextChunky("jackpotBonusText", game.TCMyellow, game.TCMblack, -10, 0f, 6,
               " ", 640, 80, 0, "TCM_1", "center");
        
        game.display.baseTextChunky("MBpromptA", game.TCMoffwhite, game.TCMblack, -10, 0f, 8,
            "ETERNAL MULTIBALL", 640, 380, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptA", "chunky", 640, 380, 
            635, 645, "hori", "single"), "base");

        game.display.baseTextChunky("MBpromptB", game.TCMoffwhite, game.TCMblack, -10, 0f, 9,
            " ", 640, 480, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptB", "chunky", 640, 480,
            3, 3, "shake", "single"), "base");
        updateMBtext1();

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Second phase 3 page: the colour key for jackpots and the super jackpot, with the same bonus
    /// elements recreated and filled.
    /// </summary>
    public bool dis_gasChase_MB_prompt_B()
    {
        game.display.baseTextChunky("jackpotBonusText", game.TCMyellow, game.TCMblack, -10, 0f, 6,
               " ", 640, 80, 0, "TCM_1", "center");

        game.display.baseTextChunky("MBpromptX", game.TCMred, game.TCMblack, -10, 0f, 9,
            "RED SCORES JACKPOTS", 640, 380, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptX", "chunky", 640, 380,
            3, 3, "shake", "single"), "base");

        game.display.baseTextChunky("MBpromptY", game.TCMmagenta, game.TCMblack, -10, 0f, 9,
            "MAGENTA SCORES SUPER", 640, 480, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptY", "chunky", 640, 480,
            3, 3, "shake", "single"), "base");
        updateMBtext1();

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Phase 4 page; no countdown is drawn because the bonus timer has run out.
    /// </summary>
    public bool dis_gasChase_MB_prompt_C()
    {
        game.display.baseTextChunky("MBpromptXXX", game.TCMyellow, game.TCMblack, -10, 0f, 7,
            "DOUBLE JACKPOTS ACTIVE", 640, 80, 4, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptXXX", "chunky", 640, 80, 
            630, 650, "hori", "single"), "base");

        game.display.baseTextChunky("MBpromptFinalX", game.TCMred, game.TCMblack, -10, 0f, 10,
            "RED SCORES JACKPOTS", 640, 480, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptFinalX", "chunky", 640, 480,
            5, 5, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Second phase 4 page, naming the super jackpot colour.
    /// </summary>
    public bool dis_gasChase_MB_prompt_D()
    {
        game.display.baseTextChunky("MBpromptYYY", game.TCMyellow, game.TCMblack, -10, 0f, 7,
            "DOUBLE JACKPOTS ACTIVE", 640, 80, 4, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptYYY", "chunky", 640, 80,
            630, 650, "hori", "single"), "base");

        game.display.baseTextChunky("MBpromptFinalY", game.TCMmagenta, game.TCMblack, -10, 0f, 10,
            "MAGENTA SCORES SUPER", 640, 480, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "MBpromptFinalY", "chunky", 640, 480,
            5, 5, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Draws the phase bonus line and the two timer numbers, and records phase_name so
    /// updateTimerText can refresh that element each second. The speed boost line appears only when
    /// drawBoost is set and a booster is active.
    /// </summary>
    public void drawTimer(bool drawBoost = false, string phase_name = "next_phase_bonus")
    {
        StringBuilder bonusString = new StringBuilder("PHASE " + chasePhase + " BONUS: ");
        bonusString.Append(game.convertScore(phaseBonus));
        game.display.baseTextChunky(phase_name, game.TCMyellow, game.TCMblack, -10, 0f, 6,
               bonusString.ToString(), 640, 80, 0, "TCM_1", "center");

        phase_name_global = phase_name;
        if (game.logicMode.modSpeedBooster > 0 & drawBoost)
        {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0f, 5,
               "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8,
            secondsCounter.ToString(), 85, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8,
            secondsCounter.ToString(), 1195, 80, 0, "TCM_1", "center");

        updateTimerText();
    }

    /// <summary>
    /// Clears and rebuilds the display list from chasePhase, picking the door-stage pages while
    /// doorModeState is 1 in phases 0 to 2. Phase start methods must set the phase and door state
    /// before calling this.
    /// </summary>
    public void update_display()
    {
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
        game.displayUpdateTimeCheck();
        switch (chasePhase)
        {
            case 0:
            case 1:
                if (doorModeState != 1)
                {
                    game.displaylist.addDisplayList("gasChasePhase1_promptA");
                    game.displaylist.addDisplayList("gasChasePhase1_promptB");
                }
                else
                {
                    game.displaylist.addDisplayList("gasChasePhase1_promptA_D");
                    game.displaylist.addDisplayList("gasChasePhase1_promptB_D");
                }
                game.displaylist.runDisplayList();
                break;
            case 2:
                if (doorModeState != 1)
                {
                    game.displaylist.addDisplayList("gasChasePhase2_promptA");
                    game.displaylist.addDisplayList("gasChasePhase2_promptB");
                }
                else
                {
                    game.displaylist.addDisplayList("gasChasePhase2_promptA_D");
                    game.displaylist.addDisplayList("gasChasePhase2_promptB_D");
                }
                game.displaylist.runDisplayList();
                break;
            case 3:
                game.displaylist.addDisplayList("gasChase_MB_prompt_A");
                game.displaylist.addDisplayList("gasChase_MB_prompt_B");
                game.displaylist.runDisplayList();
                break;
            case 4:
                game.displaylist.addDisplayList("gasChase_MB_prompt_C");
                game.displaylist.addDisplayList("gasChase_MB_prompt_D");
                game.displaylist.runDisplayList();
                break;
        }
    }

    /// <summary>
    /// Applies the character multiplier only to modeTotalScore and the record check; game.addScore
    /// receives the raw points, and the raw value is returned. With a multiplier of 1.2, 250000
    /// points add 300000 to the mode total. The record splash fires once, on the first pass over
    /// the top score, unless canShowRecord is false.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        int newScore = (int)(points * thisCharMux);

        modeTotalScore += newScore;
        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord) game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }
        game.addScore(points, theDelay, false);

        return points;
    }

    public bool evt_resume_game()
    {
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    public bool evt_update_all_displays()
    {
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    /// <summary>
    /// Phases 0 and 1 share the chase screen, and phases 3 and 4 share the jackpot screen.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (chasePhase)
        {
            case 0:
            case 1: updateNightChaseInfoPhase1(); break;
            case 2: updateNightChaseInfoPhase2(); break;
            case 3:
            case 4: updateNightChaseInfoPhase3(); break;
        }
        return true;
    }

    /// <summary>
    /// Adds time to secondsCounter in every phase except 3, whose bonus timer is secondsCounterMB
    /// and is left unchanged.
    /// </summary>
    public bool evt_addTimeToModes()
    {
        if (chasePhase != 3)
        {
            secondsCounter += 23;
            game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center", -5);
        }
        return true;
    }
}
