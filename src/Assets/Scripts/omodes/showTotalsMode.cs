/*
 * Shows two timed display sequences for the pinball game. The first is a totals splash: queued
 * rows of mode name, item, value and status slide in from the sides, pause in the centre and slide
 * off, all stepped by mode_tick through totalState. The second is a "next lit" run of slices that
 * shows the current player's upcoming modes one at a time, advanced by evt_sliceEnded. Totals are
 * queued with addModeTotal and started with runModeTotals. endShowTotals clears them and, when the
 * LCD is back in its standard state, schedules runNextLit. At end of ball, flipper presses skip
 * ahead and the combo bar LEDs are erased a few ticks apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class showTotalsMode : Mode
{
  pinballController game;

  public bool modestarted;
  public bool canUpdate = false;

  public int currentTotalShowing;
  public int xPos;
  public int totalState = 0;  //0 = off, 1 = slide on, 2 = waiting, 3 = slide off, 4 = ending, 99 = start delay
  public int totalTimer = 0;

  private bool moveModeName = false;
  private string currentModeName;

  private int showTotalsCount;
  private int nextLit_totals = 0;
  private int whichNextUp = 0;
  private int eob_item_count;
  /// <summary>
  /// Only the item and value rows are changed later; show_next_total picks their y from whether the
  /// row has a status line.
  /// </summary>
  int mode_total_y = 116;
  int mode_total_item_y = 335;
  int mode_total_value_y = 480;
  int mode_status_y = 630;

  /// <summary>
  /// Set when a next-lit item was due while another slice was still showing; evt_sliceEnded then
  /// retries the same item.
  /// </summary>
  private bool waitingForAStarToFall = false;
  private bool modeNextSliceActive = false;

  /// <summary>
  /// The combo bar eraser counts comboBarErasePointer down to comboBarEraseTarget inclusive,
  /// handled in mode_tick apart from totalState.
  /// </summary>
  bool comboBarEraser = false;
  int comboBarEraseTicks = 0;
  int comboBarErasePointer = -1;
  int comboBarEraseTarget = -1;

  public bool endOfBallFlag;
  public bool runNextLitAfterVideo = false;
  public bool timer25called = false;

  /// <summary>
  /// The six total_ lists are parallel: addModeTotal appends one entry to each, so index n in every
  /// list describes the same row, and showTotalsCount counts those appends.
  /// </summary>
  public List<string> total_modeName = new List<string>();
  public List<string> total_itemName = new List<string>();
  public List<string> total_value = new List<string>();
  public List<string> total_modeStatus = new List<string>();
  public List<bool> total_modeStatusBlink = new List<bool>();
  public List<float> total_statusSize = new List<float>();

  public bool extraBallSplash = false;

  public showTotalsMode(pinballController game) : base(game, 100, "showTotalsMode", "game")
  {
    this.game = game;
    // resetNextLit leaves the per-player lists alone when there is no current player yet.
    resetTotals();
    resetNextLit();
  }

  public bool evt_game_started()
  {
    resetNextLit();
    return true;
  }

  public override void mode_tick()
  {
    if (comboBarEraser)
    {
      comboBarEraseTicks++;
      // One LED is cleared every third tick: LED 76 plus the pointer is disabled and the matching
      // killerCombosValue entry zeroed, and the target index itself is cleared before the eraser
      // stops.
      if (comboBarEraseTicks > 2)
      {
        comboBarEraseTicks = 0;
        pinAPI.led_disable((byte)(76 + comboBarErasePointer), 1, true);
        game.logicMode.killerCombosValue[comboBarErasePointer] = 0;
        if (comboBarErasePointer == comboBarEraseTarget)
        {
          comboBarEraser = false;
        }
        else
        {
          comboBarErasePointer--;
        }
      }
    }

    if (totalState > 0)
    {
      switch (totalState)
      {
        // Start delay: runModeTotals sets totalTimer to 25, so the slide-on begins 25 ticks later.
        case 99:
          totalTimer--;
          if (totalTimer == 0)
          {
            totalState = 1;
          }
          break;

        case 1:
          // show_next_total puts xPos at -560, and eight steps of 150 land exactly on 640, the
          // centre. The equality test needs that exact landing, so changing the step or the start
          // can make the text never stop.
          xPos = xPos + 150;
          textMove(xPos);

          if (xPos == 640)
          {
            totalState = 2;
            totalTimer = 25; //ticks = .4 seconds

            // The mode name only travels when it differs from the previous row's. When it arrives
            // it gets a shake animation, and its status blinks if flagged.
            if (moveModeName == true)
            {
              game.display.addAnimatedText(new textAnimate(game, "mode_total_name", "flat", 640, 116, 4, 4, "shake", "single"), "splash");
              if (total_modeStatusBlink[currentTotalShowing])
              {
                game.display.update_text_blink("mode_status", true, 4);
              }
            }
            moveModeName = false;

          }
          break;
        case 2:
          totalTimer--;
          if (totalTimer == 0)
          {
            // On the last row, or when the lists were emptied under a running display, the
            // sequence goes to the 60-tick ending state instead of sliding.
            if (currentTotalShowing == (showTotalsCount - 1))
            {
              //end of totals, no more to process
              canUpdate = false;
              totalTimer = 60;
              totalState = 4;
            }
            else if (total_modeName.Count == 0)  //end of ball...no more data
            {
              canUpdate = false;
              totalTimer = 60;
              totalState = 4;
            }
            else
            {
              totalState = 3;

              // A different upcoming mode name makes the current name slide off too, so its shake
              // animation and status blink are stopped first. With the same name, the name and
              // status stay centred.
              if (total_modeName[currentTotalShowing + 1] != currentModeName)  //a new mode name is coming up, so kill the old one
              {
                game.display.killAnimatedTextSplash();
                moveModeName = true;
                game.display.update_text_blink("mode_status", false, 4);
              }
            }
          }
          break;

        case 3:
          xPos = xPos + 150;
          textMove(xPos);

          // From 640, nine more steps of 150 reach 1990, off screen to the right for the name,
          // while the mirrored fields are off to the left.
          if (xPos == 1990)
          {
            currentTotalShowing++;

            //do one final check to see if no data is loaded...might happen between "last" and new data loaded
            if (total_modeName.Count == 0)
            {
              canUpdate = false;
              totalTimer = 60;
              totalState = 4;
            }
            else
            {
              totalState = 1;
              show_next_total();
            }
          }
          break;

        case 4:
          totalTimer--;
          // Ending: 35 ticks into the 60-tick countdown the splash removal is scheduled and either
          // the LCD state is restored or, at end of ball, audio fades and ball_ended is raised.
          // timer25called stops this from repeating.
          if (totalTimer == 25)
          {
            if (!timer25called)
            {
              delaySystem.delay("ender", Name, 0.6, backupRemoval);
              timer25called = true;

              if (endOfBallFlag == false)
              {
                if (game.basegamemode.LCDstate == basegameMode.gameStates.ending)
                {
                  game.basegamemode.LCDstate = basegameMode.gameStates.standard;
                  game.basegamemode.evt_update_display();
                }
              }
              else
              {
                audioHelper.fadeAmbienceChannelOut(1.0f);
                audioHelper.fadeMusicChannelOut(1.0f);
                game.callEvent("ball_ended", 0);
              }
            }
          }
          // endShowTotals resets totalState to 0, which stops further ticking of the sequence.
          if (totalTimer == 1)
          {
            endShowTotals("timer");
          }
          break;
      }
    }
  }

  public void resetNextLit()
  {
    nextLit_totals = 0;
    whichNextUp = 0;
    modeNextSliceActive = false;
    waitingForAStarToFall = false;
    runNextLitAfterVideo = false;

    // getCurrentPlayer is treated as 1-based; a value of 0 or less leaves the player lists
    // untouched.
    int playerIndex = game.getCurrentPlayer() - 1;
    if (playerIndex < 0)
    {
      return;
    }

    game.players[playerIndex].nextModeName.Clear();
    game.players[playerIndex].nextModeText.Clear();
    game.players[playerIndex].nextModeImage.Clear();
    game.players[playerIndex].nextModeTextSize.Clear();
    game.players[playerIndex].nextLitVideo.Clear();
    game.players[playerIndex].nextLitVoice.Clear();
    game.players[playerIndex].nextLitVoiceRange.Clear();
  }


  public void showNextLitItem()
  {
    int ply = game.getCurrentPlayer() - 1;

    //If we've run out of items in the list, end the display
    if (game.players[ply].nextModeTextSize.Count == 0)
    {
      resetNextLit();
      return;
    }

    if (game.combomode.sliceActive == true)
    {
      waitingForAStarToFall = true;
      return;
    }

    // modeNextSliceActive marks the slice as ours, so evt_sliceEnded advances whichNextUp only for
    // next-lit slices.
    modeNextSliceActive = true;
    game.combomode.startSlice(100);
    game.display.sliceImage("center_slice", 640, 340, 0, 0.0f, 0, 65535);
    game.display.sliceImage(game.players[ply].nextModeImage[whichNextUp], 1010, 340, -1, 0.0f, 0, 65535);
    game.display.sliceText(424, 254, 0.0f, -1, game.players[ply].nextModeTextSize[whichNextUp], "nextlit_NAME", "center", game.TCMblack, game.players[ply].nextModeName[whichNextUp], "TCM_1", 0, 65535, false, false, false, 5);
    game.display.sliceText(424, 405, 0.0f, -1, 17, "nextlit_READY", "center", game.TCMblack, game.players[ply].nextModeText[whichNextUp], "TCM_1", 0, 65535, true, false, false, 4);

    // Play a voice
    int voiceRange = game.players[ply].nextLitVoiceRange[whichNextUp];
    // A voice range of 0 plays a single clip. Any other value is passed to speechRange with the
    // same clip name.
    if (voiceRange == 0)
    {
      audioHelper.playVoice(game.players[ply].nextLitVoice[whichNextUp]);
    }
    else
    {
      audioHelper.speechRange(game.players[ply].nextLitVoice[whichNextUp], voiceRange);
    }
  }

  public void showLeftFrontScoopPrompt(string what)
  {
    //Get the current player
    int ply = game.getCurrentPlayer();

    // Unlike showNextLitItem, a busy slice makes this prompt get skipped rather than deferred.
    if (game.combomode.sliceActive == true)
    {
      return;
    }

    string promptText = null;

    if (what == "STORE")
    {
      promptText = "VISIT STORE";
    }
    else if (what == "CHARACTER")
    {
      promptText = "SELECT CHARACTER";
    }
    else if (what == "MYSTERY")
    {
      promptText = "MYSTERY MEAT";
    }
    else
    {
      promptText = "NOT ACTIVE";
    }

    game.combomode.startSlice(50);
    game.display.sliceImage("whiteArrow", 200, 340, -2, 0.0f, 0, 65535, 2, null, 40);
    game.display.sliceImage("blackArrow", 200, 340, -1, 0.0f, 0, 65535, 0, null, 40);

    game.display.sliceImage("center_slice", 640, 340, 0, 0.0f, 0, 65535);
    game.display.sliceText(750, 280, 0.0f, -1, 12, "nextlit_NAME", "center", game.TCMblack, "FRONT SCOOP", "TCM_1", 0, 65535, false, false, false, 5);
    game.display.sliceText(750, 400, 0.0f, -1, 10, "nextlit_READY", "center", game.TCMblack, promptText, "TCM_1", 0, 65535, true, false, false, 2);
  }

  public bool evt_sliceEnded()
  {
    // A deferred item is retried before anything else, without advancing whichNextUp.
    if (waitingForAStarToFall == true)
    {
      waitingForAStarToFall = false;
      showNextLitItem();
      return true;
    }

    if (modeNextSliceActive == true)
    {
      modeNextSliceActive = false;
      whichNextUp++;
      // Example: with 3 queued items whichNextUp runs 0, 1, 2 and then 3, which equals
      // nextLit_totals, so the lists are cleared.
      if (whichNextUp == nextLit_totals)
      {
        resetNextLit();
        return true;
      }
      showNextLitItem();
    }

    return true;
  }

  /// <summary>
  /// Needs a current player. The entry gets the text "READY" and voice range 0, and its font size
  /// comes from the name length.
  /// </summary>
  public void addNextLit(string modeName, string imageName, string voiceClip)
  {
    int ply = game.getCurrentPlayer() - 1;
    game.players[ply].nextModeName.Add(modeName);
    game.players[ply].nextModeTextSize.Add(getFontSize(modeName));
    game.players[ply].nextModeText.Add("READY");
    game.players[ply].nextModeImage.Add(imageName);
    game.players[ply].nextLitVoice.Add(voiceClip);
    game.players[ply].nextLitVoiceRange.Add(0);
  }

  public void addNextLit(string modeName, string modeText, string imageName, string voiceClip, int voiceRange = 0)
  {
    int ply = game.getCurrentPlayer() - 1;
    game.players[ply].nextModeName.Add(modeName);
    game.players[ply].nextModeTextSize.Add(getFontSize(modeName));
    game.players[ply].nextModeText.Add(modeText);
    game.players[ply].nextModeImage.Add(imageName);
    game.players[ply].nextLitVoice.Add(voiceClip);
    game.players[ply].nextLitVoiceRange.Add(voiceRange);
  }

  /// <summary>
  /// Maps name lengths 1 to 15 linearly onto sizes 14 down to 10, slope -4/14. Length 8 gives 14 -
  /// 0.286*7 = 12, and length 20 computes 8.57, rounds to 9 and is clamped up to 10. An empty name
  /// gives 14.29, which rounds to 14.
  /// </summary>
  public int getFontSize(string inputString)
  {
    // Define the maximum and minimum font sizes, and the smallest and 
    // largest number of letters we expect this to be used with
    int maximumSize = 10;
    int minimumSize = 14;
    int expectedSmallestSize = 1;
    int expectedLargestSize = 15;

    // Calculate the rate of change of font size as the number of letters is adjusted
    double slope = (double)(maximumSize - minimumSize) / (expectedLargestSize - expectedSmallestSize);

    // Calculate the font size
    int newFontSize = (int)System.Math.Round(minimumSize + slope * (inputString.Length - expectedSmallestSize));

    if (newFontSize < maximumSize)
    {
      return maximumSize;
    }
    if (newFontSize > minimumSize)
    {
      return minimumSize;
    }

    return newFontSize;
  }

  public void runNextLit()
  {
    // Outside the standard LCD state the queued items are discarded, not kept for later.
    if (game.basegamemode.LCDstate != basegameMode.gameStates.standard)
    {
      resetNextLit();
      return;
    }

    // The count is read once here; evt_sliceEnded compares against it, so items added during the
    // run are not shown by it.
    nextLit_totals = game.players[(game.getCurrentPlayer() - 1)].nextModeName.Count;

    if (nextLit_totals == 0)
    {
      return;
    }

    whichNextUp = 0;

    showNextLitItem();
  }

  public void endShowTotals(string type)
  {
    game.display.Text("Show Mode Totals ended via: " + type);

    // "newSplash" means another splash took over before the ending tick. If the tick-25 step had
    // not yet run, its LCD restore or audio fade is done here, but ball_ended is not raised.
    if (type == "newSplash")
    {
      if (timer25called == false)
      {
        if (endOfBallFlag == false)
        {
          if (game.basegamemode.LCDstate == basegameMode.gameStates.ending)
          {
            game.basegamemode.LCDstate = basegameMode.gameStates.standard;
            game.basegamemode.evt_update_display();
          }
        }
        else
        {
          audioHelper.fadeAmbienceChannelOut(1.0f);
          audioHelper.fadeMusicChannelOut(1.0f);
        }
      }

      runNextLitAfterVideo = true;
    }
    else
    {
      // Other end types stop the splash video and cancel the pending removal. At end of ball this
      // happens only for a single player with no extra balls whose ball number is within
      // balls_per_game.
      if (endOfBallFlag == false)
      {
        game.display.stopSplashVideo();
        delaySystem.cancel_delayed("ender", Name);
      }
      else if ((game.getPlayerCount() == 1) && (game.players[game.getCurrentPlayerIndex()].extra_balls == 0) && (game.ball < (game.balls_per_game + 1)))
      {
        game.display.stopSplashVideo();
        delaySystem.cancel_delayed("ender", Name);
      }
    }
    // The next-lit run is scheduled 0.4 s later; evt_ball_ending cancels it if the ball ends
    // first.
    if ((endOfBallFlag == false) && (game.basegamemode.LCDstate == basegameMode.gameStates.standard))
    {
      game.display.Text("SHOW TOTALS: Revert music to Mode 0");
      game.logicMode.setMode0music("zero_0");
      delaySystem.delay("showNextUp", Name, .4f, runNextLit);
    }


    // The reset comes after the checks above because they read endOfBallFlag and state from this
    // run.
    resetTotals();
    endOfBallFlag = false;
  }

  /// <summary>
  /// Returns the totals display to idle with no queued rows and clears the guard for the tick-25
  /// step.
  /// </summary>
  public void resetTotals()
  {
    timer25called = false;
    totalState = 0;
    totalTimer = 0;
    currentModeName = "none";
    total_modeName.Clear();
    total_value.Clear();
    total_itemName.Clear();
    total_modeStatus.Clear();
    total_modeStatusBlink.Clear();
    total_statusSize.Clear();
    eob_item_count = 0;
    showTotalsCount = 0;
    modestarted = false;
  }

  /// <summary>
  /// Empties the row lists but leaves showTotalsCount and totalState as they are. A running display
  /// then reaches the Count == 0 checks in mode_tick and goes to its ending state.
  /// </summary>
  public void breakit()
  {
    total_modeName.Clear();
    total_value.Clear();
    total_itemName.Clear();
    total_modeStatus.Clear();
    total_modeStatusBlink.Clear();
    total_statusSize.Clear();
  }

  public void addModeTotal(string modeName, string whatName, string whatValue, string modeStatus = " ")
  {
    total_modeName.Add(modeName);
    total_itemName.Add(whatName);
    total_value.Add(whatValue);
    total_modeStatus.Add(modeStatus);
    // Status strings shorter than 25 characters use size 10, longer ones size 8.
    if (total_modeStatus[total_modeStatus.Count - 1].Length < 25)
    {
      total_statusSize.Add(10.0f);
    }
    else
    {
      total_statusSize.Add(8.0f);
    }

    bool blink = false;
    // Any status other than "MODE COMPLETE" or the default single space blinks.
    if ((modeStatus != "MODE COMPLETE") && (modeStatus != " "))
    {
      blink = true;
    }
    total_modeStatusBlink.Add(blink);

    showTotalsCount++;
  }

  public void runModeTotals(bool isEndOfBall = false)
  {
    endOfBallFlag = isEndOfBall;

    // With nothing queued, no splash starts, but endOfBallFlag has already been set from the
    // argument.
    if (total_modeName.Count == 0)
    {
      game.display.Text("Run Mode Total start attempt with no entries!");
      return;
    }

    game.display.videoSplash("mode_total", 100, 0.25, false, true);
    // This -710 is replaced by -560 when show_next_total runs below.
    xPos = -710;
    game.display.splashTextFlat("mode_total_name", game.TCMoffwhite, 0.0f, 16, "mode_name", xPos, mode_total_y, 0, 0f, 1999f, "center");
    game.display.splashTextFlat("mode_total_item", game.TCMblack, 0.0f, 12, "mode_total_item", xPos, 340, 0, 0f, 1999f, "center");
    game.display.splashTextFlat("mode_total_value", game.TCMblack, 0.0f, 16, "mode_total_value", xPos, 520, 0, 0f, 1999f, "center");
    game.display.splashTextFlat("mode_status", game.TCMblack, 0.0f, 10, "mode_status", xPos, 660, 0, 0f, 1999f, "center");
    moveModeName = true;
    eob_item_count = 0;

    currentTotalShowing = 0;
    // The sequence starts in the start-delay state; show_next_total loads row 0 ahead of the
    // slide-on.
    totalState = 99;
    totalTimer = 25;
    show_next_total();
    modestarted = true;
    canUpdate = true;

    if (endOfBallFlag)
    {
      if (game.logicMode.nextShotScores)
      {
        game.logicMode.resetComboMeter(true);
        game.logicMode.stopNextShotScores();
      }
      else
      {
        // Example of the halving below: a pointer of 9 becomes 10, then 5, then 4, and the target
        // is 5. The eraser then clears indexes 9 down to 5 (LEDs 85 to 81) while the pointer is
        // left at 4.
        int meterFill = game.logicMode.comboBarPointer;
        if (meterFill > 0)
        {
          comboBarErasePointer = game.logicMode.comboBarPointer;

          //Reset the meter without resetting the LEDs
          game.logicMode.drawComboBar(false, 0);

          //Empty the pointer twice as quickly as it filled up
          game.logicMode.comboBarPointer++;
          game.logicMode.comboBarPointer /= 2;
          game.logicMode.comboBarPointer--;

          comboBarEraser = true;
          comboBarEraseTarget = game.logicMode.comboBarPointer + 1;
          comboBarEraseTicks = 0;
        }
        else
        {
          game.logicMode.resetComboMeter(false);
        }
      }
    }
  }

  /// <summary>
  /// Loads row currentTotalShowing into the four splash text fields and picks their sizes and
  /// positions. The mode name is flagged to travel only when it differs from the last one shown.
  /// </summary>
  public void show_next_total()
  {
    //check if we need a new mode name
    //if we're looping (1 entry) no new check is needed as the mode name doesn't move

    if (total_modeName[currentTotalShowing] != currentModeName)
    {
      //animate up the new text
      currentModeName = total_modeName[currentTotalShowing];
      moveModeName = true;
      if (total_modeStatusBlink[currentTotalShowing])
      {
        game.display.update_text_blink("mode_status", false, 4);
      }
    }
    //wrap or move to the next item
    game.display.update_text("mode_total_name", total_modeName[currentTotalShowing]);
    game.display.update_text_and_size("mode_status", total_modeStatus[currentTotalShowing], total_statusSize[currentTotalShowing]);
    // A row without a status (" ") uses bigger fonts and lower positions, 370/550 instead of
    // 335/480.
    if (total_modeStatus[currentTotalShowing] == " ")
    {
      mode_total_item_y = 370;
      mode_total_value_y = 550;
      game.display.update_text_and_size("mode_total_item", total_itemName[currentTotalShowing], 14.0f);
      game.display.update_text_and_size("mode_total_value", total_value[currentTotalShowing], 18.0f);
    }
    else
    {
      mode_total_item_y = 335;
      mode_total_value_y = 480;
      game.display.update_text_and_size("mode_total_item", total_itemName[currentTotalShowing], 12.0f);
      game.display.update_text_and_size("mode_total_value", total_value[currentTotalShowing], 16.0f);
    }
    if (total_itemName[currentTotalShowing] == "NO BONUS")
    {
      game.display.update_text("mode_total_value", " ");
    }
    else
    {
      game.display.update_text("mode_total_value", total_value[currentTotalShowing]);
    }

    // Resetting to -560 is what lets eight 150-pixel steps end exactly on 640.
    xPos = -560;

    // Total rows play eob_total and restart the count. Other rows play eob_item_0 upward, capped
    // at eob_item_5.
    if ((total_itemName[currentTotalShowing] == "MODE TOTAL") || (total_itemName[currentTotalShowing] == "TOTAL BALL BONUS") || (total_itemName[currentTotalShowing] == "NO BONUS"))
    {
      audioHelper.playSFX("eob_total");
      eob_item_count = 0;
    }
    else
    {
      audioHelper.playSFX("eob_item_" + eob_item_count);
      eob_item_count++;
      if (eob_item_count > 5)
      {
        eob_item_count = 5;
      }
    }
  }

  /// <summary>
  /// Scheduled 0.6 s after the tick-25 step. It stops the splashes only if mode_total is still the
  /// current splash video, so a newer splash is left running.
  /// </summary>
  public void backupRemoval()
  {
    if (game.display.video_splash_get_current_name() == "mode_total")
    {
      game.display.stopBothSplashes();
    }
  }

  /// <summary>
  /// The mode name moves at whatXpos while the other fields are mirrored at 1280 - whatXpos, so
  /// they enter from opposite sides and meet at 640. Name and status move only while moveModeName
  /// is set.
  /// </summary>
  public void textMove(int whatXpos)
  {
    if (moveModeName)
    {
      game.display.update_splash_text_pos("mode_total_name", whatXpos, mode_total_y);
      game.display.update_splash_text_pos("mode_status", 1280 - whatXpos, mode_status_y);
    }
    game.display.update_splash_text_pos("mode_total_item", 1280 - whatXpos, mode_total_item_y);
    game.display.update_splash_text_pos("mode_total_value", 1280 - whatXpos, mode_total_value_y);

  }

  /// <summary>
  /// Flipper skipping works only during an end-of-ball totals run.
  /// </summary>
  public bool sw_leftFlipper_active()
  {
    if (modestarted)
    {
      if (endOfBallFlag)
      {
        jumpToNext();
      }
    }
    return true;
  }

  public bool sw_rightFlipper_active()
  {
    if (modestarted)
    {
      if (endOfBallFlag)
      {
        jumpToNext();
      }
    }
    return true;
  }

  /// <summary>
  /// Shows the next row at once at centre and restarts the 25-tick pause. On the last row it does
  /// nothing, so the running countdown finishes normally.
  /// </summary>
  public void jumpToNext()
  {
    if (currentTotalShowing == (showTotalsCount - 1))
    {
      //already on the last one, nothing to do
      return;
    }

    currentTotalShowing++;
    show_next_total();
    textMove(640);  //stop the text in the middle
    totalState = 2;  //jump into the middle of the cycle (2 = pausing)
    totalTimer = 25;
    game.display.addAnimatedText(new textAnimate(game, "mode_total_name", "flat", 640, 116, 4, 4, "shake", "single"), "splash");
    if (total_modeStatusBlink[currentTotalShowing])
    {
      game.display.update_text_blink("mode_status", true, 4);
    }
    moveModeName = false;
  }

  /// <summary>
  /// Cancels the delayed runNextLit queued by endShowTotals.
  /// </summary>
  public bool evt_ball_ending()
  {
    delaySystem.cancel_delayed("showNextUp", Name);
    return true;
  }
}
