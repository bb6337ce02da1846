using UnityEngine;

/// <summary>
/// One animation of one named text object, advanced only by calls to textTick; speeds are per call,
/// not per second.
/// </summary>
public class textAnimate
{
    pinballController game;
    string textName;  //name of text object being animated
    string textType;

    string moveType;  //type of movement

    int textX;  //global x
    int textY;  //global y
    float currentScale;  //between 0-100, for 100%
    float targetScale;  //scale to reach when scaleText is called

    bool squashEnable;  //should the scaling be squashed and stretched?
    float squashScale;  //overshoot scale reached before settling (10% past the target)
    bool scaleDirection;  //true for positive, false for negative
    float scalePerTick;  //how much to scale per tick (scalar value added/removed each iteration no matter the size of object)

    int textXleft;  //leftmost x value to bobble to
    int textXright;  //rightmost x value to bobble to
    int textYtop;  //topmost y value to bobble to
    int textYbottom;  //bottommost y value to bobble to

    float textXfloat;  //current x while moving
    float textYfloat;  //current y while moving
    float textXtarget;  //move to x target
    float textYtarget;  //move to y target

    float moveSpeed;  //how many pixels to move per frame
    
    int shakeX;  //normal shake limit for x
    int shakeY;  //normal shake limit for y

    bool direction = true;  //true is left/up, false is right/down
    public bool active = true;  //start active (you may want it to be false to wait for prior animations to finish)

    public bool chain; //is part of a chain
    bool justEnded;  //the chain just ended

    //the class constructor -- create a new animation
    public textAnimate(pinballController game, string name, string type, int xPos, int yPos, int limitA, int limitB, string newMoveType, string chainType = "single")
    {
        //set reference and name for the text we will be animating
        this.game = game;
        textName = name;
        textType = type;

        // chainLink and chainEnd start inactive so they wait to be switched on; an unrecognised
        // chainType keeps the defaults and behaves like single.
        switch(chainType)
        {
            case "chainStart":
              chain = true;
              break;
            case "chainLink":
              chain = true;
              active = false;
              break;
            case "chainEnd":
              chain = false;
              active = false;
              break;
            case "single":
              chain = false; 
              break;
        }
        // Integer Random.Range excludes the max, so 5-9 out of 0-9 gives an even chance of
        // starting right/down.
        if(Random.Range(0,10) > 4) direction = false;

        //set type of movement
        moveType = newMoveType;

        //set initial x and y
        textX = xPos;
        textY = yPos;

        // Only the fields for the chosen moveType are set; with an unknown type textTick matches
        // no case and does nothing.
        switch(moveType)
        {
            case "move":
                //moveTo
                textXfloat = (float)xPos;
                textYfloat = (float)yPos;
                textXtarget = (float)limitA;
                textYtarget = (float)limitB;
                break;
            case "vert":
                //bobbleVertical
                textYtop = limitA;
                textYbottom = limitB;
                break;
            case "hori":
                //bobbleHorizontal
                textXleft = limitA;
                textXright = limitB;
                break;
            case "shake":
                //shake
                shakeX = limitA;
                shakeY = limitB;
                break;
            case "zoom":
                //scaleText
                currentScale = limitA;
                targetScale = limitB;
                break;
        }
    }

    //---set the timing of the scaling / squashing and strechting operation (how long it lasts)
    public void setScaleTime(double scaleTimeInSeconds, bool squash = true)
    {
        //avoid worrying about the Time.deltaTime intricacies by targeting a 50Hz update rate
        //however since we want the scaleTime to correspond to the output of Time.deltaTime, lets convert from seconds to 50fps ticks
        scaleTimeInSeconds = (scaleTimeInSeconds * 50);


        //get direction of scaling - lets us know the ordering of the scaling target bounds
        //calculate either up{stretch} or down{squash} scaling
        float scaleChange;
        // Example: 50 to 100 over 1 s is 50 ticks, so scalePerTick is 1 and squashScale is 110;
        // shrinking aims 10% below the target instead.
        if(currentScale < targetScale)
        {
            scaleDirection = true;
            if(squash) squashScale = (targetScale * 1.1f);
            scaleChange = targetScale - currentScale;
        }
        else
        {
            scaleDirection = false;
            if(squash) squashScale = (targetScale * 0.9f);
            scaleChange = currentScale - targetScale;
        }

        //this is the increment we want to get to the finish in the given scale time
        scalePerTick = scaleChange / (float)scaleTimeInSeconds;

        //turn squash / stretch on
        squashEnable = squash;
    }

    /// <summary>
    /// Applied on each axis separately, so a diagonal move covers more than moveSpeed per tick and
    /// one axis can arrive before the other.
    /// </summary>
    public void setMoveSpeed(float pixelsPerFrame50hz)
    {
        moveSpeed = pixelsPerFrame50hz;
    }

    //------------------------------------------------------------------------------------------------------------
    //--tick the text movement - called every frame to animate and update the text
    //------------------------------------------------------------------------------------------------------------
    public bool textTick()
    {
        //if this animation is inactive, do nothing
        if(!active) return false;

        switch(moveType)
        {
            // vert, hori and shake never call motionFinished, so they run until active is cleared
            // from outside.
            case "vert":
                //vertically bobblize
                if(direction)
                {
                    // The bound is passed by one before turning: with top 10 and bottom 20 the
                    // text travels between 9 and 21.
                    if(--textY < textYtop) direction = false;
                }
                else
                {
                    if(++textY > textYbottom) direction = true;
                }

                updateTextPosition(textX,textY);
                break;

            case "move":
                //movement to target coordinates
                if(textXfloat < textXtarget)
                {
                    textXfloat += moveSpeed;
                    // Clamping lands exactly on the target, which lets the float equality check
                    // below succeed.
                    if(textXfloat > textXtarget) textXfloat = textXtarget;
                }
                if(textXfloat > textXtarget)
                {
                    textXfloat -= moveSpeed;
                    if(textXfloat < textXtarget) textXfloat = textXtarget;
                }
                if(textYfloat < textYtarget)
                {
                    textYfloat += moveSpeed;
                    if(textYfloat > textYtarget) textYfloat = textYtarget;
                }
                if(textYfloat > textYtarget)
                {
                    textYfloat -= moveSpeed;
                    if(textYfloat < textYtarget) textYfloat = textYtarget;
                }
                if(textXfloat == textXtarget && textYfloat == textYtarget) motionFinished();

                updateTextPosition((int)textXfloat,(int)textYfloat);
                break;

            case "hori":
                //horizontally bobblize
                if(direction)
                {
                    if(--textX < textXleft) direction = false;
                }
                else
                {
                    if(++textX > textXright) direction = true;
                }

                updateTextPosition(textX,textY);
                break;

            case "shake":
                //shake the text in X and Y
                int tempX;
                int tempY;
                // Integer Random.Range excludes the max, so the offset runs from -shakeX to
                // shakeX-1 around the fixed base position and never drifts.
                tempX = Random.Range(-shakeX,shakeX);
                tempY = Random.Range(-shakeY,shakeY);
                updateTextPosition(textX + tempX, textY + tempY);
                break;

            case "zoom":
                //text rescale in progress
                if(!squashEnable) //disable squash & stretch
                {
                    if (scaleDirection)
                    {
                        currentScale = currentScale +scalePerTick;
                        if(currentScale >= targetScale)
                        {
                            currentScale = targetScale;
                            motionFinished();
                        }
                    }
                    else
                    {
                        currentScale = currentScale - scalePerTick;
                        if(currentScale <= targetScale)
                        {
                            currentScale = targetScale;
                            motionFinished();
                        }
                    }
                }
                else if(squashEnable)
                {
                    // Overshoot phase: pass the target up to squashScale, then reverse and hand
                    // over to the branch above, which settles on the target. With 50 to 100 over 1
                    // s this is 60 ticks up to 110 and 10 back, 1.4 s in all.
                    if (scaleDirection)
                    {
                        currentScale = currentScale +scalePerTick;
                        if(currentScale >= squashScale)
                        {
                            scaleDirection = false;
                            squashEnable = false;
                        }
                    }
                    else
                    {
                        currentScale = currentScale - scalePerTick;
                        if(currentScale <= squashScale)
                        {
                            scaleDirection = true;
                            squashEnable = false;
                        }
                    }
                }
                //rescale
                updateTextScale((int)currentScale);
                break;
        }

        //chains are very short lived animations. when they end on the next iteration, we send a command to begin the next one in the chain.
        return justEnded;
    }

    void updateTextPosition(int x, int y)
    {
        // A textType other than flat or chunky updates nothing.
        switch(textType)
        {
            case "flat":
              game.display.update_base_text_pos(textName,x,y);
              break;
            case "chunky":
              game.display.update_chunky_text_pos(textName,x,y);
              break;
        }
    }

    /// <summary>
    /// Receives the scale truncated toward zero, so 99.7 is sent as 99.
    /// </summary>
    void updateTextScale(int scale)
    {
        switch(textType)
        {
            case "flat":
              game.display.update_flat_text_scale(textName,scale);
              break;
            case "chunky":
              game.display.update_chunky_text_scale(textName,scale);
              break;
        }
    }

    /// <summary>
    /// moveType none matches no case, and with active cleared textTick returns false early, so true
    /// is returned only on the finishing tick unless active is set again.
    /// </summary>
    void motionFinished()
    {
        moveType = "none";
        active = false;

        justEnded = true;
    }

    void Start ()
    {
    }
    
    void Update ()
    {
    }
}
