/*
 * Runs the Hitchhiker mode as a chain of phases held in hitchPhase: flag down a roving ride on lit
 * shots (1), advance the ride on white shots until a final soft-lock shot holds the ball (10),
 * wait for a shutdown and shaker show (15), then a multiball where red and magenta shots score
 * jackpots (20). mode_tick drives the per-second countdown and, in phase 1, the roving car shots,
 * while arrow callbacks and evt_ handlers move the phase forward. Timers from delaySystem, keyed
 * to this mode's Name, sequence videos, music and arrow redraws. Timer run-out, multiball end,
 * ball end and tilt all go through modeWasWon and endHitchhikerMode, which pay totals, update the
 * win count and restore the playfield flags the mode changed.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Random = UnityEngine.Random;
 
public class hitchhikerMode : Mode
{
	private pinballController game;
	public bool modestarted = false;

	/// <summary>
	/// Phase code read by mode_tick, the evt_ handlers and update_display: 0 until the car catch
	/// starts, 1 flag down a ride, 10 ride advance, 15 waiting for the logicMode shutdown, 20
	/// multiball.
	/// </summary>
	public bool leatherfaceHomed = false;
	public int hitchPhase = 0;
	
	/// <summary>
	/// Length of the run of consecutive slots lit as cars in phase 1, set from the win count in
	/// startCarCatch.
	/// </summary>
	public int numberOfCars = 0;
	/// <summary>
	/// First slot of the current car run; moveShots moves it forward by three and wraps it to 1.
	/// </summary>
	private int carSlot = 0;
	/// <summary>
	/// Per-slot state for phase 10: 0 unlit, 10 advance shot, 11 the shot just hit, 20 final
	/// soft-lock shot. It starts with five 0s and five 10s, and 11 is swapped back to 10 before
	/// each redraw, so five advance shots stay lit until the final set replaces them.
	/// </summary>
	public List<byte> vanAdvanceShots = new List<byte>();
	/// <summary>
	/// Maps slot 0-9 to an index in game.arrows; every slot array in this class is indexed by slot,
	/// so slot 5 drives arrow 10 and slot 9 drives arrow 3.
	/// </summary>
	private int[] shotLoc = new int[] { 0, 1, 5, 8, 9, 10, 11, 12, 2, 3 };
	/// <summary>
	/// 1 where a car is lit in phase 1, else 0; hitchCheckCatchRide tests it with the slot of the
	/// shot that was hit.
	/// </summary>
	private int[] carShots = new int[10];
	/// <summary>
	/// Per-slot multiball state: 10 super jackpot, 1 regular jackpot, 0 unlit.
	/// </summary>
	public List<byte> jackpotShots = new List<byte>();
	private int[] rovingShots = new int[5];
	
	/// <summary>
	/// Ticks since the cars last moved; the cars move when it reaches rovingTarget.
	/// </summary>
	public int rovingTimer = 0;
	public int rovingTarget = 0;
	
	public bool timerActive = false;
	/// <summary>
	/// Ticks toward the next second; 50 ticks take one second off secondsCounter.
	/// </summary>
	public int secondsTimer = 0;
	/// <summary>
	/// Starting seconds for phase 1; phase 10 gets one and a half times this.
	/// </summary>
	public int secondsTarget = 0;
	/// <summary>
	/// Seconds left, shown as timer_left and timer_right; whatever remains when a phase ends is
	/// added to speedSecondsBonus.
	/// </summary>
	public int secondsCounter = 0;

	public int promptTimer = 0;
	
	/// <summary>
	/// Advances made in phase 10; the final soft-lock set appears when it reaches carProgressGoal
	/// minus 1.
	/// </summary>
	public int carProgress = 0;
	public int carProgressGoal = 0;
	
	/// <summary>
	/// Base jackpot value; builds, seconds left at multiball start and each collected jackpot all
	/// raise it.
	/// </summary>
	private int hitch_JackpotValue = 500000;
	private string player_name;
	
	private mode_score modeScoreObject;
	private string winStatusString;
	/// <summary>
	/// Set on the first time the mode total passes the stored top score, so the record callout is
	/// made at most once and the new top is saved in endHitchhikerMode.
	/// </summary>
	private bool modeScoreBeatFlag = false;
	private string modeTopName;
	private long modeTopScore;
	private int modeTotalScore = 0;
	
	/// <summary>
	/// Seconds left at the end of phase 1 and of phase 10, summed; sendModeTotals turns them into
	/// the speed bonus.
	/// </summary>
	private int speedSecondsBonus = 0;
	/// <summary>
	/// Sum of jackpot awards before hitchMux; any value above 0 means the mode was won.
	/// </summary>
	private int jackpotsTotal = 0;
	
	/// <summary>
	/// Award for the next ride advance, set in startRideMode and doubled after each advance.
	/// </summary>
	private int rideAdvanceValue = 0;
	private int rideAdvanceVideo = 1;
	private int rideAdvanceVideoMax = 4;
	
	/// <summary>
	/// Turned on by the hitchMusic delay 6 s after start; until then a hit on a car slot counts as
	/// a miss.
	/// </summary>
	private bool carCatchEnable = false;
	
	
	private int shakesLeft = 0;
	
	
	/// <summary>
	/// Multiplier that addModeScore applies to every award; stays 1.0 unless the hitchhiker
	/// character is chosen.
	/// </summary>
	private float hitchMux = 1.0f;
	
	/// <summary>
	/// Slot whose final shot held the ball, read by ejectSoftLocks; 99 matches no case there, so
	/// only the flags are restored.
	/// </summary>
	private int softEjectWhere = 99;

	public hitchhikerMode(pinballController game)
		: base(game, 100, "hitchhikerMode", "game")
	{
		game.modesStartedThisGame += 1;
		this.player_name = "PLAYER " + (game.getCurrentPlayer());
		// Top name and score for this mode feed the status screen and the record check in
		// addModeScore.
		this.modeScoreObject = highscoreHandler.getModeScoreObject("HITCHHIKER");
		(string, long) records = highscoreHandler.getRecordsFromMode(this.modeScoreObject);
		this.modeTopName = records.Item1;
		this.modeTopScore = records.Item2;
		
		this.winStatusString = "TOTAL WINS: " + game.logicMode.hitchhikerWins;
		

		this.game = game;
		this.modestarted = false;

		// The first drawRideArrows call uses this order unshuffled, so the first advance shots are
		// slots 5-9 (arrows 10, 11, 12, 2, 3); later sets are shuffled in nextAdvanceArrowSet.
		this.vanAdvanceShots.Add(0);
		this.vanAdvanceShots.Add(0);
		this.vanAdvanceShots.Add(0);
		this.vanAdvanceShots.Add(0);
		this.vanAdvanceShots.Add(0);
		this.vanAdvanceShots.Add(10);
		this.vanAdvanceShots.Add(10);
		this.vanAdvanceShots.Add(10);
		this.vanAdvanceShots.Add(10);
		this.vanAdvanceShots.Add(10);
		
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice();
		audioHelper.fadeStop();
		
		this.secondsTarget = game.calculateSeconds(40, game.logicMode.hitchhikerWins, 5, 20);
		// Car move interval in ticks falls by 20 per win, with a floor of 300: 3 wins give 440, 10
		// or more give 300.
		this.rovingTarget = 500 - ((this.game.logicMode.hitchhikerWins) * 20);
		if (this.rovingTarget < 300) {this.rovingTarget = 300;}
		
		
		this.modeTotalScore = 0;

		// Grinder, progress and selection are held off for the whole mode; endHitchhikerMode turns
		// progress and selection back on and settles the grinder.
		this.game.logicMode.grinderDisable();
		game.logicMode.progressDisable();
		game.logicMode.pauseSelection();
		
	      
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

		this.game.logicMode.update_lamps();
		this.update_lamps();
		
		this.game.doorMode.changeDoor("open", true);
		
		
		game.display.videoSplash("hitchModeStart",100,.25,false,true);
		audioHelper.playVoice("hitchModeStart");
		
		
		// Character bonus adds 30% per win plus one: with 1 win the bonus is 0.6, hitchMux is 1.6
		// and the text reads +60%.
		if (game.logicMode.getCharacter() == "hitchhiker") {
			float bonus = 0.30f * (game.logicMode.hitchhikerWins + 1);
			this.hitchMux = 1.0f + bonus;
			int percent = (int) (bonus * 100);
			game.display.splashTextChunky("hitchBonusA", this.game.TCMyellow, this.game.TCMblack, 0, 8, "HITCHHIKER", 640, 540, 0, 3.0, 1999, "center");
			StringBuilder percentText = new StringBuilder(percent.ToString());
			percentText.Append("%");
			game.display.splashTextChunky("hitchBonusB", this.game.TCMyellow, this.game.TCMblack, 0, 8, "CHARACTER BONUS: +" + percentText, 640, 630, 4, 3.0, 1999, "center");
			game.basegamemode.changeScoreModifier("HITCHHIKER BONUS " + percentText);
			
		}
		
		
		this.game.doorMode.rearScoopTimer(9.0, true, true);
		game.doorMode.doorScoopAutoKick = true;
		
		// These delays run in time order: music and carCatchEnable at 6 s, startCarCatch at 7 s,
		// then the top-score slice and first display at 8 s.
		delaySystem.delay("first_video", this.Name, 8.0f, () => 
		{ 
			game.combomode.showTopModeScoreSlice(this.modeScoreObject.modeName, this.modeTopName, this.modeTopScore);
			this.update_display();
		});
		
		delaySystem.delay("hitchMusic", this.Name, 6.0f, () =>  {audioHelper.playMusicChannel("hitch_env_m", 1.0f, 1.0f, true); this.carCatchEnable = true;});
    
		this.hitchPhase = 0;
		pinAPI.led_color("door_mode_square", game.arrowColorModeActive, 1, true);
		
		this.carProgress = 0;
		// Advances needed: 4 with no wins, 6 with 2 wins.
		this.carProgressGoal = 4 + game.logicMode.hitchhikerWins;
		
		rgbMode.setFade("topper",10,true, game.kitOff, game.kitWhite);
		rgbMode.setAll("speakers", game.kitOff);
      
		delaySystem.delay("kickoutRearRightVUK2", this.Name, 7.0f, () =>  this.startCarCatch(0));
		
		
		this.updateHitchInfoPhase1();
		
	}
	
	/// <summary>
	/// Called once per tick. In phases 1 and 10 it takes one second off secondsCounter every 50
	/// ticks while timerActive, game.countSeconds and game.flipperAllowCounter all hold. The count
	/// shows 0 for one full second and ends the mode when it reaches -1, through checkWinCondition.
	/// </summary>
	public override void mode_tick()
	{
		if (this.hitchPhase == 1)
		{
			this.rovingTimer += 1;
			// The pass sound runs 50 ticks ahead of the move: with rovingTarget 460 the sound
			// plays at 410 and the cars move at 460.
			if (this.rovingTimer == this.rovingTarget -50) {this.carPassSound();}
			if (this.rovingTimer == this.rovingTarget) {this.moveShots();}
			if (this.timerActive && this.game.countSeconds && this.game.flipperAllowCounter)
			{
			this.secondsTimer += 1;
				if (secondsTimer == 50)
				{
				this.secondsTimer = 0 ;
				  this.secondsCounter -= 1;
				  if (this.secondsCounter == -1)
				  {
				    this.checkWinCondition();
				    // Return at once because checkWinCondition has already ended the mode.
				    return;
				  }
				  audioHelper.countdown(this.secondsCounter);
				  this.updateTimerText();
				}
			}

		} else if (this.hitchPhase == 10) {
			// Same countdown as phase 1, without roving cars; phases 15 and 20 have no timer.
			if (this.timerActive && this.game.countSeconds && this.game.flipperAllowCounter)
			{
			this.secondsTimer += 1;
				if (secondsTimer == 50)
				{
				this.secondsTimer = 0 ;
				  this.secondsCounter -= 1;
				  if (this.secondsCounter == -1)
				  {
				    this.checkWinCondition();
				    return;
				  }
				  audioHelper.countdown(this.secondsCounter);
				  this.updateTimerText();
				}
			}
		}
	}

	 /// <summary>
	 /// Phase 1 status screen; evt_refresh_status_screen also shows it during phase 10.
	 /// </summary>
	 public void updateHitchInfoPhase1()
	 {
		 game.statusmode.clearInfoScreens();
					 
		 game.statusmode.addInfoScreen("HITCHHIKER", this.winStatusString);
		  
		 game.statusmode.addInfoDetail(1, "WHITE SHOTS ADVANCE MODE", 2, 0);
		 game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(this.modeTotalScore), 0, 0);
		 game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(this.player_name, this.modeTopName), game.convertScore(this.modeTopScore), 0, 0);
	 }

	 /// <summary>
	 /// Multiball status screen, shown during phase 20.
	 /// </summary>
	 public void updateHitchInfoPhase2()
	 {
		 game.statusmode.clearInfoScreens();
					 
		 game.statusmode.addInfoScreen("HITCHHIKER", this.winStatusString);
		  
		 game.statusmode.addInfoDetail(0, "RED: SCORE JACKPOTS", 1, 0);
		 game.statusmode.addInfoDetail(1, "MAGENTA: SCORE SUPERS", 1, 0);
		 game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(this.modeTotalScore), 0, 0);
		 game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(this.player_name, this.modeTopName), game.convertScore(this.modeTopScore), 0, 0);
	 }

  /// <summary>
  /// Plays a car pass sound with a matching light show and speaker flash, then queues a spoken
  /// pickup prompt.
  /// </summary>
  public void carPassSound()
  {
		int seedA = Random.Range(0,10);
		var playSound = new StringBuilder();
		
		// Random.Range with int bounds excludes the top, so seedA is 0-9 and 6 of 10 values pick
		// left-to-right.
		if (seedA < 6) 
		{
			playSound.Append("passLtR_");
			game.lightShows.passLtR.play(2, false);
		} else 
		{
			playSound.Append("passRtL_");
			game.lightShows.passRtL.play(2, false);
		}

		delaySystem.delay("speakerPass", this.Name, 0.5f, () => {
			  rgbMode.runShow(48,false,true,true,true,true);
			});

			
		delaySystem.delay("speakerPassOff", this.Name, 1.7f, () => {
			  rgbMode.setAll("speakers", game.kitOff);
			});
			
		int seedB = Random.Range(0,4);
		if (seedB > 3) {seedB=3;}
		// Completes the sound name, for example "passRtL_2".
		playSound.Append(seedB.ToString());
		audioHelper.playSFX(playSound.ToString(), -1, false, 1.0f, 0.5f);
   
		// The pickup prompt is skipped once fewer than 11 seconds remain while countdown voice is
		// enabled.
		if (game.countdownVoiceEnable && this.secondsCounter < 11) {return;}
 
		delaySystem.delay("pickup_prompt", this.Name, 1.5f, () => audioHelper.speechRange("find_ride_",8));
	}
  
  
/// <summary>
/// Clears all car slots and handlers, re-arms the jackpot-build shots, then lights a new run of
/// numberOfCars consecutive slots.
/// </summary>
public void moveShots()
{
	this.rovingTimer = 0;
	
	for (int i = 0; i < 10; i++) {
		this.game.arrows[shotLoc[i]].modeHandlerOff(true);

		//clear carshots
		this.carShots[i] = 0;
	}

	//jackpots
	this.game.arrows[0].modeHandler(this.game.arrowColorBuild, "blinking", 2, (p0,p1,p2) => this.hitchJackpotBuild());
	this.game.arrows[3].modeHandler(this.game.arrowColorBuild, "blinking", 2, (p0,p1,p2) => this.hitchJackpotBuild());

	// Net step is three slots, wrapping to 1 past 8: 4 becomes 7, 7 becomes 1.
	this.carSlot += 2;
	if (++this.carSlot > 8) {this.carSlot = 1;}
	
	int idx = this.carSlot;
	// The run wraps past slot 9 to slot 0, so carSlot 8 with 3 cars lights slots 8, 9 and 0; on
	// slots 0 and 9 the car handler is set after the build handler on the same arrow.
	for (int i = 0; i < this.numberOfCars; i++)
	{
		this.carShots[idx] = 1;
		//PICK UP RIDE
		this.game.arrows[shotLoc[idx]].modeHandler(this.game.arrowColorModeActive, "blinking", 4, (p0,p1,p2) => this.hitchCheckCatchRide(p0), false, idx);

		idx += 1;
		if (idx > 9) {idx = 0;}
	}
	
	
}


/// <summary>
/// Zeroing secondsTimer makes the first second after a reset last the full 50 ticks.
/// </summary>
public	void resetTimer(int howManySeconds)
  {
		this.secondsTimer = 0;
		this.secondsCounter = howManySeconds;
  }


/// <summary>
/// Plays rampToWhat on the ambience channel with music ducked to game.musicMixLevel, and brings
/// music back to full after howLong seconds.
/// </summary>
public void musicRamp(string rampToWhat, double howLong)
{
	audioHelper.playAmbienceChannel(rampToWhat, 1.0f, 1.0f, false);
	audioHelper.fadeMusicChannelTo(this.game.musicMixLevel, 1.0f);

	delaySystem.delay("resumeGrandpaMusic", this.Name, howLong, () =>
	{
		audioHelper.fadeAmbienceChannelOut(1.0f);
		audioHelper.fadeMusicChannelTo(1.0f, 1.0f);
	
	});

}


  /// <summary>
  /// Only acts in phase 1. A hit on a lit car slot after carCatchEnable starts the ride phase; any
  /// other hit on these handlers plays the miss sound and voice.
  /// </summary>
  public void hitchCheckCatchRide(int whichShot)
  {
	if (this.hitchPhase != 1) {return;}
	if (this.carShots[whichShot] == 1 && this.carCatchEnable) 
	{
		startRideMode();
		return;
	}
	
		audioHelper.playSFX("wrong_path", -1, false, 1.0f, 0.5f);
    audioHelper.speechRange("ride_miss_", 5);
	
  }


 /// <summary>
 /// Only acts in phase 10: a 10 slot advances the ride, an 11 slot scores a flat 15100 before
 /// hitchMux, and 0 or 20 slots do nothing here.
 /// </summary>
 public void hitchCheckAdvanceRide(int whichShot)
 {
	if (this.hitchPhase != 10) {return;}
	
	switch (this.vanAdvanceShots[whichShot]) 
	{
	case 11:
	    //jackpot shots
	    this.addModeScore(15100, 0, true);
	  break;
  
  case 10:
	    //advance shots
	    this.advanceVanShot(whichShot);
	  break;
	}
 }


	/// <summary>
	/// This and the next three handlers end the ride phase when their device is hit while its slot
	/// is 20. All four slots become 20 together in nextAdvanceArrowSet; softEjectWhere records
	/// which device holds the ball for ejectSoftLocks.
	/// </summary>
	public bool evt_grindDiverted()
	{
		if (this.hitchPhase != 10) {return true;}
		if (this.vanAdvanceShots[1] == 20) {game.display.Text("HITCH: Soft lock arrow index 1"); softEjectWhere = 1; shutdown();}
	return true;
	}

		public bool evt_left_middle_scoop_on_VUK()
	{
		if (this.hitchPhase != 10) {return true;}
		if (this.vanAdvanceShots[2] == 20) {game.display.Text("HITCH: Soft lock MIDDLE SCOOP"); game.bbqMode.targetUp();softEjectWhere = 2; shutdown();}
		return true;
	}

		public bool evt_mode_door_scoop()
	{
		if (this.hitchPhase != 10) {return true;}
		if (this.vanAdvanceShots[5] == 20) {game.display.Text("HITCH: Soft lock DOOR SCOOP"); softEjectWhere = 5; shutdown();}
		return true;
	}

		public bool evt_rightVUKfull()
	{
		if (this.hitchPhase != 10) {return true;}
		if (this.vanAdvanceShots[9] == 20) {game.display.Text("HITCH: Soft lock REAR VUK"); softEjectWhere = 9; shutdown();}
		return true;
	}
	
	/// <summary>
	/// Runs 1 s into multiball to release the ball held in the soft lock, then undoes the lock
	/// settings from nextAdvanceArrowSet; the flag resets match those in endHitchhikerMode.
	/// </summary>
	public void ejectSoftLocks()
	{
		switch(softEjectWhere)
		{
			case 1:
			this.game.logicMode.dumpGrinder(false);
			break;
			case 2:
			this.game.logicMode.eject_scoop_middle();
			break;
			case 3:
			break;
			case 4:
			break;
			case 5:
			this.game.doorMode.eject_scoop_rear();
			break;
			case 9:
			this.game.hookLockMode.kickVUKforHookLock();
			break;
		}
		// These run for every softEjectWhere value, including 3, 4 and 99, which eject nothing.
		game.logicMode.dropLock = false;
		this.game.bbqMode.targetUpSuppress = false;
		this.game.doorMode.doorScoopAutoKick = true;
		this.game.logicMode.grinderDiverterEnable = false;
		this.game.logicMode.back_right_VUK_disable = false;
		this.game.hookLockMode.lockRightVUKlocked = false;
  
		this.game.hookLockMode.disableVUKlock();
	
		// Grinder comes back on for the multiball, where evt_grinder_tick scores its ticks.
		this.game.logicMode.grinderEnableTicks(20);
		
		this.game.logicMode.grinderEnable(0, true, true, true, new UnityEngine.Color32(255, 255, 0, 255), true);
		
		// Tilt suppression is cleared 1 s after the eject.
		delaySystem.delay("tiltRevert", this.Name, 1.0f, ()=> 
		{
		this.game.tiltmode.setTiltSuppress(false);
		});
		
	}




  /// <summary>
  /// Marks the hit slot 11, blanks all arrows except a temporary flash on that shot, scores
  /// rideAdvanceValue and shows progress, then redraws the next set after 1.1 s.
  /// </summary>
  public void advanceVanShot(int whichShot)
  {
    this.vanAdvanceShots[whichShot] = 11;
    rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
    for (int i = 0; i < 10; i ++)
    {
      this.game.arrows[shotLoc[i]].modeHandlerOff(true);
    }
		
    this.game.arrows[shotLoc[whichShot]].modeTemp(255,255,255, "blinking", 1, 20);

    // Progress counts only here, so each advance is one step toward carProgressGoal.
    this.carProgress += 1;
		var videoFX = new StringBuilder("hitchRideAdvance");
		videoFX.Append(rideAdvanceVideo);
		game.display.videoSplash(videoFX.ToString(),100,0,false,true);
		
		//also see dis_hitchRideB
		this.addModeScore(this.rideAdvanceValue, .3, true);
		
		 
		 StringBuilder rideText = new StringBuilder("RIDE ADVANCE " + this.carProgress + "/" + this.carProgressGoal);
    this.game.display.splashTextChunky("ride", this.game.TCMoffwhite, this.game.TCMblack, 0, 15,rideText.ToString(), 620, 400, 0, 0, 1999, "center"); 
    this.game.display.addAnimatedText(new textAnimate(this.game, "ride", "chunky", 620, 400, 660, 400, "move", "single"), "splash").setMoveSpeed(0.26f);
    
	StringBuilder rideValueText = new StringBuilder(this.game.convertScore(this.rideAdvanceValue));
    this.game.display.splashTextChunky("ridevalue", this.game.TCMyellow, this.game.TCMblack, 0, 18, rideValueText.ToString(), 640, 570, 2, 0, 1999, "center"); 
    this.game.display.addAnimatedText(new textAnimate(this.game, "ridevalue", "chunky", 640, 570, 5, 100, "zoom", "single"), "splash").setScaleTime(0.4, false);
		
		
		audioHelper.playSFX("car_advance", -1, false, 1.0f, 0.5f);
    delaySystem.delay("vanMoveVoiceDelay", this.Name, 1.0f, () => audioHelper.speechRange("ride_random_",9));
		

    // Advance videos cycle 1, 2, 3, 4, 1.
    this.rideAdvanceVideo += 1;
    if (this.rideAdvanceVideo > this.rideAdvanceVideoMax) 
	{
		this.rideAdvanceVideo = 1;
	}
    
	
	audioHelper.playAmbienceChannel("hitch_ramp_1", .75f, .5f, false);
	audioHelper.fadeMusicChannelTo(.5f, .75f);

	delaySystem.delay("resumeMusic", this.Name, 3, () =>
	{
		audioHelper.fadeAmbienceChannelOut(2f);
		audioHelper.fadeMusicChannelTo(1.0f, 2f);
	
	});	
    
    
    // Example: 400000 becomes 800000 and then 1600000; update_display shows the new value 0.5 s
    // later.
    this.rideAdvanceValue = this.rideAdvanceValue * 2;
	delaySystem.delay("newValueShow", this.Name, .5, ()=>this.update_display());
    // Between this advance and the redraw all handlers are off, so hits in that 1.1 s are not
    // counted.
    delaySystem.delay("nextAdvanceArrowSet", this.Name, 1.1, ()=>this.nextAdvanceArrowSet());
  }


  /// <summary>
  /// Turns the hit slot back into an advance shot, then either shuffles and redraws the advance set
  /// or, one step short of the goal, replaces it with the four final soft-lock shots.
  /// </summary>
  public void nextAdvanceArrowSet()
  {

    this.swapShotStates(11, 10);
    // With goal 4 this branch runs right after the third advance, so the fourth step is made by
    // hitting a final shot.
    if (this.carProgress == this.carProgressGoal - 1)
    {
      for (int i = 0; i < 10;i++)
      {
        this.vanAdvanceShots[i] = 0;
      }
	  
	  game.display.Text("HITCH FINAL 4 SPAWN");
	  
      // Slots 1, 2, 5 and 9 drive arrows 1, 5, 10 and 3, and match the devices checked by
      // evt_grindDiverted, evt_left_middle_scoop_on_VUK, evt_mode_door_scoop and evt_rightVUKfull.
      this.vanAdvanceShots[1] = 20;
      this.vanAdvanceShots[2] = 20;
      this.vanAdvanceShots[5] = 20;
      this.vanAdvanceShots[9] = 20;
      
		// These settings let the four devices hold the ball instead of returning it;
		// ejectSoftLocks or endHitchhikerMode undoes them.
		game.hookLockMode.hookLockPause(true);
		game.hookLockMode.captiveBallHookAdvance(false);
      game.doorMode.doorScoopAutoKick = false;
      game.logicMode.grinderDiverterEnable = true;
      game.hookLockMode.enableVUKlock();
      game.bbqMode.targetDown();
      game.bbqMode.targetUpSuppress = true;
      game.logicMode.dropLock = true;
      this.drawFinalRideArrows();
      
      return;
    }
	
	// Shuffling happens before drawing, so the five advance shots land on different slots each
	// round.
	this.vanAdvanceShots.Shuffle();
    this.drawRideArrows();
  }

  /// <summary>
  /// Replaces every slot in fromState with toState; the count of slots in each state is otherwise
  /// unchanged.
  /// </summary>
  public void swapShotStates(byte fromState, byte toState)
  {
   //swap out current state for next state where ever they are 
    for (int i =0; i < 10; i++)
    {
      if (this.vanAdvanceShots[i] == fromState) 
	  {
		  this.vanAdvanceShots[i] = toState;
	  }
    }
  }


  /// <summary>
  /// Turns every arrow off and lights each slot by state: 10 pulsing with a handler, 11 solid with
  /// no handler, 20 blinking with a handler; 0 slots stay off.
  /// </summary>
  public void drawRideArrows()
  {
    for (int i = 0;  i < 10;  i++)
    {
				this.game.arrows[shotLoc[i]].modeHandlerOff(true);
				switch (this.vanAdvanceShots[i])
				{
					case 10:
						this.game.arrows[this.shotLoc[i]].modeHandler(this.game.arrowColorModeActive, "pulsing", 1, (p0,p1,p2) => this.hitchCheckAdvanceRide(p0), false, i);
					break;
					case 11:
						this.game.arrows[this.shotLoc[i]].modeSet(this, this.game.arrowColorModeActive, "solid", 1);
					break;
					case 20:
						this.game.arrows[this.shotLoc[i]].modeHandler(this.game.arrowColorModeActive, "blinking", 1, (p0,p1,p2) => this.hitchCheckAdvanceRide(p0), false, i);
					break;
				}
    }
  }
  
  /// <summary>
  /// Same colours as drawRideArrows but sets lights only, with no handlers, so the final shots are
  /// detected by the evt_ device handlers rather than by arrow callbacks.
  /// </summary>
  public void drawFinalRideArrows()
  {
    for (int i = 0;  i < 10;  i++)
    {
				this.game.arrows[shotLoc[i]].modeHandlerOff(true);
				switch (this.vanAdvanceShots[i])
				{
					case 10:
						this.game.arrows[this.shotLoc[i]].modeSet(this, this.game.arrowColorModeActive, "pulsing", 1);
					break;
					case 11:
						this.game.arrows[this.shotLoc[i]].modeSet(this, this.game.arrowColorModeActive, "solid", 1);
					break;
					case 20:
						this.game.arrows[this.shotLoc[i]].modeSet(this, this.game.arrowColorModeActive, "blinking", 1);
					break;
				}
    }

  }
  
  
  
  /// <summary>
  /// Enters phase 1 with a car count from the win count and starts the phase timer; the cars are
  /// drawn by moveShots on the next tick.
  /// </summary>
  public void startCarCatch(int type)
  {
    this.hitchPhase = 1;
	
	// 4 cars with no wins, 2 with 2 wins, never fewer than 1.
	this.numberOfCars = 4 - game.logicMode.hitchhikerWins;
	if (this.numberOfCars < 1) {this.numberOfCars = 1;}

	
    for (int i = 0; i < 10; i++) {this.carShots[i] = 0;}
	
    // Int Random.Range gives 0-4; carSlot then moves on by one after idx takes the old value.
    this.carSlot = Random.Range(0, 5);
    int idx = this.carSlot++;
    for (int i = 0; i < this.numberOfCars; i++)
    {
      this.carShots[idx] = 1;

      idx += 1;
	if (idx > 9) {idx = 0;}
    }
	
    // Putting the timer one tick short makes mode_tick call moveShots on the next tick, which
    // clears carShots and draws the first run.
    this.rovingTimer = this.rovingTarget - 1;
    
	this.resetTimer(this.secondsTarget);
    this.timerActive = true;
	
	this.update_display();
	
	
  }


  /// <summary>
  /// Switches from phase 1 to phase 10: stops the timer, banks its seconds for the speed bonus,
  /// sets the ride advance value from them and draws the advance shots after 2 s.
  /// </summary>
  public void startRideMode()
  {
	
	delaySystem.cancel_delayed("nextCarSound", this.Name);
	
	audioHelper.playSFX("horn", -1, false, 1.0f, 0.5f);
	
    this.timerActive = false;
    
    
    //calculate speed bonus for contests
    this.speedSecondsBonus += this.secondsCounter;
	
	
	for (int i = 0; i < 10; i ++)
	{
		this.game.arrows[shotLoc[i]].modeHandlerOff(true);
	}

    this.hitchPhase = 10;


    // Shown as the hitched value: 250000 with no wins, 500000 with 1 win.
    int hitchedValue = 250000* (1 + game.logicMode.hitchhikerWins);
	
	musicRamp ("hitch_ramp_4", 10);
	game.display.videoSplash("hitchRideHitched",100,0, false, true);
    
    this.game.display.splashTextChunky("hitchRideHitched", this.game.TCMoffwhite, this.game.TCMblack, 0, 12, "RIDE HITCHED!", 640, 100, 0, 0, 1999, "center");
    
    this.game.display.splashTextChunky("splashJackpot", this.game.TCMoffwhite, this.game.TCMblack, 0, 14, this.game.convertScore(hitchedValue), 640, 250, 4, 0, 1999, "center"); 
    this.game.display.addAnimatedText(new textAnimate(this.game, "splashJackpot", "chunky", 640, 250, 4, 4, "shake", "single"), "base");
	
	
    //compute ride advance value
    this.rideAdvanceValue = 150000 + this.secondsCounter * 10000 ;
    StringBuilder advanceValueText = new StringBuilder("RIDE ADVANCE VALUE: ");
    advanceValueText.Append(this.game.convertScore(this.rideAdvanceValue));
    
    this.game.display.splashTextChunky("RIDE ADVANCE VALUEX", this.game.TCMyellow, this.game.TCMblack, 0, 8, advanceValueText.ToString(), 640, 430, 0, 0, 1999, "center");
    
    
    audioHelper.speechRange("pickup_",7);

    StringBuilder speedBonusText = new StringBuilder("SPEED BONUS NOW: ");
    speedBonusText.Append(this.speedSecondsBonus);
    if (this.speedSecondsBonus == 1) {speedBonusText.Append(" SECOND");}
    else {speedBonusText.Append(" SECONDS");}
    this.game.display.splashTextChunky("timebonus1", this.game.TCMyellow, this.game.TCMblack, 0, 7, speedBonusText.ToString(), 640, 523, 0, 0, 1999, "center");
	
	// Arrows appear at 2 s, the display at 4.5 s, and the countdown resumes with the road light
	// show at 5 s.
	delaySystem.delay("startRideA", this.Name, 4.5f, () => this.update_display());
	delaySystem.delay("startRideB", this.Name, 5.0f, ()=>
	{
      this.game.lightShows.roadLines_slow.play(2, true);
      this.timerActive = true;
	});
    delaySystem.delay("startRideArrows", this.Name, 2.0f, ()=>this.drawRideArrows());
	
    // Phase 10 gets one and a half times secondsTarget with integer division: 40 gives 60, 41
    // gives 61.
    this.resetTimer(this.secondsTarget + (this.secondsTarget / 2));
	
    this.game.doorMode.doorScoopAutoKick = true;
	this.promptTimer = 5;
    
    rgbMode.setFade("topper",20,true, this.game.kitOff, this.game.kitWhite);
    rgbMode.runShow(49, true, false, true, true, true);
  }
  
  
  //***************************************************************
  //*************** END OF RIDE PHASE ***************************
  //***************************************************************
  
public void shutdown()
{
	// Phase 15 tells evt_shutdown_complete to start the multiball show; cancelling this mode's
	// delays drops pending redraws and voice cues from phase 10.
	this.hitchPhase = 15;
	
	delaySystem.cancel_delayed_mode(this.Name);
	
	game.logicMode.shutdown_start("hitchShutdown");
}

public bool evt_leatherface_homed()
{
	return true;
}


public bool evt_shutdown_complete()
{
	// Only reacts to the shutdown this mode began.
	if (this.hitchPhase != 15) {return true;}
	hitchMBpreShow();
	return true;
}

/// <summary>
/// Plays the multiball intro with three shakes at 0.4 s, 1.9 s and 3.4 s, and starts the multiball
/// at 4.6 s.
/// </summary>
public void hitchMBpreShow()
{
	this.timerActive = false;
	game.display.videoSplash("hitchMBstartNew",100,0, false, true);
	audioHelper.playSFX("hitchMBstartNew", -1, false, 1.0f, 0.5f);

	this.shakesLeft = 1;
	delaySystem.delay("hitchShakeIt", this.Name, 0.4f, () =>  this.shakeIt());
	delaySystem.delay("hitchShakeItY", this.Name, 4.6f, () =>  this.startHitchMultiball());
}

public void shakeIt()
{
	this.game.knockershakermode.shakeItBaby(250,25);
	// shakesLeft runs 1 to 3 here, so gas chase shows 6, 7 and 8 play in turn.
	game.lightShows.gasChaseShows[(this.shakesLeft+5)].play(2, false);
    this.game.doorMode.leatherfaceShowTurn();
    this.shakesLeft += 1;
	
    if (this.shakesLeft < 4) 
    {
	  delaySystem.delay("hitchShakeItX", this.Name, 1.5f, () =>  this.shakeIt());
    }
}


/// <summary>
/// Enters phase 20: banks the phase-10 seconds, raises the jackpot by 10000 per second left, builds
/// and draws the jackpot set, adds a ball, and releases the held ball 1 s later.
/// </summary>
public void startHitchMultiball()
{
	
    this.game.logicMode.apronControl(true);
	this.game.logicMode.giBinaryControl(true);
	
	
	//takes care of stock cab color reset
	rgbMode.setFlash("topper",0,60, this.game.kitWhite);
	rgbMode.setFlash("speakers",0,60, this.game.kitRed);
	
	delaySystem.delay("cabColorResumeXXX", this.Name, 2.0f, () =>  this.hitchMBStockCabColor());
	
	game.knockershakermode.shake_1p5_sec();

	
	
	
    this.timerActive = false;
    this.speedSecondsBonus += this.secondsCounter;
    
    audioHelper.playMusicChannel("mb_2", 2.0f, 1.0f, true);
	
    for (int i = 0; i < 10;i ++) {this.game.arrows[shotLoc[i]].modeOff();}
    //The jackpots will be spawned
    
    
    if (UnityEngine.Random.Range(0,100) == 90) 
	{this.game.display.splashTextChunky("MULTIBALLGO",this.game.TCMred, this.game.TCMblack, 0,16,"MULTIBA", 640, 130, 2, 0, 1999, "center");}
	else {this.game.display.splashTextChunky("MULTIBALLGO",this.game.TCMred, this.game.TCMblack, 0,16,"MULTIBALL", 640, 130, 2, 0, 1999, "center");}
    
    this.game.display.addAnimatedText(new textAnimate(this.game, "MULTIBALLGO", "chunky", 640, 130, 10, 10, "shake", "single"), "splash");
    
	 
	// Example: 20 seconds left raise a 500000 jackpot to 700000.
	this.hitch_JackpotValue += this.secondsCounter * 10000;
	
    StringBuilder speedBonusText = new StringBuilder("SPEED BONUS NOW: ");
    speedBonusText.Append(this.speedSecondsBonus);
    if (this.speedSecondsBonus == 1) {speedBonusText.Append(" SECOND");}
    else {speedBonusText.Append(" SECONDS");}
    this.game.display.splashTextChunky("timebonus1",this.game.TCMyellow, this.game.TCMblack, 0,7, speedBonusText.ToString(), 640, 600, 0, 0, 1999, "center"); 
    
    //How many jackpot shots are available
    this.jackpotShots.Clear();
    this.jackpotShots.Add(10);
    for (int i = 0; i < 9; i++) {this.jackpotShots.Add(0);}
    // With hitchhikerProgress at 99 after a failed try, jackpotCount is clamped to 3, giving 4 red
    // shots and 1 magenta; progress 2 gives 5 red shots.
    int jackpotCount = 6 - game.logicMode.hitchhikerProgress;
    if (jackpotCount < 3) {jackpotCount = 3;}
    for (int i = 0; i < jackpotCount+1; i++) {this.jackpotShots[i+1] = 1;}
    
    delaySystem.delay("hitchSMBstart3", this.Name, 1, () => {
		this.update_display();
		this.game.lightShows.roadLines_fast.play(2, true);
		this.spawnHitchJackpots();
	});

    
    this.game.ballsavemode.startMBsave(this.game.standard_MBsave_time);
    this.game.trough.addMultiballs(1);
	
	
	this.rovingTimer = this.rovingTarget -1;
	//setup for spawnrovers
	this.rovingShots[0] = 0;
	this.rovingShots[1] = 2;
	this.rovingShots[2] = 4;
	this.rovingShots[3] = 6;
	
	this.numberOfCars = 4;
	
	// From here evt_grinder_tick scores, evt_MBover ends the mode, and update_display shows the
	// multiball screens.
	this.hitchPhase = 20;
	
    delaySystem.delay("ejectSoftLocks", this.Name, 1.0, () => this.ejectSoftLocks());
	delaySystem.delay("voiceItHitch", this.Name, 2.5f, () => audioHelper.speechRange("hitch_MB_start_",4));
	
	updateHitchInfoPhase2();
}

public void hitchMBStockCabColor()
{

	rgbMode.setFade("topper",20,true, this.game.kitYellow, this.game.kitWhite);
	rgbMode.setFade("speakers",40,true, game.kitOff, game.kitRed);
}
/// <summary>
/// Turns all arrows off, shuffles jackpotShots and lights each slot: 1 red with a regular callback,
/// 10 magenta with a super callback.
/// </summary>
public void spawnHitchJackpots()
{
    for (int i = 0; i < 10; i++) {this.game.arrows[this.shotLoc[i]].modeHandlerOff(true);}

    this.jackpotShots.Shuffle();
    
    for (int i = 0; i < 10; i++)
    {
      switch (this.jackpotShots[i]) 
      {
				case 1:
					this.game.arrows[shotLoc[i]].modeHandler(this.game.arrowColorJackpot, "blinking", 2, (p0,p1,p2) => this.hitchJackpot(p0, false), false, i);
				break;

				case 10:
					this.game.arrows[shotLoc[i]].modeHandler(this.game.arrowColorSuper, "blinking", 2, (p0,p1,p2) => this.hitchJackpot(p0, true), false, i);
				break;
      }
     }
  }
  

  /// <summary>
  /// Hit callback for the two build shots armed in moveShots: adds 150000 per win plus one, so
  /// 300000 with 1 win, with no phase check.
  /// </summary>
  public void hitchJackpotBuild()
  {
    this.hitch_JackpotValue += 150000 * (1 + game.logicMode.hitchhikerWins);
	
	game.display.videoSplash("hitchBuild",100,0, false, true);
	audioHelper.playSFX("jackpot_build_SFX", -1, false, 1.0f, 0.5f);
	
    this.game.display.splashTextChunky("NewJackpotAX", this.game.TCMoffwhite, this.game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 220, 0, 0, 1999, "center");
    this.game.display.splashTextChunky("NewJackpotBX", this.game.TCMyellow, this.game.TCMblack, 0, 15, this.game.convertScore(this.hitch_JackpotValue), 640, 500, 2, 0, 1999, "center");
  }
  
/// <summary>
/// Scores a jackpot for the hit slot, raises hitch_JackpotValue for the next one, and redraws a
/// reshuffled set after 1 s; all jackpot arrows stay off until then.
/// </summary>
public void hitchJackpot(int whichShot, bool isSuper)
{
	for (int i = 0; i < 10; i ++)
	{
		this.game.arrows[this.shotLoc[i]].modeOff();
	}
		
		//make sure we have a current arrow image for second ball on spawn super
    this.game.arrows[this.shotLoc[whichShot]].modeTemp(255,255,255, "blinking", 1, 30);
	
	var videoFX = new StringBuilder("hitchJackpot");
	videoFX.Append(game.logicMode.violence);
	game.display.videoSplash(videoFX.ToString(),100,0, false, true);
	
	
	// Award is the current value times wins plus one: 700000 with no wins scores 700000, and a
	// super triples it to 2100000.
	int jackpotHit = this.hitch_JackpotValue * (1 + game.logicMode.hitchhikerWins);
	this.game.toggleRot();
 
    if (isSuper) 
    {
		jackpotHit *= 3;
		// A super raises the next value by 300000 per win plus one; a regular jackpot raises it by
		// 100000 per win plus one.
		this.hitch_JackpotValue += 100000* (1 + game.logicMode.hitchhikerWins) * 3 ;
		
		this.game.display.splashTextChunky("jackpotText", this.game.TCMmagenta, this.game.TCMblack, this.game.rotationToggle, 18, "SUPER JACKPOT", 640, 225, 0, 0, 1999, "center");
		this.game.display.addAnimatedText(new textAnimate(this.game, "jackpotText", "chunky", 640, 225, 20, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);
		
		this.game.display.splashTextChunky("jackpotvalue", this.game.TCMmagenta, this.game.TCMblack, this.game.rotationToggle, 24, this.game.convertScore(jackpotHit), 640, 495, 2, 0, 1999, "center"); 
		this.game.display.addAnimatedText(new textAnimate(this.game, "jackpotvalue", "chunky", 640, 495, 1, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3, true);
		this.game.display.addAnimatedText(new textAnimate(this.game, "jackpotvalue", "chunky", 640, 495, 6, 6, "shake", "chainEnd"), "splash");
		
		
		audioHelper.playSFX("jackpot_super_SFX", -1, false, 1.0f, 0.5f);
		rgbMode.setFlash("topper",1,45, this.game.kitWhite);
		rgbMode.setFlash("speakers",0,30, this.game.kitMagenta);
	
		delaySystem.delay("hitchSuperJackpot", this.Name, 1, () => audioHelper.speechRange("door_super_collect_",8));
    }
    else 
    {
		this.hitch_JackpotValue += 100000* (1 + game.logicMode.hitchhikerWins);
		
		this.game.display.splashTextChunky("jackpotText", this.game.TCMoffwhite, this.game.TCMred, this.game.rotationToggle, 18, "JACKPOT", 640, 225, 0, 0, 1999, "center");
		this.game.display.addAnimatedText(new textAnimate(this.game, "jackpotText", "chunky", 640, 225, 20, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);
		
		this.game.display.splashTextChunky("jackpotvalue", this.game.TCMred, this.game.TCMblack, this.game.rotationToggle, 24, this.game.convertScore(jackpotHit), 640, 495, 2, 0, 1999, "center"); 
		this.game.display.addAnimatedText(new textAnimate(this.game, "jackpotvalue", "chunky", 640, 495, 1, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3, true);
		this.game.display.addAnimatedText(new textAnimate(this.game, "jackpotvalue", "chunky", 640, 495, 3, 3, "shake", "chainEnd"), "splash");
		
		
		audioHelper.playSFX("jackpot_SFX", -1, false, 1.0f, 0.5f);
		rgbMode.setFlash("topper",1,45, this.game.kitRed);
		rgbMode.setFlash("speakers",0,30, this.game.kitRed);
		
		delaySystem.delay("hitchJackpot", this.Name, 1, () => audioHelper.speechRange("hitch_jackpot_",9));
		
    }

	audioHelper.playAmbienceChannel("hitch_ramp_2", .75f, 1f, false);
	audioHelper.fadeMusicChannelTo(.5f, .75f);

	delaySystem.delay("resumeMusicMB", this.Name, 2, () =>
	{
		audioHelper.fadeAmbienceChannelOut(1f);
		audioHelper.fadeMusicChannelTo(1.0f, 1f);
	
	});
	
    delaySystem.delay("drawNextJP", this.Name, 1, () => this.spawnHitchJackpots());
    this.game.lightShows.snapShot.play(2, false);
    delaySystem.delay("updateUnder", this.Name, 0.5, () => this.update_display());
	
	// jackpotsTotal takes the award before hitchMux, while addModeScore scales what goes to the
	// mode and game score.
	this.jackpotsTotal += jackpotHit;
	this.addModeScore(jackpotHit, 0);
}


/// <summary>
/// Refreshes both timer texts drawn by phase2text or the phase 1 screens.
/// </summary>
public void updateTimerText()
{
	game.display.update_chunky_text("timer_left", this.secondsCounter.ToString());
	game.display.update_chunky_text("timer_right", this.secondsCounter.ToString());
}


/// <summary>
/// During multiball each grinder tick scores 3200 before hitchMux with one of three crunch sounds.
/// </summary>
public bool evt_grinder_tick()
{

	if (this.hitchPhase == 20) {
		var seedA = UnityEngine.Random.Range(0,3);
		audioHelper.playSFX("crunch_" + seedA, -1, false, 1.0f, 0.5f);
		this.game.logicMode.apronFlash(0.2);
		
		this.addModeScore(3200, 0);
	}
	return true;
}

/// <summary>
/// Records a win, which lengthens later timers via hitchhikerWins, and removes the mode start from
/// the door.
/// </summary>
public void setWinState()
{
	game.logicMode.hitchhikerWins += 1;
	game.logicMode.hitchhikerEnable = false;
	game.logicMode.hitchhikerProgress = 0;
    game.doorMode.removeModeStart("subB_hitch");
	game.logicMode.checkForModes();
}


/// <summary>
/// Keeps the mode startable; progress 99 clamps the next multiball to its minimum jackpot count.
/// </summary>
public void setRestartState()
{
	game.logicMode.hitchhikerEnable = true;
	game.logicMode.hitchhikerProgress = 99;
}

/// <summary>
/// Adds the totals with a failure reason for the phase the mode ended in; phases 0 and 15 add no
/// totals, so no speed bonus is paid then.
/// </summary>
public void whyYouFailed()
{
	switch(this.hitchPhase)
	{
		case 1:
			sendModeTotals("FLAG DOWN RIDE");
		break;
		
		case 10:
			sendModeTotals("ADVANCE WHITE RIDE SHOTS");
		break;
		
		case 20:
			sendModeTotals("GET MORE JACKPOTS");
		break;
	}
}

/// <summary>
/// Pays speedSecondsBonus at 10000 per second per win plus one: 30 seconds with 1 win give 600000
/// before hitchMux. The displayed totals are unscaled values except MODE TOTAL, which includes the
/// bonus just added.
/// </summary>
public void sendModeTotals(string modeStatus = "MODE COMPLETE")
{
	var speedBonusScore = speedSecondsBonus * (10000 * (1 + game.logicMode.hitchhikerWins));
	
	this.addModeScore(speedBonusScore, .3, false);
	game.showTotalsMode.addModeTotal("HITCHHIKER","SPEED BONUS", game.convertScore(speedBonusScore), modeStatus);
	
	game.showTotalsMode.addModeTotal("HITCHHIKER","JACKPOTS", game.convertScore(jackpotsTotal), modeStatus);
	game.showTotalsMode.addModeTotal("HITCHHIKER","MODE TOTAL", game.convertScore(this.modeTotalScore), modeStatus);
}


/// <summary>
/// Won means at least one jackpot and no tilt. Each call also lights The Cook if it is not enabled
/// and, after a Cook win, tries to add the Kirk mode start.
/// </summary>
public bool modeWasWon()
{
	if (game.tiltmode.tilted) {return false;}
	bool won = false;
	if (this.jackpotsTotal > 0)
	{
		won = true;
		if (!game.logicMode.theCookEnable)
		{
			game.logicMode.theCookEnable = true;
			game.showTotalsMode.addNextLit("THE COOK", "cook_thumb", "theCookModeReady");
		}
		
		if (game.logicMode.theCookWins > 0)
		{
			if (game.doorMode.addModeStart("subS_kirk"))
			{
			game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");
			}
		}
		
		game.logicMode.modeCompletedCheck(true);
	}
	return won;
}


  /// <summary>
  /// Saves a beaten top score, undoes every lock, door, grinder and arrow setting made by the mode,
  /// cancels its delays, and queues the mode for removal.
  /// </summary>
  public void endHitchhikerMode()
  {
	if (this.modeScoreBeatFlag) {highscoreHandler.setModeNewTopScore(this.modeScoreObject, game.getCurrentPlayerIndex(), this.player_name, this.modeTotalScore);}
	

    game.logicMode.dropLock = false;
    this.game.bbqMode.targetUpSuppress = false;
    this.game.doorMode.doorScoopAutoKick = true;
    this.game.logicMode.grinderDiverterEnable = false;
    this.game.logicMode.back_right_VUK_disable = false;
    this.game.hookLockMode.lockRightVUKlocked = false;
  
	this.game.hookLockMode.disableVUKlock();
	game.hookLockMode.captiveBallHookAdvance(true);
	game.hookLockMode.hookLockPause(false);
  
    pinAPI.led_disable("door_mode_square", 1,true);
    pinAPI.led_disable("door_kill_square", 1,true);
	
    for (int i = 0; i < 10; i ++)
    {
      this.game.arrows[shotLoc[i]].modeHandlerOff(true);
    }
	
    this.game.displaylist.clearDisplayList();
	this.game.display.clearArrowsLCD();

    this.modestarted = false;
    game.logicMode.grinderDisableTicks();
    // A grinder already running is dumped rather than stopped.
    if (!game.logicMode.isGrinding) {game.logicMode.grinderDisable();} 
    else {game.logicMode.dumpGrinder(true);}
	
	delaySystem.cancel_delayed_mode(this.Name);
	delaySystem.cancel_delayed_mode("music");
	lightShowManager.stop_all();
  
	audioHelper.fadeAmbienceChannelOut(1.0f);
	audioHelper.playMusicChannel("hitch_ramp_3", .25f, 1.0f, false);
    for (int i = 0; i < 10; i ++) {this.game.arrows[shotLoc[i]].modeOff();}

	this.game.logicMode.combo_settings(true, true);
	// On tilt the LCD state is left unchanged.
	if (!game.tiltmode.tilted) {this.game.basegamemode.LCDstate = basegameMode.gameStates.ending;}
	
	this.game.logicMode.update_lamps();
	
	
	this.game.logicMode.unpauseSelection();
	this.game.logicMode.progressEnable();
	

    this.modestarted = false;
	game.addToTerminateList(this.Name);

  }



 /// <summary>
 /// Timer run-out, multiball end and tilt all end here. setWinState runs before sendModeTotals, so
 /// the speed bonus uses the win count that includes this win.
 /// </summary>
 public void checkWinCondition()
 {
  if (modeWasWon())
  {
    setWinState();
	sendModeTotals("MODE COMPLETE");
    game.showTotalsMode.runModeTotals(false);
    endHitchhikerMode();
    return;
  }
  
  setRestartState();
  // On tilt no failure totals are added and no totals screen runs.
  if (!game.tiltmode.tilted) {whyYouFailed();game.showTotalsMode.runModeTotals(false);}
  endHitchhikerMode();
 }

 /// <summary>
 /// Ends the mode when multiball drains, only in phase 20; earlier phases end by timer, ball end or
 /// tilt.
 /// </summary>
 public bool evt_MBover()
 {
	if (this.hitchPhase != 20) {return true;}
    for (int i = 0; i < 10; i ++) {this.game.arrows[this.shotLoc[i]].modeOff(); }
	checkWinCondition();
	return true;
 }



 /// <summary>
 /// Here sendModeTotals runs before setWinState, so the speed bonus uses the win count without this
 /// win, and no totals screen is started.
 /// </summary>
 public bool evt_ball_ending()
 {
   if (modeWasWon())
    {
        audioHelper.speechRange("hitch_end_win_", 4);
		sendModeTotals("MODE COMPLETE");//no show
        setWinState();
    } else
    {
        setRestartState();
        audioHelper.speechRange("hitch_fail_", 4);
		whyYouFailed();
    }
    endHitchhikerMode();
	return true;
 }
 
 /// <summary>
 /// modeWasWon returns false while tilted, so a tilt always takes the restart path.
 /// </summary>
 public bool evt_tilt()
 {
	checkWinCondition();
	return true;
 }




 public bool evt_player_added()
 {
	delaySystem.delay("switchVideoPlayerAdd", this.Name, .75f, ()=>this.update_display()); 
	return true;
 }

 
//===============================================================================
//code to init the various LCD screens
//===============================================================================
  public void phase2text()
  {
    // Draws the phase 10 screen: next advance value, white-shot prompt, progress out of goal, and
    // both timers, which updateTimerText later refreshes.
    StringBuilder advanceText = new StringBuilder("NEXT ADVANCE SHOT: ");
    advanceText.Append(this.game.convertScore(this.rideAdvanceValue));
    this.game.display.baseTextChunky("nextAdvance",this.game.TCMyellow, this.game.TCMblack, -5, 0, 7, advanceText.ToString(), 640, 080, 0, "TCM_1", "center");
	
    this.game.display.baseTextChunky("yellowBGB", this.game.TCMoffwhite, this.game.TCMblack, -10, 0, 8, "WHITE SHOTS", 640, 380, 4, "TCM_1", "center");
    this.game.display.addAnimatedText(new textAnimate(this.game, "yellowBGB", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
	
    StringBuilder rideText = new StringBuilder("ADVANCE VAN RIDE " + this.carProgress + "/" + this.carProgressGoal);
    this.game.display.baseTextChunky("advance_ride", this.game.TCMyellow, this.game.TCMblack, -10, 0, 8, rideText.ToString(), 640, 480, 0, "TCM_1", "center");
    this.game.display.baseTextChunky("timer_left", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 10, this.secondsCounter.ToString(), 110, 480, 0, "TCM_1", "center");
    this.game.display.baseTextChunky("timer_right", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 10, this.secondsCounter.ToString(), 1170, 480, 0, "TCM_1", "center");
  }

  /// <summary>
  /// First of the two phase 1 screens; dis_hitchFlag_B is the second, with the yellow build-shot
  /// prompt.
  /// </summary>
  public bool dis_hitchFlag_A()
  {
    StringBuilder jackpotText = new StringBuilder("CURRENT JACKPOT: ");
    jackpotText.Append(this.game.convertScore(this.hitch_JackpotValue));
    this.game.display.baseTextChunky("MBpromptBBB", this.game.TCMyellow, this.game.TCMblack, -10, 0, 7, jackpotText.ToString(), 640, 80, 0, "TCM_1", "center");
	
	this.game.display.arrowLCD("whiteArrow", 210, 340,  10, 5);
    this.game.display.arrowLCD("whiteArrow", 1070, 340, -10, 5);
    this.game.display.baseTextChunky("prompt0", this.game.TCMoffwhite, this.game.TCMblack, -5, 0, 10, "WHITE ARROWS", 640, 365, 5, "TCM_1", "center");
    this.game.display.baseTextChunky("prompt1", this.game.TCMoffwhite, this.game.TCMblack, -5, 0, 10, "FLAG DOWN RIDE", 640, 470, 0, "TCM_1", "center");
	this.game.display.addAnimatedText(new textAnimate(this.game, "prompt1", "chunky", 640, 470, 630, 650, "hori", "single"), "base");
	
    this.game.display.baseTextChunky("timer_left", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 10, this.secondsCounter.ToString(), 110, 80, 0, "TCM_1", "center");
    this.game.display.baseTextChunky("timer_right", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 10, this.secondsCounter.ToString(), 1170, 80, 0, "TCM_1", "center");
	
	this.game.basegamemode.draw_base_scores();
    return true;
  }


  public bool dis_hitchFlag_B()
  {
    StringBuilder jackpotText = new StringBuilder("CURRENT JACKPOT: ");
    jackpotText.Append(this.game.convertScore(this.hitch_JackpotValue));
    this.game.display.baseTextChunky("MBpromptAAA", this.game.TCMyellow, this.game.TCMblack, -10, 0, 7, jackpotText.ToString(), 640, 80, 0, "TCM_1", "center");
	
	this.game.display.arrowLCD("yellowArrow", 150, 340,  10, 2);
    this.game.display.arrowLCD("yellowArrow", 1130, 340, -10, 2);
    this.game.display.baseTextChunky("gasChasePhase1", this.game.TCMyellow, this.game.TCMblack, -10, 0, 8, "YELLOW SHOTS BUILD JACKPOT", 640, 480, 0, "TCM_1", "center");
	this.game.display.addAnimatedText(new textAnimate(this.game, "gasChasePhase1", "chunky", 640, 480, 620, 660, "hori", "single"), "base");
    this.game.display.baseTextChunky("timer_left", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 10, this.secondsCounter.ToString(), 110, 80, 0, "TCM_1", "center");
    this.game.display.baseTextChunky("timer_right", this.game.TCMoffwhite, this.game.TCMred, -10, 0, 10, this.secondsCounter.ToString(), 1170, 80, 0, "TCM_1", "center");
	this.game.basegamemode.draw_base_scores();
    return true;
  }


  public bool dis_hitchRideA()
  {
    phase2text();
	this.game.basegamemode.draw_base_scores();
    return true;
  }

  public bool dis_hitchRideB()
  {
    phase2text();
	this.game.basegamemode.draw_base_scores();
    return true;
  }


  /// <summary>
  /// First of the two multiball screens; both show the value the next regular jackpot will score
  /// before the win multiplier.
  /// </summary>
  public bool dis_hitchMB_A()
  {
    StringBuilder jackpotText = new StringBuilder("NEXT JACKPOT: ");
    jackpotText.Append(this.game.convertScore(this.hitch_JackpotValue));
    this.game.display.baseTextChunky("jackpot_valueA", this.game.TCMyellow, this.game.TCMblack, -5, 0, 8, jackpotText.ToString(), 640, 080, 0, "TCM_1", "center");
	
    this.game.display.baseTextChunky("redjackpotA", this.game.TCMred, this.game.TCMblack, -10, 0, 10, "RED SHOTS FOR JACKPOTS", 640, 480, 0, "TCM_1", "center");
	this.game.display.addAnimatedText(new textAnimate(this.game, "redjackpotA", "chunky", 640, 480, 620, 660, "hori", "single"), "base");
	
	this.game.basegamemode.draw_base_scores();
    return true;
  }

  public bool dis_hitchMB_B()
  {
    StringBuilder jackpotText = new StringBuilder("NEXT JACKPOT: ");
    jackpotText.Append(this.game.convertScore(this.hitch_JackpotValue));
    this.game.display.baseTextChunky("jackpot_valueB", this.game.TCMoffwhite, this.game.TCMblack, -5, 0, 8, jackpotText.ToString(), 640, 080, 0, "TCM_1", "center");
	
    this.game.display.baseTextChunky("magenta_prompt", this.game.TCMmagenta, this.game.TCMblack, -10, 0, 10, "MAGENTA SCORES SUPER", 640, 480, 0, "TCM_1", "center");
    this.game.display.addAnimatedText(new textAnimate(this.game, "magenta_prompt", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
	
	this.game.basegamemode.draw_base_scores();
    return true;
  }


  /// <summary>
  /// Rebuilds the display list with the two screens for the current phase; each name matches a dis_
  /// method here, and phases 0 and 15 leave the list empty.
  /// </summary>
  public void update_display()
  {
    this.game.displayUpdateTimeCheck(); 
    this.game.displaylist.clearDisplayList();
	this.game.display.clearArrowsLCD();

    switch (this.hitchPhase)
    {
      case 1: //CATCH RIDE -A + B
        this.game.displaylist.addDisplayList("hitchFlag_A", false, true);
        this.game.displaylist.addDisplayList("hitchFlag_B", false, true);
        this.game.displaylist.runDisplayList();
        return;
      case 10: //ADVANCE SHOTS - A + B
        this.game.displaylist.addDisplayList("hitchRideA", false, true);
        this.game.displaylist.addDisplayList("hitchRideB", false, true);
        this.game.displaylist.runDisplayList();
        return;
        
      case 20: //RUN MB - A + B
        this.game.displaylist.addDisplayList("hitchMB_A", false, true);
        this.game.displaylist.addDisplayList("hitchMB_B", false, true);
        this.game.displaylist.runDisplayList();
        return;
        
    }

  }


/// <summary>
/// Scales points by hitchMux and truncates: 400000 with hitchMux 1.3 adds 520000. Passing the top
/// score sets modeTopScore to the running total and renames the top to "YOU"; the callout appears
/// only if canShowRecord is true on that first pass.
/// </summary>
public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
{
  int scaledPoints = (int)(points * this.hitchMux);
  this.modeTotalScore += scaledPoints;
  if (this.modeTotalScore > this.modeTopScore)
  {
    this.modeTopScore = this.modeTotalScore;
    if (!this.modeScoreBeatFlag) 
    {
		if (canShowRecord) {this.game.logicMode.scoreModeBeat(this.modeScoreObject.modeName, this.modeTotalScore, this.modeTopName, this.modeTopScore);}
      this.modeScoreBeatFlag = true;
      this.modeTopName = "YOU";
      
    }
  }
	// The game score gets the same scaled points as the mode total.
	this.game.addScore(scaledPoints, theDelay, false);
	return scaledPoints;
}

  /// <summary>
  /// These two redraw only when modestarted is true.
  /// </summary>
  public bool evt_resume_game()
  {
    if (this.modestarted) {this.update_display();}
	return true;  
  }

  public bool evt_update_all_displays()
  {
    if (this.modestarted) {this.update_display();}
    return true;
  }
  
  /// <summary>
  /// Phase 10 reuses the phase 1 status screen.
  /// </summary>
  public bool evt_refresh_status_screen()
  {
	switch (this.hitchPhase)
	{
		case 1:
			updateHitchInfoPhase1();
		break;
		case 10:
			updateHitchInfoPhase1();
		break;
		case 20:
			updateHitchInfoPhase2();
		break;
	}
   return true;
  }
  
  
  /// <summary>
  /// Adds 20 seconds only while a countdown phase runs; the timer text shows the new count at the
  /// next second.
  /// </summary>
  public bool evt_addTimeToModes()
  {
	if (this.hitchPhase == 1 || this.hitchPhase == 10) 
	{
		this.secondsCounter += 20;
		this.game.display.splashTextChunky("timerBonus", this.game.TCMyellow, this.game.TCMblack, 0, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center");
	}
	return true;
  }

}
