/*
 * Runs a multi-phase multiball mode that the game drives through the evt_, sw_ and dis_ handler
 * methods and through mode_tick. In phase 1 the player locks balls on the hooks, then in the right
 * VUK, then a fifth lock anywhere. Phase 2 releases them all into a timed chase where roving
 * yellow shots build the jackpot and hook re-locks raise its multiplier. Phase 3 multiplies the
 * value once and moves five jackpot shots around a ring of nine arrows, and phase 10 counts down
 * an escape value that the door scoop collects. sallyPhase and sallySubPhase are the shared state
 * every handler and update_display switch on, and delaySystem callbacks registered under this
 * mode's Name chain the steps; all points go through addModeScore so the mode record is tracked.
 */
using System;
using System.Text;
using UnityEngine;

//Name : Sally Mode
//Exit Mode Code: sallyMode


public class sallyMode : Mode
{

	pinballController game;

	/// <summary>
	/// Label saved with a new mode record in endSallyMode.
	/// </summary>
	string player_name;
	//mode vars
	mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set by addModeScore the first time the running total passes the loaded record; endSallyMode
    /// then writes the record.
    /// </summary>
    bool modeScoreBeatFlag;

    /// <summary>
    /// Record holder and score loaded at start; addModeScore raises modeTopScore as the total
    /// passes it and renames the holder to "YOU".
    /// </summary>
    string modeTopName;
	long modeTopScore;
	/// <summary>
	/// Sum of every award passed through addModeScore, shown as MODE TOTAL and saved as the record.
	/// </summary>
	int modeTotalScore;
	//vars

	int[] shotLoc = new int[] { 0, 1, 5, 8, 9, 10, 11, 12, 2, 3, 13 }; //0-10, left to right, plus donut on top rollover

	/// <summary>
	/// Parallel to rovingBuildShots: ring position k lights arrow rovingBuildShots[k] and, as a
	/// build shot, adds rovingShotsValue[k], e.g. position 6 is arrow 12 worth 500,000.
	/// </summary>
	int[] rovingShotsValue = new int[] { 200000, 100000, 300000, 250000, 125000, 250000, 500000, 150000, 200000 };
	/// <summary>
	/// Ring of nine arrow indices; all cursor math treats positions 0-8 as a loop, wrapping 8 back
	/// to 0.
	/// </summary>
	int[] rovingBuildShots = new int[] { 0, 1, 8, 9, 10, 11, 12, 2, 3 };

	/// <summary>
	/// Two ring positions; paint2 lights each one and its neighbour, so four build shots show at a
	/// time, and the start values 1 and 5 keep the pairs four apart.
	/// </summary>
	int[] rovingClusters = new int[] { 1, 5 };

	int[] jackpotValue = new int[11];

	/// <summary>
	/// Guards the display refresh handlers; cleared in endSallyMode.
	/// </summary>
	public bool modestarted;

	//sub modes
	public bool timerActive;
	/// <summary>
	/// Counts mode_tick calls while the timer runs; every 50th call runs the once-a-second step.
	/// </summary>
	public int subTimer;


	/// <summary>
	/// In phase 1 the lock clock (never below 0, leftover becomes the speed bonus); in phase 2 the
	/// survive countdown.
	/// </summary>
	public int secondsCounter;
	public int secondsTimerStart;


	public bool doorMBisLit;
	/// <summary>
	/// Ring position where the five-slot jackpot block starts; randomized on spawn and stepped
	/// backward by each update.
	/// </summary>
	int rovingJackpotEdge = 3;
	/// <summary>
	/// Five jackpot slots: 1 is a jackpot, 5 a super jackpot, 0 collected; collected slots stay
	/// dark but still take up their ring position.
	/// </summary>
	int[] rovingJackpotStructure = new int[5];
	public bool dinnerMBenable;
	/// <summary>
	/// mode_tick calls between roving moves; builds and multiplier raises lower it by 5 to a floor
	/// of 20, jackpots to a floor of 50, and startSallyPhase3B resets it to 200.
	/// </summary>
	int rovingStart = 200;

	/// <summary>
	/// Gates phase 3 roving in mode_tick; set only by spawnJackpotShots.
	/// </summary>
	bool jackpotsActive;
	int rovingTimer;

	public bool preMBscoring;
	public int dinnerMBvalue;

	public bool countdownActive;
	public int countdownType;


	//sally modes
	int sallyPhase;
	/// <summary>
	/// Only read in phase 1: 1 locking hooks and VUK, 2 waiting for the fifth ball, 3 waiting for
	/// the shutdown show.
	/// </summary>
	int sallySubPhase;

	//triggers
	public bool sally_HookLockComplete;
	public bool sally_rightVUKfull;
	public bool sally_freezerLock;

	/// <summary>
	/// Base set in the constructor, raised by build shots, multiplied once by sallyJackpotMux in
	/// startSallyPhase3A; each jackpot pays it and a super pays double.
	/// </summary>
	int sallyJackpotValue;
	/// <summary>
	/// Ranges 1 to 4 and is raised by each phase 2 hook re-lock.
	/// </summary>
	int sallyJackpotMux = 1;
	/// <summary>
	/// Sum of jackpots paid, shown as TOTAL JACKPOTS.
	/// </summary>
	int sallyJackpotTotal;

	/// <summary>
	/// Set by the first jackpot collected or by the escape shot; decides win or fail when the ball
	/// ends.
	/// </summary>
	bool consideredWin;

	/// <summary>
	/// Phase 1 lock count, seeded from balls already on the hooks; drives the lock prompt text,
	/// speech and video names.
	/// </summary>
	int sallyBallsLocked;
	/// <summary>
	/// Where the fifth ball is held: 1 grinder, 2 middle scoop, 3 rear door, 4 freezer; 0 means the
	/// chase began from a drain, and release step 3 then ejects nothing.
	/// </summary>
	int fifthBallWhere;
	/// <summary>
	/// Index for the big show shakes; runs 1 to 4.
	/// </summary>
	int shakesLeft;
	/// <summary>
	/// True when phase 3 began with a single ball; clearing all five jackpots then goes straight to
	/// the endgame instead of respawning them.
	/// </summary>
	bool phase3Started1Ball;

	/// <summary>
	/// Step of releaseFor5Ball: 1 VUK, 2 hooks, 3 fifth ball; starts at 1 and only moves forward.
	/// </summary>
	int releasePhase = 1;
	/// <summary>
	/// Seconds since the last random speech line, shared by phases 1 and 2.
	/// </summary>
	int hitchPromptPhase2;

	/// <summary>
	/// Set by startSallyEndgame; together with phase 10 it lets the door scoop pay the escape
	/// value.
	/// </summary>
	bool finalShotReady;
	/// <summary>
	/// Set when a ball is locked in the right VUK; release step 1 kicks it out and waits for
	/// sw_VUK_good_active before moving on.
	/// </summary>
	bool VUKneedsToEmpty;


	/// <summary>
	/// Seconds left on the phase 1 clock, turned into points by sendModeTotals at 75,000 each.
	/// </summary>
	int speedBonusPhase1;
	/// <summary>
	/// Active balls at the start of phase 3B, turned into points at 500,000 each.
	/// </summary>
	int ballsAliveBonus;
	/// <summary>
	/// Status text shown in the totals when the mode is not won; changes once the fifth lock is
	/// made.
	/// </summary>
	string failReason = "LOCK 3 OR MORE BALLS";

    /// <summary>
    /// Set by startSallyEndgame to sallyValue × 100, dropped every second in phase 10 and paid by
    /// wizardModeEndA.
    /// </summary>
    int escapeValue = 20000000;

	public int nextPreShotValue;

	/// <summary>
	/// Takes over the playfield for the mode: counts the start, loads the mode record, pauses other
	/// progress and the combo quick hits, closes the door, suppresses tilt warnings until phase 2,
	/// works out the base jackpot and hands off to sallyStartPhase1A.
	/// </summary>
	public sallyMode(pinballController game) : base(game, 100, "sallyMode", "game")
	{
		game.modesStartedThisGame++;
		player_name = "PLAYER " + game.getCurrentPlayer();
		modeScoreObject = highscoreHandler.getModeScoreObject("SALLY");
		(modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

		winStatusString = "TOTAL WINS: " + game.logicMode.sallyWins;

		// 1 while running with no jackpot yet, 2 after the first jackpot (collectJackpot), 0 after
		// endSallyMode.
		game.logicMode.sallyActive = 1;
		this.game = game;
		modestarted = true;

		game.tickerSoundPFmux = 0;

		this.game.arrows[10].modeOff();

		game.showTotalsMode.resetNextLit();

		game.combomode.endSlice();

		audioHelper.fadeStop();

		sallyPhase = 1;
		// Arrow 3 blinks blue as the lock shot for phase 1; evt_rightVUKfull turns it off.
		game.arrows[3].modeSet(this, game.arrowColorBlue, "blinking", 4);
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		doorMBisLit = false;
		preMBscoring = false;

		setEyeballs(true);

		// Set back to true in endSallyMode.
		game.logicMode.eyeBallsBuildSally = false;

		// Each earlier win adds a million: with 1 win and a sallyValue of 500,000 the base is
		// 1,000,000 + 2,000,000 + 500,000 = 3,500,000.
		sallyJackpotValue = game.logicMode.sallyWins * 1000000 + 2000000;

		sallyJackpotValue += game.logicMode.sallyValue;

		//quick hit is OFF, super jackpots ON CHASE
		this.game.logicMode.combo_settings(false,false);

		// Selection and progress stay paused until endSallyMode resumes them.
		game.logicMode.pauseSelection();
		game.logicMode.progressDisable();

		this.game.doorMode.changeDoor("closed");

		this.game.logicMode.grinderDisable();

		// The door scoop kicks balls straight back until phase 1B needs it as a lock.
		game.doorMode.doorScoopAutoKick = true;

		sally_HookLockComplete = false;
		sally_rightVUKfull = false;

		this.game.hookLockMode.lockRightVUKlocked = false;
		this.game.freezerMode.disable_freezer_lock();

		game.bbqMode.targetUp();

		game.logicMode.apronDim(2.0f);


		game.logicMode.giFade(10, 50, 3.0f, 50, true);

		//sally wants to ignore the tilt warn
		game.tiltmode.setTiltSuppress(true);

		sallyStartPhase1A();

	}

	/// <summary>
	/// Runs every frame tick of the mode. The first block is a once-a-second clock that only counts
	/// while timerActive and the game allows counting; the second switch moves roving shots on
	/// every call, whether or not the clock runs.
	/// </summary>
	public override void mode_tick()
	{
		if (timerActive)
		{
			if (game.countSeconds && game.flipperAllowCounter)
			{
				subTimer++;
				// 50 counting calls make one clock step; startSallyEndgame sets subTimer to -50 so
				// its first step takes 100 calls.
				if (subTimer == 50)
				{
					subTimer = 0;

					switch (sallyPhase)
					{
				

						case 1:

							hitchPromptPhase2++;
							// Resets after 8 steps, so phase 1 plays a random line every eighth
							// second.
							if (hitchPromptPhase2 > 7)
							{
								hitchPromptPhase2 = 0;
								audioHelper.speechRange("sally_p1_random_", 6);
							}


							// Phase 1 time never goes below 0; what is left when phase 2 starts
							// becomes the speed bonus.
							if (secondsCounter > 0)
							{
								secondsCounter--;
							}
							break;

						case 2:

							// Phase 2 is only counted after startSallyPhase2Locks sets
							// timerActive; from 60 the value reaches -1 on the 61st step, so 0 is
							// shown for one second before phase 3 starts.
							secondsCounter--;

							if 	(secondsCounter==-1)
							{
								startSallyPhase3A();
								break;
							}

							updateSurviveTimer();

							// Alternates tick and tock sounds through the shared game flag, which
							// is reset to 0 at each phase start.
							if (game.tickerSoundPFmux==0)
							{
								audioHelper.playSFX("tick");
								game.tickerSoundPFmux = 1;
							}
							else
							{
								audioHelper.playSFX("tock");
								game.tickerSoundPFmux = 0;
							}

							hitchPromptPhase2++;
							// Random lines every sixth second but not during the last five
							// seconds, leaving those to the countdown.
							if ((hitchPromptPhase2 > 5) && (secondsCounter>5))
							{
								hitchPromptPhase2 = 0;
								audioHelper.speechRange("sally_p2_random_", 6);
							}


							break;

						case 3:
							break;


						case 10:

							// Drops 100,000 per second while positive; once it is not positive it
							// is pinned to 0 and redrawn.
							if (escapeValue > 0)
							{
								escapeValue -= 100000;
								updateEscapeValue();

								if (game.tickerSoundPFmux == 0)
								{
									audioHelper.playSFX("tick");
									game.tickerSoundPFmux = 1;
								}
								else
								{
									audioHelper.playSFX("tock");
									game.tickerSoundPFmux = 0;
								}
							}
							else
							{
								escapeValue = 0;
								updateEscapeValue();
							}

							break;

						default:
							break;

					}

				}

			}

		}



		// In phase 2 the build shots move every rovingStart calls; in phase 3 the jackpot shots
		// move only after spawnJackpotShots has run.
		switch (sallyPhase)
		{
			case 2:
				rovingTimer--;

				if (rovingTimer == 0)
				{
					rovingTimer = rovingStart;

					updateBuildShots();
				}

				break;

			case 3:

				if (jackpotsActive)
				{
					rovingTimer--;

					if (rovingTimer == 0)
					{

						rovingTimer = rovingStart;
						updateJackpotShots();
					}

				}

				break;





		}

	}


	/// <summary>
	/// Refills all five jackpot slots with the super in the middle, picks a random start on the
	/// ring and draws them at once; the countdown restarts at rovingStart.
	/// </summary>
	public void spawnJackpotShots()
    {
		audioHelper.playSFX("sallyRespawn");

		for (int x = 0; x < 5; x++)
		{
			if (x == 2)
			{
				rovingJackpotStructure[x] = 5;
			}
			else
			{
				rovingJackpotStructure[x] = 1;
			}
		}
		//start it up
		rovingTimer = rovingStart;
		// Integer Random.Range excludes the max, so the start is a ring position from 0 to 8.
		rovingJackpotEdge = UnityEngine.Random.Range(0, 9);

		jackpotsActive = true;

		updateJackpotShots();
	}

	/// <summary>
	/// Clears all nine ring arrows and relights the five slots on consecutive ring positions from
	/// rovingJackpotEdge. The slot index i and the super flag go with each arrow's callback into
	/// collectJackpot, which zeroes that slot so later redraws leave a gap. The edge then steps
	/// back by one, so the block drifts one position per update. Example: edge 7 lights positions
	/// 7, 8, 0, 1, 2, with the super on position 0 (arrow 0), and the next edge is 6.
	/// </summary>
	public void updateJackpotShots()
    {
		int cursor;

		//clear build shots
		foreach (int idx in rovingBuildShots)
		{
			game.arrows[idx].modeHandlerOff(true);
		}

		cursor = rovingJackpotEdge;

		for (int i=0; i<5; i++)
		{
			switch (rovingJackpotStructure[i])
			{
				case 1:
					game.arrows[rovingBuildShots[cursor]].modeHandler(game.arrowColorJackpot, "blinking", 2, (whichSlot, isSuper, _) => collectJackpot(whichSlot, isSuper), true, i, 0, 0);
					break;

				case 5:
					game.arrows[rovingBuildShots[cursor]].modeHandler(game.arrowColorSuper, "blinking", 2, (whichSlot, isSuper, _) => collectJackpot(whichSlot, isSuper), true, i, 1, 0);

					break;
			}

			// The cursor advances even over collected slots, keeping the remaining shots in their
			// places within the block.
			cursor++;

			if (cursor>8)
			{
				cursor = 0;
			}
		}

		rovingJackpotEdge--;
		if (rovingJackpotEdge<0)
        {
			rovingJackpotEdge = 8;
        }
	}

	/// <summary>
	/// Clears the ring, draws both clusters, then moves each one forward by one position with wrap.
	/// Example: clusters 1 and 5 light positions 1, 2, 5, 6 (arrows 1, 8, 11, 12, worth 100,000,
	/// 300,000, 250,000, 500,000) and then become 2 and 6.
	/// </summary>
	public void updateBuildShots()
	{
		//clear jackpot shots before
		foreach (int idx in rovingBuildShots)
		{
			game.arrows[idx].modeHandlerOff(true);
		}

		paint2(rovingClusters[0]);
		paint2(rovingClusters[1]);

		rovingClusters[0]++;
		if (rovingClusters[0] > 8)
		{
			rovingClusters[0] = 0;
		}

		rovingClusters[1]++;
		if (rovingClusters[1] > 8)
		{
			rovingClusters[1] = 0;
		}
	}

	/// <summary>
	/// Lights ring position index and the one after it as build shots worth their rovingShotsValue;
	/// index is a local copy, so rovingClusters is not moved here.
	/// </summary>
	public void paint2(int index)
    {

		game.arrows[rovingBuildShots[index]].modeHandler(game.arrowColorBuild, "blinking", 2, (value, _, _) => buildSallyJackpot(value), false, rovingShotsValue[index], 0, 0);

        index++;
		if (index > 8)
		{
			index = 0;
		}

		game.arrows[rovingBuildShots[index]].modeHandler(game.arrowColorBuild, "blinking", 2, (value, _, _) => buildSallyJackpot(value), false, rovingShotsValue[index], 0, 0);

	}



	/// <summary>
	/// Plays an ambience track over the music lowered to the mix level, then after howLong seconds
	/// fades the ambience out and brings the music back to full.
	/// </summary>
	public void musicRamp(string rampToWhat, double howLong)
    {
		audioHelper.playAmbienceChannel(rampToWhat);
		audioHelper.fadeMusicChannelTo(game.musicMixLevel);
		delaySystem.delay("resumeSallyMusic", Name, howLong, delegate ()
		{
			audioHelper.fadeAmbienceChannelOut();
			audioHelper.fadeMusicChannelTo(1);
		});
	}

	/// <summary>
	/// Callback for a build shot: adds the shot's value to the jackpot, shows the new total, scores
	/// 75,000 and speeds up the roving.
	/// </summary>
	public void buildSallyJackpot(int value)
	{
		game.logicMode.apronFlash(0.5f);
		sallyJackpotValue += value;

		game.display.videoSplash("sallyBuildJackpot");
		audioHelper.playSFX("jackpot_build_SFX");

		string jackpotText = "NEW JACKPOT VALUE";
		game.display.splashTextChunky("jackpotS_A", game.TCMyellow, game.TCMblack, 0, 12, jackpotText, 640, 440, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "jackpotS_A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3f, false);


		game.display.splashTextChunky("jackpotS_B", game.TCMyellow, game.TCMblack, 0, 16, game.convertScore(sallyJackpotValue), 640, 580, 2, 0, 1999, "center", -5);

		addModeScore(75000, 0.3f);

		// Going from 200 down in steps of 5, the floor of 20 is reached after 36 builds.
		if (rovingStart > 20)
		{
			rovingStart -= 5;
		}
	}

	/// <summary>
	/// Raises the multiplier, capped at 4, scores 75,000 and speeds up the roving the same way as a
	/// build shot.
	/// </summary>
	public void buildJackpotMux()
	{
        if (sallyJackpotMux<4)
        {
			sallyJackpotMux++;
        }

		game.logicMode.apronFlash(0.25f);

        game.display.videoSplash("sallyMuxBuild");
        audioHelper.playSFX("jackpot_build_SFX");
        string jackpotText = "JACKPOT MULTIPLIER";
		game.display.splashTextChunky("jackpotS_A", game.TCMyellow, game.TCMblack, 0, 12, jackpotText, 640, 440, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "jackpotS_A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3f, false);
		game.display.splashTextChunky("jackpotS_B", game.TCMyellow, game.TCMblack, 0, 16, "NOW: "+sallyJackpotMux+"X", 640, 580, 2, 0, 1999, "center", -5);

		addModeScore(75000, 0.3f);
		if (rovingStart > 20)
		{
			rovingStart -= 5;
		}

		//waste time to show the new X value underneath
		delaySystem.delay("updateUnderX", Name, 0.5, delegate ()
		{
            update_display();
		});



	}

    /// <summary>
    /// Splash only; the ball count is handled by the trough.
    /// </summary>
    public void loseABall()
    {
		game.display.videoSplash("sallyBallLost", 90);
		audioHelper.playSFX("wrong_path");

		string lostText = "BALL LOST!";
		game.display.splashTextChunky("lostballX", game.TCMyellow, game.TCMblack, 0, 18, lostText, 640, 580, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "lostballX", "chunky", 640, 580, 5, 5, "shake", "single"), "splash");
	}

	/// <summary>
	/// Callback for a lit jackpot arrow. It pays the slot's value (doubled for the super), marks
	/// the slot collected and counts what is left. When none are left it either ends phase 3 or,
	/// with more than one ball started, spawns a new set after 2 seconds.
	/// </summary>
	public void collectJackpot(int whichSlot, int isSuper)
	{
		if (game.logicMode.sallyActive==1)
        {
			game.logicMode.sallyActive = 2;
			game.logicMode.update_lamps();
        }

		
		// One jackpot is enough for the mode to count as won at ball end.
		consideredWin = true;

		rovingJackpotStructure[whichSlot] = 0;

		if (isSuper == 1)
		{
			game.display.videoSplash("sallySuperJackpot");

			audioHelper.playSFX("sallySuperJackpot");
			audioHelper.playSFX("jackpot_super_SFX");

			// Example: with a jackpot of 12,000,000 the super pays 24,000,000.
			int megaValue = sallyJackpotValue * 2;

			game.toggleRot();

			string jackpotText = "SUPER";
			game.display.splashTextChunky("jackpotA", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, jackpotText, 640, 150, 0, 0, 1999, "center", -5);
			jackpotText = "JACKPOT!";
			game.display.splashTextChunky("jackpotB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, jackpotText, 640, 300, 0, 0, 1999, "center", -5);
			game.display.splashTextChunky("jackpotC", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, game.convertScore(megaValue), 640, 530, 2, 0, 1999, "center", -5);
			game.display.addAnimatedText(new textAnimate(game, "jackpotC", "chunky", 640, 530, 10, 10, "shake", "single"), "splash");
			addModeScore(megaValue, 0.3f);

			sallyJackpotTotal += megaValue;

			game.logicMode.giFlash(2, 255, 2.5f, 255, true);

		}
		else
		{
			game.display.videoSplash("sallyJackpot");

			audioHelper.playSFX("sallyJackpot");
			audioHelper.playSFX("jackpot_SFX");

			game.toggleRot();

			string jackpotText = "JACKPOT!";
			game.display.splashTextChunky("jackpotA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, jackpotText, 640, 420, 0, 0, 1999, "center", -5);
			game.display.splashTextChunky("jackpotB", game.TCMred, game.TCMblack, game.rotationToggle, 15, game.convertScore(sallyJackpotValue), 640, 580, 2, 0, 1999, "center", -5);

			addModeScore(sallyJackpotValue, 0.3f);
			sallyJackpotTotal += sallyJackpotValue;

			game.logicMode.giFlash(2, 255, 1.0f, 255, false);

		}

		//all the jackpots collected?
		int totalLeft = 0;
		for (int x=0;x<5;x++)
		{
			if (rovingJackpotStructure[x]!=0)
			{
				totalLeft++;
			}
		}

		// Starting with one ball, clearing the set goes to the endgame and the flag is cleared so
		// it cannot fire twice.
		if (totalLeft==0)
		{
			if (phase3Started1Ball)
			{
				startSallyEndgame();
				phase3Started1Ball = false;
			}
			else
			{
				delaySystem.delay("newJackpots", Name, 2, delegate ()
				{
					spawnJackpotShots();
				});

			}
		}

		// Jackpots speed the roving to no faster than 50 calls per move.
		if (rovingStart > 50)
		{
			rovingStart -= 5;
		}

	}

    /// <summary>
    /// Phase 1 hook lock event for the first and second hook: counts the lock without a replacement
    /// ball and shows the hook number.
    /// </summary>
    public bool evt_sallyPhase1HookLocked()
	{
		checkSallyLocks(false);

		game.display.videoSplash("sallyHammer" + sallyBallsLocked);

		audioHelper.playSFX("sallyHookLocked");

		game.display.splashTextChunky("sallyHooks", game.TCMyellow, game.TCMblack, 0, 14, "SALLY HOOK " + sallyBallsLocked, 640, 125, 4, 0, 1999, "center", -5);

		delaySystem.delay("resumeSallyBG_1", Name, 0.5, delegate ()
		{
			update_display();

		});
		// Fewer flashes as more balls are locked: one locked gives 3, two give 2.
		rgbMode.setFlash("speakers", (byte)(4 - sallyBallsLocked), 30, game.kitGreen);

		game.logicMode.apronDim(1.0f);


		return true;
	}

    /// <summary>
    /// Third hook lock: counts it with a replacement ball, turns the hooks off and arms the right
    /// VUK lock for the fourth ball.
    /// </summary>
    public bool evt_sallyPhase1HookLockFull()
	{
		checkSallyLocks();
		sally_HookLockComplete = true;
		game.hookLockMode.disableHookLock(); //8 ball
		game.hookLockMode.captiveBallAdvanceSet("sally");
		game.hookLockMode.enableVUKlock();

		game.display.videoSplash("sallyHammer3");
		audioHelper.playSFX("sallyHookLocked");
		game.display.splashTextChunky("sallyHooks", game.TCMyellow, game.TCMblack, 0, 14, "SALLY HOOK 3", 640, 125, 4, 0, 1999, "center", -5);


		delaySystem.delay("resumeSallyBG_1", Name, 0.5, delegate ()
		{
			update_display();
		});

		rgbMode.setFlash("speakers", 1, 30, game.kitGreen);
		game.logicMode.apronDim(1.0f);



		return true;
	}

    /// <summary>
    /// Fourth lock, in the right VUK: counts it with a replacement ball, removes the arrow 3 prompt
    /// and marks the VUK as holding a ball that the release must empty, then opens the fifth-ball
    /// hunt.
    /// </summary>
    public bool evt_rightVUKfull()
	{
		checkSallyLocks();

		game.display.Text("_________________-Right VUK Ball Locked Sally");

		game.arrows[3].modeOff();

		game.trough.physicalBallLocked("SALLY VUK LOCKED");

		sally_rightVUKfull = true;

		rgbMode.setFlash("speakers", 1, 30, game.kitGreen);

		VUKneedsToEmpty = true;

		game.logicMode.apronDim(1.0f);

		sallyStartPhase1B();

		return true;
	}

	/// <summary>
	/// One of four fifth-ball locks: each is taken only while the game waits for the fifth ball,
	/// records where it is held and moves to phase 1C.
	/// </summary>
	public bool evt_grindDiverted()
	{
		if (game.sallyWaitFor5thBall)
		{
			game.trough.physicalBallLocked("SALLY GRINDER LOCKED");
			fifthBallWhere = 1;
			sallyStartPhase1C();
		}

		return true;
	}

	public bool evt_left_middle_scoop_on_VUK()
	{
		// The middle scoop only counts as a lock while dropLock is set by phase 1B.
		if (game.sallyWaitFor5thBall && game.logicMode.dropLock)
		{
			game.trough.physicalBallLocked("SALLY SCOOP LOCKED");
			fifthBallWhere = 2;
			game.bbqMode.targetUp();


			sallyStartPhase1C();
			return true;
		}


		return true;
	}

	public bool evt_mode_door_scoop()
	{

		if (game.sallyWaitFor5thBall)
		{
			game.trough.physicalBallLocked("SALLY DOOR LOCKED");
			fifthBallWhere = 3;
			sallyStartPhase1C();
			return true;
		}

		// The same scoop also takes the final escape shot in phase 10.
		if ((sallyPhase == 10) && (finalShotReady))
        {
			wizardModeEndA();
		}

		return true;
	}


	public bool evt_freezeBallLocked()
    {
		if (game.sallyWaitFor5thBall)
		{
			fifthBallWhere = 4;
			sallyStartPhase1C();
		}
		return true;
    }

	/// <summary>
	/// Counts a lock and plays the matching speech. With addBall it also raises the bbq target and
	/// asks the trough to replace one locked ball; the fourth lock (the VUK) sets the trough's
	/// softBall, which startSallyPhase2Locks clears.
	/// </summary>
	public void checkSallyLocks(bool addBall = true)
	{
		sallyBallsLocked++;
		game.display.Text("Sally ball locked, count now: " + sallyBallsLocked);

		if (sallyBallsLocked > 0)
		{
			audioHelper.speechWhich("sally_locked_", sallyBallsLocked, true);
		}

		if (addBall)
		{
			game.bbqMode.targetUp();

			if (sallyBallsLocked == 4)
            {
				game.trough.softBall = true;

			}
			game.trough.replaceLockedBalls(1);
		}

	}




    /// <summary>
    /// Opening step of phase 1: seeds the lock count from balls already hooked, arms the hook or
    /// VUK lock, starts the intro video, speech and music, suppresses drains and starts the lock
    /// clock.
    /// </summary>
    public void sallyStartPhase1A()
	{
		//all start here

		game.display.Text("Balls already locked in hooks:" + game.hookLockMode.lockedHookBalls);

		sallyBallsLocked = game.hookLockMode.lockedHookBalls;

		// With all three hooks full on entry the next lock is the VUK.
		if (game.hookLockMode.lockedHookBalls == 3)
		{
			sally_HookLockComplete = true;
			game.hookLockMode.enableVUKlock();
		}
		else
		{
			//4 ball, don't advance anything
			game.hookLockMode.setHookLockType("sally1");
		}

		game.hookLockMode.captiveBallHookAdvance(false); //this will set the number based on locked balls
		game.hookLockMode.captiveBallAdvanceSet("sally");

		// The record slice, prompt screen and hook speech wait 6 seconds for the intro video.
		game.display.videoSplash("sallyStart5balls", 100, 0.25);
		delaySystem.delay("firstSpeech", Name, 1.5, delegate ()
		{
			audioHelper.speechRange("sally_start_", 4);
		});

		delaySystem.delay("first_video", Name, 6, delegate ()
		{
			game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
			update_display();

			startingSpeech();
		});

		update_lamps();




		sallySubPhase = 1;



		game.doorMode.rearScoopTimer(5.5f);

		audioHelper.playMusicChannel("sally_env_m");


		delaySystem.delay("firstMusicRamp", Name, 5.0, delegate ()
		{
			musicRamp("sally_ramp_1", 12.0);

		});

		rgbMode.setFade("topper", 2, true, game.kitBlue, game.kitOff);
		rgbMode.setFade("speakers", 2, true, game.kitOff, game.kitBlue);

		game.tickerSoundPFmux = 0;

		// Drains are suppressed until phase 1C so that evt_ball_drained_suppressed decides what a
		// drain means.
		game.basegamemode.drainSuppress = true;

		// Each win takes 20 seconds off, never below 60: 0 wins give 120, 2 wins 80, 4 wins 60.
		secondsCounter = 120 - (game.logicMode.sallyWins*20);

		if (secondsCounter<60)
        {
			secondsCounter = 60;
        }

		timerActive = true;

	}

	/// <summary>
	/// Lights the five captive gas lights in the progress colour while the mode runs.
	/// </summary>
	public bool evt_draw_captive_lights()
    {
		for (int i=1;i<6;i++){
			pinAPI.led_color(game.hookLockMode.gasLights[i], game.arrowColorProgress1,1,true);
		}
		return true;
    }

    /// <summary>
    /// Calls out how many hook locks are still needed; with 3 or more already hooked nothing is
    /// said.
    /// </summary>
    public void startingSpeech()
    {
		switch ((game.hookLockMode.lockedHookBalls))
		{
			case 0:
				audioHelper.playVoice("shoot_orbit_need_3");
				break;

			case 1:
				audioHelper.playVoice("shoot_orbit_need_2");
				break;

			case 2:
				audioHelper.playVoice("shoot_orbit_need_1");
				break;


		}
	}

	/// <summary>
	/// Fifth-ball hunt: lights blue shots 1, 5 and 10, arms the freezer lock, opens the door
	/// without auto-kick and arms the grinder diverter and the middle scoop drop lock, so any of
	/// the four fifth-ball events can take the ball.
	/// </summary>
	public void sallyStartPhase1B()
	{
		//phase1
		//triggered by video, starts blue shots, ejector support

		game.display.videoSplash("sallyHammer3");
		game.display.splashTextChunky("sallyHooks", game.TCMyellow, game.TCMblack, 0, 14, "SALLY LOCK 4", 640, 125, 4, 0, 1999, "center", -5);

		audioHelper.playSFX("sallyHookLocked");

		game.logicMode.grinderDiverterEnable = true;

		game.arrows[1].modeSet(this, game.arrowColorBlue, "blinking", 4);
		game.arrows[5].modeSet(this, game.arrowColorBlue, "blinking", 4);
		game.arrows[10].modeSet(this, game.arrowColorBlue, "blinking", 4);
		

		game.freezerMode.enable_freezer_lock(game.arrowColorBlue);


		//captive and base can stay as-is
		//ball door needs to be enabled

		game.doorMode.changeDoor("open");
		game.doorMode.doorScoopAutoKick = false;

		game.sallyWaitFor5thBall = true;


		//set dropLock

		game.logicMode.dropLock = true;

		game.bbqMode.targetUp();

		sallySubPhase = 2;

		musicRamp("sally_ramp_1", 12);
		update_display();
	}

	/// <summary>
	/// Ends phase 1 whether the fifth ball was locked or a drain with three balls hooked started
	/// the chase (ball5locked false). It turns off the hunt shots and the fifth-ball wait, and
	/// calls shutdown 2.5 seconds later.
	/// </summary>
	public void sallyStartPhase1C(bool ball5locked = true)
	{
		//phase2
		game.basegamemode.drainSuppress = false;

		game.arrows[1].modeOff();
		game.arrows[5].modeOff();
		game.arrows[10].modeOff();

		game.freezerMode.disable_freezer_lock();

		game.display.videoSplash("sallyHammer3");

		audioHelper.playSFX("sallyHookLocked");


		//triggered by 5th ball locked in
		if (ball5locked)
		{
			game.display.splashTextChunky("sallyHooks5", game.TCMyellow, game.TCMblack, 0, 14, "SALLY LOCK 5", 640, 125, 4, 0, 1999, "center", -5);
			// Only a real fifth lock is counted; the drain path adds no lock.
			checkSallyLocks(false);
		}
		else
		{
			game.display.splashTextChunky("sallyHooks5", game.TCMyellow, game.TCMblack, 0, 14, "BEGIN CHASE PHASE", 640, 125, 4, 0, 1999, "center", -5);
		}


		game.sallyWaitFor5thBall = false;

		game.logicMode.grinderDiverterEnable = false;

		sallySubPhase = 3;

		game.logicMode.apronDim(1.0f);



		delaySystem.delay("sallyShutdown", Name, 2.5, delegate ()
		{
			shutdown();
		});

		rgbMode.setFlash("speakers", 1, 30, game.kitGreen);

		// From here on a failed mode reports losing the multiball instead of missing the locks.
		failReason = "KEEP MULTIBALLS ACTIVE";
	}

	/// <summary>
	/// Cancels this mode's pending delays, stops the hooks reacting to the shaker and starts the
	/// shared shutdown show; evt_shutdown_complete picks up when it ends.
	/// </summary>
	public void shutdown()
	{
		//clear GAS
		game.logicMode.back_right_VUK_disable = true;

		delaySystem.cancel_delayed_mode(Name);


		game.hookLockMode.shakerIgnore = true;
		game.logicMode.shutdown_start("sallyLockBallsPrompt3");
	}


	/// <summary>
	/// Only in phase 1 with sallySubPhase 3 does the end of the shutdown lead on to the big show.
	/// </summary>
	public bool evt_shutdown_complete()
	{
		if (sallyPhase == 1)
		{
			if (sallySubPhase == 3)
			{
				sallyBigShow();
			}
		}

		return true;
	}


	/// <summary>
	/// Closes the door, plays the escape video and three shakes at 0.4, 1.9 and 3.4 seconds, then
	/// starts phase 2 at 4.6 seconds.
	/// </summary>
	public void sallyBigShow()
	{
		game.doorMode.changeDoor("closed");
		game.display.videoSplash("sallyEscapeBigShow");

		audioHelper.playSFX("sallyEscapeBigShow");


		shakesLeft = 1;

		delaySystem.delay("gasShakeItsloth", Name, 0.4, delegate ()
		{
			shakeIt();
		});


		delaySystem.delay("gasShakeItY", Name, 4.6, delegate ()
		{
			sallyStartPhase2A();
		});

	}

    /// <summary>
    /// Shakes and plays gas chase shows 6, 7 and 8 as shakesLeft goes 1, 2, 3, rescheduling itself
    /// every 1.5 seconds until it reaches 4.
    /// </summary>
    public void shakeIt()
    {
		game.knockershakermode.shakeItBaby(250, 25);
		game.lightShows.gasChaseShows[shakesLeft + 5].play();
		game.doorMode.leatherfaceShowTurn();
		shakesLeft++;
		if (shakesLeft<4)
        {
			delaySystem.delay("gasShakeItXsally", Name, 1.5, delegate ()
			{
				shakeIt();
			});
		}


	}

	/// <summary>
	/// Grinder ticks score 3,200 each from phase 2 on, with one of three crunch sounds
	/// (Random.Range 0 to 2).
	/// </summary>
	public bool evt_grinder_tick()
	{
		if (sallyPhase > 1)
		{
			int crunch = UnityEngine.Random.Range(0, 3);
			audioHelper.playSFX("crunch_" + crunch);
			game.logicMode.apronFlash(0.2f);
			addModeScore(3200);
		}

		return true;
	}

	/// <summary>
	/// Starts the chase. It keeps the phase 1 time left as the speed bonus, stops the clock until
	/// the locks are armed, restores tilt after 3 seconds, clears every arrow and releases the
	/// balls 2 seconds later. The survive clock is set to 60 and the roving countdown starts.
	/// </summary>
	public void sallyStartPhase2A()
	{
		if (secondsCounter>0)
        {
			speedBonusPhase1 = secondsCounter;
        }

		timerActive = false;


		rgbMode.setFlash("topper", 0, 60, game.kitWhite);
		rgbMode.setFlash("speakers", 0, 60, game.kitWhite);

		delaySystem.delay("cabColorResumeYYY", Name, 2, delegate ()
		{
			sallyMBStockCabColor();
		});

		game.logicMode.checkComboBarPaintButtons();

		game.logicMode.giFlash(2, 255, 2.5f, 255, true);

		delaySystem.delay("cabColorResumeXXXAAA", Name, 2.2, delegate ()
		{
			game.logicMode.apronControl(true);

			game.logicMode.giFade(5, 255, -1.0f, 255, false);
		});

		game.knockershakermode.shake_1p5_sec();

		delaySystem.delay("tiltRevert", Name, 3.0, delegate ()
		{
			game.tiltmode.setTiltSuppress(false);
		});


		lightShowManager.stop_all();
		sallyPhase = 2;
		sallySubPhase = 0;

		game.display.Text("................................SALLY PHASE 2 START");

		game.doorMode.changeDoor("close");

		game.freezerMode.disable_freezer_lock();

		// Arrows 0 to 13 are all turned off so no phase 1 shot stays lit.
		for (int x = 0; x < 14; x++)
		{
			
				game.arrows[x].modeHandlerOff(true);
			
		}


		pinAPI.led_disable("door_mode_square", 1,true);
		pinAPI.led_color("door_mode_square", 0, 0, 255, 1, true);

		audioHelper.playMusicChannel("sally_ramp_2");

		update_display();

		delaySystem.delay("thekingsspeech", Name, 2.0, delegate ()
		{
			audioHelper.playVoice("sally_escaped_sawyer_pursued");
		});


		delaySystem.delay("release next", Name, 2.0, delegate ()
		{
			game.ballsavemode.startMBsave(10);
			releaseFor5Ball();
			update_lamps();
		});

		delaySystem.delay("sallyRunsStart", Name, 5.0, delegate ()
		{
			audioHelper.playMusicChannel("mb_6", 2f);
		});


		secondsCounter = 60;
		rovingTimer = rovingStart;



	}

	public void sallyMBStockCabColor()
	{
		rgbMode.setFade("topper", 40, true, game.kitGreen, game.kitYellow);
		rgbMode.setFade("speakers", 40, true, game.kitYellow, game.kitGreen);
	}

	/// <summary>
	/// Releases the locked balls in three steps, each step scheduling the next. Step 1 empties the
	/// right VUK when it holds a ball and waits for sw_VUK_good_active, or goes on after 0.2
	/// seconds when it does not. Step 2 starts multiball and drops the hook balls, step 3 frees the
	/// fifth ball from where fifthBallWhere says and arms the phase 2 locks 2 seconds later.
	/// </summary>
	public void releaseFor5Ball()
	{
		game.display.Text("Sally Phase 2 ball release #"+releasePhase);

		switch (releasePhase)
		{

			case 1:
				//the rvuk is locked on as a ball guide, so
				//turn off the rvuk and dump the ball (add it to active)

				game.hookLockMode.disableVUKlock();

				game.logicMode.back_right_VUK_disable = false;
				if (VUKneedsToEmpty)
				{
					sally_rightVUKfull = false;

					game.hookLockMode.kickVUKforHookLock();
					game.trough.lockedToActive(1, "SALLY");
					game.hookLockMode.lockRightVUKlocked = false;
				}
				else
				{
					releasePhase = 2;
					delaySystem.delay("phazer2", Name, 0.2, delegate ()
					{
						releaseFor5Ball();
					});
				}

				break;

			case 2:


				// Multiball and its ball save start only when the hook balls are dropped.
				game.trough.multiballActive = true;
				game.ballsavemode.startMBsave(game.standard_MBsave_time);

				game.hookLockMode.dumpBallsSally(true);

				releasePhase = 3;

				delaySystem.delay("release next", Name, 1.0, delegate ()
				{
					releaseFor5Ball();
				});

				break;

			case 3:

				// With fifthBallWhere 0 (chase started from a drain) no case matches and nothing
				// is ejected.
				switch (fifthBallWhere)
				{
					case 1:
						//grinder
						game.logicMode.dumpGrinder(false);
						game.trough.lockedToActive(1, "SALLY GRINDER");
						break;

					case 2:
						//middle VUK
						game.logicMode.eject_scoop_middle();
						game.trough.lockedToActive(1, "SALLY SCOOP");

						break;

					case 3:
						//rear ball door
						game.doorMode.eject_scoop_rear();
						game.trough.lockedToActive(1, "SALLY DOOR");

						break;

					case 4:
						//freezer lock
						game.freezerMode.releaseFrozenBall();
						break;
				}


				// Grinder and door scoop return to normal play, and the middle scoop stops acting
				// as a lock.
				game.logicMode.grinderEnableTicks(20);
				game.logicMode.grinderEnable(0, true, true, true, new Color32(255, 255, 0, 255));
				game.hookLockMode.shakerIgnore = false;

				pinAPI.led_color("door_mode_square", 0, 0, 255, 1, true);
				game.doorMode.doorScoopAutoKick = true;

				game.logicMode.dropLock = false;

				audioHelper.speechRange("sally_p2_start_", 5);

				delaySystem.delay("lightHookLocksPhase2", Name, 2.0, delegate ()
				{
					startSallyPhase2Locks();
				});

				//start the sally and hook timers after a brief pause to acknowledge the turning on
				break;


		}
	}

	/// <summary>
	/// The first VUK switch hit after the VUK lock moves the release from step 1 to step 2 after 1
	/// second; later hits do nothing.
	/// </summary>
	public bool sw_VUK_good_active()
	{

		if (VUKneedsToEmpty)
        {
			VUKneedsToEmpty = false;

            if (releasePhase == 1)
            {
				releasePhase = 2;
				delaySystem.delay("release next", Name, 1.0, delegate ()
				{
					releaseFor5Ball();
				});

			}
		}

		return true;
	}


	/// <summary>
	/// Arms phase 2: starts the survive clock, turns the hooks on as re-locks in blue and lights
	/// arrow 3.
	/// </summary>
	public void startSallyPhase2Locks()
	{
		game.trough.softBall = false;

		timerActive = true;
		game.hookLockMode.setHookLockType("sally2");

		game.hookLockMode.enableHookLock(game.arrowColorBlue, 2);


		game.hookLockMode.moveIndexer(1, false);
		game.hookLockMode.captiveBallAdvanceSet("sally");

		game.arrows[3].modeSet(this, 0, 0, 255, "blinking", 2);

		// With automatic multiball end off, the trough reports each lost ball to
		// evt_MBdecrementManual.
		game.trough.MBoverAutomatic = false;

		game.display.Text("................................SALLY PHASE 2 ---- JACKPOT BUILD & LOCKS ENABLED");
		update_display();
	}

	/// <summary>
	/// Starts the final battle. It clears the build shots, gives the automatic multiball handling
	/// back to the trough and pauses the hooks. It pays a bonus per ball and multiplies the jackpot
	/// once by the multiplier, shows the maths and starts phase 3B after 6 seconds.
	/// </summary>
	public void startSallyPhase3A()
	{
		game.display.Text("..............................................SALLY PHASE 3 FINAL BATTLE START");

		foreach (int idx in rovingBuildShots)
		{
			game.arrows[idx].modeHandlerOff(true);
		}


		sallyPhase = 3;

		game.trough.multiballActive = false;

		if ((game.trough.activeBalls==1) && (game.hookLockMode.lockedHookBalls==0))
        {
			game.trough.multiballActive = false;
		}

		game.trough.MBoverAutomatic = true;

		game.hookLockMode.hookLockPause(true);

		game.display.videoSplash("sallyFinaleBattleStart");

		audioHelper.playSFX("sallyFinaleBattleStart");


		// Example: 3 active and 2 hooked balls make 5 × 2,500,000 = 12,500,000.
		int totalBalls = game.trough.activeBalls + game.hookLockMode.lockedHookBalls;

		StringBuilder showHookBonus = new StringBuilder(totalBalls.ToString());
		if (totalBalls == 1)
		{
			showHookBonus.Append(" BALL BONUS: ");
		}
		else
		{
			showHookBonus.Append(" BALLS BONUS: ");
		}
		totalBalls = totalBalls * 2500000;
		showHookBonus.Append(game.convertScore(totalBalls));


		game.display.splashTextChunky("ballerText", game.TCMoffwhite, game.TCMblack, 0, 8, showHookBonus.ToString(), 640, 100, 0, 0, 1999, "center", -5);



		addModeScore(totalBalls);

		game.display.splashTextChunky("jackpotText", game.TCMoffwhite, game.TCMblack, 0, 8, "JACKPOT VALUE:", 640, 360, 0, 0, 1999, "center", -5);

		showHookBonus = new StringBuilder(game.convertScore(sallyJackpotValue));
		showHookBonus.Append(" X ");
		showHookBonus.Append(sallyJackpotMux);

		game.display.splashTextChunky("sallyMath", game.TCMyellow, game.TCMblack, 0, 10, showHookBonus.ToString(), 640, 450, 0, 0, 1999, "center", -5);


		// Example: 5,000,000 × 3 gives 15,000,000 for each jackpot in phase 3.
		sallyJackpotValue = sallyJackpotValue * sallyJackpotMux;

		game.display.splashTextChunky("sallyValueValue", game.TCMoffwhite, game.TCMblack, 0, 16, game.convertScore(sallyJackpotValue), 640, 600, 4, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");

		audioHelper.playMusicChannel("sally_ramp_3");

		delaySystem.delay("sallyRunsStart", Name, 10.9, delegate ()
		{
			update_display();
			audioHelper.playMusicChannel("mb_6");
		});

		delaySystem.delay("phase3startAXE", Name, 1.3, delegate ()
		{
			audioHelper.speechRange("hitch_dies_", 4);
		});

		delaySystem.delay("phase3startA", Name, 2.0, delegate ()
		{
			update_display();
		});

		delaySystem.delay("phase3startB", Name, 6.0, delegate ()
		{
			startSallyPhase3B();
		});

		rgbMode.setFade("topper", 64, true, game.kitRed, game.kitOff);
		rgbMode.setFade("speakers", 64, true, game.kitOff, game.kitRed);
	}

	/// <summary>
	/// Drops any balls still on the hooks before turning the hooks off, decides whether phase 3 is
	/// played as multiball, records the balls-alive count and spawns the jackpots after 2 seconds.
	/// </summary>
	public void startSallyPhase3B()
	{


		if (game.hookLockMode.lockedHookBalls > 0)
		{
			//do this first
			game.hookLockMode.dumpBallsSally(false);

			//now kill the hooks
			delaySystem.delay("hooksOFf", Name, 1.5, delegate ()
			{
				game.hookLockMode.disableHookLock(true);
			});

		}
		else
		{
			game.hookLockMode.disableHookLock(true);
		}



		//then count balls in play for start
		game.display.Text("Sally Phase 3: Active Balls: " + game.trough.activeBalls);


		// With more than one ball the trough's evt_MBover ends phase 3; with one ball only
		// clearing the five jackpots does.
		if (game.trough.activeBalls > 1)
		{
			game.display.Text("phase3Started1Ball = false");
			game.trough.multiballActive = true;
			game.ballsavemode.startMBsave(10);
			phase3Started1Ball = false;
		}
		else
		{
			game.display.Text("phase3Started1Ball = true");

			phase3Started1Ball = true;
		}

		ballsAliveBonus = game.trough.activeBalls;


		//roving shots start

		delaySystem.delay("phase3startC", Name, 2.0, delegate ()
		{
			spawnJackpotShots();
		});

		// Roving goes back to its slowest speed for the battle.
		rovingStart = 200;
	}


    /// <summary>
    /// Final escape: turns the grinder and all eleven shots off, shows the escape value, opens the
    /// door without auto-kick and sets phase 10, where mode_tick counts the value down. The
    /// existing reset of subTimer to -50 makes the first countdown step wait 100 counting calls.
    /// </summary>
    public void startSallyEndgame()
    {
		game.logicMode.grinderDisableTicks();
		game.logicMode.grinderDisable();

		for (int i = 0; i < 11; i++)
		{
			game.arrows[shotLoc[i]].modeHandlerOff(true);
		}

		//magic boot to clear any open loops
		subTimer = -50;
		game.display.videoSplash("sallyFinalPhaseStart");

		string escapeLabel = "ESCAPE VALUE:";
		game.display.splashTextChunky("finalShotPrompt", game.TCMoffwhite, game.TCMblack, 0, 8, escapeLabel, 640, 360, 0, 0, 1999, "center", -5);

		StringBuilder displayStr = new StringBuilder("SALLY ");
		displayStr.Append(game.convertScore(game.logicMode.sallyValue));
		displayStr.Append(" X 100");

		// Example: a sallyValue of 300,000 gives 30,000,000.
		escapeValue = game.logicMode.sallyValue * 100;

		game.display.splashTextChunky("finalShotValue", game.TCMyellow, game.TCMblack, 0, 10, displayStr.ToString(), 640, 450, 0, 0, 1999, "center", -5);


		game.display.splashTextChunky("finalShotValueMath", game.TCMoffwhite, game.TCMblack, 0, 16, game.convertScore(escapeValue), 640, 600, 4, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "finalShotValueMath", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");

		game.doorMode.doorScoopAutoKick = false;

		game.doorMode.changeDoor("open");

		pinAPI.blinkLight("door_arrow", 255, 255, 255, 1, 1, true);
		pinAPI.blinkLight("door_mode_square",255,255,255,1,1, true);


		audioHelper.playMusicChannel("mb_5");

		sallyPhase = 10;
		game.tickerSoundPFmux = 0;

		finalShotReady = true;

		delaySystem.delay("finalBackground!", Name, 1.0, delegate ()
		{
			update_display();
		});
	}

	/// <summary>
	/// Drain handling while phase 1 suppresses drains: with up to 2 balls hooked it is a normal
	/// drain, and with exactly 3 hooked the chase starts without a fifth lock; other counts do
	/// nothing.
	/// </summary>
	public bool evt_ball_drained_suppressed()
	{
		game.display.Text("Sally DRAIN SUPPRESS: " + game.hookLockMode.lockedHookBalls + " hooked");

		switch (game.hookLockMode.lockedHookBalls)
		{
			case 0:
			case 1:
			case 2:
				game.callEvent("ball_drained", 0, null);
				break;


			case 3:
				fifthBallWhere = 0;
				sallyStartPhase1C(false);
				break;
		}

		return true;
	}




	/// <summary>
	/// In phase 3 each lost ball shows the loss and redraws the screen.
	/// </summary>
	public bool evt_MBdecrement()
	{
		switch (sallyPhase)
		{
			case 3:

				loseABall();

				delaySystem.delay("updateUnder", Name, 0.25, delegate ()
				{
					update_display();
				});

				break;

		}

		return true;
	}

	/// <summary>
	/// In phase 3 the end of multiball starts the escape.
	/// </summary>
	public bool evt_MBover()
	{
		switch (sallyPhase)
		{
			case 3:
				game.display.Text("Sally Phase 3 - Start Endgame");
				startSallyEndgame();
				break;
		}

		return true;
	}


	/// <summary>
	/// Ball loss handling in phase 2, where automatic multiball end is off. With no ball on the
	/// playfield it is a drain if none are hooked and phase 3 otherwise. With one ball left the
	/// hooks are turned off so the last ball cannot be locked.
	/// </summary>
	public bool evt_MBdecrementManual()
	{
		game.display.Text("Sally Phase 2 - MB Decrement Manual " + game.trough.activeBalls+" balls left "+ game.hookLockMode.lockedHookBalls+" balls on hooks");
		if (game.trough.activeBalls == 0)
		{
			if (game.hookLockMode.lockedHookBalls == 0)
			{
				game.display.Text("Sally Phase 2 - MB Decrement all balls lost - drain");
				game.trough.down_the_drain();
			}
			else
			{
				game.display.Text("Sally Phase 2 - MB Decrement - some balls on hooks, Phase 3");
				startSallyPhase3A();
			}


		}
		else
		{
			if (game.trough.activeBalls == 1)
			{
				//no more balls on the hooks allowed, as this is the LAST ball
				game.display.Text("Sally Phase 2 - MB Over - Hooks DISABLED");
				game.hookLockMode.disableHookLock();
				loseABall();
			}
			else
			{

				game.display.Text("Sally Phase 2 - MB Decrement");
				loseABall();
			}

		}

		return true;
	}

    /// <summary>
    /// Phase 2 re-lock: raises the multiplier, then leaves the hooks off with one ball left, starts
    /// phase 3 with none left and turns them back on otherwise.
    /// </summary>
    public bool evt_sallyPhase2HookLocked()
	{

		buildJackpotMux();

		switch (game.trough.activeBalls)
		{
			case 0:
				//five ball multiball OVER

				startSallyPhase3A();
				game.display.Text("......SALLY P2 HOOKED: Last active ball hooked, goto Phase 3");
				break;

			case 1:
				//they can't lock any more on the hook,
				//disable it
				game.hookLockMode.disableHookLock();
				game.display.Text("......SALLY P2 HOOKED: 1 active ball left, disabling hook locks");
				break;

			default:
				//turn this back ON
				game.hookLockMode.enableHookLock(game.arrowColorBlue, 2);
				game.display.Text("......SALLY P2 HOOKED: > 1 active ball left, hook locks enabled");
				break;
		}

		audioHelper.playVoice("sally_relocked_" + game.hookLockMode.lockedHookBalls);


		return true;
	}

	/// <summary>
	/// A re-lock that fills all three hooks: hooks off, multiplier up, and phase 3 if no ball is
	/// left on the playfield.
	/// </summary>
	public bool evt_sallyPhase2HookLockFull()
	{
		//all locked, strip shots
		game.hookLockMode.disableHookLock();

		buildJackpotMux();



		audioHelper.playVoice("sally_relocked_3");

		if (game.trough.activeBalls == 0)
		{
			startSallyPhase3A();
			game.display.Text("......SALLY P2 HOOKED LAST: Last active ball hooked, goto Phase 3");
		}
		else
		{
			game.display.Text("......SALLY P2 HOOKED LAST: > 1 active ball left, disabling hook locks");
		}

		return true;
	}



	/// <summary>
	/// Each eyeball hit blinks its light for a second, then goes back to the pulse and pays the
	/// eyeball award.
	/// </summary>
	public bool evt_eyeball_left()
	{
		pinAPI.blinkLight("back_left_eyeball", game.arrowColorModeActive, 1, 1, true);

		delaySystem.delay("eyeBallRevertA", Name, 1.0, delegate ()
		{
			setEyeballs(true);
		});

		eyeballWizard("eyeballCollectLeft");

		return true;
	}

	public bool evt_eyeball_right()
	{
		pinAPI.blinkLight("back_right_eyeball", game.arrowColorModeActive, 1, 1, true);

		delaySystem.delay("eyeBallRevertB", Name, 1.0, delegate ()
		{
			setEyeballs(true);
		});

		eyeballWizard("eyeballCollectRight");

		return true;
	}

	/// <summary>
	/// Pays half of sallyValue, or all of it if the other eyeball was hit within the last 0.75
	/// seconds. Example: 400,000 gives 200,000, or 400,000 as a ricochet. With sallyValue 0 nothing
	/// is shown or paid.
	/// </summary>
	public void eyeballWizard(string whichVideo)
    {
		if (game.logicMode.sallyValue==0)
        {
			return;
        }

		int sallyDisplay = game.logicMode.sallyValue / 2;

		game.display.videoSplash(whichVideo);

		if (game.logicMode.sallyRicochet)
		{
			game.display.splashTextChunky("sallyValueTextCCC", game.TCMyellow, game.TCMblack, 0, 10, "2X RICOCHET BONUS", 640, 80, 2, 0, 1999, "center", -5);
			sallyDisplay *= 2;
		}


		game.display.splashTextChunky("sallyValueText", game.TCMoffwhite, game.TCMblack, 0, 12, "SALLY BONUS", 640, 450, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "sallyValueText", "chunky", 640, 450, 0, 100, "zoom", "single"), "splash").setScaleTime(0.25f, true);
		game.display.splashTextChunky("sallyValueValue", game.TCMgreen, game.TCMblack, 0, 14, game.convertScore(sallyDisplay), 640, 600, 2, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");

		audioHelper.playSFX("eyeCollectSFX");
		addModeScore(sallyDisplay, 0.3f);

		// Opens the ricochet window for the next eyeball hit.
		game.logicMode.sallyRicochet = true;
		delaySystem.delay("sallyRicochetOFF", Name, 0.75, delegate ()
		{
			game.logicMode.sallyRicochet = false;
		});
	}


	public void setEyeballs(bool state)
	{
		if (state)
		{
			pinAPI.pulseLight("back_left_eyeball", game.TCMgreen, 1);
			pinAPI.pulseLight("back_right_eyeball", game.TCMgreen, 1);

		}
		else
		{
			pinAPI.led_disable("back_left_eyeball", 1,true);
			pinAPI.led_disable("back_right_eyeball", 1,true);

		}
	}


	/// <summary>
	/// Each win raises sallyWins, which adds a million to the next base jackpot and takes 20
	/// seconds off the next lock clock.
	/// </summary>
	public void setWinState()
	{
		game.doorMode.removeModeStart("subY_sally");
		game.logicMode.sallyWins++;
		game.logicMode.checkForModes();
	}


	public void setRestartState()
	{
	}

	/// <summary>
	/// Turns the two bonus counts into points and adds them to the score, then posts them with the
	/// jackpot and mode totals. Example: 45 seconds left give 3,375,000 and 3 balls alive
	/// 1,500,000. The fields are multiplied in place, so the method works on raw counts only once.
	/// </summary>
	public void sendModeTotals(string modeStatus="MODE COMPLETE")
    {
		//show total stats
		speedBonusPhase1 = speedBonusPhase1 * 75000;
		addModeScore(speedBonusPhase1);

		ballsAliveBonus = ballsAliveBonus * 500000;
		addModeScore(ballsAliveBonus);

		game.showTotalsMode.addModeTotal("SALLY", "LOCK SPEED BONUS", game.convertScore(speedBonusPhase1), modeStatus);
		game.showTotalsMode.addModeTotal("SALLY", "BALLS ALIVE BONUS", game.convertScore(ballsAliveBonus), modeStatus);

		game.showTotalsMode.addModeTotal("SALLY", "TOTAL JACKPOTS", game.convertScore(sallyJackpotTotal), modeStatus);

		game.showTotalsMode.addModeTotal("SALLY", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);

	}

    

    /// <summary>
    /// Saves a beaten record, then undoes everything the mode changed: lamps, shots, eyeballs,
    /// grinder (dumping a ball that is still on it), hooks, selection, progress and door auto-kick,
    /// before adding the mode to the terminate list.
    /// </summary>
    public bool endSallyMode()
	{

        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        game.logicMode.sallyActive = 0;

		game.trough.MBoverAutomatic = true;

		//disable door button LED
		pinAPI.led_disable("door_mode_square", 1, true);

		game.displaylist.clearDisplayList();
		game.display.clearArrowsLCD();

		// Pending delays are cancelled before the teardown so no step fires into a mode that has
		// ended.
		delaySystem.cancel_delayed_mode(Name);

		UnityEngine.Debug.Log("----------------------------------------SALLY MODE END");
		for (int x = 0; x < 11; x++)
		{
			game.arrows[shotLoc[x]].modeHandlerOff(true);
		}

		game.logicMode.combo_settings();


		setEyeballs(false);
		game.logicMode.eyeBallsBuildSally = true;

		game.logicMode.dropLock = false;

		game.logicMode.grinderDisableTicks();

		if (game.logicMode.isGrinding)
		{
			game.display.Text("Ball on grinder, dumping...");
			game.logicMode.dumpGrinder();
		}
		else
		{
			game.logicMode.grinderDisable();
		}


		audioHelper.fadeAmbienceChannelOut();
		audioHelper.playMusicChannel("sally_ramp_4", 0.25f, 1f, false);


		game.basegamemode.LCDstate = basegameMode.gameStates.ending;



		game.hookLockMode.captiveBallHookAdvance(true);

		game.hookLockMode.resetHookLock(true);
		game.hookLockMode.hookLockPause(false);

		game.logicMode.unpauseSelection();
		game.logicMode.progressEnable();
		game.doorMode.doorScoopAutoKick = true;

        modestarted = false;
		game.addToTerminateList(Name);
		return true;
	}

	/// <summary>
	/// Reports whether a jackpot or the escape has been won and, when so, tells the game the mode
	/// is complete.
	/// </summary>
	public bool modeWasWon()
	{
		bool sallyWin = false;
		if (consideredWin == true)
		{
			sallyWin = true;
			game.logicMode.modeCompletedCheck(true);
		}

		return sallyWin;
	}

    /// <summary>
    /// A ball ending during the mode settles win or fail, posts the totals with the matching status
    /// and ends the mode.
    /// </summary>
    public bool evt_ball_ending()
	{

		game.display.Text("SALLY - evt_ball_ending() called");

		if (modeWasWon())
		{
			sendModeTotals("MODE COMPLETE");
			setWinState();
		}
		else
		{
			setRestartState();
			sendModeTotals(failReason);
		}

		endSallyMode();
		return true;
	}

	/// <summary>
	/// A tilt ends the mode with no totals or win state.
	/// </summary>
	public bool evt_tilt()
	{

		setRestartState();
		endSallyMode();
		return true;
	}

	/// <summary>
	/// Escape shot made: phase 15 matches no case in mode_tick or the door event, so the countdown
	/// stops and a second scoop pays nothing. It pays the escape value as it stands, then plays the
	/// end videos before the win.
	/// </summary>
	public void wizardModeEndA()
	{
		sallyPhase = 15;

		game.display.videoSplash("theEndA");

		audioHelper.playSFX("theEnd");

		game.knockershakermode.knockerCounts(1);

		addModeScore(escapeValue);

		game.display.splashTextChunky("escapeA", game.TCMyellow, game.TCMblack, 0, 12, "SALLY ESCAPED!", 640, 360, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "escapeA", "chunky", 640, 360, 4, 4, "shake", "single"), "splash");


		game.display.splashTextChunky("escapeB", game.TCMyellow, game.TCMblack, 0, 16, game.convertScore(escapeValue), 640, 520, 5, 0, 1999, "center", -5);

		delaySystem.delay("wizardModeEndB", Name, 5.5, delegate ()
		{
			wizardModeEndB();
		});

	}


	public void wizardModeEndB()
	{
		game.display.videoSplash("theEndB");
		delaySystem.delay("sallyWon!XXX", Name, 5.8, delegate ()
		{
			sallyModeWinResume();
		});
		

	}

	/// <summary>
	/// Closing step after the end videos: marks the mode won, records the win and the totals, runs
	/// the totals screen and ends the mode.
	/// </summary>
	public void sallyModeWinResume()
    {
		game.display.Text("SALLY - sallyModeWinResume() called");

		game.doorMode.rearScoopTimer(5.5f);
		consideredWin = true;
		modeWasWon();
		setWinState();
		sendModeTotals("MODE COMPLETE");

		game.showTotalsMode.runModeTotals(false);
		endSallyMode();
	}

	public void credits()
	{
	}

    public bool evt_player_added()
	{

		delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate ()
		{
			update_display();
		});




		return true;
	}


    /// <summary>
    /// Lights the door button red and refreshes the shared lamps.
    /// </summary>
    public override bool update_lamps()
	{

		pinAPI.led_color("door_mode_square", 255, 0, 0, 1, true);

		game.logicMode.update_lamps();

		return true;
	}




	/// <summary>
	/// Writes the countdown into the placeholder text that drawTimerJackpot creates, so the screen
	/// has to be drawn first.
	/// </summary>
	public void updateSurviveTimer()
	{
		StringBuilder survivalBuilder = new StringBuilder("SURVIVE FOR ");
		survivalBuilder.Append(secondsCounter);
		survivalBuilder.Append(" MORE ");
		if (secondsCounter == 1)
		{
			survivalBuilder.Append("SECOND");
		}
		else
		{
			survivalBuilder.Append("SECONDS");
		}

		game.display.update_chunky_text("jackpot_P2_A2", survivalBuilder.ToString());

	}


	/// <summary>
	/// Writes the escape value followed by the jackpot multiplier into the placeholder text created
	/// by the lastShot screens.
	/// </summary>
	public void updateEscapeValue()
    {
		StringBuilder escapeText = new StringBuilder("ESCAPE VALUE: ");

		escapeText.Append(game.convertScore(escapeValue));
		escapeText.Append(" X ");
		escapeText.Append(sallyJackpotMux);

		game.display.update_chunky_text("escapeValue", escapeText.ToString());
	}


	public void drawTimerJackpot()
	{
		StringBuilder jackpotText = new StringBuilder("FINAL JACKPOT VALUE: ");
		jackpotText.Append(game.convertScore(sallyJackpotValue));

		// The multiplier is only shown once it is above 1.
		if (sallyJackpotMux > 1)
		{
			game.display.baseTextChunky("jackpot_P2_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpotText.ToString() + " X " + sallyJackpotMux, 640, 80, 0, "TCM_1", "center");
		}
		else
		{
			game.display.baseTextChunky("jackpot_P2_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpotText.ToString(), 640, 80, 0, "TCM_1", "center");
		}
		// Empty placeholder that updateSurviveTimer fills each second.
		game.display.baseTextChunky("jackpot_P2_A2", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 640, 160, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_A2", "chunky", 640, 160, 2, 2, "shake", "single"), "base");

	}

	public void drawJackpotFinale()
    {
		StringBuilder jackpotText = new StringBuilder("FINAL JACKPOT VALUE: ");
		jackpotText.Append(game.convertScore(sallyJackpotValue));

		game.display.baseTextChunky("jackpot_P2_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpotText.ToString(), 640, 80, 0, "TCM_1", "center");
	}


	/// <summary>
	/// Phase 2 screen prompting the yellow build shots, with the jackpot and survive lines on top.
	/// </summary>
	public bool dis_sallyChase_P2_A()
	{
		drawTimerJackpot();
		updateSurviveTimer();

		game.display.baseTextChunky("jackpot_P2_B2", game.TCMyellow, game.TCMblack, -10, 0, 8, "YELLOW SHOTS", 640, 390, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B2", "chunky", 640, 390, 630, 650, "hori", "single"), "base");
		game.display.baseTextChunky("jackpot_P2_B3", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "BUILD JACKPOT VALUE", 640, 480, 0, "TCM_1", "center");

		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_sallyChase_P2_B()
	{
		drawTimerJackpot();
		updateSurviveTimer();

		// While the multiplier can still go up it prompts for hook re-locks; at 4 it shows that
		// the maximum is ready.
		if (sallyJackpotMux<4)
        {
			game.display.arrowLCD("blueArrow", 1166, 373, -20, 4);
			game.display.baseTextChunky("jackpot_P2_B2", game.TCMred, game.TCMblack, -10, 0, 8, "NEW HOOK LOCKS", 640, 390, 0, "TCM_1", "center");
			game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B2", "chunky", 640, 390, 3, 3, "shake", "single"), "base");

			game.display.baseTextChunky("jackpot_P2_B3", game.TCMred, game.TCMblack, -10, 0, 8, "BUILD JACKPOT MULTIPLIER", 640, 480, 0, "TCM_1", "center");
			game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B3", "chunky", 640, 480, 630, 650, "hori", "single"), "base");

		}
		else
        {
			game.display.baseTextChunky("jackpot_P2_B3", game.TCMred, game.TCMblack, -10, 0, 10, "MAX MULTIPLIER READY!", 640, 480, 5, "TCM_1", "center");
			game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B3", "chunky", 640, 480, 4, 4, "shake", "single"), "base");

		}


		game.basegamemode.draw_base_scores();
		return true;

	}


    /// <summary>
    /// The two finale screens show the same prompts in swapped colours.
    /// </summary>
    public bool dis_sallyFinale_A()
	{
		drawJackpotFinale();

		game.display.baseTextChunky("battlePrompt1", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "ROVING SHOTS", 640, 380, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "battlePrompt1", "chunky", 640, 380, 630, 650, "hori", "single"), "base");

		game.display.baseTextChunky("battlePrompt2", game.TCMred, game.TCMblack, -10, 0, 10, "COLLECT JACKPOTS", 640, 480, 5, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "battlePrompt2", "chunky", 640, 480, 4, 4, "shake", "single"), "base");

		game.basegamemode.draw_base_scores();

		return true;
	}

	public bool dis_sallyFinale_B()
	{
		drawJackpotFinale();

		game.display.baseTextChunky("battlePrompt1", game.TCMred, game.TCMblack, -10, 0, 10, "ROVING SHOTS", 640, 380, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "battlePrompt1", "chunky", 640, 380, 630, 650, "hori", "single"), "base");

		game.display.baseTextChunky("battlePrompt2", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "COLLECT JACKPOTS", 640, 480, 5, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "battlePrompt2", "chunky", 640, 480, 4, 4, "shake", "single"), "base");

		game.basegamemode.draw_base_scores();

		return true;
	}

	/// <summary>
	/// The two escape screens share the value line and arrow and differ only in the prompt below
	/// them.
	/// </summary>
	public bool dis_lastShot_A()
	{
		game.display.baseTextChunky("escapeValue", game.TCMyellow, game.TCMblack, -10, 0, 8, " ", 640, 80, 0, "TCM_1", "center");
		updateEscapeValue();

		game.display.arrowLCD("whiteArrow", 640, 315, 0, 2);

		game.display.baseTextChunky("escapePrompt1", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "MAKE FINAL ESCAPE!", 640, 470, 5, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "escapePrompt1", "chunky", 640, 470, 4, 4, "shake", "single"), "base");

		game.basegamemode.draw_base_scores();

		return true;
	}

	public bool dis_lastShot_B()
	{
		game.display.baseTextChunky("escapeValue", game.TCMyellow, game.TCMblack, -10, 0, 8, " ", 640, 80, 0, "TCM_1", "center");
		updateEscapeValue();

		game.display.arrowLCD("whiteArrow", 640, 315, 0, 2);

		game.display.baseTextChunky("escapePrompt2", game.TCMred, game.TCMblack, -10, 0, 10, "HURRY UP!", 640, 470, 5, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "escapePrompt2", "chunky", 640, 470, 4, 4, "shake", "single"), "base");

		game.basegamemode.draw_base_scores();

		return true;
	}

	/// <summary>
	/// Clears the display list and all LCD arrows, then draws by phase: phase 1 draws its prompt
	/// screen directly, and phases 2, 3 and 10 queue their two screens and run the list. Phase 15
	/// draws nothing after the clear.
	/// </summary>
	public void update_display()
	{
		game.displayUpdateTimeCheck();
		game.displaylist.clearDisplayList();


		game.display.clearArrowsLCD(); //wipe all arrows at once

		switch (sallyPhase)
		{


			case 1:

				switch (sallySubPhase)
				{
					case 1:

						game.display.videoBase("sallyLockBallsPrompt1");

						string jackpotText = "BASE JACKPOT VALUE: "+ game.convertScore(sallyJackpotValue);

						game.display.baseTextChunky("shot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpotText, 640, 80, 0, "TCM_1","center");

						StringBuilder lockPrompt = new StringBuilder("");

						// With 4 or more locks no lock prompt is added.
						switch (sallyBallsLocked)
						{
							case 0:
								lockPrompt.Append("LOCK 3 BALLS ON HOOKS");
								break;

							case 1:
								lockPrompt.Append("LOCK 2 MORE BALLS ON HOOKS");
								break;

							case 2:
								lockPrompt.Append("LOCK 1 MORE BALL ON HOOKS");
								break;

							case 3:
								lockPrompt.Append("LOCK 1 BALL IN VUK");
								break;

						}


						game.display.baseTextChunky("prompt1", game.TCMoffwhite, game.TCMred, -10, 0, 9, lockPrompt.ToString(), 640, 475, 0, "TCM_1","center");
						game.display.addAnimatedText(new textAnimate(game, "prompt1", "chunky", 640, 475, 4, 4, "shake", "single"), "base");

						game.display.arrowLCD("blueArrow", 1180, 325, -14, 2);

						break;

					case 2:

						//send phase2 build extra shots prompt

						game.display.videoBase("sallyLockBallsPrompt2");

						jackpotText = "BASE JACKPOT VALUE: " + game.convertScore(sallyJackpotValue);

						game.display.baseTextChunky("shot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpotText, 640, 80, 0, "TCM_1", "center");
						game.display.baseTextChunky("prompt5", game.TCMlightblue, game.TCMblack, -10, 0, 9, "LOCK BALL ANY BLUE SHOT", 640, 475, 0, "TCM_1", "center");
						game.display.addAnimatedText(new textAnimate(game, "prompt5", "chunky", 640, 475, 4, 4, "shake", "single"), "base");


						break;

					default:

						break;
				}

				game.basegamemode.draw_base_scores();

				break;




			case 2:

				game.displaylist.addDisplayList("sallyChase_P2_A");
				game.displaylist.addDisplayList("sallyChase_P2_B");
				game.displaylist.runDisplayList();

				break;

			case 3:

				game.displaylist.addDisplayList("sallyFinale_A");
				game.displaylist.addDisplayList("sallyFinale_B");
                game.displaylist.runDisplayList(); 

				break;

			case 10:

				game.displaylist.addDisplayList("lastShot_A");
				game.displaylist.addDisplayList("lastShot_B");

				game.displaylist.runDisplayList();


				break;

		}



	}

	/// <summary>
	/// Adds points to the mode total and, through game.addScore, to the player's score, returning
	/// them unchanged. The first time the total passes the record it reports the beat (unless
	/// canShowRecord is false) and marks the player as the holder; after that the record simply
	/// follows the total.
	/// </summary>
	public int addModeScore(int points, double theDelay = 0.0f, bool canShowRecord = true)
	{
		modeTotalScore += points;
		if (modeTotalScore > modeTopScore)
		{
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

		game.addScore(points, theDelay);
		return points;
	}


	/// <summary>
	/// Both refresh handlers redraw only while the mode is running.
	/// </summary>
	public bool evt_resume_game()
	{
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
		return true; 
	}




}
