/*
 * Frees stuck balls by firing coils and moving mechanisms at each place on the playfield that can
 * hold a ball. There are three independent sequences. attractModeSearch checks one place per call
 * and returns a delay hint. bootSearchStart chains itself through eight kick steps using
 * delaySystem. The in-game search is armed by startGameModeSearch and then driven by mode_tick,
 * which calls the chosen phase method whenever tickCounter reaches tickTarget. Each phase method
 * advances searchWhich and resets the counter, and its last step calls endGameSearch, which clears
 * the shared state and hands control back to game.ballsearch.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class myBallSearch : Mode {

	public pinballController game;
	/// <summary>
	/// Gates mode_tick; set by startGameModeSearch and cleared by endGameSearch.
	/// </summary>
	public bool searching;
	/// <summary>
	/// True while the boot chain runs; evt_drainScanComplete uses it to decide whether a full
	/// trough should stop the chain.
	/// </summary>
	public bool bootSearchActive;
	/// <summary>
	/// Index of the next boot step, 0 to 7; reset to 0 when the chain completes or is stopped.
	/// </summary>
	private int checkWhichBoot;
	/// <summary>
	/// Step within the current game-mode phase, starting at 1.
	/// </summary>
	private int searchWhich;
	/// <summary>
	/// Round-robin index for attractModeSearch, 0 to 8, wrapping back to 0.
	/// </summary>
	private int checkWhich;
	/// <summary>
	/// Selects the phase method mode_tick dispatches to (1, 2 or 3).
	/// </summary>
	private int searchPhase;

	/// <summary>
	/// Counts mode_tick calls since the last step; a step runs only when this exactly equals
	/// tickTarget, so each resetTimer to 0 is what lets the next step happen.
	/// </summary>
	private int tickCounter;
	private int tickTarget;

	/// <summary>
	/// Registered with priority 9999 and type "system".
	/// </summary>
	public myBallSearch (pinballController game) : base (game, 9999, "myBallSearch", "system") {

		this.game = game;
		this.searching = false;

		this.checkWhich = 0;
	}

	public override void mode_tick(){

		if(searching){

			tickCounter++;
			// If searchPhase is not 1, 2 or 3, no case matches and resetTimer is never called, so
			// the counter simply keeps climbing past the target.
			if(tickCounter == tickTarget){

				switch (searchPhase){

				  case 1:
				    gameModeSearchPhase1();
				    break;

				  case 2:
				    gameModeSearchPhase2();
				    break;

				  case 3:
				  	gameModeSearchPhase3();
				  	break;

				}

			}
		}
	}

	/// <summary>
	/// Checks only the place at checkWhich, then advances it, so nine calls cover all places.
	/// Returns 45 when nothing was found there and 0 when a ball was found and an eject was
	/// scheduled.
	/// </summary>
	public int attractModeSearch(){

		int result = 0;
		string ball_name = null;

		switch (this.checkWhich){

		  case 0:
		    // Each eject case turns on the 48V supply at once and fires the coil 0.5 s later
		    // through delaySystem.
		    if(game.getSwitchState("left_middle_scoop") == 1){
		    	result = 1;
		    	ball_name = "left_middle_scoop";
		    	pinAPI.enable_48Vcoil();

		    	// With the entry switch also closed the scoop gets the high pulse time; otherwise
		    	// pulse(-1) is used.
		    	if(game.getSwitchState("left_middle_scoop_entry") == 1){

			    	delaySystem.delay("eject_1H", this.Name, 0.5, delegate() {
					  coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
					});
			    }else{

		    		delaySystem.delay("eject_1L", this.Name, 0.5, delegate() {
					  coilControl.coils["left_middle_scoop"].pulse(-1);
					});
			    }

		    }
		    break;

		  case 1:
		    if(game.getSwitchState("rear_door_scoop") == 1){
		    	result = 1;
		    	ball_name = "rear_door_scoop";
		    	pinAPI.enable_48Vcoil();

		    	delaySystem.delay("eject_2", this.Name, 0.5, delegate() {
				  coilControl.coils["rear_door_scoop"].pulse(-1);
				});
		    }
		    break;

		  case 2:
		    if(game.getSwitchState("left_front_scoop") == 1){

		    	// A ball in the front scoop during a grinder dump ends the dump: the grinder is
		    	// stopped, servo 5 is disabled and both grinder flags are cleared.
		    	if(game.logicMode.grinderDumping){
		    		game.display.Text("ATTRACT: Grinder DUMP OVER");
		    		game.logicMode.grinderOff();
		    		game.logicMode.isGrinding = false;
		    		pinAPI.disableServo(5);
		    		game.logicMode.grinderDumping = false;
		    		game.display.Text("Grinder dump complete");
		    	}

		    	result = 1;
		    	ball_name = "left_front_scoop";
		    	pinAPI.enable_48Vcoil();

		    	delaySystem.delay("eject_3", this.Name, 0.5, delegate() {
				  coilControl.coils["left_front_scoop"].pulse(-1);
				});
		    }
		    break;

		  case 3:
		    if(game.getSwitchState("shooter") == 1){
		    	result = 1;
		    	ball_name = "shooter";
		    	pinAPI.enable_48Vcoil();

		    	delaySystem.delay("eject_4", this.Name, 0.5, delegate() {
				  coilControl.coils["autofire"].pulse(coilControl.launchLowest);
				});
		    }
		    break;

		  case 4:
		    if(game.getSwitchState("right_trap_ball") == 1){
		    	result = 1;
		    	ball_name = "right_trap_ball";
		    	pinAPI.enable_48Vcoil();

		    	delaySystem.delay("eject_4", this.Name, 0.5, delegate() {
				  game.freezerMode.freezer_post_down();
				});
		    }
		    break;

		  case 5:
		    if(game.getSwitchState("back_right_VUK") == 1){
		    	result = 1;
		    	ball_name = "back_right_VUK";
		    	pinAPI.enable_48Vcoil();
		    	// The indexer is moved to position 4 first, and the VUK fires a full second later.
		    	game.hookLockMode.moveIndexer(4, false);

		    	delaySystem.delay("eject_5", this.Name, 1f, delegate() {
				  coilControl.coils["upper_PF_VUK"].pulse(-1);
				});
		    }
		    break;

		  case 6:
		    // Any of the three hook switches triggers this case. It sets the indexer to 0, then
		    // back to 4 after 2 s. result stays 0, so the call still returns 45.
		    if(game.getSwitchState("hook_1") == 1 || game.getSwitchState("hook_2") == 1 || game.getSwitchState("hook_3") == 1){

	    		pinAPI.enablePWM();
		    	game.hookLockMode.moveIndexer(0, false);
		    	
		    	delaySystem.delay("indexReset", this.Name, 2f, delegate() {
				  	game.hookLockMode.moveIndexer(4, false);
				});

		    }
		    break;

		  case 7:
		    // Unlike the other cases, this one acts when diverter_down reads 0.
		    if(game.getSwitchState("diverter_down") == 0){

		    	result = 1;
		    	ball_name = "diverter_down";
		    	pinAPI.enable_48Vcoil();

		    	delaySystem.delay("eject_7", this.Name, 0.5, delegate() {
				  
				  	game.hookLockMode.opengate();

				});
		    }
		    break;

		  case 8:

		  	// A dump starts only if one isn't already running. result 2 keeps the coils on for 5 s
		  	// instead of 3 s.
		  	if(game.getSwitchState("grinder_loaded") == 1 && !game.logicMode.grinderDumping){

		  		result = 2;
		    	ball_name = "grinder_ball";

		    	game.logicMode.dumpGrinder();
		  	}

		    break;

		}

		int searchResult = 0;

		// Results 1 and 2 both set returnBalls and schedule turn_off_coils_ballsearch; they differ
		// only in the delay.
		switch (result){
			  case 0:
			    searchResult = 45;
			    break;

			  case 1:

			  	game.display.Text("BALL IN: [" + ball_name + "] returning to trough...");

				game.ballsearch.returnBalls = true;

				delaySystem.delay("coils_off", this.Name, 3f, delegate() {
			  		game.ballsearch.turn_off_coils_ballsearch();
				});

			    searchResult = 0;
			    break;

			  case 2:

			  	game.display.Text("BALL IN: [" + ball_name + "] returning to trough...");

				game.ballsearch.returnBalls = true;
				
				delaySystem.delay("coils_off", this.Name, 5f, delegate() {
			  		game.ballsearch.turn_off_coils_ballsearch();
				});

			    searchResult = 0;
			    break;

			  case 99:
			    searchResult = 40;
			    break;
		}

		// Example: checkWhich 8 becomes 9, which is then wrapped to 0.
		this.checkWhich += 1;

		if(this.checkWhich > 8){
			this.checkWhich = 0;
		}

		return searchResult;


	}

	/// <summary>
	/// Runs one step per call and reschedules itself every 0.75 s under the name "boot_search"
	/// until steps 0 to 7 have run, so a full pass spans about 5.25 s after the first step. 48V is
	/// enabled on every call and disabled after the last step.
	/// </summary>
	public void bootSearchStart(){

		pinAPI.enable_48Vcoil();

		this.bootSearchActive = true;

		switch (this.checkWhichBoot){

		  case 0:
		    game.display.Text("Boot search starting...");
		    game.hookLockMode.moveIndexer(0, false);
		    coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
		    break;

		  case 1:
		    coilControl.coils["rear_door_scoop"].pulse(-1);
		    game.logicMode.dumpGrinder();
		    break;

		  case 2:
		    game.hookLockMode.moveIndexer(1, false);
		    coilControl.coils["left_front_scoop"].pulse(-1);
		    break;

		  case 3:
		    coilControl.coils["autofire"].pulse(coilControl.launchLowest);
		    break;

		  case 4:
		    game.freezerMode.freezer_post_down();
		    game.hookLockMode.moveIndexer(0, false);
		    break;

		  case 5:
		    game.hookLockMode.opengate();
		    break;

		  case 6:
		    game.hookLockMode.moveIndexer(4, false);
		    break;

		  case 7:
		    coilControl.coils["upper_PF_VUK"].pulse(-1);
		    game.hookLockMode.opengate();
		    break;

		}

		this.checkWhichBoot += 1;

		// Tested after the increment, so the call that ran step 7 sees 8 and ends the chain.
		if(this.checkWhichBoot < 8){

		    delaySystem.delay("boot_search", this.Name, 0.75f, delegate() {
			  	bootSearchStart();
			});

		}else{

			game.display.Text("Boot search complete");
			
		    this.checkWhichBoot = 0;
			this.bootSearchActive = false;

			pinAPI.disable_48Vcoil();
		}


	}

	public void bootSearchStop(){

	    this.checkWhichBoot = 0;
		this.bootSearchActive = false;
		game.logicMode.grinderOff();
		game.hookLockMode.moveIndexer(4, false);

		// Cancelling by name stops a step that is already scheduled from running and continuing
		// the chain.
		delaySystem.cancel_delayed("boot_search", this.Name);

	}

	/// <summary>
	/// tickCounter starts at tickTarget - 1 (19), so the very next mode_tick reaches 20 and runs
	/// step 1 at once. Later steps wait a full tickTarget of ticks after each resetTimer.
	/// </summary>
	public void startGameModeSearch(int whichPhase){

		Debug.Log("Start game mode ball search Phase " + whichPhase);
					
		this.searching = true;
		this.searchWhich = 1;
		this.searchPhase = whichPhase;

		this.tickTarget = 20;
		this.tickCounter = (this.tickTarget - 1);

	}

	/// <summary>
	/// Seven steps. After step 1 the gap is 25 ticks. Step 7 ends the search with a gap of 3.
	/// </summary>
	public int gameModeSearchPhase1(){

		switch (searchWhich){
		  case 1:

		    game.logicMode.dumpGrinder();
		    game.hookLockMode.moveIndexer(1, false);
		    coilControl.coils["meat_grinder_divert"].pulse(-1);
		    break;

		  case 2:

		  	game.hookLockMode.moveIndexer(4, false);
		  	
		    // The scoop is added to game.ballsearch's switch mask before the kick; step 3 clears
		    // the mask.
		    game.ballsearch.addSwitchMask("left_middle_scoop");

		    // middleScoopGap is held true for 1 s around the kick.
		    game.logicMode.middleScoopGap = true;
			coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);

			delaySystem.delay("eject_scoop_middle_SEARCH", this.Name, 1.0f, delegate() {
		    	game.logicMode.middleScoopGap = false;
			});
		    break;

		  case 3:
		    game.ballsearch.clearSwitchMask();

		    // The VUK is kicked only when lockRightVUKlocked is false.
		    if(!game.hookLockMode.lockRightVUKlocked){
		    	game.ballsearch.addSwitchMask("back_right_VUK");
		    	game.hookLockMode.kickVUKforHookLock();
		    }

		    coilControl.coils["meat_grinder_divert"].pulse(-1);
		    game.doorMode.doorManual("half");
		    break;

		  case 4:
		  	game.doorMode.updateDoor();
		    game.ballsearch.clearSwitchMask();

		    if(!game.freezerMode.frozenBall){
		    	game.freezerMode.freezer_post_down();
		    }

		    break;

		  case 5:
		    // Toggles the door: it is closed when doorPosition is 0 and opened otherwise.
		    if(game.doorMode.doorPosition == 0){
				game.doorMode.doorManual("close");
			}else{
				game.doorMode.doorManual("open");
			}
		    break;

		  case 6:
		    game.doorMode.eject_scoop_rear();
		    game.hookLockMode.opengate(0.5f, false);
		    break;

		  case 7:
		    
		    
		    game.hookLockMode.hookBallRevert();
		    game.doorMode.updateDoor();

		    // After this, searching is false, so the increment and tickTarget below drive no
		    // further steps; startGameModeSearch sets searchWhich back to 1.
		    endGameSearch("timeout", 3);

		    break;

		}

		// resetTimer makes the next step wait the full tickTarget.
		this.searchWhich++;
		this.tickTarget = 25;
		this.resetTimer();

		return 0;
	}

	/// <summary>
	/// Eight steps, 20 ticks apart. Step 8 ends the search with a gap of 3.
	/// </summary>
	public int gameModeSearchPhase2(){

		switch (searchWhich){
		  case 1:

		    game.logicMode.dumpGrinder();

		    game.hookLockMode.opengate(0.2f, false);
		    break;

		  case 2:


		    if(!game.hookLockMode.lockRightVUKlocked){
		    	game.ballsearch.addSwitchMask("back_right_VUK");
		    	game.hookLockMode.kickVUKforHookLock();
		    }

		    break;

		  case 3:
		    game.hookLockMode.opengate(0.5f, false);
		    break;

		  case 4:

		    game.ballsearch.clearSwitchMask();
		    game.doorMode.eject_scoop_rear();
		    game.doorMode.doorManual("half");
		    break;


		  case 5:

		    game.logicMode.eject_scoop_front();
		    game.ballsearch.addSwitchMask("left_middle_scoop");

		    game.logicMode.middleScoopGap = true;
			coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);

			delaySystem.delay("eject_scoop_middle_SEARCH", this.Name, 1.0f, delegate() {
		    	game.logicMode.middleScoopGap = false;
			});

		    break;

		  case 6:
		  	game.doorMode.updateDoor();
		    game.hookLockMode.opengate();
		    game.doorMode.eject_scoop_rear();
		    break;

		  case 7:
		    
		    game.ballsearch.clearSwitchMask();
		    coilControl.coils["meat_grinder_divert"].pulse(-1);
		    break;

		  case 8:
		    
		    endGameSearch("timeout", 3);

		    break;

		}



		this.tickTarget = 20;

		this.searchWhich++;
		this.resetTimer();

		return 0;
	}

	/// <summary>
	/// Eight steps, 15 ticks apart. Step 8 ends the search with a gap of 5.
	/// </summary>
	public int gameModeSearchPhase3(){

		switch (searchWhich){
		  case 1:
		    game.ballsearch.clearSwitchMask();

		    game.logicMode.dumpGrinder();
		    game.hookLockMode.moveIndexer(4, false);

		    game.doorMode.eject_scoop_rear();
		    break;

		  case 2:

		    game.logicMode.eject_scoop_front();

		    if(!game.hookLockMode.lockRightVUKlocked){
		    	game.ballsearch.addSwitchMask("back_right_VUK");
		    	game.hookLockMode.kickVUKforHookLock();
		    }

		    break;

		  case 3:
		    
		  	game.ballsearch.clearSwitchMask();
		    game.ballsearch.addSwitchMask("left_middle_scoop");

		    game.logicMode.middleScoopGap = true;
			coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);

			delaySystem.delay("eject_scoop_middle_SEARCH", this.Name, 1.0f, delegate() {
		    	game.logicMode.middleScoopGap = false;
			});
		    break;

		  case 4:
		    game.logicMode.eject_scoop_front();
		    game.doorMode.doorManual("half");
		    break;

		  case 5:
		    coilControl.coils["meat_grinder_divert"].pulse(-1);
		    break;

		  case 6:
		  	game.doorMode.updateDoor();

		    if(!game.freezerMode.frozenBall){
		    	game.freezerMode.freezer_post_down();
		    }

		    break;

		  case 7:
		    game.doorMode.eject_scoop_rear();
		    break;

		  case 8:
		    
		    endGameSearch("timeout", 5);

		    break;

		}

		this.tickTarget = 15;

		this.searchWhich++;
		this.resetTimer();

		return 0;
	}

	public bool evt_vuk_load_good_search(){

		return true;
	}

	public void resetTimer(){

		this.tickCounter = 0;

	}

	/// <summary>
	/// "cancel" shows a message and passes returnAsWell as false. "found", "timeout" and any other
	/// type pass true. gapTilNext is forwarded to reset_search.
	/// </summary>
	public void endGameSearch(string type, int gapTilNext = 0){

		bool returnAsWell = true;

		switch (type){

		  case "found":
		    Debug.Log("Game ball search: BALL FOUND");
		    break;

		  case "timeout":
		  	Debug.Log("Game ball search: TIMEOUT");
		    break;

		  case "cancel":
		  	game.display.Text("Game ball search: CANCELLED");
		  	returnAsWell = false;
		    break;

		}

		this.searching = false;
		this.searchWhich = 1;
		this.tickCounter = 0;

		game.ballsearch.clearSwitchMask();

		game.hookLockMode.hookBallRevert();
	    game.doorMode.updateDoor();

		game.ballsearch.reset_search(returnAsWell, gapTilNext);

	}

	/// <summary>
	/// A missing-ball report starts the boot search chain.
	/// </summary>
	public override void balls_missing(){

		this.bootSearchStart();
	
	}

	/// <summary>
	/// Always returns true. While a boot search runs, it stops the search when the trough holds
	/// every ball, or one fewer if allowGameStartWith1BallMissing is set. Example: with 4 balls
	/// total and that flag set, 3 in the trough stops it.
	/// </summary>
	public bool evt_drainScanComplete(){

		if(!this.bootSearchActive){
			return true;
		}

		if(game.trough.countTroughBalls() == game.num_balls_total){
			game.display.Text("Game ball search: ALL BALLS FOUND");
			this.bootSearchStop();
		}else if(game.allowGameStartWith1BallMissing == true && game.trough.countTroughBalls() == (game.num_balls_total-1)){
			game.display.Text("Game ball search: ALL BALLS FOUND");
			this.bootSearchStop();
		}

		return true;
	}

}
