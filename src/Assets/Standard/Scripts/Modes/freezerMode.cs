/*
 * Runs the right-side freezer. It is a one-ball lock with a servo-driven door and a stop post,
 * plus three standup targets whose hits first build a lane save and then a PAM value. Switch and
 * event handlers change flags and the freezeSwitch marks, then call update_lamps, which repaints
 * the lock insert and target LEDs from that state. mode_tick counts down the shatz window, the
 * sister-switch lockouts and the double-ball check, and steps the door one unit at a time toward
 * its target. Dumping the lock goes through freezer_post_down, which pulses the post and schedules
 * freezerCheck; freezerCheck keeps retrying until both trap switches open or five checks fail.
 */
using UnityEngine;

public class freezerMode : Mode
{
	private pinballController game;
	public  bool frozenBall;
	public  bool freezerLoadLit;
	public  bool buildValueEnable;
	public  bool laneSaveEnable;
	public  bool shatz;
	public  int lastSwitch;
	public  int shatzTimer;
	public bool freezerLoadColor;
	private Color32 freezerColor;
	/// <summary>
	/// Per-target marks: index 0 is the bottom target, 1 the middle and 2 the top. 0 means unhit, 1
	/// means hit during the lane-save stage and 10 means hit during the build stage.
	/// </summary>
	public int[] freezeSwitch = new int[3];
	/// <summary>
	/// Ticks left before both trap switches are tested for a second ball. It is set to 50 when a
	/// ball locks and on each preload hit while a ball is held.
	/// </summary>
	private int lockPreCheck;
	public bool freezerRespondToMBover = true;
	public bool freezerMovingForAdvance = false;
	public int freezerDoorSpeed;
	public int freezerDoorTicks;
	public bool freezerDoorActive;
	public int freezerDoorAngle;
	public int freezerDoorTarget;
	private int playerIndex;
	public bool targetAltUse;
	public int targetAltTimer;
	public bool clearCheck;
	public int clearTries;
	/// <summary>
	/// Lockout counters, in ticks, for the three physically linked targets. A hit loads 10 into its
	/// own counter and its neighbours' counters, so the sister switch firing within ten ticks is
	/// ignored.
	/// </summary>
	private int[] isolate = new int[3];
	public int monitorTicks;
	public bool handleDoubleBalls = true;

	/// <summary>
	/// Closes the door and records that angle, so later moves step from a known position.
	/// </summary>
	public freezerMode(pinballController game) : base(game, 100, "freezerMode", "game")
	{
		this.game = game;
		pinAPI.setServo(2, this.game.freezerPamClosed);
		freezerDoorAngle = this.game.freezerPamClosed;
		freezerDoorActive = false;
		freezerMovingForAdvance = false;
	}

	public override void mode_tick()
	{
		if(this.shatzTimer >0)
		{
			this.shatzTimer--;
			if(this.shatzTimer == 0)
			{
				this.shatz = false;
			}
		}

		for(int i=0;i<3;i++)
		{
			if(this.isolate[i] > 0)
			{
				this.isolate[i]--;
			}
		}

		// Fifty ticks after a lock or preload hit, if both trap switches are closed, two balls are
		// in the lock. Depending on handleDoubleBalls, this either scores 150000 and dumps the
		// lock or leaves the decision to the freezerDoubleLoaded event.
		if(this.frozenBall && this.lockPreCheck > 0)
		{
			this.lockPreCheck--;
			if(this.lockPreCheck == 0)
			{
				// something if both balls in the lock...
				if(game.getSwitchState("right_trap_ball_preload") == 1 && game.getSwitchState("right_trap_ball") == 1)
				{
					if (handleDoubleBalls)
                    {
						this.game.addScore(150000);
						this.freezer_post_down();
					}
					else
                    {
						this.game.callEvent("freezerDoubleLoaded");
                    }
				}
			}
		}

		// The angle moves one unit each time the tick count passes freezerDoorSpeed. With speed 2
		// that is every third tick, and starting at startingTicks equal to the speed makes the
		// first step come on the next tick.
		if (freezerDoorActive)
        {
			freezerDoorTicks++;
			if(freezerDoorTicks > freezerDoorSpeed)
            {
				freezerDoorTicks = 0;
				if(freezerDoorTarget > freezerDoorAngle)
                {
					freezerDoorAngle++;
                }
				if(freezerDoorTarget < freezerDoorAngle)
                {
					freezerDoorAngle--;
                }
				// On arrival the move flags clear and the lamps repaint, which ends the yellow
				// advance blink on the lock insert.
				if (freezerDoorTarget == freezerDoorAngle)
                {
					freezerDoorActive = false;
					freezerMovingForAdvance = false;
					game.callEvent("freezerMoveDone");
					update_lamps();
                }
				pinAPI.setServo(2, freezerDoorAngle);
            }
        }

		// Alternates two paints every 50 ticks: the normal lamps at 50, but only if any target is
		// marked, and the targetAltModePaint event at 100. update_lamps resets the timer to 50, so
		// the alternate paint always follows 50 ticks after the latest normal paint.
		if(targetAltUse)
        {
			targetAltTimer++;
			if(targetAltTimer == 50)
            {
				int count = 0;
				for(int i = 0;i<3;i++)
                {
					if(freezeSwitch[i] != 0)
                    {
						count++;
                    }
                }
				if(count > 0)
                {
					update_lamps();
                }
            }
			if(targetAltTimer == 100)
            {
				game.callEvent("targetAltModePaint");
				targetAltTimer = 0;
			}
        }
	}

	/// <summary>
	/// Turning the alternate cycle off repaints the normal lamps at once.
	/// </summary>
	public void targetAltControl(bool state)
    {
		targetAltTimer = 0;
		targetAltUse = state;

		if(!state)
        {
			update_lamps();
        }
    }
	
	/// <summary>
	/// Returns false while a move is running. Otherwise it stores the target and leaves the
	/// stepping to mode_tick; the servo is only re-sent its current angle here.
	/// </summary>
	public bool freezerDoorMove(int whereTo, int howFast = 0, int startingTicks = 0, bool forAdvance = false)
    {
		if(freezerDoorActive)
        {
			return false;
        }
		freezerMovingForAdvance = forAdvance;
        if (freezerMovingForAdvance)
        {
			update_lamps();
        }
		freezerDoorActive = true;
		freezerDoorTarget = whereTo;
		freezerDoorTicks = startingTicks;
		freezerDoorSpeed = howFast;
		pinAPI.setServo(2, freezerDoorAngle);

		return true;
    }
	

	/// <summary>
	/// Jumps straight to the angle and cancels any move in progress.
	/// </summary>
	public void freezerDoorSet(int whatAngle)
    {
		if(freezerDoorActive)
        {
			freezerDoorActive = false;
        }
		freezerDoorAngle = whatAngle;
		pinAPI.setServo(2, freezerDoorAngle);
	}

	/// <summary>
	/// Only matters while a ball is held; each hit restarts the double-ball check.
	/// </summary>
	public bool sw_right_trap_ball_preload_active()
    {
		if(!this.frozenBall)
        {
			return false;
        }
		this.lockPreCheck = 50;
		return true;
    }

	public bool sw_right_trap_ball_active()
	{
		// Hits are ignored while a ball is held or while a dump is being verified, so a ball
		// rolling out is not taken for a new lock.
		if(this.frozenBall)
        {
			// Handled by the previous item
			return true;
        }
		if(clearCheck)
        {
			return true;
        }
		
		// With the lock unlit the ball passes through for 75000 points, and the post drops after a
		// one-second delay.
		if (!this.freezerLoadLit)
        {
			game.display.Text("------------------------------Freezer Pass Through");
			game.addScore(75000);
			delaySystem.delay("freezerNotLit",Name,1, () => {
				freezer_post_down();
			});
			game.callEvent("freezePassThrough");
			return true;
        }
		// Lit lock: the ball is held and reported to the trough, and the double-ball check starts.
		this.freezerLoadLit = false;
		this.frozenBall = true;
		this.lockPreCheck = 50;
		game.trough.physicalBallLocked("FREEZER");
        game.callEvent("freezeBallLocked");
		this.update_lamps();
        return true;
	}


	public bool evt_game_started()
    {
		this.freezerLoadLit = false;
		this.shatz = false;
		this.shatzTimer = 0;
		//for more safety...
		freezeSwitch[0]=0;
		freezeSwitch[1]=0;
		freezeSwitch[2]=0;
		clearTries = 0;
		pinAPI.setServo(2, this.game.freezerPamClosed);
		freezerDoorAngle = this.game.freezerPamClosed;
		freezerDoorActive = false;
		freezerMovingForAdvance = false;
		return true;
    }

	/// <summary>
	/// playerIndex is the 1-based current player minus one. Each new player starts with a PAM
	/// increase of 1100.
	/// </summary>
	public bool evt_player_added()
    {
		this.playerIndex = this.game.getCurrentPlayer()-1;
		this.game.players[this.playerIndex].pamSwitchIncrease = 1100;

		return true;
    }

	public bool evt_ball_started()
    {
		// Each ball starts in the lane-save stage with all target marks cleared.
		this.playerIndex = this.game.getCurrentPlayer()-1;
		freezerLightsClear();
		laneSaveEnable = true;
		buildValueEnable = false;
		return true;
    }

	public bool evt_ball_ending()
    {
		int currentPlayer = game.getCurrentPlayer();
		
		return true;
    }

	/*
	 * Value change for multiple lit
	 * made to allow more than just white for the 4b
	 */
    public void enable_freezer_lock(Color32 whatColor)
    {
		// Ignored while already lit or holding a ball, so the first colour given stays until the
		// lock is cleared.
		if (freezerLoadLit || frozenBall)
        {
            return;
        }
		freezerColor = whatColor;
        freezerLoadLit = true;
		update_lamps();
    }

	public bool disable_freezer_lock()
    {
		// no clearing when frozen.
		if (this.frozenBall)
        {
			// The lock stays lit while a ball is held.
			return false;
        }


        freezerLoadLit = false;
		update_lamps();
		return true;
    }

	/*
	 * sw_freeze_target_top_active
	 * Freezer
	 * Lock
	 */
	public bool sw_freeze_target_top_active()
    {
		// linked switches. ignore both if the sister switch is hit
        if (isolate[0] > 0)
        {
            return true;
        }
		// The top hit locks out itself and the middle target; a middle hit locks out all three,
		// and a bottom hit locks out the bottom and middle.
		isolate[0] = 10;
		isolate[1] = 10;
		lastSwitch = 1;
		game.callEvent("anyFreezerSwitch");
		game.logicMode.standardShotCheck(14);

		// A target counts once per stage. When checkForLaneSave completes the lane save it turns
		// on the build stage, so the completing hit also falls into the build branch below.
		if(freezeSwitch[2] == 0)
        {
			if(laneSaveEnable)
            {
				audioHelper.playSFX("freezer_lane_target");
				freezeSwitch[2] = 1;
				checkForLaneSave(2,75000);
            }
			if(buildValueEnable)
            {
				audioHelper.playSFX("freezer_lane_target");
				freezeSwitch[2] = 10;
				checkForTargetsGeneric(2,20000);
            }
        }
		update_lamps();
		return true;
    }
	
	/*
	 * sw_freeze_target_middle_active
	 * Freezer
	 * Lock
	 */
	public bool sw_freeze_target_middle_active()
	{
		// linked switches. ignore both if the sister switch is hit
		if (isolate[1] > 0)
		{
			return true;
		}
		isolate[0] = 10;
		isolate[1] = 10;
		isolate[2] = 10;
        lastSwitch = 2;
		game.callEvent("anyFreezerSwitch");
		game.logicMode.standardShotCheck(15);
		if(freezeSwitch[1] == 0)
        {
			if(laneSaveEnable)
            {
				audioHelper.playSFX("freezer_lane_target");
				freezeSwitch[1] = 1;
				checkForLaneSave(1,50000);
            }
			if(buildValueEnable)
            {
				audioHelper.playSFX("freezer_lane_target");
				freezeSwitch[1] = 10;
				checkForTargetsGeneric(1,10000);
            }
        }
		update_lamps();
		return true;
    }

	/*
	 * sw_freeze_target_bottom_active
	 * Freeze,
	 * Loop
	 */
	public bool sw_freeze_target_bottom_active()
    {
		if (isolate[2] > 0)
		{
			return true;
		}

		isolate[1] = 10;
		isolate[2] = 10;
		// A bottom hit while shatzTimer runs sets shatz. This raises its lane points from 100000
		// to 150000 and its build points from 20000 to 40000.
		if (shatzTimer > 0)
        {
			shatz = true;
			game.display.Text("---------SHATZED!--------");
		}
		lastSwitch = 3;
		game.callEvent("anyFreezerSwitch");
		game.logicMode.standardShotCheck(16);
		if(freezeSwitch[0] == 0)
        {
			if(laneSaveEnable)
            {
				freezeSwitch[0] = 1;
				if(shatz)
                {
					audioHelper.playSFX("freezer_lane_target_SHATZ");
					checkForLaneSave(0, 150000);
				}
                else
                {
					audioHelper.playSFX("freezer_lane_target");
					checkForLaneSave(0, 100000);
				}
            }
			if(buildValueEnable)
            {
				if(shatz)
                {
					audioHelper.playSFX("freezer_lane_target_SHATZ");
					freezeSwitch[0] = 10;
					checkForTargetsGeneric(0, 40000);
				}
                else
                {
					audioHelper.playSFX("freezer_lane_target");
					freezeSwitch[0] = 10;
					checkForTargetsGeneric(0, 20000);
				}
            }
        }
		update_lamps();
		return true;
    }

	public void clearShatz()
    {
		shatz = false;
		shatzTimer = 0;
	}
	/*
	 * isFreezerLockLit
	 */
	public bool isFreezerLockLit()
    {
		// A lit lock counts only when no ball is already held.
		if(freezerLoadLit && !frozenBall)
        {
			return true;
        }
		return false;
    }

	/*
	 * isFreezerLoaded()
	 */
	public bool isFreezerLoaded()
    {
		return frozenBall;
    }

	/*
	 * Should only be used when the special position saucer is enabled...
	 */
	public void releaseFrozenBall()
    {
		// Does nothing unless the trap switch shows a ball. Otherwise the trough gets the ball
		// back as active before the post drops.
		if(game.getSwitchState("right_trap_ball") == 0)
        {
			game.display.Text("FREEZER: No freezer ball to release");
			return;
        }
		game.display.Text("FREEZER: Releasing ball...");
		frozenBall = false;
		game.trough.lockedToActive(1, "FREEZER");


		this.freezer_post_down();
    }
    

	/*
	 * evt_MBover
	 * when multiball ends, clear out the ball from the freezer
	 */
	public bool evt_MBover()
    {
		// When freezerRespondToMBover is false, the freezer state survives the multiball end.
		if(!freezerRespondToMBover)
        {
			return true;
        }
		freezerLoadLit = false;
		shatz = false;
		//for more safety...
		freezeSwitch[0]=0;
		freezeSwitch[1]=0;
		freezeSwitch[2]=0;

		if(frozenBall)
        {
			this.frozenBall = false;
			this.freezer_post_down();
		}

		this.update_lamps();
		return true;
    }

	/// <summary>
	/// clearCheck stays set until freezerCheck confirms the lock is empty, which keeps
	/// sw_right_trap_ball_active from relocking the departing ball.
	/// </summary>
	public bool freezer_post_down(double checkAfterSeconds = 1d)
    {
		coilControl.coils["right_stop_post"].pulse(-1);
		this.game.ballsavemode.riskyBallSaveTime(3);
		clearCheck = true;
		delaySystem.delay("freezerCheck",Name, checkAfterSeconds, () => {
			freezerCheck();
		});
		return true;
    }

	public void freezerCheck()
    {

		//if it's still not dumping, gotta retry
		if(game.getSwitchState("right_trap_ball_preload") == 1 || game.getSwitchState("right_trap_ball") == 1)
        {
			clearTries++;
			if (clearTries == 5)
            {
				game.errorLogger("Freezer not dumping, check coil post and switches");
				clearCheck = false;
				clearTries = 0;
				return;
            }
			game.display.Text("Freezer still loaded, re-trying...");
			freezer_post_down();
			return;
        }
		//otherwise we gots it.
		clearCheck = false;
    }
	
	/*
	 * checkForTargetsGeneric
	 */
	public void checkForTargetsGeneric(int which, int points)
    {
		// Pam Switch Increase
		int[,] positions = new int[3,2]{ { 964, 440 }, { 873, 281 }, { 964, 32 } };
		// Counts targets marked 10. When all three are built, the player's PAM increase grows by
		// 1100 (for example 1100 becomes 2200), the targets blink, and the marks clear after two
		// seconds.
		int targetsBuilt = 0;
		for(int i=0;i<3;i++)
        {
			if(freezeSwitch[i] == 10)
            {
				targetsBuilt++;
            }
        }

		if(targetsBuilt == 3)
        {
			game.players[playerIndex].pamSwitchIncrease += 1100;

			if (!game.logicMode.standupMaskSwitch && game.display.videoSplash("freezerShotsCollected", 90))
			{
				// Split to three tracks of text. Coloring somethings
				game.display.splashTextChunky("pambuildA", game.TCMyellow, game.TCMblack, 0, 12, "PAM VALUE", 443, 176, 0, 0, 1999, "center", -5);
				game.display.splashTextChunky("pambuildB", game.TCMoffwhite, game.TCMblack, 0, 17, "ADVANCED", 443, 360, 0, 0, 1999, "center", -5);
				game.display.addAnimatedText(new textAnimate(game, "pambuildB", "chunky", 443, 360, 4, 4, "shake", "single"), "splash");
				game.display.splashTextChunky("pambuildC", game.TCMyellow, game.TCMblack, 0, 13, game.convertScore(game.players[playerIndex].pamSwitchIncrease), 443, 529, 4, 0, 1999, "center", -5);

			}

			for(int i=0;i < 3;i++)
            {

				pinAPI.blinkLight("right_target_"+(i+1), game.arrowColorBuild, 1);

			}
			
			delaySystem.delay("saveLightsOut", Name, 2, () => {
				freezerLightsClear();
			});

        }
        else
        {
			// Shows an arrow for each built target, with the target just hit drawn at blur 4.
			if (!game.logicMode.standupMaskSwitch && game.display.videoSplash("freezerShotBuild", 80))
			{
				for (int i = 0; i < 3; i++)
				{
					int getBlur = 0;
					if (which == i)
					{
						// which switch was hit
						getBlur = 4;
					}
					if (freezeSwitch[i] == 10)
					{

						game.display.splashImage("build_arrow_" + i, positions[i, 0], positions[i, 1], -5, 0, 0, ushort.MaxValue, getBlur);
					}
				}
			}
		}
		// The target's points are added whether or not the set is complete.
		game.addScore(points);
    }

	public int getPamSwitchIncrease()
    {
		return game.players[playerIndex].pamSwitchIncrease;
    }

	public void checkForLaneSave(int which, int points)
    {
		// Super Lane shot
		int[,] positions = new int[3, 2] { { 964, 440 }, { 873, 281 }, { 964, 32 } };
		// Counts targets marked 1. A full set grants the outlane save and switches to the build
		// stage; shatz doubles the points, so a shatzed bottom completion pays 300000.
		int targetsLit = 0;
		for (int i = 0; i < 3; i++)
		{
			if (freezeSwitch[i] == 1)
			{
				targetsLit++;
			}
		}
		if (targetsLit == 3)
		{
			if(shatz)
            {
				points *= 2;
            }
			if (!game.logicMode.standupMaskSwitch)
			{
				game.display.videoSplash("laneSaveCollected", 100);
			}

			audioHelper.playSFX("freezer_lane_complete");
			for (int i = 0; i < 3; i++)
			{

				pinAPI.blinkLight("right_target_" + (i + 1), game.arrowColorJackpot, 1);

			}
			delaySystem.delay("saveLightsOut", Name, 2, () => {
				freezerLightsClear();
			});
			game.rolloverMode.outlaneSave = true;
			// Need to paint
			game.rolloverMode.paintRollovers();


			laneSaveEnable = false;
			buildValueEnable = true;
		}
        else
        {
			// Shows arrows for the targets marked so far, with the one just hit blurred.
			if (!game.logicMode.standupMaskSwitch && game.display.videoSplash("laneSaveBuild", 80))
			{
				for (int i = 0; i < 3; i++)
				{
					int getBlur = 0;
					if (which == i)
					{
						// which switch was hit
						getBlur = 4;
					}
					if (freezeSwitch[i] != 0)
					{

						game.display.splashImage("freeze_arrow_" + i, positions[i, 0], positions[i, 1], -5, 0, 0, ushort.MaxValue, getBlur);
					}
				}
			}
		}
		game.addScore(points);
	}

	public void freezerLightsClear()
    {
		for(int i=0;i<3;i++)
        {
			freezeSwitch[i] = 0;
		}
		update_lamps();
	}

	/*
	 * Lit for a shot
	 * Active, start flashing rapidly
	 * Else, unlit
	 */
	public override bool update_lamps()
    {
		if(targetAltUse)
        {
			// Restarts the alternate-paint countdown from the midpoint after every normal repaint.
			targetAltTimer = 50;
        }
		// Priority for the lock insert: a fast yellow blink while the door moves for an advance,
		// then a blink in the lock colour when lit, then a dim colour while a ball is held, and
		// otherwise off.
		if(freezerMovingForAdvance)
        {
			
			pinAPI.blinkLight("right_flipper_sneak", game.TCMyellow, 1, 1);
        }
        else
        {
			if (freezerLoadLit)
			{
				pinAPI.blinkLight("right_flipper_sneak", freezerColor, 4, 1);

			}
			else if (frozenBall)
			{
				game.logicMode.dimModeProgress("right_flipper_sneak", freezerColor);
			}
			else
			{
				pinAPI.led_disable("right_flipper_sneak");
			}
        }

		// While the two-second saveLightsOut delay runs, the target LEDs are left alone so the
		// completion blink is not painted over.
		if(delaySystem.getRemainingTime("saveLightsOut",Name) > 0)
        {
			return true;
        }

		// right_target_1 through 3 read freezeSwitch[0] through [2], so right_target_1 is the
		// bottom target.
		if(laneSaveEnable)
        {
			for(int i=1; i<4;i++)
            {
				if(freezeSwitch[i-1] == 1)
                {
					pinAPI.led_color("right_target_"+i, game.arrowColorJackpot);
				}
                else
                {
					pinAPI.led_disable("right_target_"+i);
                }
            }
        }
        else
        {
			if(buildValueEnable)
            {
				for (int i = 1; i < 4; i++)
				{
					if (freezeSwitch[i - 1] == 10)
					{
						pinAPI.led_color("right_target_" + i, game.arrowColorBuild);
					}
					else
					{
						pinAPI.led_disable("right_target_" + i);
					}
				}
			}
            else
            {
				for (int i = 1; i < 4; i++)
				{
					
					pinAPI.led_disable("right_target_"+i);
				}
			}


		}

		return true;
    }
}
