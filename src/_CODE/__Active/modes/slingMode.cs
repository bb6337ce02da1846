/*
 * Drives the two slingshots. It looks up their coil and switch numbers and binds each switch to
 * its coil as an auto action at ball start. It unbinds them when the ball ends or on disable, and
 * adds score with an optional sound when a sling switch goes active. It also keeps pools of kill
 * and jackpot voice clip names, plays them in order by index, and calls Shuffle on a pool each
 * time it has been used up.
 */
using UnityEngine;
using System.Collections.Generic;


public class slingMode : Mode {
    pinballController game;

    public byte coil_leftSling;
    public byte coil_rightSling;
    public byte switch_leftsling;
    public byte switch_rightsling;

    /// <summary>
    /// Clip name pools. Each one is read in order through its matching index field below and
    /// shuffled again when that index wraps.
    /// </summary>
    List<string> killMale = new List<string>();
    List<string> killFemale = new List<string>();
    List<string> jackpotDialog = new List<string>();
    List<string> jackpotSuperDialog = new List<string>();

    /// <summary>
    /// When true, sling hits make no sound but still score.
    /// </summary>
    public bool anySwitchSuppress;

    int killMaleIndex;
    int killFemaleIndex;
    int jackpotSpeechIndex;
    int jackpotSuperSpeechIndex;

    public slingMode(pinballController game) : base(game, 100, "slingmode", "game") {
        this.game = game;

        coil_leftSling = coilControl.getNumber("left_sling_coil");
        coil_rightSling = coilControl.getNumber("right_sling_coil");

        switch_leftsling = SwitchConfig.getSwitchNumber("sling_left_switch");
        switch_rightsling = SwitchConfig.getSwitchNumber("sling_right_switch");

        pinAPI.clearSwitch(switch_leftsling, 1);
        pinAPI.clearSwitch(switch_rightsling, 1);

        // i runs from 1 to 13, so the pool holds 13 names, kill_M_1 to kill_M_13, which matches
        // the wrap check of index > 12 in killSoundMale.
        for (int i = 1; i < 14; i++) {
            killMale.Add("kill_M_" + i);
        }
        killMale.Shuffle();

        for (int i = 1; i < 14; i++) {
            killFemale.Add("kill_F_" + i);
        }
        killFemale.Shuffle();

        // Seven names each, _0 to _6, so jackpotSpeechDelayed wraps after index 6.
        for (int i = 0; i < 7; i++) {
            jackpotDialog.Add("jackpot_" + i);
            jackpotSuperDialog.Add("super_jackpot_" + i);            
        }
        jackpotDialog.Shuffle();
        jackpotSuperDialog.Shuffle();
    }

    /// <summary>
    /// Plays the current clip, then advances. After the 13th clip (index 12) the index returns to 0
    /// and the pool is shuffled for a new order.
    /// </summary>
    public void killSoundMale() {
        audioHelper.playSFX(killMale[killMaleIndex], -1, false, 1.0F, 0.5F);
        killMaleIndex++;
        if (killMaleIndex > 12) {
            killMaleIndex = 0;
            killMale.Shuffle();
        }
    }

    public void killSoundFemale() {
        audioHelper.playSFX(killFemale[killFemaleIndex], -1, false, 1.0F, 0.5F);
        killFemaleIndex++;
        if (killFemaleIndex > 12) {
            killFemaleIndex = 0;
            killFemale.Shuffle();
        }
    }

    public void delaySpeech(string theSpeech, double delayTime) {
        delaySystem.delay("speechDelayed", Name, delayTime, () => { audioHelper.playVoice(theSpeech, false); });
    }

    /// <summary>
    /// A delayTime of exactly 0 plays the line at once. Any other value queues it through
    /// delaySystem, 0.5 seconds by default.
    /// </summary>
    public void jackpotSpeech(bool isSuper = false, double delayTime = 0.5) {
        if (delayTime == 0) {
            jackpotSpeechDelayed(isSuper);
            return;
        }
        delaySystem.delay("jackpotSpeechDelayed", Name, delayTime, () => { jackpotSpeechDelayed(isSuper); });
    }

    /// <summary>
    /// Regular and super jackpot lines keep separate indices, so playing one kind never advances
    /// the other's rotation.
    /// </summary>
    public void jackpotSpeechDelayed(bool isSuper = false) {
        if (!isSuper) {
            audioHelper.playVoice(jackpotDialog[jackpotSpeechIndex], false);
            jackpotSpeechIndex++;
            if (jackpotSpeechIndex > 6) {
                jackpotSpeechIndex = 0;
                jackpotDialog.Shuffle();
            }
        } else {
            audioHelper.playVoice(jackpotSuperDialog[jackpotSuperSpeechIndex], false);
            jackpotSuperSpeechIndex++;
            if (jackpotSuperSpeechIndex > 6) {
                jackpotSuperSpeechIndex = 0;
                jackpotSuperDialog.Shuffle();
            }
        }
    }

    public bool sw_sling_left_switch_active() {
        slingSFX("sling_left");
        // Score is added even when anySwitchSuppress mutes the sound.
        game.addScore(7110, 0D);
        return true;
    }

    public bool sw_sling_right_switch_active() {
        slingSFX("sling_right");
        game.addScore(7110, 0D);
        return true;
    }

    public void slingSFX(string which) {
        if (!anySwitchSuppress)
            audioHelper.playSFX(which, -1, false, 1.0F, 0.5F);
    }

    public void disable() {
        pinAPI.clearAutoAction(switch_leftsling);
        pinAPI.clearAutoAction(switch_rightsling);
    }

    public void enable() {
        // These handlers never pulse the sling coils themselves. The kick comes from this
        // switch-to-coil auto action, and the handlers only score and play sound.
        pinAPI.setAutoAction(switch_leftsling, coil_leftSling, 0, 1);
        pinAPI.setAutoAction(switch_rightsling, coil_rightSling, 0, 1);
    }

    public bool evt_ball_started() {
        enable();
        return true;
    }
    /// <summary>
    /// Same unbinding as disable, so the slings stay dead between balls until evt_ball_started
    /// calls enable.
    /// </summary>
    public bool evt_ball_ending() {
        pinAPI.clearAutoAction(switch_leftsling);
        pinAPI.clearAutoAction(switch_rightsling);
        return true;
    }
}
