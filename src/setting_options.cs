/*
 * Holds one adjustable setting in one of two modes, chosen by increments. When increments is
 * positive, options holds a min and a max, and which is the numeric value, stepped by increments.
 * Otherwise which is an index into options and moves by one with wraparound. inc and dec change
 * which, and value reads or writes it through _getValue and _setValue.
 */
using System.Collections;
using UnityEngine;

public class setting_options
{
    public ArrayList options;
    public string display_string;
    public string value_type;
    public dynamic increments = 0;
    public dynamic which = 0;
    /// <summary>
    /// In numeric mode the first two values become the min and max.
    /// </summary>
    public setting_options(object[] values, dynamic which, dynamic increments, string display_string = "TEMP STRING", string value_type = " ")
    {
        this.options = new ArrayList();
        this.which = which;
        this.increments = increments;
        this.display_string = display_string;
        this.value_type = value_type;
        try
        {
            foreach (object value in values)
            {
                options.Add(value);
            }
        }
        catch (System.Exception e)
        {

        }

    }
    public void inc(bool rollover = true)
    {
        if (increments > 0)
        {
            dynamic min = options[0];
            dynamic max = options[1];
            this.which = this.which + this.increments;
            // Example: with min 0, max 10, increments 3 and which 9, the step gives 12. With
            // rollover, which jumps to 0 rather than 2; without it, which clamps to 10.
            if (this.which > max)
            {
                if (rollover)
                {
                    which = min;
                    return;
                }
                else
                {
                    which = max;
                    return;
                }
            }
        }
        else
        {
            var optionCount = this.options.Count;
            this.which = this.which + 1;
            // Stepping past the last index wraps to 0 whatever rollover says.
            if (this.which == optionCount)
            {
                which = 0;
            }
        }
    }
    public void dec(bool rollover = true)
    {
        if (increments > 0)
        {
            dynamic min = options[0];
            dynamic max = options[1];
            this.which = this.which - this.increments;
            if (this.which < min)
            {
                if (rollover)
                {
                    which = max;
                    return;
                }
                else
                {
                    which = min;
                    return;
                }
            }
        }
        else
        {
            var optionCount = this.options.Count;
            this.which = this.which - 1;
            if (this.which < 0)
            {
                // Stepping below 0 wraps to the last index, ignoring rollover.
                which = optionCount - 1;
            }
        }
    }
    public object _getValue()
    {
        if (increments > 0)
        {
            return this.which;
        }
        else
        {
            // In list mode the value is the element at index which.
            return this.options[(int)which];
        }
    }
    public void _setValue(dynamic v)
    {
        if (increments > 0)
        {
            this.which = v;
        }
        else
        {
            // In list mode writes are dropped.
            return;
        }
    }
    public virtual dynamic value
    {
        get
        {
            return _getValue();
        }
        set
        {
            _setValue(value);
        }
    }

}
