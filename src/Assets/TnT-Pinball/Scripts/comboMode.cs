/*
 * Drives two kinds of combo feedback: a banner slice that slides in, holds and slides out, and a
 * dial of LEDs lit up to the current combo multiple. The show* methods call startSlice, which
 * refuses while a banner is showing, then fill in images and text; mode_tick moves the banner
 * through its states and endSlice resets it. showCombo also starts a dial run that mode_tick steps
 * every 4 ticks; a full dial turns on the super spinner and schedules resetWindmill. The windmill
 * methods keep a color, direction and speed, and each windmillDrawAnimate call draws one frame of
 * a rotating three-LED pattern.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;
using Michsky.UI.Heat;

//combo slice banner and windmill dial

public class comboMode : Mode
{
	public pinballController game;

	//windmill stuff
	public bool windmillActive;
	public bool windmillDir = true;
	public Color32 windmillColor;
	public int windmillTicks;
	public int windmillTickTarget;
	/// <summary>
	/// Frame 0 to 7 that windmillDrawAnimate draws next.
	/// </summary>
	public int windmillAnimation;

	//slice stuff
	public Color32 comboColor = Prinodex.colorConvert(0, 255, 200);
	public bool sliceActive;
	/// <summary>
	/// endSlice parks x at -675, and startSlice starts it at -790.
	/// </summary>
	private int sliceXpos = -640, sliceYpos = 360;
	private int slicePauseDefault = 50;
	/// <summary>
	/// 0 idle, 1 waiting then entering, 2 holding, 3 leaving.
	/// </summary>
	private int sliceState;
	private int sliceTimer;
	/// <summary>
	/// Hold length in ticks for the current banner; endSlice restores slicePauseDefault.
	/// </summary>
	private int slicePauseTime = 50;
	/// <summary>
	/// dialCurrent is the dial position a run stops at, and dialRotate is the position handled on
	/// the next step, counting down from 8.
	/// </summary>
	private int dialCurrent;
	private int dialRotate;
	private bool dialActive;
	private int dialTicks;
	public bool comboSFX = true;

	/// <summary>
	/// LED numbers indexed by dial position; positions 1 to dialCurrent are the lit ones, and
	/// dialRotate + 1 is read to switch off the previous step, so index 8 must exist.
	/// </summary>
	private List<byte> windDial = new List<byte>();

	public comboMode(pinballController game)
		: base(game, 100, "comboMode", "game")
	{
		this.game = game;

		//build the array for which LED we rotate for the dial
		windDial.Add(34);
		windDial.Add(34);
		windDial.Add(36);
		windDial.Add(37);
		windDial.Add(38);
		windDial.Add(24);
		windDial.Add(25);
		windDial.Add(26);
		windDial.Add(27);
		windDial.Add(27);
		windDial.Add(27);
		windDial.Add(27);
	}

	public override void mode_tick()
	{
		if (sliceActive)
		{
			switch (sliceState)
			{
				//slice starting to move
				case 1:
					// After the 15-tick wait, the banner moves 110 per tick: from -790 it reaches
					// 640 after 13 moves, and the next tick clamps it and starts the hold.
					if (sliceTimer > 0)
					{
						sliceTimer--;
					}
					else if (sliceXpos < 640)
					{
						sliceXpos += 110;
					}
					else
					{
						sliceXpos = 640;
						sliceState = 2;
						sliceTimer = slicePauseTime;
					}
					break;
				//visible, pause
				case 2:
					// The hold counts down only while no video splash plays, so a splash lengthens
					// the banner's visible time.
					if (game.display.isSplashPlaying() == false)
					{
						sliceTimer--;
						if (sliceTimer == 0)
						{
							// From 635 at 110 per tick, x passes 2100 after 14 moves (2175), and
							// the next tick calls endSlice.
							sliceXpos = 635;
							sliceState = 3;
						}
					}
					break;
				//leaving the screen
				case 3:
					if (sliceXpos < 2100)
						sliceXpos += 110;
					else
						endSlice(false);
					break;
			}
			// Also runs on the tick endSlice fired, pushing the parked x of -675.
			game.display.slicePosition(sliceXpos, sliceYpos, -18);
		}

		//windmill dial code
		if (dialActive)
		{
			dialTicks++;
			if (dialTicks == 4)
			{
				//replay in backwards order.
				dialTicks = 0;
				// The first step (position 8) has nothing before it; later steps switch off the
				// LED of the previous step, so one light walks down the dial.
				if (dialRotate < 8)
				{
					//flip off the previous one
					pinAPI.led_disable(windDial[dialRotate + 1]);
				}

				//did we reach the end?
				if (dialRotate == dialCurrent)
				{
					//finished
					dialActive = false;
					audioHelper.playSFX("wind_ding_high", 7, false, 1.0f, 0.5f);

					// A full dial turns on the super spinner (with other arguments if it is
					// already on), blinks positions 1 to 8, clears comboChainCounter and resets
					// after 4 seconds, unless showCombo cancels that delay first.
					if (dialCurrent == 8)
					{
						//make sure the superspinner is activated too
						if (game.logicMode.superSpinner == false)
						{
							game.logicMode.superSpinnerEnable(0, true);
						}
						else
						{
							game.logicMode.superSpinnerEnable(2, false);
						}
						windmillBlink(1);

						//reset combo chain counter back to zero
						game.logicMode.comboChainCounter = 0;

						//finished windmill, delay before resetting it off
						delaySystem.delay("resetWindmillWhenFull", Name, 4, () => { resetWindmill(true); });
					}
					else
					{
						//end rotation blink
						pinAPI.blinkLight(windDial[dialRotate], game.arrowColorModeActive, 1);
						//then lock solid
						delaySystem.delay("dialEndSolid", Name, 0.5f, () => { pinAPI.led_color(windDial[dialRotate], game.arrowColorCombo); });
					}
				}
				else
				{
					//replay the dial, but in reverse
					audioHelper.playSFX("wind_ding", 7, false, 0.5f, 0.5f);
					pinAPI.led_color(windDial[dialRotate], game.arrowColorCombo);
					dialRotate--;
				}
			}
		}
	}

	/// <summary>
	/// Stops the windmill, erasing its LEDs only when eraseToo is set, and returns the dial to idle
	/// with 8 as the next start.
	/// </summary>
	public void resetWindmill(bool eraseToo = true)
	{
		if (eraseToo == true)
		{
			windmillOff(true);
		}
		else
		{
			windmillOff(false);
		}

		dialRotate = 8;
		dialCurrent = 0;
		dialActive = false;
		dialTicks = 0;
	}

	/// <summary>
	/// Blinks positions 1 to dialCurrent; with dialCurrent 0 nothing blinks.
	/// </summary>
	public void windmillBlink(byte speed)
	{
		//blink all the active windmill combo lights
		for (int i = 1; i <= dialCurrent; i++)
		{
			pinAPI.blinkLight(windDial[i], game.arrowColorCombo, speed);
		}
	}

	/// <summary>
	/// Returns false and changes nothing while a banner is in progress, so callers skip drawing; a
	/// new banner waits 15 ticks before entering.
	/// </summary>
	public bool startSlice(int pauseTime = 50)
	{
		if (sliceActive)
		{
			return false;
		}
		sliceActive = true;
		sliceState = 1;
		sliceTimer = 15;
		sliceXpos = -790;
		slicePauseTime = pauseTime; ;

		game.display.slicePosition(640, sliceYpos, 100);

		return true;
	}

	/// <summary>
	/// Does nothing when no banner is active; the sliceEnded event fires only when becauseDrain is
	/// false.
	/// </summary>
	public void endSlice(bool becauseDrain = false)
	{
		if (sliceActive)
		{
			sliceActive = false;
			sliceState = 0;
			sliceTimer = 0;
			sliceXpos = -675;
			slicePauseTime = slicePauseDefault;

			game.display.slicePosition(sliceXpos, sliceYpos, 100);
			game.display.empty_slice_trash();

			//send game event if it ended naturally
			if (becauseDrain != true)
			{
				game.callEvent("sliceEnded");
			}
		}
	}

	/// <summary>
	/// On drain the banner is cleared without sliceEnded, and the windmill is stopped without
	/// erasing its LEDs.
	/// </summary>
	public bool evt_ball_ending()
	{
		endSlice(true);

		//windmill
		resetWindmill(false);


		return true;
	}

	public void showCombo(int whichMultiple, int whatValue, bool showDial = true)
	{
		if (showDial == true)
		{
			//activate or light up all lights if not on
			if (dialActive == false)
			{
				pinAPI.pulseLight((byte)35, game.arrowColorModeActive);
			}

			// Relights positions already reached by the previous run before any new run starts.
			for (int i = 1; i <= dialCurrent; i++)
			{
				pinAPI.led_color(windDial[i], game.arrowColorCombo);
			}

			// A new run starts only when none is running; during a run the new multiple does not
			// change the dial. Counting down from 8 stops only on equality, so runs finish for
			// multiples 0 to 8.
			if (dialActive == false)
			{
				dialRotate = 8;
				dialCurrent = whichMultiple;
				dialActive = true;
				delaySystem.cancel_delayed("resetWindmillWhenFull", Name);
				dialTicks = 0;
			}
		}

		// When a banner is still showing, this combo's text is dropped, though the dial has
		// already been updated.
		if (startSlice(50) == false){ return; }

		game.display.sliceImage("lower_slice", 640, 520);
		var comboText = new StringBuilder();
		// A multiple of 3 gives "3<size=10>X</size> COMBO", which uses TextMeshPro rich text to
		// shrink the X.
		comboText.Append(whichMultiple.ToString());
		comboText.Append("<size=10>X</size> COMBO");
		game.display.sliceText(370, 620, 0f, -1, 12, "COMBO_TEXT", "center", game.TCMblack, comboText.ToString(), "TCM_1", 0, 65535, false, false, false, 4);
		game.display.sliceText(910, 620, 0f, -1, 12, "COMBO_VALUE", "center", game.TCMblack, game.convertScore(whatValue), "TCM_1", 0, 65535, true, false, false, 4);
	}

	public void showCashedOutCombo(int whatValue)
	{
		if (startSlice(100) == false) { return; }

		game.display.sliceImage("lower_slice_money", 640, 520);
		game.display.sliceText(370, 620, 0f, -1, 12, "COMBO_TEXT", "center", game.TCMblack, "CASH OUT", "TCM_1", 0, 65535, false, false, false, 3);
		game.display.sliceText(910, 620, 0f, -1, 12, "COMBO_VALUE", "center", game.TCMblack, game.convertScore(whatValue), "TCM_1", 0, 65535, true, false, false, 3);
	}

	public void showShotCashedCombo(int whatMux, int whatValue)
	{
		if (startSlice(100) == false) { return; }

		game.display.sliceImage("lower_slice_shot", 640, 520);
		// whatMux 2 gives "SHOT 2X " followed by the formatted score.
		StringBuilder shotText = new StringBuilder("SHOT ");
		shotText.Append(whatMux.ToString());
		shotText.Append("X ");
		shotText.Append(game.convertScore(whatValue));
		game.display.sliceText(640, 620, 0f, -1, 14, "COMBO_VALUE", "center", game.TCMblack, shotText.ToString(), "TCM_1", 0, 65535, true, false, false, 2);
	}

	public void showTopModeScoreSlice(string theMode, string theName, long theScore)
	{
		//this is to use when a mode is ending, call it only at that point (end_mode)
		if (startSlice(150) == false) { return; }

		game.display.sliceImage("lower_slice_shot", 640, 520);
		game.display.sliceText(640, 585, 0f, -1, 7, "theModeText", "center", game.TCMblack, "TOP " + theMode + " SCORE", "TCM_1", 0, 65535, false, false, false, 5);
		game.display.sliceText(80, 655, 0f, -1, 7, "tophero", "left", game.TCMblack, theName, "TCM_1", 0, 65535, false, false, false, 0);
		game.display.sliceText(1200, 655, 0f, -1, 7, "topscore", "right", game.TCMblack, game.convertScore(theScore), "TCM_1", 0, 65535, false, false, false, 0);
	}

	public override bool update_lamps()
	{
		return true;
	}

	/// <summary>
	/// Starts the windmill; windmillTicks is set one below windmillTickTarget.
	/// </summary>
	public void windmillControl(Color32 theColor, bool dir, int speed = 15)
	{
		windmillActive = true;
		windmillColor = theColor;
		windmillTickTarget = speed;
		windmillTicks = windmillTickTarget - 1;
		windmillDir = dir;
	}

	/// <summary>
	/// Only flips direction and updates color and speed when the windmill is already running.
	/// </summary>
	public void windmillReverse(Color32 theColor, int speed = 15)
	{
		if (windmillActive == false) return;
		windmillActive = true;
		windmillColor = theColor;
		windmillTickTarget = speed;
		windmillTicks = windmillTickTarget - 1;
		windmillDir = !windmillDir;
	}

	public void windmillChangeSpeed(int newSpeed = 15)
	{
		if (windmillActive == false) return;
		windmillTickTarget = newSpeed;
	}

	/// <summary>
	/// Clears two LED ranges, sets LED 35 to the mode color and lights three LEDs for the frame.
	/// Across frames each lit LED steps one place along 34, 36, 37, 38, 24, 25, 26, 27. windmillDir
	/// then moves the frame index up or down, wrapping within 0 to 7.
	/// </summary>
	public void windmillDrawAnimate()
	{
		pinAPI.led_disable((byte)24, (byte)4);
		pinAPI.led_disable((byte)34, (byte)5);
		pinAPI.led_color((byte)35, game.arrowColorModeActive);

		switch (windmillAnimation)
		{
			case 0:
				pinAPI.led_color((byte)27, windmillColor);
				pinAPI.led_color((byte)37, windmillColor);
				pinAPI.led_color((byte)24, windmillColor);
				break;
			case 1:
				pinAPI.led_color((byte)34, windmillColor);
				pinAPI.led_color((byte)38, windmillColor);
				pinAPI.led_color((byte)25, windmillColor);
				break;
			case 2:
				pinAPI.led_color((byte)36, windmillColor);
				pinAPI.led_color((byte)24, windmillColor);
				pinAPI.led_color((byte)26, windmillColor);
				break;
			case 3:
				pinAPI.led_color((byte)37, windmillColor);
				pinAPI.led_color((byte)25, windmillColor);
				pinAPI.led_color((byte)27, windmillColor);
				break;
			case 4:
				pinAPI.led_color((byte)38, windmillColor);
				pinAPI.led_color((byte)26, windmillColor);
				pinAPI.led_color((byte)34, windmillColor);
				break;
			case 5:
				pinAPI.led_color((byte)24, windmillColor);
				pinAPI.led_color((byte)27, windmillColor);
				pinAPI.led_color((byte)36, windmillColor);
				break;
			case 6:
				pinAPI.led_color((byte)25, windmillColor);
				pinAPI.led_color((byte)34, windmillColor);
				pinAPI.led_color((byte)37, windmillColor);
				break;
			case 7:
				pinAPI.led_color((byte)26, windmillColor);
				pinAPI.led_color((byte)36, windmillColor);
				pinAPI.led_color((byte)38, windmillColor);
				break;
		}


		if (windmillDir == true)
		{
			windmillAnimation++;
			if (windmillAnimation > 7) windmillAnimation = 0;
		}
		else
		{
			windmillAnimation--;
			if (windmillAnimation < 0) windmillAnimation = 7;
		}
	}

	public void windmillOff(bool eraseToo)
	{
		windmillActive = false;
		if (eraseToo == true)
		{
			// Erasing sends black to the same two ranges that windmillDrawAnimate clears.
			pinAPI.led_color_send(24, 0, 0, 0, 4);
			pinAPI.led_color_send(34, 0, 0, 0, 5);
		}
	}

	/// <summary>
	/// A new ball starts with a dark windmill and an idle dial.
	/// </summary>
	public bool evt_ball_started()
	{
		//start with new combo
		windmillOff(true);
		resetWindmill(true);

		return true;
	}
}
