/*
 * Runs the main in-game screen and the basic ball and game events for a pinball table.
 * evt_update_display picks a screen from LCDstate: the skill-shot screen comes from bbqMode, and
 * the standard screen is rebuilt by build_progress_display_type1. That rebuild draws the door-mode
 * banner, hook-lock progress, character head, combo bar, up to four progress bars, and the player
 * scores with ball skulls and credits. mode_tick then animates that screen each tick and counts
 * down the playfield-multiplier hurry-up. The two methods share currentBallSprite, comboShowTimer,
 * the zoom state and the four thumbnails. The event handlers play speech for added players and
 * drains, and switch apron and GI control on and off at game and ball boundaries.
 */
using System.Text;
using System.Collections.Generic;

public class basegameMode : Mode {

	/// <summary>
	/// Only skillShot and standard have their own screen in evt_update_display; every other value
	/// hides the four thumbnails.
	/// </summary>
	public enum gameStates {
		attract,
		skillShot,
		standard,
		modeActive,
		ending,
        drain,
	}

    /// <summary>
    /// draw_base_scores draws the modifier layout for modifier and the standard layout for both
    /// standard and hurryup.
    /// </summary>
    public enum scoreStates {
		standard,
		modifier,
		hurryup
	}
    public pinballController game;
	public bool modestarted;
	public int countdown;

    public audio_control grandchamp;
    public audio_control highscore1;
    public audio_control highscore2;
    public audio_control highscore3;
    public audio_control highscore;

    public audio_control extraballadded;
    /// <summary>
    /// Voice variant numbers 0 to 3. The list is shuffled when the second player joins, and slots
    /// 0, 1 and 2 then give players 2, 3 and 4 different variants.
    /// </summary>
    List<int> playerVoiceList = new List<int>();

    /// <summary>
    /// Twenty drain clip names, played in list order through ballDrainVoiceIndex. The first pass
    /// runs 0 to 19 in order because the list is only shuffled after each full pass.
    /// </summary>
    List<string> ballDrainVoice = new List<string>();
    int ballDrainVoiceIndex;
    /// <summary>
    /// Direction of the multi-mode arrow bounce; mode_tick flips it at the ends of the range.
    /// </summary>
    bool arrowDir = true;
    /// <summary>
    /// The x position of mode_select_arrow bounces between 794 and 811: it rises past 810, then
    /// falls below 795, one pixel per standard tick.
    /// </summary>
    int multiModeArrowX = 795;

    /// <summary>
    /// The y of an active player's panel; its score text sits at activeY - activeYtext = 627.
    /// </summary>
    int activeY = 720;
    int activeYtext = 93;
    /// <summary>
    /// The y of an inactive player's panel; its score text sits at inactiveY - inactiveYtext = 655,
    /// below the active score.
    /// </summary>
    int inactiveY = 730;
    int inactiveYtext = 75;
    /// <summary>
    /// Display object name of the current ball's skull. draw_standard_scores sets it, and mode_tick
    /// pulses its scale.
    /// </summary>
    string currentBallSprite;
    bool ballZoomDir = true;
    /// <summary>
    /// Pulse scale in percent. Starting at 100 and rising, it turns after reaching 111 and again
    /// after falling to 89.
    /// </summary>
    int ballZoom = 100;

    int zoomTick = 0;
    bool charZoomDir = true;
    /// <summary>
    /// Character head scale. build_progress_display_type1 resets it to 100 falling, so it runs down
    /// to 89, then back up to 100, one step every 4 standard ticks.
    /// </summary>
    int charZoom = 100;
    int charZoomTick = 0;

    /// <summary>
    /// The y of the ball skulls and the credit text: 660 in a one-player game, 585 otherwise.
    /// draw_standard_scores resets it on every draw.
    /// </summary>
    int ballCredY = 585;

    /// <summary>
    /// Drives the 150-tick rotation of the combo bar text in mode_tick.
    /// build_progress_display_type1 resets it to 0 so the rotation restarts with the freshly drawn
    /// text.
    /// </summary>
    public int comboShowTimer = 0;
	/// <summary>
	/// The x of the combo bar text: 255 when a character head is drawn, 210 when none is.
	/// </summary>
	public int comboInfoX = 255;
	/// <summary>
	/// Counts qualifying ticks; every 50th one takes one step off the playfield multiplier hurry-up
	/// timer.
	/// </summary>
	public int localTicker = 0;
	/// <summary>
	/// One thumbnail per progress-bar slot 0 to 3, indexed by whichBar in drawProgressBar. The
	/// constructor must create all four because the code indexes 0 to 3 without checking.
	/// </summary>
	List<thumbnailObject> thumbs = new List<thumbnailObject>();

	/// <summary>
	/// One-shot flag: the next ballDrainCheck raises the suppressed drain event instead of the
	/// normal one and clears it.
	/// </summary>
	public bool drainSuppress = false;

	public bool suppressBaseUpdate = false;

	public  gameStates LCDstate = gameStates.attract;

    public scoreStates scoreState = scoreStates.standard;

	/// <summary>
	/// Text passed to baseTextScoreMod beside the active player's score. A single space is the
	/// default and the reset value in changeScoreModifier.
	/// </summary>
	public string scoreModifier = " ";

	/// <summary>
	/// Starts in attract, builds the voice pools, and creates the four thumbnails that
	/// drawProgressBar and mode_tick index by slot.
	/// </summary>
	public basegameMode(pinballController game)
		: base(game, 100, "basegamemode", "game") {
			this.game = game;
			modestarted = false;
			countdown = 0;
            LCDstate = gameStates.attract;

            grandchamp = new audio_control(new List<string> { "grandchamp_1", "grandchamp_2" }, true);
            highscore1 = new audio_control(new List<string> { "highscore1_1" }, true);
            highscore2 = new audio_control(new List<string> { "highscore2_1" }, true);
            highscore3 = new audio_control(new List<string> { "highscore3_1" }, true);
            highscore = new audio_control(new List<string> { "highscore_1", "highscore_2",
                "highscore_3", "highscore_4", "highscore_5", "highscore_6", "highscore_7",
                "highscore_8", "highscore_9", "highscore_10", "highscore_11", "highscore_12",
                "highscore_13", "highscore_14" }, true);

            extraballadded = new audio_control(new List<string>
                {"extraballadded_1", "extraballadded_2", "extraballadded_3",
                    "extraballadded_4", "extraballadded_5", "extraballadded_6" }, true);

            // Four entries, so indices 0 to 2 used by evt_player_added always exist.
            playerVoiceList.Add(0);
            playerVoiceList.Add(1);
            playerVoiceList.Add(2);
            playerVoiceList.Add(3);
            // Names balldrained_0 to balldrained_19; evt_ball_drained wraps its index after 19 to
            // match this count.
            for (int x = 0; x < 20; x++) {
                ballDrainVoice.Add("balldrained_" + x);
            }

            // Exactly four thumbnails, one per progress-bar slot 0 to 3.
            thumbs.Add(new thumbnailObject(game));
            thumbs.Add(new thumbnailObject(game));
            thumbs.Add(new thumbnailObject(game));
            thumbs.Add(new thumbnailObject(game));
	}

/// <summary>
/// Always returns true. The display refresh runs even for states that only hide the thumbnails.
/// </summary>
public bool evt_update_display() {
    game.displayUpdateTimeCheck();

    switch (LCDstate) {
    case gameStates.skillShot:
        game.bbqMode.update_display();
        break;

    case gameStates.standard:
        build_progress_display_type1();
        break;

    // Covers attract, modeActive, ending and drain: no base screen is drawn, and the four
    // thumbnails are disabled.
    default:
        for (int x = 0; x < 4; x++) {
            thumbs[x].enableThumbnail(false);
        }
        break;
    }


    return true;
}

/// <summary>
/// Runs every tick. The ball-skull pulse and the hurry-up countdown run in any LCD state; the
/// arrow, thumbnail, head and combo animations run only in the standard state.
/// </summary>
public override void mode_tick () {
    // Number of ticks per skull pulse step. It drops from 2 to 1 while either ball save is active,
    // so the pulse runs twice as fast.
    int speed = 2;

    if (game.ballsavemode.standardSaveActive || game.ballsavemode.multiballSaveActive) {
        speed = 1;
    }

    if (++zoomTick >= speed ) {
        zoomTick = 0;
        if (ballZoomDir) {
            if (++ballZoom > 110) {
                ballZoomDir = false;
            }
        }
        else {
            if (--ballZoom < 90) {
                ballZoomDir = true;
            }
        }
        game.display.scale_image(currentBallSprite, ballZoom);
    }

    // The hurry-up counts only while both flags hold. Each 50th tick lowers
    // playfieldMultiplierTimer by one. From 3 the text shows 2, 1 and 0, and the next step reaches
    // -1, which ends the hurry-up and rings the alarm. Between steps, tick and tock alternate
    // through tickerSoundPFmux.
    if (game.countSeconds && game.flipperAllowCounter) {
        if (++localTicker == 50) {
            localTicker = 0;
            if (game.playfieldMultiplierActive) {
                if (--game.playfieldMultiplierTimer < 0) {
                    game.logicMode.endPlayfieldModifierHurryUp();
                    audioHelper.playSFX("alarmbell", -1, false, 1f, 0.5f);
                }
                else {
                    // Rewrites the PF_MUX_TIMER text that draw_modifier_scores creates.
                    game.display.update_text("PF_MUX_TIMER", "HURRY UP " +
                        game.playfieldMultiplierTimer.ToString());
                    if (game.tickerSoundPFmux == 0) {
                        audioHelper.playSFX("tick", -1, false, 1.0f, 0.5f);
                        game.tickerSoundPFmux = 1;
                    }
                    else {
                        audioHelper.playSFX("tock", -1, false, 1.0f, 0.5f);
                        game.tickerSoundPFmux = 0;
                    }
                }
            }
        }
    }

    // Everything below animates objects that only the standard screen draws.
    if (LCDstate != gameStates.standard) {
        return;
    }

    // The arrow moves only when more than one door mode is available, the same condition under
    // which build_progress_display_type1 places it.
    if (game.doorMode.doorModeCount > 1) {
        if (arrowDir) {
            if (++multiModeArrowX > 810) {
                arrowDir = false;
            }
        }
        else {
            if (--multiModeArrowX < 795) {
                arrowDir = true;
            }
        }

        game.display.update_image("mode_select_arrow", multiModeArrowX, 46);
    }


    // Every slot's thumbnail ticks, whether or not drawProgressBar attached a bar to it in the
    // last build.
    for (int x = 0; x < 4; x++) {
        thumbs[x].tick();
    }

    // Steps the head scale every 4 ticks, four times slower than the normal skull pulse.
    if (++charZoomTick == 4) {
        charZoomTick = 0;
        if (charZoomDir) {
            if (++charZoom > 99) {
                charZoomDir = false;
            }
        }
        else {
            if (--charZoom < 90) {
                charZoomDir = true;
            }
        }
        game.display.scale_image("currentChar", charZoom);
    }

    // Rotates the combo bar texts every 150 ticks: cash-in at 150, combo bar value at 300, bonus
    // modifier at 450, then the timer wraps to 0. Each text stays up for 150 ticks.
    comboShowTimer++;

    if (comboShowTimer == 150) {
        // The cash-in multiplier is looked up from meterMuxLevel at index meterMux. A level of 1
        // shows NONE; a level of 3 shows "3X".
        int muxval = game.logicMode.meterMuxLevel[game.logicMode.meterMux];
        StringBuilder sb = new StringBuilder(muxval.ToString());
        sb.Append("X");
        game.display.update_text("comboBar:", "COMBO CASH-IN");
        if (muxval == 1) {
            game.display.update_text("comboBarValue:", "NONE");
        }
        else {
            game.display.update_text("comboBarValue:", sb.ToString());
        }
    }

    if (comboShowTimer == 300) {
        game.display.update_text("comboBar:", "COMBO BAR VALUE");
        game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));
    }

    if (comboShowTimer == 450) {
        comboShowTimer = 0;
        game.display.update_text("comboBar:", "BONUS MODIFIER");
        game.display.update_text("comboBarValue:", game.getBonusMuxAsString());
    }

    return;
}

/// <summary>
/// Redraws the whole standard screen from the current state of the logic, door, and hook-lock
/// modes. It also resets the arrow, head-zoom and combo timers so mode_tick animates the fresh
/// objects from a known start.
/// </summary>
public void build_progress_display_type1 () {
    game.display.videoBase("red_map_BG", -1.0f);

    // A null result means no door mode is lit, so the prompt to advance lanes appears instead.
    string whichDoorMode = game.doorMode.doorModeGetCurrent();
    
    if (whichDoorMode != null) {
        game.display.baseImage("door_mode_start_slip", 640, 0, -2);
        game.display.baseTextFlat("doorModeStartTextA", game.TCMblack, -5, 0.0f, 4.0f,
            "DOOR STARTS", 640, 46, 0, 0f, 1999.0f, "center", "TCM_1");
        game.display.baseTextFlat("doorModeStartTextB", game.TCMblack, -5, 0.0f, 6.0f,
            whichDoorMode, 640, 92, 4, 0f, 1999.0f, "center", "TCM_1");
        // The arrow is placed at x -50, and mode_tick then moves it from x 795 on each standard
        // tick.
        if (game.doorMode.doorModeCount > 1) {
            game.display.baseImage("mode_select_arrow", -50, 45, -5);
            multiModeArrowX = 795;
        }
    }
    else {
        game.display.baseTextFlat("doorModeStartTextX", game.TCMoffwhite, -5, 0.0f, 5.0f,
            "ADVANCE LANES", 640, 46, 4, 0.0f, 1999.0f, "center", "TCM_1");
        game.display.baseTextFlat("doorModeStartTextY", game.TCMoffwhite, -5, 0.0f, 5.0f,
            "TO LITE MODES", 640, 92, 0, 0.0f, 1999.0f, "center", "TCM_1");
    }

    game.display.baseImage("upper_left_slip", 0, 0, -2);
    game.display.baseImage("upper_right_slip", 1280, 0, -2);

    // Hook-lock info appears only while captive advance is on. At progress 5 without showAll5 it
    // shows the next lock as READY with arrows. Otherwise it shows the image named for the
    // progress, so progress 3 shows "hook_3".
    if (game.hookLockMode.hookLockCaptiveAdvance) {
        if (game.hookLockMode.lockProgress == 5 && !game.hookLockMode.showAll5) {
            game.display.baseTextFlat("hookLockProgress_B", game.TCMblack, -5, 0.0f, 4.0f,"HOOK LOCK " +
                    game.hookLockMode.nextLock, 1030, 46, 0, 0f, 1999.0f, "center", "TCM_1");
            game.display.baseTextFlat("hookLockProgress_C", game.TCMblack, -5, 0.0f, 6.0f,
                "READY", 1030, 97, 4, 0f, 1999.0f, "center", "TCM_1");
            game.display.baseImage("greenArrow", "hookLockArrowFG",  1190, 77, -5, -10f, 0, 0xffff, 4, 0f, false, false, 50);
            game.display.baseImage("blackArrow", "hookLockArrowBG",  1190, 77, -4, -10f, 0, 0xffff, 0, 0f, false, false, 50);
        }
        else {
            game.display.baseTextFlat("hookLockProgress_A", game.TCMblack, -2, 0.0f, 4.0f,
                "HOOK LOCK PROGRESS", 1070, 46, 0, 0f, 1999.0f, "center", "TCM_1");
            StringBuilder sb = new StringBuilder("hook_");
            sb.Append(game.hookLockMode.lockProgress.ToString());
            game.display.baseImage(sb.ToString(), 1070, 97, -5);
        }
    }

    // Reset first; only the default branch below, where no known character matches, moves the
    // combo text to 210.
    comboInfoX = 255;

    switch (game.logicMode.getCharacter()) {
    case "cook":
        game.display.baseImage("head_cook", "currentChar", 72, 68, -5);
        break;
    case "grandpa":
        game.display.baseImage("head_grandpa", "currentChar", 72, 68, -5);
        break;
    case "hitchhiker":
        game.display.baseImage("head_hitch", "currentChar", 72, 68, -5);
        break;
    case "leatherface":
        game.display.baseImage("head_leatherface", "currentChar", 72, 68, -5);
        break;
    default:
        comboInfoX = 210;
        break;
    }

    // Head zoom restarts at 100 and shrinks first; the combo text restarts its 450-tick rotation
    // at the value view drawn below.
    charZoomDir = false;
    charZoom = 100;
    comboShowTimer = 0;

    game.display.baseTextFlat("comboBar:", game.TCMblack,  -2, 0.0f, 3.5f,
        "COMBO BAR VALUE", comboInfoX, 46, 0, 0f, 1999.0f, "center", "TCM_1");
    game.display.baseTextFlat("comboBarValue:", game.TCMblack, -2, 0.0f, 5.0f,
        game.convertScore(game.logicMode.killerCombosTotal), comboInfoX, 90, 0, 0f, 1999.0f, "center", "TCM_1");

    // There are four bar slots at fixed x positions: 198, 493, 787 and 1082. Each if/else chain
    // puts at most one bar in a slot, and the first enabled feature in the order written wins.
    // Slots 0 and 2 sit at y 480, and slots 1 and 3 at y 500.
    if (game.logicMode.hitchhikerEnable) {
        drawProgressBar(0, 198, 480, "HITCHHIKER", game.logicMode.hitchhikerProgress,
            "map_hitch");
    }
    else if (game.logicMode.theCookEnable) {
        drawProgressBar(0, 198, 480, "THE COOK", game.logicMode.theCookProgress, "map_cook");
    }

    if (game.logicMode.gasStationEnable) {
        drawProgressBar(1, 493, 500, "GAS STATION", game.logicMode.gasStationProgress,
        "map_gasStation");
    }
    else if (game.logicMode.gasChaseEnable) {
        drawProgressBar(1, 493, 500, "NIGHT CHASE", game.logicMode.gasChaseProgress,
            "map_nightChase");
    }
    else if (game.logicMode.grandpaEnable) {
        drawProgressBar(1, 493, 500, "GRANDPA", game.logicMode.grandpaProgress, "map_grandpa");
    }


    if (game.logicMode.leatherfaceEnable) {
        drawProgressBar(2, 787, 480, "LEATHERFACE", game.logicMode.leatherfaceProgress,
        "map_leatherface");
    }


    if (game.logicMode.woodsChaseEnable) {
        drawProgressBar(3, 1082, 500, "WOODS CHASE", game.logicMode.woodsChaseProgress,
        "map_woods");
    }
    else if (game.logicMode.graveEnable) {
        drawProgressBar(3, 1082, 500, "GRAVE ROB", game.logicMode.graveProgress,
        "map_graveyard");
    }

    // Scores are drawn last, after every progress element.
    draw_base_scores();
    return;
}

/// <summary>
/// The default branch is only reached by a scoreStates value outside the three named ones.
/// </summary>
public void draw_base_scores () {
    switch (scoreState) {
    default:
        break;
    case scoreStates.standard:
        draw_standard_scores();
        break;
    case scoreStates.modifier:
        draw_modifier_scores();
        break;
    case scoreStates.hurryup:
        draw_standard_scores();
        break;

    }
}

/// <summary>
/// Lays out one to four score panels by player count and current player. Only the active panel gets
/// the score modifier and the larger active image. xPos and credX are set per layout to place the
/// ball-skull row and the right-aligned credit count beside the panels.
/// </summary>
public void draw_standard_scores () {
    int xPos = 0;
    int credX = 0;
    game.display.baseImage("bottom_stripe", 620, 640, -6);

    // Only the first getPlayerCount entries are filled, and each layout case reads only those.
    StringBuilder[] theScore = new StringBuilder[4];

    for (int x = 0; x < game.getPlayerCount(); x++) {
        // Player numbers passed to getPlayerScore are 1-based, so array index x holds player x +
        // 1.
        theScore[x] = new StringBuilder(Game.convertScore(game.getPlayerScore(x + 1)));
    }
    ballCredY = 585;

    switch (game.getPlayerCount()) {
    case 1:
        game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 408);
        // The second argument to baseScoreScale follows a fixed pattern. It is 0 active and 2
        // inactive with one or two players, 1 for the active panel with three or four players, 3
        // for inactive panels with three players, and 4 for inactive panels with four.
        game.display.baseImage("player_1-2_active", 408, activeY, -7);
        game.display.baseScoreScale(1, 0, -9, theScore[0].ToString(), 408, activeY - activeYtext);
        xPos = 795;
        credX = 1240;
        // A single panel leaves the lower row free, so skulls and credits drop from 585 to 660.
        ballCredY = 660;
        break;
    case 2:
        switch (game.getCurrentPlayer()) {
        case 1:
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 408);
            game.display.baseImage("player_1-2_active", "player_1_BG", 408, activeY, -7);
            game.display.baseScoreScale(1, 0,  -9, theScore[0].ToString(), 408, activeY - activeYtext);
            game.display.baseImage("player_1-2_inactive", "player_2_BG", 1017, inactiveY, -7);
            game.display.baseScoreScale(2, 2,  -9, theScore[1].ToString(), 1017, inactiveY - inactiveYtext);
            xPos = 795;
            credX = 1240;
            break;
        case 2:
            game.display.baseImage("player_1-2_inactive", "player_1_BG", 263, inactiveY, -7);
            game.display.baseScoreScale(1, 2,  -9, theScore[0].ToString(), 263, inactiveY - inactiveYtext);
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 872);
            game.display.baseImage("player_1-2_active", "player_2_BG", 872, activeY, -7);
            game.display.baseScoreScale(2, 0,  -9, theScore[1].ToString(), 872, activeY - activeYtext);
            xPos = 40;
            credX = 478;
            break;
        }
        break;
    case 3:
        switch (game.getCurrentPlayer()) {
        case 1:
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 263);
            game.display.baseImage("player_3-4_active", "player_1_BG", 263, 725, -7);
            game.display.baseScoreScale(1, 1,  -9, theScore[0].ToString(), 263, activeY -
                activeYtext);
            game.display.baseImage("player_3_inactive", "player_2_BG", 684, inactiveY, -7);
            game.display.baseScoreScale(2, 3,  -9, theScore[1].ToString(), 684, inactiveY -
                inactiveYtext);
            game.display.baseImage("player_3_inactive", "player_3_BG", 1061, inactiveY, -7);
            game.display.baseScoreScale(3, 3,  -9, theScore[2].ToString(), 1061, inactiveY -
                 inactiveYtext);
            xPos = 518;
            credX = 1240;
            break;
        case 2:
            game.display.baseImage("player_3_inactive", "player_1_BG", 218, inactiveY, -7);
            game.display.baseScoreScale(1, 3,  -9, theScore[0].ToString(), 218, inactiveY - inactiveYtext);
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 640);
            game.display.baseImage("player_3-4_active", "player_2_BG", 640, 725, -7);
            game.display.baseScoreScale(2, 1,  -9, theScore[1].ToString(), 640, activeY - activeYtext);
            game.display.baseImage("player_3_inactive", "player_3_BG", 1061, inactiveY, -7);
            game.display.baseScoreScale(3, 3,  -9, theScore[2].ToString(), 1061, inactiveY - inactiveYtext);
            xPos = 42;
            credX = 1240;
            break;
        case 3:
            game.display.baseImage("player_3_inactive", "player_1_BG", 218, inactiveY, -7);
            game.display.baseScoreScale(1, 3,  -9, theScore[0].ToString(), 218, inactiveY - inactiveYtext);
            game.display.baseImage("player_3_inactive", "player_2_BG", 595, inactiveY, -7);
            game.display.baseScoreScale(2, 3,  -9, theScore[1].ToString(), 595, inactiveY - inactiveYtext);
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 1017);
            game.display.baseImage("player_3-4_active", "player_3_BG", 1017, 725, -7);
            game.display.baseScoreScale(3, 1,  -9, theScore[2].ToString(), 1017, activeY - activeYtext);
            xPos = 40;
            credX = 764;
            break;
        }
        break;
    case 4:
        switch (game.getCurrentPlayer()) {
        case 1:
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 263);
            game.display.baseImage("player_3-4_active", "player_1_BG", 263, 725, -7);
            game.display.baseScoreScale(1, 1,  -9, theScore[0].ToString(), 263, activeY - activeYtext);
            game.display.baseImage("player_4_inactive", "player_2_BG", 622, inactiveY, -7);
            game.display.baseScoreScale(2, 4,  -9, theScore[1].ToString(), 622, inactiveY - inactiveYtext);
            game.display.baseImage("player_4_inactive", "player_3_BG", 873, inactiveY, -7);
            game.display.baseScoreScale(3, 4,  -9, theScore[2].ToString(), 873, inactiveY - inactiveYtext);
            game.display.baseImage("player_4_inactive", "player_4_BG", 1124, inactiveY, -7);
            game.display.baseScoreScale(4, 4,  -9, theScore[3].ToString(), 1124, inactiveY - inactiveYtext);
            xPos = 513;
            credX = 1240;
            break;
        case 2:
            game.display.baseImage("player_4_inactive", "player_1_BG", 156, inactiveY, -7);
            game.display.baseScoreScale(1, 4,  -9, theScore[0].ToString(), 156, inactiveY - inactiveYtext);
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 513);
            game.display.baseImage("player_3-4_active", "player_2_BG", 513, 725, -7);
            game.display.baseScoreScale(2, 1,  -9, theScore[1].ToString(), 513, activeY - activeYtext);
            game.display.baseImage("player_4_inactive", "player_3_BG", 873, inactiveY, -7);
            game.display.baseScoreScale(3, 4,  -9, theScore[2].ToString(), 873, inactiveY - inactiveYtext);
            game.display.baseImage("player_4_inactive", "player_4_BG", 1124, inactiveY, -7);
            game.display.baseScoreScale(4, 4,  -9, theScore[3].ToString(), 1124, inactiveY - inactiveYtext);
            xPos = 40;
            credX = 1240;
            break;
        case 3:
            game.display.baseImage("player_4_inactive", "player_1_BG", 156, inactiveY, -7);
            game.display.baseScoreScale(1, 4,  -9, theScore[0].ToString(), 156, inactiveY - inactiveYtext);
            game.display.baseImage("player_4_inactive", "player_2_BG", 407, inactiveY, -7);
            game.display.baseScoreScale(2, 4,  -9, theScore[1].ToString(), 407, inactiveY - inactiveYtext);
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 765);
            game.display.baseImage("player_3-4_active", "player_3_BG", 765, 725, -7);
            game.display.baseScoreScale(3, 1,  -9, theScore[2].ToString(), 765, activeY - activeYtext);
            game.display.baseImage("player_4_inactive", "player_4_BG", 1124, inactiveY, -7);
            game.display.baseScoreScale(4, 4,  -9, theScore[3].ToString(), 1124, inactiveY - inactiveYtext);
            xPos = 40;
            credX = 1240;
            break;
        case 4:
            game.display.baseImage("player_4_inactive", "player_1_BG", 156, inactiveY, -7);
            game.display.baseScoreScale(1, 4,  -9, theScore[0].ToString(), 156, inactiveY - inactiveYtext);
            game.display.baseImage("player_4_inactive", "player_2_BG", 407, inactiveY, -7);
            game.display.baseScoreScale(2, 4,  -9, theScore[1].ToString(), 407, inactiveY - inactiveYtext);
            game.display.baseImage("player_4_inactive", "player_3_BG", 653, inactiveY, -7);
            game.display.baseScoreScale(3, 4,  -9, theScore[2].ToString(), 653, inactiveY - inactiveYtext);
            game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 1014);
            game.display.baseImage("player_3-4_active", "player_4_BG", 1014, 725, -7);
            game.display.baseScoreScale(4, 1,  -9, theScore[3].ToString(), 1014, activeY - activeYtext);
            xPos = 40;
            credX = 765;
            break;
        }
        break;
    }

    // Skulls start 20 px right of the layout's xPos and are spaced 45 px apart; from xPos 40 the
    // first three sit at 60, 105 and 150.
    xPos += 20;

    // Skulls up to the current ball are lit. On ball 2 of 3, skull_0 and skull_1 are lit and
    // skull_1 becomes currentBallSprite, while skull_2 stays off.
    for (int x = 0; x < game.balls_per_game; x++) {
        if (game.ball > x) {
                    game.display.baseImage("skull_on", "skull_" + x, xPos + (x * 45),
                        ballCredY - 5, -9);
            if (game.ball - 1 == x) {
                currentBallSprite = "skull_" + x;
            }
        }
        else {
                    game.display.baseImage("skull_off", "skull_" + x, xPos + (x * 45),
                        ballCredY - 5, -9);
        }
    }

    // Credit text is right-aligned at credX, so its left edge moves with the length of the credit
    // string.
    game.display.baseTextFlat("CREDIT#", game.TCMblack, -9, 0.0f, 4.0f,
        game.coindropmode.showCredits(),  credX, ballCredY, 0, 0f, 1999.0f, "right", "TCM_1");
}

/// <summary>
/// Shows only the current player's score, in the one-player active position, beside the playfield
/// modifier and the hurry-up timer. mode_tick later rewrites the PF_MUX_TIMER text it creates here.
/// </summary>
public void draw_modifier_scores () {

    game.display.baseImage("bottom_stripe", 620, 640, -6);
    game.display.baseImage("player_1-2_active", 408, activeY, -7);
    game.display.baseScoreScale(1, 0,  -9, game.convertScore(game.getPlayerScore(game.getCurrentPlayer())), 408, activeY - activeYtext);

    game.display.baseTextFlat("PF_MUX", game.TCMblack, -9, 0.0f,
		4f, "PLAYFIELD MODIFIER " +
		                               game.getPlayfieldMuxAsString(),
		                               1020,
		                               595, 5, 0f, 1999.0f, "center", "TCM_1");
	game.display.baseTextFlat("PF_MUX_TIMER", game.TCMblack, -9, 0.0f,
		8f, "HURRY UP " +
		                               game.playfieldMultiplierTimer.ToString(),
		                               1020,
		                               660, 0, 0f, 1999.0f, "center", "TCM_1");


}

public void draw_hurryup_scores () {

}

/// <summary>
/// whichBar must be 0 to 3 because it indexes thumbs; other values draw nothing. Suffixing every
/// object name with the slot makes a redraw of a slot reuse the same names.
/// </summary>
public void drawProgressBar (int whichBar, int xPos, int yPos, string theText, int theProgress,
                                string imageFile) {
    if (whichBar < 0 || whichBar > 3) {
        return;
    }
    game.display.baseImage(imageFile, "bar_image_" + whichBar, xPos, yPos - 160, -2);

    StringBuilder sb = new StringBuilder("progress_bar_");
    int progressStep = theProgress;
    int frame = 0;
    // Progress 99 is a special value: it shows image progress_bar_3 at frame 4. Any other value N
    // shows progress_bar_N at frame 0, so 2 gives progress_bar_2.
    if (progressStep == 99) {
        progressStep = 3;
        frame = 4;
    }
    sb.Append(progressStep.ToString());
    game.display.baseImage("progress_bar_BG", "bar_BG_" + whichBar, xPos, yPos, -3);
    game.display.baseImage(sb.ToString(), "bar_" + whichBar, xPos, yPos, -4, 0, 0, 0xffff, frame);
    game.display.baseTextFlat("bar_text_" + whichBar, game.TCMwhite, -5, 0f, 3.0f,
                              theText, xPos, yPos, 0, 0f, 1999.0f, "center", "TCM_1");

    bool whichThumb = true;

    // Even slots (0 and 2) attach their thumbnail with true, and odd slots (1 and 3) with false.
    if ((whichBar & 1) == 1) {
        whichThumb = false;
    }

    thumbs[whichBar].attach("bar_image_" + whichBar, "bar_text_" + whichBar,
                            "bar_" + whichBar, "bar_BG_" + whichBar,
                            xPos, yPos, whichThumb);
}

/// <summary>
/// Only stores the text; it appears the next time the score layout is drawn.
/// </summary>
public void changeScoreModifier (string toWhat = " ") {
    scoreModifier = toWhat;
}

/// <summary>
/// Updates only the current player's score text. Each character past 11 in the formatted score
/// shrinks the font by 7 percent, so a 13-character score uses 1 - 0.07 × 2 = 0.86 of scoreSize2.
/// </summary>
public bool evt_update_scores () {
    int ply = Game.getCurrentPlayer();
    StringBuilder sb = new StringBuilder("score");
    sb.Append(ply.ToString());
    string scoreValue = Game.convertScore(Game.getPlayerScore(ply));
    int digits = scoreValue.Length;
    float fontMult = game.players[ply - 1].scoreSize2;

    if (digits > 11) {
        fontMult *= (1f - (0.07f * (digits - 11)));
    }

    update_score_text(sb.ToString(), scoreValue, fontMult, Game.players[ply - 1].xPos,
        Game.players[ply - 1].yPos);
    return true;
}

/// <summary>
/// Draws the text twice: a top copy, and a drop copy shifted right and down by the shadow offset.
/// </summary>
public void update_score_text (string name, string text, float fontSize, int xPos, int yPos) {
    // The cast applies before the division, so fontSize is truncated first: 30 gives 10 and 7.9
    // gives 2. Results below 2 are raised to 2.
    int offset = (int)fontSize / 3;

    if (offset < 2) {
        offset = 2;
    }

    game.display.update_textXYfontsize(name + "_top", text, fontSize, xPos, yPos);
    game.display.update_textXYfontsize(name + "_drop", text, fontSize, xPos + offset, yPos + offset);
}

/// <summary>
/// The shuffle happens only when the second player joins. Players 2, 3 and 4 then read different
/// slots of one shuffled order, so no two of them get the same variant.
/// </summary>
public bool evt_player_added () {
    switch (game.getPlayerCount()) {
    case 2:
        playerVoiceList.Shuffle();
        audioHelper.speechWhich("player_2_added_", playerVoiceList[0], true);
        break;
    case 3:
        audioHelper.speechWhich("player_3_added_", playerVoiceList[1], true);
        break;
    case 4:
        audioHelper.speechWhich("player_4_added_", playerVoiceList[2], true);
        break;
    }

    // Adding a player redraws the screen only once a game is running, so the score layout picks up
    // the new panel.
    if (game.gameStarted) {
        game.basegamemode.evt_update_display();
    }

    return true;
}

public bool evt_game_started() {
    modestarted = true;
    game.logicMode.apronControl(true);
    game.logicMode.giBinaryControl(true);
    return true;
}

/// <summary>
/// Turns a drain into one of two events; the suppress flag covers exactly one drain before it
/// clears.
/// </summary>
public bool ballDrainCheck () {
    if (drainSuppress) {
        game.callEvent("ball_drained_suppressed", 0);
        drainSuppress = false;
    }
    else {
        game.callEvent("ball_drained", 0);
    }

    return true;
}

/// <summary>
/// Checks run in order. If an extra ball is pending, the shoot-again speech plays and the override
/// is cleared. Otherwise, if the override is set, it is cleared and nothing plays. Otherwise the
/// next drain clip plays.
/// </summary>
public bool evt_ball_drained() {

    if (game.players[game.getCurrentPlayer() - 1].extra_balls > 0) {
        StringBuilder sb = new StringBuilder("player_");
        sb.Append(game.getCurrentPlayer());
        sb.Append("_stay_");
        audioHelper.speechRange(sb.ToString(), 2, false, false, false);
        game.modeEndSpeechOverride = false;
        return true;
    }

    if (game.modeEndSpeechOverride) {
        game.modeEndSpeechOverride = false;
        return true;
    }

    audioHelper.playVoice_noduck(ballDrainVoice[ballDrainVoiceIndex], false, false);

    // After all 20 clips have played, the index returns to 0 and the order is reshuffled for the
    // next pass.
    if (++ballDrainVoiceIndex > 19) {
        ballDrainVoiceIndex = 0;
        ballDrainVoice.Shuffle();
    }

    return true;
}

/// <summary>
/// Scoring is switched off and assets unloaded before the next ball's screen is built.
/// </summary>
public bool evt_ball_ending() {
    game.display.unload_assets();
    game.scoring_enabled = false;
    game.logicMode.apronControl(false);
    game.logicMode.giBinaryControl(false);
    return true;
}

/// <summary>
/// The order matters. Assets are unloaded first, then the skill shot is started and LCDstate set,
/// so evt_update_display draws the skill-shot screen through bbqMode.
/// </summary>
public bool evt_ball_started() {
    game.display.unload_assets();
    game.scoring_enabled = true;
    game.machinemode.playerAddSuppress = false;
    game.bbqMode.startSkillShot();
    LCDstate = gameStates.skillShot;
    game.basegamemode.evt_update_display();
    game.logicMode.apronControl(true);
    game.logicMode.giBinaryControl(true);

    return true;
}

/// <summary>
/// Clears modestarted and turns apron and GI control off, mirroring evt_game_started.
/// </summary>
public bool evt_game_ended() {
    modestarted = false;
    game.logicMode.apronControl(false);
    game.logicMode.giBinaryControl(false);
    return true;
}

/// <summary>
/// Sets the general video as the base background.
/// </summary>
public override bool loop_display() {
    game.display.videoBase("general", -1.0f);
    return true;
}

/// <summary>
/// No lamps are driven here; it only reports true.
/// </summary>
public override bool update_lamps() {
    return true;
}

}
