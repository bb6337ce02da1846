/*
 * Runs the machine's burn-in hardware tests from a menu mode: the flipper switches pick one of
 * nine tests and start begins it. Each test is a self-rescheduling chain. A start method resets
 * its index and makes the first call, a next method does one step and schedules itself through
 * delaySystem under its own key, and a stop method cancels that key and restores the hardware.
 * Stop methods called with true either restart the same test when its repeat flag is set, or hand
 * off to a partner test when loopMechs or loopLights is set. With testAll every chain runs at
 * once, and each writes to its own status line instead of the shared item line.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class menuBurnIn : Mode {
	private bool firstDraw = true;
	public pinballController game;
	public List<setting_options> items;
	public int index;
	public bool isEditing;
	private string testName;
	private string testItem;
	private string testInfo;
	/// <summary>
	/// Order matches the cases in startTests, so whichTest is both the index shown on screen and
	/// the switch value.
	/// </summary>
	private string[] testList = new string[] { "ALL", "COILS", "SERVOS", "INSERT RGB", "CABINET", "SPEAKERS", "MECHS ONLY", "LIGHTS ONLY", "LIGHT KIT SERIAL" };
	private int whichTest;
	private bool testAll;
	private bool loopMechs;
	private bool loopLights;
	private bool testRunning;
	/// <summary>
	/// Starts at -1 because nextCoilAutoTest increments before use, so the first pulse is position
	/// 0.
	/// </summary>
	private int coilTestIndex = -1;
	private List<string> coilStrings;
	/// <summary>
	/// Filled in mode_started with coil keys sorted by their hardware index; the coil test walks it
	/// by position.
	/// </summary>
	private List<string> coilInOrder = new List<string>();
	private bool coilTestRepeat;
	private double cycleTimerGap;
	private int servoTestIndex = -1;
	private bool servoTestRepeat;
	public List<setting_options> servoItems;
	private byte rgbTestIndex;
	/// <summary>
	/// Index 3 is black and is used across this class to turn lights off; the four entries line up
	/// with the names in colors.
	/// </summary>
	private UnityEngine.Color32[] rgbTestColors = new UnityEngine.Color32[] { new UnityEngine.Color32(255, 0, 0, 255), new UnityEngine.Color32(0, 255, 0, 255), new UnityEngine.Color32(0, 0, 255, 255), new UnityEngine.Color32(0, 0, 0, 255 ) };
    private string[] colors = new string[] { "RED", "GREEN", "BLUE", "OFF"};
	private bool rgbRepeatTest;
	private int rgbWhichColor;
	private int cabinetTestIndex = -1;
	private bool cabinetTestRepeat;
	private bool speakerTestRepeat;
	private bool kitSerialTestRepeat;
	private string[] kitSerial = { "speakers", "topper", "buttons" };
	private int whichKit;
	/// <summary>
	/// Pixel counts per kit, parallel to kitSerial: 24 speaker, 28 topper and 6 button pixels.
	/// </summary>
	private int[] maxKitLight = { 24, 28, 6 };
	private byte whichKitLight;
	private int kitWhichColor;
	/// <summary>
	/// Five steps per kit pixel, parallel to colorsKit, ending on black so each pixel is left dark
	/// before the next one lights.
	/// </summary>
	private UnityEngine.Color32[] kitColors = new UnityEngine.Color32[] { new UnityEngine.Color32(255, 0, 0, 255), new UnityEngine.Color32(0, 255, 0, 255), new UnityEngine.Color32(0, 0, 255, 255), new UnityEngine.Color32(255, 255, 255, 255), new UnityEngine.Color32(0, 0, 0, 255) };
	private string[] colorsKit = new string[] { "RED", "GREEN", "BLUE", "WHITE", "OFF" };

	public menuBurnIn(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuBurnIn", "system") {
		this.game = game;
		this.items = new List<setting_options>();
		this.index = 0;
		this.isEditing = false;
		coilStrings = new List<string>();
		servoItems = new List<setting_options>();
	}

	public override void mode_started() {
		// The 48V supply is enabled so coils can pulse, and the flippers are disabled, so the
		// flipper switches only move the test selection.
		pinAPI.enable_48Vcoil();
		pinAPI.disable_flippers();
		// coilStrings and items are filled in lockstep, so an entry in one matches the entry at
		// the same position in the other; some coil keys appear more than once because one coil
		// has several settings.
		coilStrings.Add("leftflipperhigh");
		items.Add(this.game.coil_settings.leftflipperhigh);
		coilStrings.Add("rightflipperhigh");
		items.Add(this.game.coil_settings.rightflipperhigh);
		coilStrings.Add("upperflipper_left");
		items.Add(this.game.coil_settings.upperflipper_left_high);
		coilStrings.Add("upperflipper_right");
		items.Add(this.game.coil_settings.upperflipper_right_high);
		coilStrings.Add("left_sling_coil");
		items.Add(this.game.coil_settings.leftsling);
		coilStrings.Add("right_sling_coil");
		items.Add(this.game.coil_settings.rightsling);
		coilStrings.Add("trough");
		items.Add(this.game.coil_settings.trough);
		coilStrings.Add("autofire");
		items.Add(this.game.coil_settings.autofire);
		coilStrings.Add("autofire");
		items.Add(this.game.coil_settings.launchLowest);
		coilStrings.Add("autofire");
		items.Add(this.game.coil_settings.launchHighest);
		coilStrings.Add("right_stop_post");
		items.Add(this.game.coil_settings.right_stop_post);
		coilStrings.Add("diverter");
		items.Add(this.game.coil_settings.diverter);
		coilStrings.Add("upper_PF_VUK");
		items.Add(this.game.coil_settings.upper_PF_VUK);
		coilStrings.Add("rear_door_scoop");
		items.Add(this.game.coil_settings.rear_door_scoop);
		coilStrings.Add("magnet");
		items.Add(this.game.coil_settings.magnet);
		coilStrings.Add("magnet");
		items.Add(this.game.coil_settings.magnetCatchDuty);
		coilStrings.Add("magnet");
		items.Add(this.game.coil_settings.magnetHoldDuty);
		coilStrings.Add("left_middle_scoop");
		items.Add(this.game.coil_settings.left_middle_scoop);
		coilStrings.Add("left_middle_scoop");
		items.Add(this.game.coil_settings.left_middle_scoop_high);
		coilStrings.Add("drop_knock_down");
		items.Add(this.game.coil_settings.drop_knock_down);
		coilStrings.Add("drop_reset_up");
		items.Add(this.game.coil_settings.drop_reset_up);
		coilStrings.Add("meat_grinder_divert");
		items.Add(this.game.coil_settings.meat_grinder_divert);
		coilStrings.Add("left_front_scoop");
		items.Add(this.game.coil_settings.left_front_scoop);
		coilStrings.Add("knocker");
		items.Add(this.game.coil_settings.knockerSoft);
		coilStrings.Add("knocker");
		items.Add(this.game.coil_settings.knocker);
		coilStrings.Add("shaker");
		items.Add(this.game.coil_settings.shaker);
		coilStrings.Add("cycleTest");
		items.Add(this.game.coil_settings.cycleTest);
		coilStrings.Add("cycleTestCount");
		items.Add(this.game.coil_settings.cycleTestCount);
		coilStrings.Add("cycleTestGap");
		items.Add(this.game.coil_settings.cycleTestGap);

		// For each index 0 to 23, scans every coil and appends those whose index matches. The
		// result is ordered by hardware index, and coils outside that range are left out.
		for (int i = 0; i < 24; i++) {
			foreach (KeyValuePair<string, coil> coilEntry in coilControl.coils) {
				if (coilEntry.Value.getIndex() == i) {
					coilInOrder.Add(coilEntry.Key);
				}
			}
		}

		// Fourteen entries; the position in this list is the case number in testServo and fixes
		// which servo output is driven.
		servoItems.Add(this.game.servo_settings.indexRelease);
		servoItems.Add(this.game.servo_settings.indexBall1Load);
		servoItems.Add(this.game.servo_settings.indexBall2Load);
		servoItems.Add(this.game.servo_settings.indexBall3Load);
		servoItems.Add(this.game.servo_settings.indexBallPassThrough);

		servoItems.Add(this.game.servo_settings.doorOpen);
		servoItems.Add(this.game.servo_settings.doorClosed);

		servoItems.Add(this.game.servo_settings.grinderStopped);
		servoItems.Add(this.game.servo_settings.grinderMoveMin);

		servoItems.Add(this.game.servo_settings.leatherfaceMoveMinCW);
		servoItems.Add(this.game.servo_settings.leatherfaceStopped);
		servoItems.Add(this.game.servo_settings.leatherfaceMoveMinCCW);

		servoItems.Add(this.game.servo_settings.freezerClosed);
		servoItems.Add(this.game.servo_settings.freezerOpen);
		Game.display.videoBase("menu_BG", -1);
		topLevelMenu();
	}

	/// <summary>
	/// In case 0 the display is drawn a second time after testAll is set, so the all-tests layout
	/// with its four status lines replaces the single-test layout drawn just before.
	/// </summary>
	public void startTests() {
		testRunning = true;
		loopMechs = false;
		loopLights = false;
		update_display();
		switch (whichTest) {
			case 0:
				testAll = true;
				update_display();
				startCoilTest(true);
				startServoTest(true);
				startRGBtest(true);
				startCabinetTest(true);
				startSpeakerTest(true);
				break;
			case 1:
				startCoilTest(true);
				break;
			case 2:
				startServoTest(true);
				break;
			case 3:
				startRGBtest(true);
				break;
			case 4:
				startCabinetTest(true);
				break;
			case 5:
				startSpeakerTest(true);
				break;
			case 6:
				// The mech and light loops start their first test with repeat off, so the stop
				// method falls through to the loop flag and alternates coil/servo or RGB/cabinet.
				loopMechs = true;
				startCoilTest(false);
				break;
			case 7:
				loopLights = true;
				startRGBtest(false);
				break;
			case 8:
				startKitSerialTest(true);
				break;
		}
	}

	/// <summary>
	/// Every stop is called with false so none of them chain into a restart or partner test; the
	/// flags are cleared first so topLevelMenu draws the single-test layout.
	/// </summary>
	public void stopAllTests() {
		testRunning = false;
		testAll = false;
		stopCoilTest(false);
		stopServoTest(false);
		stopRGBtest(false);
		stopCabinetTest(false);
		stopSpeakerTest(false);
		stopKitSerialTest(false);
		topLevelMenu();
	}

	public void topLevelMenu() {
		update_display();
		// Tests are refused while a game is running; sw_startButton_active checks the same flag.
		if (game.gameStarted) {
			updateTestName("ERROR!");
			updateCurrentItem("ONLY RUN TESTS IN ATTRACT MODE");
			updateInformation("you are likely to be eaten by a grue");
		} else {
			updateTestName("SELECT TEST");
			updateCurrentItem(testList[whichTest]);
			updateInformation(" ");
		}
	}

	public void startCoilTest(bool repeatThis) {
		if (!testAll) {
			updateTestName("COIL CYCLE TEST");
			updateCurrentItem(" ");
			updateInformation("ADJUST TIME SPACING IN COIL TEST MENU");
		}
		coilTestIndex = -1;
		coilTestRepeat = repeatThis;
		// The gap setting is in milliseconds and becomes seconds for the delay. For example, 500
		// gives 0.5 s; the int cast drops any fraction of a millisecond first.
		cycleTimerGap = (int)game.coil_settings.cycleTestGap.value / 1000.0;
		delaySystem.delay("nextCoilAutoTest", Name, 1, delegate () {
			nextCoilAutoTest();
		});
	}

	/// <summary>
	/// Pulses one coil per call and reschedules itself; reaching position 24 ends the pass, shows
	/// completion, and calls stopCoilTest(true) two seconds later.
	/// </summary>
	public void nextCoilAutoTest() {
		coilTestIndex++;
		if (coilTestIndex == 24) {
			if (!testAll) {
				audioHelper.playSFX("changeScoopDoes");
			}
			updateCurrentItem("COIL TEST COMPLETE");
			delaySystem.delay("nextCoilAutoTest", Name, 2, delegate () {
				stopCoilTest(true);
			});
		}
		else {
			// Assumes coilInOrder holds at least 24 keys, one per position.
			testCoilAuto(coilInOrder[coilTestIndex]);
			if (testAll) {
				game.display.update_flat_text("coilStatus", coil2String2Men(coilTestIndex));
			}
			else {
				updateCurrentItem(coil2String2Men(coilTestIndex));
				audioHelper.playSFX("clickRight");
			}

			delaySystem.delay("nextCoilAutoTest", Name, cycleTimerGap, delegate () {
				nextCoilAutoTest();
			});
		}

	}

	public void stopCoilTest(bool gotoNextTest) {
		coilTestIndex = 0;
		updateInformation(" ");
		delaySystem.cancel_delayed("nextCoilAutoTest", Name);
		if (gotoNextTest) {
			if (coilTestRepeat) {
				startCoilTest(true);
			} else if (loopMechs) {
				startServoTest(false);
			}
		}
	}

	/// <summary>
	/// The magnet gets its hold parameters set before the pulse, and the shaker is run by the
	/// knocker/shaker mode rather than pulsed. Every other key is looked up directly in
	/// coilControl.coils.
	/// </summary>
	public void testCoilAuto(string coilKey) {
		switch (coilKey) {
			case "magnet":
				coilControl.coils["magnet"].configureCoilHold(1000, 20);
				coilControl.coils["magnet"].pulse();
				break;
			case "shaker":
				game.knockershakermode.shakeItBaby(250, 15);
				break;
			default:
				coilControl.coils[coilKey].pulse();
				break;
		}
	}

	/// <summary>
	/// For position 3 this builds "COIL # 3 " followed by that coil's key in upper case.
	/// </summary>
	public string coil2String2Men(int index) {
		StringBuilder coilText = new StringBuilder("COIL # ");
		coilText.Append(index + " ");
		coilText.Append(coilInOrder[index].ToUpper());
		return coilText.ToString();
	}

	public void startServoTest(bool repeatThis) {
		if (!testAll) {
			updateTestName("SERVO CYCLE TEST");
			updateCurrentItem(" ");
			updateInformation("USING SETTINGS FROM SERVO MENU");
		}
		// Unlike the coil test, the first step runs immediately rather than after a delay.
		servoTestIndex = -1;
		servoTestRepeat = repeatThis;
		nextServoAutoTest();
	}

	/// <summary>
	/// Each of the 14 positions is held for 2 seconds, so one pass takes about 28 seconds before
	/// the 2-second completion pause.
	/// </summary>
	public void nextServoAutoTest() {
		servoTestIndex++;
		if (servoTestIndex == 14) {
			if (!testAll) {
				audioHelper.playSFX("changeScoopDoes");
			}
			updateCurrentItem("SERVO TEST COMPLETE");
			delaySystem.delay("servoGap", Name, 2, delegate () {
				stopServoTest(true);
			});
		} else {
			testServo();
			delaySystem.delay("servoGap", Name, 2, delegate () {
				nextServoAutoTest();
			});
		}
	}

	public void stopServoTest(bool gotoNextTest) {
		servoTestIndex = 0;
		updateInformation(" ");
		// Releases servo outputs 0 to 5 when the test ends.
		for (byte i = 0; i < 6; i++) {
			pinAPI.disableServo(i);
		}
		delaySystem.cancel_delayed("servoGap", Name);
		if (gotoNextTest) {
			if (servoTestRepeat) {
				startServoTest(true);
			} else if (loopMechs) {
				startCoilTest(false);
			}
		}
	}

	public void testServo() {
		if (servoTestIndex < 0) {
			return;
		}
		// The setting's value is used as the target in degrees. For cases 5 and 6 the same value
		// is passed as a byte instead.
		int degree = (int)servoItems[servoTestIndex].value;
		byte servoIndex = (byte)servoItems[servoTestIndex].value;
		string description = servoItems[servoTestIndex].display_string.ToUpper();
		if (testAll) {
			game.display.update_flat_text("servoStatus", description + ": " + degree + " degrees");
		} else { 
			updateCurrentItem(description + ": " + degree + " degrees");
			audioHelper.playSFX("clickRight");
		}
		// Outputs 0 to 5 are released before each move, so only the servo chosen below is driven
		// during a step.
		for (byte x = 0; x < 6; x++) {
			pinAPI.disableServo(x);
		}
		// Positions map to outputs in groups: 0 to 4 drive output 4, 5 and 6 drive 6, 7 and 8
		// drive 5, 9 to 11 drive 3, and 12 and 13 drive 2.
		switch (servoTestIndex) {
			case 0:
				pinAPI.setServo(4, degree);
				break;
			case 1:
				pinAPI.setServo(4, degree);
				break;
			case 2:
				pinAPI.setServo(4, degree);
				break;
			case 3:
				pinAPI.setServo(4, degree);
				break;
			case 4:
				pinAPI.setServo(4, degree);
				break;
			case 5:
				pinAPI.setServo(6, servoIndex);
				break;
			case 6:
				pinAPI.setServo(6, servoIndex);
				break;
			case 7:
				pinAPI.setServo(5, degree);
				break;
			case 8:
				pinAPI.setServo(5, degree);
				break;
			case 9:
				pinAPI.setServo(3, degree);
				break;
			case 10:
				pinAPI.setServo(3, degree);
				break;
			case 11:
				pinAPI.setServo(3, degree);
				break;
			case 12:
				pinAPI.setServo(2, degree);
				break;
			case 13:
				pinAPI.setServo(2, degree);
				break;
		}
	}
	
	public void startRGBtest(bool repeatThis) {
		if (!testAll) {
			updateTestName("RGB INSERT TEST");
			updateCurrentItem(" ");
			updateInformation(" ");
		}
		rgbTestIndex = 0;
		rgbRepeatTest = repeatThis;
		nextRGBautoTest();
	}

	/// <summary>
	/// Each insert steps through the four colours 0.2 s apart, then waits 0.5 s after OFF before
	/// moving to the next insert. That is 1.1 s per insert, so the 98 inserts (indices 0 to 97)
	/// take about 108 seconds.
	/// </summary>
	public void nextRGBautoTest() {
		StringBuilder colorString = new StringBuilder("INSERT # ");
		colorString.Append(rgbTestIndex.ToString());
		colorString.Append("  ");
		colorString.Append(LightConfig.getLightName(rgbTestIndex).ToString().ToUpper());
		if (testAll) {
			game.display.update_flat_text("insertStatus", colorString.ToString() + " " + colors[rgbWhichColor]);
		}
		else {
			updateCurrentItem(colorString.ToString());
			updateInformation(colors[rgbWhichColor]);
			audioHelper.playSFX("clickRight");
		}
		pinAPI.led_color(rgbTestIndex, rgbTestColors[rgbWhichColor]);
	
		// Pre-increment: after showing colour 3 (OFF) the count reaches 4 and the else branch
		// advances the insert.
		if (++rgbWhichColor < 4) { // cycle colors before moving to next lamp
			delaySystem.delay("RGBGap", Name, 0.2, delegate () {  nextRGBautoTest(); });
		}
		else {
			rgbWhichColor = 0;
			rgbTestIndex++;
			if (rgbTestIndex == 98) {
				if (!testAll) {
					audioHelper.playSFX("changeScoopDoes");
				}
				updateCurrentItem("RGB INSERT TEST COMPLETE");
				delaySystem.delay("RGBGap", Name, 2, delegate () { stopRGBtest(true); });
			}
			else {
				delaySystem.delay("RGBGap", Name, 0.5, delegate () { nextRGBautoTest(); });
			}
		}
	}

	public void stopRGBtest(bool gotoNextTest) {
		rgbTestIndex = 0;
		updateInformation(" ");
		// Both calls clear all LEDs; they differ only in the final flag.
		pinAPI.set_all_leds(0, 0, 0, true);
		pinAPI.set_all_leds(0, 0, 0, false);
		delaySystem.cancel_delayed("RGBGap", Name);
		if (gotoNextTest) {
			if (rgbRepeatTest) {
				startRGBtest(true);
			} else if (loopLights) {
				startCabinetTest(false);
			}
		}
	}

	public void startCabinetTest(bool repeatThis) {
		if (!testAll) {
			updateTestName("CABINET LIGHTING TEST");
			updateCurrentItem(" ");
			updateInformation(" ");
		}
		// Apron GI on output 24 and the three cabinet RGB groups are all turned off first, so each
		// step lights only one thing.
		pinAPI.setGI(24, 0);
		rgbMode.setAll("topper", rgbTestColors[3]);
		rgbMode.setAll("speakers", rgbTestColors[3]);
		rgbMode.setAll("button", rgbTestColors[3]);
		cabinetTestIndex = -1;
		cabinetTestRepeat = repeatThis;
		nextCabinetTest();
	}

	/// <summary>
	/// Steps 0 to 17 cycle the buttons, speakers and topper through red, green, blue, white and
	/// off, then the apron at half, full and off, 1 s apart. At step 18 no case matches, so an
	/// empty string is shown briefly before the completion text replaces it.
	/// </summary>
	public void nextCabinetTest() {
		cabinetTestIndex++;
		string cabinetString = "";
		switch (cabinetTestIndex) {
			case 0:
				cabinetString = "BUTTON - RED";
				rgbMode.setAll("button", rgbTestColors[0]);
				break;
			case 1:
				cabinetString = "BUTTON - GREEN";
				rgbMode.setAll("button", rgbTestColors[1]);
				break;
			case 2:
				cabinetString = "BUTTON - BLUE";
				rgbMode.setAll("button", rgbTestColors[2]);
				break;
			case 3:
				cabinetString = "BUTTON - WHITE";
				rgbMode.setAll("button", new UnityEngine.Color32(255, 255, 255, 255));
				break;
			case 4:
				cabinetString = "BUTTON - OFF";
				rgbMode.setAll("button", rgbTestColors[3]);
				break;
			case 5:
				cabinetString = "SPEAKERS - RED";
				rgbMode.setAll("speakers", rgbTestColors[0]);
				break;
			case 6:
				cabinetString = "SPEAKERS - GREEN";
				rgbMode.setAll("speakers", rgbTestColors[1]);
				break;
			case 7:
				cabinetString = "SPEAKERS - BLUE";
				rgbMode.setAll("speakers", rgbTestColors[2]);
				break;
			case 8:
				cabinetString = "SPEAKERS - WHITE";
				rgbMode.setAll("speakers", new UnityEngine.Color32(255, 255, 255, 255));
				break;
			case 9:
				cabinetString = "SPEAKERS - OFF";
				rgbMode.setAll("speakers", rgbTestColors[3]);
				break;
			case 10:
				cabinetString = "TOPPER - RED";
				rgbMode.setAll("topper", rgbTestColors[0]);
				break;
			case 11:
				cabinetString = "TOPPER - GREEN";
				rgbMode.setAll("topper", rgbTestColors[1]);
				break;
			case 12:
				cabinetString = "TOPPER - BLUE";
				rgbMode.setAll("topper", rgbTestColors[2]);
				break;
			case 13:
				cabinetString = "TOPPER - WHITE";
				rgbMode.setAll("topper", new UnityEngine.Color32(255, 255, 255, 255));
				break;
			case 14:
				cabinetString = "TOPPER - OFF";
				rgbMode.setAll("topper", rgbTestColors[3]);
				break;
			case 15:
				cabinetString = "APRON - HALF";
				pinAPI.setGI(24, 128);
				break;
			case 16:
				cabinetString = "APRON - FULL";
				pinAPI.setGI(24, 255);
				break;
			case 17:
				cabinetString = "APRON - OFF";
				pinAPI.setGI(24, 0);
				break;
		}
		if (testAll) {
			game.display.update_flat_text("cabinetStatus", cabinetString);
		} else {
			updateCurrentItem(cabinetString);
			audioHelper.playSFX("clickRight");
		}
		if (cabinetTestIndex == 18) {
			if (!testAll) {
				audioHelper.playSFX("changeScoopDoes");
			}
			updateCurrentItem("CABINET TEST COMPLETE");
			delaySystem.delay("CabGap", Name, 2.0, delegate () { stopCabinetTest(true); });
		}
		else {
			delaySystem.delay("CabGap", Name, 1.00, delegate () { nextCabinetTest(); });
		}
	}

	/// <summary>
	/// Leaves every light group in this test dark, whether the test finished or was stopped early.
	/// </summary>
	public void stopCabinetTest(bool gotoNextTest) {
		pinAPI.setGI(24, 0);
		rgbMode.setAll("topper", rgbTestColors[3]);
		rgbMode.setAll("speakers", rgbTestColors[3]);
		rgbMode.setAll("button", rgbTestColors[3]);
		delaySystem.cancel_delayed("CabGap", Name);
		if (gotoNextTest) {
			if (cabinetTestRepeat) {
				startCabinetTest(true);
			} else if (loopLights) {
				startRGBtest(false);
			}
		}
	}

	public void startSpeakerTest(bool repeatThis) {
		if (!testAll) {
			updateTestName("SPEAKER TEST");
			updateCurrentItem(" ");
			updateInformation(" ");
		}
		speakerTestRepeat = repeatThis;
		// The 7 passed here is the same value later given to stopSFX, which is how the stop call
		// finds this sound.
		audioHelper.playSFX("speaker_test", 7);
		// The speaker test has no steps; it plays for 14 seconds and then stops, restarting only
		// when the repeat flag is set.
		delaySystem.delay("SoundGap", Name, 14.0, delegate () { stopSpeakerTest(true); });
	}

	public void stopSpeakerTest(bool gotoNextTest) {
		delaySystem.cancel_delayed("SoundGap", Name);
		audioHelper.stopSFX(7);
		if (gotoNextTest) {
			if (speakerTestRepeat) {
				startSpeakerTest(true);
			}
		}
	}

	public void startKitSerialTest(bool repeatThis) {
		if (!testAll) {
			updateTestName("LIGHT KIT SERIAL TEST");
			updateCurrentItem(" ");
			updateInformation(" ");
		}
		pinAPI.setGI(24, 0);
		rgbMode.setAll("topper", rgbTestColors[3]);
		rgbMode.setAll("speakers", rgbTestColors[3]);
		rgbMode.setAll("button", rgbTestColors[3]);
		whichKit = 0;
		whichKitLight = 0;
		kitWhichColor = 0;
		kitSerialTestRepeat = repeatThis;
		nextKitSerialTest();
	}

	/// <summary>
	/// Advances colour first, then pixel, then kit, like an odometer. That is 58 pixels times 5
	/// colours, or 290 steps at 0.25 s, about 72 seconds. After the last button pixel whichKit
	/// reaches 3; the method returns before indexing the arrays again and schedules the stop.
	/// </summary>
	public void nextKitSerialTest() {
		StringBuilder colorString = new StringBuilder(kitSerial[whichKit].ToUpper());
		colorString.Append(" # ");
		colorString.Append(whichKitLight.ToString());
		colorString.Append("  ");
		colorString.Append(colorsKit[kitWhichColor]);
		updateCurrentItem(colorString.ToString());
		rgbMode.setPixel(kitSerial[whichKit], whichKitLight, kitColors[kitWhichColor]);
		audioHelper.playSFX("clickRight");
		if (++kitWhichColor > 4) {
			kitWhichColor = 0;
			// Pre-increment compares the next pixel number against the count. For example, after
			// speaker pixel 23, whichKitLight becomes 24, which equals maxKitLight[0], so it wraps
			// to 0 and the kit advances.
			if (++whichKitLight == maxKitLight[whichKit]) {
				whichKitLight = 0;
				if (++whichKit > 2) {
					audioHelper.playSFX("changeScoopDoes");
					updateCurrentItem("LIGHT KIT SERIAL TEST COMPLETE");
					delaySystem.delay("KitGap", Name, 2.00, delegate () { stopKitSerialTest(true); });
					return;
				}
			}
		}
		delaySystem.delay("KitGap", Name, 0.25, delegate () { nextKitSerialTest(); });
	}

	public void stopKitSerialTest(bool gotoNextTest) {
		pinAPI.setGI(24, 0);
		rgbMode.setAll("topper", rgbTestColors[3]);
		rgbMode.setAll("speakers", rgbTestColors[3]);
		rgbMode.setAll("button", rgbTestColors[3]);
		delaySystem.cancel_delayed("KitGap", Name);
		if (gotoNextTest) {
			if (kitSerialTestRepeat) {
				startKitSerialTest(true);
			}
		}
	}

	// menu controls

	public bool sw_volumeUp_active() {
		// The volume buttons reuse the flipper handlers, so they also move the test selection.
		this.sw_rightFlipper_active();
		return false;
	}

	public bool sw_volumeDown_active() {
		this.sw_leftFlipper_active();
		return false;
	}

	public bool sw_leftFlipper_active() {
		if (!testRunning) {
			audioHelper.playSFX("clickLeft");
			// The selection wraps both ways: left from ALL (0) goes to LIGHT KIT SERIAL (8), and
			// right from 8 goes to 0.
			whichTest--;
			if (whichTest < 0) {
				whichTest = testList.Count() - 1;
			}
			updateCurrentItem(testList[whichTest]);
		}
		return false;
	}

	public bool sw_rightFlipper_active() {
		if (!testRunning) {
			audioHelper.playSFX("clickRight");
			whichTest++;
			if (whichTest > testList.Count() - 1) {
				whichTest = 0;
			}
			updateCurrentItem(testList[whichTest]);
		}
		return false;
	}

	public bool sw_menuButton_active() {
		this.sw_startButton_active();
		return false;
	}

	/// <summary>
	/// The start button toggles: it stops everything while tests run, and otherwise starts the
	/// selected test when no game is active.
	/// </summary>
	public bool sw_startButton_active() {
		if (testRunning) {
			stopAllTests();
		} else {
			if (!game.gameStarted) {
				startTests();
			}
			else {
				updateInformation("don't try it, i have the high ground!");
			}
		}
		return false;
	}

	public bool sw_launchbutton_active() {
		// The launch button acts as back only while no skill shot is active in the bbq mode.
		if (!game.bbqMode.skillShotActive) {
			sw_backButton_active();
		}
		return true;
	}

	public bool sw_backButton_active() {
		audioHelper.playSFX("selectBack");
		// if tests running, stop tests
		// if on exit, go back to last menu
		if (testRunning) {
			stopAllTests();
			return false;
		}
		// if not running tests exit back to menu
		coilControl.apply_settings(game);
		if (game.gameStarted == false) {
			pinAPI.disable_48Vcoil();
		}
		game.addToTerminateList(Name);
		game.add_mode(new menuSystem(game, "menu_base"), true);
		return false;
	}

	public void updateTestName(string title) {
		game.display.update_flat_text("testName", title);
	}

	public void updateCurrentItem(string item) {
		game.display.update_flat_text("currentTestItem", item);
	}

	public void updateInformation(string info) {
		game.display.update_flat_text("information", info);
	}

	/// <summary>
	/// The first draw skips clearing, and later draws empty the previous text objects before
	/// recreating them, so switching layouts does not leave stale text. In testAll layout only the
	/// four status keys exist. In the single layout the testName, currentTestItem and information
	/// keys are used by the update methods above.
	/// </summary>
	public void update_display() {
		if (!firstDraw) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}
		if (testAll) {
			game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "BURN-IN TEST (ALL)", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("coilStatus", game.TCMoffwhite, -20, 0, 5, " ", 80, 200, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("servoStatus", game.TCMoffwhite, -20, 0, 5, " ", 80, 300, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("insertStatus", game.TCMoffwhite, -20, 0, 5, " ", 80, 400, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("cabinetStatus", game.TCMoffwhite, -20, 0, 5, " ", 80, 500, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
        } else {
			game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "BURN-IN TEST", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("testName", game.TCMoffwhite, -20, 0, 8, " ", 640, 300, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("currentTestItem", game.TCMoffwhite, -20, 0, 6, " ", 640, 400, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
			game.display.baseTextFlat("information", game.TCMoffwhite, -20, 0, 5, " ", 640, 540, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        }
        // The context labels follow testRunning, so this must be called after that flag changes,
        // as startTests and topLevelMenu do.
        if (testRunning) {
			game.contextControls("STOP TESTS", " ", "STOP TESTS");
		} else {
			game.contextControls("BACK TO MAIN MENU", "CHOOSE TEST", "START TEST");
		}
	}
}
