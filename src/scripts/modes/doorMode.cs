using System;
using UnityEngine;

public class doorMode : Mode
{
    public pinballController game;
    public bool doorScoopAutoKick = true;
    public bool doorModeStartEnable;
    public int doorModeCount;
    public int doorPosition;
    public int doorState;
    public bool stickyBallPossible;
    public int stickyBallsTimeout;

    public doorMode(pinballController game) : base(game, 100, "doorMode", "game")
    {
        this.game = game;
    }

    public bool addModeStart(string id) { return false; }
    public void removeModeStart(string id) { }
    public bool doorModeCheckFor(string id) { return false; }
    public string doorModeGetCurrent() { return null; }
    public bool doorModeStartCheck(bool announce) { return false; }
    public void changeDoor(string position, bool force = false) { }
    public void doorManual(string position) { }
    public void doorPartialOpen(double seconds) { }
    public void updateDoor() { }
    public void doorAdvanceAnimation(int endX, bool right, int startX) { }
    public void eject_scoop_rear() { }
    public void rearScoopTimer(double seconds, bool riskySave = true, bool autoKickAfter = true, Delegate callback = null) { }
    public void attemptMagnetCapture(float seconds) { }
    public void magnaDoorSling() { }
    public void magnaSlingSimple() { }
    public void closeDoorSling() { }
    public void stickyBallRelease() { }
    public void getDoorServoSettings() { }
    public void ballStartedCalledFromLogicMode() { }
    public void leatherfaceSpin(int turns, bool clockwise) { }
    public void leatherfaceFindHome(bool fast = false) { }
    public void leatherfaceSentryStart(int step) { }
    public void leatherfaceSentryAddPos(int degrees) { }
    public void leatherfaceSetAngle(int degrees) { }
    public void leatherfaceShowTurn() { }
    public void leatherfaceShowTurnStart(int degrees) { }
    public void leatherfaceStartCalibrate() { }
}
