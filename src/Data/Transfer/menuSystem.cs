/*
 * Runs the top level of the operator menu as a mode. On start it quiets the machine, builds the
 * ordered category list and draws the current category. Flipper and volume switches step
 * category_index through that list with wraparound and redraw. Start or menu saves the index in
 * game.menuCategoryIndex, adds the matching submenu mode and queues this mode for termination.
 * Back restores lights, ball search and the coin display, resets the saved index to 0, and also
 * queues termination.
 */
using UnityEngine;
using Cinemachine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Runtime.InteropServices;

public class menuSystem : Mode
{
    //Standard Variables
    public pinballController game;
    public bool modeStarted;

    public List<menuCategory> categories;
    public int category_index;
    public int item_index;

    public bool topMenu;

    public string backgroundimage;

    //Menu Variable
    public menuCategory cat_Standardsettings;
    public menuCategory cat_switchTest;
    public menuCategory cat_stuckswitchTest;
    public menuCategory cat_lightTest;
    public menuCategory cat_Machinesettings;
    public menuCategory cat_GameSettings;
    public menuCategory cat_Coilsettings;
    public menuCategory cat_Coiltest;
    public menuCategory cat_ServoSettings;
    public menuCategory cat_ServoTest;
    public menuCategory cat_Audiosettings;
    public menuCategory cat_pricing;
    public menuCategory cat_replay;
    public menuCategory cat_Utilities;
    public menuCategory cat_audits;
    public menuCategory cat_TopperTest;
    public menuCategory cat_MusicTest;
    public menuCategory cat_SwitchReports;
    public menuCategory cat_BurnInTest;


    /// <summary>
    /// Lets update_display skip clearing base text on its first call, when nothing has been drawn
    /// yet.
    /// </summary>
    public bool firstDraw = true;

    /// <summary>
    /// game.menuActive is set here, when the mode is built, not in mode_started; nothing in this
    /// class sets it back to false.
    /// </summary>
    public menuSystem(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuSystemTop", "system")
    {
        this.game = game;
        modeStarted = false;
        this.category_index = 0;
        this.item_index = 0;
        this.topMenu = true;
        this.backgroundimage = backgroundimage;
        this.game.menuActive = true;
    }

    public override void mode_started()
    {
        // The index saved by sw_startButton_active is read back, so leaving a submenu for this one
        // reopens the same category. Back resets it to 0.
        this.category_index = game.menuCategoryIndex;
        
		game.display.changeGUIstate(0);

        // Servos 0 to 5 are disabled on every entry, whether or not a game is running.
        for (byte i = 0; i < 6; i++)
        {
            pinAPI.disableServo(i);
        }

        audioHelper.stopAllSFX();
        audioHelper.stopVoice();

        game.display.murderOverlays();

        // Coil power, music, pending delays and coil-test ball search are touched only outside a
        // game, so a game in progress keeps them.
        if(!game.gameStarted)
        {
            game.logicMode.apronControl(true);
            game.logicMode.giBinaryControl(true);
            pinAPI.disable_48Vcoil();
            audioHelper.stopMusic();
            delaySystem.cancel_all_delays();
            game.ballsearch.disableSearchDuringCoilTest = true;
        }

         // The list is rebuilt on each start, and its order is the navigation order: 13 entries,
         // indices 0 to 12. Each title must match a case string in select_category exactly; an
         // unmatched title adds no submenu, but the mode still terminates.
         categories = new List<menuCategory>
            {
                //MACHINE
                (cat_switchTest = new menuCategory(game, "SWITCH TEST")),
                (cat_stuckswitchTest = new menuCategory(game, "STUCK SWITCH TEST")),				
                (cat_lightTest = new menuCategory(game, "LIGHT TEST")),
                //GAME
                (cat_GameSettings = new menuCategory(game, "GAMEPLAY SETTINGS")),
                //STANDARD
                (cat_Standardsettings = new menuCategory(game, "AUDIO/VIDEO SETTINGS")),
                
                //COILS
                (cat_Coilsettings = new menuCategory(game, "COIL SETTINGS")),
                (cat_Coiltest = new menuCategory(game, "COIL TEST")),

                //SERVOS
                (cat_ServoTest = new menuCategory(game, "SERVO SETTINGS")),
                
                //COIN
                (cat_pricing = new menuCategory(game, "PRICING/REPLAY")),
              
                (cat_Utilities = new menuCategory(game, "UTILITIES")),
                //AUDITS
                (cat_audits = new menuCategory(game, "AUDITS")),
                (cat_SwitchReports = new menuCategory(game, "SWITCH REPORTS")),
                (cat_BurnInTest = new menuCategory(game, "BURN-IN TESTS")),
            };


        game.flippermode.disable_flippers();
        game.ballsearch.disableSearch();

        modeStarted = true;

        // Repeated after the list is built, and item_index is reset, because nothing at this level
        // uses items.
        this.category_index = game.menuCategoryIndex;
        this.item_index = 0;

        game.coindropmode.clearInfoSplashes();
        game.coindropmode.startLightOff();
        Warden.set_launch_light(on:false);

        game.callEvent("menusystem_started");
        audioHelper.playSFX("selectForward");

        Game.display.videoBase("menu_BG");
        update_display();
    }


    /// <summary>
    /// The menu button does the same as start, but returns true where start returns false.
    /// </summary>
    public bool sw_menuButton_active()
    {

        sw_startButton_active();
        return true;
    }

    /// <summary>
    /// The launch button acts as back only while the skill shot is not active.
    /// </summary>
    public bool sw_launchbutton_active()
    {
        if (!game.bbqMode.skillShotActive) {
            sw_backButton_active();
        }
        return true;
    }

    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");

        // Back only leaves the menu from the top level.
        if (topMenu)
        {
            // On Linux, the shell sync command flushes buffered file writes, so settings changed
            // in submenus reach the disk before play resumes.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                game.Bash("sync");
            }


            game.logicMode.apronControl(true);
            game.logicMode.giBinaryControl(true);
            game.coindropmode.startLightUpdate();
            game.ballsearch.disableSearchDuringCoilTest = false;
            modeStarted = false;
            // Clearing the saved index makes the next entry start at SWITCH TEST.
            game.menuCategoryIndex = 0;
            game.coindropmode.enable_coin_display();
            game.callEvent("menusystem_ended");
            game.addToTerminateList(Name);
        }
        return false;
    }

    public bool sw_startButton_active()
    {
        audioHelper.playSFX("selectForward");
        
        // The index is stored before select_category so the submenu can return here to the same
        // category.
        if (topMenu)
        {
            game.menuCategoryIndex = category_index;
            select_category();
        }
        return false;
    }

    /// <summary>
    /// Maps the current category's title string to a submenu mode and adds it. This mode is then
    /// queued for termination in every case, so the submenu replaces it.
    /// </summary>
    public void select_category()
    {
       
        switch (categories[category_index].title)
        {
            case "AUDIO/VIDEO SETTINGS":
                game.add_mode(new menuAVsettings(game, "menu_base"));
                break;
            case "LIGHT TEST":
                game.add_mode(new menuLightTest(game, "menu_base"));
                break;
           
            case "SWITCH TEST":
                game.add_mode(new menuSwitchTest(game, "menu_base"));
                break;
            case "STUCK SWITCH TEST":
                game.add_mode(new menuStuckswitchTest(game, "menu_base"));
                break;
            case "GAMEPLAY SETTINGS":
                game.add_mode(new menuGameSettings(game, "menu_base"));
                break;
            case "COIL SETTINGS":
                game.add_mode(new menuCoilSettings(game, "menu_base"));
                break;
            case "COIL TEST":
                game.add_mode(new menuCoilTest(game, "menu_base"));
                break;
            case "SERVO SETTINGS":
                game.add_mode(new menuServoTest(game, "menu_base"));
                break;
            case "PRICING/REPLAY":
                game.add_mode(new menuPricing(game, "menu_base"));
                break;
            case "UTILITIES":
                game.add_mode(new menuUtilities(game, "menu_base"));
                break;
            case "AUDITS":
                game.add_mode(new menuAudits(game, "menu_base"));
                break;
            case "SWITCH REPORTS":
                game.add_mode(new menuSwitchReports(game, "menu_base"));
                break;
            case "BURN-IN TESTS":
                game.add_mode(new menuBurnIn(game, "menu_base"));
                break;
        }
        game.addToTerminateList(Name);
    }

    /// <summary>
    /// Returns five indices centred on index, wrapping at both ends of a list of count items.
    /// Example with count 13: index 0 gives 11, 12, 0, 1, 2; index 12 gives 10, 11, 12, 0, 1; index
    /// 5 falls through to the loop and gives 3 to 7. It assumes count is at least five; with fewer,
    /// entries repeat or fall outside the range.
    /// </summary>
    public List<int> get_visible_items(int index, int count)
    {

        var sel = new List<int>();

        if (index == 0)
        {
            sel.Add(count - 2);
            sel.Add(count - 1);
            sel.Add(0);
            sel.Add(1);
            sel.Add(2);
            return sel;
        }
        if (index == 1)
        {
            sel.Add(count - 1);
            sel.Add(0);
            sel.Add(1);
            sel.Add(2);
            sel.Add(3);
            return sel;
        }
        // Index 2 needs no wrap, so it gives the same result as the general loop.
        if (index == 2)
        {
            sel.Add(0);
            sel.Add(1);
            sel.Add(2);
            sel.Add(3);
            sel.Add(4);
            return sel;
        }
        if (index == count - 1)
        {
            sel.Add(count - 3);
            sel.Add(count - 2);
            sel.Add(count - 1);
            sel.Add(0);
            sel.Add(1);
            return sel;
        }
        if (index == count - 2)
        {
            sel.Add(count - 4);
            sel.Add(count - 3);
            sel.Add(count - 2);
            sel.Add(count - 1);
            sel.Add(0);
            return sel;
        }

        for (int i = 0; i < 5; i++)
        {
            sel.Add(index - 2 + i);
        }
        return sel;
    }
    /// <summary>
    /// The volume buttons mirror the flippers: up moves right, down moves left.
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
    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight");
        if (topMenu) {
            // Wraps forward. With 13 categories, 12 becomes 13, which is past 12, so it resets to
            // 0.
            category_index += 1;
            if (category_index > categories.Count() - 1)
            {
                category_index = 0;
            }
            update_display();
        }
        return false;
    }

    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft");
        if (topMenu) {
            // Wraps backward. 0 becomes -1, so it jumps to the last index, 12.
            category_index -= 1;
            if (category_index < 0)
            {
                category_index = categories.Count() - 1;
            }
            update_display();
        }
        return false;
    }

    /// <summary>
    /// Redraws the top-level screen from category_index. Inside submenus (topMenu false) it does
    /// nothing.
    /// </summary>
    public void update_display()
    {
        if (!topMenu)
        {
            return;
        }
        if (!firstDraw)
        {
            // Clears the text drawn last time so the new category title does not overlap the old
            // one.
            game.display.empty_base_trashes();
        } else {
            firstDraw = false;
        }

        // Only this title line depends on the selection; the fixed header lines below are redrawn
        // with it because the clear above removes them as well.
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, categories[category_index].title, 640, 70, 0, 0, 1999, "center");

        game.display.baseTextFlat("menu_title0", game.TCMoffwhite, -20, 0, 8, "NORTHWIND AMUSEMENTS INC", 640, 250, 0, 0, 1999, "center");
        game.display.baseTextFlat("menu_title1", game.TCMoffwhite, -20, 0, 12, "TCM VERSION " + game.currentVersion.ToString("0.00"), 640, 360, 0, 0, 1999, "center");
        game.display.baseTextFlat("menu_title2", game.TCMoffwhite, -20, 0, 8, "MENU SYSTEM", 640, 470, 0, 0, 1999, "center");
        // creditDotFlag adds a smaller error notice below the header.
        if (game.creditDotFlag)
        {  // Display user when errors are logged
        game.display.baseTextFlat("menu_title_error", game.TCMoffwhite, -20, 0, 4, "ERRORS LOGGED - SEE ULTILITIES/READ ERROR LOG", 640, 560, 0, 0, 1999, "center");
        }
        
        // Labels for the back, flipper and start actions handled above.
        game.contextControls("BACK TO GAME", "CHANGE CATEGORY", "SELECT CATEGORY");
    }
}
