/*
 * Fires the knocker and shaker coils in timed sequences through delaySystem. knockerCounts stores
 * a count and schedules knockerKnock, which pulses the coil and schedules itself again while
 * knocks remain. shakeItBaby raises two flags on their own timers, then sets the shaker's hold
 * time and duty and pulses it. The fixed-length methods and chainsawChop just call it with preset
 * values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class knockerShakerMode : Mode {
    //Define Class Variables
	public pinballController game;
    public int knockerhits;
    public bool shakerActive;
    
	public knockerShakerMode (pinballController game) 
		: base(game, 100, "knockerShakerMode", "system")
    {
        this.game = game;
    }

    public void knockerCounts(int count=1)
    {
        // Any pending count is overwritten. With count 3 the knocks come at 0.1s, 0.9s and 1.7s. A
        // count of 0 or less still gives one knock, because knockerKnock pulses before it checks
        // the count.
        knockerhits=count;
        AnonDelayedHandler knockerTempCounter = delegate() {
            knockerKnock();
        };
        delaySystem.delay("execute_knocker", this.Name , 0.1 , knockerTempCounter, null);

    }

    void knockerKnock()
    {

        coilControl.coils["knocker"].pulse(-1);

        if (knockerhits > 0)
        {
            knockerhits = knockerhits - 1;
            if (knockerhits > 0)
            {
                AnonDelayedHandler knocker = delegate() {
                    knockerKnock();
                };
                delaySystem.delay("execute_knocker", this.Name , 0.8 , knocker, null);
            }
        }


    }

    public void shakeItBaby(int time_ms=250, int duty=25)
    {
        // The mask lasts 0.5s longer than the shake itself. For example, 250 ms gives 0.75s.
        double shaker_mask_time = ((double)time_ms / 1000) + 0.5;

		game.hookLockMode.shakerIgnore = true;

		AnonDelayedHandler endShakerMask = delegate() {
			game.hookLockMode.shakerIgnore = false;
		};
		delaySystem.delay("shakerMask", this.Name , shaker_mask_time, endShakerMask, null);


        shakerActive = true;

		AnonDelayedHandler endShake = delegate() {
			shakerActive = false;
		};
		delaySystem.delay("shakerMaskOff", this.Name , (double)time_ms / 1000, endShake, null);


        pinAPI.disableCoil(coilControl.getNumber("shaker"));
        coilControl.coils["shaker"].configureCoilHold(time_ms, (byte)duty);
        coilControl.coils["shaker"].pulse(-1);
    }

    public void shake_1_sec()
    {
        shakeItBaby(1000, 25);
    }

    public void shake_1p5_sec()
    {
        shakeItBaby(1500, 25);
    }

    public void shake_2_sec()
    {
        shakeItBaby(2000, 25);
    }

    public void shake_3_sec()
    {
        shakeItBaby(3000, 25);
    }

    public void chainsawChop()
    {
        // The second shake starts at 0.5s, 0.1s after the 400 ms first shake ends, and runs at a
        // lower duty.
        shakeItBaby(400, 22);

		AnonDelayedHandler chop = delegate() {
			shakeItBaby(1500, 12);
		};
	
		delaySystem.delay("chainsawChop_gap", this.Name , 0.5, chop, null);
    }

}
