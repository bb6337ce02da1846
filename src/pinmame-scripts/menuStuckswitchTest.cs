/*
 * Lists every switch that is currently not inactive, and sw_any redraws the list on any switch
 * change. The start and menu buttons cycle an exclusion filter that hides switches by name or by
 * switch-number range. The back and launch buttons return to the main menu.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class menuStuckswitchTest : Mode
{
	public pinballController game;
	public string backgroundimage;
	public int index;
	public double default_timer_delay;
	public double timer_delay;
	/// <summary>
	/// Index into filterText, cycled from 0 to 4 by the start button.
	/// </summary>
	private int filterWhich = 0;
	
	private List<string> filterText = new List<string> {
		"NONE", "OPTOS", "TROUGH", "CABINET", "NON-OPTOS"
	};
	private bool firstDraw = true;
	
	// Constructor
	public menuStuckswitchTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuStuckswitchTest","system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
	}

	// mode_started
	public override void mode_started()
	{
		index = 0;
		
		Game.display.videoBase("menu_BG",-1);
		update_display();
	}
	
	// ===============================
	// switch handlers
	
	public bool sw_startButton_active()
	{
		audioHelper.playSFX("selectForward");
		if (++filterWhich > 4) {
			filterWhich = 0;
		}
		update_display();
		return false;
	}
	
	public bool sw_menuButton_active()
	{
		sw_startButton_active();
		return false;
	}
	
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
		
		// Pending delays are cancelled before the mode is swapped out.
		delaySystem.cancel_all_delays();
		game.addToTerminateList(this.Name);
		game.add_mode(new menuSystem(game, "menu_base"));
		
		return false;
	}

	// ===============================
	// Flat text helper most text needed

	public override void sw_any(int sw, string name, int state)
	{
		update_display();
	}

	public void update_display()
	{
		if(!firstDraw) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}
		
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0f, 8f, "STUCK SWITCH TEST", 640, 70);
		game.display.baseTextFlat("sort_byAS", game.TCMoffwhite, -20, 0f, 4f, "EXCLUDE:", 1125, 50);
		game.display.baseTextFlat("sort_byBS", game.TCMoffwhite, -20, 0f, 4f, filterText[filterWhich], 1125, 90);
		int x_pos = 50;
		int y_pos = 145;
		
		
		int pf_display_count = 0;
		int switch_count = pinAPI.getSwitchCount();
		for (int i=0; i<switch_count; i++)
		{
			// Rows step 50 down from 145. After the row at 595 the next item moves to a second
			// column at x 700, and moving to a third column (x 1350) ends the loop, so at most
			// twenty switches are shown.
			if (y_pos > 595) {
				x_pos += 650;
				y_pos = 145;
				
				if (x_pos > 1200) {
					break;
				}
			}
			
			(string, string) switch_state = SwitchConfig.getState((byte)i);
			string switch_name = switch_state.Item1;
			string state_string = switch_state.Item2;
			int switch_index = SwitchConfig.getSwitchNumber(switch_name);
			
			// Exclude unconnected switches
			if (switch_name.Contains("no_switch")) {
				continue;
			}
			
			// Exclusion state
			if (switch_name.Contains(filterText[filterWhich].ToLower())) {
				continue;
			}
			
			// Which are which
			string human_name = (string)SwitchConfig.switch_visible_label[switch_name];
			// OPTOS hides switch numbers 40-55, CABINET hides numbers above 79, and NON-OPTOS
			// keeps only 40-55.
			if (filterWhich == 1 && switch_index > 39 && switch_index < 56) {
				continue;
			}
			if (filterWhich == 3 && switch_index > 79) {
				continue;
			}
			if (filterWhich == 4 && (switch_index < 40 || switch_index > 55)) {
				continue;
			}
			
			// Only switches whose state text lacks INACTIVE are drawn; pf_display_count keeps the
			// element names unique.
			if (!state_string.Contains("INACTIVE"))
			{
				game.display.baseTextFlat(Name+"_switch_"+pf_display_count, game.TCMoffwhite, -20, 0f, 3f, human_name, x_pos, y_pos, 0, 0d, 1999d, "left");
				game.display.baseTextFlat(Name+"_state_"+pf_display_count, game.TCMoffwhite, -20, 0f, 3f, state_string.ToUpper(), x_pos+420, y_pos, 0, 0d, 1999d, "left");
				pf_display_count++;
				
				y_pos += 50;
			}
		}
		
		game.contextControls("BACK TO MAIN MENU", "UNUSED", "CHANGE EXCLUSION");
	}
}
