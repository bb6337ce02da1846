/*
 * Checks the door mode on the shared controller: its per-player queue of story modes, what the
 * rear scoop does with a ball depending on that queue, and the commands sent to the door servo.
 * StartGame is also used by other test classes; it takes the machine from attract to a ball in
 * play on free play. Tests that queue modes set doorState back to 0 at the end so later tests see
 * an empty queue.
 */
using System.Linq;
using Xunit;

// The door: its queue of story modes, the rear scoop and the door servo.
public class DoorModeTests
{
    static pinballController Game => Machine.Game;

    /// <summary>
    /// Free play skips coins. After start, 1.5 s lets the trough serve, then ServeBall and opening
    /// the shooter switch for 1.0 s leave the ball in play.
    /// </summary>
    public static void StartGame()
    {
        Machine.Attract();
        Machine.FreePlay();
        Machine.Tap("startButton");
        Machine.Run(1.5);
        Machine.ServeBall();
        Machine.Set("shooter", 0, 1.0);
    }

    [Fact]
    public void QueueAddsOnceRemovesAndIsKeptPerPlayerInDoorState()
    {
        Machine.Attract();
        doorMode door = Game.doorMode;
        door.doorState = 0;
        Assert.Null(door.doorModeGetCurrent());
        Assert.True(door.addModeStart("subB_hitch"));
        // Adding an entry that is already queued returns false and leaves the count unchanged.
        Assert.False(door.addModeStart("subB_hitch"));
        Assert.True(door.addModeStart("subA_grave"));
        Assert.Equal(2, door.doorModeCount);
        Assert.True(door.doorModeCheckFor("subB_hitch"));
        // With both queued, GRAVE ROBBING, the later one added, is reported as current. After its
        // removal, HITCHHIKER is.
        Assert.Equal("GRAVE ROBBING", door.doorModeGetCurrent());
        // This value is saved before the removal below, so restoring it later brings back both
        // entries.
        int player1 = door.doorState;
        door.removeModeStart("subA_grave");
        Assert.Equal("HITCHHIKER", door.doorModeGetCurrent());
        door.doorState = 0;                                      // another player's empty queue
        Assert.Equal(0, door.doorModeCount);
        door.doorState = player1;                                // player 1 back
        Assert.Equal(2, door.doorModeCount);
        door.doorState = 0;
    }

    [Fact]
    public void BallInTheScoopStartsTheQueuedModeElseIsKickedOut()
    {
        StartGame();
        int mark = Machine.Sent.Count;
        Machine.Set("rear_door_scoop", 1, 2.0);                 // nothing queued: the door shot, then the kick
        Assert.True(Machine.SentSince(mark, 0x85, 21));
        Machine.Set("rear_door_scoop", 0);

        // Queueing a mode sets doorModeStartEnable. A ball in the scoop then starts the hitchhiker
        // mode and clears the flag.
        Game.doorMode.addModeStart("subB_hitch");
        Assert.True(Game.doorMode.doorModeStartEnable);
        Machine.Set("rear_door_scoop", 1, 0.5);
        Assert.Contains(Game._modes, m => m is hitchhikerMode);
        Assert.False(Game.doorMode.doorModeStartEnable);
        Game.doorMode.doorState = 0;
        Machine.Set("rear_door_scoop", 0);
    }

    [Fact]
    public void DoorOpensAndClosesToTheServoSettings()
    {
        Machine.Attract();
        int mark = Machine.Sent.Count;
        // Both moves are requested back to back. The frames are then filtered to the door servo's
        // channel, and their fourth byte is compared with the open and closed settings in that
        // order.
        Game.doorMode.changeDoor("open", true);
        Game.doorMode.changeDoor("closed", true);
        Machine.Run(0.1);
        byte open = (byte)Game.servo_settings.doorOpen.value, closed = (byte)Game.servo_settings.doorClosed.value;
        var servo6 = Machine.Sent.Skip(mark).Where(f => f[1] == 0x99 && f[2] == 46).Select(f => f[3]).ToList();
        Assert.Equal(new byte[] { open, closed }, servo6.Take(2));
        Assert.Equal(1, Game.doorMode.doorPosition);
    }
}
