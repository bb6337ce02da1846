/*
 * Builds two tables of light fixtures from a JSON config on first use: one keyed by name and one
 * keyed by byte number. It then sends the fixture count to pinAPI. The lookup methods translate
 * between names, numbers and labels. The blink and disable methods resolve a name to its number
 * before calling pinAPI.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;
using Newtonsoft.Json.Linq;

//--------------------------------
public class light
{
    public string name;
    public byte num;
    public string label;

    public light(string name, byte num, string label= "default_light")
    {
        this.name = name;
        this.num = num;
        this.label = label;
    }
}

public static class LightConfig
{
    public static Hashtable lightNumbers;
    public static Hashtable lights;
    public static int inserts_in_RGB_lampshow;
    public static int light_count;

    static LightConfig()
    {
        lightNumbers = new Hashtable();
        lights = new Hashtable();
        inserts_in_RGB_lampshow=76; // hard coded based on lightconfig.json
        string filename;
        // The config path depends only on the OS: Linux uses the deployment path and every other
        // platform uses the development path.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            filename = "/game/code/config/lightconfig.json";
        }
        else
        {
            filename = "C:/GameEngine_DEVELOPEMENT/config/lightconfig.json";
        }
        string json = File.ReadAllText(filename);
        JObject data = JObject.Parse(json);
        foreach (KeyValuePair<string, JToken> pair in data)
        {
            // Each top-level JSON property is one light and must carry "num" and "label" fields.
            byte num = (byte)data[pair.Key]["num"];
            string label = (string)data[pair.Key]["label"];
            lights.Add(pair.Key, new light(pair.Key, num, label));
            // Keys here are boxed bytes, so a lookup only matches with a byte key; a boxed int of
            // the same value is not equal to it. Two lights that share a num make Add throw, which
            // fails the whole static initializer.
            lightNumbers.Add(num, new light(pair.Key, num, label));
        }

        light_count = lights.Count;
        // The count is truncated to a byte, so more than 255 lights would wrap: 300 would be sent
        // as 44.
        pinAPI.setLightCount((byte)light_count);
    }

    public static object getLightNumber(string name)
    {
        // could use a dictionary, but simply number of light fixures in game preclude worrying about speed
        try
        {
            //------
            light l = (light)lights[name];
            // An unknown name makes the Hashtable return null, so reading num throws; the empty
            // catch turns that into a null result. A found number comes back as a boxed byte.
            return l.num;
        }
        catch 
        {
        }
        return null;
    }

    public static object getLightLabel(byte num)
    {
        // This lookup has no catch, so an unknown number throws when the label is read.
        // getLightName below behaves the same way.
        light l = (light)lightNumbers[num];
        return l.label;
    }

    public static object getLightName(byte num)
    {
        light l = (light)lightNumbers[num];
        return l.name;
    }

    public static void blink_light(string name, byte r, byte g, byte b)
    {
        pinAPI.blinkLightSend(((light)lights[name]).num, r, g, b, 7, 1, true);
        //---------------------
    }

    public static void disable_light(string name)
    {
        //------will lock out commands, both in tickled 0x02010000 mode or DOF mode
        light li;
        try
        {
            // The catch covers a null name, which makes the Hashtable indexer throw; an unknown
            // name instead yields null, which the next check handles.
            li =(light)lights[name];
        }
        catch 
        {
            Debug.Log("_____ERROR_WITH_LIGHT_____");
            return;
        }
        if (li == null)
        {
            Debug.Log("_____ERROR_WITH_LIGHT_____");
            return;
        }
        pinAPI.led_disable(li.num, 1, true);
        // be sure and call led_enable to unlock
    }

}
