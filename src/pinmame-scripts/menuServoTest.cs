/*
 * Lets an operator pick one of fourteen stored servo positions, nudge its value with the flippers
 * and drive the matching servo to that value to check it. The list built in mode_started fixes the
 * order, and update_servo maps each list position to a servo channel, so the two must stay
 * aligned. selectState decides whether the flippers move the selection or change the selected
 * value, and the start and back buttons step between those states. Backing out of selection saves
 * only if something was edited, then hands control back to the main menu mode.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class menuServoTest : Mode
{
	public pinballController game;
	public string backgroundimage;
	public List<string> servoOptionText;
	/// <summary>
	/// Position in items of the selected setting, and also the case number that update_servo
	/// switches on.
	/// </summary>
	public int index;
	/// <summary>
	/// Set by any flipper edit; backing out of selection saves and reloads settings only when this
	/// is true.
	/// </summary>
	public bool values_changed;
	public List<setting_options> items;
	/// <summary>
	/// 0 while choosing a setting, 1 while editing its value; no other values are assigned.
	/// </summary>
	private int selectState;
	public bool isEditing;
	/// <summary>
	/// Lets the first update_display skip clearing the display, since nothing has been drawn yet.
	/// </summary>
	private bool firstDraw = true;
	
	// Constructor
	public menuServoTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuservotest","system")
	{
		this.game = game;
		this.backgroundimage = backgroundimage;
		index = 0;
		items = new List<setting_options>();
		values_changed = false;
	}

	// mode_started
	public override void mode_started()
	{
		// Order matters: in update_servo, positions 0-4 drive channel 4, 5-6 channel 6, 7-8
		// channel 5, 9-11 channel 3 and 12-13 channel 2.
		items.Add(game.servo_settings.indexRelease);
		items.Add(game.servo_settings.indexBall1Load);
		items.Add(game.servo_settings.indexBall2Load);
		items.Add(game.servo_settings.indexBall3Load);
		items.Add(game.servo_settings.indexBallPassThrough);
		
		items.Add(game.servo_settings.doorOpen);
		items.Add(game.servo_settings.doorClosed);
		
		items.Add(game.servo_settings.grinderStopped);
		items.Add(game.servo_settings.grinderMoveMin);
		
		items.Add(game.servo_settings.leatherfaceMoveMinCW);
		items.Add(game.servo_settings.leatherfaceStopped);
		items.Add(game.servo_settings.leatherfaceMoveMinCCW);
		
		items.Add(game.servo_settings.freezerClosed);
		items.Add(game.servo_settings.freezerOpen);
		
		Game.display.videoBase("menu_BG",-1);
		update_display();
		// PWM is switched on only outside a game, and the back handler switches it off under the
		// same condition.
		if (!game.gameStarted) {
			pinAPI.enablePWM();
		}
	}
	
	public void update_servo()
	{
		// The stored value of the selected entry is read both as int and as byte; the byte form is
		// sent only to channel 6.
		int angle = items[index].value;
		byte open_angle = items[index].value;
		
		switch (index)
		{
			default:	// redundant, but whatever. i like all my cases to have something
				break;
			
			case 0:	// servo index positions
				pinAPI.setServo(4, angle);
				break;
			case 1:
				pinAPI.setServo(4, angle);
				break;
			case 2:
				pinAPI.setServo(4, angle);
				break;
			case 3:
				pinAPI.setServo(4, angle);
				break;
			case 4:
				pinAPI.setServo(4, angle);
				break;
			
			// Arduino servo stuff
			case 5:	// door gate open position
				pinAPI.setServo(6, open_angle);
				break;
			case 6:	// door gate closed position
				pinAPI.setServo(6, open_angle);
				break;
			
			// Grinder stuff
			case 7:	// grinder stop position
				pinAPI.setServo(5, angle);
				break;
			case 8:	// grinder movement amount for 1 lock
				pinAPI.setServo(5, angle);
				break;
			
			// Leatherface servo stuff
			case 9:	// Leatherface direction 1 movement amount
				pinAPI.setServo(3, angle);
				break;
			case 10:	// Leatherface stop position
				pinAPI.setServo(3, angle);
				break;
			case 11:	// Leatherface direction 2 movement amount
				pinAPI.setServo(3, angle);
				break;
			
			// Freezer door
			case 12:	// freezer door close
				pinAPI.setServo(2, angle);
				break;
			case 13:	// freezer door open
				pinAPI.setServo(2, angle);
				break;
		}
	}
	// ===============================
	// switch handlers
	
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
		switch (selectState)
		{
			case 0:	// servo selection
				index--;
				// Wraps around: with fourteen entries, stepping left from 0 lands on 13.
				if (index < 0) {
					index = items.Count - 1;
				}
				break;
			
			case 1:	// isEditing to change numbers
				items[index].dec(true);
				values_changed = true;
				break;
		}
		update_display();
		return false;
	}
	
	public bool sw_rightFlipper_active()
	{
		audioHelper.playSFX("clickRight");
		switch (selectState)
		{
			case 0:	// servo selection
				index++;
				if (index >= items.Count) {
					index = 0;
				}
				break;
			
			case 1:	// isEditing to change numbers
				items[index].inc(true);
				values_changed = true;
				break;
		}
		update_display();
		return false;
	}
	
	public bool sw_menuButton_active()
	{
		return sw_startButton_active();
	}
	
	public bool sw_startButton_active()
	{
		audioHelper.playSFX("selectForward");
		switch (selectState)
		{
			case 0:	// servo selection
				// The first start press only enters edit mode; later presses send the edited value
				// to the servo through update_servo.
				selectState = 1;
				update_display();
				break;
			
			// Move servo to test the angle
			case 1:
				update_servo();
				break;
		}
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
		switch (selectState)
		{
			case 0:	// servo selection
				if (values_changed)
				{
					// After saving, updateSettings runs and the lock and door modes reload, so
					// they pick up the new positions.
					game.contextControls("SAVING", " "," ");
					game.servo_settings.Save("", "game_settings");
					game.updateSettings();
					
					game.hookLockMode.getLockPositions();
					game.doorMode.getDoorServoSettings();
				}
				if (!game.gameStarted) {
					pinAPI.disablePWM();
				}
				
				game.addToTerminateList(this.Name);
				game.add_mode(new menuSystem(game, "menu_base"));
				break;
			
			case 1:	// isEditing to change numbers
				selectState = 0;
				// Leaving edit mode releases channels 5 and 3; the other channels stay as last
				// set.
				pinAPI.disableServo(5);
				pinAPI.disableServo(3);
				update_display();
				break;
		}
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
		
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0f, 8f, "SERVO SETTINGS", 640, 70);
		game.display.baseImage("menu_arrow_yellow", -640, 145, -2);
		game.display.baseImage("menu_arrow_green", -640, 145, -2);
		
		// Drawing starts at the selected entry, so it always sits on the top row at y 145, where
		// both arrows are placed. Up to ten rows follow at 50-pixel steps and stop at the end of
		// the list.
		int start_index = index;
		int y_pos = 145;
		for (int i=0; i<10; i++)
		{
			game.drawItem(selectState == 1, y_pos, items[start_index].display_string, items[start_index]._getValue().ToString(), items[start_index].value_type);
			
			y_pos += 50;
			if (++start_index == items.Count) {
				break;
			}
		}
		
		// Only one arrow is visible at a time; the other is parked off-screen at x -640.
		if (selectState == 0) {	// Select
			game.contextControls("BACK TO MAIN MENU", "CHOOSE SERVO", "ADJUST SERVO");
			game.display.update_image("menu_arrow_yellow", 60, 145);
			game.display.update_image("menu_arrow_green", -640, 145);
			
		} else {	// Edit
			game.contextControls("SAVE", "ADJUST SERVO", "TEST ANGLE");
			game.display.update_image("menu_arrow_yellow", -640, 145);
			game.display.update_image("menu_arrow_green", 50, 145);
		}
	}
}
