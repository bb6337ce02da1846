using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The door's story modes (hitchhiker, the cook, leatherface, woods chase, grave robbing, kirk, dinner) and the door
// knocks, each lit, started, played and ended through the real logicMode, doorMode and switches.
public class StoryModeTests1
{
    static pinballController Game => Machine.Game;
    static logicMode LM => Game.logicMode;
    static doorMode Door => Game.doorMode;

    // arrow index -> the switch of its shot (arrow 10, the door, is the rear scoop)
    static readonly Dictionary<int, string> ShotSwitch = new Dictionary<int, string>
    {
        [0] = "left_orbit", [1] = "left_ramp_2", [2] = "right_ramp_2", [3] = "right_orbit",
        [8] = "left_loop", [9] = "left_ramp_1", [11] = "right_ramp_1", [12] = "right_loop"
    };

    static string Screen => Machine.Screen();

    // a shot, then time enough for the orbit pass-through window (2 s) to close
    static void Shot(string sw)
    {
        Machine.Tap(sw);
        Machine.Run(2.2);
    }

    static void Shoot(int arrow)
    {
        // The door has no entry in ShotSwitch. Its shot is the scoop.
        if (arrow == 10) Scoop();
        else Shot(ShotSwitch[arrow]);
    }

    // the ball lands in the rear door scoop and sits there until the game kicks it out
    static void Scoop(double max = 15)
    {
        // Only messages sent after the ball lands count. The scoop is checked every 0.1 s for up
        // to max seconds.
        int mark = Machine.Sent.Count;
        Machine.Set("rear_door_scoop", 1, 0.1);
        for (double t = 0; t < max && !Machine.SentSince(mark, 0x85, 21); t += 0.1)
        {
            Machine.Run(0.1);
        }
        Assert.True(Machine.SentSince(mark, 0x85, 21), "the rear scoop never kicked");
        Machine.Set("rear_door_scoop", 0, 0.5);
    }

    // time passes with the ball bouncing around (slings keep the ball search quiet)
    static void Play(double seconds)
    {
        for (double t = 0; t < seconds; t += 5)
        {
            Machine.Tap("sling_right_switch");
            // The last step is cut short so the total is exactly seconds. For example, Play(6)
            // runs 5 s and then 1 s.
            Machine.Run(System.Math.Min(5, seconds - t));
        }
    }

    // the shots a mode has lit with a handler in that colour
    static List<int> Lit(Color32 c)
    {
        // Only arrows the test can shoot qualify: a switch in ShotSwitch or the door. The colour
        // must match exactly, and a handler must be set.
        return Enumerable.Range(0, 23).Where(i =>
        {
            arrow a = Game.arrows[i];
            return (a.localCallback != null || a.callback != null) && a.rColor == c.r && a.gColor == c.g && a.bColor == c.b
                   && (ShotSwitch.ContainsKey(i) || i == 10);
        }).ToList();
    }

    static T Field<T>(object o, string name)
    {
        // Reflection reaches private fields. A wrong name makes GetField return null and fails
        // with a NullReferenceException, not at compile time.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    }

    // the extra balls of a multiball come out of the trough and are launched
    static void ServeMultiball(int balls)
    {
        // Exactly balls more must be in play, so a ball that failed to launch shows here.
        int before = Game.trough.activeBalls;
        for (int i = 0; i < balls; i++)
        {
            Machine.ServeBall();
            Machine.Set("shooter", 0, 1.0);
        }
        Assert.Equal(before + balls, Game.trough.activeBalls);
    }

    // the multiball save runs out and balls drain until one is left
    static void DrainToOneBall()
    {
        Play(25);
        while (Game.trough.activeBalls > 1)
        {
            // Each drain removes one ball. The loop stops at one so the ball still in play ends
            // the mode, not the ball.
            Machine.Drain();
        }
        Machine.Run(3);
    }

    static bool Shows(string textObject, string text, int from = 0)
    {
        // \S* accepts suffixes on the text object's name. Both names are escaped so texts like
        // "750,000" or "RIDE HITCHED!" match literally. Starting at from limits the search to what
        // was shown after a mark.
        return Regex.IsMatch(Screen.Substring(from), "TEXT  text_" + Regex.Escape(textObject) + "\\S*: \"" + Regex.Escape(text) + "\"");
    }

    static void AssertVideo(string key, int from = 0)
    {
        Assert.Matches("VIDEO \\S+: " + Regex.Escape(key) + "\\.webm", Screen.Substring(from));
    }

    // the mode's totals were shown with that status and it left the game, nothing threw
    static void AssertEnded<T>(string totalsName, string status, string firstItem)
    {
        Machine.Run(8);                                             // the totals roll by, then what is lit next
        Assert.DoesNotContain(Game._modes, m => m is T);
        Assert.True(Shows("mode_total_name", totalsName), "no totals for " + totalsName);
        Assert.True(Shows("mode_status", status));
        Assert.True(Shows("mode_total_item", firstItem));
        // Lazily takes the first value line after the "MODE TOTAL" item. A zero is accepted only
        // when the mode did not complete.
        Match total = Regex.Match(Screen, "mode_total_item\\S*: \"MODE TOTAL\"(?:.*\n)*?TEXT  text_mode_total_value\\S*: \"([^\"]*)\"");
        Assert.True(total.Success && (total.Groups[1].Value != "0" || status != "MODE COMPLETE"), "no mode total scored");
        // The mode clears modeProgress while running; ending it sets it back.
        Assert.True(LM.modeProgress);
        Assert.DoesNotContain("Exception", Screen);
    }

    // a one-player game with the ball launched by the launch button, the skill shot missed
    static void Start()
    {
        Machine.Attract();
        Machine.FreePlay();
        Machine.Tap("startButton");
        Machine.Run(1.5);
        Machine.ServeBall();
        Machine.Tap("launchbutton", 0.5);
        Machine.Set("shooter", 0, 4.0);
        Assert.Equal(basegameMode.gameStates.standard, Game.basegamemode.LCDstate);
        Game.replaycontrolmode.playerReplayThisGame[0] = true;      // no replay video cutting a mode's totals short
    }

    // three shots queue the mode at the door: the door opens and the screen names it
    static void LightAtTheDoor(string shot, string id, string name)
    {
        // Each of the first three shots is checked not to have lit the mode yet, so only the third
        // lights it.
        for (int i = 0; i < 3; i++)
        {
            Assert.False(Door.doorModeCheckFor(id));
            Shot(shot);
        }
        Assert.True(Door.doorModeCheckFor(id));
        Assert.True(Door.doorModeStartEnable);
        // 0 is the door open; the later tests read 1 as closed.
        Assert.Equal(0, Door.doorPosition);
        Assert.True(Shows("doorModeStartTextB", name));
    }

    [Fact]
    public void HitchhikerIsLitByTheLeftOrbitAndWonInItsMultiball()
    {
        Start();
        LM.hitchhikerEnable = true;
        LM.theCookEnable = false;
        LM.theCookWins = 1;                                         // with the cook won, a hitchhiker win lights Kirk
        LightAtTheDoor("left_orbit", "subB_hitch", "HITCHHIKER");
        // 99 is the progress of a mode lit at the door; a failed mode is left there too.
        Assert.Equal(99, LM.hitchhikerProgress);

        Scoop();
        hitchhikerMode hitch = Game._modes.OfType<hitchhikerMode>().Single();
        AssertVideo("hitchModeStart");
        Assert.False(LM.modeProgress);
        Play(6);
        Assert.Equal(1, hitch.hitchPhase);                          // white shots: flag down a ride
        Assert.True(Shows("prompt1", "FLAG DOWN RIDE"));
        Assert.True(Shows("timer_left", "40"));

        Shoot(Lit(Game.arrowColorModeActive)[0]);
        Assert.Equal(10, hitch.hitchPhase);
        Assert.True(Shows("hitchRideHitched", "RIDE HITCHED!"));
        Machine.Run(2.5);
        // Stops one short of the goal, because the last ride shot is the scoop below. With the
        // goal at 4, three shots show "3/4".
        while (hitch.carProgress < hitch.carProgressGoal - 1)      // white shots advance the van ride
        {
            int progress = hitch.carProgress;
            Shoot(Lit(Game.arrowColorModeActive)[0]);
            Assert.Equal(progress + 1, hitch.carProgress);
            Machine.Run(1.5);
        }
        Assert.True(Shows("ride", "RIDE ADVANCE 3/4"));

        // Later asserts search only from here, so the videos must have played after this scoop.
        int mark = Screen.Length;
        Scoop();                                                    // the last ride shot locks the ball in the scoop
        AssertVideo("hitchShutdown", mark);
        AssertVideo("hitchMBstartNew", mark);
        Assert.Equal(20, hitch.hitchPhase);
        ServeMultiball(1);
        Shoot(Lit(Game.arrowColorJackpot)[0]);
        Assert.True(Shows("jackpotText", "JACKPOT", mark));

        DrainToOneBall();
        AssertEnded<hitchhikerMode>("HITCHHIKER", "MODE COMPLETE", "SPEED BONUS");
        Assert.Equal(1, LM.hitchhikerWins);
        Assert.False(Door.doorModeCheckFor("subB_hitch"));
        Assert.False(LM.hitchhikerEnable);
        Assert.True(LM.theCookEnable);                              // follow-ups: the cook, and Kirk at the door
        Assert.True(Door.doorModeCheckFor("subS_kirk"));
        Assert.True(Shows("nextlit_NAME", "THE COOK"));
    }

    [Fact]
    public void TheCookIsLitByTheLeftOrbitAndWonByAJackpot()
    {
        Start();
        LM.hitchhikerEnable = false;
        LM.theCookEnable = true;
        LM.leatherfaceWins = 1;                                     // with leatherface won, a cook win lights dinner
        LightAtTheDoor("left_orbit", "subE_cook", "THE COOK");

        Scoop();
        cookMode cook = Game._modes.OfType<cookMode>().Single();
        AssertVideo("cookModeStart");
        Play(1);
        Assert.Equal(0, cook.cookPhase);                            // hurry up: the left ramp into the grinder
        Assert.True(Shows("lock_prompt", "SHOOT LEFT RAMP"));
        Assert.True(LM.grinderDiverterEnable);
        Machine.Tap("left_ramp_2");
        Machine.Set("grinder_loaded", 1, 1.0);
        Assert.Equal(1, cook.cookPhase);
        ServeMultiball(1);
        Shoot(Lit(Game.arrowColorBuild)[0]);                        // a yellow shot builds the jackpot
        Assert.True(Shows("door_prompt", "750,000"));

        Machine.Set("grinder_loaded", 0);
        Machine.Tap("grind_exit");                                  // out of the grinder: cooking begins
        Machine.Run(1);
        Assert.Equal(2, cook.cookPhase);
        AssertVideo("cook_phase2_start");
        Shoot(Lit(Game.arrowColorJackpot)[0]);
        Assert.Equal(1, cook.cookJackpotsCount);
        Assert.True(Shows("cookShotAdded", "JACKPOT!"));

        DrainToOneBall();
        AssertEnded<cookMode>("THE COOK", "MODE COMPLETE", "MEAT ORDERS");
        Assert.Equal(1, LM.theCookWins);
        Assert.False(Door.doorModeCheckFor("subE_cook"));
        Assert.True(LM.hitchhikerEnable);                           // follow-ups: the hitchhiker, and dinner at the door
        Assert.True(Door.doorModeCheckFor("subI_dinner"));
    }

    [Fact]
    public void LeatherfaceIsLitByTheRightRampAndWonByAKillAtTheDoor()
    {
        Start();
        LM.woodsChaseEnable = false;
        LM.theCookWins = 1;                                         // with the cook won, a leatherface win lights dinner
        LightAtTheDoor("right_ramp_2", "subD_leatherface", "LEATHERFACE");

        Scoop();
        leatherfaceMode lf = Game._modes.OfType<leatherfaceMode>().Single();
        AssertVideo("leatherfaceModeStart");
        Play(5);
        Assert.Equal(1, Door.doorPosition);                         // door closed: knock it down
        // The first two knocks only play the chop videos. The third is the kill.
        foreach (string chop in new[] { "leatherfaceChop1", "leatherfaceChopFinal" })
        {
            Machine.Tap("door_opto");
            Machine.Run(2);
            AssertVideo(chop);
        }
        Machine.Tap("door_opto");
        Machine.Run(2);
        Assert.Equal(1, Field<int>(lf, "killCount"));
        Assert.True(Shows("killValueA", "KILL TOTAL"));
        Machine.Run(3);
        Scoop();                                                    // the victim is slung through the door
        Play(2);
        List<int> chops = Lit(Game.arrowColorJackpot);              // red shots chop, three light the cash-out
        Assert.True(chops.Count >= 3);
        foreach (int a in chops.Take(3))
        {
            Shoot(a);
        }
        Assert.True(Shows("totalPeepsA", "VICTIM CHOPPED!"));
        Machine.Tap("actionButton");
        Machine.Run(4);
        Assert.True(Shows("cashA", "CASH OUT VALUE"));

        AssertEnded<leatherfaceMode>("LEATHERFACE", "MODE COMPLETE", "KILL TOTAL");
        Assert.Equal(1, LM.leatherfaceWins);
        Assert.False(Door.doorModeCheckFor("subD_leatherface"));
        Assert.True(LM.woodsChaseEnable);                           // follow-ups: woods chase, and dinner at the door
        Assert.True(Door.doorModeCheckFor("subI_dinner"));
    }

    [Fact]
    public void WoodsChaseIsLitByTheRightOrbitAndWonByTrappingAVictimThenLightsGraveRobbing()
    {
        Start();
        LM.leatherfaceEnable = false;
        Assert.False(LM.graveEnable);
        LightAtTheDoor("right_orbit", "subC_woods", "WOODS CHASE");

        Scoop();
        woodsChaseMode woods = Game._modes.OfType<woodsChaseMode>().Single();
        AssertVideo("woodsModeStart");
        Play(3);
        Shoot(Lit(Game.arrowColorLightBlue)[0]);                    // a blue shot finds a victim, the door opens
        Assert.True(Shows("vic20found", "VICTIM 1 FOUND!"));
        Assert.Equal(0, Door.doorPosition);
        Scoop();
        Assert.True(Shows("trapped1", "TRAPPED!"));

        Play(60);                                                   // the chase runs out of time with a victim trapped
        AssertEnded<woodsChaseMode>("WOODS CHASE", "MODE COMPLETE", "TIME BONUSES");
        Assert.Equal(1, LM.woodsChaseWins);
        Assert.False(Door.doorModeCheckFor("subC_woods"));
        Assert.False(LM.woodsChaseEnable);
        Assert.True(LM.graveEnable);                                // grave robbing takes the right orbit over
        Assert.True(LM.leatherfaceEnable);
    }

    // grave robbing as the woods win leaves it: lit on the right orbit
    static void WoodsWon()
    {
        LM.woodsChaseWins = 1;
        LM.woodsChaseEnable = false;
        LM.graveEnable = true;
    }

    [Fact]
    public void GraveRobbingIsLitByTheRightOrbitAndWonByDiggingUpAGrave()
    {
        Start();
        WoodsWon();
        LightAtTheDoor("right_orbit", "subA_grave", "GRAVE ROBBING");

        Scoop();
        graveMode grave = Game._modes.OfType<graveMode>().Single();
        AssertVideo("graveModeStart");
        Machine.Run(3);
        Assert.True(Shows("graveSelectB", "SELECT A GRAVE"));
        // Waits in 0.2 s steps until the cop is at least two graves from grave 7.
        while (System.Math.Abs(grave.copLocation - 7) < 2)          // the door grave, with the cop away from it
        {
            Machine.Run(0.2);
        }
        Scoop();
        Assert.Equal(2, grave.graveModePhase);
        Assert.True(Shows("theProgress", "GRAVE SELECTED"));
        Scoop();
        Assert.True(Shows("digprogress", "DIG PROGRESS 1/2"));
        Scoop();
        Assert.Equal(1, grave.digCount);
        // With the move timer at 1, the next tick moves the cop one grave down, onto the grave
        // just dug.
        grave.copLocation = grave.currentGrave + 1;                 // the cop walks onto the grave just dug up
        grave.copMoveTimer = 1;
        Machine.Run(0.1);
        Assert.Equal(grave.currentGrave, grave.copLocation);
        Assert.Equal(2, grave.graveModePhase);                      // not busted: the next pick comes
        Machine.Run(3);
        Assert.Equal(1, grave.graveModePhase);

        Play(40);                                                   // the next pick runs out of time
        AssertEnded<graveMode>("GRAVE ROBBING", "MODE COMPLETE", "DIGS STARTED");
        Assert.Equal(1, LM.graveWins);
        Assert.False(Door.doorModeCheckFor("subA_grave"));
        Assert.True(LM.woodsChaseEnable);                           // follow-ups: woods chase, and Kirk at the door
        Assert.True(Door.doorModeCheckFor("subS_kirk"));
    }

    [Fact]
    public void AFailedModeStaysAtTheDoorAndStartsAgain()
    {
        Start();
        WoodsWon();
        LightAtTheDoor("right_orbit", "subA_grave", "GRAVE ROBBING");
        Scoop();
        // 36 s leaves margin past the 30 s pick timer.
        Play(36);                                                   // no grave picked in 30 s
        AssertEnded<graveMode>("GRAVE ROBBING", "AVOID POLICE", "DIGS STARTED");
        Assert.Equal(0, LM.graveWins);
        // A failed mode goes back to 99: lit again at the door, which reopens.
        Assert.Equal(99, LM.graveProgress);
        Assert.True(Door.doorModeCheckFor("subA_grave"));
        Assert.True(Door.doorModeStartEnable);
        Assert.Equal(0, Door.doorPosition);

        Scoop();
        Assert.Contains(Game._modes, m => m is graveMode);
    }

    [Fact]
    public void KirkFromTheDoorFindsTheGeneratorAndIsWonBySlicingTheMeat()
    {
        Start();
        // addModeStart queues the mode directly, without the three lighting shots.
        Door.addModeStart("subS_kirk");                             // lit by the hitchhiker and grave robbing tests
        Scoop();
        kirkMode kirk = Game._modes.OfType<kirkMode>().Single();
        AssertVideo("kirkModeStart");
        Play(5.5);
        Assert.True(Shows("yellow shotsB", "FIND GENERATOR"));
        // Bounded at 20 shots so a phase that never advances fails at the asserts rather than
        // hanging. Only arrows 0–3 count as paths.
        for (int i = 0; i < 20 && Field<int>(kirk, "kirkPhase") == 1; i++)
        {
            List<int> paths = Lit(Game.arrowColorModeActive).Where(a => a < 4).ToList();
            if (paths.Count == 0)
            {
                Machine.Run(0.5);
                continue;
            }
            Shoot(paths[0]);
        }
        AssertVideo("generatorFound");
        Machine.Run(3);
        Assert.Equal(2, Field<int>(kirk, "kirkPhase"));
        Assert.True(Field<int>(kirk, "secondsTimer") < Field<int>(kirk, "jackpotPhase2Seconds"));   // the jackpot build counts down
        Assert.True(Shows("enter_prompt", "ENTER DOOR"));

        Assert.Equal(1, Door.doorPosition);                         // a knock on the closed door: the magnet catches
        // The knock on the closed door is followed by the magnet's catch.
        Machine.Tap("door_opto");
        Machine.Run(0.5);
        Machine.Tap("magnet_check");
        Machine.Run(8);
        AssertVideo("kirkMBstart");
        Assert.Equal(3, Field<int>(kirk, "kirkPhase"));
        ServeMultiball(2);
        foreach (int a in new[] { 0, 9, 11, 12, 2, 3 })             // every meat column sliced: a slab done
        {
            Shoot(a);
        }
        AssertVideo("kirk_slice_done");

        DrainToOneBall();
        AssertEnded<kirkMode>("KIRK", "MODE COMPLETE", "PATH SPEED BONUS");
        Assert.Equal(1, LM.kirkWins);
        Assert.Equal(0, LM.kirkActive);
        Assert.False(Door.doorModeCheckFor("subS_kirk"));
    }

    [Fact]
    public void DinnerFromTheDoorServesThreeCoursesAndIsWonByCleaningAPlate()
    {
        Start();
        Door.addModeStart("subI_dinner");                           // lit by the cook test
        Scoop();
        dinnerMode dinner = Game._modes.OfType<dinnerMode>().Single();
        AssertVideo("dinnerModeStart");
        Play(5);
        // Bounded at 30 attempts. With no seat lit, time passes until one is.
        for (int i = 0; i < 30 && Field<int>(dinner, "dinnerPhase") == 1; i++)
        {
            List<int> seats = Lit(Game.arrowColorModeActive);
            if (seats.Count == 0)
            {
                Machine.Run(1);
                continue;
            }
            Shoot(seats[0]);
        }
        Assert.True(Shows("mealServed", "MEAL SERVED!"));
        Assert.True(Shows("complete", "DINNER COMPLETE"));
        Assert.Equal(0, Door.doorPosition);

        int mark = Screen.Length;
        Scoop();                                                    // the open door starts the multiball
        AssertVideo("dinnerMBstartX", mark);
        Machine.Run(2);
        Assert.Equal(3, Field<int>(dinner, "dinnerPhase"));
        ServeMultiball(2);
        foreach (int a in new[] { 1, 11, 3 })                       // each shot eats three plate columns
        {
            Shoot(a);
        }
        Machine.Run(5);
        Assert.True(Shows("jackpotScoredA", "PLATE CLEANED!"));

        DrainToOneBall();
        AssertEnded<dinnerMode>("DINNER", "MODE COMPLETE", "SPEED BONUS");
        Assert.Equal(1, LM.dinnerWins);
        Assert.False(Door.doorModeCheckFor("subI_dinner"));
    }

    [Fact]
    public void DoorKnocksAdvanceDoorFrenzyOnlyWhileTheDoorIsClosed()
    {
        Start();
        Assert.Equal(1, Door.doorPosition);
        Machine.Tap("door_opto");
        Machine.Run(0.5);
        Assert.Equal(1, LM.doorFrenzyProgress);
        Assert.True(Shows("doorModeAdvance", "1/2"));
        AssertVideo("doorModeAdvance");
        Machine.Tap("door_opto");                                   // a second knock within a second is the same hit
        Machine.Run(1);
        Assert.Equal(1, LM.doorFrenzyProgress);
        Machine.Tap("door_opto");
        Machine.Run(0.5);
        // This knock comes 1.5 s after the first, outside the one-second window, so it counts. Two
        // knocks make the frenzy ready (99).
        Assert.Equal(99, LM.doorFrenzyProgress);
        Assert.True(Shows("doorModeReadyText", "READY"));
        Assert.True(Door.doorModeCheckFor("subJ_dummydoor"));

        // Lighting the dummy-door mode opened the door, so this knock must not count.
        LM.doorFrenzyProgress = 0;                                  // with the door open the ball passes: no knock
        Assert.Equal(0, Door.doorPosition);
        Machine.Tap("door_opto");
        Machine.Run(0.5);
        Assert.Equal(0, LM.doorFrenzyProgress);
    }

    [Fact]
    public void ModeTimersShrinkAndJackpotsGrowWithWins()
    {
        // 40 less 5 per win, never below 20: 2 wins give 30, and 9 wins would give −5, so 20.
        Assert.Equal(40, Game.calculateSeconds(40, 0, 5, 20));
        Assert.Equal(30, Game.calculateSeconds(40, 2, 5, 20));
        Assert.Equal(20, Game.calculateSeconds(40, 9, 5, 20));      // never below the floor

        Start();
        LM.hitchhikerWins = 2;
        Door.addModeStart("subB_hitch");
        Scoop();
        hitchhikerMode hitch = Game._modes.OfType<hitchhikerMode>().Single();
        Play(6);
        Assert.True(Shows("timer_left", "30"));                     // 40 s less 5 a win
        Assert.Equal(2, hitch.numberOfCars);                        // 4 cars less one a win
        Assert.Equal(6, hitch.carProgressGoal);                     // 4 rides more one a win
        int mark = Screen.Length;
        // With 2 wins that is 150,000 × 3 = 450,000 added.
        Shoot(Lit(Game.arrowColorBuild)[0]);                        // a yellow shot adds 150,000 x (wins + 1)
        Assert.True(Shows("NewJackpotBX", "950,000", mark));
    }

    [Fact]
    public void TheDoorQueueOutlastsTheBall()
    {
        Start();
        Door.addModeStart("subD_leatherface");
        // Without the ball save the drain ends the ball instead of returning it.
        Game.ballsavemode.disable_save();
        Machine.Drain();                                            // ball 1 drains with leatherface waiting at the door
        // Time for the end-of-ball sequence before ball 2 is served.
        Machine.Run(12);
        Assert.Equal(2, Game.ball);
        Machine.ServeBall();
        Machine.Set("shooter", 0, 1.0);
        Assert.True(Door.doorModeCheckFor("subD_leatherface"));     // ball 2: the door opens for it again
        Assert.True(Door.doorModeStartEnable);
        Assert.Equal(0, Door.doorPosition);
        Assert.Contains("BALL START: DOOR FRENZY DISABLED", Screen);
        Scoop();
        Assert.Contains(Game._modes, m => m is leatherfaceMode);
    }

    [Fact]
    public void TheDoorQueueIsKeptPerPlayer()
    {
        Start();
        Machine.Tap("startButton");                                 // a second player
        Machine.Run(1);
        Assert.Equal(2, Game.getPlayerCount());
        LM.hitchhikerEnable = true;
        LM.theCookEnable = false;
        LightAtTheDoor("left_orbit", "subB_hitch", "HITCHHIKER");
        Game.ballsavemode.disable_save();
        Machine.Drain();
        Machine.Run(12);
        Machine.ServeBall();
        Machine.Set("shooter", 0, 1.0);
        // With two players, player 1's drain hands the next ball to player 2.
        Assert.Equal(2, Game.getCurrentPlayer());                   // player 2: nothing at the door, the door closed
        Assert.Equal(0, Door.doorModeCount);
        Assert.Equal(1, Door.doorPosition);

        Game.ballsavemode.disable_save();
        Machine.Drain();
        Machine.Run(12);
        Machine.ServeBall();
        Machine.Set("shooter", 0, 1.0);
        Assert.Equal(1, Game.getCurrentPlayer());                   // player 1's second ball: the hitchhiker waits again
        Assert.True(Door.doorModeCheckFor("subB_hitch"));
        Assert.True(Door.doorModeStartEnable);
        Assert.Equal(0, Door.doorPosition);
    }
}
