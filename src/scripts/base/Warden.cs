/*
 * Drives a controller board over a serial link. Its public static methods encode lamp, coil, servo
 * and switch commands as byte arrays that start with OPCODE_START and pass them to warden_send.
 * warden_send queues each array on a SerialCommunicationManager: that object's send thread writes
 * queued commands in order, and its receive thread rebuilds inbound frames into a shared byte
 * queue. getThreadMessage drains that queue, while get_message reads the `serial` port directly;
 * both decode switch press, release and state replies through switchChange and updateSwitch into
 * the 96-entry switch tables. Connect must run first, because it sets game and creates the manager
 * that warden_send uses.
 */
using System;
using System.IO.Ports;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
public static class Warden
{
    /// <summary>
    /// set_cabinet_lights rebuilds the whole cabinet lamp byte from both flags, so each flag keeps
    /// its value between calls that change only the other one.
    /// </summary>
    public static bool start_light_on = false;
    public static bool launch_light_on = false;
    /// <summary>
    /// comms_error raises this count and comms_monitor_coroutine lowers it by one each second; once
    /// it passes 10, comms_error tears down `serial`.
    /// </summary>
    public static int comms_error_tracker = 0;
    public static Coroutine comms_monitor_coroutine_ptr;
    /// <summary>
    /// While this is non-null, comms_error skips closing the port and clearing hardware_connected
    /// when the error count overflows.
    /// </summary>
    public static Coroutine reset_comms_coroutine_ptr = null;
    /// <summary>
    /// Connect sets this. warden_send, disable_pwm, disable_48V and switch-state decoding all
    /// dereference it, so any of them called before Connect throws a NullReferenceException.
    /// </summary>
    public static pinballController game;
    public static SerialPort serial;
    /// <summary>
    /// Bound for every per-LED sender that checks its index: with 119 lights, the valid values of
    /// which are 0 to 118.
    /// </summary>
    public static int light_count = 119;
    /*****************/
    /* BEGIN COLORS */
    public const byte palette_black = 0;
    public const byte palette_blue = 1;
    public const byte palette_green = 2;
    public const byte palette_orange = 3;
    public const byte palette_red = 4;
    public const byte palette_purple = 5;
    public const byte palette_yellow = 6;
    public const byte palette_white = 7;
    public const byte palette_light_blue = 8;
    public const byte palette_cutler_green = 9;
    public const byte palette_cyan = 11;
    /*END COLORS */
    /******************/
    /*BEGIN SPEEDS */
    public const byte slow = 0;
    public const byte medium = 1;
    public const byte fast = 2;
    /*END SPEEDS */
    /******************/
    /* BEGIN OPCODES */
    private const byte OPCODE_START = 62;
    private const byte OPCODE_REPLY_START = 60;
    private const byte OPCODE_SWITCH_RELEASE = 0;
    private const byte OPCODE_SWITCH_PRESS = 1;
    private const byte OPCODE_SET_COIL_PWM = 131;
    private const byte OPCODE_PULSE_COIL_FOR_MS = 132;
    private const byte OPCODE_PULSE_COIL = 133;
    private const byte OPCODE_ENABLE_PWM = 137;
    private const byte OPCODE_DISABLE_PWM = 138;
    private const byte OPCODE_ENABLE_48V = 139;
    private const byte OPCODE_DISABLE_48V = 140;
    private const byte OPCODE_DISABLE_FLIPPERS = 142;
    private const byte OPCODE_COIL_CONFIG = 143;
    private const byte OPCODE_FLIPPER_CONFIG = 144;
    private const byte OPCODE_ADD_AUTOACTION = 146;
    private const byte OPCODE_CLEAR_AUTOACTIONS = 147;
    private const byte OPCODE_PULSE_COIL_FOR_MS_WITH_PWM = 149;
    private const byte OPCODE_GET_FW_VERSION = 150;
    private const byte OPCODE_GET_HW_VERSION = 151;
    private const byte OPCODE_GET_SWITCH_STATE = 152;
    private const byte OPCODE_SWITCH_STATE = 152;
    private const byte OPCODE_SET_SERVO_DEGREES = 153;
    private const byte OPCODE_SET_CHAIN_LENGTH_1 = 154;
    private const byte OPCODE_SET_ALL_LED = 155;
    private const byte OPCODE_PALETTE_BLINK_LED = 160;
    private const byte OPCODE_INVERT_SWITCH = 161;
    private const byte OPCODE_ERROR = 162;
    private const byte OPCODE_CHIRP_LED = 163;
    private const byte OPCODE_PALETTE_CHIRP_LED = 164;
    private const byte OPCODE_SET_SWITCH_DEBOUNCE = 165;
    private const byte OPCODE_PULSE_COIL_FOR_MS_EXTENDED = 166;
    private const byte OPCODE_GET_COIL_CONFIG = 168;
    private const byte OPCODE_RAINBOW_LED = 170;
    private const byte OPCODE_RAINBOW_OVERLAY_LED = 172;
    private const byte OPCODE_OVERLAY_ALL_LED = 174;
    private const byte OPCODE_PALETTE_BLINK_OVERLAY_LED = 177;
    private const byte OPCODE_PALETTE_CHIRP_OVERLAY_LED = 178;
    private const byte OPCODE_OVERLAY_CHIRP_LED = 179;
    private const byte OPCODE_OVERLAY_BREATHE_LED_FULL_COLOR = 182;
    private const byte OPCODE_BREATHE_LED_FULL_COLOR = 183;
    private const byte OPCODE_CROSSFADE_LED = 184;
    private const byte OPCODE_CROSSFADE_OVERLAY_LED = 185;
    private const byte OPCODE_PULSE_AND_HOLD_COIL = 186;
    private const byte OPCODE_PULSE_COIL_INDEF = 187;
    private const byte OPCODE_CAB_LIGHT = 188;
    private const byte OPCODE_SET_SWITCH_OUTPUT = 189;
    private const byte OPCODE_PULSE_AND_HOLD_EXTENDED = 191;
    private const byte OPCODE_SET_SERVO_DEGREES_360 = 191;
    private const byte OPCODE_BLINK_LED = 194;
    private const byte OPCODE_BLINK_OVERLAY_LED = 195;
    private const byte OPCODE_BREATHE_LED = 196;
    private const byte OPCODE_BREATHE_OVERLAY_LED = 197;
    private const byte OPCODE_COLOR = 198;
    private const byte OPCODE_OVERLAY_COLOR = 199;
    /* END OPCODES */
    public static bool lightshowrunning = false;
    public static bool emergency_shutdown = false;
    /// <summary>
    /// One int per switch, 0 or 1, holding the state after reverseState has been applied.
    /// updateSwitch writes keystates and rawkeystates to the same value.
    /// </summary>
    public static List<int> keystates = new List<int>();
    public static List<int> rawkeystates = new List<int>();
    public static List<bool> isReversed = new List<bool>();    // preserved for legacy
    private static bool countActive = false;
    /// <summary>
    /// These counters advance only while countActive is true, as set by setCountStatus.
    /// resetSwitchCounters sets them back to zero.
    /// </summary>
    public static int[] switchRising = new int[96]; // used when the switch goes from off to on
    public static int[] switchFalling = new int[96]; //used when the switch goes from on to off
    public static bool[] switchExists = new bool[96];
    public static int keyPressed = 0;
    /// <summary>
    /// Fills each list to 96 entries so updateSwitch can index switches 0 to 95 directly; indexing
    /// an empty List throws ArgumentOutOfRangeException.
    /// </summary>
    static Warden()
    {
         for (int i = 0; i < 96; i++)
        {
            keystates.Add(0);
            rawkeystates.Add(0);
            isReversed.Add(false);
        }
    }

    /// <summary>
    /// Turns switch edge counting on or off. State tracking in updateSwitch continues either way.
    /// </summary>
    public static void setCountStatus(bool toWhat)
    {
        countActive = toWhat;
    }

    //////////////////////////
    /// WARDEN CORE FUNCTIONS
    //////////////////////////
    public class SerialCommunicationManager
    {
        /// <summary>
        /// Public so that getThreadMessage can test whether a manager with a port exists before it
        /// reads.
        /// </summary>
        public SerialPort serialPort;
        private string thisPortName;
        /// <summary>
        /// The game thread fills this queue through SendCommand and SendThread empties it. Both
        /// take the lock on the queue itself.
        /// </summary>
        private Queue<byte[]> sendQueue = new Queue<byte[]>();
        /// <summary>
        /// The receive thread adds whole frames under this lock, and IsDataAvailable and
        /// ReceiveByte read under the same lock, so a reader never sees part of a frame.
        /// </summary>
        private Queue<byte> receivedDataQueue = new Queue<byte>();
        /// <summary>
        /// Frame assembly buffer, used only by the receive thread. pointer is the next index to
        /// write, and length is the index of the frame's last byte, so a frame holds at most 8
        /// bytes.
        /// </summary>
        private byte[] message = new byte[8];


        private Thread sendThread;
        private Thread receiveThread;
        /// <summary>
        /// volatile so that both worker loops see the false value written by Stop on another
        /// thread.
        /// </summary>
        private volatile bool isRunning = true;
        private int pointer;
        private int length;

        /// <summary>
        /// Opens the port and starts one writer thread and one reader thread. If the open fails,
        /// neither thread is started and the exception reaches the caller.
        /// </summary>
        public SerialCommunicationManager(string portName, int baudRate)
        {
            thisPortName = portName;
            serialPort = new SerialPort(portName, baudRate);
            sendThread = new Thread(SendThread);
            receiveThread = new Thread(ReceiveThread);
            try
            {
                serialPort.Open();
                // Drops bytes left over from before the open, so the receive parser starts on a
                // frame boundary and no stale output goes out.
                serialPort.DiscardInBuffer();   // clear what's in there
                serialPort.DiscardOutBuffer();
                sendThread.Start();
	            receiveThread.Start();
                UnityEngine.Debug.Log("Serial port "+ thisPortName +" opened and threads started");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("ERROR: Failed to open serial port: " + thisPortName + " | " + e);
                // The exception is rethrown so that Connect's catch sees the failure and returns
                // false.
                throw;
            }
        }
        // utility functions
        public void Stop()
        {
            UnityEngine.Debug.Log("Killing COM port " + thisPortName + " and associated threads");
            // Clearing isRunning ends the receive loop at its next check. The send loop keeps
            // running until the queue is empty, so the Join waits for queued commands, such as
            // those shutdown sends, to be written before the port closes. The receive thread is
            // not joined.
            isRunning = false;
            if (sendThread.IsAlive)
            {
                sendThread.Join();
            }

            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }
        /// <summary>
        /// The array is queued by reference and written later by SendThread. Commands go out in the
        /// order they were queued.
        /// </summary>
        public void SendCommand(byte[] cmd)
        {
                lock (sendQueue)
                {
                    sendQueue.Enqueue(cmd);
                }
        }
        // processes, safely!
        private void SendThread()
        {
            try
            {
                // The queue-count test lets the thread drain pending commands after Stop clears
                // isRunning, instead of dropping them.
                while (isRunning || sendQueue.Count > 0)
                {
                    if (sendQueue.Count == 0)
                    {
                        // Polls every 20 ms while the queue is empty, so a new command waits at
                        // most about 20 ms before it is written.
                        Thread.Sleep(20);
                        continue;
                    }

                    // Moves all pending commands out under the lock and writes them after
                    // releasing it, so callers of SendCommand are not blocked during slow serial
                    // writes.
                    List<byte[]> toSend = new List<byte[]>();
                    lock (sendQueue)
                    {
                        while (sendQueue.Count > 0)
                            toSend.Add(sendQueue.Dequeue());
                    }

                    foreach (byte[] cmd in toSend)
                    {
                        serialPort.Write(cmd, 0, cmd.Length);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // normal shutdown
                UnityEngine.Debug.Log("SendThread aborted.");
            }
            catch (Exception e)
            {
                // Any write exception ends this thread. Commands queued after that point are never
                // written.
                UnityEngine.Debug.LogError("ERROR: Failed to write to serial port: " + thisPortName + " " + e.Message);
            }
        }
        private void ReceiveThread()
        {
            try
            {
                while(isRunning)
                {
                        if (serialPort.BytesToRead == 0)
                        {
                            Thread.Sleep(20);
                            continue;
                        }
                        int received = serialPort.ReadByte();
                        // pointer is 0 between frames, so the byte read here is either a reply
                        // start byte or an opcode.
                        if(pointer == 0)
                        {
                            // A start byte read at pointer 0 is discarded and the next byte is
                            // treated as the opcode. The stored frame always gets a synthetic
                            // OPCODE_REPLY_START at index 0, so the queue always holds 60 followed
                            // by an opcode that is never 60.
                            if(received != OPCODE_REPLY_START)
                            {
                                message[pointer++] = OPCODE_REPLY_START;
                                message[pointer++] = (byte) received;
                                // Sets the payload size for each known reply. The following
                                // increment turns it into the index of the frame's last byte. For
                                // example, a switch press gets length 1, then 2, giving the 3-byte
                                // frame [60, 1, switch]. A switch state reply gives 4 bytes and a
                                // coil config reply gives 7.
                                switch(received)
                                {
                                    case OPCODE_SWITCH_PRESS: //switch press
                                    length = 1;
                                    break;
                                    case OPCODE_SWITCH_RELEASE: // switch release
                                    length = 1;
                                    break;
                                    case OPCODE_SWITCH_STATE: //switch state
                                    length = 2;
                                    break;
                                    case OPCODE_GET_COIL_CONFIG: //coil configuration
                                    length = 5;
                                    break;
                                    case OPCODE_ERROR: //Error message
                                    length = 1;
                                    break;
                                }
                                // An opcode missing from the switch keeps the length of 0 left by
                                // the last reset, so length becomes 1. Because pointer is already
                                // 2, it never equals length, and later bytes collect until the
                                // overflow branch resets the frame.
                                length++;
                            }
                        }
                        else
                        {
                                message[pointer] = (byte)received;
                                // The frame is complete when the index just written equals length.
                                // Then length+1 bytes, including the synthetic start byte, move to
                                // the shared queue together.
                                if(pointer == length)
                                {
                                    lock(receivedDataQueue)
                                    {
                                        for(int i = 0; i < length+1; i++)
                                        {
                                            receivedDataQueue.Enqueue(message[i]);
                                        }
                                    }
                                    pointer = 0;
                                    length = 0;
                                }
                                else if(++pointer > 7)
                                {
                                    pointer = 0;
                                    length = 0;
                                    Warden.game.errorLogger("WARDEN->UNITY MESSAGE OVERFLOW", false);
                                }
                        }
                }
            }
            catch(TimeoutException e)
            {
                UnityEngine.Debug.LogError("Timeout while reading from serial port: " + thisPortName + ". Error: " + e.Message);
            }
            catch(InvalidOperationException e)
            {
                UnityEngine.Debug.LogError("Invalid operation on serial port: " + thisPortName + ". Error: " + e.Message);
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogError("Error reading from serial port: " + thisPortName + ". Error: " + e.Message);
            }
        }
        /// <summary>
        /// Takes the count under the same lock that writers use, so the answer matches whole frames
        /// already queued.
        /// </summary>
        public bool IsDataAvailable()
        {
            int value = 0;
            lock(receivedDataQueue)
            {
                value = receivedDataQueue.Count;
            }
            return value > 0;
        }
        /// <summary>
        /// Returns 0 when the queue is empty, and that value cannot be told apart from
        /// OPCODE_SWITCH_RELEASE or switch 0. Callers check IsDataAvailable first; since frames are
        /// queued whole, the bytes after a start byte are already present.
        /// </summary>
        public byte ReceiveByte()
        {
            lock(receivedDataQueue)
            {
                if (receivedDataQueue.Count > 0)
                {
                    return receivedDataQueue.Dequeue();
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// Counts switch-state replies for switch 95. get_message and getThreadMessage share this
    /// count.
    /// </summary>
    private static int bootScans = 0;
    private static SerialCommunicationManager serialManager;
    /// <summary>
    /// Picks the port by operating system at 115200 baud: a fixed device path on Linux, or
    /// winCOMport on Windows. Any other platform, or a failed open, returns false.
    /// </summary>
    public static bool Connect(pinballController _game, string winCOMport = "COM4")
    {
        game = _game;
        // This SerialPort has no port name and is not opened here; the manager opens its own port.
        // get_message and comms_error use this object.
        serial = new SerialPort();
        try
        {
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                serialManager = new SerialCommunicationManager("/dev/WARDEN", 115200);
                UnityEngine.Debug.Log("Warden connected on Linux");
                return true;
            }
            else if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                serialManager = new SerialCommunicationManager(winCOMport, 115200);
                UnityEngine.Debug.Log("Warden connected on Windows port " + winCOMport);
                return true;
            }
        }
        catch (Exception)
        {
            // Reached when the manager constructor rethrows after failing to open its port.
            serial.Close();
            UnityEngine.Debug.Log("Warden failed to connect");
        }
        return false;
    }

    /// <summary>
    /// Endless coroutine that lowers comms_error_tracker by one each second until it reaches zero.
    /// Because of this decay, comms_error reaches its limit only when errors arrive faster than one
    /// per second; for example, 11 errors within one second trigger it.
    /// </summary>
    public static IEnumerator comms_monitor_coroutine()
    {
        while(true)
        {
            if(comms_error_tracker > 0)
            {
                comms_error_tracker --;
            }
            yield return new UnityEngine.WaitForSeconds(1);
        }
    }
    /// <summary>
    /// Sets output 25 to PWM 0xFF when state is true and to 0 when it is false.
    /// </summary>
    public static void GI(bool state)
    {
        if (state == true)
        {
            set_pwm(25, 0xFF);
        }
        else
        {
            set_pwm(25,0);
        }
    }

    /**************/
    /* BEGIN LEDS */
    public static void set_led_chain_length(byte bank_0_num_leds, byte bank_1_num_leds)
    {
        // Sends two commands. The third byte selects bank 0 or bank 1, and the fourth gives that
        // bank's LED count.
        warden_send(OPCODE_START, OPCODE_SET_CHAIN_LENGTH_1, 0,bank_0_num_leds);
        warden_send(OPCODE_START, OPCODE_SET_CHAIN_LENGTH_1, 1, bank_1_num_leds);
    }
    public static void crossfade_led(byte which, byte red_a, byte green_a, byte blue_a, byte red_b, byte green_b, byte blue_b, bool is_overlay = false)
    {
        if(which > (light_count -1))
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        // Packs each 8-bit colour into one byte. Red keeps its top 2 bits in bits 7 and 6, green's
        // top 3 bits move to bits 5 to 3, and blue's top 3 bits go to bits 2 to 0. For example,
        // (0x80, 0x80, 0x80) gives 0x80 | 0x20 | 0x04 = 0xA4, and (255, 255, 255) gives 0xFF.
        red_a = (byte)(red_a & 0xC0);
        green_a = (byte)((green_a >> 2) & 0x38);
        blue_a = (byte)(blue_a >> 5);

        red_b = (byte)(red_b & 0xC0);
        green_b = (byte)((green_b >> 2) & 0x38);
        blue_b = (byte)(blue_b >> 5);

        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_CROSSFADE_OVERLAY_LED, which, (byte)(red_a | green_a | blue_a), (byte)(red_b | green_b | blue_b));
        }
        else{
            warden_send(OPCODE_START, OPCODE_CROSSFADE_LED, which, (byte)(red_a | green_a | blue_a), (byte)(red_b | green_b | blue_b));
        }
    }
    /// <summary>
    /// Each array must hold at least three bytes in red, green, blue order, or an
    /// IndexOutOfRangeException is thrown.
    /// </summary>
    public static void crossfade_led(byte which, byte[] color_a, byte[] color_b, bool is_overlay = false)
    {
        crossfade_led(which, color_a[0], color_a[1], color_a[2], color_b[0], color_b[1], color_b[2], is_overlay);
    }
    /// <summary>
    /// Uses the same colour packing as crossfade_led. howMany is sent before the packed colour
    /// byte.
    /// </summary>
    public static void breathe_led(byte which, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        if (which > (light_count - 1))
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        r = (byte)(r & 0xC0);
        g = (byte)((g >> 2) & 0x38);
        b = (byte)(b >> 5);

        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_BREATHE_OVERLAY_LED, which, howMany, (byte)(r | g | b));
        }
        else{
            warden_send(OPCODE_START, OPCODE_BREATHE_LED, which, howMany, (byte)(r | g | b));
        }
    }
    /// <summary>
    /// value is sent unchanged as a palette byte, such as a palette_* constant or a result of
    /// palette_color_maker. speed follows it, and can take the slow, medium or fast constants.
    /// </summary>
    public static void palette_blink_led(byte which, byte value, byte speed = 1, bool is_overlay = false)
    {
        if (which > (light_count - 1))
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        if (is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_PALETTE_BLINK_OVERLAY_LED, which, value, speed);
        }
        else
        {
            warden_send(OPCODE_START, OPCODE_PALETTE_BLINK_LED, which, value, speed);
        }
    }

    /// <summary>
    /// Addresses no single LED, so there is no index check; the whole command is one packed colour
    /// byte.
    /// </summary>
    public static void set_all_leds(byte r, byte g, byte b, bool is_overlay = false)
    {
        r = (byte)(r & 0xC0);
        g = (byte)((g >> 2) & 0x38);
        b = (byte)(b >> 5);
        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_OVERLAY_ALL_LED, (byte)(r | g | b));
        }
        else{
            warden_send(OPCODE_START, OPCODE_SET_ALL_LED, (byte)(r | g | b));
        }
    }
    public static void palette_chirp_led(byte which, byte value, bool is_overlay = false)
    {
        if(which >= light_count)
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_PALETTE_CHIRP_OVERLAY_LED, which, value);
        }
        else{
            warden_send(OPCODE_START, OPCODE_PALETTE_CHIRP_LED, which, value);
        }
    }

    public static void chirp_led(byte which, byte r, byte g, byte b, bool is_overlay = false)
    {
        if(which >= light_count)
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        // Builds the same packed byte as the other senders: red in bits 7 to 6, green in 5 to 3,
        // blue in 2 to 0.
        byte color_data = 0x00;
        color_data = (byte)(color_data | (r & 0xC0));
        color_data = (byte)(color_data | ((g >> 2) & 0x38));
        color_data = (byte)(color_data | (b >> 5));
        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_OVERLAY_CHIRP_LED, which, color_data);
        }
        else{
            warden_send(OPCODE_START, OPCODE_CHIRP_LED, which, color_data);
        }
    }
    /// <summary>
    /// Array overload; color needs at least three entries in red, green, blue order.
    /// </summary>
    public static void chirp_led(byte which, byte[] color, bool is_overlay = false)
    {
        chirp_led(which, color[0], color[1], color[2], is_overlay);
    }
    /// <summary>
    /// Puts color_1 in the high nibble and color_2 in the low nibble; for example, palette_red (4)
    /// and palette_blue (1) give 0x41. Both inputs must be below 16: high bits of color_1 are lost
    /// in the byte cast, and high bits of color_2 overwrite color_1's nibble.
    /// </summary>
    public static byte palette_color_maker(byte color_1, byte color_2)
    {
            return (byte)((color_1 << 4) | color_2);
    }
    /// <summary>
    /// The byte order is which, howMany, colour, speed, which differs from palette_blink_led, where
    /// speed follows the value.
    /// </summary>
    public static void blink_led(byte which, byte r, byte g,byte b, byte speed = 1, byte howMany = 1, bool is_overlay = false)
    {
        if(which > (light_count - 1))
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        r = (byte) (r & 0xC0);
        g = (byte)((g >> 2) & 0x38);
        b = (byte)(b >> 5);

        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_BLINK_OVERLAY_LED, which, howMany, (byte)(r | g | b), speed);
        }
        else{
            warden_send(OPCODE_START, OPCODE_BLINK_LED, which, howMany, (byte)(r | g | b), speed);
        }
    }
    /// <summary>
    /// Unlike the packed senders, this sends red, green and blue as three full 8-bit bytes.
    /// </summary>
    public static void breathe_led_full_color(byte which, byte r, byte g, byte b, bool is_overlay = false)
    {
        if(which >= light_count)
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_OVERLAY_BREATHE_LED_FULL_COLOR, which, r, g, b);
        }
        else
        {
            warden_send(OPCODE_START, OPCODE_BREATHE_LED_FULL_COLOR, which, r, g , b);
        }

    }
    /// <summary>
    /// Sends full 8-bit red, green and blue bytes, preceded by which and a count.
    /// </summary>
    public static void led_color_send(byte which, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_OVERLAY_COLOR, which, howMany, r, g, b);
        }
        else{
            warden_send(OPCODE_START, OPCODE_COLOR, which, howMany, r, g, b);
        }
    }
    public static void rainbow_led(byte which, bool is_overlay = false)
    {
        if(which >= light_count)
        {
            UnityEngine.Debug.LogError("LED index out of range.");
            return;
        }
        if(is_overlay)
        {
            warden_send(OPCODE_START, OPCODE_RAINBOW_OVERLAY_LED, which);
        }
        else{
            warden_send(OPCODE_START, OPCODE_RAINBOW_LED, which);
        }
    }

	/// <summary>
	/// Gatekeeper for every outbound command. It only queues the array, and writing happens later
	/// on the send thread. Commands are refused, with a logged error, while the hardware is marked
	/// disconnected, after shutdown, or for a null array.
	/// </summary>
	public static void warden_send(params byte[] cmd)
	{
        if (!game.hardware_connected)
        {
            UnityEngine.Debug.LogError("Warden: Hardware not yet connected");
            return;
        }
        if(emergency_shutdown)
        {
            UnityEngine.Debug.LogError("Warden: Can't send during emergency Shutdown");
            return;
        }
        if (cmd == null)
        {
            UnityEngine.Debug.LogError("Warden: null command not sent");
            return;
        }
        // serialManager is created by Connect. Nothing is queued unless hardware_connected is
        // true.
        serialManager.SendCommand(cmd);
    }
    /***************/
    /* BEGIN INFO  */
    public static void comms_error()
    {
        // Counts a communication error. The eleventh error before decay resets the count and,
        // unless a reset coroutine is recorded, closes `serial` and marks the hardware
        // disconnected.
        comms_error_tracker ++;
        if(comms_error_tracker > 10)
        {
             comms_error_tracker = 0;
             if(reset_comms_coroutine_ptr == null)
            {
                try{
                serial.Close();
                }
                catch{
                    UnityEngine.Debug.LogError("Serial Close Failed");
                }
                // Once this is false, warden_send refuses every command until other code sets it
                // back to true.
                game.hardware_connected = false;
                serial = null;
            }
        }
    }

    public static void set_switch_output(byte _switch, byte high_low)
    {
        warden_send(OPCODE_START, OPCODE_SET_SWITCH_OUTPUT, _switch, high_low);
    }
    public static void shutdown()
    {
        // Calls pinAPI.disableServo for indices 0 to 5.
        for(byte i = 0; i<6; i++)
        {
            pinAPI.disableServo(i);
        }
        // The PWM and 48V off commands are queued before emergency_shutdown is set, because
        // warden_send refuses to send once that flag is true. Stop then waits for the send thread
        // to write them.
        disable_pwm();
        disable_48V();
        emergency_shutdown = true;
        // The null-conditional lets shutdown run when Connect never created a manager.
        serialManager?.Stop();
        UnityEngine.Debug.LogError("WARDEN: shutting down");
    }
    public static void get_hardware_info()
    {
        warden_send(OPCODE_START, OPCODE_GET_HW_VERSION);
    }
    public static void get_firmware_info()
    {
        warden_send(OPCODE_START, OPCODE_GET_FW_VERSION);
    }
    /// <summary>
    /// Zeroes both edge counters for all 96 switches. keystates is left unchanged.
    /// </summary>
    public static void resetSwitchCounters()
    {
        for(int _switch = 0; _switch < 96;_switch ++)
        {
            switchFalling[_switch] = 0;
            switchRising[_switch] = 0;
        }
    }

    public static void enable_slings()
    {
    }
    /******************/
    /* BEGIN AUTOFIRE */
    public static void add_autoaction(byte whichSwitch, byte whichCoil, byte delay = 0)
    {
        warden_send(OPCODE_START, OPCODE_ADD_AUTOACTION, whichSwitch, whichCoil, delay);
    }
    public static void clear_autoactions()
    {
        warden_send(OPCODE_START, OPCODE_CLEAR_AUTOACTIONS);
    }
    /* END AUTOFIRE*/
    /**************/
    public static void get_switch_state(byte which)
    {
        warden_send(OPCODE_START, OPCODE_GET_SWITCH_STATE, which);
    }
    /**************/
    public static void enable_48V()
    {
        warden_send(OPCODE_START, OPCODE_ENABLE_48V);
    }
    public static void enable_pwm()
    {
        warden_send(OPCODE_START, OPCODE_ENABLE_PWM);
    }
    public static void disable_pwm()
    {
        game.display.Text("WARDEN: Disable PWM");
        warden_send(OPCODE_START, OPCODE_DISABLE_PWM);
    }
    public static void disable_48V()
    {
        game.display.Text("WARDEN: Disable 48V FET");
        warden_send(OPCODE_START, OPCODE_DISABLE_48V);
    }
    /// <summary>
    /// Arguments are sent unchanged in the order coil, pulse time, pulse PWM, hold time, hold PWM.
    /// get_coil_config asks for the same fields back.
    /// </summary>
    public static void configure_coil(byte coil, byte pulse_ms, byte pulse_pwm, byte hold_ms, byte hold_pwm)
    {
        warden_send(OPCODE_START, OPCODE_COIL_CONFIG, coil, pulse_ms, pulse_pwm, hold_ms, hold_pwm);
    }
    /// <summary>
    /// Splits holdTime into big-endian bytes; for example, 1000 (0x03E8) is sent as 3, then 232.
    /// </summary>
    public static void pulse_and_hold_extended(byte which, ushort holdTime)
    {
        byte high_byte = (byte) (holdTime >> 8);
        byte low_byte = (byte) (holdTime & 0xFF);
        warden_send(OPCODE_START, OPCODE_PULSE_AND_HOLD_EXTENDED, which, high_byte, low_byte);
    }
    /***************/
    /* BEGIN COILS */
    public static void pulse(byte coil)
    {
        warden_send(OPCODE_START, OPCODE_PULSE_COIL, coil);
    }
    public static void pulse_for_ms(byte coil, byte ms)
    {
        warden_send(OPCODE_START, OPCODE_PULSE_COIL_FOR_MS, coil, ms);
    }
    public static void pulse_for_ms(byte coil, uint ms)
    {
        // Durations under 256 ms fit the one-byte command. Longer ones use the extended command
        // with a high byte and a low byte; for example, 300 becomes 1 and 44.
        if(ms<256)
        {
            warden_send(OPCODE_START, OPCODE_PULSE_COIL_FOR_MS, coil, (byte)ms);
        }
        else
        {
            // Only bits 8 to 15 survive the byte cast, so durations above 65535 ms are sent modulo
            // 65536.
            byte high_byte = (byte)(ms >> 8);
            byte low_byte = (byte)(ms & 0xFF);
            warden_send(OPCODE_START, OPCODE_PULSE_COIL_FOR_MS_EXTENDED, coil, high_byte, low_byte);
        }
    }
    public static void pulse_and_hold(byte coil)
    {
        warden_send(OPCODE_START, OPCODE_PULSE_AND_HOLD_COIL, coil);
    }
    public static void pulse_and_hold_indef(byte coil)
    {
        warden_send(OPCODE_START, OPCODE_PULSE_COIL_INDEF, coil);
    }
    public static void set_cabinet_lights()
    {
        // Starts from 0xFC and sets bit 0 when the start light is off and bit 1 when the launch
        // light is off. Both on sends 0xFC, and both off sends 0xFF.
        byte value = 0xFC;
        if(!start_light_on)
        {
            value = (byte)(value | 0b0001 );
        }
        if(!launch_light_on)
        {
            value = (byte)(value | 0b0010 );
        }
        warden_send(OPCODE_START, OPCODE_CAB_LIGHT, value);

    }
    /// <summary>
    /// Records the flag first, because set_cabinet_lights rebuilds the byte from both flags.
    /// </summary>
    public static void set_start_light(bool on)
    {
        start_light_on = on;
        set_cabinet_lights();
    }
    public static void set_launch_light(bool on)
    {
        launch_light_on = on;
        set_cabinet_lights();
    }

    public static void set_pwm(byte coil, byte pwm)
    {
        warden_send(OPCODE_START, OPCODE_SET_COIL_PWM, coil, pwm);
    }
    public static void pulse_for_ms_pwm(byte coil, byte ms, byte pwm)
    {
        warden_send(OPCODE_START, OPCODE_PULSE_COIL_FOR_MS_WITH_PWM, coil, ms, pwm);
    }
    public static void configure_flipper(byte button, byte high_coil, byte low_coil, byte eos)
    {
        warden_send(OPCODE_START, OPCODE_FLIPPER_CONFIG, button, high_coil, low_coil, eos);
    }
    public static void disable_flippers()
    {
        warden_send(OPCODE_START, OPCODE_DISABLE_FLIPPERS);
    }
    public static void get_coil_config(byte _coil)
    {
        warden_send(OPCODE_START, OPCODE_GET_COIL_CONFIG, _coil);
    }
    /* END COILS */
    /***************/
    /**************/
    /* BEGIN SWITCHES */
    public static void set_switch_debounce(byte _switch, byte _ms)
    {
        warden_send(OPCODE_START, OPCODE_SET_SWITCH_DEBOUNCE, _switch, _ms);
    }
    public static void set_servo_degrees(byte servo, byte angle)
    {
        warden_send(OPCODE_START, OPCODE_SET_SERVO_DEGREES, servo, angle);
    }
    public static void set_servo_degrees_360(byte servo, ushort value)
    {
        // Sends the ushort big-endian; for example, 270 goes out as 1, then 14.
        warden_send(OPCODE_START, OPCODE_SET_SERVO_DEGREES_360, servo, (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF)); 
    }
    public static void invert_switch(byte num, bool is_inverted)
    {
        warden_send (OPCODE_START, OPCODE_INVERT_SWITCH, num, (byte)(is_inverted ? 1 : 0));
    }
    /// <summary>
    /// Converts a raw switch edge into a logical state. When reverseState is true for the switch,
    /// the sense is inverted. The result is updated through updateSwitch and returned as a
    /// one-entry dictionary whose key is "_active" or "_inactive" and whose value is the switch
    /// number. SwitchConfig.reverseState must have an entry for whichswitch.
    /// </summary>
    public static IDictionary<string, int> switchChange(int whichswitch, bool state)
    {
        IDictionary<string, int> dict = new Dictionary<string, int>();
        if(state)
        {
           if ((bool)SwitchConfig.reverseState[whichswitch])
            {
                updateSwitch(whichswitch, 0);
                dict.Add("_inactive", whichswitch);
            }
            else
            {
                updateSwitch(whichswitch, 1);
                dict.Add("_active", whichswitch);
            }
        }
        else
        {
            if ((bool)SwitchConfig.reverseState[whichswitch])
            {
                updateSwitch(whichswitch, 1);
                dict.Add("_active", whichswitch);
            }
            else
            {
                updateSwitch(whichswitch, 0);
                dict.Add("_inactive", whichswitch);
            }
        }
        return dict;
    }
    /// <summary>
    /// Reads one reply directly from `serial`, blocking on each payload byte. It returns a
    /// dictionary only for switch press, release or state replies, and null for no data, a closed
    /// or missing port, a non-start first byte, coil config and error replies, or a read failure.
    /// </summary>
    public static IDictionary<string, int> get_message()
    {
        if(serial == null) {   
            UnityEngine.Debug.Log("______________________________________________SERIAL PORT INVALID");
            return null;
        }
        if(!serial.IsOpen) {
            UnityEngine.Debug.Log("______________________________________________SERIAL PORT INVALID");
            return null;
        }
        if(serial.BytesToRead == 0) {
            return null;
        }
        int startByte = -1;
        int opcode = -1;
        try{
            try
            {
                startByte = serial.ReadByte();
             }
             catch(System.IO.IOException e)
             {

             game.display.Text("READ BYTE ERROR: " + e);
             return null;
             }
        
        }
        catch(System.TimeoutException)
        {
            return null;
        }
        if(startByte == OPCODE_REPLY_START)
        {
            // Skips any repeated start bytes, so the first byte that is not 60 becomes the opcode.
            while(true)
            {
                try
                {
                    opcode = serial.ReadByte();
                    if(opcode != OPCODE_REPLY_START)
                    {
                        break;
                    }
                }
                catch(System.TimeoutException e)
                {
                    UnityEngine.Debug.Log(e + "Serial read failed.");
                    return null;
                }
            }
            switch(opcode)
            {
                case OPCODE_SWITCH_PRESS:
                    return switchChange(serial.ReadByte(), true);
                case OPCODE_SWITCH_RELEASE:
                    return switchChange(serial.ReadByte(), false);
                case OPCODE_SWITCH_STATE:
                    try
                    {
                        int whichSwitch = serial.ReadByte();
                        // A nonzero second byte is a raw active state. reverseState swaps the
                        // sense, as in switchChange.
                        if(serial.ReadByte() != 0x00)
                        {
                            if ((bool)SwitchConfig.reverseState[whichSwitch])
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                            else
                            {
                                updateSwitch(whichSwitch,1);
                            }
                        }
                        else
                        {
                            if ((bool)SwitchConfig.reverseState[whichSwitch])
                            {
                                updateSwitch(whichSwitch, 1);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                        }
                        // Each state report for switch 95 counts as one boot scan pass. Only
                        // passes 1 and 2 fire the machine_ready event.
                        if(whichSwitch == 95)
                        {
                            bootScans++;
                            if(bootScans < 3)
                            {
                                UnityEngine.Debug.Log("WARDEN: Switch boot scan pass #" + bootScans +" complete");
                                // force machine_ready event to send
                                game.callEvent("machine_ready", 0.0d);
                            }
                        }
                        // The value is the switch number, not its state; the state is already
                        // stored in keystates.
                        IDictionary<string, int> dict = new Dictionary<string, int>();
                        dict.Add("state", whichSwitch);
                        return dict;
                    }
                    catch
                    {
                        UnityEngine.Debug.LogError("ERROR IN OPCODE_SWITCH_STATE");
                        return null;
                    }
                
                case OPCODE_GET_COIL_CONFIG:
                    // Consumes the five payload bytes in order, logging the coil number in decimal
                    // and the other four fields in hex.
                    UnityEngine.Debug.Log("### COIL CONFIGURATION ###"+
                                         "\nCOIL: "+ serial.ReadByte() +
                                         "\nPULSE ms: "+ serial.ReadByte().ToString("X2")+
                                         "\nPULSE PWM: " + serial.ReadByte().ToString("X2") +
                                         "\nHOLD ms: " + serial.ReadByte().ToString("X2") +
                                         "\nHOLD PWM: " + serial.ReadByte().ToString("X2") +
                                         "\n");
                    return null;
                case OPCODE_ERROR:
                    UnityEngine.Debug.LogError("Warden Error: 0x" + serial.ReadByte().ToString("X2") );
                    return null;
                default:
                    UnityEngine.Debug.LogError("UNRECOGNIZED OPCODE: 0x" + opcode.ToString("X2"));
                    return null;
            }
        }
        return null;
    }
    // used to prevent messages from being missed due to still waiting for serial input
    public static IDictionary<string, int> getThreadMessage()
    {
        // Decodes one frame from the receive thread's queue with the same rules as get_message,
        // but never waits on the port. Callers can poll it repeatedly until it returns null, and
        // each call consumes exactly one frame.
        if(serialManager?.serialPort == null || !serialManager.IsDataAvailable())
        {
            return null;
        }
        int startByte = -1;
        int opcode = -1;
        try
        {
            try
            {
                startByte = serialManager.ReceiveByte();
             }
             catch(System.IO.IOException e)
             {
             game.display.Text("READ BYTE ERROR: " + e);
             return null;
             }
        }
        catch(System.TimeoutException)
        {
            return null;
        }
        // Frames in this queue always begin with the synthetic start byte.
        if(startByte == OPCODE_REPLY_START)
        {
            // The receive thread never stores 60 as an opcode, so this loop normally exits on its
            // first read.
            while(true)
            {
                try
                {
                    opcode = serialManager.ReceiveByte();
                    if(opcode != OPCODE_REPLY_START)
                    {
                        break;
                    }
                }
                catch(System.TimeoutException e)
                {
                    UnityEngine.Debug.Log(e + "Serial read failed.");
                    opcode = 0;
                    return null;
                }
            }
            switch(opcode)
            {
                case OPCODE_SWITCH_PRESS:
                    // The switch number arrived in the same frame, so it is already in the queue.
                    return switchChange(serialManager.ReceiveByte(), true);
                    
                case OPCODE_SWITCH_RELEASE:
                    return switchChange(serialManager.ReceiveByte(), false);  


                case OPCODE_SWITCH_STATE:
                    try
                    {
                        int whichSwitch = serialManager.ReceiveByte();
                        // A nonzero state byte means raw active, and reverseState inverts it,
                        // exactly as in get_message.
                        if(serialManager.ReceiveByte() != 0x00)
                        {
                            if ((bool)SwitchConfig.reverseState[whichSwitch])
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                            else
                            {
                                updateSwitch(whichSwitch,1);
                            }
                        }
                        else
                        {
                            if ((bool)SwitchConfig.reverseState[whichSwitch])
                            {
                                updateSwitch(whichSwitch, 1);
                            }
                            else
                            {
                                updateSwitch(whichSwitch, 0);
                            }
                        }
                        // Shares bootScans with get_message, so passes counted by either path add
                        // to the same total.
                        if(whichSwitch == 95)
                        {
                            bootScans++;
                            if(bootScans < 3)
                            {
                                UnityEngine.Debug.Log("WARDEN: Switch boot scan pass #" + bootScans +" complete");
                                // force machine_ready event to send
                                game.callEvent("machine_ready", 0.0d);
                            }
                        }
                        IDictionary<string, int> dict = new Dictionary<string, int>();
                        dict.Add("state", whichSwitch);
                        return dict;
                    }
                    catch
                    {
                        UnityEngine.Debug.LogError("ERROR IN OPCODE_SWITCH_STATE");
                        return null;
                    }

                case OPCODE_GET_COIL_CONFIG:
                    UnityEngine.Debug.Log("### COIL CONFIGURATION ###"+
                                         "\nCOIL: "+ serialManager.ReceiveByte() +
                                         "\nPULSE ms: "+ serialManager.ReceiveByte().ToString("X2")+
                                         "\nPULSE PWM: " + serialManager.ReceiveByte().ToString("X2") +
                                         "\nHOLD ms: " + serialManager.ReceiveByte().ToString("X2") +
                                         "\nHOLD PWM: " + serialManager.ReceiveByte().ToString("X2") +
                                         "\n");
                    return null;
                case OPCODE_ERROR:
                    UnityEngine.Debug.LogError("Warden Error: 0x" + serialManager.ReceiveByte().ToString("X2") );
                    return null;
                default:
                    UnityEngine.Debug.LogError("UNRECOGNIZED OPCODE: 0x" + opcode.ToString("X2"));
                    return null;
            }
        }
        return null;
    }



    /// <summary>
    /// whichSwitch must be 0 to 95 to fit the lists and arrays. A state other than 0 or 1 is stored
    /// in both lists but changes neither counter.
    /// </summary>
    static void updateSwitch(int whichSwitch, int whatState)
    {
            // update all three, from raw to legacy
            keystates[whichSwitch] = whatState;
            rawkeystates[whichSwitch] = whatState;
            if(countActive)
            {
                if(whatState == 0)
                {
                    switchFalling[whichSwitch] ++;
                }
                else if (whatState == 1)
                {
                    switchRising[whichSwitch] ++;
                }
            }
    }
    /* END SWITCHES */
}
