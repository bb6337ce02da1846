/*
 * Runs the base-game rules as a Mode. Switch handlers (sw_*) score shots, start and extend combos,
 * and advance the per-character mode progress. Event handlers (evt_*) copy each player's saved
 * record from game.players into these fields at ball start and write it back at ball end.
 * mode_tick steps every countdown, the grinder servo, the combo-bar sweep, the apron flash and the
 * general-illumination effects once per tick, at 50 ticks per second. Shot transit times between
 * paired switches are kept in SwitchConfig timing logs, and their averages decide whether a switch
 * hit is a new shot or the exit of one already scored. Many flags are cleared only by named
 * delaySystem callbacks, so delay and cancel_delayed must use the same names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class logicMode:Mode
{
    pinballController game;
    /// <summary>
    /// Only indices 1 to 3 are filled, from the vuk-lock_1 to vuk-lock_3 timing logs in
    /// evt_game_started; index 0 is never written here.
    /// </summary>
    public int[] vukToLockAverage = new int[4];
    public bool timerActive;
    public int secondsTimer;
    public int secondsCounter;
    /// <summary>
    /// Tick count on rightRamp1ToInlaneTimer at which freezerBump fires. rightRamp1inlaneCheck
    /// recomputes it as half the ramp-to-rollover average plus 10, so an average of 60 ticks gives
    /// 40.
    /// </summary>
    public int pamPopsAt = 30;
    /// <summary>
    /// While set, sw_left_orbit_active ignores the switch. It is raised for two seconds after a
    /// single-ball left orbit entry and around middle scoop ejects, and cleared early when the
    /// opposite orbit switch completes the shot.
    /// </summary>
    public bool leftOrbitSuppress;
    public bool rightOrbitSuppress;
    /// <summary>
    /// Ticks since the orbit shot entered on that side, capped at 299. The cap doubles as "no shot
    /// pending", because every handler compares it against an average plus 15, which stays below
    /// 299 in normal use.
    /// </summary>
    public int leftOrbitTimer;
    public int rightOrbitTimer;
    public int upRightFlipperTimer;
    public int upRightComboMultiplier;
    public int upRightComboTimeout;
    public int upLeftFlipperTimer;
    public int upLeftComboMultiplier;
    public int upLeftComboTimeout;
	public int comboTimerLowLeftFlipper;
    public int lowLeftComboMultiplier;
    public int lowLeftComboTimeout;
    public int lowRightFlipperTimer;
    public int lowRightComboMultiplier;
    public int lowRightComboTimeout;
    /// <summary>
    /// Running sum, count and seed for orbitDeltas; loopTimerCount, loopIterations and loopAverage
    /// play the same role for loopDeltas.
    /// </summary>
    public long orbitAverage;
    public long orbitTimerCount;
    public long orbitIterations;
    public bool leftLoopSuppress;
    public bool rightLoopSuppress;
    public int leftLoopTimer;
    public int rightLoopTimer;
    /// <summary>
    /// Counts ramp-to-inlane timeouts in a game; mode_tick logs a hardware hint when it reaches
    /// exactly 5.
    /// </summary>
    public int leftRampInlaneFails;
    /// <summary>
    /// Averages in ticks, loaded from the timing logs at game start and replaced by timerAccess
    /// each time a transit completes.
    /// </summary>
    public int leftRampToDiverterAverage;
    public int leftRampToInlaneAverage;
    public int leftOrbitAverage;
    public int leftLoopAverage;
    public int rightLoopAverage;
    public int rightOrbitAverage;
    public int rightRamp2ToLeftLoopAverage;
    public int rightRamp1ToInlaneAverage;
    /// <summary>
    /// Right ramp transit counters, set to 0 when the ramp is hit and stepped by mode_tick up to
    /// the 299 cap that means idle.
    /// </summary>
    public int rightRamp2ToLeftLoopTimer;
    public int rightRamp1ToInlaneTimer;
    public long loopAverage;
    public long loopTimerCount;
    public long loopIterations;
    public bool actionColorEnable;
	/// <summary>
	/// comboTimerStart is set by setComboTimerDefault. comboTimer is the live chain countdown in
	/// ticks, and comboFirstThird and comboSecondThird are the two tick values at which mode_tick
	/// changes arrow 21's blink speed.
	/// </summary>
	public int comboTimerStart;
	public int comboTimer;  
	public int comboFirstThird;
	public int comboSecondThird;
    public int comboChainStartedAt = -1;
    /// <summary>
    /// Number of combos in the current chain. combo_check raises it up to 8 and multiplies the
    /// arrow's combo points by it; the chain timer running out resets it to 0.
    /// </summary>
    public int comboChainCounter;
	public int comboValue;
    public int comboCount;
    public int comboLastValue;
    public int comboLastBaseValue;
    public int comboChaseTarget;
    public bool victimIsMale;
    public int comboBlink1;
    public int comboBlink2;
    public bool comboVideoEnable;
    public bool comboLightEnable;
    public bool comboSplashEnable;
    public int whichComboArrowLast;
    public bool theCookEnable;
    public int theCookProgress;
    public int theCookWins;
    public int theCookMeats;
    public bool hitchhikerEnable;
    public int hitchhikerProgress;
    public int hitchhikerWins;
    public bool gasStationEnable;
    public int gasStationProgress;
    public int gasStationWins;
    public double cashMoney;
    public bool gasPaused;
    public bool gasChaseEnable;
    public int gasChaseProgress;
    public int gasChaseWins;
    public bool grandpaEnable;
    public int grandpaProgress;
    public int grandpaWins;
    public bool leatherfaceEnable;
    public int leatherfaceProgress;
    public int leatherfaceWins;
    public int leatherfaceKills;
    public bool graveEnable;
    public int graveProgress;
    public int graveWins;
    public bool woodsChaseEnable;
    public int woodsChaseProgress;
    public int woodsChaseWins;
    public int victimsInHouse = 0;
    public bool doorFrenzyAdvanceEnable;
    public int doorFrenzyProgress;
    public int doorFrenzyWins;
    public int doorFrenzyMultipler;
    public bool doorFrenzyTimeout;
    public bool pamProgressEnable;
    public int pamProgress;
    public int pamWins;
    /// <summary>
    /// The same 0/1/2 encoding is used by the four fields below, and update_lamps maps each to
    /// off-or-solid, blinking or pulsing on its wizard insert.
    /// </summary>
    public int kirkActive = 0; //0 inactive, 1 active progress, 2 active and lit
    public int jerryActive = 0;
    public int franklinActive = 0;
    public int sallyActive = 0;
    public int pamActive = 0;
    public int dinnerWins;
    public int kirkWins;
    public int jerryWins;
    public int franklinWins;
    public int sallyWins;
    public int superWizardWins;
    public bool sallyRicochet;
    public int sallyValue;
    public bool eyeBallsBuildSally;
    public int modComboWindow;
    public int modClockTimer;
    public int modSuperChainsaw;
    public int modBallSaver;
    public int modSpeedBooster;
    public bool leftRampToDivertedTimer;
    public int leftRampToDivertedTicks;
    public bool leftRampToInlaneTimer;
    public int leftRampToInlaneTicks;
    public long rampGrindReps;
    public long rampGrindTotal;
    /// <summary>
    /// Used whenever grinderEnable or grinderEnableStagger is passed a default-constructed Color32.
    /// </summary>
    public Color32 grinderColorDefault = new Color32(255, 0, 0, 0);
    public Color32 grinderColor;
    /// <summary>
    /// Armed state of the left-ramp diverter. A left ramp shot pulses the coil only while this is
    /// true, and a ball reaching the grinder while it is false is dumped straight out.
    /// </summary>
    public bool grinderDiverterEnable;
    public bool grinderDiverterCoilActive;
    /// <summary>
    /// Set once a diverted ball is confirmed; sw_grinder_loaded_active then ignores repeat edges of
    /// the loaded switch until grinderOff clears it.
    /// </summary>
    public bool ballInGrinder;
    public bool grinderAdvanceEnable = false;
    public bool grinderAdvanceActive = false;
    /// <summary>
    /// When grinderAdvanceActive is true, mode_tick raises grinder_tick each time this count passes
    /// grinderAdvanceTarget.
    /// </summary>
    public int grinderAdvanceTicks = 0;
    public int grinderAdvanceTarget = 0;
    public bool autoGrindEnable;
    public bool isGrinding;
    public bool autoGrindRestart;
    public double grinderStartDelay;
    public bool grinderDumping;
    public bool grinderStagger = false;
    /// <summary>
    /// Stagger window in ticks: the servo is disabled when the count hits the "on" value and
    /// restarted when it passes the "off" value.
    /// </summary>
    public int grinderStaggerTargetOn = 0;
    public int grinderStaggerTargetOff = 0;
    public int grinderStaggerTicks = 0;
    public bool grinderSFXenable;
    public bool grinderRamp;
    /// <summary>
    /// Non-zero only while a speed ramp is running. grinderOn seeds it with grinderMinStartPoint,
    /// and mode_tick lowers it by 4 per tick until it reaches grinderTargetSpeed.
    /// </summary>
    int grinderRampSpeed;
    public bool grinderFade;
    public bool grinderEjecting;
    public int grinderEjectTimer;
    /// <summary>
    /// Servo values for grinder servo 5. evt_game_started recalibrates them from stored settings,
    /// with the default speed 20 below the minimum start point.
    /// </summary>
    int grinderDefaultSpeed = 120;
    public int grinderCurrentSpeed = 120;
    public int grinderTargetSpeed = 120;
    public int grinderStopPoint = 90;
    public int grinderMinStartPoint = 100;
    /// <summary>
    /// Starts equal to grinderStopPoint so the fade step in mode_tick is idle. grinderOff lowers it
    /// to the current speed to start a fade, and the tick raises it by 1 until the stop point
    /// disables the servo.
    /// </summary>
    int grinderFadeSpeed = 90;
    public bool disableGrinderAfterDump;
    /// <summary>
    /// Ordered list of the features the front scoop can award. Index 0 is the one the next scoop
    /// entry grants, new features are inserted at the front, and the right select button rotates
    /// the list.
    /// </summary>
    public List<string> featureAtScoop = new List<string>();
    public bool scoopSelectionPaused = false;
    public bool characterSelectLit;
    public bool characterSelectActive;
    public int whichCharacter;
    /// <summary>
    /// Indexed by whichCharacter; slot 0 is the no-character entry, so getCharacterMux returns -1
    /// until a character is chosen.
    /// </summary>
    public string[] names = {"null", "leatherface", "hitchhiker", "cook", "grandpa"};
    public float[] characterMuxes = {-1f, 1.0f, 3.0f, 2.0f, 4.0f};
    /// <summary>
    /// 0 means unlit and 1 means lit. It is 99 while the store mode started by the front scoop is
    /// running, and the scoop handler treats that as a switch edge to ignore.
    /// </summary>
    public int storeIsLit;
    public bool storeLastMode;
    public bool grinderExitToScoop;
    public int modeProgressBonusValuePerShot = 75000;
    public bool modeProgress;
    public bool lockLanes;
    public bool back_right_VUK_disable;
    public bool orbitToVUK;
    public bool dropLock;
    public string violence;
    public int BBQcount = 0;
    public int superSpinnerMux;
    public bool superSpinner;
    public bool superSpinnerMask;
    public bool spinnerSoundEnable = true;
    public bool spinnerAdvance;
    /// <summary>
    /// Clicks beyond which a non-super spinner raises spinAdvanced; the count must exceed this
    /// value, so 3 means every fourth click.
    /// </summary>
    public int spinnerTarget = 3;
    float spinnerVolume = 0f;
    bool spinnerSpinning = false;
    public int spinnerCount;
    public int spinnerAdvanceCount;
    int spinnerSFXindex;
    /// <summary>
    /// Holds the eight names spinner_0 to spinner_7 in shuffled order; the spinner plays them in
    /// turn and reshuffles after the last.
    /// </summary>
    List<string> spinnerSound = new List<string>();
    public bool grinderCatchOnly = true;
    public bool grinderBall;
    public bool grinderDivertNextRamp;
    public int grinderNextSpeed = 20;
	/// <summary>
	/// Only the first three entries are set. Slot i of the 18-slot combo bar uses entry i/6, so
	/// slots 0–5, 6–11 and 12–17 take the jackpot, build and mode-active colors.
	/// </summary>
	private Color32[] comboBarColors = new Color32[4];
    public bool leftFlipperHeld;
    public bool middleLeftScoopEject = false;
    public bool ballInLeftMiddleScoop;
    public bool ballMiddleScoopOptoEntry;
    public bool ballMiddleScoopEjected;
    public int maxMeterTopLevel = 5;
    /// <summary>
    /// Multiplier shown for each meter tier. evt_player_added seeds it with 1, 2, 3, 4 and
    /// maxMeterTopLevel, and it is saved per player.
    /// </summary>
    public int[] meterMuxLevel = new int[5];
    /// <summary>
    /// Indexed by the meter tier from checkComboBarPaintButtons: 0 (black) when the bar is empty,
    /// 1–3 for the thirds of the bar, and 4 when it is full.
    /// </summary>
    public Color32[] meterColors = new Color32[5] {
        new Color32(0, 0, 0, 0),
        new Color32(255, 0, 0, 255),
        new Color32(255, 255, 0, 255),
        new Color32(255, 255, 255, 255),
        new Color32(255, 0, 255, 255)
    };
    public int meterMux;
    /// <summary>
    /// -1 when the combo bar is empty; otherwise the index 0..17 of the most recently filled slot.
    /// 17 means the bar is full.
    /// </summary>
    public int comboBarPointer;
    public int killerCombosTotal;
    /// <summary>
    /// Drives the combo-bar sweep in mode_tick. combo_check sets it to 40, it holds until 10, then
    /// 9 means sweeping, and 0 means idle.
    /// </summary>
    int killerLightShowTimer;
    int killerSlideXpos;
    /// <summary>
    /// Points stored in each of the 18 combo-bar slots; a slot counts as filled when its value is
    /// above 0.
    /// </summary>
    public int[] killerCombosValue = new int[18];
	string mode0_music_track;
    public bool disableInsertPaint = false;
    public bool ballEnteredGrinder;
    public bool frontScoopWait4Eject = false;
    public int rightDoubleTapTimer;
    public bool nextShotScores;
    public int nextShotScoresTimer;
    public bool nextShotCountdownBackup;
    /// <summary>
    /// Counts ticks up to 50, so the next-shot countdown steps once per second.
    /// </summary>
    public int tickTimer = 0;
    public bool actionCashInEnable = false;
    public bool suppressActionCashIn;
    /// <summary>
    /// One of "on", "off", "flash" or "fade". giLogic only animates the last two.
    /// </summary>
    public string giState = "off";
    public int giLevel = 255;
    public int giDoneLevel = 255;
    public int giFlashSpeed = 1;
    public int giFadeSpeed = 1;
    public int giEffectLevel;
    public int giFlashTimer;
    public int giFlashTimerOff;
    public int giFlashTimerOn;
    public bool giFlashWithApron = false;
    public int apronFlashValue = 255;
    public int giDuration = 0;
    public bool giFadeDir = false;
    public bool giFadeOneShot = false;
    public int apronFlashTarget = 0;
    public bool apronFlashActive = false;
    public int flashDecPerTick;
    /// <summary>
    /// Chain multiplier for the scoop and loop hurry-ups. It grows by one for each chained hit and
    /// sets how much the next hurry-up value rises.
    /// </summary>
    public int chainMux = 1;
    public bool dropChainActive = false;
    public int dropHurryUpCount = 0;
    public bool dropHurryUp = false;
    public int dropHurryUpValue = 0;
    public bool dropLoopHurryUp = false;
    public int dropLoopHurryUpValue = 0;
    public int dropLoopHurryUpCount = 0;
    public bool suppressNextMidScoopLightshow;
    public bool middleScoopGap = false;
    public bool vukAllowTest = false;
    public double inflationRate = 1;
    public bool playfieldModifierShotLit;
    /// <summary>
    /// Ticks left before the mode-beat splash is taken down. scoreModeBeatVideo loads it as seconds
    /// × 50.
    /// </summary>
    int scoreBeatTimer;
    public bool standupMaskSwitch;

    /// <summary>
    /// Keeps the controller and seeds the three combo-bar tier colors from the game's arrow colors.
    /// The loop adds the eight spinner sound names, shuffling the list after each add.
    /// </summary>
    public logicMode(pinballController game):base(game, 100, "logicMode", "game")
    {
        this.game = game;
        comboBarColors[0] = game.arrowColorJackpot;
        comboBarColors[1] = game.arrowColorBuild;
        comboBarColors[2] = game.arrowColorModeActive;
        for(int i = 0; i < 8; i++)
        {
            spinnerSound.Add("spinner_" + i);
            spinnerSound.Shuffle();
        }
    }

	/// <summary>
	/// Runs once per tick. It ages the shot-transit timers, checks the divert and ramp timeouts,
	/// counts down the combo chain, and steps the grinder servo states, the combo-bar sweep, the
	/// next-shot countdown, the apron flash and the mode-beat splash before handing over to
	/// giLogic.
	/// </summary>
	public override void mode_tick()
	{
		// These four timers saturate at 299. A handler sets its own side to 0 when the ball enters
		// and back to 299 when the opposite switch completes the shot.
		if(leftOrbitTimer < 299){leftOrbitTimer += 1;}
		if(rightOrbitTimer < 299){rightOrbitTimer += 1;}
        if(leftLoopTimer < 299){leftLoopTimer += 1;}
        if(rightLoopTimer < 299){rightLoopTimer += 1;}
        // Started by a diverted left ramp shot. It waits for sw_grinder_loaded_active to set
        // ballEnteredGrinder, and gives up once the count passes the learned average plus 50, so
        // an average of 40 times out on tick 91.
        if(leftRampToDivertedTimer == true)
        {
            leftRampToDivertedTicks += 1;
            if(grinderDiverterEnable == true)
            {
                if(leftRampToDivertedTicks > leftRampToDiverterAverage + 50)
                {
                    game.errorLogger("Grinder divert timed out, check diverter coil & grinder opto");
                    leftRampToDivertedTimer = false;
                    leftRampToDivertedTicks = 0;
                    grinderDiverterEnable = false;
                }
                if(ballEnteredGrinder == true)
                {
                    // A completed divert adds its tick count to the log, so the timeout adapts to
                    // the machine. The diverter is disarmed before ballDivertedAction starts the
                    // grinding logic.
                    leftRampToDiverterAverage = timerAccess("left_ramp-divert_grinder", leftRampToDivertedTicks);
                    leftRampToDivertedTimer = false;
                    leftRampToDivertedTicks = 0;
                    grinderDiverterEnable = false;
                    ballDivertedAction();
                }
            }
        }
        // Started by a non-diverted left ramp shot and normally stopped by leftRamp2inlaneCheck.
        // After the average plus 20 ticks it counts a failure and still runs leftRampExit, so a
        // pending grinder divert is armed either way.
        if(leftRampToInlaneTimer == true)
        {
            leftRampToInlaneTicks += 1;
            if(leftRampToInlaneTicks > leftRampToInlaneAverage + 20)
            {
                game.display.Text("Ramp-Inlane timed out");
                leftRampInlaneFails++;
 				if(leftRampInlaneFails == 5)
 				{
 					game.errorLogger("Check left inlane switch or adjust habitrail drop");
 				}
                leftRampToInlaneTimer = false;
                leftRampToInlaneTicks = 0;
                leftRampExit();
            }
        }
        // Started at 0 by a right ramp 1 shot. When it reaches pamPopsAt, the freezer door is
        // nudged once; the equality test keeps the bump from repeating.
        if(rightRamp1ToInlaneTimer < 299)
        {
            rightRamp1ToInlaneTimer += 1;
            if(rightRamp1ToInlaneTimer == pamPopsAt)
            {
                freezerBump();
            }
        }
        if(rightRamp2ToLeftLoopTimer < 299){rightRamp2ToLeftLoopTimer += 1;}

        // Chain countdown. With comboTimer loaded to 300, arrow 21 blinks at speed 2 from tick 200
        // and at speed 1 with the windmill blinking from tick 100. At 0 the chain count is cleared
        // and the combo display turned off.
        if(comboTimer > 0)
        {
            comboTimer -= 1;
            if(comboTimer == comboFirstThird)
            {
                game.arrows[21].modeSet(this,  game.arrowColorBuild, "blinking", 2, false);
            }
            if(comboTimer == comboSecondThird)
            {
                game.combomode.windmillBlink(1);
                game.arrows[21].modeSet(this, game.arrowColorBuild, "blinking", 1, false);
            }
            if(comboTimer == 0)
            {
                comboChainCounter = 0;
                comboOff(true);
            }
        }
        //grinder tick & grinder ejecting state
        if((game.getSwitchState("grinder_loaded") == 1) && (ballEnteredGrinder == false) && (grinderDumping == false))
        {
            game.logicMode.dumpGrinder(false);
        }
        // Raises grinder_tick every grinderAdvanceTarget + 1 ticks, because the count must exceed
        // the target; a target of 10 fires every 11 ticks.
        if(grinderAdvanceActive == true)
        {
            grinderAdvanceTicks += 1;
            if(grinderAdvanceTicks > grinderAdvanceTarget)
            {
                grinderAdvanceTicks = 0;
                game.callEvent("grinder_tick");
            }
        }
        // Stagger grinding: the servo is disabled when the count hits grinderStaggerTargetOn and
        // restarted at the current speed when the count passes grinderStaggerTargetOff, with a
        // burst sound on each restart.
        if((grinderStagger == true) && (isGrinding == true))
        {
            grinderStaggerTicks += 1;
            if(grinderStaggerTicks == grinderStaggerTargetOn)
            {
                pinAPI.disableServo(5); //cool down to turn off, but keep state
            }
            if(grinderStaggerTicks > grinderStaggerTargetOff)
            {
                grinderStaggerTicks = 0;
                pinAPI.setServo(5, grinderCurrentSpeed);
                if(grinderSFXenable == true)
                {
                    // Playing on channel 7 lets sw_grind_exit_active silence every grinder sound
                    // with a single stopSFX(7).
                    audioHelper.playSFX("grindingBurst", 7);  //7 is hardcoded to the Grinder SFX channel
                }
            }
        }
        // Ramp step. Starting from the minimum start point of 100 with a target of 80, the servo
        // receives 96, 92, 88 and 84, then the target is reached, written and kept as the current
        // speed.
        if(grinderRampSpeed > 0)
        {
            grinderRampSpeed -= 4;
            if(grinderRampSpeed <= grinderTargetSpeed)
            {
                grinderRampSpeed = 0;
                grinderCurrentSpeed = grinderTargetSpeed;
                pinAPI.setServo(5, grinderCurrentSpeed);
            }
            else
            {
                pinAPI.setServo(5, grinderRampSpeed);
            }
        }
        //1/8 -360 degrees, 90 stop, 120 go
        if(grinderFadeSpeed < grinderStopPoint)
        {
            grinderFadeSpeed += 1;
            if(grinderFadeSpeed >= grinderStopPoint)
            {
                pinAPI.disableServo(5);
            }
            else
            {
                pinAPI.setServo(5, grinderFadeSpeed);
            }
        }
        // Eject state set by grinderEject. A positive timer counts down a forward run; a negative
        // timer counts up a reverse run.
        if(grinderEjecting == true)
        {
        //stop the grinder and eject
            if(grinderEjectTimer > 0)
            {
                grinderEjectTimer -= 1;
                // When the forward run ends with the ball still on the loaded switch, the grinder
                // reverses for two seconds (-2 × 50 = -100 ticks) and then runs forward again for
                // the default eight seconds.
                if(grinderEjectTimer == 0)
                {
                    game.display.Text("Grinder eject times up");
                    if(game.getSwitchState("grinder_loaded") == 1)
                    {
                        game.display.Text("Ball not ejected - trying again");
                        grinderEject(-2);
                    }
                    else
                    {
                        //done
                        grinderEjecting = false;
                        grinderEjectTimer = 0;
                        pinAPI.disableServo(5);
                    }
                }
            }
            if(grinderEjectTimer < 0)
            {
                grinderEjectTimer += 1;
                if(grinderEjectTimer == 0)
                {
                    game.display.Text("Reverse over, going forward");
                    grinderEject();
                }
            }
        }
        // Combo-bar sweep. combo_check leaves the whole bar blinking from 40 down to 10. At 10 the
        // filled slots are repainted with the newest one left dark, and the light starts at slot
        // 17 and steps one slot per tick toward comboBarPointer.
        if(killerLightShowTimer > 0) //no upper limit
        {
            if(killerLightShowTimer > 10)
            {
                killerLightShowTimer--;
                if(killerLightShowTimer == 10)
                {
                    //"clear" all lights before the circle takes again
                    //these are lit in chunks of 6
                    for(byte i = 0; i < 18; i++)
                    {
                        if((killerCombosValue[i] > 0) && (i != comboBarPointer))
                        {
                            // Slot i is LED 76 + i in its tier color i/6; the newest slot is
                            // skipped so the sweep can land on it.
                            pinAPI.led_color((byte)(76 + i), comboBarColors[i/6], 1, true);
                            continue;
                        }
                        pinAPI.led_disable((byte)(76 + i), 1, true);
                    }
                    killerSlideXpos = 17;
                    // Moving to state 9 inside the same tick means the first step of the sweep is
                    // drawn at once.
                    killerLightShowTimer = 9;
                }
            }
            if(killerLightShowTimer == 9)
            {
                // Lights the current slot and darkens the one above it. With comboBarPointer at
                // 14, slots 17, 16, 15 and 14 light in turn and the sweep stops on 14.
                if(killerSlideXpos < 17)
                {
                    pinAPI.led_disable((byte)(killerSlideXpos + 77), 1, true);
                }
                pinAPI.led_color((byte)(killerSlideXpos + 76), comboBarColors[comboBarPointer / 6], 1, true);
                if(killerSlideXpos == comboBarPointer)
                {
                    // Zero marks the sweep idle, which also lets update_lamps redraw the bar
                    // again.
                    killerLightShowTimer = 0;
                    if(killerSlideXpos == 17)
                    {
                        drawComboBar(false, false);
                    }
                    else
                    {
                        drawComboBar(false, false);
                    }
                    showComboBarSplash(false, 80);
                }
                else
                {
                    killerSlideXpos--;
                }
            }
        }
        // Double-tap window for the right select button, loaded with 20 ticks (0.4 s) by the first
        // tap.
        if(rightDoubleTapTimer > 0)
        {
            rightDoubleTapTimer--;
        }
        // One-second step of the next-shot countdown. It starts at 6, so the first step announces
        // 5; the bar blinks faster when it reaches 2, and the bar is cleared when it drops below
        // 0.
        tickTimer += 1;
        if(tickTimer == 50)
        {
            tickTimer = 0;
            if(nextShotScores == true)
            {
                nextShotScoresTimer = nextShotScoresTimer - 1;
                if(nextShotScoresTimer < 0)
                {
                    resetComboMeter(true);
                    audioHelper.playSFX("double_timeout");
                    stopNextShotScores();
                }
                else
                {
                    audioHelper.speechCountdown("countdown", nextShotScoresTimer);
                    game.display.update_text_slice("next_shot_X_timer", nextShotScoresTimer.ToString());
                    if(nextShotScoresTimer == 2)
                    {
                        drawComboBar(true, 2);
                    }
                }
            }
        }
        //apron control
        if(apronFlashActive == true)
        {
            apronFlashValue -= flashDecPerTick;
            if(apronFlashValue <= apronFlashTarget)
            {
                apronFlashActive = false;
                apronFlashValue = apronFlashTarget;
            }
            pinAPI.setGI(24, (byte)apronFlashValue);
        }
        // When the mode-beat splash time runs out, scoreModeBeatOff takes the splash down.
        if(scoreBeatTimer > 0)
        {
            scoreBeatTimer--;
            if(scoreBeatTimer == 0)
            {
                scoreModeBeatOff();
            }
        }
        giLogic();
	}

    /// <summary>
    /// Stores the track before playing, so a delayed start plays whatever was set last. A delay of
    /// exactly 0.0 plays now; any other value schedules resumeMode0Music, which progressEnable
    /// cancels when a multiball takes over.
    /// </summary>
    public void setMode0music(string whatMusic, double whenInFuture = 0.0)
    {
        mode0_music_track = whatMusic;
        if(whenInFuture == 0.0)
        {
            audioHelper.playMusicChannel(mode0_music_track, 1.0f, 1.0f, true);
        }
        else
        {
            delaySystem.delay("resumeMode0Music", Name, whenInFuture, delegate()
            {
                audioHelper.playMusicChannel(mode0_music_track, 1.0f, 1.0f, true);
            });
        }
    }

    //EVENTS
    public bool evt_game_started()
    {
        game.secondsPerGame = 0;
        game.modesStartedThisGame = 0;
        game.modesCompletedThisGame = 0;
        game.logicMode.disableInsertPaint = false;
        grinderColor = grinderColorDefault;
        grinderStopPoint = game.grinderStoppedStored;
        grinderMinStartPoint = game.grinderMoveMinStored;
        // The default grinding speed is set 20 below the minimum start point; with a stored
        // minimum of 100 it becomes 80.
        grinderDefaultSpeed = grinderMinStartPoint - 20;
        grinderCurrentSpeed = grinderDefaultSpeed;
        orbitAverage = 70;
	    orbitTimerCount = 0;
	    orbitIterations = 0;
	    leftRampInlaneFails = 0;
        leftOrbitTimer = 299;
        rightOrbitTimer = 299;
        loopAverage = 70;
        loopTimerCount = 0;
        loopIterations = 0;
        leftLoopTimer = 299;
        rightLoopTimer = 299;
        rightRamp2ToLeftLoopTimer = 299;
        rightRamp1ToInlaneTimer = 299;
    	comboChainCounter = 0;
        comboValue = 100000;
        grinderEjectTimer = 0;
        upRightComboTimeout = 290;
        upLeftComboTimeout = 220;
        lowRightComboTimeout = 290;
        lowLeftComboTimeout = 290;
        comboTimerLowLeftFlipper = 0;
        lowRightFlipperTimer = 0;
        upRightFlipperTimer = 0;
        upLeftFlipperTimer = 0;
        graveEnable = true;
        graveProgress = 0;
        grinderDiverterEnable = false;
        characterSelectLit = false;
        whichCharacter = 0;
        comboChaseTarget = 3;
        comboLightEnable = true;
        gasStationEnable = true;
        gasStationProgress = 0;
        gasStationWins = 0;
        // modeToggler flips every game, which alternates which character modes start enabled.
        // Holding the left flipper at start forces true and the right flipper forces false, and
        // the right flipper wins if both are held.
        game.modeToggler = !game.modeToggler;
        if(game.getSwitchState("leftFlipper") == 1)
        {
            game.modeToggler = true;
        }
        if(game.getSwitchState("rightFlipper") == 1)
        {
            game.modeToggler = false;
        }
        if(game.adult_mode == true)
        {
            violence = "GORY";
        }
        else
        {
            violence = "WUSSY";
        }
        dropLock = false;
        rgbMode.setAll("buttons", game.TCMblack);
        game.display.Text("LOADING SWITCH TIMING LOGS...");
        timing_log_structure tempTiming = SwitchConfig.getReference("left_ramp-divert_grinder");
        leftRampToDiverterAverage = tempTiming.getAverage();
        game.display.Text("left_ramp-divert_grinder " + leftRampToDiverterAverage + " ms average");
        tempTiming = SwitchConfig.getReference("left_ramp-left_inlane");
        leftRampToInlaneAverage = tempTiming.getAverage();
        game.display.Text("left_ramp-left_inlane " + leftRampToInlaneAverage + " ms edge");
        tempTiming = SwitchConfig.getReference("orbit_left-right");
        leftOrbitAverage = tempTiming.getAverage();
        game.display.Text("orbit_left-right " + leftOrbitAverage + " ms edge");
        tempTiming = SwitchConfig.getReference("orbit_right-left");
        rightOrbitAverage = tempTiming.getAverage();
        game.display.Text("orbit_right-left " + rightOrbitAverage + " ms edge");
        tempTiming = SwitchConfig.getReference("loop_left-right");
        leftLoopAverage = tempTiming.getAverage();
        game.display.Text("loop_left-right " + leftLoopAverage + " ms edge");
        tempTiming = SwitchConfig.getReference("loop_right-left");
        rightLoopAverage = tempTiming.getAverage();
        game.display.Text("loop_right-left " + rightLoopAverage + " ms edge");
        tempTiming = SwitchConfig.getReference("right_ramp2-leftOrbit");
        rightRamp2ToLeftLoopAverage = tempTiming.getAverage();
        game.display.Text("right_ramp2-leftOrbit " + rightRamp2ToLeftLoopAverage + " ms edge");
        tempTiming = SwitchConfig.getReference("right_ramp1-rollover");
        rightRamp1ToInlaneAverage = tempTiming.getAverage();
        game.display.Text("right_ramp1-rollover " + rightRamp1ToInlaneAverage + " ms average");
        tempTiming = SwitchConfig.getReference("vuk-lock_1");
        vukToLockAverage[1] = tempTiming.getAverage();
        game.display.Text("vuk-lock_1 " + vukToLockAverage[1] + " ms edge");
        tempTiming = SwitchConfig.getReference("vuk-lock_2");
        vukToLockAverage[2] = tempTiming.getAverage();
        game.display.Text("vuk-lock_2 " + vukToLockAverage[2] + " ms edge");
        tempTiming = SwitchConfig.getReference("vuk-lock_3");
        vukToLockAverage[3] = tempTiming.getAverage();
        game.display.Text("vuk-lock_3 " + vukToLockAverage[3] + " ms edge");
        return true;
    }

    /// <summary>
    /// Seeds the defaults for the player just appended, which is always the last entry of
    /// game.players.
    /// </summary>
    public bool evt_player_added()
    {
        int newPlayerIndex = game.players.Count - 1;
        game.players[newPlayerIndex].playfieldModifierTimeStarted = game.gameplay_settings.pfMuxTimerMinimum.value;
        game.players[newPlayerIndex].playfieldModifierLit = false;
        game.players[newPlayerIndex].sallyValue = 50000;
        game.players[newPlayerIndex].skillShotBaseValue = 200000;
        game.players[newPlayerIndex].baseMBvalue = 100000; //to pass to hookLockMode
        game.players[newPlayerIndex].nextHookLockValue = 125000;
        game.players[newPlayerIndex].hookLockSpotPlayer = game.hookLockSpotted;
        game.players[newPlayerIndex].hookLockProgress = game.hookLockSpotted;
        game.players[newPlayerIndex].extra_balls_counter = 0;
        game.players[newPlayerIndex].extra_balls = 0;
        game.players[newPlayerIndex].extra_ball_lit = 0;
        // multiplier from loops
        game.players[newPlayerIndex].holdBonusMultiplier = false;
        game.players[newPlayerIndex].heldMultiplier = 0;
        game.players[newPlayerIndex].holdMultiplierCount = game.howManyLoopCombosToHoldMultiplier;
        game.players[newPlayerIndex].doorFrenzyEnable = true;
        game.players[newPlayerIndex].doorFrenzyProgress = 0;
        game.players[newPlayerIndex].doorFrenzyWins = 0;
        game.players[newPlayerIndex].doorFrenzyMultipler = 1;
        game.players[newPlayerIndex].doorState = 0;
        //mode initialization (each player)
        game.players[newPlayerIndex].BBQcount = 0; //once per game
        game.players[newPlayerIndex].characterSelectLit = true;
        game.players[newPlayerIndex].whichCharacter = 0;
        game.players[newPlayerIndex].storeIsLit = 0; //unlit default
        game.players[newPlayerIndex].modComboWindow = 0;
        game.players[newPlayerIndex].modClockTimer = 0;
        game.players[newPlayerIndex].modSuperChainsaw = 0;
        game.players[newPlayerIndex].modBallSaver = 0;
        game.players[newPlayerIndex].modSpeedBooster = 0;
        // modeToggler splits the left orbit and left ramp characters: when true, hitchhiker and
        // grandpa start enabled, and when false, the cook and gas station do.
        game.players[newPlayerIndex].hitchhikerEnable = game.modeToggler;
        game.players[newPlayerIndex].hitchhikerProgress = 0;
        game.players[newPlayerIndex].hitchhikerWins = 0;
        game.players[newPlayerIndex].leatherfaceKills = 0;
        game.players[newPlayerIndex].theCookEnable = !game.modeToggler;
        game.players[newPlayerIndex].theCookProgress = 0;
        game.players[newPlayerIndex].theCookWins = 0;
        game.players[newPlayerIndex].theCookMeats = 0;
        game.players[newPlayerIndex].gasStationEnable = !game.modeToggler;
        game.players[newPlayerIndex].gasStationProgress = 0;
        game.players[newPlayerIndex].gasStationWins = 0;
        game.players[newPlayerIndex].gasStationMoney = 0.0;
        game.players[newPlayerIndex].gasPaused = false;
        game.players[newPlayerIndex].grandpaEnable = game.modeToggler;
        game.players[newPlayerIndex].grandpaProgress = 0;
        game.players[newPlayerIndex].grandpaWins = 0;
        game.players[newPlayerIndex].grandpaGotSuck = false;
        game.players[newPlayerIndex].grandpaStartingBloodLevel = 18;
        game.players[newPlayerIndex].gasChaseEnable = false;
        game.players[newPlayerIndex].gasChaseProgress = 0;
        game.players[newPlayerIndex].gasChaseWins = 0;
        game.players[newPlayerIndex].leatherfaceEnable = true;
        game.players[newPlayerIndex].leatherfaceProgress = 0;
        game.players[newPlayerIndex].leatherfaceWins = 0;
        game.players[newPlayerIndex].woodsChaseEnable = true;
        game.players[newPlayerIndex].woodsChaseProgress = 0;
        game.players[newPlayerIndex].woodsChaseWins = 0;
        game.players[newPlayerIndex].victimsInHouse = 0;
        game.players[newPlayerIndex].graveEnable = false;
        game.players[newPlayerIndex].graveProgress = 0;
        game.players[newPlayerIndex].graveWins = 0;
        game.players[newPlayerIndex].pamEnable = true;
        game.players[newPlayerIndex].pamProgress = 0;
        game.players[newPlayerIndex].pamWins = 0;
        game.players[newPlayerIndex].dinnerWins = 0;
        game.players[newPlayerIndex].kirkWins = 0;
        game.players[newPlayerIndex].jerryWins = 0;
        game.players[newPlayerIndex].franklinWins = 0;
        game.players[newPlayerIndex].sallyWins = 0;
        game.players[newPlayerIndex].superWizardWins = 0;
        game.players[newPlayerIndex].extra_balls = 0;
        game.players[newPlayerIndex].extra_ball_lit = 0;
		for(int i = 0; i < 18; i++)
		{
			game.players[newPlayerIndex].killerCombosValue[i] = 0;
		}
		game.players[newPlayerIndex].comboMeterPointer = -1;
		game.players[newPlayerIndex].maxMeterTopLevel = maxMeterTopLevel;
		// Tier multipliers 1x–4x, with the top entry taken from maxMeterTopLevel (5 by default).
		game.players[newPlayerIndex].meterMuxLevel[0] = 1;
		game.players[newPlayerIndex].meterMuxLevel[1] = 2;
		game.players[newPlayerIndex].meterMuxLevel[2] = 3;
		game.players[newPlayerIndex].meterMuxLevel[3] = 4;
		game.players[newPlayerIndex].meterMuxLevel[4] = game.players[newPlayerIndex].maxMeterTopLevel;

        victimIsMale = true;
        return true;
    }

    /// <summary>
    /// Restores the current player's saved state into the working fields, re-arms the combo bar,
    /// the door frenzy and the grinder, and rebuilds the scoop feature list before drawing the
    /// lamps.
    /// </summary>
    public bool evt_ball_started()
    {
        game.doorMode.ballStartedCalledFromLogicMode();
        game.doorMode.doorScoopAutoKick = true;
        game.rolloverMode.ball_started_direct_call();
        game.playfieldMultiplier = 1;
        game.doorMode.leatherfaceStartCalibrate();
        dropLoopHurryUpCount = 0;
        game.countSeconds = true;
        spinnerSoundEnable = true;
        back_right_VUK_disable = false;
        chainMux = 1;
        eyeBallsBuildSally = true;
        int index = game.getCurrentPlayer() - 1;
        // A held bonus multiplier carries into exactly one ball: it is restored here and the hold
        // flag is cleared.
        if(game.players[index].holdBonusMultiplier == true)
        {
            game.bonusMultiplier = game.players[index].heldMultiplier;
            game.players[index].holdBonusMultiplier = false;
        }
        else
        {
            game.bonusMultiplier = 0;
        }
        //new player values
        game.playfieldMultiplierTimerStart = game.players[index].playfieldModifierTimeStarted;
        playfieldModifierShotLit = game.players[index].playfieldModifierLit;
        sallyValue = game.players[index].sallyValue;
        doorFrenzyAdvanceEnable = game.players[index].doorFrenzyEnable;
        doorFrenzyProgress = game.players[index].doorFrenzyProgress;
        doorFrenzyWins = game.players[index].doorFrenzyWins;
        doorFrenzyMultipler = game.players[index].doorFrenzyMultipler;
        game.doorMode.doorState = game.players[index].doorState;
        doorFrenzyTimeout = false;
        BBQcount = game.players[index].BBQcount;
        characterSelectLit = true;
        whichCharacter = game.players[index].whichCharacter;
        storeIsLit = game.players[index].storeIsLit;
        modComboWindow = game.players[index].modComboWindow;
        modClockTimer = game.players[index].modClockTimer;
        modBallSaver = game.players[index].modBallSaver;
        modSuperChainsaw = game.players[index].modSuperChainsaw;
        modSpeedBooster = game.players[index].modSpeedBooster;
        grandpaEnable = game.players[index].grandpaEnable;
        grandpaProgress = game.players[index].grandpaProgress;
        grandpaWins = game.players[index].grandpaWins;
        theCookEnable = game.players[index].theCookEnable;
        theCookProgress = game.players[index].theCookProgress;
        theCookWins = game.players[index].theCookWins;
        theCookMeats = game.players[index].theCookMeats;
        leatherfaceEnable = game.players[index].leatherfaceEnable;
        leatherfaceProgress = game.players[index].leatherfaceProgress;
        leatherfaceWins = game.players[index].leatherfaceWins;
        leatherfaceKills = game.players[index].leatherfaceKills;
        graveEnable = game.players[index].graveEnable;
        graveProgress = game.players[index].graveProgress;
        graveWins = game.players[index].graveWins;
        woodsChaseEnable = game.players[index].woodsChaseEnable;
        woodsChaseProgress = game.players[index].woodsChaseProgress;
        woodsChaseWins = game.players[index].woodsChaseWins;
        victimsInHouse = game.players[index].victimsInHouse;
        hitchhikerEnable = game.players[index].hitchhikerEnable;
        hitchhikerProgress = game.players[index].hitchhikerProgress;
        hitchhikerWins = game.players[index].hitchhikerWins;
        gasChaseEnable = game.players[index].gasChaseEnable;
        gasChaseProgress = game.players[index].gasChaseProgress;
        gasChaseWins = game.players[index].gasChaseWins;
        gasStationEnable = game.players[index].gasStationEnable;
        gasStationProgress = game.players[index].gasStationProgress;
        gasStationWins = game.players[index].gasStationWins;
        cashMoney = game.players[index].gasStationMoney;
        gasPaused = game.players[index].gasPaused;
        dinnerWins = game.players[index].dinnerWins;
        pamProgressEnable = game.players[index].pamEnable;
        pamProgress = game.players[index].pamProgress;
        pamWins = game.players[index].pamWins;
        kirkWins = game.players[index].kirkWins;
        jerryWins = game.players[index].jerryWins;
        franklinWins = game.players[index].franklinWins;
        sallyWins = game.players[index].sallyWins;
        superWizardWins = game.players[index].superWizardWins;
        modeProgress = true;
        audioHelper.countdownVoiceSelect("narrator");
        grinderExitToScoop = false;
        scoopSelectionPaused = false;
        combo_settings(true, true);
        setComboTimerDefault();
        // Door frenzy can be advanced only when doorModeStartCheck reports no door mode waiting to
        // start; the door is then closed.
        if(game.doorMode.doorModeStartCheck(true) == false)
        {
            game.display.Text("BALL START: DOOR FRENZY ENABLED");
            doorFrenzyAdvanceEnable = true;
            game.doorMode.changeDoor("closed", true);
        }
        else
        {
            game.display.Text("BALL START: DOOR FRENZY DISABLED");
            doorFrenzyAdvanceEnable = false;
        }
        game.hookLockMode.captiveBallHookAdvance(true);
        leftOrbitSuppress = false;
        rightOrbitSuppress = false;
        checkGrinderEnable();
        audioHelper.playMusicChannel("zero_0", 0.25f, 1.0f, true);
        killerCombosTotal = 0;
        // The bar total is rebuilt from the saved slots rather than stored separately.
        for(int i = 0; i < 18; i++)
        {
            killerCombosValue[i] = game.players[index].killerCombosValue[i];
            killerCombosTotal += killerCombosValue[i];
        }
        comboBarPointer = game.players[index].comboMeterPointer;
        actionColorEnable = true;
        // Also repaints the cabinet buttons in the tier color when cash-in is enabled.
        meterMux = checkComboBarPaintButtons();
        for(int i = 0; i < 5; i++)
        {
            meterMuxLevel[i] = game.players[index].meterMuxLevel[i];
        }
        maxMeterTopLevel = game.players[index].maxMeterTopLevel;
        game.logicMode.actionCashInEnable = true;
        rgbKitMode0();
        resetScoopComboValues();
        dropHurryUpCount = 0;
        // Each feature is inserted at the front, so with all three lit the order becomes
        // CHARACTER, MYSTERY, STORE. CHARACTER is always added, because characterSelectLit was set
        // true above.
        featureAtScoop.Clear();
        if(storeIsLit == 1)
        {
            addScoopFeature("STORE");
        }
        if(game.rolloverMode.mysteryLit == true)
        {
            addScoopFeature("MYSTERY");
        }
        if(characterSelectLit == true)
        {
            addScoopFeature("CHARACTER");
        }
        update_lamps();
        game.coindropmode.startLightUpdate();
        return true;
    }

    /// <summary>
    /// Resets the scoop chain and scales both hurry-up values by the ball number; on ball 3 the
    /// scoop hurry-up is worth 375,000 and the loop hurry-up 750,000.
    /// </summary>
    public void resetScoopComboValues()
    {
        dropChainActive = false;
        chainMux = 1;
        dropHurryUpValue = 125000 * game.getCurrentBall();
        dropLoopHurryUpValue = 250000 * game.getCurrentBall();
        dropLoopHurryUpCount = 0;
    }

    /// <summary>
    /// New features go to the front so they are offered next; a duplicate is refused and false is
    /// returned.
    /// </summary>
    public bool addScoopFeature(string theFeature)
    {
        if(featureAtScoop.Contains(theFeature) == false)
        {
            featureAtScoop.Insert(0, theFeature);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Cancels the pending mode-beat splash removal and turns off the apron and the GI before the
    /// ball is drained.
    /// </summary>
    public bool evt_ball_ending()
    {
        delaySystem.cancel_delayed(Name, "scoreModeBeatOff");
        apronControl(false);
        giBinaryControl(false);
        if(modeProgress == true)
        {
            game.display.Text("________________________Mode 0 MUSIC FADE");
            audioHelper.playMusicChannel("base_ramp_4", 1.0f, 1.0f, true);
        }
        return true;
    }

    /// <summary>
    /// Mirror of evt_ball_started: it saves every working field to the player record, keeps the
    /// bonus multiplier only when the hold flag is set, and disarms the grinder. The super spinner
    /// is switched off and is not saved.
    /// </summary>
    public bool evt_ball_ended()
    {
        int index = game.getCurrentPlayer() - 1;
        if(game.players[index].holdBonusMultiplier == true)
        {
            game.players[index].heldMultiplier = game.bonusMultiplier;
        }
        else
        {
            game.players[index].heldMultiplier = 0;
        }
        game.players[index].playfieldModifierTimeStarted = game.playfieldMultiplierTimerStart;
        game.players[index].playfieldModifierLit = playfieldModifierShotLit;
        game.bonusMultiplier = 0;
        game.players[index].sallyValue = sallyValue;
        game.players[index].doorFrenzyEnable = doorFrenzyAdvanceEnable;
        game.players[index].doorFrenzyProgress = doorFrenzyProgress;
        game.players[index].doorFrenzyWins = doorFrenzyWins;
        game.players[index].doorFrenzyMultipler = doorFrenzyMultipler;
        game.players[index].doorState = game.doorMode.doorState;
        game.players[index].BBQcount = BBQcount;
        game.players[index].modComboWindow = modComboWindow;
        game.players[index].modClockTimer = modClockTimer;
        game.players[index].modBallSaver = modBallSaver;
        game.players[index].modSuperChainsaw = modSuperChainsaw;
        game.players[index].modSpeedBooster = modSpeedBooster;
        game.players[index].characterSelectLit = characterSelectLit;
        game.players[index].whichCharacter = whichCharacter;
        game.players[index].storeIsLit = storeIsLit;
        game.players[index].grandpaEnable = grandpaEnable;
        game.players[index].grandpaProgress = grandpaProgress;
        game.players[index].grandpaWins = grandpaWins;
        game.players[index].theCookEnable = theCookEnable;
        game.players[index].theCookProgress = theCookProgress;
        game.players[index].theCookWins = theCookWins;
        game.players[index].theCookMeats = theCookMeats;
        game.players[index].leatherfaceEnable = leatherfaceEnable;
        game.players[index].leatherfaceProgress = leatherfaceProgress;
        game.players[index].leatherfaceWins = leatherfaceWins;
        game.players[index].leatherfaceKills = leatherfaceKills;
        game.players[index].graveEnable = graveEnable;
        game.players[index].graveProgress = graveProgress;
        game.players[index].graveWins = graveWins;
        game.players[index].woodsChaseEnable = woodsChaseEnable;
        game.players[index].woodsChaseProgress = woodsChaseProgress;
        game.players[index].woodsChaseWins = woodsChaseWins;
        game.players[index].victimsInHouse = victimsInHouse;
        game.players[index].hitchhikerEnable = hitchhikerEnable;
        game.players[index].hitchhikerProgress = hitchhikerProgress;
        game.players[index].hitchhikerWins = hitchhikerWins;
        game.players[index].gasChaseEnable = gasChaseEnable;
        game.players[index].gasChaseProgress = gasChaseProgress;
        game.players[index].gasChaseWins = gasChaseWins;
        game.players[index].gasStationEnable = gasStationEnable;
        game.players[index].gasStationProgress = gasStationProgress;
        game.players[index].gasStationWins = gasStationWins;
        game.players[index].gasStationMoney = cashMoney;
        game.players[index].gasPaused = gasPaused;
        game.players[index].dinnerWins = dinnerWins;
        game.players[index].pamEnable = pamProgressEnable;
        game.players[index].pamProgress = pamProgress;
        game.players[index].pamWins = pamWins;
        game.players[index].kirkWins = kirkWins;
        game.players[index].jerryWins = jerryWins;
        game.players[index].franklinWins = franklinWins;
        game.players[index].sallyWins = sallyWins;
        game.players[index].superWizardWins = superWizardWins;
        superSpinner = false;
        killerCombosTotal = 0;
        game.arrows[22].rainbowOff();
        for(int i = 0; i < 18; i++)
        {
            game.players[index].killerCombosValue[i] = killerCombosValue[i];
        }
        game.players[index].comboMeterPointer = comboBarPointer;
        for(int i = 0; i < 5; i++)
        {
            game.players[index].meterMuxLevel[i] = meterMuxLevel[i];
        }
        game.players[index].maxMeterTopLevel = maxMeterTopLevel;
        grinderDisable();
        return true;
    }

    /// <summary>
    /// Clears the overlay only once, since the flag is reset when the overlay is stopped.
    /// </summary>
    public bool evt_bases_loaded()
    {
        if(game.killOverlayAfterBallStarted == true)
        {
            game.display.Text("KILL OVERLAY");
            game.killOverlayAfterBallStarted = false;
            game.display.stopSplashVideo();
        }
        return true;
    }
    //FUNCTIONS
    public void modeCompletedCheck(bool canAwardExtraBall = true)
    {
        game.modesCompletedThisGame++;
        game.players[game.getCurrentPlayer() - 1].modesCompleted++;
        if(canAwardExtraBall == true)
        {
            game.players[game.getCurrentPlayer() - 1].extra_balls_counter++;
            if(game.players[game.getCurrentPlayer() - 1].extra_balls_counter == game.modesToLightExtraBall)
            {
                game.players[game.getCurrentPlayer() - 1].extra_balls_counter = 0;
                game.machinemode.lightExtraBall(false);
                StringBuilder thumb = new StringBuilder("EB_is_lit_");
                if(UnityEngine.Random.Range(0, 1) == 0)
                {
                    thumb.Append("H_");
                }
                game.showTotalsMode.addNextLit("EXTRA BALL", "IS LIT", "EB_thumb", thumb.ToString(), 5);
            }
        }
    }

    /// <summary>
    /// Adds one measured transit in ticks to the named log and returns the log's new average; every
    /// learned shot average in this class is refreshed through here.
    /// </summary>
    public int timerAccess(string whichTimer, int lastTicks)
    {
        timing_log_structure tempTiming = SwitchConfig.getReference(whichTimer);
        tempTiming.addRep(lastTicks);
        return tempTiming.getAverage();
    }

    /// <summary>
    /// Writes the store modifiers to the player record at once instead of waiting for
    /// evt_ball_ended.
    /// </summary>
    public void updateStoreItems()
    {
        int p = game.getCurrentPlayer() - 1;
        game.players[p].modComboWindow = modComboWindow;
        game.players[p].modClockTimer = modClockTimer;
        game.players[p].modSuperChainsaw = modSuperChainsaw;
        game.players[p].modBallSaver = modBallSaver;
        game.players[p].modSpeedBooster = modSpeedBooster;
    }

    /// <summary>
    /// Returns the name for the chosen character; index 0 returns the placeholder entry.
    /// </summary>
    public string getCharacter()
    {
        return names[whichCharacter];
    }

    public float getCharacterMux()
    {
        return characterMuxes[whichCharacter];
    }

    /// <summary>
    /// Grinder entry switch. Repeat edges are ignored while a ball is already confirmed or
    /// grinding. A ball that arrives with the diverter disarmed is dumped, and otherwise the flag
    /// is set that the divert timer in mode_tick is waiting for.
    /// </summary>
    public bool sw_grinder_loaded_active()
    {
        if(ballInGrinder == true)  //prevents a false status
        {
            return true;
        }
        if(isGrinding == true)
        {
            return true;
        }
        if(grinderDiverterEnable == false)
        {
            game.logicMode.dumpGrinder(false);
            return true;
        }
        ballEnteredGrinder = true;
        game.display.Text("Ball entered grinder");
        return true;
    }

    /// <summary>
    /// Once the ball leaves the loaded switch, any eject in progress stops and the servo is
    /// disabled.
    /// </summary>
    public bool sw_grinder_loaded_inactive()
    {
        ballEnteredGrinder = false;
        if(grinderEjecting == true)
        {
            grinderEjecting = false;
            grinderEjectTimer = 0;
            pinAPI.disableServo(5);
        }
        return true;
    }

    /// <summary>
    /// Front scoop entry. Each guard returns early. A tilted ball is kicked out after a second
    /// without scoring, and a ball from the grinder is ejected with a shorter warning. Otherwise
    /// the feature at the front of featureAtScoop is started if it is still lit, or the shot scores
    /// 10,200 and is ejected.
    /// </summary>
    public bool sw_left_front_scoop_active()
    {
        if(game.gameStarted == false)
        {
            return true;
        }
        if(frontScoopWait4Eject == true)
        {
            return true;
        }
        if(game.tiltmode.tilted == true)
        {
            delaySystem.delay("eject_scoop_warning_delayTILT", Name, 1.0, delegate()
            {
                coilControl.coils["left_front_scoop"].pulse();
            });
            return true;
        }
        // Set by sw_grind_exit_active, this ejects a ball coming out of the grinder after 0.5 s
        // plus a 1 s warning, with no award.
        if(grinderExitToScoop == true)
        {
            debugFrontScoop("GRINDER>FRONT SCOOP, EJECTING");
            grinderExitToScoop = false;
            delaySystem.delay("eject_scoop_front_exit", Name, 0.5, delegate()
            {
                eject_front_scoop_warning(1.0f);
            });
            return true;
        }
        // While the store (99) or character select is running, a ball here is left for that mode
        // to handle.
        if((storeIsLit == 99) || (characterSelectActive == true))
        {
            debugFrontScoop("SWITCH EDGE ERROR");
            return true;
        }
        bool wasBbqSkillShot = false;
        // A pending BBQ skill shot is ended quietly first, and its video resumes only if no
        // feature was started.
        if(game.bbqMode.skillShotActive == true)
        {
            wasBbqSkillShot = true;
            game.bbqMode.endSkillShotSilent();
        }
        if(scoopSelectionPaused == false)
        {
            // A feature starts only when it is still lit and sits at the front of the list; the
            // entry is removed before the mode is added. storeIsLit becomes 99 so the store is not
            // entered twice.
            if((storeIsLit == 1) && (featureAtScoop[0] == "STORE"))
            {
                featureAtScoop.RemoveAt(0);
                debugFrontScoop("ENTER STORE");
                game.add_mode(new storeMode(game));
                storeIsLit = 99;
                return true;
            }
            if((characterSelectLit == true) && (featureAtScoop[0] == "CHARACTER"))
            {
                featureAtScoop.RemoveAt(0);
                debugFrontScoop("CHARACTER SELECT");
                game.add_mode(new characterSelectMode(game));
                characterSelectLit = false;
                characterSelectActive = true;
                return true;
            }
            if((game.rolloverMode.mysteryLit == true) && (featureAtScoop[0] == "MYSTERY"))
            {
                featureAtScoop.RemoveAt(0);
                debugFrontScoop("MYSTERY MEAT RANDOM AWARD");
                game.add_mode(new mystery(game));
                game.rolloverMode.mysteryLit = false;
                return true;
            }
        }
        if(wasBbqSkillShot == true)
        {
            game.bbqMode.endSkillShotResumeVideo();
        }
        game.addScore(10200);
        // Blocks further handling of this scoop until 0.25 s after the kick fires.
        frontScoopWait4Eject = true;
        eject_front_scoop_warning();
        return true;
    }

    /// <summary>
    /// Warning sequence timed backward from the eject. With the default 1.0 s, build-color blinks
    /// start at 0.10 s, the warning sound at 0.30 s, mode-active blinks at 0.50 s, and the kick at
    /// 1.0 s.
    /// </summary>
    public void eject_front_scoop_warning(double ejectDelay = 1.0)
    {
        //timing is based on the sound file, "eject2.wav", trimmed to 1.500s
        delaySystem.delay("eject_scoop_warning_delayAAA", Name, ejectDelay - 0.90, delegate()
        {
            pinAPI.blinkLight("mystery_scoop", game.arrowColorBuild, 1, 1, true);
            pinAPI.blinkLight("charSelect", game.arrowColorBuild, 1, 1, true);
            pinAPI.blinkLight("shop_light", game.arrowColorBuild, 1, 1, true);
        });
        delaySystem.delay("eject_scoop_warning_delayBBB", Name, ejectDelay - 0.70, delegate()
        {
            audioHelper.playSFX("front_scoop_warning");
        });
        delaySystem.delay("eject_scoop_warning_delayCCC", Name, ejectDelay - 0.50, delegate()
        {
            pinAPI.blinkLight("mystery_scoop", game.arrowColorModeActive, 1, 1, true);
            pinAPI.blinkLight("charSelect", game.arrowColorModeActive, 1, 1, true);
            pinAPI.blinkLight("shop_light", game.arrowColorModeActive, 1, 1, true);
        });
        delaySystem.delay("eject_scoop_warning_delayZZZ", Name, ejectDelay, delegate()
        {
            eject_scoop_front();
        });
    }

    /// <summary>
    /// Fires the scoop kick with a three-second risky ball save. The wait flag is cleared 0.25 s
    /// later so a bounce during the kick is not scored as a new entry.
    /// </summary>
    public void eject_scoop_front()
    {
        game.lightShows.frontScoopEject.play(2, false);
        delaySystem.delay("eject_scoop_frontX", Name, 0.25, delegate()
        {
            frontScoopWait4Eject = false;
        });
        game.callEvent("mode_front_scoop_eject");
        game.ballsavemode.riskyBallSaveTime(3.0);
        coilControl.coils["left_front_scoop"].pulse();
        audioHelper.playSFX("front_scoop_eject");
        updateFrontScoopInserts();
    }

    public void debugFrontScoop(string theMessage)
    {
        game.display.Text("<FRONT SCOOP: " + theMessage + ">");
    }

    /// <summary>
    /// Each click scores 1210. Sound plays on every second click, starting at volume 0.8 for a new
    /// burst and dropping 0.1 per click to a floor of 0.4. While the super spinner is on, the first
    /// click of each pair pulses the knocker, and the sounding click scores 1210 × superSpinnerMux
    /// (6,050 at 5x) when spinner sound is enabled.
    /// </summary>
    public bool sw_left_spinner_active()
    {
        int theScore = 1210;
        if(spinnerSpinning == false)
        {
            spinnerSpinning = true;
            spinnerVolume = 0.8f;
        }
        // spinnerSpinning is cleared by this delay one second after it is scheduled, so the next
        // burst starts loud again.
        delaySystem.delay("spinnerTimeout", Name, 1.0, delegate()
        {
            spinnerSpinning = false;
        });
        spinnerCount++;
        if((spinnerCount == 1) && (superSpinner == true))
        {
            coilControl.coils["knocker"].pulse(2);
        }
        if(spinnerCount > 1)
        {
            spinnerCount = 0;
            if(spinnerSoundEnable == true)
            {
                audioHelper.playSFX(spinnerSound[spinnerSFXindex], 9, false, spinnerVolume, -0.5f);
                if(superSpinner == true)
                {
                    audioHelper.playSFX("super_spinner_addon", -1, false, spinnerVolume, 0.5f);
                    theScore = theScore * superSpinnerMux;
                }
            }
            // Steps through the eight shuffled sounds and reshuffles after the last, so no sound
            // repeats within a cycle.
            spinnerSFXindex++;
            if(spinnerSFXindex > 7)
            {
                spinnerSFXindex = 0;
                spinnerSound.Shuffle();
            }
        }
        spinnerVolume = spinnerVolume - 0.1f;
        if(spinnerVolume < 0.4f)
        {
            spinnerVolume = 0.4f;
        }
        game.callEvent("spinner");
        // Progress clicks: in super mode every second click raises spinadvanced; otherwise
        // spinAdvanced fires once the count passes spinnerTarget.
        if(spinnerAdvance == true)
        {
            spinnerAdvanceCount++;
            if(superSpinner == true)
            {
                if(spinnerAdvanceCount > 1) //one spin triggers both clicks, so advance on second of those
                {
                    spinnerAdvanceCount = 0;
                    game.callEvent("spinadvanced");
                }
            }
            else
            {
                if(spinnerAdvanceCount > spinnerTarget)
                {
                    spinnerAdvanceCount = 0;
                    game.callEvent("spinAdvanced");
                }
            }
        }
        game.addScore(theScore, 0.0, true);
        return true;
    }

    /// <summary>
    /// Resets the click count so the new target applies from zero.
    /// </summary>
    public void setSpinnerAdvance(bool state, int advanceClicks = 3)
    {
        spinnerAdvance = state;
        spinnerTarget = advanceClicks;
        spinnerAdvanceCount = 0;
        game.display.Text("Spinner advance: " + state + " clicks: " + advanceClicks);
    }

    /// <summary>
    /// Called with startIt true, it resets the multiplier to 5x with a splash and schedules a
    /// windmill reset one second later. Called with false, it adds mux to the current multiplier
    /// and shows the new value, so 5x plus 2 shows SPINNER NOW 7X.
    /// </summary>
    public void superSpinnerEnable(int mux = 0, bool startIt = true)
    {
        superSpinner = true;
        if(startIt == true)
        {
            game.display.videoSplash("superSpinner");
            audioHelper.playSFX("superSpinnerStart");
            superSpinnerMux = 5;
            delaySystem.delay("resetWindMill", Name, 1.0, delegate()
            {
                game.combomode.resetWindmill(true);
            });
        }
        else
        {
            superSpinnerMux = superSpinnerMux + mux;
            game.display.videoSplash("superSpinnerMux");
            StringBuilder message = new StringBuilder("SPINNER NOW ");
            message.Append(superSpinnerMux);
            message.Append("X");
            game.display.splashTextChunky("SUPER_SPINNER_MUX", game.TCMoffwhite, game.TCMblack, 0.0f, 9, message.ToString(), 640, 590, 0, 0.0, 1999.0, "center");
            audioHelper.playSFX("superSpinnerMux");
        }
    }

    /// <summary>
    /// Scores the base value only when arrowHandler returns false; the returned base is the same
    /// either way.
    /// </summary>
    public int standardShotCheck(int whichShot)
    {
        int tempPoints = game.scoreBase;
        //addScore contained in arrow combo check, if no combo made, must be added
        if(game.arrows[whichShot].arrowHandler() == false)
        {
            game.addScore(tempPoints);
        }
        return tempPoints;
    }

    /// <summary>
    /// Left orbit switch. If the right orbit timer is still within its average plus 15 ticks, this
    /// hit ends a right-to-left orbit already scored: the transit is logged and a left combo is
    /// offered. Otherwise it is a new left orbit entry, which scores and advances the hitchhiker or
    /// the cook.
    /// </summary>
    public bool sw_left_orbit_active()
    {
        if(leftOrbitSuppress == true)
        {//if this is called, clean up is imminent, so ignore it
            return true;
        }
        bool wasCombo = false;
        wasCombo = combo_check(0);
        if(rightOrbitTimer < rightOrbitAverage + 15)
        {
            // With one ball in play, the right side's two-second suppression is lifted early
            // because its shot has now completed.
            if(game.trough.activeBalls == 1 && rightOrbitSuppress == true)
            {
                delaySystem.cancel_delayed("rightOrbitSuppressCLEAR", Name);
                rightOrbitSuppress = false;
            }
            rightOrbitAverage = timerAccess("orbit_right-left", rightOrbitTimer);
            rightOrbitTimer = 299;
            //force a left combo
            if(game.arrows[0].comboEnabled == true)
            {
                if(game.combos[0].check() == false)
                {
                    game.combos[0].addArrow(2, 1.0f);
                    game.combos[0].addArrow(3, 1.5f);
                    game.combos[0].addArrow(11, 2.0f);
                    game.combos[0].start(wasCombo, 3);
                }
            }
            return true;
        }
        // In single-ball play, further left orbit hits are ignored for two seconds so a bounce is
        // not scored as a second shot.
        if(game.trough.activeBalls == 1)
        {
            leftOrbitSuppress = true;
            delaySystem.delay("leftOrbitSuppressCLEAR", Name, 2.0, delegate()
            {
                leftOrbitSuppress = false;
            });
        }
        leftOrbitTimer = 0;
        standardShotCheck(0);
        // As seeded by evt_player_added, only one of hitchhiker and the cook is enabled at a time.
        // A normal hit adds one step; a fast-advance token jumps to 3 and credits 3 bonus steps.
        // Progress above 2 becomes 99 and queues the mode's start in doorMode, so three plain hits
        // run 1, 2, then ready.
        if(hitchhikerEnable == true)
        {
            if(modeProgress == true)
            {
                if(hitchhikerProgress < 99)
                {
                    game.lightShows.swoosh0.play(2, false);
                    int valueForBonus = 1;
                    if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                    {
                        hitchhikerProgress = 3;
                        game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                        valueForBonus = 3;
                    }
                    else {
                        hitchhikerProgress++;
                    }
					game.eobmode.addModeProgressBonus (valueForBonus);
 
                    audioHelper.playSFX("woodsAdvance1_1");
                    if(hitchhikerProgress > 2)
                    {
                        hitchhikerProgress = 99;
                        game.display.videoSplash("hitchProgress3");
                        game.doorMode.addModeStart("subB_hitch");
                    }
                    else
                    {
                        switch(hitchhikerProgress)
                        {
                            case 1:
                            {
                                game.display.videoSplash("hitchProgress1");
                                break;
                            }
                            case 2:
                            {
                                game.display.videoSplash("hitchProgress2");
                                break;
                            }
                            default:
                                break;
                        }
                        bgDisplayUpdate();
                    }
                    if(valueForBonus == 3)
                    {
                        game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0.0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0.0, 1999.0, "center");
                    }
                    update_lamps();
                }
            }
        }
        if(theCookEnable == true)
        {
            if(modeProgress == true)
            {
                if(theCookProgress < 99)
                {
					game.lightShows.swoosh0.play(2, false);
					int valueForBonus = 1;
					if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true)
					{
						theCookProgress = 3;
						game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
						valueForBonus = 3;
					}
					else
					{
						theCookProgress++;
					}
					game.eobmode.addModeProgressBonus (valueForBonus);
					audioHelper.playSFX("woodsAdvance1_1");
                    if(theCookProgress > 2)
                    {
                        game.display.videoSplash("theCookProgress3");
                        theCookProgress = 99;
                        game.doorMode.addModeStart("subE_cook"); //not a GameMode, is a DoorMode, but there will be queued mode access from the other modes
                    }
                    else
                    {
                        switch(theCookProgress)
                        {
                            case 1:
                            {
                                game.display.videoSplash("theCookProgress1");
                                break;
                            }
                            case 2:
                            {
                                game.display.videoSplash("theCookProgress2");
                                break;
                            }
                            default:
                                break;
                        }
                        bgDisplayUpdate();
                    }
					if(valueForBonus == 3)
					{
						game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0.0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0.0, 1999.0, "center");
					}
                    update_lamps();
                }
            }
        }
        game.callEvent("mode_left_orbit");
        return true;
    }

    /// <summary>
    /// Left ramp entry. With the diverter armed, it starts the divert timer and pulses the coil, or
    /// drops it if it was pulsed within the last two seconds. Without it, it offers a left combo
    /// and starts the ramp-to-inlane timer. In both cases it then scores and advances gas station,
    /// gas chase or grandpa.
    /// </summary>
    public bool sw_left_ramp_2_active()
    {
        bool wasCombo = false;
        wasCombo = combo_check(1);
        if(grinderDiverterEnable == true)
        {
            leftRampToDivertedTimer = true;
            leftRampToDivertedTicks = 0;
            if(grinderDiverterCoilActive == true)
            {
                grinderDiverterCoilActive = false;
                coilControl.coils["meat_grinder_divert"].disable();
            }
            else
            {
                coilControl.coils["meat_grinder_divert"].pulse();
                audioHelper.playSFX("divertToGrinder");
                grinderDiverterCoilActive = true;
                delaySystem.delay("grinderDiverterCoilActive", Name, 2.0, delegate()
                {
                    grinderDiverterCoilActive = false;
                });
            }
        }
        else
        {
            if(game.arrows[1].comboEnabled == true)
            {
                if(game.combos[0].check() == false)
                {
                    game.combos[0].addArrow(2, 1.0f);
                    game.combos[0].addArrow(3, 1.5f);
                    game.combos[0].addArrow(11, 2.0f);
                    game.combos[0].start(wasCombo, 1);
                }
            }
            // A timer still running means the previous ramp ball never reached the inlane, so its
            // exit logic runs now before the timer restarts.
            if(leftRampToInlaneTimer == true)
            {
                game.display.Text("LeftRampToInlaneTimer ACTIVE, jumping to ramp exit logic...");
                leftRampExit();
            }
            game.display.Text("LeftRampToInlaneTimer STARTED!");
            leftRampToInlaneTimer = true;
            leftRampToInlaneTicks = 0;
        }
        standardShotCheck(1);
        // Reaching 2 arms the diverter for the next left ramp, at speed 40 for gas station, 10 for
        // gas chase and 30 for grandpa. The third hit sets progress to 90 and clears the enable.
        // ballDivertedAction starts the mode when the ball is diverted from that 90 state. A
        // fast-advance token jumps straight to 2 and credits 4 bonus steps.
        if(gasStationEnable == true)
        {
            if(modeProgress == true)
            {
                game.lightShows.swoosh1.play(2, false);
                int valueForBonus = 1;
                if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                {
                    gasStationProgress = 2;
                    game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                    valueForBonus = 4;
                }
                else {
                    gasStationProgress++;
                }
				game.eobmode.addModeProgressBonus (valueForBonus);
                audioHelper.playSFX("woodsAdvance1_1");
                if(gasStationProgress == 3)
                {
                    gasStationEnable = false;
                    gasStationProgress = 90;
                }
                else
                {
                    switch(gasStationProgress)
                    {
                        case 1:
                        {
                            game.display.videoSplash("gasProgress1");
                            break;
                        }
                        case 2:
                        {
                            game.display.videoSplash("gasProgress2");
                            divertNextRamp(40, false);
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                    bgDisplayUpdate();
                }
                update_lamps();
            }
        }
        if(gasChaseEnable == true)
        {
            if(modeProgress == true)
            {
                game.lightShows.swoosh1.play(2, false);
                int valueForBonus = 1;
                if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                {
                    gasChaseProgress = 2;
                    game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                    valueForBonus = 4;
                }
                else {
                    gasChaseProgress++;
                }
				game.eobmode.addModeProgressBonus (valueForBonus);
                audioHelper.playSFX("woodsAdvance1_1");
                if(gasChaseProgress == 3)
                {
                    gasChaseEnable = false;
                    gasChaseProgress = 90;
                }
                else
                {
                    switch(gasChaseProgress)
                    {
                        case 1:
                        {
                            game.display.videoSplash("gasChaseProgress1");
                            break;
                        }
                        case 2:
                        {
                            game.display.videoSplash("gasChaseProgress2");
                            divertNextRamp(10, false);
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                    bgDisplayUpdate();
                }
                update_lamps();
            }
        }
        if(grandpaEnable == true)
        {
            if(modeProgress == true)
            {
                game.lightShows.swoosh1.play(2, false);
                int valueForBonus = 1;
                if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                {
                    grandpaProgress = 2;
                    game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                    valueForBonus = 4;
                }
                else {
                    grandpaProgress++;
                }
				game.eobmode.addModeProgressBonus (valueForBonus);
                audioHelper.playSFX("woodsAdvance1_1");
                if(grandpaProgress == 3)
                {
                    grandpaEnable = false;
                    grandpaProgress = 90;
                }
                else
                {
                    switch(grandpaProgress)
                    {
                        case 1:
                            game.display.videoSplash("grandpaProgress1");
                            break;
                        case 2:
                            game.display.videoSplash("grandpaProgress2");
                            divertNextRamp(30, false);
                            break;
                        default:
                            break;
                    }
                    bgDisplayUpdate();
                }
                update_lamps();
            }
        }
        game.callEvent("mode_left_ramp_2");
        return true;
    }

    /// <summary>
    /// Stops the ramp-to-inlane timer, logs the transit and runs the exit logic; it does nothing
    /// unless that timer is running.
    /// </summary>
    public void leftRamp2inlaneCheck()
    {
        if(leftRampToInlaneTimer == true)
        {
            leftRampToInlaneAverage = timerAccess("left_ramp-left_inlane", leftRampToInlaneTicks);
            leftRampToInlaneTimer = false;
            leftRampToInlaneTicks = 0;
            leftRampExit();
        }
    }

    /// <summary>
    /// Consumes a divert armed by divertNextRamp: the grinder is enabled at the stored speed with
    /// ramp-up and fade-out, no auto-restart and no sound.
    /// </summary>
    public void leftRampExit()
    {
        game.display.Text("Left Ramp Exit CODE");
        if(grinderDivertNextRamp == true)
        {
            grinderDivertNextRamp = false;
            grinderEnable(grinderNextSpeed, true, true, false, new Color32(), false);
        }
    }

    public void showHoldMultiplier()
    {
        game.display.videoSplash("multiplierHeld");
        game.display.splashTextChunky("multiplierHeldA", game.TCMoffwhite, game.TCMblack, 0.0f, 12, "BONUS MULTIPLIER HELD", 640, 220, 0, 0.0, 1999.0, "center");
        game.display.splashTextChunky("multiplierHeldB", game.TCMoffwhite, game.TCMblack, 0.0f, 20, game.getBonusMuxAsString(), 640, 550, 4, 0.0, 1999.0, "center");
    }

    /// <summary>
    /// Soft eject makes eject_scoop_middle use the normal pulse instead of the high-power one;
    /// lights 6, 7 and 8 blink to show it is armed.
    /// </summary>
    public void softEjectEnable()
    {
        middleLeftScoopEject = true;
        pinAPI.blinkLight(6, game.arrowColorModeActive, 1, 1, true);
        pinAPI.blinkLight(7, game.arrowColorModeActive, 1, 1, true);
        pinAPI.blinkLight(8, game.arrowColorModeActive, 1, 1, true);
    }

    /// <summary>
    /// Redraws the left orbit inserts that the soft-eject blinking overwrote.
    /// </summary>
    public void softEjectDisable()
    {
        middleLeftScoopEject = false;
        updateLeftOrbitInserts();
    }

    /// <summary>
    /// Holding the left flipper while a ball is at or entering the middle scoop arms a soft eject.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        leftFlipperHeld = true;
        if(ballMiddleScoopOptoEntry == true || ballInLeftMiddleScoop == true)
        {
            softEjectEnable();
        }
        return true;
    }

    /// <summary>
    /// Releasing the flipper disarms the soft eject and cancels the pending lights-off so it cannot
    /// fire after the redraw.
    /// </summary>
    public bool sw_leftFlipper_inactive()
    {
        leftFlipperHeld = false;
        if(middleLeftScoopEject == true)
        {
            delaySystem.cancel_delayed("softMiddleEjectLightsOff", Name);
            softEjectDisable();
        }
        return true;
    }

    /// <summary>
    /// Middle scoop entry opto. Only the first edge counts until the opto goes inactive. It
    /// collects whichever hurry-up is lit, the loop one lit by a left-to-right loop and the scoop
    /// one lit by the previous eject, and then scores arrow 5.
    /// </summary>
    public bool sw_left_middle_scoop_entry_active()
    {
        if(game.tiltmode.tilted == true)
        {
            return true;
        }
        if(ballMiddleScoopOptoEntry == false)
        {
            ballMiddleScoopOptoEntry = true;
        }
        else
        {
            return true;
        }
        if(dropLock == true)
        {
            return true;
        }
        if(game.bbqMode.dropTargetState == "down")
        {
            game.bbqMode.checkMiddleB();
        }
        if((leftFlipperHeld == true) && (middleLeftScoopEject == false))
        {
            softEjectEnable();
        }
        // Without a held multiplier, each loop combo counts toward the player's
        // holdMultiplierCount. With a count of 3, the first two show "CHAIN 2 MORE…" and "CHAIN 1
        // MORE…", and the third holds the multiplier and raises the requirement to 4 for the next
        // time.
        if(dropLoopHurryUp == true)
        {
            delaySystem.cancel_delayed("dropLoopHurryUpTimeout", Name);
            dropLoopHurryUp = false;
            audioHelper.playSFX("dropHurryUpB");
            int priority = 80;
            StringBuilder dropLine1 = new StringBuilder("");
            int valueForMessageBlink = 0;
            if(game.players[game.getCurrentPlayer() - 1].holdBonusMultiplier == false)
            {
                dropLoopHurryUpCount++;
                if(dropLoopHurryUpCount == game.players[game.getCurrentPlayer() - 1].holdMultiplierCount)
                {
                    game.players[game.getCurrentPlayer() - 1].holdBonusMultiplier = true;
                    game.players[game.getCurrentPlayer() - 1].holdMultiplierCount++;
                    priority = 100;
                    dropLine1.Append("BONUS MULTIPLIER HELD");
                    valueForMessageBlink = 2;
                }
                else
                {
                    int combosToHold = game.players[game.getCurrentPlayer() - 1].holdMultiplierCount - dropLoopHurryUpCount;
                    dropLine1.Append("CHAIN " + combosToHold + " MORE TO HOLD MULTIPLIER");
                }
            }
            else
            {
                dropLine1.Append("BONUS MULTIPLIER HELD");
            }
            if(dropChainActive == true)
            {
                chainMux++;
                game.lightShows.scoop_chain_ring.play(2, false);
            }
            else
            {
                game.lightShows.scoop_chain_ring_red.play(2, false);
            }
            // The value is scored before it grows. On ball 1 the first loop combo pays 250,000
            // with chainMux 1, and the next would pay 350,000.
            int scoredValue = dropLoopHurryUpValue;
            game.addScore(dropLoopHurryUpValue);
            scoopComboDisplay("LOOP COMBO", priority, scoredValue, dropLine1.ToString(), valueForMessageBlink);
            dropLoopHurryUpValue += 100000 * chainMux;
            suppressNextMidScoopLightshow = true;
            dropChainActive = true;
        }
        // The scoop hurry-up pays dropHurryUpValue and then grows by 75,000 × chainMux. From the
        // third hit on, the message points to the loop combo, and eject_scoop_middle stops
        // relighting this hurry-up.
        if(dropHurryUp == true)
        {
            delaySystem.cancel_delayed("dropHurryUpTimeout", Name);
            dropHurryUpCount++;
            dropHurryUp = false; //stops the timer until next hurry up is lit
            audioHelper.playSFX("dropHurryUpA");
            if(dropChainActive == true)
            {
                chainMux++;
                game.lightShows.scoop_chain_ring.play(2, false);
            }
            else
            {
                game.lightShows.scoop_chain_ring_red.play(2, false);
            }
            int scoredValue = dropHurryUpValue;
            game.addScore(dropHurryUpValue);
            string dropLine1 = null;
            int valueForMessageBlink = 0;
            if(dropHurryUpCount < 3)
            {
                dropLine1 = "CHAIN COMBOS FOR MORE POINTS";
            }
            else
            {
                dropLine1 = "GO FOR LOOP COMBO!";
                valueForMessageBlink = 2;
            }
            scoopComboDisplay("SCOOP COMBO", 80, scoredValue, dropLine1, valueForMessageBlink);
            dropHurryUpValue += 75000 * chainMux;
            suppressNextMidScoopLightshow = true;
            dropChainActive = true;
        }

        standardShotCheck(5);
        return true;
    }

    /// <summary>
    /// Text is drawn only when the splash video is accepted at this priority, so a higher-priority
    /// splash hides the whole combo display. A chained hit uses the layout with the animated
    /// "CHAINED!" line.
    /// </summary>
    public void scoopComboDisplay(string comboName, int priority, int thisValue, string message = " ", int messageBlink = 0)
    {
        if(game.display.videoSplash("dropHurryUpBG", priority))
        {
            if(dropChainActive == true) //("after chain")
            {
                game.display.splashTextChunky("hurryLoop1A", game.TCMoffwhite, game.TCMblack, 0.0f, 14, comboName, 640, 100, 0, 0.0, 1999.0, "center");
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1A", "chunky", 640, 100, 3, 3, "shake", "single"), "splash");
                game.display.splashTextChunky("hurryLoop1B", game.TCMoffwhite, game.TCMblack, 2.0f, 12, "CHAINED!", 640, 260, 0, 0.0, 1999.0, "center");
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1B", "chunky", 640, 260, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f, true);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1B", "chunky", 640, 260, 630, 650, "hori", "chainEnd"), "splash");
                game.display.splashTextChunky("hurryLoop1C", game.TCMoffwhite, game.TCMblack, 0.0f, 20, game.convertScore(thisValue), 640, 440, 4, 0.0, 1999.0, "center");
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1C", "chunky", 640, 440, 3, 3, "shake", "single"), "splash");
            }
            else
            {
                game.display.splashTextChunky("hurryLoop1A", game.TCMoffwhite, game.TCMblack, 0.0f, 14, comboName, 640, 150, 0, 0.0, 1999.0, "center");
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1A", "chunky", 640, 150, 3, 3, "shake", "single"), "splash");
                game.display.splashTextChunky("hurryLoop1C", game.TCMoffwhite, game.TCMblack, 0.0f, 20, game.convertScore(thisValue), 640, 360, 4, 0.0, 1999.0, "center");
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1C", "chunky", 640, 360, 5, 5, "shake", "single"), "splash");
            }
            game.display.splashTextChunky("hurryLoopMessage", game.TCMyellow, game.TCMblack, 0.0f, 8, message, 640, 630, messageBlink, 0.0, 1999.0, "center");
        }
    }

    public bool sw_left_middle_scoop_entry_inactive()
    {
        if(ballMiddleScoopOptoEntry == true)
        {
            ballMiddleScoopOptoEntry = false;
        }
        return true;
    }

    /// <summary>
    /// Ball settled in the middle scoop. A tilted ball is kicked at once. middleScoopGap ignores
    /// repeat edges during the one-second hold, and a drop lock hands the ball to another mode
    /// through an event instead of ejecting it.
    /// </summary>
    public bool sw_left_middle_scoop_active()
    {
        if(game.tiltmode.tilted == true)
        {
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
            return true;
        }
        if(middleScoopGap == true)
        {
            return true;
        }
        if(dropLock == true)
        {
            game.callEvent("left_middle_scoop_on_VUK");
            return true;
        }
        ballInLeftMiddleScoop = true;
        suppressNextMidScoopLightshow = false;
        middleScoopGap = true;
        delaySystem.delay("eject_scoop_middle_GO", Name, 1.0, delegate()
        {
            eject_scoop_middle();
        });
        return true;
    }

    /// <summary>
    /// The in-scoop flag is cleared only after an eject has been fired, so a switch bounce before
    /// the kick does not clear it.
    /// </summary>
    public bool sw_left_middle_scoop_inactive()
    {
        if(ballMiddleScoopEjected == true)
        {
            ballMiddleScoopEjected = false;
            ballInLeftMiddleScoop = false;
        }
        return true;
    }

    /// <summary>
    /// Two kinds of eject. A soft eject (flipper held) uses the normal pulse, ignores the left
    /// orbit for 3 s and offers a left combo after 1 s. The default high-power eject ignores the
    /// left orbit for 0.5 s and the right orbit for 1.5 s, offers a right orbit combo and sets up
    /// the next hurry-up.
    /// </summary>
    public void eject_scoop_middle()
    {
        if((middleLeftScoopEject == false) && (suppressNextMidScoopLightshow == false))
        {
            game.lightShows.scoop_orbit.play(2, false);
        }
        middleScoopGap = false;
        leftOrbitSuppress = true;
        if(middleLeftScoopEject == true)
        {
            middleLeftScoopEject = false;
            coilControl.coils["left_middle_scoop"].pulse();
            delaySystem.delay("softMiddleEjectLightsOff", Name, 2.0, delegate()
            {
                softEjectDisable();
            });
            delaySystem.delay("left_orbit_protect", Name, 3.0, delegate()
            {
                leftOrbitSuppress = false;
            });
            delaySystem.delay("evt_left_middle_scoop_eject_combo", Name, 1.0, delegate()
            {
                left_middle_scoop_eject_combo_logic();
            });
        }
        else
        {
            // After three scoop combos, the scoop hurry-up is no longer relit; the drop target is
            // raised instead and the chain resets if nothing continues it within 3 s. Otherwise
            // the scoop hurry-up is lit for 3 s.
            if(dropHurryUpCount > 2)
            {
                delaySystem.delay("dropHurryUpTargetDelay", Name, 0.7, delegate()
                {
                    game.bbqMode.targetUp();
                });
                delaySystem.delay("dropHurryUpTimeout", Name, 3.0, delegate()
                {
                    resetScoopComboValues();
                });
            }
            else
            {
                dropHurryUp = true;
                game.arrows[5].modeTemp(game.arrowColorModeActive, "blinking", 2, 125);
                delaySystem.delay("dropHurryUpTimeout", Name, 3.0, delegate()
                {
                    dropHurryUp = false;
                    game.bbqMode.targetUp();
                    resetScoopComboValues();
                });
            }
            audioHelper.playSFX("scoop_orbit");
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
            delaySystem.delay("left_orbit_protect", Name, 0.5, delegate()
            {
                leftOrbitSuppress = false;
            });
            delaySystem.delay("right_combo_power_lite", Name, 0.5, delegate()
            {
                left_middle_scoop_eject_power_orbit_combo_logic();
            });
            rightOrbitSuppress = true;
            delaySystem.delay("right_orbit_protect", Name, 1.5, delegate()
            {
                rightOrbitSuppress = false;
            });
        }
        // Lets sw_left_middle_scoop_inactive clear the in-scoop flag when the ball leaves.
        ballMiddleScoopEjected = true;
    }

    /// <summary>
    /// Offers combo 3 with three arrows, when arrow 5 allows combos and combo 3 is not already
    /// running.
    /// </summary>
    public void left_middle_scoop_eject_power_orbit_combo_logic()
    {
        //force a right orbit
        if(game.arrows[5].comboEnabled == true)
        {
            if(game.combos[3].check() == false)
            {
                game.combos[3].addArrow(9, 1.5f);
                game.combos[3].addArrow(8, 1.0f);
                game.combos[3].addArrow(7, 3.0f);
                game.combos[3].start(false, 5);
            }
        }
    }

    /// <summary>
    /// Same as the eject combo above but for combo 0, with shorter values passed to addArrow than
    /// the orbit and sneakback versions use.
    /// </summary>
    public void left_middle_scoop_eject_combo_logic()
    {
        //force a left combo
        if(game.arrows[5].comboEnabled == true)
        {
            if(game.combos[0].check() == false)
            {
                game.combos[0].addArrow(2, 1.0f);
                game.combos[0].addArrow(3, 1.3f);
                game.combos[0].addArrow(11, 1.6f);
                game.combos[0].start(false, 5);
            }
        }
    }

    /// <summary>
    /// Scores arrow 7 and offers combo 0 with the longest values passed to addArrow of any shot.
    /// </summary>
    public bool sw_left_sneakback_active()
    {
        bool wasCombo = combo_check(7);
        //force a left combo
        if(game.arrows[7].comboEnabled == true)
        {
            if(game.combos[0].check() == false)
            {
                game.combos[0].addArrow(2, 2.0f);
                game.combos[0].addArrow(3, 2.6f);
                game.combos[0].addArrow(11, 3.2f);
                game.combos[0].start(wasCombo, 7);
            }
        }
        standardShotCheck(7);
        game.callEvent("mode_left_sneakback");
        return true;
    }

    /// <summary>
    /// Ignores the next left loop hit during the given seconds; sw_left_loop_active also uses up
    /// the mask on its first hit.
    /// </summary>
    public void left_loop_mask(double howLong)
    {
        leftLoopSuppress = true;
        delaySystem.delay("left_loop_reactivate", Name, howLong, delegate()
        {
            leftLoopSuppress = false;
        });
    }

    /// <summary>
    /// Left loop switch. A masked hit is ignored once. A hit within average plus 15 ticks of a
    /// right ramp 2 shot, or of a right loop entry, is that shot's exit: it is logged and not
    /// scored. Anything else is a new left loop that scores arrow 8.
    /// </summary>
    public bool sw_left_loop_active()
    {
        if(leftLoopSuppress == true)
        {
            leftLoopSuppress = false;
            return true;
        }
        if(rightRamp2ToLeftLoopTimer < rightRamp2ToLeftLoopAverage + 15)
        {
            rightRamp2ToLeftLoopAverage = timerAccess("right_ramp2-leftOrbit", rightRamp2ToLeftLoopTimer);
            rightRamp2ToLeftLoopTimer = 299;
            return true;
        }
        if(rightLoopTimer < rightLoopAverage + 15)
        {
            if(game.trough.activeBalls == 1 && rightLoopSuppress == true)
            {
                delaySystem.cancel_delayed("rightLoopSuppressCLEAR", Name);
                rightLoopSuppress = false;
            }
            rightLoopAverage = timerAccess("loop_right-left", rightLoopTimer);
            rightLoopTimer = 299;
            return true;
        }
        if(game.trough.activeBalls == 1)
        {
            leftLoopSuppress = true;
            delaySystem.delay("leftLoopSuppressCLEAR", Name, 2.0, delegate()
            {
                leftLoopSuppress = false;
            });
        }
        leftLoopTimer = 0;

        combo_check(8); 
        standardShotCheck(8);
        game.callEvent("mode_left_loop");
        return true;
    }

    /// <summary>
    /// Left eyeball target. Its event is raised whether or not it builds the Sally value, and it
    /// blinks for one second when it does.
    /// </summary>
    public bool sw_back_left_standup_active()
    {
        standardShotCheck(17);
        game.callEvent("eyeball_left");
        if(eyeBallsBuildSally == false)
        {
            return true;
        }
        buildSallyValueEyeball("eyeballLeft", "eyeballLeftSFX");
        pinAPI.blinkLight("back_left_eyeball", game.arrowColorBuild, 2, 1, true);
        delaySystem.delay("back_left_eyeballOFF", Name, 1.0, delegate()
        {
            pinAPI.led_disable("back_left_eyeball", 1, true);
        });
        return true;
    }

    /// <summary>
    /// Left ramp 1 scores arrow 9 and offers combo 3.
    /// </summary>
    public bool sw_left_ramp_1_active()
    {
        bool wasCombo = combo_check(9);
        if(game.arrows[9].comboEnabled == true)
        {
            if(game.combos[3].check() == false)
            {
                game.combos[3].addArrow(9, 1.5f);
                game.combos[3].addArrow(8, 1.0f);
                game.combos[3].addArrow(7, 3.0f);
                game.combos[3].start(wasCombo, 9);
            }
        }
        standardShotCheck(9);
        game.callEvent("mode_left_ramp_1");
        return true;
    }

    /// <summary>
    /// Door target hit. After its guards, hits are accepted at most once per second. The ready
    /// target is doorFrenzyWins + 3, capped at 6, and the mode is queued when progress reaches
    /// target − 1. With no wins, the second hit makes it ready, and the first shows "1/2".
    /// </summary>
    public bool evt_doorKnocked()
    {
        if(modeProgress == false)
        {
            game.display.Text("DOOR MODE PROGRESS FALSE");
            return true;
        }
        if(game.doorMode.doorModeStartEnable == true)
        {
            game.display.Text("DOOR MODE START ENABLED");
            return true;
        }
        if(doorFrenzyAdvanceEnable == false)
        {
            game.display.Text("DOOR FRENZY DISABLED");
            return true;
        }
        if(doorFrenzyProgress == 99)
        {
            game.display.Text("REJECT DOOR - DOORCATCHPROGRESS = 99");
            return true;
        }
        if(doorFrenzyTimeout == true)
        {
            game.display.Text("REJECT DOOR - DOORCATCHTIMEOUT");
            return true;
        }
        game.display.Text("DOOR FRENZY PROGRESS: " + doorFrenzyProgress);
        doorFrenzyTimeout = true;
        delaySystem.delay("doorCatchTimeout", Name, 1.0, delegate()
        {
            doorFrenzyTimeout = false;
        });
        doorFrenzyProgress++;
        int frenzyTarget = doorFrenzyWins + 3;
        if(frenzyTarget > 6)
        {
            frenzyTarget = 6;
        }
        game.lightShows.doorDummyHit_0.play(2, false);
        game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        game.knockershakermode.shakeItBaby(200, 15);
        StringBuilder hitSound = new StringBuilder("dummyHit_");
        // The hit sounds run dummyHit_1 to dummyHit_5, and the fifth sound is reused after that.
        if(doorFrenzyProgress > 5)
        {
            hitSound.Append("5");
        }
        else
        {
            hitSound.Append(doorFrenzyProgress);
        }
        audioHelper.playSFX(hitSound.ToString());
        game.display.videoSplash("doorModeAdvance");
        if(doorFrenzyProgress == frenzyTarget - 1)
        {
            doorFrenzyProgress = 99;
            game.doorMode.addModeStart("subJ_dummydoor"); //queued 99 here
            game.display.splashTextFlat("doorModeReadyText", game.TCMblack, 0.0f, 20, "READY", 950, 525, 4, 0.0, 1999.0, "center");
        }
        else
        {
            StringBuilder progressText = new StringBuilder("");
            progressText.Append(doorFrenzyProgress);
            progressText.Append("/");
            progressText.Append(frenzyTarget - 1);
            game.display.splashTextFlat("doorModeAdvance", game.TCMblack, 0.0f, 30, progressText.ToString(), 950, 525, 0, 0.25, 1999.0, "center");
            game.doorMode.doorAdvanceAnimation(1614, true, 950); //end spot, true, center of screen, left of door 1
        }
        update_lamps();
        return true;
    }

    /// <summary>
    /// Resets the right ramp 1 timer so mode_tick can bump the freezer part-way through the ramp,
    /// then scores arrow 11 and offers combo 1.
    /// </summary>
    public bool sw_right_ramp_1_active()
    {
        rightRamp1ToInlaneTimer = 0;
        bool wasCombo = combo_check(11);
        if(game.arrows[11].comboEnabled == true)
        {
            if(game.combos[1].check() == false)
            {
                game.combos[1].addArrow(0, 3.0f);
                game.combos[1].addArrow(1, 1.0f);
                game.combos[1].addArrow(9, 2.0f);
                game.combos[1].addArrow(11, 4.0f);
                game.combos[1].start(wasCombo, 11);
            }
        }
        standardShotCheck(11);
        game.callEvent("mode_right_ramp_1");
        return true;
    }

    /// <summary>
    /// If the freezer door is idle, it is set 20 past its closed position and moved back to closed.
    /// </summary>
    public void freezerBump()
    {
        if(game.freezerMode.freezerDoorActive == false)
        {
            game.freezerMode.freezerDoorSet(game.freezerPamClosed + 20);
            game.freezerMode.freezerDoorMove(game.freezerPamClosed, 1, -10, false);
        }
    }

    /// <summary>
    /// Right eyeball target; same flow as the left one, with its own light and sound.
    /// </summary>
    public bool sw_back_right_standup_active()
    {
        standardShotCheck(18);
        game.callEvent("eyeball_right");
        if(eyeBallsBuildSally == false)
        {
            return true;
        }
        buildSallyValueEyeball("eyeballRight", "eyeballRightSFX");
        pinAPI.blinkLight("back_right_eyeball", game.arrowColorBuild, 2, 1, true);
        delaySystem.delay("back_right_eyeballOFF", Name, 1.0, delegate()
        {
            pinAPI.led_disable("back_right_eyeball", 1, true);
        });
        return true;
    }

    /// <summary>
    /// Each eyeball hit adds 4,000 to the Sally value, or 8,000 if another eyeball was hit in the
    /// last 0.75 s (a ricochet). The splash is skipped while standupMaskSwitch is set, and each hit
    /// also scores 1,120.
    /// </summary>
    public void buildSallyValueEyeball(string whichVideo, string whichAudio)
    {
        if(sallyRicochet == true)
        {
            sallyValue += 8000;
        }
        else
        {
            sallyValue += 4000;
        }
        if(standupMaskSwitch == false)
        {
            if(game.display.videoSplash(whichVideo, 80))
            {
                if(sallyRicochet == true)
                {
                    game.display.splashTextChunky("sallyValueTextRICOCHET", game.TCMyellow, game.TCMblack, 0.0f, 10, "2X RICOCHET BONUS", 640, 80, 2, 0.0, 1999.0, "center");
                }
                game.display.splashTextChunky("sallyValueText", game.TCMoffwhite, game.TCMblack, 0.0f, 12, "NEW SALLY VALUE", 640, 470, 4, 0.0, 1999.0, "center");
                game.display.splashTextChunky("sallyValueValue", game.TCMyellow, game.TCMblack, 0.0f, 12, game.convertScore(sallyValue), 640, 600, 0, 0.0, 1999.0, "center");
                game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 2, 2, "shake", "single"), "splash");
            }
        }
        sallyRicochet = true;
        delaySystem.delay("sallyRicochetOFF", Name, 0.75, delegate()
        {
            sallyRicochet = false;
        });
        game.addScore(1120);
        audioHelper.playSFX(whichAudio);
    }

    /// <summary>
    /// Right loop switch. A masked hit is ignored once. A hit within average plus 15 ticks of a
    /// left loop entry completes a left-to-right loop: the drop target drops and the loop hurry-up
    /// is lit for one second. Anything else is a new right loop that may start the playfield
    /// modifier, offers combo 2 and scores arrows 12 and 22.
    /// </summary>
    public bool sw_right_loop_active()
    {
        if(rightLoopSuppress == true)
        {
            rightLoopSuppress = false;
            return true;
        }
        if(leftLoopTimer < leftLoopAverage + 15)
        {
            if(game.trough.activeBalls == 1 && leftLoopSuppress == true)
            {
                delaySystem.cancel_delayed("leftLoopSuppressCLEAR", Name);
                leftLoopSuppress = false;
            }
            leftLoopAverage = timerAccess("loop_left-right", leftLoopTimer);
            leftLoopTimer = 299;
            game.bbqMode.targetDown();
            dropLoopHurryUp = true;
            audioHelper.playSFX("loop_rev_A");
            game.lightShows.loop_pull.play(2, false);
            game.arrows[5].modeTemp(game.arrowColorModeActive, "blinking", 1, 50);
            // A scoop hurry-up still waiting is replaced by the loop hurry-up; the chain
            // multiplier is bumped so the switch is not lost.
            if(delaySystem.getRemainingTime("dropHurryUpTimeout", Name) > 0.0)
            {
                dropHurryUp = false;
                delaySystem.cancel_delayed("dropHurryUpTimeout", Name);
                chainMux++; //small bump
            }
            delaySystem.delay("dropLoopHurryUpTimeout", Name, 1.0, delegate()
            {
                dropLoopHurryUp = false;
                resetScoopComboValues();
            });
            return true;
        }
        if(game.trough.activeBalls == 1)
        {
            rightLoopSuppress = true;
            delaySystem.delay("rightLoopSuppressCLEAR", Name, 2.0, delegate()
            {
                rightLoopSuppress = false;
            });
        }
        rightLoopTimer = 0;
        if(playfieldModifierShotLit == true)
        {
            playfieldModifierShotLit = false;
            game.arrows[22].rainbowOff();
            startPlayfieldModifierHurryUp();
        }
        bool wasCombo = combo_check(12);
        if(game.arrows[12].comboEnabled == true)
        {
            if(game.combos[2].check() == false)
            {
                game.combos[2].addArrow(11, 3.0f);
                game.combos[2].addArrow(12, 2.0f);
                game.combos[2].start(wasCombo, 12);
            }
        }
        standardShotCheck(12);
        standardShotCheck(22);
        game.callEvent("mode_right_loop");
        return true;
    }

    /// <summary>
    /// Logs the ramp-to-rollover time if a ramp 1 shot is pending, then recomputes pamPopsAt from
    /// the average.
    /// </summary>
    public void rightRamp1inlaneCheck()
    {
        if(rightRamp1ToInlaneTimer < 299)
        {
            rightRamp1ToInlaneAverage = timerAccess("right_ramp1-rollover", rightRamp1ToInlaneTimer);
            rightRamp1ToInlaneTimer = 299;
        }
        pamPopsAt = rightRamp1ToInlaneAverage / 2 + 10;
    }

    /// <summary>
    /// Right ramp 2 starts the left loop transit timer and offers combo 2. With an extra ball lit
    /// it collects it and stops before any leatherface progress; otherwise leatherface advances
    /// like the left orbit characters, becoming ready after three hits.
    /// </summary>
    public bool sw_right_ramp_2_active()
    {
        bool wasCombo = combo_check(2);
        rightRamp2ToLeftLoopTimer = 0;
        if(game.arrows[2].comboEnabled == true)
        {
            if(game.combos[2].check() == false)
            {
                game.combos[2].addArrow(11, 2.5f);
                game.combos[2].addArrow(12, 1.5f);
                game.combos[2].start(wasCombo, 2);
            }
        }
        standardShotCheck(2);
        //mode triggers
        if(game.players[game.getCurrentPlayerIndex()].extra_ball_lit > 0)
        {
            game.machinemode.getExtraBall(true);
            return true;
            //don't start any modes when extra ball lit, shoot for points and multiplier if needed
        }
        if(leatherfaceEnable == true)
        {
            if(modeProgress == true && leatherfaceProgress < 99)
            {
                game.lightShows.swoosh4.play(2, false);
                int valueForBonus = 1;
                if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                {
                    leatherfaceProgress = 3;
                    game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                    valueForBonus = 3;
                }
                else {
                    leatherfaceProgress++;
                }
				game.eobmode.addModeProgressBonus (valueForBonus);
				audioHelper.playSFX("woodsAdvance1_1");
                if(leatherfaceProgress > 2)
                {
                    leatherfaceProgress = 99;
                    game.doorMode.addModeStart("subD_leatherface");
                }
                else
                {
                    switch(leatherfaceProgress)
                    {
                        case 1:
                        {
                            game.display.videoSplash("leatherfaceProgress1");
                            break;
                        }
                        case 2:
                        {
                            game.display.videoSplash("leatherfaceProgress2");
                            break;
                        }
                        default:
                            break;
                    }
                    bgDisplayUpdate();
                }
				if(valueForBonus == 3)
				{
					game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0.0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0.0, 1999.0, "center");
				}
				update_lamps();
            }
        }
        game.callEvent("mode_right_ramp_2");
        return true;
    }

    /// <summary>
    /// Right orbit switch, mirroring the left one. A quick hit after a left orbit entry completes
    /// that shot and offers combo 1. A new entry starts its own timer and, while orbitToVUK is set,
    /// may open the gate so the ball is scored at the VUK instead. Grave and woods chase progress
    /// only while hook lock is not enabled.
    /// </summary>
    public bool sw_right_orbit_active()
    {
        if(rightOrbitSuppress == true)
        {
            rightOrbitSuppress = false;
            return true;
        }
        bool wasCombo = combo_check(3);
        if(leftOrbitTimer < leftOrbitAverage + 15)
        {
            if(game.trough.activeBalls == 1 && leftOrbitSuppress == true)
            {
                delaySystem.cancel_delayed("leftOrbitSuppressCLEAR", Name);
                leftOrbitSuppress = false;
            }
            leftOrbitAverage = timerAccess("orbit_left-right", leftOrbitTimer);
            leftOrbitTimer = 299;
            //force a right combo
            if(game.arrows[3].comboEnabled == true)
            {
                if(game.combos[1].check() == false)
                {
                    game.combos[1].addArrow(0, 3.0f);
                    game.combos[1].addArrow(1, 1.0f);
                    game.combos[1].addArrow(8, 2.0f);
                    game.combos[1].addArrow(9, 3.0f);
                    game.combos[1].start(wasCombo, 0);
                }
            }
            return true;
        }
        if(game.trough.activeBalls == 1)
        {
            rightOrbitSuppress = true;
            delaySystem.delay("rightOrbitSuppressCLEAR", Name, 2.0, delegate()
            {
                rightOrbitSuppress = false;
            });
        }
        rightOrbitTimer = 0;
        // The gate opens when the lock VUK is enabled, or when hook lock is not paused
        // (vukAllowTest reaches the same result); otherwise the orbit is scored as a plain shot.
        // diverterLoading is held for two seconds or until the VUK sees the ball.
        if(orbitToVUK == true && game.tiltmode.tilted == false)
        {
            game.hookLockMode.diverterLoading = true;
            delaySystem.delay("orbitToVUKbuttonSuppress", Name, 2.0, delegate()
            {
                game.hookLockMode.diverterLoading = false;
            });
            if(game.hookLockMode.lockRightVUKenabled == true)
            {
                game.hookLockMode.opengate(0.75);
            }
            else if(vukAllowTest == true)
            {
                if(game.hookLockMode.hookLockPaused == false)
                {
                    game.hookLockMode.opengate(0.75);
                }
                else
                {
                    standardShotCheck(3);
                }

            }
            else if(game.hookLockMode.hookLockPaused == false)
            {
                game.hookLockMode.opengate(0.75);
            }
            else
            {
                standardShotCheck(3);
            }
        }
        else
        {
            //pay it
            standardShotCheck(3);
        }
        if(graveEnable == true)
        {
            //until mode call
            if(modeProgress == true)
            {
                if(game.hookLockMode.hookLockEnable == false)
                {
                    if(graveProgress < 99)
                    {
                        game.lightShows.swoosh5.play(2, false);
                        int valueForBonus = 1;
                        if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                        {
                            graveProgress = 3;
                            game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                            valueForBonus = 3;
                        }
                        else {
                            graveProgress++;
                        }
						game.eobmode.addModeProgressBonus (valueForBonus);
						audioHelper.playSFX("woodsAdvance1_1");
                        if(graveProgress > 2)
                        {
                            graveProgress = 99;
                            game.doorMode.addModeStart("subA_grave"); //not a GameMode, is a DoorMode, but there will be queued mode access from the other modes
                        }
                        else
                        {
                            switch(graveProgress)
                            {
                                case 1:
                                {
                                    game.display.videoSplash("graveProgress1");
                                    break;
                                }
                                case 2:
                                {
                                    game.display.videoSplash("graveProgress2");
                                    break;
                                }
                                default:
                                    break;
                            }
                            bgDisplayUpdate();
                        }
						if(valueForBonus == 3)
						{
							game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0.0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0.0, 1999.0, "center");
						}
						update_lamps();
                    }
                }
            }
        }
        if(woodsChaseEnable == true)
        {
            //until mode call
            if(modeProgress == true)
            {
                if(game.hookLockMode.hookLockEnable == false)
                {
                    if(woodsChaseProgress < 99)
                    {
                        game.lightShows.swoosh5.play(2, false);
                        int valueForBonus = 1;
                        if (game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot == true) 
                        {
                            woodsChaseProgress = 3;
                            game.players [game.getCurrentPlayerIndex ()].fastAdvanceOneShot = false;
                            valueForBonus = 3;
                        }
                        else {
                            woodsChaseProgress++;
                        }
						game.eobmode.addModeProgressBonus (valueForBonus);
						audioHelper.playSFX("woodsAdvance1_1");
                        if(woodsChaseProgress > 2)
                        {
                            woodsChaseProgress = 99;
                            game.doorMode.addModeStart("subC_woods");//"cut out early" and go to mode ready
                        }
                        else
                        {
                            switch(woodsChaseProgress)
                            {
                                case 1:
                                {
                                    game.display.videoSplash("woodsProgress1");
                                    break;
                                }
                                case 2:
                                {
                                    game.display.videoSplash("woodsProgress2");
                                    break;
                                }
                                default:
                                    break;
                            }
                            bgDisplayUpdate();
                        }
						if(valueForBonus == 3)
						{
							game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0.0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0.0, 1999.0, "center");
						}
						update_lamps();
                    }
                }
            }
        }
        game.callEvent("mode_right_orbit");
        return true;
    }

    //just the math - no changing values
    public long orbitDeltas(int lastDelta)
    {
        orbitTimerCount += lastDelta;
        orbitIterations++;
        long newAverage = orbitTimerCount / orbitIterations;
        game.display.Text("Orbits: " + orbitIterations + " Total time:" + orbitTimerCount + " Average: " + newAverage);
        return newAverage + 15;
    }

    /// <summary>
    /// Same running mean for loops, with a margin of 25 instead of 15.
    /// </summary>
    public long loopDeltas(int lastDelta)
    {
        loopTimerCount += lastDelta;
        loopIterations++;
        long newAverage = loopTimerCount / loopIterations;
        game.display.Text("Loops: " + loopIterations + " Total time:" + loopTimerCount + " Average: " + newAverage);
        return newAverage + 25;
    }

    /// <summary>
    /// Upper VUK. A tilted ball is kicked after a second. A disabled VUK keeps the ball without
    /// scoring. Otherwise it scores arrow 20 and gives the ball to hook lock, loads it into the VUK
    /// lock, holds it if already locked, or kicks it back after half a second. countSeconds is
    /// cleared only while hook lock holds the ball.
    /// </summary>
    public bool sw_back_right_VUK_active()
    {
        delaySystem.cancel_delayed("checkDiverterCountSeconds", "CountSeconds");
        if(game.tiltmode.tilted == true)
        {
            game.display.Text("Right rear VUK ball TILT, EJECTING...");
            game.hookLockMode.moveIndexer(4, false);
            delaySystem.delay("kickoutRearRightVUKTILT", Name, 1.0, delegate()
            {
                coilControl.coils["upper_PF_VUK"].pulse();
            });
            game.countSeconds = true;
            return true;
        }
        if(back_right_VUK_disable == true)
        {
            game.countSeconds = true;
            //don't score a shot, keep the count going
            return true;
        }
        game.callEvent("back_right_VUK_loaded");
        standardShotCheck(20);
        if(game.logicMode.orbitToVUK == true)
        {
            game.hookLockMode.diverterLoading = false;
            game.logicMode.orbitToVUK = false;
        }
        if(game.hookLockMode.hookLockEnable == true && game.hookLockMode.hookLockPaused == false)
        {
            game.display.Text("Right rear VUK ball LOADED for HOOK LOCK LAUNCH");
            game.countSeconds = false;
            game.hookLockMode.back_right_VUK_active_hookLock();
            return true;
        }
        if(game.hookLockMode.lockRightVUKenabled == true && game.hookLockMode.lockRightVUKlocked == false)
        {
            game.display.Text("-----------------------------------------------------------Right rear VUK ball LOADED for VUK LOCK");
            game.hookLockMode.lockRightVUKlocked = true;
            game.callEvent("rightVUKfull");
            //load the lock in
            game.hookLockMode.disableVUKlock();
            game.countSeconds = true;
            return true;
        }
        if(game.hookLockMode.lockRightVUKlocked == true)
        {
            //locked, waits for orbit shot to release
            return true;
        }
        //automatically eject a ball
        delaySystem.delay("kickoutRearRightVUK", Name, 0.5, delegate()
        {
            audioHelper.playSFX("right_VUK_kick");
            coilControl.coils["upper_PF_VUK"].pulse();
        });
        return true;
    }

    /// <summary>
    /// Ball passed the freezer. While the freezer is moving for an advance, PAM progress goes up by
    /// 2 (capped at pamShotsToStart); otherwise by 1. With 5 shots to start and progress at 4, a
    /// double step caps at 5 and the mode is queued. The door then opens and is driven back closed.
    /// </summary>
    public bool evt_freezePassThrough()
    {
        bool bothAdvance = false;
        if(game.tiltmode.tilted == true)
        {
            return false;  //without this PAM advanced with the details popup just the display drawing
        }
        if(pamProgressEnable == true)
        {
            if(game.freezerMode.freezerMovingForAdvance == true)
            {
                pamProgress += 2;
                bothAdvance = true;
                if(pamProgress > game.pamShotsToStart)
                {
                    pamProgress = game.pamShotsToStart;
                }
            }
            else
            {
                pamProgress++;
            }
            audioHelper.playSFX("woodsAdvance1_1");
            if(pamProgress == game.pamShotsToStart)
            {
                pamProgressEnable = false;
                pamProgress = 99;
                game.display.videoSplash("pamAdvance");
                game.display.splashTextFlat("pamAdvanceReady", game.TCMblack, 0.0f, 20, "READY", 330, 525, 4, 0.5, 1999.0, "center");
                game.doorMode.addModeStart("subT_pam");
            }
            else
            {
                StringBuilder progressText = new StringBuilder("" + pamProgress);
                progressText.Append("/");
                progressText.Append(game.pamShotsToStart.ToString());
                game.display.videoSplash("pamAdvance");
                game.display.splashTextFlat("doorModeAdvance", game.TCMblack, 0.0f, 26, progressText.ToString(), 330, 525, 0, 0.25, 1999.0, "center");
                game.doorMode.doorAdvanceAnimation(-334, false, 330); //left, true, center of screen, left of door 1
                bgDisplayUpdate();  //this is needed if it doesn't call another mode
            }
            if(bothAdvance == true)
            {
                game.display.splashTextChunky("doorDoubleProgressXXS", game.TCMyellow, game.TCMblack, 0.0f, 6, "DOUBLE PROGRESS", 950, 650, 4, 0.0, 1999.0, "center");
            }
            update_lamps();
            game.freezerMode.freezerDoorSet(game.freezerPamOpen);
            if(pamProgress < 99)
            {
                game.freezerMode.freezerDoorMove(game.freezerPamClosed, 7, -50, true);
            }
            else
            {
                game.freezerMode.freezerDoorMove(game.freezerPamClosed, 0, -50);//complete reset by leaving 0
            }
        }
        return true;
    }

    public bool evt_freezerMoveDone()
    {
        return true;
    }

    /// <summary>
    /// Starts a 2x playfield multiplier using the timer length saved for this player and resets the
    /// extra-point tally; the display behind the splash is refreshed 0.5 s later.
    /// </summary>
    public void startPlayfieldModifierHurryUp()
    {
        game.basegamemode.scoreState = basegameMode.scoreStates.modifier;
        game.tickerSoundPFmux = 0;
        game.playfieldMultiplierActive = true;
        game.playfieldMultiplierTimer = game.playfieldMultiplierTimerStart;
        game.playfieldMultiplier = 2;
        audioHelper.playSFX("pfMuxStart_SFX");  //sweetened sound from ball trap warning
        game.display.videoSplash("pfMuxStart");
        game.display.splashTextChunky("mux2", game.TCMoffwhite, game.TCMblack, 0.0f, 13, "PLAYFIELD MODIFIER", 640, 140, 0, 0.0, 1999.0, "center");
        game.display.splashTextChunky("mux3", game.TCMoffwhite, game.TCMblack, 0.0f, 20, "+" + game.getPlayfieldMuxAsString(), 640, 340, 0, 0.0, 1999.0, "center");
        game.display.addAnimatedText(new textAnimate(game, "mux3", "chunky", 640, 340, 20, 100, "zoom", "chanStart"), "splash").setScaleTime(0.3f, true);
        game.display.addAnimatedText(new textAnimate(game, "mux3", "chunky", 640, 340, 4, 4, "shake", "chainEnd"), "splash");
        game.display.splashTextChunky("mux4", game.TCMoffwhite, game.TCMblack, 0.0f, 16, "ACTIVE", 640, 560, 2, 0.0, 1999.0, "center");
        delaySystem.delay("pfMuxStart", Name, 0.5, delegate()
        {
            startPFMHUupdateUnder();
        });
        game.totalExtraMuxPoints = 0;
    }

    /// <summary>
    /// On the standard display, the base screen is redrawn directly. During a mode,
    /// update_all_displays is raised so the mode redraws its own screen.
    /// </summary>
    public void startPFMHUupdateUnder()
    {
        switch(game.basegamemode.LCDstate)
        {
            case basegameMode.gameStates.standard:
            {
                game.basegamemode.evt_update_display();
                break;
            }
            case basegameMode.gameStates.modeActive:
            {
                game.callEvent("update_all_displays");
                //leave mode displays alone, let mode update handle it
                break;
            }
            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Ends the playfield multiplier, returns it to 1x and shows the extra points earned during it.
    /// </summary>
    public void endPlayfieldModifierHurryUp()
    {
        game.basegamemode.scoreState = basegameMode.scoreStates.standard;
        game.playfieldMultiplierActive = false;
        game.playfieldMultiplierTimer = 0;
        game.playfieldMultiplier = 1;
        audioHelper.playSFX("pfMuxEnd_SFX");  //sweetened sound from ball trap warning
        game.display.videoSplash("pfMuxEnd");
        game.display.splashTextChunky("mux2", game.TCMoffwhite, game.TCMblack, 0.0f, 13, "PLAYFIELD MODIFIER", 640, 125, 0, 0.0, 1999.0, "center");
        game.display.splashTextChunky("mux3", game.TCMoffwhite, game.TCMblack, 0.0f, 20, "OVER", 640, 315, 0, 0.0, 1999.0, "center");
        game.display.addAnimatedText(new textAnimate(game, "mux3", "chunky", 640, 315, 4, 4, "shake", "single"), "splash");
        game.display.splashTextChunky("mux4", game.TCMyellow, game.TCMblack, 0.0f, 10, "EXTRA POINTS EARNED", 640, 505, 0, 0.0, 1999.0, "center");
        game.display.splashTextChunky("mux5", game.TCMyellow, game.TCMblack, 0.0f, 10, game.convertScore(game.totalExtraMuxPoints), 640, 610, 5, 0.0, 1999.0, "center");
        delaySystem.delay("pfMuxStart", Name, 0.5, delegate()
        {
            startPFMHUupdateUnder();
        });
    }

    /// <summary>
    /// Pulses the combo-ready arrow only when no chain countdown is running, so the blinking
    /// countdown is not overwritten.
    /// </summary>
    public bool evt_combo_ready()
    {
        if(comboTimer == 0) //forloops aren't instanteous, must call last
        {
            game.arrows[21].modeSet(this, game.arrowColorJackpot, "pulsing", 1, false);
        }
        return true;
    }

    /// <summary>
    /// Turns the combo display off only if the chain countdown is not running.
    /// </summary>
    public bool evt_combo_timeout()
    {
        if(comboTimer == 0) //forloops aren't instantaneous, must call last
        {
            comboOff(true);
        }
        return true;
    }

    /// <summary>
    /// Stores a combo window in ticks. The default is the game's single-combo seconds plus the
    /// store's combo-window level, so 5 + 1 gives 300 ticks; an explicit value is taken as seconds.
    /// </summary>
    public void setComboTimerDefault(int time = -1)
    {
        if(time == -1)
        {
            comboTimerStart = (game.comboSingleTimerStart + modComboWindow) * 50;
            game.display.Text("Combo timer set to default: " + comboTimerStart);
        }
        else
        {
            comboTimerStart = time * 50;
            game.display.Text("Combo timer set to: " + comboTimerStart);
        }
    }

    /// <summary>
    /// Checks whether this shot completes a running combo (99 means it does not). A hit adds 50,000
    /// × ball to the end-of-ball bonus, restarts the chain timer and raises the chain count to at
    /// most 8. A ninth or later combo pays 8 × the arrow's combo points plus 1,000,000. With 50,000
    /// points, the third combo pays 150,000.
    /// </summary>
    public bool combo_check(int whichArrow) 
    {
        int theIndex = game.arrows[whichArrow].comboCheck();
        if(theIndex == 99) //return false if no combo
        {
            return false;
        }
        whichComboArrowLast = whichArrow;
        game.eobmode.addComboBonus (50000 * game.ball);
    	setComboChainTimer(game.comboChainTimerStart);
        int extraComboBonus = 0;
		comboChainCounter++;
        if(comboChainCounter > 8)
        {
            comboChainCounter = 8;
            extraComboBonus = 1000000;
        }
        comboLastBaseValue = game.arrows[whichArrow].comboPoints;
		comboLastValue = comboLastBaseValue * comboChainCounter + extraComboBonus;
		// A full bar only shows its splash. Otherwise the value goes into the next slot, the bar
		// blinks and the sweep starts at 40; filling slot 17 shows the full-bar splash at higher
		// priority.
		if(comboBarPointer == 17)
		{
            showComboBarSplash(true, 90);
		}
		else
		{
            comboBarPointer++;
            killerCombosTotal += comboLastValue;
            killerCombosValue[comboBarPointer] = comboLastValue;
    		pinAPI.blinkLight(76, comboBarColors[comboBarPointer/6], 1, 18, true);
    		killerLightShowTimer = 40;
            if(comboBarPointer == 17)
            {
                showComboBarSplash(true, 100);
            }
		}
        game.basegamemode.comboShowTimer = 0;
        game.basegamemode.comboShowTimer = 0;
        game.display.update_text("comboBar:", "COMBO BAR VALUE");
        game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));
        if(game.arrows[whichArrow].modeUse == false)
        {
            if(game.combomode.comboSFX == true)
            {
                audioHelper.playSFX("comboX" + comboChainCounter);
            }
        }
        game.combomode.showCombo(comboChainCounter, comboLastValue);
        // Closes the matched combo as made before scoring, so evt_comboEnded sees it gone.
        game.combos[theIndex].end(true);
	    game.addScore(comboLastValue);
	    update_lamps();
		game.callEvent("combo_made");
		return true;
    }

	public void combo_settings(bool splashTrue = true, bool lightTrue = true)
	{
        comboSplashEnable = splashTrue;
        comboLightEnable = lightTrue;
	}

	/// <summary>
	/// Chain window: the given seconds plus 2 per combo-window level, times 50. With 4 s and level
	/// 1 that is 300 ticks, changing blink speed at 200 and 100.
	/// </summary>
	public void setComboChainTimer(int theTime)
	{
        theTime += modComboWindow * 2;
	    comboTimer = theTime * 50;
	    comboSecondThird = comboTimer / 3;
	    comboFirstThird = comboSecondThird * 2;
	    game.arrows[21].modeSet(this, game.arrowColorBuild, "blinking", 4, false);
    	game.arrows[21].modeTemp(game.arrowColorModeActive, "blinking", 1, 25);
	}

    /// <summary>
    /// Stops the chain countdown and clears arrow 21 and the windmill; eraseToo is passed on to the
    /// windmill calls.
    /// </summary>
    public void comboOff(bool eraseToo)
    {
        comboTimer = 0;
        game.arrows[21].modeOff();
        game.combomode.resetWindmill(eraseToo);
        game.combomode.windmillOff(eraseToo);
    }

    //lighting only
    public void drawComboBar(bool blinkIt = false, byte blinkSpeed = 3)
    {
        for(byte i = 0; i < 18; i++)
        {
            if(killerCombosValue[i] > 0)
            {
                if(blinkIt == true)
                {
                    pinAPI.blinkLight((byte)(76 + i),comboBarColors[i/6], blinkSpeed, 1, true);
                }
                else
                {
                    pinAPI.led_color((byte)(76 + i), comboBarColors[i/6], 1, true);
                }
                continue;
            }
            pinAPI.led_disable((byte)(76 + i), 1, true);
        }
    }

    //STATEFUL lighting and mode
    public void drawComboBar(bool cashInAfter = false, bool drawBlank = false)
    {
        if(killerCombosValue[0] == 0 && drawBlank == false)
        {
            return;
        }
        for(byte i = 0; i < 18; i++)
        {
            if(killerCombosValue[i] > 0)
            {
                pinAPI.led_color((byte)(76 + i), comboBarColors[i/6], 1, true);
                continue;
            }
            pinAPI.led_disable((byte)(76 + i), 1, true);
        }
        killerLightShowTimer = 0;
        if(cashInAfter == true)
        {
            delaySystem.delay("cashInComboXXX", Name, 1.0, delegate()
            {
                comboCashIn(false);
            });
        }
    }

    /// <summary>
    /// Pays out the sum of all filled slots, which matches killerCombosTotal while the two are kept
    /// in step. The apron is at full brightness for one second, then the bar is cleared, the apron
    /// restored and the action button re-enabled.
    /// </summary>
    public void comboCashIn(bool doSFX = false)
    {
        if(doSFX == true)
        {
            audioHelper.playSFX("combo_cashIn");
        }
        int newTotal = 0;
        for(byte i = 0; i < 18; i++)
        {
            if(killerCombosValue[i] > 0)
            {
                newTotal += killerCombosValue[i];
                pinAPI.blinkLight((byte)(76 + i), game.combomode.comboColor, 1, 1, true);
            }
        }
        meterMux = 0;
        game.combomode.showCashedOutCombo(newTotal);
    	game.addScore(newTotal);
        pinAPI.setGI(24, 255);
        delaySystem.delay("resetComboBar", Name, 1.0, delegate()
        {
            resetComboMeter(false);
            pinAPI.setGI(24, (byte)game.apronBrightness);
            suppressActionCashIn = false;
        });
    }

    /// <summary>
    /// Blinks the filled slots and clears the bar one second later without paying anything.
    /// </summary>
    public void comboShotCashed()
    {
        //show blink
        for(byte i = 0; i < 18; i++)
        {
            if(killerCombosValue[i] > 0)
            {
                pinAPI.blinkLight((byte)(76 + i), game.combomode.comboColor, 1, 1, true);
            }
        }
        //then clear existing windmills and reset bar
        delaySystem.delay("resetComboBar", Name, 1.0, delegate()
        {
            resetComboMeter(false);
        });
    }

    /// <summary>
    /// Recomputes the meter tier and shows the splash only when the tier changed, the bar is full,
    /// or it is forced. Blocks are drawn from slot 0 at y 615 upward in 30-pixel steps; tier labels
    /// 1–3 sit at y 540, 360 and 180, and the current one blinks.
    /// </summary>
    public void showComboBarSplash(bool showRegardless = false, int priority = 80)
    {
        int prevMux = meterMux;
        meterMux = checkComboBarPaintButtons();
        if(meterMux != prevMux || comboBarPointer == 17 || showRegardless == true)
        {
            int videoNumber = 0;
            string videoName = "combo_prompt_BG";
            // Tier 4 means a full bar: the full video is used and every block blinks without meter
            // lines or labels.
            if(meterMux == 4)
            {
                videoName = "combo_prompt_BG_full";
                videoNumber = 2;
            }
            if(game.display.videoSplash(videoName, priority) == true)
            {
                string[] blockColors = {"meter_block_red", "meter_block_yellow", "meter_block_white"};
                int yPos = 615;
                if(meterMux < 4)
                {
                    game.display.splashImage("meter_lines", 132, 360, -5, 0.0f, 0, 65535, videoNumber, "meter_lines");
                    for(int i = 0; i < 18; i++)
                    {
                        int tier = i / 6;
                        if(killerCombosValue[i] > 0)
                        {
                            int theBlink = 0;
                            if(comboBarPointer == i)
                            {
                                theBlink = 2;
                            }
                            game.display.splashImage(blockColors[tier], 113, yPos, -3, 0.0f, 0, 65535, theBlink, "muxblock_" + i);
                        }
                        yPos -= 30;
                    }
                    int labelYpos = 540;
                    for(int i = 1; i < 4; i++)
                    {
                        int theBlink = 0;
                        if(i == meterMux)
                        {
                            theBlink = 2;
                        }
                        StringBuilder muxLabel = new StringBuilder(meterMuxLevel[i] + "X");
                        game.display.splashTextChunky("mux_" + i, meterColors[i], game.TCMblack, 0.0f, 8, muxLabel.ToString(), 255, labelYpos, theBlink, 0.0, 1999.0, "center");
                        labelYpos -= 180;
                    }
                }  
                else
                {
                    //video only a full button
                    for(int i = 0; i < 18; i++)
                    {
                        int tier = i / 6;
                        if(killerCombosValue[i] > 0)
                        {
                            game.display.splashImage(blockColors[tier], 113, yPos, -3, 0.0f, 0, 65535, 2, "muxblock_" + i);
                        }
                        yPos -= 30;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the bar pointer to a tier: -1 gives 0, pointers 0–16 give pointer/6 + 1, and 17 gives
    /// 4. Pointer 7 gives tier 2 and a fade step of 25. The buttons are repainted only while
    /// cash-in is enabled.
    /// </summary>
    public int checkComboBarPaintButtons()
    {
        int theMux;
        if(comboBarPointer > -1)
        {
            theMux = (comboBarPointer / 6) + 1;
            if(comboBarPointer == 17)  //last shot, jackpot
            {
                theMux = 4;
            }
        }
        else
        {
            theMux = 0;
        }
        byte fadeStep = (byte)(theMux * 10);
        fadeStep += 5; //from PWM on the 24v board, setColor doesn't setColor black
        if(actionCashInEnable == true)
        {
            rgbMode.setFade("buttons", fadeStep, true, meterColors[theMux], game.TCMblack);
        }
        return theMux;
    }

    /// <summary>
    /// When the last of the four combo slots has ended, combo_timeout is raised; returning true
    /// lets the event reach other modes.
    /// </summary>
    public bool evt_comboEnded()
    {
        if(countCombos() == 0)
        {
            game.callEvent("combo_timeout");
        }
        return true; //so the event propages 
    }

    /// <summary>
    /// Counts how many of combos 0–3 are still running, storing the count in comboCount as well as
    /// returning it.
    /// </summary>
    public int countCombos()
    {
        comboCount = 0;
        for(int i = 0; i < 4; i++)
        {
            if(game.combos[i].check() == true)
            {
                comboCount++;
            }
        }
        return comboCount;
    }

    /// <summary>
    /// Empties the bar and its total, resets the sweep, turns all 18 LEDs off from index 76 and
    /// repaints the buttons for tier 0.
    /// </summary>
    public void resetComboMeter(bool sadAnimate = false)
    {
        comboBarPointer = -1;
        pinAPI.led_disable(76, 18, true);
        for(int i = 0; i < 18; i++)
        {
            killerCombosValue[i] = 0;
        }
        meterMux = 0;
        killerCombosTotal = 0;
        game.basegamemode.comboShowTimer = 0;
        game.display.update_text("comboBar:", "COMBO BAR VALUE");
        game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));
        killerLightShowTimer = 0;
        killerSlideXpos = 17;
        checkComboBarPaintButtons();
    }

    public bool defaultComboTimers()
    {
        upRightComboTimeout = 290;
        upLeftComboTimeout = 220;
        lowRightComboTimeout = 290;
        lowLeftComboTimeout = 290;
        return true;
    }

    public void killAllCombos()
    {
        game.combos[0].end(false);
        game.combos[1].end(false);
        game.combos[2].end(false);
        game.combos[3].end(false);
    }

    //help from other modes
    public void awardFreeCombos(int howMany)
    {
        for(int i = 0; i < howMany; i ++)
        {
            if(comboBarPointer < 17)
            {
                comboBarPointer++;
                killerCombosTotal += 100000;
                killerCombosValue[comboBarPointer] = 100000;
            }
        }
        drawComboBar(false, 0);
        showComboBarSplash(true, 100);
    }

    /// <summary>
    /// Starts the six-step next-shot countdown. The slice shows the current tier's multiplier and a
    /// "5" timer, the bar blinks, and tickTimer is set halfway so the first step comes half a
    /// second later. The countdown voice setting is saved for stopNextShotScores to restore.
    /// </summary>
    public void startNextShotScores()
    {
        nextShotScores = true;
        nextShotScoresTimer = 6;
        audioHelper.playSFX("double_tap");
        audioHelper.suppressNextSFX = true;
        audioHelper.countdownVoiceSelect("narrator");
        nextShotCountdownBackup = game.countdownVoiceEnable;
        game.combomode.startSlice(325);
        game.display.sliceImage("lower_slice", 640, 520, 0, 0f, 0, 65535, 0, null, 0f);
        meterMux = checkComboBarPaintButtons();
        StringBuilder message = new StringBuilder("NEXT SHOT ");
        message.Append(meterMuxLevel[meterMux]);
        message.Append("X");
        game.display.sliceText(345, 620, 0.0f, -1, 10, "next_shot_X", "center", game.TCMblack, message.ToString(), "TCM_1", 0, 65535, false, false, false, 5);
        game.display.sliceText(935, 620, 0.0f, -1, 12, "next_shot_X_timer", "center", game.TCMblack, "5", "TCM_1", 0, 65535, true, false, false, 4);
        drawComboBar(true, 3);
        tickTimer = 25;
    }

    public void stopNextShotScores()
    {
        audioHelper.suppressNextSFX = false;
        nextShotScores = false;
        nextShotScoresTimer = 0;
        game.countdownVoiceEnable = nextShotCountdownBackup;
    }

    /// <summary>
    /// Shows the new-top-mode-score splash now if no splash is playing. Otherwise it stores the
    /// details and waits for evt_splashVideoEnded; a second call before then replaces the stored
    /// details.
    /// </summary>
    public void scoreModeBeat(string whichMode, long yourScore, string lastLoser, long loserScore) 
    {
        if(game.display.video_splash_get_current_name() == "off")
        {
            game.display.Text("IMMEDIATE MODE BEAT SCORE");
            scoreModeBeatVideo(whichMode, yourScore, lastLoser, loserScore);
        }
        else
        {
            whichModeShow = whichMode;
            yourScoreShow = yourScore;
            lastLoserShow = lastLoser;
            loserScoreShow = loserScore;
            modeScoreWaitForVideo = true;
        }
    }

    /// <summary>
    /// Details of a mode-beat splash waiting for the current splash video to end.
    /// </summary>
    string whichModeShow;
    long yourScoreShow;
    string lastLoserShow;
    long loserScoreShow;
    bool modeScoreWaitForVideo = false;
    /// <summary>
    /// Shows the waiting mode-beat splash only if no other splash has started and the trough can
    /// drain; either way the request is dropped.
    /// </summary>
    public bool evt_splashVideoEnded()
    {
        if(modeScoreWaitForVideo == true)
        {
            modeScoreWaitForVideo = false;
            if(game.display.video_splash_get_current_name() == "off" && game.trough.canDrain == true)
            {
                game.display.Text("DELAYED MODE BEAT SCORE");
                scoreModeBeatVideo(whichModeShow, yourScoreShow, lastLoserShow, loserScoreShow);
            }
        }
        return true;
    }

    /// <summary>
    /// Loads scoreBeatTimer from the settings in seconds × 50, so mode_tick takes the splash down
    /// when it runs out.
    /// </summary>
    public void scoreModeBeatVideo(string whichMode, long yourScore, string lastLoser, long loserScore)
    {
        game.display.videoSplash("statusBG");
        audioHelper.playSFX("newModeHighScore");
        game.display.splashTextFlat("mode_nameX", game.TCMoffwhite, 0.0f, 12, whichMode, 640, 88, 0, 0.0, 1999.0, "center");
        game.display.addAnimatedText(new textAnimate(game, "mode_name", "flat", 640, 88, 4, 4, "shake", "single"), "splash");
        game.display.splashTextFlat("oldhigh1", game.TCMblack, 0.0f, 12, "NEW TOP MODE SCORE!", 640, 270, 4, 0.0, 1999.0, "center");
        game.display.splashTextFlat("oldhigh2", game.TCMblack, 0.0f, 14, game.convertScore(yourScore), 640, 405, 0, 0.0, 1999.0, "center");
        game.display.splashTextFlat("oldhigh3", game.TCMblack, 0.0f, 8, "PREVIOUS TOP", 640, 550, 0, 0.0, 1999.0, "center");
        game.display.splashTextFlat("oldhigh4", game.TCMblack, 0.0f, 8, lastLoser, 80, 635, 0, 0.0, 1999.0, "left");
        game.display.splashTextFlat("oldhigh5", game.TCMblack, 0.0f, 8, game.convertScore(loserScore), 1200, 635, 0, 0.0, 1999.0, "right");
        scoreBeatTimer = game.gameplay_settings.modeScoreBeatShowFor.value;
        scoreBeatTimer *= 50;
        coilControl.coils["knocker"].pulse(coilControl.softKnockerPulse);
    }

    /// <summary>
    /// Stops the splash only while the trough can drain and only if the status splash is still the
    /// one playing.
    /// </summary>
    public void scoreModeBeatOff()
    {
        if(game.trough.canDrain == false)  //stupid overlay end before balls end up in trough
        {
            return;
        }
        if(game.display.video_splash_get_current_name() == "statusBG")
        {
            game.display.Text("SCORE MODE BEAT OFF");
            game.display.stopSplashVideo();
        }
    }

    /// <summary>
    /// Right select button. A second tap within 20 ticks starts the next-shot multiplier, if the
    /// bar has combos. With two or more scoop features it also rotates the last one to the front,
    /// so CHARACTER, MYSTERY, STORE becomes STORE, CHARACTER, MYSTERY.
    /// </summary>
    public bool sw_right_select_active()
    {
        if(game.trough.canDrain == false || game.gameStarted == false)
        {
            return false;
        }
        //need to double tap
        if(nextShotScores == false)
        {
            if(rightDoubleTapTimer > 0)
            {
                if(comboBarPointer > -1) //can't start 2x without active combos, no prompt on bar
                {
                    startNextShotScores();
                }
            }
            else
            {
                if(comboBarPointer > -1) //can't start 2x without active combos, no prompt on bar
                {
                    rightDoubleTapTimer = 20;
                }
            }
        }
        if(featureAtScoop.Count > 1 && modeProgress == true)
        {
            int theCount = featureAtScoop.Count;
            string lastFeature = featureAtScoop[theCount - 1];
            featureAtScoop.RemoveAt(theCount - 1);
            featureAtScoop.Insert(0, lastFeature);
            updateFrontScoopInserts();
            if(game.doorMode.doorModeCount < 2)
            {
                game.showTotalsMode.showLeftFrontScoopPrompt(featureAtScoop[0]);
                audioHelper.playSFX("changeScoopDoes");
            }
        }
        return true;
    }

    public bool sw_right_select_inactive()
    {
        return true;
    }

    /// <summary>
    /// Cashes in the combo bar; suppressActionCashIn blocks repeat presses until comboCashIn's
    /// delayed reset clears it.
    /// </summary>
    public bool sw_actionButton_active()
    {
        if(actionCashInEnable == false || suppressActionCashIn == true)
        {
            return true;
        }
        if(comboBarPointer > -1)
        {
            suppressActionCashIn = true;
            comboCashIn(true);
        }
        return true;
    }

    /// <summary>
    /// Arms grinder ticks at the given interval; they start counting only once grinderStart runs.
    /// </summary>
    public void grinderEnableTicks(int tickfreq)
    {
        grinderAdvanceEnable = true;
        grinderAdvanceActive = false;
        grinderAdvanceTicks = 0;
        grinderAdvanceTarget = tickfreq;
    }

    public void grinderDisableTicks()
    {
        grinderAdvanceEnable = false;
    }

    /// <summary>
    /// A confirmed divert. The coil is released, grinding starts at once or after grinderStartDelay
    /// when auto-grind is armed, and the first character mode waiting at progress 90 is started.
    /// The else-if chain starts only one mode per divert.
    /// </summary>
    public void ballDivertedAction()
    {
        coilControl.coils["meat_grinder_divert"].disable();
        game.display.Text("GRINDER DIVERTED!");
        ballInGrinder = true;
        game.callEvent("grindDiverted");   //IS USED-flip off combo for stand alone, caption theater, etc.
        if(autoGrindEnable == true && isGrinding == false)
        {
            if(grinderStartDelay > 0.0)
            {
                delaySystem.delay("grinderStartDelay", Name, grinderStartDelay, delegate()
                {
                    grinderStart();
                });
            }
            else
            {
                grinderStart();
            }
        }
        if(modeProgress == true)
        {
            if(gasStationProgress == 90)
            {
                gasStationProgress = 99;
                game.add_mode(new gasStationMode(game));
            }
            else if(gasChaseProgress == 90)
            {
                gasChaseProgress = 99;
                game.add_mode(new gasChaseMode(game));
            }
            else if(grandpaProgress == 90)
            {
                grandpaProgress = 99;
                game.add_mode(new grandpaMode(game));
            }
        }
    }

    /// <summary>
    /// Starts grinding and uses up the auto-grind arm, so another divert will not restart it until
    /// grinderOff re-arms it.
    /// </summary>
    public void grinderStart()
    {
        isGrinding = true;
        update_lamps();
        autoGrindEnable = false;
        grinderStaggerTicks = 0;
        grinderOn(grinderCurrentSpeed);
        if(grinderAdvanceEnable == true)
        {
            grinderAdvanceActive = true;
            grinderAdvanceTicks = 0;
        }
        game.callEvent("autoGrindStarted");
    }

    /// <summary>
    /// With ramp enabled, the current speed becomes the target and the whatGrindSpeed argument is
    /// not used. Non-stagger grinding plays the long sound and schedules grinderOff after the
    /// game's maximum grind time.
    /// </summary>
    public void grinderOn(int whatGrindSpeed)
    {
        if(grinderRamp == true)
        {
            grinderTargetSpeed = grinderCurrentSpeed;
            grinderRampSpeed = grinderMinStartPoint;
        }
        else
        {
            grinderCurrentSpeed = whatGrindSpeed;
            pinAPI.setServo(5, grinderCurrentSpeed);
        }
        if(grinderStagger == false)
        {
            if(grinderSFXenable == true)
            {
                audioHelper.playSFX("grindingLong", 7);  //7 is hardcoded to the Grinder SFX channel
            }
            delaySystem.delay("grinderOff", Name, game.grinderMaxGrindTimeSetting, delegate() //if a ball is on posts too long
            {
                grinderOff();
            });
        }
    }

    /// <summary>
    /// Stops grinding. With auto-restart, the diverter and auto-grind are re-armed; otherwise
    /// stagger is turned off. A fade hands the current speed to mode_tick's fade step, and
    /// otherwise the servo stops at once.
    /// </summary>
    public void grinderOff(bool updateLamps = true)
    {
        ballInGrinder = false;
        isGrinding = false;
        if(autoGrindRestart == true)
        {
            grinderDiverterEnable = true;
            autoGrindEnable = true;
        }
        else
        {
            grinderStagger = false; //this cancels to stagger off, just in case
        }
        if(updateLamps == true)
        {
            update_lamps();
        }
        if(grinderFade == true)
        {
            grinderFadeSpeed = grinderCurrentSpeed;
        }
        else
        {
            pinAPI.disableServo(5);
            grinderFadeSpeed = grinderStopPoint;
        }
    }

    /// <summary>
    /// Runs the grinder at servo value 10 with no stagger or ramp to clear a ball.
    /// sw_grind_exit_active ends the dump, and if disableOnExit is set, it also disarms the
    /// grinder.
    /// </summary>
    public void dumpGrinder(bool disableOnExit = true)
    {
        grinderDumping = true;
        disableGrinderAfterDump = disableOnExit;
        game.logicMode.grinderStagger = false;
        grinderRamp = false;
        game.logicMode.grinderOn(10);
        game.display.Text("Grinder dumping...");
    }

    /// <summary>
    /// Forced end of a dump without redrawing lamps.
    /// </summary>
    public void dumpGrinderCheck()
    {
        game.display.Text("Grinder DUMP TIMEOUT");
        game.logicMode.grinderOff(false);//don't update the lamp, game, or animation speed
        game.logicMode.isGrinding = false;
        pinAPI.disableServo(5); //ultimate shut off, just in case
        game.logicMode.grinderDumping = false;
    }

    public void grinderSpeedDefault()
    {
        grinderCurrentSpeed = grinderDefaultSpeed;
    }

    /// <summary>
    /// Arms the diverter and auto-grind for the next left ramp. The speed is an offset below
    /// grinderMinStartPoint, so a minimum of 100 with newSpeed 40 gives servo value 60. A
    /// default-constructed color selects the default grinder color.
    /// </summary>
    public void grinderEnable(int newSpeed, bool rampUp = false, bool fadeOut = false, bool restartAfter = true, Color32 color = new Color32(), bool doSound = true)
    {
        if(color.Equals(new Color32()) == true)
        {
            grinderColor = grinderColorDefault;
        }
        else
        {
            grinderColor = color;
        }
        grinderSFXenable = doSound;
        grinderCurrentSpeed = grinderMinStartPoint - newSpeed;
        grinderRamp = rampUp;
        grinderFade = fadeOut;
        autoGrindRestart = restartAfter;
        grinderDiverterEnable = true;
        autoGrindEnable = true;
        isGrinding = false;
        ballEnteredGrinder = false;
        update_lamps();
    }

    //restart only, grinder already on
    public void grinderEnableStagger(int newSpeed = 20, int staggerGapOn = 50, int staggerGapOff = 50, bool restartAfter = true, Color32 color = new Color32(), double grindDelay = 0.0)
    {
        if(color.Equals(new Color32()) == true)
        {
            grinderColor = grinderColorDefault;
        }
        else
        {
            grinderColor = color;
        }
        grinderCurrentSpeed = grinderMinStartPoint - newSpeed;
        grinderRamp = false;
        grinderFade = false;
        autoGrindRestart = restartAfter;
        grinderDiverterEnable = true;
        autoGrindEnable = true;
        isGrinding = false;
        ballEnteredGrinder = false;
        grinderStartDelay = grindDelay;
        grinderStagger = true;
        grinderStaggerTargetOn = staggerGapOn;
        grinderStaggerTargetOff = staggerGapOff;
        grinderStaggerTicks = 0;
        update_lamps();
    }

    //call this only by event, ala "meat grinder"
    public void grinderDisable()
    {
        grinderDivertNextRamp = false;
        grinderSpeedDefault();
        grinderRamp = false;
        grinderFade = false;
        grinderDiverterEnable = false;
        autoGrindEnable = false;
        grinderStagger = false;
        update_lamps();
    }

    /// <summary>
    /// Only records the divert and its speed; leftRampExit turns it into grinderEnable once the
    /// ramp ball exits. doSound is not read here.
    /// </summary>
    public void divertNextRamp(int nextSpeed, bool doSound = true)
    {
        grinderDivertNextRamp = true;
        grinderNextSpeed = nextSpeed;
    }

    /// <summary>
    /// A positive number of seconds runs the servo forward at value 10 for seconds × 50 ticks. Zero
    /// or a negative value reverses at 170, and mode_tick counts the negative timer back up before
    /// running forward again.
    /// </summary>
    public void grinderEject(int seconds = 8)
    {
        grinderEjecting = true;
        grinderEjectTimer = seconds * 50;
        if(grinderEjectTimer > 0)
        {
            pinAPI.setServo(5, 10);
            if(grinderSFXenable == true)
            {
                audioHelper.playSFX("grindingEject", 7);  //7 is hardcoded to the Grinder SFX channel
            }
        }
        else
        {
            pinAPI.setServo(5, 170);  //reverse
        }
    }

    /// <summary>
    /// Grinder exit switch. It ends any eject, stops the grinder and its safety timer, completes a
    /// dump and, if asked, the disarm after it, and pauses grinder ticks. The flag set last makes
    /// the front scoop eject the ball without an award.
    /// </summary>
    public bool sw_grind_exit_active()
    {
        if(grinderEjecting == true)
        {
            grinderEjecting = false;
            grinderEjectTimer = 0;
        }
        if(game.gameStarted == true)
        {
            audioHelper.stopSFX(7);  //7 is hardcoded to the Grinder SFX channel
            audioHelper.playSFX("grinder_exit_splat");
        }
        if(isGrinding == true || ballInGrinder == true)
        {
            game.display.Text("GRINDER EXITED");
            delaySystem.cancel_delayed("grinderOff", Name);
            grinderOff();
            game.callEvent("grindExit");  //IS USED-flip on combo? stand alone, caption theater, etc.
            update_lamps();
        }
        if(grinderDumping == true)
        {
            isGrinding = false;
            pinAPI.disableServo(5);
            grinderDumping = false;
            game.display.Text("Grinder dump complete");
        }
        if(disableGrinderAfterDump == true)
        {
            disableGrinderAfterDump = false;
            grinderDisable();
        }
        if(grinderAdvanceEnable == true)
        {
            grinderAdvanceActive = false;
            grinderAdvanceTicks = 0;
        }
        grinderExitToScoop = true;
        return true;
    }

    /// <summary>
    /// Plays the voice, or a ranged speech line when theRange is given, while scoring is enabled,
    /// or when it is not and the player has no extra balls.
    /// </summary>
    public void modeEndSpeech(string theVoice, int theRange = -1)
    {
        if(game.scoring_enabled == true)
        {
            if(theRange == -1)
            {
                audioHelper.playVoice(theVoice, false, false);
            }
            else
            {
                audioHelper.speechRange(theVoice, theRange, false, false, false);
            }
        }
        else
        {
            if(game.players[game.getCurrentPlayer() - 1].extra_balls == 0)
            {
                if(theRange == -1)
                {
                    audioHelper.playVoice(theVoice, false, false);
                }
                else
                {
                    audioHelper.speechRange(theVoice, theRange, false, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Same rule as modeEndSpeech, returned as a flag.
    /// </summary>
    public bool modeEndSpeechCheck()
    {
        bool canSpeak = false;
        if(game.scoring_enabled == true)
        {
            canSpeak = true;
        }
        else if(game.players[game.getCurrentPlayer() - 1].extra_balls == 0)
        {
            canSpeak = true;
        }
        return canSpeak;
    }

    //sally checker
    public void checkForModes()
    {
        if(theCookWins > 0)
        {
            if(hitchhikerWins > 0)
            {
                if(gasStationWins > 0)
                {
                    if(grandpaWins > 0)
                    {
                        if(leatherfaceWins > 0 && graveWins > 0)
                        {
                            if(woodsChaseWins > 0 && pamWins > 0)
                            {
                                if(kirkWins > 0 && jerryWins > 0)
                                {
                                    if(franklinWins > 0)
                                    {
                                        if(sallyWins == 0)
                                        {
                                            if(game.doorMode.addModeStart("subY_sally"))
                                            {
                                                game.showTotalsMode.addNextLit("SALLY ESCAPE", "sally_thumb", "sallyModeStartPrompt");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                } 
            }
        }
    }

    //feature at scoop complexity
    public bool unpauseSelection()
    {
        scoopSelectionPaused = false;
        update_lamps();
        return true;
    }

    public bool pauseSelection()
    {
        scoopSelectionPaused = true;
        update_lamps();
        return true;
    }

    /// <summary>
    /// Turns mode progress off, disarms the grinder, blocks door starts and door frenzy, and
    /// redraws the lamps.
    /// </summary>
    public bool progressDisable()
    {
        game.display.Text("________________________Mode progress: DISABLED");
        grinderDisable();
        modeProgress = false;
        if(game.doorMode.doorModeStartEnable == true)
        {
            game.doorMode.doorModeStartEnable = false;
        }
        if(doorFrenzyAdvanceEnable == true)
        {
            doorFrenzyAdvanceEnable = false;
        }
        update_lamps();
        return true;
    }

    /// <summary>
    /// Runs when a mode ends. During multiball it hands over to the standalone hook multiball and
    /// returns false so the previous mode is not resumed. Otherwise it restores progress, relights
    /// character select, re-arms door frenzy and the grinder, and ejects balls left in any scoop,
    /// the trap or the diverter.
    /// </summary>
    public bool progressEnable()
    {
        game.statusmode.clearInfoScreens();
        game.basegamemode.changeScoreModifier(" ");
        game.doorMode.leatherfaceStartCalibrate();
        if(game.tiltmode.tilted == true)
        {
            return true;
        }
        game.doorMode.doorScoopAutoKick = true; //reassurance while mode's on
        if(game.trough.activeBalls > 1)
        {
            game.display.Text("Mode exited with stacked MB active, starting STANDALONE HOOK MB");
            game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;//don't show mode changing
            delaySystem.cancel_delayed("resumeMode0Music", Name);
            game.callEvent("standalone_upgrade");
            return false; //does not resume previousMode
        }
        else
        {
            game.display.Text("________________________Mode progress: ENABLED");
            game.hookLockMode.hookLockPaused = false;
            modeProgress = true;
            characterSelectLit = true;
            addScoopFeature("CHARACTER");
            if(game.doorMode.doorModeStartCheck(true) == false)
            {
                doorFrenzyAdvanceEnable = true;
                game.doorMode.changeDoor("closed", true);
            }
            spinnerSoundEnable = true;
            rgbKitMode0();
            update_lamps();
            checkGrinderEnable();
            if(game.getSwitchState("left_middle_scoop") == 1)
            {
                game.display.Text("POSTMODE EJECT: left_middle_scoop");
                coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
            }
            if(game.getSwitchState("rear_door_scoop") == 1)
            {
                game.display.Text("POSTMODE EJECT: rear_door_scoop");
                coilControl.coils["rear_door_scoop"].pulse();
            }
            if(game.getSwitchState("left_front_scoop") == 1)
            {
                game.display.Text("POSTMODE EJECT: left_front_scoop");
                coilControl.coils["left_front_scoop"].pulse();
            }
            if(game.getSwitchState("right_trap_ball") == 1)
            {
                game.display.Text("POSTMODE EJECT: right_trap_ball");
                game.freezerMode.freezer_post_down(1.0);
            }
            if(game.getSwitchState("diverter_down") == 0)
            {
                game.display.Text("POSTMODE EJECT: diverter_down");
                game.hookLockMode.opengate(1.0, false);
            }
            return true;
        }
    }

    public void rgbKitMode0()
    {
        rgbMode.setAll("topper", game.TCMred);
        rgbMode.setAll("speakers", game.TCMred);
        game.logicMode.checkComboBarPaintButtons();
    }

    public bool checkProgressState()
    {
        return modeProgress;
    }

    /// <summary>
    /// At ball start, re-arms the grinder at speed 40 for a character stopped at progress 2,
    /// because evt_ball_ended disarmed any divert set on the previous ball.
    /// </summary>
    public void checkGrinderEnable()
    {
        //at ball start
        if(gasStationEnable == true)
        {
            if(gasStationProgress == 2)
            {
                grinderEnable(40, true, true, false, new Color32(), true);
            }
        }
        if(gasChaseEnable == true)
        {
            if(gasChaseProgress == 2)
            {
                grinderEnable(40, true, true, false, new Color32(), true);
            }
        }
        if(grandpaEnable == true)
        {
            if(grandpaProgress == 2)
            {
                grinderEnable(40, true, true, false, new Color32(), true);
            }
        }
    }

	/// <summary>
	/// Redraws every insert this mode owns. It does nothing outside a game or while
	/// disableInsertPaint is set, and leaves the combo bar alone while the sweep runs.
	/// </summary>
	public override bool update_lamps()
	{
        if(game.gameStarted == false)
        {
            game.display.Text("WARNING: Tried to call update_lamps() during attract mode");
            return true;
        }
        bool exBallLit = false;
        if(disableInsertPaint == true)
        {
            return true;
        }
        if(game.players[game.getCurrentPlayer() - 1].extra_ball_lit > 0)
        {
            pinAPI.blinkLight("extra_ball", game.arrowColorModeActive, 2, 1, true);
            exBallLit = true;
        }
        else
        {
            pinAPI.led_disable("extra_ball", 1, true);
        }
        game.hookLockMode.update_lamps();
        if(killerLightShowTimer == 0)
        {
    		drawComboBar(false, true);
		}
        if(playfieldModifierShotLit == true)
        {
            game.arrows[22].rainbowOn();
        }
        else
        {
            game.arrows[22].rainbowOff();
        }
        if(game.doorMode.doorModeStartEnable == false)
        {
            if(modeProgress == true)
            {
                // The door arrow color follows progress against wins: below wins + 1 it is the
                // first progress color, at wins + 1 the second, and at wins + 2 mode-active.
                if(doorFrenzyAdvanceEnable == true)
                {
                    if(doorFrenzyProgress == doorFrenzyWins + 2)
                    {
                        pinAPI.pulseLight("door_arrow", game.arrowColorModeActive, 1, true);
                    }
                    if(doorFrenzyProgress == doorFrenzyWins + 1)
                    {
                        pinAPI.pulseLight("door_arrow", game.arrowColorProgress2, 1, true);
                    }
                    if(doorFrenzyProgress < doorFrenzyWins + 1)
                    {
                        pinAPI.pulseLight("door_arrow", game.arrowColorProgress1, 1, true);
                    }
                }
                else
                {
                    pinAPI.led_disable("door_arrow", 1, true);
                }
            }
        }
        // The grind lamp is solid while grinding, pulses while armed and waiting, and is off
        // otherwise.
        if(autoGrindEnable == true && grinderDiverterEnable == true)
        {
            if(isGrinding == true)
            {
                pinAPI.led_color("grind_lamp", grinderColor, 1, true);
            }
            else
            {
                pinAPI.pulseLight("grind_lamp", grinderColor, 2, true);
            }
        }
        else
        {
            pinAPI.led_disable("grind_lamp", 1, true);
        }
        updateFrontScoopInserts();
        updateLeftOrbitInserts();
        // The shared gas station insert is cleared once, then both gas calls run with erasing
        // turned off, so whichever of the two is enabled paints it.
        pinAPI.led_disable("gas_station", 1, true); //non-replacing
        drawInsertProgress("gas_station", gasStationEnable, gasStationProgress, false, false, false);
        drawInsertProgressBlue("gas_station", gasChaseEnable, gasChaseProgress, false, false);
        drawInsertProgress("grandpa", grandpaEnable, grandpaProgress);
        drawInsertProgress("right_ramp_2_leatherface", leatherfaceEnable, leatherfaceProgress, exBallLit);
        drawInsertProgress("right_orbit_grave", graveEnable, graveProgress);
        drawInsertProgress("right_woods_chase", woodsChaseEnable, woodsChaseProgress);
        // Wizard inserts: 0 shows solid if that mode has been won and off if not, 1 blinks and 2
        // pulses.
        switch(jerryActive)
        {
            case 0:
                if(jerryWins > 0)
                {
                    pinAPI.led_color("jerry_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("jerry_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("jerry_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("jerry_wizard", game.arrowColorModeActive, 1, true);
                break;
            default:
                break;
        }
        switch(kirkActive)
        {
            case 0:
                if(kirkWins > 0)
                {
                    pinAPI.led_color("kirk_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("kirk_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("kirk_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("kirk_wizard", game.arrowColorModeActive, 1, true);
                break;
            default:
                break;
        }
        switch(pamActive)
        {
            case 0:
                if(pamWins > 0)
                {
                    pinAPI.led_color("pam_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("pam_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("pam_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("pam_wizard", game.arrowColorModeActive, 1, true);
                break;
            default:
                break;
        }
        switch(franklinActive)
        {
            case 0:
                if(franklinWins > 0)
                {
                    pinAPI.led_color("franklin_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("franklin_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("franklin_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("franklin_wizard", game.arrowColorModeActive, 1, true);
                break;
            default:
                break;
        }
        switch(sallyActive)
        {
            case 0:
                if(sallyWins > 0)
                {
                    pinAPI.led_color("sally_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("sally_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("sally_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("sally_wizard", game.arrowColorModeActive, 1, true);
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// The scoop feature at the front blinks, other lit features are drawn dim, and everything is
    /// dim while selection is paused; a store at 99 stays solid. An empty list turns all three off.
    /// </summary>
    public void updateFrontScoopInserts()
    {
        if(featureAtScoop.Count == 0)
        {
            pinAPI.led_disable("shop_light", 1, true);
            pinAPI.led_disable("mystery_scoop", 1, true);
            pinAPI.led_disable("charSelect", 1, true);
            return;
        }
        switch(storeIsLit)
        {
            case 0:
            {
                pinAPI.led_disable("shop_light", 1, true);
                break;
            }
            case 1:
            {
                if(scoopSelectionPaused == false)
                {
                    if(featureAtScoop[0] == "STORE")
                    {
                        pinAPI.blinkLight("shop_light", game.arrowColorModeActive, 4, 1, true);
                    }
                    else
                    {
                        dimModeProgress("shop_light", game.arrowColorModeActive);
                    }
                }
                else
                {
                    dimModeProgress("shop_light", game.arrowColorModeActive);
                }
                break;
            }
            case 99:
            {
                pinAPI.led_color("shop_light", game.arrowColorModeActive, 1, true);
                break;
            }
            default:
                break;
        }
        if(characterSelectLit == true)
        {
            if(scoopSelectionPaused == false)
            {
                if(featureAtScoop[0] == "CHARACTER")
                {
                    pinAPI.blinkLight("charSelect", game.arrowColorModeActive, 4, 1, true);
                }
                else
                {
                    dimModeProgress("charSelect", game.arrowColorModeActive);
                }
            }
            else
            {
                dimModeProgress("charSelect", game.arrowColorModeActive);
            }
        }
        else
        {
            pinAPI.led_disable("charSelect", 1, true);
        }
        if(game.rolloverMode.mysteryLit == true)
        {
            if(scoopSelectionPaused == false)
            {
                if(featureAtScoop[0] == "MYSTERY")
                {
                    pinAPI.blinkLight("mystery_scoop", game.arrowColorModeActive, 4, 1, true);
                }
                else
                {
                    dimModeProgress("mystery_scoop", game.arrowColorModeActive);
                }
            }
            else
            {
                dimModeProgress("mystery_scoop", game.arrowColorModeActive);
            }
        }
        else
        {
            pinAPI.led_disable("mystery_scoop", 1, true);
        }
    }

    //update methods
    public void updateLeftOrbitInserts()
    {
        if(middleLeftScoopEject == false)
        {
            drawInsertProgress("hitchhiker", hitchhikerEnable, hitchhikerProgress);
            drawInsertProgress("the_cook", theCookEnable, theCookProgress);
            drawInsertProgress("super_spinner", superSpinner, 2);
            if(superSpinnerMask == false)
            {
                if(superSpinner == true)
                {
                    pinAPI.blinkLight("super_spinner", game.arrowOrange, 1, 1, true);
                }
                else
                {
                    pinAPI.led_disable("super_spinner", 1, true);
                }
            }
        }
    }

    /// <summary>
    /// Redraws the base display after 0.25 s, after the progress splash has started.
    /// </summary>
    public void bgDisplayUpdate()
    {
        delaySystem.delay("updateInBackground", Name, 0.25, delegate()
        {
            game.basegamemode.evt_update_display();
        });
    }

    //draw left ramp progress (full insert + mode probably, maybe less if in a mode?)
    public void drawInsertProgress(string whatLight, bool whatEnable, int whatProgress, bool isAdvanceOverridden0 = false, bool isAdvanceOverridden1 = false, bool eraseIfNone = true)
    {
        if(whatEnable == true)
        {
            if(modeProgress == false || isAdvanceOverridden0 == true || isAdvanceOverridden1 == true)
            {
                switch(whatProgress)
                {
                    case 0:
                        dimModeProgress(whatLight, game.arrowColorProgress1);
                        break;
                    case 1:
                        dimModeProgress(whatLight, game.arrowColorProgress2);
                        break;
                    case 2:
                        dimModeProgress(whatLight, game.arrowColorModeActive);
                        break;
                    case 3:
                    case 99:
                        dimModeProgress(whatLight, game.arrowColorModeActive);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch(whatProgress)
                {
                    case 0:
                        pinAPI.pulseLight(whatLight, game.arrowColorProgress1, 1, true);
                        break;
                    case 1:
                        pinAPI.pulseLight(whatLight, game.arrowColorProgress2, 1, true);
                        break;
                    case 2:
                        pinAPI.pulseLight(whatLight, game.arrowColorModeActive, 1, true);
                        break;
                    case 3:
                    case 99:
                        pinAPI.led_color(whatLight, game.arrowColorModeActive, 1, true);
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            if(whatProgress == 99)
            {
                pinAPI.led_color(whatLight, game.arrowColorModeActive, 1, true);
            }
            else
            {
                if(eraseIfNone == true)
                {
                    pinAPI.led_disable(whatLight, 1, true);
                }
            }
        }
    }

    /// <summary>
    /// Same mapping as drawInsertProgress, with three fixed blues and a single override flag.
    /// </summary>
    public void drawInsertProgressBlue(string whatLight, bool whatEnable, int whatProgress, bool isAdvanceOverridden = false, bool eraseIfNone = true)
    {
        if(whatEnable == true)
        {
            if(modeProgress == false || isAdvanceOverridden == true)
            {
                switch(whatProgress)
                {
                    case 0:
                        dimModeProgress(whatLight, new Color32(0,0,200, 255));
                        break;
                    case 1:
                        dimModeProgress(whatLight, new Color32(20,20,255, 255));
                        break;
                    case 2:
                        dimModeProgress(whatLight, new Color32(60,60,255, 255));
                        break;
                    case 3:
                    case 99:
                        dimModeProgress(whatLight, new Color32(60,60,255, 255));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch(whatProgress)
                {
                    case 0:
                        pinAPI.pulseLight(whatLight, new Color32(0, 0,200, 255), 1, true);
                        break;
                    case 1:
                        pinAPI.pulseLight(whatLight, new Color32(20,20,255, 255), 1, true);
                        break;
                    case 2:
                        pinAPI.pulseLight(whatLight, new Color32(60,60,255, 255), 1, true);
                        break;
                    case 3:
                    case 99:
                        pinAPI.led_color(whatLight, new Color32(60,60,255, 255), 1, true);
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            if(whatProgress == 99)
            {
                pinAPI.led_color(whatLight, new Color32(60,60,255, 255), 1, true);
            }
            else
            {
                if(eraseIfNone == true)
                {
                    pinAPI.led_disable(whatLight, 1, true);
                }
            }
        }
    }

    /// <summary>
    /// Integer-divides red, green and blue by the divisor and leaves alpha; dividing by 7 turns 255
    /// into 36.
    /// </summary>
    public Color32 dimColor(Color32 theColorToDim, byte theDivisor)
    {
        theColorToDim.r /= theDivisor;
        theColorToDim.g /= theDivisor;
        theColorToDim.b /= theDivisor;
        return theColorToDim;
    }

	public void dimModeProgress(byte whatLight, Color32 theColorToDim, byte theDivisor)
    {
        theColorToDim.r /= theDivisor;
        theColorToDim.g /= theDivisor;
        theColorToDim.b /= theDivisor;
        pinAPI.led_color(whatLight, theColorToDim, 1, true);
    }

    /// <summary>
    /// Draws the light at one-seventh brightness, the dim look used for waiting features and paused
    /// progress.
    /// </summary>
    public void dimModeProgress(string whatLight, Color32 theColorToDim)
    {
        theColorToDim.r /= 7;
        theColorToDim.g /= 7;
        theColorToDim.b /= 7;
        pinAPI.led_color(whatLight, theColorToDim, 1, true);
    }

    /// <summary>
    /// Redraws the display if progress is on, and restarts the servo if grinding was in progress.
    /// </summary>
    public bool evt_resume_game()
    {
        if(modeProgress == true)
        {
            game.basegamemode.evt_update_display();
        }
        if(isGrinding == true)
        {
            grinderOn(grinderCurrentSpeed);
        }
        return true;
    }

    /// <summary>
    /// Three-stage shutdown, one second apart. The first stage fades audio and darkens the topper
    /// and apron, the second turns off the GI and buttons, and the third stops every light, LED and
    /// speaker light. Each later stage raises its own event, and the tilt is suppressed for the
    /// whole sequence.
    /// </summary>
    public void shutdown_start(string video = null)
    {
        if(video != null)
        {
            game.display.videoSplash(video);
        }
        audioHelper.fadeAmbienceChannelOut(1.0f);
        audioHelper.fadeMusicChannelOut(1.0f);
        game.doorMode.leatherfaceShowTurnStart(-30);
        apronControl(false);
        rgbMode.setAll("topper", game.TCMblack);
        audioHelper.playSFX("shutdown_1");
        delaySystem.delay("shutdown_2", Name, 1.0, delegate()
        {
            shutdown_2();
        });
        game.tiltmode.setTiltSuppress(true);
    }

    public void shutdown_2()
    {
        giBinaryControl(false);
        rgbMode.setAll("buttons", game.TCMblack);
        audioHelper.playSFX("shutdown_1");
        delaySystem.delay("shutdown_3", Name, 1.0, delegate()
        {
            shutdown_3();
        });
        game.callEvent("shutdown_2");
    }

    public void shutdown_3()
    {
        lightShowManager.stop_all();
        pinAPI.set_all_leds(0, 0, 0);
        rgbMode.setAll("speakers", game.TCMblack);
        game.display.videoSplash("blackVideo");
        audioHelper.playSFX("shutdown_1");
        delaySystem.delay("shutdown_done", Name, 1.0, delegate()
        {
            shutdown_done();
        });
        game.callEvent("shutdown_3");
    }

    public void shutdown_done()
    {
        game.callEvent("shutdown_complete");
    }

    //apron control
    public void apronFlash(double time)
    {
        if(apronFlashActive == true)
        {
            return;
        }
        apronFlashActive = true;
        apronFlashValue = (byte)(game.apronBrightness + 127);
        apronFlashTarget = game.apronBrightness;
        time *= 50;
        flashDecPerTick = (127 / (int)time);
        pinAPI.setGI(24, (byte)apronFlashValue);
    }

    /// <summary>
    /// Dims the apron to 0 over at most two seconds, in steps of 127 / ticks; two seconds is 100
    /// ticks, so it falls 1 per tick.
    /// </summary>
    public void apronDim(double time)
    {
        if(apronFlashActive == true)
        {
            return;
        }
        if(time > 2.0)
        {
            time = 2.0;
        }
        apronFlashActive = true;
        apronFlashValue = (byte)(game.apronBrightness);
        apronFlashTarget = 0;
        time *= 50;
        flashDecPerTick = (127 / (int)time);
        pinAPI.setGI(24, (byte)apronFlashValue);
    }

    /// <summary>
    /// Sets the apron light (GI 24) to the game's brightness or to 0.
    /// </summary>
    public void apronControl(bool state)
    {
        if(state == true)
        {
            pinAPI.setGI(24, (byte)game.apronBrightness);
        }
        else
        {
            pinAPI.setGI(24, 0);
        }
    }

    //logic to play in the tick
    public void giLogic()
    {
        if(giState == "on" || giState == "off")
        {
            return;
        }
        switch(giState)
        {
            case "flash":
            {
                // The flash cycle lights at giFlashTimerOn (speed × 2) and goes dark at
                // giFlashTimerOff (speed), so speed 5 gives 5 ticks on and 5 ticks off. With the
                // apron option, the apron lights while the GI is dark and the reverse.
                giFlashTimer++;
                if(giFlashTimer == giFlashTimerOff)
                {
                    pinAPI.setGI(25, 0);
                    if(giFlashWithApron == true)
                    {
                        apronControl(true);
                    }
                }
                if(giFlashTimer == giFlashTimerOn)
                {
                    pinAPI.setGI(25, (byte)giEffectLevel);
                    if(giFlashWithApron == true)
                    {
                        apronControl(false);
                    }
                    giFlashTimer = 0;
                }
                giDuration--;
                // When the flash ends, a done level of -1 turns into a fade; any other level is
                // set as static on or off.
                if(giDuration == 0)
                {
                    if(giDoneLevel == -1)
                    {
                        giState = "fade";
                        if(giFlashWithApron == true)
                        {
                            apronControl(true);
                        }
                        break;
                    }
                    else
                    {
                        giLevel = giDoneLevel;
                        pinAPI.setGI(25, (byte)giLevel);
                        giFlashWithApron = false;
                        if(giLevel == 0)
                        {
                            giState = "off";
                        }
                        else
                        {
                            giState = "on";
                        }
                    }
                } 
                break;
            }
            case "fade":
            {
                //a to b fade
                if(giFadeDir == true)
                {
                    giLevel += giFadeSpeed;
                    if(giLevel >= giEffectLevel)
                    {
                        giFadeDir = false;
                        giLevel = giEffectLevel;
                    }
                }
                else
                {
                    giLevel -= giFadeSpeed;
                    if(giLevel <= 0)
                    {
                        giFadeDir = true;
                        giLevel = 0;
                        //light show relies on the full GI off for alarm
                        if(giFadeOneShot == true) 
                        {
                            giFadeOneShot = false;
                            giState = "off";
                        }
                    }
                }
                pinAPI.setGI(25, (byte)giLevel);
                // A duration of -1 (or 0 when arriving from a flash) never reaches this branch's
                // end, so the fade runs until another call changes giState.
                if(giDuration > 0)
                {
                    giDuration--;
                    if(giDuration == 0)
                    {
                        giLevel = giDoneLevel;
                        pinAPI.setGI(25, (byte)giLevel);
                        if(giLevel == 0)
                        {
                            giState = "off";
                        }
                        else
                        {
                            giState = "on";
                        }
                    }
                }
                break;
            }
            default:
                break;
        }
    }

    /// <summary>
    /// Turns the playfield GI fully on (255) or off.
    /// </summary>
    public void giBinaryControl(bool state)
    {
        if(state == true)
        {
            giLevel = 255;
            pinAPI.setGI(25, 255);
            giState = "on";
        }
        else
        {
            giLevel = 0;
            pinAPI.setGI(25, 0);
            giState = "off";
        }
    }

    /// <summary>
    /// Sets a static GI level; 0 counts as off.
    /// </summary>
    public void giSetBrightness(int level)
    {
        giLevel = level;
        pinAPI.setGI(25, (byte)giLevel);
        if(giLevel == 0)
        {
            giState = "off";
        }
        else
        {
            giState = "on";
        }
    }

    //stopped state to play game status and lightshow overide
    public void giFade(int speed, int bright, double durationSeconds = -1, int doneLevel = 255, bool oneShot = false)
    {
        giFadeSpeed = speed;
        giFadeDir = false; //must always be false for range self flip in "fade"
        giEffectLevel = bright;
        giLevel = bright; //start high
        giDoneLevel = doneLevel;
        giState = "fade";
        if(durationSeconds < 0)
        {
            giDuration = -1;
        }
        else
        {
            giDuration = (int)(durationSeconds * 50);
        }
    }

    /// <summary>
    /// Starts a flash. The speed is kept at least 1, the timer is primed one tick before "on" so
    /// the first tick lights, and the duration is converted to ticks.
    /// </summary>
    public void giFlash(int speed, int bright, double durationSeconds = 1.0, int doneLevel = 255, bool withApron = false)
    {
        if(speed < 1)
        {
            speed = 1;
        }
        giEffectLevel = bright;
        giDoneLevel = doneLevel;
        giFlashTimerOff = speed;
        giFlashTimerOn = speed * 2;
        giFlashTimer = giFlashTimerOn - 1;
        giState = "flash";
        giDuration = (int)(durationSeconds * 50);
        giFlashWithApron = withApron;
    }

    public void speakerState()
    {
    }
}
