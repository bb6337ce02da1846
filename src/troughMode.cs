/*
 * Tracks each ball through the trough, the shooter lane and the playfield. A change on any trough
 * switch restarts a settle countdown. When the countdown ends, or on a periodic fallback scan,
 * drainScan walks up from the expected drain slot and hands each landed ball to checkForSaves.
 * checkForSaves either queues a relaunch for a ball save or multiball save, or passes the drain on
 * to down_the_drain. Launching is a staged state machine in launch_lifecycle: the trough coil
 * pulses, then the troughjam and shooter switches advance the stage, validate_shooter auto-fires
 * queued balls, and the shooter opening returns the machine to idle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;

public class troughMode : Mode
{
/// <summary>
/// is_full also counts the trough as full when it holds the total minus this number;
/// reset_lock_count sets it back to zero.
/// </summary>
private int num_balls_locked;
public int num_balls_in_play;
public int num_balls_to_launch;
public int num_balls_to_stealth_launch;
public bool launch_in_progress;
public bool ball_save_active;
public double troughSettleTime;
public string[] positionSwitches;
public string drainswitch_string;
public bool firstlaunch;
public int last_trough_count;
public int min_trough_count;
public pinballController game;
public int max_balls_out;
public bool just_saved;
public List<string> troNamesLowToHigh = new List<string>();
public bool checking_shooter;
public long ballScored;
public double VALID_SHOOTER_DELAY_TIMER = .5;
public bool block_one_ball_event;

public bool ballDrained;
public bool canDrain;
public int shooterLoadTries;
public int troughTempPower;
public int powerChangeRate;
public int drainSwitch_number;


public int ballsInTrough;
public int ballsInTroughTarget;
/// <summary>
/// Balls counted as in play. It rises when the shooter lane is loaded or locked balls are released.
/// It falls on each drain handled by checkForSaves, on each lock, and when a chase ball is written
/// off.
/// </summary>
public int activeBalls;
public int lockedBalls;
public bool multiballActive;
/// <summary>
/// Balls still to be auto-launched for multiball; validate_shooter fires one per load and reloads
/// while this stays above zero.
/// </summary>
public int multiballsToLaunch;

public bool replaceBallActive;
/// <summary>
/// Replacement balls still to launch; validate_shooter works through them the same way as
/// multiballs, after any multiballs are done.
/// </summary>
public int replacingBallCount;

public bool softBall;
public bool suppressMBsavePrompt;

public string ASCIItro;

/// <summary>
/// Launch stage: 0 idle, 1 ready to pulse, 2 pulsed, 3 ball on troughjam, 4 ball past troughjam, 5
/// shooter switch made, 6 validated and waiting to leave the lane. New loads start only at 0;
/// otherwise the running load picks up the queued counts.
/// </summary>
public int launch_lifecycle;
public int ballsFoundOnGameStart;
/// <summary>
/// Drains that outlaneDrainLogic already ran through checkForSaves; drainScan uses up one per
/// landed ball instead of checking saves a second time.
/// </summary>
public int outlaneCount;


/// <summary>
/// When false, checkForSaves raises only MBdecrementManual and leaves multiballActive set for other
/// code to clear.
/// </summary>
public bool MBoverAutomatic=true;
public bool waitForSettle;
/// <summary>
/// Ticks left before the trough counts as settled; each change on a shooter, troughjam or troughN
/// switch sets it back to 50.
/// </summary>
public int settleTimerTro;
/// <summary>
/// Event names that checkDrainSettle deferred; drainScan raises them after its scan and then
/// empties the list.
/// </summary>
public List<string>scanCompleteFunctionCalls=new List<string>();
/// <summary>
/// Counts ticks between fallback scans while no settle countdown is running.
/// </summary>
public int manualScanTimer;
/// <summary>
/// Set to 70 on each trough switch change and counted down by one per tick.
/// </summary>
public int troTiltWindow;


    public troughMode(pinballController game,double settleTime,string jamSwitch,string[] troughSwitches):base(game,99999, "troughMode", "system")
    {
        this.game=game;
        firstlaunch = false;
        ball_save_active=false;
        num_balls_locked = 0;
        num_balls_in_play = 0;
        num_balls_to_launch = 0;
        num_balls_to_stealth_launch = 0;
        launch_in_progress=false;
        troughSettleTime=settleTime;
        positionSwitches=troughSwitches;

        
        last_trough_count=0;
        min_trough_count=0;
        max_balls_out=0;
        just_saved=false;
        checking_shooter=false;
        shooterLoadTries=0;

        // Slot number where the next drained ball is expected to land; evt_setup_trough sets it
        // from the real ball count.
        drainSwitch_number=1;

        multiballActive=false;
        multiballsToLaunch=0;

        // sw_any only checks whether a name is in this list, so the order of the entries has no
        // effect.
        troNamesLowToHigh.Add("shooter");
        troNamesLowToHigh.Add("troughjam");
        troNamesLowToHigh.Add("trough1");
        troNamesLowToHigh.Add("trough2");
        troNamesLowToHigh.Add("trough3");
        troNamesLowToHigh.Add("trough4");
        troNamesLowToHigh.Add("trough5");
        troNamesLowToHigh.Add("trough6");
        troNamesLowToHigh.Add("trough7");
        
    }

    #region Mode Interface

        /// <summary>
        /// The settle countdown comes first. When it reaches exactly zero, the trough is scanned if
        /// draining is allowed, and drainScanComplete fires either way. With no countdown running,
        /// a game in progress scans every 51 ticks, so a ball that lands is still found without a
        /// new switch change.
        /// </summary>
        public override void mode_tick()
        {
            if(settleTimerTro>0)
            {
           
                settleTimerTro-=1;
                if(settleTimerTro==0)
                {
                    if(canDrain)
                    {
                        
                        drainScan();
                        manualScanTimer=0;
                    }
                    game.callEvent("drainScanComplete");
                    
                }
            }
            else if(game.gameStarted && canDrain)
            {
                manualScanTimer+=1;

                if(manualScanTimer>50)
                {
                    manualScanTimer=0;

                    drainScan();
                }
                
            }
            

            if(troTiltWindow>0)
            {
                troTiltWindow-=1;
            }

            // The chase wait is started by down_the_drain. If no playfield switch ends it in
            // sw_any before the timer hits zero, the missing ball is written off: activeBalls
            // drops once more and basegamemode checks the drain.
            if(game.chaseDrainCheck)
            {
                game.chaseDrainTimer-=1;
                if(game.chaseDrainTimer==0)
                {
                    game.display.Text("No new switch hits while waiting for loose ball, draining");
                    activeBalls-=1;
                    debugBallEvent("BALL STUCK - UNRECOVERED");
                    game.chaseDrainCheck=false;
                    game.basegamemode.ballDrainCheck();
                }
            }
        }


        /// <summary>
        /// Clears the active and locked counts, the launch queues and both scan timers, so no scan
        /// from before the game is left pending.
        /// </summary>
        public bool evt_game_started()
        {
            activeBalls=0;
            lockedBalls=0;
            num_balls_locked = 0;
            num_balls_in_play = 0;
            num_balls_to_launch = 0;
            num_balls_to_stealth_launch = 0;
            manualScanTimer=0;
            settleTimerTro=0;
            return true;
        }

        /// <summary>
        /// Setting firstlaunch makes sw_shooter_inactive start ball search, the standard save and
        /// the stopwatch when this ball leaves the lane. Callbacks still queued from the previous
        /// ball are dropped.
        /// </summary>
        public bool evt_ball_started()
        {
            scanCompleteFunctionCalls.Clear();

            firstlaunch = true;
            suppressMBsavePrompt=false;

            return true;
        }

    #endregion

    #region Switch Hits
    public override void sw_any(int sw, string name, int state)
    {
        

        // The settle restart runs before the gameStarted check, so trough changes are also tracked
        // outside a game.
        if(troNamesLowToHigh.Contains(name))
        {
            settleTimerTro=50;
            troTiltWindow=70;
        }

        if(game.gameStarted==false)
        {
            return;
        }

        if(game.stuckBall || game.chaseBall)
        {
            if(canDrain)
            {
                //Checking stuck ball
                //fire chase logic and anything else coming in is false
                //this avoids "pinch" & "jam" hits firing this logic

                //if any switches other than flipper/tro are tripped, clear stuck ball
                    //don't clear if ball is still draining
                if(game.gameStarted==true)
                {
                    if(game.chaseDrainCheck)
                    {
                        // Flipper, eos and shooter switches, switches in the ballsearch standard
                        // mask, and switch numbers above 79 are not counted as playfield activity.
                        // Any other switch while the chase timer runs means the missing ball is
                        // still live, so the chase ends.
                        if(name.Contains("Flipper") || name.Contains("eos") || name.Contains("shooter"))
                        {
                            game.display.Text("----flipper abort");
                        }
                        else if(game.ballsearch.switchMaskStandard.Contains(name))
                        {
                            game.display.Text("----tro abort");
                        }
                        else if(sw>79)
                        {
                            game.display.Text("----cab abort");
                        }
                        else
                        {
                            if(game.chaseDrainTimer>0)
                            {
                                game.chaseDrainCheck=false;
                                game.chaseBall=false;
                                debugBallEvent("STUCK BALL RECOVERED ON PF");
                                stuckBallRecoveredMessage();
                            }
                        }
                    }
                
                }
            }
        }
    }

    #endregion

    #region custom methods

        //checks those trough switches that have fired after cooling period
        public void drainScan()
        {
            // Each pass that finds drainswitch_string closed counts one landed ball and moves the
            // expected slot up one. A pass on an open switch changes nothing, so the 7 passes
            // count the closed run upward. Example: slot 3, with trough3 and trough4 closed and
            // trough5 open, counts two balls and leaves the slot at 5. A slot above 7 stops the
            // walk.
            int scans=0;
            while(scans<7)
            {
                if(drainSwitch_number>7)
                {
                    break;
                }
                if(game.getSwitchState(drainswitch_string)==1)
                {

                    // This ball was already save-checked at the outlane, so it only moves the
                    // slot.
                    if(outlaneCount>0)
                    {
                        debugBallEvent("OUTLANE PRE-DRAIN LANDED: "+drainswitch_string);

                        drainSwitch_number+=1;
                        updateDrainSwitch(drainSwitch_number);
                        outlaneCount-=1;
                    }
                    else
                    {
                        
                        debugBallEvent("DRAIN SWITCH: "+drainswitch_string+" LANDED");
                        drainSwitch_number+=1;
                        updateDrainSwitch(drainSwitch_number);
                        checkForSaves();
                    }
                }
                scans+=1;
            }

            // Deferred events run after the scan, so they see the updated counts.
            foreach(string eventName in scanCompleteFunctionCalls)
            {
                game.display.Text("BALL SETTLE DONE: calling: evt_"+eventName+"()");
                game.callEvent(eventName);
            }
            scanCompleteFunctionCalls.Clear();
            
        }

        /// <summary>
        /// While the settle countdown runs, the event name is queued for the end of the next
        /// drainScan and true is returned. false means no settle is pending and nothing was queued.
        /// </summary>
        public bool checkDrainSettle(string callWhatWhenDone=null)
        {
            if(settleTimerTro>0)
            {
                game.display.Text("BALL SETTLE CHECK: when done call: evt_"+callWhatWhenDone+"()");
                scanCompleteFunctionCalls.Add(callWhatWhenDone);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the save check as soon as the ball is in the outlane, but only while a save is
        /// active; the true flag marks the ball for drainScan to skip later.
        /// </summary>
        public void outlaneDrainLogic()
        {
            if(game.ballsavemode.standardSaveActive || game.ballsavemode.multiballSaveActive)
            {
                checkForSaves(true);
            }
        }
        

        public int get_num_locked_balls()
        {
            return num_balls_locked;
        }

        public void reset_lock_count()
        {
            num_balls_locked = 0;
        }


        /// <summary>
        /// Handles one drained ball. In multiball it is either requeued under a multiball save or
        /// counted toward the MB events. With one ball in play, a standard save uses up the save
        /// and relaunches the ball; without one, the drain goes on to down_the_drain.
        /// </summary>
        public void checkForSaves(bool isOutlanePreDrain=false)
        {
            if(isOutlanePreDrain)
            {
                outlaneCount++;
            }


            bool MBsaveUsed=false;

            

            if(multiballActive)
            {
                game.display.Text("MULTIBALL SAVE CHECK");
                // A saved multiball ball is queued rather than ended. If a load is already
                // running, validate_shooter reloads while multiballsToLaunch is above zero, so
                // this ball still gets launched.
                if(game.ballsavemode.multiballSaveActive)
                {
                    pinAPI.blinkLight("launch_arrow",game.arrowColorJackpot,2,1,true);
                    activeBalls-=1;
                    multiballsToLaunch+=1;
                    //MB over or 0 checks
                    game.callEvent("MBdecrementDuringMBsave");
                    

                    if(suppressMBsavePrompt==false)
                    {
                        if(game.display.videoSplash("multiball_saved_m",25))
                        {
                            audioHelper.playSFX("multiball_saved",-1,false,1.00f,.5f);
                        }
                    }

                    if(launch_lifecycle==0)
                    {
                        game.display.Text("Loading saved MB ball into shooter lane");

                        load_shooter_lane(0);
                    }
                    else
                    {
                        game.display.Text("Loading saved MB ball after current load launches...");
                    }
                    
                }
                else
                {
                    activeBalls-=1;

                    // On tilt no MB events are raised; multiball simply ends once one ball
                    // remains.
                    if(game.tiltmode.tilted==true)
                    {
                        if(activeBalls==1)
                        {
                            multiballActive=false;
                        }
                        
                    }
                    else
                    {
                        //multiBallDecrement? This can't be here or it will fire each drain!
                        if(MBoverAutomatic)
                        {
                            // The active count left after this drain picks the event. Example: 3
                            // active, one drains, 2 left gives MBdecrement; the next drain leaves
                            // 1, which gives MBover and clears multiballActive.
                            switch(activeBalls)
                            {
                                case 0:
                                    game.callEvent("MBzero");
                                    game.handleEvents();
                                    multiballActive=false;
                                    debugBallEvent("MB ZERO");

                                    break;
                                case 1:
                                    game.callEvent("MBover");
                                    game.handleEvents();
                                    multiballActive=false;
                                    debugBallEvent("MB OVER");

                                    break;
                                default:
                                    game.callEvent("MBdecrement");
                                    game.handleEvents();
                                    debugBallEvent("MB DEC");
                                    break;
                            }
                        }
                        else
                        {
                            game.callEvent("MBdecrementManual");
                            game.handleEvents();
                            debugBallEvent("MB DEC MANUAL");

                        }


                    }
                }
            }
            else
            {
                //standard load for 1-ball or chaser the next ball
                game.display.Text("STANDARD SAVE CHECK");
                // The decrement happens before the save check, so a saved ball is counted again
                // only when it reaches the shooter switch.
                activeBalls-=1;
                // savingBall makes validate_shooter auto-fire the replacement. If a load is
                // already in progress, that launch is taken to be the saved ball.
                if(game.ballsavemode.standardSaveActive)
                {
                    pinAPI.blinkLight("launch_arrow",game.arrowColorJackpot,2,1,true);
                    if(game.display.videoSplash("ball_saved_m",50))
                    {
                        audioHelper.playSFX("ball_save",-1,false,.5f,.5f);
                    }

                    audioHelper.speechRange("ballsave_",9);
                    //savetime->0
                    game.ballsavemode.disable_save();
                    game.ballsavemode.savingBall=true;

                    if(launch_lifecycle==0)
                    {
                        load_shooter_lane(0);
                    }
                    else
                    {

                        //Assume it's on the way because there's a launch in progress
                        
                    }
                }
                else
                {
                    //no regular save for one ball, on to the next
                    down_the_drain();
                    return;
                    

                }
                


                
            }

            // Reached only when the ball was not already passed to down_the_drain. On tilt, the
            // drain is still forwarded once no balls are active.
            if(MBsaveUsed==false)
            {
                //everything goes out the window at tilt
                if(game.tiltmode.tilted && activeBalls==0)
                {
                    down_the_drain();
                }
            }

            

        }


        /// <summary>
        /// The expected drain slot sits one above the balls found. Example: 4 balls in the trough
        /// gives slot trough5.
        /// </summary>
        public bool evt_setup_trough()
        {
            //Go check for stuck if needed to promote release balls back into trough
            checkStuckRelease();

            ballsFoundOnGameStart=countTroughBalls();
            updateDrainSwitch(countTroughBalls()+1);

            return true;
        }

        /// <summary>
        /// Slot 8 lies above trough7, so drainScan stops at once until something resets the slot.
        /// </summary>
        public void checkStuckRelease()
        {
            if(game.stuckBall)
            {
                if(countTroughBalls()==game.num_balls_total)
                {
                    game.display.Text("Stuck balls made it back to trough");

                    stuckBallRecoveredMessage();
                    game.machinemode.setStuckBallState(false);
                    updateDrainSwitch(8);

                }
                else
                {
                    game.display.Text("Stuck balls HAVE NOT made it back to trough");
                }
            }
        }


        /// <summary>
        /// firstlaunch makes the ball-start actions (ball search, standard save, stopwatch) run
        /// again when the replacement leaves the lane.
        /// </summary>
        public void replaceLockedBalls(int howMany)
        {
            pinAPI.blinkLight("launch_arrow",game.arrowColorJackpot,2,1,true);
            firstlaunch=true;
            replaceBallActive=true;
            replacingBallCount+=howMany;
            game.display.Text("Replacing balls");

            if(launch_lifecycle==0)
            {

                load_shooter_lane(0);
            }
        }


        //The outlane should handle the count, send details to validate shooter to take work off the ready-to-go path
        public void replaceOutlaneBalls(int howMany)
        {
            // Same as replaceLockedBalls except that firstlaunch is left alone, so no new standard
            // save starts.
            pinAPI.blinkLight("launch_arrow",game.arrowColorJackpot,2,1,true);
            replaceBallActive=true;
            replacingBallCount+=howMany;


            if(launch_lifecycle==0)
            {

                load_shooter_lane(0);
            }
        }

        /// <summary>
        /// Launches one extra ball and sets chaseBall, so the next drain down_the_drain sees starts
        /// a wait for the stuck ball instead of a normal drain check.
        /// </summary>
        public void addChaseBall()
        {
            pinAPI.blinkLight("launch_arrow",game.arrowColorJackpot,2,1,true);
            game.chaseBall=true;
            replaceBallActive=true;
            replacingBallCount+=1;
            
            if(launch_lifecycle==0)
            {
                load_shooter_lane(0);
            }
        }


        /// <summary>
        /// The arrow blinks and a load starts only when idle; otherwise the running load picks up
        /// multiballsToLaunch in validate_shooter.
        /// </summary>
        public void addMultiballs(int howMany)
        {
            multiballActive=true;
            multiballsToLaunch+=howMany;

            if(launch_lifecycle==0)
            {
                pinAPI.blinkLight("launch_arrow",game.arrowColorJackpot,2,1,true);
                load_shooter_lane(0);
            }
            else
            {
                //The ball is on the way to shoot, other methods will take care of the ball
            }
        }

        /// <summary>
        /// Keeps the slot number and its switch name in step; drainScan reads the name and other
        /// code reads the number. Example: 5 gives trough5.
        /// </summary>
        public void updateDrainSwitch(int theNumber)
        {

            drainSwitch_number=theNumber;
            StringBuilder drainText = new StringBuilder("trough");
            drainText.Append(drainSwitch_number.ToString());
            drainswitch_string=drainText.ToString();
   
        }

    #endregion

    #region

        /// <summary>
        /// Moves one ball from active to locked and returns how many stay active.
        /// </summary>
        public int physicalBallLocked(string lockedVia="null")
        {
            activeBalls-=1;
            lockedBalls+=1;
            
            debugBallEvent(lockedVia);
            return activeBalls;

        }

        /// <summary>
        /// Reverses physicalBallLocked for howMany balls at once.
        /// </summary>
        public void lockedToActive(int howMany,string releasedVia="null")
        {
            activeBalls+=howMany;
            lockedBalls-=howMany;
            debugBallEvent(releasedVia);
        }

    #endregion

    #region

        public void ballOffShooter()
        {
            ballLaunchSound();
            coilControl.coils["autofire"].pulse(-1);
        }

        /// <summary>
        /// When draining is allowed, a chase ball goes through the wait logic and every other drain
        /// goes to basegamemode.ballDrainCheck. When draining is not allowed, the drain is read as
        /// a sign of a stuck or chase state, and those flags are cleared.
        /// </summary>
        public void down_the_drain()
        {
            if(game.gameStarted==false)
            {
                return;
            }

            if(game.trough.canDrain)
            {

                if(game.chaseBall)
                {
                    //new ball at chase should be inactive
                    //Need to check 4 seconds for additional switch hit

                    if(game.chaseDrainCheck)
                    {
                        // A drain during the wait is the stuck ball itself: it is counted out here
                        // and the drain check runs.
                        if(game.chaseDrainTimer>0)
                        {
                            game.chaseDrainCheck=false;
                            game.chaseBall=false;
                            activeBalls-=1;
                            debugBallEvent("STUCK BALL RECOVERED IN DRAIN");

                            stuckBallRecoveredMessage();
                            game.basegamemode.ballDrainCheck();
                        }
                    }
                    else
                    {
                    
                        // The first drain after a chase launch starts a 200-tick wait, counted
                        // down in mode_tick; the message calls it 4 secs.
                        game.display.Text("Chase ball drained - wait for loose ball 4 secs");
                        waitForStuckMessage();

                        game.chaseDrainCheck=true;
                        game.chaseDrainTimer = 200;
                    }
                
                }
                else
                {
                    game.basegamemode.ballDrainCheck();
                }
            }
            else
            {
                game.display.Text("________________________BALL SHOULDN'T BE DRAINING, CHECKING FOR STUCK");

                if(game.chaseBall)
                {
                    game.chaseBall=false;
                    game.display.Text("Clearing CHASE ball");

                    stuckBallRecoveredMessage();

                }
                if(game.stuckBall)
                {
                    game.display.Text("Clearing STUCK ball");
                    stuckBallRecoveredMessage();

                    // checkStuckRelease clears the stuck state only if every ball is back in the
                    // trough.
                    checkStuckRelease();
                }

            }

        }

        public void ballLaunchSound()
        {
            if(game.gameStarted)
            {
                audioHelper.playSFX("ball_launched_standard",-1,false,1.00f,.5f);
            }
        }
        

    #endregion

    #region ball handling
        /// <summary>
        /// Counts trough7 down to trough1 plus troughjam; the shooter is shown but not counted.
        /// ASCIItro marks each slot with o for filled or - for empty, using * or + at the expected
        /// drain slot. Example: slot 4 with trough1-3 filled gives ---+ooo, then j- and |_|s.
        /// game.ballsMissing is set to the total minus this count.
        /// </summary>
        public int countTroughBalls()
        {
            int answer=0;
            StringBuilder ascii = new StringBuilder("");
            int troughNumber=7;
            while(troughNumber>0)
            {
                StringBuilder theswitch = new StringBuilder("trough"+troughNumber.ToString());
                if(game.getSwitchState(theswitch.ToString())==1)
                {
                    answer+=1;
                    if(drainSwitch_number==troughNumber)
                    {
                        ascii.Append("*");
                    }
                    else
                    {
                        ascii.Append("o");
                    }
                }
                else
                {
                    if(drainSwitch_number==troughNumber)
                    {
                        ascii.Append("+");
                    }
                    else
                    {
                        ascii.Append("-");
                    }
                }
                troughNumber-=1;
            }

            if(game.getSwitchState("troughjam")==1)
            {
                ascii.Append("jo");
                answer+=1;
            }
            else
            {
                ascii.Append("j-");
            }

            if(game.getSwitchState("shooter")==1)
            {
                ascii.Append("|o|s");
            }
            else
            {
                ascii.Append("|_|s");
            }

            game.ballsMissing=game.num_balls_total-answer;
            ASCIItro=ascii.ToString();
            return answer;
        }

        public bool is_full()
        {
            
            // A ball left in the shooter lane is fired out and the trough is not reported full.
            if(game.getSwitchState(game.machinemode.shooterswitch)==1)
            {

                ballLaunchSound();
                coilControl.coils["autofire"].pulse(-1);
                return false;
            }
            if(countTroughBalls()==game.num_balls_total)
            {
                return true;
            }
            else if(countTroughBalls()==(game.num_balls_total-num_balls_locked))
            {
                    return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a fresh load cycle at stage 1, with zero tries, coil power back to the configured
        /// trough value and no power step.
        /// </summary>
        public void load_shooter_lane(int count)
        {

            launch_in_progress=true;
            launch_lifecycle=1;
            shooterLoadTries=0;
            troughTempPower=(byte)game.coil_settings.trough.value;
            powerChangeRate=0;

            load_from_trough();

        }


        /// <summary>
        /// The first try pulses at default power. Later tries raise troughTempPower by
        /// powerChangeRate each time. The fifth try logs a jam or load error, resets the power,
        /// pulses at default and restarts the count. Example with step 1 from power P: P+1, P+2,
        /// P+3, then the error and a reset.
        /// </summary>
        private void load_from_trough()
        {
            if(launch_lifecycle==1)
            {
                if(shooterLoadTries==0)
                {
                    coilControl.coils["trough"].pulse(-1);
                    shooterLoadTries=1;
                }
                else
                {
                    //Something is bad and we hit a switch
                    shooterLoadTries+=1;

                    if(shooterLoadTries==5)
                    {
                        if(powerChangeRate==3)
                        {
                            tro_info("TROUGH BALL JAM ERROR");
                            game.errorLogger("Trough ball jam error",false);
                        }
                        else
                        {
                            tro_info("TROUGH LOAD ERROR");
                            game.errorLogger("Trough load to shooter lane error",false);
                        }

                        //reset power to as fail safe in case the power switches put the power too far off
                        troughTempPower=(byte)game.coil_settings.trough.value;
                        powerChangeRate=0;

                        coilControl.coils["trough"].pulse(-1);
                        shooterLoadTries=1;
                    }
                    else
                    {
                        troughTempPower+=powerChangeRate;
                        coilControl.coils["trough"].pulse(troughTempPower);
                        game.display.Text(".................Clear power: "+troughTempPower);
                    }
                
                }
                
                //prep next 
                launch_lifecycle=2;
                
                // check_shooter runs 2 seconds after each pulse unless sw_shooter_active cancels
                // it when the ball arrives.
                delaySystem.delay("check_Load_Good",Name,2,()=>{check_shooter();});
               

            }
        }

        /// <summary>
        /// Shows the trough error overlay and removes it after 2 seconds.
        /// </summary>
        private void tro_info(string message)
        {
            clearTroInfo();
            game.display.baseTextChunkyCredits("tro_message",8,message,640,340,6);
            game.display.baseImage("info_slice","tro_slice",640,340,-50,0,0,65535,0,0,true,true,100);


            delaySystem.delay("remove_tro_info",Name,2,()=>{clearTroInfo();});
        }

        public void clearTroInfo()
        {
            game.display.remove_chunky_text_by_name("tro_message",false);
            game.display.remove_image_by_name("tro_slice",false);
        }


        /// <summary>
        /// Moves the launch from stage 2 to 3 only; troughjam hits at any other stage change
        /// nothing.
        /// </summary>
        public bool sw_troughjam_active()
        {
            if(game.gameStarted==false)
            {
                return true;
            }

            if(launch_lifecycle==2)
            {
                launch_lifecycle=3;
            }
            return true;
        }

        /// <summary>
        /// Moves the launch from stage 3 to 4 once the ball has cleared troughjam.
        /// </summary>
        public bool sw_troughjam_inactive()
        {
            if(game.gameStarted==false)
            {
                return true;
            }

            if(launch_lifecycle==3)
            {
                launch_lifecycle=4;
            }
            return true;
            
        }

        /// <summary>
        /// At stage 4 the ball came from the trough, so the expected drain slot moves down one
        /// (e.g. 5 to 4). The active count rises, the load watchdog is cancelled and validation
        /// runs 0.5 seconds later. A shooter hit at any other stage fires the ball out after 0.75
        /// seconds.
        /// </summary>
        public bool sw_shooter_active()
        {
            if(game.gameStarted==false)
            {
                return true;
            }

            if(launch_lifecycle==4)
            {
              


                launch_lifecycle=5;
                drainSwitch_number-=1;
                updateDrainSwitch(drainSwitch_number);
                activeBalls+=1;
                debugBallEvent("SHOOTER LANE LOADED");

                delaySystem.cancel_delayed("check_Load_Good",Name);

                    
                delaySystem.delay("validate_shooter",Name,.5,()=>{validate_shooter();});
            }
            else
            {
                //Catch weird shooter switches
                delaySystem.delay("scram!",Name,.75,()=>{ballOffShooter();});
            }

            return true;
        }

        /// <summary>
        /// Launches in a fixed order: queued multiballs first, then replacements, then a saved
        /// ball. An ordinary new ball is not fired and stays in the lane.
        /// </summary>
        public void validate_shooter()
        {
            game.bbqMode.shooterLoaded();
            launch_lifecycle=6;

            if(multiballsToLaunch>0)
            {

                // declareLaunch stays at -1, the value the other pulses in this file use, unless
                // softBall picks coilControl.launchLowest.
                int declareLaunch=-1;
                if(softBall)
                {
                    declareLaunch=coilControl.launchLowest;
                }

                ballLaunchSound();

                coilControl.coils["autofire"].pulse(declareLaunch);

                debugBallEvent("MB TRO LAUNCH");

                multiballsToLaunch-=1;

                if(multiballsToLaunch>0)
                {
                    // The next multiball load starts 1 second after this launch.
                    delaySystem.delay("load_next_MB",Name,1,()=> {load_shooter_lane(0); });
                    
                }
                else
                {
                    delaySystem.delay("shooterblinkoff_MB",Name,1.5,()=>{pinAPI.led_disable("launch_arrow",1,true);});
                }


            }
            else if(replacingBallCount>0)
            {
                int declareLaunch=-1;
                if(softBall)
                {
                    declareLaunch=coilControl.launchLowest;
                }

                ballLaunchSound();

                coilControl.coils["autofire"].pulse(declareLaunch);
                debugBallEvent("REPLACE TRO LAUNCH");


                
                

                replacingBallCount-=1;
                if(replacingBallCount>0)
                {
                    delaySystem.delay("load_next_replacement",Name,1,()=> {load_shooter_lane(0); });
                    
                }
                else
                {
                    replaceBallActive=false;
                    delaySystem.delay("shooterblinkoff_replace",Name,1.5,()=>{pinAPI.led_disable("launch_arrow",1,true);});
                }
            }
            else
            {
                // The delay named validate_shooter only switches off the launch arrow; it does not
                // validate again.
                if(game.ballsavemode.savingBall)
                {
                    coilControl.coils["autofire"].pulse(-1);
                    game.ballsavemode.savingBall=false;
                    debugBallEvent("BALL SAVE");
                    delaySystem.delay("validate_shooter",Name,1.5,()=>{pinAPI.led_disable("launch_arrow",1,true);});
                }
            }
            
            
        }

        /// <summary>
        /// Clears bbqMode.shooterIsLoaded whenever the lane opens, but ends the launch only from
        /// stage 6.
        /// </summary>
        public bool sw_shooter_inactive()
        {
            

            game.bbqMode.shooterIsLoaded=false;

            if(launch_lifecycle==6)
            {
                launch_lifecycle=0;
            
                // The ball-start effects begin only here, when the ball actually leaves the lane.
                if(firstlaunch)
                {
                    //Setup things that need to fire to actually start a new ball
                    //When the ball leaves the shooter system
                    //So effects sync up

                    game.display.Text("FIRST LAUNCH");
                    checking_shooter=false;
                    num_balls_to_launch = 0;
                    launch_in_progress=false;
                    firstlaunch=false;
                    
                    //start ballsearch 
                    game.ballsearch.ball_first_launch();

                    //start base ball save
                    game.ballsavemode.start_standard_save(game.standard_ballsave_time,false);

                    //start stopwatch
                    game.startStopWatch();

                }

                
            }

                        
            return true;
        }



        /// <summary>
        /// A ball held on troughjam gets an extra trough pulse to free it.
        /// </summary>
        public override void balls_missing()
        {
            if(game.getSwitchState("troughjam")==1)
            {
                //trough jam, need to unstick it
                coilControl.coils["trough"].pulse(-1);
                
              
            }
        }



        /// <summary>
        /// Runs when the shooter switch has not been reached 2 seconds after a pulse. A closed
        /// troughjam means the ball is stuck there, so each retry adds 3 to the power; otherwise it
        /// adds 1. Resetting the stage to 1 lets load_from_trough pulse again.
        /// </summary>
        public void check_shooter(bool play_ls=true)
        {
            if(game.getSwitchState("troughjam")==1)
            {
                powerChangeRate=3;
                game.display.Text("----------TRO JAM DETECTED");
            }
            else
            {
                powerChangeRate=1;
                game.display.Text("----------LOAD FAIL");
            }
            
            
            launch_lifecycle=1;//prepare to try again
            load_from_trough();

        }

        public void debugBallEvent(string whatHappened)
        {
            // The count comes first so that ASCIItro and ballsMissing are current in the status
            // line.
            int lookAtTrough=countTroughBalls();
            game.display.Text(ASCIItro+" ACTIVE: "+activeBalls+" LOCKED: "+lockedBalls+" HOOKED: "+game.hookLockMode.lockedHookBalls+" TRO: "+lookAtTrough+" <"+whatHappened+">");
        }

        /// <summary>
        /// Removes any message already on screen, shows the recovered banner and removes it after 2
        /// seconds.
        /// </summary>
        public void stuckBallRecoveredMessage()
        {
            clearStuckInfo();
            game.display.baseTextChunkyCredits("stuck_text",11,"STUCK BALL RECOVERED",640,340,4);
            game.display.baseImage("info_slice","volume_info_slice",640,340,-50,0,0,65535,0,0,true,true,100);

            delaySystem.delay("remove_stuck_info",Name,2,()=>{clearStuckInfo();});
        }

        public void clearStuckInfo()
        {
            game.display.remove_chunky_text_by_name("stuck_text",false);
            game.display.remove_image_by_name("volume_info_slice",false);
        }


        /// <summary>
        /// Uses the same text and image names as the recovered banner, so either clear method
        /// removes either message; this one stays for 3.5 seconds.
        /// </summary>
        public void waitForStuckMessage()
        {
            clearWaitStuckInfo();
            game.display.baseTextChunkyCredits("stuck_text",11,"WAITING FOR STUCK BALL",640,340,4);
            game.display.baseImage("info_slice","volume_info_slice",640,340,-50,0,0,65535,0,0,true,true,100);

            delaySystem.delay("remove_waitstuck_info",Name,3.5,()=>{clearWaitStuckInfo();});
        }

        public void clearWaitStuckInfo()
        {
            game.display.remove_chunky_text_by_name("stuck_text",false);
            game.display.remove_image_by_name("volume_info_slice",false);
        }


    #endregion
}
