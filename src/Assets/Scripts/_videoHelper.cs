/*
 * Wraps a vplayer display driver and the pinballController game behind one drawing API for text,
 * images, arrows, scores and video. Most methods copy their arguments into a TCPChat.MyPacket and
 * forward it to the driver. The driver's currentBaseParentObject or currentSplashParentObject
 * string picks the layer. "Chunky" text is up to three objects that share a name with the suffixes
 * _top, _stroke and _drop, and the remove, update and scale helpers find the parts by those
 * suffixes. Parameters named startTime/endTime are in seconds and become frames at 30 per second.
 * Score text gets its size from sizeMatrix. baseScoreScale stores each player's position and
 * matrix row, and update_current_score reads them back later.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class videoHelper
{
    /// <summary>
    /// Receives every draw, update, removal and video call; its two parent-object strings decide
    /// whether content lands on the base or the splash layer.
    /// </summary>
    vplayer driver;
    pinballController game;
    /// <summary>
    /// Number placed in arrow names; it grows by one per arrowLCD call and is reset to 0 only when
    /// clearArrowsLCD finds arrows to remove.
    /// </summary>
    int arrowCounter;

    /// <summary>
    /// Names of every arrow foreground and background image drawn since the last clearArrowsLCD,
    /// two entries per arrow.
    /// </summary>
    List<string> pointArrows = new List<string>();

    /// <summary>
    /// Font sizes for score text: the row is the caller's matrixRow (0 to 4) and the column comes
    /// from the score string's length (up to 7 chars gives 0, 8 to 11 gives 1, 12 to 15 gives 2, 16
    /// or more gives 3). For example, row 1 with a 10-character score gives 8.5. A row outside 0 to
    /// 4 throws IndexOutOfRangeException.
    /// </summary>
    float[,] sizeMatrix = new float[,]
        //3LINE
        {
            {12,12,10,8}, //1Row   8
            {12,8.5f,6.5f,5}, //1Row   14
            //2LINE
            {6,6,6,5}, //2Row  8
            {6.5f,6.5f,5,4}, //2Row  14
        //1LINE
            {6,4.5f,3.25f,2.5f} //3Row  8
        };

    /// <summary>
    /// Only stores the two references; nothing is drawn until a method is called.
    /// </summary>
    public videoHelper(vplayer displayReference, pinballController game)
    {
        driver = displayReference;
        this.game = game;
    }

    public void unload_assets()
    {

    }

    /// <summary>
    /// Clears both base trash lists, then draws three centred flat texts at layer -2, size 8, at x
    /// 640 and y 70, 360 and 480. The 0 to 1999 second window becomes frames 0 to 59970. If
    /// theMessage2 is omitted, a single space is drawn.
    /// </summary>
    public void show_update_messages(string theMessage1, string theMessage2=" ")
    {
        empty_base_trashes();

        baseTextFlat("menu_title", game.TCMoffwhite, -2, 0, 8, "SYSTEM UPDATE", 640, 70, 0, 0, 1999, "center", "TCM_1", false);
        baseTextFlat("menu_message1", game.TCMoffwhite, -2, 0, 8, theMessage1, 640, 360, 0, 0, 1999, "center", "TCM_1", false);
        baseTextFlat("menu_message2", game.TCMoffwhite, -2, 0, 8, theMessage2, 640, 480, 0, 0, 1999, "center", "TCM_1", false);
    }

    public void kill_all_objects()
    {
        driver.kill_all_objects();  
    }

    /// <summary>
    /// Draws chunky text on the current splash layer: a blinking _top at whatLayer, a _stroke at
    /// whatLayer+1 and a _drop at whatLayer+2 that is shifted by half the size. Times in seconds
    /// are multiplied by 30 and truncated, so startTime 1.5 gives frame 45.
    /// </summary>
    public void splashTextChunky(string name, Color32 textColor, Color32 dropColor, float thisRotation=0, int whatSize = 0, string theText = null, int xPos = 640, int yPos = 360, int blinkSpeed = 2, double startTime = 0, double endTime = 1999, string justified ="center", int whatLayer =-5)
    {
        startTime = startTime * 30.0;
        endTime = endTime * 30.0;

        
        // Integer division: size 9 gives an offset of 4. Sizes 0 and 1 give 0, which puts the drop
        // directly under the top.
        int offsetD = whatSize / 2;

        splashText(driver.currentSplashParentObject, xPos, yPos, 0, thisRotation, whatLayer, whatSize, name + "_top", justified, textColor, theText, "TCM_1", (int)startTime, (int)endTime, true, false, false, blinkSpeed, "appendText_DH_flat");

        string prefabAdd = "appendText_DH_outline_black";

        // Only a red channel of exactly 255 picks the red outline prefab; every other drop colour,
        // whatever its green and blue, uses the black outline prefab.
        if (dropColor.r == 255)
        {
            prefabAdd = "appendText_DH_outline_red";
        }
        // Stroke and drop pass blinkSpeed 0, which splashText turns into isBlinking false, so only
        // the _top part can blink.
        splashText(driver.currentSplashParentObject, xPos, yPos, 0, thisRotation, (whatLayer + 1), whatSize, name + "_stroke", justified, dropColor, theText, "TCM_1", (int)startTime, (int)endTime, true, false, false, 0, prefabAdd);
        splashText(driver.currentSplashParentObject, xPos, yPos, offsetD, thisRotation, (whatLayer + 2), whatSize, name + "_drop", justified, dropColor, theText, "TCM_1", (int)startTime, (int)endTime, true, false, false, 0, prefabAdd);



    }

    /// <summary>
    /// Draws one splash text at layer -5 under the exact name given, with no suffix. Seconds become
    /// frames at 30 per second, so endTime 2 ends at frame 60.
    /// </summary>
    public void splashTextFlat(string name, Color32 textColor, float thisRotation = 0, int whatSize = 0, string theText = null, int xPos = 640, int yPos = 360, int blinkSpeed = 2, double startTime = 0, double endTime = 1999, string justified = "center")
    {
        startTime = startTime * 30.0;
        endTime = endTime * 30.0;

        int startF = (int)startTime;
        int endF = (int)endTime;
        splashText(driver.currentSplashParentObject, xPos, yPos, 0, thisRotation, -5, whatSize, name, justified, textColor, theText, "TCM_1", startF, endF, true, false, false, blinkSpeed, "appendText_DH_flat");

    }

    /// <summary>
    /// Draws credit text on the base layer at fixed depths -55, -54 and -53: a yellow top over a
    /// black stroke and drop, from frame 0 to 65535, marked permanent and standalone. Blinking is
    /// enabled only when blinkSpeed is above 0.
    /// </summary>
    public void baseTextChunkyCredits(string name, int whatSize = 0, string theText = null, int xPos = 640, int yPos = 360, int blinkSpeed = 0)
    {
        int offsetD = whatSize / 2;
        bool isBlinking = false;
        if (blinkSpeed > 0)
        {
            isBlinking = true;
        }
        baseText(driver.currentBaseParentObject, xPos, yPos, 0, 0, -55, whatSize, name + "_top", "center", game.TCMyellow, theText, "TCM_1", 0, 65535, isBlinking, true, true, blinkSpeed, "appendText_DH_flat");
        baseText(driver.currentBaseParentObject, xPos, yPos, 0, 0, -54, whatSize, name + "_stroke", "center", game.TCMblack, theText, "TCM_1", 0, 65535, false, true, true, 0, "appendText_DH_outline_black");
        baseText(driver.currentBaseParentObject, xPos, yPos, offsetD, 0, -53, whatSize, name + "_drop", "center", game.TCMblack, theText, "TCM_1", 0, 65535, false, true, true, 0, "appendText_DH_outline_black");
    }

    /// <summary>
    /// Draws the three chunky parts on the current base layer from frame 0 to 65535 and returns
    /// only the _top object; the stroke and drop can be reached only by their names.
    /// </summary>
    public GameObject baseTextChunky(string name, Color32 textColor, Color32 dropColor, int whatLayer, float thisRotation = 0, int whatSize = 0, string theText = null, int xPos = 640, int yPos = 360, int blinkSpeed = 2, string fontName = "TCM_1", string justified = "center")
    {
        int offsetD = whatSize / 2;

        GameObject toReturn = baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, whatLayer, whatSize, name + "_top", justified, textColor, theText, "TCM_1", 0, 65535, true, false, false, blinkSpeed, "appendText_DH_flat");

        string prefabAdd = "appendText_DH_outline_black";

        if(dropColor.r == 255)
        {
            prefabAdd = "appendText_DH_outline_red";
        }
        baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, (whatLayer + 1), whatSize, name + "_stroke", justified, dropColor, theText, "TCM_1", 0, 65535, true, false, false, 0, prefabAdd);
        baseText(driver.currentBaseParentObject, xPos, yPos, offsetD, thisRotation, (whatLayer + 2), whatSize, name + "_drop", justified, dropColor, theText, "TCM_1", 0, 65535, true, false, false, 0, prefabAdd);
        return toReturn;
    }

    /// <summary>
    /// Builds the same three parts as baseTextChunky but with the DB prefabs, and always uses the
    /// black outline prefab whatever dropColor is.
    /// </summary>
    public GameObject baseTextChunkyHighScore(string name, Color32 textColor, Color32 dropColor, int whatLayer, float thisRotation=0, int whatSize = 0, string theText = null, int xPos = 640, int yPos = 360, int blinkSpeed = 2, string fontName = "TCM_1", string justified = "center")
    {
        int offsetD = whatSize / 2;

        GameObject toReturn = baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, whatLayer, whatSize, name + "_top", justified, textColor, theText, "TCM_1", 0, 65535, true, false, false, blinkSpeed, "appendText_DB_flat");

        baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, (whatLayer + 1), whatSize, name + "_stroke", justified, dropColor, theText, "TCM_1", 0, 65535, true, false, false, 0, "appendText_DB_outline_black");
        baseText(driver.currentBaseParentObject, xPos, yPos, offsetD, thisRotation, (whatLayer + 2), whatSize, name + "_drop", justified, dropColor, theText, "TCM_1", 0, 65535, true, false, false, 0, "appendText_DB_outline_black");
        return toReturn;
    }

    /// <summary>
    /// Draws score-modifier text at the fixed y of 555 in two parts only, an off-white _top and a
    /// red _stroke at whatLayer+1; no _drop is created.
    /// </summary>
    public void baseTextScoreMod(string name, int whatLayer, int whatSize = 0, string theText = null, int xPos = 640)
    {
        baseText(driver.currentBaseParentObject, xPos, 555, 0, 0, whatLayer, whatSize, name + "_top", "center", game.TCMoffwhite, theText, "TCM_1", 0, 65535, true, false, false, 0, "appendText_DH_flat");

        baseText(driver.currentBaseParentObject, xPos, 555, 0, 0, (whatLayer + 1), whatSize, name + "_stroke", "center", game.TCMredSG, theText, "TCM_1", 0, 65535, true, false, false, 0, "appendText_DH_outline_red");
    }

    /// <summary>
    /// Draws chunky base text in a timed window (seconds times 30, truncated). All three parts pass
    /// blinkSpeed 0, so none of them blink. Note that justified comes before xPos here, unlike the
    /// other chunky methods, which matters for positional callers.
    /// </summary>
    public void baseTextChunkyAttract(string name, Color32 textColor, Color32 dropColor, int whatLayer, float thisRotation = 0, int whatSize = 0, string theText = null, string justified = "center", int xPos = 640, int yPos = 360, int blinkSpeed = 2, double startTime = 0, double endTime = 1999)
    {
        startTime = startTime * 30.0;
        endTime = endTime * 30.0;

        int startF = (int)startTime;
        int endF = (int)endTime;

        int offsetD = whatSize / 2;

        baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, whatLayer, whatSize, name + "_top", justified, textColor, theText, "TCM_1", startF, endF, true, false, false, 0, "appendText_DH_flat");
        baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, (whatLayer + 1), whatSize, name + "_stroke", justified, dropColor, theText, "TCM_1", startF, endF, true, false, false, 0, "appendText_DH_outline_black");
        baseText(driver.currentBaseParentObject, xPos, yPos, offsetD, thisRotation, (whatLayer + 2), whatSize, name + "_drop", justified, dropColor, theText, "TCM_1", startF, endF, true, false, false, 0, "appendText_DH_outline_black");
    }

    /// <summary>
    /// Draws one base-layer text and returns it. isBlinking is always false on this path, and
    /// appendTextBool sets both the permanent and the standalone flags. startTime 0.5 becomes frame
    /// 15.
    /// </summary>
    public GameObject baseTextFlat(string name, Color32 textColor, int whatLayer, float thisRotation = 0, float whatSize = 0, string theText = null, int xPos = 640, int yPos = 360, int blinkSpeed = 2, double startTime = 0, double endTime = 1999, string text_justify = "center", string layout = "TCM_1", bool appendTextBool = false, string text_behavior = "appendText_DH_flat")
    {
        startTime = startTime * 30.0;
        endTime = endTime * 30.0;

        int startF = (int)startTime;
        int endF = (int)endTime;

        return baseText(driver.currentBaseParentObject, xPos, yPos, 0, thisRotation, whatLayer, whatSize, name, text_justify, textColor, theText, layout, startF, endF, false, appendTextBool, appendTextBool, blinkSpeed, text_behavior);
    }

    /// <summary>
    /// Draws a player's score and records xPos, yPos and matrixRow in players[playerNum-1], so
    /// playerNum counts from 1. update_current_score later reuses these values. The object name is
    /// the base layer string plus "_score_P" and the number; for example, layer "L" and player 2
    /// give "L_score_P2".
    /// </summary>
    public void baseScoreScale(int playerNum, int matrixRow, int whatLayer, string theText = null, int xPos = 640, int yPos = 360)
    {
        StringBuilder soText = new StringBuilder(driver.currentBaseParentObject);
        soText.Append("_score_P" + playerNum);

        game.players[playerNum-1].xPos = xPos;
        game.players[playerNum-1].yPos = yPos;
        game.players[playerNum - 1].sizeMatrixY = matrixRow;

        // A null theText throws here, after the player's position and row have already been
        // stored.
        int len = theText.Length;
        int col = 0;
        // The checks run in rising order, so the last one that passes wins. For example,
        // "1,234,567,890" (13 characters) passes the first two checks and lands in column 2.
        if (len > 7)
        {
            col = 1;
        }
        if (len > 11)
        {
            col = 2;
        }
        if (len > 15)
        {
            col = 3;
        }
        float whatSize = sizeMatrix[matrixRow, col];

        // The shadow offset is half the size truncated, with a floor of 2. For example, size 6.5
        // gives 3 and size 2.5 gives 1, which is raised to 2.
        int offsetD = (int)(whatSize / 2);
        if(offsetD < 2)
        {
            offsetD = 2;
        }

        // Score text has only a _top and a black _drop (no stroke). Both use the flat prefab and
        // start at frame 1; the drop gets the offset and sits one layer deeper.
        baseText(driver.currentBaseParentObject, xPos, yPos, 0, 0, whatLayer, whatSize, soText + "_top", "center", game.TCMoffwhite, theText, "TCM_1", 1, 65535, true, false, false, 0, "appendText_DH_flat");
        baseText(driver.currentBaseParentObject, xPos, yPos, offsetD, 0, (whatLayer + 1), whatSize, soText + "_drop", "center", game.TCMblack, theText, "TCM_1", 1, 65535, true, false, false, 0, "appendText_DH_flat");

    }

    /// <summary>
    /// Resizes and redraws the current player's score. It uses the same length-to-column rule as
    /// baseScoreScale with the row, x and y stored for that player, and it always returns true.
    /// </summary>
    public bool update_current_score(bool pfMuxActive = false)
    {
        int whichPlayer = game.getCurrentPlayer();

        StringBuilder soText = new StringBuilder(driver.currentBaseParentObject);
        soText.Append("_score_P" + whichPlayer);

        // The length of the formatted string, not the numeric score, picks the size column, so any
        // separators that convertScore adds count toward the length.
        string scoreString = game.convertScore(game.getPlayerScore(whichPlayer));


        int len = scoreString.Length;
        int matrixRow = game.players[whichPlayer - 1].sizeMatrixY;

        int col = 0;
        if (len > 7)
        {
            col = 1;
        }
        if (len > 11)
        {
            col = 2;
        }
        if (len > 15)
        {
            col = 3;
        }
        float whatSize = sizeMatrix[matrixRow, col];


        
        // Goes through game.display rather than the driver, addressing the _top and _drop parts by
        // the shared name.
        update_score_textX(soText.ToString(), scoreString, whatSize, game.players[whichPlayer - 1].xPos, game.players[whichPlayer - 1].yPos);

        // When set, the score briefly blinks (speed 2, time 30) and the cash register sound plays.
        if (pfMuxActive)
        {
            text_temp_blink(soText.ToString(), 2, 30);
			audioHelper.playSFX("cash_register",-1,false,1f,0.5f);
        }

        return true;
    }

    /// <summary>
    /// Moves and resizes both score parts. The _drop is placed offsetD pixels right of and below
    /// the _top, so it keeps the shadow shift that baseScoreScale created. The fontSize is cast to
    /// int before halving, so 8.5 becomes 8 and then 4. Results under 2 are raised to 2.
    /// </summary>
    public void update_score_textX(string name, string text, float fontSize, int xPos, int yPos)
    {
        int offsetD = (int)fontSize / 2;
        if (offsetD < 2)
        {
            offsetD = 2;
        }

        game.display.update_textXYfontsize(name + "_top", text, fontSize, xPos, yPos);
        game.display.update_textXYfontsize(name + "_drop", text, fontSize, xPos + offsetD, yPos + offsetD);
    }

    public textAnimate addAnimatedText(textAnimate animatedTextObject, string layer)
    {
        return driver.addAnimatedText(animatedTextObject, layer);
    }

    /// <summary>
    /// Draws one arrow as two base images: the chosen image at depth -5 named arrow_N_FG, and a
    /// backing image at depth -4 named arrow_N_BG. Both names are recorded in pointArrows for
    /// clearArrowsLCD. The first arrow after a clear is arrow_0_FG and arrow_0_BG.
    /// </summary>
    public void arrowLCD(string image, int x, int y, float rotate = 0, int blinkSpeed = 0, float pulseSpeed = 0, float theScale = 100, string blackArrowFile="blackArrow")
    {
        StringBuilder fgName = new StringBuilder("arrow_");
        fgName.Append(arrowCounter);
        fgName.Append("_FG");
        pointArrows.Add(fgName.ToString());

        // The caller's pulse speed is scaled down before it is packed; for example, 30 becomes
        // 0.99.
        pulseSpeed = pulseSpeed * 0.033f;

        baseImage(image, fgName.ToString(), x, y, -5, rotate, 0, 65535, blinkSpeed, pulseSpeed, false,false, theScale);

        StringBuilder bgName = new StringBuilder("arrow_");
        bgName.Append(arrowCounter);
        bgName.Append("_BG");
        pointArrows.Add(bgName.ToString());

        //not a blackArrow, it can be anything
        baseImage(blackArrowFile, bgName.ToString(), x, y, -4, rotate, 0, 65535, 0, 0, false, false, theScale);

        arrowCounter += 1;
    }

    /// <summary>
    /// Removes every recorded arrow image through game.display with layer matching on, then empties
    /// the list and resets the counter. With no arrows recorded, nothing happens and the counter is
    /// left as it is.
    /// </summary>
    public void clearArrowsLCD()
    {
        int arrowsOnScreen = pointArrows.Count;
        if (arrowsOnScreen > 0)
        {
            // The count is taken before the loop because RemoveAt(0) shrinks the list on every
            // pass; reading pointArrows.Count inside the loop condition would stop halfway
            // through.
            for (int i = 0; i < arrowsOnScreen; i++)
            {
                //it doesnt matter which one is index 0, due to the shift
                game.display.remove_image_by_name(pointArrows[0], true);
                pointArrows.RemoveAt(0);
            }
            pointArrows.Clear();
            arrowCounter = 0;
        }
    }

    public void Text(string whatToPrint)
    {
        driver.Text(whatToPrint);
    }


    public bool getBasePauseState()
    {
        return driver.getBasePauseState();
    }

    public void videoBase(string video, double seekRepeat = -1)
    {
        driver.video_base(video, seekRepeat);
    }

    public void baseVideoControl(string action, int atWhichFrame = 65535)
    {
        driver.baseVideoControl(action, atWhichFrame);
    }

    /// <summary>
    /// Clears the driver's pause flag directly instead of going through a driver method.
    /// </summary>
    public void baseVideoReleasePause()
    {
        driver.base_video_paused = false;
    }

    public double get_video_base_length()
    {
        return driver.get_video_base_length();
    }





    public void addScoreUnder(int theScore)
    {
        driver.add_score_under(theScore);
    }

    public void killAnimatedTextBase()
    {
        driver.killAnimatedTextBase();
    }

    public void killAnimatedTextSplash()
    {
        driver.killAnimatedTextSplash();
    }

    public void changeGUIstate(int theState)
    {
        driver.changeGUIstate(theState);
    }

    /// <summary>
    /// Requests a splash video from the driver and returns the driver's result. If the running
    /// splash is "mode_total" and showTotalsMode has started, a request with priority at least the
    /// driver's current splashPriority first ends the totals with the reason "newSplash". A lower
    /// priority leaves the totals running.
    /// </summary>
    public bool videoSplash(string video, int priority = 100, double overlapTime = 0, bool loop = false, bool pauseBase = true)
    {

        if (driver.video_splash_get_current() == "mode_total")
        {
            if (game.showTotalsMode.modestarted)
            {
                if (priority >= driver.splashPriority)
                {
                    game.showTotalsMode.endShowTotals("newSplash");
                }
            }
        }

        return driver.video_splash(video, priority, overlapTime, loop, pauseBase);
    }

    public bool isSplashPlaying()
    {
        return driver.isSplashPlaying();
    }

    public string video_splash_get_current_name()
    {
        return driver.video_splash_get_current();
    }

    /// <summary>
    /// Returns the name of the splash parent layer, not the name of a video.
    /// </summary>
    public string video_splash_get_current_layer()
    {
        return driver.currentSplashParentObject;
    }

    public void stopBothSplashes()
    {
        driver.stopBothSplashes();
    }

    public void stopSplashVideo()
    {
        driver.stopSplashVideo();
    }

    public void murderOverlays()
    {
        driver.murderOverlays();
    }





    /// <summary>
    /// Empties base trash A, then B.
    /// </summary>
    public void empty_base_trashes()
    {
        driver.empty_base_trash_A();
        driver.empty_base_trash_B();
    }

    public void remove_image_by_name(string name, bool layerMustMatch = true)
    {
        driver.remove_image_by_name(name, layerMustMatch);
    }



    /// <summary>
    /// The shared builder behind every base-layer text helper in this class. It sets colorType true
    /// on each packet. A blinkSpeed of 0 forces isBlinking to false, whatever the caller passed,
    /// before the driver creates the object with the given prefab.
    /// </summary>
    public GameObject baseText(string baseLayer, int x, int y, int offset, float rotate, int depth, float size, string name, string justify, Color32 whatColor, string text, string fontname = "standard", int startFrame = 0, int endFrame = 65535, bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 5, string prefab = "appendText_DH_flat")
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = baseLayer;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.size = size;
        temp.name = name;
        temp.justify = justify;
        temp.theColor = whatColor;
        temp.colorType = true;
        temp.text = text;
        temp.font = fontname;
        temp.rotation = rotate;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.offset = offset;

        if (blinkSpeed == 0)
        {
            isBlinking = false;
        }

        return driver.baseText(temp, isBlinking, isPermanent, standalone, blinkSpeed, prefab);
    }

    /// <summary>
    /// The splash counterpart of baseText. It applies the same rule of turning off blinking when
    /// blinkSpeed is 0 and forwards the packet to the driver's splashText_DH with the chosen
    /// prefab.
    /// </summary>
    public GameObject splashText(string layer, int x, int y, int offset, float rotate, int depth, int size, string name, string justify, Color32 whatColor, string text, string fontname = "standard", int startFrame = 0, int endFrame = 65535, bool isBlinking = false, bool isPermenant = false, bool standalone = false, int blinkSpeed = 5, string prefab = "appendText_DH_flat")
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = layer;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.size = size;
        temp.name = name;
        temp.justify = justify;
        temp.theColor = whatColor;
        temp.colorType = true;
        temp.text = text;
        temp.font = fontname;
        temp.rotation = rotate;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.offset = offset;

        if (blinkSpeed == 0)
        {
            isBlinking = false;
        }

        return driver.splashText_DH(temp, isBlinking, false, false, blinkSpeed, prefab);
    }

    /// <summary>
    /// Always targets the current base layer string and passes parentObject to the driver
    /// separately. It returns the driver's bool instead of a GameObject.
    /// </summary>
    public bool baseTextSaw(GameObject parentObject, int x, int y, int offset, float rotate, int depth, int size, string name, string justify, Color32 whatColor, string text, string fontname = "TCM_1", int startFrame = 0, int endFrame = 65535, bool isBlinking = false, bool isPermenant = false, bool standalone = false, int blinkSpeed = 5)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = driver.currentBaseParentObject;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.size = size;
        temp.name = name;
        temp.justify = justify;
        temp.theColor = whatColor;
        temp.colorType = true;
        temp.text = text;
        temp.font = fontname;
        temp.rotation = rotate;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.offset = offset;

        if (blinkSpeed == 0)
        {
            isBlinking = false;
        }
        
        return driver.baseTextSaw(parentObject, temp, isBlinking, false, false, blinkSpeed);
    }

    /// <summary>
    /// Builds a text packet on the "slice" layer without an offset and hands it to the driver's
    /// sliceText.
    /// </summary>
    public GameObject sliceText(int x, int y, float rotate, int depth, int size, string name, string justify, Color32 whatColor, string text, string fontname = "standard", int startFrame = 0, int endFrame = 65535, bool isBlinking = false, bool isPermenant = false, bool standalone = false, int blinkSpeed = 5)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = "slice";
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.size = size;
        temp.name = name;
        temp.justify = justify;
        temp.theColor = whatColor;
        temp.colorType = true;
        temp.text = text;
        temp.font = fontname;
        temp.rotation = rotate;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;

        if (blinkSpeed == 0)
        {
            isBlinking = false;
        }

        return driver.sliceText(temp, isBlinking, false, false, blinkSpeed);
    }

    /// <summary>
    /// Builds a text packet and hands only the packet to the driver's debugText.
    /// </summary>
    public GameObject debugText(int x, int y, float rotate, int depth, int size, string name, string justify, Color32 whatColor, string text, string fontname = "standard", int startFrame = 0, int endFrame = 65535, bool isBlinking = false, bool isPermenant = false, bool standalone = false, int blinkSpeed = 5)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = "";
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.size = size;
        temp.name = name;
        temp.justify = justify;
        temp.theColor = whatColor;
        temp.colorType = true;
        temp.text = text;
        temp.font = fontname;
        temp.rotation = rotate;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;

        if (blinkSpeed == 0)
        {
            isBlinking = false;
        }

        return driver.debugText(temp);
    }

    



    public void remove_text_by_name(string name, bool layerMustMatch = true)
    {
        driver.remove_text_by_name(name, layerMustMatch);
    }

    /// <summary>
    /// Removes the name with "_flat" appended, so it matches only objects that were created under
    /// that suffixed name.
    /// </summary>
    public void remove_flat_text_by_name(string name)
    {
        driver.remove_text_by_name(name + "_flat", true);
    }

    /// <summary>
    /// Removes the three chunky parts by suffix; a part that was never created is just another name
    /// passed to the driver.
    /// </summary>
    public void remove_chunky_text_by_name(string name, bool layerMustMatch = true)
    {
        driver.remove_text_by_name(name + "_top", layerMustMatch);
        driver.remove_text_by_name(name + "_stroke", layerMustMatch);
        driver.remove_text_by_name(name + "_drop", layerMustMatch);
    }

    /// <summary>
    /// Sets the same text on all three parts so the stroke and drop keep matching the top.
    /// </summary>
    public void update_chunky_text(string name, string text)
    {
        update_text((name + "_top"), text);
        update_text((name + "_stroke"), text);
        update_text((name + "_drop"), text);

    }

    /// <summary>
    /// Recolours only the _top part; the stroke and drop keep their colours.
    /// </summary>
    public void update_chunky_color(string name, Color32 newColor)
    {
        driver.set_color((name + "_top"), newColor);
    }

    public void update_flat_text(string name, string text)
    {
        update_text(name, text);
    }

    public void update_text(string name, string text)
    {
        driver.update_text(name, text, true);
    }

    public void update_text_slice(string name, string text)
    {
        driver.update_text_slice(name, text);
    }

    public void update_text_blink(string name, bool isBlinking, int blinkSpeed)
    {
        driver.update_text_blink(name, isBlinking, blinkSpeed);
    }

    public void text_temp_blink(string name, int blinkSpeed, int blinkTime)
    {
        driver.text_temp_blink(name, blinkSpeed, blinkTime);
    }

    /// <summary>
    /// Moves the text on the current base layer first, then sends a second packet with only the
    /// name, text and size to change the content and size.
    /// </summary>
    public void update_textXYfontsize(string name, string text, float newSize, int x, int y)
    {
        update_base_text_pos(name, x, y);

        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.name = name;
        temp.text = text;
        temp.size = newSize;

        driver.update_textAndSize(temp);
    }

    /// <summary>
    /// Changes text and size without moving the object; the packet carries no layer.
    /// </summary>
    public void update_text_and_size(string name, string text, float newSize)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.name = name;
        temp.text = text;
        temp.size = newSize;
        driver.update_textAndSize(temp);
    }

    public void update_base_text_pos(string name, int x, int y)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.name = name;
        temp.x = x;
        temp.y = y;
        // Position updates here are scoped to the current base layer; update_splash_text_pos does
        // the same for the splash layer.
        driver.update_text_XY(temp, driver.currentBaseParentObject);
    }

    public void update_splash_text_pos(string name, int x, int y)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.name = name;
        temp.x = x;
        temp.y = y;
        driver.update_text_XY(temp, driver.currentSplashParentObject);
    }

    /// <summary>
    /// Moves all three chunky parts to the same point using the driver's name-only overload. This
    /// sets the _drop to the same x and y as the top.
    /// </summary>
    public void update_chunky_text_pos(string name, int x, int y)
    {
        driver.update_text_XY((name + "_top"), x, y);
        driver.update_text_XY((name + "_stroke"), x, y);
        driver.update_text_XY((name + "_drop"), x, y);
    }

    public void update_flat_text_scale(string name, float newScale)
    {
        driver.update_textScale(name, newScale);
    }

    /// <summary>
    /// Applies the same scale to all three parts so the chunky stack stays aligned.
    /// </summary>
    public void update_chunky_text_scale(string name, float newScale)
    {
        driver.update_textScale((name + "_top"), newScale);
        driver.update_textScale((name + "_stroke"), newScale);
        driver.update_textScale((name + "_drop"), newScale);
    }

    public bool check_text(string name)
    {
        return driver.check_text(name);
    }

    public void set_color(string name, Color32 newColor)
    {
        driver.set_color(name, newColor);
    }

    public void destroy_image(string name)
    {
        driver.destroy_image(name);
    }

    /// <summary>
    /// Shows an image for the given duration with the fade style in whatKind, at depth z, which
    /// defaults to -190.
    /// </summary>
    public void splash_image(string image, int x, int y, float duration, int whatKind, int z= -190)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.image = image;
        temp.x = x;
        temp.y = y;
        temp.z = z;
        temp.duration = duration;
        temp.fadeType = whatKind;

        driver.timed_image(temp);
    }

    public void fade_image(string image, int x, int y, float duration, int z= -190)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.image = image;
        temp.x = x;
        temp.y = y;
        temp.z = z;
        temp.duration = duration;
        driver.fade_image(temp);
    }

    /// <summary>
    /// Adds a still image (frames 0) on the current base layer; hold is passed through to the
    /// driver.
    /// </summary>
    public GameObject append_image(string image, int x, int y, int depth, bool hold = false)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.image = image;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.frames = 0;
        temp.hold = hold;
        temp.layer = driver.currentBaseParentObject;
        return driver.append_image(temp);
    }

    public void slicePosition(int px, int py, int pz)
    {
        driver.slicePosition(px, py, pz);
    }

    public GameObject sliceImage(string image, int x, int y, int depth = 0, float rotate = 0, int startFrame = 0, int endFrame = 65535, int blinkSpeed = 0, string customName = null, float rotation=0)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = "slice_layer";
        temp.name = customName;
        temp.image = image;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.rotation = rotate;
        temp.frames = 0;
        temp.hold = false;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.blinkSpeed = blinkSpeed;
        temp.rotation = rotation;

        return driver.sliceImage(temp);
    }

    /// <summary>
    /// Places an image on the current splash layer. customName may be null, in which case the
    /// driver gets a packet without a name.
    /// </summary>
    public GameObject splashImage(string image, int x, int y, int depth, float rotate = 0, int startFrame = 0, int endFrame = 65535, int blinkSpeed = 0, string customName = null)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = driver.currentSplashParentObject;
        temp.name = customName;
        temp.image = image;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.rotation = rotate;
        temp.frames = 0;
        temp.hold = false;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.blinkSpeed = blinkSpeed;

        return driver.splashImage(temp);
    }

    /// <summary>
    /// Uses the splash image path but always targets "base_layer_B", whichever base layer is
    /// current.
    /// </summary>
    public GameObject splashImageBase(string image, int x, int y, int depth, float rotate = 0, int startFrame = 0, int endFrame = 65535, int blinkSpeed = 0)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = "base_layer_B";
        temp.image = image;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.rotation = rotate;
        temp.frames = 0;
        temp.hold = false;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.blinkSpeed = blinkSpeed;
        return driver.splashImage(temp);
    }

    /// <summary>
    /// Sends the packet to the driver's baseImage on the current base layer at scale 100, not
    /// permanent and not standalone.
    /// </summary>
    public GameObject baseImageNamed(string image, string name, int x, int y, int depth, float rotate = 0, int startFrame = 0, int endFrame = 65535, int blinkSpeed = 0)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.layer = driver.currentSplashParentObject;
        temp.image = image;
        temp.name = name;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.rotation = rotate;
        temp.frames = 0;
        temp.hold = false;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.blinkSpeed = blinkSpeed;
        temp.layer = driver.currentBaseParentObject;
        return driver.baseImage(temp, false, false, 100);
    }

    /// <summary>
    /// The image key doubles as the object name, so two images of the same file drawn through this
    /// overload share one name.
    /// </summary>
    public GameObject baseImage(string image, int x, int y, int depth, float rotate = 0, int startFrame = 0, int endFrame = 65535, int blinkSpeed = 0, float pulseSpeed=0)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.image = image;
        temp.name = image; //starts with the name of the picture as the name
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.rotation = rotate;
        temp.frames = 0;
        temp.hold = false;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.blinkSpeed = blinkSpeed;
        // The pulse speed travels in the packet's blue field.
        temp.blue = pulseSpeed;
        temp.layer = driver.currentBaseParentObject;
        return driver.baseImage(temp, false, false, 100);
    }

    /// <summary>
    /// Same as the overload above but with an explicit name, permanence flags and scale, which lets
    /// arrowLCD give each arrow image a unique name.
    /// </summary>
    public GameObject baseImage(string image, string name, int x, int y, int depth, float rotate = 0, int startFrame = 0, int endFrame = 65535, int blinkSpeed = 0, float pulseSpeed = 0, bool isPermanent = false, bool standalone = false, float scale = 100.0f)
    {

        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.image = image;
        temp.name = name;
        temp.x = x;
        temp.y = y;
        temp.depth = depth;
        temp.rotation = rotate;
        temp.frames = 0;
        temp.hold = false;
        temp.startFrame = startFrame;
        temp.endFrame = endFrame;
        temp.blinkSpeed = blinkSpeed;
        temp.blue = pulseSpeed;
        temp.layer = driver.currentBaseParentObject;
        return driver.baseImage(temp, isPermanent, standalone, scale);
    }

    public void printLists()
    {
        driver.printLists();
    }

    public void empty_slice_trash()
    {
        driver.empty_slice_trash();
    }

    /// <summary>
    /// Moves or rotates a named image on the current base layer.
    /// </summary>
    public void update_image(string name, int x, int y, float rotation = 0)
    {
        TCPChat.MyPacket temp = new TCPChat.MyPacket();
        temp.name = name;
        temp.x = x;
        temp.y = y;
        temp.rotation = rotation;
        temp.layer = driver.currentBaseParentObject;
        driver.update_image( temp );
    }

    public float getPixelsPerUnit()
    {
        return driver.getPixelsPerUnit();
    }

    public Sprite LoadNewSprite(string key, float PixelsPerUnit = 1.0f, float x = 0.5f, float y = 0.5f)
    {
        return driver.LoadNewSprite(key, PixelsPerUnit, x, y);
    }

    public Texture2D LoadTexture(string FilePath)
    {
        return driver.LoadTexture(FilePath);
    }

    public bool isPNGSequence(string key)
    {
        return driver.isPNGSequence(key);
    }

    /// <summary>
    /// Both conversions return the driver's coordinate pair as a tuple.
    /// </summary>
    public (float, float) screenToWorld(int x, int y)
    {
        return driver.screenToWorld(x,y);
    }

    public (float, float) worldToScreen(float x, float y)
    {
        return driver.worldToScreen(x, y);
    }

    public GameObject get_font_gameobject(string name)
    {
        return driver.get_font_gameobject(name); 
    }

    /// <summary>
    /// Takes a percentage: 150 becomes a uniform localScale of 1.5. It applies to every object the
    /// driver finds under the name and skips null entries.
    /// </summary>
    public void scale_image(string name, float scale)
    {
        scale = scale / 100;
        Vector3 newScale = new Vector3(scale, scale, scale);
        foreach (GameObject autoImage in driver.findImageObject(name, true))
        {
            if (autoImage != null)
            {
                autoImage.transform.localScale = newScale;
            }
        }
    }

    /// <summary>
    /// Unlike scale_image, takes the factor directly: 1 leaves the object at its unscaled size.
    /// </summary>
    public void scale_object(GameObject go, float scale)
    {
        Vector3 newScale = new Vector3(scale, scale, scale);
        go.transform.localScale = newScale;
    }
}
