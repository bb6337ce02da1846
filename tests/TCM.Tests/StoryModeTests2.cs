using System;
using System.Linq;
using Xunit;

// The grinder modes (gas station, night chase, grandpa), jerry, franklin, sally, the hook lock and its multiball,
// and the front scoop features (character select, store, mystery): each lit, started, played and ended in a
// running game, through the real logicMode and doorMode.
public class StoryModeTests2
{
    /// <summary>
    /// Every test drives the one shared Machine.Game, so each test starts from Begin.
    /// </summary>
    static pinballController Game => Machine.Game;
    /// <summary>
    /// All the story-mode flags and win counts read and set below are on logicMode.
    /// </summary>
    static logicMode LM => Game.logicMode;

    //------------------------------------------------------------ the player and the playfield
    static int seen;        // Machine.Sent frames the playfield has reacted to

    // a 1-player game (the replay counted as had), the ball launched with the launch button (skill shot missed)
    public static void Begin()
    {
        // A running game is played out before attract mode. A fresh machine skips this.
        if (Game.gameStarted)
        {
            Machine.Run(6);                                     // a next-lit prompt still running throws once the players are gone
        }
        Machine.Attract();
        Machine.FreePlay();
        Machine.Tap("startButton");
        Machine.Run(1.5);
        Machine.ServeBall();
        Game.replaycontrolmode.playerReplayThisGame[0] = true;  // the replay award's video would cover the modes' own
        // Frames sent before this point, by the start and the first serve, are never reacted to.
        // Only what the launch and the later play send reaches react.
        seen = Machine.Sent.Count;
        Machine.Tap("launchbutton", 0.3);
        Play(3);
    }

    // the playfield answers the coils: a kicked scoop lets its ball go, the trough feeds the shooter lane,
    // the autofire empties it, the ball indexer at its dump position lets the hooked balls go
    static void react()
    {
        // The count is read again on every pass, so frames sent by the Set and ServeBall calls
        // below are handled in the same call. Each frame is reacted to exactly once.
        while (seen < Machine.Sent.Count)
        {
            byte[] f = Machine.Sent[seen++];
            // The length check keeps f[3] in range. Only a frame whose fourth byte equals the
            // first entry of indexDegrees releases the hooks, and only hooks whose switch is still
            // closed are opened.
            if (f.Length >= 4 && f[1] == 0x99 && f[2] == 44 && f[3] == Game.hookLockMode.indexDegrees[0])
            {
                foreach (string hook in new[] { "hook_1", "hook_2", "hook_3" })      // the indexer drops the hooked balls
                {
                    if (Machine.Switches[SwitchConfig.getSwitchNumber(hook)] == 1)
                    {
                        Machine.Set(hook, 0);
                    }
                }
            }
            // Only frames of at least three bytes whose second byte is in this list can empty a
            // hole or feed the shooter. Every other frame is skipped once it has been counted as
            // seen.
            if (f.Length < 3 || !new byte[] { 132, 133, 149, 166, 186, 187, 191 }.Contains(f[1]))
            {
                continue;
            }
            string hole = null;
            foreach (var (coil, sw) in new[] { ("rear_door_scoop", "rear_door_scoop"), ("left_front_scoop", "left_front_scoop"),
                ("left_middle_scoop", "left_middle_scoop"), ("upper_PF_VUK", "back_right_VUK"), ("autofire", "shooter"), ("right_stop_post", "right_trap_ball") })
            {
                // A hole empties only when its coil fires while its switch is closed, so a kick at
                // an empty scoop changes nothing. If several pairs match, the last one wins.
                if (coilControl.coils[coil].index == f[2] && Machine.Switches[SwitchConfig.getSwitchNumber(sw)] == 1)
                {
                    hole = sw;
                }
            }
            if (hole != null)
            {
                Machine.Set(hole, 0);
            }
            else if (coilControl.coils["trough"].index == f[2] && Machine.Switches[SwitchConfig.getSwitchNumber("shooter")] == 0)
            {
                Machine.ServeBall();
            }
        }
    }

    // the ball rolls on: every 5 s it crosses a switch (an unused number), which keeps the ball search quiet
    public static void Play(double seconds)
    {
        // The loop runs in 20 ms steps. Math.Round rounds halves to even, so Play(0.25) runs
        // Math.Round(12.5) = 12 steps, which is 0.24 s, and Play(3) runs 150.
        for (int i = 1; i <= (int)Math.Round(seconds / 0.02); i++)
        {
            Machine.Run(0.02);
            react();
            // A crossing happens every 250 steps of 20 ms, which is 5 s. Play(45) gives 9
            // crossings and Play(3) gives none, so a short Play never touches the switch.
            if (i % 250 == 0)
            {
                Machine.Set("_no_switch_37", 1, 0.02);
                Machine.Set("_no_switch_37", 0, 0.02);
            }
        }
    }

    static void Shot(params string[] names)
    {
        foreach (string n in names)
        {
            // The switch is held for 0.1 s and released, then 0.6 s of play, which is 30 steps,
            // lets the mode react before the next shot.
            Machine.Set(n, 1, 0.1);
            Machine.Set(n, 0, 0.02);
            Play(0.6);
        }
    }

    // a ball falls into a scoop/VUK and stays until its coil kicks it out
    static void Hole(string name, double seconds = 2)
    {
        // The switch stays closed. react opens it only when the hole's coil fires.
        Machine.Set(name, 1, 0.02);
        Play(seconds);
    }

    // the switch that makes each arrow's shot
    static readonly string[] arrowShot = { "left_orbit", "left_ramp_2", "right_ramp_2", "right_orbit", null, "left_middle_scoop_entry", null,
        "left_sneakback", "left_loop", "left_ramp_1", "rear_door_scoop", "right_ramp_1", "right_loop", null, null, null, null,
        "back_left_standup", "back_right_standup", null, "back_right_VUK", null, "right_loop" };

    // the shots a mode has lit with a handler, as the player sees them blink
    static string[] LitShots()
    {
        // The index into arrowShot is the index into Game.arrows, and a null entry is an arrow
        // with no shot here. The order is by arrow index, so LitShots()[0] is the lowest lit
        // arrow. right_loop sits on two arrows and can appear twice. Indexing [0] throws when no
        // shot is lit.
        return Enumerable.Range(0, arrowShot.Length)
            .Where(i => arrowShot[i] != null && (Game.arrows[i].callback != null || Game.arrows[i].localCallback != null))
            .Select(i => arrowShot[i]).ToArray();
    }

    // left ramp x3: the third diverts into the grinder, which starts the mode lit on it
    static void GrinderStart()
    {
        Shot("left_ramp_2", "left_ramp_2");
        Play(1);
        Shot("left_ramp_2");
        // The switch stays closed while the grinder holds the ball, and GrinderExit opens it.
        Machine.Set("grinder_loaded", 1, 0.1);
        Play(2);
    }

    // the grinder spits the ball out into the front scoop, which kicks it back
    static void GrinderExit()
    {
        // The grinder switch opens before the exit switch is made.
        Machine.Set("grinder_loaded", 0);
        Shot("grind_exit");
        Hole("left_front_scoop", 2);
    }

    static string Screen => Machine.Screen();

    // the number last shown in a chunky text
    static long Shown(string name)
    {
        // The screen log keeps every value ever shown, so the last match is the current one.
        // Commas are stripped before parsing, so "1,250,000" becomes 1250000. With no match,
        // m[m.Count - 1] throws.
        var m = System.Text.RegularExpressions.Regex.Matches(Screen, "text_" + System.Text.RegularExpressions.Regex.Escape(name) + "_top_[a-z_AB]*: \"([0-9,]+)\"");
        return long.Parse(m[m.Count - 1].Groups[1].Value.Replace(",", ""));
    }

    static void NoExceptions()
    {
        // Any text containing "Exception" on the screen fails the test.
        Assert.DoesNotContain("Exception", Screen);
    }

    /// <summary>
    /// Checks the active modes by type alone, whatever their state.
    /// </summary>
    static bool Running<T>() => Game._modes.Any(m => m is T);

    //------------------------------------------------------------ gas station
    [Fact]
    public void GasStationLitByTheLeftRampStartsInTheGrinderSellsAndWinsTheStore()
    {
        Begin();
        LM.gasStationEnable = true;                             // the ball-1 toggler lights gas station or grandpa
        LM.grandpaEnable = false;
        GrinderStart();
        Assert.True(Running<gasStationMode>());
        Assert.Contains("gasStartLure.webm", Screen);
        Assert.Contains("LURE IN CUSTOMERS", Screen);
        Assert.False(LM.modeProgress);
        GrinderExit();                                          // the lure starts: white shots rove
        Play(1.5);
        Assert.Contains("MODE START BONUS", Screen);
        Shot(LitShots()[0]);                                    // a customer
        Play(2.5);
        Assert.Contains("ROVING SHOTS SELL ITEMS", Screen);
        long before = Game.getPlayerScore(1);
        Shot(LitShots()[0]);                                    // a sale
        Assert.Contains("ITEM SOLD!", Screen);
        Assert.True(Game.getPlayerScore(1) > before);
        Play(45);                                               // the sale timer runs out
        Assert.False(Running<gasStationMode>());
        Assert.Contains("\"GAS STATION\"", Screen);
        Assert.Contains("SALES TOTAL", Screen);
        Assert.Contains("MODE COMPLETE", Screen);
        Assert.Equal(1, LM.gasStationWins);
        Assert.Equal(1, LM.storeIsLit);
        Assert.True(LM.grandpaEnable);
        Assert.Contains("FEED GRANDPA", Screen);                // next-lit prompts after the totals
        Assert.True(LM.modeProgress);
        NoExceptions();
    }

    [Fact]
    public void GasStationTimedOutWithoutASaleStaysLitWithTheGrinderOpen()
    {
        Begin();
        LM.gasStationEnable = true;
        LM.grandpaEnable = false;
        GrinderStart();
        GrinderExit();
        // This runs past the 30 s lure with a margin, which is 1700 steps and 6 crossings.
        Play(34);                                               // no customer lured in the 30 s
        Assert.False(Running<gasStationMode>());
        Assert.Contains("LURE IN CUSTOMERS", Screen);
        Assert.Equal(0, LM.gasStationWins);
        Assert.Equal(0, LM.storeIsLit);
        Assert.True(LM.gasStationEnable);
        Assert.True(LM.grinderDiverterEnable);                  // the next left ramp restarts it
        Shot("left_ramp_2");
        // Running is checked after the 0.5 s hold with no further Play.
        Machine.Set("grinder_loaded", 1, 0.5);
        Assert.True(Running<gasStationMode>());
        NoExceptions();
    }

    //------------------------------------------------------------ grandpa
    [Fact]
    public void GrandpaChasesCatchesFeedsAndWinsWhichLightsJerryAfterTheGasStation()
    {
        Begin();
        LM.gasStationEnable = false;
        LM.grandpaEnable = true;
        LM.gasStationWins = 1;                                  // the gas station was won earlier (its own test)
        GrinderStart();
        Assert.True(Running<grandpaMode>());
        Assert.Contains("grandpaModeStart.webm", Screen);
        GrinderExit();
        Play(3);
        Assert.Contains("WHITE SHOTS TO CHASE", Screen);
        for (int i = 0; i < 3; i++)                             // white shots chase the victim, the third catches it
        {
            Shot(LitShots()[0]);
            Play(1.5);
        }
        Assert.Contains("VICTIM CAUGHT!", Screen);
        Play(2);
        Hole("rear_door_scoop", 0.5);                           // the door starts the feed
        Play(12);
        Assert.Contains("RED SHOTS DRAIN BLOOD", Screen);
        // The bound of 40 shots makes a drain that never finishes fail on the assertion below
        // instead of looping forever.
        for (int i = 0; i < 40 && !Screen.Contains("BLOOD DRAINED"); i++)
        {
            Shot(i % 2 == 0 ? "left_inlane" : "right_inlane");
        }
        Assert.Contains("BLOOD DRAINED", Screen);
        Play(2);
        long before = Game.getPlayerScore(1);
        Hole("rear_door_scoop", 1);                             // the door: the super bonus shown is scored once
        long bonus = Shown("superBonusValue!");
        // The upper bound leaves room for the switch scoring made while the ball sits in the hole.
        // Whenever the bonus is over 100,000, a second award would exceed it.
        Assert.InRange(Game.getPlayerScore(1) - before, bonus, bonus + 100000);
        Play(8);
        Assert.False(Running<grandpaMode>());
        Assert.Contains("BLOOD SUCKED", Screen);
        Assert.Contains("MODE COMPLETE", Screen);
        Assert.Equal(1, LM.grandpaWins);
        Assert.True(Game.doorMode.doorModeCheckFor("subU_jerry"));
        Assert.True(LM.gasStationEnable);
        NoExceptions();
    }

    //------------------------------------------------------------ night chase
    [Fact]
    public void NightChaseRunsPathsTieUpsAndItsMultiballAndWinsWithAJackpot()
    {
        Begin();
        LM.gasStationEnable = false;
        LM.grandpaEnable = false;
        LM.gasChaseEnable = true;                               // lit by a franklin win (its own test),
        Game.players[0].leftRampLitWas = "grandpaEnable";      // which keeps what the left ramp had lit
        GrinderStart();
        Assert.True(Running<gasChaseMode>());
        Assert.Contains("gasChaseModeStart.webm", Screen);
        GrinderExit();
        Play(4);
        Assert.Contains("CHASE VICTIM 0/3", Screen);
        for (int i = 0; i < 3; i++)                             // the victim's path: three white shots
        {
            Shot(LitShots().First(s => s != "left_loop" && s != "right_loop"));
            Play(1.5);
        }
        Assert.Contains("VICTIM CHASED", Screen);
        Hole("rear_door_scoop", 8);                             // into the gas station
        Assert.Contains("gasChasePhase2Start.webm", Screen);
        for (int i = 0; i < 6; i++)                             // six blue tie-ups
        {
            Shot(LitShots().First(s => s != "left_loop" && s != "right_loop"));
        }
        Assert.Contains("TIE-UP", Screen);
        Play(2);
        Hole("rear_door_scoop", 16);                            // the door: shutdown, then 3-ball multiball
        Assert.Contains("chaseMBstart.webm", Screen);
        // The two balls added by the multiball and the one in play.
        Assert.Equal(3, Game.trough.activeBalls);
        Play(4);
        Shot(LitShots()[0]);
        Assert.Contains("X JACKPOT", Screen);
        Play(60);                                               // the eternal multiball runs out
        Assert.Contains("ETERNAL MULTIBALL", Screen);
        // Two drains from three balls leave one, which ends the multiball.
        Machine.Drain();
        Machine.Drain();
        Play(4);
        Assert.False(Running<gasChaseMode>());
        Assert.Contains("\"NIGHT CHASE\"", Screen);
        Assert.Contains("MODE COMPLETE", Screen);
        Assert.Equal(1, LM.gasChaseWins);
        Assert.True(LM.grandpaEnable);                          // the left ramp goes back to grandpa
        NoExceptions();
    }

    //------------------------------------------------------------ jerry
    [Fact]
    public void JerryFromTheDoorChainsCombosToTheHouseAndFreezerJackpotsWin()
    {
        Begin();
        Game.doorMode.addModeStart("subU_jerry");              // lit by gas station + grandpa (the grandpa test)
        Hole("rear_door_scoop", 8);
        Assert.True(Running<jerryMode>());
        Assert.Contains("jerryStart.webm", Screen);
        Assert.Contains("START COMBOS TO FIND HOUSE", Screen);
        for (int i = 0; i < 10 && !Screen.Contains("HOUSE FOUND"); i++)
        {
            Shot("left_ramp_2", "right_ramp_2");                // combos find the house
        }
        Assert.Contains("COMBO ADVANCE", Screen);
        Assert.Contains("HOUSE FOUND", Screen);
        Play(4);
        for (int round = 0; round < 2; round++)                 // build the freezer value, lock the ball in it
        {
            Shot(LitShots()[0]);
            Assert.Contains("NEW FREEZER VALUE", Screen);
            Hole("right_trap_ball", 5);
            Assert.Contains("FREEZER JACKPOT!", Screen);
        }
        Play(6);                                                // the second jackpot kills jerry
        Assert.Contains("JERRY KILLED!", Screen);
        Assert.False(Running<jerryMode>());
        Assert.Contains("FREEZER JACKPOTS", Screen);
        Assert.Contains("MODE COMPLETE", Screen);
        Assert.Equal(1, LM.jerryWins);
        Assert.False(Game.doorMode.doorModeCheckFor("subU_jerry"));
        NoExceptions();
    }

    [Fact]
    public void JerryTimedOutStaysQueuedAndTheDoorStartsItAgain()
    {
        Begin();
        Game.doorMode.addModeStart("subU_jerry");
        Hole("rear_door_scoop", 8);
        Play(50);                                               // no combo in the 45 s
        Assert.False(Running<jerryMode>());
        Assert.Contains("CHAIN MORE COMBOS", Screen);
        Assert.Equal(0, LM.jerryWins);
        Assert.True(Game.doorMode.doorModeCheckFor("subU_jerry"));
        Assert.True(Game.doorMode.doorModeStartEnable);
        Hole("rear_door_scoop", 1);
        Assert.True(Running<jerryMode>());
        NoExceptions();
    }

    //------------------------------------------------------------ franklin
    [Fact]
    public void FranklinStalksThreeBlueShotsGrindsIntoMultiballAndWinsWhichLightsTheNightChase()
    {
        Begin();
        LM.grandpaEnable = true;
        LM.gasStationEnable = false;
        Game.doorMode.addModeStart("subV_franklin");           // lit by leatherface + woods (the other half's modes)
        Hole("rear_door_scoop", 7);
        Assert.True(Running<franklinMode>());
        Assert.Contains("franklinModeStart.webm", Screen);
        Assert.Contains("3 STALKINGS TO GO", Screen);
        for (int i = 0; i < 3; i++)                             // the flashlight sweep shows the blue shot
        {
            // This waits at most 40 Plays of 12 steps each, about 9.6 s, for the sweep to light a
            // shot. If none lights, [0] below throws.
            for (int t = 0; t < 40 && LitShots().Length == 0; t++)
            {
                Play(0.25);
            }
            Shot(LitShots()[0]);
        }
        Assert.Contains("CHASING THEM!", Screen);
        Machine.Set("grinder_loaded", 1, 0.1);                  // the last stalk was the left ramp: into the grinder
        Play(10);
        Assert.Contains("franklinMBstart.webm", Screen);
        GrinderExit();                                          // the ball out of the grinder adds the second
        Play(3);
        Assert.Equal(2, Game.trough.activeBalls);
        Shot(LitShots()[0]);
        Assert.Contains("JACKPOT", Screen);
        Play(20);
        // One drain from two balls leaves the last ball.
        Machine.Drain();
        Play(8);
        Assert.False(Running<franklinMode>());
        Assert.Contains("chase_thumb", Screen);
        Assert.Contains("\"FRANKLIN\"", Screen);
        Assert.Contains("MODE COMPLETE", Screen);
        Assert.Equal(1, LM.franklinWins);
        Assert.False(Game.doorMode.doorModeCheckFor("subV_franklin"));
        Assert.True(LM.gasChaseEnable);                         // the left ramp now leads to the night chase
        Assert.False(LM.grandpaEnable);
        NoExceptions();
    }

    //------------------------------------------------------------ hook lock and hook multiball
    // the captive ball lights the lock; the ball in the right VUK is kicked up into the lit hook
    static void HookLock(int hook)
    {
        // The loop stops as soon as the lock is lit, after at most five hits.
        for (int i = 0; i < 5 && !Game.hookLockMode.hookLockEnable; i++)
        {
            Shot("captive_ball_rollover");
        }
        Play(3);
        Hole("back_right_VUK", 3);
        Shot("VUK_good");
        Machine.Set("hook_" + hook, 1, 0.1);
        Play(2);
    }

    [Fact]
    public void CaptiveBallLightsEachHookLockAndTheThirdLockStartsTheHookMultiball()
    {
        Begin();
        for (int i = 1; i <= 2; i++)
        {
            HookLock(i);
            Assert.Contains("BALL " + i + " HOOK LOCKED", Screen);
            Assert.Equal(i, Game.hookLockMode.lockedHookBalls);
            Assert.Equal(1, Game.trough.activeBalls);           // a new ball was served for the locked one
        }
        Assert.Contains("HOOK LOCK 2 LIT", Screen);
        HookLock(3);
        Play(8);
        Assert.True(Running<hookLockMB>());
        Assert.Contains("hook_MB_start.webm", Screen);
        Assert.Equal(3, Game.trough.activeBalls);
        Assert.False(LM.modeProgress);
        Play(3);
        long before = Game.getPlayerScore(1);
        Shot(LitShots()[0]);                                    // a bucket shot: a jackpot of the multiball base value
        Assert.Contains("JACKPOT", Screen);
        // The jackpot shown on screen must be the base value itself.
        Assert.Equal(Game.hookLockMode.baseMBvalue, Shown("jpValue"));
        Assert.True(Game.getPlayerScore(1) - before >= Game.hookLockMode.baseMBvalue);
        // 1250 steps: the switch is crossed five times, so the ball search stays quiet.
        Play(25);                                               // past the multiball ball save
        // These drains come after the ball save, so both are lost.
        Machine.Drain();
        Machine.Drain();
        Play(8);
        Assert.False(Running<hookLockMB>());
        Assert.Contains("\"HOOK MULTIBALL\"", Screen);
        Assert.Contains("BUCKET TOTAL", Screen);
        Assert.Equal(1, Game.players[0].hookMBwins);
        Assert.True(LM.modeProgress);
        Assert.Equal(0, Game.hookLockMode.lockedHookBalls);
        NoExceptions();
    }

    //------------------------------------------------------------ sally
    // every story mode won once; no PAM mode class exists, so pamWins can only be set here
    static void AllOthersWon()
    {
        // The chained assignment sets every one of these counts to 1.
        LM.theCookWins = LM.hitchhikerWins = LM.gasStationWins = LM.grandpaWins = LM.leatherfaceWins = 1;
        LM.graveWins = LM.woodsChaseWins = LM.kirkWins = LM.jerryWins = LM.franklinWins = 1;
        LM.pamWins = 1;
    }

    [Fact]
    public void SallyLocksFiveBallsEscapesTheMultiballAndWinsThroughTheDoor()
    {
        Begin();
        AllOthersWon();
        // pamWins is cleared and then set again, so the two checks show that sally is lit by
        // pamWins alone once every other win is in place.
        LM.pamWins = 0;
        LM.checkForModes();                                     // what every mode's win calls
        Assert.False(Game.doorMode.doorModeCheckFor("subY_sally"));
        LM.pamWins = 1;
        LM.checkForModes();
        Assert.True(Game.doorMode.doorModeCheckFor("subY_sally"));
        Hole("rear_door_scoop", 7);
        Assert.True(Running<sallyMode>());
        Assert.Contains("sallyStart5balls.webm", Screen);
        for (int hook = 1; hook <= 3; hook++)                   // phase 1: the right VUK loads the three hooks
        {
            Hole("back_right_VUK", 3);
            Shot("VUK_good");
            Machine.Set("hook_" + hook, 1, 0.1);
            Play(3);
            Assert.Contains("SALLY HOOK " + hook, Screen);
        }
        Hole("back_right_VUK", 2);                              // the fourth stays in the VUK
        Assert.Contains("SALLY LOCK 4", Screen);
        Hole("rear_door_scoop", 16);                            // the fifth in the door: shutdown, 5-ball multiball
        Assert.Contains("SALLY LOCK 5", Screen);
        Assert.Contains("sallyEscapeBigShow.webm", Screen);
        Shot("VUK_good");
        Play(6);
        Assert.Equal(5, Game.trough.activeBalls);
        Play(62);                                               // phase 2 survived: the final battle
        Assert.Contains("sallyFinaleBattleStart.webm", Screen);
        Play(10);
        Shot(LitShots()[0]);
        Assert.Contains("JACKPOT", Screen);
        Play(12);
        // Four drains from five balls leave one.
        for (int i = 0; i < 4; i++)
        {
            Machine.Drain();
        }
        Play(3);
        Assert.Contains("ESCAPE VALUE:", Screen);               // the last ball: the door ends it
        Hole("rear_door_scoop", 13);
        Assert.Contains("SALLY ESCAPED!", Screen);
        Play(4);
        Assert.False(Running<sallyMode>());
        Assert.Contains("\"SALLY\"", Screen);
        Assert.Contains("MODE COMPLETE", Screen);
        Assert.Equal(1, LM.sallyWins);
        Assert.False(Game.doorMode.doorModeCheckFor("subY_sally"));
        NoExceptions();
    }

    //------------------------------------------------------------ front scoop: character select, store, mystery
    [Fact]
    public void FrontScoopStartsCharacterSelectTheFlipperBrowsesAndActionChooses()
    {
        Begin();
        Assert.Equal("CHARACTER", LM.featureAtScoop[0]);        // lit every ball
        Hole("left_front_scoop", 1.5);
        var select = Game._modes.OfType<characterSelectMode>().Single();
        Assert.Contains("character_select_start.webm", Screen);
        Assert.Contains("CHOOSE CHARACTER", Screen);
        int first = select.currentCard;
        Shot("rightFlipper");
        // Cards run from 1 to 4 and wrap, so card 4 goes to 1 and card 2 goes to 3.
        Assert.Equal(first % 4 + 1, select.currentCard);
        Shot("actionButton");
        Play(6);
        Assert.False(Running<characterSelectMode>());
        // currentCard is 1-based. It is shifted down for this array but used directly as the index
        // into names.
        Assert.Contains(new[] { "lf_select", "hitch_select", "cook_select", "grandpa_select" }[select.currentCard - 1] + ".webm", Screen);
        Assert.Equal(select.names[select.currentCard], LM.getCharacter());
        Assert.False(LM.characterSelectLit);
        Assert.Equal(0, Machine.Switches[SwitchConfig.getSwitchNumber("left_front_scoop")]);   // kicked out
        NoExceptions();
    }

    [Fact]
    public void StoreLitByTheGasStationIsPickedWithRightSelectAndSellsWithTheGasMoney()
    {
        Begin();
        LM.storeIsLit = 1;                                      // what a gas station win leaves (its own test)
        LM.addScoopFeature("STORE");
        LM.cashMoney = 5.0;
        Shot("right_select");                                   // the scoop's feature turns to the character select
        Assert.Equal("CHARACTER", LM.featureAtScoop[0]);
        Shot("right_select");
        Assert.Equal("STORE", LM.featureAtScoop[0]);
        Hole("left_front_scoop", 3);
        Assert.True(Running<storeMode>());
        Assert.Contains("storeModeStart.webm", Screen);
        Assert.Contains("YOUR CASH: $", Screen);
        Shot("rightFlipper");                                   // CLOCK TIMER, $4
        Assert.Contains("CLOCK TIMER", Screen);
        Shot("actionButton");
        Assert.Equal(1, LM.modClockTimer);
        // The 4 dollars are taken from the 5.0 set above, leaving 1.0 within three decimals.
        Assert.Equal(1.0, LM.cashMoney, 3);
        Assert.Contains("SOLD OUT", Screen);
        Shot("rightFlipper");                                   // SUPER CHAINSAW, $5: not enough money
        Shot("actionButton");
        Assert.Equal(0, LM.modSuperChainsaw);
        Shot("leftFlipper", "leftFlipper", "leftFlipper");      // round to EXIT STORE
        Shot("actionButton");
        Play(3);
        Assert.False(Running<storeMode>());
        Assert.Contains("storeModeEnd.webm", Screen);
        Assert.Equal(0, LM.storeIsLit);
        Assert.Equal(1, Game.players[0].modClockTimer);         // kept for the player
        Assert.Equal(0, Machine.Switches[SwitchConfig.getSwitchNumber("left_front_scoop")]);
        NoExceptions();
    }

    // the four MEAT lanes, the flippers turning the lit lanes under the left inlane; the white lane lights mystery
    static void LightMystery()
    {
        // The flipper turns the lanes only after the first three inlane passes, so four passes
        // cover all four lanes.
        for (int i = 0; i < 4; i++)
        {
            Shot("left_inlane");
            if (i < 3)
            {
                Shot("rightFlipper");
            }
        }
        Assert.Contains("LITES MYSTERY", Screen);
        // This pass goes through the white lane after the message.
        Shot("left_inlane");
    }

    [Fact]
    public void MysteryLitByTheLanesSpinsTheSawActionStopsItAndTheSlotUnderItIsAwarded()
    {
        Begin();
        LightMystery();
        Assert.True(Game.rolloverMode.mysteryLit);
        Assert.Contains("IS LIT", Screen);
        Assert.Equal("MYSTERY", LM.featureAtScoop[0]);
        Hole("left_front_scoop", 4);
        Assert.True(Running<mystery>());
        Assert.Contains("mystery_meat_start.webm", Screen);
        Assert.Contains("ACTION STOPS SAW", Screen);
        long score = Game.getPlayerScore(1);
        Shot("actionButton");
        Play(8);
        // The slot number comes from the log line, and the award name is the text shown on that
        // slot.
        string slot = System.Text.RegularExpressions.Regex.Match(Screen, "Giving random award : ([0-9]+)").Groups[1].Value;
        string award = System.Text.RegularExpressions.Regex.Match(Screen, "text_AWARDNAME_" + slot + "_base_layer_.: \"(.*)\"").Groups[1].Value;
        var doorAward = new System.Collections.Generic.Dictionary<string, string> { { "DINNER", "subI_dinner" }, { "PAM", "subT_pam" },
            { "KIRK", "subS_kirk" }, { "JERRY", "subU_jerry" }, { "FRANKLIN", "subV_franklin" } };
        // "\\n" matches a literal backslash-n as the log writes it. Substring(6) drops "LITE\n"
        // and leaves, for example, "KIRK". A door name missing from doorAward throws. An award
        // that fits no branch is not checked.
        if (award.StartsWith("$"))
            Assert.Equal(double.Parse(award.Substring(1)), LM.cashMoney, 3);
        else if (char.IsDigit(award[0]))
            Assert.True(Game.getPlayerScore(1) - score >= long.Parse(award.Replace(",", "")));
        else if (award == "LITE\\nEXTRA BALL")
            Assert.Equal(1, Game.players[0].extra_ball_lit);
        else if (award == "LITE\\nHOOK LOCK")
            Assert.True(Game.hookLockMode.hookLockEnable);
        else if (award.StartsWith("LITE\\n"))
            Assert.True(Game.doorMode.doorModeCheckFor(doorAward[award.Substring(6)]));
        Assert.False(Running<mystery>());
        Assert.False(Game.rolloverMode.mysteryLit);
        Assert.Equal(0, Machine.Switches[SwitchConfig.getSwitchNumber("left_front_scoop")]);
        NoExceptions();
    }

    [Fact]
    public void MysteryMoneyIsAddedToTheCashForTheStore()
    {
        Begin();
        LM.cashMoney = 5.0;
        LightMystery();
        Hole("left_front_scoop", 4);
        mystery meat = Game._modes.OfType<mystery>().Single();
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // Both arrays are private fields read by name, so renaming them in mystery breaks this
        // test. After the clear, every slotAward is 0.
        Array.Clear((int[])typeof(mystery).GetField("slotAward", flags).GetValue(meat));      // every slot: $2
        Array.Fill((double[])typeof(mystery).GetField("slotMoney", flags).GetValue(meat), 2.0);
        Shot("actionButton");
        Play(8);
        // Whichever slot the saw stops on pays the $2, so the cash goes from 5.0 + 2.0 to 7.0.
        Assert.Equal(7.0, LM.cashMoney, 3);
    }
}
