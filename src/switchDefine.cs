using System;

// how a switch is set up on the board
public class switchDefine
{
    public int number;
    public int ramp;
    public int debounce;
    public bool reversed;

    public switchDefine(byte number, int ramp, int debounce, bool reversed)
    {
        // Set from a byte, so a constructed define starts in the range 0 to 255.
        this.number = number;
        this.ramp = ramp;
        this.debounce = debounce;
        this.reversed = reversed;
    }
}
