using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// The operator at the service menu: the cabinet's buttons in, the screen, the board's frames and the files out.
public static class MenuDriver
{
    static pinballController game => Machine.Game;

    /// <summary>
    /// Null while no menu mode is running.
    /// </summary>
    public static menuSystem Top => game._modes.OfType<menuSystem>().FirstOrDefault();

    // menu button, the right flipper to the category, start
    public static void Open(string category)
    {
        // Pressed only when closed, so Open works from attract and from an open menu.
        if (!game.menuActive)
        {
            Machine.Tap("menuButton");
        }
        // At most 13 presses, so an unknown title stops instead of looping. Start then enters
        // whatever is selected.
        for (int i = 0; i < 13 && Top.categories[Top.category_index].title != category; i++)
        {
            Machine.Tap("rightFlipper");
        }
        Machine.Tap("startButton");
    }

    public static void Press(params string[] buttons)
    {
        foreach (string b in buttons)
        {
            Machine.Tap(b);
        }
    }

    public static void Press(string button, int times)
    {
        for (int i = 0; i < times; i++)
        {
            Machine.Tap(button);
        }
    }

    // back until the menu is closed
    public static void Leave()
    {
        // At most 5 presses, stopping once the menu is closed. Half a second then lets attract
        // start.
        for (int i = 0; i < 5 && game.menuActive; i++)
        {
            Machine.Tap("backButton");
        }
        Machine.Run(0.5);
    }

    // the last text shown on a text object, e.g. Shown("item_value_145")
    public static string Shown(string textObject)
    {
        // The screen log only grows and each text object is drawn on layer A or B, so the last
        // match is the current text. Null means the object was never drawn. The name is escaped
        // because names such as "1_name_180 0" hold spaces.
        MatchCollection m = Regex.Matches(Machine.Screen(), "TEXT  text_" + Regex.Escape(textObject) + "_base_layer_[AB]: \"(.*)\"");
        return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
    }

    public static string Since(int mark)
    {
        // mark is an earlier length of the screen log, so this is only what was drawn since.
        return Machine.Screen().Substring(mark);
    }

    // the selected row of a settings page: label and value
    public static string Row => Shown("item_label_145") + " = " + Shown("item_value_145");

    public static string Sh(string cmd)
    {
        ProcessStartInfo info = new ProcessStartInfo("/bin/bash", new[] { "-c", cmd }) { RedirectStandardOutput = true, RedirectStandardError = true };
        using Process p = Process.Start(info);
        // The result is all of stdout followed by all of stderr, not interleaved.
        string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    // a USB stick at /game/media (and /media, where the Unity logs go), only in the private mount namespace that
    // tests/run gives (there /game names a folder called game, as the cabinet's mount point is named)
    public static void UsbIn()
    {
        // Equal links mean this process shares init's mount namespace, so the tmpfs mounts below
        // would cover the host's real /game/media and /media and outlive the test.
        if (Sh("readlink /proc/self/ns/mnt") == Sh("readlink /proc/1/ns/mnt"))
        {
            throw new InvalidOperationException("mounting a USB stick needs a private mount namespace: run the tests with tests/run");
        }
        // Joined by "&&", so /media is mounted only if /game/media was. mkdir creates /media where
        // it is absent.
        Sh("mount -t tmpfs usb /game/media && mkdir -p /media && mount -t tmpfs usb /media");
        // The message is the mount table, shown if the game does not see the stick.
        Assert.True(game.checkForUSBMediaMounted(), Sh("cat /proc/self/mounts"));
    }

    public static void UsbOut()
    {
        // The commands are joined by ";" so /media is unmounted even if /game/media was not
        // mounted.
        Sh("umount /game/media; umount /media");
    }
}

public class MenuTests : IDisposable
{
    static pinballController game => Machine.Game;

    public MenuTests()
    {
        Attract();
        game.menuCategoryIndex = 0;                                      // as leaving by the back button does
    }

    // Machine.Attract() ends a game in mid-ball and rests the board's switches without telling the game: the
    // switches the last test left closed (a ball in the shooter lane) are opened at the board, and the skill shot
    // left running is stopped, else it times out into the menu and its "next up" delay throws every tick
    static void Attract()
    {
        Machine.Attract();
        for (int n = 0; n < Machine.Switches.Length; n++)
        {
            if (Warden.keystates[n] != Machine.Switches[n])
            {
                // The switch number is cast to a byte, so this assumes fewer than 256 switches.
                Machine.Set(SwitchConfig.getSwitchName((byte)n), Machine.Switches[n]);
            }
        }
        game.bbqMode.skillShotActive = false;
    }

    static byte Coil(string name)
    {
        return coilControl.coils[name].index;
    }

    // every test leaves the settings at their defaults and the machine in attract
    public void Dispose()
    {
        // Attract comes first, so the settings and coin reset land on an ended game. The coin drop
        // reset clears credits left by a pricing test.
        Attract();
        game.resetGameSettings();
        game.coindropmode.reset();
    }

    [Fact]
    public void MenuOpensChangesCategoryAndLeavesToAttract()
    {
        Machine.Tap("menuButton");
        Assert.True(game.menuActive);
        Assert.Contains("VIDEO base_layer_", Machine.Screen());
        Assert.Equal("SWITCH TEST", MenuDriver.Shown("menu_title"));
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
        MenuDriver.Press("leftFlipper");
        Assert.Equal("BURN-IN TESTS", MenuDriver.Shown("menu_title"));
        MenuDriver.Press("volumeUp", 2);
        Assert.Equal("STUCK SWITCH TEST", MenuDriver.Shown("menu_title"));
        MenuDriver.Press("startButton");
        Assert.Equal("STUCK SWITCH TEST", MenuDriver.Shown("menu_title"));
        MenuDriver.Press("backButton");
        Assert.Equal("STUCK SWITCH TEST", MenuDriver.Shown("menu_title"));    // back on its category
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
        MenuDriver.Press("backButton");
        // Runs a second so attract can start before the checks.
        Machine.Run(1);
        Assert.False(game.menuActive);
        Assert.DoesNotContain(game._modes, m => m.Name.StartsWith("menu"));
        Assert.True(game.attractmode.modestarted);
    }

    [Fact]
    public void MenuPausesTheGameAndResumesIt()
    {
        Machine.FreePlay();
        Machine.Tap("startButton");
        Machine.Run(1.5);
        Assert.True(game.gameStarted);
        Machine.Tap("menuButton");
        Assert.True(game.gamePaused);
        Assert.True(game.menuActive);
        Machine.Tap("startButton");                                      // into SWITCH TEST, not a new player
        Assert.Single(game.players);
        MenuDriver.Leave();
        Assert.False(game.menuActive);
        Assert.False(game.gamePaused);
        Assert.True(game.gameStarted);
        Assert.Single(game.players);
    }

    [Fact]
    public void SwitchTestShowsEachEdgeAndSpeaksIt()
    {
        game.AV_settings.speakNswitch.which = 1;
        game.updateSettings();
        MenuDriver.Open("SWITCH TEST");
        Assert.Equal("SWITCH TEST", MenuDriver.Shown("menu_title"));
        Machine.Set("left_orbit", 1);
        Assert.Equal("SW 25 :OUTER ORBIT LEFT_ON", MenuDriver.Shown("swname_9"));
        Assert.Contains("Voice file MISSING: X2A", Machine.Screen());   // "2", "5", "on": the placeholder voices play
        Assert.Contains("Voice file MISSING: XB5", Machine.Screen());
        Assert.Contains("Voice file MISSING: tester_on", Machine.Screen());
        Machine.Set("left_orbit", 0);
        Assert.Equal("SW 25 :OUTER ORBIT LEFT_OFF", MenuDriver.Shown("swname_9"));
        Assert.Equal("SW 25 :OUTER ORBIT LEFT_ON", MenuDriver.Shown("swname_8"));
        MenuDriver.Press("startButton");
        Assert.Equal("SW 87 :STARTBUTTON_ON", MenuDriver.Shown("swname_8"));
        Assert.Equal("SW 87 :STARTBUTTON_OFF", MenuDriver.Shown("swname_9"));
        MenuDriver.Press("backButton");
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
    }

    [Fact]
    public void StuckSwitchTestListsClosedSwitchesWithExclusions()
    {
        Machine.Set("left_orbit", 1);
        MenuDriver.Open("STUCK SWITCH TEST");
        Assert.Contains("\"OUTER ORBIT LEFT\"", Machine.Screen());
        Assert.Contains("\"TROUGH1\"", Machine.Screen());
        int mark = Machine.Screen().Length;
        MenuDriver.Press("startButton", 2);                              // EXCLUDE: TROUGH
        // Two presses on start select the TROUGH exclusion.
        Assert.Equal("TROUGH", MenuDriver.Shown("sort_byBS"));
        Assert.DoesNotContain("\"TROUGH1\"", MenuDriver.Since(mark));
        Assert.Contains("\"OUTER ORBIT LEFT\"", MenuDriver.Since(mark));
        mark = Machine.Screen().Length;
        Machine.Set("left_orbit", 0);                                    // any edge redraws the list
        Assert.Contains("\"ORBIT DIVERTER DETECT\"", MenuDriver.Since(mark));
        Assert.DoesNotContain("\"OUTER ORBIT LEFT\"", MenuDriver.Since(mark));
        MenuDriver.Leave();
        Assert.False(game.menuActive);
    }

    // the saved file, as the next start reads it
    static T Reloaded<T>(T settings, string folder = "game_settings") where T : settings_base
    {
        // Cast to the caller's type so its fields can be read directly. The audits live in
        // "audits".
        return (T)settings.Load("", folder);
    }

    [Fact]
    public void GameplaySettingsStepWrapSaveAndApplyLive()
    {
        MenuDriver.Open("GAMEPLAY SETTINGS");
        Assert.Equal("BALLS PER GAME = 3", MenuDriver.Row);
        MenuDriver.Press("startButton");
        MenuDriver.Press("rightFlipper", 3);                             // 4, 5, wraps to 1
        Assert.Equal("BALLS PER GAME = 1", MenuDriver.Row);
        MenuDriver.Press("volumeDown");
        // Volume down steps back and wraps the other way: 1 goes to 5.
        Assert.Equal("BALLS PER GAME = 5", MenuDriver.Row);
        MenuDriver.Press("backButton");
        MenuDriver.Press("rightFlipper", 11);
        Assert.Equal("DOOR SLING ADJUST = 0", MenuDriver.Row);
        int mark = Machine.Sent.Count;
        MenuDriver.Press("startButton");
        Assert.True(Machine.SentSince(mark, 0x99, 46, 20));              // the door opens for the magnet sling test
        Machine.Tap("magnet_check");
        Assert.Contains("MAGNET SLING TEST BEGIN", Machine.Screen());
        MenuDriver.Press("backButton", "rightFlipper");
        Assert.Equal("MAGNET = 60", MenuDriver.Row);                      // a coil setting shown on this page
        MenuDriver.Press("startButton", "rightFlipper", "startButton", "rightFlipper");
        Assert.Equal("APRON BRIGHTNESS = 75", MenuDriver.Row);
        mark = Machine.Sent.Count;
        MenuDriver.Press("startButton", "rightFlipper");
        Assert.Equal("APRON BRIGHTNESS = 80", MenuDriver.Row);
        // Brightness goes out on a 0-128 scale: 80 * 128 / 100 = 102 with integer division.
        Assert.True(Machine.SentSince(mark, 0x83, 24, 80 * 128 / 100));   // the apron dims live
        MenuDriver.Press("backButton", "backButton");
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
        Assert.Equal(5, game.balls_per_game);

        Assert.Equal(5, Reloaded(game.gameplay_settings).balls_per_game.value);
        Assert.Equal(80, Reloaded(game.gameplay_settings).apron_brightness.value);
        // MAGNET was 60 and took one right step while editing.
        Assert.Equal(61, Reloaded(game.coil_settings).magnet.value);
    }

    // every row of every settings page stepped up and back down, redrawn and saved: no setting's value faults
    [Theory]
    [InlineData("GAMEPLAY SETTINGS", 34, "startButton")]
    [InlineData("AUDIO/VIDEO SETTINGS", 13, "startButton")]
    [InlineData("COIL SETTINGS", 26, "startButton")]
    [InlineData("SERVO SETTINGS", 14, "backButton")]
    [InlineData("PRICING/REPLAY", 15, "startButton")]
    public void EverySettingStepsBothWaysAndSaves(string page, int rows, string endEdit)
    {
        MenuDriver.Open(page);
        // Rows must be the page's row count. Rows past it are never stepped and still compare
        // equal to the defaults.
        for (int i = 0; i < rows; i++)
        {
            // Each row: start editing, step up, step back down, end the edit, next row. The servo
            // page ends with back because start there tests the angle.
            MenuDriver.Press("startButton", "rightFlipper", "leftFlipper", endEdit, "rightFlipper");
        }
        MenuDriver.Press("backButton");
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
        int at = Machine.Screen().IndexOf("Exception");
        // Any exception logged while stepping fails the test, with the log up to it as the
        // message.
        Assert.True(at < 0, at < 0 ? "" : Machine.Screen().Substring(0, at));
        settings_base edited = page switch
        {
            "GAMEPLAY SETTINGS" => game.gameplay_settings,
            "AUDIO/VIDEO SETTINGS" => game.AV_settings,
            "COIL SETTINGS" => game.coil_settings,
            "SERVO SETTINGS" => game.servo_settings,
            _ => game.machine_pricing,
        };
        settings_base saved = (settings_base)edited.Load("", "game_settings");
        // The defaults come from a fresh instance, so this needs a parameterless constructor. That
        // is why Game_Audits, which takes a file name, has no page here.
        settings_base defaults = (settings_base)Activator.CreateInstance(edited.GetType());
        foreach (System.Reflection.FieldInfo f in edited.GetType().GetFields().Where(f => f.FieldType == typeof(setting_options)))
        {
            Assert.Equal(((setting_options)f.GetValue(defaults)).value, ((setting_options)f.GetValue(saved)).value);
        }
    }

    [Fact]
    public void AudioVideoSettingsSetLevelsAndCamera()
    {
        MenuDriver.Open("AUDIO/VIDEO SETTINGS");
        Assert.Equal("ATTRACT MODE MUSIC = YES", MenuDriver.Row);
        MenuDriver.Press("rightFlipper", 2);
        MenuDriver.Press("startButton", "leftFlipper", "leftFlipper", "backButton");
        Assert.Equal("VOICE LEVEL = 8", MenuDriver.Row);
        MenuDriver.Press("rightFlipper", 9);
        Assert.Equal("CAMERA ZOOM = 100", MenuDriver.Row);
        float size = UnityEngine.Camera.main.orthographicSize;
        MenuDriver.Press("startButton", "rightFlipper");
        Assert.Equal("CAMERA ZOOM = 101", MenuDriver.Row);
        // A larger zoom gives a smaller orthographic size: 101 draws closer than 100.
        Assert.True(UnityEngine.Camera.main.orthographicSize < size);    // the camera moves while editing
        MenuDriver.Press("backButton", "backButton");
        // Voice level 8 becomes a master volume of 0.8, checked to 3 decimal places.
        Assert.Equal(0.8f, audioHelper.manager.voiceMasterVolume, 3);

        AV_Settings saved = Reloaded(game.AV_settings);
        Assert.Equal(8, saved.voice_level.value);
        Assert.Equal(101, saved.cameraZoom.value);
    }

    [Fact]
    public void PricingCoinsPerCreditCountsCoins()
    {
        MenuDriver.Open("PRICING/REPLAY");
        Assert.Equal("FREE PLAY = False", MenuDriver.Row);
        MenuDriver.Press("rightFlipper", 2);
        MenuDriver.Press("startButton", "rightFlipper", "backButton");
        Assert.Equal("COINS PER CREDIT = 2", MenuDriver.Row);
        MenuDriver.Press("rightFlipper", 6);
        MenuDriver.Press("startButton", "rightFlipper", "backButton");
        Assert.Equal("REPLAY SCORE = 2,100,000", MenuDriver.Row);
        MenuDriver.Leave();
        int coins = (int)game.game_audits.coins_inserted.value;
        Machine.Tap("coin");
        Assert.Equal(0, game.coindropmode.credits);
        Machine.Tap("coin");
        // At 2 coins per credit, the first coin gives no credit and the second gives one. The
        // audit counts both coins.
        Assert.Equal(1, game.coindropmode.credits);
        Assert.Equal(coins + 2, (int)game.game_audits.coins_inserted.value);

        price_replay_Settings saved = Reloaded(game.machine_pricing);
        // Value is compared as the boxed type it holds, so the literal must be a byte (and a long
        // below). An int 2 would not equal a boxed byte 2.
        Assert.Equal((byte)2, saved.coins_per_credit.value);
        Assert.Equal(2100000L, saved.replay_score.value);
    }

    [Fact]
    public void CoilSettingsSaveAndConfigureTheBoard()
    {
        MenuDriver.Open("COIL SETTINGS");
        Assert.Equal("LEFT FLIPPER POWER = 100", MenuDriver.Row);
        Assert.True(Machine.SentSince(0, 0x8B));                         // 48 V on
        MenuDriver.Press("leftFlipper");
        Assert.Equal("SHAKER = 40", MenuDriver.Row);                      // wraps to the last coil
        MenuDriver.Press("rightFlipper", 5);
        Assert.Equal("LEFT SLING = 14", MenuDriver.Row);
        MenuDriver.Press("startButton", "rightFlipper", "rightFlipper", "backButton");
        int mark = Machine.Sent.Count;
        MenuDriver.Press("backButton");
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
        // 14 plus two right steps while editing gives 16.
        Assert.True(Machine.SentSince(mark, 0x8F, Coil("left_sling_coil"), 16));   // configured to 16 ms
        Assert.Equal(16, Reloaded(game.coil_settings).leftsling.value);
    }

    [Fact]
    public void CoilTestFiresCoilsAndCycles()
    {
        MenuDriver.Open("COIL TEST");
        int mark = Machine.Sent.Count;
        for (int row = 0; row < 26; row++)                               // start fires the row's coil
        {
            MenuDriver.Press("startButton", "rightFlipper");
        }
        Assert.True(Machine.SentSince(mark, 0x84, Coil("trough"), 20));   // trough eject, 20 ms
        coil magnet = coilControl.coils["magnet"];                       // the plain magnet pulse: hold off, duty as a 0-255 PWM
        // For example, a duty of 50 gives 50 * 255 / 100 = 127.
        Assert.True(Machine.SentSince(mark, 0x8F, Coil("magnet"), magnet.mainPulse, (byte)(magnet.mainDuty * 255 / 100), 0, 0));
        // Byte 1 of a frame is the command and byte 2 the coil, so this counts 20 different coils
        // fired across the 26 rows.
        Assert.Equal(20, Machine.Sent.Skip(mark).Where(f => f[1] == 0x84 || f[1] == 0xBF).Select(f => f[2]).Distinct().Count());
        Assert.Equal("CYCLE TEST = PRESS START", MenuDriver.Row);
        mark = Machine.Sent.Count;
        MenuDriver.Press("startButton");
        Assert.Equal("COIL CYCLE TEST", MenuDriver.Shown("menu_title"));
        Machine.Run(3.5);
        Assert.Equal(3, Machine.Sent.Skip(mark).Where(f => f[1] == 0x85).Select(f => f[2]).Distinct().Count());
        Assert.StartsWith("COIL # 2", MenuDriver.Shown("cycleText2"));
        MenuDriver.Press("backButton");                                 // stops the cycle
        mark = Machine.Sent.Count;
        Machine.Run(2);
        Assert.False(Machine.SentSince(mark, 0x85));
        MenuDriver.Press("rightFlipper");
        MenuDriver.Press("startButton", "rightFlipper", "backButton");
        // One right step while editing from 3 gives 4.
        Assert.Equal("CYCLE TEST COUNT = 4", MenuDriver.Row);
        MenuDriver.Leave();
        Assert.False(game.menuActive);
        Assert.Equal(4, Reloaded(game.coil_settings).cycleTestCount.value);
    }

    [Fact]
    public void ServoSettingsMoveTheServoAndSave()
    {
        MenuDriver.Open("SERVO SETTINGS");
        MenuDriver.Press("rightFlipper", 5);
        Assert.Equal("DOOR OPEN = 20", MenuDriver.Row);
        MenuDriver.Press("startButton", "rightFlipper");
        int mark = Machine.Sent.Count;
        MenuDriver.Press("startButton");                                 // test the angle
        Assert.True(Machine.SentSince(mark, 0x99, 46, 21));              // servo 6 to 21 degrees
        MenuDriver.Press("backButton", "backButton");
        Assert.Equal("MENU SYSTEM", MenuDriver.Shown("menu_title2"));
        Assert.Equal((byte)21, Reloaded(game.servo_settings).doorOpen.value);
    }

    [Fact]
    public void LightTestSendsTheLeds()
    {
        MenuDriver.Open("LIGHT TEST");
        Assert.Equal("ALL INSERTS ON", MenuDriver.Shown("item_label_145"));
        int mark = Machine.Sent.Count;
        MenuDriver.Press("startButton");
        Assert.True(Machine.SentSince(mark, 0xAE, 0xC0));                // all inserts red
        MenuDriver.Press("rightFlipper", 2);
        MenuDriver.Press("startButton");
        Assert.StartsWith("INSERT TEST", MenuDriver.Shown("item_label_145"));
        mark = Machine.Sent.Count;
        MenuDriver.Press("rightFlipper");
        Assert.True(Machine.SentSince(mark, 0xC7, 16));                  // the next insert lights
        Assert.EndsWith("# 16", MenuDriver.Shown("item_type_145"));
        MenuDriver.Press("backButton", "leftFlipper", "leftFlipper");
        Assert.Equal("ALL INSERTS ON", MenuDriver.Shown("item_label_145"));
        MenuDriver.Leave();
        Assert.False(game.menuActive);
    }

    [Fact]
    public void AuditsShowAndExport()
    {
        game.game_audits.games_played.value = 5;
        game.game_audits.total_seconds_played.value = 3725;
        MenuDriver.UsbIn();
        try
        {
            MenuDriver.Open("AUDITS");
            MenuDriver.Press("rightFlipper", 2);
            // 3725 s is 1 h, 2 min and 5 s.
            Assert.Equal("TOTAL PLAY TIME = 1:02:05", MenuDriver.Row);
            Assert.Equal("EXPORT TO USB", MenuDriver.Shown("context_start"));
            MenuDriver.Press("startButton");
            // The export is named with the local date, so the test reads the file dated today.
            string csv = File.ReadAllText("/game/media/TCM_audit_" + DateTime.Now.ToString("MM-dd-yy") + ".csv");
            Assert.Contains("GAMES PLAYED,5", csv);
            MenuDriver.Leave();
            Assert.False(game.menuActive);
        }
        finally
        {
            MenuDriver.UsbOut();
        }
    }

    [Fact]
    public void SwitchReportsListAndSort()
    {
        switch_log_structure orbit = SwitchConfig.switchData.First(d => d.switchName == "left_orbit");
        int rising = orbit.risingEdges;
        // The count is raised high so the switch sorts first by rising edges. switchData is
        // static, so the count is restored in the finally.
        orbit.risingEdges = 99999;
        try
        {
            MenuDriver.Open("SWITCH REPORTS");
            Assert.Equal("TROUGH7", MenuDriver.Shown("1_name_180 0"));        // by switch index
            MenuDriver.Press("startButton", "startButton");
            Assert.Equal("RISING HIGH", MenuDriver.Shown("sort_byB"));
            Assert.Equal("OUTER ORBIT LEFT", MenuDriver.Shown("1_name_180 0"));
            Assert.Equal("99999", MenuDriver.Shown("2_name_180 0"));
            MenuDriver.Press("rightFlipper");
            Assert.Equal("OUTER ORBIT LEFT", MenuDriver.Shown("1_name_180 0"));   // the old row stays
            MenuDriver.Leave();
            Assert.False(game.menuActive);
        }
        finally
        {
            orbit.risingEdges = rising;
        }
    }

    [Fact]
    public void BurnInCyclesCoilsAndServos()
    {
        MenuDriver.Open("BURN-IN TESTS");
        Assert.Equal("ALL", MenuDriver.Shown("currentTestItem"));
        MenuDriver.Press("rightFlipper");
        Assert.Equal("COILS", MenuDriver.Shown("currentTestItem"));
        int mark = Machine.Sent.Count;
        MenuDriver.Press("startButton");
        Assert.Equal("COIL CYCLE TEST", MenuDriver.Shown("testName"));
        Machine.Run(3.5);
        Assert.Equal(3, Machine.Sent.Skip(mark).Where(f => f[1] == 0x85).Select(f => f[2]).Distinct().Count());
        MenuDriver.Press("backButton");                                 // stops the test
        Assert.Equal("SELECT TEST", MenuDriver.Shown("testName"));
        MenuDriver.Press("rightFlipper");
        mark = Machine.Sent.Count;
        MenuDriver.Press("startButton");
        Machine.Run(2.5);
        Assert.True(Machine.SentSince(mark, 0x99, 44, 47));              // indexer to its release angle
        Assert.True(Machine.SentSince(mark, 0x99, 44, 60));              // then ball 1
        MenuDriver.Press("startButton");
        MenuDriver.Leave();
        Assert.False(game.menuActive);
    }

    [Fact]
    public void AGameEndAddsToTheAudits()
    {
        Game_Audits a = game.game_audits;
        a.games_played.value = 2;
        a.total_seconds_played.value = 600;
        a.total_modes_started.value = 4;
        a.total_hook_multiballs_started.value = 10;
        game.addPlayer();
        game.addPlayer();
        game.secondsPerGame = 300;
        game.modesStartedThisGame = 2;
        game.machinemode.evt_game_ending();
        // Events queued by the game ending are dropped before the reset, so none fires later into
        // another test.
        game.removeAllEvents();
        game.reset(true);
        // Each player counts as a game: 2 + 2 = 4. Seconds are added once per game end: 600 + 300
        // = 900, and 900 / 4 = 225.
        Assert.Equal(4, (int)a.games_played.value);
        Assert.Equal(900, (int)a.total_seconds_played.value);
        Assert.Equal(225, (int)a.average_game_length.value);
        Assert.Equal(1, (int)a.average_modes_started.value);               // 6 modes / 4 games
        Assert.Equal(2, (int)a.average_hook_multiballs_started.value);     // 10 / 4
    }

    // UTILITIES: flippers to the row, start to select, start again to confirm
    static void Utility(int row)
    {
        MenuDriver.Press("rightFlipper", row);
        MenuDriver.Press("startButton", "startButton");
    }

    [Fact]
    public void UtilitiesReadExportAndClearTheErrorLog()
    {
        game.errorLogger("TEST FAULT 42");
        game.errorLogger("TEST CRITICAL 7", true);
        MenuDriver.UsbIn();
        try
        {
            Machine.Tap("menuButton");
            Assert.Equal("ERRORS LOGGED - SEE ULTILITIES/READ ERROR LOG", MenuDriver.Shown("menu_title_error"));
            MenuDriver.Open("UTILITIES");
            Utility(2);                                                  // READ ERROR LOG, jump to the end
            Assert.Equal("ERROR LOG", MenuDriver.Shown("menu_title"));
            Assert.EndsWith("TEST FAULT 42", MenuDriver.Shown("logline_0"));
            MenuDriver.Press("backButton");
            Utility(1);                                                  // EXPORT ERROR LOG TO USB
            string date = DateTime.Now.ToString("MM-dd-yy");
            Assert.Contains("TEST FAULT 42", File.ReadAllText("/game/media/TCM_ERROR_" + date + ".txt"));
            Assert.Contains("TEST CRITICAL 7", File.ReadAllText("/game/media/TCM_CRITICAL_ERROR_" + date + ".txt"));
            Utility(1);                                                  // CLEAR ERROR LOG & CREDIT DOT
            Assert.Equal("DONE", MenuDriver.Shown("iAmError"));
            Assert.False(File.Exists("/game/audits/error_log_TCM.txt"));
            Assert.False(File.Exists("/game/audits/critical_error_log_TCM.txt"));
            Assert.False(game.creditDotFlag);
            MenuDriver.Leave();
        }
        finally
        {
            MenuDriver.UsbOut();
        }
    }

    [Fact]
    public void UtilitiesExportAndImportSettingsAndExportSwitchReports()
    {
        game.gameplay_settings.balls_per_game.which = 5;
        game.machine_pricing.free_play.which = 1;
        MenuDriver.UsbIn();
        try
        {
            MenuDriver.Open("UTILITIES");
            Utility(5);                                                  // EXPORT GAME SETTINGS TO USB
            Assert.Equal("DONE", MenuDriver.Shown("iAmError"));
            Assert.Equal(5, (int)JObject.Parse(File.ReadAllText("/game/media/TCM/_gameplay_settings.json"))["balls_per_game"]);
            game.gameplay_settings.balls_per_game.which = 2;
            game.machine_pricing.free_play.which = 0;
            Utility(1);                                                  // IMPORT GAME SETTINGS FROM USB
            Assert.Equal("DONE", MenuDriver.Shown("iAmError"));
            Assert.Equal(5, game.balls_per_game);
            Assert.True(game.freeplay);
            Assert.Equal(5, Reloaded(game.gameplay_settings).balls_per_game.value);
            Assert.Equal(true, Reloaded(game.machine_pricing).free_play.value);
            Utility(1);                                                  // EXPORT SWITCH REPORTS TO USB
            string csv = File.ReadAllText("/game/media/TCM_switch_reports_" + DateTime.Now.ToString("MM-dd-yy") + ".csv");
            Assert.StartsWith("INDEX,NAME,RISING", csv);
            Assert.Contains("25,OUTER ORBIT LEFT,", csv);
            MenuDriver.Leave();
        }
        finally
        {
            MenuDriver.UsbOut();
        }
    }

    [Fact]
    public void UtilitiesResetScoresAuditsReportsAndSettings()
    {
        highscoreHandler.top_scores[0].theName = "XXX";
        game.game_audits.games_played.value = 7;
        SwitchConfig.switchData[0].risingEdges = 5;
        game.gameplay_settings.balls_per_game.which = 5;
        game.gameplay_settings.Save("", "game_settings");
        game.errorLogger("OLD FAULT");
        MenuDriver.Open("UTILITIES");
        Utility(8);                                                      // RESET HIGH SCORES
        Assert.Equal("ZEB", highscoreHandler.top_scores[0].theName);
        Assert.Contains("ZEB", File.ReadAllText("/game/audits/highscores.tcm"));
        Utility(1);                                                      // CLEAR AUDITS
        Assert.Equal(0, (int)game.game_audits.games_played.value);
        Assert.Equal(0, (int)Reloaded(game.game_audits, "audits").games_played.value);
        Utility(1);                                                      // CLEAR SWITCH REPORTS
        Assert.Equal(0, SwitchConfig.switchData[0].risingEdges);
        SwitchConfig.switchData[0].risingEdges = 6;                      // counted again, cleared again
        // Start twice without moving repeats the same utility.
        MenuDriver.Press("startButton", "startButton");
        Assert.Equal(0, SwitchConfig.switchData[0].risingEdges);
        Assert.Contains("\"risingEdges\": 0", File.ReadAllText("/game/audits/_switch_reports.json"));
        Utility(1);                                                      // RESET INTERNAL TIMING DATA
        Assert.Equal("DONE", MenuDriver.Shown("iAmError"));
        Utility(1);                                                      // RESET DEFAULT GAME SETTINGS
        Assert.Equal(3, game.balls_per_game);
        Assert.Equal(3, Reloaded(game.gameplay_settings).balls_per_game.value);
        Utility(1);                                                      // RESET ALL AND CLEAN FOLDERS
        Assert.Equal("DONE", MenuDriver.Shown("iAmError"));
        Assert.False(File.Exists("/game/audits/error_log_TCM.txt"));
        Assert.True(File.Exists("/game/audits/highscores.tcm"));
        Assert.True(File.Exists("/game/settings/_gameplay_settings.json"));
        MenuDriver.Leave();
        Assert.False(game.menuActive);
    }

    [Fact]
    public void UtilitiesUpdateFromUsbRevertAndExportLogs()
    {
        MenuDriver.UsbIn();
        try
        {
            // Builds a gzip tar with one uptest folder holding main.x86_64, next to the marker
            // files that the update and the revert remove.
            MenuDriver.Sh("mkdir -p /game/media/pkg/uptest && touch /game/media/pkg/uptest/main.x86_64"
                + " && tar -czf /game/media/tcm-1_01.pkg -C /game/media/pkg uptest && rm -r /game/media/pkg"
                + " && touch /game/code/uptest/.update_file /game/code/uptest/.backup_file");
            MenuDriver.Open("UTILITIES");
            MenuDriver.Press("rightFlipper", 14);
            MenuDriver.Press("startButton", "startButton");              // EXPORT UNITY LOGS TO USB
            Assert.Equal("DONE", MenuDriver.Shown("iAmError"));
            Assert.NotEmpty(Directory.GetFiles(Directory.GetDirectories("/game/media", "TCM_UNITY_LOGS_*").Single()));
            MenuDriver.Press("leftFlipper", 14);
            MenuDriver.Press("startButton");
            Assert.Equal("tcm-1_01.pkg file", MenuDriver.Shown("item_value_145"));
            MenuDriver.Press("startButton");                             // UPDATE SOFTWARE FROM USB
            Assert.Equal("LOADING NEW CODE FROM USB", MenuDriver.Shown("menu_message1"));
            Machine.Run(3);
            Assert.Equal("LOAD COMPLETE", MenuDriver.Shown("menu_message1"));
            Assert.True(File.Exists("/game/update/uptest/main.x86_64"));
            Assert.False(File.Exists("/game/code/uptest/.update_file"));
            Machine.Run(2.5);
            Assert.True(game.machinemode.game_updating);
            MenuDriver.Press("backButton", "backButton");
            MenuDriver.Open("UTILITIES");
            Utility(1);                                                  // REVERT TO LOCAL BACKUP
            Assert.False(File.Exists("/game/code/uptest/.backup_file"));
            Assert.Equal("RESTART GAME NOW", MenuDriver.Shown("menu_message1"));
        }
        finally
        {
            // The update sets this flag and it would carry into later tests.
            game.machinemode.game_updating = false;
            MenuDriver.UsbOut();
        }
    }
}

public class SettingsFileTests
{
    // every setting a step off its default, saved, then read as the next start reads it
    [Fact]
    public void SaveThenLoadKeepsEveryChoiceAndItsType()
    {
        settings_base[] all = { new gameplay_Settings(), new price_replay_Settings(), new Coil_Settings(), new Servo_Settings(), new AV_Settings(), new Game_Audits("_test_audits.json") };
        foreach (settings_base settings in all)
        {
            System.Reflection.FieldInfo[] fields = settings.GetType().GetFields().Where(f => f.FieldType == typeof(setting_options)).ToArray();
            foreach (System.Reflection.FieldInfo f in fields)
            {
                ((setting_options)f.GetValue(settings)).inc(true);
            }
            settings.Save("media", "game_settings");
            settings_base loaded = (settings_base)settings.Load("media", "game_settings");
            foreach (System.Reflection.FieldInfo f in fields)
            {
                object saved = ((setting_options)f.GetValue(settings)).value;
                object back = ((setting_options)f.GetValue(loaded)).value;
                // The value and its runtime type must both come back. A JSON round trip can read a
                // whole number back as another integer type, and it would then fail the typed
                // comparisons the game makes.
                Assert.True(saved.Equals(back) && saved.GetType() == back.GetType(), settings.GetType() + "." + f.Name + ": " + saved + " read back as " + back);
            }
        }
        // Save("media", ...) writes under /game/media/TCM, so the test's files are removed there.
        foreach (string file in Directory.GetFiles("/game/media/TCM", "_*.json"))
        {
            File.Delete(file);
        }
    }
}
