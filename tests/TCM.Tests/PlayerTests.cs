using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// The real player program with the real board stand-in on its pseudo-terminals, as a person starts them.
public class PlayerTests
{
    /// <summary>
    /// Wraps a child process whose standard output is gathered line by line; output events arrive
    /// on another thread, hence the lock around every access to the buffer.
    /// </summary>
    class Console
    {
        public Process process;
        readonly StringBuilder output = new StringBuilder();

        public Console(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args) { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Machine.Repo };
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public string Text { get { lock (output) return output.ToString(); } }

        public void Type(string text)
        {
            process.StandardInput.Write(text);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Polls every 100 ms, so seconds 5 means 50 checks; the offset lets a caller accept only
        /// text printed after a mark.
        /// </summary>
        public bool WaitFor(string text, int seconds, int from = 0)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (Text.Substring(from).Contains(text)) return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }

    // the player on a fresh copy of game/ (what the other tests saved stays theirs), as on a new cabinet
    static Console StartGame(string copyName)
    {
        string fresh = Path.Combine(Path.GetTempPath(), copyName + Environment.ProcessId);
        // WaitForExit makes the copy complete before the player starts; the process id keeps the
        // directory names of concurrent runs apart.
        Process.Start("cp", "-r " + Path.Combine(Machine.Repo, "game") + " " + fresh).WaitForExit();
        // The mount happens inside the new namespace only, and exec replaces the shell with
        // dotnet, so this Process is the player itself.
        return new Console("unshare", "-m --propagation private sh -c \"mount --bind " + fresh + " $(readlink -f /game) && exec dotnet "
            + Path.Combine(AppContext.BaseDirectory, "tcm-player.dll") + "\"");
    }

    [Fact]
    public void PlayerBootsToAttractAndStartServesABall()
    {
        Machine.LinkGame();
        Console board = new Console("python3", "stubs/warden/warden.py --quiet-leds --quiet-polls");
        Console game = null;
        try
        {
            Assert.True(board.WaitFor("READY", 20), board.Text);
            game = StartGame("tcm-player-game-");
            Assert.True(game.WaitFor("\"LOADING AUDIO\"", 60), game.Text);
            Assert.True(game.WaitFor("\"INSERT COINS\"", 60), game.Text);       // attract, after the boot ball search
            Assert.True(game.WaitFor("VIDEO base_layer_A: attract_top5.webm", 10));
            Assert.True(game.WaitFor("Boot search complete", 30));            // Start is ignored until then

            board.Type("tap coin\n");
            Assert.True(game.WaitFor("\"CREDITS 1\"", 10), game.Text);
            game.Type("s");
            Assert.True(board.WaitFor("COIL 12 (trough) pulse", 10), board.Text);
            Assert.True(board.WaitFor("BALL in the shooter lane", 10), board.Text);
            Assert.True(game.WaitFor("\"SKILL SHOT\"", 10), game.Text);
            // Marks the board's output so the later wait accepts only a "48V off" printed after
            // the quit.
            int quit = board.Text.Length;
            game.Type("q");
            Assert.True(game.process.WaitForExit(20000));
            Assert.True(board.WaitFor("48V off", 5, quit), board.Text);   // the coils' power is cut before the port closes
        }
        finally
        {
            if (game != null && !game.process.HasExited) game.process.Kill();
            board.process.Kill();                                    // SIGKILL: remove the links ourselves
            board.process.WaitForExit();
            File.Delete("/dev/WARDEN");
            File.Delete("/dev/jalteren");
        }
    }

    // without the board the game says so and goes no further
    [Fact]
    public void PlayerWithoutTheBoardShowsTheConnectionIssue()
    {
        Machine.LinkGame();
        // With both links gone the player finds no board to open.
        File.Delete("/dev/WARDEN");
        File.Delete("/dev/jalteren");
        Console game = StartGame("tcm-player-noboard-game-");
        try
        {
            Assert.True(game.WaitFor("\"HARDWARE CONNECTION ISSUE\"", 60), game.Text);
            Assert.True(game.WaitFor("\"CHECK WARDEN POWER\"", 10), game.Text);
            game.Type("q");
            Assert.True(game.process.WaitForExit(20000));
            Assert.DoesNotContain("\"INSERT COINS\"", game.Text);
        }
        finally
        {
            if (!game.process.HasExited) game.process.Kill();
        }
    }
}
