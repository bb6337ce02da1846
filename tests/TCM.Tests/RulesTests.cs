/*
 * Tests the delay scheduler, the menu's setting options and the switch and timing reports, the
 * last through the harness's running game. Delays are advanced by calling dispatch_delays
 * directly, one call per 20 ms tick, with no game loop. The scheduler is static, so each test
 * starts from a reset.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Rules the jobs rest on, tested through the first commit's own classes.
public class DelaySystemTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one and no delay
    /// carries over.
    /// </summary>
    public DelaySystemTests()
    {
        delaySystem.reset();
    }

    [Fact]
    public void DelayFiresAfterItsTicksAndOnlyOnce()
    {
        int fired = 0;
        delaySystem.delay("d", "mode", 0.1, () => { fired++; });
        for (int i = 0; i < 5; i++) delaySystem.dispatch_delays();
        Assert.Equal(0, fired);                 // 0.1 s = 5 ticks of 20 ms, fires on the 6th
        delaySystem.dispatch_delays();
        Assert.Equal(1, fired);
        for (int i = 0; i < 10; i++) delaySystem.dispatch_delays();
        Assert.Equal(1, fired);
    }

    [Fact]
    public void SameNameRestartsTheDelayAndCancelStopsIt()
    {
        int fired = 0;
        delaySystem.delay("d", "mode", 0.1, () => { fired++; });
        for (int i = 0; i < 4; i++) delaySystem.dispatch_delays();
        // The old callback is dropped and the count restarts: after 4 old ticks and 6 new, fired
        // is 10, not 11.
        delaySystem.delay("d", "mode", 0.1, () => { fired += 10; });   // same key: replaces, restarts
        for (int i = 0; i < 5; i++) delaySystem.dispatch_delays();
        Assert.Equal(0, fired);
        delaySystem.dispatch_delays();
        Assert.Equal(10, fired);

        delaySystem.delay("e", "mode", 0.1, () => { fired++; });
        delaySystem.delay("f", "other", 0.1, () => { fired += 100; });
        // Cancelling by mode removes only "e"; "f" belongs to "other" and still fires, so 10 + 100
        // = 110.
        delaySystem.cancel_delayed_mode("mode");
        for (int i = 0; i < 10; i++) delaySystem.dispatch_delays();
        Assert.Equal(110, fired);
    }

    [Fact]
    public void ForceRunsAtOnceWithItsParameterAndRemoves()
    {
        object got = null;
        delaySystem.delay("p", "mode", 5.0, new DelayedHandler(x => { got = x; return true; }), "payload");
        Assert.Equal(5.0, delaySystem.getRemainingTime("p", "mode"), 1);
        delaySystem.force_delay("p", "mode");
        Assert.Equal("payload", got);
        Assert.Equal(0.0, delaySystem.getRemainingTime("p", "mode"));
    }
}

public class SettingOptionsTests
{
    [Fact]
    public void RangeStepsWrapWithRolloverAndClampWithout()
    {
        // Range from 0 to 20, starting at 19, step 1: two steps stop at 20 without rollover;
        // rollover wraps 20 to 0, and 0 back to 20.
        setting_options s = new setting_options(new object[] { 0, 20 }, 19, 1, "VOLUME");
        s.inc(false);
        s.inc(false);
        Assert.Equal(20, (int)s.value);
        s.inc(true);
        Assert.Equal(0, (int)s.value);
        s.dec(false);
        Assert.Equal(0, (int)s.value);
        s.dec(true);
        Assert.Equal(20, (int)s.value);
    }

    [Fact]
    public void ListStepsThroughItsOptionsAndIgnoresSets()
    {
        // A string list steps by index: dec from the first wraps to the last, inc from the last
        // wraps to the first, and assigning leaves the value as it was.
        setting_options s = new setting_options(new object[] { "NEVER", "5", "10" }, 0, 0, "COUNTDOWN");
        s.dec();
        Assert.Equal("10", s.value);
        s.inc();
        Assert.Equal("NEVER", s.value);
        s.value = "5";
        Assert.Equal("NEVER", s.value);
    }
}

public class SwitchReportTests
{
    [Fact]
    public void GameSwitchEdgesGoIntoTheReportsAndTimingsAverage()
    {
        Machine.Attract();
        pinballController game = Machine.Game;
        switch_log_structure sling = SwitchConfig.switchData.Find(s => s.switchName == "sling_left_switch");
        int games = sling.totalGames, rising = sling.risingEdges;
        // Edges are counted only between these calls; updateCounts then adds one game, sets
        // lastGame to the two taps, and averages rising edges per game by integer division.
        pinAPI.setCountStatus(true);
        Machine.Tap("sling_left_switch");
        Machine.Tap("sling_left_switch");
        pinAPI.setCountStatus(false);
        SwitchConfig.updateCounts();
        Assert.Equal(games + 1, sling.totalGames);
        Assert.Equal(2, sling.lastGame);
        Assert.Equal(rising + 2, sling.risingEdges);
        Assert.Equal(sling.risingEdges - sling.fallingEdges, sling.edgeDelta);
        Assert.Equal(sling.risingEdges / sling.totalGames, sling.gameAverage);

        Assert.Equal(22, new timing_log_structure("loop_left-right", 22).getAverage());   // the default until timed
        timing_log_structure loop = SwitchConfig.getReference("loop_left-right");
        // Expected average is taken before the call, which adds the 40 ticks and one repetition:
        // e.g. 400 over 10 becomes 440 / 11 = 40.
        long total = loop.totalTicks + 40;
        int reps = loop.repetitions + 1;
        Assert.Equal((int)(total / reps), game.logicMode.timerAccess("loop_left-right", 40));
    }
}
