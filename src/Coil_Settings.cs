// Coil settings: menuCoilSettings / menuCoilTest / menuBurnIn (in this order), the cycle test rows,
// and the hidden flipper hold (low) coils that only coilControl.apply_settings reads.
// Every number is an Int32 range item: the menus unbox (int)_getValue(), coilControl casts to byte.
// Flipper "high" items are the flipper power in percent; the rest are pulse times in ms,
// except the magnet duties (PWM percent).
public class Coil_Settings : settings_base
{
    public setting_options leftflipperhigh;
    public setting_options rightflipperhigh;
    public setting_options upperflipper_left_high;
    public setting_options upperflipper_right_high;
    public setting_options leftsling;
    public setting_options rightsling;
    public setting_options trough;
    public setting_options autofire;
    public setting_options launchLowest;
    public setting_options launchHighest;
    public setting_options right_stop_post;
    public setting_options diverter;
    public setting_options upper_PF_VUK;
    public setting_options rear_door_scoop;
    public setting_options magnet;
    public setting_options magnetCatchDuty;
    public setting_options magnetHoldDuty;
    public setting_options left_middle_scoop;
    public setting_options left_middle_scoop_high;
    public setting_options drop_knock_down;
    public setting_options drop_reset_up;
    public setting_options meat_grinder_divert;
    public setting_options left_front_scoop;
    public setting_options knockerSoft;
    public setting_options knocker;
    public setting_options shaker;
    public setting_options cycleTest;
    public setting_options cycleTestCount;
    public setting_options cycleTestGap;
    public setting_options leftflipperlow;
    public setting_options rightflipperlow;
    public setting_options upperflipper_left_low;
    public setting_options upperflipper_right_low;

    public Coil_Settings() : base("_coil_settings.json")
    {
        // The arguments are {min, max}, default, step, menu label and unit. Here that is 0-100 in
        // steps of 1, which is 101 values, starting at full power.
        leftflipperhigh = new setting_options(new object[] { 0, 100 }, 100, 1, "LEFT FLIPPER POWER", "%");
        rightflipperhigh = new setting_options(new object[] { 0, 100 }, 100, 1, "RIGHT FLIPPER POWER", "%");
        // The upper flippers default to 80 rather than the 100 of the lower pair.
        upperflipper_left_high = new setting_options(new object[] { 0, 100 }, 80, 1, "UPPER LEFT FLIPPER POWER", "%");
        upperflipper_right_high = new setting_options(new object[] { 0, 100 }, 80, 1, "UPPER RIGHT FLIPPER POWER", "%");
        // The 0-255 pulse ranges fit a byte exactly, so the cast in coilControl never wraps. A
        // range of 0-300 would turn 300 into 44.
        leftsling = new setting_options(new object[] { 0, 255 }, 14, 1, "LEFT SLING", "MS");
        rightsling = new setting_options(new object[] { 0, 255 }, 14, 1, "RIGHT SLING", "MS");
        trough = new setting_options(new object[] { 0, 255 }, 20, 1, "TROUGH EJECT", "MS");
        autofire = new setting_options(new object[] { 0, 255 }, 20, 1, "AUTO LAUNCH", "MS");
        // These are two independent 0-255 items, with defaults of 5 and 13 ms. No constraint
        // between them is set here.
        launchLowest = new setting_options(new object[] { 0, 255 }, 5, 1, "LAUNCH LOWEST", "MS");
        launchHighest = new setting_options(new object[] { 0, 255 }, 13, 1, "LAUNCH HIGHEST", "MS");
        right_stop_post = new setting_options(new object[] { 0, 255 }, 30, 1, "RIGHT STOP POST", "MS");
        diverter = new setting_options(new object[] { 0, 255 }, 30, 1, "DIVERTER", "MS");
        upper_PF_VUK = new setting_options(new object[] { 0, 255 }, 25, 1, "UPPER PLAYFIELD VUK", "MS");
        rear_door_scoop = new setting_options(new object[] { 0, 255 }, 25, 1, "REAR DOOR SCOOP", "MS");
        // The magnet has a pulse time in ms. Its two duty rows below are held to 0-100 because
        // they are PWM percentages, not times.
        magnet = new setting_options(new object[] { 0, 255 }, 60, 1, "MAGNET", "MS");
        magnetCatchDuty = new setting_options(new object[] { 0, 100 }, 60, 1, "MAGNET CATCH DUTY", "%");
        magnetHoldDuty = new setting_options(new object[] { 0, 100 }, 30, 1, "MAGNET HOLD DUTY", "%");
        // This scoop has a normal pulse (20 ms) and a longer high pulse (35 ms) as separate items.
        left_middle_scoop = new setting_options(new object[] { 0, 255 }, 20, 1, "LEFT MIDDLE SCOOP", "MS");
        left_middle_scoop_high = new setting_options(new object[] { 0, 255 }, 35, 1, "LEFT MIDDLE SCOOP HIGH", "MS");
        // Drop target knock-down and reset are separate pulses, 30 ms and 40 ms by default.
        drop_knock_down = new setting_options(new object[] { 0, 255 }, 30, 1, "DROP TARGET DOWN", "MS");
        drop_reset_up = new setting_options(new object[] { 0, 255 }, 40, 1, "DROP TARGET RESET", "MS");
        meat_grinder_divert = new setting_options(new object[] { 0, 255 }, 30, 1, "GRINDER DIVERTER", "MS");
        left_front_scoop = new setting_options(new object[] { 0, 255 }, 25, 1, "LEFT FRONT SCOOP", "MS");
        // There is a soft knocker pulse and a full one, 10 ms and 25 ms.
        knockerSoft = new setting_options(new object[] { 0, 255 }, 10, 1, "KNOCKER SOFT", "MS");
        knocker = new setting_options(new object[] { 0, 255 }, 25, 1, "KNOCKER", "MS");
        shaker = new setting_options(new object[] { 0, 255 }, 40, 1, "SHAKER", "MS");
        // This is a list item with one string entry and step 0. It has nothing to change: its only
        // value is the prompt shown, and the default 0 is that entry's index.
        cycleTest = new setting_options(new object[] { "PRESS START" }, 0, 0, "CYCLE TEST");
        // No unit argument is passed, so the row shows a bare count from 1-100, default 3.
        cycleTestCount = new setting_options(new object[] { 1, 100 }, 3, 1, "CYCLE TEST COUNT");
        // Steps of 250 give 20 values (250, 500 ... 5000). The default 1000 is the fourth.
        cycleTestGap = new setting_options(new object[] { 250, 5000 }, 1000, 250, "CYCLE TEST GAP", "MS");
        // The hold items share the 0-255 ms range and the 30 ms default, unlike the percent power
        // items above.
        leftflipperlow = new setting_options(new object[] { 0, 255 }, 30, 1, "LEFT FLIPPER HOLD", "MS");
        rightflipperlow = new setting_options(new object[] { 0, 255 }, 30, 1, "RIGHT FLIPPER HOLD", "MS");
        upperflipper_left_low = new setting_options(new object[] { 0, 255 }, 30, 1, "UPPER LEFT FLIPPER HOLD", "MS");
        upperflipper_right_low = new setting_options(new object[] { 0, 255 }, 30, 1, "UPPER RIGHT FLIPPER HOLD", "MS");
    }
}
