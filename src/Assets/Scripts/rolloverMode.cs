/*
 * Tracks the four lower lanes as one four-letter set whose lit states can be shifted between lanes
 * with the flippers, and lights a mystery award once the set is full and the lane holding the last
 * letter is hit again. meatLights holds one state per slot, and slot i is shown on lane
 * (rollPointer + i) mod 4, so the flipper handlers only change rollPointer and repaint. Lane
 * switches call fillRollover, which updates the states, plays sound, video and letter art, and
 * repaints, while mode_tick shrinks the splashed letter. State is loaded from the current player
 * record by ball_started_direct_call and written back by evt_ball_ending, and modestarted gates
 * the tick between those two calls.
 */
using System.Collections.Generic;
using System.Text;

public class rolloverMode : Mode
{
    private pinballController game;

    public bool modestarted;
    /// <summary>
    /// Rotation offset from 0 to 3: slot i of meatLights is painted on lane (rollPointer + i) mod
    /// 4, so changing this moves every lit state across the lanes together.
    /// </summary>
    public int rollPointer; // which one, left to right
    /// <summary>
    /// Lane light names in index order 0 to 3; the lane indexes passed to fillRollover and compared
    /// against pointer refer to positions in this list.
    /// </summary>
    public List<string> rolloverLights = new List<string>();
    /// <summary>
    /// Per-slot state: 0 unlit, 1 lit, 10 the slot that was lit fourth, which is the one that
    /// lights mystery when its lane is hit again.
    /// </summary>
    public byte[] meatLights = new byte[4];
    public bool rolloverShowVideo = true;

    public int rollCount;
    public bool mysteryLit;
    /// <summary>
    /// Set once rollCount reaches 4. After that, any hit that is not on the state-10 lane only
    /// shows the white rollover prompt.
    /// </summary>
    private bool lanesCompleted;
    public int whichLit;
    /// <summary>
    /// Lane index saved for delayedLetterSpeak, which runs 0.75 s after the hit.
    /// </summary>
    private int whichSpeech;
    public bool outlaneSave;
    public bool anySwitchSuppress;
    public bool repaintSuppressed;
    public bool repaintLeftScoop;
    /// <summary>
    /// Current scale of the splashed letter image; fillRollover sets it to 400 and mode_tick walks
    /// it back down to 100.
    /// </summary>
    public int scaleLetter;
    public string scaletLetter;

    public rolloverMode(pinballController game) : base(game, 100, "rolloverMode", "game")
    {
        this.game = game;
        modestarted = false;

        rolloverLights.Add(("left_outlane"));
        rolloverLights.Add(("left_inlane"));
        rolloverLights.Add(("right_inlane"));
        rolloverLights.Add(("right_outlane"));
        clearMeatRollovers();
    }

    public override void mode_tick()
    {
        // Nothing animates until ball_started_direct_call has loaded the player's state.
        if (modestarted != true)
            return;
        // MEAT LETTER
        if (scaleLetter > 100)
        {
            // Shrinks by 12 per tick and clamps at 100, so 400 reaches 100 after 25 ticks (400 -
            // 25 × 12 = 100).
            scaleLetter -= 12;
            if (scaleLetter <= 100)
                scaleLetter = 100;
            game.display.scale_image(scaletLetter, scaleLetter);
        }
    }

    public void fillRollover(int whichOne)
    {
        // blinkMap and colorMap use one bit per lane, 8 >> lane, so lane 0 is bit 8 and lane 3 is
        // bit 1; they pick the video file names built below.
        int pointer = rollPointer,
            blinkMap = 0,
            colorMap = 0;
        bool rebuild = false;
        for (int i = 0; i < 4; i++)
        {
            switch (meatLights[i])
            {
                case 0:
                    if (pointer == whichOne)
                    {
                        // Only an unlit slot shown on the hit lane counts. A hit on an already lit
                        // lane adds no letter.
                        colorMap |= 8 >> pointer;
                        rollCount += 1;
                        // The fourth letter is stored as 10 rather than 1, which marks the lane
                        // that must be hit again to light mystery.
                        if (rollCount == 4)
                            meatLights[i] = 10;
                        else
                            meatLights[i] = 1;

                        if (rollCount > 0 && rollCount < 5)
                        {
                            StringBuilder rollHit = new StringBuilder("roll_");
                            rollHit.Append(rollCount);
                            rolloverSFX(rollHit.ToString());
                        }
                        rebuild = true;
                    }
                    break;

                case 1:
                    pinAPI.led_color(rolloverLights[pointer], game.arrowColorBuild);
                    blinkMap |= 8 >> pointer;
                    colorMap |= 8 >> pointer;
                    break;

                // A state-10 slot blinks. Hitting its lane lights mystery, resets all four slots
                // and returns before any prompt or video below.
                case 10:
                    pinAPI.blinkLight(rolloverLights[pointer], game.arrowColorModeActive);
                    whichLit = pointer;
                    blinkMap |= 8 >> pointer;
                    colorMap |= 8 >> pointer;
                    if (pointer == whichOne)
                    {
                        lightMysteryBox();
                        clearMeatRollovers();
                        return;
                    }
                    break;

                default:
                    break;
            }
            if (++pointer > 3)
                pointer = 0;
        }

        // lanesCompleted still holds its value from the previous hit here, so the hit that
        // completes the set plays the normal letter video and does not show this prompt.
        if (lanesCompleted == true)
        {
            whiteRolloverPrompt();
        }
        else if (rebuild == true)
        {
            if (rollCount == 4)
                lanesCompleted = true;
            else
            {
                whichSpeech = whichOne;
                delaySystem.delay("delayedLetterSpeak", Name, 0.75, () => delayedLetterSpeak());
            }

            StringBuilder beefScript = new StringBuilder("beef_");
            // blinkMap 0 to 15 gives 'a' to 'p'. Example: the first hit, on lane 1, with nothing
            // else lit has blinkMap 0, giving "beef_a".
            beefScript.Append((char)('a' + blinkMap));
            StringBuilder postFile = new StringBuilder("meat_");
            // colorMap always includes the hit lane's bit here, so it ranges from 1 to 15, giving
            // 'a' to 'o'. In the same example, 8 >> 1 = 4 gives char 100, so the file is "meat_d".
            postFile.Append((char)(96 + colorMap));
            if (rolloverShowVideo == false)
                return;
            // The letter art and zoom only run when videoSplash returns true for this clip. Each
            // case places the image for the lane that was hit.
            if (game.display.videoSplash(beefScript.ToString(), 70))
            {
                switch (whichOne)
                {
                    case 0:
                        game.display.splashImage("meat_letter_m", 333, 470, -5);
                        scaletLetter = "meat_letter_m";
                        break;

                    case 1:
                        game.display.splashImage("meat_letter_e", 574, 429, -5);
                        scaletLetter = "meat_letter_e";
                        break;

                    case 2:
                        game.display.splashImage("meat_letter_a", 796, 396, -5);
                        scaletLetter = "meat_letter_a";
                        break;

                    default:
                        game.display.splashImage("meat_letter_t", 981, 355, -5);
                        scaletLetter = "meat_letter_t";
                        break;
                }
                scaleLetter = 400;
                // The follow-up clip plays 0.7 s later. Its prompt text depends on rollCount at
                // that moment, not at the time of the hit.
                delaySystem.delay("meatHalf", Name, 0.7, () => meatZoomOut(postFile.ToString()));
            }
            paintRollovers();
        }
    }

    public void rolloverSFX(string which)
    {
        // anySwitchSuppress mutes only these lane sounds; scoring and lights still update.
        if (anySwitchSuppress == false)
            audioHelper.playSFX(which, -1, false, 1.0f, 0.5f);
    }

    public void delayedLetterSpeak()
    {
        // Speaks the letter for the lane that was hit. The second argument differs per letter and
        // is passed through to speechRange.
        switch (whichSpeech)
        {
            case 0:
                audioHelper.speechRange("hitch_M_", 2);
                break;
            case 1:
                audioHelper.speechRange("hitch_E_", 6);
                break;
            case 2:
                audioHelper.speechRange("hitch_A_", 2);
                break;
            case 3:
                audioHelper.speechRange("hitch_T_", 3);
                break;
            default:
                break;
        }
    }

    public void meatZoomOut(string theFile)
    {
        if (game.display.videoSplash(theFile, 74) == true)
        {
            if (rollCount == 4)
            {
                game.display.splashTextChunky("prompt_1m", game.TCMoffwhite, game.TCMblack, 0f, 10, "WHITE ROLLOVER", 50, 450, 2, 0.6);
                game.display.splashTextChunky("prompt_2m", game.TCMoffwhite, game.TCMblack, 0f, 12, "LITES MYSTERY", 50, 575, 0, 0.6);
            }
            else
            {
                game.display.splashTextChunky("prompt_1m", game.TCMoffwhite, game.TCMblack, 0f, 10, "LANES ENABLE", 50, 450, 0, 0.6);
                game.display.splashTextChunky("prompt_2m", game.TCMoffwhite, game.TCMblack, 0f, 12, "MYSTERY MEAT", 50, 575, 0, 0.6);
            }
        }
    }

    public void paintRollovers()
    {
        int pointer = rollPointer;

        for (int i = 0; i < 4; i++)
        {
            switch (meatLights[i])
            {
                case 0:
                    // Lane 3 pulses while outlaneSave is set, in whichever state color it holds,
                    // instead of its normal steady or blinking look.
                    if (pointer == 3 && outlaneSave == true)
                        pinAPI.pulseLight(rolloverLights[pointer], game.arrowColorJackpot);
                    else
                        pinAPI.led_disable(rolloverLights[pointer]);
                    break;

                case 1:
                    if (pointer == 3 && outlaneSave == true)
                        pinAPI.pulseLight(rolloverLights[pointer], game.arrowColorBuild);
                    else
                        pinAPI.led_color(rolloverLights[pointer], game.arrowColorBuild);
                    break;

                case 10:
                    if (pointer == 3 && outlaneSave == true)
                        pinAPI.pulseLight(rolloverLights[pointer], game.arrowColorModeActive);
                    else
                        pinAPI.blinkLight(rolloverLights[pointer], game.arrowColorModeActive);
                    break;

                default:
                    break;
            }
            if (++pointer > 3)
                pointer = 0;
        }
        // The scoop insert refresh is a one-shot: lightMysteryBox sets the flag, and the repaint
        // that clearMeatRollovers then triggers consumes it, if a game is running and repaints are
        // not suppressed.
        if (game.gameStarted == true && repaintSuppressed == false)
        {
            if (repaintLeftScoop == true)
            {
                game.logicMode.updateFrontScoopInserts();
                repaintLeftScoop = false;
            }
        }
    }

    public void whiteRolloverPrompt()
    {
        if (game.display.videoSplash("meat_white_prompt", 90) == true)
        {
            game.display.splashTextChunky("prompt_1m", game.TCMoffwhite, game.TCMblack, 0f, 10, "WHITE ROLLOVER", 50, 450, 2);
            game.display.splashTextChunky("prompt_2m", game.TCMoffwhite, game.TCMblack, 0f, 12, "LITES MYSTERY", 50, 575, 0);
        }
    }

    public void lightMysteryBox()
    {
        if (game.display.videoSplash("meat_white_prompt", 90) == true)
        {
            game.display.splashTextChunky("prompt_1mX", game.TCMoffwhite, game.TCMblack, 0f, 10, "MYSTERY MEAT", 50, 450, 0);
            game.display.splashTextChunky("prompt_2mX", game.TCMoffwhite, game.TCMblack, 0f, 12, "IS LIT", 50, 575, 4);
        }

        repaintLeftScoop = true;
        audioHelper.playSFX("mystery_lit", -1, false, 1.0f, 0.5f);
        if (game.logicMode.modeProgress == false)
            audioHelper.speechRange("mystery_meat_", 1);
        else
            audioHelper.speechRange("mystery_meat_now_", 1);
        game.lightShows.mystery_lit.play(2);
        game.addScore(100000, 0.25);
        mysteryLit = true;
        // Registers the award with logicMode. mysteryLit is kept per player and saved at ball end.
        game.logicMode.addScoopFeature("MYSTERY");
    }

    public void clearMeatRollovers()
    {
        for (int i = 0; i < 4; i++)
            meatLights[i] = 0;

        lanesCompleted = false;
        // Resetting rollPointer puts slot i back on lane i, so the next set starts unrotated.
        rollPointer = 0;
        rollCount = 0;
        paintRollovers();
    }

    public bool sw_leftFlipper_active()
    {
        // Left flipper moves every lit state one lane to the left, with lane 0 wrapping to lane 3.
        // The right flipper does the opposite.
        if (--rollPointer < 0)
            rollPointer = 3;
        paintRollovers();
        return true;
    }

    public bool sw_rightFlipper_active()
    {
        if (++rollPointer > 3)
            rollPointer = 0;
        paintRollovers();
        return true;
    }

    public bool sw_left_outlane_active()
    {
        if (game.gameStarted == false)
            return true;
        game.game_audits.left_lane_drains.which++;
        // The letter is filled before the drain logic runs, so the outlane hit still counts toward
        // the set.
        fillRollover(0);
        game.addScore(10000);
        game.trough.outlaneDrainLogic();
        return true;
    }

    public bool sw_left_inlane_active()
    {
        if (game.gameStarted == false)
            return true;
        game.logicMode.leftRamp2inlaneCheck();
        fillRollover(1);
        game.addScore(5000);
        return true;
    }

    public bool sw_right_inlane_active()
    {
        if (game.gameStarted == false)
            return true;
        game.logicMode.rightRamp1inlaneCheck();
        game.freezerMode.shatzTimer = 30;
        fillRollover(2);
        game.addScore(5000);
        return true;
    }

    public bool sw_right_outlane_active()
    {
        if (game.gameStarted == false)
            return true;
        game.game_audits.right_lane_drains.which++;
        fillRollover(3);
        // The save is used up on this hit. The repaint straight after stops lane 3 pulsing before
        // the ball save and freezer changes are applied.
        if(outlaneSave == true)
        {
            outlaneSave = false;
            paintRollovers();
            game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time, false);
            game.trough.outlaneDrainLogic();
            game.freezerMode.laneSaveEnable = true;
            game.freezerMode.buildValueEnable = false;
            game.freezerMode.freezerLightsClear();
            game.addScore(20000);
        }
        else
        {
            game.addScore(10000);
            game.trough.outlaneDrainLogic();
        }

        return true;
    }


    public bool evt_player_added()
    {
        // Player numbers from getCurrentPlayer are treated as 1-based; this clears the stored lane
        // state in that player's record.
        int plIndex = game.getCurrentPlayer() - 1;

        game.players[plIndex].meatRollover0 = 0;
        game.players[plIndex].meatRollover1 = 0;
        game.players[plIndex].meatRollover2 = 0;
        game.players[plIndex].meatRollover3 = 0;
        game.players[plIndex].rollCount = 0;
        game.players[plIndex].rollPointer = 0;
        game.players[plIndex].mysteryLit = false;
        return true;
    }

    public bool evt_ball_started()
    {
        return true;
    }

    public void ball_started_direct_call()
    {
        int plIndex = game.getCurrentPlayer() - 1;
        // The slot states are copied back by value, together with rollPointer, so the rotation
        // from the last ball carries over.
        meatLights[0] = game.players[plIndex].meatRollover0;
        meatLights[1] = game.players[plIndex].meatRollover1;
        meatLights[2] = game.players[plIndex].meatRollover2;
        meatLights[3] = game.players[plIndex].meatRollover3;
        rollCount = game.players[plIndex].rollCount;
        rollPointer = game.players[plIndex].rollPointer;
        mysteryLit = game.players[plIndex].mysteryLit;
        paintRollovers();
        modestarted = true;
    }

    public bool evt_ball_ending()
    {
        // outlaneSave is not part of the saved player state; it is cleared at the end of every
        // ball.
        outlaneSave = false;
        int plIndex = game.getCurrentPlayer() - 1;
        game.players[plIndex].meatRollover0 = meatLights[0];
        game.players[plIndex].meatRollover1 = meatLights[1];
        game.players[plIndex].meatRollover2 = meatLights[2];
        game.players[plIndex].meatRollover3 = meatLights[3];
        game.players[plIndex].rollCount = rollCount;
        game.players[plIndex].rollPointer = rollPointer;
        game.players[plIndex].mysteryLit = mysteryLit;
        // Stops mode_tick until the next ball_started_direct_call.
        modestarted = false;
        return true;
    }

    public bool sw_door_check_active()
    {
        return true;
    }
}
