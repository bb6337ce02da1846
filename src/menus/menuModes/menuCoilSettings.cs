using System;
using System.Collections.Generic;

/**
 * A mode for adjusting and saving coil settings
 */
public class menuCoilSettings : Mode
{
	public pinballController game;
	public string backgroundimage;
	public List<setting_options> items; 
	public int index;
	public List<int> visible_items;
	public bool isEditing;
	public bool values_changed;
	List<string> coilStrings;

	// flags/variables so we don't redraw things
	private int currentValue = -1;
	private bool firstDraw = true;


	public menuCoilSettings(pinballController game, string backgroundimage = "menu_base")
			: base(game, 9999, "menuCoilSettings", "system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
		items = new List<setting_options>();
		visible_items = new List<int>(); // what the indexes correspond to in settings, eg which ones are visible
		index = 0;
		isEditing = false;
		values_changed = false;
		coilStrings = new List<string>();

	}

	// called when the mode starts up
	public override void mode_started()
	{
		
		// set coil state/pulse widths to menu
		pinAPI.enable_48Vcoil();
		// The flipper buttons move through rows and change values in this menu, so the flippers
		// are switched off while it is open.
		pinAPI.disable_flippers();
		// items and coilStrings are filled in step, so one index names the same row in both.
		// Several settings share a coil name (autofire, magnet, knocker). This order is the
		// on-screen row order: 26 rows, index 0-25.
		items.Add(game.coil_settings.leftflipperhigh);
		coilStrings.Add("leftflipperhigh");
		items.Add(game.coil_settings.rightflipperhigh);
		coilStrings.Add("rightflipperhigh");
		items.Add(game.coil_settings.upperflipper_left_high);
		coilStrings.Add("upperflipper_left");
		items.Add(game.coil_settings.upperflipper_right_high);
		coilStrings.Add("upperflipper_right");
		items.Add(game.coil_settings.leftsling);
		coilStrings.Add("left_sling_coil");
		items.Add(game.coil_settings.rightsling);
		coilStrings.Add("right_sling_coil");
		items.Add(game.coil_settings.trough);
		coilStrings.Add("trough");
		items.Add(game.coil_settings.autofire);
		coilStrings.Add("autofire");
		items.Add(game.coil_settings.launchLowest);
		coilStrings.Add("autofire");
		items.Add(game.coil_settings.launchHighest);
		coilStrings.Add("autofire");
		items.Add(game.coil_settings.right_stop_post);
		coilStrings.Add("right_stop_post");
		items.Add(game.coil_settings.diverter);
		coilStrings.Add("diverter");
		items.Add(game.coil_settings.upper_PF_VUK);
		coilStrings.Add("upper_PF_VUK");
		items.Add(game.coil_settings.rear_door_scoop);
		coilStrings.Add("rear_door_scoop");
		items.Add(game.coil_settings.magnet);
		coilStrings.Add("magnet");
		items.Add(game.coil_settings.magnetCatchDuty);
		coilStrings.Add("magnet");
		items.Add(game.coil_settings.magnetHoldDuty);
		coilStrings.Add("magnet");
		items.Add(game.coil_settings.left_middle_scoop);
		coilStrings.Add("left_middle_scoop");
		items.Add(game.coil_settings.left_middle_scoop_high);
		coilStrings.Add("left_middle_scoop");
		items.Add(game.coil_settings.drop_knock_down);
		coilStrings.Add("drop_knock_down");
		items.Add(game.coil_settings.drop_reset_up);
		coilStrings.Add("drop_reset_up");
		items.Add(game.coil_settings.meat_grinder_divert);
		coilStrings.Add("meat_grinder_divert");
		items.Add(game.coil_settings.left_front_scoop);
		coilStrings.Add("left_front_scoop");
		items.Add(game.coil_settings.knockerSoft);
		coilStrings.Add("knocker");
		items.Add(game.coil_settings.knocker);
		coilStrings.Add("knocker");
		items.Add(game.coil_settings.shaker);
		coilStrings.Add("shaker");

		game.display.videoBase("menu_BG", -1);

		this.update_display();

	}


	// input functions

	public bool sw_startButton_active()
	{
		// Start toggles between choosing a row and changing its value.
		if (!this.isEditing)
		{
			this.isEditing = true;
			audioHelper.playSFX("selectForward");
		}
		else
		{
			audioHelper.playSFX("selectBack");
			this.isEditing = false;
		}
		this.update_display();
		return false;
	}

	public bool sw_menuButton_active()
	{
		// same thing that happens if start button gets pressed
		sw_startButton_active();
		return false;
	}

	public bool sw_volumeUp_active()
	{
		// same as right flipper
		sw_rightFlipper_active();
		return false;
	}

	public bool sw_volumeDown_active()
	{
		// same as left flipper
		sw_leftFlipper_active();
		return false;
	}


	public bool sw_leftFlipper_active()
	{
		audioHelper.playSFX("clickLeft");
		if (this.isEditing)
		{
			// While editing, the flippers change the selected value instead of moving, and
			// values_changed makes leaving save it.
			this.values_changed = true;
			this.items[this.index].dec(true);
			this.update_display();
			return false;
		}
		this.index--;
		// Navigation wraps, so left from row 0 goes to the last row, 25.
		if (this.index < 0)
		{
			this.index = this.items.Count - 1;
		}
		this.update_display();
		return false;
	}

	public bool sw_rightFlipper_active()
	{
		audioHelper.playSFX("clickRight");
		if (this.isEditing)
		{
			this.values_changed = true;
			this.items[this.index].inc(true);
			this.update_display();
			return false;
		}
		this.index++;
		// Right from the last row wraps back to row 0.
		if (this.index >= this.items.Count)
		{
			this.index = 0;
		}
		this.update_display();
		return false;
	}


	public bool sw_launchbutton_active()
	{
		// if no skill shot, treat like a back button
		if (!game.bbqMode.skillShotActive)
		{
			sw_backButton_active();
		}
		return true;
	}

	// back button - leave editing, or save and return to the main menu
	public bool sw_backButton_active()
	{
		audioHelper.playSFX("selectBack");
		if (this.isEditing)
		{
			this.isEditing = false;
			this.update_display();
			return false;
		}

		// save first
		if (this.values_changed)
		{
			game.contextControls("SAVING", " ", " ");
			// Written only when a value was edited. apply_settings below runs on every exit either
			// way.
			game.coil_settings.Save("", "game_settings");
			// re-load the settings into the game object
			game.updateSettings();
		}
		// apply any coil changes from the settings
		coilControl.apply_settings(game);

		// mode_started turned 48V on. It is turned off again only when no game is running.
		if (!game.gameStarted) pinAPI.disable_48Vcoil();

		// back to the main menu
		game.addToTerminateList(this.Name);
		menuSystem _menu = new menuSystem(game, "menu_base");
		game.add_mode(_menu, true);

		return false;
	}


	public void update_display()
	{
		// The first draw has nothing on screen to clear. Every later redraw empties the base layer
		// first.
		if (!firstDraw)
		{
			game.display.empty_base_trashes();
		} else
		{
			firstDraw = false;
		}

		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0.0f, 8f,
			"COIL SETTINGS", 640, 70, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");

		// draw the thing next to the current item
		game.display.baseImage("menu_arrow_yellow", -640, 145, -2);
		game.display.baseImage("menu_arrow_green", -640, 145, -2);
		// loop through at most 10 items, showing current item as highlighted and render the strings
		int _index = this.index;
		int ydraw = 145;
		// The selected row is always drawn at the top, followed by up to nine later rows with no
		// wrap. With index 20, only rows 20-25 appear.
		for (int i = 0; i < 10; i++)
		{
			game.drawItem(this.isEditing, ydraw, items[_index].display_string, items[_index]._getValue().ToString(), items[_index].value_type);
			if (i == 0)
			{
				currentValue = (int)items[_index]._getValue();
			}
			// Rows are 50 apart: y = 145, 195, ... up to 595 for the tenth row.
			ydraw += 50;
			_index++;
			if (_index == items.Count) break; // out of options, kick out of loop
		}
		// contexts
		if (this.isEditing)
		{
			game.contextControls("BACK", "CHANGE VALUE", "ADJUST COIL");
		} else
		{
			game.contextControls("BACK TO MAIN MENU", "CHOOSE COIL", "CHANGE VALUE");
		}

		// draw the arrows in the new position
		game.display.update_image("menu_arrow_yellow", 60, 145, 0.0f);
		game.display.update_image("menu_arrow_green", -640, 145);

	}



}
