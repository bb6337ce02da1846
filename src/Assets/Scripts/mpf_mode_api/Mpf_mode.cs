using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///<summary>
/// This is the abstract class that all game/attract modes should inherit from.
///</summary>
public abstract class Mode
{
	public List<Delayed> _delayed = new List<Delayed>();
	public int Priority {get; set;}
	public string Name {get; set;}
	public pinballController Game {get; set;}
	public string Modetype {get; set;}

	public Mode(pinballController game, int priority, string name, string modeType)
	{

		Game = game;
        Priority = priority;
        Name = name;
        Modetype = modeType;
	}

	/// <summary>
    /// Method which is called when this mode is started.
    /// </summary>

	public virtual void mode_started()
	{
		
	}

	public virtual void mode_stopped()
	{
		

	}

	public virtual void reset() {
	}

	/// <summary>
    /// Used to override the Lamps that are being lit and unlit due to
    /// this mode running.
    /// </summary>

	public virtual bool update_lamps()
    {
    	return true;
    }
    public virtual void balls_missing() {}

    /// <summary>
    /// Used to override the Display that are being lit and unlit due to
    /// this mode running.
    /// </summary>

    public virtual bool loop_display() {return true;}

    /// <summary>
    /// Used to enforce removing a specific delayed call.
    /// </summary>
	
    public virtual void force_delay_remove(string name)
    {
        // Every pending call with this name fires now, in list order, and only then are they all
        // removed.
        foreach (Delayed delay in _delayed)
        {
            if (delay.Name == name)
            {
				if (delay.Param != null)
				{
					delay.Handler.DynamicInvoke(delay.Param);
					delay.Param = null;
				}
				else
				{
					delay.Handler.DynamicInvoke();
				}
            }

        }

		this._delayed = _delayed.Where(x => x.Name != name).ToList();

    }
	
	/// <summary>
	/// Only the first entry with this name is rescheduled, keeping one pending call per name; a new
	/// entry is added only when none matches.
	/// </summary>
	public virtual void delay_remove(string Name, double Delay, Delegate Handler, object Param = null, string modeName = "base_mode")
	{

		Delayed newDelayed = null;
		foreach (Delayed delay in _delayed)
        {
			if (delay.Name == Name)
            {
				delay.modeName = modeName;
                // Stored as an absolute due time: now 10.0 plus Delay 2.5 gives 12.5, which
                // dispatch compares with t.
                delay.timeInSeconds = Time.GetTime() + Delay;
                delay.Handler = Handler;
                delay.Param = Param;
            
                return;
            }
        }

		cancel_delayed_remove(Name);
		newDelayed = new Delayed(Name, Time.GetTime() + Delay, Handler, Param, modeName);
		_delayed.Add(newDelayed);
		_delayed.Sort();

	}

	public virtual void cancel_delayed_remove(string Name)
	{

		try{this._delayed = _delayed.Where(x => x.Name != Name).ToList();}catch{}

	}

	public virtual void cancel_all_delays_remove()
	{
		
		this._delayed = new List<Delayed>();
	}
	
	public virtual void dispatch_delayed_remove(double t)
	{
		if (_delayed == null || _delayed.Count == 0)
		{
			return;
		}

		// The list is split and replaced before any handler runs, so handlers that schedule or
		// cancel delays change the new list, not the one being iterated.
		List<Delayed> expired = _delayed.Where(x => x.timeInSeconds <= t).ToList();
		this._delayed = _delayed.Where(x => x.timeInSeconds > t).ToList();
		foreach (Delayed delay in expired)
		{
			if (delay.timeInSeconds <= t)
			{
				if (delay.Param != null)
				{
					delay.Handler.DynamicInvoke(delay.Param);
				}
				else
				{
					delay.Handler.DynamicInvoke();
				}
			}
		}
	}

	/// <summary>
	/// Tick method for modes.
	/// </summary>

	public virtual void mode_tick()
	{

	}

	/// <summary>
	/// Method to handle auxilliary pinball switch events.
	/// </summary>
	public virtual void sw_any(int sw, string name, int state)
	{

	}

	/// <summary>
	/// Orders higher Priority first, so priority 5 sorts before 2; this mode sorts ahead of
	/// anything that is not a Mode.
	/// </summary>
	public int CompareTo(object obj)
    {
        if (obj is Mode)
            return ((Mode)obj).Priority.CompareTo(this.Priority);
        return -1;
    }
}
