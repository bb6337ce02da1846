using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;


public static class delaySystem 
{
    public static List<Delayed> delays;

    static delaySystem()
    {
        delaySystem.delays = new List<Delayed>();
    }

    public static void reset()
    {
        delaySystem.delays.Clear();
    }

    public static void force_delay(string name, string modeName)
    {
        StringBuilder stringBuilder = new StringBuilder(name);
        stringBuilder.Append(modeName);
        Delayed[] array = new Delayed[delaySystem.delays.Count<Delayed>()];
        delaySystem.delays.CopyTo(array);
        foreach (Delayed d in array)
        {
            if (d.Name == stringBuilder.ToString())
            {
                if (d.Param != null)
                {
                    d.Handler.DynamicInvoke(new object[]
                    {
                        d.Param
                    });
                    d.Param = null;
                }
                else
                {
                    d.Handler.DynamicInvoke();
                }
            }
        }
        delaySystem.delays = Enumerable.ToList<Delayed>(Enumerable.Where<Delayed>(delaySystem.delays, (Delayed x) => x.Name != stringBuilder.ToString()));
    }

    public static double getRemainingTime(string name, string modeName)
    {
        StringBuilder stringBuilder = new StringBuilder(name);
        stringBuilder.Append(modeName);
        double num = 0.0;
        foreach (Delayed delayed in delaySystem.delays)
        {
            if (delayed.Name == stringBuilder.ToString())
            {
                num = (double)delayed.timeInTicks / 50.0;
                break;
            }
        }
        return num;
    }

    public static void delay(string Name, string modeName, double Delay, Delegate Handler, object Param = null)
    {
        StringBuilder stringBuilder = new StringBuilder(Name);
        stringBuilder.Append(modeName);
        foreach (Delayed delayed in delaySystem.delays)
        {
            if (delayed.Name == stringBuilder.ToString())
            {
                delayed.modeName = modeName;
                delayed.timeInSeconds = Delay;
                delayed.timeInTicks = (int)(Delay * 50.0);
                delayed.Handler = Handler;
                delayed.Param = Param;
                return;
            }
        }
        delaySystem.delays.Add(new Delayed(stringBuilder.ToString(), Delay, Handler, Param, modeName));
    }

    public static void delay(string Name, string modeName, double Delay, Action Handler, object Param = null)
    {
        delaySystem.delay(Name, modeName, Delay, (Delegate)Handler, Param);
    }

    public static void dispatch_delays()
    {
        if (delaySystem.delays == null || delaySystem.delays.Count == 0)
        {
            return;
        }
        Delayed[] array = new Delayed[delaySystem.delays.Count<Delayed>()];
        delaySystem.delays.CopyTo(array);
        foreach (Delayed delayed in array)
        {
            Delayed current = delayed;
            int num = current.timeInTicks - 1;
            current.timeInTicks = num;
            if (num < 0)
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
        delaySystem.delays = Enumerable.ToList<Delayed>(Enumerable.Where<Delayed>(delaySystem.delays, (Delayed x) => x.timeInTicks > -1));
    }

    public static void cancel_delayed(string name, string modeName)
    {
        StringBuilder stringBuilder = new StringBuilder(name);
        stringBuilder.Append(modeName);
        delaySystem.delays = Enumerable.ToList<Delayed>(Enumerable.Where<Delayed>(delaySystem.delays, (Delayed x) => x.Name != stringBuilder.ToString()));
    }

    public static void cancel_delayed_mode(string killModeName)
    {
        delaySystem.delays.RemoveAll((Delayed x) => x.modeName == killModeName);
    }

    public static void cancel_all_delays()
    {
        Delayed[] array = new Delayed[delaySystem.delays.Count<Delayed>()];
        delaySystem.delays.CopyTo(array);
        foreach (Delayed delayed in array)
        {
            string nameContains = delayed.Name;
            delaySystem.delays = Enumerable.ToList<Delayed>(Enumerable.Where<Delayed>(delaySystem.delays, (Delayed x) => !x.Name.Contains(nameContains)));
        }
        delaySystem.reset();
    }
}
