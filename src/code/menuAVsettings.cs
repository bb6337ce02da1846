/*
 * Audio/video settings menu that lists thirteen setting_options from game.AV_settings and lets the
 * player move through them or change the selected one. The start or menu button toggles between
 * browsing and editing. While browsing, the flippers and volume buttons move the selection; while
 * editing, they decrement or increment the selected value and set values_changed. Every input
 * redraws through update_display, which also refreshes the camera when a camera item is selected.
 * Leaving through back, or launch without an active skill shot, saves only if something changed
 * and returns to the system menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class menuAVsettings : Mode
{
	public pinballController game;
	public List<setting_options> items;
	public int index;
	/// <summary>
	/// Set once mode_started has filled the list; update_display stops drawing rows when it reaches
	/// it.
	/// </summary>
	public int count;
	public List<int> visible_items;
	public bool isEditing;
	public bool values_changed;
	public string backgroundimage;
	/// <summary>
	/// The first draw skips clearing base trashes because nothing has been drawn yet.
	/// </summary>
	bool firstDraw = true;

	public menuAVsettings(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menustandardsettings", "system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
		items = new List<setting_options>();
		visible_items = new List<int>();
		index = 0;
		isEditing = false;
		values_changed = false;
	}

	public override void mode_started()
	{

		items.Add(game.AV_settings.attract_mode_music);
		items.Add(game.AV_settings.attract_mode_sounds);
		items.Add(game.AV_settings.voice_level);
		items.Add(game.AV_settings.sfx_level);
		items.Add(game.AV_settings.music_level);
		items.Add(game.AV_settings.ambience_level);
		items.Add(game.AV_settings.music_voice_duck);
		items.Add(game.AV_settings.music_voice_duck_level);
		items.Add(game.AV_settings.speakNswitch);
		items.Add(game.AV_settings.cameraXpos);
		items.Add(game.AV_settings.cameraYpos);
		items.Add(game.AV_settings.cameraZoom);
		items.Add(game.AV_settings.showCreditDot);

		count = items.Count;

		Game.display.videoBase("menu_align", -1);
		update_display();
	}

	public bool sw_startButton_active() {
		if (!isEditing)
		{
			audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f);
			isEditing = true;
		}
		else if (isEditing)
		{
			audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f);
			isEditing = false;
		}
		update_display();
		return false;
	}

	public bool sw_menuButton_active() {
		sw_startButton_active();
		return false;
	}


    public bool sw_volumeUp_active() {
		sw_rightFlipper_active();
		return false;
	}

	public bool sw_volumeDown_active() {
		sw_leftFlipper_active();
		return false;
	}
	

	public bool sw_leftFlipper_active()
	{
		audioHelper.playSFX("clickLeft", -1, false, 1.0f, 0.5f);
		// While editing, the flipper lowers the selected value instead of moving. Outside editing,
		// the selection stops at the first item.
		if (isEditing)
		{
			values_changed = true;
			items[index].dec();
			checkForSpeakNswitch();
			update_display();
			return false;
		}
		if (index > 0)
		{
			index--;
		}
		update_display();
		return false;
	}

	public bool sw_rightFlipper_active()
	{


		audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f);
		if (isEditing)
		{
			values_changed = true;
			items[index].inc();
			checkForSpeakNswitch();
			update_display();
			return false;
		}
		if (index < items.Count - 1)
		{
			index++;
		}
		update_display();
		return false;
		
	}

	/// <summary>
	/// Indices 9 to 11 are cameraXpos, cameraYpos and cameraZoom in the order mode_started adds
	/// them, so the camera is refreshed live while any of them is selected.
	/// </summary>
	public void checkForCamera() {
		if((index > 8) && (index < 12)) {
			game.updateCamera();
		}
	}

	public void checkForSpeakNswitch() {
		// Index 8 is speakNswitch, so a voice line confirms the new on or off state after each
		// change.
		if(index == 8) {
			if(game.AV_settings.speakNswitch.value) {
				audioHelper.playVoice("speak_on");
			} else {
				audioHelper.playVoice("speak_off");
			}
		}
	}


	public bool sw_launchbutton_active() {
		if(!game.bbqMode.skillShotActive) {
			sw_backButton_active();
		}
		return true;
	}

	public bool sw_backButton_active()
	{
		audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f);

		// The first back press only leaves edit mode. The next one saves if any value was edited
		// and returns to menuSystem.
		if (isEditing)
		{
			isEditing = false;
			update_display();
			return false;
		}
		if (values_changed)
		{
			game.contextControls("SAVING", " ", " ");
			game.AV_settings.Save("", "game_settings");
			game.updateSettings();
		}
		//terminate this menu
		game.addToTerminateList(this.Name);
		//Add base menu
		game.add_mode(new menuSystem(game, "menu_base"));
		return false;
	}

	public void update_display()
	{
		if(!firstDraw) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}

		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "AUDIO/VIDEO SETTINGS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseImage("menu_arrow_yellow", -640, 145, -2, 0f, 0, 65535, 0, 0);
		game.display.baseImage("menu_arrow_green", -640, 145, -2, 0f, 0, 65535, 0, 0);

		int itemIndex = index;
		int lineY = 145;
		checkForCamera();
		// The selected item is always drawn on the top row at y 145, where the arrows sit,
		// followed by up to nine more. For example, index 5 of 13 draws items 5 to 12 on rows 145
		// to 495.
		for (int linesDrawn = 0; linesDrawn < 10; linesDrawn++)
		{
			game.drawItem(isEditing, lineY, items[itemIndex].display_string, items[itemIndex]._getValue().ToString(), items[itemIndex].value_type);
			lineY += 50;
			itemIndex++;
			if (itemIndex == count)
			{
				break;
			}
		}

		// The yellow arrow marks browsing and the green one marks editing; the unused arrow is
		// parked at x -640.
		if (!isEditing)
		{
			game.contextControls("BACK TO MAIN MENU", "CHOOSE SETTING", "CHANGE SETTING");
			game.display.update_image("menu_arrow_yellow", 60, 145, 0.0f);
			game.display.update_image("menu_arrow_green", -640, 145, 0.0f);
		}
		else
		{
			game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
			game.display.update_image("menu_arrow_yellow", -640, 145, 0.0f);
			game.display.update_image("menu_arrow_green", 50, 145, 0.0f);
		}
	}
}
