/*
 * Keeps the high scores in three shared static lists: six classic name/score entries, one last
 * score per player slot, and one top record per named mode. load_scores chooses a file path by
 * operating system and passes the file's lines to process_highscores, which fills the lists
 * section by section. If the file cannot be read, defaults are built and written out. Callers read
 * and change entries by index or mode name, and save_scores writes the lists back in the section
 * format that process_highscores reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;


/// <summary>
/// Name and score pair; its public fields are changed in place by the handler.
/// </summary>
public class score
{
    public string theName;
    public long theScore;

    public score(string name, long score)
    {
        this.theName = name;
        this.theScore = score;
    }
}

public class mode_score
{
    public score modeTopScore;
    /// <summary>
    /// Set true by setModeNewTopScore and false by setModeScore.
    /// </summary>
    public bool newTopScoreSet;
    public string modeName;
    /// <summary>
    /// Player slot behind the current record; -1 when the record came from the defaults or the
    /// file.
    /// </summary>
    public int playerIndex;

    public mode_score(string modename, string playerName, long score, int playerIndex = -1)
    {
        modeTopScore = new score(playerName, score);
        this.modeName = modename;
        this.playerIndex = playerIndex;
        this.newTopScoreSet = false;
    }
}

/*
 * HANDLES THE HIGHSCORES
 * allows for reading , setting, and now saving
 */
public static class highscoreHandler
{
    public static List<score> top_scores;
    public static List<long> last_scores;
    public static List<mode_score> mode_scores;

    public static string file_location;

    static highscoreHandler()
    {
        top_scores = new List<score>();
        last_scores = new List<long>();
        mode_scores = new List<mode_score>();
    }

    //Search for the score object of the mode given
    public static mode_score getModeScoreObject(string modeName)
    {
        // Returns the first mode whose name matches exactly, or null when none does.
        foreach (mode_score modeScore in mode_scores)
        {
            if (modeScore.modeName == modeName)
            {
                return modeScore;
            }
        }
        return null;
    }

    public static mode_score getModeScoreObject(int index)
    {
        // Throws when index is outside 0 to getModeScoreCount() - 1.
        return mode_scores[index];
    }

    public static (string, long) getRecordsFromMode(mode_score modeScore)
    {
        return (modeScore.modeTopScore.theName, modeScore.modeTopScore.theScore);
    }

    public static void setModeNewTopScore(mode_score modeScore, int playerIndex, string name, long score)
    {
        modeScore.playerIndex = playerIndex;
        modeScore.modeTopScore.theName = name;
        modeScore.modeTopScore.theScore = score;
        // This flag tells a record set during play apart from one written through setModeScore.
        modeScore.newTopScoreSet = true;
    }

    public static long getRecordScoreFromMode(string modeName)
    {
        foreach (mode_score modeScore in mode_scores)
        {
            if (modeScore.modeName == modeName)
            {
                return modeScore.modeTopScore.theScore;
            }
        }
        // Unknown modes give 0 here and an empty name from getRecordNameFromMode.
        return 0;
    }

    public static string getRecordNameFromMode(string modeName)
    {
        foreach (mode_score modeScore in mode_scores)
        {
            if (modeScore.modeName == modeName)
            {
                return modeScore.modeTopScore.theName;
            }
        }
        return "";
    }

    public static (string, long) getScore(int place)
    {
        score entry = top_scores[place];
        return (entry.theName, entry.theScore);
    }

    // can be used in mode select screen to show mode records
    public static (string, long) getModeNameAndScore(int place)
    {
        mode_score modeScore = mode_scores[place];
        return (modeScore.modeName, modeScore.modeTopScore.theScore);
    }

    public static (string, string, long) getModeNamePlayerAndScore(int place)
    {
        mode_score modeScore = mode_scores[place];
        return (modeScore.modeName, modeScore.modeTopScore.theName, modeScore.modeTopScore.theScore);
    }

    public static int getModeScoreCount()
    {
        return mode_scores.Count;
    }

    public static void setModeScore(int place, string name, long score)
    {
        mode_score modeScore = mode_scores[place];
        modeScore.modeTopScore.theName = name;
        modeScore.modeTopScore.theScore = score;
        modeScore.newTopScoreSet = false;
    }

    public static void make_default_highscores()
    {
        // delete any lists and add the defaults

        //Classic Scores
        top_scores.Clear();
        last_scores.Clear();
        mode_scores.Clear();

        // Six classic entries, matching the six pairs process_highscores reads after [CLASSIC].
        top_scores.Add(new score("ZEB", 4000000));
        top_scores.Add(new score("OTTO", 3500000));
        top_scores.Add(new score("RIKO", 3000000));
        top_scores.Add(new score("TESS", 2500000));
        top_scores.Add(new score("NEO", 1500000));
        top_scores.Add(new score("LUCA", 1000000));

        // Four zeroed last-score slots, one per player index used by update_last_score.
        last_scores.Add(0);
        last_scores.Add(0);
        last_scores.Add(0);
        last_scores.Add(0);


        // Every mode starts with the same record of 5000000 and no player slot.
        mode_scores.Add(new mode_score("COOK", "ADC", 5000000, -1));
        mode_scores.Add(new mode_score("HITCHHIKER", "ASL", 5000000, -1));
        mode_scores.Add(new mode_score("GRANDPA", "BCC", 5000000, -1));
        mode_scores.Add(new mode_score("GAS STATION", "BCS", 5000000, -1));
        mode_scores.Add(new mode_score("LEATHERFACE", "BNE", 5000000, -1));
        mode_scores.Add(new mode_score("WOODS CHASE", "CLC", 5000000, -1));
        mode_scores.Add(new mode_score("GRAVE ROBBING", "NOP", 5000000, -1));
        mode_scores.Add(new mode_score("DINNER", "CMX", 5000000, -1));
        mode_scores.Add(new mode_score("HOOK MULTIBALL", "CMY", 5000000, -1));
        mode_scores.Add(new mode_score("DOOR FRENZY", "DEC", 5000000, -1));
        mode_scores.Add(new mode_score("KIRK", "INC", 5000000, -1));
        mode_scores.Add(new mode_score("JERRY", "LDA", 5000000, -1));
        mode_scores.Add(new mode_score("FRANKLIN", "LDX", 5000000, -1));
        mode_scores.Add(new mode_score("PAM", "LSR", 5000000, -1));
        mode_scores.Add(new mode_score("NIGHT CHASE", "STA", 5000000, -1));
        mode_scores.Add(new mode_score("SALLY", "TXA", 5000000, -1));
        mode_scores.Add(new mode_score("THE FAMILY", "NOP", 5000000, -1));
    }

    //Read the highscore file for existing scores
    // classic scores are loaded first with [CLASSIC] as the segment identifier
    //mode scores are then read after the line [MODE]
    public static bool process_highscores(string[] lines)
    {
        // Entries are appended without clearing the lists first, so this expects empty lists. Any
        // parse or index error, such as a non-numeric score or a section cut short, resets
        // everything to the defaults and returns false; those defaults are not saved here.
        try
        {
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                switch (line)
                {
                    case "[CLASSIC]":
                        // Reads six name/score pairs and leaves i on the last score line, which
                        // the loop's i++ then steps past. Example: with [CLASSIC] at 0, the names
                        // are at 1, 3 … 11 and the scores at 2, 4 … 12.
                        top_scores.Add(new score(lines[i + 1], long.Parse(lines[i + 2])));
                        i += 2;
                        top_scores.Add(new score(lines[i + 1], long.Parse(lines[i + 2])));
                        i += 2;
                        top_scores.Add(new score(lines[i + 1], long.Parse(lines[i + 2])));
                        i += 2;
                        top_scores.Add(new score(lines[i + 1], long.Parse(lines[i + 2])));
                        i += 2;
                        top_scores.Add(new score(lines[i + 1], long.Parse(lines[i + 2])));
                        i += 2;
                        top_scores.Add(new score(lines[i + 1], long.Parse(lines[i + 2])));
                        i += 2;
                        break;
                    case "[LAST SCORES]":
                        // Reads up to four values. When the line after a value holds '[', i jumps
                        // to that value so the next header is checked next. After four values with
                        // no '[' following, i is unchanged, and the number lines are walked past
                        // because they match no case.
                        for (int l = 1; l < 5; l++)
                        {
                            last_scores.Add(long.Parse(lines[i + l]));
                            if (lines[i + l + 1].Contains("["))
                            {
                                i += l;
                                break;
                            }
                        }
                        break;
                    case "[MODE]":
                        // Each mode record is its own [MODE] header followed by name, player name
                        // and score.
                        string name = lines[i + 1];
                        string playerName = lines[i + 2];
                        long score = long.Parse(lines[i + 3]);
                        mode_scores.Add(new mode_score(name, playerName, score, -1));
                        i += 3;
                        break;
                }
            }
        }
        catch
        {
            make_default_highscores();
            return false;
        }

        return true;
    }

    public static void load_scores()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            file_location = "/game/audits/highscores.tcm";
        }
        else
        {
            file_location = @"C:\TCM_game\audits\highscores.tcm";
        }

        try
        {
            // process_highscores catches its own errors, so the catch below runs only when the
            // file cannot be read; save_scores then creates it.
            process_highscores(File.ReadAllLines(file_location));
        }
        catch
        {
            Debug.Log("Highscore file does not exist, creating new________________________");
            make_default_highscores();
            save_scores();
        }
    }

    public static void reset_last_scores()
    {
        // A new list replaces the old one, so code holding the previous list keeps the old values.
        last_scores = new List<long>();
        last_scores.Add(0);
        last_scores.Add(0);
        last_scores.Add(0);
        last_scores.Add(0);
    }

    public static void update_last_score(int player, long score)
    {
        // player must index an existing slot, 0 to 3 after reset_last_scores or the defaults.
        last_scores[player] = score;
    }

    public static void classic_score_replace(int place, string name, long score)
    {
        // Overwrites one place with a new object, without reordering or shifting lower scores.
        top_scores[place] = new score(name, score);
    }

    public static void save_scores()
    {
        // false means the file is overwritten, not appended to.
        using (StreamWriter outputFile = new StreamWriter(file_location, false))
        {
            //classic scores section
            outputFile.Write("[CLASSIC]\n");
            foreach (score entry in top_scores)
            {
                outputFile.Write(entry.theName + "\n");
                outputFile.Write(entry.theScore.ToString() + "\n");
            }

            // last scores section
            outputFile.Write("[LAST SCORES]\n");
            foreach (long lastScore in last_scores)
            {
                outputFile.Write(lastScore.ToString() + "\n");
            }

            // mode scores section
            foreach (mode_score modeScore in mode_scores)
            {
                // The header is repeated before every mode so each record is read as its own
                // section.
                outputFile.Write("[MODE]\n");
                outputFile.Write(modeScore.modeName + "\n");
                outputFile.Write(modeScore.modeTopScore.theName + "\n");
                outputFile.Write(modeScore.modeTopScore.theScore.ToString() + "\n");
            }
        }


        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            try
            {
                // On Linux the sync command asks the system to flush written data to disk; any
                // failure is ignored.
                pinAPI.game.Bash("sync");
            }
            catch
            {
            }
        }
    }
}
