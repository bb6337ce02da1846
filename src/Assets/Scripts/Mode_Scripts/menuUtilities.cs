/*
 * Runs the service menu's utilities page: a scrolling list of fifteen actions covering software
 * update from USB media, reverting to a backup, error log viewing, export and clearing, settings
 * import and export, switch report and Unity log export, and resets of scores, audits, switch
 * data, timing data and settings. The constructor checks the filesystem once for error logs, the
 * backup flag, USB media and update packages, and caches the results in fields that both drawing
 * and execution read. Button handlers run a two-stage flow: the first start press enters editing
 * (the confirm stage) and the second runs executeOption for the highlighted index. update_display
 * redraws the list, or hands over to drawErrorLog while the log is open. messenger puts a status
 * word into lastError for the next redraw and plays a success or failure sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;



/// <summary>
/// Menu mode whose selection state lives in index, isEditing, whichFile and errorLogLineIndex.
/// Every handler that changes state ends by calling update_display.
/// </summary>
public class menuUtilities : Mode
{
    public pinballController game;
    /// <summary>
    /// Position of the highlighted option. It selects the case in both executeOption and
    /// update_display, so it must match the order of the addOption calls.
    /// </summary>
    public int index;
    /// <summary>
    /// optionText, optionType and optionConfirm are parallel lists kept the same length by
    /// addOption; only optionText is read when drawing.
    /// </summary>
    public List<string> optionText;
    public List<int> optionType;
    public List<bool> optionConfirm;
    /// <summary>
    /// False while browsing the list. True after the first start press, when the highlighted option
    /// waits for confirmation, a package choice, or is showing the error log.
    /// </summary>
    public bool isEditing;
    /// <summary>
    /// Result of checkForUpdateMedia at construction. It gates update execution and package
    /// cycling.
    /// </summary>
    private bool updateFilesFound;
    /// <summary>
    /// Index into pkgFiles of the package picked with the flippers. It wraps in both directions.
    /// </summary>
    private int whichFile;
    /// <summary>
    /// Each entry holds the full path, the bare file name (the name is what gets handed to the
    /// controller) and a version number parsed from the name.
    /// </summary>
    private List<Tuple<string, string, float>> pkgFiles;
    /// <summary>
    /// First error log line drawn by drawErrorLog. It is kept between 0 and numLines-1 by the
    /// flipper handlers.
    /// </summary>
    private int errorLogLineIndex;
    /// <summary>
    /// Decides where the next start press jumps while the log is open: true jumps to the last line,
    /// false jumps back to the first.
    /// </summary>
    private bool jumpTo = true;
    private bool errorLogExists;
    private bool criticalErrorLogExists;
    private bool backupFileExists;
    /// <summary>
    /// Lets the first update_display skip empty_base_trashes; every later draw calls it.
    /// </summary>
    private bool firstDraw = true;
    private string[] errorLines;
    private int numLines;
    private string[] criticalErrorLines;
    /// <summary>
    /// Status text drawn at the top right. A single space shows nothing. Any flipper or a first
    /// start press clears it.
    /// </summary>
    private string lastError = " ";
    /// <summary>
    /// Once set, update_display returns at once. This keeps the update or revert message on screen
    /// for the rest of the mode's life.
    /// </summary>
    private bool displaySuppress;
    /// <summary>
    /// Recomputed on each list redraw. It is true when the highlighted option cannot run, and then
    /// start presses are ignored.
    /// </summary>
    private bool enterSupress;
    /// <summary>
    /// Checked only in the constructor, so media inserted after the menu opened is not seen until
    /// the mode is created again.
    /// </summary>
    private bool mediaInstalled;
    private string logFilePath = " ";
    private string criticalErrorLogPath = " ";


    /// <summary>
    /// pkgFiles is created before checkForUpdateMedia, which clears and fills it. loadErrorLog and
    /// checkCriticalErrorLog also set the paths that clearErrorLog deletes later.
    /// </summary>
    public menuUtilities(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuutilities", "system")
    {
        this.game = game;
        index = 0;
        optionText = new List<string>();
        optionType = new List<int>();
        optionConfirm = new List<bool>();
        isEditing = false;
        pkgFiles = new List<Tuple<string, string, float>>();
        errorLogExists = loadErrorLog();
        criticalErrorLogExists = checkCriticalErrorLog();
        backupFileExists = checkBackupFile();
        mediaInstalled = game.checkForUSBMediaMounted();
        updateFilesFound = checkForUpdateMedia();
    }

    /// <summary>
    /// Appends to all three parallel lists together so they stay the same length.
    /// </summary>
    public void addOption(string theText, int theType, bool confirm = false)
    {
        optionText.Add(theText);
        optionType.Add(theType);
        optionConfirm.Add(confirm);
    }

    /// <summary>
    /// The order of these calls fixes each option's index, 0 to 14. executeOption and
    /// update_display switch on the same numbers, so reordering or inserting an option means
    /// renumbering both switches.
    /// </summary>
    public override void mode_started()
    {
        addOption("UPDATE SOFTWARE FROM USB", 0);
        addOption("REVERT TO LOCAL BACKUP", 1);
        addOption("READ ERROR LOG", 2);
        addOption("EXPORT ERROR LOG TO USB", 3, true);
        addOption("CLEAR ERROR LOG & CREDIT DOT", 4, true);
        addOption("EXPORT GAME SETTINGS TO USB", 5, true);
        addOption("IMPORT GAME SETTINGS FROM USB", 6, true);
        addOption("EXPORT SWITCH REPORTS TO USB", 7, true);
        addOption("RESET HIGH SCORES", 8, true);
        addOption("CLEAR AUDITS", 9, true);
        addOption("CLEAR SWITCH REPORTS", 10, true);
        addOption("RESET INTERNAL TIMING DATA", 11, true);
        addOption("RESET DEFAULT GAME SETTINGS", 12, true);
        addOption("RESET ALL AND CLEAN FOLDERS", 13, true);
        addOption("EXPORT UNITY LOGS TO USB", 14, true);
        Game.display.videoBase("menu_BG");
        // First draw of the list, with index 0 highlighted and firstDraw still true.
        update_display();
    }


    /// <summary>
    /// Called on the second start press. Most branches set isEditing back to false so the cursor
    /// returns to browsing, and messenger leaves a status word for the redraw that follows.
    /// </summary>
    public void executeOption()
    {
        switch (index)
        {
            case 0:
                if (updateFilesFound == false)
                {
                    messenger("NO UPDATE FILES");
                    isEditing = false;
                    return;
                }
                // While a game is running nothing happens and isEditing stays true.
                if (!game.gameStarted)
                {
                    // Set before the message so that the update_display call made right after
                    // executeOption does not draw over it.
                    displaySuppress = true;
                    game.display.show_update_messages("LOADING NEW CODE FROM USB", " ");
                    // Only the chosen file name and a flag are handed to the controller; the
                    // update itself does not happen in this class.
                    game.updateFileName = pkgFiles[whichFile].Item2;
                    game.checkMediaFlag = true;
                }
                break;

            case 1:
                // backupFileExists comes from checkBackupFile at construction.
                if(backupFileExists)
                {
                    displaySuppress = true;
                    clearBackupFlag();
                }
                else
                {
                    messenger("NO BACKUP EXISTS");
                    isEditing = false;
                }
                break;

            case 2:
                if(errorLogExists)
                {
                    // The start button toggles between the first line and the last line. With 40
                    // lines, the first press sets the index to 39 and only that line is drawn. The
                    // next press returns to 0. isEditing stays true, so the log stays open.
                    if(!jumpTo)
                    {
                        errorLogLineIndex = 0;
                        jumpTo = true;
                        update_display();
                    }
                    else
                    {
                        errorLogLineIndex = numLines-1;
                        jumpTo = false;
                        update_display();
                    }
                }
                else
                {
                    messenger("NOTHING TO VIEW");
                    isEditing = false;
                }
                break;

            case 3:
                if(errorLogExists)
                {
                    errorLogToUSB();
                    isEditing = false;
                    update_display();
                }
                else
                {
                    messenger("NOTHING TO EXPORT");
                    isEditing = false;
                    update_display();
                }
                break;

            case 4:
                if(errorLogExists)
                {
                    // DONE appears only when every deletion succeeded. On failure, clearErrorLog
                    // has already set an error message.
                    if(clearErrorLog()) messenger("DONE", true);
                    isEditing = false;
                    update_display();
                }
                else
                {
                    messenger("NOTHING TO CLEAR");
                    isEditing = false;
                    update_display();
                }
                break;

            case 5:
                settingsToUSB();
                isEditing = false;
                update_display();
                break;

            case 6:
                settingsFromUSB();
                isEditing = false;
                update_display();
                break;

            case 7:
                switchReportsToUSB();
                isEditing = false;
                update_display();
                break;

            case 8:
                // Default scores are built first and then written.
                highscoreHandler.make_default_highscores();
                highscoreHandler.save_scores();
                isEditing = false;
                messenger("DONE", true);
                update_display();
                break;

            case 9:
                // Replaces the controller's audits object with a fresh instance built from the
                // audits file name and saves it.
                game.game_audits = new Game_Audits("_game_audits.json");
                game.game_audits.Save("", "audits");
                isEditing = false;
                messenger("DONE", true);
                update_display();
                break;
            case 10:
                // Rebuilds the switch list from switch_base_copy, keeping only each switch's name
                // and index. The index is cast to byte, so it must lie in 0 to 255 to carry over
                // unchanged.
                SwitchConfig.switchData.Clear();
                SwitchConfig.switchData.AddRange(SwitchConfig.switch_base_copy.Select(s => new switch_log_structure(s.switchName, (byte)s.switchIndex)));
                SwitchConfig.SaveSwitchData();
                isEditing = false;
                messenger("DONE", true);
                update_display();
                break;

            case 11:
                SwitchConfig.clearTimingData();
                isEditing = false;
                messenger("DONE", true);
                update_display();
                break;
            
            case 12:
                game.resetGameSettings();
                isEditing = false;
                messenger("DONE", true);
                update_display();
                break;

            case 13:
                // Folders are emptied first. The resets that follow repeat options 8 to 12 and run
                // after the erase, so whatever they write is not removed by it.
                eraseAllAuditSettingsFolders();
                highscoreHandler.make_default_highscores();
                highscoreHandler.save_scores();
                game.game_audits = new Game_Audits("_game_audits.json");
                game.game_audits.Save("", "audits");
                SwitchConfig.switchData.Clear();
                SwitchConfig.switchData.AddRange(SwitchConfig.switch_base_copy.Select(s => new switch_log_structure(s.switchName, (byte)s.switchIndex)));
                SwitchConfig.SaveSwitchData();
                SwitchConfig.clearTimingData();
                game.resetGameSettings();
                isEditing = false;
                messenger("DONE", true);
                update_display();
                break;

            case 14:
                bool didExport = exportLogFileToUSB();
                if (didExport) messenger("DONE", true);
                else messenger("FILE SAVE ERROR");
                isEditing = false;
                update_display();
                break;
            // Any index outside 0 to 14 does nothing.
            default:
                return;
        }
    }

    /// <summary>
    /// Writes the five settings objects using the "media" and "game_settings" arguments. Each
    /// object's Save decides the actual file.
    /// </summary>
    public void settingsToUSB()
    {
        if(!mediaInstalled)
        {
            messenger("INSERT USB MEDIA");
            return;
        }
        game.AV_settings.Save("media", "game_settings");
        game.machine_pricing.Save("media", "game_settings");
        game.servo_settings.Save("media", "game_settings");
        game.gameplay_settings.Save("media", "game_settings");
        game.coil_settings.Save("media", "game_settings");
        messenger("DONE", true);

    }

    /// <summary>
    /// Needs the platform's media folder to exist. Each settings object is replaced only when its
    /// own file is present, so a partial set on the stick imports only those parts. save_settings
    /// then stores whatever is current.
    /// </summary>
    public void settingsFromUSB()
    {
        if(!mediaInstalled)
        {
            messenger("INSERT USB MEDIA");
            return;
        }
        string usbPath;
        // Unlike the export methods, this check is on Windows, so every other platform uses the
        // Linux-style path.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            usbPath = @"c:\TCM_game\media\TCM\";
        }
        else
        {
            usbPath = "/game/media/TCM/";
        }
        if (Directory.Exists(usbPath) == false)
        {
            messenger("NO TCM FOLDER");
            return;
        }

        if (game.coil_settings.checkIfUSBFileExists("game_settings"))
        {
            game.coil_settings = (Coil_Settings)game.coil_settings.Load("media", "game_settings");
        }

        if (game.AV_settings.checkIfUSBFileExists("game_settings"))
        {
            game.AV_settings = (AV_Settings)game.AV_settings.Load("media", "game_settings"); ;
        }

        if (game.machine_pricing.checkIfUSBFileExists("game_settings"))
        {
            game.machine_pricing = (price_replay_Settings)game.machine_pricing.Load("media", "game_settings");
        }

        if (game.servo_settings.checkIfUSBFileExists("game_settings"))
        {
            game.servo_settings = (Servo_Settings)game.servo_settings.Load("media", "game_settings");
        }

        if (game.gameplay_settings.checkIfUSBFileExists("game_settings"))
        {
            game.gameplay_settings = (gameplay_Settings)game.gameplay_settings.Load("media", "game_settings");
        }

        game.save_settings();
        messenger("DONE", true);
    }

    public void switchReportsToUSB()
    {
        if (!mediaInstalled)
        {
            messenger("INSERT USB MEDIA");
            return;
        }

        // The file name carries only the day, so a second export on the same day replaces the
        // first file, because File.WriteAllText overwrites.
        string fileName = "TCM_switch_reports_" + System.DateTime.Now.ToString("MM-dd-yy") + ".csv";

        // Create a list to hold all lines
        List<string> lines = new List<string>();

        // Add the header row with labels
        lines.Add("INDEX,NAME,RISING,FALLING,DELTA,AVERAGE,LAST, ,TCM SWITCH REPORT," + System.DateTime.Now.ToString("MM-dd-yy"));

        // Add each value as a new row for switchData
        foreach (switch_log_structure data in SwitchConfig.switchData)
        {
            // One CSV row per switch. The raw switch name is swapped for its display label from
            // switch_visible_label.
            lines.Add($"{data.switchIndex},{SwitchConfig.switch_visible_label[data.switchName]},{data.risingEdges},{data.fallingEdges},{data.edgeDelta},{data.gameAverage},{data.lastGame}");
        }

        // Join all lines with newline characters
        string output = string.Join(Environment.NewLine, lines);

        // Write the output to the file
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            File.WriteAllText("/game/media/" + fileName, output);
        }
        else
        {
            File.WriteAllText(@"c:\TCM_game\media\" + fileName, output);
        }

        messenger("DONE", true);
    }

    /// <summary>
    /// Uses errorLines and criticalErrorLines as read at construction, so log entries written after
    /// the menu opened are not included.
    /// </summary>
    public void errorLogToUSB()
    {
        if(!mediaInstalled)
        {
            messenger("INSERT USB MEDIA");
            return;
        }

        string usbPath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            usbPath = "/game/media/";
        }
        else
        {
            usbPath = @"c:\TCM_game\media\";
        }

        // One file per day; a repeat export on the same day overwrites it through
        // File.WriteAllLines.
        string fileName = "TCM_ERROR_" + System.DateTime.Now.ToString("MM-dd-yy") + ".txt";
        string fullPath = Path.Combine(usbPath, fileName);
      

         // Create a list to hold all lines
        List<string> lines = new List<string>();

        // Add the header row with labels
        lines.Add("TCM ERROR LOG EXPORTED ON: " + System.DateTime.Now.ToString("MM-dd-yy"));
        lines.Add(string.Empty);
        // The log body follows a header line and a blank line.
        lines.AddRange(errorLines);

        //create the error file
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            File.WriteAllLines(fullPath, lines);
        }
        else
        {
            File.WriteAllLines(fullPath, lines);
        }

        //do the critical error if there
        if (criticalErrorLogExists) 
        {
            string criticalFileName = "TCM_CRITICAL_ERROR_" + System.DateTime.Now.ToString("MM-dd-yy") + ".txt";
            string criticalFullPath = Path.Combine(usbPath, criticalFileName);
            List<string> criticalLines = new List<string>();

            criticalLines.Add("TCM CRITICAL ERROR LOG EXPORTED ON: " + System.DateTime.Now.ToString("MM-dd-yy"));
            criticalLines.Add(string.Empty);
            criticalLines.Add("Please fill out the following items:");
            criticalLines.Add(string.Empty);
            criticalLines.Add("CUSTOMER NAME: < >");
            criticalLines.Add("EMAIL: < >");
            criticalLines.Add("TCM GAME SERIAL: < >"); 
            criticalLines.Add("DESCRIPTION OF PROBLEM: < >");
            criticalLines.Add(string.Empty);
            criticalLines.Add("Please email this log file to Example Games: support@examplegames.example");
            criticalLines.Add("You can also call us at: 555-010-0100");
            criticalLines.Add(string.Empty);
            criticalLines.Add("--------------------ERROR LOG BEGINS--------------------");
            criticalLines.AddRange(criticalErrorLines);

            //create the error file
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                File.WriteAllLines(criticalFullPath, criticalLines);
            }
            else
            {
                File.WriteAllLines(criticalFullPath, criticalLines);
            }
        }
        messenger("DONE", true);
    }
    /// <summary>
    /// Returns true only when at least one package name fully fits the pattern. The constructor
    /// stores that result in updateFilesFound.
    /// </summary>
    public bool checkForUpdateMedia()
    {
        // Reset first so a failed or empty search leaves no stale true.
        updateFilesFound = false;
        string mediaFolder = " ";
        string searchPattern;

        //check for the media folder
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            mediaFolder = @"c:\TCM_game\media";
            searchPattern = @"tcm-*_*.pkg";
        }
        else
        {
            // On non-Windows platforms, the media folder is used only when a mounted drive's name
            // contains "/game/media". Otherwise the " " marker stays and the method returns false.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.Name.Contains(@"/game/media"))
                {
                    mediaFolder = @"/game/media";
                }
            }
            searchPattern = @"tcm-*_*.pkg";
        }
        if (mediaFolder == " ") return false;

        // Pattern to extract numbers from filenames
        string pattern = @"tcm-(\d+)_(\d{2})\.pkg";

        pkgFiles.Clear();
        try
        {
            // Files are kept in the order Directory.GetFiles returns them; they are not sorted by
            // version.
            string[] allFiles = Directory.GetFiles(mediaFolder, searchPattern);

            Regex regex = new Regex(pattern);
            foreach (var file in allFiles)
            {
                string filename = Path.GetFileName(file);
                Match match = regex.Match(filename);

                if (match.Success)
                {
                    int mainVersion = int.Parse(match.Groups[1].Value);
                    int subVersion = int.Parse(match.Groups[2].Value);
                    float fullVersion = (mainVersion + (subVersion / 100.0f));
                    pkgFiles.Add(new Tuple<string, string, float>(file, filename, fullVersion));
                }
            }
        }
        catch
        {
            return false;
        }

        if (pkgFiles.Count > 0) return true;
        return false;
    }



    /// <summary>
    /// During a skill shot the launch button returns true and does nothing else. Otherwise it acts
    /// as the back button.
    /// </summary>
    public bool sw_launchbutton_active()
    {
        if (game.bbqMode.skillShotActive)
        {
            return true;
        }

        else { sw_backButton_active(); }   

        return true;
    }

    /// <summary>
    /// While editing, back only leaves the confirm or log stage. Otherwise it queues this mode for
    /// termination and adds the main menu mode.
    /// </summary>
    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        if(isEditing)
        {
            isEditing = false;
            update_display();
            return false;
        }
        game.addToTerminateList(this.Name);
        game.add_mode(new menuSystem(game, "menu_base"));
        return false;
    }

    public bool sw_menuButton_active()
    {
        sw_startButton_active();
        return false;
    }


    /// <summary>
    /// The first press enters editing and clears the status text. The second press runs the
    /// highlighted option and redraws, unless executeOption set displaySuppress.
    /// </summary>
    public bool sw_startButton_active()
    {
        // Set by update_display when the highlighted option cannot run, such as missing media, no
        // backup or no errors.
        if (enterSupress) return true;
        audioHelper.playSFX("selectForward");

        if (isEditing == false)
        {
            lastError = " ";
            isEditing = true;
            update_display();
            
        }

        else
        {
            executeOption();
            update_display();
        }
        return false;
    }
    
    /// <summary>
    /// The volume buttons reuse the flipper handlers for navigation.
    /// </summary>
    public bool sw_volumeUp_active()
    {
        sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active()
    {
        sw_leftFlipper_active();
        return false;
    }

    /// <summary>
    /// While editing, this cycles backwards through packages (with 3 files, 0 wraps to 2) or
    /// scrolls the log up; other options ignore it. While browsing, it moves the cursor up and
    /// stops at 0.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft", 7);
        lastError = " ";
        if(isEditing)
        {
            switch(index)
            {
                case 0:
                    if(updateFilesFound)
                    {
                        whichFile--;
                        if(whichFile < 0)
                        {
                            whichFile = pkgFiles.Count - 1;
                        }
                    }
                    update_display();
                    break;

                case 2:
                    if(errorLogLineIndex > 0)
                    {
                        errorLogLineIndex--;
                        update_display();
                    }
                    break;
            }

            return false;
        }

        if(index > 0) index--;
        update_display();
        return false;
    }

    /// <summary>
    /// While editing, this cycles forward through packages (reaching Count wraps to 0) or scrolls
    /// the log down, stopping at the last line. While browsing, it moves the cursor down and stops
    /// at the last option.
    /// </summary>
    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight", 7);
        lastError = " ";
        if (isEditing)
        {
            switch (index)
            {
                case 0:
                    if (updateFilesFound)
                    {
                        whichFile++;
                        if (whichFile == pkgFiles.Count)
                        {
                            whichFile = 0;
                        }
                    }
                    update_display();
                    break;
                case 2:
                    if (errorLogLineIndex < numLines-1)
                    {
                        errorLogLineIndex++;
                        update_display();
                    }
                    break;
            }
            return false;
        }

        if (index < optionText.Count-1) index++;
        update_display();
        return false;
    }

    /// <summary>
    /// Only stores the text. It appears when update_display next draws the iAmError element.
    /// </summary>
    public void messenger(string message, bool isGood = false)
    {
        lastError = message;
        if(isGood)
        {
            audioHelper.playSFX("cash_register");
        }
        else
        {
            audioHelper.playSFX("wrong_path");
        }
    }

    /// <summary>
    /// Draws the list from the highlighted option downward, with a status word and context controls
    /// for that row only, then places the arrows according to isEditing.
    /// </summary>
    public void update_display()
    {
        if(displaySuppress) return;
        //if in error log, call the specialized function
        if(index == 2 && isEditing)
        {
            drawErrorLog();
            return;
        }
        if (firstDraw == false) game.display.empty_base_trashes();
        else firstDraw = false;

        // Cleared here and set again below only by the highlighted option's case, so it always
        // describes the current row.
        enterSupress = false;
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -2, 0f, 8f, "UTILITIES", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        // Both arrows are created at x = -640 and moved to their real place at the end.
        game.display.baseImage("menu_arrow_yellow", -640, 145, -2, 0f, 0, 65535, 0, 0f);
        game.display.baseImage("menu_arrow_green", -640, 145, -2, 0f, 0, 65535, 0, 0f);
        game.display.baseTextFlat("iAmError", game.TCMoffwhite, -20, 0f, 4f, lastError, 1230, 70, 0, 0, 1999, "right", "TCM_1", false, "appendText_DH_flat");
        // The highlighted option is always the top row. Up to 10 rows are drawn, 50 apart from y =
        // 145. With index 12, rows 12, 13 and 14 are drawn and the loop stops.
        int i = index;
        int startY = 145;
        for(int linesDrawn = 0; linesDrawn < 10; linesDrawn++)
        {
            string typeText = " ";
            // Other rows get a blank status and leave the context controls alone.
            if(i == index)
            {
                switch(i)
                {
                    case 0:
                    if (updateFilesFound)
                        {
                            if (isEditing)
                            {
                                typeText = pkgFiles[whichFile].Item2 + " file";
                                game.contextControls("BACK", "SELECT FILE", "BEGIN UPDATE");
                            }
                            else 
                            {
                                typeText = "SELECT FILE";
                                game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "SELECT FILE");
                            }
                        }

                        else
                        {
                            // No packages means start is blocked, so executeOption's update case
                            // cannot be reached from here.
                            enterSupress = true;
                            typeText = "NO MEDIA";
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", " ");
                        }
                    break;

                    case 1:
                        if(backupFileExists)
                        {
                            if (isEditing)
                            {
                                typeText = "CONFIRM?";
                                game.contextControls("BACK", " ", "CONFIRM");
                            }
                            else 
                            {
                                typeText = "REVERT";
                                game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                        }

                        else
                        {
                            enterSupress = true;
                            typeText = "NO BACKUP";
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", " ");
                        }
                    break;
                    
                    case 2:
                        if(errorLogExists)
                        {
                            typeText = "OPEN LOG";
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "OPEN LOG");
                        }
                        else
                        {
                            enterSupress = true;
                            typeText = "NO ERRORS";
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", " ");
                        }
                    break;

                    // With media but no error log, start is not blocked. Editing begins, and the
                    // next press makes executeOption report NOTHING TO EXPORT.
                    case 3:
                        if(mediaInstalled)
                        {
                            if((errorLogExists))
                            {
                                if(isEditing)
                                {
                                game.contextControls("BACK", "CHOOSE OPTION", "CONFIRM");
                                typeText = "CONFIRM?";
                                }
                                else
                                {
                                game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXPORT");
                                }
                            }
                            else
                            {
                                typeText = "NO ERRORS";
                                game.contextControls("BACK", "CHOOSE OPTION", " ");
                            }
                        }
                        else
                        {
                            // The context control labels are not set in this branch.
                            enterSupress = true;
                            typeText = "NO MEDIA";
                        }
                    break;

                    case 4:
                        if(errorLogExists)
                        {
                            if(isEditing)
                            {
                            game.contextControls("BACK", "CHOOSE OPTION", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "CLEAR");
                            }
                        }
                        else
                        {
                            enterSupress = true;
                            typeText = "NO ERRORS";
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", " ");
                        }
                    break;

                    case 5:
                        if(mediaInstalled)
                        {
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXPORT");
                            }
                        }
                        else
                        {
                            enterSupress = true;
                            typeText = "NO MEDIA";
                        }
                    break;

                    case 6:
                        if(mediaInstalled)
                        {
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "IMPORT");
                            }
                        }
                        else
                        {
                            enterSupress = true;
                            typeText = "NO MEDIA";
                        }
                    break;

                    case 7:
                        if(mediaInstalled)
                        {
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXPORT");
                            }
                        }
                        else
                        {
                            enterSupress = true;
                            typeText = "NO MEDIA";
                        }
                    break;

                    // Options 8 to 13 need no media or files, so start is never blocked on them.
                    case 8:
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                    break;

                    case 9:
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                    break;

                    case 10:
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                    break;

                    case 11:
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                    break;

                    case 12:
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                    break;

                    case 13:
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXECUTE");
                            }
                    break;

                    case 14:
                        if(mediaInstalled)
                        {
                            if(isEditing)
                            {
                            game.contextControls("BACK", " ", "CONFIRM");
                            typeText = "CONFIRM?";
                            }
                            else
                            {
                            game.contextControls("BACK TO MAIN MENU", "CHOOSE OPTION", "EXPORT");
                            }
                        }
                        else
                        {
                            enterSupress = true;
                            typeText = "NO MEDIA";
                        }
                    break;
                }
            }
            // The row is drawn with the editing state, its y position, the option label and the
            // status word.
            game.drawItemNoType(isEditing, startY, optionText[i], typeText);
            startY += 50;
            i++;
            // Stops after the last option even if fewer than 10 rows were drawn.
            if (i == optionText.Count) break;
        }

        // In editing, the green arrow sits at x = 50 and the yellow one is parked at -640. While
        // browsing, the yellow arrow sits at x = 60 and the green one is parked.
        if(isEditing)
        {
            game.display.update_image("menu_arrow_yellow", -640, 145);
            game.display.update_image("menu_arrow_green", 50, 145);
        }

        else
        {
            game.display.update_image("menu_arrow_yellow", 60, 145);
            game.display.update_image("menu_arrow_green", -640, 145);
        }
    }

    public void drawErrorLog()
    {            
        game.display.empty_base_trashes();
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8f, "ERROR LOG", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseImage("menu_arrow_yellow", 60, 145, -2, 0f, 0, 65535, 0, 0f);
        int startY = 145;

        int i = errorLogLineIndex;
        for(int linesDrawn = 0; linesDrawn < 16; linesDrawn ++)
        {
            if(i == numLines) break;
            game.display.baseTextFlat("logline_" + linesDrawn, game.TCMoffwhite, -5, 0f, 3f, errorLines[i], 90, startY, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
            startY += 30;
            i++;
        }
        game.contextControls("BACK", "SCROLL LINES", "JUMP START/END");

    }

    /// <summary>
    /// Reads the whole log into errorLines once and sets numLines. If the file is missing, both
    /// keep their defaults and the method returns false. It also sets logFilePath, which
    /// clearErrorLog later deletes.
    /// </summary>
    public bool loadErrorLog()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            logFilePath = "/game/audits/error_log_TCM.txt";
        }
        else
        {
            logFilePath = @"c:\TCM_game\audits\error_log_TCM.txt";
        }

        if (File.Exists(logFilePath))
        {
            errorLines = File.ReadAllLines(logFilePath);
            numLines = errorLines.Length;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets criticalErrorLogPath for clearErrorLog and caches the lines that errorLogToUSB exports.
    /// </summary>
    public bool checkCriticalErrorLog()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            criticalErrorLogPath = "/game/audits/critical_error_log_TCM.txt";
        }
        else
        {
            criticalErrorLogPath = @"c:\TCM_game\audits\critical_error_log_TCM.txt";
        }

        if (File.Exists(criticalErrorLogPath))
        {
            criticalErrorLines = File.ReadAllLines(criticalErrorLogPath);
            return true;
        }
        return false;
    }


    /// <summary>
    /// The backup flag is checked only on Linux. Elsewhere it returns false, so the revert option
    /// shows NO BACKUP.
    /// </summary>
    public bool checkBackupFile()
    {
        //Application path
        string backupFlagPath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            backupFlagPath = @"/game/code/uptest/.backup_file";
        }
        else
        {
            return false;
        }

        if(File.Exists(backupFlagPath))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tries both deletions independently, so a failure on the first still attempts the second. The
    /// credit dot flag is cleared on each success, and any failure makes the result false.
    /// </summary>
    public bool clearErrorLog()
    {
        bool cleared = true;
        if(errorLogExists)
        {
            try
            {
                File.Delete(logFilePath);
                errorLogExists = false;
                game.creditDotFlag = false;
            }
            catch
            {
                messenger("ERROR CLEARING LOGS");
                cleared = false;
            }
        }

        if(criticalErrorLogExists)
        {
            try
            {
                File.Delete(criticalErrorLogPath);
                criticalErrorLogExists = false;
                game.creditDotFlag = false;
            }
            catch
            {
                messenger("ERROR CLEARING LOGS");
                cleared = false;
            }
        }
        return cleared;
    }

    /// <summary>
    /// Reached only when backupFileExists is true, which happens only on Linux. The caller has
    /// already set displaySuppress, so the restart message stays on screen.
    /// </summary>
    public void clearBackupFlag()
    {
        string backupFlagPath;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            backupFlagPath = @"/game/code/uptest/.backup_file";
        }
        else
        {
            return;
        }

        try
        {
            File.Delete(backupFlagPath);
            game.display.show_update_messages("RESTART GAME NOW", "TO REVERT TO PRIOR CODE");
            audioHelper.playSFX("womanScream_0");
        }
        catch(Exception err)
        {
            // On failure the exception text is shown through display.Text instead of the status
            // line.
            game.display.Text("ERROR LOG CLEAR ERROR: " + err.ToString());
        }
    }

    /// <summary>
    /// Empties the audits and settings folders but keeps the folders themselves.
    /// </summary>
    public void eraseAllAuditSettingsFolders()
    {
        string audits_destination;
        string settings_destination;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            audits_destination = "/game/audits";
            settings_destination = "/game/settings";
        }
        else
        {
            audits_destination = @"c:\TCM_game\audits";
            settings_destination = @"c:\TCM_game\settings";
        }

        eraseFolderContents(audits_destination);
        eraseFolderContents(settings_destination);

    }

    /// <summary>
    /// A missing folder is skipped. Files at the top level are deleted first, then each subfolder
    /// with all its contents. Exceptions are not caught here and pass up to executeOption.
    /// </summary>
    public void eraseFolderContents(string folderPath)
    {
        if (Directory.Exists(folderPath))
        {
            // Delete all files in the directory
            DirectoryInfo directory = new DirectoryInfo(folderPath);
            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }

            // Delete all subdirectories (and their contents)
            foreach (DirectoryInfo subDir in directory.GetDirectories())
            {
                subDir.Delete(true);  // true to delete subdirectories recursively
            }
        }
    }

    
    /// <summary>
    /// The logger on the "loggerX" object is closed before copying and reopened afterwards.
    /// ExportLogs catches its own exceptions, so init_logfile runs whether or not the export
    /// worked.
    /// </summary>
    public bool exportLogFileToUSB()
    {
        if (!mediaInstalled)
        {
            messenger("INSERT USB MEDIA");
            return false;
        }

        // Determine the source directory
        string logSourceFolder;
        string logDestinationFolder;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            logSourceFolder = @"/game/logs/";
            logDestinationFolder = @"/game/media/";
        }
        else
        {
            logSourceFolder = @"\TCM_game\logs\";
            logDestinationFolder = @"\TCM_game\media\";
        }

        // Close the Unity log file before exporting
        logoutput logScript = GameObject.Find("loggerX").GetComponent<logoutput>();
        logScript.Close();

        // Export logs to the USB drive
        bool exported = ExportLogs(logSourceFolder, logDestinationFolder);

        // Reinitialize the Unity log file after export
        logScript.init_logfile();

        return exported;
    }

    /// <summary>
    /// Copies every file under the source folder, at any depth, into a new timestamped subfolder
    /// and keeps the relative layout. Any exception is logged and returns false; files already
    /// copied stay where they are.
    /// </summary>
    public static bool ExportLogs(string logSourceFolder, string logDestinationFolder)
    {
        try
        {
            // Use full date and time format for subfolder name (e.g., "28-09-2024_14-23-57")
            string subFolderName = "TCM_UNITY_LOGS_" + System.DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");

            // Create a subfolder in the destination path with the current date-time
            logDestinationFolder = System.IO.Path.Combine(logDestinationFolder, subFolderName);
            // A new subfolder per export keeps File.Copy, which does not overwrite here, from
            // hitting existing files. Two exports within the same second share a folder name and
            // fail on the first copy.
            Directory.CreateDirectory(logDestinationFolder);

            // Get all files from the source directory
            var files = Directory.GetFiles(logSourceFolder, "*", SearchOption.AllDirectories);

            foreach (string file in files)
            {
                // Get the relative path of the file
                string relativePath = file.Substring(logSourceFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // Combine the new destination path (now including the subfolder) with the relative path
                string destFile = System.IO.Path.Combine(logDestinationFolder, relativePath);

                // Ensure the directory structure exists in the destination folder
                Directory.CreateDirectory(Path.GetDirectoryName(destFile));

                // Copy the file to the destination
                File.Copy(file, destFile);
            }

            // Indicate success
            return true;
        }
        catch (Exception ex)
        {
            // Log the error
            Debug.LogError("Error exporting logs: " + ex.ToString());
            return false;
        }
    }
}
