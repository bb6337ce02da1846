/*
 * Runs a timed character picker that cycles through four cards. The constructor pauses other game
 * systems: tilt, ball search, cash-in, scoop selection, base display updates and second counting.
 * It then starts the intro splash and audio and schedules spawnIn half a second later, which draws
 * the cards and starts the countdown. mode_tick pulses the heading, counts the timer down and
 * slides cards. The flipper handlers start slides, and the select buttons or the timer end in
 * makeSelection. makeSelection stores the pick and times the mode's removal from the length of the
 * chosen speech.
 */
using System;
using UnityEngine;
using TMPro;
using Michsky.UI.Heat;

public class characterSelectMode : Mode
{
	private pinballController game;

	public bool modestarted;
	/// <summary>
	/// True while zoomLevel is rising, false while falling; mode_tick flips it at the bounds.
	/// </summary>
	private bool zoomDir = true;
	private int zoomLevel = 100;
	public int whichCard;

	/// <summary>
	/// Set while a slide is in progress; both flipper handlers ignore input until mode_tick clears
	/// it on arrival.
	/// </summary>
	public bool moveActive;
	/// <summary>
	/// During a slide the last* fields describe the outgoing card and the current* fields the
	/// incoming one; lastDir 1 is a slide to the left (right flipper), 2 a slide to the right (left
	/// flipper).
	/// </summary>
	public int lastCard;
	public int lastX;
	public int lastDir;
	public int currentCard;
	public int currentX;
	public int currentDir;
	public int nextCard;
	public int nextX;
	public int nextDir;
	private bool timerActive;

	/// <summary>
	/// secondsTick counts ticks toward the next one-second step of secondsCounter, which is the
	/// number shown on both timer texts.
	/// </summary>
	private int secondsTick;
	private int secondsCounter;
	private int zoomTick;
	private bool selectionMade = false;

	/// <summary>
	/// Index 0 is a placeholder so card numbers 1 to 4 index both arrays directly; names feeds the
	/// "say_" voice cues, cardNames the display image names.
	/// </summary>
	public string[] names = { "null", "leatherface", "hitchhiker", "cook", "grandpa" };
	public string[] cardNames = { "null", "leatherface_card", "hitchhiker_card", "cook_card", "grandpa_card" };

	public characterSelectMode(pinballController game)
		: base(game, 100, "characterSelectMode", "game")
	{
		//tiltSuppress
		game.tiltmode.setTiltSuppress(true);

		//suppress base display updates
		game.basegamemode.suppressBaseUpdate = true;
		this.game = game;
		modestarted = true;
		// Second counting stays off until nukeModeFromOrbit turns it back on.
		game.countSeconds = false;

		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);

		//suppress cash out
		game.logicMode.actionCashInEnable = false;
		// Stays paused until makeSelection releases it.
		game.logicMode.scoopSelectionPaused = true;
		game.logicMode.update_lamps();

		//LEDs
		pinAPI.led_color("charSelect", game.arrowColorModeActive, 1);

		//screen and ball control
		game.ballsearch.disableSearch();
		// Cleared again in makeSelection.
		game.rolloverMode.repaintSuppressed = true;

		//make cashout not work
		game.logicMode.actionCashInEnable = false;

		//use the "modeActive" LCDstate
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		game.display.videoSplash("character_select_start", 100, 0.3, false, false);

		//spawn in cards after a short delay and play the audio queue
		delaySystem.delay("characterStart", Name, 0.5f, () => { spawnIn(); });
		audioHelper.playSFX("char_select_start", -1, false, 1.0f, 0.5f);
		// The looping chartbeat runs on SFX channel 7, which makeSelection stops with stopSFX(7).
		audioHelper.playSFX("chartbeat", 7, true, 0.0f, 0.5f);
		audioHelper.fadeSFXChannelTo(7, 1.0f, 1.5f);
		delaySystem.delay("choose_character", Name, 0.5f, () => { audioHelper.playVoice("choose_character", true, true); });

		//start music
		audioHelper.playMusicChannel("gasNight_env_m", 0.5f, 1.0f, true);

		//speaker lights
		rgbMode.sendCommand("speaker", "kill");
		rgbMode.setAll("speaker", game.TCMblack);
		rgbMode.setPixel("speaker", 0, game.TCMyellow);
		rgbMode.setPixel("speaker", 11, game.TCMyellow);
		rgbMode.setPixel("speaker", 5, game.TCMyellow);
		rgbMode.setPixel("speaker", 6, game.TCMyellow);
		rgbMode.setPixel("speaker", 12, game.TCMyellow);
		rgbMode.setPixel("speaker", 23, game.TCMyellow);
		rgbMode.setPixel("speaker", 17, game.TCMyellow);
		rgbMode.setPixel("speaker", 18, game.TCMyellow);

		//gi lights
		game.logicMode.giFade(10, 128, -1, 255);
	}

	public void spawnIn()
	{
		game.display.videoBase("charSelect_BG");
		// All four cards are parked at x -640, the same spot a card slides to when leaving left;
		// only the cards in play are moved by updateCard.
		game.display.baseImage("leatherface_card", -640, 413, -10);
		game.display.baseImage("hitchhiker_card", -640, 413, -10);
		game.display.baseImage("cook_card", -640, 413, -10);
		game.display.baseImage("grandpa_card", -640, 413, -10);
		game.display.baseTextFlat("chooseCharacter", game.TCMblack, -1, 0f, 10f, "CHOOSE CHARACTER", 640, 190);

		//pick the current character, random if none chosen yet
		currentCard = game.logicMode.whichCharacter;
		// A whichCharacter of 0 means none chosen yet; Random.Range with int arguments excludes
		// the maximum, so this yields 1 to 4.
		if (currentCard == 0)
		{
			currentCard = UnityEngine.Random.Range(1, 5);
		}

		currentX = 640;
		moveActive = false;
		secondsCounter = 15;
		// Starting at -50 makes the first step take 100 ticks, so 15 stays on screen twice as long
		// as later digits.
		secondsTick = -50;
		showCards();

		//set the timer text
		game.display.baseTextFlat("characterTimerL", game.TCMblack, -1, 0f, 8f, secondsCounter.ToString(), 100, 640);

		game.display.baseTextFlat("characterTimerR", game.TCMblack, -1, 0f, 8f, secondsCounter.ToString(), 1180, 640);

		timerActive = true;
	}

	public override void mode_tick()
	{
		//update zoom thingie
		zoomTick++;
		// Every third tick zoomLevel moves by one and turns around after passing a bound, so the
		// heading scale cycles between 97 and 103.
		if (zoomTick == 3)
		{
			zoomTick = 0;
			if (zoomDir == true)
			{
				zoomLevel++;
				if (zoomLevel > 102)
				{
					zoomDir = false;
				}
			}
			else
			{
				zoomLevel--;
				if (zoomLevel < 98)
				{
					zoomDir = true;
				}
			}
		}
		game.display.update_flat_text_scale("chooseCharacter", zoomLevel);

		if (timerActive)
		{
			secondsTick++;
			if (secondsTick == 50)
			{
				secondsTick = 0;
				secondsCounter--;

				// Digits run 15 down to 0; reaching -1 picks the current card directly, without
				// preSelect's flash and shake.
				if (secondsCounter == -1)
				{
					makeSelection();
				}
				else
				{
					updateTimerText();
				}
			}
		}

		if (moveActive)
		{
			// Both cards are drawn before their positions change, so the tick that ends the slide
			// still draws them exactly at -640/1920 and 640.
			updateCard(lastX, cardNames[lastCard]);
			updateCard(currentX, cardNames[currentCard]);

			if (lastDir == 1)
			{
				// Right-flipper slide: old card 640 to -640 and new card 1920 to 640, 80 per tick,
				// 16 ticks; the new card's name is spoken on arrival.
				if (lastX == -640)
				{
					moveActive = false;
					audioHelper.playVoice("say_" + names[currentCard], true, true);
				}
				else
				{
					lastX -= 80;
					currentX -= 80;
				}
			}
			else
			{
				// Mirror of the case above: old card 640 to 1920, new card -640 to 640.
				if (lastX == 1920)
				{
					moveActive = false;
					audioHelper.playVoice("say_" + names[currentCard], true, true);
				}
				else
				{
					lastX += 80;
					currentX += 80;
				}
			}
		}
	}
	public void updateCard(int x, string whichCard)
	{
		game.display.update_image(whichCard, x, 413);
	}
	public void showCards()
	{
		updateCard(currentX, cardNames[currentCard]);
	}
	/// <summary>
	/// Steps to the previous card, wrapping 1 to 4; currentCard changes at once, so a selection
	/// made mid-slide takes the incoming card.
	/// </summary>
	public bool sw_leftFlipper_active()
	{
		if (moveActive) return true;
		if (selectionMade == true) return true;

		rgbMode.runShow(3, false, true);

		moveActive = true;

		lastCard = currentCard;
		lastX = 640;
		lastDir = 2;

		currentCard--;
		currentX = -640;
		currentDir = 2;
		if (currentCard < 1)
		{
			currentCard = 4;
		}

		audioHelper.playSFX("char_select_left", -1, false, 1.0f, 0.5f);

		return true;
	}

	public bool sw_rightFlipper_active()
	{
		if (moveActive) return true;
		if (selectionMade == true) return true;

		rgbMode.runShow(2, false, true);

		moveActive = true;

		lastCard = currentCard;
		lastX = 640;
		lastDir = 1;

		currentCard++;
		currentX = 1920;
		currentDir = 1;
		if (currentCard > 4)
		{
			currentCard = 1;
		}

		audioHelper.playSFX("char_select_right", -1, false, 1.0f, 0.5f);

		return true;
	}

	/// <summary>
	/// Counts only after the game has started and while the countdown runs, so presses during the
	/// half-second intro are ignored; the action button skips the gameStarted check.
	/// </summary>
	public bool sw_right_select_active()
	{
		if (game.gameStarted == false) return true;
		if (selectionMade == true) return true;
		if (timerActive == false) return true;

		preSelect();
		return true;
	}

	public bool sw_actionButton_active()
	{
		if (selectionMade == true) return true;
		if (timerActive == false) return true;

		preSelect();
		return true;
	}

	/// <summary>
	/// Plays selection feedback and picks 0.2 seconds later; extra presses in that window replay
	/// the feedback, but makeSelection's guard lets only one selection through.
	/// </summary>
	public void preSelect()
	{
		game.logicMode.giFlash(2, 255, 1);
		audioHelper.playSFX("char_selected", 0, false, 1.0f, 0.5f);
		game.knockershakermode.shakeItBaby(200, 15);
		delaySystem.delay("end_selectorFAB", Name, 0.2, () => { makeSelection(); });
	}

	public void makeSelection()
	{
		// Both the countdown and preSelect's delay reach here, so only the first call does any
		// work.
		if (selectionMade) return;

		game.logicMode.scoopSelectionPaused = false;
		pinAPI.led_disable("charSelect");
		game.rolloverMode.repaintSuppressed = false;

		selectionMade = true;

		//whatever number it is, makes a final selection
		game.logicMode.whichCharacter = currentCard;
		game.logicMode.characterSelectLit = false;

		audioHelper.stopSFX(7);

		string soundName;
		int numSound;
		// The default branch covers card 4; numSound is passed to speechRange along with the base
		// sound name.
		switch (currentCard)
		{
			case 1:
				game.display.videoSplash("lf_select", 100, 0f, false, true);
				soundName = "select_leatherface_";
				numSound = 3;
				break;
			case 2:
				game.display.videoSplash("hitch_select", 100, 0f, false, true);
				soundName = "select_hitch_";
				numSound = 4;
				break;
			case 3:
				game.display.videoSplash("cook_select", 100, 0f, false, true);
				soundName = "select_cook_";
				numSound = 2;
				break;

			default:
				game.display.videoSplash("grandpa_select", 100, 0f, false, true);
				soundName = "select_grandpa_";
				numSound = 4;
				break;
		}
		// The returned speech length sets later timings: with a length of 5, the scoop warning
		// gets 3, and the mode removal delay and the mode-zero music call both get 4.
		float length = audioHelper.speechRange(soundName, numSound, false, true, true);

		//clear the LCD
		delaySystem.delay("end_selectorX", Name, 1f, () => { game.basegamemode.LCDstate = basegameMode.gameStates.standard; game.basegamemode.evt_update_display(); });
		game.logicMode.eject_front_scoop_warning(length -2f);

		//remove this mode
		delaySystem.delay("end_selectorB", Name, length - 1f, () => { nukeModeFromOrbit(); });

		//start mode zero mode music

		game.logicMode.setMode0music("zero_0", length - 1);
	}

	public void updateTimerText()
	{
		//update timer text
		game.display.update_flat_text("characterTimerL", secondsCounter.ToString());
		game.display.update_flat_text("characterTimerR", secondsCounter.ToString());
	}

	/// <summary>
	/// Undoes the constructor's pauses (second counting, cash-in, ball search, tilt), switches LEDs
	/// to the mode-zero scheme, clears the mode's lit and active flags, and queues this mode by
	/// name for termination.
	/// </summary>
	public void nukeModeFromOrbit()
	{
		game.logicMode.characterSelectLit = false;
		game.logicMode.characterSelectActive = false;
		game.countSeconds = true;

		//cash out
		game.logicMode.actionCashInEnable = true;

		//LEDs
		game.logicMode.rgbKitMode0();

		//screen and ball control
		game.ballsearch.enableSearch();

		//tiltSuppress
		game.tiltmode.setTiltSuppress(false);

		modestarted = false;
		game.addToTerminateList(Name);
	}
}
