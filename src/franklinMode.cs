/*
 * Runs a two-phase pinball mode. In phase 1 a light sweep moves back and forth across six paths;
 * when it passes Franklin's hidden path, that path's arrow turns blue and a countdown starts.
 * Hitting the path counts a stalk, grows the jackpot and picks a new path, and too many unhit
 * passes move the path instead. The last stalk is fixed on path 1 with the grinder diverter
 * enabled, and the divert it triggers leads through a shutdown sequence into phase 10, a
 * multiball. In multiball, randomly lit red shots each pay the jackpot, and clearing a set lights
 * a new one plus a door shot that adds a ball and a shot. Every step is chained through delays
 * named with this mode, so cancel_delayed_mode stops the whole chain at once.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UltimatePinballAPI;
using System;

public class franklinMode : Mode
{
    private pinballController game;
    private string player_name;
    /// <summary>
    /// Record entry for this mode. Its holder and score seed modeTopName and modeTopScore, and
    /// endFranklinMode writes it back only when modeScoreBeatFlag is set.
    /// </summary>
    private mode_score modeScoreObject;
    private string winStatusString;

    /// <summary>
    /// Set the first time modeTotalScore passes the stored top score. After that, modeTopScore
    /// follows the running total and modeTopName reads YOU.
    /// </summary>
    private bool modeScoreBeatFlag;
    private string modeTopName;
    private long modeTopScore;
    /// <summary>
    /// Sum of all scaled points given through addModeScore, including the bonuses that
    /// sendModeTotals adds at the end.
    /// </summary>
    private int modeTotalScore;

    /// <summary>
    /// True from construction until endFranklinMode. The resume and display refresh events redraw
    /// only while it is set.
    /// </summary>
    public bool modestarted = false;

    /// <summary>
    /// 1 during the search phase and 10 from the multiball show on. Event handlers check it so each
    /// acts only in its own phase.
    /// </summary>
    public int franklinPhase = 0;

    /// <summary>
    /// Screen X positions for the arrow drawn over each of the six paths, indexed like
    /// franklinSlotLoc.
    /// </summary>
    int[] LCDArrowLocX = new int[] { 140, 340, 540, 740, 940, 1140 };
    /// <summary>
    /// Y positions and angles used for the red slice arrows. drawFrankArrow uses the X and angle
    /// tables with a fixed Y of 275.
    /// </summary>
    int[] LCDArrowLocY = new int[] {  250,  240,  230,  230,  240,  250 };
    float[] stalkArrowAngle = new float[] { 14f, 12f, 10f, -10f, -12f, -14f };

    /// <summary>
    /// Maps path index 0..5 to the playfield arrow index used with game.arrows. For example, path 2
    /// is arrow 9 and path 3 is arrow 11.
    /// </summary>
    int[] franklinSlotLoc = new int[] { 0, 1, 9, 11, 2, 3 };
    /// <summary>
    /// Per-path index into game.lightShows.cookZoom, played when the door lights a new slice shot.
    /// </summary>
    int[] sliceZoomShot = new int[] { 0, 1, 2, 4, 5, 6 };

    int redShot = 0;

    /// <summary>
    /// Tick counter for the phase 1 countdown: 50 ticks make one second. It is set to -50 whenever
    /// the timer reloads, so the first second takes 100 ticks.
    /// </summary>
    int secondsTick = 0;

    /// <summary>
    /// Path pool for every stalk but the last. It holds all paths except 1, which newFranklinSpot
    /// keeps for the final stalk, and it is shuffled and walked by nextRandom.
    /// </summary>
    public List<int> chaseShots = new List<int> { 0, 2, 3, 4, 5 };
    public int nextRandom = 0;
    /// <summary>
    /// Six entries, one per path, rebuilt by newSliceSort. franklinSliceJackpot writes 10 into the
    /// slot it clears.
    /// </summary>
    public List<byte> sliceShots = new List<byte>();  // byte interpretations. 0 no shot, 1 shot is lit, 10 shot made.



    /// <summary>
    /// Alternates between 1 and 2 to pick the jackpot video and the splatter light show.
    /// </summary>
    int jackpotClip = 1;
    int ballsAddedCount = 0;
    /// <summary>
    /// Starts at 500000 and grows only in phase 1, by each stalk's points plus 12500 per second
    /// left on the timer. Phase 10 pays it unchanged on every slice.
    /// </summary>
    int franklin_JackpotValue = 500000;
    /// <summary>
    /// Gains 10000 per remaining second at each stalk and is paid once, in sendModeTotals.
    /// </summary>
    int frankSpeedBonus = 0;
    int frankJackpotTotal = 0;

    /// <summary>
    /// Direction of the current sweep: true runs from path 0 up to 5, false from 5 down to 0.
    /// spawnFlashlight flips it before each pass, so passes alternate.
    /// </summary>
    private bool sweepDirection = true;
    private int sweepSlot = 0;
    /// <summary>
    /// Passes left before Franklin moves. It is set by resetSweepCount and counted down once per
    /// pass in startSweep.
    /// </summary>
    private int sweepsTilMove = 0;
    /// <summary>
    /// Ticks left before the blinking blue arrow set in sweepStep settles to solid low blue. 0
    /// means no reveal is pending.
    /// </summary>
    private int sweepTimer = 0;
    /// <summary>
    /// Seconds left on the current path, reloaded from secondsStart at the phase start and after
    /// each stalk.
    /// </summary>
    private int secondsCounter = 0;
    private int secondsStart = 0;
    /// <summary>
    /// Set once the sweep has revealed the current path. The countdown runs only while it is set,
    /// and a move clears it until the next reveal.
    /// </summary>
    private bool pathActive = false;

    /// <summary>
    /// Franklin's current path, 0..5. It indexes franklinSlotLoc and the LCD arrow tables, and
    /// checkChaseShot compares the shot id against it.
    /// </summary>
    private int chasePath = 0;
    /// <summary>
    /// Stalks still needed. At 1 the path is fixed to path 1. When a stalk brings it to 0, the mode
    /// waits for the grinder divert.
    /// </summary>
    private int chaseShotsLeft = 0;
    private int chaseShotsMade = 0;
    /// <summary>
    /// Cursor into chaseVoice3, a shuffled list of five speech takes used from the third stalk on.
    /// No take repeats until all five have played.
    /// </summary>
    private int chaseVoice3Index = 0;
    List<int> chaseVoice3 = new List<int>();
    /// <summary>
    /// Leaf footstep level, 1..3. It picks the leafSteps clip, scales its volume, and rises by one
    /// per stalk.
    /// </summary>
    int leafSpeed = 1;

    /// <summary>
    /// Number of red shots lit by the next newSliceSort. It starts at 2 in multiball, grows with
    /// each door add, and drops by one per lost multiball ball, but never below 2.
    /// </summary>
    int totalSliceCount = 0;
    /// <summary>
    /// Red shots in the current set, including any the door added. The set is done when this many
    /// entries are marked 10.
    /// </summary>
    int currentSliceCount = 0;
    /// <summary>
    /// Alternates which end addSliceShot_ViaDoor searches from for an unlit slot.
    /// </summary>
    bool sliceAddDirection = true;
    /// <summary>
    /// Set when multiball starts. From then on, modeWasWon treats any ending as a win unless the
    /// game is tilted.
    /// </summary>
    bool consideredWin = false;
    /// <summary>
    /// True while the door shot is lit. update_display then shows the door screen first.
    /// </summary>
    bool doorAddsShot = false;

    int secondsPerMove = 0;

    public List<string> chaseClips = new List<string>();
    int chaseClipIndex = 0;

    /// <summary>
    /// Counter for the yell at the middle of the sweep. The value -2, set again on each move, makes
    /// the first yell wait five passes of path 3; after that one plays every third pass.
    /// </summary>
    private int yellGap = -2;

    /// <summary>
    /// Set when the final stalk is made, so the next grinder divert ends the search phase.
    /// evt_grindDiverted clears it.
    /// </summary>
    bool waitForDivert = false;

    /// <summary>
    /// Set by franklinBigShow so the next grinder exit starts multiball with one added ball. It is
    /// cleared once used.
    /// </summary>
    bool grindExitToMB = false;

    /// <summary>
    /// Score multiplier applied by addModeScore. It stays 1.0 unless the player's character is
    /// leatherface.
    /// </summary>
    float leatherMux = 1.0f;

    /// <summary>
    /// Status passed to the totals screen on a loss. It switches from the search hint to the
    /// jackpot hint once multiball starts.
    /// </summary>
    string failReason = "FIND AND MAKE BLUE SHOTS";

    private int shakesLeft;

    /// <summary>
    /// Builds a fresh run of the mode and enters phase 1 at once. It pauses selection, hook lock,
    /// combos, grinder and progress, closes the door and clears every arrow so only this mode's
    /// shots respond.
    /// </summary>
    public franklinMode(pinballController game)
        : base(game, 100, "franklinMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        modeScoreObject = highscoreHandler.getModeScoreObject("FRANKLIN");

        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.franklinWins;

        game.logicMode.franklinActive = 1;

        rgbMode.sendCommand("topper", "killall");
        rgbMode.sendCommand("speakers", "killall");

        this.game = game;
        modestarted = true;

        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);

        audioHelper.fadeStop();

        game.logicMode.pauseSelection();

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        this.game.logicMode.combo_settings(false, false);

        game.hookLockMode.hookLockPause(true);

        this.game.logicMode.grinderDisable();
        game.logicMode.progressDisable();

        clearArrows();

        this.game.doorMode.changeDoor("closed", true);
        pinAPI.led_color("door_mode_square", 255, 0, 0, 1, true);
        game.logicMode.update_lamps();

        // Example: 1 win and 1 speed booster gives 3 + 1 - 1 = 3 stalks. Each booster level
        // removes one stalk, and each win adds one.
        chaseShotsLeft = 3 + game.logicMode.franklinWins - game.logicMode.modSpeedBooster;
        leafSpeed = 1;
        // Example: 4 wins gives 11. From 9 wins on, the value stays 6.
        secondsPerMove = 15 - game.logicMode.franklinWins;
        if (secondsPerMove < 6)
        {
            secondsPerMove = 6;
        }

        // Speech take ids 0..4 for the third and later stalks, shuffled once so their order
        // differs per run.
        chaseVoice3.Add(0);
        chaseVoice3.Add(1);
        chaseVoice3.Add(2);
        chaseVoice3.Add(3);
        chaseVoice3.Add(4);
        chaseVoice3.Shuffle();
        chaseVoice3Index = 0;

        chaseShotsMade = 0;

        sweepDirection = true;

        // Randomise the path order; nextRandom starts again at the front.
        chaseShots.Shuffle();
        nextRandom = 0;

        // Start value of each path's countdown, derived from franklinWins by calculateSeconds.
        secondsStart = game.calculateSeconds(70, game.logicMode.franklinWins, 5, 30);

        chaseClips.Add("franklin_chase_0");
        chaseClips.Add("franklin_chase_1");
        chaseClips.Add("franklin_chase_2");
        
        franklinPhase1start();
    }

    /// <summary>
    /// Status screen text for the search phase, rebuilt from the current score and record on each
    /// refresh event.
    /// </summary>
    public void updateFranklinInfoPhase1() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("FRANKLIN", winStatusString);
        game.statusmode.addInfoDetail(1, "LOOK FOR BLUE SHOTS", InfoDetail.ROW, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0);
	    game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0);
    }

    /// <summary>
    /// Status screen text for the multiball phase, with the same score and record rows as phase 1.
    /// </summary>
    public void updateFranklinInfoPhase2() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("FRANKLIN", winStatusString);
        game.statusmode.addInfoDetail(2, "CLEAR JACPOTS LITE ADD-A-BALL", InfoDetail.ROW, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0);
	    game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0);
    }

    /// <summary>
    /// Called every tick. First it finishes a reveal: when sweepTimer runs out, the current path's
    /// arrow is registered again as solid low blue with the same checkChaseShot handler, so the
    /// path stays shootable after the blink. Then, in phase 1, it runs the countdown.
    /// </summary>
    public override void mode_tick()
    {
        if (sweepTimer > 0) {
            sweepTimer--;
            if (sweepTimer == 0) {
                this.game.arrows[franklinSlotLoc[chasePath]].modeHandler(game.arrowLowBlue, "solid", 0, delegate (int whichShot, int unusedA, int unusedB) {
                    checkChaseShot(whichShot);
                }, true, chasePath);
                game.display.clearArrowsLCD();
            }
        }

        if (franklinPhase == 1) {
            // The timer runs only while the path is revealed and both game flags allow counting.
            if ((pathActive) && (game.countSeconds) && (game.flipperAllowCounter)) {
                secondsTick++;

                if (secondsTick == 50) {
                    secondsTick = 0;
                    secondsCounter--;
                    // Example: from 20 the timers show 20 down to 0, and the next second makes it
                    // -1 and ends the mode. consideredWin is still false in phase 1, so this
                    // always ends as a loss.
                    if (secondsCounter < 0) {
                        checkWinCondition();
                        return;
                    }
                    audioHelper.countdown(secondsCounter, 10, true);
                    updateTimerText();
                }
            }
        }
    }

    /// <summary>
    /// Enters the search phase. It plays the intro, applies the leatherface bonus, loads the
    /// countdown and picks the first path, then starts the first sweep 7 seconds later, after the
    /// intro video and splash.
    /// </summary>
    public void franklinPhase1start()
    {
        franklinPhase = 1;
        
        audioHelper.fadeMusicChannelOut(1.0f);

        game.doorMode.doorScoopAutoKick = true;

        game.display.videoSplash("franklinModeStart", 100, 0.25f);
        audioHelper.playSFX("franklinModeStart", -1, false);

        if (game.logicMode.getCharacter() == "leatherface") {
            // Example: 0 leatherface wins gives a boost of 0.1, so leatherMux is 1.1 and the
            // splash reads +10%.
            float boost = 0.1f * (game.logicMode.leatherfaceWins + 1);
            leatherMux = 1.0f + boost;
            int percent = (int)(boost * 100);
            game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0, 8, "LEATHERFACE", 640, 540, 0, 3.5, 1999, "center", -5);
            StringBuilder percTxt = new StringBuilder(percent.ToString());
            percTxt.Append("%");
            game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + percTxt.ToString(), 640, 630, 4, 3.5, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + percTxt.ToString());
        }

        delaySystem.delay ("musicENVstart", this.Name, 4, delegate () {
            audioHelper.playMusicChannel("franklin_env_m", 1, 1, true);
        });

        delaySystem.delay("startSplashWait", this.Name, 5.5, delegate () {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
        });

        // The first path is picked before any sweep, so sweepStep has a path to reveal.
        resetSweepCount();
        newFranklinSpot();
        
        delaySystem.delay("sweepStepB", this.Name, 7.0f, delegate () {
            startSweep(true);
        });
        game.doorMode.rearScoopTimer(6, true, true);

        // The timer value is set now but counts only once the sweep reveals the path.
        secondsCounter = secondsStart;
        secondsTick = -50;

        mainLightKit();

        updateFranklinInfoPhase1();
    }

    /// <summary>
    /// Search-phase light kit: topper off and a dim blue speaker fade. The same settings are
    /// restored 7 seconds after each stalk.
    /// </summary>
    public void mainLightKit() {
        rgbMode.setAll("topper", game.kitOff);
        rgbMode.setFade("speakers", 2, true, new Color32(0, 0, 64, 255), game.kitOff);
    }
    /// <summary>
    /// Multiball light kit. franklinSliceJackpot runs show 17 again 1.75 seconds after each jackpot
    /// flash.
    /// </summary>
    public void MBLightKit() {
        rgbMode.runShow(17, true, false, true, true, true);
        rgbMode.setFade("speakers", 25, true, game.kitBlue, game.kitOff);
    }

    /// <summary>
    /// Called 2 seconds after a stalk to fade out the stalkShot ambience and bring the music back
    /// up from the 0.05 level it was lowered to.
    /// </summary>
    public void fadeOutIncidental() {
        audioHelper.fadeAmbienceChannelOut(4.0f);
        audioHelper.fadeMusicChannelTo(1.0f, 4.0f);
    }

    

    /// <summary>
    /// Starts one pass of the light sweep. Each call counts a pass toward moving Franklin; once
    /// sweepsTilMove drops below 1, the path moves, the countdown pauses and the next pass starts
    /// after 3 seconds. On the final stalk (path 1) passes are not counted, so that path never
    /// moves.
    /// </summary>
    public void startSweep(bool newLeafs = false)
    {
        if (newLeafs) {
            newLeafsSounds();
            this.game.doorMode.leatherfaceSpin (1, (UnityEngine.Random.Range (0, 10) > 5));
        }

        if (chasePath == 1) {
            spawnFlashlight();
            return;
        }

        sweepsTilMove --;
        if (sweepsTilMove < 1) {
            pathActive = false;
            newLeafsSounds();
            newFranklinSpot();
            resetSweepCount();
            game.display.videoSplash("franklinNewPath", 100, 0f);
            audioHelper.playSFX("double_timeout", -1, false);
            game.display.splashTextChunky("promptx", game.TCMoffwhite, game.TCMblack, 0, 12, "FRANKLIN MOVED!", 640, 600, 2, 0.0, 1999, "center", -5);
            rgbMode.setAll("topper", game.kitOff);

            yellGap = -2;
            // With countdown voice on, the complaint plays only while more than 16 seconds remain.
            // With it off, the complaint always plays.
            if (game.countdownVoiceEnable)
            {
                if (secondsCounter > 16)
                {
                    // Play full franklin hunt complaints
                    delaySystem.delay("franklin_timeout_", this.Name, 0.6, delegate () {
                        audioHelper.speechRange("franklin_timeout_", 4);
                    });
                }
            } else {
                // Play full franklin hunt complaints
                delaySystem.delay("franklin_timeout_", this.Name, 0.6, delegate () {
                    audioHelper.speechRange("franklin_timeout_", 4);
                });
            }

            delaySystem.delay("sweepStep", this.Name, 3.0f, delegate () {
                spawnFlashlight();
            });
            return;
        }
        spawnFlashlight();
    }

    /// <summary>
    /// Example: 0 wins gives 6 passes, and 3 or more wins are clamped to 3.
    /// </summary>
    public void resetSweepCount() {
        sweepsTilMove = 6 - game.logicMode.franklinWins;
        if (sweepsTilMove < 3) {
            sweepsTilMove = 3;
        }
    }


    /// <summary>
    /// Example: leafSpeed 2 plays leafSteps2 on channel 8 at volume 0.66. correctFrankPath stops
    /// channel 8 on a hit.
    /// </summary>
    public void newLeafsSounds() {
        StringBuilder sfxSel = new StringBuilder("leafSteps");
            sfxSel.Append(leafSpeed.ToString());
        audioHelper.playSFX(sfxSel.ToString(), 8, false, 0.33f * leafSpeed);
    }

    /// <summary>
    /// Flips the sweep direction and puts the light at the matching end. Because sweepDirection
    /// starts true, the first pass of the mode runs from path 5 down to 0. The first step follows
    /// 0.16 seconds later.
    /// </summary>
    public void spawnFlashlight() {
        sweepDirection = !sweepDirection;

        if (!sweepDirection) {
            sweepSlot = 5;
            game.lightShows.frank_rightLeft.play(2);
        } else {
            sweepSlot = 0;
            game.lightShows.frank_leftRight.play(2);
        }


        delaySystem.delay("sweepStep", this.Name, 0.16f, delegate () {
            sweepStep();
        });
    }

    /// <summary>
    /// Chooses the next path. With one stalk left it is always path 1, with the grinder diverter
    /// enabled. Otherwise paths are dealt from the shuffled chaseShots. After the fifth is used,
    /// the pool is reshuffled, and if the new first entry equals the path just dealt it is skipped,
    /// so a new spot always differs from the last one.
    /// </summary>
    public void newFranklinSpot() {
        if (chaseShotsLeft == 1) {
            chasePath = 1;
            game.logicMode.grinderDiverterEnable = true;
            return;
        }

        chasePath = chaseShots[nextRandom];
        nextRandom++;

        if (nextRandom > 4) {
            nextRandom = 0;
            chaseShots.Shuffle();
            if (chaseShots[nextRandom] == chasePath) {
                nextRandom = nextRandom + 1;
            }
        }
    }

    /// <summary>
    /// Moves the light one path every 0.28 seconds. When it reaches Franklin's path, it reveals it:
    /// a blinking blue arrow, topper pixels, the LCD arrow, the running countdown and the 70-tick
    /// blink timer. After passing the last path it calls startSweep 1.5 seconds later for the next
    /// pass.
    /// </summary>
    public void sweepStep() {

        if (sweepSlot == chasePath) {
            pathActive = true;
            this.game.arrows[franklinSlotLoc[chasePath]].modeHandler(game.arrowColorBlue, "blinking", 4, delegate (int whichShot, int unusedA, int unusedB) {
                checkChaseShot(whichShot);
            }, true, chasePath);

            // Two adjacent pixels per path light on the first strip, and the mirrored pair lights
            // on a strip starting at pixel 14. Example: path 3 gives pixels 7 and 8, then 12 - 7 =
            // 5 gives 19 and 20. Path 0 gives 1, 2, 25 and 26.
            int pixel = (chasePath * 2) + 1;
            rgbMode.setAll("topper", game.kitOff);
            rgbMode.setPixel("topper", (byte)pixel, game.kitBlue);
            rgbMode.setPixel("topper", (byte)(pixel + 1), game.kitBlue);

            pixel = 12 - pixel;
            rgbMode.setPixel("topper", (byte)(pixel + 14), game.kitBlue);
            rgbMode.setPixel("topper", (byte)(pixel + 15), game.kitBlue);
                       

            game.display.clearArrowsLCD();           
            drawFrankArrow();

            sweepTimer = 70;
        }
        
        if (sweepSlot == 3) {
            // The post-increment compares the old value, so starting from 0 the yell plays on the
            // third pass through path 3 and then resets.
            if (yellGap++ == 2) {
                yellGap = 0;
                int which = UnityEngine.Random.Range(0, 3);
                audioHelper.playSFX("jerry_yell_" + which, -1, false);
            }
        }

        if (!sweepDirection) {
            sweepSlot--;
        } else {
            sweepSlot++;
        }
        
        
        // Past either end, the pass is over.
        if ((sweepSlot < 0) || (sweepSlot > 5)) {
            delaySystem.delay("startSweepAgain", this.Name, 1.5f, delegate () {
                startSweep();
            });
            return;
        }

        delaySystem.delay("sweepStepNext", this.Name, 0.28f, delegate () {
            sweepStep();
        });
    }

    /// <summary>
    /// Handler for the blue path arrows. A hit on Franklin's path counts as a stalk; any other id
    /// arriving here scores 10000 consolation points.
    /// </summary>
    public void checkChaseShot (int whichShot) {
        if (whichShot == chasePath) {
            correctFrankPath();
            return;
        }
        addModeScore(10000, 0);
    }

    /// <summary>
    /// Handles a made stalk. Cancelling all of this mode's delays stops the running sweep chain and
    /// any pending move, and the leaf sound on channel 8 is cut. If stalks remain, it pays, raises
    /// the jackpot, reloads the timer and restarts sweeping on a new path after 2 seconds. The last
    /// stalk pays the larger award and arms waitForDivert without restarting the sweep.
    /// </summary>
    public void correctFrankPath()
    {
        delaySystem.cancel_delayed_mode(this.Name);
        audioHelper.stopSFX(8);
        rgbMode.setFlash("topper", 2, 30, game.kitBlue);
        rgbMode.setFlash("speakers", 2, 30, game.kitBlue);

        chaseShotsLeft--;
        if (chaseShotsLeft > 0) {
            audioHelper.playAmbienceChannel("stalkShot", 0.25f, 1, true);
            audioHelper.fadeMusicChannelTo(0.05f, 0.25f);

            // Example with 0 wins and 20 seconds left: 250000 points, the jackpot grows by 250000
            // + 20 * 12500 = 500000, and the chase bonus grows by 200000.
            int points = 250000 * (game.logicMode.franklinWins + 1);

            game.display.videoSplash(chaseClips[chaseClipIndex], 100, 0f);
            audioHelper.playSFX("franklin_blue_shot", -1, false);
            // Cycles through the three chase clips in order.
            chaseClipIndex ++;
            if (chaseClipIndex > 2) {
                chaseClipIndex = 0;
            }

            game.display.splashTextChunky("promptA", game.TCMoffwhite, game.TCMblack, 0, 10, "CHASING THEM!", 640, 340, 0, 0.0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(game, "promptA", "chunky", 640, 340, 4, 4, "shake", "single"), "splash");
            game.display.splashTextChunky("promptB", game.TCMred, game.TCMblack, 0, 16, game.convertScore(points), 640, 480, 2, 0.0, 1999, "center", -5);
            addModeScore(points, 0, true);
                
            franklin_JackpotValue += points + (secondsCounter * 12500);
            frankSpeedBonus += secondsCounter * 10000;
            
            StringBuilder jVal = new StringBuilder("JACKPOT VALUE NOW: ");
            jVal.Append(game.convertScore(franklin_JackpotValue));

            game.display.splashTextChunky("promptC", game.TCMyellow, game.TCMblack, 0, 8, jVal.ToString(), 640, 625, 0, 0.0, 1999, "center", -5);

            secondsCounter = secondsStart;
            secondsTick = -50;

            delaySystem.delay("correctFrankPathBGupdateA", this.Name, 1, delegate () {
                update_display();
                game.display.clearArrowsLCD();
            });
            delaySystem.delay("correctFrankPathBGupdateB", this.Name, 2, delegate () {
                fadeOutIncidental();
            });

            leafSpeed ++;
            if (leafSpeed > 3) {
                leafSpeed = 3;
            }
        } else {
            // Example: 1 win pays 500000 * 2 = 1000000 before the leatherface multiplier.
            int points = 500000 * (game.logicMode.franklinWins + 1);
            addModeScore(points, 0, true);
            waitForDivert = true;

            delaySystem.delay("flashOvah", this.Name, 1.0f, delegate () {
                rgbMode.setAll("topper", game.kitOff);
                rgbMode.setAll("speakers", game.kitOff);
            });
            return;
        }

        delaySystem.delay("correctFrankPath2", this.Name, 2, delegate () {
            startSweep(true);
        });

        // Shares its name with the delay set at phase start. It returns the lights to the search
        // kit after the stalk flash.
        delaySystem.delay("sweepStepB", this.Name, 7.0f, delegate () {
            rgbMode.setAll("topper", game.kitOff);
            rgbMode.setFade("speakers", 2, true, new Color32(0, 0, 64, 255), game.kitOff);
        });

        // The first and second stalks each use their own speech range. The third and later walk
        // the shuffled chaseVoice3, wrapping after five.
        chaseShotsMade ++;

        switch (chaseShotsMade) {
            case 1:
                audioHelper.speechRange("franklin_path1_", 4);
                break;
            case 2:
                audioHelper.speechRange("franklin_path2_", 4);
                break;
            default:
                audioHelper.speechWhich("franklin_path3_", chaseVoice3[chaseVoice3Index]);
                chaseVoice3Index ++;
                if (chaseVoice3Index > 4) {
                    chaseVoice3Index = 0;
                }
                break;
        }
        
        // The new spot is picked after the decrement, so newFranklinSpot can see when only the
        // final stalk remains.
        resetSweepCount();
        newFranklinSpot();
    }


    /// <summary>
    /// Turns off the mode handlers of playfield arrows 0 through 13.
    /// </summary>
    public void clearArrows()
    {
        for (int i = 0; i < 14; i++) {
            this.game.arrows[i].modeHandlerOff(true);
        }
    }

    /// <summary>
    /// Acts only after the last stalk and returns false otherwise. The shutdown it starts leads to
    /// evt_shutdown_complete, which opens the multiball show.
    /// </summary>
    public bool evt_grindDiverted() {
        if (!waitForDivert) {
            return false;
        }

        waitForDivert = false;
        shutdown();
        return true;
    }

    /// <summary>
    /// Cancels this mode's delays before handing control to the shared shutdown sequence named
    /// franklinShutdown.
    /// </summary>
    public void shutdown () {
        
        delaySystem.cancel_delayed_mode(this.Name);
        game.logicMode.shutdown_start("franklinShutdown");
    }

    /// <summary>
    /// Acts once after franklinBigShow. It starts a multiball ball save, adds one ball and enables
    /// the grinder in yellow with grinderEnableTicks(30).
    /// </summary>
    public bool evt_grindExit() {
        if (grindExitToMB) {
            grindExitToMB = false;

            game.ballsavemode.startMBsave(game.standard_MBsave_time);
            game.trough.addMultiballs(1);
            game.logicMode.grinderEnableTicks(30);
            game.logicMode.grinderEnable(0, true, true, true, new Color32(255, 255, 0, 255));

            return true;
        }
        return true;
    }

    /// <summary>
    /// Outside phase 1 the completion is ignored, so the multiball show starts only once.
    /// </summary>
    public bool evt_shutdown_complete()
    {
       

        if (franklinPhase != 1)
        {
            return true;
        }

        franklinBigShow();
        return true;
    }

    /// <summary>
    /// Switches to phase 10 at once and arms grindExitToMB. The multiball setup itself runs after
    /// the 5.8 second intro.
    /// </summary>
    public void franklinBigShow()
    {
        franklinPhase = 10;

        grindExitToMB = true;

        game.doorMode.doorScoopAutoKick = false;

        game.display.videoSplash("franklinMBstart", 100, 0f);
        audioHelper.playSFX("franklin_MB_start", -1, false);
        
        delaySystem.delay("gasShakeItY", this.Name, 5.8, delegate () {
            franklinStartMB();
        });
    }


    /// <summary>
    /// Sets up the multiball. It marks the mode as won, dumps the grinder, flashes and restores the
    /// lights, restarts the music, lifts tilt suppression after 3 seconds, and lights the first set
    /// of red shots.
    /// </summary>
    public void franklinStartMB() {
        game.doorMode.leatherfaceSetAngle (180);  // ensure it restores from shutdown.

        consideredWin = true;

        game.logicMode.dumpGrinder (true);
        game.logicMode.apronControl (true);

        game.logicMode.giBinaryControl (true);

        rgbMode.setFlash ("topper", 0, 60, game.kitBlue);
        rgbMode.setFlash ("speakers", 0, 60, game.kitWhite);

        delaySystem.delay ("kitMBrevert", this.Name, 2, delegate () {
            MBLightKit ();
        });

        game.logicMode.checkComboBarPaintButtons ();

        game.knockershakermode.shake_1p5_sec();

        delaySystem.delay("correctFrankPathBGupdateC", this.Name, 2, delegate () {
            
            audioHelper.playMusicChannel ("franklin_MB_mix", 1);

        });

        delaySystem.delay("tiltRevert", this.Name, 3, delegate () {

            game.tiltmode.setTiltSuppress(false);

        });


        // The first set has 2 shots and no door option. The door is offered only after a set is
        // cleared.
        totalSliceCount = 2;
        newSliceSort(false);
        update_display();

        


        failReason = "CLEAR ALL JACKPOTS";
        updateFranklinInfoPhase2();
    }

    /// <summary>
    /// Builds a new set of red shots. The first currentSliceCount of six slots are marked lit and
    /// the list is shuffled, so the lit paths are random; for example, 3 may give [0,1,0,1,1,0]. A
    /// count of 6 or more lights every path. Clearing the list drops any 10 markers from the
    /// previous set. With enableDoorShot and fewer than six lit, the door opens and arrow 10 is
    /// armed to add a shot and a ball.
    /// </summary>
    public void newSliceSort(bool enableDoorShot = false) {
        currentSliceCount = totalSliceCount;
        int shotsToLight = currentSliceCount;

        sliceShots.Clear();

        for (int i = 0; i < 6; i++) {
            if (shotsToLight-- > 0) {
                sliceShots.Add(1);
            } else {
                sliceShots.Add(0);
            }
        }
        sliceShots.Shuffle();

        if (enableDoorShot) {
            if (currentSliceCount < 6) {
                doorAddsShot = true;
                game.doorMode.changeDoor("open", true);
                game.display.videoSplash("doorAddABallLit");
                this.game.arrows[10].modeHandler(game.arrowColorSuper, "pulsing", 1, delegate (int whichShot, int unusedA, int unusedB) {
                    addSliceShot_ViaDoor();
                }, true);
            }
        }
    }

    /// <summary>
    /// Door handler. It lights one unlit path, searching from alternate ends on each call, and
    /// counts it in both the current set and future sets. Because sliceAddDirection starts true,
    /// the first add searches from path 5 down. A ball is added after 1 second and the rear scoop
    /// ejects after 2.
    /// </summary>
    public void addSliceShot_ViaDoor() {
        doorAddsShot = false;

        int addedSlot = 0;

        sliceAddDirection = !sliceAddDirection;
        if (sliceAddDirection)
        {
            for (int i = 0; i < 6; i++)
            {
                if (sliceShots[i] == 0)
                {
                    sliceShots[i] = 1;
                    addedSlot = i;
                    break;
                }
            }
        }
        else
        {
            for (int i = 5; i > -1; i--)
            {
                if (sliceShots[i] == 0)
                {
                    sliceShots[i] = 1;
                    addedSlot = i;
                    break;
                }
            }
        }

        totalSliceCount++;
        currentSliceCount++;

        rgbMode.setFlash("speakers", 0, 45, game.kitMagenta);
        rgbMode.setFlash("topper", 0, 45, game.kitMagenta);
        audioHelper.playSFX("franklin_add_a_ball", -1, false);

        // When the splash video plays, the screen update waits 1.75 seconds; otherwise it happens
        // now.
        if (game.display.videoSplash("franklin_ball_added", 90, 0.0f))
        {
            delaySystem.delay("updateDisplayMB", this.Name, 1.75f, delegate ()
            {
                update_display();
            });
        }
        else
        {
            update_display();
        }

        delaySystem.delay("updateSliceArrowsCCC1", this.Name, 2, delegate() {
            game.doorMode.eject_scoop_rear ();
        });

        delaySystem.delay("updateSliceArrowsCCC2", this.Name, 1, delegate() {
            addABall ();
        });

        // If franklinSliceJackpot has already scheduled a full re-sort, the zoom show, redraw and
        // door close are skipped here, because that re-sort calls newSliceSort and drawSlices.
        if (delaySystem.getRemainingTime("updateSliceArrowsBB", this.Name) == 0.0f)
        {
            game.lightShows.cookZoom[sliceZoomShot[addedSlot]].play(2);

            delaySystem.delay("updateSliceArrowsDDD", this.Name, 1, delegate() {
                drawSlices();
            });
            this.game.doorMode.changeDoor("closed", true);
        }
        
    }

    /// <summary>
    /// Turns off only the six path arrows this mode uses.
    /// </summary>
    public void eraseAllArrows()
    {
        for (int i = 0; i < 6; i++)
        {
            this.game.arrows[franklinSlotLoc[i]].modeHandlerOff(true);
        }
    }

    /// <summary>
    /// Extends the running multiball save or starts one, each by standard time divided by
    /// MBshortDivider. The ball counts toward the 250000-per-ball bonus.
    /// </summary>
    public void addABall () {
        if (game.ballsavemode.multiballSaveActive) {
            game.ballsavemode.addBallSaveTimeMB(game.standard_MBsave_time / game.MBshortDivider);
        } else {
            game.ballsavemode.startMBsave(game.standard_MBsave_time / game.MBshortDivider);
        }
        ballsAddedCount++;
        game.trough.addMultiballs(1);
    }

    /// <summary>
    /// Redraws all six path arrows from sliceShots. 0 is off; 1 is a blinking jackpot arrow whose
    /// handler gets the path index; 10 is a solid dim red marker for a cleared shot.
    /// </summary>
    public void drawSlices()
    {
        for (int i = 0; i < 6; i++)
        {
            switch (sliceShots[i])
            {
                case 0:
                    this.game.arrows[franklinSlotLoc[i]].modeHandlerOff(true);
                    break;
                case 1:

                    this.game.arrows[franklinSlotLoc[i]].modeHandler(game.arrowColorJackpot, "blinking", 3, delegate (int whichShot, int unusedA, int unusedB) {
                        franklinSliceJackpot(whichShot);
                    }, false, i);
                    this.game.arrows[franklinSlotLoc[i]].setHandlerFlash(game.arrowColorModeActive, 0);
                    break;
                case 10:
                    this.game.arrows[franklinSlotLoc[i]].modeSet(this, 128, 0, 0, "solid", 1, false);
                    break;

            }

        }
    }

    /// <summary>
    /// Pays one red shot. whichSlice is the path index given to the arrow in drawSlices and indexes
    /// sliceShots directly. The payout is the current jackpot value plus 250000 per super chainsaw
    /// level, and addModeScore scales it by leatherMux. When every shot in the set is marked 10,
    /// the next set is scheduled.
    /// </summary>
    public void franklinSliceJackpot(int whichSlice) {
        game.knockershakermode.chainsawChop();

        game.display.videoSplash("franklinJackpot" + jackpotClip, 100, 0.0f);

        switch (jackpotClip)
        {
            case 1:
                game.lightShows.splatter0.play(2);
                jackpotClip = 2;
                break;
            case 2:
                game.lightShows.splatter1.play(2);
                jackpotClip = 1;
                break;
        }

        game.toggleRot();

        game.display.splashTextChunky("jackpotTextF", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, "JACKPOT", 640, 270, 0, 0.0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "jackpotTextF", "chunky", 640, 270, 20, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);

        game.display.splashTextChunky("jackpotvalueF", game.TCMoffwhite, game.TCMred, game.rotationToggle, 17, game.convertScore(franklin_JackpotValue), 640, 450, 2, 0.0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "jackpotvalueF", "chunky", 640, 450, 1, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3, true);
        game.display.addAnimatedText(new textAnimate(game, "jackpotvalueF", "chunky", 640, 440, 5, 5, "shake", "chainEnd"), "splash");

        int which = UnityEngine.Random.Range(0, 3);

        audioHelper.playSFX("frank_slice_" + which, -1, false);

        game.slingmode.jackpotSpeech(false, 0.5f);

        // Example: modSuperChainsaw 2 adds 500000, so a 1000000 jackpot pays 1500000.
        int superVal = game.logicMode.modSuperChainsaw * 250000;
        if (superVal > 0)
        {
            StringBuilder superSawV = new StringBuilder("SUPER CHAINSAW BONUS: ");
            superSawV.Append(game.convertScore(superVal));
            game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0, 7, superSawV.ToString(), 640, 620, 4, 0.0, 1999, "center", -5);
        }

        addModeScore(franklin_JackpotValue + superVal, 0, true);

        // Running total before the leatherface multiplier, shown on the totals screen.
        frankJackpotTotal += franklin_JackpotValue + superVal;

        sliceShots[whichSlice] = 10;
        this.game.arrows[franklinSlotLoc[whichSlice]].modeHandlerOff(true);
        this.game.arrows[franklinSlotLoc[whichSlice]].modeSet(this, 128, 0, 0, "solid", 1, false);

        this.game.arrows[franklinSlotLoc[whichSlice]].modeTemp(255, 255, 255, "blinking", 1, 25);

        // Counts cleared paths; this equals currentSliceCount once every lit shot in the set has
        // been hit.
        int slicedCount = 0;
        for (int i = 0; i < 6; i++)
        {
            if (sliceShots[i] == 10) {
                slicedCount++;
            }
        }

        delaySystem.delay("updateSliceArrowsXYZZY", this.Name, 1.75, delegate () {
            update_display();
        });

        // Example with a set of 3: the third hit clears it. Arrows are erased after 0.75 seconds,
        // any pending door redraw is cancelled, and a new set with the door shot appears after
        // 1.25 seconds.
        if (slicedCount == currentSliceCount) {
            // Moves franklinActive from 1 to 2 on the first cleared set only.
            if (game.logicMode.franklinActive == 1) {
                game.logicMode.franklinActive = 2;
                game.logicMode.update_lamps();
            }

            delaySystem.delay("updateSliceArrowsAA", this.Name, 0.75, delegate () {
                eraseAllArrows();
            });

            delaySystem.cancel_delayed("updateSliceArrowsDDD", this.Name);

            delaySystem.delay("updateSliceArrowsBB", this.Name, 1.25, delegate() {
                newSliceSort(true);
                drawSlices();
            });
            
        }

        game.doorMode.leatherfaceSpin (2, (UnityEngine.Random.Range (0, 10) > 5));

        rgbMode.runShow (18, false, true, true, true, true);
        rgbMode.setFlash ("speakers", 0, 60, game.kitRed);

        delaySystem.delay ("resumeTopperSaw", this.Name, 1.75, delegate () {
            rgbMode.runShow (17, true, false, true, true, true);
        });
    }

    /// <summary>
    /// In multiball, the slice arrows are redrawn after a front scoop eject.
    /// </summary>
    public bool evt_mode_front_scoop_eject()
    {
        if (franklinPhase == 10) {
            this.drawSlices ();
        }
        return true;
    }

    /// <summary>
    /// Each lost multiball ball makes the next set one shot smaller, down to 2. The set in play
    /// does not change.
    /// </summary>
    public bool evt_MBdecrement() {
        audioHelper.playSFX("wrong_path", -1, false);
        if (totalSliceCount > 2) {
            totalSliceCount --;
        }
        return true;
    }

    /// <summary>
    /// Each grinder tick during multiball scores 3200 before the leatherface multiplier.
    /// </summary>
    public bool evt_grinder_tick() {
        if (franklinPhase == 10) {
            int which = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + which, -1, false);
            game.logicMode.apronFlash(0.2);
            addModeScore(3200, 0, true);
        }
        return true;
    }

    /// <summary>
    /// Records the win: removes the mode start from the door and increments franklinWins. That
    /// raises the stalk count and awards and shortens the passes before a move in later runs.
    /// </summary>
    public void setWinState()
    {
        game.display.Text("------------------------------FRANKLIN MODE WIN!");
        game.doorMode.removeModeStart ("subV_franklin");

        game.logicMode.franklinWins++;

        game.logicMode.checkForModes();
    }

    public void setRestartState()
    {

    }

    /// <summary>
    /// Adds the chase bonus and 250000 per added ball to the score with a 0.3 second delay and no
    /// record popup, then lists four lines for the totals screen. MODE TOTAL is read after these
    /// additions, so it includes them.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        addModeScore(frankSpeedBonus, 0.3f, false);
        addModeScore(ballsAddedCount * 250000, 0.3f, false);

        game.showTotalsMode.addModeTotal("FRANKLIN", "CHASE BONUS", game.convertScore(frankSpeedBonus), modeStatus);
        game.showTotalsMode.addModeTotal("FRANKLIN", "BALLS ADDED BONUS", game.convertScore(ballsAddedCount * 250000), modeStatus);
        game.showTotalsMode.addModeTotal("FRANKLIN", "JACKPOTS", game.convertScore(frankJackpotTotal), modeStatus);
        game.showTotalsMode.addModeTotal("FRANKLIN", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Tears the mode down, won or lost. It saves a beaten record, cancels all delays, stops audio,
    /// clears the grinder (dumping a ball that is on it), removes arrows and display lists,
    /// restores the door, hook lock, selection and progress, and queues the mode for termination.
    /// </summary>
    public void endFranklinMode()
    {
        
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        game.logicMode.franklinActive = 0;

        delaySystem.cancel_delayed_mode(this.Name);

        game.display.Text("----------------------------------------FRANKLIN MODE END");

        audioHelper.stopAllSFX();
        audioHelper.fadeAmbienceChannelOut(1);
        audioHelper.playMusicChannel("franklin_ramp_4", 0.25f, 1, false);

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

        clearArrows();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        pinAPI.led_disable("door_mode_square", 1, true);
        pinAPI.led_disable("door_kill_square", 1, true);

        game.doorMode.doorScoopAutoKick = true;

        if (!game.tiltmode.tilted)
        {
            // The LCD state becomes ending only when the game is not tilted.
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.hookLockMode.hookLockPause(false);

        game.logicMode.unpauseSelection();

        game.logicMode.progressEnable();

        modestarted = false;
        
        game.addToTerminateList(Name);
    }

    /// <summary>
    /// Decides the outcome and applies the win's side effects. Tilt is always a loss; otherwise the
    /// result is consideredWin. On a win with night chase not yet lit, it saves the lit left ramp
    /// award for the current player (grandpa wins if both are on), turns both off and lights night
    /// chase.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted) { 
            return false;
        }

        bool isWin = false;

        if (consideredWin)
        {
            isWin = true;
            game.display.Text("FRANKLIN WIN");

            if (!game.logicMode.gasChaseEnable)
            {
                game.display.Text("CAN START GAS NIGHT CHASE");

                if (game.logicMode.gasStationEnable) {
                    // Subtracts one from getCurrentPlayer to index game.players.
                    game.players[game.getCurrentPlayer() - 1].leftRampLitWas = "gasStationEnable";
                }
                if (game.logicMode.grandpaEnable) {
                    game.players[game.getCurrentPlayer() - 1].leftRampLitWas = "grandpaEnable";
                }

                game.display.Text("SAVING: " + game.players[game.getCurrentPlayer() - 1].leftRampLitWas);

                game.logicMode.gasStationEnable = false;
                game.logicMode.grandpaEnable = false;
                game.logicMode.gasChaseEnable = true;
                game.logicMode.gasChaseProgress = 0;
                game.showTotalsMode.addNextLit("NIGHT CHASE", "chase_thumb", "gasChaseModeStartPrompt");
            }

            game.logicMode.modeCompletedCheck(true);
        }

        return isWin;
    }

    /// <summary>
    /// Shared end path for timeout, multiball over and tilt. A win sets the win state and then
    /// shows totals. A loss shows the failReason totals only when not tilted. Both end the mode.
    /// </summary>
    public void checkWinCondition() {

        if (modeWasWon())
        {
            setWinState();
            sendModeTotals();
            game.showTotalsMode.runModeTotals();
            endFranklinMode();
        }
        else
        {
            setRestartState();
            if (!game.tiltmode.tilted) {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals();
            }
            endFranklinMode();
        }
    }

    /// <summary>
    /// The end of multiball ends the mode only in phase 10.
    /// </summary>
    public bool evt_MBover()
    {
        if (franklinPhase != 10)
        {
            return true;
        }

        checkWinCondition();

        return true;
    }

    /// <summary>
    /// On ball end the totals are recorded but runModeTotals is not called. On a win,
    /// sendModeTotals runs before setWinState.
    /// </summary>
    public bool evt_ball_ending()
    {
        if (modeWasWon())
        {
            sendModeTotals();
            setWinState();
        }
        else
        {
            setRestartState();
            sendModeTotals(failReason);
        }
        endFranklinMode();

        return true;
    }

    /// <summary>
    /// The game is tilted here, so modeWasWon returns false and checkWinCondition ends the mode
    /// without totals.
    /// </summary>
    public bool evt_tilt()
    {
        checkWinCondition();
        return true;
    }

    /// <summary>
    /// Draws the blue shot hint and the stalk count, singular when one remains; for example, 2
    /// prints 2 STALKINGS TO GO.
    /// </summary>
    public void drawProgress()
    {
        game.display.baseTextChunky("prompt1X", game.arrowColorBlue, game.TCMblack, -10, 0, 8, "BLUE SHOT", 675, 415, 4, "TCM_1", "center");
        game.display.baseTextChunky("prompt1Y", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "FOLLOW                  CLUES", 645, 415, 0, "TCM_1", "center");

        StringBuilder msg = new StringBuilder(chaseShotsLeft.ToString());
        if (chaseShotsLeft > 1) {
            msg.Append(" STALKINGS TO GO");
        } else {
            msg.Append(" STALKING TO GO");
        }

        game.display.baseTextChunky("promptRemainXY", game.TCMoffwhite, game.TCMblack, -10, 0, 7, msg.ToString(), 640, 500, 0, "TCM_1", "center");
    }

    /// <summary>
    /// Draws the LCD arrow for the current path from the X and angle tables.
    /// </summary>
    public void drawFrankArrow() {
        game.display.arrowLCD("blueArrow", this.LCDArrowLocX[chasePath], 275, this.stalkArrowAngle[chasePath], 4, 0.0f, 100.0f, "blackArrow");
    }

    public void killFrankArrow() {
        game.display.destroy_image("image_blueArrow");
        game.display.destroy_image("image_blackArrow");
    }

    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd", this.Name, 0.75f, delegate () {
            update_display();
        });
        return true;
    }

    /// <summary>
    /// Refreshes the two countdown texts made by the search screens. mode_tick calls it each
    /// second.
    /// </summary>
    public void updateTimerText() {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    /// <summary>
    /// Search screen for the franklin_search_A display-list entry: jackpot value, an optional speed
    /// boost notice, the countdown in both top corners, progress and base scores.
    /// </summary>
    public bool dis_franklin_search_A()
    {
        StringBuilder jVal = new StringBuilder("JACKPOT VALUE: ");
        jVal.Append(game.convertScore(franklin_JackpotValue));
        game.display.baseTextChunky("jackpotValueA", game.TCMyellow, game.TCMblack, -10, 0, 7, jVal.ToString(), 640, 80, 0, "TCM_1", "center");

        if (game.logicMode.modSpeedBooster > 0) {
            game.display.baseTextChunky("FR_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 95, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1185, 80, 0, "TCM_1", "center");
        updateTimerText();

        drawProgress();
        
        this.game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Same content as the A screen, under a separate text key for the jackpot value.
    /// </summary>
    public bool dis_franklin_search_B()
    {
        StringBuilder jVal = new StringBuilder("JACKPOT VALUE: ");
        jVal.Append(game.convertScore(franklin_JackpotValue));
        game.display.baseTextChunky("jackpotValueB", game.TCMyellow, game.TCMblack, -10, 0, 7, jVal.ToString(), 640, 80, 0, "TCM_1", "center");

        if (game.logicMode.modSpeedBooster > 0) {
            game.display.baseTextChunky("FR_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 95, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1185, 80, 0, "TCM_1", "center");
        updateTimerText();

        drawProgress();

        this.game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Multiball screen showing the next jackpot value, a red LCD arrow for each lit unhit path,
    /// and the slice prompt.
    /// </summary>
    public bool dis_franklin_chopping_SLICE()
    {
        drawNextJackpotMB();

        for (int i = 0; i < 6; i++)
        {
            if (sliceShots[i] == 1)
            {
                game.display.arrowLCD("redArrow", LCDArrowLocX[i], LCDArrowLocY[i], stalkArrowAngle[i], 2, 0.0f, 100.0f, "blackArrow");
            }
        }

        game.display.baseTextChunky("slicePromptsA", game.TCMred, game.TCMblack, -10, 0, 9, "RED SHOTS", 640, 380, 0, "TCM_1", "center");
        game.display.baseTextChunky("slicePromptsB", game.TCMlightblue, game.TCMblack, -10, 0, 11, "SLICE FRANKLIN", 640, 475, 2, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "slicePromptsB", "chunky", 640, 475, 3, 3, "shake", "single"), "base");

        this.game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Shown while the door shot is lit, with an arrow pointing at the door.
    /// </summary>
    public bool dis_franklin_chopping_DOOR()
    {
        drawNextJackpotMB();

        game.display.arrowLCD("magentaArrow", 640, 330, 0, 0, 1f, 100f, "blackArrow");

        game.display.baseTextChunky("addABallPrompt", game.TCMmagenta, game.TCMblack, -10, 0, 8, "DOOR ADDS BALL & SHOT", 640, 475, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "addABallPrompt", "chunky", 640, 475, 470, 480, "vert", "single"), "base");

        this.game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Alternate multiball screen that sets the slice video as its base and prompts the player to
    /// clear the set to light the door.
    /// </summary>
    public bool dis_franklin_chopping_DOOR_PROMPT()
    {
        game.display.videoBase("franklin_chopping_SLICE");
        drawNextJackpotMB();

        for (int i = 0; i < 6; i++)
        {
            if (sliceShots[i] == 1)
            {
                game.display.arrowLCD("redArrow", LCDArrowLocX[i], LCDArrowLocY[i], stalkArrowAngle[i], 2, 0.0f, 100.0f, "blackArrow");
            }
        }

        game.display.baseTextChunky("doorPromptsA", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "CLEAR ALL SHOTS", 640, 380, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "doorPromptsA", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
        game.display.baseTextChunky("doorPromptsB", game.TCMmagenta, game.TCMblack, -10, 0, 10, "TO LITE ADD-A-BALL", 640, 475, 0, "TCM_1", "center");

        this.game.basegamemode.draw_base_scores();
        return true;
    }

    public void drawNextJackpotMB()
    {
        StringBuilder jVal = new StringBuilder("NEXT JACKPOT: ");
        jVal.Append(game.convertScore(franklin_JackpotValue));
        game.display.baseTextChunky("jackpotValueMB_B", game.TCMyellow, game.TCMblack, -10, 0, 8, jVal.ToString(), 640, 100, 0, "TCM_1", "center");
    }

    /// <summary>
    /// Rebuilds the display list for the current phase. Phase 1 cycles the two search screens.
    /// Phase 10 pairs the slice screen with the door screen while the door shot is lit, or with the
    /// clear-all prompt otherwise. Any other phase leaves the list empty.
    /// </summary>
    public void update_display()
    {
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        game.displayUpdateTimeCheck();

        switch (franklinPhase)
        {
            case 1:
                game.displaylist.addDisplayList("franklin_search_A", false, true);
                game.displaylist.addDisplayList("franklin_search_B", false, true);
                game.displaylist.runDisplayList();
                break;
            case 10:
                if (doorAddsShot) {
                    game.displaylist.addDisplayList("franklin_chopping_DOOR", false, true);
                    game.displaylist.addDisplayList("franklin_chopping_SLICE", false, true);
                    game.displaylist.runDisplayList();
                    break;
                }

                game.displaylist.addDisplayList("franklin_chopping_SLICE", false, true);
                game.displaylist.addDisplayList("franklin_chopping_DOOR_PROMPT", false, false);
                game.displaylist.runDisplayList();
                break;
        }
    }

    /// <summary>
    /// Single entry point for mode points. Points are scaled by leatherMux, truncated, added to the
    /// mode total and the game score, and compared with the record. Example: 250000 with leatherMux
    /// 1.1 adds 275000. The first time the record is passed it may be announced, and modeTopScore
    /// then follows the total.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0.0, bool canShowRecord = true)
    {
        int scaledPoints = (int)(points * leatherMux);

        modeTotalScore += scaledPoints;
        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord) {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }

        game.addScore(scaledPoints, theDelay);

        return scaledPoints;
    }

    /// <summary>
    /// Redraws only while the mode is running.
    /// </summary>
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
    /// Refreshes the status screen for the current phase; any other phase leaves it unchanged.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (franklinPhase) {
            case 1:
                updateFranklinInfoPhase1();
                break;
            case 10:
                updateFranklinInfoPhase2();
                break;
        }
        return true;
    }
}
