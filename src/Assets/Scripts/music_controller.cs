/*
 * Plays a looping background track chosen by index from the music list on this object's
 * AudioSource, and keeps that object alive across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class music_controller : MonoBehaviour
{
    private AudioSource audioSource;
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {
        audioSource = this.gameObject.GetComponent<AudioSource>();
    }

    public void stopMusic() {
        audioSource.Stop();
    }

    /// <summary>
    /// Index must fall within music; Start must have run so audioSource is set.
    /// </summary>
    public void playMusic(int index) {
        audioSource.Stop();
        audioSource.loop = true;
        audioSource.clip = music[index];
        audioSource.volume = 1.00f;
        audioSource.Play();
    }

    void Update()
    {

    }

    public List<AudioClip> music = new List<AudioClip>();
}
