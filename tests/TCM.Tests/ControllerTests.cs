/*
 * Drives the shared Machine.Game controller through its real modes and checks its core rules: who
 * owns the buttons while the menu is open, the priority order of the mode list, queued events,
 * player bookkeeping, scoring and reset. Each test starts from Machine.Attract(). Tests that add
 * players or turn on the multiplier call reset(false) at the end, because the controller is static
 * and every test class uses it.
 */
using System.Linq;
using Xunit;

// The controller's rules, through the real modes.
public class ControllerTests
{
    /// <summary>
    /// Every test reads this same static controller, so state left by one test is seen by the next.
    /// </summary>
    static pinballController Game => Machine.Game;

    [Fact]
    public void MenuOwnsTheButtonsAndItsHandlersStopTheRest()
    {
        Machine.Attract();
        // A known category index makes start select the category that opens menuswitchtest.
        Game.menuCategoryIndex = 0;
        Machine.Tap("menuButton");
        Assert.True(Game.menuActive);
        Assert.Contains(Game._modes, m => m.Name == "menuSystemTop");
        Machine.Tap("startButton");                             // selects the category, starts no game
        Assert.False(Game.gameStarted);
        Assert.DoesNotContain(Game._modes, m => m.Name == "menuSystemTop");      // terminated at the end of the tick
        Assert.Contains(Game._modes, m => m.Name == "menuswitchtest");
        // Only after both back presses is the menu expected to be closed, with no mode whose name
        // starts with menu left.
        Machine.Tap("backButton");
        Machine.Tap("backButton");
        Assert.False(Game.menuActive);
        Assert.DoesNotContain(Game._modes, m => m.Name.StartsWith("menu"));
    }

    [Fact]
    public void ModesAreOrderedByPriorityHighestFirst()
    {
        // Comparing the list with its own descending sort by priority checks the stored order
        // directly.
        Assert.Equal(Game._modes.OrderByDescending(m => m.Priority).Select(m => m.Name), Game._modes.Select(m => m.Name));
        Assert.Equal("firmware", Game._modes[0].Name);
    }

    [Fact]
    public void EventsWaitForHandleEventsAndCarryTheirMessage()
    {
        Machine.Attract();
        // callEvent only queues the event. It reaches the screen once handleEvents dispatches the
        // queue.
        Game.callEvent("error_msg", 0, "board says hi");
        Assert.DoesNotContain("prinodex_error_msg_received__board says hi", Machine.Screen());
        Game.handleEvents();
        Assert.Contains("prinodex_error_msg_received__board says hi", Machine.Screen());
        Game.callEvent("error_msg", 0, "never");
        // Cleared before dispatch, the queued event never runs, even after the controller's loop
        // has had 0.1 s.
        Game.removeAllEvents();
        Machine.Run(0.1);
        Assert.DoesNotContain("__never", Machine.Screen());
    }

    [Fact]
    public void PlayersAreAddedRemovedAndAdvanced()
    {
        Machine.Attract();
        Game.reset(false);
        Assert.NotNull(Game.addPlayer());
        Game.ball = 1;
        Game.current_player_index = 1;
        Assert.Equal(0, Game.removePlayer());                   // the only player stays
        for (int i = 0; i < 3; i++) Game.addPlayer();
        Assert.Null(Game.addPlayer());                          // four at most
        // With four players on ball 1, removePlayer returns 4, the number of the player removed.
        Assert.Equal(4, Game.removePlayer());                   // the last one goes, on ball 1 only
        Assert.Equal(3, Game.getPlayerCount());
        // From player 1 of three, two advances reach player 3, whose index reads 2. A third
        // advance wraps to player 1 on ball 2, where removePlayer removes nobody.
        Game.advancePlayer();
        Game.advancePlayer();
        Assert.Equal(3, Game.getCurrentPlayer());
        Assert.Equal(2, Game.getCurrentPlayerIndex());
        Game.advancePlayer();
        Assert.Equal(1, Game.getCurrentPlayer());
        Assert.Equal(2, Game.getCurrentBall());
        Assert.Equal(0, Game.removePlayer());
        Game.reset(false);
    }

    [Fact]
    public void ScoresGoToTheCurrentPlayerAndThePlayfieldMultiplierDoublesThem()
    {
        Machine.Attract();
        Game.reset(false);
        Game.addPlayer();
        Game.current_player_index = 1;
        Game.addScore(1000);
        // Trace: 1000 plain, then 1000 doubled to 2000 with the extra 1000 counted in
        // totalExtraMuxPoints, then 500 passed with false and not doubled: 1000 + 2000 + 500 =
        // 3500.
        Game.playfieldMultiplierActive = true;
        Game.playfieldMultiplier = 2;
        Game.playfieldMultiplierTimer = 30;                     // else a game's seconds clock left running ends it at once
        Game.addScore(1000);
        Game.addScore(500, 0, false);                           // pre-computed totals skip the multiplier
        Assert.Equal(3500, Game.getPlayerScore(1));
        Assert.Equal(1000, Game.totalExtraMuxPoints);
        // The 0.5 delays the award: nothing is added at once, and after 0.6 s the 10 arrives
        // doubled, giving 3520.
        Game.addScore(10, 0.5);
        Assert.Equal(3500, Game.getPlayerScore(1));
        Machine.Run(0.6);
        Assert.Equal(3520, Game.getPlayerScore(1));
        Assert.Equal("3,520", Game.convertScore(Game.getPlayerScore(1)));
        Assert.Equal("2X", Game.getPlayfieldMuxAsString());
        Game.reset(false);
    }

    [Fact]
    public void ResetToAttractClearsTheGameAndStartsAttract()
    {
        DoorModeTests.StartGame();
        Game.add_mode(new mystery(Game));
        bool stale = false;
        // The timer would fire after 0.2 s. Running 0.5 s after reset(true) shows that the reset
        // cancelled it.
        delaySystem.delay("staleTimer", "logicMode", 0.2, () => { stale = true; });
        Game.reset(true);
        Machine.Run(0.5);
        Assert.False(stale);                                    // the game's timers end with it
        Assert.False(Game.gameStarted);
        Assert.Empty(Game.players);
        Assert.DoesNotContain(Game._modes, m => m is mystery);
        Assert.Contains("Starting ATTRACT MODE", Machine.Screen());
    }
}
