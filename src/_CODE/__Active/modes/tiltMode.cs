/*
 * Counts tilt switch hits during play. Each counted hit below the limit raises a warning with a
 * cooldown; the hit that reaches the limit tilts the ball. A tilt shuts off saves, flippers and
 * slings, raises the tilt event, and dumps the grinder if it is in use. ejectForTilt then checks
 * five ball holders one per call, pulsing each occupied one, and reschedules itself until all five
 * are done. evt_ball_started clears the count, cooldown, tilt and suppression for the next ball.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class tiltMode : Mode {
    public pinballController game;

    public int tiltWarningCount;
    public bool tilted;
    public int cooldown;
    public bool diverterMask;
    public bool tiltSuppressed;

    int checkWhich;

    public tiltMode(pinballController game) : base(game, 100, "tiltMode", "game") {
        this.game = game;
        tiltWarningCount = 0;
        cooldown = 0;
        tilted = false;
        tiltSuppressed = false;
    }
    public override void mode_tick() {
        if (cooldown > 0) {
            cooldown--;
        }
    }

    public bool evt_ball_started() {
        tiltWarningCount = 0;
        cooldown = 0;
        tilted = false;
        tiltSuppressed = false;
        return true;
    }

    /// <summary>
    /// Each guard returns without counting, so hits are ignored before a game, during a skill shot,
    /// after a tilt, in cooldown, while suppressed or masked, and while the trough window is open
    /// or draining is not allowed.
    /// </summary>
    public bool sw_tilt_active() {
        if (game.gameStarted == false) return true;
        if (game.bbqMode.skillShotActive) return true;
        if (tilted) return true;
        if (cooldown > 0) return true;
        if (tiltSuppressed) return true;
        if (game.trough.troTiltWindow > 0) return true;
        if (game.trough.canDrain == false) return true;
        if (diverterMask) return true;

        tiltWarningCount++;

        // Example: with tilt_warnings at 3, the first two counted hits raise tilt_warning and the
        // third tilts. After each warning, hits are ignored for tilt_cooldown * 50 ticks.
        if (tiltWarningCount >= game.tilt_warnings) {
            tiltHappened();
        } else {
            game.callEvent("tilt_warning");
            cooldown = (int)game.tilt_cooldown * 50;
        }
        return true;
    }

    public void tiltHappened() {
        game.display.Text("-------------------TILT !!!!!!!!!1----------------------");
        tilted = true;
        game.ballsavemode.disable_save();
        game.ballsavemode.disable_multiball_save();
        game.ballsavemode.update_lamps();
        game.flippermode.disable_flippers();
        game.slingmode.disable();
        game.callEvent("tilt");
        game.handleEvents();
        game.logicMode.modeProgress = false;

        if (game.logicMode.isGrinding || game.getSwitchState("grinder_loaded") == 1) { // At 0.3.4 we changed grinder loaded from a variable to a switch.
            game.logicMode.dumpGrinder(true);
        }
        // The eject walk always starts at the first holder, one second after the tilt.
        checkWhich = 0;
        delaySystem.delay("eject_gap_1_1000ms", Name, 1F, () => { ejectForTilt(); });
    }

    public bool setTiltSuppress(bool state) {
        game.display.Text("Tilt Suppressed set to: " + state.ToString());
        tiltSuppressed = state;
        return true;
    }

    public bool getTiltSuppressStatus() {
        game.display.Text("Tilt Suppressed Request, status: " + tiltSuppressed.ToString());
        return tiltSuppressed;
    }

    /// <summary>
    /// checkWhich picks the holder: 0 left middle scoop, 1 rear door scoop, 2 left front scoop, 3
    /// shooter, 4 back right VUK. An occupied holder is pulsed after a delay and the next check
    /// waits 1 second; an empty one moves on after 0.2 seconds. Example: with only the shooter
    /// loaded, steps 0 to 2 pass at 0.2-second gaps, the autofire pulses 0.5 seconds into step 3,
    /// and step 4 runs a second later.
    /// </summary>
    public void ejectForTilt() {
        byte willContinue = 0;
        switch (checkWhich) {
            case 0:
                if (game.getSwitchState("left_middle_scoop") == 1) {
                    willContinue = 1;
                    // The stronger pulse time is used when the entry switch is also closed.
                    if (game.getSwitchState("left_middle_scoop_entry") == 1) {
                        delaySystem.delay("Teject_1H", Name, 0.5, () => { coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time); });
                    } else {
                        delaySystem.delay("Teject_1L", Name, 0.5, () => { coilControl.coils["left_middle_scoop"].pulse(-1); });
                    }
                }
                break;
            case 1:
                if (game.getSwitchState("rear_door_scoop") == 1) {
                    willContinue = 1;
                    delaySystem.delay("Teject_2", Name, 0.5, () => { coilControl.coils["rear_door_scoop"].pulse(-1); });
                }
                break;
            case 2:
                if (game.getSwitchState("left_front_scoop") == 1) {
                    // A ball found here while a dump is flagged ends the dump. grinderOff is
                    // called, servo 5 is disabled and both grinder flags are cleared.
                    if (game.logicMode.grinderDumping == true) {
                        game.display.Text("ATTRACT: Grinder DUMP OVER");
                        game.logicMode.grinderOff(false);
                        game.logicMode.isGrinding = false;
                        pinAPI.disableServo(5);
                        game.logicMode.grinderDumping = false;
                        game.display.Text("Grinder dump complete");
                    }
                    willContinue = 1;
                    delaySystem.delay("Teject_3", Name, 0.5, () => { coilControl.coils["left_front_scoop"].pulse(-1); });
                }
                break;
            case 3:
                if (game.getSwitchState("shooter") == 1) {
                    willContinue = 1;
                    delaySystem.delay("Teject_4", Name, 0.5, () => { coilControl.coils["autofire"].pulse(coilControl.launchLowest); });
                }
                break;
            case 4:
                if (game.getSwitchState("back_right_VUK") == 1) {
                    willContinue = 1;
                    // The indexer is moved first, and the VUK pulse waits a full second instead of
                    // half.
                    game.hookLockMode.moveIndexer(4, false);
                    delaySystem.delay("Teject_5", Name, 1F, () => { coilControl.coils["upper_PF_VUK"].pulse(-1); });
                }
                break;
        }

        checkWhich = checkWhich + 1;
        if (checkWhich < 5) {
            if (willContinue == 1) {
                delaySystem.delay("eject_gap_1000ms", Name, 1F, () => { ejectForTilt(); });
            } else {
                delaySystem.delay("eject_gap_1000ms", Name, 0.2F, () => { ejectForTilt(); });
            }
        } else {
            // After the fifth check the walk resets and is not rescheduled.
            checkWhich = 0;
        }
    }

    /// <summary>
    /// Lamps are left unchanged by this mode.
    /// </summary>
    public override bool update_lamps() { return true; }
}
