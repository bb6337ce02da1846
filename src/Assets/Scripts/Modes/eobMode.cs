using TMPro;
using UnityEngine;

//Handles End of Ball Stuff.
public class eobMode : Mode {

    public pinballController game;
    public bool modeStarted;
    public bool leftIn;
    public bool rightIn;
    public long total_bonus;
    public long targets_smashed;
    public long orbits;
    int modeProgressBonus;
    int comboBonus;
    int totalBonus;
    bool startTotalsFromHere;


    public eobMode(pinballController game) : base(game, 100, "eobmode", "game") {
        this.game = game;
        modeStarted = false;
        leftIn = false;
        rightIn = false;
        total_bonus = 0;
        targets_smashed = 0;
        orbits= 0;
    }

    public void endOfBall() {
        startTotalsFromHere = true;
        //We need to setup ShowTotalsMode with the bonus stuff.
        //...and start the blood smearin' light show.
        modeStarted = true;
        leftIn = false;
        rightIn = false;
        game.lightShows.eob_blood_start.play(2, false, null);
        delaySystem.delay("eob_blood", Name, 0.5, delegate() {
            game.lightShows.eob_blood_end.play(0);

            game.logicMode.comboOff(false);
            
            pinAPI.led_disable((byte)0, 76, true);
        });


        //Is ShowTotalsShowing?!!?!?
        if (game.showTotalsMode.modestarted) {
            //End it, add our bonus stuff...
            game.showTotalsMode.endOfBallFlag = true;
            // Totals already showing and closed to new items: award the bonus straight away and
            // end the ball here, with no end-of-ball entries.
            if (!game.showTotalsMode.canUpdate) {
                // bonusMultiplier is a percentage added on top, truncated by integer division. For
                // example, 10000 bonus at 50 gives 10000 + 5000 = 15000. The int product can
                // overflow for large totals.
                int bonusAmount = (totalBonus) + ((totalBonus * game.bonusMultiplier) / 100);
                game.addScore(bonusAmount, 0.5);
                audioHelper.fadeAmbienceChannelOut(1f);
                audioHelper.fadeMusicChannelOut(1f);
                game.callEvent("ball_ended", 0D);
                return;
            }
            else {
                // The running totals display takes our entries, so it must not be started a second
                // time below.
                startTotalsFromHere = false;
            }
        }

        //Tilt?  Then just let em see what they got so far
        if (game.tiltmode.tilted) {
            // A tilt shows the entry only and never awards the stored bonus.
            game.showTotalsMode.addModeTotal("END OF BALL", "TILT", " ", " ");
        }
        //no tilt...build up bonus stuff
        else {
            if (modeProgressBonus > 0) {
                game.showTotalsMode.addModeTotal("END OF BALL", "MODE PROGRESS", game.convertScore(modeProgressBonus), " ");
            }
            if (comboBonus > 0) {
                game.showTotalsMode.addModeTotal("END OF BALL", "COMBO BONUS", game.convertScore(comboBonus), " ");
            }
            
            if (totalBonus > 0) {
                if (game.bonusMultiplier > 0) {
                    game.showTotalsMode.addModeTotal("END OF BALL", "TOTAL BONUS +" +game.getBonusMuxAsString(), game.convertScore(totalBonus), " ");
                }
                else {
                    game.showTotalsMode.addModeTotal("END OF BALL", "TOTAL BONUS", game.convertScore(totalBonus), " ");
                }
                int bonusAmount = (totalBonus) + ((totalBonus * game.bonusMultiplier) / 100);
                game.addScore(bonusAmount, 0.5);
            }
            else {
                //Did we get nuttin at all?
                if (game.showTotalsMode.total_itemName.Count == 0) {
                    game.showTotalsMode.addModeTotal("END OF BALL", "NO BONUS", game.convertScore(0), " ");
                }
            }
           
        }

        //if we are doing totals we need to start it up here!
        if (startTotalsFromHere) {
            game.showTotalsMode.runModeTotals(true);
        }

    }

    //Clear the bonus totals - we called this when we get a new ball
    public void clearBonuses() {
        modeProgressBonus = 0;
        comboBonus = 0;
        totalBonus = 0;
    }

    //returns how much went in, so we can compare it
    public int addModeProgressBonus(int mux=1) {
        // Grows with ball number. For example, scoreBase 1000 on ball 3 with mux 1 gives 6000.
        int bonusAmount = (game.scoreBase * 2) * game.ball * mux;
        modeProgressBonus += bonusAmount;
        totalBonus += bonusAmount;
        return bonusAmount;
    }

    public int addComboBonus(int howMuch) {
        comboBonus += howMuch;
        totalBonus += howMuch;
        return howMuch;
    }

    public bool evt_ball_ended() {
        modeStarted = false;
        return true;
    }

    public bool evt_ball_started() {
        // Bonuses never carry over between balls.
        clearBonuses();
        return true;
    }

}
