/*
 * Loads a lamp-show text file into per-frame lists of changed lamp colors, then plays one frame
 * per theTick call. The constructor converts the file straight away. convert counts the frames
 * from the first line, then reads 76 lamp rows and keeps only the lamps whose color differs from
 * the previous frame, stored as (lamp, r, g, b) byte groups. play hands the show to
 * lightShowManager, which is expected to call theTick. When a non-repeating show ends, it invokes
 * the callback, stops the show and turns the LEDs off. current_index is the shared playback cursor
 * that reset, resume and theTick move.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using UnityEngine;

public class LightShow
{
    public int priority = 100;
    public System.Delegate callback;

    public bool running;
    public bool resetOnResume;

    public int total_lights;
    public int current_index;
    public int totalFrames;
    public bool repeat;

    /// <summary>
    /// Key is the frame index. The value is a flat list of 4-byte groups: lamp index, red, green,
    /// blue.
    /// </summary>
    private Dictionary<int, List<byte>> animationData = new Dictionary<int, List<byte>>();

    #region Displaylampshow Conversion

    public LightShow(string FileName, int colorMask = 0xFFFFFF)
    {
        this.current_index = 0;
        this.total_lights = LightConfig.inserts_in_RGB_lampshow;
        this.repeat = false;
        this.running = false;
        this.resetOnResume = true;

        this.convert(FileName, colorMask);
    }

    public bool theTick()
    {
        //Normal animation
        if (this.current_index > this.totalFrames - 1)
        {
            // Past the last frame the cursor goes back to 0. With repeat set, the method falls
            // through and plays frame 0 in the same call; otherwise it ends the show and returns
            // false.
            this.reset();
            if (this.repeat == false)
            {
                if (this.callback != null)
                {
                    this.callback.DynamicInvoke();
                }
                lightShowManager.stop_show(this);

                //Shut off all 76 LEDs as a safety measure
                pinAPI.led_disable(0, 76, false);
                return false;
            }
        }

        // Each 4-byte group becomes one led_color call, so a frame with 3 changed lamps holds 12
        // bytes and sends 3 updates. w walks through the list.
        int count = this.animationData[this.current_index].Count / 4;
        int w = 0;
        while (count-- > 0)
        {
            pinAPI.led_color(animationData[this.current_index][w++],
                             animationData[this.current_index][w++],
                             animationData[this.current_index][w++],
                             animationData[this.current_index][w++],
                             1, false);

        }
        this.current_index += 1;
        return true;
    }

    /// <summary>
    /// Returns without starting when RGBsystem is 10 or light shows are disabled. Otherwise the
    /// passed callback, or null, replaces any earlier one.
    /// </summary>
    public void play(byte mask = 2, bool repeat = false, System.Delegate callback = null)
    {
        if (pinAPI.RGBsystem == 10)
        {
            return;
        }

        if (pinAPI.lightShowEnable == false)
        {
            return;
        }

        this.repeat = repeat;
        this.running = true;

        if (callback != null)
        {
            this.callback = callback;
        }
        else
        {
            this.callback = null;
        }

        lightShowManager.play_show(this, mask);
    }

    /// <summary>
    /// Stopping does not move current_index, so resume decides whether a later play starts over.
    /// The cancelled delay is the one registered under "earlyStop" with mode "LightShow".
    /// </summary>
    public void stop()
    {
        pinAPI.led_disable(0, 76, false);
        delaySystem.cancel_delayed("earlyStop", "LightShow");
        running = false;
        lightShowManager.stop_show(this);
    }

    public void reset()
    {
        this.current_index = 0;
    }

    /// <summary>
    /// resetOnResume is true from the constructor, so by default resuming starts again at frame 0.
    /// </summary>
    public void resume()
    {
        if (this.resetOnResume)
        {
            this.reset();
        }
    }

    public void convert(string filename, int colorMask)
    {
        string name = null;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            name = "/game/code/assets/lampshows/" + filename; // do the linux thingy
        }
        else
        {
            name = @"C:/GameEngine_DEVELOPEMENT/assets/lampshows/" + filename; // do the windows thingy
        }

        // First pass: the hex text of the first line holds six characters per frame, so 1200
        // characters give 200 frames.
        using (var reader = new StreamReader(name))
        {
            var line = reader.ReadLine();
            var hex = this.stripToHex(line);
            this.totalFrames = hex.Count() / 6;
        }

        // Second pass reopens the file so that row 0 is lamp 0. The file needs at least 76 lines,
        // each with a '|' followed by at least totalFrames × 6 hex characters.
        using (var reader = new StreamReader(name))
        {
            for (int i = 0; i < totalFrames; ++i)
            {
                this.animationData[i] = new List<byte>();
            }

            // The start alpha is 255 while parsed colors use alpha 0, so every lamp differs in
            // frame 0 and frame 0 always records all 76 lamps.
            var prev_pix = new Color32[76];
            for (int i = 0; i < 76; ++i)
                prev_pix[i] = new Color32(0, 0, 0, 255);
            for (int i = 0; i < 76; ++i)
            {
                var line = reader.ReadLine();
                var hex_list = this.stripToHex(line);
                for (int ndx = 0; ndx < totalFrames; ++ndx)
                {
                    string hex_byte = hex_list.Substring(ndx * 6, 6);
                    Color32 c = new Color32(byte.Parse(hex_byte.Substring(0, 2), NumberStyles.HexNumber),
                                            byte.Parse(hex_byte.Substring(2, 2), NumberStyles.HexNumber),
                                            byte.Parse(hex_byte.Substring(4, 2), NumberStyles.HexNumber),
                                            0);
                    Color32 animCol = new Color32(0, 0, 0, 0);
                    if (c.Equals(prev_pix[i]) == false)
                    {
                        // A channel is copied only when all eight of its mask bits are set.
                        // 0xFF00FF keeps red and blue and writes green as 0, and the default
                        // 0xFFFFFF copies all three.
                        if (colorMask > 0)
                        {
                            //Let's use a mask
                            if ((colorMask & 0xFF0000) == 0xFF0000)
                            {
                                animCol.r = c.r;
                            }

                            if ((colorMask & 0x00FF00) == 0x00FF00)
                            {
                                animCol.g = c.g;
                            }

                            if ((colorMask & 0x0000FF) == 0x0000FF)
                            {
                                animCol.b = c.b;
                            }

                        }
                        else
                        {
                            //It's a full lampShow, so you need to do the conversion                          
                            animCol = this.colorLightShowConvert(c);
                        }


                        animationData[ndx].Add((byte)i);
                        animationData[ndx].Add(animCol.r);
                        animationData[ndx].Add(animCol.g);
                        animationData[ndx].Add(animCol.b);
                        // prev_pix keeps the unmasked file color, so change detection works on the
                        // source colors, not on the masked output.
                        prev_pix[i] = c;

                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the trimmed text between the first and second '|'. A line with no '|' throws.
    /// </summary>
    public string stripToHex(string input)
    {
        return input.Split('|')[1].Trim();
    }

    /// <summary>
    /// Blue passes through unchanged; only red and green are scaled down.
    /// </summary>
    public Color32 colorLightShowConvert(Color32 color)
    {
        color.r = this.scaleR(color.r);
        color.g = this.scaleG(color.g);

        return color;
    }

    public byte scaleR(byte redIn)
    {
        // The cast truncates: 255 / 1.85 = 137.8 gives 137.
        return (byte)(redIn / 1.85f);
    }

    public byte scaleG(byte greenIn)
    {
        // 255 / 1.25 = 204, and 100 / 1.25 = 80.
        return (byte)(greenIn / 1.25f);
    }
    #endregion
}
