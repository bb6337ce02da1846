using System;
using System.Collections.Generic;
using System.Text;

/**
 * A mode for testing coils manually
 */
public class menuCoilTest : Mode
{
	public pinballController game;
	public string backgroundimage;
	public List<setting_options> items; 
	public int index;
	public List<int> visible_items;
	public bool isEditing;
	public bool values_changed;
	List<string> coilStrings;


	// variables for cycle test
	int cycleTestIndex;
	bool cycleTestRunning;
	/// <summary>
	/// Coil keys ordered by getIndex(). The cycle test walks this list.
	/// </summary>
	List<string> coilInOrder = new List<string>();
	double cycleTimerGap;
	int cycleTestCount;
	int cycleTestTarget;

	// flags/variables so we don't redraw things
	private int currentValue = -1;
	private bool firstDraw = true;


	public menuCoilTest(pinballController game, string backgroundimage = "menu_base")
			: base(game, 9999, "menuCoilTest", "system")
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
		pinAPI.disable_flippers();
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
		// The three cycle-test rows follow the 26 coil rows at indexes 26, 27 and 28. The index
		// checks in the button handlers, update_display and testCoilManual depend on these
		// positions.
		items.Add(game.coil_settings.cycleTest);
		coilStrings.Add("cycleTest");
		items.Add(game.coil_settings.cycleTestCount);
		coilStrings.Add("cycleTestCount");
		items.Add(game.coil_settings.cycleTestGap);
		coilStrings.Add("cycleTestGap");

		// build a list of all the coils in index order
		// loop the 24 index 0-23
		for (int i=0; i<=23; i++)
		{
			// find the coil with index i
			foreach(KeyValuePair<string, coil> entry in coilControl.coils)
			{
				if (entry.Value.getIndex()==i)
				{
					coilInOrder.Add(entry.Key);
				}
			}
		}
		game.display.videoBase("menu_BG", -1);

		this.update_display();

	}


	// input functions

	public bool sw_startButton_active()
	{
		// if on cycle test row, start cycle test if not running
		if (index == 26)
		{
			if (!cycleTestRunning) {
				startCycleTest();
				// startCycleTest has already redrawn, so skip the shared redraw below.
				return true;
			} else
			{
				stopCycleTest();
			}
		}
		else if (index == 27)
		{
			if (!this.isEditing)
			{
				audioHelper.playSFX("selectForward");
				this.isEditing = true;
			}
			else if (this.isEditing)
			{
				audioHelper.playSFX("selectBack");
				this.isEditing = false;
			}
		}
		else if (index == 28)
		{
			if (!this.isEditing)
			{
				audioHelper.playSFX("selectForward");
				this.isEditing = true;
			}
			else if (this.isEditing)
			{
				audioHelper.playSFX("selectBack");
				this.isEditing = false;
			}
		} 
		else
		{
			testCoilManual();
		}
		
		this.update_display();
		return false;
	}

	public void startCycleTest()
	{
		cycleTestRunning = true;
		// Starts at -1 so the first nextCoilAutoTest step increments to coil 0.
		cycleTestIndex = -1;
		// The gap setting is in milliseconds. Its whole value over 1000.0 gives seconds for
		// delaySystem, e.g. 500 -> 0.5.
		cycleTimerGap = ((int)game.coil_settings.cycleTestGap.value/1000.0);
		// cycleTestCount is the 1-based number of the pass in progress.
		cycleTestCount = 1;
		cycleTestTarget = (int)game.coil_settings.cycleTestCount.value;
		// Redraw first. With cycleTestRunning set, this draws the test screen and creates the
		// cycleText fields that the next two calls update.
		update_display();
		updateNextSeconds();
		updateNextCoil(cycleTestIndex+1);
		
		// play sound single for starting cycle 
		audioHelper.playSFX("clickRight");

		// The first coil fires one second after starting. Later coils use cycleTimerGap.
		delaySystem.delay("oneThousandMillis", this.Name, 1.0, delegate ()
		{
			// then test the first coil
			nextCoilAutoTest();
		}, null);
	}

	public void stopCycleTest()
	{
		cycleTestRunning = false;
		cycleTestIndex = 0;
		// Any of the three named delays may be pending, so all are cancelled to stop the chain.
		delaySystem.cancel_delayed("oneThousandMillis", this.Name);
		delaySystem.cancel_delayed("oneThousandMillisA", this.Name);
		delaySystem.cancel_delayed("oneThousandMillisB", this.Name);
		// cycleTestRunning is now false, so this draws the coil list again.
		update_display();
	}

	public void nextCoilAutoTest()
	{

		audioHelper.playSFX("clickRight");
		cycleTestIndex++;

		// Index 24 is one past the last coil, so a pass is finished.
		if (cycleTestIndex == 24)
		{
			cycleTestCount++;
			// Passes continue while count <= target. With target 3, the third pass ends with count
			// 4 and the test finishes.
			if (cycleTestCount < cycleTestTarget+1)
			{
				cycleTestIndex = -1;

				// Two-second pause between passes before starting again at coil 0.
				delaySystem.delay("oneThousandMillisA", this.Name, 2.0, delegate ()
				{
					// start the next cycle
					nextCoilAutoTest();
				}, null);
				return;
			} else
			{
				// play sound for complete
				audioHelper.playSFX("changeScoopDoes");
				delaySystem.delay("oneThousandMillisB", this.Name, 2.0, delegate ()
				{
					// on finish, call the stop function
					stopCycleTest();
				}, null);
				return;
			}
			
		}
		testCoilAuto(coilInOrder[cycleTestIndex]);
		game.display.update_flat_text("cycleText2", coil2String2Men(cycleTestIndex));
		updateNextSeconds();
		// On the last coil this passes 24, which shows CYCLE COMPLETE.
		updateNextCoil(cycleTestIndex + 1);
		// Each step schedules the next under the same delay name, which stopCycleTest cancels.
		delaySystem.delay("oneThousandMillis", this.Name, cycleTimerGap, delegate ()
		{
			// then test the next coil
			nextCoilAutoTest();
		}, null);
		// Shows e.g. CYCLE 2 / 3.
		StringBuilder cycleText =  new StringBuilder("CYCLE ");
		cycleText.Append(cycleTestCount);
		cycleText.Append(" / ");
		cycleText.Append(cycleTestTarget);
		game.display.update_flat_text("cycleText5", cycleText.ToString());
	}

	public void testCoilManual()
	{
		switch (index)
		{
			// currentValue is the selected row's value, stored by update_display.
			case 14: // regular magnet (disable+pulse)
				coilControl.coils["magnet"].disableCoilHold();
				coilControl.coils["magnet"].pulse(this.currentValue);
				break;
			case 15: // catch magnet (pulse with hold)
				// Cast to byte, so only values 0-255 pass through unchanged.
				coilControl.coils["magnet"].configureCoilHold(1000, (byte) currentValue);
				coilControl.coils["magnet"].pulse(-1);
				break;
			case 16: // hold magnet (pulse with hold)
				coilControl.coils["magnet"].configureCoilHold(1000, (byte)currentValue);
				coilControl.coils["magnet"].pulse(-1);
				break;
			// The shaker row ignores its setting and uses fixed arguments.
			case 25: // shaker
				game.knockershakermode.shakeItBaby(1000, 12);
				break;
			default: // standard pulsed coil (disable+pulse)
				// Rows sharing a coil fire that coil with their own value. For example, rows 8 and
				// 9 both pulse autofire.
				coilControl.coils[this.coilStrings[this.index]].pulse(this.currentValue);
				break;
		}

	}

	public void testCoilAuto(string coilKey)
	{
		switch (coilKey)
		{
			// The cycle test uses the saved catch duty, not the selected row.
			case "magnet": // catch magnet (pulse with hold)
				coilControl.coils["magnet"].configureCoilHold(1000, (byte)game.coil_settings.magnetCatchDuty.value);
				coilControl.coils["magnet"].pulse(-1);
				break;
			case "shaker": // shaker
				game.knockershakermode.shakeItBaby(250, 15);
				break;
			default: // standard pulsed coil (disable+pulse)
				coilControl.coils[coilKey].pulse(-1);
				break;
		}
	}

	public string coil2String2Men(int index)
	{
		// Gives "COIL # 3 " followed by the upper-cased key. index must be within coilInOrder.
		StringBuilder strBuilder = new StringBuilder("COIL # ");
		strBuilder.Append(index + " ");
		strBuilder.Append(coilInOrder[index].ToUpper());
		return (strBuilder.ToString());
	}

	public void updateNextSeconds()
	{
		// Writes only the NEXT: label. The coil name goes to cycleText4.
		StringBuilder strBuilder = new StringBuilder("");
		strBuilder.Append("NEXT:");
		game.display.update_flat_text("cycleText3", (strBuilder.ToString()));
	}

	public void updateNextCoil(int index)
	{
		if (index == 24)
		{
			game.display.update_flat_text("cycleText4", "CYCLE COMPLETE");
			return;
		}
		game.display.update_flat_text("cycleText4", (coil2String2Men(index)));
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
			// Editing can only be entered on rows 27 and 28, and the flippers stay on that row
			// while editing. So only count and gap change here.
			this.values_changed = true;
			this.items[this.index].dec(true);
			this.update_display();
			return false;
		}
		this.index--;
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

	// back button - cancel the cycle test, leave editing, or return to the main menu
	public bool sw_backButton_active()
	{
		audioHelper.playSFX("selectBack");
		// A running test is only stopped. Another press is needed to leave editing or the menu.
		if (this.cycleTestRunning)
		{
			// cancel the run and stop it if it is going
			this.stopCycleTest();
			return false;
		}
		if (this.isEditing)
		{
			this.isEditing = false;
			this.update_display();
			return false;
		}

		// save the cycle test count and gap if changed
		if (this.values_changed)
		{
			// Written only when count or gap was edited. apply_settings below runs on every exit.
			game.coil_settings.Save("", "game_settings");
		}
		// apply any coil changes from the settings
		coilControl.apply_settings(game);

		// 48V stays on while a game is running.
		if (!game.gameStarted) pinAPI.disable_48Vcoil();

		// back to the main menu
		game.addToTerminateList(this.Name);
		menuSystem _menu = new menuSystem(game, "menu_base");
		game.add_mode(_menu, true);

		return false;
	}

	public void drawTestScreen()
	{
		// instead of drawing the coil list, draw the cycle test screen
		game.display.empty_base_trashes();
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0.0f, 8f,
			"COIL CYCLE TEST", 640, 70, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("cycleText1", game.TCMoffwhite, -20, 0.0f, 8f,
			"NOW TESTING:", 640, 200, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");
		// cycleText2-5 start as a blank space and are filled by name while the test runs.
		game.display.baseTextFlat("cycleText2", game.TCMoffwhite, -20, 0.0f, 6f,
			" ", 640, 280, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("cycleText3", game.TCMoffwhite, -20, 0.0f, 6f,
			" ", 640, 420, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("cycleText4", game.TCMoffwhite, -20, 0.0f, 6f,
			" ", 640, 500, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("cycleText5", game.TCMoffwhite, -20, 0.0f, 5f,
			" ", 640, 600, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");
		game.contextControls("CANCEL", " ", "CANCEL");

	}

	public void update_display()
	{
		// if the cycle test is running, draw that instead
		if (cycleTestRunning)
		{
			drawTestScreen();
			return;
		}

		if(!firstDraw)
		{
			game.display.empty_base_trashes();
		} else
		{
			firstDraw = false;
		}

		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0.0f, 8f,
			"COIL TEST", 640, 70, 0, 0.0f, 1999.0f, "center", "TCM_1", false, "appendText_DH_flat");

		// draw the thing next to the current item
		game.display.baseImage("menu_arrow_yellow", -640, 145, -2);
		game.display.baseImage("menu_arrow_green", -640, 145, -2);
		// loop through at most 10 items, showing current item as highlighted and render the strings
		int _index = this.index;
		int ydraw = 145;
		for (int i = 0; i < 10; i++)
		{
			game.drawItem(this.isEditing, ydraw, items[_index].display_string, items[_index]._getValue().ToString(), items[_index].value_type);
			// On the cycle-test row, currentValue keeps its previous value.
			if (i == 0 && index!=26)
			{
				this.currentValue = (int)items[_index]._getValue();
			}
			ydraw += 50;
			_index++;
			if (_index == items.Count) break; // out of options, kick out of loop
		}
		// the cycle test rows get different contexts
		if (index == 26)
		{
			game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "START CYCLE TEST");
		}
		else if (index == 27)
		{
				if (this.isEditing)
			{
				game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
			}
			else
			{
				game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "CHANGE SETTING");
			}
		}
		else if (index == 28)
		{
			if (this.isEditing)
			{
				game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
			}
			else
			{
				game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "CHANGE SETTING");
			}
		} else
		{
			game.contextControls("BACK TO MAIN MENU", "CHOOSE COIL", "TEST COIL");
		}

		// draw the arrows in the new position
		game.display.update_image("menu_arrow_yellow", 60, 145, 0.0f);
		game.display.update_image("menu_arrow_green", -640, 145);

	}



}
