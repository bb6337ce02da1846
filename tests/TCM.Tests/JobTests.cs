using System.Linq;
using Xunit;

// One short test a job, through the game as the player joins it.
public class BootAndGameTests
{
    /// <summary>
    /// Tests share one process-wide Machine, so this test checks only what the static constructor's
    /// boot left behind.
    /// </summary>
    [Fact]
    public void BootReachesAttract()
    {
        pinballController game = Machine.Game;
        Assert.True(game.machine_ready);
        Assert.Equal(3, game.machinemode.machine_boot_state);
        Assert.Contains("TEXT  text_boot_statusA_base_layer_B: \"LOADING AUDIO\"", Machine.BootScreen);
        Assert.Contains("VIDEO base_layer_A: attract_top5.webm", Machine.BootScreen);
        Assert.Contains("\"INSERT COINS\"", Machine.BootScreen);
    }

    [Fact]
    public void StartServesABall()
    {
        // Attract first, whatever an earlier test left; it also clears Sent, so mark 0 below
        // covers only frames from here.
        Machine.Attract();
        Machine.FreePlay();
        Machine.Tap("startButton");
        Machine.Run(1.5);
        Assert.True(Machine.Game.gameStarted);
        Assert.Single(Machine.Game.players);
        Assert.True(Machine.SentSince(0, 0x85, 12));                  // trough coil pulsed
        Machine.ServeBall();
        Assert.Equal(6, Machine.Game.trough.launch_lifecycle);          // loaded and validated in the shooter lane
    }
}
