/*
 * Two operator menu modes are driven by switch handlers named sw_*_active. menuLightTest walks a
 * list of light tests and applies the selected one to the insert LEDs, GI, apron or cabinet RGB
 * lights, with a sub-state for stepping single inserts. menuPricing lists the pricing and replay
 * settings, edits the selected one in place and saves on exit. In both modes the flippers and
 * volume buttons move the selection or change a value, start/menu enters or acts, and back/launch
 * first leaves any sub-state, then queues the mode for termination and adds a menuSystem. Each
 * change ends in update_display, which clears the earlier images after the first draw and redraws
 * up to ten rows with the selected item on the top row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Holds a setting_options together with integer value and bound fields.
/// </summary>
public class menuItem
{
    public string itemName; // name of menu option
    public int value; // value
    public int defaultvalue; // default value
    public int minValue; // minimum value
    public int maxValue; // maximum value
    public bool isArray; // does this item have an array of values that it can use?
    public setting_options item_setting;
    
    /// <summary>
    /// Only item_setting is assigned here; value, the bounds and isArray keep their default zero or
    /// false.
    /// </summary>
    public menuItem(setting_options so)
    {
        item_setting = so;
    }
}

// what fields/methods do we need to handle switches
public class menuLightTest : Mode
{
    public pinballController game;
    public string backgroundimage;
    /// <summary>
    /// Kept within 0..lightTest.Count-1 by the flipper handlers, and also indexes isRGB and
    /// doesWhat.
    /// </summary>
    public int index; // which item we are at.
    /// <summary>
    /// lightTest and isRGB are parallel lists built in mode_started; isRGB[i] says whether test i
    /// uses colorIndex and shows a color name.
    /// </summary>
    public List<string> lightTest; // test for the lights 'color'
    public List<bool> isRGB;
    /// <summary>
    /// Step counter shared by option_2 (0-4) and option_3 (0-3).
    /// </summary>
    public int whichCycle;
    /// <summary>
    /// LED number sent by option_3; nothing in this class changes it from 0.
    /// </summary>
    public int whichSubOption;
    /// <summary>
    /// True while the selected test is in its sub-state, such as stepping single inserts at index
    /// 2.
    /// </summary>
    public bool subOption;
    public bool autoCycle;
    public string autoCycleText;
    public List<string> light_names = null;
    public byte flasherOption = 0; // 0 = left, 1 = right, 2 = both
    public bool testingFlasher = false;
    public List<string> flasherOptionText;

    /// <summary>
    /// Indexes both colorString and colors, so those two arrays must keep the same length and
    /// order.
    /// </summary>
    private int colorIndex = 0; // index of the color that is gather at the time.
    private string[] colorString = { "RED", "GREEN", "BLUE", "WHITE", "OFF" }; // for the color itself
    private Color32[] colors = { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255), new Color32(128, 128, 128, 255), new Color32(0, 0, 0, 0) }; // RED, GREEN, BLUE, WHITE, OFF

    // each option does something differently.  This array describes to the player what each option does
    private string[] doesWhat = { "TOGGLE COLOR", "TEST", "TEST", "TEST", "TEST", "TEST", "TEST", "TOGGLE COLOR", "TOGGLE COLOR", "TOGGLE COLOR", "TEST" };

    /// <summary>
    /// Insert lit by the single-insert test; the flippers wrap it between 0 and 97.
    /// </summary>
    private byte testInsert = 15; // led(i) led #0-97
    /// <summary>
    /// Lets the first update_display skip clearing images, since nothing has been drawn yet.
    /// </summary>
    private bool firstDraw = true;

    /// <summary>
    /// Only scalar state is set here; the test lists are rebuilt in mode_started each time the mode
    /// starts.
    /// </summary>
    public menuLightTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menulighttest", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        this.index = 0;
        whichCycle = 0;
        whichSubOption = 0;
        subOption = false;
        autoCycle = false;
        autoCycleText = "";
        flasherOption = 0;
        testingFlasher = false;
        flasherOptionText = new List<string>();
    }
    /// <summary>
    /// The order of the Add calls fixes what each index means to testLights, toggleSubSelection (2
    /// and 3), sw_startButton_active (2) and doesWhat.
    /// </summary>
    public override void mode_started()
    {
        this.lightTest = new List<string>();
        isRGB = new List<bool>();
        light_names = new List<string>();
        autoCycle = false;
        autoCycleText = "";
        flasherOption = 0;

        lightTest.Add("ALL INSERTS ON");  // Insert ON
        isRGB.Add(true);
        lightTest.Add("ALL INSERTS OFF"); // Insert OFF
        isRGB.Add(false);
        lightTest.Add("INSERT TEST"); //  Individual Light cycle
        isRGB.Add(true);
        lightTest.Add("ALL GI ON"); // GI ON
        isRGB.Add(false);
        lightTest.Add("ALL GI OFF"); // GI OFF
        isRGB.Add(false);
        lightTest.Add("APRON ON");
        isRGB.Add(false);
        lightTest.Add("APRON OFF");
        isRGB.Add(false);
        lightTest.Add("RGB KIT BUTTON");
        isRGB.Add(true);
        lightTest.Add("RGB KIT SPEAKERS");
        isRGB.Add(true);
        lightTest.Add("RGB KIT TOPPER");
        isRGB.Add(true);
        lightTest.Add("RGB KIT ALL OFF");
        isRGB.Add(false);

        // Starts from darkness: inserts, apron and cabinet RGB off before PWM is enabled and the
        // menu drawn.
        pinAPI.set_all_leds(0, 0, 0, true);
        game.logicMode.apronControl(false);
        rgbMode.setAllCabinet(new Color32(0, 0, 0, 0));
        pinAPI.enablePWM();
        Game.display.videoBase("menu_BG");
        update_display();
    }

    /// <summary>
    /// Substring matches are checked in order RED, GREEN, BLUE, WHITE, CYCLE, and the first hit
    /// wins; "ALL CYCLE (GREEN)" gives (0,1,0), and text with none of them gives white.
    /// </summary>
    public (float, float, float) getColor(string s)
    {
        if (s.Contains("RED")) { return (1.0f, 0.0f, 0.0f); }
        if (s.Contains("GREEN")) { return (0.0f, 1.0f, 0.0f); }
        if (s.Contains("BLUE")) { return (0.0f, 0.0f, 1.0f); }
        if (s.Contains("WHITE")) { return (1.0f, 1.0f, 1.0f); }
        if (s.Contains("CYCLE")) { return (1.0f, 1.0f, 0.0f); }
        return (1.0f, 1.0f, 1.0f); // WHITE by default
    }

    /// <summary>
    /// Acts as back only while bbqMode's skillShotActive is false, and returns true in either case.
    /// </summary>
    public bool sw_launchbutton_active()
    {
        if(game.bbqMode.skillShotActive == false)
        {
            sw_backButton_active();
        }

        return true;
    }

    /// <summary>
    /// A press inside the sub-state only leaves it; a second press exits the mode.
    /// </summary>
    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        // Go back to the options menu

        if (subOption == true)
        {
            subOption = false;
            update_display();
            return false;
        }

        // option_2 and option_3 re-arm "next_cycle" themselves, so it is cancelled here to stop
        // their callbacks once the mode exits.
        delaySystem.cancel_delayed("next_cycle", Name);
        pinAPI.set_all_leds(0, 0, 0, true);
        game.addToTerminateList(Name);
        game.add_mode(new menuSystem(game, "menu_base"));

        return false; // means allow switch to continue processing more modes if necessary.
    }

    public bool sw_menuButton_active()
    {
        return sw_startButton_active();
    }

    /// <summary>
    /// Only flips the flag; it neither starts nor cancels any scheduled cycle.
    /// </summary>
    public void toggleAutoCycle()
    {
        if (autoCycle)
        {
            autoCycle = false;
        }
        else
        {
            autoCycle = true;
        }
    }

    /// <summary>
    /// Enters or leaves the sub-state, starting the all-insert cycle for index 2 and the single-LED
    /// cycle for index 3.
    /// </summary>
    public void toggleSubSelection()
    {
        // See if the subSelection is on or off
        if (subOption)
        {
            subOption = false;
            if (index == 2)
            {
                // Leaving the all-insert cycle cancels its pending step, clears the cycle text and
                // blanks the inserts.
                delaySystem.cancel_delayed("next_cycle", Name);
                autoCycle = false;
                autoCycleText = "";
                pinAPI.set_all_leds(0, 0, 0, true);
                update_display();
            }

            if (index == 3)
            {
                pinAPI.set_all_leds(0, 0, 0, true);
                // Blanks the LEDs and sets whichCycle to 3, so the next option_3 call sends white.
                whichCycle = 3;
            }
        }
        else
        {
            subOption = true;
            // trigger the proper initialize image

            if (index == 2)
            {
                // Restarts the all-insert cycle from red in manual mode, after dropping any
                // pending step.
                delaySystem.cancel_delayed("next_cycle", Name);
                autoCycle = false;
                whichCycle = 0;
                option_2();
                update_display();
            }

            // GI
            if (index == 3)
            {
                option_3();
            }
        }
    }

    /// <summary>
    /// Index 2 is handled apart: the first press enters the sub-state, and later presses step
    /// colorIndex through 0..3 (RED to WHITE, never OFF) before relighting testInsert in that
    /// color.
    /// </summary>
    public bool sw_startButton_active()
    {
        audioHelper.playSFX("selectForward");
        if (index == 2)
        {
            if (subOption == true)
            {
                colorIndex++;
                if (colorIndex > 3)
                    colorIndex = 0;
            }
            else
            {
                // colorIndex can be left at 4 (OFF) by another test, so the insert test starts at
                // RED instead.
                if (colorIndex > 3)
                    colorIndex = 0;
                subOption = true;
            }
            update_display();
            pinAPI.led_color(testInsert, colors[colorIndex], 1);
            return false;
        }

        // Any other test runs with the current color first, and colorIndex advances afterwards.
        testLights();

        // Drawn before the increment, so the screen names the color just applied; on ALL INSERTS
        // ON, presses give red, green, blue, white, off, red.
        update_display();
        if (isRGB[index] == true)
        {
            colorIndex++;
            if (colorIndex > 4)
                colorIndex = 0;
        }

        return false;
    }

    /// <summary>
    /// Dispatches on the entry's text, so each case must match a string from mode_started exactly;
    /// "INSERT TEST" falls to default and does nothing here.
    /// </summary>
    public void testLights()
    {
        // which test are we doing?
        switch (lightTest[index])
        {
            case "ALL INSERTS ON":
                pinAPI.set_all_leds(colors[colorIndex], true);
                break;
            case "ALL INSERTS OFF":
                pinAPI.set_all_leds(0, 0, 0, true);
                break;
            case "ALL GI ON":
                game.logicMode.giBinaryControl(true);
                break;
            case "ALL GI OFF":
                game.logicMode.giBinaryControl(false);
                break;
            case "APRON ON":
                game.logicMode.apronControl(true);
                break;
            case "APRON OFF":
                game.logicMode.apronControl(false);
                break;
            case "RGB KIT BUTTON":
                rgbMode.setAll("buttons", colors[colorIndex]);
                break;
            case "RGB KIT SPEAKERS":
                rgbMode.setAll("speakers", colors[colorIndex]);
                break;
            case "RGB KIT TOPPER":
                rgbMode.setAll("topper", colors[colorIndex]);
                break;
            case "RGB KIT ALL OFF":
                rgbMode.setAllCabinet(new Color32(0, 0, 0, 0));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The volume buttons mirror the flippers.
    /// </summary>
    public bool sw_volumeUp_active()
    {
        sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active()
    {
        sw_leftFlipper_active();
        return false;
    }

    /// <summary>
    /// Outside the sub-state this moves the selection up, stopping at 0; inside it at index 2, it
    /// turns off the current insert and lights the one before it.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        // move back down the array (coming up a level)
        audioHelper.playSFX("clickLeft");
        if (subOption == false)
        {
            whichCycle = 0;
            index--;
            if (index < 0)
                index = 0;
        }
        else
        {
            if (index == 2)
            {
                pinAPI.led_disable(testInsert);
                // testInsert is a byte, so 0 is checked before decrementing; 0 wraps to 97 instead
                // of underflowing to 255.
                if (testInsert == 0)
                    testInsert = 97;
                else
                {
                    testInsert--;
                }
                pinAPI.led_color(testInsert, colors[colorIndex], 1);

            }
        }
        update_display();
        return false; // means allow switch to continue processing more modes if necessary.
    }

    public bool sw_rightFlipper_active()
    {
        // move forward down the array (going down a level)
        audioHelper.playSFX("clickRight");
        // Outside the sub-state this moves the selection down, stopping at the last test, and
        // resets whichCycle.
        if (subOption == false)
        {
            whichCycle = 0;
            index++;
            if (index == lightTest.Count)
                index = lightTest.Count - 1;
        }
        else
        {
            if (index == 2)
            {
                pinAPI.led_disable(testInsert);
                // Goes from 97 to 98 and is then reset, so the insert number wraps to 0.
                testInsert++;
                if (testInsert > 97)
                {
                    testInsert = 0;
                }
                pinAPI.led_color(testInsert, colors[colorIndex], 1);
            }
        }
        update_display();
        return false; // means allow switch to continue processing more modes if necessary.
    }

    /// <summary>
    /// Each manual call lights all inserts red, green, blue, then white (128 gray), sets the
    /// matching cycle text and advances whichCycle; the fifth call sets autoCycle so that cycle()
    /// starts the timed loop.
    /// </summary>
    public bool option_2()
    {
        switch (whichCycle)
        {
            case 0:
                pinAPI.set_all_leds(255, 0, 0, true);
                whichCycle = 1;
                if (!autoCycle)
                    autoCycleText = "ALL CYCLE (RED)";
                else
                {
                    // cycle() resets whichCycle to 0 and schedules the next call in 1 s, so
                    // whichCycle is set again afterwards to keep the red, green, blue, white
                    // order.
                    cycle();
                    whichCycle = 1;
                    return true;
                }
                break;
            case 1:
                pinAPI.set_all_leds(0, 255, 0, true);
                whichCycle = 2;
                if (!autoCycle)
                    autoCycleText = "ALL CYCLE (GREEN)";
                else
                {
                    cycle();
                    whichCycle = 2;
                    return true;
                }
                break;
            case 2:
                pinAPI.set_all_leds(0, 0, 255, true);
                whichCycle = 3;
                if (!autoCycle)
                    autoCycleText = "ALL CYCLE (BLUE)";
                else
                {
                    cycle();
                    whichCycle = 3;
                    return true;
                }
                break;
            case 3:
                pinAPI.set_all_leds(128, 128, 128, true);
                whichCycle = 4;
                if (!autoCycle)
                    autoCycleText = "ALL CYCLE (WHITE)";
                else
                {
                    cycle();
                    // After white the auto loop goes back to 0, so it repeats red, green, blue,
                    // white once a second until "next_cycle" is cancelled.
                    whichCycle = 0;
                    return true;
                }
                break;
            case 4:
                autoCycle = true;
                break;
        }
        // cycle() does nothing here unless case 4 just turned on autoCycle.
        cycle();
        update_display();
        return true;
    }

    /// <summary>
    /// Schedules option_2 only while autoCycle is set; the reset of whichCycle is overwritten by
    /// callers that need to keep their step.
    /// </summary>
    public void cycle()
    {
        if (autoCycle)
        {
            whichCycle = 0;
            autoCycleText = "ALL CYCLE (CYCLE)";
            delaySystem.delay("next_cycle", Name, 1.0f, delegate () { option_2(); });
        }
    }

    /// <summary>
    /// Sends red, green, blue, then white to LED whichSubOption, rescheduling itself every 0.5 s
    /// under "next_cycle" until that delay is cancelled.
    /// </summary>
    public void option_3()
    {
        switch (whichCycle)
        {
            case 0:
                pinAPI.led_color_send((byte)whichSubOption, 255, 0, 0, 1, true);
                whichCycle = 1;
                break;
            case 1:
                pinAPI.led_color_send((byte)whichSubOption, 0, 255, 0, 1, true);
                whichCycle = 2;
                break;
            case 2:
                pinAPI.led_color_send((byte)whichSubOption, 0, 0, 255, 1, true);
                whichCycle = 3;
                break;
            case 3:
                pinAPI.led_color_send((byte)whichSubOption, 128, 128, 128, 1, true);
                whichCycle = 0;
                break;
        }
        delaySystem.delay("next_cycle", Name, 0.5f, delegate () { option_3(); });
    }

    public bool flasherTest()
    {
        // Returns true and drives no hardware.
        return true;
    }

    /// <summary>
    /// Rows start at y 145 with the selected test and go down 50 px each, up to ten or to the list
    /// end; only the top row gets a color name and extras.
    /// </summary>
    public void update_display()
    {
        if (firstDraw == false)
        {
            // Clears the images from the earlier draw so the rows don't pile up.
            game.display.empty_base_trashes(); // destroys all the images!!!
        }
        else
        {
            firstDraw = false;
        }
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0.0f, 8.0f, "LIGHT TESTS", 640, 70, 0, 0, 1999, "center");

        // Both arrows are created off-screen at x -640, and only one is moved on-screen below,
        // depending on subOption.
        game.display.baseImage("menu_arrow_yellow", -640, 145, -2); // default
        game.display.baseImage("menu_arrow_green", -640, 145, -2); // default

        int j = index;
        int counter = 145;
        for (int i = 0; i < 10; i++)
        {
            string color = ""; string extras = "";
            string display = "";
            // Only the first pass of the loop has counter 145, the row of the selected test.
            if (counter == 145)
            {
                if (isRGB[j] == true)
                {
                    color = colorString[colorIndex];
                }
                if (index == 2)
                {
                    extras = LightConfig.getLightLabel(testInsert) + " # " + testInsert;
                    display = lightTest[j] + " (" + color + ")";
                }
            }

            // With the insert test selected, the top row uses drawItemLight to show the test plus
            // the label and number of testInsert.
            if ((index == 2) && (counter == 145)) // if the top position is the test light, the drawItem differs.
            {
                game.drawItemLight(subOption, counter, display, extras);
            }
            else
            {
                game.drawItem(subOption, counter, lightTest[j], color, extras);
                // display options have three possible areas.
            }
            counter += 50;
            j++;
            if (j == lightTest.Count)
                break;
        }

        if (subOption == true)
        {
            // The int overload of Random.Range excludes its maximum, giving 0..999; only 993..999
            // pass, about 7 in 1000 draws.
            if (UnityEngine.Random.Range(0, 1000) > 992)
                game.contextControls("BACK", "SELECT INSERT", "THROW CRITTER");
            else
                game.contextControls("BACK", "SELECT INSERT", "TOGGLE COLORS");
            game.display.update_image("menu_arrow_yellow", -640, 145);
            game.display.update_image("menu_arrow_green", 50, 145);
        }
        else
        {
            // Uses doesWhat[index], which needs one entry for each test in lightTest.
            game.contextControls("BACK TO MAIN MENU", "CHOOSE TEST", doesWhat[index]);
            
            game.display.update_image("menu_arrow_yellow", 60, 145);
            game.display.update_image("menu_arrow_green", -640, 145);
        }
    }
}

// pricing sets
public class menuPricing : Mode
{
    public pinballController game;
    /// <summary>
    /// Filled in mode_started in on-screen order; index selects among these entries.
    /// </summary>
    public List<setting_options> items;  // contains the setting_options item and the value.  
    public int index;  // index for the menu item.
    public bool isEditing;  // Flag about the left/right doing something to the value of the item.
    /// <summary>
    /// Set on any inc or dec, even if the value ends where it started; it gates saving when the
    /// menu is left.
    /// </summary>
    public bool values_changed;  // was a value changed?
    public string backgroundimage;

    private bool firstDraw = true; // When drawing the items, first time should clean some images out.
    
    /// <summary>
    /// items stays empty until mode_started, so update_display must not run before it.
    /// </summary>
    public menuPricing(pinballController game, string backgroundimage="menu_base") : base(game, 9999, "menuPricing", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        this.items = new List<setting_options>();
        this.index = 0;
        this.isEditing = false;
        this.values_changed = false;
    }

    // override of the base class method.
    public override void mode_started()
    {
        // This order is the on-screen order, which the flippers walk.
        items.Add(game.machine_pricing.free_play);
        items.Add(game.machine_pricing.credit_type);
        items.Add(game.machine_pricing.coins_per_credit);
        items.Add(game.machine_pricing.pulses_per_coin);
        items.Add(game.machine_pricing.pulses_per_credit);
        items.Add(game.machine_pricing.bonus_highscore);
        items.Add(game.machine_pricing.match_boost);
        items.Add(game.machine_pricing.replay_award);
        items.Add(game.machine_pricing.replay_score);
        items.Add(game.machine_pricing.replay_type);
        items.Add(game.machine_pricing.replay_losing_streak_threshold);
        items.Add(game.machine_pricing.replay_minimum_score);
        items.Add(game.machine_pricing.replay_maximum_score);
        items.Add(game.machine_pricing.replay_backdown_amount);
        items.Add(game.machine_pricing.replay_increase_amount);

        Game.display.videoBase("menu_BG");
        update_display();
    }

    /// <summary>
    /// Toggles edit mode for the selected setting; each direction plays its own sound.
    /// </summary>
    public bool sw_startButton_active()
    {
        if(isEditing == false)
        {
            audioHelper.playSFX("selectForward");
            isEditing = true;
        }
        else if(isEditing == true)
        {
            audioHelper.playSFX("selectBack");
            isEditing = false;
        }
        update_display();
        return false;
    }

    /// <summary>
    /// The menu button acts as start.
    /// </summary>
    public bool sw_menuButton_active()
    {
        sw_startButton_active();
        return false;
    }
    public bool sw_volumeUp_active()
    {
        sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active()
    {
        sw_leftFlipper_active();
        return false;
    }

    /// <summary>
    /// In edit mode this decrements the selected setting via dec(true); otherwise it moves the
    /// selection up, stopping at 0.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft");
        // only can do this if we are editing the values, otherwise, just move down the selections
        if(isEditing == true)
        {
            values_changed = true;
            items[index].dec(true);
            update_display();
            return false;
        }

        if(index > 0)
            index--;
        update_display();
        return false; // means allow switch to continue processing more modes if necessary.
    }

    /// <summary>
    /// In edit mode this increments via inc(true); otherwise it moves the selection down, stopping
    /// at the last setting.
    /// </summary>
    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight");
        // only can do this if we are editing the values, otherwise, just move down the selections
        if (isEditing == true)
        {
            values_changed = true;
            items[index].inc(true);
            update_display();
            return false;
        }

        if(index < (items.Count -1))
            index++;
        update_display();
        return false; // means allow switch to continue processing more modes if necessary.
    }

    /// <summary>
    /// Acts as back only while bbqMode's skillShotActive is false, and returns true in either case.
    /// </summary>
    public bool sw_launchbutton_active()
    {
        if (game.bbqMode.skillShotActive == false)
        {
            sw_backButton_active();
        }

        return true;
    }

    /// <summary>
    /// The first press leaves edit mode; the next one saves any changes and returns to menuSystem.
    /// </summary>
    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        // stop editing
        if(isEditing == true)
        {
            isEditing = false;
            update_display();
            return false;
        }

        // if values were changed, we need to save the file...
        if(values_changed == true)
        {
            // Shows SAVING before writing the pricing settings, then calls updateSettings to apply
            // them.
            game.contextControls("SAVING", " ", " ");
            game.machine_pricing.Save("", "game_settings");
            game.updateSettings();
        }

        // kill self
        game.addToTerminateList(Name);
        game.add_mode(new menuSystem(game, "menu_base"));

        return false; // means allow switch to continue processing more modes if necessary.
    }

    /// <summary>
    /// Rows start at y 145 with the selected setting and go down 50 px each, up to ten or to the
    /// end of items.
    /// </summary>
    public void update_display()
    {
        if (firstDraw == false)
        {
            game.display.empty_base_trashes(); // destroys all the images!!!
        }
        else
        {
            firstDraw = false;
        }
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0.0f, 8.0f, "PRICING/REPLAY", 640, 70, 0, 0, 1999, "center");

        game.display.baseImage("menu_arrow_yellow", -640, 145, -2); // default
        game.display.baseImage("menu_arrow_green", -640, 145, -2); // default

        int j = index;

        int counter = 145;
        for (int i = 0; i < 10; i++)
        {
            // _getValue returns dynamic, so ToString("N0") is bound at run time and needs a
            // numeric value there; for 1500000 it gives digit grouping with no decimals.
            dynamic settingValue = items[j]._getValue();
            string value;
            if ((items[j].increments != 0))
                value = settingValue.ToString("N0");
            else
            {
                value = settingValue.ToString();
            }
                // isEditing decides how drawItem draws the row, and value_type is passed through
                // with the formatted value.
                game.drawItem(isEditing, counter, items[j].display_string, value, items[j].value_type);
            // display options have three possible areas.
            counter += 50;
            j++;
            if (j == items.Count)
                break;
        }

        // Outside edit mode the yellow arrow marks the selected row; in edit mode it is the green
        // one.
        if(isEditing == false)
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE SETTING", "CHANGE SETTING");
            
            game.display.update_image("menu_arrow_yellow", 60, 145);
            game.display.update_image("menu_arrow_green", -640, 145);
        }
        else
        {
            game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
            
            game.display.update_image("menu_arrow_yellow", -640, 145);
            game.display.update_image("menu_arrow_green", 50, 145);
        }
    }

}
