/*
 * Drives a whole pinball game through the shared `Machine` test harness and checks what the player
 * would see and what the board would receive. Each test feeds switch changes in with `Tap`, `Set`,
 * `Drain` and `Serve`, lets simulated time pass with `Run` or `Until`, and then inspects
 * `Machine.Screen()` text, the byte frames in `Machine.Sent`, the state of the `pinballController`
 * and the JSON files it writes. The constructor and `Dispose` bracket every test: they return the
 * machine to attract mode with default settings and zeroed coin counters, and afterwards they
 * check the log and restore the game settings. Small helpers such as `StartGame`, `Launch`,
 * `LoseBall`, `SpellBBQ` and `EndGameWithScores` chain these steps into player actions, so each
 * one expects the game to be in the state the previous step left.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// A whole game as a player plays it, job by job: switch edges in, screen lines and board frames out.
public class GameFlowTests : IDisposable
{
    /// <summary>
    /// Every test reads and changes the one controller held by `Machine`, so state left behind by
    /// one test is seen by the next unless the constructor or `Dispose` resets it.
    /// </summary>
    static pinballController G => Machine.Game;
    /// <summary>
    /// A length into the screen text, recorded by `Mark()`, so that `Seen` returns only what was
    /// written after that point.
    /// </summary>
    int mark;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. It puts the
    /// machine in attract mode, installs fresh gameplay and pricing settings, applies them with
    /// `updateSettings`, and clears the coin counters so credit counts start at zero.
    /// </summary>
    public GameFlowTests()
    {
        // Attract mode comes first so any game left running by the previous test is ended before
        // the settings are replaced.
        Machine.Attract();
        G.gameplay_settings = new gameplay_Settings();
        G.machine_pricing = new price_replay_Settings();
        // The new settings objects take effect only after `updateSettings`, so tests that change a
        // setting later call it again themselves.
        G.updateSettings();
        G.coindropmode.reset();
        G.coindropmode.credits = 0;
        G.coindropmode.coinCount = 0;
        G.coindropmode.pulseCount = 0;
    }

    // every job runs without an exception in the game's log; the settings it changed go back to the defaults
    public void Dispose()
    {
        // The `finally` block restores the settings even when the assertion fails, so one failing
        // test cannot leave changed settings for the next.
        try
        {
            // The screen text doubles as the game's log, so an exception message written anywhere
            // during the test fails it here.
            Assert.DoesNotContain("Exception", Machine.Screen());
        }
        finally
        {
            G.resetGameSettings();
        }
    }

    // what the screen showed since Mark()
    void Mark() { mark = Machine.Screen().Length; }
    /// <summary>
    /// Relies on the screen text only growing. If it were ever shorter than `mark`, `Substring`
    /// would throw.
    /// </summary>
    string Seen => Machine.Screen().Substring(mark);
    // a text object (any layer) that showed exactly this text
    static bool Shown(string screen, string obj, string text) => Regex.IsMatch(screen, "text_" + Regex.Escape(obj) + @"\S*: """ + Regex.Escape(text) + @"""");
    /// <summary>
    /// Reads the score of whichever player is up, so after a player change it refers to the new
    /// player.
    /// </summary>
    static long Score => G.players[G.getCurrentPlayerIndex()].score;

    /// <summary>
    /// Free play, one press of start, then `Serve` puts the first ball in front of the shooter,
    /// ready for `Launch`.
    /// </summary>
    static void StartGame()
    {
        Machine.FreePlay();
        Machine.Tap("startButton");
        Machine.Serve();
    }

    // launch button pressed and let go; the autofire coil sends the ball out of the shooter lane
    static void Launch(double hold = 0.3)
    {
        // The hold duration is passed to `Set`. Tests that need a longer hold call `Set` directly
        // instead.
        Machine.Set("launchbutton", 1, hold);
        Machine.Set("launchbutton", 0, 0.1);
        // Opening the shooter switch is what tells the game the ball has left the lane. `Launch`
        // alone does this after the release.
        Machine.Set("shooter", 0, 0.5);
    }

    /// <summary>
    /// Waits up to 20 s of game time and fails the test if the standard save is still running by
    /// then.
    /// </summary>
    static void SaveOver() => Assert.True(Machine.Until(() => !G.ballsavemode.standardSaveActive, 20));

    // the ball goes down the middle once the ball save is over
    static void LoseBall()
    {
        // Waiting for the save to end first makes the following drain a real ball loss rather than
        // a saved ball.
        SaveOver();
        Machine.Drain();
    }

    // B, middle drop target, Q in that order; the drop target stays down until its reset coil lifts it
    static void SpellBBQ()
    {
        // The three spelling hits run back to back. Tests call this only after the skill shot is
        // over, so the hits count as spelling and not as a skill shot.
        Machine.Tap("standup_B");
        Machine.Set("drop_target", 1, 0.3);
        Machine.Tap("standup_Q");
        // Waits until `Switches[29]` reads 0 and the mode reports the target `up`, so a following
        // call to `SpellBBQ` starts from a standing target.
        Assert.True(Machine.Until(() => Machine.Switches[29] == 0 && G.bbqMode.dropTargetState == "up", 4));
    }

    [Fact]
    public void CoinsCountByCoinOrPulseAndTheServiceCreditAddsOne()
    {
        price_replay_Settings p = G.machine_pricing;
        // The audit is read before any coin so the later check can count exactly the two coins
        // inserted here.
        int audit = (int)G.game_audits.coins_inserted.value;
        Machine.Tap("startButton");
        // With no credits and pricing on, start is refused.
        Assert.False(G.gameStarted);
        Assert.True(Shown(Machine.Screen(), "credits_in_top", "INSERT COINS"));
        // The `which` fields pick an option index, not a count. The counts in the trailing
        // comments are what those indexes select.
        p.coins_per_credit.which = 1;                                            // COIN COUNT, 2 coins a credit
        Machine.Tap("coin");
        // One coin of two: no credit yet, and the partial count `1/2` is shown.
        Assert.Equal(0, G.coindropmode.credits);
        Assert.True(Shown(Machine.Screen(), "coins_in_top", "COINS:  1/2"));
        Machine.Tap("coin");
        Assert.Equal(1, G.coindropmode.credits);
        Assert.True(Shown(Machine.Screen(), "credits_in_top", "CREDITS: 1"));
        // The coin audit rises by each coin dropped, 2 here, whatever credit they made.
        Assert.Equal(audit + 2, (int)G.game_audits.coins_inserted.value);
        // Under pulse counting, two coins give four pulses and one credit. The first coin leaves
        // credits at 1 and the second brings them to 2.
        p.credit_type.which = 1;                                                 // PULSE COUNT, 2 pulses a coin, 4 a credit
        p.pulses_per_coin.which = 1;
        Machine.Tap("coin");
        Assert.Equal(1, G.coindropmode.credits);
        Machine.Tap("coin");
        Assert.Equal(2, G.coindropmode.credits);
        // In attract mode the back button adds one credit with no coin and shows `SERVICE CREDIT`.
        // The total is then 3.
        Machine.Tap("backButton");                                               // service credit in attract
        Assert.Equal(3, G.coindropmode.credits);
        Assert.True(Shown(Machine.Screen(), "credits_in_top", "SERVICE CREDIT"));
        Assert.True(Shown(Machine.Screen(), "creditText_top", "CREDITS 3"));
    }

    [Fact]
    public void VolumeButtonsStepTheVolumeAndSaveIt()
    {
        // The starting volume is taken from the settings so the expected text works from any saved
        // level. For example, from 10, one up shows `11/20`, and two down show `9/20`.
        int v = (int)G.AV_settings.main_volume.value;
        try
        {
            Machine.Tap("volumeUp");
            Assert.True(Shown(Machine.Screen(), "volume_level_top", "VOLUME: " + (v + 1) + "/20"));
            Machine.Tap("volumeDown");
            Machine.Tap("volumeDown");
            Assert.True(Shown(Machine.Screen(), "volume_level_top", "VOLUME: " + (v - 1) + "/20"));
            Assert.Equal(v - 1, G.volume);
            // Waits long enough for the changed volume to be written to the settings file, which
            // is read back on the next line.
            Machine.Run(3.5);
            Assert.Equal(v - 1, (int)JObject.Parse(File.ReadAllText("/game/settings/_av_settings.json"))["main_volume"]);
        }
        finally
        {
            // The saved volume is put back and written to the file, so later tests and runs start
            // from the same level.
            G.AV_settings.main_volume.which = v;
            G.updateSettings();
            G.AV_settings.Save("", "game_settings");
        }
    }

    [Fact]
    public void StartTakesACreditAndStartOnBallOneAddsPlayersUpToFour()
    {
        // Five coins at the default pricing. Starting takes one credit, leaving 4.
        for (int i = 0; i < 5; i++)
        {
            Machine.Tap("coin");
        }
        Machine.Tap("startButton");
        Machine.Serve();
        Assert.True(G.gameStarted);
        Assert.Equal(1, G.ball);
        Assert.Single(G.players);
        Assert.Equal(4, G.coindropmode.credits);
        Assert.Contains("playerAdd_1.webm", Machine.Screen());
        // Both frames are searched from the first frame ever sent, so any earlier point in the run
        // satisfies this check.
        Assert.True(Machine.SentSince(0, 0x89) && Machine.SentSince(0, 0x8B));   // PWM and 48 V on
        // Four more presses, 0.6 s apart. Three add players 2 to 4 and take a credit each (4 to
        // 1). The fourth finds four players and neither adds nor charges.
        for (int i = 0; i < 4; i++)
        {
            Machine.Tap("startButton");
            Machine.Run(0.6);
        }
        Assert.Equal(4, G.players.Count);
        Assert.Equal(1, G.coindropmode.credits);                                 // no fifth player, no fifth credit
        Assert.Contains("playerAdd_4.webm", Machine.Screen());
    }

    [Fact]
    public void TroughServesTheShooterLaneAndFiresHarderWhenNoBallArrives()
    {
        Machine.FreePlay();
        Machine.Tap("startButton");
        // Waits until the trough has fired a ball toward the shooter lane, at lifecycle step 2.
        Assert.True(Machine.Until(() => G.trough.launch_lifecycle == 2));
        Assert.True(Machine.SentSince(0, 0x85, 12));
        // Frames counted from here show only the retry that follows the missing ball.
        int m = Machine.Sent.Count;
        Machine.Run(2.2);                                                        // nothing reached the shooter lane
        Assert.Contains("LOAD FAIL", Machine.Screen());
        // The retry frame must carry a strength one above the configured trough setting.
        Assert.True(Machine.SentSince(m, 0x84, 12, (byte)((int)G.coil_settings.trough.value + 1)));
        // `ServeBall` stands for the ball finally reaching the lane. The trough then counts six
        // balls at rest plus the one in play.
        Machine.ServeBall();
        Assert.Equal(6, G.trough.launch_lifecycle);
        Assert.Equal(1, G.trough.activeBalls);
        Assert.Equal(6, G.trough.countTroughBalls());
        Assert.Contains("<SHOOTER LANE LOADED>", Machine.Screen());
    }

    [Fact]
    public void HeldLaunchFiresByTheNeedleAndTheLitTargetScoresTheSkillShot()
    {
        StartGame();
        // Half a second into the hold, the hold timer shows `RELEASE 3`.
        Machine.Set("launchbutton", 1, 0.5);
        Assert.True(Shown(Machine.Screen(), "holdTimer_top", "RELEASE 3"));
        int m = Machine.Sent.Count;
        Machine.Set("launchbutton", 0, 0.1);
        // `First` throws if no matching four-byte frame was sent after the release, which also
        // fails the test.
        byte[] fire = Machine.Sent.Skip(m).First(f => f.Length == 4 && f[1] == 0x84 && f[2] == 9);
        // The strength in the fourth byte must lie in the launch range set by `coilControl`.
        Assert.InRange(fire[3], coilControl.launchLowest, coilControl.launchHighest);
        Machine.Set("shooter", 0, 0.2);
        // Arrows 4, 5 and 6 are the skill-shot targets, and `Single` requires exactly one of them
        // to be lit. The lit one is hit: 4 is `standup_Q`, 5 is `drop_target` and anything else
        // (6) is `standup_B`.
        int lit = Enumerable.Range(4, 3).Single(i => G.arrows[i].BBQ);
        long before = Score;
        Machine.Set(lit == 4 ? "standup_Q" : lit == 5 ? "drop_target" : "standup_B", 1);
        Machine.Run(1);
        Assert.Contains("skillshot_get.webm", Machine.Screen());
        // At least 200,000, since other awards may add to the skill-shot value in the same second.
        Assert.True(Score - before >= 200000);
        Assert.False(G.bbqMode.skillShotActive);
    }

    [Fact]
    public void BallLaunchesItselfAfterTheHoldTimeAndAfterTheLaunchTimeout()
    {
        StartGame();
        int m = Machine.Sent.Count;
        // Holding 1.2 s past the hold time makes the game fire on its own while the button is
        // still down.
        Machine.Set("launchbutton", 1, G.ball_launch_SS_holdTime + 1.2);        // held past the hold time
        Assert.True(Machine.SentSince(m, 0x85, 9));
        Machine.Set("launchbutton", 0, 0.1);
        Machine.Set("shooter", 0, 0.5);
        LoseBall();
        Machine.Serve();
        m = Machine.Sent.Count;
        // The lane is left alone. Two seconds before the timeout nothing has fired, and half a
        // second after it the launch has fired.
        Machine.Run(G.ballLaunchTimeoutSeconds - 2);                             // never touched
        Assert.False(Machine.SentSince(m, 0x84, 9));
        Machine.Run(2.5);
        Assert.True(Machine.SentSince(m, 0x84, 9));
    }

    [Fact]
    public void BallSaveGivesTheBallBackStandardRiskyAndMultiball()
    {
        try
        {
            StartGame();
            Launch();
            // Drained during the ball save, so the ball comes back and the save video plays.
            Machine.Drain();                                                     // straight down the middle
            Assert.Contains("ball_saved_m.webm", Machine.Screen());
            int m = Machine.Sent.Count;
            Machine.Serve();
            Assert.True(Machine.SentSince(m, 0x85, 9));                          // launched for the player
            Machine.Set("shooter", 0, 0.5);
            // The rollover is hit only after the first save has run out, so the active save
            // checked next comes from the risky shot.
            SaveOver();
            Machine.Tap("captive_ball_rollover");                                // a risky shot earns a short save
            Assert.True(G.ballsavemode.standardSaveActive);
            Machine.Drain();
            m = Machine.Sent.Count;
            Machine.Serve();
            Assert.True(Machine.SentSince(m, 0x85, 9));
            Machine.Set("shooter", 0, 0.5);
            // These fields are set directly to fake a two-ball multiball, and the multiball save
            // is started by hand with its standard time.
            G.trough.multiballActive = true;                                     // two balls out, as a multiball mode has it
            G.trough.activeBalls = 2;
            G.ballsavemode.startMBsave(G.standard_MBsave_time);
            Machine.Drain();
            Assert.Contains("multiball_saved_m.webm", Machine.Screen());
            m = Machine.Sent.Count;
            Machine.Serve();
            Assert.True(Machine.SentSince(m, 0x85, 9));
            // The saved ball is relaunched, so two balls stay in play, no drain is reported, and
            // play stays on ball 1.
            Assert.Equal(2, G.trough.activeBalls);
            Assert.DoesNotContain("BALL DRAINED", Machine.Screen());
            Assert.Equal(1, G.ball);
        }
        finally
        {
            // Cleared in `finally` so later tests do not start with multiball set, even when an
            // assertion fails.
            G.trough.multiballActive = false;
        }
    }

    [Fact]
    public void BallSaveLastsItsTimePlusGraceAndStopsWhileTheTroughSettles()
    {
        StartGame();
        Launch();                                                                // shooter released 0.5 s ago
        Machine.Run(4.5);
        Machine.Tap("troughjam");                                                // trough switches settle for 1 s
        // `t` starts at the time already spent since the shooter switch opened and grows by each
        // 0.02 s step. When the loop ends it holds the save's whole length, accurate to about one
        // step, and the allowed window is 0.2 s wide.
        double t = 5.14;
        while (G.ballsavemode.standardSaveActive)
        {
            Machine.Run(0.02);
            t += 0.02;
        }
        // 10 s + 2 s grace, counted only while the trough is quiet: not 1 s after the shooter switch nor 1.1 s after the jam
        Assert.InRange(t, G.standard_ballsave_time + G.lightGapGrace + 2.0, G.standard_ballsave_time + G.lightGapGrace + 2.2);
    }

    [Fact]
    public void DrainIsTakenOnceTheTroughHasBeenQuietForASecond()
    {
        StartGame();
        Launch();
        SaveOver();
        // The drain switch the trough watches is `trough7` before the drain and moves to 8 once
        // the ball is counted.
        Assert.Equal(7, G.trough.drainSwitch_number);
        // The switch closes for 0.6 s, opens, then closes again. The quiet period is measured from
        // the last change.
        Machine.Set("trough7", 1, 0.6);
        Machine.Set("trough7", 0);                                               // the ball rattles in the trough
        Machine.Set("trough7", 1, 0.8);
        // Only 0.8 s of quiet so far: no drain yet. After 0.3 s more (1.1 s in all) the drain is
        // taken.
        Assert.DoesNotContain("BALL DRAINED", Machine.Screen());
        Machine.Run(0.3);
        Assert.Contains("BALL DRAINED", Machine.Screen());
        Assert.Equal(8, G.trough.drainSwitch_number);
        Assert.Equal(7, G.trough.countTroughBalls());
    }

    [Fact]
    public void BallSearchKicksTheMechanismsAfterQuietTimeAndASwitchEndsIt()
    {
        StartGame();
        Launch();
        int m = Machine.Sent.Count;
        // Nothing touched after the launch. One second before the search time there is no search
        // phase, and one second after it phase 1 has started.
        Machine.Run(G.standardBallSearchStartAfter - 1);
        Assert.DoesNotContain("ball search Phase", Machine.Screen());
        Machine.Run(2);
        Assert.Contains("Start game mode ball search Phase 1", Machine.Screen());
        Assert.True(Machine.SentSince(m, 0xBF, 4));                              // grinder diverter
        Assert.True(Machine.SentSince(m, 0x84, 7));                              // middle scoop
        // Any playfield switch during the search is logged as the switch that ends it.
        Machine.Tap("left_orbit");
        Assert.Contains("Ball search switch hit: left_orbit", Machine.Screen());
    }

    [Fact]
    public void BootSearchRunsAtBootAndWhenBallsAreMissingAtStart()
    {
        // Reads the screen text captured at machine start, not the current screen.
        Assert.Contains("Boot search starting...", Machine.BootScreen);
        Assert.Contains("Boot search complete", Machine.BootScreen);
        Machine.FreePlay();
        // Two trough switches are opened and held, and the game is asked to start. It refuses,
        // shows `INSTALL 2 BALLS` and keeps the boot search running.
        Machine.Set("trough1", 0);
        Machine.Set("trough2", 0, 1.2);
        Machine.Tap("startButton");
        Assert.False(G.gameStarted);
        Assert.True(Shown(Machine.Screen(), "balls_missing_text_top", "INSTALL 2 BALLS"));
        Assert.True(G.myballsearch.bootSearchActive);
        Machine.Set("trough2", 1);
        // Closing both switches again and waiting 1.5 s lets the search report every ball found
        // and stop, after which start works.
        Machine.Set("trough1", 1, 1.5);                                          // the balls come home
        Assert.Contains("ALL BALLS FOUND", Machine.Screen());
        Assert.False(G.myballsearch.bootSearchActive);
        Machine.Tap("startButton");
        Machine.Serve();
        Assert.True(G.gameStarted);
    }

    [Fact]
    public void TiltWarnsWithACooldownThenTiltsAndTheBallEndsWithoutBonus()
    {
        StartGame();
        // The first tilt comes while the ball is still in the shooter lane and gives no warning.
        Machine.Tap("tilt");                                                     // ball in the shooter lane: ignored
        Assert.Equal(0, G.tiltmode.tiltWarningCount);
        Launch();
        Machine.Run(2);
        Machine.Tap("left_orbit");                                               // earns a progress bonus
        Machine.Tap("tilt");
        Assert.True(Shown(Machine.Screen(), "tilt_warningB_top", "1/3"));
        Machine.Tap("tilt");                                                     // still swinging: no second warning
        Assert.Equal(1, G.tiltmode.tiltWarningCount);
        // Each later warning needs the cooldown to pass after the previous one. The third counted
        // hit tilts the game.
        Machine.Run(G.tilt_cooldown);
        Machine.Tap("tilt");
        Assert.True(Shown(Machine.Screen(), "tilt_warningB_top", "2/3"));
        Machine.Run(G.tilt_cooldown);
        int m = Machine.Sent.Count;
        Machine.Tap("tilt");
        Assert.True(G.tiltmode.tilted);
        Assert.True(Shown(Machine.Screen(), "tilt_ed_kilt_top", "TILT"));
        Assert.True(Machine.SentSince(m, 0x8E));                                 // flippers dead
        // The score at the tilt must equal player 1's score after the drain, since a tilted ball
        // gets no bonus even with progress earned.
        long score = Score;
        Machine.Drain();
        Machine.Run(2);
        Assert.True(Shown(Machine.Screen(), "mode_total_item", "TILT"));
        Assert.Equal(score, G.players[0].score);
        // After the tilted ball drains, play moves on to ball 2.
        Assert.True(Machine.Until(() => G.ball == 2));
    }

    [Fact]
    public void FlippersAndSlingsAreHandedToTheBoardEachBallAndTakenAway()
    {
        StartGame();
        // Checks the flipper and sling setup frames sent since the run began. The argument groups
        // follow the layout noted in the trailing comments.
        Assert.True(Machine.SentSince(0, 0x90, 86, 1, 2, 21));                  // button, power coil, hold coil, EOS
        Assert.True(Machine.SentSince(0, 0x90, 80, 8, 10, 13));
        Assert.True(Machine.SentSince(0, 0x90, 83, 16, 23, 27));
        Assert.True(Machine.SentSince(0, 0x90, 82, 18, 20, 35));
        Assert.True(Machine.SentSince(0, 0x92, 20, 0, 0));                       // sling switch fires its coil on the board
        Assert.True(Machine.SentSince(0, 0x92, 12, 13, 0));
        Launch();
        long score = Score;
        Machine.Tap("sling_right_switch");
        // A right sling hit scores exactly 7,110 with no multiplier running.
        Assert.Equal(score + 7110, Score);
        int m = Machine.Sent.Count;
        LoseBall();
        // Both frames must be sent after the ball is lost, taking the flippers and slings back
        // from the board.
        Assert.True(Machine.SentSince(m, 0x8E));
        Assert.True(Machine.SentSince(m, 0x93));
    }

    [Fact]
    public void MeatLanesSpellAcrossTheFlipperLaneChangeAndTheWhiteLaneLightsMystery()
    {
        StartGame();
        Launch();
        SaveOver();                                                              // an outlane in a ball save saves the ball
        // A left flipper press shifts the lit letter one lane right (`rollPointer` becomes 1).
        // After that, the left outlane and the two right lanes finish the set and show `LITES
        // MYSTERY`.
        Machine.Tap("left_outlane");
        Machine.Tap("rightFlipper");                                             // the lit letter moves one lane right
        Assert.Equal(1, G.rolloverMode.rollPointer);
        Machine.Tap("left_outlane");
        Machine.Tap("right_inlane");
        Machine.Tap("right_outlane");
        Machine.Run(1);
        Assert.True(Shown(Machine.Screen(), "prompt_2m_top", "LITES MYSTERY"));
        // Mystery is not lit until the white lane is hit.
        Assert.False(G.rolloverMode.mysteryLit);
        long score = Score;
        Machine.Tap("right_outlane");                                            // the white lane
        Machine.Run(0.5);
        Assert.True(Shown(Machine.Screen(), "prompt_2mX_top", "IS LIT"));
        Assert.True(G.rolloverMode.mysteryLit);
        // The white-lane hit scores 110,000 and lights mystery.
        Assert.Equal(score + 110000, Score);
    }

    [Fact]
    public void BbqTargetsRaiseTheBonusModifierMoreWhenSpelledInOrder()
    {
        StartGame();
        Launch();
        Machine.Run(4.5);                                                        // skill shot and its video over                                                        // skill shot over
        SpellBBQ();
        Assert.Contains("collected_BBQ_order.webm", Machine.Screen());
        // Spelling in order sets the bonus modifier to 20.
        Assert.Equal(20, G.bonusMultiplier);
        // Q then B, then the drop target with the next `Set`, is out of order. That still raises
        // the modifier, from 20 to 30.
        Machine.Tap("standup_Q");
        Machine.Tap("standup_B");
        Assert.True(Shown(Machine.Screen(), "current%_top", "CURRENT MULTIPLIER: 20%"));
        // Gets the rendered text object behind `current%_top` to check when it becomes visible,
        // beyond the text the screen reports.
        TMPro.TextMeshPro current = UnityEngine.GameObject.Find("vplayer").GetComponent<vplayer>().findTextObject("current%_top", false).GetComponent<appendTextX>().theText;
        // The text is written at once, but its alpha stays 0 until 0.4 s into the video.
        Assert.Equal(0, current.color.a);                                        // shown 0.4 s into the video
        Machine.Run(0.4);
        Assert.Equal(1, current.color.a);
        Machine.Set("drop_target", 1, 2);
        Assert.Contains("collected_BBQ.webm", Machine.Screen());
        Assert.Equal(30, G.bonusMultiplier);
    }

    [Fact]
    public void ThreeBbqsInOrderLightThePlayfieldMultiplierHurryUp()
    {
        StartGame();
        Launch();
        Machine.Run(4.5);                                                        // skill shot and its video over
        SpellBBQ();
        SpellBBQ();
        // Three spellings in order light the playfield-multiplier shot.
        SpellBBQ();
        Assert.True(G.logicMode.playfieldModifierShotLit);
        Machine.Run(2);
        Machine.Tap("right_loop");                                               // the lit shot starts the hurry-up
        Assert.True(G.playfieldMultiplierActive);
        Machine.Run(1.5);
        // After 1.5 s the hurry-up shows one second less than its starting value.
        Assert.True(Shown(Machine.Screen(), "PF_MUX_TIMER", "HURRY UP " + (G.playfieldMultiplierTimerStart - 1)));
        long score = Score;
        Machine.Tap("sling_left_switch");
        // Under the hurry-up a sling scores double: 2 × 7,110 = 14,220.
        Assert.Equal(score + 2 * 7110, Score);
        // Running one second past the start value lets the count reach zero and end. The points
        // earned under it, at least this one sling, are then shown.
        Machine.Run(G.playfieldMultiplierTimerStart + 1);                       // counts 19 .. 0, then it is over
        Assert.False(G.playfieldMultiplierActive);
        Assert.True(Shown(Machine.Screen(), "mux4_top", "EXTRA POINTS EARNED"));
        Assert.True(G.totalExtraMuxPoints >= 7110);
    }

    [Fact]
    public void ComboShotsScoreTheChainAndFillTheComboBar()
    {
        StartGame();
        Launch();
        Machine.Run(4.5);                                                        // skill shot and its video over
        int m = Machine.Sent.Count;
        // The ramp lights the loops, and the loop then counts as a first combo. The bar pointer is
        // 0 and the running combo total is shown and greater than zero.
        Machine.Tap("right_ramp_2");                                             // lights the loops as combo shots
        Machine.Tap("right_loop");
        Assert.True(Shown(Machine.Screen(), "COMBO_TEXT", "1<size=10>X</size> COMBO"));
        Assert.Equal(0, G.logicMode.comboBarPointer);
        Assert.True(G.logicMode.killerCombosTotal > 0);
        // The value is formatted with the game's own `convertScore`, so the test does not depend
        // on its digit grouping.
        Assert.True(Shown(Machine.Screen(), "comboBarValue:", G.convertScore(G.logicMode.killerCombosTotal)));
        Assert.True(Machine.SentSince(m, 0xC3, 76, 18));                         // the combo bar LEDs
    }

    [Fact]
    public void EndOfBallBonusShowsItsTotalsAndAddsThemWithTheModifier()
    {
        StartGame();
        Launch();
        Machine.Run(4.5);                                                        // skill shot and its video over
        SpellBBQ();                                                              // +20 % modifier
        // The combo value quoted applies to ball 1.
        Machine.Tap("left_orbit");                                               // mode progress: 2 x 10,000 x ball 1
        Machine.Tap("right_ramp_2");
        Machine.Tap("right_loop");                                               // combo: 50,000 x ball 1
        long score = Score;
        // `Mark` is set after the last scoring hit, so only the end-of-ball screens are searched.
        // `Until` polls `Seen` until the total appears.
        Mark();
        LoseBall();
        Assert.True(Machine.Until(() => Shown(Seen, "mode_total_value", "90,000"), 8));
        string eob = Seen;
        Assert.True(Shown(eob, "mode_total_item", "MODE PROGRESS"));
        Assert.True(Shown(eob, "mode_total_value", "40,000"));
        Assert.True(Shown(eob, "mode_total_item", "COMBO BONUS"));
        Assert.True(Shown(eob, "mode_total_value", "50,000"));
        Assert.True(Shown(eob, "mode_total_item", "TOTAL BONUS +20%"));
        Assert.True(Shown(eob, "mode_total_value", "90,000"));
        // Mode progress 40,000 + combo 50,000 = 90,000 base. The +20 % modifier adds 18,000, so
        // the score rises by 108,000.
        Assert.Equal(score + 90000 + 18000, G.players[0].score);
    }

    [Fact]
    public void LitExtraBallIsCollectedAndTheSamePlayerShootsAgain()
    {
        StartGame();
        Launch();
        // Called directly to light the extra ball. The ramp then collects it.
        G.machinemode.lightExtraBall(true);                                      // as a completed mode does
        Machine.Tap("right_ramp_2");
        Assert.Contains("extra_ball_collected.webm", Machine.Screen());
        Assert.Equal(1, G.players[0].extra_balls);
        LoseBall();
        // The next ball is the same ball 1 for the same player. The extra ball is used up and
        // counted as one shoot-again.
        Machine.Serve();
        Assert.Contains("SHOOT AGAIN", Machine.Screen());
        Assert.Equal(1, G.ball);
        Assert.Equal(0, G.players[0].extra_balls);
        Assert.Equal(1, G.players[0].shootagain);
    }

    [Fact]
    public void PlayersTakeTurnsBallByBallUntilTheGameEndsWithItsAudits()
    {
        // Option 2 gives two balls a game.
        G.gameplay_settings.balls_per_game.which = 2;
        G.updateSettings();
        int games = (int)G.game_audits.games_played.value;
        // The total hook-multiball audit is set to 10 × the game count after this test adds 2. The
        // average audit must then come out at exactly 10; for example, with 3 games before, 50 / 5
        // = 10.
        G.game_audits.total_hook_multiballs_started.which = 10 * (games + 2);
        StartGame();
        // A second start press adds player 2, so the games-played audit rises by 2 at game end.
        Machine.Tap("startButton");
        Launch();
        // The expected order after each drain is player 2 ball 1, player 1 ball 2, then player 2
        // ball 2. Each pair is compared against `current_player_index` and `ball`.
        foreach ((int player, int ball) in new[] { (2, 1), (1, 2), (2, 2) })
        {
            // A hit each turn gives every player some score before the drain.
            Machine.Tap("left_orbit");
            LoseBall();
            Machine.Serve();
            Assert.Equal((player, ball), (G.current_player_index, G.ball));
            Launch();
        }
        Machine.Tap("left_orbit");
        LoseBall();
        // After the last drain, the game has up to 20 s to run its ending and match and return to
        // attract.
        Assert.True(Machine.Until(() => !G.gameStarted, 20));
        Assert.Contains("Machine Mode Game Ending", Machine.Screen());
        Assert.Contains("matchStart.webm", Machine.Screen());
        Assert.True(G.attractmode.modestarted);
        Assert.Equal(games + 2, (int)G.game_audits.games_played.value);
        Assert.Equal(10, (int)G.game_audits.average_hook_multiballs_started.value);
        // The average-modes audit must equal the total-modes audit divided by games played, in
        // integer division.
        Assert.Equal((int)G.game_audits.total_modes_started.value / (games + 2), (int)G.game_audits.average_modes_started.value);
        // The games-played audit must also be written to the audit file.
        Assert.Equal(games + 2, (int)JObject.Parse(File.ReadAllText("/game/audits/_game_audits.json"))["games_played"]);
        Assert.True(Machine.SentSince(0, 0x8C));                                // 48 V off
    }

    // ends a one-ball game for the players of the current game with these scores, up to the high-score entry
    static void EndGameWithScores(params long[] scores)
    {
        // One ball each, so every drain ends that player's game. One extra start press is made for
        // each score after the first, adding a player.
        G.gameplay_settings.balls_per_game.which = 1;
        G.updateSettings();
        StartGame();
        for (int i = 1; i < scores.Length; i++)
        {
            Machine.Tap("startButton");
        }
        for (int i = 0; i < scores.Length; i++)
        {
            if (i > 0)
            {
                // Players after the first need their ball served before it can be launched.
                Machine.Serve();
            }
            Launch();
            // Adds the difference between the wanted total and the score the player already has,
            // so the total lands on the given value.
            G.addScore(scores[i] - Score);
            LoseBall();
        }
        // Returns once high-score entry or, with no qualifying score, the match has begun.
        Assert.True(Machine.Until(() => G.highscoremode.modeStarted || G.matchmode.modeStarted, 10));
    }

    [Fact]
    public void HighScoreInitialsAreEnteredWithFlippersAndStartAndSavedForTheNextBoot()
    {
        // One million above the current champion makes this the new grand champion.
        long top = highscoreHandler.top_scores[0].theScore + 1000000;
        EndGameWithScores(top);
        Assert.True(Shown(Machine.Screen(), "newHighScore_top", "NEW GRAND CHAMPION"));
        // Letters start at A. Two right presses and one left press leave B, and start commits it.
        Machine.Tap("rightFlipper");
        Machine.Tap("rightFlipper");
        Machine.Tap("leftFlipper");
        Assert.True(Shown(Machine.Screen(), "init_0_", "B"));
        // Each new letter starts at the previous one. One right press moves B to C, and the five
        // start presses commit C five times, giving `BCCCCC`.
        foreach (string button in new[] { "startButton", "rightFlipper", "startButton", "startButton", "startButton", "startButton", "startButton" })
        {
            Machine.Tap(button);
        }
        Assert.True(Machine.Until(() => G.matchmode.modeStarted, 5));
        Assert.Equal(("BCCCCC", top), highscoreHandler.getScore(0));
        // All three lists are cleared and `load_scores` is called, so the name and score must come
        // back from the file.
        highscoreHandler.top_scores.Clear();                                     // as at boot: read the file
        highscoreHandler.last_scores.Clear();
        highscoreHandler.mode_scores.Clear();
        highscoreHandler.load_scores();
        Assert.Equal(("BCCCCC", top), highscoreHandler.getScore(0));
        Assert.Equal(top, highscoreHandler.last_scores[0]);
        Assert.Equal(6, highscoreHandler.top_scores.Count);
    }

    [Fact]
    public void ABannedNameTypedWithTheButtonsIsClearedAndTypedAgain()
    {
        long top = highscoreHandler.top_scores[0].theScore + 1000000;
        EndGameWithScores(top);
        // Traced from A: one right gives B, committed. Thirteen right from B give O, committed
        // twice. Thirteen left from O give B, committed three times. The name is `BOOBBB`.
        foreach ((string button, int times) in new[] { ("rightFlipper", 1), ("startButton", 1), ("rightFlipper", 13), ("startButton", 2), ("leftFlipper", 13), ("startButton", 3) })
        {
            for (int i = 0; i < times; i++)
            {
                Machine.Tap(button);                                             // B O O B B B
            }
        }
        // The banned name is refused, and entry restarts with only this player's entry left.
        Assert.Single(G.highscoremode.high_score_entries);                       // refused, entering again from A
        // Six starts without moving commit six A's.
        for (int i = 0; i < 6; i++)
        {
            Machine.Tap("startButton");
        }
        Assert.True(Machine.Until(() => G.matchmode.modeStarted, 5));
        Assert.Equal(("AAAAAA", top), highscoreHandler.getScore(0));
    }

    [Fact]
    public void HighScoresGoInPlaceOrderAndBannedWordsAreRefused()
    {
        // The second player gets a new top score and the first a score just above the old third
        // place.
        long top = highscoreHandler.top_scores[0].theScore;
        long third = highscoreHandler.top_scores[2].theScore + 10000;
        EndGameWithScores(third, top + 500000);
        // Entry index 1 is the second player, who holds the higher score and enters first.
        Assert.Equal(1, G.highscoremode.player_entering_index);                 // the better player enters first
        Assert.True(Shown(Machine.Screen(), "_place_entering_top", "GRAND CHAMPION"));
        // `enterName` is called directly. A refused name leaves both entries pending.
        G.highscoremode.enterName("SHITHD");
        Assert.Equal(2, G.highscoremode.high_score_entries.Count);               // refused, still entering
        G.highscoremode.enterName("ACE   ");
        Machine.Run(2.5);
        Assert.Equal(0, G.highscoremode.player_entering_index);
        // After 2.5 s the first player enters for third place.
        Assert.True(Shown(Machine.Screen(), "_place_entering_top", "3RD PLACE"));
        G.highscoremode.enterName("ZED   ");
        Assert.True(Machine.Until(() => G.matchmode.modeStarted, 5));
        // The new champion goes to index 0 and the old entries move down one. The score above the
        // old third therefore lands at index 3.
        Assert.Equal(new[] { "ACE   ", "ZED   " }, new[] { 0, 3 }.Select(i => highscoreHandler.getScore(i).Item1));
        Assert.Equal(third, highscoreHandler.getScore(3).Item2);
    }

    [Fact]
    public void MatchShowsTheLastDigitsAndAwardsACreditWithPricingOn()
    {
        G.gameplay_settings.balls_per_game.which = 1;
        G.updateSettings();
        // One coin buys the game, so credits are back to 0 before the match.
        Machine.Tap("coin");
        Machine.Tap("startButton");
        Machine.Serve();
        Launch();
        // The last two digits of the score are 50.
        G.addScore(123450 - Score);
        LoseBall();
        Assert.True(Machine.Until(() => G.matchmode.modeStarted, 10));
        // Forces the private winning number to `50` by reflection so that the match is always won.
        typeof(matchMode).GetField("winningMatchNumber", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(G.matchmode, "50");
        int m = Machine.Sent.Count;
        Machine.Run(3.5);
        // The score is shown without its last two digits, which appear separately as `50`.
        Assert.True(Shown(Machine.Screen(), "P1_score_top", "123,4"));
        Assert.True(Shown(Machine.Screen(), "P1_score_digits_top", "50"));
        Assert.Contains("match50.webm", Machine.Screen());
        // The match win adds one credit.
        Assert.Equal(1, G.coindropmode.credits);
        Assert.True(Machine.SentSince(m, 0x85, 14));                             // knocker
        Assert.True(Machine.Until(() => G.attractmode.modestarted, 10));
    }

    [Fact]
    public void MatchOfAPlayerWithoutPointsShowsDoubleZeroAndTheGameEnds()
    {
        Machine.FreePlay();
        G.gameplay_settings.balls_per_game.which = 1;
        G.updateSettings();
        Machine.Tap("startButton");
        Machine.Serve();
        // Start is pressed again after the serve, adding player 2.
        Machine.Tap("startButton");
        Launch();
        // Only player 1 scores.
        Machine.Tap("left_orbit");
        LoseBall();
        Machine.Serve();
        Launch();
        LoseBall();                                                              // player 2 never scored
        Assert.True(Machine.Until(() => G.attractmode.modestarted, 20));
        // A player with no points still shows `00` in the match.
        Assert.True(Shown(Machine.Screen(), "P2_score_digits_top", "00"));
    }

    [Fact]
    public void ReplayScoreAwardsACreditOncePerPlayerAndAdjustsTheReplayScore()
    {
        price_replay_Settings p = G.machine_pricing;
        // The replay score and replay audit are read first, so the checks work from whatever
        // values are saved.
        long replay = p.replay_score.value;
        int awarded = (int)G.game_audits.replaysAwarded.value;
        Machine.Tap("coin");
        Machine.Tap("startButton");
        Machine.Serve();
        Launch();
        int m = Machine.Sent.Count;
        // Adding the whole replay value to the score crosses it.
        G.addScore(replay);
        Machine.Run(0.5);
        Assert.Matches("replay_[01].webm", Machine.Screen());
        Assert.True(Machine.SentSince(m, 0x85, 14));                             // knocker
        Assert.Equal(1, G.coindropmode.credits);
        // Crossing the value again adds no second credit for the same player, and the audit rose
        // by one only.
        G.addScore(replay);
        Assert.Equal(1, G.coindropmode.credits);
        Assert.Equal(awarded + 1, (int)G.game_audits.replaysAwarded.value);
        Machine.Attract();                                                       // game over with a replay: AUTO ADJUST raises it
        // The raised replay score must also be saved to the pricing settings file.
        Assert.Equal(replay + (long)p.replay_increase_amount.value, (long)p.replay_score.value);
        Assert.Equal(replay + (long)p.replay_increase_amount.value, (long)JObject.Parse(File.ReadAllText("/game/settings/_pricing_settings.json"))["replay_score"]);
    }

    [Fact]
    public void ReplayScoreBacksDownAfterALosingStreak()
    {
        price_replay_Settings p = G.machine_pricing;
        // Option 2 sets the threshold to two losing games.
        p.replay_losing_streak_threshold.which = 2;
        long replay = p.replay_score.value;
        for (int game = 1; game <= 2; game++)
        {
            StartGame();
            Machine.Attract();                                                   // a game over without a replay
            // After game 1 the streak is 1. Game 2 reaches the threshold, so the streak resets to
            // 0 and the replay score drops by the backdown amount.
            Assert.Equal(game % 2, (int)p.replay_current_losing_streak.value);
        }
        Assert.Equal(replay - (long)p.replay_backdown_amount.value, (long)p.replay_score.value);
    }

    [Fact]
    public void HoldingAFlipperShowsTheStatusScreensOfTheModes()
    {
        StartGame();
        Launch();
        // One status screen with a single detail is added directly.
        G.statusmode.addInfoScreen("HITCHHIKER", "1 WIN");                      // as a running mode has it
        G.statusmode.addInfoDetail(0, "VAN", "2/3");
        // The flipper is held half a second short of the status delay: no status yet. One second
        // more brings up the screen with this mode and its detail.
        Machine.Set("leftFlipper", 1, G.gameplay_settings.flipperStatusAfter.value - 0.5);
        Assert.DoesNotContain("statusBG.webm", Machine.Screen());
        Machine.Run(1);
        Assert.Contains("statusBG.webm", Machine.Screen());
        Assert.True(Shown(Machine.Screen(), "mode_name", "HITCHHIKER"));
        Assert.True(Shown(Machine.Screen(), "mode_detail_value_0", "2/3"));
        Machine.Set("leftFlipper", 0);
        // Releasing the flipper closes the status screens.
        Assert.False(G.statusmode.infoActive);
    }

    [Fact]
    public void MenuButtonPausesTheGameAndBackResumesIt()
    {
        StartGame();
        Launch();
        // Waiting 4.5 s lets the skill shot end, so the later orbit hit scores normally.
        Machine.Run(4.5);
        int m = Machine.Sent.Count;
        Machine.Tap("menuButton");
        Machine.Run(0.5);
        Assert.True(G.menuActive && G.gamePaused);
        Assert.True(Shown(Machine.Screen(), "context_back", "BACK TO GAME"));
        Assert.True(Machine.SentSince(m, 0x8E));                                 // flippers off in the menu
        Machine.Tap("left_orbit");                                               // the playfield is not played in the menu
        // The orbit hit in the menu scores nothing.
        Assert.Equal(0, Score);
        m = Machine.Sent.Count;
        // `Mark` is set before leaving the menu, so the game display check below matches only what
        // was drawn after it.
        Mark();
        Machine.Tap("backButton");
        Machine.Run(0.5);
        Assert.False(G.menuActive || G.gamePaused);
        Assert.True(G.gameStarted);
        Assert.True(Machine.SentSince(m, 0x90, 86, 1, 2, 21));                  // flippers back
        Assert.Contains("red_map_BG.webm", Seen);                               // the game display again
        Machine.Tap("left_orbit");
        // Once back in the game, the same orbit hit scores.
        Assert.True(Score > 0);
    }

    [Fact]
    public void HoldingStartRemovesTheAddedPlayerRestartsOrEndsTheGame()
    {
        StartGame();
        // Held 5.2 s on ball 1. The press adds player 2, and the long hold removes that player
        // again.
        Machine.Set("startButton", 1, 5.2);                                      // adds player 2, held: takes it back
        Machine.Set("startButton", 0);
        Assert.True(Shown(Machine.Screen(), "volume_level_top", "PLAYER 2 REMOVED"));
        Assert.Single(G.players);
        Launch();
        LoseBall();
        Machine.Serve();
        Assert.Equal(2, G.ball);
        // On a later ball, with the ball still in the shooter lane, the same hold restarts the
        // game at ball 1 with a zero score.
        Machine.Set("startButton", 1, 5.2);                                      // later ball, ball in the shooter lane
        Machine.Set("startButton", 0, 1);
        Assert.True(Shown(Machine.Screen(), "volume_level_top", "GAME RESTARTED"));
        Assert.True(G.gameStarted);
        Assert.Equal(1, G.ball);
        Assert.Equal(0, Score);
        Machine.Set("leftFlipper", 1);
        // With the left flipper held, the long hold ends the game and returns to attract mode.
        Machine.Set("startButton", 1, 5.2);                                      // with the left flipper: game over
        Machine.Set("startButton", 0);
        Machine.Set("leftFlipper", 0, 1);
        Assert.False(G.gameStarted);
        Assert.True(G.attractmode.modestarted);
    }
}
