using UnityEngine;

public class Light
{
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
