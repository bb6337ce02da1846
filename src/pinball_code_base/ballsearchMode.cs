/*
 * Watches switch activity to find balls that have stopped moving, in play and in attract. During a
 * game, a seconds counter built from 50-tick steps grows while no flipper is held. Any hit on a
 * switch outside the masks resets it, and reaching standardBallSearchStartAfter starts the next
 * search phase through game.myballsearch. After phase 3, a chase ball is served from the trough
 * instead. When doorMode reports sticky balls possible, the same counter times a release instead
 * of a search. Outside games, an attract search is triggered each time the tick counter reaches
 * 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


public class ballsearchMode : Mode
{
	public pinballController game;

	public bool searchready;

	public bool searchStarted;

	public bool quicksearchstarted;

	public bool searchEnabled;

	private int tickCounter;

	private int secondsCounter;

	public bool returnBalls;

	/// <summary>
	/// Switches that never count as playfield activity. switchMaskCurrent holds extra names added
	/// and cleared by other code.
	/// </summary>
	public List<string> switchMaskStandard = new List<string>();

	private List<string> switchMaskCurrent = new List<string>();

	private int searchPhase;

	private string ballMissingImage = "null";

	public bool disable48VafterFind = true;

	public bool EOBwaitForStuck;

	public bool flipperHeld;

	public bool disableSearchDuringCoilTest;

	public bool devMode;

	public ballsearchMode(pinballController game)
		: base(game, 9999, "ballsearchmode", "system")
	{
		this.game = game;
		searchready = false;
		searchStarted = false;
		quicksearchstarted = false;
		searchEnabled = false;
		switchMaskStandard.Add("troughjam");
		switchMaskStandard.Add("trough1");
		switchMaskStandard.Add("trough2");
		switchMaskStandard.Add("trough3");
		switchMaskStandard.Add("trough4");
		switchMaskStandard.Add("trough5");
		switchMaskStandard.Add("trough6");
		switchMaskStandard.Add("trough7");
		switchMaskStandard.Add("diverter_down");
		switchMaskStandard.Add("drop_target");
		switchMaskStandard.Add("leatherface_home");
		switchMaskStandard.Add("grinder_loaded");
		// On Windows, devMode skips all in-game searching.
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
		{
			devMode = true;
		}
	}

	public override void mode_tick()
	{
		if (!game.hardware_connected)
		{
			return;
		}
		bool eitherFlipperHeld = false;
		if (game.getSwitchState("leftFlipper") == 1)
		{
			eitherFlipperHeld = true;
		}
		if (game.getSwitchState("rightFlipper") == 1)
		{
			eitherFlipperHeld = true;
		}
		// Holding a flipper pauses the in-game counter, since a ball held on a flipper is not
		// lost.
		flipperHeld = eitherFlipperHeld;
		if (game.machinemode.gameActive)
		{
			if (devMode)
			{
				return;
			}
			if (searchEnabled && !eitherFlipperHeld)
			{
				tickCounter++;
				if (tickCounter == 50)
				{
					tickCounter = 0;
					secondsCounter++;
					if (game.doorMode.stickyBallPossible)
					{
						game.display.Text("STICKY BALLS SECONDS: " + secondsCounter);
						if (secondsCounter == game.doorMode.stickyBallsTimeout)
						{
							game.display.Text("STICKY BALL RELEASE");
							game.doorMode.stickyBallRelease();
							resetTimer();
						}
					}
					else if (secondsCounter == game.standardBallSearchStartAfter && !searchStarted)
					{
						searchPhase++;
						// Phases 1 to 3 run searches. The fourth expiry adds a chase ball if the
						// trough has one, then rearms from phase 0.
						if (searchPhase > 3)
						{
							if (game.trough.countTroughBalls() > 0)
							{
								game.display.Text("Adding chase ball");
								game.trough.addChaseBall();
							}
							else
							{
								game.display.Text("Chase Ball FAIL MODE");
							}
							searchPhase = 0;
							reset_search(reenable: true, gapTilNext: 0);
						}
						else
						{
							game.myballsearch.startGameModeSearch(searchPhase);
							searchStarted = true;
						}
					}
				}
			}
			return;
		}
		if (returnBalls)
		{
			if (game.trough.countTroughBalls() == game.num_balls_total)
			{
				returnBalls = false;
			}
			else if (game.allowGameStartWith1BallMissing && game.trough.countTroughBalls() == game.num_balls_total - 1)
			{
				returnBalls = false;
			}
		}
		if (!disableSearchDuringCoilTest && !game.myballsearch.bootSearchActive)
		{
			tickCounter++;
			if (tickCounter == 50)
			{
				// The search's return value becomes the new tick count, which sets how long until
				// the next attract search.
				tickCounter = game.myballsearch.attractModeSearch();
			}
		}
	}

	public override void sw_any(int sw, string name, int state)
	{
		if (game.doorMode.stickyBallPossible)
		{
			// In sticky mode, any unmasked non-flipper switch shows a ball is moving and restarts
			// the release countdown.
			if (!switchMaskStandard.Contains(name) && !switchMaskCurrent.Contains(name) && !name.Contains("Flipper") && !name.Contains("eos"))
			{
				resetTimer();
			}
		}
		else
		{
			if (name.Contains("Flipper") || name.Contains("eos") || name.Contains("diverter_down"))
			{
				return;
			}
			if (searchStarted)
			{
				// Masked switches, such as the trough, do not end a running search. Any other
				// switch ends it as found.
				if (!switchMaskStandard.Contains(name) && !switchMaskCurrent.Contains(name))
				{
					game.display.Text("Ball search switch hit: " + name);
					game.myballsearch.endGameSearch("found");
				}
			}
			else if (game.machinemode.gameActive)
			{
				resetTimer();
				searchPhase = 0;
			}
		}
	}

	public void addSwitchMask(string name)
	{
		switchMaskCurrent.Add(name);
	}

	public void clearSwitchMask()
	{
		switchMaskCurrent.Clear();
	}

	public void resetTimer(int gapTilNext = 0)
	{
		tickCounter = 0;
		if (gapTilNext > 0)
		{
			// Example: with standardBallSearchStartAfter 10 and gapTilNext 3, the counter restarts
			// at 7, so the next phase fires 3 seconds later.
			secondsCounter = (int)game.standardBallSearchStartAfter - gapTilNext;
		}
		else
		{
			secondsCounter = 0;
		}
	}

	public void enableSearch()
	{
		searchEnabled = true;
	}

	public void disableSearch()
	{
		searchEnabled = false;
	}

	public void reset_search(bool reenable, int gapTilNext)
	{
		searchEnabled = reenable;
		searchStarted = false;
		resetTimer(gapTilNext);
	}

	public bool ball_first_launch()
	{
		game.trough.canDrain = true;
		game.trough.debugBallEvent("LAUNCHED");
		enableSearch();
		resetTimer();
		searchPhase = 0;
		searchready = true;
		searchStarted = false;
		return true;
	}

	public bool evt_game_ended()
	{
		cancelAllSearches();
		searchready = false;
		searchStarted = false;
		return true;
	}

	public void cancelAllSearches()
	{
		game.myballsearch.endGameSearch("cancel");
		searchStarted = false;
	}

	public bool evt_game_starting()
	{
		game.display.destroy_image(ballMissingImage);
		cancelAllSearches();
		return true;
	}

	public bool evt_ball_starting()
	{
		cancelAllSearches();
		return true;
	}

	public bool evt_ball_ended()
	{
		game.display.Text("Ball Ended Call");
		cancelAllSearches();
		return true;
	}

	public void turn_off_coils_ballsearch()
	{
		if (disable48VafterFind)
		{
			pinAPI.disable_48Vcoil();
		}
	}

	public override void reset()
	{
	}

	public bool evt_game_started()
	{
		game.display.remove_text_by_name("missing_balls_text");
		delaySystem.cancel_delayed("kill_coils", Name);
		return true;
	}

	public override void balls_missing()
	{
		clearMissingInfo();
		StringBuilder message = new StringBuilder("");
		int textSize = 10;
		if (game.myballsearch.bootSearchActive)
		{
			message.Append("SEARCHING FOR BALLS");
		}
		else if (!returnBalls)
		{
			textSize = 12;
			message.Append("INSTALL ");
			// Example: 1 missing ball gives "INSTALL 1 BALL", and 2 give "INSTALL 2 BALLS".
			message.Append(game.ballsMissing + " BALL");
			if (game.ballsMissing > 1)
			{
				message.Append("S");
			}
		}
		else
		{
			message.Append("PLEASE WAIT FOR BALLS");
		}
		game.display.baseTextChunkyCredits("balls_missing_text", textSize, message.ToString(), 640, 340);
		game.display.baseImage("info_slice", "balls_missing_info_slice", 640, 340, -50);
		// The notice clears itself after 2 s. clearMissingInfo at the top also removes any older
		// copy before a new one is drawn.
		delaySystem.delay("remove_missing_info", Name, 2.0, delegate
		{
			clearMissingInfo();
		});
	}

	public void clearMissingInfo()
	{
		game.display.remove_chunky_text_by_name("balls_missing_text", false);
		game.display.remove_image_by_name("balls_missing_info_slice", false);
	}
}
