/*
 * Shows per-switch edge counts and game statistics as a scrolling table that can be re-sorted in
 * nine orders. mode_started and the start button rebuild sortedSwitchData from
 * SwitchConfig.switchData through sortLocalCopy. update_display then draws up to fifteen rows of
 * it, starting at index. The flippers and volume buttons scroll, start and menu change the sort,
 * and back or launch return to the main menu.
 */
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class menuSwitchReports : Mode
{
	public pinballController game;
	public string backgroundimage;
	
	/// <summary>
	/// Static, so it is shared by every instance of this mode; each sort replaces it with a new
	/// list.
	/// </summary>
	static List<switch_log_structure> sortedSwitchData = new List<switch_log_structure>();
	/// <summary>
	/// Row count taken when the mode starts; the draw loop stops on reaching it.
	/// </summary>
	private int switchCount;
	private int index;
	private int sortType;
	private bool firstDraw = true;
	
	// Constructor
	public menuSwitchReports(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuAudits","system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
		// The background video is set at construction rather than in mode_started.
		Game.display.videoBase("menu_BG",-1);
	}
	
	// mode_started
	public override void mode_started()
	{
		switchCount = SwitchConfig.switchData.Count;
		
		index = 0;
		sortType = 0;
		sortLocalCopy();
		
		update_display();
	}

	// ===============================
	// import switch handlers
	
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
		game.addToTerminateList(this.Name);
		game.add_mode(new menuSystem(game, "menu_base"));
		
		return false;
	}
	
	public bool sw_menuButton_active()
	{
		sw_startButton_active();
		return false;
	}
	
	public bool sw_startButton_active()
	{
		audioHelper.playSFX("selectForward");
		// Cycles 0 to 8 and back to 0, matching the cases in sortLocalCopy and the labels in
		// update_display.
		if (++sortType > 8) {
			sortType = 0;
		}
		sortLocalCopy();
		update_display();
		
		return false;
	}
	
	// ===============================
	// handlers
	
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
	
	public bool sw_leftFlipper_active()
	{
		audioHelper.playSFX("clickLeft");
		if (index > 0) {
			index--;
		}
		
		update_display();
		return false;
	}
	
	public bool sw_rightFlipper_active()
	{
		audioHelper.playSFX("clickRight");
		// Scrolling is clamped so the first row is between 0 and 54, independent of switchCount;
		// the left flipper stops at 0.
		if (index < 54) {
			index++;
		}
		
		update_display();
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
		
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0f, 8f, "SWITCH REPORTS", 640, 70);
		
		string listMode = "";
		switch (sortType)
		{
			case 0:	listMode = "SWITCH INDEX";	break;
			case 1:	listMode = "RISING LOW";	break;
			case 2:	listMode = "RISING HIGH";	break;
			case 3:	listMode = "FALLING LOW";	break;
			case 4:	listMode = "FALLING HIGH";	break;
			case 5:	listMode = "AVERAGE LOW";	break;
			case 6:	listMode = "AVERAGE HIGH";	break;
			case 7:	listMode = "DELTA -";		break;
			case 8:	listMode = "DELTA +";		break;
		}
		game.display.baseTextFlat("sort_byA", game.TCMoffwhite, -20, 0f, 3f, "SORT BY:", 1125, 55);
		game.display.baseTextFlat("sort_byB", game.TCMoffwhite, -20, 0f, 3f, listMode, 1125, 85);

		game.display.baseTextFlat("sw#", game.TCMoffwhite, -5, 0.0f, 2f, "#", 50, 145, 0, 0d, 1999d, "left");
		game.display.baseTextFlat("swName", game.TCMoffwhite, -5, 0.0f, 2f, "SWITCH NAME", 100, 145, 0, 0d, 1999d, "left");
		game.display.baseTextFlat("swRising", game.TCMoffwhite, -5, 0.0f, 2f, "RISING", 600, 145);
		game.display.baseTextFlat("swFalling", game.TCMoffwhite, -5, 0.0f, 2f, "FALLING", 750, 145);
		game.display.baseTextFlat("swDelta", game.TCMoffwhite, -5, 0.0f, 2f, "EDGE DELTA", 900, 145);
		game.display.baseTextFlat("swAverage", game.TCMoffwhite, -5, 0.0f, 2f, "AVERAGE/GAME", 1050, 145);
		game.display.baseTextFlat("swLast", game.TCMoffwhite, -5, 0.0f, 2f, "LAST GAME", 1200, 145);
		
		int start_index = index;
		int y_pos = 180;
		// Draws up to fifteen rows at 30-pixel steps from y 180, below the header at 145. For
		// example, with 55 switches and a start index of 50, rows 50-54 are drawn and then the
		// loop stops.
		for (int i=0; i<15; i++)
		{
			drawSwitchReportLine(y_pos, start_index);
			
			y_pos += 30;
			if (++start_index == switchCount) {
				break;
			}
		}
		game.contextControls("BACK TO MAIN MENU", "SCROLL", "CHANGE SORTING");
	}
	
	public void drawSwitchReportLine(int yPos, int theIndex)
	{
		// Each element name joins a column prefix (0_ to 6_), the row's y position and the data
		// index. For example, 2_name_180 0 is the rising count on the first row, so every cell
		// gets its own name.
		StringBuilder sbName = new StringBuilder("name_");
		sbName.Append(yPos.ToString()+" "+theIndex);
		
		game.display.baseTextFlat("0_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, ""+sortedSwitchData[theIndex].switchIndex, 50, yPos, 0, 0d, 1999d, "left");
		// The name column looks up the display label by the switch's name in switch_visible_label.
		game.display.baseTextFlat("1_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, (string)SwitchConfig.switch_visible_label[sortedSwitchData[theIndex].switchName], 100, yPos, 0, 0d, 1999d, "left");
		game.display.baseTextFlat("2_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, ""+sortedSwitchData[theIndex].risingEdges, 600, yPos);
		game.display.baseTextFlat("3_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, ""+sortedSwitchData[theIndex].fallingEdges, 750, yPos);
		game.display.baseTextFlat("4_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, ""+sortedSwitchData[theIndex].edgeDelta, 900, yPos);
		game.display.baseTextFlat("5_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, ""+sortedSwitchData[theIndex].gameAverage, 1050, yPos);
		game.display.baseTextFlat("6_"+sbName.ToString(), game.TCMoffwhite, -5, 0.0f, 3f, ""+sortedSwitchData[theIndex].lastGame, 1200, yPos);
	}
	
	public void sortLocalCopy()
	{
		// The shared list is copied before sorting so SwitchConfig.switchData keeps its order.
		// Case 0 sorts by switch index; odd cases sort ascending and even cases descending, by
		// swapping x and y in the comparison. List.Sort is not stable, so entries with equal
		// values can appear in any order.
		sortedSwitchData = new List<switch_log_structure>(SwitchConfig.switchData);
		switch (sortType)
		{
			case 0:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return x.switchIndex.CompareTo(y.switchIndex);
					}
				);
				break;
			
			case 1:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return x.risingEdges.CompareTo(y.risingEdges);
					}
				);
				break;
			
			case 2:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return y.risingEdges.CompareTo(x.risingEdges);
					}
				);
				break;
			
			case 3:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return x.fallingEdges.CompareTo(y.fallingEdges);
					}
				);
				break;
			
			case 4:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return y.fallingEdges.CompareTo(x.fallingEdges);
					}
				);
				break;
			
			case 5:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return x.gameAverage.CompareTo(y.gameAverage);
					}
				);
				break;
			
			case 6:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return y.gameAverage.CompareTo(x.gameAverage);
					}
				);
				break;
			
			case 7:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return x.edgeDelta.CompareTo(y.edgeDelta);
					}
				);
				break;
			
			case 8:
				sortedSwitchData.Sort(
					delegate(switch_log_structure x, switch_log_structure y) {
						return y.edgeDelta.CompareTo(x.edgeDelta);
					}
				);
				break;
		}
	}
}
