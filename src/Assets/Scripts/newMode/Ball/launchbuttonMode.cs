/*
 * Tracks launch state for one ball: a power value zeroed at ball start or on reset, a
 * just-launched flag, and a default power taken from the autofire coil's pulse.
 */
using UnityEngine;

public class launchbuttonMode : Mode
{
    private pinballController game;

    public bool justlaunched;
    public byte default_power;
    public byte power;
    public launchbuttonMode(pinballController game) : base(game, 100, "launchbuttonmode", "game")
    {
        this.game = game;
        this.justlaunched = false;
        // Read once at construction, so later changes to the autofire pulse are not picked up
        // here.
        this.default_power = coilControl.getPulse("autofire");
        this.power = 0;
    }

    public bool evt_ball_started()
    {
        this.power = 0;
        return true;
    }

    public void reset_power()
    {
        this.power = 0;
    }

    public void reset_justlaunched()
    {
        this.justlaunched = false;
    }
}
