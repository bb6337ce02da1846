/*
 * Runs a timed two-phase pinball mode. In phase 1, chaining combos on nine pulsing arrows raises
 * findProgress toward findTarget, and each combo resets the countdown and pays a bonus for the
 * seconds left. In phase 2, nine yellow build shots raise jerryJackpotValue and light the freezer
 * lock. Each locked ball pays a freezer jackpot, and jerryWins+2 jackpots trigger jerryKilled. The
 * countdown reaching -1, a door scoop in phase 2, tilt, ball end or the kill all lead to
 * endJerryMode, which undoes the constructor's pauses. secondsCounter, timerActive and
 * startTimerFlag are shared between the tick, the event handlers and the splash-video callback.
 */
using System;
using System.Text;
using UnityEngine;

public class jerryMode : Mode
{
	private pinballController game;
	private string player_name;
	private mode_score modeScoreObject;
	private string winStatusString;
	private bool modeScoreBeatFlag;
	private string modeTopName;
	private long modeTopScore;
	private int modeTotalScore;
	private int secondsTick;
	private int secondsStart;
	private int secondsCounter;
	private bool timerActive;
	/// <summary>
	/// Number of completed combos needed to leave phase 1, set in jerryPhase1Start.
	/// </summary>
	private int findTarget;
	private int findProgress;
	private int kirkDir;
	/// <summary>
	/// Sum of every per-combo time bonus, added to the score again as its own total line in
	/// sendModeTotals.
	/// </summary>
	private int searchBonus;
	/// <summary>
	/// Build shots still lit in the current set of nine; reaching zero pays the all-collected bonus
	/// and respawns the set.
	/// </summary>
	private int valueBuildShotCount;
	private int jerryBuildVideo;
	/// <summary>
	/// Count of freezer jackpots this mode; any value above zero makes modeWasWon report a win.
	/// </summary>
	private int jerryPamJackpots;
	private int jerryJackpotsTotal;
	/// <summary>
	/// Set by evt_combo_made so the next evt_combo_ready skips its splash and sound right after a
	/// scored combo.
	/// </summary>
	private bool comboJustMade;
	/// <summary>
	/// Asks evt_splashVideoEnded to restart the countdown, so the timer does not run while a splash
	/// video plays.
	/// </summary>
	private bool startTimerFlag;
	/// <summary>
	/// Indices into game.arrows for the nine phase-1 combo arrows; the values match
	/// valueBuildShots.
	/// </summary>
	private int[] comboArrowIndex = { 00, 01, 05, 08, 09, 11, 12, 02, 03 };
	/// <summary>
	/// Value added per build shot, paired by position with valueBuildShots, so arrow 0 is worth
	/// 250000 and arrow 9 is worth 350000.
	/// </summary>
	private int[] valueBuildValue = { 250000, 100000, 150000, 200000, 350000, 350000, 200000, 150000, 250000 };
	private int[] valueBuildShots = { 00, 01, 05, 08, 09, 11, 12, 02, 03 };
	private int jerryJackpotValue = 100000;
	private int comboValue = 100000;
	/// <summary>
	/// Multiplier applied to every award in addModeScore; it stays 1 unless the leatherface
	/// character raised it at phase 1 start.
	/// </summary>
	private float leatherMux = 1;
	/// <summary>
	/// Status text for the totals screen when the mode is lost; phase 2 replaces it.
	/// </summary>
	private string failReason = "CHAIN MORE COMBOS";
	/// <summary>
	/// Word placed before " COMBOS TO FIND HOUSE" in drawComboPrompt: START before a combo is
	/// ready, CHAIN while one is running.
	/// </summary>
	private string doWhat = " ";
	public bool modestarted;
	public int jerryPhase;
	//	constructor

	public jerryMode(pinballController game) : base(game, 100, "jerryMode", "game")
	{
		game.modesStartedThisGame += 1;
		player_name = "PLAYER " + game.getCurrentPlayer();
		modeScoreObject = highscoreHandler.getModeScoreObject("JERRY");
		(string modeTopName, long modeTopScore) highscoreInfo = highscoreHandler.getRecordsFromMode(modeScoreObject);
		modeTopName = highscoreInfo.modeTopName; modeTopScore = highscoreInfo.modeTopScore;
		winStatusString = "TOTAL WINS: " + game.logicMode.jerryWins;
		// jerryActive is 1 while the mode runs, rises to 2 on the first freezer jackpot and is
		// reset to 0 by endJerryMode.
		game.logicMode.jerryActive = 1;
		this.game = game;
		modestarted = true;
		this.game.logicMode.combo_settings(false, true);
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);
		audioHelper.fadeStop();
		game.logicMode.killAllCombos();
		modeTotalScore = 0;
		// The hook lock pause, progress disable and selection pause are undone in endJerryMode,
		// which must run for play to return to normal.
		game.hookLockMode.hookLockPause(true);
		game.logicMode.progressDisable();
		game.logicMode.pauseSelection();
		// lamps
		for (int arrow = 0; arrow < 14;) //arrowListLength
		{
			// Clears any mode lighting on arrows 0 to 13 so only this mode's arrows show.
			this.game.arrows[arrow].modeOff();
			arrow++;
		}
		this.game.doorMode.changeDoor("close", true);
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		this.game.logicMode.update_lamps();
		update_lamps();
		// Countdown length used by every later reset of secondsCounter.
		secondsStart = game.calculateSeconds(45, game.logicMode.jerryWins, 5, 30);
		jerryPhase1Start();
	}

	public void updateJerryInfoPhase1()
	{
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(0, "CHAIN TEAL COMBOS", 2, 0);
		game.statusmode.addInfoDetail(1, "TO LOCATE HOUSE", 2, 0);
		game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
		game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
	}

	public void updateJerryInfoPhase2()
	{
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(0, "YELLOW SHOTS BUILD", 2, 0);
		game.statusmode.addInfoDetail(1, "FREEZER VALUE", 2, 0);
		game.statusmode.addInfoDetail(2, "SHOOT FREEZER WHEN LIT", 2, 0);
		game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
		game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
	}


	// ticks
	public override void mode_tick()
	{
		if (timerActive && game.countSeconds && game.flipperAllowCounter)
		{
			// One second passes every 50 ticks while the timer is active and the game allows
			// counting.
			secondsTick += 1;
			if (secondsTick == 50)
			{
				secondsTick = 0;
				secondsCounter -= 1;
				// The mode ends only after the counter passes 0. For example, from 1 it shows 0
				// for a full second and then reaches -1, so the player gets the whole last second.
				if (secondsCounter == -1)
				{
					checkWinCondition();
				}
				else
				{
					audioHelper.countdown(secondsCounter, 10, true);
					updateTimerText();
				}
			}
		}
	}

	public void musicRamp(string rampToWhat, double howLong)
	{
		// Plays a ramp track on the ambience channel, then after howLong seconds fades it out and
		// brings music back to full. The delay is keyed to this mode, so endJerryMode cancels it.
		audioHelper.playAmbienceChannel(rampToWhat, 1, 1, false);
		audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1);
		delaySystem.delay("resumeJerryMusic", Name, howLong, delegate
		{
			audioHelper.fadeAmbienceChannelOut( 1f);
			audioHelper.fadeMusicChannelTo( 1f, 1);
		}, null);
	}

	// jerry start 
	public void jerryPhase1Start()
	{
		doWhat = "START";
		game.combomode.comboSFX = false;
		jerryPhase = 1;
		// The countdown stays stopped until the start splash delay below turns it on 6.75 seconds
		// later.
		timerActive = false;
		rgbMode.setFade("topper", 3, true, game.kitOff, game.kitRed);
		rgbMode.setFade("speakers", 3, false, game.kitOff, game.kitRed);
		game.display.videoSplash("jerryStart", 100, 0.25, false, true);
		audioHelper.playSFX("jerryModeStart", -1, false, 1, 0.5f);
		if (game.logicMode.getCharacter() == "leatherface")
		{
			// Each leatherface win adds 10%. For example, 2 wins gives leatherMod 0.3, leatherMux
			// 1.3 and a displayed "+ 30%".
			float leatherMod = 0.1f * (game.logicMode.leatherfaceWins + 1);
			leatherMux = 1 + leatherMod;
			int leatherModifier = (int)(leatherMod * 100f);
			game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0, 8, "LEATHERFACE", 640, 540, 0, 3, 1999, "center", -5);
			StringBuilder leatherString = new StringBuilder(leatherModifier.ToString()); leatherString.Append("%");
			game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: + " + leatherString, 640, 630, 4, 3, 1999, "center", -5);
			game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + leatherString);
		}
		delaySystem.delay("startSplashWait", Name, 6.75, delegate
		{
			game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
			update_display();
			timerActive = true;
			rgbMode.runShow(36, true, false, true, true, true);
			rgbMode.setFade("topper", 5, true, game.kitRed, game.kitYellow);
		}, null);
		game.doorMode.rearScoopTimer(7, true, true, null);
		game.doorMode.changeDoor("closed", true);
		// For example, with 0 wins and no speed booster, three combos find the house; each win
		// adds one combo and the booster removes some.
		findTarget = game.logicMode.jerryWins + 3 - game.logicMode.modSpeedBooster;
		secondsTick = 0;
		// The timer is reset here but only starts counting when the startSplashWait delay sets
		// timerActive.
		secondsCounter = secondsStart;
		lightComboArrows(true);
		update_lamps();
		audioHelper.playMusicChannel("jerry_env_m", 1f, 1f, true);
		delaySystem.delay("jerryRamp1", Name, 6, delegate
		{
			musicRamp("jerry_ramp_1", 14);
		}, null);
		// Widens the combo window by half while the mode runs. For example, a base of 40 plus a
		// modifier of 0 gives 60, truncated to int.
		int newTimeout = (int)((game.comboSingleTimerStart + game.logicMode.modComboWindow) * 1.5);
		game.logicMode.setComboTimerDefault(newTimeout);
	}

	// jerry phase 2 start, after first combo made
	public void jerryPhase2Start()
	{
		game.combomode.comboSFX = true;
		jerryPhase = 2;
		// Phase 2 uses its own yellow build arrows, so the phase-1 combo arrows are turned off.
		lightComboArrows(false);
		game.doorMode.changeDoor("close", true);
		game.logicMode.combo_settings(false, false);
		game.doorMode.doorScoopAutoKick = false;
		game.display.videoSplash("jerryHouseFound", 100, 0.0, false, true);
		game.display.splashTextChunky("jerryHouseFound", game.TCMoffwhite, game.TCMblack, 0, 20, "HOUSE FOUND", 640, 500, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "jerryHouseFound", "chunky", 640, 500, 5, 5, "shake", "single"), "splash");
		audioHelper.speechRange("jerry_home_", 4, false, false, false);
		// The countdown is stopped and rearmed through startTimerFlag, so it resumes with a full
		// secondsStart once the house-found splash video ends.
		timerActive = false;
		secondsCounter = secondsStart;
		startTimerFlag = true;
		delaySystem.delay("startSplashWait2", Name, 4.0, delegate
		{
			update_display();
		}, null);
		// Build shots appear after 3 seconds, a second before the display list is rebuilt at 4
		// seconds.
		delaySystem.delay("startSplashWait3", Name, 3.0, delegate
		{
			spawnFreezerBuildShots();
		}, null);
		delaySystem.delay("jerryRamp1", Name, 4, delegate
		{
			musicRamp("jerry_ramp_2", 16);
		}, null);
		// From here on, a loss is reported as missing freezer jackpots instead of combos.
		failReason = "MAKE FREEZER JACKPOTS";
		resumeMBcabLights();
	}

	public void spawnFreezerBuildShots()
	{
		for (int shot = 0; shot < 9;)
		{
			// Each build arrow calls freezerBuildShotMade with its own value from valueBuildValue;
			// the handler's two other ints are ignored.
			game.arrows[valueBuildShots[shot]].modeHandler(game.arrowColorBuild, "blinking", ((byte)4), new arrowHandler((int shotValue, int unused1, int unused2) => freezerBuildShotMade(shotValue)), true, valueBuildValue[shot], 0, 0); // create build arrow handler
			game.arrows[valueBuildShots[shot]].showSplat = true;
			shot++;
		}
		// Reset together with the respawn so the all-collected bonus needs another full set of
		// nine.
		valueBuildShotCount = 9;
		pinAPI.pulseLight("door_kill_square", game.arrowColorJackpot, (byte)1, true);
	}

	public void freezerBuildShotMade(int theValue)
	{
		// Each build shot adds 10 seconds to the countdown.
		secondsCounter += 10;
		// The video name uses the index before it advances, so the videos cycle jerry_hunt_0, 1, 2
		// and back to 0.
		StringBuilder jerryHunt = new StringBuilder("jerry_hunt_"); jerryHunt.Append(jerryBuildVideo);
		jerryBuildVideo += 1;
		if (jerryBuildVideo > 2)
		{
			jerryBuildVideo = 0;
		}
		valueBuildShotCount -= 1;
		// On the ninth shot the value is multiplied by pamWins+2 instead of being added once. For
		// example, a 250000 shot with 0 pam wins adds 500000.
		if (valueBuildShotCount < 1)
		{
			jerryJackpotValue += theValue * (game.logicMode.pamWins + 2);
			game.display.videoSplash("jerry_freezer", 100, 0.0, false, true);
			game.display.splashTextChunky("comboValue0", game.TCMoffwhite, game.TCMblack, 0, 10, "ALL COLLECTED BONUS!", 640, 100, 2, 0, 1999, "center", -5);
			game.display.splashTextChunky("comboValue1", game.TCMlightblue, game.TCMblack, 0, 10, "NEW FREEZER VALUE", 640, 360, 0, 0, 1999, "center", -5);
			game.display.addAnimatedText(new textAnimate(game, "comboValue1", "chunky", 640, 360, 4, 4, "shake", "single"), "splash");
			game.display.splashTextChunky("comboValue2", game.TCMlightblue, game.TCMblack, 0, 20, game.convertScore(jerryJackpotValue), 640, 550, 2, 0, 1999, "center", -5);
			// All nine build arrows are relit one second after the set is completed.
			delaySystem.delay("respawnBuilders", Name, 1, delegate
			{
				spawnFreezerBuildShots();
			}, null);
			game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));
		}
		else
		{
			jerryJackpotValue += theValue;
			game.display.videoSplash(jerryHunt.ToString(), 100, 0, false, true);
			game.display.splashTextChunky("comboValue1", game.TCMlightblue, game.TCMblack, 0, 10, "NEW FREEZER VALUE", 640, 360, 0, 0, 1999, "center", -5);
			game.display.addAnimatedText(new textAnimate(game, "comboValue1", "chunky", 640, 360, 4, 4, "shake", "single"), "splash");
			game.display.splashTextChunky("comboValue2", game.TCMlightblue, game.TCMblack, 0, 20, game.convertScore(jerryJackpotValue), 640, 550, 2, 0, 1999, "center", -5);
			game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);
		}
		audioHelper.playSFX("jackpot_build_SFX", -1, false, 1, 0.5f);
		delaySystem.delay("buildMadeDelayed", Name, 0.5, delegate {
			update_display(1);
		}, null);
		// Every build shot lights the freezer lock, so a jackpot is available after any single
		// yellow shot.
		game.freezerMode.enable_freezer_lock(game.arrowColorBlue);
		rgbMode.setFlash("speakers", 2, 30, game.kitYellow);
	}

	public bool evt_combo_ready()
	{
		// The combo events only matter in phase 1; other phases return true without acting.
		if (jerryPhase != 1)
		{
			return true;
		}
		if (comboJustMade)
		{
			comboJustMade = false;
		}
		else
		{
			rgbMode.setFlash("speakers", 3, 15, game.kitRed);
			game.display.videoSplash("jerry_combo_ready", 100, 0, false, true);
			audioHelper.playSFX("jerry_combo_ready", -1, false, 1, 0.5f);
			game.display.splashTextChunky("comboReady", game.TCMoffwhite, game.TCMblack, 0, 14, "COMBO READY", 640, 580, 4, 0, 1999, "center", -5);
		}
		// While a combo is running the pulsing start arrows go dark, and evt_combo_timeout
		// relights them.
		lightComboArrows(false);
		doWhat = "CHAIN";
		return true;
	}

	public bool evt_combo_made()
	{
		if (jerryPhase != 1)
		{
			return true;
		}
		comboJustMade = true;
		// Time bonus is seconds left times 5200 times (pamWins+1). For example, 30 seconds left
		// with 0 pam wins gives 156000.
		int timeBonus = (secondsCounter * (5200 * (game.logicMode.pamWins + 1)));
		// Captured before comboValue grows below, so this combo pays the value that was shown as
		// NEXT COMBO.
		int comboAward = comboValue;
		searchBonus += timeBonus;
		// Every combo restores the full countdown.
		secondsCounter = secondsStart;
		rgbMode.setFlash("speakers", 2, 30, game.kitWhite);
		findProgress += 1;
		// The combo that reaches the target starts phase 2 instead of showing the advance splash,
		// and comboValue is not raised.
		if (findProgress == findTarget)
		{
			jerryPhase2Start();
		}
		else
		{
			// kirkDir alternates 0 and 1 to switch between two videos and sounds.
			StringBuilder jerryKirkX = new StringBuilder("jerryKIRK_"); jerryKirkX.Append(kirkDir);
			kirkDir += 1;
			if (kirkDir > 1)
			{
				kirkDir = 0;
			}
			game.display.videoSplash(jerryKirkX.ToString(), 100, 0, false, true);
			audioHelper.playSFX(jerryKirkX.ToString(), -1, false, 1, 0.5f);
			game.display.splashTextChunky("comboValue1", game.TCMoffwhite, game.TCMblack, 0, 12, "COMBO ADVANCE", 640, 200, 0, 0, 1999, "center", -5);
			game.display.splashTextChunky("comboValue2", game.TCMred, game.TCMblack, 0, 20, game.convertScore(comboValue), 640, 360, 2, 0, 1999, "center", -5);
			game.display.addAnimatedText(new textAnimate(game, "comboValue2", "chunky", 640, 450, 10, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);
			StringBuilder sec_bonus = new StringBuilder("SHOT TIME BONUS: "); sec_bonus.Append(game.convertScore( timeBonus));
			game.display.splashTextChunky("comboValue3", game.TCMyellow, game.TCMblack, 0, 8, sec_bonus.ToString(), 640, 550, 0, 0, 1999, "center", -5);
			// Each later combo is worth 100000 times (jerryWins+1) more. For example, with 0 wins
			// it pays 100000, 200000, 300000 and so on.
			comboValue += (100000 * (game.logicMode.jerryWins + 1));
			delaySystem.delay("pathWaitX", Name, 0.5, delegate {
				update_display(3);
			}, null);
		}
		// Pays in both branches, including the combo that starts phase 2.
		addModeScore(comboAward + timeBonus, 0.3);
		doWhat = "CHAIN";
		return true;
	}

	public bool evt_combo_timeout()
	{
		if (jerryPhase != 1)
		{
			return true;
		}
		comboJustMade = false;
		// The chain is broken, so the start arrows pulse again and the prompt returns to START.
		lightComboArrows(true);
		audioHelper.playSFX("jerry_timeout", -1, false, 1, 0.5f);
		// The timeout text and display refresh only happen if videoSplash returns true.
		if (game.display.videoSplash("jerry_ComboTimeout", 80, 0, false, true))
		{
			game.display.splashTextChunky("comboValue1", game.TCMoffwhite, game.TCMblack, 0, 12, "COMBO TIMEOUT", 640, 500, 0, 0, 1999, "center", -5);
			delaySystem.delay("pathWaitXTwitter", Name, 0.5, delegate {
				update_display(1);
			}, null);
		}
		doWhat = "START";
		return true;
	}

	public bool evt_mode_door_scoop()
	{
		// Only a door scoop in phase 2 ends the mode; other phases ignore it.
		if (jerryPhase != 2)
		{
			return true;
		}
		game.display.videoSplash("jerryEscaped", 100, 0.0, false, true);
		game.display.splashTextChunky("jerrybolee", game.TCMyellow, game.TCMblack, 0, 12, "JERRY ESCAPED!", 640, 600, 4, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "jerrybolee", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");
		audioHelper.playSFX("wrong_path", -1, false, 1, 0.5f);
		// Auto kick was turned off in jerryPhase2Start so the scoop would hold the ball; it is
		// restored before the delayed eject.
		game.doorMode.doorScoopAutoKick = true;
		delaySystem.delay("endModeEscape", Name, 3.5, delegate
		{
			game.doorMode.eject_scoop_rear();
			// The scoop ends the mode, which counts as a win if at least one freezer jackpot was
			// already made.
			checkWinCondition();
		}, null);
		return true;
	}

	public void jerryKilled()
	{
		game.display.videoSplash("jerryKilled", 100, 0.0, false, true);
		audioHelper.playSFX("jerryKilled", -1, false, 1, 0.5f);
		// Kill bonus is 2000000 times (jerryWins+1). It goes through addModeScore, so the
		// leatherface multiplier also applies.
		int killedBonus = 2000000 * (game.logicMode.jerryWins + 1);
		game.display.splashTextChunky("freezerJP1", game.TCMyellow, game.TCMblack, 3, 12, "JERRY KILLED!", 640, 360, 0, 0.5, 1999, "center", -5);
		game.display.splashTextChunky("freezerJP2", game.TCMoffwhite, game.TCMblack, 3, 20, game.convertScore(killedBonus), 640, 550, 2, 0.5, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "freezerJP2", "chunky", 640, 450, 10, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);
		addModeScore(killedBonus, 0.3);
		// modSuperChainsaw of 0 adds nothing; each point adds 1000000.
		int superChainsaw = game.logicMode.modSuperChainsaw * 1000000;
		if (superChainsaw > 0)
		{
			StringBuilder superChainsawBonus = new StringBuilder("SUPER CHAINSAW BONUS: "); superChainsawBonus.Append(game.convertScore(superChainsaw));
			game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0, 7, superChainsawBonus.ToString(), 640, 620, 4, 0, 1999, "center", -5);
			addModeScore(superChainsaw, 0.3);
		}
		rgbMode.setFlash("topper", 0, 30, game.kitWhite);
		rgbMode.setFlash("speakers", 0, 30, game.kitWhite);
		delaySystem.delay("releaseAndEndIt", Name, 3.0, delegate
		{
			// The locked ball is released before the mode ends and tears down its lamps and
			// handlers.
			releaseJackpotBall();
			checkWinCondition();
		}, null);
		game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range(0, 10) > 5));
	}

	public bool evt_freezeBallLocked()
	{
		// Jackpot is the built value times (jerryWins+1). For example, 1000000 built with 0 wins
		// pays 1000000.
		int freezerJPvalue = jerryJackpotValue * (game.logicMode.jerryWins + 1);
		game.display.videoSplash("jerryFreezerJackpot", 100, 0.0, false, true);
		game.display.splashTextChunky("freezerJP1", game.TCMoffwhite, game.TCMblack, 0, 12, "FREEZER JACKPOT!", 640, 350, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "freezerJP1", "chunky", 640, 350, 4, 4, "shake", "single"), "splash");
		game.display.splashTextChunky("freezerJP2", game.TCMlightblue, game.TCMblack, 0, 18, game.convertScore(freezerJPvalue), 640, 560, 2, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "freezerJP2", "chunky", 640, 450, 10, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);
		audioHelper.playSFX("freezerShotX", -1, false, 1, 0.5f);
		addModeScore(freezerJPvalue, 0.3);
		delaySystem.delay("freezerLocked", Name, 0.5, delegate {
			update_display(2);
		}, null);
		// reset timer for next round
		timerActive = false;
		secondsCounter = secondsStart;
		startTimerFlag = true;
		jerryJackpotsTotal += freezerJPvalue;
		jerryPamJackpots += 1;
		// light jackpot if first jackpot
		if (game.logicMode.jerryActive == 1)
		{
			game.logicMode.jerryActive = 2;
			game.logicMode.update_lamps();
		}
		// The first time through, with 0 wins, two jackpots kill; each earlier win adds one more.
		if (jerryPamJackpots == (game.logicMode.jerryWins + 2))
		{
			delaySystem.delay("killAfterJackpot", Name, 3, delegate {
				jerryKilled();
			}, null);
		}
		else
		{
			rgbMode.setFade("topper", 8, true, game.kitWhite, game.kitBlue);
			rgbMode.runShow(37, false, true, true, true, true);
			game.lightShows.freezeShatter.play(1, false, null);
			audioHelper.playSFX("freezeShatter", -1, false, 1, 0.5f);
			// The frozen ball is held for 3 seconds while the shatter show plays, then released
			// and the door opened.
			delaySystem.delay("letBallGoletItgooooo", Name, 3, delegate
			{
				releaseJackpotBall();
				resumeMBcabLights();
			}, null);
			game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
		}
		return true;
	}

	public void resumeMBcabLights()
	{
		rgbMode.setFade("topper", 10, true, game.kitWhite, game.kitYellow);
		rgbMode.setFade("speakers", 10, true, game.kitYellow, game.kitWhite);
	}

	public void releaseJackpotBall()
	{
		// Releases the ball, turns off the lock and opens the door, undoing enable_freezer_lock
		// from freezerBuildShotMade.
		game.freezerMode.releaseFrozenBall();
		game.freezerMode.disable_freezer_lock();
		game.doorMode.changeDoor("open", true);
	}

	public void lightComboArrows(bool onOff)
	{
		// true pulses the nine combo arrows under this mode; false turns them off.
		for (int arrow = 0; arrow < 9; arrow++)
		{
			if (onOff)
			{
				game.arrows[comboArrowIndex[arrow]].modeSet(this, game.arrowColorModeActive, "pulsing", (byte)1, false);
			}
			else
			{
				game.arrows[comboArrowIndex[arrow]].modeOff();
			}
		}
	}

	// events

	public bool evt_splashVideoEnded()
	{
		if (startTimerFlag)
		{
			startTimerFlag = false;
			timerActive = true;
			// Starting at -25 makes the first second after a restart last 75 ticks instead of 50.
			secondsTick = -25;
		}
		return true;
	}
	
	public void setWinState()
	{
		game.display.Text("------------------------------JERRY MODE WIN!");
		game.doorMode.removeModeStart("subU_jerry");
		// Raising jerryWins makes the next run longer and worth more: findTarget, the combo step,
		// jackpots needed, kill bonus and the calculateSeconds input all depend on it.
		game.logicMode.jerryWins += 1;
		game.logicMode.checkForModes();
	}

	public void setRestartState()
	{
		// no restart state for jerry mode, just display failued reason
    }

	public void sendModeTotals(string modeStatus = "MODE COMPLETE")
	{
		// The search bonus is paid at this point, without the record splash, before MODE TOTAL is
		// listed, so the total includes it.
		addModeScore(searchBonus, 0.3, false);
		game.showTotalsMode.addModeTotal("JERRY", "SEARCH BONUS", game.convertScore(searchBonus), modeStatus);
		// The count of freezer jackpots goes through convertScore like a score value.
		game.showTotalsMode.addModeTotal("JERRY", "FREEZER JACKPOTS", game.convertScore(jerryPamJackpots), modeStatus);
		game.showTotalsMode.addModeTotal("JERRY", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
	}

	// jerry end
	public void endJerryMode()
	{
		if (modeScoreBeatFlag)
		{
			// The record is saved only if addModeScore flagged it during this mode.
			highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
		}
		game.logicMode.jerryActive = 0;
		game.combomode.comboSFX = true;
		// Cancels every pending delay keyed to this mode, such as splashes, music ramps and a
		// delayed kill or release, so none fires after the mode ends.
		delaySystem.cancel_delayed_mode(Name);
		game.displaylist.clearDisplayList();
		game.display.clearArrowsLCD();
		audioHelper.playMusicChannel("jerry_ramp_4", 0.25f, 1, false);
		game.display.Text("----------------------------------------JERRY MODE END");
		pinAPI.led_disable("door_mode_square", (byte)1, true);
		pinAPI.led_disable("door_kill_square", (byte)1, true);
		for (int arrow = 0; arrow < 23;) // arrowListLength -4
		{
			// Removes the handlers from arrows 0 to 22, which covers the nine build arrows set in
			// spawnFreezerBuildShots.
			game.arrows[arrow].modeHandlerOff(true);
			arrow++;
		}
		game.doorMode.doorScoopAutoKick = true;
		if (!game.tiltmode.tilted)
		{
			// A tilt keeps its own LCD state; otherwise the display switches to the ending state.
			game.basegamemode.LCDstate = basegameMode.gameStates.ending;
		}
		game.freezerMode.disable_freezer_lock();
		game.hookLockMode.hookLockPause(false);
		game.logicMode.unpauseSelection();
		game.logicMode.progressEnable();
		modestarted = false;
		// The mode is queued for removal rather than removed here, so the rest of the current call
		// can finish.
		game.addToTerminateList(this.Name);
	}

	//	states mode logic

	public bool modeWasWon()
	{
		// A tilt always counts as a loss, even after jackpots.
		if (game.tiltmode.tilted)
		{
			return false;
		}
		bool win = false;
		if (jerryPamJackpots > 0)
		{
			win = true;
			// modeCompletedCheck runs each time a win is detected.
			game.logicMode.modeCompletedCheck(true);
		}
		return win;
	}

	public void checkWinCondition()
	{
		if (modeWasWon())
		{
			// game win
			setWinState();
			// Totals are queued and then run here, after the win state and wins count are set.
			sendModeTotals("MODE COMPLETE");
			game.showTotalsMode.runModeTotals(false);
			endJerryMode();
		}
		else
		{
			// game restart
			setRestartState();
			// After a tilt the totals screen is skipped, and the mode only ends.
			if (!game.tiltmode.tilted)
			{
				sendModeTotals(failReason);
				game.showTotalsMode.runModeTotals(false);
			}
			endJerryMode();
		}
	}

	public bool evt_ball_ending() // mode state check
	{
		if (modeWasWon())
		{
			// At ball end, totals are queued but runModeTotals is not called here, unlike
			// checkWinCondition.
			sendModeTotals("MODE COMPLETE");
			setWinState();
		}
		else
		{
			setRestartState();
			sendModeTotals(failReason);
		}
		endJerryMode();
		return true;
	}

	public bool evt_tilt()
	{
		// modeWasWon returns false while tilted, so this always takes the loss path without
		// showing totals.
		checkWinCondition();
		return true;
	}

	public bool evt_player_added()
	{
		// Redraws 0.75 seconds after a player joins so the new player count is shown.
		delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate {
			update_display();
		}, null);
		return true;
	}

	// display and lamps

	public void drawProgress()
	{
		StringBuilder progressText = new StringBuilder("PROGRESS "); progressText.Append(findProgress); progressText.Append("/"); progressText.Append(findTarget);
		game.display.baseTextChunky("prompt3", game.TCMoffwhite, game.TCMblack, -10, 0, 10, progressText.ToString(), 640, 475, 0, "TCM_1", "center");
	}

	public void updateTimerText()
	{
		// Only changes the text of the timer elements that drawTimer or drawTimerJackpot created;
		// it is called every second from mode_tick.
		game.display.update_chunky_text("timer_left", secondsCounter.ToString());
		game.display.update_chunky_text("timer_right", secondsCounter.ToString());
	}

	public override bool update_lamps()
	{
		// Keeps the door mode square red, then lets logicMode refresh the rest of the lamps.
		pinAPI.led_color("door_mode_square", (byte)255, (byte)0, (byte)0, (byte)1, true);
		game.logicMode.update_lamps();
		return true;
	}

	/// <summary>
	/// Pages A and C show the combo prompt and pages B and D show only the timer, so the list
	/// alternates between prompt and plain pages.
	/// </summary>
	public bool dis_jerryPrompt1_A()
	{
		drawTimer();
		drawComboPrompt();
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_jerryPrompt1_B()
	{
		drawTimer();
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_jerryPrompt1_C()
	{
		drawTimer();
		drawComboPrompt();
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_jerryPrompt1_D()
	{
		drawTimer();
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_leatherface_wait_1()
	{
		drawTimerJackpot();
		game.display.baseTextChunky("wait_1_A", game.TCMyellow, game.TCMblack, -10, 0, 12, "YELLOW SHOTS", 640, 370, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "wait_1_A", "chunky", 640, 370, 630, 650, "hori", "single"), "base");
		game.display.baseTextChunky("wait_1_B", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "BUILD FREEZER VALUE", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "wait_1_B", "chunky", 640, 480, 3, 3, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}
	
	public bool dis_leatherface_wait_2()
	{
		drawTimerJackpot();
		// When the freezer lock is lit, the page shows JACKPOT READY and an arrow instead of the
		// build prompt.
		if (game.freezerMode.isFreezerLockLit())
		{
			game.display.baseTextChunky("wait_2_A", game.TCMlightblue, game.TCMblack, -10, 0, 9, "FREEZER JACKPOT", 640, 350, 0, "TCM_1", "center");
			game.display.addAnimatedText(new textAnimate(game, "wait_2_A", "chunky", 640, 350, 3, 3, "shake", "single"), "base");
			game.display.baseTextChunky("wait_2_B", game.TCMoffwhite, game.TCMblack, -10, 0, 13, "READY", 640, 460, 4, "TCM_1", "center");
			game.display.arrowLCD("blueArrow", 1080, 430, -50, 4, 0, 100, "blackArrow");
		}
		else
		{
			game.display.baseTextChunky("wait_2_A", game.TCMyellow, game.TCMblack, -10, 0, 12, "YELLOW SHOTS", 640, 370, 0, "TCM_1", "center");
			game.display.addAnimatedText(new textAnimate(game, "wait_2_A", "chunky", 640, 370, 630, 650, "hori", "single"), "base");
			game.display.baseTextChunky("wait_2_B", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "BUILD FREEZER VALUE", 640, 480, 0, "TCM_1", "center");
			game.display.addAnimatedText(new textAnimate(game, "wait_2_B", "chunky", 640, 480, 3, 3, "shake", "single"), "base");
		}
		game.basegamemode.draw_base_scores();
		return true;
	}
	
	public bool dis_leatherface_wait_3()
	{
		// update_display adds this page only after the first jackpot.
		drawTimerJackpot();
		game.display.baseTextChunky("wait_3_A", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "AVOID THE DOOR", 640, 370, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "wait_3_A", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
		game.display.baseTextChunky("wait_3_B", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "OR MODE ENDS", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "wait_3_B", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}

	// display common elements

	public void drawTimer()
	{
		StringBuilder nextComboText = new StringBuilder("NEXT COMBO: "); nextComboText.Append(game.convertScore(comboValue));
		game.display.baseTextChunky("nextCombo_D", game.TCMyellow, game.TCMblack, -10, 0, 7, nextComboText.ToString(), 640, 80, 0, "TCM_1", "center");
		// The speed boost line appears only when the booster also lowered findTarget.
		if (game.logicMode.modSpeedBooster > 0)
		{
			game.display.baseTextChunky("JERRY_speed_boost", game.TCMyellow, game.TCMblack, -10, 0, 5, "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
		}
		game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 85, 80, 0, "TCM_1", "center"); // timer
		game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1195, 80, 0, "TCM_1", "center"); // timer
		updateTimerText();
	}

	public void drawTimerJackpot()
	{
		// Shows the built value times (pamWins+1). For example, 300000 with 0 pam wins shows
		// 300000.
		int currentJackpot = jerryJackpotValue * (game.logicMode.pamWins + 1);
		StringBuilder nextJackpotText = new StringBuilder("NEXT JACKPOT: "); nextJackpotText.Append(game.convertScore(currentJackpot));
		game.display.baseTextChunky("nextCombo_D", game.TCMyellow, game.TCMblack, -10, 0, 8, nextJackpotText.ToString(), 640, 100, 0, "TCM_1", "center");
		game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 85, 100, 0, "TCM_1", "center"); // timer
		game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, secondsCounter.ToString(), 1195, 100, 0, "TCM_1", "center"); // timer
		updateTimerText();
	}

	public void drawComboPrompt()
	{
		game.display.baseTextChunky("prompt1", game.TCMoffwhite, game.TCMblack, -10, 0, 8, doWhat + " COMBOS TO FIND HOUSE", 640, 395, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "prompt1", "chunky", 640, 395, 630, 650, "hori", "single"), "base");
		StringBuilder progressText = new StringBuilder("COMBO PROGRESS "); progressText.Append(findProgress); progressText.Append("/"); progressText.Append(findTarget);
		game.display.baseTextChunky("prompt2", game.TCMyellow, game.TCMblack, -10, 0, 8, progressText.ToString(), 640, 490, 0, "TCM_1", "center");
	}

	public void update_display(int listStartAt = -1)
	{
		// Each call rebuilds the list from scratch and starts at page listStartAt; callers pass 1,
		// 2 or 3 to open on a chosen page, and -1 is the default.
		game.displayUpdateTimeCheck();
		game.displaylist.clearDisplayList();
		game.display.clearArrowsLCD();
		switch (jerryPhase)
		{
			case 1:
				game.displaylist.addDisplayList("jerryPrompt1_A", false, true);
				game.displaylist.addDisplayList("jerryPrompt1_B", false, true);
				game.displaylist.addDisplayList("jerryPrompt1_C", false, true);
				game.displaylist.addDisplayList("jerryPrompt1_D", false, true);
				game.displaylist.runDisplayList(listStartAt);
				break;
			case 2:
				game.displaylist.addDisplayList("leatherface_wait_1", false, true);
				game.displaylist.addDisplayList("leatherface_wait_2", false, true);
				if (jerryPamJackpots > 0)
				{
					game.displaylist.addDisplayList("leatherface_wait_3", false, true);
				}
				game.displaylist.runDisplayList(listStartAt);
				break;
			// In phase 0, before jerryPhase1Start sets the phase, nothing is shown.
			default:
				break;
		}
	}

	public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
	{
		// Points are scaled by leatherMux and truncated to int. For example, 100000 at 1.3 gives
		// 130000, and that scaled value is added and returned.
		int newModePoints = (int)(points * leatherMux);
		modeTotalScore += newModePoints;
		if (modeTotalScore > modeTopScore)
		{
			// modeTopScore follows the running total once passed, so the record splash shows only
			// the first time, when the flag is set.
			modeTopScore = modeTotalScore;
			if (!modeScoreBeatFlag)
			{
				if (canShowRecord)
				{
					game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
				}
				modeScoreBeatFlag = true;
				modeTopName = "YOU";
			}
		}
		game.addScore(newModePoints, theDelay, false);
		return newModePoints;
	}

	// any time events
	public bool evt_resume_game()
    {
        // After endJerryMode clears modestarted, these events no longer redraw the mode's display.
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    public bool evt_update_all_displays()
    {
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    public bool evt_refresh_status_screen()
    {
		// Picks the status info for the current phase; phase 0 adds nothing.
		switch (jerryPhase)
		{
			case 1:
				updateJerryInfoPhase1();
				break;
			case 2:
				updateJerryInfoPhase2();
				break;
			default:
                break;
		}
        return true;
    }
}
