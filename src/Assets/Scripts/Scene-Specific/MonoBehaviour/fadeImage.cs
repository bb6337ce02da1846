/*
 * Places a sprite, then either destroys it after a frame count or fades its material alpha from 1
 * to 0 and destroys it; endType chooses which. One of the spawn methods must run before Update,
 * because Update uses sr and duration_.
 */
using UnityEngine;

public class fadeImage : MonoBehaviour
{
    private void Start()
    {
        base.gameObject.SetActive(true);
        this.delta = 0f;
    }

    // Fade image that has a custom speed for fading duration
    public void spawnTime_(Sprite s, float x, float y, float duration, int fadeOrTime, int z = -300)
    {
        Vector3 position = base.gameObject.transform.position;
        position.z = z;
        position.x = x;
        position.y = y;
        base.gameObject.transform.position = position;

        // fadeOrTime 0 stores a frame count, so duration 2 gives 60 Update calls. Any value other
        // than 0 or 1 also stores duration × 30 but takes the fade branch, so duration 2 fades
        // over 1800 frames.
        this.delta = 1f / (duration * 30f);
        if (fadeOrTime == 1)
        {
            this.duration_ = duration;
        }
        else
        {
            this.duration_ = duration * 30;
        }
        
        this.sr = base.gameObject.GetComponent<SpriteRenderer>();
        this.sr.sprite = s;
        this.alpha_ = 1;
        this.newColor = this.sr.material.color;
        this.endType = fadeOrTime;
    }

    // Fade image with normal duration
    public void spawn_(Sprite s, float x, float y, float duration, int z = -300)
    {
        Vector3 position = base.gameObject.transform.position;
        position.z = z;
        position.x = x;
        position.y = y;
        base.gameObject.transform.position = position;

        this.delta = 1f / (duration * 30f);
        this.duration_ = duration;

        this.sr = base.gameObject.GetComponent<SpriteRenderer>();
        this.sr.sprite = s;
        this.alpha_ = 1.0f;
        this.newColor = this.sr.material.color;
        this.endType = 1;
    }

    private void Update()
    {
        if(this.endType == 0)
        {
            if(--this.duration_ <= 0)
            {
                GameObject.Destroy(base.gameObject);
            }
        }
        else
        {
            // Recomputed every frame from duration_, so alpha drops by 1/(duration_ × 30) each
            // frame: duration_ 2 gives 1/60, and alpha reaches 0 after 60 frames.
            this.delta = 1f / (duration_ * 30f);
            this.alpha_ -= delta;
            this.newColor.a = this.alpha_;
            if (this.alpha_ <= 0)
            {
                GameObject.Destroy(base.gameObject);
            }
            this.sr.material.color = this.newColor;
        }
    }

    

    public float delta;
    public float alpha_ = 1f;

    public Color newColor;
    
    public SpriteRenderer sr;

    public float duration_;  

    //0=Time  1=Fade
    public int endType;
}
