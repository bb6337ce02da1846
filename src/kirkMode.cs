/*
 * Runs a three-phase timed pinball mode. In phase 1, four white arrow shots hide one correct path.
 * A generator sound is panned toward that path and gets louder with each find, while a speed bonus
 * drains every second. In phase 2, the door is lit and a countdown allows the build arrows to
 * raise the meat slice value until a door knock starts a magnet capture. In phase 3, a two-ball
 * multiball shows seven LED meat columns; each shot slices its column and one side of the
 * remaining columns, and clearing all seven completes a slab. The shared kirkPhase field steers
 * the tick, the lamps, the display lists and every event handler. All points pass through
 * addModeScore, and the mode ends on multiball over, ball ending or tilt.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// A new instance is built for each activation; the constructor sets up all state, and endKirkMode
/// puts it on the terminate list when the mode finishes.
/// </summary>
public class kirkMode : Mode
{

    pinballController game;
    string player_name;
    
    /// <summary>
    /// This is the high-score record entry for "KIRK". It is read in the constructor and written
    /// back in endKirkMode only if the record was beaten.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set the first time the running mode total passes the stored top score. It makes the record
    /// splash show only once and makes endKirkMode save the new record.
    /// </summary>
    bool modeScoreBeatFlag;
    string modeTopName;
    /// <summary>
    /// Starts as the stored record. Once beaten, addModeScore keeps raising it to the running
    /// total, so the status screen's TOP line follows the player.
    /// </summary>
    long modeTopScore;
    int modeTotalScore;
    /// <summary>
    /// True from the constructor until endKirkMode. The resume and update-all-display events only
    /// redraw while it is set.
    /// </summary>
    public bool modestarted;
    
    /// <summary>
    /// True from the moment all seven columns empty until drawCompleteMeat refills them 2.3 s
    /// later. While set, drawMeat draws nothing and prompt A shows READY SLICER.
    /// </summary>
    bool meatGone;
    /// <summary>
    /// Holds 1 for the generator search, 2 for the door, 3 for the multiball. The tick, lamps,
    /// display, status screen and most events branch on it.
    /// </summary>
    int kirkPhase;

    int totalPathShots;
    /// <summary>
    /// Counts down from totalPathShots. When a correct shot arrives while it is 1, that shot moves
    /// the mode to phase 2 instead of choosing a new path.
    /// </summary>
    int pathShots;
    /// <summary>
    /// Arrow indexes for the four search shots. Position i is also the value each arrow handler
    /// passes back to kirkShotCheck.
    /// </summary>
    int[] searchLoc;
    /// <summary>
    /// Per-path state: 0 means not yet hit and wrong, 1 means hit and wrong, 99 means the correct
    /// path, 50 means locked during the pause between paths. Any value other than 0, 1 or 99 makes
    /// kirkShotCheck do nothing.
    /// </summary>
    int[] searchSpot;
    int correctPath;
    List<string> playerText;
    int[] searchArrowXpos;
    /// <summary>
    /// Holds the same arrow list as meatColumnArrowIndex; relightArrows uses it.
    /// </summary>
    int[] jackpotLoc;
	int kirk_JackpotValue;
    /// <summary>
    /// True only while the phase 2 countdown runs. It gates the extra slice-value build in
    /// kirkSliceBuild and the timer text on the door screens.
    /// </summary>
    bool phase2jackpotBuildEnable;
	/// <summary>
	/// Counts tick calls, and every 50 of them make one game second in mode_tick.
	/// </summary>
	int subTimer;
    int secondsTimer;
    int jackpotPhase2Seconds;
	int jackpotTotalScore;
    /// <summary>
    /// Flipped between 0 and 1 on each jackpot so the clockwise and counter-clockwise chainsaw
    /// light shows take turns.
    /// </summary>
    int chainsawDir;

    int pathSecondsStart;
    int pathTimerSeconds;
    
    /// <summary>
    /// Stays false during the 5 s intro so the path timer and bonus do not drain before the first
    /// path is lit. It is cleared again when the multiball show starts.
    /// </summary>
    bool timerActive;

    /// <summary>
    /// Both an index offset and a counter for shakeIt. It starts at 1, so shakes play light shows
    /// 6, 7 and 8, then stop when it reaches 4.
    /// </summary>
    int shakesLeft;
    int findSpeedBonus;
    int findSpeedDecPerSecond;
    float generatorVolume;
    float generatorIncreasePer;
    
    /// <summary>
    /// Seven lists of LED indexes, one list per meat column. animateMeat walks each list from its
    /// last entry back toward entry 0.
    /// </summary>
    List<List<byte>> meatColumn;

    /// <summary>
    /// The current animation position in each column's LED list. It drops by one per animation step
    /// and reaches -1 when the column is empty.
    /// </summary>
    int[] meatColumnTop;
    /// <summary>
    /// Per-column state: 0 before phase 3, 1 whole and shootable, 2 sliced and animating, 3
    /// emptied.
    /// </summary>
    int[] meatColumnState;
    /// <summary>
    /// The arrow for each meat column. The column number i is handed back through the arrow handler
    /// to sliceMeatShotMade.
    /// </summary>
    int[] meatColumnArrowIndex;
    int[] meatX;

    /// <summary>
    /// The base value of one slice. It rises with each build shot and is multiplied in
    /// meatSliceVideo when a slab completes.
    /// </summary>
    int meatSliceValue;
    int meatSlices;
    /// <summary>
    /// The number of fully cleared slabs. It raises the slab multiplier, and any value above 0
    /// makes modeWasWon report a win.
    /// </summary>
    int meatSlabsCompleted;
    int meatSlabTotal;

    /// <summary>
    /// Counts ticks between animation steps. A step runs once it exceeds 5, and a new slice resets
    /// it to -11 so the first step waits longer.
    /// </summary>
    int meatAnimTimer;
    bool meatAnimActive;

    /// <summary>
    /// The score multiplier that addModeScore applies to every award. It is 1 unless the
    /// Leatherface character is selected.
    /// </summary>
    float leatherMux;
    /// <summary>
    /// The status text shown in the totals when the mode is lost. It is rewritten as each phase
    /// begins so it names the task the player was on.
    /// </summary>
    string failReason;
    /// <summary>
    /// A shuffled order of the four paths. startGeneratorPathSearch takes them one at a time and
    /// reshuffles after four.
    /// </summary>
    List<int> correctPaths;
    int correctPathIndex;

    /// <summary>
    /// The order matters here: other features (combos, hook lock, selection, progress, all 14
    /// arrows) are paused or switched off first, and only then are the mode's own arrows and timers
    /// set up.
    /// </summary>
    public kirkMode(pinballController game) : base(game, 100, "kirkMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();

        // setup the scorekeeper
        modeScoreObject = highscoreHandler.getModeScoreObject("KIRK");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.kirkWins;

        // normal mode class variables
        this.game = game;
        modestarted = true;
        game.logicMode.kirkActive = 1;
        // Clears any combos and slices in progress so their arrows and timers do not overlap this
        // mode's shots.
        game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        audioHelper.fadeStop();
        game.logicMode.combo_settings(false, false);
        modeTotalScore = 0;
        game.hookLockMode.hookLockPause(true);
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        for (int i = 0; i < 14; ++i)
        {
            game.arrows[i].modeOff();
        }
        game.doorMode.changeDoor("closed", true);
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        // phase 1: white shots find the generator (paths left to right, as the generator sound pans)
        kirkPhase = 1;
        searchLoc = new int[] { 0, 1, 2, 3 };
        searchSpot = new int[4];
        searchArrowXpos = new int[] { 190, 490, 790, 1090 };
        correctPaths = new List<int>() { 0, 1, 2, 3 };
        correctPaths.Shuffle();
        correctPathIndex = 0;
        // Paths needed = 3 + wins − speed-booster level, but never less than 1. For example, 1 win
        // and no booster gives 4; 0 wins with booster 5 gives max(1, −2) = 1.
        totalPathShots = Math.Max(1, 3 + game.logicMode.kirkWins - game.logicMode.modSpeedBooster);
        pathShots = totalPathShots;
        pathSecondsStart = game.calculateSeconds(45, game.logicMode.kirkWins, 5, 25);
        pathTimerSeconds = pathSecondsStart;
        findSpeedDecPerSecond = 20000 * (game.logicMode.kirkWins + 1);
        // The bonus starts at the per-second drop times the start seconds, so it reaches exactly 0
        // when the path timer does. For example, 0 wins and a 45 s start give 20,000 × 45 =
        // 900,000.
        findSpeedBonus = findSpeedDecPerSecond * pathSecondsStart;
        generatorVolume = 0.2f;
        // The volume starts at 0.2, and each correct shot adds 0.8/total. After every required
        // find it reaches 1.0. For example, with 4 paths the steps are 0.4, 0.6, 0.8, 1.0.
        generatorIncreasePer = 0.8f / totalPathShots;
        // Entry 0 is a blank so player numbers 1–4 index directly; prompt A uses it for "SLICER
        // TWO" and the like.
        playerText = new List<string>() { " ", "ONE", "TWO", "THREE", "FOUR" };    // by player number

        // phase 2: the door, phase 3: the meat multiball (7 meat columns, one shot each)
        jackpotPhase2Seconds = game.calculateSeconds(30, game.logicMode.kirkWins, 5, 15);
        // These values scale with past wins. With 0 wins a slice is 500,000 and a jackpot
        // 1,000,000; with 2 wins they are 1,500,000 and 3,000,000.
        meatSliceValue = 500000 * (game.logicMode.kirkWins + 1);
        kirk_JackpotValue = 1000000 * (game.logicMode.kirkWins + 1);
        meatColumnArrowIndex = new int[] { 0, 5, 9, 11, 12, 2, 3 };
        jackpotLoc = new int[] { 0, 5, 9, 11, 12, 2, 3 };
        meatColumn = new List<List<byte>>();
        // This must follow the list's creation above. The columns stay at state 0 until
        // drawCompleteMeat runs in phase 3, so evt_BBQ_paintover does nothing before then.
        fillMeat();
        meatColumnTop = new int[7];
        meatColumnState = new int[7];
        failReason = "FIND THE GENERATOR";

        // Leatherface character bonus
        leatherMux = 1f;
        if (game.logicMode.getCharacter() == "leatherface")
        {
            // Each Leatherface win adds 10%. With 0 wins the fraction is 0.1, the multiplier 1.1
            // and the splash says +10%; with 2 wins it is 1.3 and +30%.
            float bonusFraction = 0.1f * (game.logicMode.leatherfaceWins + 1);
            leatherMux = 1f + bonusFraction;
            int charMultiplier = (int)(bonusFraction * 100f);
            game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0, 8, "LEATHERFACE", 640, 540, 0, 3, 1999, "center", -5);
            game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + charMultiplier + "%", 640, 630, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + charMultiplier + "%");
        }

        // kickoff
        game.display.videoSplash("kirkModeStart", 100, 0.25, false, true);
        audioHelper.playMusicChannel("kirk_env_m", 1f, 1f, true);
        game.doorMode.rearScoopTimer(5, true, true);
        update_lamps();

        // Path selection, the timer and the first screen start only after the 5 s intro. The delay
        // is keyed by this.Name, the same key endKirkMode passes to cancel_delayed_mode.
        delaySystem.delay("first_video", this.Name, 5.0, delegate
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            changePath(true);
            timerActive = true;
            update_display();
            updateKirkInfoPhase1();
        });
    }

    /// <summary>
    /// Rebuilds the status screen from scratch with the phase 1 instruction, the current mode score
    /// and the top score line.
    /// </summary>
    public void updateKirkInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS FIND GENERATOR", 2, 0);
        game.statusmode.addInfoDetail(3,"MODE SCORE:", game.convertScore(modeTotalScore),0,0);
        game.statusmode.addInfoDetail(4,"TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore),0,0);
    }
    /// <summary>
    /// Despite its name, this is the status screen for phase 3. startKirkMB_A and
    /// evt_refresh_status_screen (case 3) call it, and phase 2 shows none.
    /// </summary>
    public void updateKirkInfoPhase2()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS SLICE MEAT", 2, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    /// <summary>
    /// Seconds advance only while the game counts seconds and the flippers are live. The meat
    /// animation below runs on every tick regardless of those flags.
    /// </summary>
    public override void mode_tick()
    {
        if ((game.countSeconds) && (game.flipperAllowCounter))
        {
            subTimer++;
            if (subTimer==50)
            {
                subTimer = 0;

                switch (kirkPhase)
                {
                    case 1:
                        // Reaching 0 only stops the countdown and the bonus drain; the search
                        // phase itself keeps going. The clamp keeps the bonus from going negative.
                        if ((timerActive)&&(pathTimerSeconds>0))
                        {
                            pathTimerSeconds--;
                            findSpeedBonus -= findSpeedDecPerSecond;
                            if (findSpeedBonus < 1)
                            {
                                findSpeedBonus = 0;
                            }
                            updateBonusPathText();
                        }
                        break;

                    case 2:
                        if (phase2jackpotBuildEnable)
                        {
                            secondsTimer--;

                            // The timer is shown down to 0 and closes on the tick after, at −1.
                            // Closing it turns off the build arrows 8 and 22 and redraws the
                            // screen without the timer.
                            if (secondsTimer == -1)
                            {
                                phase2jackpotBuildEnable = false;
                                game.arrows[8].modeHandlerOff();
                                game.arrows[22].modeHandlerOff();
                                game.display.videoSplash("kirkJackpotPlusOver");

                                update_display();
                            }
                            else
                            {
                                // The hurry-up splash plays at half time using integer division.
                                // For example, 30 s plays it at 15 and 25 s at 12.
                                if (secondsTimer == (jackpotPhase2Seconds / 2))
                                {
                                    game.display.videoSplash("kirkJackpotPlusHurryUp");
                                }
                                updateTimerText();
                            }
                        }
                        break;

                }
            }
        }


        if (meatAnimActive)
        {
            meatAnimTimer++;
            // One LED step every 6 ticks. After a slice sets the timer to −11, the first step
            // comes 17 ticks later.
            if (meatAnimTimer>5)
            {
                meatAnimTimer = 0;
                animateMeat();
            }
        }
    }

    /// <summary>
    /// Plays a one-shot ambience clip, halves the music level, and restores the music to 0.5 after
    /// howLong seconds under a delay keyed to this mode.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong)
    {
        audioHelper.playAmbienceChannel(rampToWhat,1.0f,1.0f,false);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel / 2f,1.0f);
        delaySystem.delay("resumeKirkMusic", this.Name, howLong, delegate {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(0.5f,1.0f);
        });
    }

    /// <summary>
    /// Each call chooses the next path, paints the topper hint, resets all four search states and
    /// re-arms the handlers, so wrong paths hit earlier are live again.
    /// </summary>
    public void changePath(bool firstTime)
    {
        startGeneratorPathSearch(firstTime);

        //topper path tell
        int topperPixel = (correctPath*3)+1;
        rgbMode.setAll("topper", game.kitOff);
        rgbMode.setPixel("topper", (byte)topperPixel, game.kitYellow);
        rgbMode.setPixel("topper", (byte)(topperPixel + 1), game.kitYellow);
        rgbMode.setPixel("topper", (byte)(topperPixel + 2), game.kitYellow);

        topperPixel = 12-topperPixel;
        rgbMode.setPixel("topper", (byte)(topperPixel + 14), game.kitYellow);
        rgbMode.setPixel("topper", (byte)(topperPixel + 15), game.kitYellow);
        rgbMode.setPixel("topper", (byte)(topperPixel + 16), game.kitYellow);

        for (int i=0; i<4; ++i)
        { 
            // Only the correct slot gets 99, and every other slot returns to 0, even one marked 1
            // under the previous path.
            if (i==correctPath)
            {
                searchSpot[i] = 99;
            }
            else
            {
                searchSpot[i] = 0;
            }

            // All four arrows pulse the same way, so only the sound pan and the topper show which
            // one is right. The slot number i comes back as who.
            game.arrows[searchLoc[i]].modeHandler(game.arrowColorModeActive, "pulsing", 1, (arrowHandler)delegate (int who, int px1, int px2) { kirkShotCheck(who); },false,i);
        }

        game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 4, (AnonDelayedHandler)delegate { kirkSliceBuild(); });
        game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 4, (AnonDelayedHandler)delegate { kirkSliceBuild(); });

        update_lamps();
    }
  
    public void startGeneratorPathSearch(bool firstTime)
    {
        // Takes the next path from the shuffled order. After the fourth, it reshuffles and skips
        // the first entry if it equals the path just used, so a path never repeats twice in a row.
        correctPath = correctPaths[correctPathIndex];
        correctPathIndex += 1;
        if (correctPathIndex>3)
        {
            correctPathIndex = 0;
            // Example: the order [2,0,3,1] ends on 1 and reshuffles to [1,3,0,2]. The index moves
            // to 1, so the next path is 3, not 1 again.
            correctPaths.Shuffle();
            if (correctPaths[correctPathIndex] == correctPath)
            {
                correctPathIndex += 1;
            }
        }
        game.display.Text("-----------NEW KIRK random path = " + correctPath);

        // On the first call the loop starts silent and fades up to generatorVolume over 3 s. On
        // later calls it restarts straight at the current, louder volume.
        if (firstTime)
        {
            audioHelper.playSFX("generator", 7, true, 0, 0.5f);
        }
        else
        {
            audioHelper.playSFX("generator", 7, true, generatorVolume, 0.5f);
        }
        
        // The pan follows the left-to-right path order: −1, −0.5, 0.5 and 1.
        switch (correctPath)
        {
            case 0: audioHelper.panSFXChannelSet(7, -1.0f); break;
            case 1: audioHelper.panSFXChannelSet(7, -0.5f); break;
            case 2: audioHelper.panSFXChannelSet(7, 0.5f); break;
            case 3: audioHelper.panSFXChannelSet(7, 1.0f); break;
        }

        if (firstTime)
        {
            audioHelper.fadeSFXChannelTo(7, generatorVolume, 3.0f);
        }
    }
    /// <summary>
    /// Branches on the shot slot's state. A first hit on a wrong path greys that arrow and scores
    /// 50,000, a repeat scores 15,000, and the correct path goes to correctPathChosen.
    /// </summary>
    public void kirkShotCheck(int whichShot)
    {
        //wrong!
        switch (searchSpot[whichShot])
        {
            case 0:
                game.display.videoSplash("wrongPath");
                audioHelper.playSFX("wrong_path");
                game.arrows[searchLoc[whichShot]].modeHandlerOff();
                game.arrows[searchLoc[whichShot]].modeSet(this, 20, 20, 20, "solid", 4);
                // Marks the path as tried so further hits fall to case 1 until changePath resets
                // it to 0.
                searchSpot[whichShot] = 1;
                addModeScore(50000,0.3f);
                // The screen is redrawn after 1 s so the search screen drops this path's arrow,
                // since dis_kirkSearch_A only draws slots in state 0 or 99.
                delaySystem.delay("changeArrowsBG", this.Name, 1.0, delegate { update_display();});
                rgbMode.setFade("speakers", 15, false, game.kitRed, game.kitOff);
                break;

            //already took this one
            case 1:
                addModeScore(15000);
                break;

            //this is the one!
            case 99:
                rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
                // The speaker fade is scheduled only when the search continues. On the final find,
                // kirkStartPhase2A sets its own red fade.
                if (correctPathChosen())
                {
                    delaySystem.delay("revert_speakers", this.Name, 1.0f, delegate {
                        rgbMode.setFade("speakers", 60, true, game.kitYellow, game.kitWhite);
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Awards the jackpot value through addModeScore and adds it to jackpotTotalScore. It picks one
    /// of three clips, alternates the chainsaw light show, and redraws when the clip's time from
    /// jpTimes minus 0.3 s has passed.
    /// </summary>
    public void collectKirkJackpot()
    {
            float[] jpTimes = new float[3] { 2.8f,3.5f,3.5f };
            audioHelper.playSFX("flash");

            var videoName = new System.Text.StringBuilder("kirkChoppedJackpot");
            // The integer Range excludes its upper bound, so this gives 1, 2 or 3. The clamp below
            // keeps the jpTimes index within 0–2.
            var videoNumber = UnityEngine.Random.Range(1, 4);
            if (videoNumber > 3)
            {
                videoNumber = 3;
            }
						
            if (chainsawDir==0)
            {
                chainsawDir = 1;
                game.lightShows.chain_cw.play();
            }
            else
            {
                chainsawDir = 0;
                game.lightShows.chain_ccw.play();
            }

            videoName.Append(videoNumber);
            game.toggleRot();

            game.display.videoSplash(videoName.ToString());
            game.display.splashTextChunky("jackpotA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, "JACKPOT!", 640, 220);
            game.display.splashTextChunky("jackpotB", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, game.convertScore(kirk_JackpotValue), 640, 500, 2);

            addModeScore(kirk_JackpotValue,0.3f);

            jackpotTotalScore += kirk_JackpotValue;
            delaySystem.delay("resetBase" ,this.Name, jpTimes[videoNumber-1]-0.3f, delegate { update_display();});
    }

    /// <summary>
    /// Raises the meat slice value and scores a build shot. In phase 1 it adds 25,000 × (wins + 1)
    /// to the value and scores 25,000.
    /// </summary>
    public void kirkSliceBuild()
    {
        bool giveItOut = true;
        string videoName = "kirk_JP_build";
        int scoreValue = 0;
        double delayForPoints = 0;

        switch (kirkPhase)
        {
            case 1:
                videoName = "kirk_JP_build";
                meatSliceValue += (25000 * (game.logicMode.kirkWins + 1) );
                scoreValue = 25000;
            break;

            // In phase 2 the value rises by 50,000 × (wins + 1) only while the countdown runs.
            // After that the 50,000 points still score, but with no splash and no delay.
            case 2:
                videoName = "kirkChainsawStart";
                if (phase2jackpotBuildEnable)
                {
                    meatSliceValue += (50000 * (game.logicMode.kirkWins + 1));
                }
                else
                {
                    giveItOut = false;
                }
                scoreValue = 50000;
                break;
        }

        // In any other phase the switch matches nothing: the splash still shows the unchanged
        // value and 0 points are added.
        if (giveItOut)
        {
            game.display.videoSplash(videoName);

            audioHelper.playSFX("jackpot_build_SFX");
            game.display.splashTextChunky("NewJackpotA", game.TCMoffwhite, game.TCMred, 0, 12, "NEW SLICE VALUE", 640, 220);
            game.display.splashTextChunky("NewJackpotB", game.TCMoffwhite, game.TCMred, 0, 15, game.convertScore(meatSliceValue), 640, 500, 2);
            delaySystem.delay("resetBaseA", this.Name, 0.25, delegate { update_display(); });
            delayForPoints = 0.3f;

        } 

        addModeScore(scoreValue, delayForPoints);
    }

    /// <summary>
    /// Handles a correct find. It shows the chosen arrow white and solid with a blink, switches off
    /// the other handlers, and raises the generator volume.
    /// </summary>
    public bool correctPathChosen()
    {
        // For example, 1 win gives 500,000, before leatherMux is applied.
        int scoreValue = 250000 * (game.logicMode.kirkWins + 1);

        for (int i = 0; i < 4; ++i)
        {
            if (searchSpot[i] == 99)
            {
                game.arrows[searchLoc[i]].modeHandlerOff();
                game.arrows[searchLoc[i]].modeSet(this, 255, 255, 255, "solid", 4);
                game.arrows[searchLoc[i]].modeTemp(255, 255, 255, "blinking", 1, 15);
            }
            else
            {
                game.arrows[searchLoc[i]].modeHandlerOff();
            }

        }

        generatorVolume += generatorIncreasePer;
        // The clamp catches float rounding after repeated additions of 0.8/total.
        if (generatorVolume > 1.0f)
        {
            generatorVolume = 1.0f;
        }

        game.display.Text(" Generator volume = " + generatorVolume);

        //done?
        if (pathShots==1)
        {
            kirkStartPhase2A();
            return false;

        }
        else
        {
            StringBuilder videoName = new StringBuilder("correctPath");
            // The clip name carries the shots still left. For example, with 3 left it plays
            // "correctPath3".
            videoName.Append(pathShots);

            game.display.videoSplash(videoName.ToString());
            audioHelper.playSFX("correct_path");
            addModeScore(scoreValue, 0.3f);

            game.display.splashTextChunky("correct", game.TCMoffwhite, game.TCMblack, 0, 12, "CORRECT PATH!", 640, 145, 4);
            game.display.splashTextChunky("theValue", game.TCMred, game.TCMblack, 0, 15, game.convertScore(scoreValue), 640, 575, 4);

            delaySystem.delay("correctVideoWaitA", this.Name, 3.0, delegate {      update_display();    });
            // This runs after the splash is queued, so the clip name shows the count before this
            // find is subtracted.
            pathShots -= 1;

            delaySystem.delay("correctVideoWaitB", this.Name, 0.5f , delegate {      correctPathChosenB();    });

            return true;
        }
    }
    /// <summary>
    /// Locks all four slots at 50 so no shot counts during the gap. A new path lights 1 s later,
    /// about 1.5 s after the correct shot.
    /// </summary>
    public void correctPathChosenB()
    {
        for (int i = 0; i < 4; ++i)
        {
            game.arrows[searchLoc[i]].modeHandlerOff();
            searchSpot[i] = 50;
        }

        delaySystem.delay("lightNextPaths", this.Name, 1.0, delegate { changePath(false); });

    }
    /// <summary>
    /// Plays the generator-found clip and clears the status screens. After 2.5 s, kirkStartPhase2B
    /// starts the door phase.
    /// </summary>
    public void kirkStartPhase2A()
    {
        delaySystem.delay("revert_speakers_SPACEX", this.Name, 1.0f, delegate {
            rgbMode.setFade("topper", 2, false, game.kitWhite, game.kitRed);
            rgbMode.setFade("speakers", 2, false, game.kitWhite, game.kitRed);
        });
        game.display.videoSplash("generatorFound");
        audioHelper.playSFX("generator_found");
        delaySystem.delay("musicCrossFade", this.Name, 2.5, delegate {
            kirkStartPhase2B();
        });
        game.statusmode.clearInfoScreens();
    }

    /// <summary>
    /// Fades out the generator loop on channel 7, starts the door music, switches off the search
    /// arrows and sets kirkPhase to 2. It lights arrow 10 and starts the build countdown.
    /// </summary>
    public void kirkStartPhase2B()
    {
        audioHelper.fadeSFXChannelTo(7, 0, 2.0f);
        audioHelper.fadeAmbienceChannelOut(2.0f);
        audioHelper.playMusicChannel("doorSuspense", 2.0f, 1.0f, true);

        game.doorMode.changeDoor("closed");
        delaySystem.delay("generatorFound", this.Name, 0.5, delegate { update_display(); });
        for (int i = 0; i < 4; ++i)
        {
            game.arrows[searchLoc[i]].modeOff();
        }

        kirkPhase = 2;
        // Arrows 8 and 22 keep the build handlers set in changePath, so the countdown started here
        // decides whether they still raise the slice value.
        game.doorMode.doorScoopAutoKick = true;
        update_lamps();
        game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 2);
        
        secondsTimer = jackpotPhase2Seconds;
        phase2jackpotBuildEnable = true;
        audioHelper.speechRange("kirk_phase2_", 4);
        failReason = "DOOR STARTS MULTIBALL";
    }

/////////////////////PHASE 2////////////////////////////////

    public bool evt_doorKnocked()
    {

        if (kirkPhase==2)
        {
            game.display.Text("KIRK MODE: Door catch for sling");
            phase2jackpotBuildEnable = false;
            game.doorMode.attemptMagnetCapture(2.0f);
        }

        return true;
    }
    
    public bool evt_magnetCaptureFAIL()
    {
        return true;
    }

    /// <summary>
    /// This handler checks no phase: a successful capture always opens the door and plays the
    /// multiball start clip.
    /// </summary>
    public bool evt_magnetCaptureOK()
    {
        game.doorMode.changeDoor("open");

        game.display.videoSplash("kirkMBstart");
        audioHelper.playSFX("kirkMBstart");

        return true;
    }

    /// <summary>
    /// Phase 2 only. It slings the ball through the door, then after the configured hold time plus
    /// 1.5 s closes the door and starts the multiball. For example, a hold of 2 waits 3.5 s.
    /// </summary>
    public bool evt_mistTimeOut()
    {
        if (kirkPhase != 2)
        {
            return true;
        }

        game.doorMode.magnaDoorSling();
        double slingWait = (double)game.gameplay_settings.door_sling_hold_time.value + 1.5;
        delaySystem.delay("ballThroughDoor", this.Name, slingWait, delegate
        {
            game.doorMode.changeDoor("closed");
            startKirkMB_A();
        });
        return true;
    }

    /// <summary>
    /// Stops the music, ambience and build countdown, then asks logicMode to run its shutdown
    /// sequence with the "kirkShutdownWait" name.
    /// </summary>
    public void beginShutdown()
    {
        audioHelper.fadeMusicChannelOut(1.0f);
        audioHelper.fadeAmbienceChannelOut(1.0f);

        phase2jackpotBuildEnable = false;
        game.logicMode.shutdown_start("kirkShutdownWait");
    }
    /// <summary>
    /// Reacts only in phase 2, where it starts the multiball show. This is one of two routes to
    /// startKirkMB_A, the other being the door sling in evt_mistTimeOut.
    /// </summary>
    public bool evt_shutdown_complete()
    {
        if (kirkPhase != 2)
        {
            return true;
        }

        kirkMBshowA();
        return true;
    }

    /// <summary>
    /// Plays the start clip, schedules three shakes (at 0.4, 1.9 and 3.4 s) and starts the
    /// multiball at 4.8 s.
    /// </summary>
    public void kirkMBshowA()
    {
        game.doorMode.changeDoor("closed");
        timerActive = false;
        game.arrows[10].modeOff();

        game.display.videoSplash("kirkMBstartX");
        audioHelper.playSFX("kirkMBstartX");

        shakesLeft = 1;

        delaySystem.delay("gasShakeIt", this.Name, 0.4, delegate { shakeIt(); });
        delaySystem.delay("gasShakeItY", this.Name, 4.8, delegate { startKirkMB_A(); });

        game.doorMode.doorScoopAutoKick = true;
        failReason = "KEEP BALLS ACTIVE";
    }

    public void shakeIt()
    {
        game.knockershakermode.shakeItBaby(250, 25);
        game.lightShows.gasChaseShows[shakesLeft + 5].play();
        game.doorMode.leatherfaceShowTurn();

        shakesLeft += 1;
        if (shakesLeft < 4)
        {
            delaySystem.delay("gasShakeItX", this.Name, 1.5, delegate { shakeIt(); });
        }
    }


    /// <summary>
    /// Enters phase 3 before the lamps and display are redrawn, so both draw the multiball
    /// versions. It swaps insert layers and turns off light shows; endKirkMode restores both.
    /// </summary>
    public void startKirkMB_A()
    {
        kirkPhase = 3;
        audioHelper.playMusicChannel("mb_4",2.0f,1.0f,true);

        update_display();
        game.logicMode.apronControl(true);
        game.logicMode.giBinaryControl(true);

        rgbMode.setFlash("topper", 0, 40, game.kitMagenta);
        rgbMode.setFlash("speakers", 0, 40, game.kitMagenta);
        delaySystem.delay("cabColorResume", this.Name, 2.0, delegate {
            meatStockCabColor();
        });

        pinAPI.swapInsertLayers = true;
        pinAPI.lightShowEnable = false;

        game.logicMode.checkComboBarPaintButtons();

        game.arrows[8].modeHandlerOff();
        game.arrows[22].modeHandlerOff();
        game.arrows[10].modeOff();

        update_lamps();
        // Sets every column to state 1 and arms the seven column arrows before launchKirkMB adds
        // balls 1 s later.
        drawCompleteMeat();

        game.knockershakermode.shake_1_sec();
 
        delaySystem.delay("tiltRevert", this.Name, 2.0, delegate { game.tiltmode.setTiltSuppress(false); });

        int chainsawValue = game.logicMode.modSuperChainsaw * 1000000;

        if (chainsawValue > 0)
        {
            var bonusText = new System.Text.StringBuilder("SUPER CHAINSAW BONUS: ");
            bonusText.Append(game.convertScore(chainsawValue));
            game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0, 7, bonusText.ToString(), 640, 620, 4);
        }

        // The start award is 1,000,000 × (wins + 1) plus 1,000,000 per super chainsaw level. For
        // example, 0 wins and level 2 give 3,000,000 before leatherMux.
        addModeScore((1000000 * (game.logicMode.kirkWins + 1) ) + chainsawValue, 0.3f);

        delaySystem.delay("pamWaitVoice", this.Name, 3.0f, delegate {
            game.doorMode.changeDoor("open");
            audioHelper.speechRange("kirk_phase3_", 4);
        });
        delaySystem.delay("killMBWaitA", this.Name, 1, delegate { launchKirkMB(); });

        // The door is closed now, and the 3 s delay above opens it again along with the phase 3
        // speech.
        game.doorMode.changeDoor("closed");
        failReason = "CLEAR ALL MEAT SHOTS";
        game.logicMode.grinderEnableTicks(20);
        game.logicMode.grinderEnable(0, true, true, true, new UnityEngine.Color32(255, 255, 0, 255), true);
        updateKirkInfoPhase2();
    }

    /// <summary>
    /// Sets the seven column arrows to red blinking and re-arms the two slice-build arrows.
    /// </summary>
    public void relightArrows()
    {
        
        for (int i = 0; i < 7; ++i)
        {
            game.arrows[jackpotLoc[i]].modeSet(this, 255, 0, 0, "blinking", 3);
        }
        game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 4, (AnonDelayedHandler)delegate { kirkSliceBuild(); });
        game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 4, (AnonDelayedHandler)delegate { kirkSliceBuild(); });
	}

    /// <summary>
    /// Starts the standard multiball ball save, adds two balls and turns on the meat animation that
    /// mode_tick drives.
    /// </summary>
    public void launchKirkMB()
    {
        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        game.trough.addMultiballs(2);
        meatAnimActive = true;
    }

    /// <summary>
    /// Rebuilds the seven LED lists in column order. Their lengths are 8, 5, 7, 4, 10, 12 and 8,
    /// and each length sets how many animation steps that column takes.
    /// </summary>
    public void fillMeat()
    {
        meatColumn.Clear();
        meatColumn.Add(new List<byte>() { 15, 13, 12, 9, 8, 7, 6, 5 });
        meatColumn.Add(new List<byte>() { 14, 29, 30, 31, 32 });
        meatColumn.Add(new List<byte>() { 28, 33, 54, 55, 57, 58, 70 });
        meatColumn.Add(new List<byte>() { 59, 72, 73, 69 });
        meatColumn.Add(new List<byte>() { 27, 34, 36, 53, 52, 51, 50, 49, 60, 74 });
        meatColumn.Add(new List<byte>() { 17, 18, 26, 25, 35, 24, 38, 37, 40, 42, 43, 48 });
        meatColumn.Add(new List<byte>() { 22, 23, 39, 41, 44, 45, 46, 47 });
    }

    /// <summary>
    /// Draws all seven columns, sets each column's start position to its last list entry, marks it
    /// whole and arms its arrow. It is called at phase 3 start and again after each cleared slab.
    /// </summary>
    public void drawCompleteMeat()
    {
        for (int i=0; i<7; ++i)
        {
            // drawMeatColumn returns the list length, so the position is the last index. For
            // example, column 3 has 4 entries, so its position starts at 3.
            meatColumnTop[i] = drawMeatColumn(i)-1;
            meatColumnState[i] = 1;
            game.arrows[meatColumnArrowIndex[i]].modeHandler(game.arrowColorModeActive, "blinking", 2, (arrowHandler)delegate (int column, int parm2, int parm3) { sliceMeatShotMade(column); },true,i);
        }

        game.logicMode.disableInsertPaint = true;
        game.bbqMode.redrawCollectedBBQletters();
        meatGone = false;
    }

    /// <summary>
    /// Pulses every LED of the column except the last list entry, and returns the full entry count.
    /// </summary>
    public int drawMeatColumn(int column)
    {
        for (int i=0; i < (meatColumn[column].Count-1); ++i)
        {
            pinAPI.pulseLight(meatColumn[column][i], game.arrowColorJackpot, 1, 1);
        }

        return (meatColumn[column].Count);
    }

    /// <summary>
    /// Advances each sliced column by one LED: it disables the LED at the current position and
    /// colours the one before it. When a column passes index 0 it becomes state 3.
    /// </summary>
    public void animateMeat()
    {
        for (int i=0; i < 7;++i)
        {
            if (meatColumnState[i]==2)
            {
                pinAPI.led_disable(meatColumn[i][meatColumnTop[i]], 1, false);
                meatColumnTop[i] -= 1;

                if (meatColumnTop[i] > -1)
                {
                    pinAPI.led_color(meatColumn[i][meatColumnTop[i]], game.arrowColorModeActive, 1, false);
                }
                else
                {
                    meatColumnState[i] = 3;
                    int columnsEmptied = 0;
                    for (int x=0; x < 7;++x)
                    {
                        if (meatColumnState[x]==3)
                        {
                            columnsEmptied += 1;
                        }
                    }
                    // When the seventh column empties, meatGone switches the screen to READY.
                    // After 2.3 s the whole slab is redrawn, so slabs repeat for as long as the
                    // multiball lasts.
                    if (columnsEmptied == 7)
                    {
                        meatGone = true;
                        delaySystem.delay("redrawMeatX", this.Name, 2.3, delegate {
                            drawCompleteMeat();
                            audioHelper.playSFX("new_meat");
                            update_display(1);
                        });
                    }
                }

                // After each step of column 2, the collected BBQ letters are painted again.
                if (i==2)
                {
                    game.bbqMode.redrawCollectedBBQletters();
                }
            }
        }
    }

    /// <summary>
    /// Handles a column shot. The apron flash, Leatherface spin and knocker fire on every call, but
    /// scoring and slicing happen only if the shot column is still whole.
    /// </summary>
    public void sliceMeatShotMade(int meatLastSliced)
    {
        game.logicMode.apronFlash(1.0f);
        int checkLeft = 0;
        int checkRight = 0;
        List<int> tagListLeft = new List<int>();
        List<int> tagListRight = new List<int>();

        game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10)) > 5);
        delaySystem.delay("knockers", this.Name, 0.25, delegate { coilControl.coils["knocker"].pulse(4); });
        
        if (meatColumnState[meatLastSliced] == 1)
        {
            meatAnimTimer = -11;
            meatSlices += 1;
            meatColumnState[meatLastSliced] = 2;
            game.arrows[meatColumnArrowIndex[meatLastSliced]].modeHandlerOff();


            // Counts the whole columns on each side of the shot. The side with fewer whole columns
            // is cut along with the shot column; the larger side stays.
            for (int right = (meatLastSliced+1); right < 7; ++right)
            {
                if (meatColumnState[right]==1)
                {
                    checkRight += 1;
                    tagListRight.Add(right);
                }
            }

            for (int left = (meatLastSliced-1); left > -1; --left)
            {
                if (meatColumnState[left] == 1)
                {
                    checkLeft += 1;
                    tagListLeft.Add(left);
                }
            }

            // Example: shooting column 2 with columns 0, 1 and 3–6 whole gives left 2 and right 4.
            // The two left columns go to state 2 and the "left" clip plays.
            if (checkLeft > checkRight)
            {

                foreach (int x in tagListRight)
                {
                    meatColumnState[x] = 2;
                    game.arrows[meatColumnArrowIndex[x]].modeHandlerOff();
                }
                meatSliceVideo("right");

            }
            else
            {
                if (checkRight > checkLeft)
                {
                    foreach (int x in tagListLeft)
                    {
                        meatColumnState[x] = 2;
                        game.arrows[meatColumnArrowIndex[x]].modeHandlerOff();
                    }
                    meatSliceVideo("left");

                }
                else
                {
                    // If no whole columns remain on either side, this shot finished the slab.
                    // Equal nonzero counts, such as shooting column 3 with all whole (3 against
                    // 3), cut a random side.
                    if ((checkRight == 0) && (checkLeft == 0))
                    {
                        meatSliceVideo("done");
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            foreach (int x in tagListRight)
                            {
                                meatColumnState[x] = 2;
                                game.arrows[meatColumnArrowIndex[x]].modeHandlerOff();
                            }
                            meatSliceVideo("right");
                        }
                        else
                        {
                                foreach (int x in tagListLeft)
                                {
                                    meatColumnState[x] = 2;
                                    game.arrows[meatColumnArrowIndex[x]].modeHandlerOff();
                                }
                                meatSliceVideo("left");

                        }
                    }
                }
            }
 
        }        
    }

    /// <summary>
    /// Scores one slice. On "done" the multiplier becomes 1 plus the number of completed slabs, so
    /// the first slab pays ×2 and the second ×3.
    /// </summary>
    public void meatSliceVideo(string direction="done")
    {
        int mux = 1;

        rgbMode.setFlash("topper", 1, 30, game.kitWhite);

        if (direction=="done")
        {
            meatSlabsCompleted += 1;

            // On the first completed slab it moves kirkActive from 1 to 2 and refreshes the main
            // lamps.
            if (game.logicMode.kirkActive==1)
            {
                game.logicMode.kirkActive = 2;
                game.logicMode.update_lamps();
            }

            mux += meatSlabsCompleted;
        }

        // For example, a slice value of 500,000 on the second completed slab gives 1,500,000.
        // meatSlabTotal records this amount before leatherMux, but the score gets the adjusted
        // amount.
        int theValue = meatSliceValue * mux;
        meatSlabTotal += theValue;

        switch (direction)
        {
            case "left":
                rgbMode.runShow(32, false, true, true, true, true);
                game.display.videoSplash("kirk_slice_left");
                audioHelper.playSFX("meat_slice_left");
                game.display.splashTextChunky("sliceValue", game.TCMred, game.TCMblack, 0, 12, game.convertScore(theValue),345,580,2,0.6);
                game.display.addAnimatedText(new textAnimate(game, "sliceValue", "chunky", 345, 580, 4, 4,"shake","single"), "splash");
                break;

            case "right":
                rgbMode.runShow(34, false, true, true, true, true);
                game.display.videoSplash("kirk_slice_right");
                audioHelper.playSFX("meat_slice_right");
                game.display.splashTextChunky("sliceValue", game.TCMred, game.TCMblack, 0, 12, game.convertScore(theValue), 935, 580, 2, 0.6);
                game.display.addAnimatedText(new textAnimate(game, "sliceValue", "chunky", 935, 580, 4, 4, "shake", "single"), "splash");
                break;

            case "done":
                rgbMode.runShow(33, false, true, true, true, true);
                game.display.videoSplash("kirk_slice_done");
                audioHelper.playSFX("meat_slice_done");
                game.display.splashTextChunky("sliceValue", game.TCMred, game.TCMblack, 0, 15, game.convertScore(theValue), 640, 580, 2, 0.6);
                game.display.addAnimatedText(new textAnimate(game, "sliceValue", "chunky", 640, 580, 4, 4, "shake", "single"), "splash");
                break;

        }

        delaySystem.delay("meatBalls", this.Name, 1.75, delegate { update_display();  });
        delaySystem.delay("meatCab", this.Name, 1.25, delegate { meatStockCabColor(); });
        addModeScore(theValue, 0.3f);
    }

    public void meatStockCabColor()
    {
        rgbMode.setFade("topper", 10, true, game.kitMagenta, game.kitOff);
        rgbMode.setFade("speakers", 10, true, game.kitOff, game.kitMagenta);
    }

    public bool evt_mode_door_scoop()
    {
        return true;
    }
    /// <summary>
    /// Repaints column 2 only while it is still whole, so a sliced or empty column is not drawn
    /// again.
    /// </summary>
    public bool evt_BBQ_paintover()
    {
        if (meatColumnState[2]==1)
        {
            drawMeatColumn(2);
        }
        return true;
    }

    public bool evt_combo_paintover()
    {
        return true;
    }

    /// <summary>
    /// In phase 3 each grinder tick plays one of three random crunch sounds (0–2), flashes the
    /// apron and scores 3,200.
    /// </summary>
    public bool evt_grinder_tick()
    {
        if (kirkPhase==3)
        {
            var crunch = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + crunch);
            game.logicMode.apronFlash(0.2f);
            addModeScore(3200);
        }

        return true;
    }


    /// <summary>
    /// Raises kirkWins, which scales every wins-based value, timer and path count the next time the
    /// mode starts.
    /// </summary>
    public void setWinState()
    {
        game.doorMode.removeModeStart("subS_kirk");
        game.logicMode.kirkWins += 1;
        game.logicMode.checkForModes();
    }
    public void setRestartState()
    {}


    /// <summary>
    /// Adds whatever speed bonus was left at the end of phase 1 (it stops draining after that),
    /// with the record splash suppressed, then lists the totals under the given status.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        addModeScore(findSpeedBonus,0.3f,false);

        game.showTotalsMode.addModeTotal("KIRK", "PATH SPEED BONUS", game.convertScore(findSpeedBonus), modeStatus);
        game.showTotalsMode.addModeTotal("KIRK", "MEAT SLICED", meatSlices.ToString(), modeStatus);
        game.showTotalsMode.addModeTotal("KIRK", "MEAT SLAB TOTAL", game.convertScore(meatSlabTotal), modeStatus);
        game.showTotalsMode.addModeTotal("KIRK", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Saves the record first, then cancels every delay keyed to this mode so no pending callback
    /// runs after teardown. It restores the features paused in the constructor and finally queues
    /// the mode for termination.
    /// </summary>
    public void endKirkMode()
    {
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        game.logicMode.kirkActive = 0;
        delaySystem.cancel_delayed_mode(this.Name);
        audioHelper.fadeSFXChannelTo(7, 0, 0.5f);

        // led_disable is called over the 0–76 range once with each flag value.
        pinAPI.led_disable(0, 76, true);
        pinAPI.led_disable(0, 76, false);

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        game.display.Text("----------------------------------------KIRK MODE END");
        audioHelper.panSFXChannelSet(7, 0);

        audioHelper.playMusicChannel("kirk_ramp_4", 0.25f, 1.0f, false);
 
 
        pinAPI.swapInsertLayers = false;
        pinAPI.lightShowEnable = true;

        for (int i = 0; i < 14; ++i)
        {
            game.arrows[i].modeHandlerOff();
        }

        game.doorMode.doorScoopAutoKick = true;
        game.logicMode.grinderDisableTicks();

        // A ball held in the grinder is dumped; otherwise the grinder is switched off. The disable
        // call after this runs in both cases.
        if (game.logicMode.isGrinding)
        {
            game.display.Text("Ball on grinder, dumping...");
            game.logicMode.dumpGrinder();
        }
        else
        {
            game.logicMode.grinderDisable();
        }

        game.logicMode.grinderDisable();

        pinAPI.led_disable("door_kill_square", 1);
        pinAPI.led_disable("door_mode_square", 1);
        game.logicMode.combo_settings(true,true);

        // The LCD state is changed to ending only when the game is not tilted.
        if (!game.tiltmode.tilted)
        {
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.logicMode.unpauseSelection();
        pinAPI.led_disable(0, 76, true);
        game.hookLockMode.hookLockPause(false);
        game.logicMode.disableInsertPaint = false;
        game.logicMode.progressEnable();


        modestarted = false;
        game.addToTerminateList(this.Name);

    }

    /// <summary>
    /// A tilt always counts as a loss. Otherwise one completed slab is enough to win, and each
    /// winning check also calls modeCompletedCheck.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted)
        {
            return false;
        }

        bool complete = false;
        if (meatSlabsCompleted>0)
        {
            complete = true;
            game.logicMode.modeCompletedCheck();
        }

        return complete;

    }

    /// <summary>
    /// On a win, kirkWins is raised before the totals are shown. On a loss, totals are shown with
    /// failReason only when not tilted; either way the mode ends.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endKirkMode();
        }
        else
        {
            setRestartState();

            if (!game.tiltmode.tilted)
            {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);
            }
            endKirkMode();
 
        }


   }

    /// <summary>
    /// Only the end of the phase 3 multiball settles the mode. Ball-count changes in earlier phases
    /// are ignored here.
    /// </summary>
    public bool evt_MBover()
    {
        if (kirkPhase != 3)
        {
            return true;
        }
        checkWinCondition();

        return true;
    } 

    /// <summary>
    /// Ends the mode when the ball drains in any phase. It sends totals but does not run the totals
    /// display, and here the totals go before setWinState.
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

        endKirkMode();

        return true;
    }

    /// <summary>
    /// modeWasWon returns false while tilted, so a tilt always takes the loss branch without
    /// showing totals.
    /// </summary>
    public bool evt_tilt()
    {
        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd", this.Name, 0.75, delegate { update_display(); });
        return true;
    }

    /// <summary>
    /// The door_mode_square lamp is solid in phases 1 and 3 and blinking in phase 2; the main lamp
    /// update runs afterwards.
    /// </summary>
    public override bool update_lamps()
    {
        switch (kirkPhase)
        {
            case 1:
                pinAPI.led_color("door_mode_square", game.arrowColorModeActive,1);
            break;

            case 2:
                pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 2,1);
                break;

            case 3:
                pinAPI.led_color("door_mode_square", game.arrowColorModeActive,1);
                break;
        }
        game.logicMode.update_lamps();
        return true;
    }

    /// <summary>
    /// Updates both timer texts in place by key, without rebuilding the display list.
    /// </summary>
    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", secondsTimer.ToString());
        game.display.update_chunky_text("timer_right", secondsTimer.ToString());
    }
    /// <summary>
    /// Refreshes the bonus and paths texts by key every second from mode_tick, without rebuilding
    /// the display list.
    /// </summary>
    public void updateBonusPathText()
    {
        var bonusText = new System.Text.StringBuilder("BONUS: ");
        bonusText.Append(game.convertScore(findSpeedBonus));
        game.display.update_chunky_text("speedBonusText_1", bonusText.ToString());
        game.display.update_chunky_text("speedBonusText_2", bonusText.ToString());

        var pathsText = new System.Text.StringBuilder("PATHS LEFT: ");
        pathsText.Append(pathShots);
        game.display.update_chunky_text("pathText_1", pathsText.ToString());
        game.display.update_chunky_text("pathText_2", pathsText.ToString());

    }


    /// <summary>
    /// Draws the search screen. Arrows appear only for slots in state 0 or 99, so a path already
    /// marked wrong vanishes; the outer arrows sit lower at y 200.
    /// </summary>
    public bool dis_kirkSearch_A()
    {
        int startPos = 190;
        float red = 15f;

        if (game.logicMode.modSpeedBooster>0)
        {
            game.display.baseTextChunky("JERRY_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 80, 4);
        }

        for (int i=0; i<4; ++i)
        {
            int yPos = 120;
            if ((i==0) || (i==3))
            {
                yPos = 200;
            }

            if ((searchSpot[i]==0) || (searchSpot[i] == 99))
            {
                 game.display.arrowLCD("whiteArrow", searchArrowXpos[i], yPos, red, 6, 0, 100, "blackArrow");
            }

            startPos += 300;
            red -= 10;
        }

        game.display.baseTextChunky("yellow shotsA", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "WHITE SHOTS", 640, 290, 6);
        game.display.baseTextChunky("yellow shotsB", game.TCMred, game.TCMblack, -10, 0, 10, "FIND GENERATOR", 640, 395);
        game.display.addAnimatedText(new textAnimate(game, "yellow shotsB", "chunky", 640, 395, 630, 650, "hori", "single"), "base");


        StringBuilder bonusText = new StringBuilder("BONUS: ");
        bonusText.Append(game.convertScore(findSpeedBonus));
        game.display.baseTextChunky("speedBonusText_1", game.TCMyellow, game.TCMblack, -10, 0, 6, bonusText.ToString(), 50, 495, 0, "TCM_1", "left");

        StringBuilder pathsText = new StringBuilder("PATHS LEFT: ");
        pathsText.Append(pathShots);
        game.display.baseTextChunky("pathX_1", game.TCMyellow, game.TCMblack, -10, 0, 6, pathsText.ToString(), 1230, 495, 0, "TCM_1", "right");

        game.basegamemode.draw_base_scores();
        return true;
    }


    /// <summary>
    /// Second frame of the search display list, drawing the same bonus and paths texts a few pixels
    /// higher and in a larger size.
    /// </summary>
    public bool dis_kirkSearch_B()
    {
        if (game.logicMode.modSpeedBooster>0)
        {
            game.display.baseTextChunky("JERRY_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 70, 4);
        }

        StringBuilder bonusText = new StringBuilder("BONUS: ");
        bonusText.Append(game.convertScore(findSpeedBonus));
        game.display.baseTextChunky("speedBonusText_1", game.TCMyellow, game.TCMblack, -10, 0, 7, bonusText.ToString(), 50, 490, 0, "TCM_1", "left");

        StringBuilder pathsText = new StringBuilder("PATHS LEFT: ");
        pathsText.Append(pathShots);
        game.display.baseTextChunky("pathX_1", game.TCMyellow, game.TCMblack, -10, 0, 7, pathsText.ToString(), 1230, 490, 0, "TCM_1", "right");

        game.basegamemode.draw_base_scores();
        return true;
    }



    /// <summary>
    /// Door screen while the build countdown runs, showing the slice value with a vertical wobble
    /// and both timer digits.
    /// </summary>
    public bool dis_kirkEnterDoor_A()
    {

        StringBuilder sliceText = new StringBuilder("SLICE VALUE: ");
        sliceText.Append(game.convertScore(meatSliceValue));
        game.display.baseTextChunky("jackpot_1A", game.TCMred, game.TCMblack, -10, 0, 7, sliceText.ToString(), 640, 475, 4);
        game.display.addAnimatedText(new textAnimate(game, "jackpot_1A", "chunky", 640, 475, 470, 480, "vert", "single"), "base");


        if (phase2jackpotBuildEnable)
        {
            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 85, 100);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 1195, 100);
        }
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Draws the ENTER DOOR prompt and arrow in every phase 2 state; the timer is drawn only while
    /// the countdown runs.
    /// </summary>
    public bool dis_kirkEnterDoor_B()
    {
        if (phase2jackpotBuildEnable)
        {
            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 85, 70);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsTimer.ToString(), 1195, 70);
        }

        game.display.arrowLCD("yellowArrow", 470, 292, 0, 4, 0, 100, "blackArrow");

        game.display.baseTextChunky("enter_prompt", game.TCMyellow, game.TCMblack, -10, 0, 13, "ENTER DOOR", 470, 459);
        game.display.addAnimatedText(new textAnimate(game, "enter_prompt", "chunky", 485, 459, 4, 4, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Used in place of A once the countdown has ended, showing the slice value with no timer.
    /// </summary>
    public bool dis_kirkEnterDoor_C()
    {
        StringBuilder sliceText = new StringBuilder("SLICE VALUE: ");
        sliceText.Append(game.convertScore(meatSliceValue));
        game.display.baseTextChunky("jackpot_1B", game.TCMred, game.TCMblack, -10, 0, 7, sliceText.ToString(), 640, 490);

        game.basegamemode.draw_base_scores();
        return true;
    }








    /// <summary>
    /// With the slab cleared it shows READY SLICER plus the player's word from playerText, for
    /// example "SLICER TWO". Otherwise it shows the shoot prompt over the meat image.
    /// </summary>
    public bool dis_kirk_MB_prompt_A()
    {
        drawMeat("A");
        if (meatGone)
        {
            game.display.baseTextChunky("whiteShotsSteakXX", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "READY", 340, 180, 4);
            StringBuilder slicerText = new StringBuilder("SLICER ");
            slicerText.Append(playerText[game.getCurrentPlayer()]);
            game.display.baseTextChunky("whiteShotsSteakYY", game.TCMoffwhite, game.TCMblack, -10, 0, 10, slicerText.ToString(), 340, 300, 4);
        }
        else
        {
            game.display.baseTextChunky("whiteShotsSteakAA", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS", 340, 410);
            game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakAA", "chunky", 340, 410, 3, 3, "shake", "single"), "base");
            game.display.baseTextChunky("whiteShotsSteakBA", game.TCMred, game.TCMblack, -10, 0, 7, "SLICE UP STEAK", 340, 490, 4);
            game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakBA", "chunky", 340, 490, 485, 495, "vert", "single"), "base");
        }
        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_kirk_MB_prompt_B()
    {

        drawMeat("B");
        game.display.baseTextChunky("whiteShotsSteakAB", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS", 340, 400);
        game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakAB", "chunky", 340, 400, 3, 3, "shake", "single"), "base");

        game.display.baseTextChunky("whiteShotsSteakBB", game.TCMred, game.TCMblack, -10, 0, 7, "SLICE UP STEAK", 340, 480, 4);
        game.display.addAnimatedText(new textAnimate(game, "whiteShotsSteakBB", "chunky", 340, 480, 475, 485, "vert", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Draws one image per whole column over a background, so sliced columns disappear from the
    /// screen. Nothing is drawn while meatGone is set.
    /// </summary>
    public void drawMeat(string suffix)
    {
        if (meatGone)
        {
            return;
        } 

        for (int i = 0; i < 7; ++i)
        {
            if (meatColumnState[i]==1)
            {
                game.display.baseImage("meat_slice_" + i, "meat_" + i + suffix, 340, 181, -5);
            }
        }
        game.display.baseImage("meat_BG", "meat_BG", 340, 181, -4);

    }

    /// <summary>
    /// Rebuilds the display list for the current phase. The which argument only reaches the phase 3
    /// list, and the redraw after a cleared slab passes 1.
    /// </summary>
    public void update_display(int which = -1)
    {
        game.displayUpdateTimeCheck();

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        switch (kirkPhase)
        {

            case 1:
                game.displaylist.addDisplayList("kirkSearch_A");
                game.displaylist.addDisplayList("kirkSearch_B");
                game.displaylist.runDisplayList();
            break;

            case 2:
                // The countdown flag decides whether frame A (timer and value) or frame C (value
                // only) comes before the ENTER DOOR frame.
                if (phase2jackpotBuildEnable)
                {
                    game.displaylist.addDisplayList("kirkEnterDoor_A");
                }
                else
                {
                    game.displaylist.addDisplayList("kirkEnterDoor_C");
                }
				game.displaylist.addDisplayList("kirkEnterDoor_B");
                game.displaylist.runDisplayList();
            break;

            case 3:
                game.displaylist.addDisplayList("kirk_MB_prompt_A");
                game.displaylist.addDisplayList("kirk_MB_prompt_B");
                game.displaylist.runDisplayList(which);
            break;
        }
    }    
    
    /// <summary>
    /// Applies leatherMux, truncating to an int, adds to the mode total, tracks the record and
    /// passes the adjusted points to the game score. For example, 50,000 at 1.2 scores 60,000.
    /// </summary>
    public int addModeScore(int points, double theDelay=0.0f, bool canShowRecord = true)
    {
 
        int adj = (int)(points * leatherMux);
        modeTotalScore += adj;
        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;
            // The record splash and the change of top name to "YOU" happen only once per mode.
            // After that, only modeTopScore keeps rising.
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord)
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }
        game.addScore(adj, theDelay);
        return adj;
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
        /// Phase 2 has no case, so its status screen stays clear.
        /// </summary>
        public bool evt_refresh_status_screen()
    {
        switch (kirkPhase)
        {
            case 1:
                updateKirkInfoPhase1();
                break;

            case 3:
                updateKirkInfoPhase2();
                break;
        }
        return true;
    }


}
