/*
 * Runs a timed spinning-saw award wheel. The constructor fills twelve slots with cash, points or
 * feature awards and turns off tilt, cash-in, scoop selection and second counting while it runs.
 * mode_tick then drives a state machine that slides the saw in, spins it while attaching the award
 * labels, winds it down after the action button or a timeout, and settles it exactly on a slot.
 * The final rotation angle picks the slot that giveAward pays out. slotAward, slotMoney,
 * slotPoints and awards are parallel by slot index. Ending takes two steps 0.25 seconds apart,
 * which undo the constructor's changes and queue the mode for termination.
 */
using System.Collections.Generic;
using UnityEngine;
using Mgl;
using Newtonsoft.Json;

public class mystery : Mode {

    pinballController game;
    bool modestarted;
    float[] slots = new float[] { 0, 30, 60, 90, 120, 150, 180, -150, -120, -90, -60, -30 };
    /// <summary>
    /// Counts ticks spent spinning in state 1 for the auto-stop, then is reset to 0 and reused in
    /// state 10 as the wait before the mode ends.
    /// </summary>
    int tickTimer = 65535;

    /// <summary>
    /// Award code per slot: 0 pays slotMoney, 1 pays slotPoints, and 2 to 10 and 100 to 112 are
    /// feature awards handled in giveAward; any code of 2 or more marks the slot as taken for
    /// findNextEmpty.
    /// </summary>
    int[] slotAward = new int[12];
    double[] slotMoney = new double[12];
    long[] slotPoints = new long[12];


    float sawRotation = 0;
    float sawX = 900;
    int xPos = 900;
    int xPosBG = 700;
    int bloodSound = 0;
    int bloodCount = 0;
    /// <summary>
    /// Ticks until the next blood splatter while spinning; it is only counted down while above -1.
    /// </summary>
    int bloodTimer = -1;
    /// <summary>
    /// Step of the saw state machine in mode_tick: 99 slide in, 98 settle, 1 spin, 2 wind down, 5
    /// to 7 wobble, 10 wait to end.
    /// </summary>
    int sawState = 99;
    /// <summary>
    /// Rotation added per tick during wind-down, lowered by 0.25 each tick from 30 until it is
    /// exactly 0.
    /// </summary>
    float windDownSpeed = 30;
    int randoTimeout = 0;
    double moneyAward = 0;

    /// <summary>
    /// Label text for each slot, with the same index as slotAward; feature awards overwrite the
    /// cash or points text in place.
    /// </summary>
    List<string> awards = new List<string>();

    GameObject blade;
    /// <summary>
    /// Number of labels already placed on the blade; the action button only works once this reaches
    /// 12.
    /// </summary>
    int index = 0;

    float finalRotation = 0;


    public mystery(pinballController game) : base(game, 100, "mysteryMode", "game") {
        game.tiltmode.setTiltSuppress(true);
        game.basegamemode.suppressBaseUpdate = true;

        this.game = game;
        modestarted = true;
        game.countSeconds = false;


        game.logicMode.actionCashInEnable = false;

        game.showTotalsMode.resetNextLit();

        game.combomode.endSlice(false);
        
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        game.display.videoSplash("mystery_meat_start", 100, 0.3, false, true);
        delaySystem.delay("mysteryStart", Name, 0.5, delegate {
            game.display.videoBase("mystery_BG", -1);
        }, null);
        // The blade image is only created in this second delayed callback; until then blade is
        // null and mode_tick returns early.
        delaySystem.delay("mysteryStart2", Name, 1.0f, delegate {
            game.display.baseImage("machine_cover", xPos+223, 360, -9, 0, 0, 65535, 0, 0);
            blade = game.display.baseImage("blade_2", xPos+400, 360, -5, 0, 0, 65535, 0, 0);
            game.display.scale_image("blade_2", 122f);
            game.display.baseImage("machine_BG", xPos-3, 360, -4, 0, 0, 65535, 0, 0);

            audioHelper.playSFX("sawEnters", -1, false, 1, 0.5f);

            moveSaw((int)sawX);

        }, null);
        tickTimer = 0;


        // The integer Range excludes its upper bound, so the first splatter comes after 10 to 24
        // ticks and the auto-stop gets 0 to 14 extra ticks.
        bloodTimer = 10 + UnityEngine.Random.Range(0, 15);
        randoTimeout = UnityEngine.Random.Range(0, 15);

        game.logicMode.scoopSelectionPaused = true;
        game.logicMode.update_lamps();
        pinAPI.led_color("mystery_scoop", game.arrowColorModeActive, 1);

        // Slots 0 to 5 start as cash awards of a whole 1 to 4 dollars.
        for (int i = 0; i < 6; i++) {
            slotMoney[i] = UnityEngine.Random.Range(1, 5);
            slotAward[i] = 0;
            awards.Add("$" + slotMoney[i].ToString("0.00"));
        }

        int multiplier = 1;

        // With more than one player, the player with the lowest score gets double points; both
        // sides of the comparison are 1-based player numbers.
        if (game.getPlayerCount() > 1 && whichPlayerHasLeastPoints() == game.getCurrentPlayer()) multiplier = 2;
        // Slots 6 to 11 start as points: 1 to 5 million, times the ball number, times the
        // multiplier. For example, 4 million on ball 3 for a trailing player gives 24 million.
        for (int i = 6; i < 12; i++) {
            int points = UnityEngine.Random.Range(1, 6) * 1000000;
            points = points * game.ball;
            points = points * multiplier;
            slotAward[i] = 1;
            slotPoints[i] = points;
            awards.Add(game.convertScore(points));
        }



        //ALWAYS LIT EXTRA BALL
        if (game.players[game.getCurrentPlayer() - 1].extra_ball_lit == 0 && game.ball > -1) {
            // findNextEmpty picks a random slot still holding cash or points, so each feature
            // award replaces one of those and the wheel keeps twelve entries.
            int id = findNextEmpty();
            slotAward[id] = 2;
            awards[id] = "LITE\nEXTRA BALL";
        }

        //PAM - ONLY ADD IF NOT COMPLETED AND NOT ALREADY LIT
        if (game.logicMode.pamProgress < 99 && game.logicMode.pamProgressEnable && game.logicMode.pamWins == 0 && !game.doorMode.doorModeCheckFor("subT_pam")) {
            int id = findNextEmpty();
            slotAward[id] = 100; 
            awards[id] = "LITE\nPAM";
        }

        // DINNERTIME
        if (game.logicMode.dinnerWins == 0 && !game.doorMode.doorModeCheckFor("subI_dinner")) {
            int id = findNextEmpty();
            slotAward[id] = 101; // 101 is dinner unlock 
            awards[id] = "LITE\nDINNER";
        }


        //DYNAMIC MODES - IF PLAYED 2 MODES, ADD CHANCE FOR MORE
        if (game.players[game.getCurrentPlayer() - 1].modesCompleted > 1) {
            // The slot is picked before the mode is drawn, so if the drawn mode is already won or
            // started the slot keeps its cash or points award.
            int id = findNextEmpty();
            switch (UnityEngine.Random.Range(0, 3)) {
                case 0:
                    if (game.logicMode.kirkWins == 0 && !game.doorMode.doorModeCheckFor("subS_kirk")) {
                        awards[id] = "LITE\nKIRK";
                        slotAward[id] = 110; //110 is kirk
                    }
                    break;

                case 1:
                    if (game.logicMode.jerryWins == 0 && !game.doorMode.doorModeCheckFor("subU_jerry")) {
                        awards[id] = "LITE\nJERRY";
                        slotAward[id] = 111; //111 is jerry
                    }
                    break;

                case 2:
                    if (game.logicMode.franklinWins == 0 && !game.doorMode.doorModeCheckFor("subV_franklin")) {
                        awards[id] = "LITE\nFRANKLIN";
                        slotAward[id] = 112; //112 is franklin
                    }
                    break;
            }

        }

        //HOOKLOCK - ALWAYS LIT IF PHASE ALLOWS
        if (game.hookLockMode.captiveBallAdvances == "hookLockEnable") {
            int id = findNextEmpty();
            awards[id] = "LITE\nHOOK LOCK";
            slotAward[id] = 3;
        }

        //MULTIBALL SAVER TIME
        if (game.logicMode.modBallSaver == 0 && !game.players[game.getCurrentPlayer() - 1].modBallSaverOneShot) {
            int id = findNextEmpty();
            awards[id] = "MULTIBALL\nSAVE TIMER+";
            slotAward[id] = 4;
        }

        //FAST ADVANCE
        if (game.logicMode.modBallSaver == 0 && !game.players[game.getCurrentPlayer() - 1].fastAdvanceOneShot) {
            int id = findNextEmpty();
            awards[id] = "FAST ADVANCE\nNEXT LANE";
            slotAward[id] = 5;
        }


        //MUX BOOST
        {
            int id = findNextEmpty();
            awards[id] = "MULTIPLIER\nBOOST";
            slotAward[id] = 6;
        }


        //COMBOBAR
        if (game.logicMode.comboBarPointer < 14) {
            int id = findNextEmpty();
            awards[id] = "COMBO BAR\nADVANCE 3";
            slotAward[id] = 7;
        }
        if (game.logicMode.comboBarPointer < 12) {
            int id = findNextEmpty();
            awards[id] = "COMBO BAR\nADVANCE 5";
            slotAward[id] = 8;
        }


        //PLAYFIELD MODIFIER
        if (game.bbqMode.BBQinOrderCount == 0 && !game.logicMode.playfieldModifierShotLit) {
            int id = findNextEmpty();
            awards[id] = "LITE PLAYFIELD\nMODIFIER";
            slotAward[id] = 9;
        }


        //PLAYFIELD MODIFIER TIME
        if (game.playfieldMultiplierTimerStart == (int)game.gameplay_settings.pfMuxTimerMinimum.value) {
            int id = findNextEmpty();
            awards[id] = "+5 PLAYFIELD\nMODIFIER TIME";
            slotAward[id] = 10;
        }



    }






    public override void mode_tick() {

        // Clearing modestarted in endMysteryMeatB also stops all further ticks here.
        if (!modestarted || blade == null) return;
        moveSaw((int)sawX);

        switch (sawState) {

            case 99: {
                // Slides in 8 pixels per tick: from 900 it takes 37 ticks to get past 610,
                // stopping at 604, while the background diamond drifts 2 pixels per tick.
                if (sawX > 610) {
                    sawX -= 8f;
                    xPosBG -= 2;
                    game.display.update_image("diamond", xPosBG, 360, 0);
                } else {
                    sawState = 98;

                    // The saw loop plays on channel 7 so stopSaw can stop it there.
                    audioHelper.playSFX("saw_start", 7, false, 1, 0.5f);
                    game.knockershakermode.shakeItBaby(200, 15);
                    game.logicMode.giFade(50, 255, -1, 255, false);

                }

                break;
            }


            case 98: {
                // Eases back one pixel per tick, from 604 to 615 in 11 ticks, then shows the
                // prompt and starts spinning.
                if (sawX < 615) {
                    sawX += 1f;
                } else {
                    game.display.splashTextChunky("actionSawStop", game.TCMoffwhite, game.TCMblack, 0, 8, "ACTION STOPS SAW", 640, 640, 2, 0, 1999, "center", -15);
                    sawState = 1;
                }
                break;
            }


            case 1: {

                // One label is attached per tick, so all twelve are in place after 12 spinning
                // ticks, which is also when the action button starts to work.
                if (index < 12) {
                    addItem(index, awards[index]);
                    index++;
                }

                // Turns exactly one 30 degree slot per tick, keeping sawRotation a multiple of 30
                // while spinning.
                sawRotation += 30;

                if (bloodTimer > -1) {
                    bloodTimer--;
                    if (bloodTimer == 0) {
                        splashBlood();
                        bloodTimer = 10 + UnityEngine.Random.Range(0, 15);
                    }
                }


                // Auto-stops after 201 to 215 spinning ticks; stopSaw removes the prompt, and the
                // next line replaces it with the auto-stop text.
                if (++tickTimer > (200 + randoTimeout)) {
                    stopSaw();
                    game.display.splashTextChunky("actionSawStop", game.TCMoffwhite, game.TCMblack, 0, 8, "SAW AUTO-STOPPED", 640, 640, 0, 0, 1999, "center", -15);
                }
                break;
            }

            case 2: {
                // Adds 30, 29.75 and so on down to 0.25 over 120 ticks, 1815 degrees in all. Steps
                // of 0.25 are exact in float, so the equality test does reach 0. Since 1815 is 15
                // past a multiple of 30, the saw ends half a slot off.
                sawRotation += windDownSpeed;
                windDownSpeed -= 0.25f;

                if (windDownSpeed == 0) {
                    sawState = 5;
                    finalRotation = 30;
                }

                break;
            }

            case 5: {
                // Turns back 0.5 degrees for 30 ticks, 15 degrees in total, which cancels the half
                // slot left by the wind-down.
                if (finalRotation > 0) {
                    finalRotation -= 1;
                    sawRotation -= 0.5f;
                } else {
                    finalRotation = 2;
                    sawState = 6;
                }
                break;
            }

            case 6: {
                // A small wobble: back 1 degree over 4 ticks here, then forward 1 degree over 8
                // ticks in state 7, so the saw rests on a multiple of 30 again for giveAward.
                if (finalRotation > 0) {
                    finalRotation -= 0.5f;
                    sawRotation -= 0.25f;
                } else {
                    finalRotation = 2;
                    sawState = 7;
                    game.knockershakermode.shakeItBaby(200, 13);
                }
                break;
            }

            case 7: {
                if (finalRotation > 0) {
                    finalRotation -= 0.25f;
                    sawRotation += 0.125f;
                } else {
                    audioHelper.playSFX("cash_register", -1, false, 1, 0.5f);


                    game.logicMode.giBinaryControl(true);


                    sawState = 10;
                    tickTimer = 0;
                    game.logicMode.eject_front_scoop_warning(1.5);
                }
                break;
            }

            case 10: {
                // Equality on a pre-increment means endMysteryMeat fires once, on the 75th tick
                // after the scoop eject warning.
                if (++tickTimer == 75) endMysteryMeat();
                break;
            }
        }

    }


    /// <summary>
    /// Returns the 1-based number of the lowest-scoring player. Ties go to the lower number because
    /// the comparison is strict, and player 1 is returned if every score is at least the start
    /// value.
    /// </summary>
    public int whichPlayerHasLeastPoints() {
        int lowestPlayerIndex = 0;
        long lowestPlayerPoints = 99999999999999;

        for (int i = 0; i < game.getPlayerCount(); i++) {
            if (game.players[i].score < lowestPlayerPoints) {
                lowestPlayerPoints = game.players[i].score;
                lowestPlayerIndex = i;
            }
        }

        return lowestPlayerIndex + 1;
    }



    /// <summary>
    /// Scans all twelve slots in a ring from a random start and returns the first with an award
    /// code below 2. For example, start 10 with slots 10 and 11 taken returns 0 if slot 0 is free.
    /// Returns -1 when every slot holds a feature award.
    /// </summary>
    public int findNextEmpty() {
        int start = UnityEngine.Random.Range(0, 12);

        for (int i = 0; i < 12; i++) {
            if (slotAward[start] < 2) {
                return start;
            }
            if (++start > 11) start = 0;
        }

        return -1;
    }





    /// <summary>
    /// Draws the slot's text on the blade as a label named AWARDNAME_ plus the index, slightly left
    /// of the saw, and returns the display call's result.
    /// </summary>
    public bool addItem(int index, string theAward) {
        return game.display.baseTextSaw(blade, (int)sawX - 20, 340, 0, 0, -1, 4, "AWARDNAME_" + index, "center", game.TCMoffwhite, theAward, "TCM_1");
    }


    public void splashBlood() {

        // Each splatter gets a new name from bloodCount, so it adds an image instead of moving the
        // last one. The float Range includes both ends; the int ones exclude 300 and 700.
        float rotation = UnityEngine.Random.Range(-180f, 180f);
        int offsetX = UnityEngine.Random.Range(100, 300);
        int height = UnityEngine.Random.Range(300, 700);
        game.display.baseImage("blood_splatter", "blood" + bloodCount, (int)sawX - offsetX, height, -3, rotation, 0, 65535, 0, 0, false, false, 100f);
        audioHelper.playSFX("bloodSplat" + bloodSound, -1, false, 1, 0.5f);
        bloodCount++;

        // Alternates between splat sounds 0 and 1.
        if (++bloodSound > 1) bloodSound = 0;
    }

    /// <summary>
    /// Keeps the three saw parts at the same x offsets from whereTo that they were created with;
    /// only the blade carries sawRotation.
    /// </summary>
    public void moveSaw(int whereTo) {
        game.display.update_image("machine_cover", whereTo + 223, 360, 0);
        game.display.update_image("blade_2", whereTo + 400, 318, sawRotation);
        game.display.update_image("machine_BG", whereTo - 3, 360, 0);
    }


    /// <summary>
    /// Called by both the action button and the auto-stop; moving to state 2 is what starts the
    /// wind-down.
    /// </summary>
    public void stopSaw() {
        game.display.remove_chunky_text_by_name("actionSawStop");
        sawState = 2;
        audioHelper.stopSFX(7);

        audioHelper.playSFX("saw_stop", 7, false, 1, 0.5f);

        delaySystem.delay("shakersHauntedCigarBar", Name, 0.25f, delegate {
            game.knockershakermode.shakeItBaby(250, 20);
        }, null);
    }

    /// <summary>
    /// Runs once from state 10. It re-enables the cash-in and scoop selection turned off in the
    /// constructor, then pays the chosen slot before the final cleanup 0.25 seconds later.
    /// </summary>
    public void endMysteryMeat() {
        game.logicMode.actionCashInEnable = true;

        game.logicMode.scoopSelectionPaused = false;


        giveAward();

        delaySystem.delay("shakersHauntedCigarBar", Name, 0.25f, delegate {
            endMysteryMeatB();
        }, null);
    }


    /// <summary>
    /// Undoes the constructor's display state, second counting, next-lit reset and tilt
    /// suppression. Clearing modestarted makes mode_tick and the action button inert until the mode
    /// is removed.
    /// </summary>
    public void endMysteryMeatB() {
        game.basegamemode.LCDstate = basegameMode.gameStates.standard;
        game.basegamemode.evt_update_display();
        game.countSeconds = true;
        game.showTotalsMode.runNextLit();
        game.tiltmode.setTiltSuppress(false);
        modestarted = false;
        game.addToTerminateList(Name);
    }

    public bool sw_actionButton_active() {
        // Returns true on every path. The button only stops the saw while it is spinning with all
        // labels placed, so presses during slide-in, wind-down or after the end do nothing.
        if (!modestarted) return true;
        if (sawState == 1 && index == 12) {
            coilControl.coils["knocker"].pulse(5);
            audioHelper.playSFX("sawSlap", -1, false, 1, 0.5f);
            game.logicMode.apronFlash(0.5f);

            pinAPI.led_disable("mystery_scoop", 1);

            game.lightShows.sawStop.play(2, false, null);

            stopSaw();

            game.logicMode.giFade(10, 255, -1, 255, false);
        }

        return true;
    }

    public void giveAward() {
        // The settled rotation is a non-negative multiple of 30, so this gives a slot index from 0
        // to 11. For example, 1830 degrees leaves 30 after the modulo, which is slot 1.
        int whichAward = (int)((sawRotation % 360) / 30);

        game.display.Text("Giving random award : " + whichAward);

        switch (slotAward[whichAward]) {

            case 0: {
                game.logicMode.cashMoney += slotMoney[whichAward];
                break;
            }

            case 1: {
                game.addScore((int)(slotPoints[whichAward]), 0, false);
                break;
            }

            case 2: {
                //EXTRA BALL
                game.machinemode.lightExtraBall(true);
                break;
            }

            case 3: {
                //HOOKLOCK
                game.hookLockMode.lightHookLock(true);
                game.hookLockMode.update_lamps();
                break;
            }

            case 4: {
                //LENGTHEN MULTIBALL
                game.players[game.getCurrentPlayer() - 1].modBallSaverOneShot = true;
                break;
            }


            case 5: {
                //FAST ADVANCE NEXT
                game.players[game.getCurrentPlayer() - 1].fastAdvanceOneShot = true;
                break;
            }

            case 6: {
                //MUX BOOST
                game.bbqMode.muxManualIncrease(10);
                break;
            }


            case 7: {
                game.logicMode.awardFreeCombos(3);
                break;
            }


            case 8: {
                game.logicMode.awardFreeCombos(5);
                break;
            }

            case 9: {
                game.arrows[22].rainbowOn();
                game.logicMode.playfieldModifierShotLit = true;
                break;
            }

            case 10: {
                game.playfieldMultiplierTimerStart += 5;
                break;
            }

            case 100: {
                //PAM
                game.logicMode.pamProgressEnable = false;
                // Progress 99 fails the constructor's below-99 check, and disabling
                // pamProgressEnable fails it too, so PAM is not offered again.
                game.logicMode.pamProgress = 99;
                game.doorMode.addModeStart("subT_pam");
                game.display.videoSplash("pamAdvance", 100, 0, false, true);
                game.display.splashTextFlat("pamAdvanceReady", game.TCMblack, 0, 20, "READY", 330, 525, 0, 0.5f, 1999, "center");
                break;
            }


            case 101: {
                //DINNERTIME
                game.doorMode.addModeStart("subI_dinner");
                // Queues the mode as next lit; the constructor called resetNextLit at the start
                // and endMysteryMeatB calls runNextLit after this award.
                game.showTotalsMode.addNextLit("DINNER", "dinner_thumb", "dinnerModeStartPrompt");
                break;
            }

            case 110: {
                    game.doorMode.addModeStart("subS_kirk");
                    game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");
                break;
            }


            case 111: {
                game.doorMode.addModeStart("subU_jerry");
                game.showTotalsMode.addNextLit("JERRY SEARCH", "jerry_thumb", "jerryModeStartPrompt");

                break;
            }

            case 112: {
               game.doorMode.addModeStart("subV_franklin");
                game.showTotalsMode.addNextLit("FRANKLIN", "franklin_thumb", "franklinModeStartPrompt");
                break;
            }


        }


    }







}
