using System;
using UnityEngine;

public class Delayed : IComparable<Delayed>
{
    // Is their anything delayed

    public string Name { get; set; }
    public string modeName { get; set; }
    public double timeInSeconds { get; set; }
    public int timeInTicks { get; set; }
    public Delegate Handler { get; set; }
    public object Param { get; set; }

    public Delayed(string Name, double Time, Delegate Handler = null, object Param = null,string modeName = "base_mode")
    {
        this.modeName = modeName;
        this.Name = Name;
        this.timeInSeconds = Time;
        // 50 ticks per second, with fractions truncated: 0.5 seconds gives 25 ticks and 0.03 gives
        // 1.
        this.timeInTicks = (int) (Time * 50.0); // 20ms ticks inside there
        this.Handler = Handler;
        this.Param = Param;
    }

    // Sorting delays

    public int CompareTo(Delayed other)
    { //call the math.compareTo method to compare the delays
        // The operands are reversed, so sorting puts the longest delay first.
        return other.timeInSeconds.CompareTo(this.timeInSeconds);
    }

    public override string ToString()
    { //return the delay Name and time from this

        return String.Format("name={0} time={1}", this.Name, this.timeInSeconds);
    }
}
