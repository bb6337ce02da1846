/*
 * Runs the machine's idle attract loop, started by evt_start_attract and stopped by attractModeEnd
 * when the menu opens or a game starts. Two self-rescheduling delay chains run side by side:
 * next_vid steps through the attract videos, and next_ls rotates light shows every 4 seconds. Both
 * stop once modestarted is cleared. mode_tick drives a stepping red LED chase and the flipper
 * double-tap timers. Either flipper moves one video back or forward, and pressing both within 15
 * ticks jumps straight to video 5.
 */
using System.Collections.Generic;

public class attractMode : Mode
{
	public pinballController game;

	public bool modestarted;

	public int total_lightshows;

	public int total_videos;

	/// <summary>
	/// Parallel lists filled in the constructor from Attract_Settings.video_shows, so index i in
	/// each refers to the same show.
	/// </summary>
	public List<double> ls_times = new List<double>();

	public List<double> vid_times = new List<double>();

	public List<bool> vid_iscustom = new List<bool>();

	public List<string> video_names = new List<string>();

	public int which_ls;

	public int which_vid;

	public bool is_custom;

	public bool last_is_custom;

	private int leftClickTimer;

	private int rightClickTimer;

	private bool giToggle;

	/// <summary>
	/// 0 means no chase, 1 means stepping one LED every 10 ticks, and 2 means a 250-tick pause
	/// before the chase restarts.
	/// </summary>
	private int chaseState;

	private int chaseTimer;

	private byte chaseLight = 76;

	public attractMode(pinballController game) : base(game, 1, "attractmode", "system")
	{
		this.game = game;
		total_videos = Attract_Settings.video_shows.Count;
		which_ls = -1;
		which_vid = -1;
		is_custom = false;
		last_is_custom = false;
		foreach (attact_data video_show in Attract_Settings.video_shows)
		{
			video_names.Add(video_show.name);
			vid_times.Add(video_show.time);
			vid_iscustom.Add(video_show.custom_event);
		}
		modestarted = false;
	}

	public override void mode_tick()
	{
		if (!modestarted)
		{
			return;
		}
		if (leftClickTimer > 0)
		{
			leftClickTimer--;
		}
		if (rightClickTimer > 0)
		{
			rightClickTimer--;
		}
		// Chase trace: on restart chaseLight is 97, and each 10-tick step turns off the current
		// LED and lights the next lower one, 96 down to 76. Turning off 76 drops it to 75, which
		// ends the sweep with a pulse on 76. The first run starts at 76, so it goes straight to
		// the pulse.
		switch (chaseState)
		{
		case 1:
			chaseTimer++;
			if (chaseTimer == 10)
			{
				chaseTimer = 0;
				pinAPI.led_disable(chaseLight, 1);
				chaseLight--;
				if (chaseLight == 75)
				{
					chaseState = 2;
					pinAPI.pulseLight(76, 255, 0, 0, 2, 22, true);
				}
				else
				{
					pinAPI.led_color(chaseLight, 255, 0, 0, 1);
				}
			}
			break;
		case 2:
			chaseTimer++;
			if (chaseTimer == 250)
			{
				chaseTimer = 0;
				chaseState = 1;
				chaseLight = 97;
			}
			break;
		}
	}

	public bool sw_backButton_active()
	{
		if (modestarted)
		{
			game.coindropmode.serviceCredit();
		}
		return true;
	}

	public bool sw_rightFlipper_active()
	{
		if (modestarted)
		{
			// A right press within 15 ticks of a left press counts as a double tap. The tap still
			// consumed by the left handler has already moved back one video.
			if (leftClickTimer > 0)
			{
				leftClickTimer = 0;
				direct_vid(5);
			}
			else
			{
				rightClickTimer = 15;
				next_vid(1);
			}
		}
		return true;
	}

	public bool sw_leftFlipper_active()
	{
		if (modestarted)
		{
			if (rightClickTimer > 0)
			{
				rightClickTimer = 0;
				direct_vid(5);
			}
			else
			{
				leftClickTimer = 15;
				next_vid(-1);
			}
		}
		return true;
	}

	public bool evt_menusystem_started()
	{
		if (modestarted)
		{
			attractModeEnd();
		}
		return true;
	}

	public bool evt_start_attract()
	{
		if (!game.machine_ready)
		{
			return true;
		}
		last_is_custom = false;
		if (game.machinemode.restarted_during_match)
		{
			game.display.Text("________________________Skipping ATTRACT MODE after Match Abort, pressing START");
			game.machinemode.sw_startButton_active();
			return true;
		}
		game.display.Text("________________________Starting ATTRACT MODE (base)");
		game.basegamemode.LCDstate = basegameMode.gameStates.attract;
		modestarted = true;
		// After a game, show video 5 directly. Otherwise which_vid is set to 0 and next_vid(1)
		// advances it, so the loop opens on video 1.
		if (game.gameJustEnded)
		{
			which_ls = 0;
			direct_vid(5);
			game.gameJustEnded = false;
		}
		else
		{
			which_ls = 0;
			which_vid = 0;
			next_vid(1);
		}
		chaseLight = 76;
		chaseState = 1;
		next_ls();
		return true;
	}

	public void next_vid(int dir)
	{
		if (!modestarted)
		{
			return;
		}
		// Cycling wraps only within indices 0 to 4. Index 5 is reached only through direct_vid.
		which_vid += dir;
		if (which_vid < 0)
		{
			which_vid = 4;
		}
		if (which_vid > 4)
		{
			which_vid = 0;
		}
		// The new video's delay replaces any pending "next_attract_screen" delay only in
		// direct_vid, which cancels it first.
		last_is_custom = is_custom;
		if (!vid_iscustom[which_vid])
		{
			is_custom = false;
			game.display.videoBase(video_names[which_vid], -1.0);
		}
		else
		{
			game.callEvent(video_names[which_vid], 0.0, null);
			is_custom = true;
		}
		delaySystem.delay("next_attract_screen", Name, vid_times[which_vid], delegate
		{
			next_vid(1);
		});
	}

	public void direct_vid(int whichOne)
	{
		if (!modestarted)
		{
			return;
		}
		// Cancels the pending auto-advance so that it cannot cut the chosen video short.
		delaySystem.cancel_delayed("next_attract_screen", Name);
		which_vid = whichOne;
		last_is_custom = is_custom;
		if (!vid_iscustom[which_vid])
		{
			is_custom = false;
			game.display.videoBase(video_names[which_vid], -1.0);
		}
		else
		{
			game.callEvent(video_names[which_vid], 0.0, null);
			is_custom = true;
		}
		delaySystem.delay("next_attract_screen", Name, vid_times[which_vid], delegate
		{
			next_vid(1);
		});
	}

	public void next_ls()
	{
		if (!modestarted)
		{
			return;
		}
		// which_ls starts at -1, so stop_all is skipped only when no show has been played yet.
		if (which_ls > -1)
		{
			lightShowManager.stop_all();
		}
		which_ls++;
		if (which_ls >= 6)
		{
			which_ls = 0;
		}
		// Alternates each show between a GI fade-up and instant full brightness.
		giToggle = !giToggle;
		pinAPI.enablePWM();
		game.logicMode.apronControl(false);
		if (giToggle)
		{
			game.logicMode.giFade(5, 255, 10.0);
		}
		else
		{
			game.logicMode.giSetBrightness(255);
		}
		game.lightShows.corwin[which_ls].play(2, true, null);
		delaySystem.delay("next_ls", Name, 4.0, delegate
		{
			next_ls();
		});
	}

	public bool evt_game_started()
	{
		attractModeEnd();
		return true;
	}

	public void attractModeEnd()
	{
		delaySystem.cancel_delayed("next_attract_screen", Name);
		delaySystem.cancel_delayed("next_ls", Name);
		pinAPI.set_all_leds(0, 0, 0, true);
		lightShowManager.stop_all();
		modestarted = false;
	}
}
