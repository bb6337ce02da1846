/*
 * Runs the per-ball skill shot and the three-letter BBQ target set (two standups and a drop
 * target) for a pinball game. startSkillShot arms the shot, and mode_tick then cycles the lit
 * arrow among arrows 4–6, shakes and swings the launch gauge, blinks the launch light and counts
 * the hold and timeout windows. Pressing the launch button in state 1 starts the needle swing, and
 * releasing it fires the autofire coil with power taken from the needle. The next target hit,
 * checked 0.2 s later, decides the result in endSkillShot. Outside a launched skill shot the same
 * switch handlers collect BBQ letters, and collecting all three raises the bonus multiplier, by
 * more when done in order. A separate group of methods pulses the drop target up or down and
 * retries up to five times.
 */
using System;
using System.Text;
using UnityEngine.Video;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine.SceneManagement;

public class skillShot_BBQ : Mode{

	private pinballController game;
	private bool timerActive;
	private int secondsTick;
	private int secondsRollover;
	/// <summary>
	/// Shot progress: 0 means the launch button was already held at setup and must be released
	/// first, 1 waits for a press, 2 is held with the needle swinging, 3 is launched, and 99 means
	/// resolved.
	/// </summary>
	public int skillShotState = 99;
	private int launchedTicks;
	/// <summary>
	/// Holds "up", "down", "rising" or "manualDropping"; sw_drop_target_active only scores a drop
	/// while this is "up".
	/// </summary>
	public string dropTargetState;
	private int dropTries;
	private int liftTries;

	private int BBQorderCounter;
	public bool skillShotActive = false;
	public bool skillShotMoving = false;
	public bool skillShotLaunched = false;
	private bool maddenKick = false;
	private float shakeX;
	private float shakeY;
	/// <summary>
	/// Gauge position in 0..115. It is drawn rotated by -47 + needle degrees and scaled to coil
	/// power in skillShotLaunch.
	/// </summary>
	public float needle = 10f;
	public int maddenPower = 10;
	private bool maddenDir = true;
	private bool shakeDir = true;
	private float needleSpeedAdjust = 1f;
	/// <summary>
	/// Shake amplitudes for the gauge. They are 1.5/2 while waiting, jump to 8/10 on a press, and
	/// decay to 2.5/3.5.
	/// </summary>
	private float xMax = 2;
	private float yMax = 3;
	private int maddenReleaseTicks;
	private double maddenReleaseSeconds;
	private bool revUp;
	/// <summary>
	/// Screen x,y of the arrow marker for arrows 4, 5 and 6 in that order, indexed by bbqLight - 4.
	/// </summary>
	private int[,] arrowLocSS = {{901,456},{889,329},{876,201}};
	/// <summary>
	/// Points for each skill shot arrow, in the same order as arrowLocSS, filled by startSkillShot.
	/// </summary>
	private int[] arrowValue = new int[3];
	private bool launchLight = true;
	/// <summary>
	/// Reload value for the launch light blink countdown: 20 while waiting for a press, 5 once the
	/// button is held.
	/// </summary>
	private int launchLightTimerStart = 20;
	private int launchLightTimer;
	private bool skillShotSuccess;
	private int skillShotGot = 0;
	private int[] skillShotSwitch = new int[3];
	private int swapText = 0;


	public bool relightBBQEnable = true;

	public bool BBQcompleteVideo = false;
	public bool BBQcompleteInOrder = false;
	public int BBQinOrderCount = 0;
	/// <summary>
	/// Per-letter state: 1 lit and collectable, 2 collected, 10 set completed and awaiting reset, 0
	/// cleared. Index 0 is the first B (arrow 6), 1 the middle B on the drop target (arrow 5), and
	/// 2 the Q (arrow 4).
	/// </summary>
	int[] BBQ = new int[3];
	/// <summary>
	/// Order number in which each letter was hit; the values 1,2,3 in index order count as an
	/// in-order completion.
	/// </summary>
	int[] BBQorder = new int[3];
	int[] BBQtoArrow = {6,5,4};
	/// <summary>
	/// Arrow currently lit as the skill shot target, always 4, 5 or 6.
	/// </summary>
	int bbqLight = 4;
	public bool targetUpSuppress=false;
	public bool shooterIsLoaded;

	/// <summary>
	/// Ball launch timeout, counted in 50-tick seconds while the shot waits in state 1.
	/// </summary>
	private bool timeOutActive;
	private int timeOutTicks = 0;
	private int timeOutSeconds = 0;

	
	
	public skillShot_BBQ(pinballController game) : base(game, 100, "bbqMode", "game") {
		this.game = game;
	}

	public override void mode_tick(){

		// Everything below runs only between startSkillShot and one of the endSkillShot variants.
		if (skillShotActive == false){ return; }

		//swap to templated msg if we got away...
		if (maddenKick == false && shooterIsLoaded == true){
			// The prompt alternates every 50 ticks. startSkillShot sets this to 49, so HOLD LAUNCH
			// appears on the first tick.
			swapText++;
			if (swapText == 50){
				game.display.update_chunky_text("hold_launch","HOLD LAUNCH");
			}
			if (swapText == 100){
				swapText = 0;
				game.display.update_chunky_text("hold_launch","SKILL SHOT");
			}
		}

		// handle the needle shake...
		if (shakeDir){
			// shakeY moves by yMax/2 per tick and turns at yMax and 1 - yMax. With yMax 2 it goes
			// 0, 1, 2, 3, turns, then 2, 1, 0, -1, -2 and turns again.
			shakeX += xMax / 3f;
			shakeY += yMax / 2f;
			if (shakeY > yMax){ shakeDir = false; }
		} else {
			shakeX -= xMax / 3f;
			shakeY -= yMax / 2f;
			if (shakeY < 1f-yMax){ shakeDir = true; }
		}

		if (revUp == true){
			// After a press the 8/10 amplitude drops 0.5 per tick. After 11 ticks xMax reaches 2.5
			// and both settle at 2.5/3.5.
			xMax -= 0.5f;
			yMax -= 0.5f;
			if (xMax <= 2.5f){
				revUp = false;
				xMax = 2.5f;
				yMax = 3.5f;
			}
		}
		if (skillShotLaunched == false){
			// Counts down to -2 before toggling, so the light flips every launchLightTimerStart +
			// 2 ticks: every 22 ticks while waiting, every 7 once held.
			launchLightTimer--;
			if (launchLightTimer < -1){
				launchLightTimer = launchLightTimerStart;
				launchLight = !launchLight;
				Warden.set_launch_light(launchLight);
			}
		}
		if (timerActive == true){
			secondsTick++;
			// The arrow steps once per secondsRollover + 1 ticks, so every 51 ticks on ball 1 and
			// every 31 from ball 3 on.
			if (secondsTick > secondsRollover){
				secondsTick = 0;
				if (skillShotMoving == true){
					cycleSkillShot();
				}
			}
			if (skillShotLaunched == true){
				launchedTicks++;
				// With no target hit within 101 ticks of the launch, the shot counts as missed.
				if (launchedTicks > 100){
					skillShotState = 99;
					endSkillShot(false,0); 
				}
			}
		}
		if (maddenKick == true){
			// The value used as speed is the current ball number, so each tick the needle moves
			// needleSpeedAdjust * (1 + ball), e.g. 3 units on ball 2. It bounces off 0 and 115.
			float ballSpeed = game.getCurrentBall();
			if (maddenDir == true){
				needle += (needleSpeedAdjust + (ballSpeed*needleSpeedAdjust));
				if (needle > 115f){ maddenDir = false; needle = 115f; }
			} else {
				needle -= (needleSpeedAdjust + (ballSpeed*needleSpeedAdjust));
				if (needle < 0f){ maddenDir = true; needle = 0f; }
			}
			// Worked example: needle 60 gives 60/14 + 5 = 9.
			maddenPower = (int) ((needle / 14f) + 5);
			maddenReleaseTicks++;
			// Every 50 ticks one second of hold time is used. Going below zero launches with power
			// override -1 instead of waiting for the release.
			if(maddenReleaseTicks == 50){
				maddenReleaseTicks = 0;
				maddenReleaseSeconds--;
				if (maddenReleaseSeconds < 0){
					audioHelper.speechRange("shoot_prompt_",6,false,false,false);
					skillShotLaunch(-1);
				} else {
					StringBuilder msg = new StringBuilder("RELEASE "); msg.Append(maddenReleaseSeconds);
					game.display.update_chunky_text("holdTimer",msg.ToString());
				}
			}
		}

		// All three gauge layers take the same shake offset, so they move together around their
		// rest positions from update_display.
		game.display.update_image("skillshot_needle",408+(int)shakeX,(int)(261f+shakeY),-47f+needle);
		game.display.update_image("skillshot_BG",640+(int)shakeX,360+((int)(-15f+shakeY)),0f);
		game.display.update_image("skillshot_glass",0+(int)shakeX,(int)(-15f+shakeY),0f);

		// extend the ball timeout time....
		if (timeOutActive == true && skillShotState == 1){
			timeOutTicks++;
			if (timeOutTicks == 50){
				timeOutTicks = 0;
				timeOutSeconds++;
				if (timeOutSeconds == game.ballLaunchTimeoutSeconds){
					timeOutActive = false;
					sw_launchbutton_active();
					sw_launchbutton_inactive();
				}
			}
		}

	}


	/// <summary>
	/// Needle 0 maps to coilControl.launchLowest and 115 to launchHighest, rounded, so needle 57.5
	/// lands halfway. An override of -1 replaces that value; other override values are ignored. The
	/// needle is read through game.bbqMode.
	/// </summary>
	public void skillShotLaunch(int powerOverride = 0){
		int theValue = ScaleFloatToRange(game.bbqMode.needle,0f,115f,coilControl.launchLowest,coilControl.launchHighest);
		if (theValue > coilControl.launchHighest){ theValue = coilControl.launchHighest; }
		if (theValue < coilControl.launchLowest){ theValue = coilControl.launchLowest; }
		if (powerOverride == -1){ theValue = powerOverride; }
		coilControl.coils["autofire"].pulse(theValue);

		audioHelper.playSFX("ball_launched_SS",-1,false,1f,0.5f);
		audioHelper.clearFades();
		skillShotStopNagging();
		audioHelper.stopSFX(7);
		audioHelper.fadeSFXChannelTo(8,0f,0.5f);
		// Clearing maddenKick freezes the needle. Zeroing launchedTicks starts the 101-tick window
		// in which a target hit counts.
		maddenKick = false;
		launchedTicks = 0;
		skillShotLaunched = true;
	}

	/// <summary>
	/// Clamps value into the input range, then interpolates linearly. For 0..115 onto 10..50, a
	/// value of 23 gives 0.2 and returns 18.
	/// </summary>
	private static int ScaleFloatToRange(float value, float minInput, float maxInput, int minOutput, int maxOutput){
		value = Mathf.Clamp(value, minInput, maxInput);
        float normalizedValue = (value - minInput) / (maxInput - minInput);
        return Mathf.RoundToInt(Mathf.Lerp(minOutput, maxOutput, normalizedValue));
	}

	

	public void shootBallPrompt(bool playIt = true){
		if (playIt == true){
			audioHelper.speechRange("shoot_prompt_",6,false,false,false);
		}
		// Random.Range with ints excludes the upper bound, so the next nag comes after 20 to 59
		// whole seconds. It is keyed "shootPrompt" under Name, so skillShotStopNagging can cancel
		// the chain.
		double time = UnityEngine.Random.Range(20,60);
		delaySystem.delay("shootPrompt",Name,time,delegate() { shootBallPrompt(true); });
	}

	public void skillShotStopNagging(){ delaySystem.cancel_delayed("shootPrompt",Name); }

	/// <summary>
	/// Turns all three skill shot arrows off, advances 4 → 5 → 6 → 4, lights the new one and moves
	/// the on-screen marker to match.
	/// </summary>
	public void cycleSkillShot(){
		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();
		bbqLight++;
		if (bbqLight > 6){ bbqLight = 4; }
		game.arrows[bbqLight].bbqOn(false);
		game.display.update_image("skillShotArrow",arrowLocSS[bbqLight-4,0],arrowLocSS[bbqLight-4,1],0f);
	}

	/// <summary>
	/// Both outcomes restore the standard LCD state. After 1 s they re-enable BBQ relighting and
	/// reset the letters, which raises the drop target a further 1 s later, and after 2 s the next
	/// lit item is shown.
	/// </summary>
	public void endSkillShot(bool success, int value=0){
		Warden.set_launch_light(false);
		skillShotActive = false;
		skillShotLaunched = false;
		timerActive = false;
		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();
		if (success == true){
			game.display.videoSplash("skillshot_get",100,0d,false,true);
			audioHelper.playSFX("skillShotSuccess",-1,false,1.0f,0.5f);
			// value is the arrow's points from arrowValue, shown and added to the score here.
			game.display.splashTextFlat("skillshot_value",game.TCMblack,3f,24,game.convertScore(value),660,507,2,0.4,1999d,"center");
			game.addScore(value,0.25,false);
			coilControl.coils["knocker"].pulse(coilControl.softKnockerPulse);
			game.knockershakermode.shakeItBaby(250,15);
			game.logicMode.giFlash(1,255);
			rgbMode.setFlash("speakers",1,30,game.TCMwhite);
			delaySystem.delay("SSvoiceDelayA",Name,1.0,delegate() { audioHelper.speechRange("skill_shot_",6); game.logicMode.rgbKitMode0(); });
		} else {
			 game.display.videoSplash("skillshot_missed",100,0d,false,true);
			 audioHelper.playSFX("skillShotMissed",-1,false,1.0f,0.5f);
			 delaySystem.delay("SSvoiceDelayB",Name,0.5,delegate() { audioHelper.speechRange("skill_miss_",7); });
		}
		game.basegamemode.LCDstate = basegameMode.gameStates.standard;
		delaySystem.delay("stockBG",Name,0.5,delegate() { game.basegamemode.evt_update_display(); });
		delaySystem.delay("regularBBQ",Name,1.0,delegate() { relightBBQEnable = true; resetBBQ(1.0); });
		delaySystem.delay("showNextUp",Name,2d,delegate() { game.showTotalsMode.runNextLit(); });
	}

	/// <summary>
	/// Same cleanup and BBQ reset as endSkillShot, but with no splash, sound, score or LCD state
	/// change.
	/// </summary>
	public void endSkillShotSilent(){
		Warden.set_launch_light(false);
		skillShotActive = false;
		skillShotLaunched = false;
		timerActive = false;
		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();
		delaySystem.delay("regularBBQ",Name,1.0,delegate() { relightBBQEnable = true; resetBBQ(1.0); });
	}

	/// <summary>
	/// The display half of endSkillShot alone, for callers that already handled the shot outcome.
	/// </summary>
	public void endSkillShotResumeVideo(){
		game.basegamemode.LCDstate = basegameMode.gameStates.standard;
		delaySystem.delay("stockBG",Name,0.5,delegate() { game.basegamemode.evt_update_display(); });
		delaySystem.delay("showNextUp",Name,2d,delegate() { game.showTotalsMode.runNextLit(); });
	}


	/// <summary>
	/// Stops the shot and all audio and puts the LCD in the ending state. Unlike the other end
	/// methods it schedules no BBQ reset.
	/// </summary>
	public void endSkillShotManual(){
		Warden.set_launch_light(false);
		skillShotStopNagging();
		skillShotActive = false;
		skillShotLaunched = false;
		timerActive = false;
		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();
		game.basegamemode.LCDstate = basegameMode.gameStates.ending;
		audioHelper.stopAllSFX();
		audioHelper.stopMusic(0f);
	}

	/// <summary>
	/// whichOne is an arrow number 4..6. Only the lit arrow counts, and whichOne - 4 indexes
	/// arrowValue. The verdict waits 0.2 s, so a hit on the lit arrow inside that window can still
	/// set success.
	/// </summary>
	public void skillShotHit(int whichOne){
		if (whichOne == bbqLight){
			//Its a SKILL SHOT!
			game.display.Text("SKILL SHOT GOT!");
			skillShotSuccess = true;
			skillShotGot = (whichOne - 4);
		}
		delaySystem.delay("fatFinger",Name,0.2,delegate(){ skillShotPostCheck(); });
	}

	public void skillShotPostCheck(){
		skillShotState = 99;
		if (skillShotSuccess == true){
			// Storing the won value as the player's base means the next ball's arrows start from
			// it in startSkillShot.
			int theGot = arrowValue[skillShotGot];
			game.players[game.getCurrentPlayer()-1].skillShotBaseValue = theGot;
			game.lightShows.skillShotGet.play(2);
			endSkillShot(true,theGot);
		} else {
			endSkillShot(false);			
		}	
	}

    public void clearBBQ(){
		// With every letter at 0, no letter can be collected until resetBBQ sets them back to 1.
		BBQ[0] = 0; BBQ[1]=0; BBQ[2]=0;
		for (int i =4;i<7;i++){game.arrows[i].bbqOff();}
	}

	public void resetBBQ(double dropTargetLag) {
		BBQ[0] = 1; BBQ[1]=1; BBQ[2]=1;
		BBQorder[0] = 0; BBQorder[1]=0; BBQorder[2]=0;
		BBQorderCounter = 0;
		for (int i =4;i<7;i++){game.arrows[i].bbqOff();}
		// A lag of -1 relights the letters without scheduling targetUp.
		if (dropTargetLag != -1){
			delaySystem.delay("targetUpDog",Name,dropTargetLag, delegate() { targetUp(); });
		}
	}

	public bool sw_standup_B_active() {
		// During a launched skill shot this standup counts as a hit on arrow 6 instead of a
		// letter. A letter already collected (2) or completed (10) is ignored. standardShotCheck
		// runs in every case.
		if (skillShotActive == true && skillShotLaunched == true){ skillShotHit(6); 
		} else {
			if (BBQ[0] == 1) {
				BBQorderCounter++;
				BBQ[0] = 2;
				game.arrows[6].bbqOn(true);
				game.callEvent("BBQ_B1_hit");
				BBQorder[0] = BBQorderCounter;
				checkBBQ(0);
			}
		}
		game.logicMode.standardShotCheck(6);
		return true;
	}

	public bool evt_drop_target_dropped() {
		// The middle B on the drop target is handled in checkMiddleB, the same way as the standups
		// but for arrow 5.
		checkMiddleB();
		return true;
	}

	public void checkMiddleB() {
		if (skillShotActive == true && skillShotLaunched == true){ skillShotHit(5); 
		} else {
			if (BBQ[1] == 1) {
				BBQorderCounter++;
				BBQ[1] = 2;
				game.arrows[5].bbqOn(true);
				game.callEvent("BBQ_B2_hit");
				BBQorder[1] = BBQorderCounter;
				checkBBQ(1);
			}
		}
		game.logicMode.standardShotCheck(5);
	}

	public bool sw_standup_Q_active() {
		if (skillShotActive == true && skillShotLaunched == true){ skillShotHit(4); 
		} else {
			if (BBQ[2] == 1) {
				BBQorderCounter++;
				BBQ[2] = 2;
				game.arrows[4].bbqOn(true);
				game.callEvent("BBQ_Q_hit");
				BBQorder[2] = BBQorderCounter;
				checkBBQ(2);
			}
		}
		game.logicMode.standardShotCheck(4);
		return true;
	}

	public void checkBBQ(int which) {
		// Per-letter screen positions for the arrow and letter images on the progress splash, in
		// BBQ index order.
		int[,] fontOriginal = new int[,] {{27,80},{44,292},{60,504}};
        int[,] renderSpots = new int[,] {{260,23},{277,243},{297,456}};
		int collected = 0;
		for (int i = 0; i < 3; i++) {
			if (BBQ[i] == 2) {
				collected++;
			}
		}
		if (collected == 3) {
			// Setting 10 stops the standups and drop target from collecting again until resetBBQ
			// runs.
			BBQ[0] = 10;   BBQ[1]=10;   BBQ[2]=10;
			// Hit order 1,2,3 in index order (B, B, Q) doubles the increase from 10 to 20.
			if (BBQorder[0] == 1 && BBQorder[1] == 2 && BBQorder[2] == 3) {
				BBQcomplete_InOrder(20);
			}
			else {
				BBQcomplete(10);
			}
			BBQorder[0] = 0; BBQorder[1]=0; BBQorder[2]=0;
			BBQorderCounter = 0;
			for (int i =4;i<7;i++){game.arrows[i].bbqOff(); game.arrows[i].modeTemp(255,255,255,"blinking",1,50);}
			if (relightBBQEnable == true) {
				// Only when relightBBQEnable is set do the letters come back, after 1.5 s, with
				// the target raised 0.1 s after that.
				delaySystem.delay("relightBBQEnable_delay",Name,1.5, delegate() { resetBBQ(0.1); });
		    }
		    delaySystem.delay("repaintBBQlights",Name,1.5, delegate() { game.callEvent("BBQ_paintover"); });
		}
		else {
			// A partial set scores 25000 per letter and shows a progress splash.
			game.addScore(25000);
			audioHelper.playSFX("BBQ_letter",-1,false,1f,0.5f);
			// The splash shows only when standupMaskSwitch is off and videoSplash returns true.
			// The just-hit letter gets flash value 4, and the others are drawn steady.
			if (game.logicMode.standupMaskSwitch == false && game.display.videoSplash("advance_BBQ",70,0D,false,true)){
				StringBuilder msg = new StringBuilder("CURRENT MULTIPLIER: "); 
				msg.Append(game.getBonusMuxAsString());
				game.display.splashTextChunky("current%",game.TCMoffwhite,game.TCMblack,0f,6,msg.ToString(),862,465,0,0.4,1999d,"center",-5);
				for (int i = 0; i < 3; i++) {
					if (BBQ[i] == 2) {
						game.display.splashImage("BBQ_arrow",fontOriginal[i,0],fontOriginal[i,1],-5);
						int doFlash = 0;
						if (which == i){ doFlash = 4; }
						if (i == 2){
							game.display.splashImage("BBQ_Q",renderSpots[i,0],renderSpots[i,1],-5,0f,0,65535,doFlash);
						} else {
							game.display.splashImage("BBQ_B",renderSpots[i,0],renderSpots[i,1],-5,0f,0,65535,doFlash);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds theIncrease to game.bonusMultiplier. BBQcompleteVideo records whether the splash was
	/// actually shown.
	/// </summary>
	public bool BBQcomplete(int theIncrease) {
		audioHelper.playSFX("BBQ_collected",-1,false,1f,0.5f);
		BBQcompleteInOrder = false;
		game.lightShows.BBQget.play(2);
		StringBuilder perCompletion = new StringBuilder("+"+theIncrease+"% PER COMPLETION");
		game.bonusMultiplier += theIncrease;
		BBQcompleteVideo = false;
		if (game.logicMode.standupMaskSwitch == false && game.display.videoSplash("collected_BBQ",80,0D,false,true)){
			game.display.splashTextChunky("mod_prompt0",game.TCMoffwhite,game.TCMblack,0f,10,"NEW",862,100,0,0d,1999d,"center",-5);
			game.display.splashTextChunky("mod_prompt1",game.TCMoffwhite,game.TCMblack,0f,10,"BONUS MODIFIER",862,200,0,0d,1999d,"center",-5);
			game.display.splashTextChunky("mod_prompt2",game.TCMoffwhite,game.TCMblack,0f,20,game.getBonusMuxAsString(),862,385,0,0d,1999d,"center",-5);
			game.display.addAnimatedText(new textAnimate(game,"mod_prompt2","chunky",862,380,4,4,"shake","single"),"splash");
			game.display.splashTextChunky("mod_prompt3",game.TCMoffwhite,game.TCMblack,0f,7,perCompletion.ToString(),862,570,0,0d,1999d,"center",-5);
			BBQcompleteVideo = true;
		}
		game.callEvent("BBQ_complete");
		return true;
	}

	public bool BBQcomplete_InOrder(int theIncrease) {
		audioHelper.playSFX("BBQ_collected",-1,false,1f,0.5f);
		game.lightShows.BBQgetINORDER.play(2);
		BBQcompleteInOrder = true;      
        // Counts in-order completions. startSkillShot zeroes it, so the count covers one ball.
        BBQinOrderCount++;
		game.bonusMultiplier += theIncrease;
		if (game.logicMode.standupMaskSwitch == false) { 
			game.display.videoSplash("collected_BBQ_order",80,0D,false,true);
			game.display.splashTextChunky("mod_prompt0",game.TCMoffwhite,game.TCMblack,0f,10,"NEW",862,100,0,0d,1999d,"center",-5);
			game.display.splashTextChunky("mod_prompt1",game.TCMoffwhite,game.TCMblack,0f,10,"BONUS MODIFIER",862,200,0,0d,1999d,"center",-5);
			game.display.splashTextChunky("mod_prompt2",game.TCMoffwhite,game.TCMblack,0f,20,game.getBonusMuxAsString(),862,385,0,0d,1999d,"center",-5);
			game.display.addAnimatedText(new textAnimate(game,"mod_prompt2","chunky",862,380,4,4,"shake","single"),"splash");
			// The text is chosen before the flags below change. The third in-order set shows IS
			// LIT, and the seconds shown are the value before this completion's +5.
			if (game.logicMode.playfieldModifierShotLit == true){
				game.display.splashTextChunky("mod_prompt3",game.TCMoffwhite,game.TCMblack,0f,7,"PLAYFIELD MODIFIER",862,555,0,0d,1999d,"center",-5);
				game.display.splashTextChunky("mod_prompt4",game.TCMoffwhite,game.TCMblack,0f,7,"NOW "+game.playfieldMultiplierTimerStart+" SECONDS",862,625,0,0d,1999d,"center",-5);
			} else if(BBQinOrderCount == 3){
				game.display.splashTextChunky("mod_prompt3",game.TCMoffwhite,game.TCMblack,0f,8,"PLAYFIELD MODIFIER",862,550,0,0d,1999d,"center",-5);
				game.display.splashTextChunky("mod_prompt4",game.TCMoffwhite,game.TCMblack,0f,8,"IS LIT",862,635,5,0d,1999d,"center",-5);
			} else if(BBQinOrderCount < 3){
				int newCount = 3 - BBQinOrderCount;
				game.display.splashTextChunky("mod_prompt3",game.TCMoffwhite,game.TCMblack,0f,7,newCount+" MORE TO LITE",862,555,0,0d,1999d,"center",-5);
				game.display.splashTextChunky("mod_prompt4",game.TCMoffwhite,game.TCMblack,0f,7,"PLAYFIELD MODIFIER",862,625,0,0d,1999d,"center",-5);
			}
			BBQcompleteVideo = true;
		}
		if (game.logicMode.playfieldModifierShotLit == true){
			// Once the modifier is lit, each further in-order set adds 5 s up to 60. At 60 it
			// awards 1,000,000 points instead, e.g. 55 becomes 60, then the next set scores.
			if (game.playfieldMultiplierTimerStart < 60){
				game.playfieldMultiplierTimerStart += 5;
			} else {
				game.addScore(1000000);
			}
		} else if (BBQinOrderCount == 3){
            game.arrows[22].rainbowOn();
            game.logicMode.playfieldModifierShotLit = true;
		}

		game.callEvent("BBQ_complete");
		return true;
	}

	/// <summary>
	/// Unlike BBQcomplete this ignores standupMaskSwitch, always shows the splash and relights the
	/// letters with the target rising 0.1 s later.
	/// </summary>
	public bool muxManualIncrease(int theIncrease) {
		audioHelper.playSFX("BBQ_collected",-1,false,1f,0.5f);
		game.bonusMultiplier += theIncrease;
		game.display.videoSplash("collected_BBQ",100,0d,false,true);
		game.display.splashTextChunky("mod_prompt0",game.TCMoffwhite,game.TCMblack,0f,10,"NEW",862,100,4,0d,1999d,"center",-5);
		game.display.splashTextChunky("mod_prompt1",game.TCMoffwhite,game.TCMblack,0f,10,"SCORE MODIFIER",862,200,0,0d,1999d,"center",-5);
		game.display.splashTextChunky("mod_prompt2",game.TCMoffwhite,game.TCMblack,0f,20,game.getBonusMuxAsString(),862,380,0,0d,1999d,"center",-5);
		game.display.addAnimatedText(new textAnimate(game,"mod_prompt2","chunky",862,380,4,4,"shake","single"),"splash");
		resetBBQ(0.1);
		return true;
	}

	public bool sw_drop_target_active() {
		// Any state other than "up" (rising, being knocked down, already down) ignores the switch,
		// so coil-driven moves don't collect the middle B.
		if (this.dropTargetState != "up") {
			return true;
		}
		dropTargetState = "down";
		game.callEvent("drop_target_dropped");
		return true;
	}

	public bool targetUp() {
		// A switch state of 1 means the target is down. This returns true when it pulses up or is
		// suppressed, and false when already up.
		if(targetUpSuppress == true){return true;}
		if (game.getSwitchState("drop_target") == 1) {
			// Cancels pending checks and retries in both directions so an older knock-down retry
			// can't fight this lift.
			delaySystem.cancel_delayed("targetDownCheck",Name);
			delaySystem.cancel_delayed("targetUpCheck",Name);
			delaySystem.cancel_delayed("targetDownReTry",Name);
			delaySystem.cancel_delayed("targetUpReTry",Name);
			targetPulseUp();
			return true;
		}
		dropTargetState = "up";
		return false;
	}

	public void targetPulseUp(){
		// "rising" keeps sw_drop_target_active from scoring while the coil works. The switch is
		// checked 0.75 s after the pulse.
		this.dropTargetState = "rising";
		coilControl.coils["drop_reset_up"].pulse();
		delaySystem.delay("targetUpCheck",Name,0.75, delegate(){ targetUpCheck(); });
	}

	public void targetUpCheck(){
		if (game.getSwitchState("drop_target") == 1){
			liftTries++;
			// Retries one second apart. The fifth failed check logs an error, leaves the state
			// "down" and zeroes the count.
			if (liftTries == 5){
				game.errorLogger("Drop target RESET UP FAIL, check coil power and switch");
				dropTargetState = "down";
				this.liftTries = 0;
				return;
			}
			game.display.Text("Drop target still down, trying lift again #"+this.liftTries);
			delaySystem.delay("targetUpReTry",Name,1,delegate() { targetPulseUp(); });
		} else {
			dropTargetState = "up";
		}
	}


	/// <summary>
	/// Clears every pending lift or drop check first, so only this knock-down is in progress.
	/// </summary>
	public bool targetDown() {
		delaySystem.cancel_delayed("targetDownCheck",Name);
		delaySystem.cancel_delayed("targetUpCheck",Name);
		delaySystem.cancel_delayed("targetDownReTry",Name);
		delaySystem.cancel_delayed("targetUpReTry",Name);
		
		if(game.getSwitchState("drop_target") == 1) {
			game.display.Text("Drop target already down, taking no action");
			dropTargetState = "down";
			return true;
		}
		targetPulseDown();
		return true;
	}

	public void targetPulseDown(){
		// While the state is "manualDropping", the switch closing is not scored.
		this.dropTargetState = "manualDropping";
		coilControl.coils["drop_knock_down"].pulse();
		delaySystem.delay("targetDownCheck",Name,0.75, delegate(){ targetDownCheck(); });
	}

	public void targetDownCheck(){
		if (game.getSwitchState("drop_target") == 0){
			dropTries++;
			// Switch 0 after the pulse means still up. The fifth failure logs, leaves the state
			// "up" and zeroes the count.
			if (dropTries == 5){
				game.errorLogger("Drop target KNOCK DOWN FAIL, check coil power and switch");
				dropTargetState = "up";
				this.dropTries = 0;
				return;
			}
			game.display.Text("Drop target not down, trying drop again #"+this.dropTries);
			delaySystem.delay("targetDownReTry",Name,1,delegate() { targetPulseDown(); });
		} else {
			dropTargetState = "down";
		}
	}

	public void redrawCollectedBBQletters(){
		for (int i = 0; i<3; i++){
			// Relights the arrow for every letter still marked collected, using BBQtoArrow.
			if (BBQ[i] == 2){ game.arrows[BBQtoArrow[i]].bbqOn(true); }
		}
	}


	public bool sw_launchbutton_active(){
		game.display.Text("LAUNCH BUTTON PRESSED");

		// With no skill shot running, a press only ejects a ball sitting on the shooter switch.
		if (skillShotActive == false){
			if (game.getSwitchState("shooter") == 1){
				game.display.Text("DUMPING SHOOTER");
				coilControl.coils["autofire"].pulse();
			}
			return true;
		}
		if (shooterIsLoaded == false){ return true; }

		// SKILL SHOT STUFF
		if (skillShotState != 1 ){ return true; }
		skillShotState = 2;
		if (skillShotMoving == true){ skillShotMoving = false; }
		launchLightTimerStart = 5;
		launchLightTimer = launchLightTimerStart;
		game.display.murderOverlays();
		game.display.remove_chunky_text_by_name("hold_launch",true);
		revUp = true;
		// A large shake that mode_tick shrinks each tick, plus a faster launch-light blink, marks
		// the held state.
		xMax = 8;
		yMax = 10;
		maddenKick = true;
		maddenDir = true;
		needle = 60f;
		maddenPower = 10;
		// Hold time in seconds, counted down by mode_tick in 50-tick steps until auto-launch.
		maddenReleaseSeconds = game.ball_launch_SS_holdTime;
		maddenReleaseTicks = 0;
		StringBuilder msg = new StringBuilder("RELEASE "); msg.Append(maddenReleaseSeconds);
		game.display.baseTextChunky("holdTimer",game.TCMoffwhite,game.TCMblack,-10,0f,7,msg.ToString(),1010,72,0,"TCM_1","center");
		game.display.addAnimatedText(new textAnimate(game,"holdTimer","chunky",1010,72,4,4,"shake","single"),"base");
		audioHelper.playSFX("chainsaw_button_rev",-1,false,1f,0.5f);
		audioHelper.clearFades();
		audioHelper.stopSFX(7);
		// The idle loop on channel 7 is stopped and a louder loop on channel 8 fades in.
		// skillShotLaunch fades channel 8 out again.
		audioHelper.playSFX("chainsaw_idle_louder",8,true,0,0.5f);
		audioHelper.fadeSFXChannelTo(8,0.75f,0.25f);
		return true;
	}

	public bool sw_launchbutton_inactive(){
		if (skillShotActive == false){ return true; }
		if (skillShotLaunched == true){ return true; }
		// Releasing a button that was held at setup makes the shot ready for a real press.
		if (skillShotState == 0){
			skillShotState = 1;
			return true;
		}
		if (skillShotState != 2){ return true; }
		// Only a release after a counted press launches, using the needle's position at that
		// moment.
		skillShotState = 3;
		skillShotLaunch();
		Warden.set_launch_light(true);
		return true;
	}



	public void startSkillShot(){
		BBQinOrderCount = 0;
		// A timeout of 0 or less disables the auto-launch timeout.
		if (game.ballLaunchTimeoutSeconds > 0){
			timeOutActive = true;
			timeOutTicks = 0;
			timeOutSeconds = 0;
		} else {
			timeOutActive = false;
		}

		// Resets the drop target retry counts before targetUp below may start a lift.
		dropTries = 0;
		liftTries = 0;

		if (game.getSwitchState("shooter") == 1){
			shooterIsLoaded = true;
		} else {
			shooterIsLoaded = false;
		}

		game.display.Text("Setting up SKILL SHOT");
		needle = 60f;
		swapText = 49;
		targetUp();
		skillShotSwitch[0] = 0; skillShotSwitch[1] = 0; skillShotSwitch[2] = 0;
		launchLightTimerStart = 20;
		launchLightTimer = launchLightTimerStart;
		launchLight = true;
		Warden.set_launch_light(true);
		skillShotMoving = true;
		skillShotLaunched = false;
		secondsTick = 0;
		skillShotSuccess = false;
		shakeDir = true;
		shakeX = 0f;
		shakeY = 0f;
		revUp = false;
		xMax = 1.5f;
		yMax = 2;
		int ballUp = game.getCurrentBall();
		// secondsRollover becomes 50 on ball 1, 40 on ball 2 and 30 from ball 3 on, so the arrow
		// cycles faster on later balls.
		if (ballUp > 3){ ballUp = 3; }
		secondsRollover = 60 - (ballUp * 10);
		bbqLight = 4;
		game.arrows[bbqLight].bbqOn(false);
		timerActive = true;
		audioHelper.playSFX("chainsaw_idle",7,true,0,0.5f);
		audioHelper.fadeSFXChannelTo(7,0.5f,0.25f);
		shootBallPrompt(false);

		//set arrow values...
		int order = UnityEngine.Random.Range(0, 3);
		int baseValue = game.players[game.getCurrentPlayer()-1].skillShotBaseValue;
		for(int i=0;i<3;i++){
			arrowValue[order] = baseValue;
			baseValue += 200000;
			order++;
			if (order > 2){ order = 0; }
		}
		// A launch button already down here yields state 0, so that press can't count until it is
		// released.
		if(game.getSwitchState("launchbutton") == 1){
			skillShotState = 0;
		} else {
			skillShotState = 1;
		}

		// Set last, so mode_tick does nothing until all the fields above are ready.
		skillShotActive = true;

	}

	public void shooterLoaded(){
		// Ignored once a press has been taken or the shot has resolved (99), so a later ball on
		// the shooter can't re-arm it.
		if (skillShotState >= 2){ return; }
		shooterIsLoaded = true;
	}

	public bool evt_ball_ending() {
		return true;
	}

    /// <summary>
    /// Draws every skill shot layer at its rest position. Each arrow's value is placed 90 px right
    /// of its marker, and mode_tick moves and refills these items by name.
    /// </summary>
    public void update_display() {
        game.display.videoBase("progress_type1",-1d);
		game.display.baseImage("skillshot_BG","skillshot_BG",640,360,-1);
		game.display.baseImage("skillshot_needle","skillshot_needle",408,261,-2,needle);
		game.display.baseImage("skillshot_glass","skillshot_glass",0,-15,-3);
		for (int i=0;i<3;i++){
			game.display.baseImage("skillShotArrowBlack","skillShotArrowBlack_"+i,arrowLocSS[i,0],arrowLocSS[i,1],-5);
			game.display.baseTextChunky("value_SS"+i,game.TCMoffwhite,game.TCMblack,-5,3f,6,game.convertScore(arrowValue[i]),arrowLocSS[i,0]+90,arrowLocSS[i,1]-7,0,"TCM_1","left");
		}
		game.display.baseImage("skillShotArrow","skillShotArrow",arrowLocSS[bbqLight-4,0],arrowLocSS[bbqLight-4,1],-6,0f,0,65535,0,0.1f);
		// Starts blank. mode_tick writes HOLD LAUNCH or SKILL SHOT into it by name.
		game.display.baseTextChunky("hold_launch",game.TCMoffwhite,game.TCMblack,-10,0f,8," ",1000,72,0,"TCM_1","center");
		game.display.addAnimatedText(new textAnimate(game,"hold_launch","chunky",1000,72,3,3,"shake","single"),"base");
		game.basegamemode.draw_base_scores();
    }

	public bool evt_resume_game() {
		return true;
	}

}
