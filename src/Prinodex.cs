using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using UnityEngine;
using System;
using System.Threading;
using System.Text;
using System.IO;

/// <summary>
/// Static wrapper for the PINOTAUR board: it builds command packets, queues them on the serial
/// manager, and parses replies into events and switch states.
/// </summary>
public static class Prinodex
{
    //==================================================================
    // This is "the machine" system.  This is PRINODEX!!!
    //

    public static pinballController _game;


    // ** Variables
    //

    // "prinodexDevice" USB Device
    public static SerialPort prinodexDevice;

    // This is a list of the INPUT STATES  0x00 = NO  or  0x1 = YES  other than that.... it's an error
    public static List<int> keystates = new List<int>();
    /// <summary>
    /// Written together with keystates in updateSwitch and always holds the same value.
    /// </summary>
    public static List<int> rawkeystates = new List<int>();
    public static List<bool> isReversed = new List<bool>();

    // This is the number of lights
    public static int light_count = 0;
    public static bool lightshowrunning = false;

    // This is the system name as received by the machine
    public static string system_name = "";

    /// <summary>
    /// Set by the 0x6F fault replies.
    /// </summary>
    public static bool COIL_FAULT_DETECTED = false;

    public static bool emergency_shutdown = false;


    /// <summary>
    /// The last GI state sent for each of the 16 outputs, used by gi_state to skip repeats.
    /// </summary>
    public static bool[] gi_states = new bool[16];



    //==================================================================


    public static int keyPressed = 0;

    /// <summary>
    /// Per-switch counters of falling and rising edges. They only change while countActive is true.
    /// </summary>
    public static int[] switchRising = new int[96];
    public static int[] switchFalling = new int[96];
    public static bool[] switchExists = new bool[96];

    private static bool countActive = false;


    // List of max servo angles for servo motor mode 
    private static int[] servoMaxAngles = new int[6];

    /// <summary>
    /// Counts how many times switch 95's state has come back, and so limits machine_ready to the
    /// first two scans.
    /// </summary>
    private static int bootScans = 0;




    /// <summary>
    /// Fills 96 entries, one for each switch number 0–95, so the lists can be indexed by switch
    /// number straight away. They never grow after this.
    /// </summary>
    static Prinodex()
    {
        for (int i = 0; i < 96; i++)
        {
            keystates.Add(0);
            rawkeystates.Add(0);
            isReversed.Add(false);
        }
    }



    // Open a connection to PINOTAUR
    //
    public static bool Connect(pinballController game, string winCOMport = "COM5")
    {
        _game = game;
        // Only an IOException leads to the Windows fallback. Any other exception from this block
        // leaves Connect.
        try
        {
            // This is the actual device created by UDEV on Linux
            prinodexDevice = new SerialPort("/dev/pinheck");

            // These settings are used when opening the port.
            prinodexDevice.WriteBufferSize = 4096;
            prinodexDevice.ReadTimeout = 1;
            prinodexDevice.WriteTimeout = 10;

            // Open the port
            prinodexDevice.Open();
            // DTR is raised once on the udev device, which is then closed so that the manager
            // below can open the same path itself at 115200 baud.
            prinodexDevice.DtrEnable = true;
            prinodexDevice.Close();
            // If the manager's own open throws an IOException, control still falls into the
            // Windows branch below.
            serialManager = new SerialCommunicationManager("/dev/pinheck", 115200);

        }
        catch (System.IO.IOException)
        {
            try {
                // On Windows we open the specified port
                serialManager = new SerialCommunicationManager(winCOMport, 115200);
                Debug.Log("Connected PINOTAUR on Windows");                
            }
            catch (Exception)
            {
                Debug.Log("No PINOTAUR found on Windows");
                return false;
            }            
        }
        // Queued as the first command on the new connection.
        prinodex_flushChangedSwitched();
        return true;
    }



    // We need to make sure all the threads die when we shut ourselves down.
    //
    public static void shutdown()
    {
        // Force everything into shutdown mode just to be safe
        emergency_shutdown = true;

        // Now kill the serial manager thread
        Prinodex.serialManager.Stop();
    }

    // **** INPUTS ****
    //
    public static void setCountStatus(bool toWhat)
    {
        // Turns the edge counting in updateSwitch on or off.
        countActive = toWhat;
    }

    // ** TEST ROUTINE **
    //
    public static void prinodex_send(params byte[] cmd)
    {
        // Only queues the bytes. The write happens later on the send thread, and no reply is
        // waited for.
        serialManager.SendCommand(cmd);

    }

    // Boot Flag System
    //
    // '<o' command.  Returns "00" if we have cold booted.
    // '<O' is reset... clears the 0xABBA boot flag
    //
    public static void checkBootFlag()
    {
        // The reply arrives as opcode 'o'. No case for it appears in getThreadMessage, so it falls
        // into the default case there.
        byte[] cmd = { (byte)'<', (byte)'o', 0x81 };
        prinodex_send(cmd);
    }

    // Get the system name that's stored in PINOTAUR's EEPROM
    // Send command <0 and get back the system name
    //
    public static void systemName()
    {
        // Answered by case 0x00 in getThreadMessage, which fills system_name from a 9-byte
        // payload.
        byte[] cmd = { (byte)'<', (byte)0, 0x81 };
        prinodex_send(cmd);
    }

    // PINOTAUR Coil Fault Monitoring
    //
    // 0x68: enable coil error reporting, selected by a bit mask.
    //
    public static void coilErrorEnable(byte error_mask = 7)
    {
        // The default mask 7 sets the lowest three bits.
        byte[] cmd = { (byte)'<', (byte)'h', (byte)0x83, error_mask };
        prinodex_send(cmd);
    }

    // This command allows the host to retrieve the firmware version running on the PINOTAUR
    //
    public static void firmware()
    {
        // Answered by case 0x01, a 5-byte string raised as the FIRMWARE event.
        byte[] cmd = { (byte)'<', (byte)1, 0x81 };
        prinodex_send(cmd);
    }

    // This command allows the host to retrieve the API version
    //
    public static void api()
    {
        // Answered by case 0x02, a 5-byte string raised as the API event.
        byte[] cmd = { (byte)'<', (byte)2, 0x81 };
        prinodex_send(cmd);
    }

    // This will cause whichSwitch to automatically raise a coil when it becomes (0 or 1)
    // state.  Default behavior is 1, which triggers a coil when a state becomes ON
    //
    // Returns an answer if whichSwitch has already been linked to a coil.
    // 
    public static void setAutoAction(byte whichSwitch, byte whichCoil, int delay = 1, byte stateToTrigger = 1)
    {
        // A 1 becomes 0x40 and every other value becomes 0x20, so any non-1 value means "trigger
        // on 0".
        if (stateToTrigger == 1)
        {
            stateToTrigger = 0x40;
        }
        else
        {
            stateToTrigger = 0x20;
        }
        // The delay is sent big-endian in two bytes, e.g. 300 → 0x01 0x2C. Bits above 16 are
        // dropped.
        byte hi_delay = (byte)((delay >> 8) & 0xff);
        byte lo_delay = (byte)((delay)&0xff);

        // Every packet in this file is '<', an opcode, then a length byte equal to 0x80 + 2 ×
        // (bytes after it) + 1. Here five bytes follow, giving 0x8B. A new command must keep this
        // rule.
        byte[] cmd = { (byte)'<', 0x5B, 0x8B, whichSwitch, whichCoil, hi_delay, lo_delay, stateToTrigger };
        prinodex_send(cmd);
    }

    public static void setUpEOSswitch(byte eos_sw, byte which_high_coil, byte coil_type)
    {
        byte[] cmd = { (byte)'<', 0x5e, 0x87, eos_sw, which_high_coil, coil_type };
        prinodex_send(cmd);
    }

    // Command byte 0x5C [92]: "clear_auto_action()"
    public static void clearAutoAction(byte whichSwitch)
    {
        byte[] cmd = { (byte)'<', 0x5C, 0x83, whichSwitch };
        prinodex_send(cmd);
    }

    // Command byte [89] will tell PINOTAUR to report back which switch
    // last changed it's active state
    //
    public static void prinodex_getChangedSwitched()
    {
        // Answered by case 0x59, which updates keystates and returns "_active" or "_inactive".
        byte[] cmd = { (byte)'<', (byte)'Y', 0x81 };
        prinodex_send(cmd);
    }
    public static void prinodex_flushChangedSwitched()
    {
        byte[] cmd = { (byte)'<', (byte)'_', 0x81 };
        prinodex_send(cmd);
    }

    public static void setReportType(byte type)
    {
        byte[] cmd = { (byte)'<', (byte)'W', 0x83, type };
        prinodex_send(cmd);
    }

    // setSwitchRamp(int which, int ramp) 
    // cmd byte 0x50 [80]
    // Possible values for ramp are 0 or 1.  which is switch numbet 0-95
    //
    // setting to 1 will cause switch NOT TO SPIN COIL at all.  Useful for flipper buttons.
    //
    public static void setRamp(int which, int ramp)
    {
        // which and ramp are cast to bytes. Switch numbers are expected in 0–95.
        byte[] cmd = { (byte)'<', (byte)'P', 0x85, (byte)which, (byte)ramp, };
        prinodex_send(cmd);
    }

    // setDebounce(int which, int debounce) 
    // cmd byte 0x51 [81]
    //
    // This command sets the amount of time a switch must sit in either
    // a high state or a low state before it triggers upon it's transition.
    // Debounce value is a 16 bit number.  units are in ms
    //
    // which selects the switch number 0-95
    //
    public static void setDebounce(int which, int debounce)
    {
        // The debounce is sent big-endian, e.g. 20 ms → 0x00 0x14. Only the low 16 bits of
        // debounce are kept.
        byte[] cmd = {(byte)'<', (byte)'Q', 0x87, (byte)which, (byte)((debounce >> 8) & 0xFF), (byte)(debounce & 0xFF) };
        prinodex_send(cmd);
    }

    // clearSwitch(int which, byte state) 
    // cmd byte 0x52 [82]
    //
    // This command will clear the switch debounce counters. 
    // If a switch is LOW, it will set it to a HIGH state
    // and if the state is already HIGH it will set it to a LOW state
    //
    // Cautionary note, if a switch is already in a transient debounce based state,
    // this will clear it's debounce counters, and cause switch state input.
    //
    public static void clearSwitch(int which, byte state = 0)
    {
        byte[] cmd = { (byte)'<', (byte)'R', 0x85, (byte)which, state };
        prinodex_send(cmd);
    }



    // (BATCH 9) 0x1d (batch_profile): Send this command to perform an input data reporting speed test
    //

    public static void profile()
    {
        // The argument 1 selects profile; profile_fast sends 2 instead.
        byte[] cmd = { (byte)'<', 0x1d, 0x83, (byte)1 };
        prinodex_send(cmd);
    }
    public static void profile_fast()
    {
        byte[] cmd = { (byte)'<', 0x1d, 0x83, (byte)2 };
        prinodex_send(cmd);
    }

    // (BATCH 10) 0x58: Send this command and PINOTAUR will report the state of a given switch
    //
    public static void get_switch_state(byte which)
    {
        // Answered by case 0x58, which updates keystates for this switch and returns its number.
        byte[] cmd = { (byte)'<', (byte)'X', (byte)0x83, which };
        prinodex_send(cmd);
    }

    // PINOTAUR 0x16 command - 
    // Immediately shut down the specified coil, and mark it with a flag, preventing it
    // from being pulsed.
    //
    // which: value for coil
    //
    public static void disable_coil(byte which)
    {
        // The coil stays blocked after this, and enable_coil sends nothing to undo it.
        byte[] cmd = { (byte)'<', (byte)'\u0016', (byte)0x83, which };
        prinodex_send(cmd);
    }

    public static void enable_coil(byte which)
    {
        // this doesn't exist anymore.  Software should implement this.
    }

    // Set the Hold Current for ALL high current coils, to a specified current in milliamps
    //
    // _current: the milliamp target
    //
    public static void setCoilIdleCurrentMax(int current)
    {
        // Big-endian milliamps, e.g. 2000 → 0x07 0xD0.
        byte current_hi = (byte)((current >> 8) & 0xFF);
        byte current_lo = (byte)((current)&0xFF);

        byte[] cmd = { (byte)'<', 0x10, 0x85, current_hi, current_lo };
        prinodex_send(cmd);
    }

    // (BATCH 12) 0x0F (set_coil_report_state): This command determines whether PINOTAUR will
    // report back the average (using low pass filter circuit and RC high pass feedback)
    // current through each coil.  The default for this after boot is 0.
    //
    // With this setting == 1, PINOTAUR will report back the average current milliamps of
    // every coil sent an opcode packet.  When a coil opcode packet is aborted for any reason
    // (an exception returned from any other command block contained within the opcode packet,
    // OR, if the coil has been shut off by a thermal warning detected by the firmware that
    // the coil is hot and we must turn it off to prevent damage) PINOTAUR will not send
    // back a coil current reading.
    //
    // state: a boolean value, 1 or 0; 1 for ON, 0 for OFF
    //
    public static void setCoilReportState(byte state)
    {
        // While this is 1, coil readings come back under opcode 0x0F and are only logged.
        byte[] cmd = { (byte)'\u003C', (byte)'\u000F', (byte)0x83, state };
        prinodex_send(cmd);
    }

    public static void enable_coils()
    {
        // A single opcode '`' with 1 or 0 switches all coils together.
        byte[] cmd = { (byte)'<', (byte)'`', (byte)0x83, (byte)1 };
        prinodex_send(cmd);
    }

    public static void disable_coils()
    {
        byte[] cmd = { (byte)'<', (byte)'`', (byte)0x83, (byte)0 };
        prinodex_send(cmd);
    }

    // This command allows the host to specify a certain number of milliseconds that
    // the routine pules_coils_with_wait() is instructed to wait before attempting
    // to pulse ANY solenoid coil on the PINOTAUR v1.5.x or later with ANY pulse type.
    //
    // which: values 0 to 7 only
    //
    // ms: a value from 0-255
    //
    // case: 0x19;
    // name: 'recycle_coil';
    // use: 0x19 which ms
    //
    public static void recycle_coil(byte which, byte ms) // send timed delay specific to any coil
    {
        // which is expected in 0–7 and ms in 0–255. Both are sent as given, with no range check.
        byte[] cmd = { (byte)'<', (byte)'\u0019', (byte)'\u0085', which, ms };
        prinodex_send(cmd);
    }

    public static void pulse(string name, byte ms = 0x00)
    {
        // The name is turned into a coil number by coilControl, and then the packet is built the
        // same way as in the byte overload.
        byte which = coilControl.getNumber(name);
        byte[] cmd = { (byte)'<', (byte)'\u0017', (byte)'\u0085', which, ms };
        prinodex_send(cmd);
    }
    public static void pulse(byte which, byte ms = 0x00)
    {
        byte[] cmd = { (byte)'<', (byte)'\u0017', (byte)'\u0085', which, ms };
        prinodex_send(cmd);
    }

    // 0x1e; setup_flipper( which, coil1 = 255, coil2 = 255, coil3 = 255, coil4 = 255 );
    //
    // The first byte of data denotes the switch to attach to.
    // The second byte of data denotes the coil on PINOTAUR to be attached.
    // The third byte (optional) will also attach another coil to a switch.
    //
    public static void attachFlipperButton(byte which, byte coil1, byte coil2 = 255, byte coil3 = 255, byte coil4 = 255)
    {
        // Same packet as setup_flipper. Here coil1 must be given.
        setup_flipper(which, coil1, coil2, coil3, coil4);
    }

    public static void setup_flipper(byte which, byte coil1 = 255, byte coil2 = 255, byte coil3 = 255, byte coil4 = 255)
    {
        // 255 fills any coil slot that is not used, so only coil1 is required for a single-coil
        // flipper.
        byte[] cmd = {
            (byte)'<',
            (byte)'\u001e',
            (byte)'\u008B',
            which,
            coil1,
            coil2,
            coil3,
            coil4
        };
        prinodex_send(cmd);
    }

    // Change the coil type attached to a high current driver on the PINOTAUR.
    // High coil high current drivers are numbered as values in indirect C code array order 0 through 7.
    //
    // whichHighCoil: select one of the 8 high current drivers on PINOTAUR v1.5.0 - v1.5.3
    //
    // coilType:  The available options for the coil type as
    //
    // 'J': 0x4A log_hi_coil_type - this is the default value, and is the slowest mode, but most protective
    //                              mode for general coil protection
    // 'K': 0x4B gottlieb - works for system 1 pinbals, unless you connect to PINOTAUR's linear voltage
    //                              regulator rail
    // 'M': 0x4D bally      - works with all bolt-on factory generation machines, plus machines made
    //                              after that, as later generation machines are likely to be 18V+ switching
    //                              rail regulator machines.  Wired for COIL RAIL 1: this mode uses the switching
    //                              voltage for both the HI and LO FET drivers.  If you are using this mode, make
    //                              sure your voltage is still good.
    // 'N': 0x4E arduino    - works for most arduinos
    // 'O': 0x4F data_east  - works for data east machines and biased arduino setup
    //
    // No confirmation response message code is returned to verify data transmission.
    //
    // Security Note:  remember to send this command immediately on boot!  We don't store any
    // of these coil configuration settings in prinodex (yet).
    //
    // Command byte 0x5d [93]
    //
    public static void setCoilFlipperType(byte whichHighCoil, byte coilType)
    {
        // The firmware gives no reply. The comment above says this must be resent after every
        // boot.
        byte[] cmd = { (byte)'<', (byte)']', 0x85, whichHighCoil, coilType };
        prinodex_send(cmd);
    }

    // 0x62; batch_motor_enable
    // Enable the primary motor power supply used for DC motor and servo motor operation.
    //
    public static void motorEnable(byte offOn)
    {
        byte[] cmd = { (byte)'<', (byte)'b', (byte)0x83, offOn };
        prinodex_send(cmd);
    }

    // (BATCH 18) Command Byte: 0x61; batch_flipper_enable
    // Enable power supply compatability for bally only solenoid bus option
    //
    public static void flipper_enable(byte onoff)
    {
        byte[] cmd = { (byte)'<', (byte)'a', (byte)0x83, onoff };
        prinodex_send(cmd);
    }

    // (BATCH 3) 0x18 (set_coil_pulse_time): This command specifies the number of milliseconds
    // that we need to pulse the coil
    //
    // which: range 0...7
    // msecs: range 8 ~ 255 ( 8-bit integer primitives )
    //
    public static void set_coil_pulse_time(byte which, byte msecs)
    {
        byte[] cmd = { (byte)'<', (byte)'\u0018', (byte)'\u0085', which, msecs };
        prinodex_send(cmd);
    }

    // (BATCH 4) 0x13 (set_coil_hold_pwm): This command specifies the on time in milliseconds out
    // of a 1000ms period that we are to keep the coil on for (left turned) or the
    // percentage that we keep the coil on for (right turned data)
    //
    // which:  as usual, solenoid band pin 0 thru 7
    // onTime: range is 0...255
    // period: 100-merely reduces the power of the coil -> ms on-time of total 1000 timer
    //
    // denominated by 1000ms, Mosfet is on onTime milliseconds,
    // turned off 1000 - onTime milliseconds
    //
    public static void set_coil_hold_pwm(byte which, byte onTime, byte period)
    {
        byte[] cmd = { (byte)'<', (byte)'\u0013', (byte)'\u0087', which, onTime, period };
        prinodex_send(cmd);
    }

    // (BATCH 2) 0x11 (set_coil_hold_time): This command specifies the amount of time to hold the coil at after the solenoid's pulse
    // time has expired. The set_coil_hold_pwm() command uses this value to calculate the amount of
    // time to release the coil for each pulse within a 1 second time frame.
    //
    // We limit the user's ability to specify a value above 65,535.
    //
    // time: specify hold time in milliseconds
    //
    public static void set_coil_hold_time(byte which, int onTime)
    {

        // Only the upper bound is clamped. A negative value goes out as its low 16 bits, e.g. -1 →
        // 0xFF 0xFF.
        if (onTime > 65535)
        {
            onTime = 65535;
        }

        byte onTimeHiByte = (byte)((onTime >> 8) & 0xFF);
        byte onTimeLoByte = (byte)((onTime) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'\u0011', (byte)'\u0087', which, onTimeHiByte, onTimeLoByte };
        prinodex_send(cmd);
    }

    // (BATCH 6) 0x1f (set_next_coil): 8 coil option
    //
    // coilFrom: set a coil number between 0 ~ 7
    // coilTo:  set a coil number between 0 ~ 7

    public static void set_next_coil(byte coilFrom, byte coilTo)
    {
        byte[] cmd = { (byte)'<', (byte)'\u001f', (byte)'\u0085', coilFrom, coilTo };
        prinodex_send(cmd);
    }

    // (BATCH 5) 0x1c (set_coil_current): This command specifies the high current value that we will momentarily
    // set solenoid coil MOSFET drivers to when the pulse_coil( 0x17 ) command is given.
    // We limit the user's ability to specify a value above 65,535.
    //
    // normalCurrent: specify hold current in milliamps
    //
    // maxCurrent: Range is 0 -> 65,535 milliamps
    //
    public static void set_coil_current(byte which, int normalCurrent, int maxCurrent)
    {
        // Both currents are capped at 16 bits before splitting, so 70000 is sent as 65535 (0xFF
        // 0xFF).
        if (normalCurrent > 65535)
        {
            normalCurrent = 65535;
        }
        if (maxCurrent > 65535)
        {
            maxCurrent = 65535;
        }

        // Big-endian, e.g. 1500 mA → 0x05 0xDC.
        byte normalCurrent_highByte = (byte)((normalCurrent >> 8) & 0xFF);
        byte normalCurrent_lowByte = (byte)((normalCurrent) & 0xFF);

        byte maxCurrent_highByte = (byte)((maxCurrent >> 8) & 0xFF);
        byte maxCurrent_lowByte = (byte)((maxCurrent) & 0xFF);

        byte[] cmd = { (byte)'\u003c', (byte)'\u001c', (byte)'\u008B', which, normalCurrent_highByte, normalCurrent_lowByte, maxCurrent_highByte, maxCurrent_lowByte };
        prinodex_send(cmd);
    }

    // This command will instruct the machine to tell the light bank boundary.
    // It assumes 1 light per port.  You can't define the start this way, it starts
    // at 0 and finishes at the end of bank 0.
    // 
    public static void setLightBank(byte bank_0_end, byte bank_1_end)
    {
        // light_count is one past the last index of bank 1, e.g. bank_1_end 59 gives 60 lights.
        // 255 gives 256.
        light_count = bank_1_end + 1;
        byte[] cmd = { (byte)'<', (byte)':', (byte)'\u0085', bank_0_end, bank_1_end };
        prinodex_send(cmd);
    }


    public static void blinkLightSend(byte which, byte r, byte g, byte b, byte speed = 0x07, byte howmany = 0x01)
    {
        byte[] cmd = { (byte)'<', (byte)'1', (byte)'\u008D', which, r, g, b, speed, howmany };
        prinodex_send(cmd);
    }

    public static void pulseLightSend(byte which, byte r, byte g, byte b, byte speed = 0x01, byte howmany = 0x01)
    {
        byte[] cmd = { (byte)'<', (byte)'2', (byte)'\u008D', which, r, g, b, speed, howmany };
        prinodex_send(cmd);
    }

    public static void set_all_RGB(byte r, byte g, byte b)
    {
        // Starts at light 0. howmany is a byte, so only the low 8 bits of the count are sent.
        byte howmany = (byte)LightConfig.light_count;
        led_color_send(0, r, g, b, howmany);
    }

    public static void rgbSync(byte status)
    {
        byte[] cmd = { (byte)'<', (byte)'8', (byte)'\u0083', status };
        prinodex_send(cmd);
    }

    public static void led_color_send(byte which, byte r, byte g, byte b, byte howmany = 0x01)
    {
        byte[] cmd = { (byte)'<', (byte)'0', (byte)'\u008B', which, r, g, b, howmany };
        prinodex_send(cmd);
    }

    // System 11 Light Show - Stop
    //
    public static void lightShowControl(LIGHTSHOWMASK lm)
    {
    }

    public static void newLightShowControlMask()
    {
        // The mask 2 is fixed here. The bit meanings are given in the trailing note.
        byte[] cmd = { (byte)'<', (byte)'?', (byte)'\u0083', (byte)2 }; // bit 0 disables 2812 bank, bit 1 disables videmo bank
        prinodex_send(cmd);
    }

    // Lightshow controls now allow for a bit mask.  
    //
    public static void lightshowEnable(bool state, byte mask)
    {
        // lightshowrunning is set before the packet is queued, so it reflects what was asked for,
        // not any reply.
        if (state)
        {
            lightshowrunning = true;
            byte[] cmd = { (byte)'<', (byte)'?', (byte)'\u0083', mask };
            prinodex_send(cmd);
            return;
        }

        lightshowrunning = false;
        // Turning the show off always sends mask 0, whatever mask was passed.
        byte[] cmd2 = { (byte)'<', (byte)'?', (byte)'\u0083', (byte)0 }; // 0 enables bank 0, 1 enables bank 1, 2 enables banks 0 and 1
        prinodex_send(cmd2);
    }

    //
    // PRINODEX TEST ROUTINE
    //

    /// <summary>
    /// System 11 Light Show - Frame Done
    //
    // 0x3d; lightshow_frame_done;
    /// </summary>
    public static void lightShowFrameDone()
    {
        byte[] cmd = { (byte)'<', (byte)'=', (byte)0x81 };
        prinodex_send(cmd);
    }

    // gi_state;
    //
    // which - 0 -> 15, 4 bit primitive datatype as GI representation
    // on  - to set the current -> 1 or 0; on or off. 
    // on = 0x0B // off = 0x0C.
    //
    public static void gi_state(byte which, bool onoff)
    {
        // Numbers above 15 are ignored, because gi_states has 16 slots.
        if (which > 15)
        {
            return;
        }

        // gi_states caches the last value sent. A repeated value sends nothing, and since the
        // array starts all false, a first call with false sends nothing either.
        if (onoff == gi_states[which])
        {
            return;
        }

        // The cache is updated before sending, so a later identical call is skipped even if this
        // packet is lost.
        gi_states[which] = onoff;

        byte _onoff;

        if (onoff)
        {
            _onoff = 0x0B;
        }
        else
        {
            _onoff = 0x0C;
        }

        byte[] cmd = { (byte)'<', _onoff, (byte)0x83, which };
        prinodex_send(cmd);
    }

    public static void setIdleStrainParam(byte which, int cooldown, int strainramp)
    {
        // Both values go out big-endian in 16 bits each, cooldown first.
        byte cooldown_hi = (byte)((cooldown >> 8) & 0xFF);
        byte cooldown_lo = (byte)((cooldown) & 0xFF);

        byte ramp_hi = (byte)((strainramp >> 8) & 0xFF);
        byte ramp_lo = (byte)((strainramp) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'K', (byte)'\u008B', which, cooldown_hi, cooldown_lo, ramp_hi, ramp_lo };
        prinodex_send(cmd);
    }

    // 0x70; motor_bank_type
    public static void motorBankType(byte which, byte modetype)
    {
        byte[] cmd = { (byte)'<', (byte)'p', (byte)'\u0085', which, modetype };
        prinodex_send(cmd);
    }

    // Command byte 0x7e [126], name: "disable_servo()"
    //
    // For the respective motor, pass in 0-6
    public static void disableServo(byte which)
    {
        byte[] cmd = { (byte)'<', (byte)'~', (byte)'\u0083', which };
        prinodex_send(cmd);
    }

    // 0x42 (66 dec), name: set_servo_current_limits
    //
    // [1] - byte         high byte
    // [2] - byte         low byte
    // [3] - byte         high byte
    // [4] - byte         low byte
    // [5] - byte         high byte
    // [6] - byte         low byte
    //
    // which = which stepper/dc motor you are sending this command to
    // idle_current = normal current when not in motion
    // move_current = current to be delivered while the motor is under load
    // stall_current = current to push when the motor is stalled
    //

    // 0x42: set_servo_current_limits
    public static void setServoCurrentLimits(byte which, int idle_current, int move_current, int stall_current)
    {
        // Idle, move and stall currents are sent in that order, each as high byte then low byte.
        byte _ic_hbyte = (byte)((idle_current >> 8) & 0xFF);
        byte _ic_lbyte = (byte)((idle_current) & 0xFF);
        byte _mc_hbyte = (byte)((move_current >> 8) & 0xFF);
        byte _mc_lbyte = (byte)((move_current) & 0xFF);
        byte _sc_hbyte = (byte)((stall_current >> 8) & 0xFF);
        byte _sc_lbyte = (byte)((stall_current) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'B', 0x8F, which, _ic_hbyte, _ic_lbyte, _mc_hbyte, _mc_lbyte, _sc_hbyte, _sc_lbyte };
        prinodex_send(cmd);
    }

    // *******************************
    // 0x44: set_inrush_grace_period;
    // byte whichServo
    // graceMs = grace period in milliseconds
    //
    public static void setInRushGracePeriod(byte whichServo, int graceMs = 150)
    {
        // With the default 150 ms the payload is 0x00 0x96.
        byte[] cmd = { (byte)'<', (byte)'D', (byte)'\u0087', whichServo, (byte)((graceMs >> 8) & 0xFF), (byte)((graceMs) & 0xFF) };
        prinodex_send(cmd);
    }

    // 0x7f - Left Over from PINOTAUR v1.3.3
    public static void setServoScaler(byte which, int pulse_min = 1200, byte mult = 37)
    {
        // Uses the same opcode 0x7f as setServoPulseConfig. Only the length byte (0x89 against
        // 0x8F) and the payload differ.
        byte pulse_min_hi = (byte)((pulse_min >> 8) & 0xFF);
        byte pulse_min_lo = (byte)((pulse_min) & 0xFF);
        byte[] cmd = { (byte)'<', (byte)'\u007f', (byte)'\u0089', which, pulse_min_hi, pulse_min_lo, mult };
        prinodex_send(cmd);
    }

    // function: set_servo_pulse_config
    //
    // [0] - byte         start_of_packet;
    // [1] - byte         opcode 127
    // [2] - byte         net byte length
    // [3] - byte         which servo
    // [4] - byte         high byte
    // [5] - byte         low byte
    // [6] - byte         high byte
    // [7] - byte         low byte
    // [8] - byte         high byte
    // [9] - byte         low byte
    //
    // pulse_min = minimum pulse value - any value at or below this pulse value == 0 degrees
    // pulse_width = pulse length from minima to maxima
    // maxAngle = maximum servo angle (0 to 180)
    //

    // 0x7f: set_servo_pulse_config
    //
    public static void setServoPulseConfig(byte which, int pulse_min = 1000, int pulse_width = 1000, int maxAngle = 180)
    {
        // which must be 0–5, since servoMaxAngles has six slots and is indexed below. maxAngle is
        // kept so that setServo can reject larger angles.
        byte pulse_min_hi = (byte)((pulse_min >> 8) & 0xFF);
        byte pulse_min_lo = (byte)((pulse_min) & 0xFF);
        byte pulse_width_hi = (byte)((pulse_width >> 8) & 0xFF);
        byte pulse_width_lo = (byte)((pulse_width) & 0xFF);
        byte maxAngle_hi = (byte)((maxAngle >> 8) & 0xFF);
        byte maxAngle_lo = (byte)((maxAngle) & 0xFF);

        // use this to make sure we don't overshoot our motor....
        servoMaxAngles[which] = maxAngle;

        byte[] cmd = {
            (byte)'<',
            (byte)'\u007f',
            (byte)'\u008F',
            which,
            pulse_min_hi,
            pulse_min_lo,
            pulse_width_hi,
            pulse_width_lo,
            maxAngle_hi,
            maxAngle_lo
        };
        prinodex_send(cmd);
    }

    // LA-Hobby Servo Motor Timer based positioning
    //
    public static void move180ServoMotor(byte whichServo, byte angle, uint ms, byte change_ticks)
    {
        byte[] cmd = { (byte)'<', (byte)'{', (byte)'\u008B', whichServo, angle, (byte)3, (byte)232, (byte)10 };
        prinodex_send(cmd);
    }

    public static void moveContServoMotor(byte which, byte angle, uint ms, byte change_ticks)
    {
        // Only the low 16 bits of ms are sent, high byte first.
        byte ms_hi = (byte)((ms >> 8) & 0xFF);
        byte ms_lo = (byte)((ms) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'|', (byte)'\u008B', which, angle, ms_hi, ms_lo, change_ticks };
        prinodex_send(cmd);
    }

    // 0x7a: set_servo_position
    //
    public static void setServo(byte which_servo, int angle)
    {

        // Angles outside 0..servoMaxAngles[which_servo] are silently ignored. Until
        // setServoPulseConfig has run for this servo, its max is 0 and only angle 0 gets through.
        if (angle < 0 || angle > servoMaxAngles[which_servo])
        {
            return;
        }

        // The angle is sent big-endian, e.g. 180 → 0x00 0xB4.
        byte hi_angle = (byte)((angle >> 8) & 0xFF);
        byte lo_angle = (byte)((angle) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'z', (byte)'\u0087', which_servo, hi_angle, lo_angle };
        prinodex_send(cmd);
    }

    public static void stepperHome(byte which, byte direction, int speed, byte homeSwitch, int steps, byte offset)
    {
    }

    public static void stepperRead(byte which)
    {
    }

    public static void stepperStop(byte which)
    {
    }

    // which:     0x00 = x, 0x01 = y, 0x02 = z, 
    // direction: 0x00 = for, 0x01 = back
    // steps:     step count
    //
    public static void stepperMove(byte which, byte direction, int steps)
    {
    }

    public static void stepperSpeed(byte which, int speed)
    {
    }

    // Set the limits for runs high or low safe limits
    // which will tell us which motor to send this to
    // high is high frequency for a run
    // low is low frequency run - not read to use for 1.3.2
    public static void stepperLimits(byte which, int high, int low)
    {
    }

    public static void dcTarget()
    {
    }
    public static void dcRead()
    {
    }
    public static void dcSet()
    {
    }

    public static void servoTarget()
    {
    }
    public static void servoRead()
    {
    }
    public static void servoSet()
    {
    }

    public static void profileAMotor(byte which)
    {
        byte[] cmd = { (byte)'<', (byte)'@', (byte)0x83, which };
        prinodex_send(cmd);
    }

    public static void readLastCoilCurrent(byte which)
    {
        byte[] cmd = { (byte)'<', (byte)'\u001a', (byte)0x83, which };
        prinodex_send(cmd);
    }

    public static void readMotorState(byte which)
    {
    }

    public static void setDCmotor(byte which, byte speed, byte direction)
    {
    }

    public static void readDCmotor(byte which)
    {
    }

    public static void readStepperMotor(byte which)
    {
    }

    public static void readServoMotor(byte which)
    {
    }

    // 0x20: request the dip switch bank info
    //
    public static void getBankInfo()
    {
        // Answered by case 0x20, which logs the five returned values as letters.
        byte[] cmd = { (byte)'<', (byte)0x20, (byte)0x81 };
        prinodex_send(cmd);
    }

    // 0x21: store the dip switch bank info
    //
    public static void setBankInfo(byte bank_0_whole, byte bank_0_frac, byte bank_1_whole, byte bank_1_frac, byte location)
    {
        byte[] cmd = { (byte)'<', (byte)0x21, (byte)0x8B, bank_0_whole, bank_0_frac, bank_1_whole, bank_1_frac, location };
        prinodex_send(cmd);
    }

    // 0x25: erase a single row of memory
    //
    public static void eraseRow(int address)
    {
        // The address is sent as four bytes, most significant first.
        byte address_3 = (byte)((address >> 24) & 0xFF);
        byte address_2 = (byte)((address >> 16) & 0xFF);
        byte address_1 = (byte)((address >> 8) & 0xFF);
        byte address_0 = (byte)((address) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)0x25, (byte)0x89, address_3, address_2, address_1, address_0 };
        prinodex_send(cmd);
    }

    // 0x28: read a single row of memory
    //
    public static void readRow(int address)
    {
        byte address_3 = (byte)((address >> 24) & 0xFF);
        byte address_2 = (byte)((address >> 16) & 0xFF);
        byte address_1 = (byte)((address >> 8) & 0xFF);
        byte address_0 = (byte)((address) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)0x28, (byte)0x89, address_3, address_2, address_1, address_0 };
        prinodex_send(cmd);
    }

    public static void get_game_name_row()
    {
        // 8064 goes out as 00 00 1F 80.
        readRow(8064);
    }

    public static void get_vector_row()
    {
        // 7936 goes out as 00 00 1F 00.
        readRow(7936);
    }

    // 0x2A: set the memory address for the following half page writes
    //
    public static void setNVMaddress(int address)
    {
        // Sets the address that the following writeHalfPage calls write to, so it must be sent
        // before them.
        byte address_3 = (byte)((address >> 24) & 0xFF);
        byte address_2 = (byte)((address >> 16) & 0xFF);
        byte address_1 = (byte)((address >> 8) & 0xFF);
        byte address_0 = (byte)((address) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)0x2A, (byte)0x89, address_3, address_2, address_1, address_0 };
        prinodex_send(cmd);
    }

    // 0x2B: write a half page (32 bytes) of memory
    //
    public static void writeHalfPage(byte[] data)
    {
        // The length byte above is fixed for 32 bytes, so any other length is refused here and
        // nothing is sent.
        if (data.Length != 32)
        {
            _game.Debug("Half Page must be 32 bytes");
            return;
        }

        // 0xC1 follows the same length rule for the 32 bytes sent on the next line: 0x80 + 2 × 32
        // + 1 = 0xC1. That is why the header goes out with no payload of its own.
        byte[] cmd = { (byte)'<', (byte)0x2B, (byte)0xC1 };
        prinodex_send(cmd);
        // The data goes into the same FIFO queue right after the header. The send thread writes
        // the two arrays one after the other, in order.
        prinodex_send(data);
    }

    // 0x65: set the host watchdog timeout in milliseconds
    //
    public static void watchDogHostSet(int timeoutMs)
    {
        // The timeout is 16 bits big-endian, e.g. 1000 ms → 0x03 0xE8. Values above 65535 lose
        // their upper bits.
        byte[] cmd = { (byte)'<', (byte)'e', (byte)0x85, (byte)((timeoutMs >> 8) & 0xFF), (byte)((timeoutMs) & 0xFF) };
        prinodex_send(cmd);
    }

    // 0x4F: tick the host watchdog
    //
    public static void tickHostWatchDog()
    {
        // The host calls this to tick the watchdog whose timeout watchDogHostSet sets.
        byte[] cmd = { (byte)'<', (byte)'O', (byte)0x81 };
        prinodex_send(cmd);
    }

    public static void clearCoil911()
    {
        byte[] cmd = { (byte)'<', (byte)'f', (byte)0x81 };
        prinodex_send(cmd);
    }

    public static void setStrikeLimit(byte strikeCount, byte flag)
    {
        byte[] cmd = { (byte)'<', (byte)'i', (byte)0x85, strikeCount, flag };
        prinodex_send(cmd);
    }

    // Start button light: 0 = off, 1 = on, 2 = blink
    //
    public static void startLightOff()
    {
        // The light states are 0 for off, 1 for on and 2 for blink, under opcode 'j'.
        byte[] cmd = { (byte)'<', (byte)'j', (byte)0x83, (byte)0 };
        prinodex_send(cmd);
    }
    public static void startLightOn()
    {
        byte[] cmd = { (byte)'<', (byte)'j', (byte)0x83, (byte)1 };
        prinodex_send(cmd);
    }
    public static void startLightBlink()
    {
        byte[] cmd = { (byte)'<', (byte)'j', (byte)0x83, (byte)2 };
        prinodex_send(cmd);
    }

    public static void startLightBlinkSpeed(int msOff, int msOn)
    {
        // Off time goes first, then on time, each big-endian.
        byte msOff_hi = (byte)((msOff >> 8) & 0xFF);
        byte msOff_lo = (byte)((msOff) & 0xFF);
        byte msOn_hi = (byte)((msOn >> 8) & 0xFF);
        byte msOn_lo = (byte)((msOn) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'k', (byte)0x89, msOff_hi, msOff_lo, msOn_hi, msOn_lo };
        prinodex_send(cmd);
    }

    // Launch button light: 0 = off, 1 = on, 2 = blink
    //
    public static void launchLightOff()
    {
        // Same three states as the start light, under opcode 'l'.
        byte[] cmd = { (byte)'<', (byte)'l', (byte)0x83, (byte)0 };
        prinodex_send(cmd);
    }
    public static void launchLightOn()
    {
        byte[] cmd = { (byte)'<', (byte)'l', (byte)0x83, (byte)1 };
        prinodex_send(cmd);
    }
    public static void launchLightBlink()
    {
        byte[] cmd = { (byte)'<', (byte)'l', (byte)0x83, (byte)2 };
        prinodex_send(cmd);
    }

    public static void launchLightBlinkSpeed(int msOff, int msOn)
    {
        // Same layout as startLightBlinkSpeed, under opcode 'm'.
        byte msOff_hi = (byte)((msOff >> 8) & 0xFF);
        byte msOff_lo = (byte)((msOff) & 0xFF);
        byte msOn_hi = (byte)((msOn >> 8) & 0xFF);
        byte msOn_lo = (byte)((msOn) & 0xFF);

        byte[] cmd = { (byte)'<', (byte)'m', (byte)0x89, msOff_hi, msOff_lo, msOn_hi, msOn_lo };
        prinodex_send(cmd);
    }

    private static void updateSwitch(int whichSwitch, int whatState)
    {
        // whichSwitch must be 0–95. The lists hold exactly 96 entries and throw beyond that.
        keystates[whichSwitch] = whatState;
        rawkeystates[whichSwitch] = whatState;

        // This is for DIAG screen power testing - it keeps track of switch state counting. 
        if (countActive)
        {
            // Counting only runs while setCountStatus(true) is in effect. A 0 counts as falling
            // and any other value as rising.
            if (whatState == 0)
            {
                switchFalling[whichSwitch]++;
            }
            else
            {
                switchRising[whichSwitch]++;
            }
        }
    }

    // This resets the "rising" and "falling" statistics shown on the DIAG screen during
    // power testing.
    //
    public static void resetSwitchCounters()
    {
        // Clears both counters for all 96 switches. The on/off state of counting is left as it is.
        for (int i = 0; i < 96; i++)
        {
            switchFalling[i] = 0;
            switchRising[i] = 0;
        }
    }


    //
    // Color Convert
    //
    public static int colorLightShowConvert(int color)
    {
        // do conversions
        //
        float red = (byte)((color >> 16) & 0xFF);
        // color is read as 0xRRGGBB. Bits above 24 are dropped and blue passes through unscaled.
        // For example, 0xFFFFFF becomes 255/1.85 → 137 (0x89), 255/1.25 → 204 (0xCC), and 0xFF,
        // giving 0x89CCFF.
        float green = (byte)((color >> 8) & 0xFF);
        float blue = (byte)(color & 0xFF);

        // convert
        red = scaleR(red);
        green = scaleG(green);

        // re-build the unsigned integer
        return (((int)red << 8) | (int)green) << 8 | (int)blue;
    }


    // Color Convert
    //
    public static Color32 colorConvert(byte rIn, byte gIn, byte bIn)
    {
        // Alpha is always 255 in the result. Only red and green are scaled.
        Color32 newColor = new Color32(0,0,0,255);
        float red = (float)rIn;
        float green = (float)gIn;
        float blue = (float)bIn;

        // convert
        red = scaleR(red);
        green = scaleG(green);

        // re-build the color
        newColor.r = (byte)red;
        newColor.g = (byte)green;
        newColor.b = (byte)blue;

        return newColor;
    }

    public static Color32 colorConvert(Color32 theColor)
    {
        // This overload keeps the caller's blue and alpha unchanged.
        float red = (float)theColor.r;
        float green = (float)theColor.g;

        // convert
        red = scaleR(red);
        green = scaleG(green);

        // re-build the color
        theColor.r = (byte)red;
        theColor.g = (byte)green;

        return theColor;
    }

    public static float scaleR(float redIn)
    {
        // The float-to-byte cast truncates, so 100 becomes 54, not 54.05.
        return redIn / 1.85f;
    }

    public static float scaleG(float greenIn)
    {
        // e.g. 200 → 160 and 255 → 204.
        return greenIn / 1.25f;
    }



    // Create a serial thread management class
    //
    // This is the thread management class.
    //
    // see https://docs.microsoft.com/en-us/dotnet/api/system.io.ports.serialport?view=dotnet-plat-ext-3.1
    // for more info.  Threading is serious business, and it's pretty complicated.
    //
    private static SerialCommunicationManager serialManager;


    // The thread class is here.
    //
    public class SerialCommunicationManager
    {
        /// <summary>
        /// The port is opened by the constructor and closed only by Stop.
        /// </summary>
        public SerialPort serialPort;
        string thisPortName;
        private Queue<byte[]> sendQueue = new Queue<byte[]>();
        private Queue<byte> receivedDataQueue = new Queue<byte>();
        private Thread sendThread;
        private Thread receiveThread;
        /// <summary>
        /// volatile so that both worker threads see Stop's write without locking. It starts true,
        /// so the threads run as soon as they are started.
        /// </summary>
        private volatile bool isRunning = true;
        private volatile byte[] currentCommand;

        // Constructor - will accept the port name
        //
        public SerialCommunicationManager(string portName, int baudRate)
        {
            // The port is opened before either thread starts, so neither thread sees a closed port
            // at startup.
            thisPortName = portName;
            serialPort = new SerialPort(portName, baudRate);
            sendThread = new Thread(SendThread);
            receiveThread = new Thread(ReceiveThread);

            try
            {
                serialPort.Open();
                sendThread.Start();
                receiveThread.Start();
                Debug.Log("Serial port " + thisPortName + " opened and thread started");
            }
            catch (Exception e)
            {
                Debug.Log("ERROR: Failed to open serial port: " + thisPortName + " | " + e);
                // The exception is rethrown after logging, so Connect can fall back to the Windows
                // port or return false. If Open fails, neither thread has been started.
                throw;
            }
        }

        /// <summary>
        /// Safe to call only once a manager exists. Pending sends are flushed before the port is
        /// closed.
        /// </summary>
        public void Stop()
        {
            Debug.Log("Killing COM port " + thisPortName + " and associated threads");

            isRunning = false;
            // Only the send thread is joined. The receive thread stops at its next isRunning check
            // or when its read fails after the port is closed.
            if (sendThread.IsAlive)
            {
                sendThread.Join();
            }
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }

        public void SendCommand(byte[] cmd)
        {
            // The same lock object is used by SendThread when dequeuing.
            lock (sendQueue)
            {
                // The array itself is queued, not a copy. The caller must not change it after
                // sending.
                sendQueue.Enqueue(cmd);
            }
        }

        private void SendThread()
        {

            // The queue is drained before the thread exits, so commands queued before Stop are
            // still written.
            while (isRunning || sendQueue.Count > 0)
            {
                byte[] _cmd = null;
                lock (sendQueue)
                {
                    if (sendQueue.Count > 0)
                    {
                        _cmd = sendQueue.Dequeue();
                    }
                }

                if (_cmd != null)
                {
                    try
                    {
                        serialPort.Write(_cmd, 0, _cmd.Length);
                    }
                    catch (Exception e)
                    {
                        // A failed write is logged and the command is dropped with no retry. The
                        // loop carries on with the next one.
                        Debug.Log("ERROR: Failed to write to serial port: " + thisPortName + " " + e);
                    }
                }
            }
        }

        private void ReceiveThread()
        {
            // Any exception ends this thread for good. After that, ReceiveByte returns 0 once the
            // queue is empty.
            try
            {
                while (isRunning)
                {
                    // ReadByte returns -1 at end of stream. That value is skipped, so it is never
                    // queued.
                    int byteReceived = serialPort.ReadByte();

                    if (byteReceived != -1)
                    {
                        lock (receivedDataQueue)
                        {
                            receivedDataQueue.Enqueue((byte)byteReceived);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("ERROR: Failed to read from serial port: " + thisPortName + " " + e);
            }
        }

        /// <summary>
        /// Reports only what the receive thread has already queued. It does no read of its own.
        /// </summary>
        public bool IsDataAvailable()
        {
            return receivedDataQueue.Count > 0;
        }

        /// <summary>
        /// Waits in 1 ms steps until a byte is queued or reading has stopped.
        /// </summary>
        public byte ReceiveByte()
        {
            while (true)
            {
                lock (receivedDataQueue)
                {
                    if (receivedDataQueue.Count > 0)
                    {
                        return receivedDataQueue.Dequeue();
                    }
                }
                // The queue is checked before the thread state, so bytes received before the
                // thread ended are still handed out.
                if (!isRunning || !receiveThread.IsAlive)
                {
                    // A 0 here cannot be told apart from a real 0 byte. Once the receive thread
                    // has ended, every read returns 0 straight away.
                    return 0; // Return 0 if the port is no longer being read
                }
                Thread.Sleep(1);
            }
        }

        public int ReceiveBytes(byte[] buffer, int offset, int count)
        {
            // If nothing is queued yet, this returns 0 and leaves the buffer untouched. Once one
            // byte is queued, it waits in ReceiveByte until all count bytes have been filled.
            if (IsDataAvailable())
            {

                int totalBytesRead = 0;
                // Blocks until count bytes have arrived, or until reading stops, in which case the
                // remaining slots are filled with 0.
                while (totalBytesRead < count)
                {
                    buffer[offset + totalBytesRead] = ReceiveByte();
                    totalBytesRead++;
                }

                return totalBytesRead;
            }

            return 0; // Return 0 if no data is available
        }

    }





    // ** INPUTS ** 
    //
    public static IDictionary<string, int> getThreadMessage()
    {
        // Check to see if the serial port and thread have been properly initialized
        //
        if (serialManager.serialPort == null || !serialManager.IsDataAvailable())
        {
            // Returns null when nothing is queued. Each call handles at most one packet, so
            // callers poll this repeatedly. serialManager is only assigned in Connect, so this
            // must not run before a connection is made.
            return null;
        }


        // start initialized... 
        int val = -1;


        // Thread exception handling
        //
        try
        {
            // Reads one byte per call. Anything other than '>' is dropped and null is returned, so
            // repeated calls skip stray bytes until a packet start is found.
            val = serialManager.ReceiveByte();
        }

        // VEEEEEEEEERY IMPORTANT - let the serial port decide whether PINOTAUR has been disconnected.  We need to handle it this way.
        //
        catch (IOException)
        {
            return null; // only expect this to happen when we unplug PINOTAUR
        }
        catch (TimeoutException) // If the COM Port is MIA, ignore and try again
        {
            return null;
        }


        // 0x3e
        // Do some assesment on whether we have a legit message from PINOTAUR.
        //
        if (val == '>') // do we have a valid code block?  '>' == 62
        {

            // The reply opcode matches the opcode of the command that asked for it, e.g.
            // get_switch_state sends 'X' (0x58) and is answered by case 0x58.
            val = serialManager.ReceiveByte();


            // Cases that return a dictionary report something to the caller. All other cases raise
            // events or log and fall through to return null.
            switch (val)
            {
                // control response for receiving System name
                case 0x00:  // 0 - <0
                    {
                        // The name is a fixed 9 bytes decoded as UTF-8. Any padding bytes stay in
                        // system_name.
                        Dictionary<string, int> systemName = new Dictionary<string, int>();
                        byte[] systemNameData = new byte[9];
                        serialManager.ReceiveBytes(systemNameData, 0, 9);
                        system_name = System.Text.Encoding.UTF8.GetString(systemNameData, 0, systemNameData.Length);
                        systemName.Add("SYSTEMNAME", (int)SDNotify.SYSTEMNAME);
                        _game.callEvent("SYSTEMNAME", 0, system_name);
                        return systemName;
                    }
                // control response for receiving PINOTAUR firmware version string
                case 0x01:  // 1 - <1
                    {
                        Dictionary<string, int> firmware = new Dictionary<string, int>();
                        byte[] firmwareData = new byte[5];
                        serialManager.ReceiveBytes(firmwareData, 0, 5);
                        String firmwareString = System.Text.Encoding.UTF8.GetString(firmwareData, 0, firmwareData.Length);
                        firmware.Add("FIRMWARE", (int)SDNotify.FIRMWARE);
                        _game.callEvent("FIRMWARE", 0, firmwareString);
                        return firmware;
                    }
                // control response for receiving PINOTAUR api version
                case 0x02:  // 2 - <2
                    {
                        Dictionary<string, int> api = new Dictionary<string, int>();
                        byte[] apiData = new byte[5];
                        serialManager.ReceiveBytes(apiData, 0, 5);
                        String apiString = System.Text.Encoding.UTF8.GetString(apiData, 0, apiData.Length);
                        api.Add("API", (int)SDNotify.API);
                        _game.callEvent("API", 0, apiString);
                        return api;
                    }
                // control response for receiving PINOTAUR coil currents
                case 0x0F:  // 15 - <15
                    {
                        byte returnCoil = serialManager.ReceiveByte();
                        byte returnCurrentHi = serialManager.ReceiveByte();
                        byte returnCurrentLo = serialManager.ReceiveByte();
                        // The current is big-endian, e.g. hi 0x01 and lo 0x2C give 300 mA.
                        int returnCurrent = returnCurrentHi << 8 | returnCurrentLo;

                        StringBuilder SB = new StringBuilder("COIL: ");
                        SB.Append(returnCoil.ToString());
                        SB.Append("_ma: ");
                        SB.Append(returnCurrent.ToString());
                        _game.Debug(SB.ToString());

                        break;
                    }
                // control response for receiving dip switch array configuration values
                case 0x20:  // 32 - <32
                    {
                        // Each raw byte is shifted into a letter, so 0 becomes 'A' and 3 becomes
                        // 'D'. The debug line then shows five letters after "__BANK_INFO__".
                        byte bank0DipSwitchNumber1Hex = (byte)(serialManager.ReceiveByte() + 'A');
                        byte bank0DipSwitchNumber2Hex = (byte)(serialManager.ReceiveByte() + 'A');
                        byte bank1DipSwitchNumber1Hex = (byte)(serialManager.ReceiveByte() + 'A');
                        byte bank1DipSwitchNumber2Hex = (byte)(serialManager.ReceiveByte() + 'A');
                        byte returnMachineSelected = (byte)(serialManager.ReceiveByte() + 'A');

                        StringBuilder SB1 = new StringBuilder("__BANK_INFO__");
                        SB1.Append(Convert.ToChar(bank0DipSwitchNumber1Hex).ToString());
                        SB1.Append(Convert.ToChar(bank0DipSwitchNumber2Hex).ToString());
                        SB1.Append(Convert.ToChar(bank1DipSwitchNumber1Hex).ToString());
                        SB1.Append(Convert.ToChar(bank1DipSwitchNumber2Hex).ToString());
                        SB1.Append(Convert.ToChar(returnMachineSelected).ToString());
                        _game.Debug(SB1.ToString());
                        break;
                    }
                // control response for receiving clearing a single row of EEPROM memory
                case 0x25:  // 37 - <37
                    {
                        _game.callEvent("ROW_ERASED", 0, null);
                        break;
                    }
                // control response for reading a single row of EEPROM memory
                case 0x28:  // 40 - <40
                    {

                        // row_data must hold at least 32 bytes, which matches one row as written
                        // by writeHalfPage.
                        for (int i = 0; i < 32; i++)
                        {                        
                            _game.firmwaremode.row_data[i] = serialManager.ReceiveByte();
                        }

                        _game.callEvent("ROW_READ", 0, null);

                        break;
                    }
                // control response for writing a half page of EEPROM memory - the actual return value has no data value
                case 0x2B:  // 43 - <43
                    {
                        _game.callEvent( "PAGE_WRITTEN", 0, null);
                        break;
                    }
                // control response for receiving PINOTAUR switch config: single switch
                case 0x41:  // 65 - <65
                    {
                        // These bytes are read only to consume them. The count must match what
                        // PINOTAUR sends for this opcode, or the leftover payload bytes get
                        // scanned as if they started packets.
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        break;
                    }

                // control response for receiving PINOTAUR switch config: switch debounce
                case 0x43:  // 67 - <67
                    {
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        break;
                    }
                // control response for receiving PINOTAUR vcore power supply regulator voltage value
                case 0x46:  // 70 - <70
                    {
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        break;
                    }
                // control response for receiving PINOTAUR raw input switch state
                case 0x47:  // 71 - <71
                    {
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        serialManager.ReceiveByte();
                        break;
                    }
                // control response for receiving PINOTAUR coil fault detection results for coil action:
                case 0x6F:  // 111 - <111
                    {
                        // The three checks below are independent ifs, not a chain. 255/255/255 is
                        // the only combination logged as no fault.
                        byte returnCoil      = serialManager.ReceiveByte();
                        byte returnHiByte    = serialManager.ReceiveByte();
                        byte returnLoByte    = serialManager.ReceiveByte();

                        StringBuilder SB3 = new StringBuilder("__CHECK_FAULT_STATE__");
                        SB3.Append("COIL:")             ; SB3.Append(returnCoil  .ToString());
                        SB3.Append(" high_")        ; SB3.Append(returnHiByte.ToString());
                        SB3.Append(" low_")         ; SB3.Append(returnLoByte.ToString());
                        _game.Debug(SB3.ToString());

                        // This case is a combination of TWO bytes which are high and low.

                        // Option: 255 255 255 [Good Coil]
                        if (returnCoil == 255 && returnHiByte == 255 && returnLoByte == 255)
                        {
                            _game.Debug("NO_COIL_FAULT");
                        }

                        // [coil a] 0xfa 0xde: "COIL_FAULT_FADE" << 250, 222
                        if (returnHiByte == 250 && returnLoByte == 222)
                        {
                            SB3 = new StringBuilder("COIL_FAULT_FADE: ");
                            SB3.Append(returnCoil.ToString());
                            _game.Debug(SB3.ToString());
                            // Nothing in this file sets COIL_FAULT_DETECTED back to false.
                            COIL_FAULT_DETECTED = true;
                        }

                        // [coil b] 0xb0 0x0b: "COIL_FAULT_BOOB" << 176, 11
                        if (returnHiByte == 176 && returnLoByte == 11)
                        {
                            SB3 = new StringBuilder("COIL_FAULT_BOOB: ");
                            SB3.Append(returnCoil.ToString());
                            _game.Debug(SB3.ToString());
                            COIL_FAULT_DETECTED = true;
                        }


                        // [coil c] 0xde 0xad: "COIL_FAULT_DEAD" << 222, 173
                        if (returnHiByte == 222 && returnLoByte == 173)
                        {
                            SB3 = new StringBuilder("COIL_FAULT_DEAD: ");
                            SB3.Append(returnCoil.ToString());
                            _game.Debug(SB3.ToString());
                            COIL_FAULT_DETECTED = true;
                        }

                        break;
                    }
                // control response for receiving PINOTAUR *MQ* version
                case 0x71:  // 113 - <113
                    {
                        serialManager.ReceiveByte();
                        break;
                    }

                // control response for requesting DC Motor configuration from PINOTAUR
                case 0x76:  // 118 - <118
                    {
                        // The three bytes are joined as "motor|amount|dir" for the event.
                        byte returnMotor  = serialManager.ReceiveByte();
                        byte returnAmount = serialManager.ReceiveByte();
                        byte returnDir    = serialManager.ReceiveByte();

                        StringBuilder SB4 = new StringBuilder();
                        SB4.Append(returnMotor.ToString());
                        SB4.Append("|");
                        SB4.Append(returnAmount.ToString());
                        SB4.Append("|");
                        SB4.Append(returnDir.ToString());

                        _game.callEvent( "READDCMOTOR", 0.0, SB4.ToString());

                        break;
                    }
                case 0x79:  // 121 - <121
                    {
                        byte returnMotor  = serialManager.ReceiveByte();
                        byte returnAmount = serialManager.ReceiveByte();
                        byte returnDir    = serialManager.ReceiveByte();

                        StringBuilder SB4 = new StringBuilder();
                        SB4.Append(returnMotor.ToString());
                        SB4.Append("|");
                        SB4.Append(returnAmount.ToString());
                        SB4.Append("|");
                        SB4.Append(returnDir.ToString());

                        _game.callEvent( "READSTEPPERMOTOR", 0.0, SB4.ToString());

                        break;
                    }

                case 0x7D: // 125
                    {
                        // Servo replies carry two bytes, joined as "motor|amount".
                        byte returnMotor  = serialManager.ReceiveByte();
                        byte returnAmount = serialManager.ReceiveByte();

                        StringBuilder SB5 = new StringBuilder();
                        SB5.Append(returnMotor.ToString());
                        SB5.Append("|");
                        SB5.Append(returnAmount.ToString());
                        _game.callEvent( "READSERVOMOTOR", 0.0, SB5.ToString());

                        break;
                    }

                // control response for receiving PINOTAUR switch: switch state IS
                case 0x58:  // 88 - <88
                    {
                        byte whichSwitch = serialManager.ReceiveByte();
                        byte okOrError = serialManager.ReceiveByte();

                        // A value of 1 means on unless the switch is reversed. Any other value is
                        // treated as off.
                        if (okOrError == 1) {
                            if ((bool)SwitchConfig.reverseState[(int)whichSwitch])
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 1);
                            }
                        }
                        else
                        {
                            if ((bool)SwitchConfig.reverseState[(int)whichSwitch])
                            {
                                updateSwitch(whichSwitch, 1);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                        }


                        // 95 is the highest switch number, so its reply marks the end of a full
                        // scan. machine_ready fires only after the first and second scans.
                        // bootScans is never reset, so later scans stay silent.
                        if ( whichSwitch == 95 ) 
                        {
                            bootScans++;
                            if ( bootScans < 3 )
                            {
                                Debug.Log( "PRINODEX: Switch boot scan pass #" + bootScans + " complete" ) ;
                                _game.callEvent( "machine_ready", 0.0, null );
                            }
                        }

                        // The caller gets only the switch number. The new state is in keystates.
                        Dictionary<string, int> switch_state = new Dictionary<string, int>();
                        switch_state.Add("state", (int)whichSwitch);
                        return switch_state;
                    }

                // control response for receiving PINOTAUR switch state information
                case 0x59:  // 89 - <89
                    {
   
                        IDictionary<string, int> return_state = new Dictionary<string, int> ();
                        
                        byte returnSw = serialManager.ReceiveByte();
                        // The top bit carries the state and the low 7 bits carry the switch
                        // number. For example, 0x85 is switch 5 with the bit set and 0x05 is
                        // switch 5 with it clear. The reverseState flag swaps which of these
                        // counts as active.
                        int whichSwitch = returnSw & 0x7F;

                        // 127 switch marker
                        if (returnSw == 0x7F)
                        {
                            // Nop
                            return null;
                        }
                        // 192 = 0xC0 switch on 
                        // 128 = 0x80 switch off
                        else if ((returnSw >> 7) == 0x01)
                        {
                            // The switch number taken from the low 7 bits can be up to 127, and
                            // the reverseState index must be valid for it.
                            if ((bool)SwitchConfig.reverseState[(int)whichSwitch])
                            {
                                updateSwitch(whichSwitch, 0);
                                // The key gives the logical state after reversal, and the value
                                // gives the switch number.
                                return_state.Add ("_inactive", whichSwitch);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 1);
                                return_state.Add ("_active", whichSwitch);
                            }
                        }
                        else
                        {
                            if ((bool)SwitchConfig.reverseState[(int)whichSwitch])
                            {
                                updateSwitch(whichSwitch, 1);
                                return_state.Add ("_active", whichSwitch);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 0);
                                return_state.Add ("_inactive", whichSwitch);
                            }
                        }

                        return return_state;
                    }

                case 0xF9: // 249
                    // This opcode carries one payload byte. It is consumed but not reported.
                    byte bWarn = serialManager.ReceiveByte();
                    _game.Debug("wdtWarning");
                    _game.callEvent("wdtWarning", 0.0, null);
                    break;

                case 0xFA: // 250
                    // This report has a fixed 24-byte payload, all of it discarded.
                    for (int w = 0; w < 24; w++)
                        serialManager.ReceiveByte();
                    _game.Debug("fetFaultReport");
                    _game.callEvent("fetFaultReport", 0.0, null);
                    break;

                case 0xFB: // 251
                    // Four payload bytes. Only the first is logged.
                    byte bMosW = serialManager.ReceiveByte();
                    byte bValW = serialManager.ReceiveByte();
                    byte bSrcW = serialManager.ReceiveByte();
                    byte bIndW = serialManager.ReceiveByte();
                    _game.Debug("mosfetWarning");
                    _game.Debug(bMosW.ToString());
                    _game.callEvent("mosfetWarning", 0.0, null);
                    break;

                case 0xFC: // 252
                    // Three payload bytes. Only the first is logged.
                    byte bMosE = serialManager.ReceiveByte();
                    byte bValE = serialManager.ReceiveByte();
                    byte bSrcE = serialManager.ReceiveByte();
                    _game.Debug("mosfetError");
                    _game.Debug(bMosE.ToString());
                    _game.callEvent("mosfetError", 0.0, null);
                    break;

                case 0xFD: // 253
                    byte bWdt = serialManager.ReceiveByte();
                    _game.Debug("watchdog_error");
                    _game.callEvent("watchdog_error", 0.0, null);
                    break;

                case 0xFE: // 254
                    {
                        // Most sub-codes carry one more byte, which is consumed below. Codes
                        // 240–247 and unknown codes carry nothing further.
                        byte errorByte = serialManager.ReceiveByte();

                        // Sub-codes 240–247 have no payload and only end the packet.
                        switch (errorByte)
                        {
                            // These are hard errors
                            case 255: // 255: usb_bad_packet
                                serialManager.ReceiveByte(); //  also received last size
                                break;
                            case 254: // 254: error_bad_io
                                serialManager.ReceiveByte(); //  opcode
                                break;
                            case 253: // 253 error_bad_pin
                                serialManager.ReceiveByte(); //  which coil
                                break;
                            case 252: // 252: error_bad_led_count
                                serialManager.ReceiveByte(); //  lightcountreported
                                break;
                            case 251: // 251 error_bad_pulse_length
                                serialManager.ReceiveByte(); //  length
                                break;
                            case 250: // 250: error_bad_motor_type
                                serialManager.ReceiveByte(); //  which
                                break;
                            case 249: // 249: error_bad_stepper_motor or error_bad_dc_motor
                                serialManager.ReceiveByte(); //  which
                                break;
                            case 248: // 248: error_bad_current_limit
                                serialManager.ReceiveByte(); //  numberofbytes
                                break;

                            // Coil errors
                            case 239: // 239 coil_error_hold_routine 
                                serialManager.ReceiveByte(); //  coil
                                break;
                            case 223: // 223 error_coil_fet_power is returned when we detect a coil is too low voltage
                                serialManager.ReceiveByte(); //  coil
                                break;
                            case 222: // 222 error_coil_zero_idle_current
                                serialManager.ReceiveByte(); //  coil
                                break;
                            case 221: // 221 error_coil_too_much_idle_current
                                serialManager.ReceiveByte(); //  coil
                                break;
                            case 220: // 220 error_coil_fet_low_voltage_short
                                serialManager.ReceiveByte(); //  coil
                                break;
                            case 219: // 219 error_coil_fet_high_voltage_short
                                serialManager.ReceiveByte();
                                break;
                            case 218: // 218 error_coil_pulse_holding_issue
                                serialManager.ReceiveByte(); //  coil
                                break;

                            // I2C
                            case 207: // 207 error_i2c_read_timeout
                                serialManager.ReceiveByte();
                                break;
                            case 206: // 206 error_i2c_write_timeout
                                serialManager.ReceiveByte();
                                break;
                            case 205: // 205 error_i2c_switch_address_fault
                                serialManager.ReceiveByte();
                                break;
                            case 240: // 240 fast_switch_boop_missed
                                break;
                            case 241: // 241: fast_switch_missed_input
                                break;
                            case 242: // 242: fast_switch_control_block_missed
                                break;
                            case 243: // 243 fast_switch_watchdog_fail
                                break;
                            case 244: // 244 fast_switch_timer_missed
                                break;
                            case 245: // 245 fast_switch_bad_refill
                                break;
                            case 246: // 246 fast_switch_pass
                                break;
                            case 247: // 247 mystery_fast_fill
                                break;
                        }

                        break;
                    }
                // 0xFF reads no payload.
                case 0xFF: // 255
                    _game.Debug("OPCODE_0XFF___");
                    break;

                default:
                    {
                        // We are sometimes getting an invalid opcode of 0 right before the coil is fired.
                        // After the coil is fired, or before it's fired, we get the "0" we are expecting
                        // which is the return of the initial opcode sent.

                        _game.Debug("__UNPROCESSED_OPCODE__" + val);

                        // An unknown opcode is assumed to carry exactly one byte. That byte is
                        // read so the next call starts at a fresh packet.
                        byte b = serialManager.ReceiveByte();
                        byte[] this_data = new byte[] { b };
                        String str_data = System.Text.Encoding.UTF8.GetString(this_data, 0, this_data.Length);

                        _game.callEvent("byte_read_error", 0.0, null);
                        break;
                    }
            }       // end switch(val)

        }
        // end check for '>'

        return null;

    }       // end getThreadMessage()





    // OLD routine, reading the serial device directly.
    //
    public static IDictionary<string, int> getMessage_()
    {

        // Reads t_com.serialDevice directly, bypassing the receive thread. It mirrors
        // getThreadMessage case by case, so payload lengths should be changed in both together.
        if (t_com.serialDevice == null)
        {
            return null;
        }

        int val = -1;

        try
        {
            // ReadByte below throws TimeoutException when nothing arrives within the port's
            // ReadTimeout. That case is treated as no message.
            t_com.serialDevice.BaseStream.Flush();
            val = t_com.serialDevice.ReadByte();
        }
        catch (TimeoutException) // If the COM Port is MIA, ignore and try again
        {
            return null;
        }
        catch (IOException)
        {
            return null; // only expect this to happen when we unplug PINOTAUR
        }
           

        if (val == '>') // do we have a valid code block?  '>' == 62
        {

            val = t_com.serialDevice.ReadByte();

            switch (val)
            {
                // control response for receiving System name
                //
                case 0x00: // 0 - <0
                    {
                        Dictionary<string, int> return_Val = new Dictionary<string, int>();
                        byte[] this_data = new byte[9];
                        // Case 0x00 here also expects the fixed 9-byte name.
                        t_com.serialDevice.Read(this_data, 0, 9);
                        system_name = System.Text.Encoding.UTF8.GetString(this_data, 0, this_data.Length);
                        return_Val.Add("SYSTEMNAME", (int)SDNotify.SYSTEMNAME);
                        _game.callEvent("SYSTEMNAME", 0, system_name);
                        return return_Val;
                    }
                case 0x01: // 1 - <1
                    {
                        Dictionary<string, int> return_Val = new Dictionary<string, int>();
                        byte[] this_data = new byte[5];
                        t_com.serialDevice.Read(this_data, 0, 5);
                        string firmwarestr = System.Text.Encoding.UTF8.GetString(this_data, 0, this_data.Length);
                        return_Val.Add("FIRMWARE", (int)SDNotify.FIRMWARE);
                        _game.callEvent("FIRMWARE", 0, firmwarestr);
                        return return_Val;
                    }
                case 0x02: // <2
                    {
                        Dictionary<string, int> return_Val = new Dictionary<string, int>();
                        byte[] this_data = new byte[5];
                        t_com.serialDevice.Read(this_data, 0, 5);
                        string apistr = System.Text.Encoding.UTF8.GetString(this_data, 0, this_data.Length);
                        return_Val.Add("API", (int)SDNotify.API);
                        _game.callEvent("API", 0, apistr);
                        return return_Val;
                    }
                // control response for receiving PINOTAUR coil currents
                //
                case 0x0F: // 15 - <15
                    {
                        byte returnCoil = (byte)(t_com.serialDevice.ReadByte());
                        byte returnCurrentHi = (byte)(t_com.serialDevice.ReadByte());
                        byte returnCurrentLo = (byte)(t_com.serialDevice.ReadByte());
                        int returnCurrent = returnCurrentHi << 8 | returnCurrentLo;

                        StringBuilder SB = new StringBuilder("COIL: ");
                        SB.Append(returnCoil.ToString());
                        SB.Append("_ma: ");
                        SB.Append(returnCurrent.ToString());
                        _game.Debug(SB.ToString());

                        break;
                    }
                // control response for receiving dip switch array configuration values
                //
                case 0x20: // 32 - <32
                    {
                        byte bank0DipSwitchNumber1Hex = (byte)(t_com.serialDevice.ReadByte() + 'A');
                        byte bank0DipSwitchNumber2Hex = (byte)(t_com.serialDevice.ReadByte() + 'A');
                        byte bank1DipSwitchNumber1Hex = (byte)(t_com.serialDevice.ReadByte() + 'A');
                        byte bank1DipSwitchNumber2Hex = (byte)(t_com.serialDevice.ReadByte() + 'A');
                        byte returnMachineSelected    = (byte)(t_com.serialDevice.ReadByte() + 'A');

                        StringBuilder SB1 = new StringBuilder("__BANK_INFO__");
                        SB1.Append(Convert.ToChar(bank0DipSwitchNumber1Hex).ToString());
                        SB1.Append(Convert.ToChar(bank0DipSwitchNumber2Hex).ToString());
                        SB1.Append(Convert.ToChar(bank1DipSwitchNumber1Hex).ToString());
                        SB1.Append(Convert.ToChar(bank1DipSwitchNumber2Hex).ToString());
                        SB1.Append(Convert.ToChar(returnMachineSelected).ToString());
                        _game.Debug(SB1.ToString());
                        break;
                    }
                // control response for receiving clearing a single row of EEPROM memory
                //
                case 0x25: // 37 - <37
                    _game.callEvent("ROW_ERASED", 0, null);
                    break;

                // control response for reading a single row of EEPROM memory
                //
                case 0x28: // 40 - <40
                    {
                        for (int i = 0; i < 32; i++)
                            (_game.firmwaremode.row_data)[i] = (byte)(t_com.serialDevice.ReadByte());
                        _game.callEvent("ROW_READ", 0, null);
                        break;
                    }
                // control response for writing a half page of EEPROM memory - the actual return value has no data value
                //
                case 0x2B: // 43 - <43
                    _game.callEvent("PAGE_WRITTEN", 0, null);
                    break;

                // control response for receiving PINOTAUR switch config: single switch
                //
                case 0x41: // 65 - <65
                    {
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        break;
                    }

                // control response for receiving PINOTAUR switch config: switch debounce
                //
                case 0x43: // 67 - <67
                    {
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        break;
                    }
                // control response for receiving PINOTAUR vcore power supply regulator voltage value
                //
                case 0x46: // 70 - <70
                    {
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        break;
                    }

                // control response for receiving PINOTAUR raw input switch state
                //
                case 0x47: // 71 - <71
                    {
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        t_com.serialDevice.ReadByte();
                        break;
                    }
                // control response for receiving PINOTAUR coil fault detection results for coil action:
                //
                case 0x6F: // 111 - <111
                    {
                        byte returnCoil   = (byte)(t_com.serialDevice.ReadByte());
                        byte returnHiByte = (byte)(t_com.serialDevice.ReadByte());
                        byte returnLoByte = (byte)(t_com.serialDevice.ReadByte());

                        StringBuilder SB3 = new StringBuilder("__CHECK_FAULT_STATE__");
                        SB3.Append("COIL:")    ; SB3.Append(returnCoil.ToString());
                        SB3.Append(" high_")   ; SB3.Append(returnHiByte.ToString());
                        SB3.Append(" low_")    ; SB3.Append(returnLoByte.ToString());
                        _game.Debug(SB3.ToString());

                        // This case is a combination of TWO bytes which are high and low.
                        
                        // Option: 255 255 255 [Good Coil]
                        if (returnCoil == 255 && returnHiByte == 255 && returnLoByte == 255) {
                            _game.Debug("NO_COIL_FAULT");
                        }

                        // [coil a] 0xfa 0xde: "COIL_FAULT_FADE" << 250, 222
                        if (returnHiByte == 250 && returnLoByte == 222) {
                            SB3 = new StringBuilder("COIL_FAULT_FADE: ");
                            SB3.Append(returnCoil.ToString());
                            _game.Debug(SB3.ToString());
                            COIL_FAULT_DETECTED = true;
                        }

                        // [coil b] 0xb0 0x0b: "COIL_FAULT_BOOB" << 176, 11
                        if (returnHiByte == 176 && returnLoByte == 11) {
                            SB3 = new StringBuilder("COIL_FAULT_BOOB: ");
                            SB3.Append(returnCoil.ToString());
                            _game.Debug(SB3.ToString());
                            COIL_FAULT_DETECTED = true;
                        }


                        // [coil c] 0xde 0xad: "COIL_FAULT_DEAD" << 222, 173
                        if (returnHiByte == 222 && returnLoByte == 173) {
                            SB3 = new StringBuilder("COIL_FAULT_DEAD: ");
                            SB3.Append(returnCoil.ToString());
                            _game.Debug(SB3.ToString());
                            COIL_FAULT_DETECTED = true;
                        }

                        break;
                    }
                // control response for receiving PINOTAUR *MQ* version
                case 0x71: // 113 - <113
                    {
                        t_com.serialDevice.ReadByte();
                        break;
                    }

                // control response for requesting DC Motor configuration from PINOTAUR
                case 0x76: // 118 - <118
                    {
                        byte returnMotor   = (byte)(t_com.serialDevice.ReadByte());
                        byte returnAmount  = (byte)(t_com.serialDevice.ReadByte());
                        byte returnDir     = (byte)(t_com.serialDevice.ReadByte());

                        StringBuilder SB4  = new StringBuilder();
                            SB4            .Append(returnMotor.ToString());
                            SB4            .Append("|");
                            SB4            .Append(returnAmount.ToString());
                            SB4            .Append("|");
                            SB4            .Append(returnDir.ToString());
                        _game.callEvent( "READDCMOTOR", 0.0, SB4.ToString());

                        break;
                    }
                case 0x79: // 121 - <121
                    {
                        byte returnMotor   = (byte)(t_com.serialDevice.ReadByte());
                        byte returnAmount  = (byte)(t_com.serialDevice.ReadByte());
                        byte returnDir     = (byte)(t_com.serialDevice.ReadByte());

                        StringBuilder SB4  = new StringBuilder();
                            SB4            .Append(returnMotor.ToString());
                            SB4            .Append("|");
                            SB4            .Append(returnAmount.ToString());
                            SB4            .Append("|");
                            SB4            .Append(returnDir.ToString());

                            _game.callEvent( "READSTEPPERMOTOR", 0.0, SB4.ToString());

                        break;
                    }

                case 0x7D: // 125
                    {
                        byte returnMotor   = (byte)(t_com.serialDevice.ReadByte());
                        byte returnAmount  = (byte)(t_com.serialDevice.ReadByte());
                        
                        StringBuilder SB5  = new StringBuilder();
                            SB5            .Append(returnMotor.ToString());
                            SB5            .Append("|");
                            SB5            .Append(returnAmount.ToString());
                        _game.callEvent( "READSERVOMOTOR", 0.0, SB5.ToString());

                        break;
                    }

                // control response for receiving PINOTAUR switch: switch state IS
                //
                case 0x58: // 88 - <88
                    {
                        byte whichSwitch = (byte)(t_com.serialDevice.ReadByte());
                        byte okOrError = (byte)(t_com.serialDevice.ReadByte());
                        if (okOrError == 1)
                        {
                            if ((bool)(SwitchConfig.reverseState[(int)whichSwitch]))
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 1);
                            }
                        }
                        else
                        {
                            if ((bool)(SwitchConfig.reverseState[(int)whichSwitch]))
                            {
                                updateSwitch(whichSwitch, 1);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                        }
                        
                        // Shares bootScans with getThreadMessage, so scans counted by either path
                        // add to the same limit of two machine_ready events.
                        if ( whichSwitch == 95 ) 
                        {
                            bootScans++;
                            if ( bootScans < 3 )
                            {
                                Debug.Log( "PRINODEX: Switch boot scan pass #" + bootScans + " complete" ) ;
                                _game.callEvent("machine_ready", 0.0, null);
                            }
                        }

                        Dictionary<string, int> switch_state = new Dictionary<string, int>();
                        switch_state.Add("state", (int)whichSwitch);
                        return switch_state;
                    }

                // control response for receiving PINOTAUR switch state information
                //
                case 0x59: // 89 - <89
                    {
                        
                        IDictionary<string, int> return_state = new Dictionary<string, int> ();

                        int returnSw = t_com.serialDevice.ReadByte();
                        // Same layout as case 0x59 in getThreadMessage: top bit is the state and
                        // the low 7 bits are the switch.
                        int whichSwitch = ( returnSw & 0x7F );

                        // 127 switch marker
                        if (returnSw == 0x7F)
                        {
                            // Nop
                            return null;
                        }
                        // 192 = 0xC0 switch on 
                        // 128 = 0x80 switch off
                        else if ((returnSw >> 7) == 0x01)
                        {
                            if ((bool)SwitchConfig.reverseState[(int)whichSwitch])
                            {
                                updateSwitch(whichSwitch, 0);
                                return_state.Add ("_inactive", whichSwitch);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 1);
                                return_state.Add ("_active", whichSwitch);
                            }

                        }
                        else
                        {
                            if ((bool)SwitchConfig.reverseState[(int)whichSwitch])
                            {
                                updateSwitch(whichSwitch, 1);
                                return_state.Add ("_active", whichSwitch);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 0);
                                return_state.Add ("_inactive", whichSwitch);
                            }
                        }

                        return return_state;
                    }

                case 0xF9: // 249
                    byte bWarn = (byte)t_com.serialDevice.ReadByte();
                    _game.Debug("wdtWarning");
                    _game.callEvent("wdtWarning", 0.0, null);
                    break;

                case 0xFA: // 250
                    for (int w = 0; w < 24; w++)
                        t_com.serialDevice.ReadByte();
                    _game.Debug("fetFaultReport");
                    _game.callEvent("fetFaultReport", 0.0, null);
                    break;

                case 0xFB: // 251
                    byte bMosW = (byte)t_com.serialDevice.ReadByte();
                    byte bValW = (byte)t_com.serialDevice.ReadByte();
                    byte bSrcW = (byte)t_com.serialDevice.ReadByte();
                    byte bIndW = (byte)t_com.serialDevice.ReadByte();
                    _game.Debug("mosfetWarning");
                    _game.Debug(bMosW.ToString());
                    _game.callEvent("mosfetWarning", 0.0, null);
                    break;

                case 0xFC: // 252
                    byte bMosE = (byte)t_com.serialDevice.ReadByte();
                    byte bValE = (byte)t_com.serialDevice.ReadByte();
                    byte bSrcE = (byte)t_com.serialDevice.ReadByte();
                    _game.Debug("mosfetError");
                    _game.Debug(bMosE.ToString());
                    _game.callEvent("mosfetError", 0.0, null);
                    break;

                case 0xFD: // 253
                    byte bWdt = (byte)t_com.serialDevice.ReadByte();
                    _game.Debug("watchdog_error");
                    _game.callEvent("watchdog_error", 0.0, null);
                    break;

                case 0xFE: // 254
                    {
                        byte errorByte = (byte)t_com.serialDevice.ReadByte();

                        switch (errorByte)
                        {
                            // These are hard errors
                            case 255: // 255: usb_bad_packet
                                t_com.serialDevice.ReadByte(); //  also received last size
                                break;
                            case 254: // 254: error_bad_io
                                t_com.serialDevice.ReadByte(); //  opcode
                                break;
                            case 253: // 253 error_bad_pin
                                t_com.serialDevice.ReadByte(); //  which coil
                                break;
                            case 252: // 252: error_bad_led_count
                                t_com.serialDevice.ReadByte(); //  lightcountreported
                                break;
                            case 251: // 251 error_bad_pulse_length
                                t_com.serialDevice.ReadByte(); //  length
                                break;
                            case 250: // 250: error_bad_motor_type
                                t_com.serialDevice.ReadByte(); //  which
                                break;
                            case 249: // 249: error_bad_stepper_motor or error_bad_dc_motor
                                t_com.serialDevice.ReadByte(); //  which
                                break;
                            case 248: // 248: error_bad_current_limit
                                t_com.serialDevice.ReadByte(); //  numberofbytes
                                break;

                            // Coil errors
                            case 239: // 239 coil_error_hold_routine 
                                t_com.serialDevice.ReadByte(); //  coil
                                break;
                            case 223: // 223 error_coil_fet_power is returned when we detect a coil is too low voltage
                                t_com.serialDevice.ReadByte(); //  coil
                                break;
                            case 222: // 222 error_coil_zero_idle_current
                                t_com.serialDevice.ReadByte(); //  coil
                                break;
                            case 221: // 221 error_coil_too_much_idle_current
                                t_com.serialDevice.ReadByte(); //  coil
                                break;
                            case 220: // 220 error_coil_fet_low_voltage_short
                                t_com.serialDevice.ReadByte(); //  coil
                                break;
                            case 219: // 219 error_coil_fet_high_voltage_short
                                t_com.serialDevice.ReadByte();
                                break;
                            case 218: // 218 error_coil_pulse_holding_issue
                                t_com.serialDevice.ReadByte(); //  coil
                                break;

                            // I2C
                            case 207: // 207 error_i2c_read_timeout
                                t_com.serialDevice.ReadByte();
                                break;
                            case 206: // 206 error_i2c_write_timeout
                                t_com.serialDevice.ReadByte();
                                break;
                            case 205: // 205 error_i2c_switch_address_fault
                                t_com.serialDevice.ReadByte();
                                break;
                            case 240: // 240 fast_switch_boop_missed
                                break;
                            case 241: // 241: fast_switch_missed_input
                                break;
                            case 242: // 242: fast_switch_control_block_missed
                                break;
                            case 243: // 243 fast_switch_watchdog_fail
                                break;
                            case 244: // 244 fast_switch_timer_missed
                                break;
                            case 245: // 245 fast_switch_bad_refill
                                break;
                            case 246: // 246 fast_switch_pass
                                break;
                            case 247: // 247 mystery_fast_fill
                                break;
                        }

                        break;
                    }
                case 0xFF: // 255
                    _game.Debug("OPCODE_0XFF___");
                    break;

                default:
                    {
                        // We are sometimes getting an invalid opcode of 0 right before the coil is fired.
                        // After the coil is fired, or before it's fired, we get the "0" we are expecting
                        // which is the return of the initial opcode sent.

                        _game.Debug("__UNPROCESSED_OPCODE__" + val);
                        byte b = (byte)t_com.serialDevice.ReadByte();
                        byte[] this_data = new byte[]{ b };
                        String str_data = System.Text.Encoding.UTF8.GetString(this_data, 0, this_data.Length);
                       
                        _game.callEvent("byte_read_error", 0.0, null);
                        break;
                    }
            }
        }

        return null;
    }


}
