/*
 * Named countdown timers keyed by name and modeName joined together, run by dispatch_delays, which
 * is meant to be called once per tick. Times convert at 50 ticks per second. A handler fires once
 * its tick count drops below 0, receiving Param when it is not null and no arguments otherwise.
 * Fired entries are removed after each pass.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;


public static class delaySystem 
{
    public static List<Delayed> delays;

    static delaySystem()
    {
        delays = new List<Delayed>();
    }

    public static void reset()
    {
        delays.Clear();
    }

    public static void force_delay(string name, string modeName)
    {
        StringBuilder fullName = new StringBuilder(name);
        fullName.Append(modeName);
        // Iterates a copy so handlers may change the list. Afterwards every entry of that name is
        // removed, including one the handler has just scheduled under the same name.
        foreach (Delayed delayed in delays.ToArray())
        {
            if (delayed.Name == fullName.ToString())
            {
                if (delayed.Param != null)
                {
                    delayed.Handler.DynamicInvoke(new object[]
                    {
                        delayed.Param
                    });
                    delayed.Param = null;
                }
                else
                {
                    delayed.Handler.DynamicInvoke();
                }
            }
        }
        delays = delays.Where(x => x.Name != fullName.ToString()).ToList();
    }

    public static double getRemainingTime(string name, string modeName)
    {
        StringBuilder fullName = new StringBuilder(name);
        fullName.Append(modeName);
        double remaining = 0.0;
        foreach (Delayed delayed in delays)
        {
            if (delayed.Name == fullName.ToString())
            {
                // Converts ticks back to seconds: 37 ticks left gives 0.74. Returns 0 when the
                // name is not found.
                remaining = delayed.timeInTicks / 50.0;
                break;
            }
        }
        return remaining;
    }

    public static void delay(string Name, string modeName, double Delay, Delegate Handler, object Param = null)
    {
        StringBuilder fullName = new StringBuilder(Name);
        fullName.Append(modeName);
        // An existing name is updated in place, restarting its countdown, so delay keeps only one
        // entry per joined name.
        foreach (Delayed delayed in delays)
        {
            if (delayed.Name == fullName.ToString())
            {
                delayed.modeName = modeName;
                delayed.timeInSeconds = Delay;
                // 0.5 s gives 25 ticks, which fires on the 26th dispatch because the count must
                // fall below 0.
                delayed.timeInTicks = (int)(Delay * 50.0);
                delayed.Handler = Handler;
                delayed.Param = Param;
                return;
            }
        }
        delays.Add(new Delayed(fullName.ToString(), Delay, Handler, Param, modeName));
    }

    public static void delay(string Name, string modeName, double Delay, Action Handler, object Param = null)
    {
        delay(Name, modeName, Delay, (Delegate)Handler, Param);
    }

    public static void dispatch_delays()
    {
        if (delays == null || delays.Count == 0)
        {
            return;
        }
        // A handler that calls delay for its own name resets timeInTicks on the same entry, so the
        // filter below keeps it as a new schedule.
        foreach (Delayed delayed in delays.ToArray())
        {
            delayed.timeInTicks--;
            if (delayed.timeInTicks < 0)
            {
                if (delayed.Param != null)
                {
                    delayed.Handler.DynamicInvoke(new object[]
                    {
                        delayed.Param
                    });
                }
                else
                {
                    delayed.Handler.DynamicInvoke();
                }
            }
        }
        delays = delays.Where(x => x.timeInTicks > -1).ToList();
    }

    public static void cancel_delayed(string name, string modeName)
    {
        StringBuilder fullName = new StringBuilder(name);
        fullName.Append(modeName);
        delays = delays.Where(x => x.Name != fullName.ToString()).ToList();
    }

    public static void cancel_delayed_mode(string killModeName)
    {
        // Matches the stored modeName alone, not the joined name.
        delays.RemoveAll(x => x.modeName == killModeName);
    }

    public static void cancel_all_delays()
    {
        foreach (Delayed delayed in delays.ToArray())
        {
            string nameContains = delayed.Name;
            delays = delays.Where(x => !x.Name.Contains(nameContains)).ToList();
        }
        // The list is empty after this, whatever the loop removed.
        reset();
    }
}
