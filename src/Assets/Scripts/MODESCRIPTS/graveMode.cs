/*
 * Runs the grave-robbing mode of a pinball game. On entry it picks which of the seven shot graves
 * can be dug, then alternates between two phases: a timed phase 1, where a shot at an available
 * grave selects it, and an untimed phase 2, where repeated shots at that grave dig it. A cop walks
 * across the twelve grave positions. It patrols in phase 1 and closes in on the chosen grave in
 * phase 2. A shot at the cop's position stuns it, and reaching the grave mid-dig ends the mode.
 * The mode ends on timeout, capture, tilt, ball end or after the last grave. `checkWinCondition`
 * or `evt_ball_ending` decides win or restart before `endGraveMode` tears down lamps, delays and
 * combo state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class graveMode : Mode
{
     /// <summary>
     /// Stored only after the constructor's earlier calls, which use the constructor parameter
     /// directly.
     /// </summary>
     private pinballController game;
    public bool modestarted;
    /// <summary>
    /// 0 during the intro splash, 1 while picking a grave, 2 while digging; `copLogic`,
    /// `shotLogicCheck` and `update_display` all branch on it.
    /// </summary>
    public int graveModePhase;
    /// <summary>
    /// Grave index being dug; `startPickAGrave` sets it to 99 so no position matches while picking.
    /// </summary>
    public int currentGrave;
    public int digProgress;
    /// <summary>
    /// Dig shots needed per grave, fixed in the constructor.
    /// </summary>
    public int digTarget;
    /// <summary>
    /// Completed graves this mode; `modeWasWon` compares it to prior wins.
    /// </summary>
    public int digCount;
    /// <summary>
    /// Counts ticks up to 50, then decrements `shotCounter` once and restarts.
    /// </summary>
    public int shotTickTimer;
    public int shotCounter;
    public bool copSpawned;
    /// <summary>
    /// Index 0..11 into `graveLoc`, `dangerPlier` and `dugUp`.
    /// </summary>
    public int copLocation;
    /// <summary>
    /// 0 moves the cop toward lower indexes, 1 toward higher.
    /// </summary>
    public int copDir;
    public int copMoveTimer;
    /// <summary>
    /// Ticks between cop steps; 50 while patrolling, 100 to 300 while seeking.
    /// </summary>
    public int copTimerMax;
    /// <summary>
    /// Ticks until the cop's arrow swaps colour; setting it to 1 forces a swap on the next tick.
    /// </summary>
    public int copColorTimer;
    public int copColor;
    private int baseValue;
    private int copDistance;
    private int shotTotal;
    private bool busted;
    private string player_name;
    private mode_score modeScoreObject;
    private string winStatusString;
    private bool modeScoreBeatFlag;
    private string modeTopName;
    private long modeTopScore;
    private int modeTotalScore;
    private int secondsTick;
    private int secondsStart;
    private int secondsCounter;
    private bool timerActive;
    private int whichCorpse;
    /// <summary>
    /// True for the six non-door graves the constructor may mark diggable (indexes 0, 1, 6, 8, 10,
    /// 11).
    /// </summary>
    private bool[] validGravesOtherThanDoor = { true, true, false, false, false, false, true, false, true, false, true, true };
    /// <summary>
    /// True marks a grave still available to select; selecting a grave sets it false, and
    /// `digComplete` ends the mode once none remain.
    /// </summary>
    private bool[] dugUp = new bool[12];
    /// <summary>
    /// Per-grave value; nonzero entries are exactly the seven indexes the shot handlers report, so
    /// only those graves ever light as selectable.
    /// </summary>
    private int[] dangerPlier = new int[] {150000, 100000, 0, 0, 0, 0, 300000, 75000, 300000, 0, 125000, 150000};
    /// <summary>
    /// Maps each grave index to its entry in `game.arrows`.
    /// </summary>
    private byte[] graveLoc = new byte[] {0, 1, 4, 5, 6, 8, 9, 10, 11, 12, 2, 3};
    private float hitchMux = 1.0f;
    private StringBuilder whatText = new StringBuilder();
    private List<string> corpseVideo = new List<string>();
    /// <summary>
    /// Sets up mode state, display and audio, schedules the first grave pick 2.8 s later, and
    /// randomly chooses the diggable graves.
    /// </summary>
    public graveMode(pinballController game) : base(game, 100, "graveMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer().ToString();
        modeScoreObject = highscoreHandler.getModeScoreObject("GRAVE ROBBING");
        (this.modeTopName, this.modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.graveWins.ToString();
        this.game = game;
        modestarted = true;
        this.game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        graveModePhase = 0;
        copSpawned = false;
        copColor = 0;
        audioHelper.fadeStop();
        this.game.logicMode.combo_settings(false, false);
        modeTotalScore = 0;
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        this.game.logicMode.update_lamps();
        update_lamps();
        this.game.display.videoSplash("graveModeStart", 100, 0.25, false, true);
        if (game.logicMode.getCharacter() == "hitchhiker" )
        {
            // Bonus grows with prior wins: with 1 win it is 0.3 * 2 = 0.6, so the multiplier is
            // 1.6 and the text reads "+60%".
            var hitchBonus = 0.3f * (game.logicMode.graveWins+1);
            this.hitchMux = 1.0f + hitchBonus;
            int bonus = (int)(hitchBonus*100);
            game.display.splashTextChunky("graveBonusA", game.TCMyellow, game.TCMblack, 0.0f, 8, "HITCHHIKER", 640, 540, 0, 3.0, 1999.0, "center", -5);
            var bonusPercent = new StringBuilder(bonus.ToString());
            bonusPercent.Append("%");
            game.display.splashTextChunky("graveBonusB", game.TCMyellow, game.TCMblack, 0.0f, 8, "CHARACTER BONUS: +" + bonusPercent.ToString(), 640, 630, 4, 3.0, 1999.0, "center", -5);
            game.basegamemode.changeScoreModifier("HITCHHIKER BONUS " + bonusPercent.ToString());
        }
        // Phase 1 and the cop start only after the intro splash, so shots before then hit phase 0
        // and do nothing.
        delaySystem.delay("riseFromYourGwave", Name, 2.8, delegate ()
        {
            startPickAGrave(true);
        }, null);
        delaySystem.delay("first_video", Name, 3.8, delegate ()
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
        }, null);
        game.doorMode.rearScoopTimer(3.0, true, true, null);
        busted = false;
        // Each prior win adds one required dig and the speed booster removes some, e.g. 2 wins and
        // booster 1 give 2 + 2 - 1 = 3.
        digTarget = game.logicMode.graveWins + 2 - game.logicMode.modSpeedBooster;
        audioHelper.playMusicChannel("grave_env_m", 1f, 1f, true);
        audioHelper.speechRange("grave_start_", 3, false, false, false);
        corpseVideo.Add("grave_complete_0");
        corpseVideo.Add("grave_complete_1");
        corpseVideo.Add("grave_complete_2");
        corpseVideo.Add("grave_complete_3");
        corpseVideo.Add("grave_complete_4");
        corpseVideo.Add("grave_complete_5");
        whichCorpse = 0;
        // The order of corpse clips is random per mode; `digComplete` reshuffles after every six
        // completions.
        corpseVideo.Shuffle<string>();
        // Number of extra diggable graves, capped at 6 because only six non-door graves exist.
        var doorGraveBoost = game.logicMode.graveWins+2;
        if (doorGraveBoost > 6) doorGraveBoost = 6;
        // The door-scoop grave (index 7) is always available.
        dugUp[7] = true;
        List<bool> diggable = new List<bool>();
        // Builds seven slots with `doorGraveBoost` true values, e.g. 0 wins gives 2 true and 5
        // false, before shuffling.
        for (int slot = 0; slot < 7; slot++)
        {
            if (doorGraveBoost > 0)
            {
                diggable.Add(true);
                doorGraveBoost--;
            }
            else
            {
                diggable.Add(false);
            }
        }
        diggable.Shuffle<bool>();
        // Hands the shuffled slots to the six eligible graves in order; the seventh slot is never
        // used, so a true value landing there leaves one fewer grave, e.g. with 0 wins either 1 or
        // 2 non-door graves plus the door.
        for (int grave = 0; grave < 12; grave++)
        {
            
            if (validGravesOtherThanDoor[grave])
            {
                dugUp[grave] = diggable[0];
                diggable.RemoveAt(0);
            }
        }
    }
    /// <summary>
    /// Rebuilds the status screens with the selection hint, the current mode score and the record
    /// holder.
    /// </summary>
    public void updateGraveInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "YELLOW SHOTS SELECT GRAVE", InfoDetail.ROW, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(this.modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, this.modeTopName), game.convertScore(modeTopScore), 0, 0);
    }
    /// <summary>
    /// Per-tick driver: advances the selection countdown, decays `shotCounter` and moves the cop.
    /// </summary>
    public override void mode_tick()
    {
        if (!modestarted)
        {
            return;
        }
        // The countdown runs only in phase 1 (`beginDig` clears `timerActive`) and only while the
        // game allows time counting.
        if (timerActive==true && game.countSeconds && game.flipperAllowCounter == true)
        {
            secondsTick++;
            // Every 50 ticks is one countdown step; `startPickAGrave` starts the tick count at
            // -50, so the first step takes 100 ticks.
            if (this.secondsTick == 50)
            {
                this.secondsTick = 0;

                secondsCounter--;
                
                // Running past zero ends the mode through the normal win/lose check, so a timeout
                // after at least one successful dig can still win.
                if (this.secondsCounter < 0)
                {
                    checkWinCondition();
                }
                else
                {
                    this.updateTimerText();
                }
            }	
        }
        shotTickTimer++;
		if (this.shotTickTimer == 50)
		{
			this.shotTickTimer = 0;
			if (shotCounter > 0)
			{
				shotCounter--;
			}
		}
        if (copSpawned == true)
        {
            this.copLogic();
        }
    }
    /// <summary>
    /// Slows the cop as wins rise: 300 - wins * 25, floored at 100, e.g. 2 wins give 250 ticks per
    /// step and 8 or more give 100.
    /// </summary>
    public void copSeekSpeed()
        {
            this.copTimerMax = 300-((game.logicMode.graveWins)*25);
            if (copTimerMax < 100)
            {
                copTimerMax = 100;
            }
            this.copMoveTimer = this.copTimerMax;
            this.copColorTimer = 1;
        }
        /// <summary>
        /// Patrol speed is a fixed 50 ticks per step regardless of wins.
        /// </summary>
        public void copPatrolSpeed()
        {
            copTimerMax = 50;
            this.copMoveTimer = this.copTimerMax;
            this.copColorTimer = 1;
        }
        /// <summary>
        /// Alternates the cop's arrow between red and blue every 20 ticks and moves the cop one
        /// position when `copMoveTimer` runs out.
        /// </summary>
        public void copLogic()
        {
            copColorTimer--;
            if (copColorTimer == 0)
            {
                copColorTimer = 20;
                if (copColor == 1)
                {
                    game.arrows[graveLoc[copLocation]].modeSet(this, 255, 0, 0, "blinking", 2, false);
                    copColor = 2;
                }
                else
                {
                    game.arrows[graveLoc[copLocation]].modeSet(this, 0, 0, 255, "blinking", 2, false);
                    copColor = 1;
                }
            }
            copMoveTimer--;
            if (copMoveTimer < 1)
            {
                copMoveTimer = copTimerMax;
                copColorTimer = 1;
                if (graveModePhase == 1)
                {
                    // Before leaving a position, restores that arrow to its pulsing selectable
                    // look if the grave is still available, otherwise turns it off.
                    if (dangerPlier[copLocation] > 0 && dugUp[copLocation])
                    {
                        game.arrows[graveLoc[(copLocation)]].modeSet(this, game.arrowColorBuild, "pulsing", 1, false);
                    }
                    else
                    {
                        game.arrows[graveLoc[copLocation]].modeOff();
                    }
                    // Patrol bounces between the ends, e.g. from 1 moving down it reaches 0 and
                    // turns up; from 10 moving up it reaches 11 and turns down.
                    if (copDir == 0)
                    {
                        copLocation--;
                        if (copLocation < 1)
                        {
                            copLocation = 0;
                            copDir = 1;
                            return;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        copLocation++;
                        if (copLocation > 10)
                        {
                            copLocation = 11;
                            copDir = 0;
                            return;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    game.arrows[graveLoc[copLocation]].modeOff();
                    // Seeking moves one step toward `currentGrave`, so the time to arrest is the
                    // distance times `copTimerMax` ticks unless a stun pushes the cop back.
                    if (currentGrave < copLocation)
                    {
                        copLocation--;
                        copDir = 0;
                    }
                    if (currentGrave > copLocation) 
                    {
                        copLocation++;
                        copDir = 1;
                    }
                    // Reaching the grave before `digProgress` hits `digTarget` sets `busted`,
                    // which also makes later `progressDig` calls do nothing.
                    if (copLocation == currentGrave && graveModePhase == 2 && digProgress < digTarget)
                    {
                        busted = true;
                        youreBusted();
                        return;
                    }
                    game.lightShows.copArrows[copLocation].play(2, true, null);
                    return;
                }
            }
        }
    /// <summary>
    /// Enters phase 1: lights every available grave, spawns the cop on the first call, and restarts
    /// the selection countdown.
    /// </summary>
    public void startPickAGrave(bool firstTime)
        {
            lightShowManager.stop_all();
            graveModePhase = 1;
            this.copPatrolSpeed();
            for (var grave = 0; grave < 12; grave++)
            {
                if (dangerPlier[grave] > 0)
                {
                    if (dugUp[grave])
                    {
                        game.arrows[graveLoc[grave]].modeSet(this, game.arrowColorBuild, "pulsing", 1, false);
                    }
                }
            }
            // Repeat calls come from `digComplete` and keep the cop where it is; the first call
            // skips the redraw because the intro's delayed `first_video` task draws it.
            if (firstTime == false)
            {
                update_display();
            }
            else
            {
                // Integer `Random.Range` excludes the upper bound, so the cop starts at 1..10 and
                // never at an end.
                copLocation = UnityEngine.Random.Range(1, 11);
                copDir = UnityEngine.Random.Range(0, 2);
                copSpawned = true;
                copColorTimer = 1;
                copColor = 1;
            }
            // No grave chosen yet; 99 matches no shot index.
            currentGrave = 99;
            digProgress = 0;
            // Remaining seconds come from `game.calculateSeconds` using the 30/3/15 arguments and
            // prior wins.
            secondsCounter = game.calculateSeconds(30, game.logicMode.graveWins, 3, 15);
            secondsTick = -50;
            timerActive = true;
        }
        /// <summary>
        /// Routes a shot by grave index; a shot at the cop's position always stuns it instead of
        /// selecting or digging.
        /// </summary>
        public void shotLogicCheck(int whichGraveShot)
        {
            if (copLocation == whichGraveShot)
            {
                stunCop();
                return;
            }
            else
            {
                switch (this.graveModePhase)
                {
                    case 1:
                    {
                        // Selecting a grave starts the dig and marks it unavailable so it cannot
                        // be chosen again after completion.
                        if (dugUp[whichGraveShot]== true)
                        {
                            currentGrave = whichGraveShot;
                            beginDig(whichGraveShot);
                            dugUp[whichGraveShot] = false;
                            return;
                        }
                        else
                        {
                            // A shot at an unavailable grave scores 25,000 per win level, e.g.
                            // 50,000 with 1 prior win.
                            addModeScore(25000*(game.logicMode.graveWins+1), 0.0, true);
                            return;
                        }
                    }
                    case 2:
                    {
                        // In phase 2 only shots at the chosen grave count; other shots are
                        // ignored.
                        if (currentGrave == whichGraveShot)
                        {
                            progressDig(whichGraveShot);
                        }
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Freezes the cop for three times its step interval and knocks it away from its heading.
        /// </summary>
        public void stunCop()
        {
            audioHelper.playSFX("flashWhine", -1, false, 1f, 0.5f);
            copMoveTimer = copTimerMax*3;
            // Restores the arrow under the cop before moving it, mirroring the step in `copLogic`.
            if (graveModePhase == 1)
            {
                if (dangerPlier[copLocation] > 0 && dugUp[copLocation])
                {
                    game.arrows[graveLoc[copLocation]].modeSet(this, game.arrowColorBuild, "blinking", 3, false);
                }
                else
                {
                    game.arrows[graveLoc[copLocation]].modeOff();
                }
            }
            else
            {
                game.arrows[graveLoc[copLocation]].modeOff();
            }

            // With direction 0 the cop is pushed two places up and keeps direction 0, e.g. 10
            // becomes 12 and is clamped to 11. With direction 1 it moves one place down and turns
            // up at 0.
            if (copDir == 0)
            {
                copLocation++;
                copLocation++;
                if (this.copLocation > 10)
                {
                    copLocation = 11;
                    copDir = 0;
                }
                copColorTimer = 1;
                return;
            }
            else
            {
                copLocation--;
                if (copLocation < 1)
                {
                    copLocation = 0;
                    copDir = 1;
                }
                copColorTimer = 1;
                return;
            }
        }
        /// <summary>
        /// Enters phase 2 on the chosen grave: awards 250,000 per win level, stops the countdown,
        /// switches the cop to seeking and shows the dig screen after one second.
        /// </summary>
        public void beginDig(int whichGraveShot)
        {
            this.copSeekSpeed();
            int points = 250000*(game.logicMode.graveWins+1);
			addModeScore(points, 0d, true);
            timerActive = false;
			this.graveModePhase = 2;
            // Clears every grave arrow so only the chosen grave is lit during the dig.
            foreach(var i in graveLoc)
            {
                    game.arrows[i].modeOff();
            }
            // Blink rate argument falls as the dig advances, e.g. target 3 and progress 0 give 5.
            byte setTimes = (byte)(this.digTarget + 2 - this.digProgress);
            if (setTimes < 1)
            {
                setTimes = 1;
            }
            game.arrows[graveLoc[currentGrave]].modeSet(this, game.arrowColorBuild, "blinking", setTimes, false);
            game.display.videoSplash("grave_found", 100, 0.0, false, true);
            game.display.splashTextChunky("theProgress", game.TCMoffwhite, game.TCMred, 0.0f, 16, "GRAVE SELECTED", 640, 150, 0, 0.0, 1999.0, "center", -5);
            delaySystem.delay("nextGraveBG", this.Name, 1.0, delegate ()
            {
                update_display();
            }, null);
            resetTimer();
            audioHelper.playAmbienceChannel("grave_ramp_1", 0.75f, 1f, false);
            audioHelper.fadeMusicChannelTo(0.1f, 0.75f);
            delaySystem.delay("resumeMusicMB", Name, 2.0, delegate ()
            {
                audioHelper.fadeAmbienceChannelOut(1f);
                audioHelper.fadeMusicChannelTo(1f, 1f);
            }, null);
            audioHelper.speechRange("grave_selected_", 4, false, false, false);
        }
        /// <summary>
        /// Resets `shotCounter` from wins: 0 wins give 20, 3 wins give 11, and 4 wins give 8, which
        /// falls below 10 and becomes 0.
        /// </summary>
        public void resetTimer()
        {
            shotTickTimer = 0;
            this.shotCounter = 20 - (game.logicMode.graveWins*3);
            if (this.shotCounter < 10)
            {
                this.shotCounter = 0;
            }
        }
        /// <summary>
        /// Counts one dig shot on the current grave, updates the arrow and text, and either
        /// completes the grave or scores the step.
        /// </summary>
        public void progressDig(int whichLoc)
        {
            if (busted == true)
            {
                return;
            }
            digProgress++;
            this.updateGraveProgress();
            // The danger value and the inverted cop distance (11 for the cop on the grave, 0 at
            // the far end) are stored on the instance.
            baseValue = dangerPlier[whichLoc]*(game.logicMode.graveWins+1);
            int copDist;
            if (copLocation < currentGrave)
            {
                copDist = currentGrave-copLocation;
            }
            else
            {
                copDist = copLocation-currentGrave;
            }
            copDistance = 11-copDist;
            audioHelper.playSFX("flashWhine", -1, false, 1f, 0.5f);
            // Arrow blink argument is 3 after the first shot, 2 after the second and 1 afterwards;
            // the non-completing branch below then overrides it.
            switch (this.digProgress)
            {
                case 1:
                {
                    game.arrows[graveLoc[whichLoc]].modeSet(this, game.arrowColorBuild, "blinking", 3, false);
                    break;
                }
                case 2:
                {
                    game.arrows[graveLoc[whichLoc]].modeSet(this, game.arrowColorBuild, "blinking", 2, false);
                    break;
                }
                default:
                {
                    game.arrows[graveLoc[whichLoc]].modeSet(this, game.arrowColorBuild, "blinking", 1, false);
                    break;
                }
            }
            if (digProgress == digTarget)
            {
                digComplete(whichLoc);
            }
            else
            {
                // Step score rises with progress and with graves already finished, e.g. the second
                // shot on the second grave gives 2 * (1 + 1) * 100,000 = 400,000.
                int points = digProgress*((digCount+1)*100000);
                addModeScore(points, 0d, true);
                game.display.videoSplash("dig_progress", 100, 0.0, false, true);
                var progressText = new StringBuilder("DIG PROGRESS " + digProgress.ToString());
                progressText.Append("/" + digTarget.ToString());
                game.display.splashTextChunky("digprogress", game.TCMoffwhite, game.TCMred, 0.0f, 14, progressText.ToString(), 640, 150, 0, 0.0, 1999.0, "center", -5);
                game.display.splashTextChunky("theProgress", game.TCMoffwhite, game.TCMred, 0.0f, 16, game.convertScore(points), 640, 450, 0, 0.0, 1999.0, "center", -5);
                audioHelper.playAmbienceChannel("grave_ramp_2", 0.75f, 1f, false);
                byte blinkSpeed = (byte)(this.digTarget + 2 - digProgress);
                if (blinkSpeed < 1)
                {
                    blinkSpeed = 1;
                }
                game.arrows[graveLoc[currentGrave]].modeSet(this, game.arrowColorBuild, "blinking", blinkSpeed, false);
            }
            this.resetTimer();
            audioHelper.fadeMusicChannelTo(0.1f, 0.75f);
            delaySystem.delay("resumeMusicMB", Name, 2.0, delegate ()
            {
                audioHelper.fadeAmbienceChannelOut(1f);
                audioHelper.fadeMusicChannelTo(1f, 1f);
            }, null);
        }
        /// <summary>
        /// Counts the finished grave, speeds up later cop seeks by 25 ticks down to 100, and either
        /// returns to grave selection or runs the final graveyard bonus.
        /// </summary>
        public void digComplete(int whichGraveShot)
        {
            // Advances through the shuffled clip list and reshuffles after the sixth.
            whichCorpse++;
            digCount++;
            if (whichCorpse > 5)
            {
                whichCorpse = 0;
                corpseVideo.Shuffle<string>();
            }
            if (copTimerMax > 100)
            {
                copTimerMax -= 25;
            }
            game.arrows[graveLoc[whichGraveShot]].modeSet(this, game.arrowColorModeActive, "solid", 1, false);	
            delaySystem.delay("whoTurnedtheLightsOut", Name, 1.5, delegate ()
            {
                game.arrows[graveLoc[currentGrave]].modeOff();
                return;
            }, null);
            lightShowManager.stop_all();
            audioHelper.playAmbienceChannel("grave_ramp_3", 0.75f, 1f, false);
            audioHelper.speechRange("grave_success_", 4, false, false, false);
            // Any grave still marked available, including the door grave, sends play back to phase
            // 1 after 2.5 s.
            if (dugUp.Contains<bool>(true))
            {
				delaySystem.delay("delay_shot_light", Name, 2.5, delegate ()
                {
					startPickAGrave(false);
                    return;
				}, null);
                return;
            }
            else
            {
                delaySystem.delay("winnerIsYou", Name, 3.8, delegate ()
                {
                    superWinGrave(whichGraveShot);
                }, null);
                return;
            }          
        }
        /// <summary>
        /// Capture ends the mode through the same check as a timeout, so completed digs can still
        /// count as a win.
        /// </summary>
        public void youreBusted()
        {
            checkWinCondition();
        }
        /// <summary>
        /// Each shot handler passes its grave index, one of 0, 1, 6, 7, 8, 10 and 11, to
        /// `shotLogicCheck`, and returns true.
        /// </summary>
        public bool evt_mode_left_orbit()
        {
            this.shotLogicCheck(0);
            return true;
        }
        public bool evt_mode_left_ramp_2()
        {
            this.shotLogicCheck(1);
            return true;
        }
        public bool evt_mode_left_ramp_1()
        {
            this.shotLogicCheck(6);
            return true;
        }
        public bool evt_mode_door_scoop()
        {
            this.shotLogicCheck(7);
            return true;
        }
        public bool evt_mode_right_ramp_1()
        {
            this.shotLogicCheck(8);
            return true;
        }
        public bool evt_mode_right_ramp_2()
        {
            this.shotLogicCheck(10);
            return true;
        }
        public bool evt_mode_right_orbit()
        {
            this.shotLogicCheck(11);
            return true;
        }
        /// <summary>
        /// Refreshes the "progress/target" text created by the phase 2 display, e.g. "2/3".
        /// </summary>
        public void updateGraveProgress()
        {
            var builder = new StringBuilder(digProgress.ToString());
            builder.Append("/");
            builder.Append(this.digTarget.ToString());
            game.display.update_chunky_text("graveSelectC", builder.ToString());
        }
        /// <summary>
        /// Records a win: raises the win count, clears grave readiness and the door start, then
        /// lets the logic mode recheck modes.
        /// </summary>
        public void setWinState()
        {
            game.logicMode.graveWins = game.logicMode.graveWins+1;
            game.logicMode.graveEnable = false;
            game.logicMode.graveProgress = 0;
            game.doorMode.removeModeStart("subA_grave");
            game.logicMode.checkForModes();
        }
        /// <summary>
        /// Re-enables the mode for another try after a loss.
        /// </summary>
        public void setRestartState()
        {
            game.logicMode.graveEnable = true;
            game.logicMode.graveProgress = 99;
        }
        /// <summary>
        /// Queues the end-of-mode total lines, with `modeStatus` as the caption.
        /// </summary>
        public void sendModeTotals(string modeStatus = "MODE COMPLETE")
		{
            game.showTotalsMode.addModeTotal("GRAVE ROBBING", "DIGS STARTED", game.convertScore(10), modeStatus);
            game.showTotalsMode.addModeTotal("GRAVE ROBBING", "GRAVES EXHUMED", game.convertScore(20), modeStatus);
            game.showTotalsMode.addModeTotal("GRAVE ROBBING", "TIME BONUS", game.convertScore(30), modeStatus);
            game.showTotalsMode.addModeTotal("GRAVE ROBBING", "MODE TOTAL", game.convertScore(this.modeTotalScore), modeStatus);
		}
        /// <summary>
        /// Shared teardown: saves a beaten record, cancels this mode's pending delays, restores
        /// combos and selection, blanks all grave arrows and queues the mode for removal.
        /// </summary>
        public bool endGraveMode(bool resetDisplay)
        {
            if (this.modeScoreBeatFlag)
            {
                highscoreHandler.setModeNewTopScore(this.modeScoreObject, game.getCurrentPlayerIndex(), player_name, this.modeTotalScore);
            }
		    // Cancelling by mode name stops queued grave picks, bonuses and music restores from
		    // firing after the mode ends.
		    delaySystem.cancel_delayed_mode(this.Name);
            Debug.Log("----------------------------------------GRAVE MODE END");
            lightShowManager.stop_all();
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.playMusicChannel("grave_ramp_4", 0.25f, 1f, false);
            this.modestarted = false;
            copColor = 0;
            this.game.logicMode.combo_settings(true, true);
            if (game.tiltmode.tilted==false)
            {
                game.basegamemode.LCDstate = basegameMode.gameStates.ending;
            }
            game.logicMode.unpauseSelection();
            game.logicMode.progressEnable();
            game.logicMode.update_lamps();
            foreach (var i in graveLoc)
            {
                game.arrows[i].setRGB(0, 0, 0);
                game.arrows[i].modeOff();
            }
            modestarted = false;
            game.addToTerminateList(Name);
            return true;
        }
        /// <summary>
        /// Won means more completed graves than prior wins, e.g. with 1 prior win two graves are
        /// needed; a tilt always counts as not won. Winning may also unlock another mode start.
        /// </summary>
        public bool modeWasWon()
        {
            if (game.tiltmode.tilted == false)
			{
				bool result = false;
				if (digCount > game.logicMode.graveWins)
				{
					result = true;
                    if (game.logicMode.woodsChaseWins > 0 && game.doorMode.addModeStart("subS_kirk"))
                    {
                        game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");
                    }
                    game.logicMode.modeCompletedCheck(true);
				}
				return result;
			}
			return false;
        }
        /// <summary>
        /// Must run before `setWinState`, because `modeWasWon` compares against the win count that
        /// `setWinState` then raises.
        /// </summary>
        public void checkWinCondition()
        {
            if (modeWasWon() == true)
            {
                // A win also enables the woods chase the first time.
                if (game.logicMode.woodsChaseEnable == false)
                {
                    game.logicMode.woodsChaseEnable = true;
                    game.showTotalsMode.addNextLit("WOODS CHASE", "woods_thumb", "woodschaseModeReady");
                }
                this.setWinState();
                this.sendModeTotals("MODE COMPLETE");
                game.showTotalsMode.runModeTotals(false);
                this.endGraveMode(false);
                return;
            }
            else
            {
                this.setRestartState();
                // When tilted, the mode ends without showing totals.
                if (game.tiltmode.tilted == false)
                {
                    this.sendModeTotals("AVOID POLICE");
                    game.showTotalsMode.runModeTotals(false);
                }    
                this.endGraveMode(false);
                return;
            }
        }
        /// <summary>
        /// Ball loss ends the mode with the same win test but queues totals without running them
        /// and without enabling the woods chase.
        /// </summary>
        public bool evt_ball_ending()
        {
            if (modeWasWon() == true)
            {
                this.sendModeTotals("MODE COMPLETE");
                this.setWinState();
            }
            else
            {
                this.setRestartState();
                this.sendModeTotals("DIG UP GRAVES");
            }
            this.endGraveMode(false);
            return true;
        }
        public bool evt_tilt()
        {
            this.checkWinCondition();
            return true;
        }
        public bool evt_player_added()
        {
            delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate ()
            {
                update_display();
            }, null);
            return true;
        }
        /// <summary>
        /// Final bonus of 10,000,000 per win level, tripled when the last grave was the door (index
        /// 7), e.g. 1 prior win and the door give 60,000,000; the mode ends 3 s later.
        /// </summary>
        public void superWinGrave(int whichShot)
        {
            int points = 10000000 * (game.logicMode.graveWins+1);
            if (whichShot ==7)
            {
                points = points*3;
            }
            addModeScore(points, 0d, true);
            game.display.videoSplash("grave_complete_5", 100, 0.0, false, true);
            game.display.splashTextChunky("digprogressX", game.TCMoffwhite, game.TCMblack, 0.0f, 12, "GRAVEYARD COMPLETE", 640, 250, 0, 0.0, 1999.0, "center", -5);
            if (whichShot == 7)
            {
                game.display.splashTextChunky("theProgressY", game.TCMred, game.TCMblack, 0.0f, 16, game.convertScore(points), 640, 450, 1, 0.0, 1999.0, "center", -5);
                game.display.splashTextChunky("theProgressZ", game.TCMred, game.TCMblack, 0.0f, 8, "MASOLEUM ENDING BONUS!", 640, 600, 4, 0.0, 1999.0, "center", -5);
            }
            else
            {
                game.display.splashTextChunky("theProgressY", game.TCMred, game.TCMblack, 0.0f, 16, game.convertScore(points), 640, 450, 2, 0.0, 1999.0, "center", -5);
            }
                delaySystem.delay("modeComplete", this.Name, 3.0, delegate ()
                {
                    checkWinCondition();
                    return;
                }, null);
        }
        /// <summary>
        /// Returns without setting any lamps; grave arrows are driven directly by the mode's own
        /// methods.
        /// </summary>
        public override bool update_lamps()
        {
            return true;
        }
        public void updateTimerText()
        {
            game.display.update_chunky_text("timer_left", secondsCounter.ToString());
            game.display.update_chunky_text("timer_right", secondsCounter.ToString());
        }
        /// <summary>
        /// Draws the base video and text for the current phase; phases 0 and 1 share the selection
        /// screen, which creates the timer texts that `updateTimerText` later changes.
        /// </summary>
        public bool update_display()
        {
            game.displayUpdateTimeCheck();
            switch (this.graveModePhase )
            {
                case 0:
                case 1:
                {
                    game.display.videoBase("grave_select", -1.0);
                    game.display.baseTextChunky("graveSelectA", game.TCMoffwhite, game.TCMred, -10, 0.0f, 12, "YELLOW SHOTS", 640, 200, 0, "TCM_1", "center");
                    game.display.baseTextChunky("graveSelectB", game.TCMoffwhite, game.TCMred, -10, 0.0f, 12, "SELECT A GRAVE", 640, 400, 0, "TCM_1", "center");
                    game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0.0f, 8,secondsCounter.ToString(), 95, 100, 0, "TCM_1", "center");
                    game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0.0f, 8,secondsCounter.ToString(), 1185, 100, 0, "TCM_1", "center");
                    break;
                }
                case 2:
                {
                    game.display.videoBase("grave_danger", -1.0 );
                    if (game.logicMode.modSpeedBooster > 0)
                    {
                        game.display.baseTextChunky("LF_speed_boost", this.game.TCMyellow, this.game.TCMblack, -10, 0.0f, 5, "SPEED BOOST ACTIVE", 640, 80, 4, "TCM_1", "center");
                    }
                    game.display.baseTextChunky("graveSelectA", game.TCMoffwhite, game.TCMred, -10, 0.0f, 9, "DIG UP GRAVE", 640, 225, 2, "TCM_1", "center");
                    game.display.baseTextChunky("graveSelectB", game.TCMoffwhite, game.TCMred, -10, 0.0f, 9, "BEFORE CAUGHT", 640, 325, 0, "TCM_1", "center");
                    var builder = new StringBuilder(digProgress.ToString());
                    builder.Append("/");
                    builder.Append(digTarget.ToString());
                    game.display.baseTextChunky("graveSelectC", game.TCMoffwhite, game.TCMred, -10, 0.0f, 10, builder.ToString(), 640, 425, 0, "TCM_1", "center");
                    break;

                }
            }
            game.basegamemode.draw_base_scores();
            return true;
        }

        /// <summary>
        /// Adds points to the mode total and game score, announcing a new mode record only on the
        /// first time the total passes the best score. After that, `modeTopScore` follows the
        /// running total.
        /// </summary>
        public int addModeScore(int points, double theDelay = 0.0, bool canShowRecord = true)
		{
			this.modeTotalScore = this.modeTotalScore + points;
			if (this.modeTotalScore > this.modeTopScore)
			{
				this.modeTopScore = this.modeTotalScore;
				if (this.modeScoreBeatFlag == false)
				{
                    if (canShowRecord)
                    {
					    this.game.logicMode.scoreModeBeat(this.modeScoreObject.modeName, this.modeTotalScore, this.modeTopName, this.modeTopScore);
                    }
                    this.modeScoreBeatFlag = true;
					this.modeTopName = "YOU";
				}
			}
			game.addScore(points, theDelay, false);
			return points;
		}
		public bool evt_resume_game()
		{
			if (this.modestarted == true)
			{
				this.update_display();
			}
			return true;
		}
		public bool evt_update_all_displays()
		{
			if (this.modestarted == true)
			{
				this.update_display();
			}
			return true;
		}
        /// <summary>
        /// Adds 23 seconds to the selection countdown, which only runs in phase 1.
        /// </summary>
        public bool evt_addTimeToModes()
        {
            this.secondsCounter += 23;
            this.game.display.splashTextChunky("timerBonus", this.game.TCMyellow, this.game.TCMblack, 0.0f, 8, "20 SECONDS ADDED", 640, 80, 4, 0.0, 1999.0, "center", -5);
            return true;
        }

}
