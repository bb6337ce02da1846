// Servo settings: menuServoTest / menuBurnIn (in this order). Angles in degrees 0-180.
// menuServoTest does `byte open_angle = items[index].value`, so every value is a System.Byte
// (list of byte options, which = index = angle).
// Servo 4 ball indexer, 6 door gate, 5 grinder and 3 Leatherface (continuous rotation, 90 = stop),
// 2 freezer door.
public class Servo_Settings : settings_base
{
    public setting_options indexRelease;
    public setting_options indexBall1Load;
    public setting_options indexBall2Load;
    public setting_options indexBall3Load;
    public setting_options indexBallPassThrough;
    public setting_options doorOpen;
    public setting_options doorClosed;
    public setting_options grinderStopped;
    public setting_options grinderMoveMin;
    public setting_options leatherfaceMoveMinCW;
    public setting_options leatherfaceStopped;
    public setting_options leatherfaceMoveMinCCW;
    public setting_options freezerClosed;
    public setting_options freezerOpen;

    public Servo_Settings() : base("_servo_settings.json")
    {
        // One array object is built here and passed to all 14 items.
        object[] angles = byteOptions(0, 180);
        // Step 0 marks a list item, so the second argument is an index into angles, which the
        // header equates with the angle. The ball indexer positions climb 47, 60, 80, 100, 120.
        indexRelease = new setting_options(angles, 47, 0, "INDEX RELEASE", "DEG");
        indexBall1Load = new setting_options(angles, 60, 0, "INDEX BALL 1 LOAD", "DEG");
        indexBall2Load = new setting_options(angles, 80, 0, "INDEX BALL 2 LOAD", "DEG");
        indexBall3Load = new setting_options(angles, 100, 0, "INDEX BALL 3 LOAD", "DEG");
        indexBallPassThrough = new setting_options(angles, 120, 0, "INDEX PASS THROUGH", "DEG");
        // doorMode copies these in getDoorServoSettings, which its constructor calls, so a change
        // here reaches doorMode only when that method runs again. Its half-open position is (20 +
        // 110) / 2 = 65 by default.
        doorOpen = new setting_options(angles, 20, 0, "DOOR OPEN", "DEG");
        doorClosed = new setting_options(angles, 110, 0, "DOOR CLOSED", "DEG");
        grinderStopped = new setting_options(angles, 90, 0, "GRINDER STOPPED", "DEG");
        grinderMoveMin = new setting_options(angles, 100, 0, "GRINDER MOVE MIN", "DEG");
        // CW 80 and CCW 100 sit 10 either side of the stop value of 90. doorMode's lfMotor sends
        // 80 for clockwise, 100 for counter-clockwise and 90 to stop.
        leatherfaceMoveMinCW = new setting_options(angles, 80, 0, "LEATHERFACE MOVE CW", "DEG");
        leatherfaceStopped = new setting_options(angles, 90, 0, "LEATHERFACE STOPPED", "DEG");
        leatherfaceMoveMinCCW = new setting_options(angles, 100, 0, "LEATHERFACE MOVE CCW", "DEG");
        freezerClosed = new setting_options(angles, 30, 0, "FREEZER CLOSED", "DEG");
        freezerOpen = new setting_options(angles, 120, 0, "FREEZER OPEN", "DEG");
    }
}
