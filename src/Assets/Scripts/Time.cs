/*
 * Returns current UTC time as fractional seconds since the Unix epoch.
 */
using System;
using UnityEngine;

class Time {
    public static double GetTime()
    {
        TimeSpan epochTicks = new TimeSpan(new DateTime(1970, 1, 1).Ticks);
        TimeSpan unixTicks = new TimeSpan(DateTime.UtcNow.Ticks) - epochTicks;
        return unixTicks.TotalSeconds;
    }
}
