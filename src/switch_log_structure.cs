using System;

// one switch's edge counts for the switch reports (saved in /game/audits/_switch_reports.json)
public class switch_log_structure
{
    public string switchName;
    public int switchIndex;
    public int totalGames;
    public int lastGame;
    public int risingEdges;
    public int fallingEdges;
    public int edgeDelta;
    public int gameAverage;

    public switch_log_structure(string switchName, byte switchIndex)
    {
        this.switchName = switchName;
        // Counters and averages start at zero; only the name and index are set here.
        this.switchIndex = switchIndex;
    }
}
