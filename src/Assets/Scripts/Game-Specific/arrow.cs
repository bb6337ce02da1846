/*
 * Holds the state of one RGB arrow lamp and works out what it should show. Rainbow mode blocks
 * every redraw. On a combo redraw, a mode or a combo flag wins. Otherwise the order is mode
 * settings, then BBQ, then off. arrowUpdate applies that order and sends the result to pinAPI.
 * modeTemp shows a short-lived look and sets timer; arrowTick, called once per tick, counts that
 * timer down, calls arrowUpdate to restore the lasting look, and steps the rainbow colors.
 * modeHandler stores a callback that arrowHandler later runs, optionally ending the mode and
 * flashing the lamp.
 */
using System.Collections.Generic;
using UnityEngine;

public class arrow
{
    private pinballController game;

    /// <summary>
    /// pinAPI lamp number this arrow drives.
    /// </summary>
    public byte whichLight;
    public bool upLeftCombo;
    public bool upRightCombo;
    public bool lowLeftCombo;
    public bool lowRightCombo;
    public int comboPoints;
    /// <summary>
    /// 99 means no combo is lit. comboOn sets 0 for lowLeft, 1 for lowRight, 2 for upLeft and 3 for
    /// upRight, and comboCheck returns it.
    /// </summary>
    public int whichComboIndex = 99;


    public bool modeUse;
    public bool BBQ;
    public bool bbqIsSolidOn;

    public string modeType;
    public byte modeSpeed;
    public byte comboSpeed;
    public bool comboOverride;

    public byte rColor;
    public byte gColor;
    public byte bColor;
    /// <summary>
    /// Ticks left on a modeTemp look; 0 means there is nothing to restore.
    /// </summary>
    public int timer;
    Mode parentMode;

    public arrowHandler localCallback;
    public System.Delegate callback;
    /// <summary>
    /// 1 selects callback, called with no arguments. 2 selects localCallback with the three stored
    /// params. 0 or any other value makes arrowHandler run nothing.
    /// </summary>
    int callbackType;

    public bool showSplat;
    /// <summary>
    /// Index into game.lightShows.splats; -1 means no splat.
    /// </summary>
    public int whichSplatShow;
    public bool killAfterHandler;

    public int indexNumber;
    private int param0;
    private int param1;
    private int param2;

    int tempFlashTimeDefault = 25;
    /// <summary>
    /// Ticks of the white blink shown after a handler runs; 0 skips the blink.
    /// </summary>
    public int handlerFlashTime;
    Color32 handlerFlashColor;

    public float shotMultiplier = 0.25f;

    public bool comboAttached = false;
    public bool comboEnabled = true;

    public bool rainbowMode;
    /// <summary>
    /// rainbowTimer counts ticks until the next color, and rainbowIndex is the color last shown.
    /// </summary>
    public int rainbowTimer;
    public int rainbowIndex;


    /// <summary>
    /// Seven colors cycled in order by arrowTick, wrapping to the first after the last.
    /// </summary>
    public List<Color32> rainbow = new List<Color32>() {
        new Color32(0xFF, 0x00, 0x00, 0),
        new Color32(0xFF, 0x7F, 0x00, 0),
        new Color32(0xFF, 0xFF, 0x00, 0),
        new Color32(0x00, 0xFF, 0x00, 0),
        new Color32(0x00, 0x00, 0xFF, 0),
        new Color32(75, 0x00, 130, 0),
        new Color32(148, 0x00, 211, 0)
    };

    public bool isOverlay = true;


    /// <summary>
    /// Combo flags start off. canDoCombo decides whether enableCombo and disableCombo have any
    /// effect, and whichSplat -1 means no splat.
    /// </summary>
    public arrow(byte rgbNum, int whichIndex, float scoreMux, pinballController gameLink, int whichSplat = -1, bool canDoCombo = false)
    {
        this.game = gameLink;
        this.whichLight = rgbNum;
        this.indexNumber = whichIndex;
        this.shotMultiplier = scoreMux;
        this.upLeftCombo = false;
        this.upRightCombo = false;
        this.lowLeftCombo = false;
        this.lowRightCombo = false;
        this.modeUse = false;
        this.whichSplatShow = whichSplat;
        this.comboAttached = canDoCombo;
        this.timer = 0;
        this.modeType = "off";
        this.handlerFlashTime = tempFlashTimeDefault;
        this.handlerFlashColor = new Color32(0xFF, 200, 0xFF, 0); 

        rainbowIndex = 0;
    }

    public void arrowTick()
    {
        if (this.timer > 0)
        {
            // Reaching exactly 0 triggers one arrowUpdate; a timer already at 0 is left alone.
            if (--this.timer == 0)
            {
                this.arrowUpdate();
            }
        }
        
        if (this.rainbowMode)
        {
            // rainbowOn sets 25, so the first change comes 25 ticks later and each later one every
            // 12 ticks. The index advances before drawing, so the first color shown is the second
            // entry.
            if (--this.rainbowTimer == 0)
            {
                ++rainbowIndex;
                if (rainbowIndex == rainbow.Count)
                {
                    rainbowIndex = 0;
                }

                // Rainbow colors go to the named lamp "x_loop_arrow", not to whichLight.
                pinAPI.led_color("x_loop_arrow", rainbow[rainbowIndex], 1, true);
                this.rainbowTimer = 12;
            }
        }
    }

    public void enableCombo()
    {
        if(this.comboAttached)
        {
            this.comboEnabled = true;
        }
    }
    public void disableCombo()
    {
        if (this.comboAttached)
        {
            this.comboEnabled = false;
        }
    }
    public int getBaseValue()
    {
        // Truncates toward zero: a scoreBase of 1001 with multiplier 0.25 gives 250.
        return (int)(this.game.scoreBase * this.shotMultiplier);
    }

    /// <summary>
    /// Both modeHandler overloads reset these two values, so this call only sticks when made after
    /// modeHandler.
    /// </summary>
    public void setHandlerFlash(Color32 theColor, int theTime = 25)
    {
        handlerFlashColor = theColor;
        handlerFlashTime = theTime;
    }

    public void setRGB(byte theR, byte theG, byte theB)
    {
        this.rColor = theR;
        this.gColor = theG;
        this.bColor = theB;
    }

    /// <summary>
    /// With isCombo set, an active mode shows as a 50-tick blink of the combo color, and otherwise
    /// any lit combo flag blinks the combo color. If neither applies, the normal order runs: mode
    /// settings, BBQ, then off.
    /// </summary>
    public void arrowUpdate(bool isCombo = false)
    {
        if(this.rainbowMode == true)
        {
            //don't want to do anything while in rainbow mode
            return;
        }
        
      
        if (isCombo == true)
        {
            if (this.modeUse == true)
            {
                //Combo color is stuck in the combo Mode Class.
                this.modeTemp(game.combomode.comboColor, "blinking", this.comboSpeed, 50);
                return;
            }
            else if (this.upLeftCombo == true)
            {
                //base combo colors would be a part of arrow config
                lightComboType();
                return;
            }
            else if (this.upRightCombo == true)
            {
                //base combo colors would be a part of arrow config
                lightComboType();
                return;
            }
            else if (this.lowLeftCombo == true)
            {
                //base combo colors would be a part of arrow config
                lightComboType();
                return;
            }
            else if (this.lowRightCombo == true)
            {
                //base combo colors would be a part of arrow config
                lightComboType();
                return;
            }
        }

        if (this.modeUse == true)
        {
            // A null or unknown modeType falls into the default branch and turns the lamp off.
            // Only this branch uses isOverlay; the BBQ and off branches always pass true.
            switch (this.modeType)
            {
                case "off":
                default:
                    pinAPI.led_disable(this.whichLight, 1, this.isOverlay);
                    break;
                case "solid":
                    pinAPI.led_color_send(this.whichLight, this.rColor, this.gColor, this.bColor, 1, this.isOverlay);
                   
                    break;
                case "blinking":
                    pinAPI.blinkLightSend(this.whichLight, this.rColor, this.gColor, this.bColor, this.modeSpeed, 1, this.isOverlay);
                    break;
                case "pulsing":
                    pinAPI.pulseLight(this.whichLight, this.rColor, this.gColor, this.bColor, this.modeSpeed, 1, this.isOverlay);
                    break;
            }
        }
        else if (this.BBQ == true)
        {
            if(this.bbqIsSolidOn == false)
            {
                pinAPI.pulseLight(this.whichLight, this.game.arrowBBQ, 1, 1, true);
            }
            else
            {
                pinAPI.led_color(this.whichLight, this.game.arrowBBQ, 1, true);
            }
        }
        else
        {
            // While a combo index is set, the lamp is left as it is, so a lit combo blink stays.
            if(this.whichComboIndex == 99)
            {
                //not in combo mode clear to OFF
                pinAPI.led_disable(this.whichLight, 1, true);
            }
            
        }
    }

    /// <summary>
    /// Keeps the stored colors and modeType, so the look is whatever was set before, which is "off"
    /// after construction.
    /// </summary>
    public void modeOn(Mode whatMode, byte whatSpeed = 1)
    {
        this.parentMode = whatMode;
        this.modeUse = true;
        this.modeSpeed = whatSpeed;
        this.arrowUpdate();
    }

    /// <summary>
    /// Passes isCombo true so any combo flag still set is redrawn once the mode is gone. With no
    /// flags set, it falls through to BBQ or off.
    /// </summary>
    public void modeOff()
    {
        this.modeUse = false;
        this.comboOverride = false;
        this.timer = 0;

        this.showSplat = false;
        this.arrowUpdate(true);
    }

    public void modeSet(Mode whatMode, Color32 theColor, string whatType = "blinking", byte whatSpeed = 1, bool overrideCombo = false)
    {
        this.modeSet(whatMode, theColor.r, theColor.g, theColor.b, whatType, whatSpeed, overrideCombo);
    }

    /// <summary>
    /// Stores the full mode look and redraws at once. The Color32 overload forwards here.
    /// </summary>
    public void modeSet(Mode whatMode, byte theR, byte theG, byte theB, string whatType = "blinking", byte whatSpeed = 1, bool overrideCombo = false)
    {
        this.comboOverride = true;
        this.parentMode = whatMode;
        this.modeUse = true;
        this.modeSpeed = whatSpeed;
        this.setRGB(theR, theG, theB);
        this.modeType = whatType;
        this.arrowUpdate();
    }

    public void modeTemp(Color32 theColor, string tempWhatType = "blinking", byte whatSpeed = 1, int timerInFrames = 50)
    {
        this.modeTemp(theColor.r, theColor.g, theColor.b, tempWhatType, whatSpeed, timerInFrames);
    }

    /// <summary>
    /// Draws immediately as an overlay without changing the stored mode state; arrowTick restores
    /// the stored look after timerInFrames ticks. An unknown type draws nothing but still sets the
    /// timer, and 0 ticks means no restore.
    /// </summary>
    public void modeTemp(byte theR, byte theG, byte theB, string tempWhatType = "blinking", byte whatSpeed = 1, int timerInFrames = 50)
    {
        switch (tempWhatType)
        {
            case "off":
                pinAPI.led_disable(this.whichLight, 1, true);
                break;
            case "solid":
                pinAPI.led_color_send(this.whichLight, theR, theG, theB, 1, true);
                break;
            case "blinking":
                pinAPI.blinkLightSend(this.whichLight, theR, theG, theB, whatSpeed, 1, true);
                break;
            case "pulsing":
                pinAPI.pulseLight(this.whichLight, theR, theG, theB, whatSpeed, 1, true);
                break;
        }
        this.timer = timerInFrames;
    }

    /// <summary>
    /// Sets callbackType 2 so arrowHandler calls localCallback with p0, p1 and p2. It also resets
    /// the flash time to 25 and the flash color to game.arrowColorModeActive, replacing an earlier
    /// setHandlerFlash.
    /// </summary>
    public void modeHandler(Color32 theColor, string whatType, byte whatSpeed, arrowHandler callback, bool killAfterCollect = false, int p0 = 0, int p1 = 0,  int p2 = 0)
    {
        this.callbackType = 2;
        this.setRGB(theColor.r, theColor.g, theColor.b);

        if (callback != null)
        {
            this.localCallback = callback;           
        }
        else
        {
            this.localCallback = null;          
        }

        this.param0 = p0;
        this.param1 = p1;
        this.param2 = p2;

        this.modeUse = true;
        this.modeSpeed = whatSpeed;
        this.modeType = null;
        this.modeType = whatType;
        this.killAfterHandler = killAfterCollect;
        this.handlerFlashTime = tempFlashTimeDefault;
        this.handlerFlashColor = game.arrowColorModeActive;
        this.arrowUpdate();
    }
    public void modeHandler(Color32 theColor, string whatType = "blinking", byte whatSpeed = 1, System.Delegate callback = null, bool killAfterCollect = false)
    {
        this.modeHandler(theColor.r, theColor.g, theColor.b, whatType, whatSpeed, callback, killAfterCollect);
    }

    /// <summary>
    /// Delegate version: sets callbackType 1, and the callback is later called with no arguments.
    /// </summary>
    public void modeHandler(byte theR, byte theG, byte theB, string whatType = "blinking", byte whatSpeed = 1, System.Delegate callback = null, bool killAfterCollect = false)
    {
        this.callbackType = 1;

        if (callback != null)
        {
            this.callback = callback;
        }
        else
        {
            this.callback = null;
        }
        this.modeUse = true;
        this.modeSpeed = whatSpeed;
        this.setRGB(theR, theG, theB);
        this.modeType = null;
        this.modeType = whatType;
        this.killAfterHandler = killAfterCollect;
        this.handlerFlashTime = tempFlashTimeDefault;
        this.handlerFlashColor = game.arrowColorModeActive;
        this.arrowUpdate();
    }

    /// <summary>
    /// callbackType is left as is, but with both callbacks null, arrowHandler finds nothing to run
    /// and returns false.
    /// </summary>
    public void modeHandlerOff(bool alsoEraseLight = true)
    {
        this.callback = null;
        this.localCallback = null;

        if (alsoEraseLight)
        {
            this.modeOff();
        }
    }

    public bool arrowHandler()
    {
        // The splat plays before the callback checks, so it plays even when no callback runs.
        if (this.showSplat && this.whichSplatShow != -1)
        {
            game.lightShows.splats[this.whichSplatShow].play(2, false);
        }

        switch (this.callbackType)
        {
            case 1:
                {
                    if (this.callback != null)
                    {
                        // The callback runs before the fields are cleared, so a handler that the
                        // callback itself registers through the delegate overload is cleared again
                        // here. modeUse is cleared without a redraw; the lamp only changes through
                        // the flash below and the arrowUpdate that follows when its timer runs
                        // out.
                        if (this.killAfterHandler)
                        {
                            this.callback.DynamicInvoke();
                            this.callback = null;
                            this.callbackType = 0;
                            this.modeUse = false;
                        }
                        else
                        {
                            this.callback.DynamicInvoke();
                        }

                        if (this.handlerFlashTime > 0)                        
                        {
                            // White blink for handlerFlashTime ticks. When the timer ends,
                            // arrowTick calls arrowUpdate to show whatever state the callback
                            // left.
                            this.modeTemp(255, 255, 255, "blinking", 1, this.handlerFlashTime);
                        }

                        return true;
                    }
                    break;
                }
            case 2:
                {
                    if (this.localCallback != null)
                    {
                        if (this.killAfterHandler)
                        {
                            // Same order as the delegate case, with the three stored params
                            // passed.
                            this.localCallback.Invoke(this.param0, this.param1, this.param2);
                            this.localCallback = null;
                            this.callbackType = 0;
                            this.modeUse = false;
                        }
                        else
                        {
                            this.localCallback.Invoke(this.param0, this.param1, this.param2);
                        }                       

                        if (this.handlerFlashTime > 0)                    
                        {
                            this.modeTemp(255, 255, 255, "blinking", 1, this.handlerFlashTime);
                        }

                        return true;
                    }
                   
                    break;
                }
        }
        
        // False tells the caller that no callback was registered for the current callbackType.
        return false;      
    }

    public void bbqOn(bool solid)
    {
        // BBQ only shows while modeUse is false, because arrowUpdate checks the mode first. Solid
        // draws a steady game.arrowBBQ color; otherwise that color pulses.
        this.BBQ = true;
        this.bbqIsSolidOn = solid;
        this.arrowUpdate();
    }

    public void bbqOff()
    {
        this.BBQ = false;
        this.arrowUpdate();
    }

    public void rainbowOn()
    {
        // No redraw here: the rainbow lamp keeps its look until the first step, 25 ticks later.
        this.rainbowMode = true;
        this.rainbowTimer = 25;
    }
    public void rainbowOff()
    {
        // Redraws whichLight with isCombo false. The named rainbow lamp is not touched here.
        this.rainbowMode = false;
        this.arrowUpdate();
    }

    public void setOverlay(bool what)
    {
        // Only the mode branch of arrowUpdate reads this flag.
        this.isOverlay = what;
    }

    #region Arrow Combo Section

    //overwrite to override whatever the arrow is doing and make it blink...
    public void comboOn(string whichCombo, int pointValue, byte whatSpeed)
    {
        // Cleared first, so an unrecognised combo name leaves the index at 99. Flags set by
        // earlier calls stay on, and the index reflects only the latest call.
        this.whichComboIndex = 99;//turn this off right away

        this.comboPoints = pointValue;
        this.comboSpeed = whatSpeed;

        switch (whichCombo)
        {
            case "upLeftCombo":
                this.upLeftCombo = true;
                this.whichComboIndex = 2;
                break;
            case "upRightCombo":
                this.upRightCombo = true;
                this.whichComboIndex = 3;
                break;
            case "lowLeftCombo":
                this.lowLeftCombo = true;
                this.whichComboIndex = 0;
                break;
            case "lowRightCombo":
                this.lowRightCombo = true;
                this.whichComboIndex = 1;
                break;
        }
        // isCombo true makes an active mode blink the combo color temporarily; otherwise the combo
        // blink is drawn.
        this.arrowUpdate(true);
    }

    public void comboOff(string whichCombo)
    {
        switch (whichCombo)
        {
            case "upLeftCombo":
                this.upLeftCombo = false;
                break;
            case "upRightCombo":
                this.upRightCombo = false;
                break;
            case "lowLeftCombo":
                this.lowLeftCombo = false;
                break;
            case "lowRightCombo":
                this.lowRightCombo = false;
                break;
        }
        // The index goes back to 99 only when all four flags are off.
        if (!this.upLeftCombo && !this.upRightCombo && !this.lowLeftCombo && !this.lowRightCombo)
        {
            this.whichComboIndex = 99;
        }
        // isCombo false, so the remaining flags are not redrawn here. While the index is still
        // set, the lamp keeps its current look.
        this.arrowUpdate(false);
    }

    /// <summary>
    /// Same effect as comboOff, since the no-argument arrowUpdate also passes isCombo false.
    /// </summary>
    public void comboOffNew(string whichCombo)
    {
        switch (whichCombo)
        {
            case "upLeftCombo":
                this.upLeftCombo = false;
                break;
            case "upRightCombo":
                this.upRightCombo = false;
                break;
            case "lowLeftCombo":
                this.lowLeftCombo = false;
                break;
            case "lowRightCombo":
                this.lowRightCombo = false;
                break;
        }

        bool anyComboOn = false;
        if (this.upLeftCombo)
        {
            anyComboOn = true;
        }

        if (this.upRightCombo)
        {
            anyComboOn = true;
        }

        if (this.lowLeftCombo)
        {
            anyComboOn = true;
        }

        if (this.lowRightCombo)
        {
            anyComboOn = true;
        }

        if (anyComboOn == false)
        {
            this.whichComboIndex = 99;
        }
        this.arrowUpdate();
    }

    //used for scoring reasons
    public int comboCheck()
    {
        return this.whichComboIndex;
    }

    public void comboChangeSpeed(byte newSpeed)
    {
        this.comboSpeed = newSpeed;
        // Redraws with isCombo true so the new speed shows at once.
        this.arrowUpdate(true);
    }

    public void lightComboType()
    {
        // The combo color comes from game.combomode and is always drawn as an overlay.
        pinAPI.blinkLight(this.whichLight, this.game.combomode.comboColor, this.comboSpeed, 1, true);
    }
    #endregion
}
