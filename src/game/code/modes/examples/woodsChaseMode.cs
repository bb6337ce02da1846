/*
 * Runs a timed pinball mode in which the player hits a blue combo arrow to find a victim, chains
 * combos to build that victim's value, then scoops the lit door to trap the victim and bank the
 * value. The constructor pauses the base game's progress, turns off arrow handlers, and sets the
 * countdown, the per-second time bonus and an optional character multiplier. It then uses timed
 * delays to enter phase 1 and start the timer. mode_tick counts seconds and animates the worm,
 * while combo, door-scoop and switch events drive the scoring methods, each paying through
 * addModeScore. After the last victim is trapped, phase 5 starts a bouncing lamp worm whose
 * switches collect the mega value; that collection or the timer running out calls
 * checkWinCondition, which records results and hands off to endWoodsChaseWood to restore the game
 * and end the mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class woodsChaseMode : Mode
{
    pinballController game;
    private string player_name;
    /// <summary>
    /// Added into findTarget in the constructor, so it raises the clamped target count by one.
    /// </summary>
    private int modeCycles = 1;
    private mode_score modeScoreObject;
    private string winStatusString;

    /// <summary>
    /// Set the first time modeTotalScore passes the stored record; endWoodsChaseWood saves a new
    /// mode record only when this is true.
    /// </summary>
    private bool modeScoreBeatFlag;
    private string modeTopName;
    /// <summary>
    /// Starts as the stored record, then follows modeTotalScore upward once the record is passed
    /// (see addModeScore).
    /// </summary>
    private long modeTopScore;
    private int modeTotalScore;
    public bool modestarted;

    /// <summary>
    /// Ticks counted toward the next second; mode_tick turns every 50 of them into one second off
    /// secondsCounter.
    /// </summary>
    int secondsTick;
    /// <summary>
    /// Countdown length used when each victim's timer restarts; victimTrappedInHouse lowers it by 5
    /// per trap, with a floor of 20.
    /// </summary>
    private int secondsStart;
    int secondsCounter;
    /// <summary>
    /// Gates the countdown; cleared while trap and worm splashes play and set again by delayed
    /// callbacks.
    /// </summary>
    bool timerActive;

    /// <summary>
    /// 0 until the start splash finishes, 1 while chasing victims, 5 during the final worm;
    /// update_display and the combo events switch on it.
    /// </summary>
    public int woodsPhase;
    /// <summary>
    /// Lets evt_combo_timeout react only after a combo has become ready or been made; a door trap
    /// clears it again.
    /// </summary>
    bool timeOutEnabled;
    int findTarget;



    /// <summary>
    /// The nine arrow indexes that can start a victim chase; the values index both game.arrows and
    /// arrowVictimList.
    /// </summary>
    int[] comboArrowIndex = new int[] { 0, 1, 5, 7, 9, 11, 12, 2, 3};

    bool combosReady;
    /// <summary>
    /// False for the first combo after arrows are lit and true once one is made, which switches the
    /// labels from "COMBO MADE" to "COMBO CHAINED" and changes the phase 1 background.
    /// </summary>
    bool comboChainActive;
    int woodsComboValue = 100000;
    /// <summary>
    /// Multiplier applied by addModeScore to every award; the constructor raises it only for the
    /// leatherface character.
    /// </summary>
    float woodsMux = 1.0f;
    /// <summary>
    /// Status text passed to the totals screen when the mode is failed.
    /// </summary>
    string failReason = "CHAIN BLUE SHOTS";
    /// <summary>
    /// Arrow index that began the current chase, or -1 when none; trapping a victim marks that
    /// arrow as used in arrowVictimList.
    /// </summary>
    int comboChainStartingArrow = -1;

    /// <summary>
    /// 1-based victim currently being chased; it scales each combo's value and decides when the
    /// final phase starts.
    /// </summary>
    int victimNumber = 1;
    int victimsTrapped;
    int chaseCountTotal;

    int doorCatchValue;
    /// <summary>
    /// Sum of secondsCounter * bonusPerSecond taken at each trap; paid once in sendModeTotals
    /// rather than at trap time.
    /// </summary>
    int timeBonus;
    int bonusPerSecond;

    /// <summary>
    /// Value built for the current victim; zero means no chase has been started for it, which the
    /// door scoop and prompts test.
    /// </summary>
    int victimValue;
    /// <summary>
    /// Running sum of every value gained across all victims; it is not reset at a trap, so it
    /// includes amounts already banked there.
    /// </summary>
    int victimTotal;

    /// <summary>
    /// One flag per arrow index 0 to 12; false means that arrow already started a trapped victim's
    /// chase and stays dim in lightComboArrows.
    /// </summary>
    public bool[] arrowVictimList = new bool[] { true,true, true, true, true, true, true, true, true, true, true, true, true,};

    /* Worm mode variables*/
    bool wormActive;

    /// <summary>
    /// Position in wormLights of the worm's first lamp; moves one step per worm frame between 0 and
    /// wormLastIndexEdge.
    /// </summary>
    int wormIndex;
    bool wormDir = true;
    int wormLastIndex;
    /// <summary>
    /// Highest start position (Count - 4); mode_tick reverses direction when wormIndex reaches it.
    /// </summary>
    int wormLastIndexEdge;
    /// <summary>
    /// Ticks left before the next worm frame; reset to 10 after each frame.
    /// </summary>
    int wormTimer;
    /// <summary>
    /// Lamp numbers paired by position with wormSwitches, so the same index gives a lamp and the
    /// switch that collects the worm there.
    /// </summary>
    List<byte> wormLights = new List<byte>();
    List<string> wormSwitches = new List<string>();
    /// <summary>
    /// Brightness profile across the five lamps drawwn by drawWorm: off, dim, full white, dim, off,
    /// giving a bright center with soft ends.
    /// </summary>
    Color32[] wormColor = new Color32[]
    {
        new Color32(0, 0, 0, 255),
        new Color32(75, 75, 75, 255),
        new Color32(255, 255, 255, 255),
        new Color32(75, 75, 75, 255),
        new Color32(0, 0, 0, 255)
    };



    /// <summary>
    /// Priority 100 and the mode name are given to the base Mode; this.Name is later used as the
    /// owner key for every delay, so endWoodsChaseWood can cancel them together.
    /// </summary>
    public woodsChaseMode(pinballController game) : base(game, 100, "woodsChaseMode", "game")
    {

        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer().ToString();
        // Looks up this mode's stored record holder and score so the top line and record beating
        // can be tracked while playing.
        modeScoreObject = highscoreHandler.getModeScoreObject("WOODS CHASE");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        this.winStatusString = "TOTAL WINS: " + game.logicMode.woodsChaseWins.ToString();

        this.game = game;
        this.modestarted = true;
        this.victimNumber = 1;
        this.modeTotalScore = 0;

        // Clears other features and combos, pauses base-game progress and turns off the handlers
        // of arrows 0 to 13 so only this mode lights arrows.
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        audioHelper.fadeStop();
        game.logicMode.killAllCombos();
        for (int i = 0; i < 14; i++)
        {
            this.game.arrows[i].modeHandlerOff();
        }
        this.victimValue = 0;
        this.game.doorMode.changeDoor("close");
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        this.game.logicMode.update_lamps();
        this.update_lamps();

        this.winStatusString = "TOTAL WINS: " + game.logicMode.woodsChaseWins.ToString();
        // Starting countdown from the game's seconds helper, given 60, the win count, 10 and 30.
        this.secondsStart = game.calculateSeconds(60,game.logicMode.woodsChaseWins, 10,30);
        // Time bonus per remaining second grows with past wins: 0 wins gives 10,000, 2 wins gives
        // 30,000 per second.
        this.bonusPerSecond = (game.logicMode.woodsChaseWins + 1) * 10000;
        game.doorMode.leatherfaceFindHome();
     
        this.woodsPhase = 0;
        this.timerActive = false;
        this.game.display.videoSplash("woodsModeStart", 100, 0.25);
        audioHelper.playSFX("woodsModeStart");
        audioHelper.speechRange("another_victim_",2);

        // Leatherface adds 10 percent per past win plus one: with 2 wins the bonus is 0.3,
        // woodsMux becomes 1.3 and the splash reads "+30%".
        if (game.logicMode.getCharacter() == "leatherface")
        {
            float leatherfaceBonus = 0.1f * (game.logicMode.woodsChaseWins+1);
            this.woodsMux = 1.0f + leatherfaceBonus;
            int percent = (int)(leatherfaceBonus * 100);
            game.display.splashTextChunky("LFBonusA", this.game.TCMyellow, this.game.TCMblack, 0, 8, "LEATHERFACE", 640, 540, 0, 3, 1999, "center", -5);
            System.Text.StringBuilder percentValue = new System.Text.StringBuilder(percent.ToString());
            percentValue.Append("%");
            game.display.splashTextChunky("LFBonusB", this.game.TCMyellow, this.game.TCMblack, 0, 8, "CHARACTER BONUS: +" + percentValue.ToString(), 640, 630, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + percentValue.ToString());

        }

        // The countdown starts 6.75 seconds in, after the start splash and the delayed first
        // arrows.
        delaySystem.delay("timerActive", this.Name, 6.75, delegate ()
        {
            this.timerActive = true;
        });
        // Schedules the rear scoop handling after 3.5 seconds while the start splash plays.
        this.game.doorMode.rearScoopTimer(3.5, true, true);
        delaySystem.delay("startSplashWaitZ", this.Name, 3.25, delegate ()
        {
            game.lightShows.woodsLaunch.play(2);
        });
        

        this.game.doorMode.changeDoor("closed");

        // Target count grows with wins and modeCycles and shrinks with the speed booster, clamped
        // to 1 to 9; for example 2 wins, 1 cycle and no booster give 4, so doorCatchValue is
        // 2,000,000.
        this.findTarget = game.logicMode.woodsChaseWins + 1 + modeCycles - game.logicMode.modSpeedBooster;
        if (findTarget < 1) findTarget = 1;
        if (findTarget > 9) findTarget = 9;        
        this.doorCatchValue = 500000 * findTarget;

        // Restarts the tick counter so the first second is a full 50 ticks.
        this.secondsTick = 0;
        this.secondsCounter = secondsStart;

        
        foreach (arrow a in game.arrows)
        {
            a.enableCombo();
        }


        // Phase 1 and the blue arrows only appear after 3.5 seconds, so events gated on phase 1 do
        // nothing during the splash.
        delaySystem.delay("firstArrowSpawn", this.Name, 3.5, delegate ()
        {
            // No drawings until splash is fully done
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            this.woodsPhase = 1;
            this.update_display();
            lightComboArrows();
        });
        
        // Play environment tracks
        audioHelper.playMusicChannel("woods_env_m",1.0f,1.0f,true);
        // Music ramp starts 6 seconds in and lasts 14 seconds (see musicRamp).
        delaySystem.delay("woodsRamp1", this.Name, 6, delegate ()
        {
            musicRamp("woods_ramp_1", 14);
        });
        // Combo window for the mode is twice the sum of the base single-combo timer and the
        // player's combo-window modifier; endWoodsChaseWood restores the defaults.
        game.logicMode.setComboTimerDefault((game.comboSingleTimerStart + game.logicMode.modComboWindow) * 2);
        rgbMode.setFade("topper", 10, true, game.kitBlue,game.kitOff);
        rgbMode.runShow(41);

        this.updateWoodsInfoPhase1();
    }

    /// <summary>
    /// Rebuilds the status info screen with the rules and the current mode score versus the record;
    /// called at start and by evt_refresh_status_screen in phase 1.
    /// </summary>
    public void updateWoodsInfoPhase1()
    {
        // Update the mode info screen
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("WOODS CHASE", winStatusString);
        game.statusmode.addInfoDetail(0, "HOUSE CAPTURES BUILD", 1, 0);
        game.statusmode.addInfoDetail(1, "LEATHERFACE MULTIPLIER", 1, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(this.modeTotalScore), 0, 0);
        // Shows the record holder name through parseCurrentPlayer with this player's name, and the
        // top score, which follows the player's total once passed.
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }
    /// <summary>
    /// Info screen used by evt_refresh_status_screen in phase 5; it lists the same details as the
    /// phase 1 screen.
    /// </summary>
    public void updateWoodsInfoPhase2()
    {
        // Update the mode info screen
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("WOODS CHASE", winStatusString);
        game.statusmode.addInfoDetail(0, "HOUSE CAPTURES BUILD", 1, 0);
        game.statusmode.addInfoDetail(1, "LEATHERFACE MULTIPLIER", 1, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(this.modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }
    /// <summary>
    /// Per-tick update: advances the countdown when allowed and steps the worm animation when the
    /// worm is active.
    /// </summary>
    public override void mode_tick()
    {
        // The countdown pauses while timerActive is cleared or the game stops counting seconds or
        // flipper play is not allowed.
        if (this.timerActive && game.countSeconds && game.flipperAllowCounter)
        {
            this.secondsTick++;
            if (this.secondsTick == 50)
            {
                this.secondsTick = 0;
                this.secondsCounter--;
                // The mode ends one full second after the display reaches 0: from 1 the counter
                // drops to 0 and is shown, then the next second makes it -1 and checkWinCondition
                // runs.
                if (this.secondsCounter == -1)
                {
                    
                    checkWinCondition();
                    
                }
                else
                {
                    // Countdown sound for the remaining seconds, passing 10 as the threshold
                    // value.
                    audioHelper.countdown(this.secondsCounter,10);
                    updateTimerText();
                }
            }
        }
        // The worm moves one lamp every 10 ticks, after an initial 12-tick wait set by enableWorm.
        if (wormActive)
        {
            wormTimer--;
            if (wormTimer == 0)
            {
                wormTimer = 10;
                drawWorm();
                // Ping-pong motion: at an end the direction flips on that frame without moving, so
                // the worm pauses one frame at each end before turning.
                if (wormDir)
                {
                    if (wormIndex == wormLastIndexEdge)
                    {
                        wormDir = false;
                    }
                    else
                    {
                        wormIndex++;
                    }
                }
                else
                {
                    if (wormIndex == 0)
                    {
                        wormDir = true;
                    }
                    else
                    {
                        wormIndex--;
                    }
                }
            }
        }
    }


    /* Worm Mode */
    public void buildWorm()
    {
        wormLights.Add(13); wormSwitches.Add("left_front_scoop");
        wormLights.Add(12); wormSwitches.Add("left_front_scoop");
        wormLights.Add(9); wormSwitches.Add("left_front_scoop");

        wormLights.Add(8); wormSwitches.Add("left_orbit");
        wormLights.Add(7); wormSwitches.Add("left_orbit");
        wormLights.Add(6); wormSwitches.Add("left_orbit");
        wormLights.Add(5); wormSwitches.Add("left_orbit");

        wormLights.Add(29); wormSwitches.Add("left_ramp_2");
        wormLights.Add(30); wormSwitches.Add("left_ramp_2");
        wormLights.Add(31); wormSwitches.Add("left_ramp_2");
        wormLights.Add(32); wormSwitches.Add("left_ramp_2");

        wormLights.Add(54); wormSwitches.Add("standup_Q");

        wormLights.Add(55); wormSwitches.Add("drop_target");

        wormLights.Add(57); wormSwitches.Add("standup_B");
        wormLights.Add(58); wormSwitches.Add("left_sneakback");


        wormLights.Add(4); wormSwitches.Add("left_loop");
        wormLights.Add(3); wormSwitches.Add("left_loop");
        wormLights.Add(2); wormSwitches.Add("left_loop");

        wormLights.Add(70); wormSwitches.Add("left_ramp_1");

        wormLights.Add(72); wormSwitches.Add("door_opto");
        wormLights.Add(73); wormSwitches.Add("door_opto");
        wormLights.Add(69); wormSwitches.Add("door_opto");

        wormLights.Add(74); wormSwitches.Add("right_ramp_1");

        wormLights.Add(59); wormSwitches.Add("right_loop");
        wormLights.Add(60); wormSwitches.Add("right_loop");
        wormLights.Add(61); wormSwitches.Add("right_loop");

        wormLights.Add(49); wormSwitches.Add("captive_ball_rollover");
        wormLights.Add(50); wormSwitches.Add("captive_ball_rollover");
        wormLights.Add(51); wormSwitches.Add("captive_ball_rollover");
        wormLights.Add(52); wormSwitches.Add("captive_ball_rollover");
        wormLights.Add(53); wormSwitches.Add("captive_ball_rollover");

        wormLights.Add(40); wormSwitches.Add("right_ramp_2");
        wormLights.Add(42); wormSwitches.Add("right_ramp_2");
        wormLights.Add(43); wormSwitches.Add("right_ramp_2");
        wormLights.Add(48); wormSwitches.Add("right_ramp_2");

        wormLights.Add(44); wormSwitches.Add("right_orbit");
        wormLights.Add(45); wormSwitches.Add("right_orbit");
        wormLights.Add(46); wormSwitches.Add("right_orbit");
        wormLights.Add(47); wormSwitches.Add("right_orbit");
    }

    /// <summary>
    /// Starts the worm from a random middle position in a random direction; with 39 entries,
    /// wormLastIndexEdge is 35 and the start is drawn from 5 to 32, since Random.Range excludes its
    /// upper bound for ints.
    /// </summary>
    public void enableWorm()
    {
        wormLastIndexEdge = wormLights.Count - 4;
        wormLastIndex = wormLights.Count;
        wormIndex = UnityEngine.Random.Range(5, wormLastIndex - 6);
        wormDir = UnityEngine.Random.Range(0, 2) == 0? true : false ;
        wormActive = true;
        wormTimer = 12;

        // Looping running sound on SFX channel 8; collectWorm and endWoodsChaseWood stop that
        // channel.
        audioHelper.playSFX("woodsRunning", 8, true);
    }
    /// <summary>
    /// Repaints the base lamp state, then draws five lamps from wormIndex with the wormColor
    /// profile, skipping slots past the end of the list; at wormIndex 35 slots 35 to 38 are drawn
    /// and 39 is skipped.
    /// </summary>
    public void drawWorm()
    {
        game.logicMode.update_lamps();
        int slot = wormIndex;
        for (int i = 0; i < 5; i++)
        {
            if (slot < wormLastIndex)
            {
                pinAPI.led_color(wormLights[slot], wormColor[i]);
            }
            slot++;
        }
    }
    /// <summary>
    /// Turns off the four lamps starting at wormIndex after the worm is collected, before the lamps
    /// are refreshed.
    /// </summary>
    public void eraseWorm()
    {
        int slot = wormIndex;
        for (int i = 0; i < 4; i++)
        {
            pinAPI.led_disable(wormLights[slot]);
            slot++;
            if (slot > wormLastIndex)
            {
                slot = 0;
            }
        }
    }

    /// <summary>
    /// During the worm, any switch event whose name matches one of the four switches paired with
    /// the slots from wormIndex onward collects it; at wormIndex 7 that checks slots 7 to 10, all
    /// "left_ramp_2".
    /// </summary>
    public override void sw_any(int sw, string name, int state)
    {
        if (!wormActive)
        {
            return;
        }
        bool Hit = false;
        int slot = wormIndex;
        for (int i = 0; i < 4; i++)
        {
            if (name == wormSwitches[slot]) Hit = true;
            slot++;
            if (slot > wormLastIndex)
            {
                slot = 0;
            }
        }
        if (Hit)
        {
            collectWorm();
        }
    }

    /// <summary>
    /// Worm collected: stops the timer and worm, pays victimTotal through addModeScore and ends the
    /// mode through checkWinCondition after 3.5 seconds.
    /// </summary>
    public void collectWorm()
    {
        // Timer is stopped first so the countdown cannot call checkWinCondition a second time
        // while the collect splash plays.
        timerActive = false;
        wormActive = false;
        audioHelper.stopSFX(8);
        game.logicMode.giFlash(2, 255, 2.5, 255);
        eraseWorm();
        game.logicMode.update_lamps();
        game.lightShows.woodsFinal.play(2);

        game.display.videoSplash("woodsPhaseTotals");
        game.display.splashTextChunky("trapped2", this.game.TCMoffwhite, this.game.TCMred, 0, 10, "DOUBLE VICTIM VALUE",640, 230, 0, 0.5, 1999, "center", -5);
        game.display.splashTextChunky("trappedValue", this.game.TCMyellow, this.game.TCMblack, 0, 18, game.convertScore(victimTotal),640, 385, 2, 0.5, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "trappedValue", "chunky", 640, 385, 0, 100, "zoom", "chainStart"), "splash").setScaleTime(0.75);
        game.display.addAnimatedText(new textAnimate(game, "trappedValue", "chunky", 640, 385, 7, 7, "shake", "chainEnd"), "splash");

        game.display.splashTextChunky("trapped3", this.game.TCMoffwhite, this.game.TCMred, 0, 10, "COLLECTED!", 650, 540, 0, 0.5, 1999, "center", -5);
        audioHelper.playSFX("enter_door");
        delaySystem.delay("woodsPhaseTotals", this.Name, 0.5, delegate ()
        {
            audioHelper.playSFX("frankChop1");
        });
        // Pays the whole victimTotal, so every value gained in the mode, including what was banked
        // at each trap, is awarded again here after woodsMux scaling.
        addModeScore(victimTotal,0.3);
        delaySystem.delay("woodsPhaseTotals", this.Name, 3.5, delegate ()
        {
            checkWinCondition();
        });


    }


    /// <summary>
    /// Plays rampToWhat on the ambience channel, fades music to the game's mix level, and after
    /// howLong seconds fades the ambience out and the music back to full.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong)
    {
        audioHelper.playAmbienceChannel(rampToWhat);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel,1.0f);
        delaySystem.delay("resumeWoodsMusic", this.Name, howLong, delegate ()
        {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(1f, 1.0f);
         
        });
    }


    /// <summary>
    /// Lights each of the nine candidate arrows: unused ones pulse light blue and call
    /// victimComboChaseStarted when hit, used ones are shown dim and solid with combos off.
    /// </summary>
    public void lightComboArrows(bool speechPrompt = true)
    {
        for (int i = 0; i < 9; i++)
        {
            if (arrowVictimList[comboArrowIndex[i]])
            {
                game.arrows[comboArrowIndex[i]].enableCombo();
                // The arrow index is passed as the last argument of the handler, and the callback
                // forwards its first value as the chase's starting arrow.
                game.arrows[comboArrowIndex[i]].modeHandler(game.arrowColorLightBlue, "pulsing", 1, delegate (int p0, int p1, int p2) { victimComboChaseStarted(p0); }, true, comboArrowIndex[i]);
            }
            else
            {
                game.arrows[comboArrowIndex[i]].disableCombo();
                game.arrows[comboArrowIndex[i]].modeHandlerOff();
                game.arrows[comboArrowIndex[i]].modeSet(this, game.logicMode.dimColor(game.arrowColorJackpot,5), "solid", 1, false);
            }
        }

        // Optional voice prompt; the default plays it on every relight, including after a timeout
        // or trap.
        if (speechPrompt)
        {
            audioHelper.playVoice("start_combos");
        }
    }
    /// <summary>
    /// First hit on a blue arrow: clears all nine arrow handlers, records the starting arrow, adds
    /// the first value to the victim and lights the door to collect it.
    /// </summary>
    public void victimComboChaseStarted(int whichArrow)
    {

        game.logicMode.apronFlash(0.5);
        rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
        for (int i = 0; i < 9; i++)
        {
            game.arrows[comboArrowIndex[i]].enableCombo();
            game.arrows[comboArrowIndex[i]].modeHandlerOff();
        }
        // Stored so victimTrappedInHouse can mark this arrow used; it must be a valid index into
        // arrowVictimList (0 to 12).
        comboChainStartingArrow = whichArrow;
        game.display.Text("WOODS: Combo chain started at arrow[" + comboChainStartingArrow + "]");

        game.display.videoSplash("woods_combo_lit");
        audioHelper.playSFX("comboAppear");
        game.display.splashTextChunky("vic20found", this.game.TCMyellow, this.game.TCMblack, 0, 14, "VICTIM " + victimNumber + " FOUND!", 640, 100, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "vic20found", "chunky", 640, 100, 5, 5, "shake", "single"), "splash");
        // Value = time part plus combo part: with 30 seconds left and 0 wins the time part is 30 *
        // 2000 = 60,000, and with a combo base of 100,000 on victim 2 the combo part is 200,000,
        // so 260,000 is added.
        int baseAdd = secondsCounter * (2000 * (game.logicMode.woodsChaseWins + 1));
        int thisVictim = game.logicMode.comboLastBaseValue * victimNumber;
        string modifyer = "";
        // Label reads "START" on the first value for this victim and "NOW" when a value already
        // exists from an earlier chase.
        if (victimValue != 0) modifyer = "NOW: "; else modifyer = "START: ";
        int valueGained = thisVictim + baseAdd;
        victimValue = victimValue + valueGained;
        victimTotal = victimTotal + valueGained;
        game.display.splashTextChunky("comboValue3", this.game.TCMyellow, this.game.TCMblack, 0, 9, "VICTIM " + victimNumber + " VALUE " + modifyer, 640, 510, 0, 0, 1999, "center", -5);

        game.display.splashTextChunky("comboValue4", this.game.TCMyellow, this.game.TCMblack, 0, 12, game.convertScore(victimValue), 640, 625, 5, 0, 1999, "center", -5);
        lightDoorForVictimCollect();
        // Flat award for finding the victim, 25,000 per win plus one, scaled by woodsMux, separate
        // from the victim value.
        addModeScore(25000 * (game.logicMode.woodsChaseWins + 1), 0.3);
        delaySystem.delay("chain_combos", this.Name, 0.5, delegate ()
        {
            audioHelper.playVoice("chain_combos");
            this.update_display();
        });

    }
    /// <summary>
    /// Door scoop with a built value: banks the victim value and time bonus, marks the starting
    /// arrow used, and either relights arrows for the next victim or starts the final worm phase.
    /// </summary>
    public void victimTrappedInHouse()
    {
        timerActive = false; // stop the timer while we do stuff
        // Time left at the trap is converted into the deferred time bonus: 25 seconds at 10,000
        // per second adds 250,000 to timeBonus.
        timeBonus = timeBonus + (secondsCounter * bonusPerSecond);
        game.logicMode.giFlash(2,255,2.0, -1);
        rgbMode.setFlash("speakers", 1, 60, game.kitWhite);
        // Don't allow combo lights
        game.doorMode.changeDoor("closed");
        game.logicMode.killAllCombos();
        this.combosReady = false;
        combosReady = false;
        this.comboChainActive = false;
        game.display.videoSplash("woodsDoorCollect");
        game.display.splashTextChunky("trapped1", this.game.TCMoffwhite, this.game.TCMred, 2, 14, "TRAPPED!", 640, 145, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "trapped1", "chunky", 640, 140, 0, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2f);
        game.display.addAnimatedText(new textAnimate(game, "trapped1", "chunky", 640, 130, 5, 5, "shake", "chainEnd"), "splash");

        game.display.splashTextChunky("trapped2", this.game.TCMoffwhite, this.game.TCMred, 2, 10, "VICTIM " + victimNumber + " VALUE:", 640, 290, 0, 0.3, 1999, "center", -5);
        game.display.splashTextChunky("trappedValue", this.game.TCMyellow, this.game.TCMblack, 2, 18, game.convertScore(victimValue), 640, 445, 3, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "trappedValue", "chunky", 640, 445, 0, 100, "zoom", "chainStart"), "splash").setScaleTime(0.4f);
        game.display.addAnimatedText(new textAnimate(game, "trappedValue", "chunky", 640, 445, 7, 7, "shake", "chainEnd"), "splash");

        game.display.splashTextChunky("trapped3", this.game.TCMoffwhite, this.game.TCMred, 2, 10, "COLLECTED!", 650, 600, 0, 0.3, 1999, "center", -5);

        audioHelper.playSFX("enter_door");
        audioHelper.speechRange("trapped_house_", 4);
        this.victimsTrapped++;
        // The victim value is paid now and cleared, so prompts return to "FIND VICTIM" and the
        // door scoop ignores further entries until a new chase starts.
        addModeScore(victimValue,0.3);
        victimValue = 0;
        if (comboChainStartingArrow != -1)
        {
            game.display.Text("WOODS: Removing combo start from arrow[" + comboChainStartingArrow + "]");
            arrowVictimList[comboChainStartingArrow] = false;
        }

        // Turns off arrow 10, the door arrow lit by lightDoorForVictimCollect.
        game.arrows[10].modeHandlerOff();
        
        // Victims needed grow with wins: 3 with no wins, 5 with 2 wins, never more than 9.
        int modeWinCount = 3 + game.logicMode.woodsChaseWins;
        if (modeWinCount > 9) modeWinCount = 9;
        if (victimNumber < modeWinCount)
        {
            victimNumber++;
            lightComboArrows();
            // Each trapped victim shortens the next countdown by 5 seconds, down to a minimum of
            // 20, and restarts the timer at that value.
            secondsStart -= 5;
            if (secondsStart < 20)
            {
                secondsStart = 20;
            }
            this.secondsTick = 0;
            this.secondsCounter = secondsStart;
        }
        else
        {
            // LAST WAVE, MEGA VALUE
            startTheFinalCountdownDaDaDaaaDum();
        }
        delaySystem.delay("newDisplayandTimerXXX", this.Name, 1, delegate ()
        {
            this.update_display();
        });

        delaySystem.delay("womanScream", this.Name, 3, delegate ()
        {
            audioHelper.playSFX("womanScream_0");
        });
        game.doorMode.rearScoopTimer(2.5, true, false);
        // The timer resumes 3 seconds after the trap, for both the next victim and the final
        // phase.
        delaySystem.delay("newDisplayandTimerXXXYYY", this.Name, 3, delegate ()
        {
            timerActive = true;
        });
    }
    /// <summary>
    /// Enters phase 5 with a 20-second countdown, builds the worm path now and enables the worm 4
    /// seconds later, then redraws the display.
    /// </summary>
    public void startTheFinalCountdownDaDaDaaaDum()
    {
        this.secondsTick = 0;
        this.secondsCounter = 20;
        this.woodsPhase = 5;
        buildWorm();
        delaySystem.delay("startWorm", this.Name, 4, delegate ()
        {
            enableWorm();
        });
        delaySystem.delay("newDisplayandTimerASK", this.Name, 0.5, delegate ()
        {
            this.update_display();
        });
    }

    /// <summary>
    /// Combo-ready events only affect phase 1, where they arm the timeout handling and switch the
    /// display to the active combo screen on its next redraw.
    /// </summary>
    public bool evt_combo_ready()
    {
        if (this.woodsPhase != 1) return true;
        //If first door is scooped, timeoutEnabled will be false until you combo otherwise leave true
        timeOutEnabled = true;
        combosReady = true;
        rgbMode.setFlash("topper", 2, 30, game.kitBlue);
        rgbMode.setFlash("speakers", 2, 15, game.kitBlue);
        return true;
    }

    /// <summary>
    /// Phase 1 combo: adds a time part and a combo part to the victim value, marks the chain
    /// active, keeps the door lit and pays a flat award.
    /// </summary>
    public bool evt_combo_made()
    {
        // Set before the phase check, so a combo in any phase arms timeout handling.
        timeOutEnabled = true;
        if (this.woodsPhase != 1) return true;
        rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
        game.logicMode.apronFlash(0.5);
        rgbMode.setFlash("topper", 1, 60, game.kitWhite);
        rgbMode.setFlash("speakers", 1, 30, game.kitWhite);

        // Plays a light show for the arrow of the last combo; arrow indexes not listed play none.
        switch (game.logicMode.whichComboArrowLast)
        {
            case 0: game.lightShows.woodsChaseArrows[0].play(2); break;
            case 1: game.lightShows.woodsChaseArrows[1].play(2); break;
            case 2: game.lightShows.woodsChaseArrows[2].play(2); break;
            case 3: game.lightShows.woodsChaseArrows[3].play(2); break;
            case 8: game.lightShows.woodsChaseArrows[4].play(2); break;
            case 9: game.lightShows.woodsChaseArrows[5].play(2); break;
            case 11: game.lightShows.woodsChaseArrows[6].play(2); break;
            case 12: game.lightShows.woodsChaseArrows[7].play(2); break;
        }
        // Same formula as victimComboChaseStarted: seconds left * 2000 * (wins + 1) plus combo
        // base * victimNumber.
        int baseAdd = secondsCounter * (2000 * (game.logicMode.woodsChaseWins + 1));
        int thisVictim = game.logicMode.comboLastBaseValue * victimNumber;
        game.display.videoSplash("woods_combo_made");

        delaySystem.delay("pathScreamA", this.Name, 0.5, delegate ()
        {
            audioHelper.playSFX("woods_scream");
        });
        StringBuilder combovalue2 = new StringBuilder();
        if (comboChainActive)
        {
            combovalue2.Append("COMBO CHAINED: ");
        }
        else
        {
            combovalue2.Append("COMBO MADE: ");
        }
        combovalue2.Append(game.convertScore(thisVictim));
        combovalue2.Append("  TIME BONUS: ");
        combovalue2.Append(game.convertScore(baseAdd));

        game.display.splashTextChunky("comboValue2", this.game.TCMoffwhite, this.game.TCMblack, 0, 6, combovalue2.ToString(), 640, 80, 0, 0, 1999, "center", -5);
        int valueGained = baseAdd + thisVictim;
        victimValue = victimValue + valueGained;
        victimTotal = victimTotal + valueGained;
        game.display.splashTextChunky("comboValue3", this.game.TCMyellow, this.game.TCMblack, 0, 10, "VICTIM " + victimNumber + " VALUE NOW:", 640, 510, 0, 0, 1999, "center", -5);
        

        game.display.splashTextChunky("comboValue4", this.game.TCMyellow, this.game.TCMblack, 0, 12, game.convertScore(victimValue), 640, 625, 4, 0, 1999, "center", -5);

        comboChainActive = true;
        lightDoorForVictimCollect();
        // Flat award of 75,000 per win plus one, scaled by woodsMux.
        addModeScore(75000 *(game.logicMode.woodsChaseWins + 1),0.3);
        delaySystem.delay("pathWaitX2X", this.Name, 0.5, delegate ()
        {
            this.update_display();
        });


        return true;
    }

    /// <summary>
    /// Opens the door, turns off the scoop's auto-kick so evt_mode_door_scoop accepts the scoop,
    /// and blinks arrow 10.
    /// </summary>
    public void lightDoorForVictimCollect()
    {
        game.doorMode.changeDoor("open");
        game.doorMode.doorScoopAutoKick = false;
        game.arrows[10].modeSet(this, game.arrowColorSuper, "blinking", 1, false);
        
    }

    /// <summary>
    /// Combo window expired in phase 1: the chain is broken and the blue arrows return after 0.7
    /// seconds, but victimValue is kept so the player can re-acquire and still trap the victim.
    /// </summary>
    public bool evt_combo_timeout()
    {
        if (this.woodsPhase != 1) return true;
        if (!timeOutEnabled) return true;
        game.display.Text("----------------WOODS COMBO TIMEOUT");
        this.combosReady = false;
        this.comboChainActive = false;
        delaySystem.delay("relightComboArrowsXXY", this.Name, 0.7, delegate ()
        {
            this.lightComboArrows();
        });
        game.display.videoSplash("woods_combo_timeout");

        game.display.splashTextChunky("comboValue1", this.game.TCMoffwhite, this.game.TCMblack, 0, 12, "COMBO TIMEOUT", 630, 450, 0, 0, 1999, "center", -5);

        game.display.addAnimatedText(new textAnimate(game, "comboValue1", "chunky", 620, 450, 660, 450, "move", "single"), "splash").setMoveSpeed(0.3f);
        game.display.splashTextChunky("comboValue2", this.game.TCMyellow, this.game.TCMblack, 0, 12, "VICTIM FLEEING", 650, 580, 4, 0, 1999, "center", -5);

        game.display.addAnimatedText(new textAnimate(game, "comboValue2", "chunky", 660, 580, 620, 580, "move", "single"), "splash").setMoveSpeed(0.3f);
        audioHelper.playSFX("wrong_path");
        delaySystem.delay("pathWaitXTwitter", this.Name, 0.5, delegate ()
        {
            this.update_display();
        });
        return true;
    }

    /// <summary>
    /// Door scoop: a scoop is ignored while auto-kick is on or when no value has been built, so
    /// only a real chase leads to a trap.
    /// </summary>
    public bool evt_mode_door_scoop()
    {
        // Do not progress if the scoop is an auto-kick
        if (game.doorMode.doorScoopAutoKick) return true;
        if (victimValue == 0) return true;
        // Cleared so timeouts do not apply after the trap until the next ready or made combo arms
        // them.
        timeOutEnabled = false;
        this.victimTrappedInHouse();
        return true;
    }

    /// <summary>
    /// Win bookkeeping: one more win, the mode is no longer available, its progress resets and its
    /// start is removed from the door.
    /// </summary>
    public void setWinState()
    {
        game.logicMode.woodsChaseWins++;
        game.logicMode.woodsChaseEnable = false;
        game.logicMode.woodsChaseProgress = 0;
        game.doorMode.removeModeStart("subC_woods");
        game.logicMode.checkForModes();
    }

    /// <summary>
    /// Failure bookkeeping: the mode stays enabled with progress set to 99.
    /// </summary>
    public void setRestartState()
    {

        game.logicMode.woodsChaseEnable = true;
        game.logicMode.woodsChaseProgress = 99;

    }

    /// <summary>
    /// Pays the deferred time bonus and queues three totals lines with modeStatus; the bonus is
    /// added with canShowRecord false, so it can set the record without the record splash.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        addModeScore(this.timeBonus,0.5,false);
        game.showTotalsMode.addModeTotal("WOODS CHASE", "TIME BONUSES", game.convertScore(this.timeBonus), modeStatus);
        game.showTotalsMode.addModeTotal("WOODS CHASE", "HOUSE CAPTURES", this.victimsTrapped.ToString(), modeStatus);
        game.showTotalsMode.addModeTotal("WOODS CHASE", "MODE TOTAL", game.convertScore(this.modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Shuts the mode down: saves a beaten record, restores combo timers and arrows, cancels every
    /// delay registered under this mode's name, stops light shows and queues the mode for
    /// termination.
    /// </summary>
    public void endWoodsChaseWood()
    {
        if (modeScoreBeatFlag)
        {
            // Runs after sendModeTotals in the end paths, so a record reached only by the time
            // bonus is still saved.
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        audioHelper.fadeSFXChannelTo(8, 0);
        game.logicMode.setComboTimerDefault(-1);
        game.logicMode.defaultComboTimers();
        audioHelper.stopSFX(8);
        foreach (arrow arr in game.arrows)
        {
            arr.enableCombo();
        }
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
        pinAPI.led_disable("door_mode_square");
        pinAPI.led_disable("door_kill_square");
        
        // Clears handlers on arrows 0 to 22, wider than the 0 to 13 cleared at start.
        for (int i = 0; i < 23; i++)
        {
            game.arrows[i].modeHandlerOff();
        }

        lightShowManager.stop_all();
        // Cancelling this mode's delays keeps pending callbacks, such as the timer restart or worm
        // start, from running after the mode ends.
        delaySystem.cancel_delayed_mode(this.Name);
        audioHelper.fadeAmbienceChannelOut(1.0f);
        game.arrows[10].modeOff();
        game.doorMode.doorScoopAutoKick = true;
        game.logicMode.unpauseSelection();


        // Closing music and the ending display state only when progress resumes and the ball is
        // not tilted.
        if (game.logicMode.progressEnable() && !game.tiltmode.tilted)
        {
            audioHelper.playMusicChannel("woods_ramp_4", 0.25f, 1.0f, false);
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }


        game.logicMode.update_lamps();

        this.modestarted = false;
        this.game.addToTerminateList(this.Name);
    }

    /// <summary>
    /// Returns whether at least one victim was trapped and the ball is not tilted; a win also adds
    /// the victims to the game total and enables later modes, so each end path calls it once.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted) return false;
        // Was the mode beat?
        bool modeWasWon = false;
        if (this.victimsTrapped > 0)
        {
            modeWasWon = true;
            game.logicMode.victimsInHouse += this.victimsTrapped;
            
            if (!game.logicMode.leatherfaceEnable)
            {
                game.logicMode.leatherfaceEnable = true;
                game.showTotalsMode.addNextLit("LEATHERFACE", "leatherface_thumb", "leatherfaceModeReady");
            }
            game.logicMode.graveEnable = true;
            // The next mode start is only added after at least one leatherface win, and its prompt
            // is queued only when the door accepts it.
            if (game.logicMode.leatherfaceWins > 0)
            {
                if (game.doorMode.addModeStart("subV_franklin"))
                {
                    game.showTotalsMode.addNextLit("FRANKLIN", "franklin_thumb", "franklinModeStartPrompt");
                }
            }
            game.logicMode.modeCompletedCheck(true);
        }

        return modeWasWon;

    }

    /// <summary>
    /// Common end path for the timer, worm collection and tilt: a win records and shows totals; a
    /// failure shows failReason totals unless tilted. Either way the mode ends.
    /// </summary>
    public void checkWinCondition()
    {
        // Did you fail out by the timer? Then it will return different messages for what to do
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals();
            game.showTotalsMode.runModeTotals();
            endWoodsChaseWood();
            return;
        }
        setRestartState();
        if (!game.tiltmode.tilted)
        {
            sendModeTotals(failReason);
            game.showTotalsMode.runModeTotals();
        }
        endWoodsChaseWood();
    }

    public bool evt_MBover()
    {
        return true;
    }
    /// <summary>
    /// Ball drained during the mode: same win or failure bookkeeping and payout, but no totals
    /// screen is run here.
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

        endWoodsChaseWood();
        return true;
    }
    /// <summary>
    /// Tilt goes through checkWinCondition; modeWasWon returns false when tilted, so a tilt always
    /// takes the failure path without totals.
    /// </summary>
    public bool evt_tilt()
    {
        // What to do if playing ball is tilted.. Check for wins
        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd", this.Name, 0.75, delegate ()
        {
            this.update_display();
        });
        return true;
    }

    

  
    /// <summary>
    /// Writes the seconds left into the two timer text items drawn by game.drawTimer.
    /// </summary>
    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", this.secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", this.secondsCounter.ToString());
    }
 
    /// <summary>
    /// Draws the fixed woodsComboValue of 100,000 as the next combo value.
    /// </summary>
    public void drawNextComboValue()
    {
        System.Text.StringBuilder ss = new System.Text.StringBuilder("NEXT COMBO: ");
        ss.Append(game.convertScore(woodsComboValue));
        game.display.baseTextChunky("nextCombo_D", this.game.TCMyellow, this.game.TCMblack, -10, 0, 8, ss.ToString(), 640, 100, 0, "TCM_1", "center");
    }

    


    /// <summary>
    /// Display-list page used before combos are ready: timer, find or re-acquire prompt depending
    /// on victimValue, and the blue-arrow hint.
    /// </summary>
    public bool dis_woods_combo_promptA()
    {
        game.drawTimer(secondsCounter, 80);
        if (victimValue == 0)
        {
            game.display.baseTextChunky("promptFINDTHEM", this.game.TCMyellow, this.game.TCMblack, -10, 0, 9, "FIND VICTIM " + victimNumber, 640, 80, 0, "TCM_1", "center");
        }
        else
        {
            game.display.baseTextChunky("promptFINDTHEM", this.game.TCMyellow, this.game.TCMblack, -10, 0, 9, "RE-ACQUIRE VICTIM " + victimNumber, 640, 80, 0, "TCM_1", "center");
        }
        game.display.addAnimatedText(new textAnimate(game, "promptFINDTHEM", "chunky", 640, 80, 3, 3, "shake", "single"), "base");

        game.display.arrowLCD("blueArrow", 75, 425, 10, 4, 0, 100, "blackArrow");
        game.display.arrowLCD("blueArrow", 1205, 425, -10, 4, 0, 100, "blackArrow");
        game.display.baseTextChunky("prompt1B", game.arrowColorLightBlue, game.TCMblack, -10, 0, 7, "BLUE ARROWS START COMBOS", 640, 490, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "prompt1B", "chunky", 640, 490, 3, 3, "shake", "single"), "base");
        game.basegamemode.draw_base_scores();

        return true;
    }

    /// <summary>
    /// Alternate display-list page: with no value it repeats the blue-arrow hint, otherwise it
    /// points to the door to collect the built value.
    /// </summary>
    public bool dis_woods_combo_promptB()
    {
        game.drawTimer(secondsCounter, 80);
        if (victimValue == 0)
        {
            game.display.baseTextChunky("promptFINDTHEM", this.game.TCMyellow, this.game.TCMblack, -10, 0, 9, "FIND VICTIM " + victimNumber, 640, 80, 0, "TCM_1", "center");
            game.display.arrowLCD("blueArrow", 75, 425, 10, 4, 0, 100, "blackArrow");
            game.display.arrowLCD("blueArrow", 1205, 425, -10, 4, 0, 100, "blackArrow");
            game.display.baseTextChunky("prompt1B", game.arrowColorLightBlue, game.TCMblack, -10, 0, 7, "BLUE ARROWS START COMBOS", 640, 490, 0, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "prompt1B", "chunky", 640, 490, 3, 3, "shake", "single"), "base");
        }
        else
        {
            game.display.baseTextChunky("promptFINDTHEM", this.game.TCMyellow, this.game.TCMblack, -10, 0, 9, "RE-ACQUIRE VICTIM " + victimNumber, 640, 80, 0, "TCM_1", "center");
            game.display.arrowLCD("magentaArrow", 640, 255, 0, 0, 5, 100, "blackArrow");
            game.display.baseTextChunky("prompt1A", game.TCMmagenta, game.TCMblack, -10, 0, 7, "DOOR COLLECTS VICTIM VALUE", 640, 390, 5, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "prompt1A", "chunky", 640, 390, 380, 400, "vert", "single"), "base");
        }

        game.display.addAnimatedText(new textAnimate(game, "promptFINDTHEM", "chunky", 640, 80, 3, 3, "shake", "single"), "base");
        game.basegamemode.draw_base_scores();

        return true;
    }
    /// <summary>
    /// Final-phase page showing victimTotal as the mega value and the catch prompt; it alternates
    /// with dis_woods_final_B.
    /// </summary>
    public bool dis_woods_final_A()
    {
        game.display.baseTextChunky("comboValueA", game.arrowColorBuild, game.TCMblack, -10, 0, 7, "MEGA VALUE: " + game.convertScore(victimTotal), 640, 80, 0, "TCM_1", "center");
        game.drawTimer(secondsCounter, 80);
        game.display.baseTextChunky("doorCaptureX", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CATCH FINAL SHOT", 640, 480, 5, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "doorCaptureX", "chunky", 640, 480, 630, 650, "hori", "single"), "base");
        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_woods_final_B()
    {
        game.display.baseTextChunky("comboValueB", game.arrowColorBuild, game.TCMblack, -10, 0, 7, "MEGA VALUE: " + game.convertScore(victimTotal), 640, 80, 0, "TCM_1", "center");
        game.drawTimer(secondsCounter, 80);
        game.display.baseTextChunky("doorCaptureY", game.TCMmagenta, game.TCMblack, -10, 0, 10, "SCORE MEGA JACKPOT", 640, 480, 5, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "doorCaptureY", "chunky", 640, 480, 630, 650, "hori", "single"), "base");
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Clears the screen and draws by phase: phase 1 with combos ready draws one fixed screen,
    /// phase 1 otherwise and phase 5 cycle two display-list pages, and phase 0 only clears.
    /// </summary>
    public void update_display(int listStartAt = -1)
    {
        game.displayUpdateTimeCheck();
        this.game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        switch (this.woodsPhase)
        {
            case 1:
                // combosReady is set by evt_combo_ready and cleared by timeouts and traps, so this
                // screen appears only while a combo window is open.
                if (this.combosReady)
                {
                    
                    if (this.comboChainActive)
                    {
                        game.display.videoBase("woods_combo_chain_BG");
                        game.display.baseTextChunky("prompt1B", this.game.TCMoffwhite, this.game.TCMblack, -10, 0, 7, "CHAIN COMBOS TO ADD VALUE", 640, 490, 0, "TCM_1", "center");
                        game.display.addAnimatedText(new textAnimate(game, "prompt1B", "chunky", 640, 490, 4, 4, "shake", "single"), "base");
                    }
                    else
                    {
                        game.display.videoBase("woods_combo_active_BG");
                        game.display.baseTextChunky("prompt1B", this.game.TCMlightblue, this.game.TCMblack, -10, 0, 7, "MAKE COMBOS CHASE VICTIMS", 640, 490, 0, "TCM_1", "center");
                        game.display.addAnimatedText(new textAnimate(game, "prompt1B", "chunky", 640, 490, 3, 3, "shake", "single"), "base");
                    }
                    
                    game.display.baseTextChunky("comboValueB", game.TCMyellow, game.TCMblack, -10, 0, 7, "VICTIM " + victimNumber + " VALUE: " + game.convertScore(victimValue), 640, 80, 0, "TCM_1", "center");
                    game.drawTimer(secondsCounter, 80);
                    game.display.arrowLCD("magentaArrow", 640, 255, 0, 0, 5, 100, "blackArrow");
                    game.display.baseTextChunky("prompt1A", game.TCMmagenta, game.TCMblack, -10, 0, 7, "DOOR COLLECTS VICTIM VALUE", 640, 390, 5, "TCM_1", "center");
                    game.display.addAnimatedText(new textAnimate(game, "prompt1A", "chunky", 640, 390, 380, 400, "vert", "single"), "base");
                    if (game.logicMode.modSpeedBooster > 0)
                    {
                        game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
                    }
                    game.basegamemode.draw_base_scores();

                }
                else
                {
                    
                    // Entries named after the dis_woods_combo_prompt methods above; listStartAt is
                    // passed through to choose where the cycle starts.
                    this.game.displaylist.addDisplayList("woods_combo_promptA");
                    this.game.displaylist.addDisplayList("woods_combo_promptB");
                    this.game.displaylist.runDisplayList(listStartAt);
                }
                break;
            case 5:
                
                this.game.displaylist.addDisplayList("woods_final_A");
                this.game.displaylist.addDisplayList("woods_final_B");
                this.game.displaylist.runDisplayList(listStartAt);
                break;
        }
    }
    
    /// <summary>
    /// Scales points by woodsMux, truncating toward zero, adds them to the mode total and the game
    /// score, and tracks the record; with woodsMux 1.3 an award of 25,000 becomes 32,500.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        int baseMulti = (int)(points * this.woodsMux);
        modeTotalScore += baseMulti;

        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;
            // Only the first pass of the record triggers the announcement and renames the holder
            // to "YOU"; later awards only move modeTopScore up.
            if (!this.modeScoreBeatFlag)
            {
                if (canShowRecord)
                {
                    this.game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, this.modeTopName, modeTopScore);
                }
                this.modeScoreBeatFlag = true;
                this.modeTopName = "YOU";
            }
        }
        
        // Added with theDelay seconds of delay, and the scaled amount is returned to the caller.
        this.game.addScore(baseMulti, theDelay, false);
        return baseMulti;
    }

    /// <summary>
    /// Redraws on resume only while the mode is running, since modestarted is cleared in
    /// endWoodsChaseWood.
    /// </summary>
    public bool evt_resume_game()
    {
        if (this.modestarted)
        {
            this.update_display();
        }
        return true;
    }

    public bool evt_update_all_displays()
    {
        if (this.modestarted)
        {
            this.update_display();
        }
        return true;
    }

    /// <summary>
    /// Refreshes the info screen matching the phase; phase 0 leaves it unchanged.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (this.woodsPhase)
        {
            case 1:
                updateWoodsInfoPhase1();
                break;
            case 5:
                updateWoodsInfoPhase2();
                break;

        }
        return true;
    }
    /// <summary>
    /// Adds 23 to the countdown in any phase and shows a time-added splash.
    /// </summary>
    public bool evt_addTimeToModes()
    {
        secondsCounter += 23;
        game.display.splashTextChunky("timerBonus", this.game.TCMyellow, this.game.TCMblack, 0, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center", -5);
        return true;
    }
}
