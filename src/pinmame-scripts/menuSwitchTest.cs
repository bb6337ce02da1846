/*
 * Keeps a rolling log of the last ten switch changes and shows it as ten text rows, newest at the
 * bottom. sw_any drops the oldest entry, appends a line such as SW 12 :label_ON, and rewrites
 * every row. When speakNswitchEnable is set, it also speaks the switch number. The start and menu
 * buttons are fed into sw_any as activations, and back or launch return to the main menu.
 */
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class menuSwitchTest : Mode
{
	public pinballController game;
	public string backgroundimage;
	public int index;
	public double default_timer_delay;
	public double timer_delay;
	public List<string> switchnames;
	private bool firstDraw = true;
	
	// Constructor
	public menuSwitchTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuswitchtest","system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
		default_timer_delay = 4.25;
		timer_delay = 0;
		
	}

	// mode_started
	public override void mode_started()
	{
		index = 0;
		// Exactly ten placeholder entries. sw_any keeps the count at ten by removing one before
		// adding one, and the rows are named swname_0 to swname_9.
		switchnames = new List<string>()
		{
			" ",
			" ",
			" ",
			" ",
			" ",
			" ",
			" ",
			" ",
			" ",
			" "
		};
		
		game.display.videoBase("menu_BG",-1);
		update_display();
	}
	
	// ===============================
	// switch handlers
	// typically if this were a dmd text font you dump the first row off if > 10 etc

	public override void sw_any(int sw, string name, int state)
	{
		switchnames.PopAt(0);
		string sw_name = (string)SwitchConfig.switch_visible_label[name];
		
		StringBuilder output = new StringBuilder("SW ");
		output.Append(sw);
		output.Append(" :"+sw_name);
		
		// State 0 adds _OFF and state 1 adds _ON; any other state gets no suffix and no click
		// sound.
		switch (state)
		{
			case 0:
				if (game.speakNswitchEnable) {
					speakNswitcher(sw, false);
				}
				output.Append("_OFF");
				audioHelper.playSFX("clickLeft");
				break;
			case 1:
				if (game.speakNswitchEnable) {
					speakNswitcher(sw, true);
				}
				output.Append("_ON");
				audioHelper.playSFX("clickRight");
				break;
		} 
		
		switchnames.Add(output.ToString());
		for (int i=0; i<switchnames.Count; i++)
		{
			StringBuilder lineName = new StringBuilder("swname_");
			lineName.Append(i);
			game.display.update_flat_text(lineName.ToString(), switchnames[i]);
		}
		
		
	}
	
	public void speakNswitcher(int number, bool edge)
	{
		// Splits the number into tens and units. For example, 47 gives lead 4 and tail 7, played
		// as X4A then XB7, followed by the on or off clip.
		int lead = number / 10;
		int tail = number % 10;
		
		// this voice script needs the aliases for A/B and such.
		audioHelper.playVoice("X"+lead+"A", true, true);
		audioHelper.playVoice("XB"+tail, false, false);
		
		if (edge) {
			audioHelper.playVoice("tester_on", false, false);
		} else {
			audioHelper.playVoice("tester_off", false, false);
		}
	}
	
	
	public bool sw_startButton_active()
	{
		// Start and menu are reported to sw_any as activations (state 1), with their switch
		// numbers looked up by name.
		sw_any(SwitchConfig.getSwitchNumber("startButton"), "startButton", 1);
		update_display();
		return false;
	}
	
	public bool sw_menuButton_active()
	{
		sw_any(SwitchConfig.getSwitchNumber("menuButton"), "menuButton", 1);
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
		delaySystem.cancel_all_delays();
		game.addToTerminateList(this.Name);
		game.add_mode(new menuSystem(game, "menu_base"));
		
		return false;
	}
	
	// ===============================
	// Flat text helper most text needed

	public void update_display()
	{
		if(!firstDraw) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}
		
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0f, 8f, "SWITCH TEST", 640, 70);
		for (int i=0; i<switchnames.Count; i++)
		{
			StringBuilder lineName = new StringBuilder("swname_");
			lineName.Append(i);
			
			int text_size = 3;
			UnityEngine.Color32 base_color = game.TCMoffwhite;
			// Row 9, at y 595 beside the arrow, holds the newest entry and is drawn larger and in
			// yellow.
			if (i == 9) {
				text_size = 4;
				base_color = game.TCMyellow;
			}
			
			game.display.baseTextFlat(lineName.ToString(), base_color, -20, 0f, text_size, " ", 90, 145+(i*50), 0, 0d, 1999d, "left");
		}
		
		game.display.baseImage("menu_arrow_yellow", 60, 595, -2);
		game.contextControls("BACK TO MAIN MENU", " ", " ");
	}
}
