using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Linq;
using System.IO.Ports;

/// <summary>
/// Static driver for the serial RGB light kit. Every command goes out through rgb_send as one fixed
/// 8-byte frame. Nothing is sent until connectRGB has succeeded.
/// </summary>
public static class rgbMode
{
    public static pinballController game;
    public static SerialPort lightKit;
    public static bool serialOpen;
    public static string portname;

    // Light kit opcodes
    public const byte 
    OPCODE_LIGHTSHOW = 0x10,
    OPCODE_SET_ALL = 0x11,
    OPCODE_SET_LED_TOPPER = 0x15,
    OPCODE_SET_LED_SPEAKERS = 0x16,
    OPCODE_SET_LED_BUTTONS = 0x17,
    OPCODE_SET_TOPPER_TYPE = 0x18,
    OPCODE_BUTTONS_ALL = 0xF0,
    OPCODE_BUTTONS_BLINK = 0xF1,
    OPCODE_BUTTONS_PULSE = 0xF2,
    OPCODE_SPEAKERS_ALL = 0xE0,
    OPCODE_SPEAKERS_TIMER = 0xEF,
    OPCODE_TOPPER_ALL = 0xD0;

    private static string lightKitPortNameWindows;
    private static bool connected = false;

    /// <summary>
    /// Opens the light kit port, using a fixed device path on Linux and pinAPI.RGBsystemCOM on
    /// Windows. Any other platform returns false without opening anything. Each call replaces
    /// lightKit with a new SerialPort object.
    /// </summary>
    public static bool connectRGB()
    {
        lightKitPortNameWindows = pinAPI.RGBsystemCOM;
        lightKit = new SerialPort();

        bool rval;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            try
            {
                lightKit.PortName = "/dev/jalteren";
                lightKit.ReadBufferSize = 4096;
                lightKit.WriteBufferSize = 4096;
                lightKit.BaudRate = 19200;
                // The 20 ms timeouts keep a stalled port from blocking the caller for long. A
                // write that times out throws, and rgb_send catches and logs it.
                lightKit.ReadTimeout = 20;
                lightKit.WriteTimeout = 20;
                lightKit.DtrEnable = false;
                lightKit.Open();
                // Drops anything left in the driver buffers so the first frame starts clean.
                lightKit.DiscardInBuffer();
                lightKit.DiscardOutBuffer();
                Debug.Log("RGB Lightkit Linux connection on port " + lightKit.PortName + " SUCCESS");
                // connected is only ever set true here and in the Windows branch. On failure it
                // keeps its old value, so if no open has ever succeeded, rgb_send keeps dropping
                // commands.
                connected = true;
                rval = true;
            }
            catch (Exception E)
            {
                Debug.Log("RGB Lightkit Linux connection on port " + lightKit.PortName + " FAIL: " + E);
                rval = false;
            }
            return rval;
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            try
            {
                lightKit.PortName = lightKitPortNameWindows;
                lightKit.ReadBufferSize = 4096;
                lightKit.WriteBufferSize = 4096;
                lightKit.BaudRate = 19200;
                lightKit.ReadTimeout = 20;
                lightKit.WriteTimeout = 20;
                lightKit.DtrEnable = false;
                lightKit.Open();
                lightKit.DiscardInBuffer();
                lightKit.DiscardOutBuffer();
                Debug.Log("RGB Lightkit Windows connection on port " + lightKit.PortName + " SUCCESS");
                connected = true;
                rval = true;
            }
            catch (Exception E)
            {
                Debug.Log("RGB Lightkit Windows connection on port " + lightKit.PortName + " FAIL: " + E);
                rval = false;
            }
            return rval;
        }
        return false;
    }

    /// <summary>
    /// Sends three separate frames, one per group, so the groups change one after another rather
    /// than in one command.
    /// </summary>
    public static void setAllCabinet(Color32 theColor)
    {
        setAll("topper", theColor);
        setAll("speakers", theColor);
        setAll("buttons", theColor);
    }

    /// <summary>
    /// Set all LEDs on a given object.
    /// </summary>
    /// <param name="which">
    /// Which LEDs on the object to light up:
    /// - "topper"
    /// - "speaker"
    /// - "speakers"
    /// - "button"
    /// - "buttons"
    /// </param>
    /// <param name="theColor">
    /// The color to assign every LED in the group.
    /// </param>
    /// <returns>
    /// Nothing.  
    /// This is an output message to the lightkit.
    /// </returns>
    public static void setAll(string which, Color32 theColor)
    {
        // Unknown names fall back to the topper; see getObjectIndex.
        byte target_object = getObjectIndex(which);

        // Pixel 0xFF addresses every LED in the group. setPixel with pixel 0xFF therefore sends
        // the same frame as this.
        rgb_send(target_object, 0xFF, theColor.r, theColor.g, theColor.b);
    }

    /// <summary>
    /// Set an individual LED in one of the light groups.
    /// </summary>
    /// <param name="which">
    /// Which LED group to target:
    /// - "topper"
    /// - "speaker"
    /// - "speakers"
    /// - "button"
    /// - "buttons"
    /// </param>
    /// <param name="pixel">
    /// Which LED to set (integer)
    /// </param>
    /// <param name="theColor">
    /// What color to paint the LED (Color struct)
    /// </param>
    /// <returns>
    /// Nothing. 
    /// This is an output message to the lightkit.
    /// </returns>
    public static void setPixel(String which, byte pixel, Color32 theColor)
    {
        byte target_object = getObjectIndex(which);

        rgb_send(target_object, pixel, theColor.r, theColor.g, theColor.b);
    }

    /// <summary>
    /// Fade from one color to another, for a single object, over many frames.  
    /// The LEDs are not individually addressed.
    /// </summary>
    /// <param name="which">
    /// Which LED group to target.  Pass one of the following:
    /// - "topper"
    /// - "speaker"
    /// - "speakers"
    /// - "button"
    /// - "buttons"
    /// </param>
    /// <param name="changePerFrame">
    /// How much to change the color value each frame.
    /// Range:  0-127
    /// </param>
    /// <param name="repeat">
    /// Whether or not to repeat the pattern. (boolean)
    /// </param>
    /// <param name="colorA">
    /// One of the colors in the fade
    /// </param>
    /// <param name="colorB">
    /// The other color in the fade
    /// </param>
    /// <returns>
    /// Nothing. 
    /// This is an output message to the lightkit.
    /// </returns>
    public static void setFade(
        string which,
        byte changePerFrame,
        bool repeat,
        Color32 colorA,
        Color32 colorB)
    {
        // The low nibble of the group byte selects the operation. 1 carries the per-frame step and
        // colorA, and 2 carries the repeat flag and colorB. A fade is always these two frames sent
        // back to back.
        byte target_object = getObjectIndex(which),
             target_object_2 = target_object;
        target_object |= 0x1;
        target_object_2 |= 0x2;
        byte repeat_byte;

        if (repeat)
            repeat_byte = 1;
        else
            repeat_byte = 0;

        rgb_send(target_object, changePerFrame, colorA.r, colorA.g, colorA.b);
        rgb_send(target_object_2, repeat_byte, colorB.r, colorB.g, colorB.b);
    }

    /// <summary>
    /// Create a flash effect for a single object.  
    /// Set of commands that causes the lights of one object to strobe 
    /// between two colors (from the present color to a given second color).
    /// </summary>
    /// <param name="which">
    /// Which LED group to target
    /// </param>
    /// <param name="speed">
    /// 4 possible speeds, im descending order:
    ///     Fastest
    ///     Medium
    ///     Slow
    ///     Slowest
    /// </param>
    /// <param name="frames">
    /// How long the total cycle should be:  255 total units of cycletime
    /// Will round down to nearest value based on speed:
    ///     Fastest = 15 For a total of 60 frames, my roughly 1/2 second..   15 + 30 + 15 = 60 frames.
    ///     Medium = 31 For a total of 124 frames, my roughly 1/2 second..  31 + 62 + 31 = 124 frames.
    ///     Slow = 47 For a total of 188 frames, my roughly 1/2 second..  47 + 94 + 47 = 188 frames.
    ///     Slowest = 63 For a total of 252 frames, my roughly 1/2 second..  63 + 126 + 63 = 252 frames.
    /// </param>
    /// <param name="whatColor">
    /// Color to strobe toward
    /// </param>
    /// <returns>
    /// Nothing. 
    /// This is an output message to the lightkit.
    /// </returns>
    public static void setFlash(string which, byte speed, byte frames, Color32 whatColor)
    {
        // Both values are clamped so that frames fits the low 6 bits and speed fits the top 2 bits
        // of a single byte.
        if (frames > 63)
            frames = 63;

        byte target_object = getObjectIndex(which);
        target_object |= 0x3;

        if (speed > 3)
            speed = 3;

        // Packs speed into bits 7-6 and frames into bits 5-0. For example, speed 2 and frames 20
        // give (2 << 6) | 20 = 0x94.
        speed = (byte)(speed << 6);
        speed = (byte)(speed | frames);

        rgb_send(target_object, speed, whatColor.r, whatColor.g, whatColor.b);
    }

    /// <summary>
    /// Controls the 7 segment displays in each speaker.
    /// </summary>
    /// <param name="whichNumber">
    /// Which number to show.  
    /// FF = no number.
    /// </param>
    /// <param name="whatColor">
    /// What color to make the displays.
    /// </param>
    public static void speakerClock(byte whichNumber, Color32 whatColor)
    {
        // 0x2D is the speaker group 0x20 with operation nibble 0xD.
        rgb_send(0x2D, whichNumber, whatColor.r, whatColor.g, whatColor.b);
    }

    /// <summary>
    /// Clear the speaker clocks.
    /// </summary>
    public static void speakerClockKill()
    {
        // Sends 0xFF as the number, which blanks the display, and sends the color as black.
        rgb_send(0x2D, 0xFF, 0, 0, 0);
    }

    /// <summary>
    /// Outdated, this actually affects every LED on a given object based on the command word:
    /// - "pause"
    /// - "unpause"
    /// - "kill"
    /// - "killpaused"
    /// - "previous"
    /// - "killall"
    /// Do not use this one
    /// </summary>
    /// <param name="which">
    /// Which LED group to target  (useless)
    /// </param>
    /// <param name="commandWord">
    /// What command to send
    /// </param>
    /// <returns>
    /// Nothing. 
    /// This is an output message to the lightkit.
    /// </returns>
    public static void sendCommand(String which, String commandWord)
    {
        // Decide which LED group to address first
        byte target_object = getObjectIndex(which),
             command = 0;

        // get the OPerator code
        target_object |= 0xE;

        // An unlisted word leaves command at 0 and the frame is still sent. "resume" is an alias
        // for "unpause", and "kill" and "killall" send the same code.
        switch (commandWord)
        {
            case "pause":
                command = 0x10;
                break;

            case "unpause":
            case "resume":
                command = 0x11;
                break;

            case "killpaused":
                command = 0x20;
                break;

            case "previous":
                command = 0x21;
                break;

            case "kill":
            case "killall":
                command = 0xFF;
                break;
        }

        // Only two payload bytes are sent; rgb_send pads the remaining three slots with zeros.
        rgb_send(target_object, command);
    }

    /// <summary>
    /// Runs a lightshow.
    /// </summary>
    /// <param name="whichShow">
    /// Which program to run: 0 to 63
    /// For Lightshows Version 1: Do not pass this an argument higher than 27, because it will crash.
    /// </param> 
    /// <param name="repeat">
    /// Run the light show forever
    /// </param>
    /// <param name="oneShotHold">
    /// Run the show one time, then stay.
    /// Not valid if "repeat" == true
    /// </param>
    /// <param name="red">
    /// Allow red channel.
    /// </param>
    /// <param name="green">
    /// Allow green channel.
    /// </param>
    /// <param name="blue">
    /// Allow blue channel.
    /// </param>
    /// <returns>
    /// Nothing. 
    /// This is an output message to the lightkit.
    /// </returns>
    public static void runShow(byte whichShow, bool repeat = true, bool oneShotHold = false, bool red = true, bool green = true, bool blue = true)
    {
        // cap the number at 63:
        if (whichShow > 63)
            whichShow = 63;

        // Repeat takes prevalence
        if (repeat == true)
            whichShow |= 0x40;  // bit 6
        else if (oneShotHold == true)
            whichShow |= 0x80;  // bit 7

        // The channel masks cover bits 7-5, 4-2 and 1-0. A disabled channel sends 0 in its slot.
        byte redChannel = 0xE0,
             greenChannel = 0x1C,
             blueChannel = 0x03;

        if (red == false)
            redChannel = 0x00;
        if (green == false)
            greenChannel = 0x00;
        if (blue == false)
            blueChannel = 0x00;

        // For example, show 5 with repeat sends 0x45 in the show byte. Show 5 with repeat false
        // and oneShotHold true sends 0x85.
        rgb_send(0x0F, whichShow, redChannel, greenChannel, blueChannel);
    }

    /// <summary>
    /// Translate a string to a byte object index by part of its name 
    /// </summary>
    /// <param name="which">
    /// Name of light object
    /// - "t" - "top" - "topper" - Top headpiece on all machines
    /// - "s" - "speaker" - "speakers" - Any speaker cabinet
    /// - "b" - "button" - "buttons" - Start buttons
    /// </param>
    /// <returns>byte representation of the opcode.</returns>
    public static byte getObjectIndex(String which)
    {
        // which must not be null, or ToLower throws. Matching ignores case.
        which = which.ToLower();
        byte rval;

        // The result holds the group in the high nibble (0x10, 0x20 or 0x30). Callers OR an
        // operation code into the low nibble.
        switch (which)
        {
            case "t":
            case "top":
            case "topper":
                rval = 0x10;
                break;

            case "s":
            case "speaker":
            case "speakers":
                rval = 0x20;
                break;

            case "b":
            case "button":
            case "buttons":
                rval = 0x30;
                break;

            // Any unrecognised name, including an empty one, targets the topper rather than
            // failing.
            default:
                rval = 0x10;
                break;
        }

        return rval;
    }

    /// <summary>
    /// Method that generates a properly formed command to the RGB lightkit 
    /// given a byte array of the payload.  
    /// </summary>
    /// <param name="cmd">
    /// An array of one or more bytes that constitute the command to send to 
    /// the lightkit.
    /// </param>
    /// <returns>
    /// Nothing.
    /// This is an actual message to the lightkit.  Will fail quietly.
    /// </returns>
    public static void rgb_send(params byte[] cmd)
    {
        // Frame layout is AA 55, then up to five payload bytes, then a checksum. Payload slots
        // that are not filled stay 0x00.
        byte checksum;

        if (connected == false)
        {
            Debug.LogError("RGB lightkit: hardware not connected");
            return;
        }

        if (cmd == null)
        {
            Debug.LogError("RGB lightkit: null command not sent");
            return;
        }

        if (lightKit == null)
        {
            Debug.LogError("RGB lightkit: Cannot send to a null serial device");
            return;
        }

        if (lightKit.IsOpen)
        {
            try
            {
                byte[] buf = new byte[8] { 0xAA, 0x55, 0x00, 0x00, 0x00,
                                                    0x00, 0x00, 0x00 };
                // The checksum starts at 0xFF and adds each payload byte with byte wraparound. For
                // example, speakerClockKill sends 2D FF 00 00 00: 0xFF + 0x2D + 0xFF = 0x22B, kept
                // as 0x2B, so the frame is AA 55 2D FF 00 00 00 2B.
                checksum = 0xFF;

                // More than five payload bytes overrun buf. The IndexOutOfRangeException is caught
                // below and nothing is written.
                for (int i = 0; i < cmd.Length; i++)
                {
                    buf[i + 2] = cmd[i];
                    checksum += cmd[i];
                }
                checksum &= 0xFF;
                buf[7] = checksum;

                // A failed or timed-out write is logged and dropped, with no retry.
                lightKit.Write(buf, 0, buf.Length);
            }
            catch (Exception E)
            {
                Debug.LogError("RGB lightkit: Serial send error: " + E);
            }
        }
        else
            Debug.LogError("RGB lightkit: Serial port not open");
    }

    /// <summary>
    /// Requires connectRGB to have created lightKit. connected is not cleared here, so later sends
    /// log "Serial port not open".
    /// </summary>
    public static void shutdown()
    {
        lightKit.Close();
    }

    public static void updateStuffOld()
    {
    }
}
