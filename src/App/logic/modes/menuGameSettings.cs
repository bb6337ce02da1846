/// <summary>
/// Presents an editable list of gameplay and coil settings on a menu screen and saves them when the
/// player leaves. mode_started fills items with the settings objects in a fixed order, which
/// update_display relies on for its special cases. It also powers PWM and the 48V coils when no
/// game is running. The flippers and volume buttons move index or, while isEditing is set, step the
/// selected value, and start or menu toggles editing. Back saves only if values_changed was set,
/// then swaps this mode for the main system menu. While the door sling item is being edited, a
/// magnet switch hit runs a timed sling test.
/// </summary>
public class menuGameSettings : Mode {
	public pinballController game;
	public System.Collections.Generic.List<setting_options> items;
	public int index;
	public int count;
	public System.Collections.Generic.List<int> visible_items;
	public bool isEditing;
	/// <summary>
	/// Set by any value step and not cleared here, so leaving after any step saves both settings
	/// groups, even if the value was stepped back to where it started.
	/// </summary>
	public bool values_changed;
	public string backgroundimage;
	public bool menuActive;
	public bool slingTestActive;
	private bool firstDraw = true; //this is used to prevent blank base from being set when we come back to menu from plunger settings
	
	public menuGameSettings(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menugamesettings", "system") {
		this.game = game;
		this.backgroundimage = backgroundimage;
		items = new System.Collections.Generic.List<setting_options>();
		visible_items = new System.Collections.Generic.List<int>();
		index = 0;
		isEditing = false;
		values_changed = false;
	}
	
	public override void mode_started() {
		// Position in this list matters: update_display treats indices 14, 15, 16 and 24 specially
		// by position, so inserting or reordering entries moves those display rules onto other
		// settings.
		items.Add(game.gameplay_settings.balls_per_game); //0 - displays as is
		items.Add(game.gameplay_settings.tilt_warnings_max); //1 - displays as is
		items.Add(game.gameplay_settings.tilt_cooldown); //2 - displays as is
		items.Add(game.gameplay_settings.ball_save_timer); //3 - displays as is
		items.Add(game.gameplay_settings.MB_save_timer); //4 - displays as is
		items.Add(game.gameplay_settings.risk_save_timer); //5 - displays as is
		items.Add(game.gameplay_settings.ball_search_time); //6 - displays as is
		items.Add(game.gameplay_settings.ball_launch_hold); //7 - displays as is
		items.Add(game.gameplay_settings.allow_1_ball_missing); //8 - YES, NEVER
		items.Add(game.gameplay_settings.door_sling_hold_time); //9 - ms

		items.Add(game.coil_settings.magnetCatchDuty); //10 - factory_coil_duty, max_factory_coil_duty
		items.Add(game.gameplay_settings.door_sling_adjust); //11 - -10 to +10, MAGNET SLING TEST
		items.Add(game.coil_settings.magnet); //12 - coil hold time
		items.Add(game.gameplay_settings.apron_brightness); //13 - 0-128
		items.Add(game.gameplay_settings.highScoreTimeout); //14 - s
		items.Add(game.gameplay_settings.ballLaunchTimeout); //15 - s
		items.Add(game.gameplay_settings.cookModeUnitsIndex); //16 - temperature units

		items.Add(game.gameplay_settings.grinderMaxGrindTime); //17 - 600s - 60min
		items.Add(game.gameplay_settings.captiveBallSpotted); //18 - number 1-50
		items.Add(game.gameplay_settings.pamShotsSpotted); //19 - number 1-50
		items.Add(game.gameplay_settings.countdownVoice); //20 - NEVER, VOICE1, VOICE2, VOICE3, VOICE4
		items.Add(game.gameplay_settings.countdownVoiceFrom); //21 - NEVER, 5, 10
		items.Add(game.gameplay_settings.speakerClock); //22 - NEVER, SOMETIMES, ALWAYS
		items.Add(game.gameplay_settings.stickyBallTimeoutSeconds); //23 - number 1-60

		items.Add(game.gameplay_settings.flipperDisableTimer); //24 - seconds
		items.Add(game.gameplay_settings.flipperStatusAfter); //25
		items.Add(game.gameplay_settings.flipperStatusPerScreen); //26 - seconds
		items.Add(game.gameplay_settings.modeScoreBeatShowFor); //27 - seconds
		items.Add(game.gameplay_settings.combo_chain_time); //28 - seconds
		items.Add(game.gameplay_settings.lightExtraBallModes); //29 - DONCARE, MULTIBALL, WIZARD
		items.Add(game.gameplay_settings.combosToHoldMultiplier); //30 - NUMBER, 0 removes hold

		items.Add(game.gameplay_settings.adult_mode); //31 - YES (ADULT), NEVER (KID)
		items.Add(game.gameplay_settings.tournamentModeSetting); //32 - YES (TOURNAMENT), NEVER (REGULAR)
		items.Add(game.gameplay_settings.riskyBallEnabled); //33 - YES (ENABLED), NEVER (DISABLED)

		// Cached size used by the display loop as its stop point.
		count = items.Count;
		Game.display.videoBase("menu_BG", -1);
		update_display();
		// Coil power is switched on only outside a game, and sw_backButton_active switches it off
		// again on exit under the same condition.
		if (!game.gameStarted) {
			pinAPI.enablePWM();
			pinAPI.enable_48Vcoil();
		}
		menuActive = true;
		slingTestActive = false;
	}
	
	public bool sw_startButton_active() {
		if (!isEditing) {
			audioHelper.playSFX("selectForward");
			isEditing = true;
			// Items are matched by display text, so this check and the others like it depend on
			// the exact label of the door sling setting.
			if (items[index].display_string == "DOOR SLING ADJUST") {
				game.doorMode.changeDoor("open", true);
				pinAPI.blinkLight("door_kill_square", game.arrowColorBlue, 2, 1);
			}
		} else if (isEditing) {
			audioHelper.playSFX("selectBack");
			isEditing = false;
		}	
		update_display();
		return false;
	}

	public bool sw_menuButton_active() {
		// The menu button behaves exactly like start and toggles edit mode.
		sw_startButton_active();
		return false;
	}
	
	/// <summary>
	/// Volume up maps to the right flipper, volume down to the left.
	/// </summary>
	public bool sw_volumeUp_active() {
		sw_rightFlipper_active();
		return false;
	}
	
	public bool sw_volumeDown_active() {
		sw_leftFlipper_active();
		return false;
	}
	
	public bool sw_leftFlipper_active() {
		audioHelper.playSFX("clickLeft");
		if (isEditing) {
			values_changed = true;
			items[index].dec(true);
			update_display();
			// The percent setting is scaled to the 0-128 range with integer math: 50 gives
			// 50*128/100 = 64, and 33 gives 4224/100 = 42.
			if (items[index].display_string == "APRON BRIGHTNESS") { //update inlane brightness live
				int brightnessPercent = game.gameplay_settings.apron_brightness.value;
				game.apronBrightness = brightnessPercent * 128/100;
				pinAPI.setGI(24, (byte)game.apronBrightness);
			}
			return false;
		} else {
			// Clamped at the first item, with no wrap to the end.
			if (index > 0) {
				index--;
			}
			update_display();
			return false;
		}
	}
	
	public bool sw_rightFlipper_active() {
		audioHelper.playSFX("clickRight");
		if (isEditing) {
			values_changed = true;
			items[index].inc(true);
			update_display();
			if (items[index].display_string == "APRON BRIGHTNESS") { //update inlane brightness live
				int brightnessPercent = game.gameplay_settings.apron_brightness.value;
				game.apronBrightness = brightnessPercent * 128/100;
				pinAPI.setGI(24, (byte)game.apronBrightness);
			}
			return false;
		} else {
			// Clamped at the last item, with no wrap to the start.
			if (index < items.Count-1) {
				index++;
			}
			update_display();
			return false;
		}
	}
	
	public bool sw_launchbutton_active() {
		// Acts as back only when no skill shot is active, and returns true either way.
		if (game.bbqMode.skillShotActive == false) {
			sw_backButton_active();
		}
		return true;
	}
	
	public bool sw_backButton_active() {
		// Runs on every back press, so the door light also clears when only leaving edit mode.
		pinAPI.led_disable("door_kill_square", 1);
		if (isEditing) {
			isEditing = false;
			update_display();
		} else {
			// With no changes, nothing is written and the mode just exits.
			if (values_changed) {
				game.contextControls("SAVING", " ", " ");
				//save settings
				game.gameplay_settings.Save("", "game_settings");
				game.coil_settings.Save("", "game_settings"); //items 10 and 12 are coil settings
				// Runs after both groups are saved so the game picks up the new values.
				game.updateSettings();
			}
			if (game.gameStarted == false) {
				pinAPI.disablePWM();
				pinAPI.disable_48Vcoil();
				// Resets the ball search flag that sw_magnet_check_active clears when a sling test
				// starts.
				game.ballsearch.disable48VafterFind = true;
			}
			// The current mode is queued for termination before the main menu mode is added.
			game.addToTerminateList(this.Name);
			game.add_mode(new menuSystem(game, "menu_base"));
		}
		return false;
	}
	
	public bool sw_rear_door_scoop_active() {
		// The scoop is kicked only while a sling test runs, two delay units after the switch
		// fires, keyed to this mode's name.
		if (slingTestActive) {
			delaySystem.delay("slingTestSCOOPIEKICK", this.Name, 2, new AnonDelayedHandler(() => {
				coilControl.coils["rear_door_scoop"].pulse(); //this is to prevent balls from staying in the scoop when the tester ends
			}));
		}
		return true;
	}
	
	//
	//MAGNET SLING TEST
	//
	public void endTest() {
		// Called by the delay that sw_magnet_check_active schedules 4.5 units after the test
		// starts.
		slingTestActive = false;
		game.display.Text("MAGNET SLING TEST END");
		// If the player is still on the sling item, the light returns to blinking and coil power
		// is restored for another run. Otherwise the light is turned off.
		if (items[index].display_string == "DOOR SLING ADJUST") {
			pinAPI.blinkLight("door_kill_square", game.arrowColorBlue, 2, 1);
			pinAPI.enablePWM();
			pinAPI.enable_48Vcoil();
		} else {
			pinAPI.led_disable("door_kill_square", 1);
			game.ballsearch.disable48VafterFind = true;
		}
	}
	
	public bool sw_magnet_check_active() {
		// A test starts only when none is running, editing is on, the door sling item is selected
		// and no game is in progress. Each guard returns true.
		if (slingTestActive) { return true; }
		if (isEditing == false) { return true; }
		if (items[index].display_string != "DOOR SLING ADJUST") { return true; }
		if (game.gameStarted == true) {
			return true;
		}
		game.display.Text("MAGNET SLING TEST BEGIN");
		game.ballsearch.disable48VafterFind = false;
		coilControl.apply_settings(game); //wake up 48V
		slingTestActive = true;
		pinAPI.led_color("door_kill_square", game.arrowColorBlue, 1);
		game.doorMode.magnaDoorSling();
		// slingTestActive stays set until endTest runs, which blocks a second test from starting
		// during this one.
		delaySystem.delay("slingbladeDISABLE", this.Name, 4.5, new AnonDelayedHandler(() => {
			endTest();
		}));
		return true;
	}
	
	public void update_display() {
		
		// Every redraw after the first clears the previous base items before drawing again.
		if (firstDraw == false) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}
		
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0.0f, 8.0f, "GAMEPLAY SETTINGS", 640, 70, 0, 0, 1999, "center", "TCM_1"); //2 line -20 y pos, 1 line 0 y
		
		//makes all arrows hidden, updates the position later in the code section below
		game.display.baseImage("menu_arrow_yellow", -640, 145, -2);
		game.display.baseImage("menu_arrow_green", -640, 145, -2);
		
		// The list scrolls so the selected item is always the top row at y 145, where the arrows
		// sit, with up to 10 rows 50 units apart. With index 30 and count 34, rows 30 to 33 are
		// drawn at y 145, 195, 245 and 295, and the loop stops when itemIndex reaches 34.
		int itemIndex = index;
		int ypos = 145;
		for (int i = 0; i < 10; i++) {
			// Items 14, 15 and 24 (the two timeouts and the flipper disable timer, by
			// mode_started's order) show a blank unit instead of value_type when their value is
			// zero.
			if (itemIndex == 14) {
				if (items[itemIndex]._getValue().ToString() == "0") { //0 is shown as NEVER
					game.drawItem(isEditing, ypos, items[itemIndex].display_string, "NEVER", " ");
				} else {
					game.drawItem(isEditing, ypos, items[itemIndex].display_string, items[itemIndex]._getValue().ToString(), items[itemIndex].value_type);
				}
			} else if (itemIndex == 15) {
				if (items[itemIndex]._getValue().ToString() == "0") { //0 is shown as NEVER
					game.drawItem(isEditing, ypos, items[itemIndex].display_string, "NEVER", " ");
				} else {
					game.drawItem(isEditing, ypos, items[itemIndex].display_string, items[itemIndex]._getValue().ToString(), items[itemIndex].value_type);
				}
			} else if (itemIndex == 16) {
				string unitsValue = items[itemIndex]._getValue().ToString();
				string stringValue;

				// Only 0 and 1 have their own names, and any other value shows as FAHRENHEIT.
				if (unitsValue == "0") {
					stringValue = "KELVIN";
				} else if (unitsValue == "1") {
					stringValue = "CELSIUS";
				} else {
					stringValue = "FAHRENHEIT";
				}

				game.drawItem(isEditing, ypos, items[itemIndex].display_string, stringValue, items[itemIndex].value_type);
			} else if (itemIndex == 24) {
				if (items[itemIndex]._getValue().ToString() == "0") { //0 is shown as NEVER
					game.drawItem(isEditing, ypos, items[itemIndex].display_string, "NEVER", " ");
				} else {
					game.drawItem(isEditing, ypos, items[itemIndex].display_string, items[itemIndex]._getValue().ToString(), items[itemIndex].value_type);
				}
			} else {
				game.drawItem(isEditing, ypos, items[itemIndex].display_string, items[itemIndex]._getValue().ToString(), items[itemIndex].value_type);
			}
			ypos += 50;
			if (++itemIndex == count) {
				break;
			}
		}
		// The yellow arrow at x 60 marks browsing and the green one at x 50 marks editing. The
		// unused arrow is moved back off screen.
		if (isEditing == false) {
			game.contextControls("BACK TO MAIN MENU", "CHOOSE SETTING", "CHANGE SETTING");
			game.display.update_image("menu_arrow_yellow", 60, 145, 0);
			game.display.update_image("menu_arrow_green", -640, 145, 0);
		} else {
			game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
			game.display.update_image("menu_arrow_yellow", -640, 145, 0);
			game.display.update_image("menu_arrow_green", 50, 145, 0);
		}
	}
}
