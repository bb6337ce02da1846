using System;

// average ball travel time in 20ms ticks between two switches (saved in /game/audits/_timing_reports.json)
public class timing_log_structure
{
    public string timerName;
    public int defaultValue;
    public int repetitions;
    public long totalTicks;

    public timing_log_structure(string timerName, int defaultValue)
    {
        this.timerName = timerName;
        this.defaultValue = defaultValue;
    }

    public void addRep(int ticks)
    {
        repetitions += 1;
        totalTicks += ticks;
    }

    public int getAverage()
    {
        // With no repetitions the default value is returned, which also avoids dividing by zero.
        if (repetitions == 0)
        {
            return defaultValue;
        }
        // Integer division truncates: 3 repetitions totalling 10 ticks average 3.
        return (int)(totalTicks / repetitions);
    }
}
