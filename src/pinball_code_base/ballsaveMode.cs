/*
 * Manages the standard and multiball ball-save timers and the "save_light" insert. Timers are held
 * as tick counts, with seconds multiplied by 50, and mode_tick counts them down only while the
 * trough settle timer is zero. Each timer has a warn point, where the insert's blink slows, and a
 * grace point, where the lamp is refreshed to its after-save state. The grace tail is added on top
 * of the requested time. riskyBallSaveTime and the add methods lengthen or reset a running timer
 * and then refresh the insert to match.
 */
using System.Linq;

public class ballsaveMode : Mode
{
	public pinballController game;

	public int base_trough_count = 7;

	public bool outlanesaves;

	public string outhole;

	public string leftoutlaneswitch;

	public string rightoutlaneswitch;

	public double lightsouttime;

	public bool forced;

	public double time;

	public double SAVE_EJECT_TIMER = 0.1;

	public int balls_to_save;

	public bool multi_save;

	public bool about_to_save;

	public bool mb_save_enabled;

	public int num_to_save;

	public bool mb_save_light_enabled;

	public bool savingBall;

	public bool standardSaveActive;

	private int saveFrameCounter;

	private int warnFrameCounter;

	private int graceFrameCounter;

	public bool multiballSaveActive;

	public int saveFrameCounterMB;

	private int warnFrameCounterMB;

	private int graceFrameCounterMB;

	public ballsaveMode(pinballController game, double lightsouttime, bool enableoutlane, string outholeswitch, string leftoutlane, string rightoutlane)
		: base(game, 100, "ballsave", "game")
	{
		this.game = game;
		outlanesaves = enableoutlane;
		outhole = outholeswitch;
		leftoutlaneswitch = leftoutlane;
		rightoutlaneswitch = rightoutlane;
		this.lightsouttime = lightsouttime;
		forced = false;
		time = 0.0;
		balls_to_save = 0;
		standardSaveActive = false;
		multi_save = false;
		about_to_save = false;
		mb_save_enabled = false;
		num_to_save = 0;
		base_trough_count = 7;
		mb_save_light_enabled = false;
		savingBall = false;
		multiballSaveActive = false;
	}

	public override void mode_tick()
	{
		if (game.trough.settleTimerTro == 0)
		{
			if (saveFrameCounterMB > 0)
			{
				saveFrameCounterMB--;
				// warn and grace are both tick counts before zero, so the slower blink starts at
				// the warn tick. At the grace tick the insert is redrawn while the save is still
				// running.
				if (saveFrameCounterMB == warnFrameCounterMB)
				{
					pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 2, 1, true);
				}
				if (saveFrameCounterMB == graceFrameCounterMB)
				{
					update_lamps();
				}
				if (saveFrameCounterMB == 0)
				{
					update_lamps();
					multiballSaveActive = false;
				}
			}
			if (saveFrameCounter > 0)
			{
				saveFrameCounter--;
				if (saveFrameCounter == warnFrameCounter)
				{
					pinAPI.blinkLight("save_light", game.arrowSaveTimer, 2, 1, true);
				}
				// At this tick, update_lamps fails its saveFrameCounter > graceFrameCounter test,
				// so the lamp shows the extra-ball colour or goes dark during the grace ticks.
				if (saveFrameCounter == graceFrameCounter)
				{
					update_lamps();
				}
				if (saveFrameCounter == 0)
				{
					disable_save();
				}
			}
		}
	}

	public bool start_standard_save(double time, bool riskyTime = false)
	{
		if (game.tiltmode.tilted)
		{
			return false;
		}
		game.display.Text(string.Concat("________________________Adding ", time, " secs to standard ball save time"));
		// Example: 10 s with lightGapGrace 2 gives 500 ticks and warn 166. Grace is 100, because
		// (int) truncates lightGapGrace to whole seconds before the multiply. After adding grace,
		// the timer is 600 and warn is 266.
		time *= 50.0;
		saveFrameCounter = (int)time;
		warnFrameCounter = saveFrameCounter / 3;
		graceFrameCounter = (int)game.lightGapGrace * 50;
		saveFrameCounter += graceFrameCounter;
		warnFrameCounter += graceFrameCounter;
		pinAPI.blinkLight("save_light", game.arrowSaveTimer, 4, 1, true);
		standardSaveActive = true;
		return true;
	}

	public void startMBsave(double time_to_save = 20.0)
	{
		pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 4, 1, true);
		// Each modBallSaver level adds 5 s and an unused one-shot adds 10 s, which is then
		// consumed. Example: the default 20 s with level 2 gives 30 s, or 1500 ticks, with warn at
		// 500 plus grace.
		if (game.logicMode.modBallSaver > 0)
		{
			time_to_save += game.logicMode.modBallSaver * 5;
		}
		if (game.players[game.getCurrentPlayer() - 1].modBallSaverOneShot)
		{
			game.players[game.getCurrentPlayer() - 1].modBallSaverOneShot = false;
			time_to_save += 10.0;
		}
		time_to_save *= 50.0;
		saveFrameCounterMB = (int)time_to_save;
		warnFrameCounterMB = saveFrameCounterMB / 3;
		graceFrameCounterMB = (int)game.lightGapGrace * 50;
		saveFrameCounterMB += graceFrameCounterMB;
		warnFrameCounterMB += graceFrameCounterMB;
		multiballSaveActive = true;
	}

	public bool riskyBallSaveTime(double time, bool overrideGatekeep = false)
	{
		if (!game.riskyBallSaveEnabled)
		{
			return true;
		}
		// Never applies during multiball, and returns false so the caller knows no save was
		// granted.
		if (game.trough.activeBalls > 1 || game.trough.multiballActive)
		{
			return false;
		}
		if (multiballSaveActive)
		{
			// Only raises a timer, never shortens it. The value is set as raw ticks with no grace
			// added, so the insert may sit below the grace point.
			if (saveFrameCounterMB < (int)(time * 50.0))
			{
				game.display.Text("________________________DANGER BALL: Changing existing MB save timer: " + time);
				saveFrameCounterMB = (int)(time * 50.0);
				updateMBsaveInsert();
			}
			else
			{
				return false;
			}
			return true;
		}
		if (standardSaveActive)
		{
			if (saveFrameCounter < (int)(time * 50.0))
			{
				game.display.Text("________________________DANGER BALL: Changing existing standard ball save to: " + time);
				saveFrameCounter = (int)(time * 50.0);
				updateStandardBallSaveInsert();
			}
			else
			{
				return false;
			}
			return true;
		}
		game.display.Text("________________________DANGER BALL: Adding standard ball save secs: " + time);
		// With no save running, starts a new standard save, which does include the grace tail.
		start_standard_save(time, true);
		return true;
	}

	public void addBallSaveTimeMB(double time)
	{
		time *= 50.0;
		saveFrameCounterMB += (int)time;
		updateMBsaveInsert();
	}

	public void addBallSaveTimeStandard(double time, bool resetInsteadOfAdd = false)
	{
		time *= 50.0;
		if (resetInsteadOfAdd)
		{
			saveFrameCounter = (int)time;
		}
		else
		{
			saveFrameCounter += (int)time;
		}
		updateStandardBallSaveInsert();
	}

	public void delay_launch()
	{
		// While a save is pending, fires the autofire coil and retries every 1.5 s until the
		// shooter switch opens. Only then is about_to_save cleared.
		if (about_to_save)
		{
			if (game.getSwitchState("shooter") == 1)
			{
				coilControl.coils["autofire"].pulse();
				delaySystem.delay("delay_launch", Name, 1.5, delegate
				{
					delay_launch();
				});
			}
			else
			{
				about_to_save = false;
			}
		}
		else if (!game.bbqMode.skillShotActive && game.getSwitchState("shooter") == 1)
		{
			coilControl.coils["autofire"].pulse();
		}
	}

	public void disable_save()
	{
		saveFrameCounter = 0;
		standardSaveActive = false;
		game.display.Text("SAVE DISABLED");
		update_lamps();
	}

	public void disable_multiball_save()
	{
		saveFrameCounterMB = 0;
		multiballSaveActive = false;
		game.display.Text("MULTIBALL DISABLED");
		update_lamps();
	}

	public void updateStandardBallSaveInsert()
	{
		if (saveFrameCounter > warnFrameCounter)
		{
			pinAPI.blinkLight("save_light", game.arrowSaveTimer, 4, 1, true);
		}
		else
		{
			pinAPI.blinkLight("save_light", game.arrowSaveTimer, 2, 1, true);
		}
	}

	public void updateMBsaveInsert()
	{
		// Fast blink above the warn point and slow blink down to the grace point. After that, the
		// insert shows the extra-ball colour, or goes off if the player has none.
		if (saveFrameCounterMB > warnFrameCounterMB)
		{
			pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 4, 1, true);
		}
		else if (saveFrameCounterMB > graceFrameCounterMB)
		{
			pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 2, 1, true);
		}
		else if (game.players[game.getCurrentPlayer() - 1].extra_balls > 0)
		{
			pinAPI.led_color("save_light", game.arrowColorModeActive, 1, true);
		}
		else
		{
			pinAPI.led_disable("save_light", 1, true);
		}
	}

	public override bool update_lamps()
	{
		if (!game.gameStarted)
		{
			return true;
		}
		// The multiball save takes priority over the standard save for the shared insert.
		if (multiballSaveActive)
		{
			updateMBsaveInsert();
		}
		else if (saveFrameCounter > graceFrameCounter)
		{
			updateStandardBallSaveInsert();
		}
		else if (game.players[game.getCurrentPlayer() - 1].extra_balls > 0)
		{
			pinAPI.led_color("save_light", game.arrowColorModeActive, 1, true);
		}
		else
		{
			pinAPI.led_disable("save_light", 1, true);
		}
		return true;
	}
}
