/*
 * Shows a TextMeshPro label configured from a packet and times its visibility by counting Update
 * calls. append_text_spawn sets font, size, color, alignment and position, storing the full color
 * in currentColor and a zero-alpha copy in invisibleColor. Update then reveals the text at
 * startFrame and hides it at endFrame. Between those frames it swaps the text between currentColor
 * and 20 percent alpha while blinking. Callers can later change text, size, scale, color and blink
 * settings, and setPosition applies the packet offset scaled by currentScale.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class appendText : MonoBehaviour
{
    public TextMeshPro theText;
    public Color currentColor;
    public Color invisibleColor;
    public int blinkTempTimer;

    public bool isBlinking;
    public int blink_speed;
    public int blink_timer;
    public int blink_state;
    public bool isPermanent;
    public int frameCounter;   // for checking start and end rendering frames
    public int startFrame;
    public int endFrame;
    public float currentScale = 1.0f;
    public bool canBlink;
    public Vector3 defaultScale;

    public bool offset;
    public float offsetX;
    public float offsetY;

    public string textWhichLayer;

    private void Start()
    {
        gameObject.SetActive(true);

        blink_timer = 0;
        blink_state = 1;
        isPermanent = false;
    }

    /// <summary>
    /// Changes only the displayed color. currentColor keeps the spawn color, so the next textOn or
    /// start-frame reveal brings the spawn color back.
    /// </summary>
    public void set_color(Color32 newColor)
    {
        theText.color = newColor;
    }

    public void update_(string newText) // text only
    {
        gameObject.GetComponent<TextMeshPro>().SetText(newText);
    }

    public void update_textAndSize(TCPChat.MyPacket p)
    {
        TextMeshPro mainText = gameObject.GetComponent<TextMeshPro>();
        mainText.SetText(p.text);
        mainText.fontSize = p.size;
    }

    /// <summary>
    /// Scales relative to the localScale captured at spawn, using only its x. For example, 150 on a
    /// default of 0.5 gives a uniform 0.75. currentScale only affects later setPosition offsets,
    /// and the object is not moved here.
    /// </summary>
    public void update_scale(float newScale) // expecting percentage from Script of Scale
    {
        // split it out
        newScale                      = newScale / 100.0f; // convert to percentage to base 1
        TextMeshPro mainText          = gameObject.GetComponent<TextMeshPro>();
        float theScale                = defaultScale.x * newScale;
        Vector3 newTheScale           = new Vector3(theScale, theScale, theScale);
        mainText.transform.localScale = newTheScale;
        currentScale                  = newScale;
    }

    public void update_blink(bool isBlinking, int blinkwhatSpeed)
    {
        this.isBlinking = isBlinking;
        blink_speed     = blinkwhatSpeed;
    }

    /// <summary>
    /// Blinks for blinkForFrames updates. When the countdown in Update reaches zero, blinking turns
    /// off and the text is set back to currentColor.
    /// </summary>
    public void temp_blink(int blinkwhatSpeed, int blinkForFrames)
    {
        blinkTempTimer = blinkForFrames;
        isBlinking = true;
        blink_speed = blinkwhatSpeed;
    }

    /// <summary>
    /// Resets frameCounter, so spawning again restarts the start and end timing from zero.
    /// </summary>
    public void append_text_spawn(TCPChat.MyPacket p, int blinkWhatSpeed, bool isBlinking, bool isPermanent,
                                    Vector3 position, float lineSpacing = 0.0f)
    {
        frameCounter   = 0;
        startFrame     = p.startFrame;
        endFrame       = p.endFrame;
        textWhichLayer = p.layer;
        offset         = p.offsetEnable;
        offsetX        = p.offsetX;
        offsetY        = p.offsetY;

        this.blink_speed  = blinkWhatSpeed;
        this.isBlinking   = isBlinking;
        this.isPermanent  = isPermanent;

        System.Text.StringBuilder sb = new System.Text.StringBuilder("text_");
        sb.Append(p.name);
        sb.Append("_" + p.layer);
        gameObject.name   = sb.ToString();
        theText           = gameObject.GetComponent<TextMeshPro>();

        // FontConfig maps the packet's font value to a resource path. If the load finds nothing or
        // returns a non-TMP_FontAsset, the as cast yields null.
        Object resource        = Resources.Load(FontConfig.getFont(p.font), typeof(TMP_FontAsset));
        TMP_FontAsset fontType = resource as TMP_FontAsset;

        theText.font           = fontType;
        theText.fontSize       = p.size;
        theText.lineSpacing    = lineSpacing;

        // With colorType false the packet supplies separate red, green and blue values; with true
        // it supplies a ready-made color.
        if (p.colorType == false)
        {
            theText.color = new Color(p.red, p.green, p.blue);
        }
        else
        {
            theText.color = p.theColor;
        }

        theText.SetText(p.text);

        RectTransform textT = gameObject.GetComponent<RectTransform>();

        Vector2 pivot = textT.pivot;
        // Pivot x follows the justification, so the given position anchors the left edge, centre
        // or right edge of the text box. Any other justify value leaves alignment and pivot
        // unchanged.
        switch (p.justify)
        {
            case "center":
                theText.alignment = TextAlignmentOptions.Center;
                pivot.x = 0.5f;
                break;
            case "left":
                theText.alignment = TextAlignmentOptions.Left;
                pivot.x = 0.0f;
                break;
            case "right":
                theText.alignment = TextAlignmentOptions.Right;
                pivot.x = 1.0f;
                break;
        }
        textT.pivot = pivot;

        // color this.
        currentColor             = theText.color;
        invisibleColor           = theText.color;
        invisibleColor.a         = 0;
        if (startFrame != 0) // don't display immediately, wait until start frame
        {
            theText.color        = invisibleColor;
        }
        canBlink                 = false;
        // Captured after setup, so update_scale always works from the spawn size.
        defaultScale             = theText.transform.localScale;
        setPosition(position);
    }

    public void setPosition(Vector3 newPosition)
    {
        GameObject thisGO = gameObject;

        // Offsets are multiplied by currentScale, and y is subtracted. For example, offsetX 2 and
        // offsetY 1 at scale 1.5 move the text 3 right and 1.5 down.
        if (offset == true)
        {
            newPosition.x = newPosition.x + (offsetX * currentScale);
            newPosition.y = newPosition.y - (offsetY * currentScale);
        }

        thisGO.transform.position = newPosition;
    }

    private void Update()
    {
        if (frameCounter == startFrame)
        {
            theText.color = currentColor;
            canBlink      = true;
        }

        // Once the counter reaches 65534 it jumps back to 32767, so it keeps cycling through 32767
        // to 65534. A startFrame or endFrame in that range fires again on every cycle.
        if (frameCounter == 65534) // pause
        {
            frameCounter = 32767; // reset pause value
        }

        if (frameCounter == endFrame)
        {
            theText.color = invisibleColor;
            canBlink      = false;
        }
        frameCounter++;

        // The temporary countdown runs on every update regardless of canBlink. At zero it stops
        // blinking and calls textOn, which sets currentColor and blink_state 1.
        if (blinkTempTimer > 0)
        {
            blinkTempTimer--;
            if (blinkTempTimer == 0) // reset
            {
                isBlinking = false;
                textOn();
            }
        }


        // blink?
        if (!isBlinking || !canBlink)
        {
            // canBlink is only true between startFrame and endFrame, so blinking never reveals
            // text outside that window.
            return;
        }

        // The old timer value is compared, so the text toggles every blink_speed + 1 updates.
        if (blink_timer++ >= blink_speed)
        {
            blink_timer = 0;
            if (blink_state == 1) // on, turn off
            {
                textOff();
            }
            else // off, turn on
            {
                textOn();
            }
        }
    }

    public void textOn()
    {
        theText.color        = currentColor;
        blink_state          = 1;
    }

    /// <summary>
    /// Dims rather than hides: the alpha goes to 0.2 while the RGB of the displayed color is kept.
    /// </summary>
    public void textOff()
    {
        Color dimColor       = theText.color;
        dimColor.a           = 0.2f;
        theText.color        = dimColor;
        blink_state          = 0;
    }
}
