/*
 * Read-only audits menu that lists twenty counters from game.game_audits, scrolled with the
 * flippers or volume buttons. Whether USB media is mounted is checked once when the mode starts.
 * If it is, start or menu writes every item to a dated CSV file and the controls show the export
 * option. update_display draws from the selected item down and shows total seconds played and
 * average game length as hours, minutes and seconds. Back, or launch when no skill shot is active,
 * returns to the system menu.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;

public class menuAudits : Mode
{
	public pinballController game;
	public string backgroundimage;
	public List<string> servoOptionText;
	public int index;
	public bool values_changed;
	public List<setting_options> items;
	int selectState;
	public bool isEditing;
	/// <summary>
	/// Set only in mode_started, so media plugged in later is not seen until the menu is reopened.
	/// </summary>
	private bool isUSBMediaMounted = false;

    bool firstDraw = true;

    public menuAudits(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuAudits", "system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
		index = 0;
		items = new List<setting_options>();
		values_changed = false;

	}

	public override void mode_started()
	{
		items.Add(game.game_audits.coins_inserted);
		items.Add(game.game_audits.games_played);
		items.Add(game.game_audits.total_seconds_played);
		items.Add(game.game_audits.average_game_length);
		items.Add(game.game_audits.total_modes_started);
		items.Add(game.game_audits.average_modes_started);
		items.Add(game.game_audits.total_modes_completed);
		items.Add(game.game_audits.average_modes_completed);
		items.Add(game.game_audits.total_hook_multiballs_started);
		items.Add(game.game_audits.average_hook_multiballs_started);
		items.Add(game.game_audits.total_hook_multiballs_completed);
		items.Add(game.game_audits.average_hook_multiballs_completed);
		items.Add(game.game_audits.left_lane_drains);
		items.Add(game.game_audits.right_lane_drains);
		items.Add(game.game_audits.extra_balls_lit);
		items.Add(game.game_audits.extra_balls_awarded);
		items.Add(game.game_audits.replaysAwarded);
		items.Add(game.game_audits.replayBackdowns);
		items.Add(game.game_audits.replayIncreases);
		items.Add(game.game_audits.highscore_credits_awards);

		this.isUSBMediaMounted = game.checkForUSBMediaMounted();

		Game.display.videoBase("menu_BG", -1);

		update_display();
	}

	/// <summary>
	/// Writes a header with today's date, a spacer row, then one display_string,value row per item
	/// in list order. The file name carries only the date, so a second export on the same day
	/// replaces the first, because WriteAllText overwrites an existing file.
	/// </summary>
	public void exportAsCSV() {
        string fileName = "TCM_audit_" + DateTime.Now.ToString("MM-dd-yy") + ".csv";

		List<string> lines = new List<string>();

		lines.Add("TCM AUDIT," + DateTime.Now.ToString("MM-dd-yy"));
		lines.Add(" , ");

		foreach(setting_options item in items) {
			lines.Add(item.display_string + "," + item._getValue().ToString());
		}

		string csvContent = string.Join(Environment.NewLine, lines);

         if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
         	System.IO.File.WriteAllText(@"/game/media/" + fileName, csvContent);
         } else {
         
         	System.IO.File.WriteAllText(@"c:\TCM_game\media\" + fileName, csvContent);
         }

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
		if (index < items.Count - 1)
		{
			index++;
		}
		update_display();
		return false;
	}

	public bool sw_menuButton_active() { //override the menubutton press to enter
        return sw_startButton_active();
    }

    public bool sw_startButton_active() {
		audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f);
		if(isUSBMediaMounted) {
			exportAsCSV();
		}
		return false;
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

		//go back to main menu
		game.add_mode(new menuSystem(game, "menu_base"));
		game.addToTerminateList(this.Name);
		return false;
	}

	public void update_display()
	{
		if(!firstDraw) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}

		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "AUDITS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseImage("menu_arrow_yellow", 60, 145, -2, 0L, 0, 65535, 0, 0);

		// This local copy lets the loop walk forward from the selected item without moving the
		// selection. The selected item therefore stays on the top row beside the fixed arrow.
		int index = this.index;
		int y = 145;
		string time_string = "";
		for (int i = 0; i < 10; i++)
		{

			// Items 2 and 3 are total_seconds_played and average_game_length in mode_started
			// order, so both are formatted as H:MM:SS. Every other item prints its raw value.
			switch(index) {
				case 2:
					time_string = ConvertSecondsToTimeStringHours((int)items[index].value);
					break;
				case 3:
					time_string = ConvertSecondsToTimeStringHours((int)items[index].value);
					break;
				default:
					time_string = items[index]._getValue().ToString();
					break;
			}

			game.drawItem(this.selectState == 1, y, items[index].display_string, time_string, items[index].value_type);
			y += 50;
			index++;
			// At most ten rows are drawn, and fewer near the end; for example, index 15 of 20
			// draws five rows at y 145 to 345.
			if (index == items.Count)
			{
				break;
			}
		}

		// The export hint appears only when media was found at mode start, matching the check in
		// sw_startButton_active.
		if(isUSBMediaMounted) {
			game.contextControls("BACK TO MAIN MENU", "SCROLL DATA", "EXPORT TO USB");
		}  else {
			game.contextControls("BACK TO MAIN MENU", "SCROLL DATA", " ");
		}
	}

	/// <summary>
	/// Splits the seconds with integer division and remainder; for example, 3725 gives 1, 2 and 5,
	/// printed 1:02:05. Hours are not wrapped at 24, so 90000 prints 25:00:00.
	/// </summary>
	public string ConvertSecondsToTimeStringHours(int totalSeconds)
	{

		int hours = totalSeconds / 3600;
		int remainingSeconds = totalSeconds % 3600;

		int minutes = remainingSeconds / 60;
		int seconds = remainingSeconds % 60;

		return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
	}


}
