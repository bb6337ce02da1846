/*
 * Floating score text that pops up, arcs sideways and vanishes. spawn_ shows the value in a given
 * colour and sets position and velocity. Each frame, Update then applies gravity, moves the text
 * and destroys the object after 30 frames.
 */
using UnityEngine;
using TMPro;
using System;

public class textParticle : MonoBehaviour
{
    public TextMeshPro text_particle;

    public float dir = 1,
        xdif,
        ydif,
        xpos,
        ypos, 
        zpos,
        grav = 0.1f;

    public int life = 30;
    public bool running_;

    void Start ()
    {
        gameObject.SetActive(true);
    }

    public void spawn_(float x, float y, float z, int value, float r, float g, float b)
    {
        if(UnityEngine.Random.Range(0,2) == 0) dir = 1; else dir = -1;
        life = 30;
        xpos = x;
        ypos = y;
        zpos = z;
        ydif = 0.09f;
        xdif = (0.2f*dir);
        // Horizontal drift works out to 0.05 per frame, either left or right.
        xdif *= 0.25f;
        
        // The "#,##0" format adds thousands separators, so 12345 shows as "12,345".
        text_particle.SetText(value.ToString("#,##0"), true);
        text_particle.color = new Color(r,g,b);
        running_ = true;
    }
	
    void Update ()
    {
        if(running_ == false) return;

        life -= 1;
        if(life <= 0)
        {
            Destroy(gameObject);
            return;
        }
        // Starting at 0.09, ydif reaches 0 on the ninth frame, so the text rises for eight frames
        // and then falls.
        ydif -= 0.01f;
        ypos += ydif;
        xpos += xdif;

        Vector3 position = new Vector3(xpos,ypos,zpos);
        gameObject.transform.position = position;
    }
}
