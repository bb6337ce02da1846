// Test helper: the whole game in this process, as the player builds it (stubs/player Scene), on the stand-in
// engine's virtual clock. The game opens a pseudo-terminal as its board; once it is built, the board works on
// the Warden's own serial queues: the game's frames are read from the send queue and the board's frames go
// into the receive queue, so Warden.cs parses them as on the cabinet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Built once per process by the static constructor and shared by every test, so tests run one at a
/// time.
/// </summary>
public static class Machine
{
    public static pinballController Game;
    public static string BootScreen;                                    // what boot printed
    public static readonly List<byte[]> Sent = new List<byte[]>();     // every frame the game sent
    public static readonly int[] Switches = new int[96];                // the board's logical switch states
    static Queue<byte[]> sendQueue;
    static Queue<byte> receiveQueue;

    static Machine()
    {
        LinkGame();
        // The link at /dev/WARDEN must exist before the scene is built, since the game opens that
        // path as its board.
        int board = openPort("/dev/WARDEN");
        EngineLoop.Output = TextWriter.Null;
        TCMPlayer.Scene.Build();
        EngineLoop.Step(0.02);                                           // vplayer.Start builds the controller
        Game = GameObject.Find("vplayer").GetComponent<vplayer>().pinball;

        // the port's threads stop, sending what is queued; from here the queues are the harness's
        object manager = typeof(Warden).GetField("serialManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Func<string, FieldInfo> field = name => manager.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        // The port's threads run while isRunning is set; once both are joined, only answer() and
        // send() move frames through these queues.
        field("isRunning").SetValue(manager, false);
        ((System.Threading.Thread)field("sendThread").GetValue(manager)).Join();
        ((System.Threading.Thread)field("receiveThread").GetValue(manager)).Join();
        sendQueue = (Queue<byte[]>)field("sendQueue").GetValue(manager);
        receiveQueue = (Queue<byte>)field("receivedDataQueue").GetValue(manager);
        // Switches are set to rest before the boot queries are answered from them.
        Rest();
        List<byte> early = new List<byte>();
        byte[] chunk = new byte[4096];
        // The board end is non-blocking, so read returns -1 once nothing is waiting and the loop
        // ends instead of hanging.
        for (int n; (n = read(board, chunk, chunk.Length)) > 0;)
        {
            early.AddRange(chunk.Take(n));
        }
        // i + 2 < Count skips a query cut off at the end of what was read.
        for (int i = 0; i + 2 < early.Count; i++)
        {
            if (early[i] == 0x3E && early[i + 1] == 0x98)              // the boot scans' switch queries
            {
                send(0x98, early[i + 2], (byte)Switches[early[i + 2]]);
            }
        }
        // 12 s is 600 ticks of 20 ms.
        Run(12);                                                         // boot scans, audio, boot ball search
        // Taken before any test clears the capture.
        BootScreen = EngineLoop.Captured;
    }

    [System.Runtime.InteropServices.DllImport("libc")] static extern int posix_openpt(int flags);
    [System.Runtime.InteropServices.DllImport("libc")] static extern int grantpt(int fd);
    [System.Runtime.InteropServices.DllImport("libc")] static extern int unlockpt(int fd);
    [System.Runtime.InteropServices.DllImport("libc")] static extern IntPtr ptsname(int fd);
    [System.Runtime.InteropServices.DllImport("libc")] static extern int fcntl(int fd, int cmd, int arg);
    [System.Runtime.InteropServices.DllImport("libc")] static extern int read(int fd, byte[] buffer, int count);

    // a pseudo-terminal linked at that path for the game to open as its board; returns the board's end, not blocking
    static int openPort(string path)
    {
        int board = posix_openpt(0x102);                                 // O_RDWR | O_NOCTTY
        grantpt(board);
        unlockpt(board);
        fcntl(board, 4, 0x802);                                          // F_SETFL: O_RDWR | O_NONBLOCK
        File.Delete(path);
        File.CreateSymbolicLink(path, System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptsname(board)));
        return board;
    }

    /// <summary>
    /// Five levels up from the build output folder.
    /// </summary>
    public static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    static bool linked;

    // a fresh copy of the repo's game/ at /game, unless the caller has set up a private /game already
    public static void LinkGame()
    {
        // A second call in the same process, or a caller that set the variable, leaves /game as it
        // is.
        if (linked || Environment.GetEnvironmentVariable("TCM_TEST_GAME_READY") == "1")
        {
            return;
        }
        linked = true;
        // The process id keeps concurrent test runs on separate copies, and the repo's game/ is
        // never written.
        string copy = Path.Combine(Path.GetTempPath(), "tcm-tests-game-" + Environment.ProcessId);
        copyTree(Path.Combine(Repo, "game"), copy);
        // CreateSymbolicLink fails on an existing path, so a link left from an earlier run goes
        // first.
        if (File.Exists("/game") || Directory.Exists("/game"))
        {
            File.Delete("/game");
        }
        File.CreateSymbolicLink("/game", copy);
    }

    static void copyTree(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from))
        {
            File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        }
        foreach (string d in Directory.GetDirectories(from))
        {
            copyTree(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }

    // the cabinet at rest: the balls in the trough, the diverter down, the drop target as it is, everything else open
    public static void Rest()
    {
        // The drop target keeps its state, since it follows its coils rather than the rest
        // position.
        int drop = Switches[SwitchConfig.getSwitchNumber("drop_target")];
        Array.Clear(Switches, 0, Switches.Length);
        Switches[SwitchConfig.getSwitchNumber("drop_target")] = drop;
        foreach (string s in new[] { "trough1", "trough2", "trough3", "trough4", "trough5", "trough6", "trough7", "diverter_down" })
        {
            Switches[SwitchConfig.getSwitchNumber(s)] = 1;
        }
        // Warden's own states are set directly, so it agrees with the board without any frames.
        for (int n = 0; n < Switches.Length; n++)
        {
            Warden.keystates[n] = Switches[n];
        }
    }

    // runs the game for that long on the virtual clock, the board answering every 20 ms tick
    public static void Run(double seconds)
    {
        // Whole ticks, rounded to even: Run(1.5) is 75 ticks, Run(0.04) is 2, and Run(0.01) rounds
        // 0.5 to 0 ticks.
        for (int i = 0; i < (int)Math.Round(seconds / 0.02); i++)
        {
            EngineLoop.Step(0.02);
            // Answered after each step, so a query sent in a tick is answered before the next.
            answer();
        }
    }

    static void answer()
    {
        lock (sendQueue)
        {
            while (sendQueue.Count > 0)
            {
                byte[] frame = sendQueue.Dequeue();
                Sent.Add(frame);
                // A switch query is three bytes; byte 2 is the switch number.
                if (frame.Length == 3 && frame[1] == 0x98)
                {
                    send(0x98, frame[2], (byte)Switches[frame[2]]);
                }
                // the drop target follows its coils (knock down 3, reset up 6), as with warden.py
                if (frame.Length >= 3 && (frame[1] == 0x84 || frame[1] == 0x85) && (frame[2] == 3 || frame[2] == 6))
                {
                    byte target = SwitchConfig.getSwitchNumber("drop_target");
                    Switches[target] = frame[2] == 3 ? 1 : 0;
                    // Same shape as Set's frames: state, then switch number.
                    send((byte)Switches[target], target);
                }
            }
        }
    }

    static void send(params byte[] payload)
    {
        lock (receiveQueue)
        {
            // Each board frame starts with 0x3C; the lock keeps a frame's bytes together in the
            // byte queue.
            receiveQueue.Enqueue(0x3C);
            foreach (byte b in payload)
            {
                receiveQueue.Enqueue(b);
            }
        }
    }

    // a switch closes or opens on the board
    public static void Set(string name, int state, double settle = 0.04)
    {
        byte n = SwitchConfig.getSwitchNumber(name);
        Switches[n] = state;
        // Any state but 1 goes out as 0x00, though Switches keeps the value as given.
        send((byte)(state == 1 ? 0x01 : 0x00), n);
        Run(settle);
    }

    public static void Tap(string name, double hold = 0.1)
    {
        Set(name, 1, hold);
        // Released with the default settle of 2 ticks.
        Set(name, 0);
    }

    // the frames the game sent since the mark, e.g. Sent.Skip(mark) with opcode 0x85 for coil pulses
    public static bool SentSince(int mark, params byte[] prefix)
    {
        // Byte 0 is skipped and the prefix matched from byte 1; an empty prefix matches any
        // non-empty frame.
        return Sent.Skip(mark).Any(f => f.Length >= prefix.Length + 1 && prefix.Select((b, i) => f[i + 1] == b).All(x => x));
    }

    public static string Screen()
    {
        return EngineLoop.Captured;
    }

    // the ball the trough coil kicks: through troughjam into the shooter lane, the stack shifting down
    public static void ServeBall()
    {
        Set("troughjam", 1);
        Set("troughjam", 0);
        // The highest closed slot opens; with the trough empty nothing opens.
        for (int t = 7; t >= 1; t--)
        {
            if (Switches[SwitchConfig.getSwitchNumber("trough" + t)] == 1)
            {
                Set("trough" + t, 0);
                break;
            }
        }
        // Held for 0.8 s so the game sees the ball settle in the lane.
        Set("shooter", 1, 0.8);
    }

    // runs until the condition holds, at most that long; returns whether it held
    public static bool Until(Func<bool> condition, double seconds = 10)
    {
        // Checked before every tick; 10 s is at most 500 ticks.
        for (int i = 0; i < (int)Math.Round(seconds / 0.02) && !condition(); i++)
        {
            Run(0.02);
        }
        return condition();
    }

    // the ball the game asks for: once the trough coil has fired, it rolls into the shooter lane
    public static void Serve()
    {
        Assert.True(Until(() => Game.trough.launch_lifecycle == 2), "the trough coil never fired");
        ServeBall();
    }

    // a ball from the playfield rolls into the lowest free trough slot
    public static void Drain()
    {
        // With all seven slots closed nothing happens.
        for (int t = 1; t <= 7; t++)
        {
            if (Switches[SwitchConfig.getSwitchNumber("trough" + t)] == 0)
            {
                Set("trough" + t, 1, 1.5);
                return;
            }
        }
    }

    // pricing on free play, as the operator sets it in the menu
    public static void FreePlay()
    {
        Game.machine_pricing.free_play.which = 1;
        Game.updateSettings();
        Game.coindropmode.reset();
    }

    // back to attract with the balls home, whatever the last test left
    public static void Attract()
    {
        if (Game.menuActive)
        {
            Game.callEvent("menusystem_ended");
            foreach (Mode m in Game._modes.Where(m => m.Name.StartsWith("menu")).ToList())
            {
                Game.addToTerminateList(m.Name);
            }
        }
        if (Game.gameStarted)
        {
            Game.ballsearch.cancelAllSearches();
            Game.ballsearch.disableSearch();
            Run(2.5);                                                   // short timers of the last shots run out
            Game.bbqMode.endSkillShotManual();                          // as holding Start with the left flipper ends it
            Game.callEvent("game_ended");
            Run(1);                                                     // the end-of-game saves
            delaySystem.cancel_all_delays();                            // timers of the game cut short
            Game.logicMode.ballInGrinder = false;                       // and the balls it left in the grinder
            Game.logicMode.isGrinding = false;
            Game.trough.multiballActive = false;                        // or in a multiball
            Game.callEvent("start_attract");
        }
        Run(0.1);
        // Cleared so Serve waits for a fresh trough kick rather than one from the last test.
        Game.trough.launch_lifecycle = 0;
        Game.coindropmode.credits = 0;                                  // no credits, coins or logged errors left from the last test
        Game.creditDotFlag = false;
        Game.statusmode.clearInfoScreens();                             // a mode stopped mid-game leaves its screens
        highscoreHandler.mode_scores.ForEach(m => m.newTopScoreSet = false);   // and its record waiting for initials
        Game.coindropmode.coinCount = 0;
        Rest();
        // Seeded before the settling run, so the same random choices happen every run.
        UnityEngine.Random.InitState(7);                               // the same random choices every run
        Run(2);
        // Cleared last, so a test sees only output and frames that follow.
        EngineLoop.ClearCaptured();
        Sent.Clear();
    }
}
