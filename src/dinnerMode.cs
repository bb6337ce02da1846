/*
 * Runs a three-phase dinner mode, and the integer dinnerPhase selects the phase. In phase 1,
 * newSeatSort and the spawnOne chain light eaters on seat shots, and serveSeat scores each hit and
 * adds time. After three served courses, preMBmodeStartBuildDoor lights the door. A door scoop
 * starts a shutdown whose completion runs dinner_MB_bigShow_A and then dinner_MB_start_B, which
 * begin a multiball where shots wipe an LED plate and cleaned plates score and light a
 * captive-ball super. Timer expiry, multiball end, tilt or ball end all reach endDinnerMode, and a
 * cleaned plate is the only win.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;
using System.Text;
using Debug = UnityEngine.Debug;
using static delaySystem;

/// <summary>
/// One instance covers one attempt: the constructor sets up the playfield and schedules the first
/// course, and endDinnerMode undoes that setup and adds the mode's Name to the game's terminate
/// list.
/// </summary>
public class dinnerMode : Mode
{
    // *********************
    // *********************
    // *********************

    pinballController game;
    /// <summary>
    /// Cleared at the end of endDinnerMode; while it is false, update_lamps and the resume and
    /// display-refresh handlers do nothing.
    /// </summary>
    public bool modestarted = false;
    /// <summary>
    /// Built from the current player number; parseCurrentPlayer compares it against the record
    /// holder's name, and endDinnerMode saves it with a new record.
    /// </summary>
    string player_name;
    /// <summary>
    /// modeScoreObject, modeTopName and modeTopScore hold the stored record for this mode;
    /// addModeScore raises modeTopScore alongside modeTotalScore once the record is passed, and
    /// modeScoreBeatFlag makes endDinnerMode save the new record.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    int modeTotalScore;

    /// <summary>
    /// course counts finished courses from firstCourse (0); serveSeat raises it when servings
    /// reaches eaters, and reaching 3 ends the course phase. servings counts seats served in the
    /// current course, and eaters is the number of seats spawned per course, from 2 to 4.
    /// </summary>
    public int course;
    public int servings;
    public int eaters;

    /// <summary>
    /// Points for each served seat, set by newSeatSort as (course + 1) * 1,000,000: 1,000,000 on
    /// the first course and 3,000,000 on the third, before the multiplier.
    /// </summary>
    public int nextServingValue;

    /// <summary>
    /// Maps seat numbers to arrow indexes. The four-shot layout uses entries 1 to 4 (arrows 1, 9,
    /// 11, 2) and the six-shot layout uses entries 0 to 5 (arrows 0, 1, 9, 11, 2, 3).
    /// </summary>
    int[] seatLoc = { 0, 1, 9, 11, 2, 3, 5, 8, 11, 12 };

    /// <summary>
    /// subTimer counts mode_tick calls and is shared. While timerActive is on it rolls over every
    /// 60 ticks to drop secondsCounter; in phase 3, where timerActive is off, it rolls over every
    /// 50 ticks to drop superLitTimer. newSeatSort and liteSuper reset it so each count starts from
    /// a whole period.
    /// </summary>
    public int subTimer;
    public int secondsCounter;
    /// <summary>
    /// Seconds each course starts with; newSeatSort copies it into secondsCounter, and each
    /// completed course before the third takes 5 off it.
    /// </summary>
    public int secondsStart;
    /// <summary>
    /// Seconds allowed in phase 2 to shoot the door: 50 minus 5 per earlier win, so 50, then 45,
    /// then 40.
    /// </summary>
    public int secondsStartJackpotBuild;

    public bool seatsActive;
    public bool spawning;
    public int numberToSpawn;

    /// <summary>
    /// True only between preMBmodeStartBuildDoor and dinner_MB_bigShow_A. While it is set, a door
    /// scoop starts the multiball shutdown and update_lamps blinks the door insert and arrow 10.
    /// </summary>
    public bool doorDinnerMBisLit;
    public bool dinnerMBenable;

    /// <summary>
    /// Per-seat state bytes. Only one list is filled: dinnerShots4 when eaters is 2 (no earlier
    /// wins), dinnerShots6 otherwise. 0 never holds an eater, 1 can get one this course, 5 is lit
    /// and waiting, 10 was just served, and 20 was served and is drawn dim; nextCourseDelay turns
    /// 20 back into 1.
    /// </summary>
    public List<byte> dinnerShots4 = new List<byte>();
    public List<byte> dinnerShots6 = new List<byte>();
    /// <summary>
    /// Arrows whose handlers evt_mode_door_scoop turns off before the shutdown; the list covers all
    /// six seat arrows from seatLoc plus arrows 5, 8, 10 and 12.
    /// </summary>
    int[] jackpotSlot = { 0, 1, 5, 8, 9, 10, 11, 12, 2, 3 };

    /// <summary>
    /// Set once in dinner_MB_start_B as five times the built jackpot, so a 750,000 jackpot gives a
    /// 3,750,000 super.
    /// </summary>
    public int dinnerSuperValue;

    /// <summary>
    /// Starts at 750,000 plus 250,000 per earlier win and grows with each buildJackpot hit in
    /// phases 1 and 2. Phase 3 scores it once per plate shot and three times per cleaned plate.
    /// </summary>
    public int dinnerJackpotValue;
    public int nextJackpotVideo = 1;

    /// <summary>
    /// Multiplier applied to every score in addModeScore; it stays 1.0 unless the chosen character
    /// is the cook or grandpa.
    /// </summary>
    float dinnerMux = 1.0f;

    /// <summary>
    /// Status line shown with the mode totals on a loss; dinner_MB_start_B replaces it once the
    /// multiball has started.
    /// </summary>
    string failReason = "SERVE ALL COURSES";

    // *********************

    int dinnerJackpotTotal;


    // ***********************

    int dinnerPhase;

    /// <summary>
    /// Gates the countdown in mode_tick. spawnOne sets it once the last eater of a course appears.
    /// It stays on through phase 2, and dinner_MB_bigShow_A turns it off, so phase 3 has no
    /// countdown.
    /// </summary>
    public bool timerActive;

    // ***********************

    int mealServeSound;

    /// <summary>
    /// Alternates between 0 and 1 to pick one of two jackpot build videos; mealServeSound and
    /// eatSound cycle the same way over 2 and 3 sounds.
    /// </summary>
    int jackpotBuildVideo;

    /// <summary>
    /// Seconds added per served seat: 9 minus the win count, never below 5.
    /// </summary>
    int extraSecondsPerShot;

    /// <summary>
    /// Always 0 here; spawnOne compares course against it so the rear scoop timer runs only on the
    /// first course.
    /// </summary>
    int firstCourse;

    /// <summary>
    /// Counts up from 1 in shakeIt; it also picks light shows 6 to 8 and stops the chain after
    /// three shakes.
    /// </summary>
    int shakesLeft;

    /// <summary>
    /// Added to at each served seat as seconds left times speedBonusPerSecond; it is scored only
    /// when sendModeTotals runs at the end.
    /// </summary>
    int speedBonusTotal;
    int speedBonusPerSecond;

    public int countdownType;

    public int nextPreShotValue;

    /// <summary>
    /// Set when another multiball stacks onto this one; endDinnerMode then resets the hook lock if
    /// phase 3 was reached.
    /// </summary>
    bool MBstackedOnThis;

    int eatSound;

    /// <summary>
    /// plateAnimateActive turns on the plate wipe in mode_tick for the rest of the mode, and
    /// plateAniTimer makes the wipe step once every 4 ticks. plateWinCondition latches true on the
    /// first cleaned plate and is what modeWasWon checks.
    /// </summary>
    bool plateAnimateActive = false;
    int plateAniTimer;
    bool plateWinCondition = false;

    // ***********************

    int platesTotal;
    /// <summary>
    /// Plates cleaned toward the next super; liteSuper resets it, while platesTotal keeps the whole
    /// count for the totals screen.
    /// </summary>
    int platesCleaned;
    /// <summary>
    /// Plates needed to light a super: 3 plus the win count, growing by 1 after each super is lit.
    /// </summary>
    int platesForSuper;

    /// <summary>
    /// superLit is on while a super can be collected from the captive ball; superLitTimer counts
    /// its remaining seconds, and supersCollected shortens later super timers.
    /// </summary>
    bool superLit;
    int superLitTimer;
    int supersCollected;

    // ***********************

    List<List<byte>> plateColumn = new List<List<byte>>();
    /// <summary>
    /// For each column, the lowest cell still to be erased during a wipe; plateAnimate raises it by
    /// one per step, and the column is done when it passes plateColumnTop.
    /// </summary>
    int[] plateColumnEraseUp = new int[7];
    int[] plateColumnTop = new int[7]; // top of each colum from down up

    /// <summary>
    /// plateAnimate turns 2 into 3. Once all seven columns are at 3, plateCleaned is scheduled, and
    /// its call to drawCompletePlate sets every column back to 1.
    /// </summary>
    int[] plateColumnState = new int[7]; // 0 is empty, 1 is full, 2 is wiping, 3 is empty
    /// <summary>
    /// Arrow index for each plate column; the column number is passed to the arrow handler and
    /// comes back into plateShotMade.
    /// </summary>
    int[] plateColumnArrowIndex = { 0, 1, 9, 10, 11, 2, 3 };
    /// <summary>
    /// Colours by cell height. Entry 0 is transparent black for erased cells, and entries 1 to 13
    /// are pinks with a random green level, refilled by fillPlate. The longest column has 12 cells,
    /// so indexes stay in range.
    /// </summary>
    UnityEngine.Color32[] pinks = new Color32[14];





    /// <summary>
    /// Sets up the first course: reads the stored record, suspends combos and mode selection, and
    /// chooses four or six seat shots from the win count. It also sets timing and scoring from that
    /// count, applies any character bonus, and schedules the first video and newSeatSort.
    /// </summary>
    public dinnerMode(pinballController game) : base(game, 100, "dinnerMode", "game")
    {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();

        // The record holder and score are kept so addModeScore can tell when this attempt passes
        // them.
        modeScoreObject = highscoreHandler.getModeScoreObject("DINNER");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

        winStatusString = "TOTAL WINS: " + game.logicMode.dinnerWins;

        // Stops whatever is running on the topper and speakers before this mode sets its own
        // fades.
        rgbMode.sendCommand("topper", "killall");
        rgbMode.sendCommand("speakers", "killall");

        this.game = game;
        this.modestarted = true;
        this.game.showTotalsMode.resetNextLit();

        this.game.combomode.endSlice(false);
        this.game.tickerSoundPFmux = 0;
        audioHelper.fadeStop();

        // Sally eyeball building is off while the mode runs; eyeball hits score through
        // eyeballDinner instead, and endDinnerMode turns building back on.
        setEyeballs(true);
        this.game.logicMode.eyeBallsBuildSally = false;

        // Combos, mode selection and progress are suspended for the mode; endDinnerMode restores
        // combo_settings and selection and calls progressEnable.
        this.game.logicMode.killAllCombos();
        this.game.logicMode.combo_settings(false, false);
        this.game.logicMode.pauseSelection();
        this.game.logicMode.progressDisable();

        // Each second left when a seat is served is worth this many speed-bonus points: 15,000
        // with no wins, 30,000 after one win.
        speedBonusPerSecond = (this.game.logicMode.dinnerWins + 1) * 15000;

        // Without an earlier win, four shots hold two candidate seats and two eaters spawn; after
        // a win, six shots hold four candidates and 2 + wins eaters spawn, capped at 4. So eaters
        // == 2 also tells the other methods which list to read.
        if (this.game.logicMode.dinnerWins > 0)
        {
            this.game.display.Text("Spawning eaters across 6 shots");
            dinnerShots6.Add(0);    // 6 elements

            dinnerShots6.Add(1);
            dinnerShots6.Add(1);
            dinnerShots6.Add(1);
            dinnerShots6.Add(1);

            dinnerShots6.Add(0);

            // Example: one win gives 3 eaters from the four candidate seats, leaving one candidate
            // unlit each course; three or more wins give 4.
            eaters = 2 + this.game.logicMode.dinnerWins;
            if (eaters > 4) eaters = 4;
        }
        else
        {
            this.game.display.Text("Spawning eaters across 4 shots");
            dinnerShots4.Add(0); // 4 shots avaiable
            dinnerShots4.Add(1);
            dinnerShots4.Add(1);
            dinnerShots4.Add(0);

            eaters = 2;
        }

        firstCourse = 0;
        course = firstCourse;

        spawning = false;

        secondsStart = game.calculateSeconds(60, this.game.logicMode.dinnerWins, 5, 30);
        // This starting value is copied again in newSeatSort before the countdown begins.
        secondsCounter = secondsStart;

        // Example: no wins give 9 extra seconds per served seat, three wins give 6, and four or
        // more wins stay at 5.
        extraSecondsPerShot = 9 - this.game.logicMode.dinnerWins;
        if (extraSecondsPerShot < 5) extraSecondsPerShot = 5;

        // Mode Start --------
        // Mode Start --------
        // Mode Start --------
        this.game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        doorDinnerMBisLit = false;

        timerActive = false;

        // The door stays closed with the scoop kicking out automatically until the door phase
        // changes both.
        game.doorMode.doorScoopAutoKick = true;
        this.game.doorMode.changeDoor("closed", true);

        this.game.arrows[10].modeOff();

        // Phase 1 is the course phase; update_display and evt_refresh_status_screen choose screens
        // from this value.
        dinnerPhase = 1;

        this.game.display.videoSplash("dinnerModeStart", 100, 0.25, false, true);

        // Character bonus: the cook adds 10% and grandpa 20%, each scaled by wins + 1. Example:
        // grandpa with one win gives 0.2 * 2 = 0.4, so dinnerMux is 1.4 and the splash reads +40%.
        if (this.game.logicMode.getCharacter() == "cook")
        {
            float cookMux = 0.1f * (this.game.logicMode.dinnerWins + 1);
            dinnerMux = 1.0f + cookMux;

            int toPercent = (int) (cookMux * 100);

            this.game.display.splashTextChunky("cookBonusA", this.game.TCMyellow, this.game.TCMblack, 0, 8, "THE COOK", 640, 540, 0, 3, 1999, "center");
            StringBuilder cookBonus = new StringBuilder(toPercent.ToString());
            cookBonus.Append("%");
            this.game.display.splashTextChunky("cookBonusB", this.game.TCMyellow, this.game.TCMblack, 0, 8, "CHARACTER BONUS: +" + cookBonus, 640, 630, 4, 3, 1999, "center");
            this.game.basegamemode.changeScoreModifier("COOK BONUS " + cookBonus);


        }
        else if (this.game.logicMode.getCharacter() == "grandpa")
        {

            float grandpaMux = 0.2f * (this.game.logicMode.dinnerWins + 1);
            dinnerMux = 1.0f + grandpaMux;
            int toPercent = (int) (grandpaMux * 100);
            secondsCounter -= 10;
            this.game.display.splashTextChunky("grandpaBonusA", this.game.TCMyellow, this.game.TCMblack, 0, 8, "GRANDPA", 640, 540, 0, 3, 1999, "center");
            StringBuilder grandpaBonus = new StringBuilder(toPercent.ToString());
            grandpaBonus.Append("%");
            this.game.display.splashTextChunky("grandpaBonusB", this.game.TCMyellow, this.game.TCMblack, 0, 8, "CHARACTER BONUS: +" + grandpaBonus, 640, 630, 4, 3, 1999, "center");
            this.game.basegamemode.changeScoreModifier("GRANDPA BONUS " + grandpaBonus);
        }

        // After the 4.8 s start video, shows the mode record and builds the course screens.
        delaySystem.delay("first_video", Name, 4.8, () =>
        {
            this.game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
        });

        audioHelper.playSFX("dinnerModeStart");
        audioHelper.playMusicChannel("dinner_env_m", 1.0f, 1.0f, true);

        // The value speechRange returns is used as the delay, so the first seats appear after the
        // start speech.
        float delayDinner = audioHelper.speechRange("dinner_start_", 3, false, false);
        delaySystem.delay("newSeatSortSTART", Name, delayDinner, () =>
        {
            newSeatSort();
        });


        // Set for the whole mode; checkWinCondition clears it.
        game.modeEndSpeechOverride = true;

        platesForSuper = 3 + game.logicMode.dinnerWins;

        dinnerJackpotValue = 750000 + (game.logicMode.dinnerWins * 250000);

        setEyeballs(true);
        updateDinnerInfoPhase1();
    }

    /// <summary>
    /// Rebuilds the status screen for the course and door phases; evt_refresh_status_screen calls
    /// it for phases 1 and 2.
    /// </summary>
    public void updateDinnerInfoPhase1()
    {
        game.statusmode.clearInfoScreens();

        this.game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);

        this.game.statusmode.addInfoDetail(1, "WHITE SHOTS ADVANCE MODE", 2, 0);

        this.game.statusmode.addInfoDetail(3, "MODE SCORE:", this.game.convertScore(modeTotalScore), 0, 0);
        this.game.statusmode.addInfoDetail(4, "TOP: " + this.game.parseCurrentPlayer(player_name, modeTopName), this.game.convertScore(modeTopScore), 0, 0);

    }

        /// <summary>
        /// Same layout as the phase 1 status screen but with the plate prompt; used from the
        /// multiball start onward.
        /// </summary>
        public void updateDinnerInfoPhase2()
    {
        game.statusmode.clearInfoScreens();

        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);

        game.statusmode.addInfoDetail(1, "WHITE SHOTS CLEAN PLATE", 2, 0);

        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    /// <summary>
    /// Runs three separate counters each tick: the course and door countdown, the super countdown
    /// and the plate wipe animation.
    /// </summary>
    public override void mode_tick()
    {
        // The countdown also waits on the game's countSeconds and flipperAllowCounter flags, so it
        // holds whenever either is off.
        if (timerActive && this.game.countSeconds && this.game.flipperAllowCounter)
        {
            subTimer++;
            if (subTimer == 60)
            {
                subTimer = 0;
                secondsCounter--;
                // The count goes below zero before ending, so 0 is shown for a full second.
                // Example: at 1 the next rollover shows 0, and the one after reaches -1 and calls
                // checkWinCondition, a loss unless a plate was cleaned.
                if (secondsCounter == -1)
                {

                    // time over

                    checkWinCondition();
                }
                else
                {
                    audioHelper.countdown(secondsCounter);
                    updateTimerText();
                }
            }
        }

        // Super countdown: every 50 ticks it plays a tick or tock and updates both timer texts. At
        // zero the super goes dark and the screens are rebuilt without it.
        if (superLit)
        {
            subTimer++;
            if (subTimer == 50)
            {
                subTimer = 0;
                superLitTimer--;
                if (superLitTimer == 0)
                {
                    superLit = false;
                    update_display();
                    superLightsOff();
                }
                else
                {
                    // tickerSoundPFmux is a game-wide toggle that alternates tick and tock; the
                    // constructor zeroes it.
                    if (this.game.tickerSoundPFmux == 0)
                    {
                        audioHelper.playSFX("tick");
                        this.game.tickerSoundPFmux = 1;
                    }
                    else
                    {
                        audioHelper.playSFX("tock");
                        this.game.tickerSoundPFmux = 0;
                    }
                    this.game.display.update_chunky_text("timer_left", "" + superLitTimer);
                    this.game.display.update_chunky_text("timer_right", "" + superLitTimer);

                }
            }
        }

        // Every 4th tick, when plateAniTimer passes 3, advances all wiping plate columns by one
        // cell.
        if (plateAnimateActive)
        {
            plateAniTimer++;
            if (plateAniTimer > 3)
            {
                plateAniTimer = 0;
                plateAnimate();
            }
        }
    }

    /// <summary>
    /// Plays the ramp for the course about to start (course + 1 is 1 to 3) and dips the music to
    /// the game mix level. After 10 s, or 14 s for the third ramp, it fades the ramp out and the
    /// music back to full.
    /// </summary>
    public void nextSeatMusicRamp()
    {

        double musicWait = 10;

        switch (course + 1)
        {
            case 1:
                audioHelper.playAmbienceChannel("dinner_ramp_1");
                break;

            case 2:
                audioHelper.playAmbienceChannel("dinner_ramp_2");
                break;

            case 3:
                audioHelper.playAmbienceChannel("dinner_ramp_3");
                musicWait = 14;
                break;
        }


        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1.0f);
        delaySystem.delay("resumeDinnerMusic", Name, musicWait, () =>
        {
            audioHelper.fadeAmbienceChannelOut();
            audioHelper.fadeMusicChannelTo(1.0f, 1.0f);
        });
    }

    /// <summary>
    /// Starts a course: resets the served count and timer, reshuffles the seat lists, sets the
    /// serving value and begins the spawnOne chain. The countdown is not started here; spawnOne
    /// turns it on once every eater is lit.
    /// </summary>
    public void newSeatSort()
    {
        servings = 0;
        subTimer = 0;
        secondsCounter = secondsStart;

        // Both lists are shuffled though only one is filled; after shuffling, the entries equal to
        // 1 that come earliest in list order get this course's eaters.
        dinnerShots6.Shuffle();
        dinnerShots4.Shuffle();

        seatsActive = true;
        spawning = true;
        numberToSpawn = eaters;

        nextServingValue = (course + 1) * 1000000;

        spawnOne();

        delaySystem.delay("nextSeatMusicRamp", Name, 3, () =>
        {
            nextSeatMusicRamp();
        });

        rgbMode.setFade("speakers", 2, true, game.kitOrange, game.kitOff);
        rgbMode.setFade("topper", 2, true, game.kitOff, game.kitOrange);

    }

    /// <summary>
    /// Lights the first seat still in state 1, marks it 5 and binds its arrow to serveSeat with the
    /// seat number; while eaters remain, it calls itself again after a delay. Example: three eaters
    /// in the six-shot layout appear at 0, 1.25 and 2.5 s, and the jackpot builders follow at 3.75
    /// s.
    /// </summary>
    public void spawnOne()
    {
        if (eaters == 2)
        {
            // In the four-shot layout, seat numbers run from 1 to 4 and the list index is seat -
            // 1; serveSeat uses the same mapping back.
            for (int i = 1; i < 5; i++)
            {
                if (dinnerShots4[i - 1] == 1)
                {
                    dinnerShots4[i - 1] = 5;
                    audioHelper.playSFX("dinner_boom");
                    // The seat number i is passed as the handler value and comes back as whichSeat
                    // in serveSeat.
                    this.game.arrows[seatLoc[i]].modeHandler(this.game.arrowColorModeActive, "blinking", 4, (seat, unused1, unused2) => serveSeat(seat), false, i, 0, 0);
                    numberToSpawn--;
                    if (numberToSpawn > 0)
                    {
                        delaySystem.delay("showSeat", this.Name, 1, () =>
                        {
                            spawnOne();
                        });
                        return;
                    }
                    else
                    {
                        // After the last eater the countdown starts, so time spent spawning never
                        // counts against the player.
                        spawning = false;
                        timerActive = true;
                        delaySystem.delay("spawnBuilders", this.Name, 1, () =>
                        {
                            spawnPhase1Builders();
                        });

                        // The rear scoop timer runs only on the first course.
                        if (course == firstCourse)
                        {
                            game.doorMode.rearScoopTimer(1.5, false);
                        }

                        return;
                    }


                }
            }

        }
        else
        {
            // Six-shot layout: seat numbers are the list indexes 0 to 5, spaced 1.25 s apart.
            for (int i = 0; i < 6; i++)
            {
                if (dinnerShots6[i] == 1)
                {
                    dinnerShots6[i] = 5;
                    audioHelper.playSFX("dinner_boom");
                    this.game.arrows[seatLoc[i]].modeHandler(this.game.arrowColorModeActive, "blinking", 4, (seat, unused1, unused2) => serveSeat(seat), false, i, 0, 0);
                    numberToSpawn--;
                    if (numberToSpawn > 0)
                    {
                        delaySystem.delay("showSeat", this.Name, 1.25, () =>
                        {
                            spawnOne();
                        });
                        return;
                    }
                    else
                    {

                        spawning = false;
                        timerActive = true;
                        delaySystem.delay("spawnBuilders", this.Name, 1.25, () =>
                        {
                            spawnPhase1Builders();
                        });

                        if (course == firstCourse)
                        {
                            game.doorMode.rearScoopTimer(1.5, false);
                        }
                        return;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Arrows 8 and 22 build the jackpot by 150,000 and 200,000 during a course. serveSeat turns
    /// them off when the course is complete, and the next spawn chain lights them again.
    /// </summary>
    public void spawnPhase1Builders()
    {
        // yellow arrows

        this.game.arrows[8].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), false, 150000, 0, 0);
        this.game.arrows[22].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), false, 200000, 0, 0);

    }

    /// <summary>
    /// Takes no action on the left sneakback event.
    /// </summary>
    public bool evt_mode_left_sneakback()
    {
        return true;
    }

    /// <summary>
    /// Scores a served seat and updates its state. Example: with 30 seconds left on the first
    /// course and no wins, the seat scores 1,000,000, adds 450,000 to the speed bonus and puts 9
    /// seconds on the clock.
    /// </summary>
    public void serveSeat(int whichSeat)
    {


        this.game.logicMode.apronFlash(0.5f);

        this.game.arrows[seatLoc[whichSeat]].modeHandlerOff(true);

        addModeScore(nextServingValue);
        speedBonusTotal += (secondsCounter * speedBonusPerSecond);

        // State 10 marks the seat as just served; drawDinnerArrows shows its blink and changes it
        // to 20.
        if (eaters == 2)
        {
            dinnerShots4[whichSeat - 1] = 10; // down state
        }
        else
        {
            dinnerShots6[whichSeat] = 10; // down state
        }


        servings++;
        secondsCounter += extraSecondsPerShot;


        // Course finished: every served seat goes from 10 to 20, the builders go off, and all seat
        // arrows go dark after 1 s. course is raised before the branch, so course == 3 means the
        // third course just ended.
        if (servings == eaters)
        {
            servings = 0;

            swapDinnerStates(10, 20);
            drawDinnerArrows();

            seatsActive = false;
            this.game.arrows[8].modeHandlerOff(true);
            this.game.arrows[22].modeHandlerOff(true);

            delaySystem.delay("whoTurnedTheLightsOut", this.Name, 1, () =>
            {
                lightsOut();
            });

            course++;


            audioHelper.playSFX("serving_" + mealServeSound);
            audioHelper.playSFX("dinner_screams");

            // Random.Range(0, 10) gives 0 to 9, so the spin flag is true for 6 to 9, four chances
            // in ten.
            game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);



            if (course == 3)
            {
                preMBmodeStartBuildDoor();
            }
            else
            {

                // Each later course starts 5 seconds shorter.
                secondsStart -= 5;

                this.game.display.videoSplash("dinnerCourseComplete", 100, 0, false, true);

                this.game.display.splashTextChunky("complete", this.game.TCMoffwhite, this.game.TCMred, 0, 13, "COURSE COMPLETE!", 640, 580, 0, 0, 1999, "center");
                this.game.display.addAnimatedText(new textAnimate(game, "complete", "chunky", 640, 580, 6, 6, "shake", "single"), "splash");

                delaySystem.delay("update_BG", Name, 2.75, () =>
                {

                    update_display();
                });

                delaySystem.delay("nextCourseDelay", Name, 1.25, () =>
                {
                    nextCourseDelay();
                });
            }

        }
        else
        {

            // Course still open: celebrate the serve and redraw the arrows so the just-served seat
            // blinks, then turns dim.
            game.display.videoSplash("dinnerServed", 100, 0, false, true);

            audioHelper.playSFX("serving_" + mealServeSound);
            audioHelper.playSFX("dinner_screams");


            this.game.display.splashTextChunky("mealServed", this.game.TCMoffwhite, this.game.TCMred, 0, 15, "MEAL SERVED!", 640, 580, 0, 0, 1999, "center");
           this.game.display.addAnimatedText(new textAnimate(game, "mealServed", "chunky", 640, 580, 20, 100, "zoom", "chainStart"), "splash").setScaleTime(0.4f, true);
            this.game.display.addAnimatedText(new textAnimate(game, "mealServed", "chunky", 640, 560, 5, 5, "shake", "chainEnd"), "splash");


            drawDinnerArrows();

            this.game.display.splashTextChunky("timeBonus", this.game.TCMyellow, this.game.TCMblack, 0, 8, "TIME BONUS +" + extraSecondsPerShot + " SECONDS", 640, 100, 4, 0, 1999, "center");


            delaySystem.delay("update_BG_video", Name, 1.0, () =>
            {
                update_display();
            });

        }


        // Alternates between two serving sounds.
        mealServeSound++;
        if (mealServeSound > 1) mealServeSound = 0;

    }

    /// <summary>
    /// Waits for the course-done speech (4 s if course is neither 1 nor 2), then turns served seats
    /// (20) back into candidates (1) before newSeatSort reshuffles them. Without that swap,
    /// spawnOne would find no state-1 seats in the four-shot layout.
    /// </summary>
    public void nextCourseDelay()
    {

        float delayNextSeats = 4;

        if (course == 1)
        {
            delayNextSeats = audioHelper.speechRange("course_one_done_", 4, false, false);
        }
        if (course == 2)
        {
            delayNextSeats = audioHelper.speechRange("course_two_done_", 4, false, false);
        }


        delaySystem.delay("newSeatSort", Name, delayNextSeats, () =>
        {
            swapDinnerStates(20, 1);
            newSeatSort();
        });



        audioHelper.playVoice("youSoCrazy");
    }

    /// <summary>
    /// Enters phase 2 after the third course: the timer switches to the door countdown, the seat
    /// arrows become jackpot builders after 2 s, the door opens with auto-kick off, and
    /// update_lamps starts blinking the door insert.
    /// </summary>
    public void preMBmodeStartBuildDoor()
    {

        game.display.videoSplash("dinnerCourseComplete", 100, 0, false, true);
        game.display.splashTextChunky("complete", game.TCMoffwhite, game.TCMred, 0, 14, "DINNER COMPLETE", 640, 610, 5, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "complete", "chunky", 640, 610, 4, 4, "shake", "single"), "splash");

        delaySystem.delay("update_BG", Name, 2.75, () =>
        {

            update_display();
        });


        dinnerPhase = 2;

        secondsStartJackpotBuild = 50 - (game.logicMode.dinnerWins * 5);
        if (secondsStart < 20) secondsStart = 20;
        // timerActive is still on from the courses, so this count runs down in mode_tick, and
        // reaching -1 ends the mode as a loss.
        secondsCounter = secondsStartJackpotBuild;

        nextPreShotValue = (31 - secondsCounter) * 75000;

        this.game.arrows[8].modeHandlerOff(true);
        this.game.arrows[22].modeHandlerOff(true);

        delaySystem.delay("dinnerMBscoopy", Name, 2.0, () =>
        {
            pre_MB_jackpot_build_arrows();
        });

        doorDinnerMBisLit = true;

        this.game.doorMode.changeDoor("open", true);

        game.doorMode.doorScoopAutoKick = false;

        update_lamps();

        audioHelper.playMusicChannel("mb_5", 3.0f, 1.0f, true);

        audioHelper.speechRange("course_three_done_", 4, false, false);

        rgbMode.setFade("speakers", 50, true, game.kitOrange, game.kitWhite);
        rgbMode.setFade("topper", 50, true, game.kitWhite, game.kitOrange);

    }

    /// <summary>
    /// Replaces the six seat arrows with jackpot builders; the one on arrow 9 (seatLoc[2]) is worth
    /// 750,000, and the others are worth 50,000 to 200,000.
    /// </summary>
    public void pre_MB_jackpot_build_arrows()
    {

        dinnerShots6.Clear();

        this.game.arrows[seatLoc[0]].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), true, 100000, 0, 0);
        this.game.arrows[seatLoc[1]].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), true, 50000, 0, 0);
        this.game.arrows[seatLoc[2]].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), true, 750000, 0, 0);

        this.game.arrows[seatLoc[3]].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), true, 150000, 0, 0);
        this.game.arrows[seatLoc[4]].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), true, 75000, 0, 0);
        this.game.arrows[seatLoc[5]].modeHandler(this.game.arrowColorBuild, "blinking", 2, (value, unused1, unused2) => buildJackpot(value), true, 200000, 0, 0);

        this.game.lightShows.doorPrompt.play(2, true);
    }

    /// <summary>
    /// Adds the arrow's value to the jackpot and shows it. Example: starting at 750,000, a hit on
    /// the 750,000 builder makes 1,500,000, and the later super becomes 7,500,000.
    /// </summary>
    public void buildJackpot(int value)
    {
        dinnerJackpotValue += value;
        this.game.display.videoSplash("dinner_jackpot_build_" + jackpotBuildVideo, 100, 0, false, true);
        audioHelper.playSFX("jackpot_build_SFX");
        delaySystem.delay("update_BG_under", Name, 0.5, () =>
        {

            update_display();
        });

        jackpotBuildVideo++;
        if (jackpotBuildVideo > 1) jackpotBuildVideo = 0;

        this.game.display.splashTextChunky("jackpotB A", game.TCMyellow, game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 440, 0, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotB A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3);
        this.game.display.splashTextChunky("jackpotB B", game.TCMyellow, game.TCMblack, 0, 16, this.game.convertScore(dinnerJackpotValue), 640, 580, 2, 0, 1999, "center");

    }

    /// <summary>
    /// Continues only in phase 2 with the door still lit, which is the state evt_mode_door_scoop
    /// leaves when it starts the shutdown.
    /// </summary>
    public bool evt_shutdown_complete()
    {
        if (dinnerPhase != 2) return true;

        if (!doorDinnerMBisLit) return true;

        dinner_MB_bigShow_A();
        return true;
    }

    /// <summary>
    /// Closes the door, stops the countdown and clears the lit flag so a second scoop or shutdown
    /// does nothing. It then plays the start show: shakes at 0.4, 1.9 and 3.4 s, and
    /// dinner_MB_start_B at 4.6 s.
    /// </summary>
    public void dinner_MB_bigShow_A()
    {
        this.game.doorMode.changeDoor("closed", true);
        timerActive = false;
        game.doorMode.doorScoopAutoKick = true;
        doorDinnerMBisLit = false;
        this.game.arrows[10].modeOff();

        this.game.display.videoSplash("dinnerMBstartX", 100, 0.5, false, true);
        audioHelper.playSFX("chaseMBstart");

        shakesLeft = 1;

        delaySystem.delay("gasShakeItsloth", Name, 0.4, () =>
        {
            shakeIt();
        });

        delaySystem.delay("gasShakeItY", Name, 4.6, () =>
        {
            dinner_MB_start_B();
        });
    }

    /// <summary>
    /// Each call shakes, dims the apron, turns the figure and plays gas chase show shakesLeft + 5.
    /// With shakesLeft starting at 1 it plays shows 6, 7 and 8, and stops when the count reaches 4.
    /// </summary>
    public void shakeIt()
    {

        this.game.knockershakermode.shakeItBaby(250, 25);
        this.game.logicMode.apronDim(0.5);
        this.game.doorMode.leatherfaceShowTurn();
        this.game.lightShows.gasChaseShows[shakesLeft + 5].play(2);

        shakesLeft++;
        if (shakesLeft < 4)
        {
            delaySystem.delay("gasShakeItXdinner", Name, 1.5, () =>
            {
                shakeIt();
            });
        }
    }

    /// <summary>
    /// Starts phase 3: restores lighting control, turns off all six seat arrows, and starts the
    /// grinder, ball save and two extra balls. It also opens the door, fixes the super value and
    /// draws a full plate whose columns are bound to arrows.
    /// </summary>
    public void dinner_MB_start_B()
    {

        this.game.logicMode.apronControl(true);
        this.game.logicMode.giBinaryControl(true);
        this.game.logicMode.update_lamps();
        setEyeballs(true);

        rgbMode.setFlash("topper", 0, 60, game.kitWhite);
        rgbMode.setFlash("speakers", 0, 60, game.kitOrange);

        // LEDs 0 to 76 are cleared with both forms of led_disable, and insert layers are swapped;
        // endDinnerMode repeats the clearing and reverses both switches.
        pinAPI.led_disable(0, 76);

        pinAPI.led_disable(0, 76, false);
        pinAPI.swapInsertLayers = true;
        pinAPI.lightShowEnable = false;

        delaySystem.delay("topperRevert", Name, 2, () =>
        {
            rgbMode.setFade("topper", 10, true, game.kitOrange, game.kitOff);
             rgbMode.setFade("speakers", 5, true, game.kitOrange, game.kitOff);
            this.game.tiltmode.setTiltSuppress(false);
        });

        delaySystem.delay("tiltRevert", Name, 3, () =>
        {
            this.game.tiltmode.setTiltSuppress(false);
        });


        this.game.logicMode.checkComboBarPaintButtons();
        this.game.knockershakermode.shake_1p5_sec();
        audioHelper.playMusicChannel("mb_5", 3.0f, 1.0f, true);

        this.game.arrows[seatLoc[0]].modeOff();
        this.game.arrows[seatLoc[1]].modeOff();
        this.game.arrows[seatLoc[2]].modeOff();
        this.game.arrows[seatLoc[3]].modeOff();
        this.game.arrows[seatLoc[4]].modeOff();
        this.game.arrows[seatLoc[5]].modeOff();

        for (int i = 0; i < 6; i++)
        {
            this.game.arrows[seatLoc[i]].modeHandlerOff(true);
        }

        // Set before update_display so that it queues the multiball screens.
        dinnerPhase = 3;

        update_display();
        this.game.logicMode.update_lamps();
        this.update_lamps();

        timerActive = false;

        this.game.logicMode.grinderEnableTicks(20);
        this.game.logicMode.grinderEnable(0, true, true, true, new Color32(255, 255, 0, 255), true);

        this.game.ballsavemode.startMBsave(game.standard_MBsave_time);
        this.game.trough.addMultiballs(2);
        this.game.doorMode.rearScoopTimer(2.5, true);

        this.game.doorMode.changeDoor("open", true);

        nextJackpotVideo = 1;
        failReason = "WHITE SHOTS CLEAN PLATE";

        dinnerSuperValue = dinnerJackpotValue * 5;

        // fillPlate must run first, because drawCompletePlate reads plateColumn and pinks.
        fillPlate();
        drawCompletePlate();

        plateAnimateActive = true;

        game.hookLockMode.captiveBallHookAdvance(false);
        game.hookLockMode.captiveBallAdvanceSet("genericMode");

        updateDinnerInfoPhase2();
    }

    /// <summary>
    /// Rebuilds the seven plate columns as lists of LED indexes, whose first entry is the first
    /// erased, and regenerates the pink palette. Random.Range(0, 75) gives 0 to 74, so the green
    /// channel runs from 100 to 174.
    /// </summary>
    public void fillPlate()
    {

        plateColumn.Clear();

        // 0 - yellow, 15
        plateColumn.Add(new List<byte> { 15, 13, 12, 9, 8, 7, 6, 5 });

        // 1 - pink, 14
        plateColumn.Add(new List<byte> { 14, 29, 30, 31, 32 });

        // 2 - magenta, 28, leg left
        plateColumn.Add(new List<byte> { 28, 33, 54, 55, 57, 58, 70 });

        // 3 - red, 59, arm left
        plateColumn.Add(new List<byte> { 59, 72, 73, 69 });

        // 4 - bbq, 27, upper bbq
        plateColumn.Add(new List<byte> { 27, 34, 36, 53, 52, 51, 50, 49, 60, 74 });

        // 5, purple (js_LP3_TOP), leg right
        plateColumn.Add(new List<byte> { 17, 18, 26, 25, 35, 24, 38, 37, 40, 42, 43, 48, });

        // 6, cyan (js_RP3_TOP), arm right
        plateColumn.Add(new List<byte> { 22, 23, 39, 41, 44, 45, 46, 47 });

        pinks[0] = new Color32(0, 0, 0, 0);
        for (int i = 1; i < 14; i++)
        {
            Byte addGreen = (Byte) (UnityEngine.Random.Range(0, 75) + 100);
            pinks[i] = new Color32(255, 40, addGreen, 255);
        }
    }


    /// <summary>
    /// Paints every column at full height, resets its erase position, marks it full and binds its
    /// arrow to plateShotMade with the column number. Runs at the multiball start and after each
    /// cleaned plate.
    /// </summary>
    public void drawCompletePlate()
    {

        audioHelper.playSFX("new_meat");
        audioHelper.playSFX("dinner_boom");

        for (int i = 0; i < 7; i++)
        {

            plateColumnEraseUp[i] = 0;
            plateColumnTop[i] = drawPlateColumn(i);

            plateColumnState[i] = 1;

            this.game.arrows[plateColumnArrowIndex[i]].setOverlay(false);

            this.game.arrows[plateColumnArrowIndex[i]].modeHandler(this.game.arrowColorModeActive, "blinking", 2, (column, unused1, unused2) => plateShotMade(column), true, i, 0, 0);
            this.game.arrows[plateColumnArrowIndex[i]].setHandlerFlash(this.game.arrowColorModeActive, 0);

        }

        // disableInsertPaint stays set until endDinnerMode clears it; the collected BBQ letters
        // are drawn again after the plate.
        game.logicMode.disableInsertPaint = true;
        game.bbqMode.redrawCollectedBBQletters();
        
        
        

    }

    /// <summary>
    /// Colours a column's cells with pinks 1 upward and returns the index of its last cell, which
    /// drawCompletePlate stores as that column's top. Example: column 3 has 4 cells, so pinks 1 to
    /// 4 are used and 3 is returned.
    /// </summary>
    public int drawPlateColumn(int column)
    {
        for (int i = 0; i < plateColumn[column].Count; i++)
        {
            pinAPI.led_color(plateColumn[column][i], pinks[i + 1]);
        }

        return plateColumn[column].Count - 1;
    }

    /// <summary>
    /// A shot wipes its own column and both neighbours (edge columns have one) and scores the
    /// jackpot once. Example: a shot on column 0 starts wiping columns 0 and 1; a shot on column 3
    /// wipes columns 2, 3 and 4.
    /// </summary>
    public void plateShotMade(int plateLastSliced)
    {
        rgbMode.runShow(50, false, false, true, true, true);

        this.game.knockershakermode.shakeItBaby(400, 15);
        this.game.logicMode.apronFlash(1.0);
        this.game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);

        plateColumnState[plateLastSliced] = 2;

        this.game.arrows[plateColumnArrowIndex[plateLastSliced]].modeHandlerOff(true);
        if (plateLastSliced > 0)
        {
            plateColumnState[plateLastSliced - 1] = 2;
            this.game.arrows[plateColumnArrowIndex[plateLastSliced - 1]].modeHandlerOff(true);
        }
        if (plateLastSliced < 6)
        {
            plateColumnState[plateLastSliced + 1] = 2;
            this.game.arrows[plateColumnArrowIndex[plateLastSliced + 1]].modeHandlerOff(true);
        }

        this.game.display.videoSplash("plateA", 100, 0, false, true);

        this.game.toggleRot();

        this.game.display.splashTextChunky("jackpotScoredA", game.TCMoffwhite, game.TCMred, this.game.rotationToggle, 14, "EAT!", 640, 460, 0, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotScoredA", "chunky", 640, 460, 2, 2, "shake", "single"), "splash");
        
        this.game.display.splashTextChunky("jackpotScoredB", game.TCMoffwhite, game.TCMred, this.game.rotationToggle, 14, this.game.convertScore(dinnerJackpotValue), 640, 610, 5, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotScoredB", "chunky", 640, 610, 4, 4, "shake", "single"), "splash");

        

        addModeScore(dinnerJackpotValue);
        dinnerJackpotTotal += dinnerJackpotValue;

        audioHelper.playSFX("eat_" + eatSound);

        eatSound++;
        if (eatSound > 2) eatSound = 0;

        this.game.logicMode.apronFlash(0.25);


        delaySystem.delay("dinner_taunt", Name, 1.5, () =>
        {

            audioHelper.speechRange("dinner_taunt_", 8, false, false);
        });
    }

    /// <summary>
    /// Runs 2.3 s after all seven columns are wiped: redraws the full plate, scores three jackpots,
    /// latches the win condition and counts the plate toward the next super. Example: a 1,000,000
    /// jackpot makes the plate worth 3,000,000 before the multiplier.
    /// </summary>
    public void plateCleaned()
    {
        rgbMode.setFlash("speakers", 1, 60, game.kitOrange);

        this.game.knockershakermode.shakeItBaby(600, 15);
        drawCompletePlate();

        this.game.display.videoSplash("plateB", 100, 0, false, true);

        int plateScore = dinnerJackpotValue * 3;

        this.game.display.splashTextChunky("jackpotScoredA", game.TCMmagenta, game.TCMblack, 0, 12, "PLATE CLEANED!", 640, 480, 0, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotScoredA", "chunky", 640, 480, 4, 4, "shake", "single"), "splash");
        
        this.game.display.splashTextChunky("jackpotScoredB", game.TCMmagenta, game.TCMblack, 0, 14, this.game.convertScore(plateScore), 640, 610, 5, 0, 1999, "center");      
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotScoredB", "chunky", 640, 610, 6, 6, "shake", "single"), "splash");

        addModeScore(plateScore);
        dinnerJackpotTotal += plateScore;


        audioHelper.playSFX("eat_" + eatSound);

        eatSound++;
        if (eatSound > 2) eatSound = 0;

        plateWinCondition = true;

        platesTotal++;
        platesCleaned++;

        // Exact equality is enough because liteSuper resets platesCleaned to 0 as soon as it
        // matches.
        if (platesCleaned == platesForSuper) liteSuper();

        delaySystem.delay("BGgotoIt", Name, 0.5, () =>
        {
            update_display(1);
        });
    }

    /// <summary>
    /// Example: with no wins the first super lights after 3 plates and the next needs 4. The first
    /// super lasts 20 seconds, the next 19 after one is collected, never below 5; a super that
    /// times out does not raise supersCollected.
    /// </summary>
    public void liteSuper()
    {
        platesCleaned = 0;
        platesForSuper++;
        superLit = true;
        // Resets the shared subTimer so the first super second is a full 50 ticks.
        subTimer = 0;

        superLitTimer = 20 - supersCollected;
        if (superLitTimer < 5) superLitTimer = 5;

        superLightsOn();
    }

    /// <summary>
    /// Gas lights 1 to 5 pulse in the super colour; plateAnimate calls this again while a wipe runs
    /// on the higher columns.
    /// </summary>
    public void superLightsOn()
    {
        for (int i = 1; i < 6; i++) pinAPI.pulseLight(this.game.hookLockMode.gasLights[i], this.game.arrowColorSuper, 1, false);
    }

    public void superLightsFlash()
    {
        for (int i = 1; i < 6; i++) pinAPI.blinkLight(this.game.hookLockMode.gasLights[i], this.game.arrowColorModeActive, 1, 1, false);
    }

    /// <summary>
    /// After the gas lights go off, column 4 is repainted if it is still full.
    /// </summary>
    public void superLightsOff()
    {
        for (int i = 1; i < 6; i++) pinAPI.led_disable(this.game.hookLockMode.gasLights[i], 1, false);

        if (plateColumnState[4] == 1) drawPlateColumn(4);

    }

    /// <summary>
    /// Each step repaints a wiping column from its erase position up, starting with pinks entry 0.
    /// The lowest remaining cell goes dark, and every cell above takes the colour index one lower.
    /// Example: column 3 (4 cells, top 3) takes four steps, about 16 ticks, to reach state 3.
    /// </summary>
    public void plateAnimate()
    {
        for (int column = 0; column < 7; column++)
        {
            if (plateColumnState[column] == 2)
            {
                int color = 0;

                for (int cell = plateColumnEraseUp[column]; cell < plateColumnTop[column] + 1; cell++)
                {
                    pinAPI.led_color(plateColumn[column][cell], pinks[color++], 1);
                }

                plateColumnEraseUp[column]++;

                // When the erase position passes the top, the column is done; once all seven are
                // done, plateCleaned is scheduled.
                if (plateColumnEraseUp[column] > plateColumnTop[column])
                {
                    plateColumnState[column] = 3;

                    int wipeCount = 0;

                    for (int i = 0; i < 7; i++)
                    {
                        if (plateColumnState[i] == 3) wipeCount++;
                    }
                    if (wipeCount == 7)
                    {
                        // Clean Plate
                        delaySystem.delay("redrawMeatX", Name, 2.3, () =>
                        {
                            plateCleaned();
                        });
                    }
                }
                // BBQ letters are redrawn on each step of a column 2 wipe, and super lights are
                // pulsed again on wipes of columns 3 to 6 while the super is lit.
                if (column == 2) game.bbqMode.redrawCollectedBBQletters();
                if (superLit && column > 2) superLightsOn();

            }
        }
    }

    /// <summary>
    /// dinner_MB_start_B routes the captive ball to this generic event. Without a lit super the hit
    /// is ignored; otherwise it scores dinnerSuperValue, counts toward shorter later super timers,
    /// and flashes the gas lights before turning them off after 1 s.
    /// </summary>
    public bool evt_generic_captiveBall_hit()
    {
        if (!superLit) return true;

        this.game.knockershakermode.shake_1_sec();
        this.game.display.videoSplash("superDinnerEyeball", 100, 0, false, true);

        audioHelper.playSFX("jackpot_super_SFX");
        this.game.slingmode.jackpotSpeech(true, 0.5);

        this.game.toggleRot();

        this.game.display.splashTextChunky("jackpotValueA", game.TCMmagenta, game.TCMblack, this.game.rotationToggle, 14, "SUPER JACKPOT!", 640, 220, 2, 0, 1999, "center");     
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotValueA", "chunky", 640, 220,10,100, "zoom", "single"), "splash").setScaleTime(0.2f,true);
        
        this.game.display.splashTextChunky("jackpotValueB", game.TCMmagenta, game.TCMblack, this.game.rotationToggle, 20, this.game.convertScore(dinnerSuperValue), 640, 500, 2, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 500,10,100, "zoom", "chainStart"), "splash").setScaleTime(0.3f,true);
        this.game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 500, 8, 8, "shake", "chainEnd"), "splash");

        addModeScore(dinnerSuperValue);
        dinnerJackpotTotal += dinnerSuperValue;
        supersCollected++;
        superLit = false;

        delaySystem.delay("BGgotoItXXX", Name, 0.5, () =>
        {
            update_display(-1);
        });
        superLightsFlash();
        delaySystem.delay("BGgotoItXXX2222", Name, 1, () =>
        {
            superLightsOff();
        });
        this.game.logicMode.giFlash(2, 255, 2, 255);

        return true;
    }

    /// <summary>
    /// Turns off the lights of all six seat arrows at the end of a course.
    /// </summary>
    public void lightsOut()
    {
        for (int i = 0; i < 6; i++) this.game.arrows[seatLoc[i]].modeOff();
    }

    /// <summary>
    /// Rewrites every seat in the active list that holds fromState to toState; the active list
    /// follows eaters == 2, as elsewhere.
    /// </summary>
    public void swapDinnerStates(byte fromState, byte toState)
    {
        if (eaters == 2)
        {
            for (int i = 1; i < 5; i++)
            {

                if (dinnerShots4[i - 1] == fromState) dinnerShots4[i - 1] = toState;
            }
        }
        else
        {
            for (int i = 0; i < 6; i++)
            {

                if (dinnerShots6[i] == fromState) dinnerShots6[i] = toState;
            }
        }
    }

    /// <summary>
    /// Draws seat arrows from their states. 0 and 1 are unbound, 10 becomes dim orange with a brief
    /// blink and is stored as 20, and 20 stays dim orange. 5 (a lit seat) is left alone, so its
    /// serve handler stays.
    /// </summary>
    public void drawDinnerArrows()
    {
        if (eaters == 2)
        {
            for (int i = 1; i < 5; i++)
            {

                byte shotState = dinnerShots4[i - 1];

                switch (shotState)
                {
                    case 0:
                    case 1:
                        this.game.arrows[seatLoc[i]].modeHandlerOff(true);
                        break;
                    case 10:
                        this.game.arrows[seatLoc[i]].modeHandlerOff(true);
                        this.game.arrows[seatLoc[i]].modeSet(this, this.game.logicMode.dimColor(this.game.arrowOrange, 5), "solid", 1, false);
                        this.game.arrows[seatLoc[i]].modeTemp(this.game.arrowColorModeActive, "blinking", 1, 25);
                        dinnerShots4[i - 1] = 20;
                        break;
                    case 20:
                        this.game.arrows[seatLoc[i]].modeSet(this, this.game.logicMode.dimColor(this.game.arrowOrange, 5), "solid", 1, false);
                        break;
                    default:
                        break;
                }



            }
        }
        else
        {
            for (int i = 0; i < 6; i++)
            {

                byte shotState = dinnerShots6[i];

                switch (shotState)
                {
                    case 0:
                    case 1:
                        this.game.arrows[seatLoc[i]].modeHandlerOff(true);
                        break;
                    case 10:
                        this.game.arrows[seatLoc[i]].modeHandlerOff(true);
                        this.game.arrows[seatLoc[i]].modeSet(this, this.game.logicMode.dimColor(this.game.arrowOrange, 5), "solid", 1, false);
                        this.game.arrows[seatLoc[i]].modeTemp(this.game.arrowColorModeActive, "blinking", 1, 25);
                        dinnerShots6[i] = 20;
                        break;
                    case 20:
                        this.game.arrows[seatLoc[i]].modeSet(this, this.game.logicMode.dimColor(this.game.arrowOrange, 5), "solid", 1, false);
                        break;
                    default:
                        break;
                }



            }
        }


    }

    /// <summary>
    /// Acts only while the door is lit in phase 2: stops light shows, pauses the hook lock, unbinds
    /// the jackpot arrows and starts a shutdown. evt_shutdown_complete continues the multiball
    /// start.
    /// </summary>
    public bool evt_mode_door_scoop()
    {
        if (!doorDinnerMBisLit) return true;

        lightShowManager.stop_all();
        update_lamps();

        game.hookLockMode.captiveBallHookAdvance(false);
        game.hookLockMode.hookLockPause(true);

        foreach (int i in jackpotSlot)
        {
            this.game.arrows[i].modeHandlerOff(true);
        }

        game.logicMode.shutdown_start("dinnerShutdownWait");
        return true;
    }

    /// <summary>
    /// Blinks the eye for 1 s, then restores the green pulse, and scores a sally bonus.
    /// </summary>
    public bool evt_eyeball_left()
    {
        pinAPI.blinkLight("back_left_eyeball", game.arrowColorModeActive);

        delaySystem.delay("eyeBallRevertA", Name, 1, () =>
        {
            setEyeballs(true);
        });
        eyeballDinner("eyeballCollectLeft");
        return true;
    }

    public bool evt_eyeball_right()
    {
        pinAPI.blinkLight("back_right_eyeball", game.arrowColorModeActive);
        delaySystem.delay("eyeBallRevertB", Name, 1, () =>
        {
            setEyeballs(true);
        });
        eyeballDinner("eyeballCollectRight");
        return true;
    }

    /// <summary>
    /// Scores a quarter of the sally value, doubled when any eyeball was hit in the last 0.75 s.
    /// Example: a sally value of 400,000 scores 100,000, or 200,000 as a ricochet; a zero sally
    /// value scores nothing.
    /// </summary>
    public void eyeballDinner(string whichVideo)
    {

        if (game.logicMode.sallyValue == 0) return;

        int eyeballPointsToAdd = game.logicMode.sallyValue / 4;

        this.game.display.videoSplash(whichVideo, 100, 0, false, true);

        if (game.logicMode.sallyRicochet)
        {
            this.game.display.splashTextChunky("sallyValueTextRRR", this.game.TCMyellow, this.game.TCMblack, 0, 10, "2X RICOCHET BONUS", 640, 080, 2, 0, 1999, "center");

            eyeballPointsToAdd *= 2;
        }


        this.game.display.splashTextChunky("sallyValueText", this.game.TCMoffwhite, this.game.TCMblack, 0, 12, "SALLY BONUS", 640, 450, 0, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "sallyValueText", "chunky", 640, 450, 0, 100, "zoom", "single"), "splash").setScaleTime(0.25f, true);
        this.game.display.splashTextChunky("sallyValueValue", this.game.TCMgreen, this.game.TCMblack, 0, 14, this.game.convertScore(eyeballPointsToAdd), 640, 600, 2, 0, 1999, "center");
        this.game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");

        audioHelper.playSFX("eyeCollectSFX");

        addModeScore(eyeballPointsToAdd);
        game.logicMode.sallyRicochet = true;
        delaySystem.delay("sallyRicochetOFF", Name, 0.75, () =>
        {
            game.logicMode.sallyRicochet = false;
        });
    }

    /// <summary>
    /// true pulses both back eyeballs green; false turns them off.
    /// </summary>
    public void setEyeballs(bool state)
    {


        if (state)
        {
            pinAPI.pulseLight("back_left_eyeball", this.game.TCMgreen);
            pinAPI.pulseLight("back_right_eyeball", this.game.TCMgreen);

        }
        else
        {
            pinAPI.led_disable("back_left_eyeball");
            pinAPI.led_disable("back_right_eyeball");
        }
    }

    public bool evt_MBstackStarted()
    {
        MBstackedOnThis = true;
        return true;
    }

    /// <summary>
    /// Each grinder tick in phase 3 plays one of three crunches (Random.Range(0, 3) gives 0 to 2)
    /// and scores 3,200 before the multiplier.
    /// </summary>
    public bool evt_grinder_tick()
    {
        if (dinnerPhase == 3)
        {
            int soundToPlay = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + soundToPlay);
            this.game.logicMode.apronFlash(0.2f);
            addModeScore(3200);
        }
        return true;
    }


    /// <summary>
    /// Records the win: removes the dinner start from the door and raises dinnerWins, which the
    /// next attempt's constructor uses for more eaters, shorter times and larger values.
    /// </summary>
    public void setWinState()
    {
        game.doorMode.removeModeStart("subI_dinner");
        game.logicMode.dinnerWins++;
       game.logicMode.checkForModes();
    }

    public void setRestartState()
    {
    }

    /// <summary>
    /// The speed bonus is scored here rather than when earned, with a 0.3 delay and no record
    /// announcement; the four lines then go to the totals screen under modeStatus.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        // mode total
        this.addModeScore(speedBonusTotal, 0.3, false);
        this.game.showTotalsMode.addModeTotal("DINNER", "SPEED BONUS", this.game.convertScore(speedBonusTotal), modeStatus);

        // mode total

        this.game.showTotalsMode.addModeTotal("DINNER", "PLATES CLEANED", platesTotal.ToString(), modeStatus);
        this.game.showTotalsMode.addModeTotal("DINNER", "JACKPOTS", this.game.convertScore(dinnerJackpotTotal), modeStatus);
        this.game.showTotalsMode.addModeTotal("DINNER", "MODE TOTAL", this.game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Saves a beaten record and cancels each delayed call queued under this mode's Name, so no
    /// spawn, wipe or plateCleaned runs afterward. It then restores arrows, eyeballs, grinder,
    /// LEDs, insert layers, door, combos, hook lock and selection before queuing the mode for
    /// termination.
    /// </summary>
    public void endDinnerMode()
    {
        if (modeScoreBeatFlag) highscoreHandler.setModeNewTopScore(modeScoreObject, this.game.getCurrentPlayerIndex(), this.player_name, modeTotalScore);
        
        this.game.displaylist.clearDisplayList();

        this.game.display.clearArrowsLCD();
        setEyeballs(false);
        this.game.logicMode.eyeBallsBuildSally = true;

        delaySystem.cancel_delayed_mode(this.Name);

        this.game.display.Text("----------------------------------------DINNER MODE END");

        // Arrows 0 to 13 get their overlays back and their handlers removed; builder arrow 22 is
        // outside that range and is turned off separately.
        for (int i = 0; i < 14; i++)
        {
            this.game.arrows[i].setOverlay(true);
            this.game.arrows[i].modeHandlerOff(true);

        }

        setEyeballs(false);
        this.game.arrows[8].modeHandlerOff(true);
        this.game.arrows[22].modeHandlerOff(true);

        this.game.logicMode.grinderDisableTicks();
        this.game.logicMode.grinderDisable();

        audioHelper.clearVoiceQueue();
        audioHelper.playVoice("youThinkParty");
        
                pinAPI.led_disable(0, 76);
        pinAPI.led_disable(0, 76, false);

        pinAPI.swapInsertLayers = false;
        pinAPI.lightShowEnable = true;

        game.logicMode.disableInsertPaint = false;

        game.doorMode.doorScoopAutoKick = true;
        this.game.logicMode.combo_settings(true, true);
        this.game.hookLockMode.hookLockPause(false);
        this.game.hookLockMode.captiveBallHookAdvance(true);
         this.game.hookLockMode.captiveBallAdvanceSet("hookLockEnable");
        if (dinnerPhase == 3 && MBstackedOnThis) game.hookLockMode.resetHookLock();

        game.logicMode.unpauseSelection();

        // The result of progressEnable decides whether the ending music and LCD state run; after a
        // tilt they are skipped.
        if (game.logicMode.progressEnable() && !game.tiltmode.tilted)
        {
            audioHelper.playMusicChannel("dinner_ramp_1", 0.25f, 1.0f, false);
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }

        game.logicMode.update_lamps();

        modestarted = false;

        game.addToTerminateList(Name);

    }

    /// <summary>
    /// A tilt always means a loss; otherwise the mode counts as won only once a plate has been
    /// cleaned, and modeCompletedCheck is told so.
    /// </summary>
    public bool modeWasWon()
    {

        if (this.game.tiltmode.tilted == true) return false;

        bool confirmWin = false;

        if (plateWinCondition)
        {
            confirmWin = true;
            this.game.logicMode.modeCompletedCheck(true);

        }

        return confirmWin;
    }

    

    /// <summary>
    /// Shared end path for timer expiry, multiball end and tilt. A win always shows the totals; a
    /// loss shows them only when not tilted, with failReason as the status. Both cases end the mode
    /// and release the end-speech override.
    /// </summary>
    public void checkWinCondition()
    {

        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            this.game.showTotalsMode.runModeTotals();
            endDinnerMode();
        }
        else
        {
            setRestartState();
            if (this.game.tiltmode.tilted == false)
            {
                sendModeTotals(failReason);
                this.game.showTotalsMode.runModeTotals();
            }
            endDinnerMode();
        }

        game.modeEndSpeechOverride = false;



    }

    /// <summary>
    /// Ignored before phase 3, when the multiball this mode starts is not running.
    /// </summary>
    public bool evt_MBover()
    {
        if (dinnerPhase != 3) return true;
        checkWinCondition();
        return true;
    }

    /// <summary>
    /// Ends the mode at ball end with the same win test, but sends the totals without calling
    /// runModeTotals.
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

        endDinnerMode();

        return true;
    }

    /// <summary>
    /// While tilted, modeWasWon returns false, so a tilt ends the mode as a loss without showing
    /// totals.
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

    public void updateTimerText()
    {
        this.game.display.update_chunky_text("timer_left", "" + this.secondsCounter);
        this.game.display.update_chunky_text("timer_right", "" + this.secondsCounter);
    }

    /// <summary>
    /// Shows 3 minus course: course 0 reads 3 COURSES LEFT, and course 2 reads 1 COURSE LEFT.
    /// </summary>
    public void updateCoursesText()
    {
        StringBuilder coursesLeft = new StringBuilder("");
        coursesLeft.Append(3 - course);
        if (course == 2)
        {
            coursesLeft.Append(" COURSE LEFT");
        }
        else
        {
            coursesLeft.Append(" COURSES LEFT");
        }
        this.game.display.baseTextChunky("courses_1", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 8, coursesLeft.ToString(), 640, 480);
    }

    /// <summary>
    /// While the door is lit, blinks the door insert and arrow 10; otherwise the insert is solid in
    /// the active colour.
    /// </summary>
    public override bool update_lamps()
    {
        if (!this.modestarted) return true;

        if (doorDinnerMBisLit)
        {
            pinAPI.blinkLight("door_mode_square", this.game.arrowColorModeActive, 3, 1);
            this.game.arrows[10].modeSet(this, this.game.arrowColorModeActive, "blinking", 3, false);
        }
        else
        {
            pinAPI.led_color("door_mode_square", this.game.arrowColorModeActive);
        }


        return true;
    }

    public bool evt_update_mode_lamps()
    {
        update_lamps();

        return true;
    }

    //BASE
    //BASE
    //BASE
    //BASE

    public void drawCourseScreen()
    {

        // Example: on the first course the header reads COURSE 1 SHOT VALUE followed by 1,000,000
        // formatted by convertScore.
        StringBuilder shotTotal = new StringBuilder("COURSE ");
        shotTotal.Append((1 + course) + " SHOT VALUE: " + game.convertScore(nextServingValue));
        game.display.baseTextChunky("shot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 8, shotTotal.ToString(), 640, 80, 0);
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 95, 480, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 1185, 480, 0);
        
        game.display.baseTextChunky("shot_prompt_1A", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS SERVE FOOD", 640, 390, 0);
        game.display.addAnimatedText(new textAnimate(game, "shot_prompt_1A", "chunky", 640, 390, 385, 395, "vert", "single"), "base");
        this.updateCoursesText();
    }

    public void drawJackpotBuildScreen()
    {
        // Same timer layout as the course screen, with the jackpot in the header and the yellow
        // builder prompt.
        StringBuilder jackpotHolder = new StringBuilder("JACKPOT VALUE: ");
        jackpotHolder.Append(game.convertScore(dinnerJackpotValue));
        game.display.baseTextChunky("jackpot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 8, jackpotHolder.ToString(), 640, 80, 0);
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 95, 480, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 1185, 480, 0);
        game.display.baseTextChunky("shot_prompt_1B", game.TCMyellow, game.TCMblack, -10, 0, 7, "YELLOW ARROWS BUILD JACKPOT", 640, 392, 0);
        game.display.addAnimatedText(new textAnimate(game, "shot_prompt_1B", "chunky", 640, 392, 635, 645, "hori", "single"), "base");
        this.updateCoursesText();
    }

    // base - phase 1 == 0
    public bool dis_dinner_C1_A()
    {
        // The display list names queued by update_display match these dis_ methods without the
        // prefix; each course has a serving screen and a jackpot-build screen.
        this.drawCourseScreen();
        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_dinner_C1_B()
    {
        this.drawJackpotBuildScreen();
        game.basegamemode.draw_base_scores();
        return true;
    }

    // phase 1 == 1

    public bool dis_dinner_C2_A()
    {
        this.drawCourseScreen();
        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_dinner_C2_B()
    {
        this.drawJackpotBuildScreen();
        game.basegamemode.draw_base_scores();
        return true;
    }

    // phase 2 == 2

    public bool dis_dinner_C3_A()
    {
        this.drawCourseScreen();
        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_dinner_C3_B()
    {
        this.drawJackpotBuildScreen();
        game.basegamemode.draw_base_scores();
        return true;
    }

    // phase 3 == 3
    public bool dis_dinner_door_A()
    {

        // Door prompt screen for phase 2; its timers show secondsCounter, which then holds the
        // door countdown.
        StringBuilder jackpotHolder = new StringBuilder("JACKPOT VALUE: ");
        jackpotHolder.Append(game.convertScore(dinnerJackpotValue));
        game.display.baseTextChunky("jackpot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 8, jackpotHolder.ToString(), 640, 80, 0);
        game.display.arrowLCD("whiteArrow", 640, 340, 0, 2, 0, 100, "blackArrow");
        game.display.baseTextChunky("shot_prompt_door", game.TCMred, game.TCMblack, -10, 0, 8, "DOOR STARTS MULTIBALL", 640, 480, 0);
        game.display.addAnimatedText(new textAnimate(game, "shot_prompt_door", "chunky", 640, 480, 470, 490, "vert", "single"), "base");
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 95, 480, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 1185, 480, 0);
        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_dinner_door_B()
    {

        StringBuilder jackpotHolder = new StringBuilder("JACKPOT VALUE: ");
        jackpotHolder.Append(game.convertScore(dinnerJackpotValue));
        game.display.baseTextChunky("jackpot_value_Y", game.TCMyellow, game.TCMblack, -10, 0, 8, jackpotHolder.ToString(), 640, 80, 0);
        game.display.baseTextChunky("shot_prompt_X", game.TCMyellow, game.TCMblack, -10, 0, 8, "YELLOW SHOWS", 640, 380, 0);
        game.display.addAnimatedText(new textAnimate(game, "shot_prompt_X", "chunky", 640, 380, 635, 645, "hori", "single"), "base");
        game.display.baseTextChunky("shot_prompt_Y", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "ADVANCE JACKPOT", 640, 480, 0);
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 95, 480, 0);
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, this.secondsCounter.ToString(), 1185, 480, 0);
        game.basegamemode.draw_base_scores();

        return true;
    }

    // phase 3 = 3  ( MB + Super )

    public bool dis_dinner_MB_prompt_A()
    {
        // Shows the plate jackpot, and the super countdown at both sides while a super is lit.
        game.display.baseTextChunky("jackpotValue", game.TCMyellow, game.TCMblack, -10, 0, 7, "EAT JACKPOT: " + game.convertScore(dinnerJackpotValue), 640, 80, 0);

        if (superLit)
        {
            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 95, 430, 0);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 1185, 430, 0);
        }

        game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "WHITE ARROW SHOTS", 640, 380, 0);
        game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
        game.display.baseTextChunky("cleanPlatePromptB", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CLEAN YOUR PLATE", 640, 480, 0);
        game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        
        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_dinner_MB_prompt_B()
    {
        if (superLit)
        {
            game.display.baseTextChunky("jackpotValue", game.TCMmagenta, game.TCMblack, -10, 0, 7, "SUPER VALUE: " + game.convertScore(dinnerSuperValue), 640, 80, 0);

            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 95, 430, 0);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 1185, 430, 0);

            game.display.baseTextChunky("cleanPlatePromptAS", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CAPTIVE BALL", 640, 370, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
            game.display.baseTextChunky("cleanPlatePromptBS", game.TCMmagenta, game.TCMblack, -10, 0, 10, "COLLECTS SUPER", 640, 480, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        }
        else
        {
            game.display.baseTextChunky("jackpotValueAAA", game.TCMyellow, game.TCMblack, -10, 0, 7, "CLEAN PLATE VALUE: " + game.convertScore(dinnerJackpotValue * 3), 640, 80, 0);

            // Example: with platesForSuper at 3 and 2 plates cleaned, the prompt reads CLEAN 1
            // MORE PLATE.
            int platesLeft = platesForSuper - platesCleaned;

            StringBuilder platePromptReplace = new StringBuilder("CLEAN ");
            platePromptReplace.Append(platesLeft);
            if (platesLeft == 1)
            {
                platePromptReplace.Append(" MORE PLATE");
            }
            else
            {
                platePromptReplace.Append(" MORE PLATES");
            }
            game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "" + platePromptReplace, 640, 370, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
            game.display.baseTextChunky("cleanPlatePromptB", game.TCMmagenta, game.TCMblack, -10, 0, 10, "TO LITE SUPER", 640, 480, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        }


        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_dinner_MB_prompt_C()
    {
        game.display.baseTextChunky("jackpotValue", game.TCMyellow, game.TCMblack, -10, 0, 7, "EAT JACKPOT: " + game.convertScore(dinnerJackpotValue), 640, 80, 0);

        if (superLit)
        {
            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 95, 430, 0);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 1185, 430, 0);
        }

        game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "WHITE ARROW SHOTS", 640, 380, 0);
        game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
        game.display.baseTextChunky("cleanPlatePromptB", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CLEAN YOUR PLATE", 640, 480, 0);
        game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_dinner_MB_prompt_D()
    {

        if (superLit)
        {
            game.display.baseTextChunky("jackpotValue", game.TCMmagenta, game.TCMblack, -10, 0, 7, "SUPER VALUE: " + game.convertScore(dinnerSuperValue), 640, 80, 0);

            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 95, 430, 0);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, "" + this.superLitTimer, 1185, 430, 0);

            game.display.baseTextChunky("cleanPlatePromptAS", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CAPTIVE BALL", 640, 370, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
            game.display.baseTextChunky("cleanPlatePromptBS", game.TCMmagenta, game.TCMblack, -10, 0, 10, "COLLECTS SUPER", 640, 480, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        }
        else
        {
            game.display.baseTextChunky("jackpotValueAAA", game.TCMyellow, game.TCMblack, -10, 0, 7, "CLEAN PLATE VALUE: " + game.convertScore(dinnerJackpotValue * 3), 640, 80, 0);

            int platesLeft = platesForSuper - platesCleaned;

            StringBuilder platePromptReplace = new StringBuilder("CLEAN ");
            platePromptReplace.Append(platesLeft);
            if (platesLeft == 1)
            {
                platePromptReplace.Append(" MORE PLATE");
            }
            else
            {
                platePromptReplace.Append(" MORE PLATES");
            }
            game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "" + platePromptReplace, 640, 380, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 380, 370, 390, "vert", "single"), "base");
            game.display.baseTextChunky("cleanPlatePromptB", game.TCMmagenta, game.TCMblack, -10, 0, 10, "TO LITE SUPER", 640, 480, 0);
            game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        }
        game.basegamemode.draw_base_scores();
        return true;
    }



    /// <summary>
    /// Clears the display list and queues the screens for the current phase, then runs the list
    /// from listStartAt.
    /// </summary>
    public void update_display(int listStartAt = -1)
    {
        this.game.displaylist.clearDisplayList();
        this.game.display.clearArrowsLCD();

        this.game.displayUpdateTimeCheck();


        // dinnerPhase is 1 during the courses, 2 while the door is lit and 3 from the multiball
        // start. The constructor, preMBmodeStartBuildDoor and dinner_MB_start_B set these values;
        // any other course value queues nothing.
        switch (dinnerPhase)
        {
            case 1: // Courses

                switch (course)
                {
                    default:
                        break;
                    case 0:
                        this.game.displaylist.addDisplayList("dinner_C1_B", false, true);
                        this.game.displaylist.addDisplayList("dinner_C1_A", false, true);
                        this.game.displaylist.runDisplayList(listStartAt);
                        break;
                    case 1:
                        this.game.displaylist.addDisplayList("dinner_C2_A", false, true);
                        this.game.displaylist.addDisplayList("dinner_C2_B", false, true);
                        this.game.displaylist.runDisplayList(listStartAt);
                        break;
                    case 2:
                        this.game.displaylist.addDisplayList("dinner_C3_A", false, true);
                        this.game.displaylist.addDisplayList("dinner_C3_B", false, true);
                        this.game.displaylist.runDisplayList(listStartAt);
                        break;

                }
                break;

            case 2: // Prompt to STart MB

                this.game.displaylist.addDisplayList("dinner_door_A", false, true);
                this.game.displaylist.addDisplayList("dinner_door_B", false, true);
                this.game.displaylist.runDisplayList(listStartAt);
                break;

            case 3: // Build Phase or Super Phase

                this.game.displaylist.addDisplayList("dinner_MB_prompt_A", false, true);
                this.game.displaylist.addDisplayList("dinner_MB_prompt_B", false, true);
                this.game.displaylist.addDisplayList("dinner_MB_prompt_C", false, true);
                this.game.displaylist.addDisplayList("dinner_MB_prompt_D", false, true);

                this.game.displaylist.runDisplayList(listStartAt);

                break;

            default:
                break;
        }


    }

    // *************************

    // overrides --------------
    // overrides --------------
    // overrides --------------

    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {

        // Example: with the cook and no wins (1.1), 1,000,000 becomes 1,100,000. The multiplied
        // amount is what is totalled, compared with the record, added to the game score and
        // returned.
        int doublePoint = (int) (points * dinnerMux);

        modeTotalScore += doublePoint;

        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;

            // The record is announced only once; after that the top name becomes YOU, and
            // modeTopScore follows the total so the status screen shows the player as holder.
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord) game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);

                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }

        game.addScore(doublePoint, theDelay);

        return doublePoint;
    }

    public bool evt_resume_game()
    {
        if (modestarted) update_display();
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
    /// Phases 1 and 2 share the course status screen, and phase 3 uses the plate screen.
    /// </summary>
    public bool evt_refresh_status_screen()
    {

        switch (dinnerPhase)
        {
            case 1:
            case 2:
                updateDinnerInfoPhase1();

                break;
            case 3:
                updateDinnerInfoPhase2();
                break;
        }


        return true;
    }

    /// <summary>
    /// Outside phase 3 it adds 23 seconds to whichever countdown is running; phase 3 has no
    /// countdown, so nothing is added.
    /// </summary>
    public bool evt_addTimeToModes()
    {

        if (dinnerPhase != 3)
        {
            secondsCounter += 23;
            game.display.splashTextChunky("timerBonus", this.game.TCMyellow, this.game.TCMblack, 0, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center");
        }



        return true;
    }


}
