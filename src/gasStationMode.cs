/*
 * Runs a timed two-phase mode. In the lure phase, white arrows step around ten product shots until
 * one is hit. In the sales phase, soda, BBQ and souvenir shots rotate around the same arrows while
 * the captive ball fills a gas tank. The field whatGasState drives everything: mode_tick,
 * update_lamps and update_display all branch on it (0 before the front scoop eject, 1 luring, 5
 * between phases, 10 selling), and sellItem and the captive ball handler ignore hits outside state
 * 10. Each sale price is multiplied by the inflation rate set in the constructor and added to a
 * dollar balance, and the mode counts as won only if that balance ends above zero. Timers count
 * mode_tick calls; when the seconds run out, or on tilt or ball end, the result is written to
 * logicMode and endGasStationMode tears the mode down.
 */
using System.Text;
using UnityEngine.Video;
using UnityEngine;
using UnityEngine.Networking;

public class gasStationMode : Mode
{
    pinballController game;
    public bool modestarted;
    string player_name;
    /// <summary>
    /// Record entry for this mode; its stored top name and score are loaded in the constructor and
    /// replaced in endGasStationMode if beaten.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set the first time modeTotalScore passes the stored record, so the record announcement fires
    /// once and the new score is saved at the end.
    /// </summary>
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    int modeTotalScore;

    /// <summary>
    /// 0 waits for the front scoop eject, 1 is the lure phase, 5 is the pause after a customer is
    /// lured, 10 is the sales phase.
    /// </summary>
    int whatGasState;
    /// <summary>
    /// Dollar balance of this visit, capped at 99.99 by addMoney; any amount above zero wins the
    /// mode.
    /// </summary>
    double saleValue;
    /// <summary>
    /// Arrow indices of the ten product positions; every product arrow loop goes through this
    /// table.
    /// </summary>
    int[] productLoc = { 0, 1, 5, 8, 9, 10, 11, 12, 2, 3 };
    /// <summary>
    /// Product kind for each position as read by rovingSalesLogic: 1 soda, 2 BBQ, 3 souvenir; the
    /// pattern is shifted by saleIndex each cycle.
    /// </summary>
    int[] productType = { 1, 1, 3, 1, 2, 2, 1, 3, 1, 1 };
    int saleIndex;
    /// <summary>
    /// True makes saleIndex count up, so products rotate one way; false makes them rotate the other
    /// way.
    /// </summary>
    bool saleIndexDir;
    int howManyCars;
    int howManyProducts;

    /// <summary>
    /// Each lure car's position as an index into productLoc (0 to 9); only the first howManyCars
    /// entries are stepped.
    /// </summary>
    int[] rovingCars = new int[10];

    /// <summary>
    /// Counts mode_tick calls; movement or respawn happens when it reaches customerTarget.
    /// </summary>
    int customerTimer;
    int customerTarget;
    bool timerActive;

    /// <summary>
    /// Counts mode_tick calls within a second; secondsCounter drops once every 51 ticks.
    /// </summary>
    int secondsTick;
    int secondsCounter;

    int sodaSold;
    int bbqSold;
    int souvenirSold;
    int gasTankSold;
    /// <summary>
    /// Captive ball hits so far, from 0 to 5; reaching 5 sells one tank, and later hits only score.
    /// </summary>
    int gasFillProgress;

    StringBuilder theBalanceText = new StringBuilder();
    /// <summary>
    /// X position of the balance digits; moved left once the text grows to five characters so the
    /// wider number still fits.
    /// </summary>
    int balanceXpos;
    int balanceXpos4digits = 1030;
    int balanceXpos5digits = 1020;

    /// <summary>
    /// True while the sold-price strip slides in; mode_tick moves it and clears the flag when it
    /// settles.
    /// </summary>
    bool slide;
    int priceXpos;
    int priceXtarget;
    double theCurrentPrice;

    /// <summary>
    /// Status line passed to the mode totals on a loss; it changes once a customer has been lured.
    /// </summary>
    string failMessage = "LURE IN CUSTOMERS";
    int textXpos = 540;

    string inflationRateText;

    /// <summary>
    /// Bonus paid when a customer is lured; it shrinks by modeDecPer each second of the lure phase.
    /// </summary>
    int modeStartBonus;
    int modeDecPer;

    /// <summary>
    /// Point multiplier applied in addModeScore; it stays 1 unless the character is the cook.
    /// </summary>
    float cookMux = 1f;

    /// <summary>
    /// When true, the next arrow clear in rovingSalesLogic skips its sound once; set after each
    /// sale so the spawn sound can play instead.
    /// </summary>
    bool suppressSpawnSound = true;

    /// <summary>
    /// Starts the mode at construction: loads the record, pauses other features, sets the inflation
    /// rate and cook bonus, and starts radio music. Play waits in state 0 until the front scoop
    /// ejects.
    /// </summary>
    public gasStationMode(pinballController game) : base(game, 100, "gasStationMode", "game")
    {
        game.modesStartedThisGame += 1;
        this.player_name = "PLAYER " + game.getCurrentPlayer();
        this.modeScoreObject = highscoreHandler.getModeScoreObject("GAS STATION");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.gasStationWins;
        this.game = game;
        this.modestarted = true;
        audioHelper.fadeStop();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        game.doorMode.leatherfaceFindHome(true);
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        game.logicMode.combo_settings(true, false);
        modeTotalScore = 0;

        // Grinder, progress, selection and hook lock are paused here and restored in
        // endGasStationMode.
        game.logicMode.grinderDisable();
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        gasFillProgress = 0;
        game.hookLockMode.hookLockPause(true);
        game.logicMode.update_lamps();
        update_lamps();

        saleValue = 0.0;
        whatGasState = 0;
        balanceXpos = balanceXpos4digits;

        pinAPI.led_color("gas_station", 255, 255, 255, 1, true);
        game.display.videoSplash("gasStartLure", 100, 0.25, false, true);

        // Set inflation rate.
        game.logicMode.inflationRate = 1 + (game.logicMode.gasStationWins * 0.1);
        // The cook adds 20% per win plus 20%, and 10 more points of inflation. With one win:
        // charBonus 0.4, cookMux 1.4, the text reads +40%, and the rate becomes 1.1 + 0.1 = 1.2.
        if (game.logicMode.getCharacter() == "cook")
        {
            float charBonus = 0.2f * (game.logicMode.gasStationWins + 1);
            cookMux = 1f + charBonus;
            int charBonusInt = (int)(charBonus * 100);
            game.display.splashTextChunky("gasBonusA", game.TCMyellow, game.TCMblack, 0, 8, "THE COOK", 640, 80, 0, 3, 1999, "center", -5);
            StringBuilder sb = new StringBuilder(charBonusInt.ToString());
            sb.Append("%");
            game.display.splashTextChunky("gasBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + sb, 640, 180, 4, 3, 1999, "center", -5);
            game.basegamemode.changeScoreModifier("COOK BONUS " + sb);
            game.logicMode.inflationRate += 0.1;
        }
        // Caps inflation at 1.9; with ten wins the rate would be 2.0 and is cut back here.
        if (game.logicMode.inflationRate > 1.9)
        {
            game.logicMode.inflationRate = 1.9;
        }

        // Draws the record slice and the base display one second in, after the start splash video.
        delaySystem.delay("gasStart", Name, 1, delegate ()
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
        });

        pinAPI.led_disable("door_arrow", 1, true);
        audioHelper.playMusicChannel("radio_1");
        slide = false;

        audioHelper.speechRange("gas_station_start_", 4, false, false, false);
        game.modeEndSpeechOverride = true;
        // Built after the cap so the screen shows the rate actually used: a rate of 1.2 gives
        // "20%".
        double inflationIncrease = game.logicMode.inflationRate - 1.0;
        inflationRateText = ((inflationIncrease * 100.0).ToString("0") + "%");

        // An odd win count reverses the product rotation direction from that of an even count.
        if ((game.logicMode.gasStationWins & 1) == 1)
        {
            saleIndexDir = true;
        }
       rgbMode.setAll("topper", game.kitBlue);
       rgbMode.setAll("speakers", game.kitBlue);
    }

    public override void mode_tick()
    {
        // Only states 1 and 10 do per-tick work; in states 0 and 5 only the timer block below can
        // run, and the timer is off in both.
        switch (whatGasState)
        {
            case 1://Customer car
                customerCarLogic();
                break;
            case 10://Hungry customer logic
                rovingSalesLogic();
                // Moves the price strip 20 px per tick until it passes the target, then 1 px per
                // tick back. From -20: +20 gives 0, then -1 gives -1 in the same tick, and nine
                // more ticks reach -10, where sliding stops.
                if (slide)
                {
                    if (priceXpos < priceXtarget)
                    {
                        priceXpos += 20;
                    }
                    if (priceXpos > priceXtarget)
                    {
                        priceXpos -= 1;
                        if (priceXpos == priceXtarget)
                        {
                            priceXpos = priceXtarget;
                            slide = false;
                        }
                    }
                    // A price of 10.00 or more has one more digit, so the amount starts 10 px
                    // further left.
                    int xplus = 134;
                    if (theCurrentPrice > 9.99)
                    {
                        xplus = 124;
                    }
                    game.display.update_image("sale_strip", priceXpos - 10, 339, 0f);
                    game.display.update_base_text_pos("priceText", priceXpos + 200, 384);
                    game.display.update_base_text_pos("moneySymbolPrice", priceXpos + xplus - 3, 455);
                    game.display.update_base_text_pos("moneyPrice", priceXpos + xplus, 455);
                }
                break;
            case 5:
                break;
            default:
                break;
        }

        // Timer logic
        if (timerActive == true && (game.countSeconds == true) && (game.flipperAllowCounter == true))
        {
            // A second passes when secondsTick exceeds 50, so one second is 51 ticks. Counting
            // pauses whenever countSeconds or flipperAllowCounter is false.
            secondsTick += 1;
            if (secondsTick > 50)
            {
                secondsTick = 0;
                secondsCounter -= 1;
                // The counter must drop below zero before the mode ends, so 0 is shown for one
                // full second.
                if (secondsCounter < 0)
                {
                    checkWinCondition();
                }
                else
                {
                    // The start bonus decays only while luring; in state 10 the timer runs but the
                    // bonus is frozen.
                    if (whatGasState == 1)
                    {
                        modeStartBonus -= modeDecPer;
                        if (modeStartBonus < 0)
                        {
                            modeStartBonus = 0;
                        }
                        game.display.update_chunky_text("gas_start_bonus", "MODE START BONUS: " + game.convertScore(modeStartBonus));
                    }

                    audioHelper.countdown(secondsCounter, 10, true);
                    if (game.countdownVoiceEnable == true)
                    {
                        // The sell-out warning plays at 18 seconds when countdown voice is on, and
                        // at 8 seconds otherwise.
                        if (whatGasState == 10 && secondsCounter == 18)
                        {
                            audioHelper.playVoice("gas_warning", false, false);
                        }
                    }
                    else
                    {
                        if (whatGasState == 10 && secondsCounter == 8)
                        {
                            audioHelper.playVoice("gas_warning", false, false);
                        }
                    }

                    updateTimerText();
                }
            }
        }

    }

    /// <summary>
    /// Opens the door whenever the grinder exit event arrives during this mode.
    /// </summary>
    public bool evt_grindExit()
    {
        game.doorMode.changeDoor("open");
        return true;
    }

    // Start the pre-mode lure
    public bool evt_mode_front_scoop_eject()
    {
        if (whatGasState > 0)
        {
            return true;
        }
        startCustomerFinder();
        return true;
    }

    /// <summary>
    /// Sets up the lure phase. More wins mean fewer cars (5 minus wins, at least 2) and a faster
    /// step period (200 minus 10 per win ticks, at least 100). With no wins: five cars on positions
    /// 0 to 4 and a step every 200 ticks.
    /// </summary>
    public void startCustomerFinder()
    {
        pinAPI.led_disable("grind_lamp", 1, true);
        whatGasState = 1;
        
        howManyCars = 5 - game.logicMode.gasStationWins;
        if (howManyCars < 2)
        {
            howManyCars = 2;
        }
        for (int i = 0; i < howManyCars; i++)
        {
            rovingCars[i] = i;
        }
        customerTarget = 200 - (game.logicMode.gasStationWins * 10);
        if (customerTarget < 100)
        {
            customerTarget = 100;
        }
        // One tick short of the target, so the first mode_tick places the cars at once instead of
        // after a full period.
        customerTimer = customerTarget - 1;
        secondsCounter = game.calculateSeconds(30, game.logicMode.gasStationWins, 5, 30);
        // The start bonus scales with gasChaseWins: with none, 75000 per second, and the full
        // bonus is 75000 times the starting seconds.
        modeDecPer = 75000 * (game.logicMode.gasChaseWins + 1);
        modeStartBonus = modeDecPer * secondsCounter;
        timerActive = true;
    }

    public void customerCarLogic()
    {
        // Each step clears every product arrow, then advances every car by one position with wrap.
        // Five cars at 0 to 4 move to 1 to 5 and light arrows 1, 5, 8, 9 and 10 in pulsing white;
        // hitting any of them calls newCustomer.
        customerTimer += 1;
        if (customerTimer == customerTarget)
        {
            customerTimer = 0;
            for (int i = 0; i < 10; i++)
            {
                game.arrows[productLoc[i]].modeHandlerOff();
            }
            for (int c = 0; c < howManyCars; c++)
            {
                rovingCars[c] += 1;
                if (rovingCars[c] > 9)
                {
                    rovingCars[c] = 0;
                }
                game.arrows[productLoc[rovingCars[c]]].modeHandler(255, 255, 255, "pulsing", 1, new AnonDelayedHandler(newCustomer));
            }
        }
    }

    /// <summary>
    /// Runs the sales cycle in two stages: at customerTarget every product arrow goes dark, and 25
    /// ticks later all ten are relit with products and the timer restarts from 0.
    /// </summary>
    public void rovingSalesLogic()
    {
        customerTimer += 1;
        if (customerTimer == customerTarget)
        {
            for (int i = 0; i < 10; i++)
            {
                game.arrows[productLoc[i]].modeHandlerOff();
            }
            if (!suppressSpawnSound)
            {
                audioHelper.playSFX("gasMove");
            }
            else
            {
                suppressSpawnSound = false;
            }
        }
        if (customerTimer == (customerTarget + 25))
        {
            customerTimer = 0;
            // Product kinds are read starting at saleIndex and wrap, so each arrow takes its
            // neighbour's product. With saleIndex 1, arrow 0 gets productType[1] (soda) and arrow
            // 1 gets productType[2] (souvenir).
            int setIndex = saleIndex;
            for (int i = 0; i < 10; i++)
            {
                game.arrows[productLoc[i]].modeHandlerOff();
                int whichType = productType[setIndex];
                switch (whichType)
                {
                    case 1:
                        // The handler's first argument is used as the arrow index handed to
                        // sellItem, so the sold arrow can be relit alone there.
                        game.arrows[productLoc[i]].modeHandler(game.arrowColorJackpot, "blinking", 2, delegate (int productSlot, int unused1, int unused2) {
                            sellItem("SODA", 0.2, productSlot);
                        }, true, productLoc[i]);
                        break;
                    case 2:
                        game.arrows[productLoc[i]].modeHandler(game.arrowColorSuper, "blinking", 2, delegate (int productSlot, int unused1, int unused2) {
                            sellItem("BBQ", 1.2, productSlot);
                        }, true, productLoc[i]);
                        break;
                    case 3:
                        game.arrows[productLoc[i]].modeHandler(game.arrowColorModeActive, "blinking", 2, delegate (int productSlot, int unused1, int unused2) {
                            sellItem("SOUVENIR", 2.0, productSlot);
                        }, true, productLoc[i]);
                        break;
                }
                game.arrows[productLoc[i]].setHandlerFlash(game.arrowColorModeActive, 0);
                setIndex++;
                if (setIndex > 9)
                {
                    setIndex = 0;
                }
            }

            // Moving saleIndex once per respawn makes the product pattern walk one position around
            // the arrows each cycle.
            if (saleIndexDir == true)
            {
                saleIndex += 1;
                if (saleIndex > 9)
                {
                    saleIndex = 0;
                }
            }
            else
            {
                saleIndex -= 1;
                if (saleIndex < 0)
                {
                    saleIndex = 9;
                }
            }
        }
    }

    /// <summary>
    /// Lure reward is 500000 per previous win, so it is zero on the first play, then the sales
    /// phase begins.
    /// </summary>
    public void newCustomer()
    {
        addModeScore(500000 * game.logicMode.gasStationWins, 0, true);
        startSaleMode();
    }

    /// <summary>
    /// Formats the balance with two decimals. "9.75" has 4 characters and keeps x 1030; "10.25" has
    /// 5 and moves to 1020. The balance never drops, so there is no move back.
    /// </summary>
    public void makeScoreText()
    {
        theBalanceText.Clear();
        theBalanceText.Append(saleValue.ToString("0.00"));
        if (theBalanceText.Length > 4)
        {
            balanceXpos = balanceXpos5digits;
        }
    }

    /// <summary>
    /// Switches from luring to selling: stops the timer, points the captive ball at pump_gas,
    /// clears arrows 0 to 13, and pays the start bonus left after decay. The sales lights come on
    /// 1.5 s later and the base display changes at 3 s.
    /// </summary>
    public void startSaleMode()
    {
        game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        // Sales respawn period starts at 250 minus 10 per win ticks, at least 100; each sale then
        // shortens it.
        customerTarget = 250 - (game.logicMode.gasStationWins * 10);
        if (customerTarget < 100)
        {
            customerTarget = 100;
        }
        failMessage = "SHOTS SELL ITEMS";
        // The countdown is off during state 5; saleLightsOn starts a fresh count.
        timerActive = false;
        for (int i = 1; i < 6; i++)
        {
            // Gas tank lights 1 to 5 are cleared here; update_lamps relights them once state 10
            // begins.
            pinAPI.led_disable(game.hookLockMode.gasLights[i], 1, true);
        }
        game.hookLockMode.captiveBallHookAdvance(false);
        game.hookLockMode.captiveBallAdvanceSet("pump_gas");
        game.logicMode.killAllCombos();

        for (int i = 0; i < 14; i++)
        {
            game.arrows[i].modeHandlerOff();
        }

        customerTimer = -500;
        game.display.videoSplash("customerLured", 100, 0.0, false, true);
        if (game.logicMode.gasStationWins > 0)
        {
            game.display.splashTextChunky("ratesA", game.TCMoffwhite, game.TCMblack, 0, 10, "SALE PRICE INFLATES", 640, 510, 0, 2.3, 1999, "center", -5);
            game.display.splashTextChunky("ratesB", game.TCMoffwhite, game.TCMblack, 0, 10, "ON EACH NEW VISIT", 640, 610, 0, 2.3, 1999, "center", -5);
        }
        if (modeStartBonus > 0)
        {
            game.display.splashTextChunky("bonus_pointz", game.TCMoffwhite, game.TCMblack, 0, 12, "BONUS: " + game.convertScore(modeStartBonus), 640, 600, 5, 2.0, 1999, "center", -5);
            addModeScore(modeStartBonus, 0, true);
        }
        audioHelper.playSFX("pumpGas");
        delaySystem.delay("luredSpeech", Name, 0.7, delegate () {
            audioHelper.speechRange("customer_lured_", 3, false, false, false);
        });
        game.bbqMode.targetUp();
        // In state 5 mode_tick does no per-tick work, and sellItem and captive ball hits are
        // ignored until saleLightsOn.
        whatGasState = 5;
        howManyProducts = 9;

        delaySystem.delay("saleStart2", Name, 1.5, delegate () {
            saleLightsOn();
        });
        delaySystem.delay("saleStartBG", Name, 3, delegate ()
        {
            update_display();
        });
        defaultCabColors();
    }

    /// <summary>
    /// Enters state 10. The timer is one tick short of the target, so the first tick blanks the
    /// arrows, with its sound suppressed, and products appear 25 ticks later.
    /// </summary>
    public void saleLightsOn()
    {
        for (int i = 0; i < howManyProducts; i++)
        {
            rovingCars[i] = i + 2;
        }
        customerTimer = customerTarget - 1;
        whatGasState = 10;
        // Starts the tick count at -50, so the first second of the sales timer lasts about 101
        // ticks.
        secondsTick = -50;
        secondsCounter = game.calculateSeconds(40, game.logicMode.gasStationWins, 5, 20);
        timerActive = true;
        update_lamps();
    }

    /// <summary>
    /// Credits one sale of any product, including a gas tank sent with slot 99. It lights the sold
    /// arrow, pays points, slides in the price strip, adds the inflated price to the balance half a
    /// second later, and shortens the respawn period.
    /// </summary>
    public void sellItem(string whichItem, double whichPrice, int whichProductSlot)
    {
        // Shots that arrive before the sales phase begins or after it ends sell nothing.
        if (whatGasState != 10)
        {
            return;
        }
        game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        game.display.Text("SOLD ITEM: " + whichItem);
        double thisSaleValue = 0;
        // Clears all product arrows first so only the sold arrow stays lit until the delayed
        // clear.
        eraseProductArrows();
        switch (whichItem)
        {
            case "SODA":
                game.arrows[whichProductSlot].modeSet(this, game.arrowColorJackpot, "blinking", 1);
                game.display.videoSplash("sellSoda", 100, 0, false, true);
                audioHelper.playSFX("sellSoda");
                // The price is the base price times inflation: a soda at rate 1.2 sells for 0.24.
                thisSaleValue = whichPrice * game.logicMode.inflationRate;
                sodaSold += 1;
                addModeScore(100000, 0, true);
                break;
            case "BBQ":
                game.arrows[whichProductSlot].modeSet(this, game.arrowColorSuper, "blinking", 1);
                game.display.videoSplash("sellBBQ", 100, 0, false, true);
                audioHelper.playSFX("sellBBQ");
                thisSaleValue = whichPrice * game.logicMode.inflationRate;
                bbqSold += 1;
                addModeScore(750000, 0, true);
                break;
            case "SOUVENIR":
                game.arrows[whichProductSlot].modeSet(this, game.arrowColorModeActive, "blinking", 1);
                game.display.videoSplash("sellSouvenir", 100, 0, false, true);
                audioHelper.playSFX("sellSouvenir");
                thisSaleValue = whichPrice * game.logicMode.inflationRate;
                souvenirSold += 1;
                addModeScore(1000000, 0, true);
                break;
            case "GAS":
                for (int i = 1; i < 6; i++)
                {
                    pinAPI.blinkLight(game.hookLockMode.gasLights[i], game.arrowColorModeActive, 1, 1);
                }
                game.display.videoSplash("sellTank", 100, 0, false, true);
                audioHelper.playSFX("sellGas");
                thisSaleValue = 10.75 * game.logicMode.inflationRate;
                gasTankSold += 1;
                addModeScore(5000000, 0, true);
                break;
        }
        // Slot 99 marks the gas tank, which has no arrow, so lamps are refreshed instead of arrows
        // cleared.
        if (whichProductSlot < 99)
        {
            delaySystem.delay("turnArrowsOff", Name, 0.5, delegate () {
                eraseProductArrows();
            });
        }
        else
        {
            delaySystem.delay("turnGasLightsSolid", Name, 1, delegate () {
                update_lamps();
            });
        }

        // Animate sale instead of updating display
        int xplus = 114;
        // Prices of 10.00 or more shift left 10 px to fit the extra digit; mode_tick uses its own
        // offsets while sliding.
        if (thisSaleValue > 9.99)
        {
            xplus = 104;
        }
        theCurrentPrice = thisSaleValue;
        // The strip starts off screen at x -360 and slides to -10.
        priceXpos = -360;
        priceXtarget = -10;
        slide = true;
        game.display.splashImage("sale_strip", priceXpos - 20, 339, -2, 0);
        game.display.splashTextFlat("priceText", game.TCMblack, 0, 6, whichItem, priceXpos + 180, 384);
        game.display.splashTextFlat("moneySymbolPrice", game.TCMblack, 0, 7, "$", priceXpos + xplus - 3, 455, 0, 0, 1999, "right");
        game.display.splashTextFlat("moneyPrice", game.TCMblack, 0, 9, thisSaleValue.ToString("0.00"), priceXpos + xplus, 455);
        game.display.splashTextChunky("itemSoldText", game.TCMoffwhite, game.TCMblack, 0, 12, "ITEM SOLD!", 640, 600, 2);
        game.display.addAnimatedText(new textAnimate(game, "itemSoldText", "chunky", 640, 600, 10, 100, "zoom", "single"), "splash").setScaleTime(0.3);

        // The balance splash first shows the old balance; addMoney updates it 0.5 s later, when
        // the new total appears.
        makeScoreText();
        game.display.splashImage("balance_strip", 1280, 339, -2, 0);
        game.display.splashTextFlat("balanceFG", game.TCMblack, 0, 6, "BALANCE", 1095, 384);
        game.display.splashTextFlat("moneySymbolFG", game.TCMblack, 0, 7, "$", balanceXpos - 3, 455, 0, 0, 1999, "right");
        game.display.splashTextFlat("moneyFG", game.TCMblack, 0, 9, theBalanceText.ToString(), balanceXpos, 455);

        delaySystem.delay("addMoneyToTill", Name, 0.5, delegate () {
            addMoney(thisSaleValue);
        });

        // Each sale makes customers come 10 ticks faster, down to 20; with no wins, 250 becomes
        // 240 after the first sale.
        customerTarget -= 10;
        if (customerTarget < 20)
        {
            customerTarget = 20;
        }
        // The next arrow clear comes 50 ticks after a sale and the respawn 75 ticks after it,
        // whatever the period.
        customerTimer = customerTarget - 50;

        // Silences the next clear sound so the delayed spawn sound is heard on its own.
        suppressSpawnSound = true;
        delaySystem.delay("spawnProductSFX", Name, 0.8, delegate ()
        {
            audioHelper.playSFX("spawnProduct");
        });

        rgbMode.setFlash("speakers", 2, 63, game.kitGreen);
        delaySystem.delay("resumeColors", Name, 1.5, delegate ()
        {
            defaultCabColors();
        });

        // Every sale also pays 15000 on top of the item points.
        addModeScore(15000, 0, true);
    }

    public void eraseProductArrows()
    {
        for (int i = 0; i < 10; i++)
        {
            game.arrows[productLoc[i]].modeHandlerOff();
        }
    }

    public void defaultCabColors()
    {
        rgbMode.setFade("topper", 5, true, new Color32(255, 255, 255, 255), new Color32(150, 150, 150, 255));
        rgbMode.setFade("speakers", 5, true, new Color32(255, 255, 255, 255), new Color32(150, 150, 150, 255));
    }

    /// <summary>
    /// Adds a sale to the balance, caps it at 99.99, and updates both the splash (FG) and base (BG)
    /// copies of the text so they match whichever layer is visible.
    /// </summary>
    public void addMoney(double howMuch)
    {
        saleValue += howMuch;
        if (saleValue > 99.99)
        {
            saleValue = 99.99;
        }
        makeScoreText();
        game.display.update_base_text_pos("moneySymbolFG", balanceXpos - 3, 455);
        game.display.update_base_text_pos("moneyFG", balanceXpos, 455);
        game.display.update_text("moneyFG", theBalanceText.ToString());
        game.display.update_base_text_pos("moneySymbolBG", balanceXpos - 3, 455);
        game.display.update_base_text_pos("moneyBG", balanceXpos, 455);
        game.display.update_text("moneyBG", theBalanceText.ToString());
    }

    /// <summary>
    /// Each captive ball hit in state 10 fills one fifth of the tank; the fifth hit sells it
    /// through sellItem.
    /// </summary>
    public bool evt_pump_gas_captiveBall_hit()
    {
        if (whatGasState != 10)
        {
            return true;
        }
        // After the tank is sold, further hits score a flat 50000 and change nothing else.
        if (gasFillProgress == 5)
        {
            addModeScore(50000);
            return true;
        }
        gasFillProgress += 1;
        if (gasFillProgress == 5)
        {
            sellItem("GAS", 10.75, 99);
        }
        else
        {
            game.display.videoSplash("gasProgressSell");
            StringBuilder sb = new StringBuilder("PROGRESS: ");
            sb.Append(gasFillProgress);
            sb.Append("/5");
            game.display.splashTextChunky("fillProgress1", game.TCMoffwhite, game.TCMblack, 0, 12, "GAS TANK FILLING", 640, 460, 4);
            game.display.splashTextChunky("fillProgress2", game.TCMyellow, game.TCMblack, 0, 12, sb.ToString(), 640, 600, 0);
            addModeScore(100000, 0, true);
            audioHelper.playSFX("pumpGas");
            update_lamps();
        }
        return true;
    }

    /// <summary>
    /// Records a win: the win count goes up, which raises later inflation and difficulty, and the
    /// mode must be earned again from progress 0.
    /// </summary>
    public void setWinState()
    {
        game.logicMode.gasStationWins += 1;
        game.logicMode.gasStationEnable = false;
        game.logicMode.gasStationProgress = 0;
        game.logicMode.checkForModes();
    }

    /// <summary>
    /// A loss leaves the mode enabled with progress 2.
    /// </summary>
    public void setRestartState()
    {
        game.logicMode.gasStationEnable = true;
        game.logicMode.gasStationProgress = 2;
    }

    /// <summary>
    /// Pays 50000 times (wins + 1) per item sold, then scaled by cookMux in addModeScore. With 4
    /// items and one win: 4 times 100000 = 400000. The items bonus does not trigger the record
    /// announcement.
    /// </summary>
    public void sendModeTotals(string modeStatus)
    {
        int modeBonus = sodaSold + bbqSold + souvenirSold + gasTankSold;
        modeBonus *= 50000 * (game.logicMode.gasStationWins + 1);
        addModeScore(modeBonus, 0.3, false);
        game.showTotalsMode.addModeTotal("GAS STATION", "ITEMS BONUS", game.convertScore(modeBonus), modeStatus);

        theBalanceText.Clear();
        theBalanceText.Append("$");
        theBalanceText.Append(saleValue.ToString("0.00"));
        game.showTotalsMode.addModeTotal("GAS STATION", "SALES TOTAL", theBalanceText.ToString(), modeStatus);
        game.showTotalsMode.addModeTotal("GAS STATION", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Returns true when the balance is above zero and there was no tilt. A win also lights
    /// follow-up features (grandpa, jerry once grandpa is won, the store) as side effects, so it
    /// should be called only once per mode end.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted) return false;

        bool result = false;
        if (saleValue > 0.0)
        {
            result = true;
            if (game.logicMode.grandpaEnable == false)
            {
                game.logicMode.grandpaEnable = true;
                game.showTotalsMode.addNextLit("FEED GRANDPA", "grandpa_thumb", "grandpaModeReady");
            }
            if (game.logicMode.grandpaWins > 0)
            {
                if (game.doorMode.addModeStart("subU_jerry"))
                {
                    game.showTotalsMode.addNextLit("JERRY SEARCH", "jerry_thumb", "jerryModeStartPrompt");
                }
            }
            game.logicMode.storeIsLit = 1;
            game.logicMode.addScoopFeature("STORE");
            game.showTotalsMode.addNextLit("THE STORE", "store_thumb", "storeModeReady");

            game.logicMode.modeCompletedCheck(true);
        }
        return result;
    }

    /// <summary>
    /// Tears the mode down: saves a beaten record, cancels this mode's pending delays so no late
    /// callback runs, clears the product arrows, restores hook lock, combos and progress, and
    /// queues the mode for removal.
    /// </summary>
    public void endGasStationMode()
    {
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        delaySystem.cancel_delayed_mode(Name);
        audioHelper.stopMusic();
        game.doorMode.changeDoor("open");
        for (int i = 0; i < 10; i++)
        {
            game.arrows[productLoc[i]].modeHandlerOff();
        }
        game.hookLockMode.hookLockPause(false);
        game.hookLockMode.captiveBallHookAdvance(true);
        game.hookLockMode.captiveBallAdvanceSet("hookLockEnable");
        game.logicMode.combo_settings(true, true);
        if (!game.tiltmode.tilted)
        {
            // After a tilt the LCD state is left as it is.
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.logicMode.unpauseSelection();
        game.logicMode.progressEnable();
        game.logicMode.update_lamps();
        modestarted = false;
        game.addToTerminateList(Name);
    }

    /// <summary>
    /// Adds the balance to cashMoney before judging. A win is recorded before the totals, so the
    /// items bonus uses the incremented win count. On a loss the totals are skipped after a tilt.
    /// </summary>
    public void checkWinCondition()
    {
        game.logicMode.cashMoney += saleValue;
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals();
            endGasStationMode();
        }
        else
        {
            setRestartState();
            if (!game.tiltmode.tilted)
            {
                sendModeTotals(failMessage);
                game.showTotalsMode.runModeTotals();
            }
            endGasStationMode();
        }
        game.modeEndSpeechOverride = false;
    }

    public bool evt_MBover()
    {
        return true;
    }

    /// <summary>
    /// On ball end the totals are queued without being run, and they are sent before setWinState,
    /// so the items bonus uses the win count before the increment.
    /// </summary>
    public bool evt_ball_ending()
    {
        game.logicMode.cashMoney += saleValue;
        if (modeWasWon())
        {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else
        {
            setRestartState();
            sendModeTotals(failMessage);
        }
        endGasStationMode();
        return true;
    }

    /// <summary>
    /// Tilting ends the mode at once; modeWasWon returns false after a tilt, so it always counts as
    /// a loss with no totals shown.
    /// </summary>
    public bool evt_tilt()
    {
        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {
        // Redraws the base display 0.75 s after a player is added.
        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate ()
        {
            update_display();
        });
        return true;
    }

    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    /// <summary>
    /// In state 10, lights tank lights 1 up to gasFillProgress solid and pulses the next one:
    /// progress 2 gives lights 1 and 2 solid and light 3 pulsing. At 5 all are solid and none
    /// pulse.
    /// </summary>
    public override bool update_lamps()
    {
        switch (whatGasState)
        {
            case 10:
                for (int i = 1; i < (gasFillProgress + 1); i++)
                {
                    if (gasFillProgress >= i)
                    {
                        pinAPI.led_color(game.hookLockMode.gasLights[i], game.arrowColorBuild, 1);
                    }
                    else
                    {
                        pinAPI.led_disable(game.hookLockMode.gasLights[i], 1);
                    }
                }
                if (gasFillProgress < 5)
                {
                    pinAPI.pulseLight(game.hookLockMode.gasLights[gasFillProgress + 1], game.arrowColorBuild, 1);
                }
                break;
        }
        pinAPI.led_color("gas_station", 255, 255, 255);
        return true;
    }

    public void update_display()
    {
        game.displayUpdateTimeCheck();
        // States 0 and 1 share the waiting screen; state 5 gets no base layout here, only the
        // score overlay at the end.
        switch (whatGasState)
        {
            case 0:
            case 1:
                game.display.videoBase("wait4customer", -1);
                game.display.baseTextChunky("gas_start_bonus", game.TCMyellow, game.TCMblack, -10, 0, 7, "  ", 640, 80);
                game.display.arrowLCD("whiteArrow", 100, 425, 8, 6, 0, 100, "blackArrow");
                game.display.arrowLCD("whiteArrow", 200, 325, 8, 6, 0, 100, "blackArrow");
                game.display.arrowLCD("whiteArrow", 1080, 325, -8, 6, 0, 100, "blackArrow");
                game.display.arrowLCD("whiteArrow", 1180, 425, -8, 6, 0, 100, "blackArrow");
                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 100, 80);
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 1180, 80);
                game.display.baseTextChunky("shot1", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "WHITE SHOTS", 640, 380, 6);
                game.display.baseTextChunky("shot2", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "LURE IN CUSTOMERS", 640, 480);
                game.display.addAnimatedText(new textAnimate(game, "shot2", "chunky", 640, 480, 630, 650, "hori", "single"), "base");
                break;
            case 10:
                game.display.videoBase("customerMontage", -1);
                textXpos = 640;
                game.display.baseTextChunky("roving_prompt", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "ROVING SHOTS SELL ITEMS", textXpos, 125, 6);
                game.display.addAnimatedText(new textAnimate(game, "roving_prompt", "chunky", 640, 125, 620, 660, "hori", "single"), "base");

                // Refreshes balanceXpos and the balance text before the base text is drawn with
                // them.
                makeScoreText();
                game.display.baseImage("balance_strip", 1280, 339, -2, 0);

                StringBuilder sb = new StringBuilder("CURRENT INFLATION RATE: ");
                sb.Append(inflationRateText);
                game.display.baseTextChunky("rates", game.TCMyellow, game.TCMblack, -10, 0, 6, sb.ToString(), 640, 245);
                if (game.logicMode.getCharacter() == "cook")
                {
                    game.display.baseTextChunky("ratesCook", game.TCMyellow, game.TCMblack, -10, 0, 6, "+10% COOK BONUS", 640, 325);
                }

                game.display.baseTextFlat("balanceBG", game.TCMblack, -3, 0, 6, "BALANCE", 1095, 384);
                game.display.baseTextFlat("moneySymbolBG", game.TCMblack, -3, 0, 7, "$", balanceXpos - 3, 455, 0, 0, 1999, "right");
                game.display.baseTextFlat("moneyBG", game.TCMblack, -3, 0, 9, theBalanceText.ToString(), balanceXpos, 455);

                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 100, 245);
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 1180, 245);
                break;
        }
        game.basegamemode.draw_base_scores();
    }

    /// <summary>
    /// Scales points by cookMux, adds them to the mode total and the game score, and returns the
    /// scaled amount. With cookMux 1.4, 100000 adds 140000. Once the total passes the record, the
    /// record follows the total and the name becomes "YOU".
    /// </summary>
    public int addModeScore(int points, double theDelay = 0.0, bool canShowRecord = true)
    {
        int addPoints = (int)(points * cookMux);
        modeTotalScore += addPoints;
        if (modeTotalScore > modeTopScore)
        {
            modeTopScore = modeTotalScore;
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord)
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
        }
        game.addScore(addPoints, theDelay);
        return addPoints;
    }

    public bool evt_resume_game()
    {
        // Redraws only while the mode is running; endGasStationMode clears modestarted.
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    public bool evt_update_all_displays()
    {
        if (modestarted)
        {
            update_display();
        }
        return true;
    }
}
