/*
 * Tracks how long the player holds a flipper with no other switch activity, and uses that hold
 * time for two things. After holdTimeTrigger ticks it clears game.flipperAllowCounter, and after
 * infoTimerTrigger ticks it steps through info screens that other modes build with addInfoScreen
 * and addInfoDetail. statusScreen holds one page as parallel lists, one entry per row. mode_tick
 * advances the timer only while a game is running, the trough allows draining and a flipper is
 * down. Any unmasked switch restarts the count, releasing both flippers stops the screens, and the
 * timings are read from gameplay settings at ball start and multiplied by 50 into tick counts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One info page: a title, a subtitle drawn on the right, and rows kept as five parallel lists.
/// These lists must stay the same length, since drawInfoScreen reads them all at the same index.
/// </summary>
public class statusScreen {
    public string modeName;
    public string modeSubtitle;
    // Detail types: 0 = name<>value, 1 = name, 2 = value
    public List<int> blinky;
    public List<int> ySlot;
    public List<int> detailType;
    public List<string> detailName;
    public List<string> detailValue;

    public statusScreen(string name, string subtitle = " ") {
        modeName = name;
        modeSubtitle = subtitle;
        blinky = new List<int>();
        ySlot = new List<int>();
        detailType = new List<int>();
        detailName = new List<string>();
        detailValue = new List<string>();
    }
}

public class statusMode : Mode {
    public pinballController game;

    public List<statusScreen> screens;

    public int flipperTimer; // General timer for press & hold check
    public bool leftFlipperHeld;
    public bool rightFlipperHeld;
    public bool eitherHeld;
    public int holdTimeTrigger; // Hold for this long, flippers get disabled
    /// <summary>
    /// Index of the screen that addInfoDetail appends to. addInfoScreen sets it to the newest
    /// screen and clearInfoScreens sets it to -1.
    /// </summary>
    public int currentBuilding;

    public bool infoCanRestart;

    public bool infoExists;
    public bool infoActive;
    public int infoIndex;
    public int infoTimer;
    public int infoTimerNextTrigger;
    public int infoTimerTrigger; // Info screen will trigger at this time
    public int infoTimerPerScreen; // Length of time to hold each screen for

    public int maxItemsPerScreen;
    public int yPosStart;
    public int ySpacingPerItem;

    /// <summary>
    /// Switch names that do not count as activity in sw_any, so pressing or holding any of these
    /// leaves the hold timer running.
    /// </summary>
    private List<string> switchMasked;

    public statusMode(pinballController _game) : base(_game, 9999, "statusmode", "game") {
        game = _game;
        screens = new List<statusScreen>();
        infoCanRestart = true;

        maxItemsPerScreen = 5;
        yPosStart = 273;
        ySpacingPerItem = 85;

        switchMasked = new List<string> { "right_eos", "left_eos", 
                                          "upper_left_eos", "upper_right_eos", 
                                          "startButton", "launchbutton", "right_select",
                                          "leftFlipper", "rightFlipper", "rightUpperFlipper", "leftUpperFlipper", "actionButton"
                                        };
    }

    public override void mode_tick() {
        if (game.gameStarted == false) return;
        if (game.trough.canDrain == false) return;
        // All three guards must pass for the timer to advance; otherwise it stays where it is.
        if (eitherHeld == false) return;
       
        flipperTimer++;
        
        // Example: a flipperDisableTimer of 10 gives a holdTimeTrigger of 500, so after 500 ticks
        // of holding with no other switch hit, the flag is cleared.
        if (flipperTimer == holdTimeTrigger) {
            game.flipperAllowCounter = false;
        }

        // Screens are only shown if at least one has been added since the last clearInfoScreens.
        if (infoExists) {
            if (flipperTimer == infoTimerTrigger - 2) { // Ask the current mode to show their info screen
                game.callEvent("refresh_status_screen");
            }

            // Example: flipperStatusAfter 3 gives an infoTimerTrigger of 150, so the refresh event
            // goes out at tick 148 and screen 0 is drawn at 150. With flipperStatusPerScreen 2,
            // screen 1 follows at tick 250.
            if (flipperTimer == infoTimerTrigger && infoActive == false) {
                game.display.Text("Starting info screen");
                infoActive = true;
                infoIndex = 0;
                drawInfoScreen(infoIndex);
                infoTimerNextTrigger = flipperTimer + infoTimerPerScreen;
            }

            if (flipperTimer == infoTimerNextTrigger && infoActive == true) {
                infoIndex++;
                // Past the last screen the sequence stops rather than wrapping. It shows again
                // only after the timer is reset and climbs back to infoTimerTrigger.
                if (infoIndex == screens.Count) {
                    game.display.Text("Info screen end reached: " + infoIndex.ToString());
                    stopInfoScreens();
                } else {
                    game.display.Text("Next info screen: " + infoIndex.ToString());
                    drawInfoScreen(infoIndex);
                    infoTimerNextTrigger = flipperTimer + infoTimerPerScreen;
                }
            }
        }

        if (flipperTimer == 100000) { // Timer ran too long - wind it back to a nice safe spot before it overflows!
            flipperTimer -= 50000;
        }
    }

    public void drawInfoScreen(int which) {
        game.display.videoSplash("statusBG", 100);
        game.display.splashTextFlat("mode_name", game.TCMoffwhite, 0.0F, 9, screens[which].modeName, 50, 88, 0, 0, 1999, "left");
        game.display.addAnimatedText(new textAnimate(game, "mode_name", "flat", 50, 88, 2, 2, "shake", "single"), "splash");
        game.display.splashTextFlat("mode_wins", game.TCMoffwhite, 0.0F, 7, screens[which].modeSubtitle, 1230, 88, 0, 0, 1999, "right");
        // screens[which].detailName.Count should be the same as detailType, detailValue and ySlot
        int maxItems = screens[which].detailName.Count;
        for(int i = 0; i < maxItems; i++) {
            // Example: ySlot 2 places the row at 273 + 2 * 85 = 443.
            int yPos = yPosStart + (screens[which].ySlot[i] * ySpacingPerItem);
            switch (screens[which].detailType[i]) {
                case 0: // Name/Value pair
                    // Element ids carry the row index i, so each row on a page gets distinct ids.
                    game.display.splashTextFlat("mode_detail_name_" + i.ToString(), game.TCMblack, 0.0F, 7, screens[which].detailName[i], 50, yPos, screens[which].blinky[i], 0, 1999, "left");
                    game.display.splashTextFlat("mode_detail_value_" + i.ToString(), game.TCMblack, 0.0F, 7, screens[which].detailValue[i], 1230, yPos, screens[which].blinky[i], 0, 1999, "right");
                    break;
                case 1: // Name only
                    game.display.splashTextFlat("mode_detail_name_" + i.ToString(), game.TCMblack, 0.0F, 8, screens[which].detailName[i], 640, yPos, screens[which].blinky[i], 0, 1999, "center");
                    break;
                case 2: // Value only
                    game.display.splashTextFlat("mode_detail_value_" + i.ToString(), game.TCMblack, 0.0F, 7, screens[which].detailName[i], 640, yPos, screens[which].blinky[i], 0, 1999, "center");
                    break;
                default:
                    break;
            }
        }
    }

    public void addInfoScreen(string name, string sub) {
        screens.Add(new statusScreen(name, sub));
        currentBuilding = screens.Count - 1;
        infoExists = true;
    }

    public void addInfoDetail(int ySlot, string item, string value = "", int type = 0, int blink = 0) {
        // A row is dropped without notice when no screen is being built (currentBuilding is -1) or
        // the current screen already holds maxItemsPerScreen rows.
        if (currentBuilding > -1) {
            if (screens[currentBuilding].detailName.Count == maxItemsPerScreen) return;
        } else {
            return;
        }

        // All five lists are appended together, which keeps them aligned by index.
        screens[currentBuilding].blinky.Add(blink);
        screens[currentBuilding].ySlot.Add(ySlot);
        screens[currentBuilding].detailType.Add(type);
        screens[currentBuilding].detailName.Add(item);
        screens[currentBuilding].detailValue.Add(value);
    }

    /// <summary>
    /// Overload for rows with no value text. Passing an int as the third argument selects this one,
    /// and it stores a single space as the value.
    /// </summary>
    public void addInfoDetail(int ySlot, string item, int type = 0, int blinky = 0) {
        addInfoDetail(ySlot, item, " ", type, blinky);
    }

    /// <summary>
    /// Unlike stopInfoScreens, this discards every page and sets currentBuilding to -1, so
    /// addInfoDetail does nothing until addInfoScreen is called again.
    /// </summary>
    public void clearInfoScreens() {
        infoActive = false;
        infoTimer = 0;
        screens.Clear();
        currentBuilding = -1;
        infoExists = false;
    }

    public void stopInfoScreens() {
        infoActive = false;
        infoIndex = 0;
        // The splash is only stopped if it is still the status background, so a different splash
        // started since then keeps playing.
        if (game.display.video_splash_get_current_name() == "statusBG") {
            game.display.stopSplashVideo();
        }
    }

    public override void sw_any(int sw, string name, int state) {
        if (switchMasked.Contains(name)) return; // Flippers are masked off!
        // Passing true restarts the count and then re-reads both flipper switches, so a flipper
        // still held keeps eitherHeld set.
        resetFlipperHoldTimer(true);
    }

    public void resetFlipperHoldTimer(bool checkFlippers = false) {
        flipperTimer = 0;
        // Restoring the flag undoes the cut-off applied when flipperTimer reached holdTimeTrigger.
        game.flipperAllowCounter = true;
        if (checkFlippers == false) return;
        if (game.getSwitchState("rightFlipper") == 1) {
            sw_rightFlipper_active();
        }
        if (game.getSwitchState("leftFlipper") == 1) {
            sw_leftFlipper_active();
        }
    }

    public bool sw_rightFlipper_active() {
        rightFlipperHeld = true;
        eitherHeld = true;
        return true;
    }
    public bool sw_rightFlipper_inactive() {
        rightFlipperHeld = false;
        // The hold only ends when both flippers are up. Releasing one while the other is held
        // keeps the timer running.
        if (leftFlipperHeld == false) {
            bothReleased();
        }
        return true;
    }
    public bool sw_leftFlipper_active() {
        leftFlipperHeld = true;
        eitherHeld = true;
        return true;
    }
    public bool sw_leftFlipper_inactive() {
        leftFlipperHeld = false;
        if (rightFlipperHeld == false) {
            bothReleased();
        }
        return true;
    }

    public void bothReleased() {
        eitherHeld = false;
        if (infoActive == true) {
            stopInfoScreens();
        }
        resetFlipperHoldTimer(false);
    }
    /// <summary>
    /// EVENT: Ball started. Tasks go here that need to happen once, at the beginning of the ball.
    /// </summary>
    public bool evt_ball_started() {

        holdTimeTrigger = game.gameplay_settings.flipperDisableTimer.value;
        if (holdTimeTrigger == 0) {
            // A setting of 0 gives 200000 ticks. flipperTimer never reaches that because mode_tick
            // winds it back at 100000, so the flipper cut-off never fires.
            holdTimeTrigger = 200000;
        } else {
            holdTimeTrigger = holdTimeTrigger * 50;
        }
        flipperTimer = 0;
        game.flipperAllowCounter = true;
        leftFlipperHeld = false;
        rightFlipperHeld = false;
        eitherHeld = false;
        infoCanRestart = true;
        infoActive = false;
        infoTimerTrigger = game.gameplay_settings.flipperStatusAfter.value * 50;
        infoTimerPerScreen = game.gameplay_settings.flipperStatusPerScreen.value * 50;
        return true;
    }
}
