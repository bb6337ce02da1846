/*
 * Plays the video at filename on this object's VideoPlayer with audio track 0 disabled. A loop
 * value of exactly "no" plays the video once, then stops and destroys the player and its
 * GameObject. Any other value loops.
 */
using UnityEngine;
using UnityEngine.Video;

public class appendVideo : MonoBehaviour
{
    private void Start()
    {
    }

    public void spawn_(string filename, string loop)
    {
        VideoPlayer someVideo = gameObject.GetComponent<VideoPlayer>();

        someVideo.EnableAudioTrack(0, false);
        someVideo.playOnAwake = false;
        someVideo.renderMode  = VideoRenderMode.MaterialOverride;
        someVideo.url         = filename;
        someVideo.frame       = 1;

        if (loop == "no")
        {
            // The cleanup handler is attached only in the play-once case.
            someVideo.loopPointReached += EndReached;
            someVideo.isLooping         = false;
        }
        else
        {
            someVideo.isLooping         = true;
        }

        someVideo.Play();
    }

    private void EndReached(UnityEngine.Video.VideoPlayer vp)
    {
        vp.Stop();
        Destroy(vp);
        Destroy(gameObject);
    }

    private void Update()
    {
        
    }
}
