/*
 * Builds the table of 96 input switches (numbers 0 to 95) and keeps lookups between switch names,
 * numbers, labels and reverse flags, plus per-switch and per-timer audit records stored as JSON.
 * initializeSwitches2024production must run first. It stores the controller, creates reverseState,
 * registers every switch through createSwitch, then merges the saved switch and timing reports
 * into switchData and timingData and indexes the timers in timingLogDic. createSwitch chooses its
 * path from pinAPI.getIOSystemName and passes ramp, debounce and inversion to Prinodex or Warden.
 * Later, updateCounts folds the last game's edge counts into switchData, and the Save methods
 * overwrite the JSON files.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using System.Linq; // Required for the 'Any' method

public static class SwitchConfig
{
    /// <summary>
    /// Keyed by switch name, holding the number, ramp, debounce and reverse flag given at
    /// registration.
    /// </summary>
    public static Dictionary<string, switchDefine> switches = new Dictionary<string, switchDefine>();
    /// <summary>
    /// Number-to-name and name-to-number lookups. Dictionary.Add throws on a repeat, so each name
    /// and each number can be registered only once.
    /// </summary>
    public static Dictionary<int, string> switchNumKey = new Dictionary<int, string>();
    public static Dictionary<string, int> switchKeyNum = new Dictionary<string, int>();
    /// <summary>
    /// Read by switch number in getState and sw_reverse, although entries are only appended. Index
    /// equals number only because switches are registered in ascending order from 0 with no gaps.
    /// </summary>
    public static ArrayList reverseState;
    /// <summary>
    /// Under both createSwitch paths the label equals the key; only createSwitchOLD stores a
    /// separate label.
    /// </summary>
    public static Hashtable switch_labels = new Hashtable();
    /// <summary>
    /// Display names, filled only on the "warden" path.
    /// </summary>
    public static Hashtable switch_visible_label = new Hashtable();
    /// <summary>
    /// A fresh zeroed entry per real switch, filled only on the "warden" path and not merged with
    /// the saved report.
    /// </summary>
    public static List<switch_log_structure> switch_base_copy = new List<switch_log_structure>();
    /// <summary>
    /// One entry per real switch, in ascending switch number order. updateCounts depends on that
    /// order, and after initialization this list is the merged result of the saved file.
    /// </summary>
    public static List<switch_log_structure> switchData = new List<switch_log_structure>();
    public static List<timing_log_structure> timingData = new List<timing_log_structure>();

    /// <summary>
    /// Built once, at the end of initialization, from timingData. clearTimingData does not rebuild
    /// it.
    /// </summary>
    public static Dictionary<string, timing_log_structure> timingLogDic = new Dictionary<string, timing_log_structure>();

    public static pinballController game;


    /// <summary>
    /// Resets the timing list to eight default timers, which excludes the three vuk-lock defaults,
    /// and immediately overwrites the timing report file.
    /// </summary>
    public static void clearTimingData()
    {
        timingData.Clear();
        timingData.Add(new timing_log_structure("left_ramp-divert_grinder", 35));
        timingData.Add(new timing_log_structure("left_ramp-left_inlane", 55));
        timingData.Add(new timing_log_structure("orbit_left-right", 36));
        timingData.Add(new timing_log_structure("orbit_right-left", 36));
        timingData.Add(new timing_log_structure("loop_left-right", 22));
        timingData.Add(new timing_log_structure("loop_right-left", 38));
        timingData.Add(new timing_log_structure("right_ramp2-leftOrbit", 33));
        timingData.Add(new timing_log_structure("right_ramp1-rollover", 62));

        SaveTimerData();
    }

    /// <summary>
    /// Must run before any lookup here. It registers all switches, then loads or creates the switch
    /// report, then loads or creates the timing report, then indexes the timers.
    /// </summary>
    public static void initializeSwitches2024production(pinballController gameLink)
    {
        game = gameLink;
        // Created before the first createSwitch call because createSwitch appends to it.
        reverseState = new ArrayList();

        // num    key                            ramp,debounce,reverse
        createSwitch("_no_switch_0", (byte)0, 10, 200, false, "*"); // filler switch for no number 0

        // Arguments are key, number, ramp, debounce, reverse flag and display name. "*" lets the
        // "warden" path derive the display name from the key.
        createSwitch("trough7", (byte)1, 5, 50, true, "*");
        createSwitch("trough6", (byte)2, 5, 50, true, "*");
        createSwitch("trough5", (byte)3, 5, 50, true, "*");
        createSwitch("trough4", (byte)4, 5, 50, true, "*");
        createSwitch("trough3", (byte)5, 5, 50, true, "*");
        createSwitch("trough2", (byte)6, 5, 50, true, "*");
        createSwitch("shooter", (byte)7, 50, 500, true, "*");
        createSwitch("freeze_target_top", (byte)8, 2, 200, true, "STAND UP BANK TOP");
        createSwitch("right_trap_ball", (byte)9, 5, 100, true, "POST LOCK");
        createSwitch("freeze_target_bottom", (byte)10, 2, 200, true, "STAND UP BANK BOTTOM");
        createSwitch("freeze_target_middle", (byte)11, 2, 200, true, "STAND UP BANK MIDDLE");
        createSwitch("sling_right_switch", (byte)12, 5, 200, true, "RIGHT SLING");
        createSwitch("right_eos", (byte)13, 0, 0, true, "LOWER RIGHT FLIPPER EOS");
        createSwitch("right_inlane", (byte)14, 5, 300, true, "RIGHT INLANE");
        createSwitch("right_outlane", (byte)15, 5, 300, true, "RIGHT OUTLANE");
        createSwitch("left_middle_scoop", (byte)16, 50, 250, true, "MIDDLE SCOOP");
        createSwitch("left_sneakback", (byte)17, 5, 100, true, "LEFT SNEAK");
        createSwitch("left_spinner", (byte)18, 5, 50, true, "SPINNER");
        createSwitch("left_front_scoop", (byte)19, 5, 500, true, "*");
        createSwitch("sling_left_switch", (byte)20, 5, 200, true, "LEFT SLING");
        createSwitch("left_eos", (byte)21, 0, 0, true, "LOWER LEFT EOS");
        createSwitch("left_inlane", (byte)22, 5, 300, true, "LEFT INLANE");
        createSwitch("left_outlane", (byte)23, 5, 300, true, "LEFT OUTLANE");
        createSwitch("rear_door_scoop", (byte)24, 50, 500, true, "DOOR SCOOP");
        createSwitch("left_orbit", (byte)25, 5, 100, true, "OUTER ORBIT LEFT");
        createSwitch("back_left_standup", (byte)26, 5, 100, true, "BACK LEFT STANDUP");
        createSwitch("upper_left_eos", (byte)27, 0, 0, true, "UPPER LEFT FLIPPER EOS");
        createSwitch("standup_Q", (byte)28, 2, 200, true, "MIDDLE SCOOP STANDUP BOTTOM");
        createSwitch("drop_target", (byte)29, 5, 100, true, "*");
        createSwitch("standup_B", (byte)30, 2, 200, true, "MIDDLE SCOOP STANDUP TOP");
        createSwitch("_no_switch_31", (byte)31, 2, 200, true, "*");
        createSwitch("back_right_VUK", (byte)32, 5, 250, true, "VUK");
        createSwitch("right_orbit", (byte)33, 2, 200, true, "OUTER ORBIT RIGHT");
        createSwitch("back_right_standup", (byte)34, 5, 100, true, "BACK RIGHT STANDUP");
        createSwitch("upper_right_eos", (byte)35, 0, 0, true, "UPPER RIGHT FLIPPER EOS");
        createSwitch("captive_ball_rollover", (byte)36, 100, 500, true, "CAPTIVE BALL");
        createSwitch("_no_switch_37", (byte)37, 2, 200, true, "*");
        createSwitch("_no_switch_38", (byte)38, 2, 200, true, "*");
        createSwitch("_no_switch_39", (byte)39, 2, 200, true, "*");

        // From here on the reverse flag is false for the optical and lock switches in this block.
        createSwitch("right_trap_ball_preload", (byte)40, 2, 200, false, "POST LOCK STACK");
        createSwitch("right_ramp_1", (byte)41, 2, 200, false, "UPPER RIGHT RAMP MADE");
        createSwitch("left_middle_scoop_entry", (byte)42, 2, 200, false, "MIDDLE SCOOP ENTRY");
        createSwitch("diverter_down", (byte)43, 2, 200, false, "ORBIT DIVERTER DETECT");
        createSwitch("_no_switch_44", (byte)44, 2, 200, false, "*");
        createSwitch("left_ramp_2", (byte)45, 2, 200, false, "LOWER LEFT RAMP MADE");
        createSwitch("left_ramp_1", (byte)46, 2, 200, false, "UPPER LEFT RAMP MADE");
        createSwitch("grind_exit", (byte)47, 2, 200, false, "CORKSCREW EXIT");
        createSwitch("troughjam", (byte)48, 5, 50, false, "*");
        createSwitch("trough1", (byte)49, 5, 50, false, "*");
        createSwitch("right_loop", (byte)50, 2, 200, false, "INNER ORBIT RIGHT"); // make sure this is IN BEFORE upper right ramp made
        createSwitch("door_opto", (byte)51, 2, 200, false, "DOOR ENTRY");
        createSwitch("right_ramp_2", (byte)52, 2, 200, false, "LOWER RIGHT RAMP MADE");
        createSwitch("grinder_loaded", (byte)53, 100, 500, false, "CORKSCREW DIVERTER");
        createSwitch("left_loop", (byte)54, 2, 200, false, "INNER ORBIT LEFT"); // make sure this is IN BEFORE upper left ramp made
        createSwitch("magnet_check", (byte)55, 2, 200, false, "MAGNET");
        createSwitch("_no_switch_56", (byte)56, 5, 100, true, "*");
        createSwitch("_no_switch_57", (byte)57, 5, 100, true, "*");
        createSwitch("_no_switch_58", (byte)58, 5, 100, true, "*");


        createSwitch("leatherface_home", (byte)59, 5, 100, true, "SPINNING TOY HOME");
        createSwitch("VUK_good", (byte)60, 5, 100, true, "LOCK ENTER");
        createSwitch("hook_3", (byte)61, 50, 500, true, "LOCK RIGHT");
        createSwitch("hook_2", (byte)62, 50, 500, true, "LOCK CENTER");
        createSwitch("hook_1", (byte)63, 50, 500, true, "LOCK LEFT");
        createSwitch("_no_switch_64", (byte)64, 5, 100, false, "*");


        //								switch 		ramp  debounce reverse
        createSwitch("_no_switch_65", (byte)65, 5, 100, false, "*");
        createSwitch("_no_switch_66", (byte)66, 5, 100, false, "*");
        createSwitch("_no_switch_67", (byte)67, 5, 100, false, "*");
        createSwitch("_no_switch_68", (byte)68, 5, 100, false, "*");
        createSwitch("_no_switch_69", (byte)69, 5, 100, false, "*");
        createSwitch("_no_switch_70", (byte)70, 5, 100, false, "*");
        createSwitch("_no_switch_71", (byte)71, 5, 100, false, "*");
        createSwitch("_no_switch_72", (byte)72, 5, 100, false, "*");
        createSwitch("_no_switch_73", (byte)73, 5, 100, false, "*");
        createSwitch("_no_switch_74", (byte)74, 5, 100, false, "*");
        createSwitch("_no_switch_75", (byte)75, 5, 100, false, "*");
        createSwitch("_no_switch_76", (byte)76, 5, 100, false, "*");
        createSwitch("_no_switch_77", (byte)77, 5, 100, false, "*");
        createSwitch("_no_switch_78", (byte)78, 5, 100, false, "*");
        createSwitch("_no_switch_79", (byte)79, 5, 100, false, "*");


        createSwitch("rightFlipper", (byte)80, 20, 25, true, "LOWER RIGHT FLIPPER BUTTON");
        createSwitch("actionButton", (byte)81, 10, 250, true, "ACTION BUTTON");
        createSwitch("rightUpperFlipper", (byte)82, 20, 25, true, "UPPER RIGHT FLIPPER BUTTON");
        createSwitch("leftUpperFlipper", (byte)83, 20, 25, true, "UPPER LEFT FLIPPER BUTTON");
        // On the "warden" path the 2000 debounce is capped to 255 before it reaches the board.
        createSwitch("tilt", (byte)84, 3, 2000, true, "*");
        createSwitch("launchbutton", (byte)85, 25, 250, true, "*");
        createSwitch("leftFlipper", (byte)86, 20, 25, true, "LOWER LEFT FLIPPER BUTTON");
        createSwitch("startButton", (byte)87, 5, 250, true, "*");
        createSwitch("_no_switch_88", (byte)88, 2, 250, true, "*");
        createSwitch("_no_switch_89", (byte)89, 2, 250, true, "*");
        createSwitch("coin", (byte)90, 5, 10, true, "*");
        createSwitch("menuButton", (byte)91, 5, 100, true, "*");
        createSwitch("volumeUp", (byte)92, 5, 100, true, "*");
        createSwitch("volumeDown", (byte)93, 5, 100, true, "*");
        createSwitch("backButton", (byte)94, 5, 100, true, "*");
        createSwitch("right_select", (byte)95, 5, 25, true, "*");




        // The report location depends only on the OS: Linux uses the game folder, anything else
        // the Windows folder.
        string switchReportPath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            switchReportPath = "/game/audits/_switch_reports.json";
        }
        else
        {
            switchReportPath = "c:\\TCM_game\\audits\\_switch_reports.json";
        }

        try
        {
            // Any failure in this block, such as a missing file or bad JSON, drops to the catch,
            // which keeps the freshly built switchData.
            string jsonString = File.ReadAllText(switchReportPath);
            List<switch_log_structure> loadedSwitchData = JsonConvert.DeserializeObject<List<switch_log_structure>>(jsonString);
            // Entries are matched by position, not key. With 50 saved entries and 52 registered
            // switches, Skip(50) appends the last two fresh entries. With 52 or more saved,
            // nothing is appended.
            loadedSwitchData.AddRange(switchData.Skip(loadedSwitchData.Count));
            switchData.Clear();
            switchData = loadedSwitchData;
            Debug.Log("Switch reports json loaded");
        }
        catch (Exception ex)
        {
            // Writes the fresh list as the new file. The write happens inside the catch, so a
            // write failure escapes this method.
            Debug.Log(ex + ": Switch reports file not found. Creating default file");
            SaveSwitchData();
        }


        // Eleven default timers. They seed a new file and also fill in any timer names missing
        // from a saved one.
        List<timing_log_structure> timerDefaults = new List<timing_log_structure>();
        timerDefaults.Add(new timing_log_structure("left_ramp-divert_grinder", 35));
        timerDefaults.Add(new timing_log_structure("left_ramp-left_inlane", 55));
        timerDefaults.Add(new timing_log_structure("orbit_left-right", 36));
        timerDefaults.Add(new timing_log_structure("orbit_right-left", 36));
        timerDefaults.Add(new timing_log_structure("loop_left-right", 22));
        timerDefaults.Add(new timing_log_structure("loop_right-left", 38));
        timerDefaults.Add(new timing_log_structure("right_ramp2-leftOrbit", 33));
        timerDefaults.Add(new timing_log_structure("right_ramp1-rollover", 62));
        timerDefaults.Add(new timing_log_structure("vuk-lock_1", 30));
        timerDefaults.Add(new timing_log_structure("vuk-lock_2", 30));
        timerDefaults.Add(new timing_log_structure("vuk-lock_3", 30));

        string timingReportPath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            timingReportPath = "/game/audits/_timing_reports.json";
        }
        else
        {
            timingReportPath = "c:\\TCM_game\\audits\\_timing_reports.json";
        }

        try
        {
            List<timing_log_structure> loadedTimingData = JsonConvert.DeserializeObject<List<timing_log_structure>>(File.ReadAllText(timingReportPath));
            foreach (var entry in loadedTimingData)
            {
                // Saved entries go in first. timingData is still empty here unless clearTimingData
                // ran earlier.
                timingData.Add(entry);
            }

            foreach (var log in timerDefaults)
            {
                // Matched by name. A saved file lacking "vuk-lock_3" gets that default with value
                // 30 appended after the saved entries.
                if (!timingData.Any(entry => entry.timerName == log.timerName))
                {
                    timingData.Add(log);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex + ": Timing reports file not found. Creating default file");
            // The default list object itself becomes timingData.
            timingData = timerDefaults; // Initialize with default data
            SaveTimerData();            // Save the default data
        }

        foreach (timing_log_structure log in timingData)
        {

            // Dictionary.Add throws on a repeated timer name. This loop is outside any try, so a
            // saved file naming a timer twice makes initialization throw here.
            timingLogDic.Add(log.timerName, log);
        }

    }



    /// <summary>
    /// Throws KeyNotFoundException for a timer name that was not present at initialization.
    /// </summary>
    public static timing_log_structure getReference(string key)
    {
        return timingLogDic[key];
    }

    /// <summary>
    /// Registers one switch in every lookup table and configures the board. Any IO system name
    /// other than "pinotaur" or "warden" registers nothing. A repeated key or number throws on the
    /// first Add.
    /// </summary>
    public static void createSwitch(string key, byte num, int ramp = 10, int debounce = 200, bool isReversed = false, string visualName = "*")
    {
        string mac = pinAPI.getIOSystemName();

        switch (mac)
        {
            // The reverse flag is stored in reverseState, switchDefine and Prinodex.isReversed, so
            // later reads through sw_reverse flip the state in software.
            case "pinotaur":
                // old
                switch_labels.Add(key, key);
                SwitchConfig.reverseState.Add(isReversed);
                switchKeyNum.Add(key, (int)num);
                switchNumKey.Add((int)num, key);
                SwitchConfig.switches.Add(key, new switchDefine(num, ramp, debounce, isReversed));

                Prinodex.setRamp(num, ramp);
                Prinodex.setDebounce(num, debounce);
                Prinodex.get_switch_state(num);
                Prinodex.isReversed[(int)num] = isReversed;

                // Filler keys containing "_no_switch_" get no audit entry and are marked as
                // absent.
                if (!key.Contains("_no_switch_"))
                {
                    switchData.Add(new switch_log_structure(key, num));
                    Prinodex.switchExists[(int)num] = true;
                }
                else
                {
                    Prinodex.switchExists[(int)num] = false;
                }

                break;

            // Inversion is handed to Warden.invert_switch, so the reverse flags kept here are
            // false and getState and sw_reverse do not flip the state a second time.
            case "warden":
                // new
                if (visualName == "*")
                {
                    // Example: "left_front_scoop" becomes "LEFT FRONT SCOOP".
                    visualName = key.ToUpper().Replace('_', ' ');
                }

                switch_visible_label.Add(key, visualName);
                switch_labels.Add(key, key);
                SwitchConfig.reverseState.Add(false);
                switchKeyNum.Add(key, (int)num);
                switchNumKey.Add((int)num, key);
                // The switchDefine keeps the unclamped debounce because the cap below is applied
                // after it is created.
                SwitchConfig.switches.Add(key, new switchDefine(num, ramp, debounce, false));

                // The value is then cast to byte, so it is capped first. For example, 500 becomes
                // 255 rather than wrapping to 244.
                if (debounce > 255) { debounce = 255; } // something wrong with warden and debounce higher than 255

                Warden.invert_switch(num, isReversed);
                Warden.set_switch_debounce(num, (byte)debounce);
                Warden.get_switch_state(num);
                if (!key.Contains("_no_switch_"))
                {
                    switchData.Add(new switch_log_structure(key, num));
                    // The base copy grows in step with switchData, with one entry per real switch.
                    switch_base_copy.Add(new switch_log_structure(key, num));
                    Warden.switchExists[(int)num] = true;
                }
                else
                {
                    Warden.switchExists[(int)num] = false;
                }

                break;
        } // end of switch statement
    } // end of method

    /// <summary>
    /// Adds the last game's rising and falling edge counts to the audit records, then clears the
    /// counters so the next call sees only the next game.
    /// </summary>
    public static void updateCounts()
    {
        int impCount = 0;
        // Scans all 96 switch numbers, including fillers.
        for (byte i = 0; i < 96; i++)
        {
            (bool passFail, int risingCount, int fallingCount) = pinAPI.getLastGameSwitchEdges(i);
            // impCount advances only for numbers that pass, so the n-th passing switch updates the
            // n-th switchData entry. This relies on the passing switches being the real ones in
            // the same ascending order createSwitch used.
            if (passFail == true)
            {
                switchData[impCount].totalGames += 1; // add one game to the overall total
                switchData[impCount].lastGame = risingCount;
                switchData[impCount].risingEdges += risingCount;
                switchData[impCount].fallingEdges += fallingCount;
                // Example: after 4 games with 410 rising and 405 falling edges, edgeDelta is 5 and
                // gameAverage is 410 / 4 = 102, because the division is integer.
                switchData[impCount].edgeDelta = switchData[impCount].risingEdges - switchData[impCount].fallingEdges;
                switchData[impCount].gameAverage = switchData[impCount].risingEdges / switchData[impCount].totalGames;

                impCount += 1;
            }
        }
        pinAPI.resetSwitchCounters();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a number that was never registered.
    /// </summary>
    public static string getSwitchName(byte num)
    {
        return switchNumKey[num];
    }

    /// <summary>
    /// An unknown name returns 0, the number of "_no_switch_0", so callers cannot tell a missing
    /// name from switch 0.
    /// </summary>
    public static byte getSwitchNumber(string name)
    {
        byte num = 0;
        try
        {
            num = (byte)switchKeyNum[name];
        }
        catch (Exception)
        {
            // switch is missing. Return 0
        }

        return num;
    }

    /// <summary>
    /// Returns the switch label and "ACTIVE" or "INACTIVE" from Warden.keystates. In the normal
    /// branch any non-zero code reads as active. In the reversed branch only code 1 reads as
    /// inactive, so code 2 reads ACTIVE either way.
    /// </summary>
    public static (string, string) getState(byte which)
    {
        string switchName = getSwitchName(which);
        string label = (string)switch_labels[switchName];
        int stateCode = Warden.keystates[which];
        string state = "";

        // Names containing "bank_" are never flipped, whatever their reverse flag.
        if ((bool)reverseState[which] && (!switchName.Contains("bank_")))
        {
            // switch logic is flipped. Reverse the from 0/1 to 1/0
            if (stateCode == 1)
            {
                state = "INACTIVE"; // it was 0 but should be 1
            }
            else
            {
                state = "ACTIVE"; // it was 1 but should be 0
            }
        }
        else
        {
            if (stateCode == 0)
            {
                state = "INACTIVE";
            }
            else
            {
                state = "ACTIVE";
            }
        }

        return (label, state);
    }


    /// <summary>
    /// Overwrites the whole switch report with indented JSON. No exception is caught, so a missing
    /// folder throws to the caller.
    /// </summary>
    public static void SaveSwitchData()
    {

        string loc;
        string json;
        json = JsonConvert.SerializeObject(switchData, Formatting.Indented);

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            loc = "/game/audits/_switch_reports.json";
            File.WriteAllText(loc, json);
        }
        else
        {
            loc = "c:\\TCM_game\\audits\\_switch_reports.json";
            File.WriteAllText(loc, json);
        }
    }
    /// <summary>
    /// Same as SaveSwitchData, but for timingData and the timing report.
    /// </summary>
    public static void SaveTimerData()
    {

        string loc;
        string json;
        json = JsonConvert.SerializeObject(timingData, Formatting.Indented);

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            loc = "/game/audits/_timing_reports.json";
            File.WriteAllText(loc, json);
        }
        else
        {
            loc = "c:\\TCM_game\\audits\\_timing_reports.json";
            File.WriteAllText(loc, json);
        }
    }

    /// <summary>
    /// Registers a switch on Prinodex only, with a separate label. It adds no audit entry and sets
    /// no existence flag.
    /// </summary>
    public static void createSwitchOLD(string key, string label, byte num, bool normally_off, bool resetsearch = true, int ramp = 10, int debounce = 200, bool isReversed = false)
    {
        switch_labels.Add(key, label);
        SwitchConfig.reverseState.Add(isReversed);
        switchKeyNum.Add(key, (int)num);
        switchNumKey.Add((int)num, key);
        SwitchConfig.switches.Add(key, new switchDefine(num, ramp, debounce, isReversed));

        Prinodex.setRamp(num, ramp);
        Prinodex.setDebounce(num, debounce);
        Prinodex.isReversed[(int)num] = isReversed;
    }

    /// <summary>
    /// Hashtable returns null for a missing key, so an unknown key yields null rather than
    /// throwing.
    /// </summary>
    public static string getLabel(string key)
    {
        return (string)switch_labels[key];
    }


    /// <summary>
    /// These pass straight to Prinodex, whichever IO system is in use.
    /// </summary>
    public static void setRamp(byte num, int ramp) { Prinodex.setRamp(num, ramp); }
    public static void setDebounce(byte num, int debounce) { Prinodex.setDebounce(num, debounce); }
    /// <summary>
    /// Linear scan over switchNumKey. Unlike getSwitchName, it returns "NONE" instead of throwing
    /// for an unknown number.
    /// </summary>
    public static string getSwitchObject(byte n)
    {
        foreach (KeyValuePair<int, string> pair in SwitchConfig.switchNumKey)
        {
            if (pair.Key == n)
            {
                return pair.Value;
            }
        }
        return "NONE";
    }
    /// <summary>
    /// Linear scan. Returns 0 for an unknown name, as getSwitchNumber does.
    /// </summary>
    public static int getSwitchNum(string whatName)
    {
        foreach (KeyValuePair<string, int> pair in SwitchConfig.switchKeyNum)
        {
            if (pair.Key == whatName)
            {
                return pair.Value;
            }
        }
        return 0;
    }
    /// <summary>
    /// Flips only 0 and 1, using the reverse flag stored at the switch's number; any other state
    /// value passes through unchanged.
    /// </summary>
    public static int sw_reverse(switchDefine sw, int state)
    {
        if ((bool)SwitchConfig.reverseState[sw.number])
        {
            if (state == 0) { return 1; }
            if (state == 1) { return 0; }
        }
        return state;
    }

    /// <summary>
    /// An unregistered number yields "NONE", and switches["NONE"] then throws KeyNotFoundException.
    /// </summary>
    public static int getState(byte n, byte state)
    {
        string switchName = SwitchConfig.getSwitchObject(n);
        return SwitchConfig.sw_reverse(SwitchConfig.switches[switchName], state);
    }
}
