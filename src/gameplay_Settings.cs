// Gameplay settings: menuGameSettings (in this order), plus the hidden pfMuxTimerMinimum and stuck_ball.
// Range items (increments > 0) hold Int32 numbers, except door_sling_hold_time (double seconds);
// the YES/NEVER and word items are lists of strings (countdownVoiceFrom: "NEVER", "5", "10").
public class gameplay_Settings : settings_base
{
    public setting_options balls_per_game;
    public setting_options tilt_warnings_max;
    public setting_options tilt_cooldown;
    public setting_options ball_save_timer;
    public setting_options MB_save_timer;
    public setting_options risk_save_timer;
    public setting_options ball_search_time;
    public setting_options ball_launch_hold;
    public setting_options allow_1_ball_missing;
    public setting_options door_sling_hold_time;
    public setting_options door_sling_adjust;
    public setting_options apron_brightness;
    public setting_options highScoreTimeout;
    public setting_options ballLaunchTimeout;
    public setting_options cookModeUnitsIndex;
    public setting_options grinderMaxGrindTime;
    public setting_options captiveBallSpotted;
    public setting_options pamShotsSpotted;
    public setting_options countdownVoice;
    public setting_options countdownVoiceFrom;
    public setting_options speakerClock;
    public setting_options stickyBallTimeoutSeconds;
    public setting_options flipperDisableTimer;
    public setting_options flipperStatusAfter;
    public setting_options flipperStatusPerScreen;
    public setting_options modeScoreBeatShowFor;
    public setting_options combo_chain_time;
    public setting_options lightExtraBallModes;
    public setting_options combosToHoldMultiplier;
    public setting_options adult_mode;
    public setting_options tournamentModeSetting;
    public setting_options riskyBallEnabled;
    public setting_options pfMuxTimerMinimum;
    public setting_options stuck_ball;

    public gameplay_Settings() : base("_gameplay_settings.json")
    {
        // Range items take {min, max}, default, step, label and an optional unit. Balls per game
        // runs 1-5, default 3.
        balls_per_game = new setting_options(new object[] { 1, 5 }, 3, 1, "BALLS PER GAME");
        tilt_warnings_max = new setting_options(new object[] { 1, 10 }, 3, 1, "TILT WARNINGS");
        tilt_cooldown = new setting_options(new object[] { 0, 10 }, 2, 1, "TILT COOLDOWN", "SEC");
        ball_save_timer = new setting_options(new object[] { 0, 30 }, 10, 1, "BALL SAVE TIME", "SEC");
        MB_save_timer = new setting_options(new object[] { 0, 30 }, 15, 1, "MULTIBALL SAVE TIME", "SEC");
        risk_save_timer = new setting_options(new object[] { 0, 30 }, 5, 1, "RISKY SAVE TIME", "SEC");
        ball_search_time = new setting_options(new object[] { 5, 60 }, 15, 1, "BALL SEARCH TIME", "SEC");
        ball_launch_hold = new setting_options(new object[] { 1, 10 }, 3, 1, "BALL LAUNCH HOLD", "SEC");
        // This is a list item with step 0, so the default 0 is an index, here "YES". The words are
        // YES and NEVER, not YES and NO.
        allow_1_ball_missing = new setting_options(new object[] { "YES", "NEVER" }, 0, 0, "ALLOW 1 BALL MISSING");
        // These are doubles, unlike every other range here, to match the (double) cast in
        // doorMode.magnaDoorSling. That method adds door_sling_adjust x 0.01 s and floors the sum
        // at 0.1 s. The default 1.0 with adjust -10 gives 0.9 s, and the extremes are 0.15 s and
        // 3.1 s.
        door_sling_hold_time = new setting_options(new object[] { 0.25, 3.0 }, 1.0, 0.25, "DOOR SLING HOLD TIME", "SEC");
        // Each whole step is worth 10 ms there, so -10..10 shifts the hold by up to 0.1 s either
        // way.
        door_sling_adjust = new setting_options(new object[] { -10, 10 }, 0, 1, "DOOR SLING ADJUST");
        // Step 5 gives 21 values from 0 to 100.
        apron_brightness = new setting_options(new object[] { 0, 100 }, 75, 5, "APRON BRIGHTNESS", "%");
        highScoreTimeout = new setting_options(new object[] { 0, 60 }, 10, 5, "HIGH SCORE TIMEOUT", "SEC");
        ballLaunchTimeout = new setting_options(new object[] { 0, 120 }, 30, 5, "BALL LAUNCH TIMEOUT", "SEC");
        // This is a 0-2 number, not a word list, with default 2.
        cookModeUnitsIndex = new setting_options(new object[] { 0, 2 }, 2, 1, "COOK MODE UNITS");
        // Steps of 30 s from 30 to 600 give 20 values; the default of 60 is the second.
        grinderMaxGrindTime = new setting_options(new object[] { 30, 600 }, 60, 30, "GRINDER MAX GRIND TIME", "SEC");
        captiveBallSpotted = new setting_options(new object[] { 0, 5 }, 1, 1, "CAPTIVE BALL SPOTTED");
        pamShotsSpotted = new setting_options(new object[] { 1, 50 }, 5, 1, "PAM SHOTS SPOTTED");
        // Index 1 selects "VOICE1". Index 0, "NEVER", turns the voice off.
        countdownVoice = new setting_options(new object[] { "NEVER", "VOICE1", "VOICE2", "VOICE3", "VOICE4" }, 1, 0, "COUNTDOWN VOICE");
        // The counts are strings: index 2 is "10", and a reader must parse it as a number.
        countdownVoiceFrom = new setting_options(new object[] { "NEVER", "5", "10" }, 2, 0, "COUNTDOWN VOICE FROM");
        // The default index 2 is "ALWAYS".
        speakerClock = new setting_options(new object[] { "NEVER", "SOMETIMES", "ALWAYS" }, 2, 0, "SPEAKER CLOCK");
        // doorMode.stickyBallsTimeout reads this with an (int) cast.
        stickyBallTimeoutSeconds = new setting_options(new object[] { 1, 60 }, 10, 1, "STICKY BALL TIMEOUT", "SEC");
        // The default is 0, with steps of 5 up to 60.
        flipperDisableTimer = new setting_options(new object[] { 0, 60 }, 0, 5, "FLIPPER DISABLE TIMER", "SEC");
        flipperStatusAfter = new setting_options(new object[] { 1, 30 }, 5, 1, "FLIPPER STATUS AFTER", "SEC");
        flipperStatusPerScreen = new setting_options(new object[] { 1, 10 }, 3, 1, "STATUS TIME PER SCREEN", "SEC");
        modeScoreBeatShowFor = new setting_options(new object[] { 1, 10 }, 3, 1, "MODE SCORE BEAT SHOW", "SEC");
        combo_chain_time = new setting_options(new object[] { 1, 15 }, 5, 1, "COMBO CHAIN TIME", "SEC");
        lightExtraBallModes = new setting_options(new object[] { 0, 10 }, 3, 1, "MODES TO LIGHT EXTRA BALL");
        combosToHoldMultiplier = new setting_options(new object[] { 0, 10 }, 3, 1, "COMBOS TO HOLD MULTIPLIER");
        adult_mode = new setting_options(new object[] { "YES", "NEVER" }, 0, 0, "ADULT MODE");
        // With index 1, tournament mode starts as "NEVER". Adult mode and risky save start at
        // index 0, "YES".
        tournamentModeSetting = new setting_options(new object[] { "YES", "NEVER" }, 1, 0, "TOURNAMENT MODE");
        riskyBallEnabled = new setting_options(new object[] { "YES", "NEVER" }, 0, 0, "RISKY BALL SAVE");
        // This row is hidden from the menu: 10-60 s in steps of 5, default 20.
        pfMuxTimerMinimum = new setting_options(new object[] { 10, 60 }, 20, 5, "PF MULTIPLIER TIMER", "SEC");
        // This 0-1 range with step 1 works as an on/off flag rather than a YES/NEVER list, so it
        // reads as a number.
        stuck_ball = new setting_options(new object[] { 0, 1 }, 0, 1, "STUCK BALL");
    }
}
