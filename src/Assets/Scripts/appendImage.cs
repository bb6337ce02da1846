/*
 * Drives a sprite on screen from spawn parameters, and it counts Update calls as frames. A spawn
 * method sets the timing, blink, pulse and animation state. Each Update then shows or hides the
 * sprite at startFrame and endFrame, toggles it while blinking, ramps its alpha while pulsing, and
 * steps through the sprite list stored in staticVars.png_frames under key_. A non-looping
 * animation without hold destroys its own GameObject when it runs past its last frame.
 */
using UnityEngine;

public class appendImage : MonoBehaviour
{
    public bool isAnimation;
    private int curFrame;
    /// <summary>
    /// When true, running past the end of the frame list keeps the last frame instead of looping or
    /// destroying the object.
    /// </summary>
    private bool hold_;
    private SpriteRenderer sr;
    public bool isBlinking;
    public int blink_speed;
    public int blink_timer;
    public int blink_state;
    public bool isPermenant;
    public int frameCounter;
    public int startFrame;
    public int endFrame;
    public bool hasAppeared;
    public bool isPulsing;
    public float pulseLevel;
    public float pulseSpeed;
    public bool pulseDirection = true;
    public string imageWhichLayer;
    private string key_ = "";

    private void Start()
    {
        blink_timer = 0;
        blink_state = 1;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Configures the sprite from a packet and names the GameObject
    /// image_&lt;key&gt;:&lt;layer&gt;. A nonzero startFrame keeps the sprite transparent until
    /// Update's counter reaches it.
    /// </summary>
    public void spawn_X(TCPChat.MyPacket p, Sprite s, string key)
    {
        frameCounter = 0;
        startFrame   = p.startFrame;
        endFrame     = p.endFrame;

        blink_speed = p.blinkSpeed;
        if (blink_speed > 0)
        {
            isBlinking = true;
        }
        else
        {
            isBlinking = false;
        }

        // The packet's blue field is read as the alpha step per frame. Any positive value turns
        // pulsing on and restarts the ramp from alpha 0, going up.
        pulseSpeed  = p.blue; // on purpose blue

        if (pulseSpeed > 0) // override
        {
            isPulsing = true;
            pulseLevel = 0;
            pulseDirection = true;
        }
        else
        {
            isPulsing = false;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder("image_");
        sb.Append(key);
        sb.Append(":" + p.layer);
        gameObject.name = sb.ToString();

        sr                = gameObject.GetComponent<SpriteRenderer>();
        sr.sprite         = s;

        isAnimation = false;
        curFrame    = 0;
        hold_       = false;
        key_        = key;

        if (startFrame == 0)
        {
            // A pulsing sprite starts invisible so that its alpha ramp begins from zero.
            if (isPulsing)
            {
                sr.color = new Color(1, 1, 1, 0);
            }
            else
            {
                sr.color = new Color(1, 1, 1, 1);
            }
            hasAppeared = true;
        }
        else
        {
            sr.color    = new Color(1, 1, 1, 0);
            hasAppeared = false;
        }
    }

    /// <summary>
    /// Spawns with startFrame 0 and endFrame 65535, so the sprite shows at once and vanishes only
    /// after 65535 updates. isSeq turns on frame stepping through png_frames[key].
    /// </summary>
    public void spawn_(Sprite s, bool isSeq, int frames, string key, bool hold = false)
    {
        frameCounter   = 0;
        startFrame     = 0;
        endFrame       = 65535;
        blink_speed    = 0;
        isBlinking     = false;

        System.Text.StringBuilder sb = new System.Text.StringBuilder("image_");
        sb.Append(key);
        gameObject.name = sb.ToString();

        sr                = gameObject.GetComponent<SpriteRenderer>();
        sr.sprite         = s;
        sr.color          = new Color(1, 1, 1, 1);
        isAnimation       = isSeq;
        curFrame          = 0;
        hold_             = hold;
        key_              = key;
    }

    /// <summary>
    /// Returns the animation entry as dynamic, so members such as loop are resolved at run time.
    /// </summary>
    public dynamic Animations(string key)
    {
        return staticVars.Animations(key);
    }

    private void Update()
    {
        // With startFrame 0 this also fires on the first Update, forcing alpha 1 before the pulse
        // step below overwrites it.
        if (frameCounter == startFrame)
        {
            sr.color    = new Color(1, 1, 1, 1);
            hasAppeared = true;
        }
        if (frameCounter == endFrame)
        {
            sr.color    = new Color(1, 1, 1, 0); // vanish
            hasAppeared = false;
        }
        frameCounter++;

        // blink?
        if (isBlinking && hasAppeared)
        {
            // The post-increment compares the old timer value. With blink_speed 3 the timer reads
            // 0, 1, 2, 3 and the state toggles on the fourth update, so it toggles every
            // blink_speed + 1 frames.
            if (blink_timer++ >= blink_speed)
            {
                blink_timer = 0;
                if (blink_state == 1) // ON switch to OFF
                {
                    sr.color    = new Color(1, 1, 1, 0); // vanish
                    blink_state = 0;
                }
                else
                {
                    sr.color    = new Color(1, 1, 1, 1); // normal
                    blink_state = 1;
                }
            }
        }

        // pulse?
        if (isPulsing && hasAppeared)
        {
            // Alpha moves by pulseSpeed each update and bounces between 0 and 1. With pulseSpeed
            // 0.25 it runs 0.25, 0.5, 0.75, 1.0, then back down to 0, then up again.
            if (pulseDirection)
            {
                // going up
                pulseLevel = pulseLevel + pulseSpeed;
                if (pulseLevel >= 1.0)
                {
                    pulseLevel = 1.0f;
                    pulseDirection = false;
                }
            }
            else
            {
                // going down
                pulseLevel -= pulseSpeed;
                if (pulseLevel <= 0)
                {
                    pulseLevel = 0;
                    pulseDirection = true;
                }
            }
            sr.color = new Color(1, 1, 1, pulseLevel);
        }

        // animation
        if (isAnimation) // do frames
        {
            // The index advances before the sprite is assigned, so the first animated update shows
            // frame 1. Until then the sprite passed to spawn is what is displayed.
            curFrame++;
            if (curFrame >= staticVars.png_frames[key_].frames.Count)
            {
                // end of animation
                if (hold_)
                { // stay on last frame
                    // Stepping back keeps the index on the last valid frame, so every later update
                    // redraws that frame.
                    curFrame--; // special case
                }
                else // loop?

                if (Animations(key_).loop == false)
                {
                    // Reached only when hold_ is false and the animation's loop flag is false. The
                    // object is deactivated and destroyed, and the return skips the sprite
                    // assignment below, whose index would be past the end of the list.
                    isAnimation = false;
                    gameObject.SetActive(false);
                    curFrame    = -1; // special, first frame of animation already displayed
                    Destroy(gameObject);
                    return;
                }
                else
                {
                    // A looping animation restarts from index 0.
                    curFrame = 0;
                }
            }

            sr.sprite = staticVars.png_frames[key_].frames[curFrame];
        }
    }
}
