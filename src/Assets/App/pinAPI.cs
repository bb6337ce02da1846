/*
 * Routes every game-side hardware request to one of two controller drivers, Prinodex or Warden.
 * The choice comes from integer codes: IOsystem selects the driver for switches, coils, servos and
 * flippers, and RGBsystem selects it for LEDs. connect stores the game controller and opens the
 * serial links, sharing a single link when both codes match. Later calls switch on a code and
 * forward, converting units where the drivers differ, such as percent to 0-255 duty or game blink
 * speed to Warden steps. setRGBbanks sets topRGBindex, the upper bound every LED send checks, so
 * it must run before LED output. Named LED overloads resolve a label through LightConfig and
 * funnel into the byte-index send methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class pinAPI
{
    public static pinballController game;
    /// <summary>
    /// These are the selector values compared against IOsystem and RGBsystem. Any other value
    /// matches no branch, so the switching calls do nothing or return a default.
    /// </summary>
    public const int pinotaurCode = 10;
    public const int wardenCode = 20;

    public static string ipAddress = "192.168.1.8";

    // master process: set these - keep prototype IO and RGB types independent for now
    // ALL OTHER GAME - USE API FUNCTIONS ONLY!!!
    public static int IOsystem = wardenCode;
    /// <summary>
    /// When this equals IOsystem, connect opens one link on IOsystemCOM and RGBsystemCOM is not
    /// used.
    /// </summary>
    public static int RGBsystem = wardenCode;
    static string IOsystemCOM = "COM12";
    /// <summary>
    /// getPrototypeName returns this value, and it is the base from which systemWhichArray is
    /// derived.
    /// </summary>
    static int protoSystem = 2023;
    public static string RGBsystemCOM = "COM11";
    /// <summary>
    /// This relies on protoSystem being initialized above it, because static initializers run in
    /// textual order. It is computed once and never recomputed.
    /// </summary>
    public static int systemWhichArray = protoSystem - 2022;
    //protoArray        = 2023 - 2022 = 1

    public static int audioFilesTotal = 0;
    /// <summary>
    /// decAudioCount decrements this counter.
    /// </summary>
    public static int audioFilesToLoad = 0;
    public static bool audioFileLoadingStarted = false;
    public static bool audioLoadComplete = false;
    public static int audioLoadProgress = 0;

    #region Common variables to both system types
    /// <summary>
    /// This is the highest LED index accepted by led_disable, led_color_send, pulseLightSend and
    /// blinkLightSend. Only setRGBbanks sets it, so until that call it is 0 and only LED 0 passes
    /// the guard.
    /// </summary>
    static int topRGBindex;
    static GameObject audioGraph;
    #endregion

    #region Variables specific to Warden
    /// <summary>
    /// When true, each Warden LED send inverts its isOverlay flag, so callers' overlay and base
    /// layers trade places. Prinodex sends ignore it.
    /// </summary>
    public static bool swapInsertLayers = false;
    public static bool lightShowEnable = true;
    #endregion

    #region Variables specific to Pinotaur
    /// <summary>
    /// Mirrors the last value passed to setLightCount, which also pushes the same value to the
    /// driver chosen by IOsystem.
    /// </summary>
    public static byte lightCount = 0;
    #endregion Variables specific to Pinotaur

    #region Generic functions for both

    public static void decAudioCount()
    {
        // No lower bound is enforced, so extra calls take the count below zero.
        audioFilesToLoad -= 1;
    }

    public static string getIOSystemName()
    {
        // Returns null for any code other than the two constants.
        switch (IOsystem)
        {
            case pinotaurCode: return "pinotaur";
            case wardenCode: return "warden";
            default: return null;
        }
    }

    public static string getRGBSystemName()
    {
        switch (RGBsystem)
        {
            case pinotaurCode: return "pinotaur";
            case wardenCode: return "warden";
            default: return null;
        }
    }

    /// <summary>
    /// Returns protoSystem widened to double, e.g. 2023.0, not a name string.
    /// </summary>
    public static double getPrototypeName()
    {
        return protoSystem;
    }

    public static Boolean connect(pinballController _game)
    {
        // The controller is stored before any Connect call and is handed to whichever driver is
        // opened.
        game = _game;
        Boolean rgbStatus = false, ioStatus = false;

        // With the same code for both roles, one Connect call on IOsystemCOM serves switches and
        // LEDs, and its result is copied to rgbStatus.
        if (IOsystem == RGBsystem)
        {
            switch (IOsystem)
            {
                case pinotaurCode:
                    ioStatus = Prinodex.Connect(game, IOsystemCOM);
                    rgbStatus = ioStatus;
                    break;
                case wardenCode:
                    ioStatus = Warden.Connect(game, IOsystemCOM);
                    rgbStatus = ioStatus;
                    break;
                default:break;
            }
        }
        else
        {
            // With different codes, two links are opened: IO on IOsystemCOM and RGB on
            // RGBsystemCOM, each with its own status.
            switch (IOsystem)
            {
                case pinotaurCode:
                    ioStatus = Prinodex.Connect(game, IOsystemCOM);
                    break;
                case wardenCode:
                    ioStatus = Warden.Connect(game, IOsystemCOM);
                    break;
            }

            switch (RGBsystem)
            {
                case pinotaurCode:
                    rgbStatus = Prinodex.Connect(game, RGBsystemCOM);
                    break;
                case wardenCode:
                    rgbStatus = Warden.Connect(game, RGBsystemCOM);
                    break;
            }
        }

        // Returns true only when both statuses are true. An unrecognised code leaves its status
        // false, so connect then returns false.
        if (ioStatus == true)
        {
            if (rgbStatus == true)
            {
                return true;
            }
        }
        return false;
    }

    public static void disconnect()
    {
        // Only the driver selected by IOsystem is shut down here. For Warden, rgbMode is shut down
        // before the driver itself.
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.shutdown(); break;
            case wardenCode:
                rgbMode.shutdown();
                Warden.shutdown();
                break;
        }
    }

    public static int getSwitchCount()
    {
        // Returns the count of the selected driver's keystates, or 0 for an unknown code.
        int tempCount = 0;
        switch (IOsystem)
        {
            case pinotaurCode:
                tempCount = Prinodex.keystates.Count;
                break;
            case wardenCode:
                tempCount = Warden.keystates.Count;
                break;
        }
        return tempCount;
    }

    // do not call Prinodex functions from the message thread anymore!!!
    public static IDictionary<string, int> getMessage()
    {
        // Stays null when IOsystem matches neither code, so callers must handle a null dictionary.
        IDictionary<string, int> returnDict = null;

        switch (IOsystem)
        {
            case pinotaurCode:
                returnDict = Prinodex.getThreadMessage();
                break;
            case wardenCode:
                returnDict = Warden.getThreadMessage();
                break;
        }

        return returnDict;
    }

    public static void resetSwitchCounters()
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.resetSwitchCounters(); break;
            case wardenCode: Warden.resetSwitchCounters(); break;
        }
    }

	public static (bool, int, int) getLastGameSwitchEdges(int x)
	{
        // Returns (exists, rising, falling) for switch x from the driver's per-switch arrays. A
        // switch not marked in switchExists, or an unknown code, gives (false, 0, 0). x indexes
        // the arrays directly, so it must lie within their bounds.
        switch (IOsystem)
        {
            case pinotaurCode:
                if (Prinodex.switchExists[x]) return (true, Prinodex.switchRising[x], Prinodex.switchFalling[x]);
                break;
            case wardenCode:
                if (Warden.switchExists[x]) return (true, Warden.switchRising[x], Warden.switchFalling[x]);
                break;
        }
        return (false, 0, 0);
	}

    public static void setGI(byte which, byte duty)
    {
        // Goes straight to Warden.set_pwm whatever IOsystem holds.
        Warden.set_pwm(which, duty);
    }

    public static void setCountStatus(Boolean toWhat)
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.setCountStatus(toWhat); break;
            case wardenCode: Warden.setCountStatus(toWhat); break;
        }
    }

    public static byte getSwitchState(int which)
    {
        // The driver's keystate is cast to byte, and 255 is returned only when IOsystem matches
        // neither code.
        switch (IOsystem)
        {
            case pinotaurCode: return ((byte)Prinodex.keystates[which]); 
            case wardenCode: return ((byte)Warden.keystates[which]);
        }
        return 255;
    }

    // THIS IS THE NEW PREFERRED title function!
    public static void pollSwitchState(int which)
    {
        switch (IOsystem)
        {
            // which is cast to byte, so values above 255 wrap.
            case pinotaurCode: Prinodex.get_switch_state((byte)which); break;
            case wardenCode: Warden.get_switch_state((byte)which); break;
        }
    }

    public static void setReportType(byte whichType)
    {
        // Only Prinodex has report types, so with Warden this does nothing.
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.setReportType(whichType); break;
        }
    }

    public static void enable_48Vcoil()
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.enable_coils(); break;
            // On Warden, PWM is enabled before the 48V supply. disable_48Vcoil turns PWM off
            // before the supply as well.
            case wardenCode: Warden.enable_pwm(); Warden.enable_48V();break;
        }
    }

    public static void disable_48Vcoil()
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.disable_coils(); break;
            case wardenCode: Warden.disable_pwm(); Warden.disable_48V(); break;
        }
    }

    public static void enablePWM()
    {
        switch (IOsystem)
        {
            // Needs to be enabled immediately
            case wardenCode: Warden.enable_pwm(); break;
        }
    }

    public static void disablePWM()
    {
        switch (IOsystem)
        {
            case wardenCode: Warden.disable_pwm(); break;
        }
    }

	public static void setCoilPulseTime(byte coilNum, byte coilStartPulse, byte coilStartPWM = 100, int coilHoldPulse = 0, byte coilHoldPWM = 0)
    { // future-proofing for variable PWM control
		// Percent becomes 0-255 duty by integer arithmetic: 100 gives 255 and 50 gives 127
		// (12750/100, truncated). Inputs above 100 wrap in the byte cast, e.g. 150 gives 382,
		// stored as 126. Prinodex receives only the coil number and start pulse. Warden also gets
		// both duties and the hold pulse, which is cast to byte.
		byte htSetValue = (byte)(coilStartPWM * 255 / 100); // convert percentage to 0-255

		byte htHoldValue = (byte)(coilHoldPWM * 255 / 100);

		switch (IOsystem)
        {
            case pinotaurCode: Prinodex.set_coil_pulse_time(coilNum, coilStartPulse); break;
            case wardenCode: Warden.configure_coil(coilNum, coilStartPulse, htSetValue, (byte)coilHoldPulse, htHoldValue); break;
        }
    }

    public static void pulseCoil(byte num, int pulse_ms = -1, int holdTime = 0, byte holdDuty = 0)
    {
        switch (IOsystem)
        {
            case pinotaurCode:
                // Hold settings are sent only when holdTime is positive and holdDuty is at least
                // 10. The duty is then divided by ten, e.g. 57 becomes 5.
                if ((holdTime > 0) & (holdDuty > 9))
                {
					// PWM on Pinotaur is 0-24
					holdDuty = (byte)(holdDuty / 10);
					Prinodex.set_coil_hold_pwm(num, holdDuty, pinotaurCode);
                    Prinodex.set_coil_hold_time(num, holdTime);
                }
                // A pulse_ms of -1 sends 0 to Prinodex. Any other value is cast to byte, so values
                // above 255 wrap.
                if (pulse_ms == -1) Prinodex.pulse(num, 0);
                else Prinodex.pulse(num, (byte)pulse_ms);
                break;
            case wardenCode:
                // Whenever holdTime is nonzero, both branches call pulse_and_hold_extended with
                // holdTime cast to ushort, and pulse_ms is not passed to Warden.
                if (pulse_ms == -1) 
                {
					if (holdTime == 0) Warden.pulse(num);						// full pulse depends on last configured pulse time before hold
					else
					{
						Warden.pulse_and_hold_extended(num, (ushort) holdTime); // full pulse w/ hold
					}
				}
				else	// specific time
				{
					if (holdTime == 0) Warden.pulse_for_ms(num, (byte)pulse_ms); // miliseconds pulse - no hold
					else
					{
						Warden.pulse_and_hold_extended(num, (ushort) holdTime);
                    }
                }
                break;
        }
    }

    public static void pulseAndHoldIndef(byte num)
    {
        // Warden only; with Prinodex this does nothing.
        switch (IOsystem)
        {
            case wardenCode:
                Warden.pulse_and_hold_indef(num);
                break;
        }
    }

    // Allows for manual button press to turn coils on and off, overriding what is in the API
    public static void setPWMmanual(byte num, byte dutyCycle)
    {
        // Writes the Warden PWM directly, independent of IOsystem.
        Warden.set_pwm(num, dutyCycle);
    }

    // appeared in Warden API v4.8.2
    public static void disableCoil(byte num)
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.disable_coil(num); break;
            // On Warden a coil is switched off by setting its PWM duty to 0.
            case wardenCode: Warden.set_pwm(num, 0); break;
        }
    }

    // disable PWM hold in Pinotaur & Warden in a method similar to Pinotaur API
    public static void disableCoilHold(byte num, byte coilStartPulse = 5, byte coilStartPWM = 100)
    {
        // Prinodex clears the hold duty and hold time. Warden is instead reconfigured with the
        // given start pulse and duty and a zero hold pulse and duty; the defaults of 5 and 100
        // percent give a duty of 255.
        switch (IOsystem)
        {
            case pinotaurCode:
                Prinodex.set_coil_hold_pwm(num, 0, 0);
                Prinodex.set_coil_hold_time(num, 0);
				break;
			case wardenCode: Warden.configure_coil(num, coilStartPulse, (byte)(coilStartPWM * 255 / 100), 0, 0); break;
		
        }
    }

    public static void disable_flippers()
    {
        switch (IOsystem)
        {
            // Prinodex disables the flippers by passing 0 to flipper_enable.
            case pinotaurCode: Prinodex.flipper_enable(0); break;
            case wardenCode: Warden.disable_flippers(); break;
        }
    }

    public static void setAutoAction(byte whichSwitch, byte whichCoil, int delay = 1, byte stateToTrigger = 1)
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.setAutoAction(whichSwitch, whichCoil, delay, stateToTrigger); break;
			// delay is cast to byte for Warden, so values over 255 wrap.
			case wardenCode: Warden.add_autoaction(whichSwitch, whichCoil, (byte)delay); break; // Warden doesn't support second parameter state
		}
    }

    public static void clearAutoAction(byte whichSwitch)
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.clearAutoAction(whichSwitch); break;
            // Warden clears every auto action, not only those for whichSwitch.
            case wardenCode: Warden.clear_autoactions(); break;
        }
    }

    public static void clearSwitch(int which, byte state = 0)
    {
        switch (IOsystem)
        {
            case pinotaurCode:
                Prinodex.clearSwitch(which, state);
                break;
            // Nothing is sent for Warden here.
            case wardenCode:
                break;
        }
    }
	#endregion Generic functions for both

	#region generic RGB functions for both

	public static void startLight(bool state)
    {
        // Calls Warden directly regardless of IOsystem.
        Warden.set_start_light(state);
    }

    public static void launchLight(byte state = 0)
    {
        // The driver is chosen by IOsystem, not RGBsystem. Prinodex accepts 0 off, 1 on and 2
        // blink; Warden handles only 0 and 1, so any other value sends nothing there.
        switch (IOsystem)
        {
            case pinotaurCode:
                switch (state)
                {
                    case 0: Prinodex.launchLightOff(); break;
                    case 1: Prinodex.launchLightOn(); break;
					case 2: Prinodex.launchLightBlink(); break;
				}
                break;
            case wardenCode:
                switch (state)
                {
                    case 0: Warden.set_launch_light(false); break;
                    case 1: Warden.set_launch_light(true); break;
                }
                break;
        }
    }

    public static void setRGBbanks(byte bank0, byte bank1)
    {
        // bank1 becomes topRGBindex, the highest index the LED send methods accept. Warden's chain
        // length is bank1 + 1, e.g. 232 gives 233 LEDs, and 255 wraps to 0 in the byte cast.
        switch (RGBsystem) // hard-coded to 233-LED config for now
        {
            case pinotaurCode: Prinodex.setLightBank(bank0, bank1); break;
            case wardenCode: Warden.set_led_chain_length((byte)(bank1 + 1), 1); break; // Warden parameter is number of lights so +1
        }
        topRGBindex = bank1;
    }

    public static void setLightCount(byte theCount)
    {
        lightCount = theCount;
        // The count goes to the driver chosen by IOsystem, not RGBsystem.
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.light_count = theCount; break;
            case wardenCode: Warden.light_count = theCount; break;
        }
    }

    #endregion  common RGB functions for Prinodex and Warden

    #region Pinotaur-specific RGB functions
    public static void rgbSync(byte status)
    {
        switch (RGBsystem)
        {
            // Prinodex only; with Warden this does nothing.
            case pinotaurCode: Prinodex.rgbSync(status); break;
        }
    }

    #endregion

    #region individual LED RGB functions
    public static void set_all_leds(Color32 thecolor, bool isOverlay = true)
    {
        switch (RGBsystem)
        {
            case pinotaurCode: Prinodex.set_all_RGB(thecolor.r, thecolor.g, thecolor.b); break;
            // Only Warden uses isOverlay here, and swapInsertLayers is not applied in either
            // set_all_leds overload.
            case wardenCode: Warden.set_all_leds(thecolor.r, thecolor.g, thecolor.b, isOverlay); break;
        }
    }

    public static void set_all_leds(byte r, byte g, byte b, bool isOverlay = true)
    {
        switch (RGBsystem)
        {
            case pinotaurCode: Prinodex.set_all_RGB(r, g, b); break;
            case wardenCode: Warden.set_all_leds(r, g, b, isOverlay); break;
        }
    }

    // Set LED string name (list of labels from LightConfig) to zero, with optional repeat
    public static void led_disable(string name, byte howMany = 1, bool isOverlay = true)
    {
        // getLightNumber's result is typed dynamic, so the led_disable overload is chosen at run
        // time from the value's actual type.
        dynamic theLight = LightConfig.getLightNumber(name);
        led_disable(theLight, howMany, isOverlay);
    }

    // Set LED number to zero - optionally pass a repeat so the following LEDs also go off
    public static void led_disable(byte which, byte howmany = 1, bool isOverlay = true)
    {
        // Indices above topRGBindex are dropped without sending anything.
        if (which > topRGBindex) return;
        switch (RGBsystem)
        {
            case pinotaurCode: Prinodex.led_color_send(which, 0, 0, 0, howmany); break;
            case wardenCode:
                // The inversion is local to this call, so the caller's flag is unchanged.
                if (swapInsertLayers)
                {
                    isOverlay = !isOverlay;
                }
                Warden.led_color_send(which, 0, 0, 0, howmany, isOverlay); break;
        }
    }

    // Paint an LED a color and optional repetition - now repeats independent of the named LED string
    public static void led_color(string name, Color32 theColor, byte howmany = 1, bool isOverlay = true)
    {
        dynamic theLight = LightConfig.getLightNumber(name);
        led_color_send(theLight, theColor.r, theColor.g, theColor.b, howmany, isOverlay);
    }

    public static void led_color(byte which, byte r, byte g, byte b, byte howmany = 1, bool isOverlay = true)
    {
        led_color_send(which, r, g, b, howmany, isOverlay);
    }

    // Paint an LED with a color and optional repetition
    public static void led_color(string name, byte r, byte g, byte b, byte howmany = 1, bool isOverlay = true)
    {
        dynamic theLight = LightConfig.getLightNumber(name);
		led_color_send(theLight, r, g, b, howmany, isOverlay);
	}

    // dynamic is only called externally from MTLMAD so often, we don't want to use any form of
    // type inference on what comes in
    public static void led_color(byte which, Color32 theColor, byte howmany = 1, bool isOverlay = true)
    {
        led_color_send(which, theColor.r, theColor.g, theColor.b, howmany, isOverlay);
    }

    // Final pass of signal accepting a byte to upset which LED and what color - optional repeat
    public static void led_color_send(byte which, byte r, byte g, byte b, byte howmany = 1, bool isOverlay = true)
    {
        // Same guard as led_disable: which must not exceed topRGBindex. Prinodex receives no layer
        // flag.
        if (which > topRGBindex) return;
        switch (RGBsystem)
        {
            case pinotaurCode: Prinodex.led_color_send(which, r, g, b, howmany); break;
            case wardenCode:
                if (swapInsertLayers)
                {
                    isOverlay = !isOverlay;
                }
                Warden.led_color_send(which, r, g, b, howmany, isOverlay);
                break;
        }
    }
    
    // Pick an LED, give it a brightness level, and pulse
    public static void pulseLight(string name, Color32 theColor, byte speed = 1, bool isOverlay = true)
    {
        dynamic theLight = LightConfig.getLightNumber(name);
        // isOverlay is passed by name because howMany is skipped and takes its default of 1.
        pulseLightSend(theLight, theColor.r, theColor.g, theColor.b, speed, isOverlay: isOverlay);
    }

    // Pick an LED, give it a brightness level and repetitions, then pulse
    public static void pulseLight(string name, byte r, byte g, byte b, byte speed = 1, byte howmany = 1, bool isOverlay = true)
    {
        dynamic theLight = LightConfig.getLightNumber(name);
        pulseLightSend(theLight, r, g, b, speed, howmany, isOverlay);
    }

    public static void pulseLight(byte which, byte r, byte g, byte b, byte speed = 1, byte howmany = 1, bool isOverlay = true)
    {
        pulseLightSend(which, r, g, b, speed, howmany, isOverlay);
    }

    // dynamic is only called externally from MTLMAD so often, we don't want to use any form of
    // type inference on what comes in
    public static void pulseLight(byte which, Color32 theColor, byte speed = 1, byte howmany = 1, bool isOverlay = true)
    {
        pulseLightSend(which, theColor.r, theColor.g, theColor.b, speed, howmany, isOverlay);
    }

    // Final pass of signal accepting a byte to upset which LED and what color - howMany option
    public static void pulseLightSend(byte which, byte r, byte g, byte b, byte speed = 1, byte howMany = 1, bool isOverlay = true)
    {
        // Same topRGBindex guard as the other LED sends.
        if (which > topRGBindex) return;
        switch (RGBsystem)
        {
            // Prinodex receives speed, but Warden's breathe_led gets no speed value.
            case pinotaurCode: Prinodex.pulseLightSend(which, r, g, b, speed, howMany); break;
            case wardenCode:
                if (swapInsertLayers)
                {
                    isOverlay = !isOverlay;
                }
                Warden.breathe_led(which, r, g, b, howMany, isOverlay);
                break;
        }
    }

    // Print an LED string, set it to a color, at a blink speed, with optional repetition
    public static void blinkLight(string name, byte r, byte g, byte b, byte speed = 7, byte howMany = 1, bool isOverlay = true)
    {
        // As with the other named overloads, the label resolves through LightConfig and is
        // dispatched at run time on the dynamic result.
        dynamic theLight = LightConfig.getLightNumber(name);
        blinkLightSend(theLight, r, g, b, speed, howMany, isOverlay);
    }

	public static void blinkLight(string name, Color32 theColor, byte speed = 7, byte howMany = 1, bool isOverlay = true)
	{
		dynamic theLight = LightConfig.getLightNumber(name);
		blinkLightSend(theLight, theColor.r, theColor.g, theColor.b, speed, howMany, isOverlay);
	}

	// dynamic is only called externally from MTLMAD so often, we don't want to use any form of
	// type inference on what comes in
	public static void blinkLight(byte which, Color32 theColor, byte speed = 7, byte howmany = 1, bool isOverlay = true)
    {
        blinkLightSend(which, theColor.r, theColor.g, theColor.b, speed, howmany, isOverlay);
    }

    public static void blinkLightSend(byte which, byte r, byte g, byte b, byte speed = 7, byte howMany = 1, bool isOverlay = true)
    {
        // Same topRGBindex guard as the other LED sends.
        if (which > topRGBindex) return;
        switch (RGBsystem)
        {
            case pinotaurCode: Prinodex.blinkLightSend(which, r, g, b, speed, howMany); break;
            case wardenCode:
                byte convertedSpeed = 0;
                // Speed 1 maps to Warden 2 and speed 2 maps to 1. Everything else, including the
                // default 7, maps to 0.
                switch (speed) // Warden parameters are not clock speed so adjust the game's signal to something non-psychedelic 
                {
                    case 1: convertedSpeed = 2; break;
                    case 2: convertedSpeed = 1; break;
                    default: convertedSpeed = 0; break;
                }
                if (swapInsertLayers)
                {
                    isOverlay = !isOverlay;
                }
                Warden.blink_led(which, r, g, b, convertedSpeed, howMany, isOverlay);
                break;
        }
    }
    #endregion

    #region servo settings
    public static void setServoPulseConfig(byte which, int pulse_min = 1000, int pulse_width = 1000, int maxAngle = 180)
    {
        switch (IOsystem)
        {
            // Prinodex servo numbers are three lower than the caller's, e.g. which 3 becomes servo
            // 0, and values below 3 wrap (2 becomes 255). Warden has no pulse configuration here,
            // so nothing is sent.
            case pinotaurCode: Prinodex.setServoPulseConfig((byte)(which - 3), pulse_min, pulse_width, maxAngle); break;
        }
    }

    public static void setServo(byte which, int angle)
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.setServo((byte)(which - 3), angle); break;
            case wardenCode:
                // Warden servo outputs sit 40 above the caller's number, e.g. 3 becomes 43. The
                // byte addition wraps above 215, and angle is cast to byte.
                which += 40;
                Warden.set_servo_degrees(which, (byte)angle); break;
        }
    }

    public static void disableServo(byte which)
    {
        switch (IOsystem)
        {
            case pinotaurCode: Prinodex.disableServo((byte)(which - 3)); break;
            case wardenCode:
                which += 40;
                // Disabling on Warden zeroes the PWM on that shifted output.
                Warden.set_pwm(which, 0); break;
        }
    }
    #endregion
}
