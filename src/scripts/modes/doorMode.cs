using System;
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// The door at the back of the playfield and what sits behind it: the door gate (servo 6), the rear
/// scoop behind it (switch 24, coil rear_door_scoop), the door opto (51), the magnet in front of it
/// (coil magnet, switch magnet_check 55) and the spinning Leatherface (servo 3, home switch 59).
/// It also keeps the queue of story modes the door starts ("DOOR STARTS ...").
///
/// doorState: the queue, one bit per id, bit = letter after "sub" - 'A' (subA_grave = bit 0,
///            subY_sally = bit 24). logicMode saves it per player at ball end and restores it at ball start.
/// doorPosition: 0 = open, 1 = closed (the logical position; doorManual moves the servo without it).
///</summary>
public class doorMode : Mode
{
    public pinballController game;
    public bool doorScoopAutoKick = true;
    public int doorPosition = 1;
    public int doorState;
    public bool stickyBallPossible;

    // queue ids in letter order, with the names the LCD shows under "DOOR STARTS"
    static readonly string[] doorIds = { "subA_grave", "subB_hitch", "subC_woods", "subD_leatherface", "subE_cook", "subI_dinner",
                                         "subJ_dummydoor", "subS_kirk", "subT_pam", "subU_jerry", "subV_franklin", "subY_sally" };
    static readonly string[] doorNames = { "GRAVE ROBBING", "HITCHHIKER", "WOODS CHASE", "LEATHERFACE", "THE COOK", "DINNER",
                                           "DOOR FRENZY", "KIRK", "PAM", "JERRY SEARCH", "FRANKLIN", "SALLY ESCAPE" };
    int doorSelect;             // which queued mode the door starts, cycled with right_select
    bool startEnable;

    // scoop
    bool rearScoopWait4Eject;
    bool scoopClearedSinceKick;

    // servos
    int doorOpenAngle;
    int doorClosedAngle;
    int lfCW;
    int lfStopped;
    int lfCCW;

    // magnet capture ("mist"): 0 = idle, 1 = waiting for the ball, 2 = holding it
    int captureState;
    double captureSeconds;

    // Leatherface, tracked by time: lfAngle in degrees clockwise from the home switch
    const int LF_IDLE = 0, LF_SPIN = 1, LF_HOME = 2, LF_MOVE = 3, LF_CALIBRATE = 4;
    const float LF_REST = 180f;     // facing the playfield
    int lfState;
    int lfDir;                      // +1 clockwise, -1 counter-clockwise, 0 stopped
    float lfAngle = LF_REST;
    float lfTarget;
    float lfSpinStart;
    float lfTravel;                 // degrees turned in the current spin / search
    int lfTurns;
    int lfPasses;
    bool lfSawHome;
    int lfTicks;
    int lfCalTicks;
    float lfTicksPerTurn = 100f;    // one turn at the MoveMin speed, measured by leatherfaceStartCalibrate
    bool lfCalibrated;
    bool lfSpinDoneEvent;
    float lfAfterHome = -1f;
    List<int> sentryPending = new List<int>();
    List<int> sentryPositions = new List<int>();
    bool sentryActive;
    int sentryIndex;
    int sentryDwell;
    int sentryTicks;
    float showBase = LF_REST;
    int showStep = 30;
    bool showToggle;

    // door advance text sliding off the LCD
    int advX;
    int advEndX;
    int advDir;
    int advWait = -1;

    public doorMode(pinballController game) : base(game, 100, "doorMode", "game")
    {
        this.game = game;
        getDoorServoSettings();
        doorScoopAutoKick = true;
        doorPosition = 1;
    }

    //------------------------------------------------------------
    // QUEUE OF DOOR MODES
    //------------------------------------------------------------
    public int doorModeCount
    {
        get
        {
            int n = 0;
            foreach (string id in doorIds)
            {
                if ((doorState & doorBit(id)) != 0) n++;
            }
            return n;
        }
    }

    public int stickyBallsTimeout
    {
        get { return (int)game.gameplay_settings.stickyBallTimeoutSeconds.value; }
    }

    // true: the door is open and the scoop starts the current queued mode
    public bool doorModeStartEnable
    {
        get { return startEnable; }
        set
        {
            if (startEnable && !value)
            {
                pinAPI.led_disable("door_arrow", 1, true);
                pinAPI.led_disable("door_mode_square", 1, true);
            }
            startEnable = value;
        }
    }

    static int doorBit(string id)
    {
        if (Array.IndexOf(doorIds, id) < 0) return 0;
        return 1 << (id[3] - 'A');
    }

    // PAM and Door Frenzy have no mode class: they stay queued but start nothing
    static bool hasClass(string id)
    {
        return id != "subT_pam" && id != "subJ_dummydoor";
    }

    // the queued ids, those that start a mode first, each group in letter order
    List<string> queuedIds()
    {
        List<string> q = new List<string>();
        foreach (bool startable in new bool[] { true, false })
        {
            foreach (string id in doorIds)
            {
                if ((doorState & doorBit(id)) != 0 && hasClass(id) == startable) q.Add(id);
            }
        }
        return q;
    }

    string currentId()
    {
        List<string> q = queuedIds();
        if (q.Count == 0) return null;
        return q[doorSelect % q.Count];
    }

    public bool addModeStart(string id)
    {
        int bit = doorBit(id);
        if (bit == 0)
        {
            game.display.Text("DOOR MODE: UNKNOWN MODE " + id);
            return false;
        }
        if ((doorState & bit) != 0) return false;
        doorState |= bit;
        game.display.Text("DOOR MODE QUEUED: " + id);
        if (id == "subJ_dummydoor")
        {
            game.lightShows.doorDummyHit_last.play(2, false);
        }
        if (game.gameStarted && game.logicMode.modeProgress)
        {
            doorModeStartCheck(true);
        }
        return true;
    }

    public void removeModeStart(string id)
    {
        doorState &= ~doorBit(id);
    }

    public bool doorModeCheckFor(string id)
    {
        int bit = doorBit(id);
        return bit != 0 && (doorState & bit) != 0;
    }

    public string doorModeGetCurrent()
    {
        string id = currentId();
        return id == null ? null : doorNames[Array.IndexOf(doorIds, id)];
    }

    // a mode is queued: open the door, light it and let the scoop start it; announce redraws the LCD
    public bool doorModeStartCheck(bool announce)
    {
        if (doorModeCount == 0)
        {
            doorModeStartEnable = false;
            return false;
        }
        doorModeStartEnable = true;
        changeDoor("open", true);
        pinAPI.blinkLight("door_arrow", game.arrowColorModeActive, 2, 1, true);
        pinAPI.pulseLight("door_mode_square", game.arrowColorModeActive, 1, true);
        if (announce)
        {
            game.logicMode.bgDisplayUpdate();
        }
        return true;
    }

    bool startDoorMode(string id)
    {
        Mode m = null;
        switch (id)
        {
            case "subA_grave": m = new graveMode(game); break;
            case "subB_hitch": m = new hitchhikerMode(game); break;
            case "subC_woods": m = new woodsChaseMode(game); break;
            case "subD_leatherface": m = new leatherfaceMode(game); break;
            case "subE_cook": m = new cookMode(game); break;
            case "subI_dinner": m = new dinnerMode(game); break;
            case "subS_kirk": m = new kirkMode(game); break;
            case "subU_jerry": m = new jerryMode(game); break;
            case "subV_franklin": m = new franklinMode(game); break;
            case "subY_sally": m = new sallyMode(game); break;
        }
        if (m == null) return false;
        game.display.Text("DOOR MODE START: " + id);
        game.add_mode(m);
        return true;
    }

    // more than one mode queued: the right button picks which one the door starts
    public bool sw_right_select_active()
    {
        if (!game.gameStarted || !doorModeStartEnable || doorModeCount < 2)
        {
            return true;
        }
        doorSelect = (doorSelect + 1) % doorModeCount;
        audioHelper.playSFX("changeScoopDoes");
        game.logicMode.bgDisplayUpdate();
        return true;
    }

    public void ballStartedCalledFromLogicMode()
    {
        delaySystem.cancel_delayed_mode(Name);
        rearScoopWait4Eject = false;
        captureState = 0;
        magnetOff();
        sentryActive = false;
        sentryPending.Clear();
        lfSpinDoneEvent = false;
        doorModeStartEnable = false;
        doorSelect = 0;
        advWait = -1;
    }

    public override void reset()
    {
        ballStartedCalledFromLogicMode();
        doorState = 0;
        doorScoopAutoKick = true;
        lfAfterHome = -1f;
        lfStop();
    }

    //------------------------------------------------------------
    // REAR DOOR SCOOP
    //------------------------------------------------------------
    public bool sw_rear_door_scoop_active()
    {
        if (game.gameStarted == false)
        {
            return true;
        }
        if (rearScoopWait4Eject == true)
        {
            return true;
        }
        if (game.tiltmode.tilted == true)
        {
            delaySystem.delay("eject_rear_scoopTILT", Name, 1.0, delegate ()
            {
                coilControl.coils["rear_door_scoop"].pulse();
            });
            return true;
        }
        stickyBallPossible = false;
        string id = currentId();
        if (doorModeStartEnable && game.logicMode.modeProgress && id != null && hasClass(id))
        {
            if (startDoorMode(id))
            {
                return true;
            }
        }
        // the handlers of mode_door_scoop read doorScoopAutoKick and may change it: decide first
        bool autoKick = doorScoopAutoKick;
        game.logicMode.standardShotCheck(10);
        game.callEvent("mode_door_scoop");
        if (autoKick)
        {
            rearScoopTimer(1.0, true, false);
        }
        return true;
    }

    public bool sw_rear_door_scoop_inactive()
    {
        scoopClearedSinceKick = true;
        return true;
    }

    // hold the ball, warn, then kick it; autoKickAfter hands the scoop back to auto kicking; callback after the kick
    public void rearScoopTimer(double seconds, bool riskySave = true, bool autoKickAfter = true, Delegate callback = null)
    {
        rearScoopWait4Eject = true;
        delaySystem.delay("rear_scoop_warning", Name, seconds - 0.7, delegate ()
        {
            audioHelper.playSFX("front_scoop_warning");
        });
        delaySystem.delay("rear_scoop_eject", Name, seconds, delegate ()
        {
            if (riskySave)
            {
                game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time);
            }
            eject_scoop_rear();
            if (autoKickAfter)
            {
                doorScoopAutoKick = true;
            }
            if (callback != null)
            {
                callback.DynamicInvoke();
            }
        });
    }

    public void eject_scoop_rear()
    {
        game.lightShows.doorEject.play(2, false);
        coilControl.coils["rear_door_scoop"].pulse();
        audioHelper.playSFX("front_scoop_eject");
        scoopClearedSinceKick = false;
        delaySystem.delay("rear_scoop_ejected", Name, 0.25, delegate ()
        {
            rearScoopWait4Eject = false;
        });
        // the same ball still sits there after a second: kick once more
        delaySystem.delay("rear_scoop_recheck", Name, 1.0, delegate ()
        {
            if (!scoopClearedSinceKick && game.getSwitchState("rear_door_scoop") == 1)
            {
                coilControl.coils["rear_door_scoop"].pulse();
            }
        });
    }

    //------------------------------------------------------------
    // DOOR
    //------------------------------------------------------------
    public void changeDoor(string position, bool force = false)
    {
        int newPosition;
        switch (position)
        {
            case "open": newPosition = 0; break;
            case "close":
            case "closed": newPosition = 1; break;
            default:
                game.display.Text("DOOR: UNKNOWN POSITION " + position);
                return;
        }
        if (newPosition == doorPosition && !force)
        {
            return;
        }
        doorPosition = newPosition;
        updateDoor();
    }

    // move the door without changing doorPosition (ball search); updateDoor puts it back
    public void doorManual(string position)
    {
        switch (position)
        {
            case "open": pinAPI.setServo(6, doorOpenAngle); break;
            case "close":
            case "closed": pinAPI.setServo(6, doorClosedAngle); break;
            case "half": pinAPI.setServo(6, (doorOpenAngle + doorClosedAngle) / 2); break;
        }
    }

    public void updateDoor()
    {
        pinAPI.setServo(6, doorPosition == 0 ? doorOpenAngle : doorClosedAngle);
    }

    // crack the door open and let it fall back after the given seconds
    public void doorPartialOpen(double seconds)
    {
        doorManual("half");
        delaySystem.delay("door_partial_close", Name, seconds, delegate ()
        {
            updateDoor();
        });
    }

    public bool sw_door_opto_active()
    {
        if (game.gameStarted && !game.tiltmode.tilted && doorPosition == 1)
        {
            game.callEvent("doorKnocked");
        }
        return true;
    }

    // the progress text logicMode just drew at startX slides off to endX (right: to the right)
    public void doorAdvanceAnimation(int endX, bool right, int startX)
    {
        advX = startX;
        advEndX = endX;
        advDir = right ? 1 : -1;
        advWait = 40;
    }

    void advanceAnimationTick()
    {
        if (advWait < 0) return;
        if (advWait > 0)
        {
            advWait--;
            return;
        }
        advX += advDir * 40;
        if ((advDir > 0 && advX >= advEndX) || (advDir < 0 && advX <= advEndX))
        {
            advX = advEndX;
            advWait = -1;
        }
        game.display.update_splash_text_pos("doorModeAdvance", advX, 525);
    }

    public void getDoorServoSettings()
    {
        doorOpenAngle = (int)game.servo_settings.doorOpen.value;
        doorClosedAngle = (int)game.servo_settings.doorClosed.value;
        lfCW = (int)game.servo_settings.leatherfaceMoveMinCW.value;
        lfStopped = (int)game.servo_settings.leatherfaceStopped.value;
        lfCCW = (int)game.servo_settings.leatherfaceMoveMinCCW.value;
    }

    //------------------------------------------------------------
    // MAGNET
    //------------------------------------------------------------
    void magnetOn(double holdSeconds)
    {
        coil magnet = coilControl.coils["magnet"];
        magnet.configureCoil(magnet.mainPulse, coilControl.magnetCatchDuty, (int)(holdSeconds * 1000), coilControl.magnetHoldDuty);
        magnet.pulse();
        stickyBallPossible = true;
    }

    void magnetOff()
    {
        delaySystem.cancel_delayed("magnet_release", Name);
        coilControl.coils["magnet"].disable();
        stickyBallPossible = false;
    }

    // catch the ball at the door and hold it door_sling_hold_time (+ door_sling_adjust x 10 ms), then let it roll in
    public void magnaDoorSling()
    {
        cancelCapture();
        double hold = Math.Max(0.1, (double)game.gameplay_settings.door_sling_hold_time.value + (int)game.gameplay_settings.door_sling_adjust.value * 0.01);
        magnetOn(hold);
        delaySystem.delay("magnet_release", Name, hold, delegate ()
        {
            magnetOff();
        });
    }

    // one catch pulse without a hold: the ball is flung off the magnet
    public void magnaSlingSimple()
    {
        coil magnet = coilControl.coils["magnet"];
        magnet.configureCoil(magnet.mainPulse, coilControl.magnetCatchDuty, 0, 0);
        magnet.pulse();
    }

    public void closeDoorSling()
    {
        magnetOff();
        changeDoor("closed");
    }

    // magnet on for the given seconds; the ball on magnet_check in that time is held as long again,
    // then mistTimeOut (the mode slings it through the door), else magnetCaptureFAIL
    public void attemptMagnetCapture(float seconds)
    {
        if (captureState != 0)
        {
            return;
        }
        captureState = 1;
        captureSeconds = seconds;
        magnetOn(seconds);
        game.lightShows.doorMistHitPrompt.play(2, false);
        delaySystem.delay("magnet_capture_window", Name, seconds, delegate ()
        {
            captureState = 0;
            magnetOff();
            game.lightShows.doorMistFailRelease.play(2, false);
            game.callEvent("magnetCaptureFAIL");
        });
        if (game.getSwitchState("magnet_check") == 1)
        {
            magnetCaptured();
        }
    }

    void magnetCaptured()
    {
        delaySystem.cancel_delayed("magnet_capture_window", Name);
        captureState = 2;
        magnetOn(captureSeconds + 1.0);
        game.lightShows.doorMistSplit.play(2, false);
        game.callEvent("magnetCaptureOK");
        delaySystem.delay("magnet_capture_hold", Name, captureSeconds, delegate ()
        {
            captureState = 0;
            game.callEvent("mistTimeOut");
            // nobody slings it within a second: let it go
            delaySystem.delay("magnet_release", Name, 1.0, delegate ()
            {
                magnetOff();
            });
        });
    }

    void cancelCapture()
    {
        delaySystem.cancel_delayed("magnet_capture_window", Name);
        delaySystem.cancel_delayed("magnet_capture_hold", Name);
        captureState = 0;
    }

    public bool sw_magnet_check_active()
    {
        if (game.gameStarted && captureState == 1)
        {
            magnetCaptured();
        }
        return true;
    }

    // ball search: the ball held too long is dropped
    public void stickyBallRelease()
    {
        cancelCapture();
        magnetOff();
        game.lightShows.doorMistFailRelease.play(2, false);
    }

    public bool evt_tilt()
    {
        cancelCapture();
        magnetOff();
        return true;
    }

    //------------------------------------------------------------
    // LEATHERFACE (continuous rotation servo 3, home switch 59)
    //------------------------------------------------------------
    static float norm(float angle)
    {
        return ((angle % 360f) + 360f) % 360f;
    }

    void lfMotor(int dir)
    {
        lfDir = dir;
        pinAPI.setServo(3, dir > 0 ? lfCW : (dir < 0 ? lfCCW : lfStopped));
    }

    void lfStop()
    {
        lfMotor(0);
        lfState = LF_IDLE;
    }

    int lfTicksTo(float target, int dir)
    {
        float degrees = dir > 0 ? norm(target - lfAngle) : norm(lfAngle - target);
        return (int)Math.Round(degrees / 360f * lfTicksPerTurn);
    }

    // turn to an angle; dir 0 = the shorter way
    void lfMoveTo(float target, int dir = 0)
    {
        lfTarget = norm(target);
        if (dir == 0)
        {
            dir = norm(lfTarget - lfAngle) <= 180f ? 1 : -1;
        }
        lfTicks = lfTicksTo(lfTarget, dir);
        if (lfTicks <= 0)
        {
            lfArrive();
            return;
        }
        lfState = LF_MOVE;
        lfMotor(dir);
    }

    void lfArrive()
    {
        lfMotor(0);
        lfAngle = lfTarget;
        lfState = LF_IDLE;
        if (lfSpinDoneEvent)
        {
            lfSpinDoneEvent = false;
            game.callEvent("leatherface_spin_done");
        }
        if (sentryActive)
        {
            sentryTicks = Math.Max(1, sentryDwell);
        }
    }

    void lfHomed()
    {
        lfMotor(0);
        lfAngle = 0f;
        lfState = LF_IDLE;
        game.callEvent("leatherface_homed");
        if (lfAfterHome >= 0f)
        {
            float angle = lfAfterHome;
            lfAfterHome = -1f;
            lfMoveTo(angle);
        }
    }

    public bool sw_leatherface_home_active()
    {
        lfSawHome = true;
        lfAngle = 0f;
        switch (lfState)
        {
            case LF_SPIN:
                if (--lfPasses <= 0)
                {
                    // the turns are done: carry on round to where he started
                    lfSpinDoneEvent = true;
                    lfMoveTo(lfSpinStart, lfDir);
                }
                break;
            case LF_HOME:
                lfHomed();
                break;
            case LF_CALIBRATE:
                if (++lfPasses == 2)
                {
                    if (lfCalTicks > 10) lfTicksPerTurn = lfCalTicks;
                    lfCalibrated = true;
                    lfHomed();
                }
                break;
            case LF_MOVE:
                lfTicks = lfTicksTo(lfTarget, lfDir);   // resync the rest of the move
                break;
        }
        return true;
    }

    public void leatherfaceSpin(int turns, bool clockwise)
    {
        sentryActive = false;
        lfAfterHome = -1f;
        lfSpinStart = lfState == LF_MOVE ? lfTarget : lfAngle;
        lfTurns = Math.Max(1, turns);
        lfPasses = lfTurns;
        lfTravel = 0f;
        lfSawHome = false;
        lfSpinDoneEvent = false;
        lfState = LF_SPIN;
        lfMotor(clockwise ? 1 : -1);
    }

    // he stops on the home switch; fast: the shorter way round from where he is thought to be, else clockwise
    public void leatherfaceFindHome(bool fast = false)
    {
        lfAfterHome = -1f;
        lfFindHome(fast);
    }

    void lfFindHome(bool fast)
    {
        sentryActive = false;
        lfSpinDoneEvent = false;
        lfTravel = 0f;
        lfState = LF_HOME;
        lfMotor(fast && lfAngle < 180f ? -1 : 1);
    }

    // measure one turn between two home passes the first time, then only find home; either way end facing the playfield
    public void leatherfaceStartCalibrate()
    {
        lfAfterHome = LF_REST;
        if (lfCalibrated)
        {
            lfFindHome(true);
            return;
        }
        sentryActive = false;
        lfSpinDoneEvent = false;
        lfTravel = 0f;
        lfPasses = 0;
        lfCalTicks = 0;
        lfState = LF_CALIBRATE;
        lfMotor(1);
    }

    public void leatherfaceSentryAddPos(int degrees)
    {
        sentryPending.Add(degrees);
    }

    // cycle through the positions added since the last start, pausing step ticks at each
    public void leatherfaceSentryStart(int step)
    {
        if (sentryPending.Count == 0)
        {
            return;
        }
        sentryPositions = new List<int>(sentryPending);
        sentryPending.Clear();
        sentryIndex = 0;
        sentryDwell = step;
        sentryTicks = 0;
        sentryActive = true;
        lfAfterHome = -1f;
        lfMoveTo(sentryPositions[0]);
    }

    public void leatherfaceSetAngle(int degrees)
    {
        sentryActive = false;
        lfAfterHome = -1f;
        lfMoveTo(degrees);
    }

    // the show turn: turn by degrees now, then each leatherfaceShowTurn swings him to the other side
    public void leatherfaceShowTurnStart(int degrees)
    {
        sentryActive = false;
        showBase = lfState == LF_MOVE ? lfTarget : lfAngle;
        showStep = degrees;
        showToggle = true;
        lfMoveTo(showBase + showStep);
    }

    public void leatherfaceShowTurn()
    {
        sentryActive = false;
        showToggle = !showToggle;
        lfMoveTo(showBase + (showToggle ? showStep : -showStep));
    }

    void leatherfaceTick()
    {
        float step = lfDir * 360f / lfTicksPerTurn;
        lfAngle = norm(lfAngle + step);
        lfTravel += Math.Abs(step);
        switch (lfState)
        {
            case LF_SPIN:
                // no home switch seen in the turns asked for (or one turn more): the turns are counted by time
                if ((!lfSawHome && lfTravel >= 360f * lfTurns) || lfTravel >= 360f * (lfTurns + 1))
                {
                    lfTarget = lfAngle;
                    lfSpinDoneEvent = true;
                    lfArrive();
                }
                break;
            case LF_HOME:
                if (lfTravel >= 400f) lfHomed();
                break;
            case LF_CALIBRATE:
                if (lfPasses > 0) lfCalTicks++;
                if (lfTravel >= 800f)
                {
                    lfCalibrated = true;
                    lfHomed();
                }
                break;
            case LF_MOVE:
                if (--lfTicks <= 0) lfArrive();
                break;
            case LF_IDLE:
                if (sentryActive && sentryTicks > 0 && --sentryTicks == 0)
                {
                    sentryIndex = (sentryIndex + 1) % sentryPositions.Count;
                    lfMoveTo(sentryPositions[sentryIndex]);
                }
                break;
        }
    }

    public override void mode_tick()
    {
        leatherfaceTick();
        advanceAnimationTick();
    }
}
