using System.Collections.Generic;
using UnityEngine;

// game stuff
public static class Constants
{
    public static string software_version;

    public static List<string> clue_popup_text = new List<string>
    {
        "WE FOUND A CLUE!",
        "YOU FOUND A CLUE!",
        "LOOK! A CLUE!",
        "CLUE FOUND!",
        "JINKIES! A CLUE!",
        "JEEPERS! A CLUE!",
        "ZOINKS! A CLUE!",
        "IT'S A CLUE!",
        "LIKE, A CLUE!",
        "YOU LIKE,\nFOUND A CLUE, MAN!",
        "JUMPING\nJELLYBEANS!\nA CLUE!",
        "HM... A CLUE!",
        "INTERESTING;\nA CLUE!",
        "WOULD YOU LOOK\nAT THAT; A CLUE!"
    };

    // logic states
    public const byte hold = 0;
	/// <summary>
	/// hold and low are both 0, and send_it and high are both 1, so these names are interchangeable
	/// by value. off and on carry the same numbers as int.
	/// </summary>
	public const byte send_it = 1;
    public const byte high = 1;
	public const byte low = 0;
    public const int off = 0;
	public const int on = 1;

    /// <summary>
    /// Unlike the levels below, debug_level is a mutable static field and starts at
    /// debug_level_error (1). It can name a const declared after it because consts are compile-time
    /// values.
    /// </summary>
    public static int debug_level = debug_level_error;
    /// <summary>
    /// Levels rise with detail: none 0, error 1, warning 2, info 3.
    /// </summary>
    public const int debug_level_none = 0;
    public const int debug_level_error = 1;
    public const int debug_level_warning = 2;
    public const int debug_level_info = 3;

    // upper flipper enumerations
    public const int upper_flipper_activation_always = 0;
	public const int upper_flipper_activation_selective = 1;
    
    public const int retract = 0;
	public const int extend = 1;
    
    // barrel modes
	public const float barrel_scooby_down_position = 70f;
	public const float barrel_scooby_up_position = 150f;
	public const float barrel_scooby_service_position = 190f;

	// user difficulty enumerations
	public const int difficulty_easy = 0;
	public const int difficulty_medium = 1;
	public const int difficulty_zoinks = 2;


    /// <summary>
    /// invalid and error share -1 with every coil and cutler hand id below, so a -1 cannot be told
    /// apart by value alone.
    /// </summary>
    public const int invalid = -1;

    public const int nano = 0;
	public const int pico = 1;

    /// <summary>
    /// Result codes are error -1, nominal 0 and timeout 1.
    /// </summary>
    public const int error = -1;
	public const int timeout = 1;
	public const int nominal = 0;

    /// <summary>
    /// Villain ids cover 0 to 6 with each value used once, though not in declaration order.
    /// </summary>
    public const int charlie = 0;
	public const int black_knight = 5;
	public const int space_kook = 3;
	public const int creeper = 4;
	public const int miner = 2;
	public const int cutler = 1;
	public const int zombie = 6;

    public const int switch_active = 1;
	public const int switch_inactive = 0;
    
    
    
	
    // game state enumerations
	public const int game_state_character_select = 0;
	public const int game_state_ball = 1;
	public const int game_state_ball_end = 2;
	public const int game_state_game_end = 3;
	public const int game_state_initials = 4;
	public const int game_state_match = 5;

	// game type enumerations
	public const int game_type_standard = 0;
	public const int game_type_cooperative = 1;
	public const int game_type_versus = 2;

	// Machine mode (this is the state that the game itself is running in)
	public const int machine_mode_menu = 0;
	public const int machine_mode_attract = 1;
	/// <summary>
	/// No machine mode uses 2.
	/// </summary>
	public const int machine_mode_game = 3;
	public const int machine_mode_loading = 4;

	// character enumerations
	public const int daphne = 0;
	public const int fred = 1;
	public const int scooby = 2;
	public const int shaggy = 3;
	public const int velma = 4;
	public const int snow_ghost = 5;
	public const int redbeard = 6;
	public const int green_ghoul_1 = 7;
	public const int green_ghoul_2 = 8;

	// output enumerations
	public const int coil_right_flipper = -1;
	public const int coil_left_flipper = -1;
	public const int coil_right_flipper_hold = -1;
	public const int coil_left_flipper_hold = -1;
	public const int coil_right_sling = -1;
	public const int coil_left_sling = -1;
	public const int coil_middle_sling = -1;
	public const int coil_rear_bank_reset = -1;
	public const int coil_front_bank_reset = -1;
	public const int coil_drop_target_reset = -1;
	public const int coil_drop_target_knockdown = -1;

	public const int coil_left_vuk = -1;
	public const int coil_right_vuk = -1;
	public const int coil_magnet = -1;
	public const int coil_trough = -1;
	public const int coil_launch = -1;
	public const int coil_knocker = -1;
	public const int coil_shaker = -1;
	public const int coil_upper_right_flipper = -1;
	public const int coil_upper_left_flipper = -1;
	public const int coil_upper_right_flipper_hold = -1;
	public const int coil_upper_left_flipper_hold = -1;
	public const int coil_upper_magnet = -1;

	public const int os_linux = 0;
	public const int os_windows = 1;

	// adjustment for user configured volume levels
	public const float volume_tuning_factor = 3.0f;

	// mm enumerations
	public const int spinner_rips_to_qualify_mm_lock = 25;
    
    //hand
    public const int upper_right_cutler_hand = -1;
	public const int upper_left_cutler_hand = -1;
    
    //dpad
    public const int up = 0;
	public const int right = 1;
	public const int down = 2;
	public const int left = 3;

    // load settings problem
    public const int load_settings_exception = 1;

    ///////////////////////////////////////////////////////////////////////
	/////////////////////////// WARDEN CONSTANTS //////////////////////////
	///////////////////////////////////////////////////////////////////////
	public const byte OPCODE_SET_N_LEDS = 0xc0; // set multiple LEDs contiguously (5-byte)
	public const byte OPCODE_OVERLAY_SET_N_LEDS = 0xc1; // overlay set multiple LEDs contiguously (5-byte)
	public const byte OPCODE_BLINK_N_LEDS = 0xc2; // blink multiple LEDs contiguously (9-byte)
	public const byte OPCODE_OVERLAY_BLINK_N_LEDS = 0xc3; // overlay blink multiple LEDs contiguously (9-byte)
	public const byte OPCODE_BREATHE_N_LEDS = 0xc4; // blink multiple LEDs contiguously (9-byte)
	public const byte OPCODE_OVERLAY_BREATHE_N_LEDS = 0xc5; // overlay blink multiple LEDs contiguously (9-byte)
	public const byte OPCODE_SET_N_FULL_COLOR_LEDS = 0xc6; // set multiple Full Color LEDs contiguously (5-byte)
	public const byte OPCODE_OVERLAY_SET_N_FULL_COLOR_LEDS = 0xc7; // overlay set multiple LEDs contiguously (5-byte)

	/// <summary>
	/// These two match switch_inactive (0) and switch_active (1) in value.
	/// </summary>
	public const byte OPCODE_SWITCH_INACTIVE = 0x00; // send idle switch state (2-byte)
	public const byte OPCODE_SWITCH_ACTIVE = 0x01; // send active switch state (2-byte)

	/// <summary>
	/// Single-LED, coil and setup commands sit between 0x80 and 0xbf.
	/// </summary>
	public const byte OPCODE_SET_LED = 0x80; // set LED to a sequence ID (3-byte)
	public const byte OPCODE_TURN_ON_COIL = 0x81; // turn on a coil (2-byte)
	public const byte OPCODE_TURN_OFF_COIL = 0x82; // turn off a coil (2-byte)
	public const byte OPCODE_SET_COIL_PWM = 0x83; // set PWM amount for a coil (3-byte)
	public const byte OPCODE_PULSE_COIL_MS = 0x84; // turn on a coil for N milliseconds (4-byte)
	public const byte OPCODE_PULSE_COIL = 0x85; // turn on a coil for its default duration (2-byte)
	public const byte OPCODE_SET_LED_STRING = 0x86; // set the Warden status LED display to a string (variable length)
	public const byte OPCODE_SET_ARB_LEDS = 0x87; // directly set state of 3 LEDs attached to Arduino (5-byte)
	public const byte OPCODE_SET_HOST_STATUS_LED = 0x88; // set the host status LED to on or off (3-byte)
	public const byte OPCODE_ENABLE_PWM = 0x89; // enable sub-system power supply, 12V (2-byte)
	public const byte OPCODE_DISABLE_PWM = 0x8a; // disable 12V output for the flippers and coils (2-byte)
	public const byte OPCODE_ENABLE_48V = 0x8b; // enable 48V ZeroCross Bridge Rectifier (2-byte)
	public const byte OPCODE_DISABLE_48V = 0x8c; // disable 48V ZeroCross Bridge Rectifier (2-byte)
	public const byte OPCODE_SETUP_FLIPPER = 0x8d; // configure flipper with configur (5-byte)
    public const byte OPCODE_CLEAR_FLIPPERS = 0x8e; // clear all flipper state (2-byte)
    public const byte OPCODE_CONFIGURE_COIL = 0x8f; // set up a coil (2-byte)
    public const byte OPCODE_PULSE_AND_HOLD_MS_EXTENDED = 0xbf;
 

	public const byte OPCODE_CONFIGURE_FLIPPER = 0x90; // set up a flipper (5-byte)
    public const byte OPCODE_CLEAR_COILS = 0x91; // clear all coil state (2-byte)
    public const byte OPCODE_ADD_AUTOACTION = 0x92; // add an autoaction (6- or 3-byte)
    public const byte OPCODE_CLEAR_AUTOACTIONS = 0x93; // clear autoactions (2-byte)
    public const byte OPCODE_PULSE_COIL_PWM = 0x94; // turn on a coil for N milliseconds (2-byte)
    public const byte OPCODE_PULSE_COIL_MS_PWM = 0x95; // turn on a coil for N milliseconds (2-byte)
    public const byte OPCODE_FIRMWARE_INFO = 0x96; // request firmware info (2-byte)
    public const byte OPCODE_HARDWARE_INFO = 0x97; // request hardware info (2-byte)
    public const byte OPCODE_SWITCH_STATE = 0x98; // retrieve the current switch state (2-byte)
    public const byte OPCODE_SET_SERVO_DEGREES = 0x99; // set the degrees for a servo (2-byte)
    public const byte OPCODE_SET_LED_CHAIN_LENGTH = 0x9a; // adjusts how many LEDs we can control (3-byte)
    public const byte OPCODE_SET_ALL_LEDS = 0x9b; // set all LEDs on a particular chain (2-byte need o verify)
    public const byte OPCODE_SET_WARDEN_STATUS_LED = 0x9c; // set the warden status LED (4-byte)


    /// <summary>
    /// 0x9e has no name here. The sequence skips from BLINK_LED 0x9d to BREATHE_LED 0x9f.
    /// </summary>
    public const byte OPCODE_BLINK_LED = 0x9d; //  blink the LED at the specified id (5-byte)
    public const byte OPCODE_BREATHE_LED = 0x9f;
    public const byte OPCODE_PALETTE_BLINK_LED = 0xa0; //  blink the palettized LED at the specified id (5-byte)
    public const byte OPCODE_INVERT_SWITCH = 0xa1;
	public const byte OPCODE_ERROR = 0xa2; // internal error from warden (4-byte)
	public const byte OPCODE_CHIRP_LED = 0xa3; // cause an LED chain to blink with a ripple (5-byte)
	public const byte OPCODE_PALETTE_CHIRP_LED = 0xa4; // cause an LED chain to blink with a ripple between 2 colors (6-byte)
	public const byte OPCODE_SET_SWITCH_DEBOUNCE = 0xa5; // set the minimum length of time it takes a switch to be considered really down (2-byte)
	public const byte OPCODE_PULSE_MS_EXTENDED = 0xa6; // similar to the PULSE_MS above, but body identical to that of PULSE_AND_HOLD
	public const byte OPCODE_TWELVE_BIT_COLOR = 0xa7; //set a 12bit per color LED to a particular color
	public const byte OPCODE_GET_COIL_CONFIGURATION = 0xa8; //get the current coil configuration
	public const byte OPCODE_SET_REPORT_COIL_PULSES = 0xa9; //sets the report coil pulses flag
	public const byte OPCODE_RAINBOW_LED = 0xaa; //makes an LED blink and at a quick interval cycle through all of the hues.
	public const byte OPCODE_FULL_COLOR = 0xab;
	public const byte OPCODE_OVERLAY_RAINBOW_LED = 0xac;
	public const byte OPCODE_OVERLAY_FULL_COLOR = 0xad;
	public const byte OPCODE_OVERLAY_SET_ALL_LEDS = 0xae;
	public const byte OPCODE_OVERLAY_BLINK_LED = 0xaf;
	public const byte OPCODE_OVERLAY_BREATHE_LED = 0xb0;
	public const byte OPCODE_OVERLAY_PALETTE_BLINK_LED = 0xb1;
	public const byte OPCODE_OVERLAY_PALETTE_CHIRP_LED = 0xb2;
	public const byte OPCODE_OVERLAY_CHIRP_LED = 0xb3;
	public const byte OPCODE_OVERLAY_TWELVE_BIT_COLOR = 0xb4;
	public const byte OPCODE_OVERLAY_SET_LED = 0xb5;
	public const byte OPCODE_OVERLAY_FULL_COLOR_BREATHE_LED = 0xb6;
	public const byte OPCODE_FULL_COLOR_BREATHE_LED = 0xb7;
	public const byte OPCODE_CROSSFADE_LED = 0xb8;
	public const byte OPCODE_OVERLAY_CROSSFADE_LED = 0xb9;
	public const byte OPCODE_SET_360_SERVO_DEGREES = 0xbf;
	public const byte OPCODE_PULSE_AND_HOLD = 0xba; // begin pulsing a coil at the configured duration and (below) duty cycle (2-byte)
	public const byte OPCODE_PULSE_AND_HOLD_INDEF = 0xbb; // begin pulsing a coil at the configured duration and (below) duty cycle indefiniteliy until told to stop. (2-byte)
	public const byte OPCODE_SET_CABINET_LIGHTS = 0xbc;
	public const byte OPCODE_SET_SWITCH_OUTPUT = 0xbd; // change a switch driver to being an output.  Only affects switch closures greater than 144
	public const byte OPCODE_SET_FLIP_TIMEOUT_MS = 0xbe; // change a flip_timeout in MS.

	// reasons for remote log messages
	public const byte ERROR_UNKNOWN = 0x00;
	public const byte ERROR_TASKLIST_FULL = 0x01;
		public const byte ERROR_I2C_WRITE_BUFFER_OVERFLOW = 0x02;
		public const byte ERROR_I2C_READ_BUFFER_OVERFLOW = 0x03;
		public const byte ERROR_SERIAL_WRITE_BUFFER_OVERFLOW = 0x04;
	public const byte ERROR_SERIAL_READ_BUFFER_OVERFLOW = 0x05;

    ///////////////////////////////////////////////////////////////////////
	/////////////////////////// WARDEN CONSTANTS //////////////////////////
	///////////////////////////////////////////////////////////////////////
	
	// LED grid bounds
	public const float led_x_min = 11.69f;
	public const float led_x_max = 189.23f;
	public const float led_y_min = 16.95f;
	public const float led_y_max = 381.64f;

	// LED grid -> index mapping
	public static float[] led_x_pos = new float[]
	{
		23.38f, 39.24f, 34.23f, 39.79f, 46.19f, 52.32f, 58.16f, 36.73f, 31.45f, 25.32f,
		35.90f, 42.02f, 47.31f, 53.43f, 48.42f, 43.13f, 64.28f, 57.88f, 52.87f, 42.30f,
		11.69f, 27.27f, 53.15f, 56.60f, 106.86f, 106.86f, 86.54f, 96.28f, 106.30f,
		116.88f, 126.62f, 156.11f, 161.40f, 187.28f, 171.42f, 148.6f, 135.24f, 121.05f,
		106.02f, 92.39f, 79.87f, 62.89f, 107.14f, 165.02f, 179.77f, 181.71f, 169.19f,
		173.09f, 177.26f, 181.71f, 189.23f, 173.37f, 160.29f, 150.00f, 155.56f, 150.27f, 127.45f,
		129.95f, 131.90f, 108.81f, 109.08f, 108.25f, 134.13f, 108.53f,
		141.09f, 120.21f, 137.19f, 93.84f, 76.25f, 80.14f, 82.93f, 85.15f, 87.66f, 90.16f,
		67.06f, 60.94f, 56.49f, 65.39f, 93.50f, 105.47f, 74.86f, 74.86f, 74.86f, 64.84f,
		58.99f, 36.45f, 14.75f, 14.75f, 14.75f, 30.89f, 36.73f, 33.11f, 68.18f, 72.35f,
		90.72f, 102.13f, 121.88f, 138.86f, 48.98f, 45.92f, 59.55f, 73.74f, 139.97f, 154.16f,
		167.24f,
	};

	// LED grid -> index mapping
	public static float[] led_y_pos = new float[]
	{
		247.00f, 243.11f, 228.37f, 217.80f, 207.22f, 196.65f, 186.64f, 179.13f, 167.45f, 155.48f,
		149.09f, 160.49f, 172.73f, 151.87f, 140.74f, 128.78f, 147.14f, 135.18f, 123.77f, 101.24f,
		96.51f, 99.57f, 89.00f, 78.15f, 16.95f, 31.14f, 87.33f, 86.78f, 86.78f, 87.33f,
		86.78f, 77.87f, 88.72f, 99.29f, 101.52f, 111.53f, 111.53f, 111.53f, 111.53f, 111.53f,
		111.53f, 111.53f, 137.40f, 175.51f, 147.14f, 159.38f, 187.20f, 198.05f, 210.89f, 222.52f,
		243.94f, 233.93f, 235.04f, 244.50f, 223.64f, 208.34f, 202.50f, 214.18f, 226.70f, 223.08f,
		232.82f, 243.11f, 237.38f, 255.63f, 272.60f, 267.31f, 251.45f, 267.59f, 272.60f, 251.73f,
		238.38f, 226.42f, 215.01f, 202.22f, 208.89f, 222.80f, 235.04f, 246.45f, 349.09f, 307.65f,
		282.61f, 293.74f, 304.86f, 332.13f, 349.09f, 329.62f, 303.75f, 320.16f, 337.97f, 339.36f,
		360.50f, 371.07f, 377.47f, 366.06f, 359.94f, 379.14f, 368.29f, 349.37f, 381.64f, 52.28f,
		42.82f, 33.64f, 33.64f, 43.38f, 52.28f,
	};

	// lightKit constants
	
	public const byte LIGHT_KIT_OPCODE_LIGHTSHOW = 0x10;
	public const byte LIGHT_KIT_OPCODE_SET_ALL = 0x11;
	
	public const byte LIGHT_KIT_OPCODE_SET_ALL_TOPPER = 0x12;
	public const byte LIGHT_KIT_OPCODE_SET_ALL_SPEAKERS = 0x13;
	public const byte LIGHT_KIT_OPCODE_SET_ALL_CABINET = 0x14;
	
	public const byte LIGHT_KIT_OPCODE_SET_LED_TOPPER = 0x15;
	public const byte LIGHT_KIT_OPCODE_SET_LED_SPEAKERS = 0x16;
	public const byte LIGHT_KIT_OPCODE_SET_LED_CABINET = 0x17;

	// light show ids
	public const byte LIGHT_KIT_NULL_LIGHTSHOW_ID = 0x00;
	public const byte LIGHT_KIT_MULTICOLOR_FADE_LIGHTSHOW_ID = 0x01;
	public const byte LIGHT_KIT_SHAGGY_CHARACTER_SELECT_LIGHTSHOW_ID = 0x02;
	public const byte LIGHT_KIT_VELMA_CHARACTER_SELECT_LIGHTSHOW_ID = 0x03;
	public const byte LIGHT_KIT_FRED_CHARACTER_SELECT_LIGHTSHOW_ID = 0x04;
	public const byte LIGHT_KIT_DAPHNE_CHARACTER_SELECT_LIGHTSHOW_ID = 0x05;
	public const byte LIGHT_KIT_SCOOBY_CHARACTER_SELECT_LIGHTSHOW_ID = 0x06;
	public const byte LIGHT_KIT_SPACE_KOOK_LAUGH_LIGHTSHOW_ID = 0x07;
	public const byte LIGHT_KIT_HURRY_UP_LIGHTSHOW_ID = 0x08;
	public const byte LIGHT_KIT_UNMASK_LIGHTSHOW_ID = 0x09;
	public const byte LIGHT_KIT_JACKPOT_LIGHTSHOW_ID = 0x0a;
	public const byte LIGHT_KIT_SCOOBY_JACKPOT_LIGHTSHOW_ID = 0x0b;
	public const byte LIGHT_KIT_VELMA_JACKPOT_LIGHTSHOW_ID = 0x0c;
	public const byte LIGHT_KIT_SHAGGY_JACKPOT_LIGHTSHOW_ID = 0x0d;
	public const byte LIGHT_KIT_FRED_JACKPOT_LIGHTSHOW_ID = 0x0e;
	public const byte LIGHT_KIT_DAPHNE_JACKPOT_LIGHTSHOW_ID = 0x0f;
	public const byte LIGHT_KIT_MYSTERY_MACHINE_LIGHTSHOW_ID = 0x10;
	public const byte LIGHT_KIT_CUTLER_LIGHTSHOW_ID = 0x11;
	public const byte LIGHT_KIT_MINER_LIGHTSHOW_ID = 0x12;
	public const byte LIGHT_KIT_SPACE_KOOK_LIGHTSHOW_ID = 0x13;
	public const byte LIGHT_KIT_ZOMBIE_LIGHTSHOW_ID = 0x14;
	public const byte LIGHT_KIT_CREEPER_LIGHTSHOW_ID = 0x15;
	public const byte LIGHT_KIT_CHARLIE_LIGHTSHOW_ID = 0x16;
	public const byte LIGHT_KIT_BLACK_KNIGHT_UP_LIGHTSHOW_ID = 0x17;
	public const byte LIGHT_KIT_MYSTERY_MACHINE_MULTIBALL_LIGHTSHOW_ID = 0x18;
	public const byte LIGHT_KIT_SCOOBY_SNACK_MULTIBALL_LIGHTSHOW_ID = 0x19;
	public const byte LIGHT_KIT_CUTLER_MULTIBALL_LIGHTSHOW_ID = 0x1a;
	public const byte LIGHT_KIT_SCOOBY_SNACK_JACKPOT_LIGHTSHOW_ID = 0x1b;
	public const byte LIGHT_KIT_RAINBOW_LIGHTSHOW_ID = 0x1c;
	public const byte LIGHT_KIT_LOADING_BAR_LIGHTSHOW_ID = 0x1d;
	public const byte LIGHT_KIT_FLASHLIGHT_LIGHTSHOW_ID = 0x1e;
	public const byte LIGHT_KIT_CUTLER_ATTRACT_LIGHTSHOW_ID = 0x1f;
	public const byte LIGHT_KIT_SCOOBY_LIGHTSHOW_ID = 0x20;
	public const byte LIGHT_KIT_VELMA_LIGHTSHOW_ID = 0x21;
	public const byte LIGHT_KIT_SHAGGY_LIGHTSHOW_ID = 0x22;
	public const byte LIGHT_KIT_FRED_LIGHTSHOW_ID = 0x23;
	public const byte LIGHT_KIT_DAPHNE_LIGHTSHOW_ID = 0x24;
	public const byte LIGHT_KIT_CREEPER_BUTTON_BASH_LIGHTSHOW_ID = 0x25;
	/// <summary>
	/// These three continue the same id sequence, 0x26 to 0x28, despite lacking the LIGHT_KIT_
	/// prefix.
	/// </summary>
	public const byte FREDS_PLAN_BUTTON_BASH_LIGHTSHOW_ID = 0x26;
	public const byte BREATHE_YELLOW_LIGHTSHOW_ID = 0x27;
	public const byte SHAGGY_BUTTON_BASH_LIGHTSHOW_ID = 0x28;
	
	///////////////////////////////////////////////////////////////////////
	/////////////////////////// LIGHT KIT CONSTANTS //////////////////////////
	///////////////////////////////////////////////////////////////////////
}
