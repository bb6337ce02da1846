/*
 * Maps the machine's 24 named coils onto hardware coil numbers and pushes configured pulse and PWM
 * values to each coil. The wiring row comes from pinAPI.systemWhichArray. createCoils builds the
 * name-to-coil dictionary from that row, and apply_settings must run after it, because each
 * settings update finds its coil by hardware number in that dictionary. Besides configuring coils,
 * apply_settings also caches some values as static fields (flipper power, scoop and knocker
 * pulses, launch range, magnet duties) for other code to read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class coilControl
{
    /// <summary>
    /// Keyed by coil name and filled only by createCoils; the lookups below by hardware number are
    /// linear scans over it.
    /// </summary>
    public static Dictionary<string, coil> coils = new Dictionary<string, coil>();
    public static int leftFlipperPower = 0;
    public static int rightFlipperPower = 0;
    public static int upperLeftFlipperPower = 0;
    public static int upperRightFlipperPower = 0;
    public static byte left_middle_scoop_high_pulse_time;
    public static byte softKnockerPulse = 0;
    /// <summary>
    /// Defaults of 5 and 13 hold only until apply_settings overwrites them from the game settings.
    /// </summary>
    public static byte launchLowest = 5;
    public static byte launchHighest = 13;
    public static byte magnetHoldDuty = 0;
    public static byte magnetCatchDuty = 0;

    /// <summary>
    /// Selects the row of coilMapping and must be 0 or 1, or any mapping lookup throws
    /// IndexOutOfRangeException.
    /// </summary>
    static int coilWiring = 0;
    /// <summary>
    /// Each row maps a logical slot (the position used in createCoils and apply_settings) to a
    /// hardware coil number. For example, slot 4, leftflipperhigh, is coil 19 on row 0 and coil 1
    /// on row 1. Each row holds 0 to 23 exactly once, so every hardware number names one coil.
    /// </summary>
    static int[,] coilMapping = new int[2, 24]  { {0,  1,  2,  3, 19, 20, 14, 15, 16,  9,  4,  5,  6,  7,  8, 10, 11, 12,  13, 17, 18, 21, 22, 23} ,    //coilmapping 0 - Mark three ----------------
                                            {16, 23, 18, 20,  1,  2,  8, 10,  0, 13, 19,  6, 22, 21,  3, 17,  9, 12,  15,  4,  7,  5, 14, 11}};   //coilmapping 1 - Mark IV --------------

    static coilControl()
    {
        // Empties the dictionary so it starts without entries before createCoils fills it.
        coils.Clear();

        coilWiring = pinAPI.systemWhichArray;
        Debug.Log($"Coil mapping to {coilWiring} system");
    }

    /// <summary>
    /// Calling this a second time throws ArgumentException on the first duplicate key, since Add is
    /// used rather than the indexer. The order of the names must stay aligned with the slot numbers
    /// used in apply_settings.
    /// </summary>
    public static void createCoils()
    {
        coils.Add("upperflipper_left", new coil(((byte)coilMapping[coilWiring, 0])));
        coils.Add("upperflipper_left_low", new coil(((byte)coilMapping[coilWiring, 1])));
        coils.Add("upperflipper_right", new coil(((byte)coilMapping[coilWiring, 2])));
        coils.Add("upperflipper_right_low", new coil(((byte)coilMapping[coilWiring, 3])));
        coils.Add("leftflipperhigh", new coil(((byte)coilMapping[coilWiring, 4])));
        coils.Add("leftflipperlow", new coil(((byte)coilMapping[coilWiring, 5])));
        coils.Add("rightflipperhigh", new coil(((byte)coilMapping[coilWiring, 6])));
        coils.Add("rightflipperlow", new coil(((byte)coilMapping[coilWiring, 7])));
        coils.Add("left_sling_coil", new coil(((byte)coilMapping[coilWiring, 8])));
        coils.Add("right_sling_coil", new coil(((byte)coilMapping[coilWiring, 9])));
        coils.Add("upper_PF_VUK", new coil((byte)coilMapping[coilWiring, 10]));
        coils.Add("drop_reset_up", new coil((byte)coilMapping[coilWiring, 11]));
        coils.Add("diverter", new coil((byte)coilMapping[coilWiring, 12]));
        coils.Add("rear_door_scoop", new coil((byte)coilMapping[coilWiring, 13]));
        coils.Add("drop_knock_down", new coil((byte)coilMapping[coilWiring, 14]));
        coils.Add("magnet", new coil((byte)coilMapping[coilWiring, 15]));
        coils.Add("autofire", new coil((byte)coilMapping[coilWiring, 16]));
        coils.Add("trough", new coil((byte)coilMapping[coilWiring, 17]));
        coils.Add("right_stop_post", new coil((byte)coilMapping[coilWiring, 18]));
        coils.Add("meat_grinder_divert", new coil((byte)coilMapping[coilWiring, 19]));
        coils.Add("left_middle_scoop", new coil((byte)coilMapping[coilWiring, 20]));
        coils.Add("left_front_scoop", new coil((byte)coilMapping[coilWiring, 21]));
        coils.Add("knocker", new coil((byte)coilMapping[coilWiring, 22]));
        coils.Add("shaker", new coil((byte)coilMapping[coilWiring, 23]));
    }

    public static void apply_settings(pinballController game)
    {
        // Re-reads the wiring row, so a value that differs from the one used in createCoils makes
        // every slot resolve to a different named coil.
        coilWiring = pinAPI.systemWhichArray;
        // The argument order is start pulse, start PWM, hold pulse, hold PWM. Coils given a hold
        // pulse of 0 are configured with no hold phase.
        updateCoilSettings((byte)coilMapping[coilWiring, 0], (byte)game.coil_settings.upperflipper_left_high.value, 100, 0, 0);
        upperLeftFlipperPower = (byte)game.coil_settings.upperflipper_left_high.value; //not strictly a coil, flipper PWM
        // Scales a 0–100 percentage to 0–255 with integer math. For example, 60 gives 60*255 =
        // 15300, and 15300/100 = 153. Multiplying before dividing keeps the precision that
        // dividing first would lose.
        upperLeftFlipperPower *= 255;
        upperLeftFlipperPower /= 100;

        updateCoilSettings((byte)coilMapping[coilWiring, 1], (byte)game.coil_settings.upperflipper_left_low.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 2], (byte)game.coil_settings.upperflipper_right_high.value, 100, 0, 0);
        upperRightFlipperPower = (byte)game.coil_settings.upperflipper_right_high.value; //not strictly a coil, flipper PWM
        upperRightFlipperPower *= 255;
        upperRightFlipperPower /= 100;

        updateCoilSettings((byte)coilMapping[coilWiring, 3], (byte)game.coil_settings.upperflipper_right_low.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 4], (byte)game.coil_settings.leftflipperhigh.value, 100, 0, 0);
        leftFlipperPower = (byte)game.coil_settings.leftflipperhigh.value; //not strictly a coil, flipper PWM
        leftFlipperPower *= 255;
        leftFlipperPower /= 100;
        
        updateCoilSettings((byte)coilMapping[coilWiring, 5], (byte)game.coil_settings.leftflipperlow.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 6], (byte)game.coil_settings.rightflipperhigh.value, 100, 0, 0);
        rightFlipperPower = (byte)game.coil_settings.rightflipperhigh.value; //not strictly a coil, flipper PWM
        rightFlipperPower *= 255;
        rightFlipperPower /= 100;

        updateCoilSettings((byte)coilMapping[coilWiring, 7], (byte)game.coil_settings.rightflipperlow.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 8], (byte)game.coil_settings.leftsling.value, 100, 0, 0);
        
        updateCoilSettings((byte)coilMapping[coilWiring, 9], (byte)game.coil_settings.rightsling.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 10], (byte)game.coil_settings.upper_PF_VUK.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 11], (byte)game.coil_settings.drop_reset_up.value, 100, 0, 0);

        // Unlike the pulse-only coils, the diverter and stop post get a 700 hold pulse at PWM 20.
        // The meat grinder diverter gets 2000 at PWM 30, and the magnet gets PWM 20 with no hold
        // pulse.
        updateCoilSettings((byte)coilMapping[coilWiring, 12], (byte)game.coil_settings.diverter.value, 100, 700, 20);

        updateCoilSettings((byte)coilMapping[coilWiring, 13], (byte)game.coil_settings.rear_door_scoop.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 14], (byte)game.coil_settings.drop_knock_down.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 15], (byte)game.coil_settings.magnet.value, 100, 0, 20);

        updateCoilSettings((byte)coilMapping[coilWiring, 16], (byte)game.coil_settings.autofire.value, 100, 0, 0);

        updateCoilSettings((byte)coilMapping[coilWiring, 17], (byte)game.coil_settings.trough.value, 100, 0, 0);
        
        updateCoilSettings((byte)coilMapping[coilWiring, 18], (byte)game.coil_settings.right_stop_post.value, 100, 700, 20);
        
        updateCoilSettings((byte)coilMapping[coilWiring, 19], (byte)game.coil_settings.meat_grinder_divert.value, 100, 2000, 30);

        updateCoilSettings((byte)coilMapping[coilWiring, 20], (byte)game.coil_settings.left_middle_scoop.value, 100, 0, 0);
        // This is only cached here and not sent through updateCoilSettings; the scoop's configured
        // pulse comes from the separate left_middle_scoop setting.
        left_middle_scoop_high_pulse_time = (byte)game.coil_settings.left_middle_scoop_high.value;

        updateCoilSettings((byte)coilMapping[coilWiring, 21], (byte)game.coil_settings.left_front_scoop.value, 100, 0, 0);

        softKnockerPulse = (byte)game.coil_settings.knockerSoft.value;
        updateCoilSettings((byte)coilMapping[coilWiring, 22], (byte)game.coil_settings.knocker.value, 100, 0, 0);

        // The shaker is the only coil started at 50 PWM rather than 100, with a 250 hold pulse at
        // 25.
        updateCoilSettings((byte)coilMapping[coilWiring, 23], (byte)game.coil_settings.shaker.value, 50, 250, 25);

        launchLowest = (byte)game.coil_settings.launchLowest.value;
        launchHighest = (byte)game.coil_settings.launchHighest.value;

        magnetHoldDuty = (byte)game.coil_settings.magnetHoldDuty.value;
        magnetCatchDuty = (byte)game.coil_settings.magnetCatchDuty.value;
    }

    static private void updateCoilSettings(byte coilNum, byte coilStartPulse, byte coilStartPWM = 100, int coilHoldPulse = 0, byte coilHoldPWM = 0)
    {
        // Turns the hardware number back into a name to reach the coil. If createCoils has not
        // run, the name is null and the dictionary indexer throws ArgumentNullException.
        coils[getCoilStringByIndex(coilNum)].configureCoil(coilStartPulse, coilStartPWM, coilHoldPulse, coilHoldPWM);
    }

    /// <summary>
    /// Returns false both when the matching coil hides itself and when no coil has that number, so
    /// callers cannot tell the two apart.
    /// </summary>
    static public bool showSetting(byte findIndex)
    {
        foreach (var cur in coils)
        {
            if(cur.Value.index == findIndex)
            {
                return(cur.Value.showInSettings);
            }
        }
        return false;
    }

    static public string getCoilStringByIndex(byte index)
    {
        foreach (var cur in coils)
        {
            if (cur.Value.index == index)
            {
                return (cur.Key);
            }
        }
        // Returned when no coil has the number, including any call made before createCoils.
        return null;
    }

    /// <summary>
    /// Returns a fresh copy of the keys, so changes to the array do not affect the dictionary.
    /// </summary>
    static public string[] get_coil_names()
    {
        List<string> names = new List<string>();

        foreach (var key in coils.Keys)
        {
            names.Add(key);

        }
        return names.ToArray();
    }

    /// <summary>
    /// Both name-based getters throw KeyNotFoundException for a name not added in createCoils.
    /// </summary>
    static public byte getPulse(string coilName)
    {
        return coils[coilName].mainPulse;
    }

    static public byte getNumber(string coilName) {
        return coils[coilName].index;
    }

    static public coil getCoil(byte coilNum)
    {
        // A byte cannot be negative, so this single check enforces the 0–23 range. An in-range
        // number can still yield null below if the coils have not been created yet.
        if(coilNum>23)
        {
            throw new ArgumentException("Coil number must be betwee 0 and 23");
        }
        foreach (var item in coils)
        {
            if(item.Value.index == coilNum)
            {
                return (coils[item.Key]);
            }
        }
        return null;
    }
}
