/*
 * Sets up, turns on and turns off the flippers for two I/O systems, picked by the name
 * pinAPI.getIOSystemName returns. The constructor looks up the four EOS switch numbers, then
 * disables the flippers and the 48V coil power. On "pinotaur", evt_game_started programs each
 * flipper's coil type, button, EOS switch, pulse times and hold PWM once, and each ball start only
 * sets the enable flag. On "warden", each ball start configures the flippers from scratch. Each
 * ball end disables them through pinAPI, whatever the system.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class flipperMode : Mode
{

    //Define Class Variables
    pinballController game;

    //Keep track of switch numbers
    public byte left_eos_num;
    public byte right_eos_num;
    public byte upper_left_eos_num;
    public byte upper_right_eos_num;
    public bool rightIn;
    public bool leftIn;
    public bool oktoskip=true;
    
    /// <summary>
    /// The flippers are disabled here, so they stay off until the first evt_ball_starting.
    /// </summary>
    public flipperMode(pinballController game) : base(game, 9999, "flippermode", "system")
    {
        this.game = game;
        //Get switch EOS numbers
        left_eos_num = this.game.getSwitchNumber("left_eos");
        right_eos_num = this.game.getSwitchNumber("right_eos");
        upper_left_eos_num = this.game.getSwitchNumber("upper_left_eos");
        upper_right_eos_num = this.game.getSwitchNumber("upper_right_eos");
        
        //disable flippers and feed power
        disable_flippers();
        // No method in this class turns this coil power back on.
        pinAPI.disable_48Vcoil();
    }

    //Flippers only operated during ball, turn it on during ball
    public bool evt_ball_starting()
    {
        
            // This runs on every ball start, so on warden the full configure calls repeat for each
            // ball.
            enable_flippers();        
        
        return true;
    }

    public bool evt_ball_ending()
    {

            disable_flippers();
        
        return true;
    }

    public bool evt_game_started()
    {
        string systemName = pinAPI.getIOSystemName();

        // Only pinotaur is configured at game start. Warden is configured inside enable_flippers,
        // and any other system name gets no flipper setup here.
        if (systemName == "pinotaur")
        {
            create_flippers_pinotaur();
        }

        return true;
    }


    /// <summary>
    /// On pinotaur this only sets the enable flag, so it relies on evt_game_started having already
    /// run create_flippers_pinotaur. Any system name other than the two handled does nothing.
    /// </summary>
    public void enable_flippers()
    {
        string systemName = pinAPI.getIOSystemName();

        if (systemName == "pinotaur")
        {
            Prinodex.flipper_enable(1);
        }
        else if (systemName == "warden")
        {
            create_flippers_warden();
        }

    }

    public void disable_flippers()
    {
        pinAPI.disable_flippers();
    }

    /// <summary>
    /// Each flipper goes through the same steps, with the button and the EOS switch attached to its
    /// high coil. The high coils take their pulse time from the coilControl power values cast to
    /// byte, so a value above 255 wraps around (for example, 300 becomes 44). The low coils get a
    /// fixed pulse of 30.
    /// </summary>
    public void create_flippers_pinotaur()
    {
        //Left Flipper Config Variables
        Prinodex.setCoilFlipperType(coilControl.getNumber("leftflipperhigh"), 32);
        Prinodex.attachFlipperButton(game.getSwitchNumber("leftFlipper"), coilControl.getNumber("leftflipperhigh"), 255, 255, 255);
        // This reads the EOS numbers the constructor stored, so it needs that lookup to have run
        // first.
        Prinodex.setUpEOSswitch(left_eos_num, coilControl.getNumber("leftflipperhigh"), 1);

        Prinodex.set_coil_pulse_time(coilControl.getNumber("leftflipperhigh"), (byte)coilControl.leftFlipperPower);
        Prinodex.set_coil_pulse_time(coilControl.getNumber("leftflipperlow"), (byte)30);
        Prinodex.set_coil_hold_pwm(coilControl.getNumber("leftflipperhigh"), (byte)2, (byte)14);
        Prinodex.set_coil_hold_pwm(coilControl.getNumber("leftflipperlow"), (byte)7, (byte)14);

        //Right Flipper Config Variables
        Prinodex.setCoilFlipperType(coilControl.getNumber("rightflipperhigh"), 32);
        Prinodex.attachFlipperButton(game.getSwitchNumber("rightFlipper"), coilControl.getNumber("rightflipperhigh"), 255, 255, 255);
        Prinodex.setUpEOSswitch(right_eos_num, coilControl.getNumber("rightflipperhigh"), 1);

        Prinodex.set_coil_pulse_time(coilControl.getNumber("rightflipperhigh"), (byte)coilControl.rightFlipperPower);
        Prinodex.set_coil_pulse_time(coilControl.getNumber("rightflipperlow"), (byte)30);
        Prinodex.set_coil_hold_pwm(coilControl.getNumber("rightflipperhigh"), (byte)2, (byte)14);
        Prinodex.set_coil_hold_pwm(coilControl.getNumber("rightflipperlow"), (byte)7, (byte)14);

        //Upper Left Flipper Config Variables
        Prinodex.setCoilFlipperType(coilControl.getNumber("upperflipper_left"), 64);
        Prinodex.attachFlipperButton(game.getSwitchNumber("leftUpperFlipper"), coilControl.getNumber("upperflipper_left"), 255, 255, 255);
        Prinodex.setUpEOSswitch(upper_left_eos_num, coilControl.getNumber("upperflipper_left"), 1);

        // The upper flippers get hold PWM only on their low coil, and with different values from
        // the main flippers, whose high and low coils are both set.
        Prinodex.set_coil_pulse_time(coilControl.getNumber("upperflipper_left"), (byte)coilControl.upperLeftFlipperPower);
        Prinodex.set_coil_pulse_time(coilControl.getNumber("upperflipper_left_low"), (byte)30);
        Prinodex.set_coil_hold_pwm(coilControl.getNumber("upperflipper_left_low"), (byte)5, (byte)10);

        //Upper Right Flipper Config Variables
        Prinodex.setCoilFlipperType(coilControl.getNumber("upperflipper_right"), 64);
        Prinodex.attachFlipperButton(game.getSwitchNumber("rightUpperFlipper"), coilControl.getNumber("upperflipper_right"), 255, 255, 255);
        Prinodex.setUpEOSswitch(upper_right_eos_num, coilControl.getNumber("upperflipper_right"), 1);

        Prinodex.set_coil_pulse_time(coilControl.getNumber("upperflipper_right"), (byte)coilControl.upperRightFlipperPower);
        Prinodex.set_coil_pulse_time(coilControl.getNumber("upperflipper_right_low"), (byte)30);
        Prinodex.set_coil_hold_pwm(coilControl.getNumber("upperflipper_right_low"), (byte)5, (byte)10);
    }

    
    /// <summary>
    /// Each configure_flipper call takes the button, the high coil, the low coil and the EOS
    /// switch, in that order. The switch numbers here come from SwitchConfig, not from
    /// game.getSwitchNumber or the stored EOS fields.
    /// </summary>
    public void create_flippers_warden()
    {

        //Left Flipper Config Variables
        Warden.configure_flipper(SwitchConfig.getSwitchNumber("leftFlipper"), coilControl.getNumber("leftflipperhigh"), coilControl.getNumber("leftflipperlow"), SwitchConfig.getSwitchNumber("left_eos"));
        // The power value is cast to byte here too, so anything above 255 wraps around.
        Warden.configure_coil(coilControl.getNumber("leftflipperhigh"), 0, (byte)coilControl.leftFlipperPower, 0, 0x10);
        Warden.configure_coil(coilControl.getNumber("leftflipperlow"), 0, 0xFF, 0, 0xFF);

        
        //Right Flipper Config Variables
        Warden.configure_flipper(SwitchConfig.getSwitchNumber("rightFlipper"), coilControl.getNumber("rightflipperhigh"), coilControl.getNumber("rightflipperlow"), SwitchConfig.getSwitchNumber("right_eos"));
        Warden.configure_coil(coilControl.getNumber("rightflipperhigh"), 0, (byte)coilControl.rightFlipperPower, 0, 0x10);
        Warden.configure_coil(coilControl.getNumber("rightflipperlow"), 0, 0xFF, 0, 0xFF);

        //Upper Left Flipper Config Variables
        Warden.configure_flipper(SwitchConfig.getSwitchNumber("leftUpperFlipper"), coilControl.getNumber("upperflipper_left"), coilControl.getNumber("upperflipper_left_low"), SwitchConfig.getSwitchNumber("upper_left_eos"));
        Warden.configure_coil(coilControl.getNumber("upperflipper_left"), 0, (byte)coilControl.upperLeftFlipperPower, 0, 0x10);
        // The upper low coils use 0x80 and 0x10, while the main low coils use 0xFF for both
        // values.
        Warden.configure_coil(coilControl.getNumber("upperflipper_left_low"), 0, 0x80, 0, 0x10);
        
        //Upper Right Flipper Config Variables
        Warden.configure_flipper(SwitchConfig.getSwitchNumber("rightUpperFlipper"), coilControl.getNumber("upperflipper_right"), coilControl.getNumber("upperflipper_right_low"), SwitchConfig.getSwitchNumber("upper_right_eos"));
        Warden.configure_coil(coilControl.getNumber("upperflipper_right"), 0, (byte)coilControl.upperRightFlipperPower, 0, 0x10);
        Warden.configure_coil(coilControl.getNumber("upperflipper_right_low"), 0, 0x80, 0, 0x10);
    }

}
