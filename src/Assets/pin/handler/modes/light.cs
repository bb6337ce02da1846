/*
 * Identifies one light by name and byte number; blinkLight sends that number with an RGB colour to
 * pinAPI.
 */
using UnityEngine;

public class Light
{
    /// <summary>
    /// Colours written as 0xRRGGBB values.
    /// </summary>
    public const int white = 0xFFFFFF, red = 0xFF0000, blue = 0x0000FF, yellow = 0xFFFF00;  // light show colour masks
    public string name;
    public byte num;

    public Light(string Name, byte Number)
    { 
        name = Name;
        num = Number;
    }

    public void pulse()
    {
    }

    public void blinkLight(byte r, byte g, byte b)
    {
        pinAPI.blinkLightSend(this.num, r, g, b, 7, 1, true);
    }

    public void on()
    {
    }

    public void off()
    {
    }
}
